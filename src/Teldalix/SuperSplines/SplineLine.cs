/*
 * Feeds a LineRenderer SegmentCount+1 evenly spaced points sampled from the curve, in the curve's
 * local space, on each generation.
 */
using UnityEngine;

namespace Teldalix.SuperSplines
{
    [ExecuteInEditMode]
    [RequireComponent(typeof (LineRenderer))]
    [AddComponentMenu("SuperSplines/Geometry Generation/Spline Line")]
    public class SplineLine : CurveGeometry
    {
        public int SegmentCount;
        public LineRenderer LineRenderer { get; private set; }

        protected override void Generate()
        {
            // Looks up the LineRenderer once and switches it to local coordinates.
            if (LineRenderer == null)
            {
                LineRenderer = GetComponent<LineRenderer>();
                LineRenderer.useWorldSpace = false;
            }

            if (!LineRenderer || !Curve) return;

            LineRenderer.SetVertexCount(SegmentCount + 1);

            for (var i = 0; i <= SegmentCount; i++)
            {
                // The Max with 1 avoids dividing by zero; with SegmentCount 0 the line gets a
                // single point at parameter 0.
                var param = Mathf.Clamp01((float)i/Mathf.Max(SegmentCount, 1));
                var position = Curve.transform.InverseTransformPoint(Curve.GetPosition(param));
                LineRenderer.SetPosition(i, position);
            }
        }
    }
}
