/*
 * Tests for the pause menu: the handover between the gameplay and pause cameras while time stops,
 * touch drags that scrub the viewed time and widen the view, the five-second replay clip window,
 * and the recorded poses shown while paused. Most tests start from PauseLevel.Build, press
 * controls by object path with Click and advance frames with Ride.For. Paused means Time.timeScale
 * is 0; PlayerObserver's alt time is the viewed time, moved by the pause controls and by
 * setAltTimeManually.
 */
using System.Collections.Generic;
using Game.Tests.Riding;
using MIVATOR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Pause.PauseLevel;

namespace Game.Tests.Pause
{
    using Camera = UnityEngine.Camera;

    public class PauseTests : World
    {
        [Fact]
        public void PauseStopsTimeOnThePauseCameraAndResumeHandsTheViewBack()
        {
            var c = Build(2.5f);
            var main = Camera.main;
            main.fieldOfView = 50f;
            // The main camera is put 3 m to the side of and 1 m above the rider, so the pause
            // camera's copy of its place can be checked.
            main.transform.position = c.PathCenter.transform.position + new Vector3(-3f, 1f, 0f);
            var pause = GameplayMenuManager.Instance.pauseMenuCamera;

            Click("Menus/Gameplay/PauseButton");
            Ride.For(0.1f);
            // Pausing stops time, switches off the main camera and the rider's controls, and swaps
            // the Gameplay menu for the Pause menu.
            Assert.Equal(0f, Time.timeScale);
            Assert.False(main.enabled || main.gameObject.activeSelf || InputComponent.Instance.isControlEnabled());
            Assert.True(pause.enabled && GameObject.Find("Menus/Pause") != null && GameObject.Find("Menus/Gameplay") == null);
            Assert.Equal(50f, pause.fieldOfView);
            Assert.Equal(main.transform.position, pause.transform.position);

            // Viewed back in time, the pause camera keeps its offset to the replayed rider.
            var offset = pause.transform.position - c.PathCenter.transform.position;
            // Viewed time moved to 0.2 s, well before the 2.5 s ridden, so the replayed rider is
            // further back along z than the live one.
            PlayerObserver.Instance.setAltTimeManually(0.2f);
            Ride.For(0.1f);
            Assert.Equal(offset, pause.transform.position - c.PathCenter.transform.position);
            Assert.True(pause.transform.position.z < main.transform.position.z - 1f);

            Click("Menus/Pause/ResumeButton");
            Ride.For(0.1f);
            // Time is still stopped 0.1 s after Resume and running by 0.3 s, so resuming takes
            // effect somewhere between the two.
            Assert.Equal(0f, Time.timeScale);
            Ride.For(0.2f);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(main.enabled && !pause.gameObject.activeSelf && InputComponent.Instance.isControlEnabled());
            // On resume the pause camera stays where the main camera is and keeps the 50 degree
            // view.
            Assert.Equal(main.transform.position, pause.transform.position);
            Assert.Equal(50f, pause.fieldOfView);

            // Paused while crashed (the path centre parked far below), the pause camera starts at the gameplay
            // camera and stays by the rider as the view goes back to before the crash and forward again.
            var crash = PlayerObserver.Instance.currentRaceTime;
            CrashHandler.Instance.onCrash(true);
            Ride.For(0.5f);
            main.transform.position = c.RagdollRootRider.transform.position + new Vector3(-3f, 1f, 0f);
            Click("Menus/Gameplay/PauseButton");
            Ride.For(0.1f);
            // The viewed time at the moment of pausing, kept to come back to after looking before
            // the crash.
            var paused = PlayerObserver.Instance.getAltTime();
            Assert.Equal(main.transform.position, pause.transform.position);
            // 0.3 s before the crash the replayed rider is the path centre, so the camera must be
            // near it rather than near the ragdoll.
            PlayerObserver.Instance.setAltTimeManually(crash - 0.3f);
            Ride.For(0.1f);
            Assert.True(Vector3.Distance(pause.transform.position, c.PathCenter.transform.position) < 5f);
            PlayerObserver.Instance.setAltTimeManually(paused);
            Ride.For(0.1f);
            Assert.True(Vector3.Distance(pause.transform.position, c.RagdollRootRider.transform.position) < 5f);
        }

