/*
 * Drives CameraMan in a CameraLevel and checks its rig stack. A path rig follows the rider, with
 * the field of view of the CameraDirector range the rider is in. Entering the next range blends
 * into a new rig with easing. A crash pushes a rig that follows the ragdoll and is cut away on
 * reset, and the finish leaves an orbit rig. Ground below lifts the camera, and a shake lasts a
 * set time. Each Ride step is 0.02 s, so step counts give times and distances.
 */
using MIVATOR;
using UnityEngine;
using Xunit;

namespace Game.Tests.Camera
{
    public class CameraManTests : World
    {
        [Fact]
        public void FollowsTheRiderAndBlendsIntoTheNextRangesRig()
        {
            // The camera starts before its track and rider exist and waits for them.
            GamePrefabs.Register();
            var camera = GamePrefabs.BuildCamera();
            EngineHost.Run(0.1f);
            // First half of the path: 60 degrees with an instant cut. Second half: 40 degrees with
            // a 1 s transition.
            var level = new CameraLevel(camera, CameraLevel.Range(0f, 0.5f, 60f, 0f), CameraLevel.Range(0.5f, 1f, 40f, 1f));
            // 20 steps × 0.02 s × 10 m/s move the rider 4 m, still in the first half.
            level.Ride(20, 10f);

            // Beside the rider (the rig's yaw turns it to the side of the track), looking at it, at the near-to-far offset.
            var rider = level.Rider.PathCenter.transform.position;
            var toRider = rider - level.View.position;
            Assert.Single(camera.CameraRigStack);
            Assert.Equal(60f, camera.cameraComponent.fieldOfView);
            // x below -3 puts the view over 3 m to the side of the track at x 0, and |z| under 2
            // keeps it roughly level with the rider.
            Assert.True(level.View.position.x < -3f && Mathf.Abs(toRider.z) < 2f);
            // A dot above 0.9 means the view faces the rider within about 26 degrees.
            Assert.True(Vector3.Dot(level.View.forward, toRider.normalized) > 0.9f);

            // The boundary at parameter 0.5 lies at z 20 on the 40 m track, and one step moves 0.2
            // m, hence the 20 to 20.5 window.
            while (camera.CameraRigStack.Count == 1)
            {
                level.Step(10f);
            }
            Assert.InRange(level.Rider.PathCenter.transform.position.z, 20f, 20.5f);
            var next = camera.CameraRigStack[1];
            // The new rig holds the second range's own cameraVars object, checked by reference.
            Assert.Same(level.Director.CameraVarsCollection[1].cameraVars, next.settings);

            // Halfway through the 1 s transition the eased blend is halfway too; at its end the old rig is gone.
            level.Ride(25, 10f);
            // 25 steps are 0.5 s; halfway from 60 to 40 is 50, checked to 3 decimals.
            Assert.Equal(50f, camera.cameraComponent.fieldOfView, 3);
            // 51 steps in all are 1.02 s, past the 1 s transition.
            level.Ride(26, 10f);
            Assert.Equal(40f, camera.cameraComponent.fieldOfView, 3);
            Assert.Same(next, Assert.Single(camera.CameraRigStack));
        }

        [Fact]
        public void TheGroundBelowLiftsTheCameraOnce()
        {
            var level = new CameraLevel();
            var ground = GameObject.CreatePrimitive(PrimitiveType.Cube);
            // The cube spans y 0 to 1 and z -20 to 60, under the whole track.
            ground.transform.position = new Vector3(0f, 0.5f, 20f);
            ground.transform.localScale = new Vector3(40f, 1f, 80f);
            level.Ride(1, 0f);

            // The rig's root, 1.5 up, is lifted to 1 above the probe's hit on the top at 1, and the view starts there.
            Assert.Equal(2f, level.View.position.y, 3);
        }

