/*
 * Runs each ICurveDistanceMinimizer on a unit circle at the origin. The metric is the distance to
 * a fixed point, and the minimizers are checked over one parameter range and then over two.
 */
using Teldalix.SuperSplines;
using Teldalix.SuperSplines.DistanceMinimization;
using UnityEngine;
using Xunit;

namespace Game.Tests.Splines
{
    public class DistanceMinimizerTests : World
    {
        public static TheoryData<ICurveDistanceMinimizer> Minimizers => new TheoryData<ICurveDistanceMinimizer>
        {
            new HeuristicPointDistanceMinimizer(),
            new QuadraticDistanceMinimizer(new[] { 16, 8 }, new[] { 3, 2 }, 4)
        };

        [Theory]
        [MemberData(nameof(Minimizers))]
        public void FindsTheParameterNearestAPoint(ICurveDistanceMinimizer minimizer)
        {
            var circle = CurveTests.MakeCircle(1f, Vector3.zero);
            var point = new Vector3(0f, 5f, 0f);
            // The lambda captures the variable point rather than its value, so reassigning point
            // further down changes what the same metric measures.
            CurveMetric metric = position => Vector3.Distance(position, point);

            // The top of the circle, nearest (0,5,0), lies a quarter turn in at 0.25.
            Assert.Equal(0.25f, minimizer.Minimize(circle, metric, 0f, 1f), 2);
            // With several ranges, the best minimum of all of them wins.
            point = new Vector3(0f, -5f, 0f);
            // The bottom of the circle, at 0.75, lies in the second range [0.6, 1]. Nothing in [0,
            // 0.4] comes as close to (0,-5,0).
            Assert.Equal(0.75f, minimizer.Minimize(circle, metric, new[] { 0f, 0.6f }, new[] { 0.4f, 1f }), 2);
        }
    }
}
