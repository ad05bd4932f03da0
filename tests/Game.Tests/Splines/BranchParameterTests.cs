/*
 * Tests BranchParameter as it moves along splines that share nodes. Three cases are covered:
 * crossing a junction onto a chosen branch, running backwards to an open end, and wrapping on a
 * closed loop. Node and MakeSpline build the scene: nodes are GameObjects, and splines list them
 * in order. Advance moves the parameter by a distance in metres. When it reaches a node where
 * several splines meet, it calls the chooser with the parameter and the branches on offer, and
 * then goes on along whichever branch the chooser returns.
 */
using System.Collections.Generic;
using System.Linq;
using Teldalix.SuperSplines;
using Teldalix.SuperSplines.Branching;
using UnityEngine;
using Xunit;

namespace Game.Tests.Splines
{
    public class BranchParameterTests : World
    {
        private static SplineNode Node(float x, float z)
        {
            // Each node sits on the XZ plane at y 0, so every distance in these tests is measured
            // along x or z.
            var node = new GameObject("Node").AddComponent<SplineNode>();
            node.transform.position = new Vector3(x, 0f, z);
            return node;
        }

        /// <summary>Built inactive and then enabled, as a scene loads it: the nodes are set before OnEnable.</summary>
        private static Spline MakeSpline(bool closed, params SplineNode[] nodes)
        {
            var go = new GameObject("Spline");
            go.SetActive(false);
            var spline = go.AddComponent<Spline>();
            spline.Nodes.AddRange(nodes);
            spline.Closed = closed;
            go.SetActive(true);
            return spline;
        }

        [Fact]
        public void AdvanceCrossesANodeOntoTheChosenSplineWithTheRest()
        {
            // Node b ends first and starts both straight and turn, which makes b the junction. The
            // first spline runs from x 0 to 10, so it is 10 m long.
            SplineNode a = Node(0f, 0f), b = Node(10f, 0f), c = Node(20f, 0f), d = Node(10f, 10f);
            var first = MakeSpline(false, a, b);
            var straight = MakeSpline(false, b, c);
            var turn = MakeSpline(false, b, d);
            var offered = new List<Branch>();
            var parameter = new BranchParameter(first) { Parameter = 0.5f };

            // The chooser records everything it is offered, so the test can check the whole branch
            // list and not only the branch that was taken.
            parameter.Advance(8f, (p, branches) =>
            {
                offered.AddRange(branches);
                return branches.First(branch => branch.Spline == straight);
            });

            // OrderBy on a bool puts false before true, so straight comes before turn whatever
            // order Advance offered them in. The assertion therefore checks only which splines
            // were offered.
            Assert.Equal(new[] { straight, turn }, offered.Select(o => o.Spline).OrderBy(s => s == turn));
            Assert.All(offered, o => Assert.Equal(BranchDirection.Forwards, o.Direction));
            Assert.Same(straight, parameter.Spline);
            Assert.Same(first, parameter.PreviousSpline);
            // 5 m to the node, 3 m on, plus the 1 % bias that moves past the node.
            CurveTests.Near(new Vector3(13.1f, 0f, 0f), parameter.GetPosition(), 0.01f);
            // The reachable set still holds the spline just left, as well as both branches from b.
            Assert.Equal(new[] { first, straight, turn }.ToHashSet(), parameter.ReachableSplines.ToHashSet());
        }

        [Fact]
        public void BackwardsParameterRunsTowardTheStartAndStopsAtAnOpenEnd()
        {
            // The line runs from x 0 to 20, and its parameter 0.75 starts at x 15. Going back 10 m
            // passes the middle node at x 10 and stops at x 5.
            var line = MakeSpline(false, Node(0f, 0f), Node(10f, 0f), Node(20f, 0f));
            var parameter = new BranchParameter(line) { Direction = BranchDirection.Backwards, SplineParameter = 0.75f };
            var asked = false;

            parameter.Advance(10f, (p, branches) => { asked = true; return branches[0]; });

            // Through the middle node without a choice to make, on the same spline and direction.
            Assert.False(asked);
            Assert.Same(line, parameter.Spline);
            Assert.True(parameter.IsBackward);
            CurveTests.Near(new Vector3(5f, 0f, 0f), parameter.GetPosition(), 0.25f);
            // The oriented tangent points along -x because the parameter runs toward the start.
            CurveTests.Near(new Vector3(-20f, 0f, 0f), parameter.GetOrientedTangent(), 0.01f);

            // 30 m is far more than the 5 m left before the open start, so the parameter stops at
            // 0 and does not wrap.
            parameter.Advance(30f, (p, branches) => branches[0]);

            Assert.Equal(0f, parameter.SplineParameter);
            CurveTests.Near(Vector3.zero, parameter.GetPosition());
        }

        [Fact]
        public void ClosedSplineWrapsPastItsFirstNode()
        {
            // The four nodes form a 10 by 10 square, and the closed flag adds the edge back to the
            // first node.
            var loop = MakeSpline(true, Node(0f, 0f), Node(10f, 0f), Node(10f, 10f), Node(0f, 10f));
            var parameter = new BranchParameter(loop) { Parameter = 0.9f };

            parameter.Advance(0.2f * loop.Length, (p, branches) => branches[0]);

            Assert.Same(loop, parameter.Spline);
            // Starting at 0.9 and moving a fifth of the length gives 1.1, which wraps to about
            // 0.1. The upper bound leaves room for a small overshoot.
            Assert.InRange(parameter.SplineParameter, 0.1f, 0.13f);
        }
    }
}