        [Fact]
        public void ACrashBlendsToTheCrashRigFollowingTheRagdollAndTheResetCutsBackToThePathRig()
        {
            var level = new CameraLevel();
            var camera = level.CameraMan;
            // 30 steps at 5 m/s move the rider 3 m; the view's distance is kept to compare with
            // the crash rig's offset.
            level.Ride(30, 5f);
            var distance = Vector3.Distance(level.View.position, level.Rider.PathCenter.transform.position);

            level.Rider.SetCrashState(true);
            level.Rider.RagdollRootRider.transform.position = level.Rider.PathCenter.transform.position;
            level.Ride(1, 0f);
            var crash = Assert.IsType<CameraMan_Crash>(camera.CameraRigStack[1]);
            // The crash rig's near offset is the earlier distance plus about 2 m, allowing 0.1 m
            // either way.
            Assert.InRange(crash.settings.cameraOffsetNear.z, distance + 1.9f, distance + 2.1f);

            // The ragdoll tumbles on; after the 2 s blend the crash rig alone frames it.
            for (var i = 0; i < 105; i++)
            {
                level.Rider.RagdollRootRider.transform.position += new Vector3(0f, 0f, 0.05f);
                level.Ride(1, 0f);
            }
            Assert.Same(crash, Assert.Single(camera.CameraRigStack));
            Assert.Equal(level.Rider.RagdollRootRider.transform.position, crash.nodes.pathCenter.transform.position);

            level.Rider.SetCrashState(false);
            level.Ride(2, 0f);
            var path = Assert.IsType<CameraMan_Default>(Assert.Single(camera.CameraRigStack));
            // Unity's bool conversion of an object reads false here: the crash rig has been
            // destroyed.
            Assert.False(crash);
            // The cut leaves the view within 0.2 m of the path rig's smoothed root.
            Assert.True(Vector3.Distance(path.nodes.cameraRootSmooth.transform.position, level.View.position) < 0.2f);
        }

        [Fact]
        public void TheFinishOrbitsTheRiderAtANarrowFieldOfViewAndEndsTheRangeChanges()
        {
            var level = new CameraLevel(CameraLevel.Range(0f, 0.5f, 60f, 0f), CameraLevel.Range(0.5f, 1f, 40f, 0.5f));
            Level.CheckpointTests.Spawn<StoryManager>("Components/StoryManager");
            new GameObject("PlayerObserver").AddComponent<PlayerObserver>();
            var camera = level.CameraMan;
            // 80 steps at 10 m/s move the rider 16 m before the finish.
            level.Ride(80, 10f);

            StoryManager.Instance.gameplayEnd();
            Assert.True(camera.endGameplayState);
            // 110 more steps take the rider past z 20.5 into the second range, yet only the orbit
            // rig is left, at 20 degrees rather than 40.
            level.Ride(110, 10f);
            var orbit = Assert.IsType<CameraMan_Orbit>(Assert.Single(camera.CameraRigStack));
            Assert.Equal(20f, camera.cameraComponent.fieldOfView);
            Assert.True(level.Rider.PathCenter.transform.position.z > 20.5f);

            // Round the standing rider at 5 degrees a second.
            var before = orbit.nodes.swingRoot.transform.localRotation.eulerAngles.y;
            level.Ride(50, 0f);
            // 50 steps are 1 s, so the yaw turns by 5 degrees in the negative direction.
            // DeltaAngle measures the change correctly across the wrap at 0/360.
            Assert.Equal(-5f, Mathf.DeltaAngle(before, orbit.nodes.swingRoot.transform.localRotation.eulerAngles.y), 1);
        }

        [Fact]
        public void ACrashShakesTheCameraForOneAndAHalfSeconds()
        {
            var level = new CameraLevel();
            Level.CheckpointTests.Spawn<StoryManager>("Components/StoryManager");
            var observer = new GameObject("PlayerObserver").AddComponent<PlayerObserver>();
            // 100 still steps (2 s) let the view settle before its resting position is kept.
            level.Ride(100, 0f);
            var rest = level.View.position;

            observer.OnCameraShakeEvent();
            var moved = 0f;
            // 70 steps are 1.4 s, inside the 1.5 s shake; the largest offset from rest must exceed
            // 1 cm.
            for (var i = 0; i < 70; i++)
            {
                level.Ride(1, 0f);
                moved = Mathf.Max(moved, Vector3.Distance(rest, level.View.position));
            }
            Assert.True(moved > 0.01f);
            Assert.True(level.CameraMan.cameraShakeNode.isActive);
            // 10 more steps reach 1.6 s: the shake is over and the view is back exactly at rest.
            level.Ride(10, 0f);
            Assert.False(level.CameraMan.cameraShakeNode.isActive);
            Assert.Equal(rest, level.View.position);
        }
    }
}
