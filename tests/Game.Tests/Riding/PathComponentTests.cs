/*
 * Exercises the track path component. It snaps a rider to the nearest point on its splines and
 * chooses between a global search over all splines and a local one that keeps to the spline it
 * follows. It also covers special align sections, speeds taken from the target's motion between
 * steps, and the signed lean radius with its turn centre. The helpers build a track whose splines
 * and nodes are child objects and a rider whose lookup holds a rear wheel. Snap then moves the
 * rider onto the pose the path returns, so each call starts from the last snapped pose.
 */
using MIVATOR;
using Teldalix.SuperSplines;
using UnityEngine;
using Xunit;

namespace Game.Tests.Riding
{
    public class PathComponentTests : World
    {
        /// <summary>
        /// A level's track object: the PathComponent and, as children, one Spline object per list of node
        /// positions, each node a child of its spline.
        /// </summary>
        private static PathComponent Track(params Vector3[][] splines)
        {
            var level = new GameObject("Track");
            var path = level.AddComponent<PathComponent>();
            foreach (var nodes in splines)
            {
                var spline = new GameObject("Spline").AddComponent<Spline>();
                spline.transform.SetParent(level.transform, false);
                foreach (var position in nodes)
                {
                    var node = new GameObject("Node").AddComponent<SplineNode>();
                    node.transform.SetParent(spline.transform, false);
                    node.transform.position = position;
                    spline.Nodes.Add(node);
                }
                path.splines.Add(spline);
            }
            // The static instance is returned, and the tests treat it as the same component whose
            // splines were just filled.
            return PathComponent.Instance;
        }

        private static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

        /// <summary>The rider's path centre with its rear wheel 0.5 m behind; the rider's lookup is idle.</summary>
        private static GameObject Rider()
        {
            var rider = new GameObject("PathCenter");
            var lookup = rider.AddComponent<CharacterLookup>();
            // With the lookup disabled it runs no updates of its own; it only holds the rear wheel
            // used by the lean-centre check.
            lookup.enabled = false;
            lookup.RearWheel = new GameObject("RearWheel");
            lookup.RearWheel.transform.SetParent(rider.transform, false);
            lookup.RearWheel.transform.localPosition = V(0f, 0f, -0.5f);
            return rider;
        }

        private static Vector3 Snap(PathComponent path, GameObject target, float searchDiameter, float yaw = 0f)
        {
            // As the tests use it, a search diameter of 0 searches every spline and a positive one
            // keeps to the followed spline. The yaw is in degrees, and 180 reverses the returned
            // facing.
            path.GetNearestTransformOnPath(searchDiameter, target, yaw, out var position, out var rotation, out _);
            // Writing the result back matters: the local search and the speed readings both start
            // from the rider's last snapped pose.
            target.transform.position = position;
            target.transform.rotation = rotation;
            return position;
        }

        [Fact]
        public void GlobalSearchTakesTheNearestLegLocalSearchKeepsToTheLegItFollows()
        {
            // A straight climb, then a level hairpin back down a leg near x = 10.
            var path = Track(new[] { V(0, 0, 0), V(0, 2, 10), V(0, 4, 20) },
                new[] { V(0, 4, 20), V(5, 4, 25), V(10, 4, 20), V(10, 4, 0) });
            var second = path.splines[1];
            // start 0 and end 1 make the align section span the whole second spline.
            path.specialAlignSections.Add(new PathComponent.AlignSection { spline = second, start = 0f, end = 1f });
            var rider = Rider();

            // Only the sideways offset is removed; facing back down the climb with the yaw offset.
            rider.transform.position = V(0.5f, 3f, 5f);
            // Yaw 180 turns the rider to face down the climb instead of up it.
            var position = Snap(path, rider, 0f, 180f);
            // The first spline rises 2 in every 10 along z, so its direction is (0, 0.2, 1)
            // normalized; a forward equal to minus that sums to zero.
            var climb = V(0f, 0.2f, 1f).normalized;
            Assert.True((V(0f, 3f, 5f) - position).magnitude < 0.01f);
            Assert.True((rider.transform.forward + climb).magnitude < 0.01f);
            // Progress is the distance along the climb over both splines' summed length.
            // Projecting (0, 3, 5) on the climb direction gives (0.6 + 5) / 1.02 ≈ 5.49.
            Assert.Equal(Vector3.Dot(position, climb) / (path.splines[0].Length + second.Length), path.GetProgressParameter(), 3);

            // Nearer the hairpin's far leg, but the local search follows the straight run.
            rider.transform.position = V(6f, 1f, 10f);
            // Diameter 0.1 stays on the first spline, active since the last snap. The rider lands
            // at (0, 1, 10) although the far leg is nearer, 5 away against 6.
            position = Snap(path, rider, 0.1f);
            Assert.True((V(0f, 1f, 10f) - position).magnitude < 0.01f);
            Assert.Same(path.splines[0].gameObject, path.getActiveSplineGameObject());
            // Align mode stays off because the snap is on the first spline, outside the section
            // set on the second.
            Assert.False(path.specialPathAlignMode);

            rider.transform.position = V(6f, 1f, 10f);
            // With diameter 0 every spline is searched, so the nearer far leg wins and the rider
            // faces −z along it.
            position = Snap(path, rider, 0f);
            Assert.Same(second.gameObject, path.getActiveSplineGameObject());
            Assert.InRange(position.x, 9.9f, 10.5f);
            Assert.True((rider.transform.forward - V(0f, 0f, -1f)).magnitude < 0.1f);
            // Align mode turns on in the second spline's section, but the previous flag is still
            // false on this first snap into it; it becomes true on the next snap.
            Assert.True(path.specialPathAlignMode && !path.specialPathAlignModePrevious);
            Snap(path, rider, 0.1f);
            Assert.True(path.specialPathAlignModePrevious);
        }

