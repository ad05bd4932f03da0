/*
 * Tests mesh and line geometry built from a circle. Build creates the component inactive, sets its
 * curve and settings, activates it and steps one frame, so the mesh is generated by the time the
 * assertions run. The checks cover the fan surface, the centric strip sent to several mesh targets
 * with a vertex modifier, and a LineRenderer in local space.
 */
using Teldalix.SuperSplines;
using Teldalix.SuperSplines.Meshes;
using Teldalix.SuperSplines.Meshes.Modifiers;
using UnityEngine;
using Xunit;

namespace Game.Tests.Splines
{
    public class GeometryTests : World
    {
        /// <summary>Lifts main-curve vertices by 1, as a modifier added by a user of the library would.</summary>
        private class LiftModifier : MeshModifier
        {
            /// <summary>
            /// Vertices are moved by Vector3.forward (0,0,1) only when the generation info marks
            /// the main spline. Every other vertex is returned unchanged.
            /// </summary>
            public override Vector3 ModifyVertex(CurveMeshBase curveMesh, Vector3 vertex, float splineParam) =>
                ((SurfaceGenerationInfo)MeshGenerationInfo).IsMainSpline ? vertex + Vector3.forward : vertex;
        }

        private static T Build<T>(Curve curve, System.Action<T> setup) where T : CurveGeometry
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            var geometry = go.AddComponent<T>();
            geometry.Curve = curve;
            setup(geometry);
            go.SetActive(true);
            // One engine step after activation runs the component's update, which fills the mesh
            // or line before Build returns.
            EngineHost.Step();
            return geometry;
        }

        [Fact]
        public void SurfaceFansAroundTheCentreOfItsCurve()
        {
            var circle = CurveTests.MakeCircle(1f, Vector3.zero);
            var surface = Build<SplineSurface>(circle, s => s.SegmentCount = 8);

            // The centre is the sum of (1,0,0), (0,1,0), (-1,0,0), (0,-1,0) and (1,0,0), divided
            // by 5: that is (0.2,0,0).
            var mesh = surface.GetComponent<MeshFilter>().sharedMesh;
            // Eight segments make 9 rim points, because parameters 0 and 1 are both kept, plus the
            // centre: 10 vertices. Eight triangles make 24 indices.
            Assert.Equal(10, mesh.vertices.Length);
            Assert.Equal(24, mesh.triangles.Length);
            // The centre is the mean of the samples at 0, 0.25, 0.5, 0.75 and 1; the rim starts at param 0.
            CurveTests.Near(new Vector3(0.2f, 0f, 0f), mesh.vertices[0]);
            // Each rim step is 1/8 of a turn, so vertices[3] is two steps on, at parameter 0.25.
            CurveTests.Near(new Vector3(1f, 0f, 0f), mesh.vertices[1]);
            CurveTests.Near(new Vector3(0f, 1f, 0f), mesh.vertices[3]);
            // Each fan triangle joins the centre, index 0, to two neighbouring rim vertices.
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, mesh.triangles[..6]);
        }

        [Fact]
        public void TargetsGetTheirSegmentsAndModifiersShapeEveryVertex()
        {
            var circle = CurveTests.MakeCircle(1f, Vector3.zero);
            var part = new GameObject("Part").AddComponent<MeshFilter>();
            var tail = new GameObject("Tail").AddComponent<MeshFilter>();
            var surface = Build<SplineSurface>(circle, s =>
            {
                // In Centric mode each of the 9 rows holds a curve point and the centre point,
                // giving 18 vertices. Each of the 8 segments makes 2 triangles, giving 48 indices.
                s.SurfaceMode = SurfaceMode.Centric;
                s.SegmentCount = 8;
                s.MeshTargets.Add(new MeshTarget { MeshFilter = s.GetComponent<MeshFilter>() });
                s.MeshTargets.Add(new MeshTarget { MeshFilter = part, Mode = MeshTarget.SegmentMode.Fixed, SegmentStart = 2, SegmentEnd = 4 });
                s.MeshTargets.Add(new MeshTarget { MeshFilter = tail, Mode = MeshTarget.SegmentMode.Fixed, SegmentStart = 6, SegmentEnd = 12 });
                s.gameObject.AddComponent<LiftModifier>();
            });

            var whole = surface.GetComponent<MeshFilter>().sharedMesh;
            Assert.Equal(18, whole.vertices.Length);
            Assert.Equal(48, whole.triangles.Length);
            // Rows 2 to 4 of the strip: the curve point lifted by the modifier, then the centre point.
            Assert.Equal(6, part.sharedMesh.vertices.Length);
            CurveTests.Near(new Vector3(0f, 1f, 1f), part.sharedMesh.vertices[0]);
            CurveTests.Near(new Vector3(0.2f, 0f, 0f), part.sharedMesh.vertices[1]);
            // These are the first two triangles of the part's strip, in the winding order the
            // generator uses.
            Assert.Equal(new[] { 2, 1, 0, 2, 3, 1 }, part.sharedMesh.triangles[..6]);
            // An end past the last segment: segments 6 and 7 only, rows 6 to 8.
            Assert.Equal(6, tail.sharedMesh.vertices.Length);
            Assert.Equal(12, tail.sharedMesh.triangles.Length);
        }

        [Fact]
        public void LineFollowsItsCurveInLocalSpace()
        {
            // The circle is centred at (5,0,0), but the positions it hands the line are local and
            // leave that offset out.
            var circle = CurveTests.MakeCircle(1f, new Vector3(5f, 0f, 0f));
            var line = Build<SplineLine>(circle, l => l.SegmentCount = 4);

            var renderer = line.GetComponent<LineRenderer>();
            // Four segments take 5 points. Point 1 is a quarter turn, and point 4 is back at
            // parameter 1.
            Assert.Equal(5, renderer.positionCount);
            Assert.False(renderer.useWorldSpace);
            CurveTests.Near(new Vector3(0f, 1f, 0f), renderer.GetPosition(1));
            CurveTests.Near(new Vector3(1f, 0f, 0f), renderer.GetPosition(4));
        }
    }
}
