/*
 * Rides a rider past an Entry and a Checkpoint gate into a spiked trigger box with crashOnTrigger,
 * then checks the crash: the ragdoll is on, PathCenter is parked at y = -100, the front wheel ends
 * at the box and onCrash counts one crash. A reset then brings the rider back at the checkpoint,
 * motionless.
 */
using Game.Tests.Riding;
using MIVATOR;
using UnityEngine;
using Xunit;

namespace Game.Tests.Crash
{
    public class CrashTests : World
    {
        [Fact]
        public void AHazardCrashesTheRiderOnceAndTheResetRespawnsAtTheLastCheckpointAtRest()
        {
            var c = Ride.Level();
            Ride.Gate(Checkpoints.CheckpointTypes.Entry, 3f);
            Ride.Gate(Checkpoints.CheckpointTypes.Checkpoint, 10f);
            Ride.Box("Spikes", new Vector3(0f, 0.5f, 20f), new Vector3(4f, 1f, 0.5f), true).AddComponent<crashOnTrigger>();
            var resets = 0;
            CrashHandler.Instance.onCrashResetEvent += () => resets++;
            Ride.Go.Press();
            Ride.For(5f);
            Ride.Go.Release();
            Assert.True(c.GetCrashState() && c.RagDollRigGroup.activeSelf);
            Assert.Equal(-100f, c.PathCenter.transform.position.y);
            Assert.InRange(c.getRagDollRigidbodyFromKeyword("FrontWheel").transform.position.z, 19f, 20f);
            CrashHandler.Instance.onCrash(true);
            Assert.Equal(1, PlayerObserver.Instance.crashCount);

            CrashHandler.Instance.ResetCrash();
            // A second ResetCrash in a row must not fire onCrashResetEvent again.
            CrashHandler.Instance.ResetCrash();
            Ride.For(0.5f);
            Assert.Equal(1, resets);
            Assert.False(c.GetCrashState() || c.RagDollRigGroup.activeSelf);
            // The rider must be within 1 cm of the respawn point at the Checkpoint gate's z of 10.
            Assert.True((c.PathCenter.transform.position - new Vector3(0f, 0.35f, 10f)).magnitude < 0.01f);
            Assert.Equal(0f, PathComponent.Instance.GetSpeed());
        }
    }
}