        [Fact]
        public void SpeedsComeFromTheTargetsMotionSinceTheLastStep()
        {
            // The track runs straight along +z, so only z movement counts as progress along it.
            var path = Track(new[] { V(0, 0, 0), V(0, 0, 10), V(0, 0, 20) });
            var rider = Rider();
            rider.transform.position = V(0f, 1f, 5f);
            Snap(path, rider, 0f);
            // The step between the two snaps gives the time base. Each speed below is a
            // displacement divided by one fixed delta time.
            EngineHost.Step();

            // The rider moves 0.1 sideways, 0.1 down and 0.2 forward. Speed uses the forward 0.2,
            // horizontal speed uses x and z, √(0.01 + 0.04) = √0.05, and vertical speed uses the
            // −0.1.
            rider.transform.position += V(0.1f, -0.1f, 0.2f);
            Snap(path, rider, 0.1f);

            var dt = Time.fixedDeltaTime;
            Assert.Equal(0.2f / dt, path.GetSpeed(), 3);
            Assert.Equal(Mathf.Sqrt(0.05f) / dt, path.GetHorizontalSpeed(), 3);
            Assert.Equal(-0.1f / dt, path.GetVerticalSpeed(), 3);
            Assert.True(path.getTimeSinceFirstRun() > 0f);
        }

        /// <summary>The turn's centre is square to the rear axle, at the lean radius to the right (left if negative).</summary>
        private static void AssertCenterOnTheRearAxleLine(PathComponent path, GameObject rider)
        {
            var toCenter = path.GetLeanRadiusCenter() - rider.GetComponent<CharacterLookup>().RearWheel.transform.position;
            // Zero along forward puts the centre square to the rear wheel; the signed radius along
            // right puts it left when negative.
            Assert.Equal(0f, Vector3.Dot(toCenter, rider.transform.forward), 3);
            Assert.Equal(path.GetLeanRadius(), Vector3.Dot(toCenter, rider.transform.right), 3);
        }

        [Fact]
        public void LeanRadiusIsPositiveOnARightBendAndNegativeOnALeftBend()
        {
            // Quarter circles of radius 10: right about (10, 0, 0), then left about (10, 0, 20).
            var right = new Vector3[7];
            var left = new Vector3[7];
            // Node i sits at 15·i degrees, so seven nodes span 0 to 90. The right arc runs from
            // the origin heading +z to (10, 0, 10), where the left arc starts heading +x.
            for (var i = 0; i < 7; i++)
            {
                var a = i * 15f * Mathf.Deg2Rad;
                right[i] = V(10f - 10f * Mathf.Cos(a), 0f, 10f * Mathf.Sin(a));
                left[i] = V(10f + 10f * Mathf.Sin(a), 0f, 20f - 10f * Mathf.Cos(a));
            }
            var path = Track(right, left);
            var rider = Rider();

            // (10 − 7.07, 7.07) is the right arc's 45 degree point, 10·cos 45 ≈ 7.07 from its
            // centre (10, 0, 0).
            rider.transform.position = V(10f - 7.07f, 1f, 7.07f);
            Snap(path, rider, 0f);
            Assert.InRange(path.GetLeanRadius(), 9.5f, 10.5f);
            AssertCenterOnTheRearAxleLine(path, rider);

            // (17.07, 12.93) is the left arc's 45 degree point about its centre (10, 0, 20).
            rider.transform.position = V(17.07f, 1f, 12.93f);
            Snap(path, rider, 0f);
            Assert.InRange(path.GetLeanRadius(), -10.5f, -9.5f);
            AssertCenterOnTheRearAxleLine(path, rider);
        }
    }
}