        [Fact]
        public void DragsScrubTheViewedTimeAndTheFieldOfViewWithMomentumWhilePaused()
        {
            Build(3f);
            Camera.main.fieldOfView = 50f;
            var observer = PlayerObserver.Instance;
            Click("Menus/Gameplay/PauseButton");
            Ride.For(0.1f);
            var now = observer.getAltTime();

            // Leftward on the bottom bar goes back in time, and the drag's momentum goes on after the finger lifts.
            Drag(new Vector2(1500f, 100f), new Vector2(1100f, 100f));
            var released = observer.getAltTime();
            // The viewed time on release lies at least 0.5 s before the paused time and no earlier
            // than 0.1 s.
            Assert.InRange(released, 0.1f, now - 0.5f);
            Ride.For(0.5f);
            Assert.True(observer.getAltTime() < released - 0.1f);
            var marker = GameObject.Find("Menus/Pause/ReplayScrub/Marker").transform;
            // The marker's x is the viewed time as a share of the maximum, less a half, times
            // 1536: at half the maximum it sits at 0, at the maximum at 768.
            Assert.Equal((observer.getAltTime() / observer.getMaxTime() - 0.5f) * 1536f, marker.localPosition.x, 2);

            // Rightward on the top bar widens the pause camera's view from the gameplay camera's, up to 130 degrees.
            Drag(new Vector2(300f, 980f), new Vector2(1700f, 980f));
            // Right after the 1400 px drag the view is 95.57 degrees; the remaining momentum
            // carries it to the limit within a second.
            Assert.Equal(95.57f, GameplayMenuManager.Instance.pauseMenuCamera.fieldOfView, 2);
            Ride.For(1f);
            Assert.Equal(130f, GameplayMenuManager.Instance.pauseMenuCamera.fieldOfView);

            Click("Menus/Pause/SlowMotion");
            // The pressed slow-motion button turns green.
            Assert.Equal(Color.green, GameObject.Find("Menus/Pause/SlowMotion").GetComponent<Image>().color);
        }

        [Fact]
        public void TheClipWindowIsFiveSecondsAndMovesItsShortfallToTheOtherSide()
        {
            var observer = new GameObject("Observer").AddComponent<PlayerObserver>();
            new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
            EngineHost.Step();
            // The run is timed from now, then 10 s are run, so the viewed time can range over 0 to
            // 10 s.
            observer.onStartTimer(Time.time);
            EngineHost.Run(10f);
            Time.timeScale = 0f;
            observer.setAltTimeManually(1f);
            var clip = new GameObject("Clip", typeof(RectTransform)).AddComponent<PauseReplayTimeController>();
            clip.uiControl = clip.GetComponent<RectTransform>();
            EngineHost.Step();
            // Viewed at 1 s, a window of 2.5 s each side would start at -1.5; it starts at 0 and
            // the 1.5 s it lacks goes to the end, 2.5 + 1 + 1.5 = 5.
            Assert.Equal(0f, PauseReplayTimeController.playbackStart);
            Assert.Equal(5f, PauseReplayTimeController.playbackEnd, 3);

            observer.setAltTimeManually(9f);
            clip.syncWithPlayerObserver();
            // Viewed at 9 s, the end would be 11.5, past the 10 s ridden; it stops at 10 and the
            // start moves back to 5.
            Assert.Equal(5f, PauseReplayTimeController.playbackStart, 3);
            Assert.Equal(10f, PauseReplayTimeController.playbackEnd, 3);

            // Dragged right across the Scrub control, the window and the viewed time move 1 s later.
            clip.controlType = PauseReplayTimeController.ControlType.Scrub;
            clip.multiplier = 0.05f;
            observer.setAltTimeManually(5f);
            clip.syncWithPlayerObserver();
            Drag(Vector2.zero, new Vector2(40f, 0f));
            // After the drag the viewed time is 6 s and the window starts 2.5 s before it, at 3.5.
            Assert.Equal(3.5f, PauseReplayTimeController.playbackStart, 3);
            Assert.Equal(6f, observer.getAltTime(), 3);
        }

