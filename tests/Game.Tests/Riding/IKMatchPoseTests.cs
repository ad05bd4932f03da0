/*
 * Checks that the pose-matching component copies a source rig's joint transforms onto a target rig
 * on its first step only, and leaves the target root where it stands.
 */
using MIVATOR;
using UnityEngine;
using Xunit;

namespace Game.Tests.Riding
{
    public class IKMatchPoseTests : World
    {
        /// <summary>
        /// Each rig is root, hip and knee, so a knee is reached by child index and only the root
        /// positions differ.
        /// </summary>
        private static GameObject Rig(string name, Vector3 rootPosition)
        {
            var root = new GameObject(name);
            root.transform.position = rootPosition;
            var hip = new GameObject("hip");
            hip.transform.SetParent(root.transform, false);
            var knee = new GameObject("knee");
            knee.transform.SetParent(hip.transform, false);
            return root;
        }

        [Fact]
        public void StartCopiesTheSourcePoseOntoTheTargetOnce()
        {
            var source = Rig("ragdoll", Vector3.zero);
            var target = Rig("animated", new Vector3(5, 0, 0));
            var knee = source.transform.GetChild(0).GetChild(0);
            knee.localPosition = new Vector3(0, -0.4f, 0.1f);
            knee.localRotation = Quaternion.Euler(30, 0, 0);
            new GameObject("pose").AddComponent<IKMatchPose>().matchPairs =
                new[] { new IKMatchPose.MatchPair { SourceRoot = source, TargetRoot = target } };

            // The first step copies the pose; zeroing the source knee and stepping again shows
            // that later steps copy nothing.
            EngineHost.Step();
            knee.localPosition = Vector3.zero;
            EngineHost.Step();

            var targetKnee = target.transform.GetChild(0).GetChild(0);
            Assert.Equal(new Vector3(0, -0.4f, 0.1f), targetKnee.localPosition);
            Assert.True(Quaternion.Euler(30, 0, 0) == targetKnee.localRotation);
            // The target root keeps its own x = 5; only the joints below it take the source pose.
            Assert.Equal(new Vector3(5, 0, 0), target.transform.position);
        }
    }
}
