/*
 * Tests the Circle curve and a LinearizedCurve that follows it. The results checked are length,
 * position, tangent, frame and normal, together with the polygon's length and how it tracks
 * changes to the circle. MakeCircle and Near are shared helpers that the other spline test classes
 * also use.
 */
using Teldalix.SuperSplines;
using Teldalix.SuperSplines.Curves;
using UnityEngine;
using Xunit;

namespace Game.Tests.Splines
{
    public class CurveTests : World
    {
        internal static Circle MakeCircle(float radius, Vector3 position)
        {
            var circle = new GameObject("Circle").AddComponent<Circle>();
            circle.Radius = radius;
            circle.transform.position = position;
            return circle;
        }

        /// <summary>
        /// The check passes when the Euclidean distance is under the tolerance, which defaults to
        /// 0.001. On failure the message shows both vectors.
        /// </summary>
        internal static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
            Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");

        [Fact]
        public void CircleAnswersInWorldSpace()
        {
            // A radius of 2 gives a length of 2πr = 4π. Parameter 0.25 is a quarter turn, which
            // puts the point at centre (1,0,0) plus (0,2,0). A distance of π is a quarter of 4π,
            // which gives 0.25.
            var circle = MakeCircle(2f, new Vector3(1f, 0f, 0f));

            Assert.Equal(4f * Mathf.PI, circle.Length, 4);
            Near(new Vector3(1f, 2f, 0f), circle.GetPosition(0.25f));
            Near(new Vector3(0f, 2f, 0f), circle.GetTangent(0f));
            Assert.Equal(0.25f, circle.ConvertDistanceToParameter(Mathf.PI), 4);

            var frame = circle.GetMatrix(0f);
            Near(new Vector3(-1f, 0f, 0f), frame.GetColumn(0));
            Near(new Vector3(0f, 0f, 1f), frame.GetColumn(1));
            Near(new Vector3(0f, 1f, 0f), frame.GetColumn(2));
            // Column 3 of the frame holds the position at parameter 0: the centre (1,0,0) plus the
            // radius 2 along x, giving (3,0,0).
            Assert.Equal(new Vector4(3f, 0f, 0f, 1f), frame.GetColumn(3));

            circle.NormalMode = CircleNormalMode.TowardsPoint;
            circle.NormalPoint = new Vector3(1f, 0f, 0f);
            // Pointing from (3,0,0) toward the centre (1,0,0) gives the unit normal (-1,0,0).
            Near(new Vector3(-1f, 0f, 0f), circle.GetNormal(0f));
        }

        [Fact]
        public void LinearizedCurveFollowsItsCurveAndItsUpdates()
        {
            var circle = MakeCircle(2f, Vector3.zero);
            var linearized = new GameObject("Linearized").AddComponent<LinearizedCurve>();
            linearized.Curve = circle;
            linearized.Resolution = 64;

            // A 64-sided polygon inside the circle: a little shorter, through the same points.
            Assert.Equal(4f * Mathf.PI, linearized.Length, 1);
            Assert.True(linearized.Length < circle.Length);
            Near(new Vector3(0f, 2f, 0f), linearized.GetPosition(0.25f));
            Assert.True(linearized.IsClosed);

            circle.Radius = 3f;
            // After the radius changes and an update is requested, the polygon reports the new
            // circle without being touched: 6π for radius 3, and the half turn at (-3,0,0).
            circle.RequestUpdate();

            Assert.Equal(6f * Mathf.PI, linearized.Length, 1);
            Near(new Vector3(-3f, 0f, 0f), linearized.GetPosition(0.5f));
        }
    }
}