        [Fact]
        public void PausedTheBikeAndTheGhostTakeTheRecordedPoseOfTheViewedTimeAndResumeRestoresTheRide()
        {
            var c = Build(1.5f);
            var ghost = new GameObject("Ghost");
            // The ghost is built inactive so its lookup fields are set before it wakes.
            ghost.SetActive(false);
            var lookup = ghost.AddComponent<PauseReplayLookup>();
            lookup.replayGroup = Ride.Child(ghost, "Group");
            lookup.AnimRoot = Ride.Child(lookup.replayGroup, "AnimRoot");
            var visible = Ride.Child(lookup.AnimRoot, "Visible");
            var bike = Ride.Child(visible, "Bike").transform;
            // The descriptions name the bike node and the visibility group that the replay moves
            // and shows or hides.
            lookup.objectInfo = new List<PauseReplayLookup.ObjectInfo>
            {
                new PauseReplayLookup.ObjectInfo { Description = "Bike", Node = bike },
                new PauseReplayLookup.ObjectInfo { Description = "VisibilityGroup", Node = visible.transform }
            };
            ghost.SetActive(true);

            var observer = PlayerObserver.Instance;
            var ride = new List<(float time, Vector3 bike)>();
            // 75 frames of 0.02 s, 1.5 s in all, each noting the race time and where the bike's
            // lean centre was.
            for (var i = 0; i < 75; i++)
            {
                Ride.For(0.02f);
                ride.Add((observer.currentRaceTime, c.LeanCenter.transform.position));
            }
            CrashHandler.Instance.onCrash(true);
            CrashHandler.Instance.ResetCrash();
            var reset = observer.currentRaceTime;
            Ride.For(1f);
            var live = c.PathCenter.transform.position;

            Click("Menus/Gameplay/PauseButton");
            Ride.For(0.02f);
            // Pausing shows the ghost and makes the path centre's rigidbody kinematic.
            Assert.True(lookup.replayGroup.activeSelf && c.GetRigidBody(c.PathCenter).isKinematic);
            // At a time the recorder sampled, the ghost stands where the bike was. The bike's own handler keys its
            // samples by the race time before the observer's update in the same frame: it shows the next frame's pose.
            var k = ride.FindIndex(r => PauseReplayManager.Instance.replayData.nodeTransformData.ContainsKey(r.time));
            observer.setAltTimeManually(ride[k].time);
            Ride.For(0.02f);
            Assert.True(Vector3.Distance(ride[k].bike, bike.position) < 0.001f);
            Assert.True(Vector3.Distance(ride[k + 1].bike, c.LeanCenter.transform.position) < 0.01f);
            Assert.True(visible.activeSelf);

            // The ghost blinks out around the crash reset.
            observer.setAltTimeManually(reset);
            Ride.For(0.02f);
            Assert.False(visible.activeSelf);
            observer.setAltTimeManually(reset + 0.3f);
            Ride.For(0.02f);
            Assert.True(visible.activeSelf);

            Click("Menus/Pause/ResumeButton");
            Ride.For(0.3f);
            // After Resume the ghost is hidden, physics drives the rider again, and it moves on
            // past the pre-pause place at more than 1 m/s along z.
            Assert.False(lookup.replayGroup.activeSelf || c.GetRigidBody(c.PathCenter).isKinematic);
            Assert.True(c.PathCenter.transform.position.z > live.z && c.GetRigidBody(c.PathCenter).velocity.z > 1f);
        }
    }
}
