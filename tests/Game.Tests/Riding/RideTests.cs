/*
 * Runs whole rides on the level the host builds. The tests cover spawning the rider and services,
 * pedalling, leaning, jumping, spinning and braking with the on-screen controls. They also check
 * what those inputs show: trick scoring and its popup, fork steering in bends, the air trail, the
 * xray fade of the frame part and the tuning sliders. Most tests start from Ride.Level and advance
 * time in 0.02 s frames, so each assertion reads state after a known span of simulated time. The
 * tests that loop over cases reset the engine first, so each case starts from a fresh level.
 */
using System.Linq;
using HedgehogTeam.EasyTouch;
using MIVATOR;
using Teldalix.SuperSplines;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Riding
{
    public class RideTests : World
    {
        [Fact]
        public void SetupSpawnsTheSavedRiderAndTheServicesKeepingTheOnesThatExist()
        {
            GamePrefabs.Register();
            // Adding GameplaySetup alone spawns the rider, whose root is also the path centre's
            // root, so the whole rider is one hierarchy.
            new GameObject("Level", typeof(GameplaySetup));
            var c = CharacterLookup.Instance;
            Assert.Same(c.transform, c.PathCenter.transform.root);
            Assert.NotNull(c.GetConfigurableJoint(c.PhysicsTorso));
            Assert.True(StoryManager.Instance && AudioManager.Instance && PauseReplayManager.Instance && PlayerObserver.Instance);
            Assert.True(InputComponent.Instance && GameplayPhysics.Instance && CrashHandler.Instance && GameplayAnimation.Instance);

            // A second setup adds no second StoryManager but does add a second GameplayPhysics, so
            // only some services are kept single.
            new GameObject("Level", typeof(GameplaySetup));
            Assert.Single(Object.FindObjectsOfType<StoryManager>());
            Assert.Equal(2, Object.FindObjectsOfType<GameplayPhysics>().Length);
        }

        [Fact]
        public void PedalLeanJumpSpinAndBrakeRideTheTrack()
        {
            var c = Ride.Level();
            Ride.Go.Press();
            Ride.For(2f);
            Ride.Go.Release();
            var path = PathComponent.Instance;
            // Two seconds of pedalling from rest should reach 4 to 7 m/s and pass 5% of track
            // progress.
            Assert.InRange(path.GetSpeed(), 4f, 7f);
            Assert.True(path.GetProgressParameter() > 0.05f);

            // A full left stick for 0.3 s lifts the front wheel more than 0.1 above the rear.
            Ride.Stick.Move(new Vector2(-1f, 0f));
            Ride.For(0.3f);
            Assert.True(c.FrontWheel.transform.position.y > c.RearWheel.transform.position.y + 0.1f);
            Ride.Stick.Release();
            Ride.For(1f);

            Ride.Jump();
            // The jump must lift the path centre above 0.5 before the swipe starts.
            Assert.True(c.PathCenter.transform.position.y > 0.5f);
            // The swipe runs from x = 1500 to 2900 in 100 px steps, one 0.02 s frame each. It
            // spins the rider in the air to face 180 degrees of yaw, while the rider still moves
            // toward +z after landing.
            EasyTouch.SwipeStart(new Vector2(1500, 500));
            for (var x = 1600; x < 3000; x += 100)
            {
                EasyTouch.SwipeTo(new Vector2(x, 500), 0.02f);
                Ride.For(0.02f);
            }
            EasyTouch.SwipeEnd();
            Ride.For(1f);
            Assert.Equal(180f, c.PathCenter.transform.eulerAngles.y, 2);
            Assert.True(path.GetSpeed() > 3f && c.GetRigidBody(c.PathCenter).velocity.z > 0f);

            Ride.Stop.Press();
            Ride.For(2f);
            // Two seconds of holding stop must bring the speed to zero, within two decimals.
            Assert.Equal(0f, path.GetSpeed(), 2);
        }

        [Fact]
        public void APlainFullJumpFromTheRunUpClearsAHalfMetreBox()
        {
            var c = Ride.Level();
            // The 0.5 m high trigger box centred at z = 35 crashes the rider on contact; the jump
            // must clear it and land past z = 40.
            Ride.Box("Hazard", new Vector3(0f, 0.25f, 35f), new Vector3(4f, 0.5f, 0.5f), true).AddComponent<crashOnTrigger>();
            // Pedalling stays held, and steps run one frame at a time so the jump starts as soon
            // as the centre passes z = 28.
            Ride.Go.Press();
            while (c.PathCenter.transform.position.z < 28f) Ride.For(0.02f);
            Ride.Jump();
            Ride.For(3f);
            Assert.False(c.GetCrashState());
            Assert.True(c.PathCenter.transform.position.z > 40f);
        }

        [Fact]
        public void ABackflipScoresAFlipOnceTheRunHasStartedAndShowsItsPopup()
        {
            var c = Ride.Level();
            GamePrefabs.BuildLevelMenus().GoToMenuByPanelName("Gameplay");
            var popup = Object.FindObjectOfType<TrickPopup>();
            // The Entry gate at z = 3 lies on the run-up, so the run has started well before the
            // flip.
            Ride.Gate(Checkpoints.CheckpointTypes.Entry, 3f);
            var flips = 0;
            // The event passes the trick's flip count, kept in flips for the check below.
            GameplayPhysics.Instance.onTrickFlip += times => flips = times;
            Ride.Go.Press();
            Ride.For(2f);
            Ride.Go.Release();
            Ride.Jump();
            // Left stick in the air turns the rider the same way it lifted the front wheel on the
            // ground, and half a second gives one full flip.
            Ride.Stick.Move(new Vector2(-1f, 0f));
            Ride.For(0.5f);
            Ride.Stick.Release();
            Ride.For(1f);
            Assert.Equal(1, flips);
            Assert.Equal(1, PlayerObserver.Instance.flipCount);
            Assert.True(PlayerObserver.Instance.getTrickPoints() > 0);
            Assert.True(popup.popup.activeSelf);
            Assert.Contains("Flip", popup.label.text);
            // Three seconds after stopping, the popup has hidden on its own.
            Ride.Stop.Press();
            Ride.For(3f);
            Assert.False(popup.popup.activeSelf);
        }

        [Fact]
        public void TheStickPosesTheRiderAndLeaningWaitsForTheGameplayPanel()
        {
            var c = Ride.Level();
            var menus = GamePrefabs.BuildLevelMenus();
            // On the tap-to-start panel the stick still poses the animated torso: full right moves
            // it 0.3 forward and pitches it 20 degrees.
            menus.GoToMenuByPanelName("TapToStart");
            Ride.Stick.Move(new Vector2(1f, 0f));
            Ride.For(0.3f);
            Assert.Equal(0.3f, c.AnimTorso.transform.localPosition.z, 2);
            Assert.Equal(20f, c.AnimTorso.transform.localEulerAngles.x, 1);
            Ride.Stick.Release();

            // Pedalling before the Gameplay panel shows leaves the side lean at zero.
            Ride.Go.Press();
            Ride.For(0.5f);
            Assert.Equal(Vector3.zero, c.AnimBikeSideLean.transform.localEulerAngles);
            menus.GoToMenuByPanelName("Gameplay");
            // Showing the panel switches the rider's state at once, and a tenth of a second later
            // lean and crank turning begin.
            Assert.Equal(CharacterLookup.GameplayStates.Gameplay, c.GameplayState);
            Ride.For(0.1f);
            Assert.NotEqual(Vector3.zero, c.AnimBikeSideLean.transform.localEulerAngles);
            Assert.NotEqual(Vector3.zero, c.AnimCranks.transform.localEulerAngles);
            // On the straight track the fork stays at zero yaw.
            Assert.Equal(0f, c.AnimForks.transform.localEulerAngles.y);
        }

        [Fact]
        public void InABendTheForkTurnsInsideTheMoreTheTighterTheBend()
        {
            // Each radius gets a fresh engine and level, so the two runs share no state.
            var angles = new[] { 40f, 20f }.Select(radius =>
            {
                EngineHost.Reset();
                var c = Ride.Level();
                // The track bends right about a centre at the radius from the start gate.
                var nodes = Object.FindObjectOfType<Spline>().Nodes;
                for (var i = 0; i < nodes.Count; i++)
                {
                    // Nodes are 20 m apart along the arc, starting 10 m before the gate, so the
                    // angle is (20i − 10) / radius in radians. For example, node 0 sits at −0.25
                    // rad for radius 40; the centre is (radius, 0, 0), a right bend.
                    var angle = (i * 20f - 10f) / radius;
                    nodes[i].transform.position = new Vector3(radius - radius * Mathf.Cos(angle), 0f, radius * Mathf.Sin(angle));
                }
                // Recomputes the path's parameter ranges for the moved nodes before riding.
                PathComponent.Instance.SetParameterRanges();
                GamePrefabs.BuildLevelMenus().GoToMenuByPanelName("Gameplay");
                Ride.Go.Press();
                Ride.For(1f);
                return c.AnimForks.transform.localEulerAngles.y;
            }).ToList();
            // Both angles must exceed 0.1 degree, and the 20 m bend must turn the fork at least
            // 0.1 degree more than the 40 m one.
            Assert.InRange(angles[0], 0.1f, angles[1] - 0.1f);
        }

        [Fact]
        public void TheAirTrailShowsOnlyWhileAirborne()
        {
            var c = Ride.Level();
            var trail = c.RearWheel.GetComponentInChildren<TrailRenderer>();
            Ride.For(0.5f);
            // Half a second on the ground leaves the trail off.
            Assert.False(trail.enabled);
            Ride.Jump();
            // Jump returns with the rider airborne, so the trail is on; a second later the rider
            // has landed and it is off.
            Assert.True(trail.enabled);
            Ride.For(1f);
            Assert.False(trail.enabled);
        }

        [Fact]
        public void TheFramePartTakesThePlaceholdersPlaceAndFadesToXrayWhileTheRiderIsHidden()
        {
            var c = Ride.Level();
            var slot = c.GetComponentInChildren<CustomizationPartsSwapper>();
            // The slot hides its placeholder, and the first pivot is expected to coincide with the
            // forks.
            Assert.False(slot.removePlaceholderObject.activeSelf);
            Assert.Equal(slot.pivotRef.pivots[0].pivot.transform.position, c.AnimForks.transform.position);
            var material = slot.partObject.GetComponentInChildren<Renderer>().materials[0];
            // The part's material is in the rider's material groups, so the xray fade applies to
            // it.
            Assert.Contains(material, c.geometryMaterialGroups);

            // The camera at x = −4 sits behind a Ground-layer wall at x = −3, hiding the rider at
            // x = 0.
            var camera = new GameObject("Camera", typeof(UnityEngine.Camera)) { tag = "MainCamera" };
            camera.transform.position = new Vector3(-4f, 1.25f, 0f);
            var wall = Ride.Box("Wall", new Vector3(-3f, 1f, 0f), new Vector3(1f, 4f, 4f));
            wall.layer = LayerMask.NameToLayer("Ground");
            Ride.For(0.4f);
            // Opacity is still 0 after 0.4 s and full after 0.8 s, so the fade begins after a
            // delay.
            Assert.Equal(0f, material.GetFloat("_xrayOpacity"));
            Ride.For(0.4f);
            Assert.Equal(1f, material.GetFloat("_xrayOpacity"));
            Object.Destroy(wall);
            Ride.For(0.1f);
            // Once the wall is gone, opacity passes a middle value after 0.1 s and is back to 0 by
            // 0.3 s.
            Assert.InRange(material.GetFloat("_xrayOpacity"), 0.1f, 0.9f);
            Ride.For(0.2f);
            Assert.Equal(0f, material.GetFloat("_xrayOpacity"));
        }

        [Fact]
        public void TheTuningSlidersShowAndSetTheBlendsKeptForTheNextRide()
        {
            var c = Ride.Level();
            var editor = new GameObject("Tuning").AddComponent<DEBUGPrefsEditor>();
            var sliders = Enumerable.Range(0, 5).Select(i => new GameObject("Slider").AddComponent<Slider>()).ToArray();
            (editor.stop, editor.go, editor.lean, editor.spin, editor.jump) = (sliders[0], sliders[1], sliders[2], sliders[3], sliders[4]);
            // On its first frame the editor fills all five sliders from the current blends, each
            // at 0.5.
            Ride.For(0.02f);
            Assert.All(sliders, slider => Assert.Equal(0.5f, slider.value));

            editor.go.value = 1f;
            // Setting the slider value is not applied until its change handler runs. Go at blend 1
            // gives a top speed of 12, and jump at blend 0 gives a rolling jump power of 300.
            editor.OnChangeGo(editor.go);
            editor.jump.value = 0f;
            editor.OnChangeJump(editor.jump);
            Assert.Equal(12f, c.Phys.Go.TopSpeed.value());
            Assert.Equal(300f, c.Phys.Jump.JumpPowerRolling.value());
            EngineHost.Reset();
            c = Ride.Level();
            // A new level after a reset still has a top speed of 12, so the blend was saved and
            // read back.
            Assert.Equal(12f, c.Phys.Go.TopSpeed.value());
        }

        [Fact]
        public void AJumpLetGoJustPastALipStillCountsButNotLater()
        {
            // Letting go of the jump 0.1 s after the rear wheel leaves the ledge must still launch
            // upward; letting go 0.3 s after must not.
            foreach (var (late, jumps) in new[] { (0.1f, true), (0.3f, false) })
            {
                EngineHost.Reset();
                var c = Ride.Level();
                // The 2 m high ledge runs from z = −8 to 8, giving a lip the rider rolls off with
                // the stick held down.
                Ride.Box("Ledge", new Vector3(0f, 1f, 0f), new Vector3(4f, 2f, 16f)).layer = LayerMask.NameToLayer("Ground");
                Ride.Go.Press();
                Ride.For(1f);
                Ride.Go.Release();
                Ride.Stick.Move(new Vector2(0f, -1f));
                // Steps until the rear wheel leaves the ground, capped at 500 frames (10 s) so a
                // stuck ride cannot loop without end.
                for (var i = 0; i < 500 && c.GetIsWheelOnGround(c.RearWheel).GetState(); i++) Ride.For(0.02f);
                Ride.For(late);
                Ride.Stick.Release();
                Ride.For(0.1f);
                Assert.Equal(jumps, c.GetRigidBody(c.PathCenter).velocity.y > 0f);
            }
        }
    }
}
