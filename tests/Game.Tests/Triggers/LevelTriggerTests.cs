/*
 * Tests three trigger components: a particle burst, slow motion, and a platform that moves away.
 * Body makes a rigid body with a box collider on the "Bike" physics layer. Trigger makes a trigger
 * box collider. Drive moves a body through one physics step at a time.
 */
using MIVATOR;
using UnityEngine;
using Xunit;

namespace Game.Tests.Triggers
{
    public class LevelTriggerTests : World
    {
        internal static GameObject Body(string name, Vector3 position)
        {
            // The layer comes from the layer name "Bike", whatever name the GameObject is given.
            var body = new GameObject(name, typeof(Rigidbody), typeof(BoxCollider)) { layer = LayerMask.NameToLayer("Bike") };
            body.transform.position = position;
            return body;
        }

        internal static GameObject Trigger(Vector3 size)
        {
            var trigger = new GameObject("Trigger");
            var box = trigger.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            return trigger;
        }

        /// <summary>Moves the body at a steady velocity, one physics step per frame, as the physics engine would.</summary>
        internal static void Drive(GameObject body, Vector3 velocity, float seconds)
        {
            // The 1e-4 margin stops float drift in t from adding an extra step. For 0.6 s the loop
            // runs exactly 30 steps and moves the body by velocity·0.6.
            for (var t = 0f; t < seconds - 1e-4f; t += 0.02f)
            {
                body.transform.position += velocity * 0.02f;
                EngineHost.Step(0.02f);
            }
        }

        internal static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"{expected} != {actual}");

        [Fact]
        public void BurstIsAimedAlongTheTravelAndUpAndRearmsAfterThreeSeconds()
        {
            // The 2 by 2 by 2 trigger is centred at the origin. The bike starts at x -3, and at 5
            // m/s for 0.6 s it ends at x 0, inside the box.
            var trigger = Trigger(new Vector3(2f, 2f, 2f)).AddComponent<GenericParticleTrigger>();
            trigger.particles = new GameObject("Burst").AddComponent<ParticleSystem>();
            var bike = Body("Bike", new Vector3(-3f, 0f, 0f));

            Drive(bike, new Vector3(5f, 0f, 0f), 0.6f);
            Assert.True(trigger.particles.isPlaying);
            // The burst points along the travel direction +x, tilted up 45°, which is (1,1,0)
            // normalized.
            Near(new Vector3(1f, 1f, 0f).normalized, trigger.particles.transform.forward);

            // Another entry inside the three seconds is ignored; after them a new one aims the burst anew.
            bike.transform.position = new Vector3(0f, 0f, -3f);
            Drive(bike, new Vector3(0f, 0f, 5f), 0.6f);
            Near(new Vector3(1f, 1f, 0f).normalized, trigger.particles.transform.forward);
            // The bike is moved out before the 3 s wait, so the next drive makes a fresh entry.
            bike.transform.position = new Vector3(0f, 0f, -3f);
            EngineHost.Run(3f);
            Drive(bike, new Vector3(0f, 0f, 5f), 0.6f);
            // After the wait, travel along +z aims the burst at (0,1,1) normalized.
            Near(new Vector3(0f, 1f, 1f).normalized, trigger.particles.transform.forward);
        }

        [Fact]
        public void FirstBikeEntrySlowsTimeForAboutFiveRealSecondsOnceAndTheRiderRidesOnSlowed()
        {
            var c = Riding.Ride.Level();
            Riding.Ride.Gate(Checkpoints.CheckpointTypes.Entry, 1f);
            // The slow-motion trigger is 4 wide, 4 high and 1 deep, centred at z 3 and y 1.
            Trigger(new Vector3(4f, 4f, 1f)).AddComponent<TrailerSlowMotionTrigger>().transform.position = new Vector3(0f, 1f, 3f);
            Riding.Ride.Go.Press();
            // The loop steps at most 200 times, 4 s of riding, and stops as soon as the time scale
            // changes.
            for (var i = 0; i < 200 && Time.timeScale == 1f; i++) Riding.Ride.For(0.02f);
            Assert.Equal(0.2f, Time.timeScale);
            // The fixed step is scaled with time: 0.02 × 0.2 = 0.004.
            Assert.Equal(0.004f, Time.fixedDeltaTime, 6);
            var z = c.PathCenter.transform.position.z;
            EngineHost.Run(4.8f, 0.02f);
            Assert.Equal(0.2f, Time.timeScale);
            // The position keeps advancing in z while slowed, so riding goes on during the slow
            // motion.
            Assert.True(c.PathCenter.transform.position.z > z + 1f);
            EngineHost.Run(0.3f, 0.02f);
            // A total past 5 s after the entry restores the time scale to 1 and the fixed step to
            // 0.02.
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(0.02f, Time.fixedDeltaTime, 6);

            // A second body entering the same trigger leaves the time scale at 1, so the slow
            // motion happens only once.
            var bike = Body("Bike", new Vector3(0f, 1f, 0f));
            EngineHost.Step(0.02f);
            bike.transform.position = new Vector3(0f, 1f, 3f);
            EngineHost.Step(0.02f);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void PlatformMovesByTheOffsetWhenAnObjectNamedLikeDisappearEnters()
        {
            var platform = Trigger(new Vector3(4f, 1f, 4f));
            // The platform is kinematic and turned 90° about y. It starts at the origin, so its
            // expected position after the move equals the reappear position.
            platform.AddComponent<Rigidbody>().isKinematic = true;
            platform.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            var teleport = platform.AddComponent<disappearOnTrigger>();
            teleport.disappear = new GameObject("Ghost");
            teleport.reappear = new GameObject("Next");
            teleport.reappear.transform.position = new Vector3(0f, 5f, 20f);
            var other = Body("Bike", new Vector3(0f, 3f, 0f));
            var ghost = Body("Ghost", new Vector3(0f, 3f, 0f));
            // Both bodies start at y 3, above the 1-high box, and one step registers them outside
            // it before they move in.
            EngineHost.Step();

            other.transform.position = Vector3.zero;
            EngineHost.Step(0.02f);
            // A body named "Bike" entering leaves the platform where it is.
            Assert.Equal(Vector3.zero, platform.transform.position);
            ghost.transform.position = Vector3.zero;
            EngineHost.Step(0.02f);
            // The body entering shares its name with the disappear object, and that entry moves
            // the platform to (0,5,20).
            Assert.Equal(new Vector3(0f, 5f, 20f), platform.transform.position);
        }
    }
}
