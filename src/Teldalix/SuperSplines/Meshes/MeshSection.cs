/*
 * Holds one serializable mesh piece used along a spline: its source Mesh, how much of the curve it
 * spans, and how it is generated. BufferMesh passes the mesh to the section's own MeshBuffer.
 */
using System;
using UnityEngine;

namespace Teldalix.SuperSplines.Meshes
{
    [Serializable]
    public class MeshSection
    {
        public Mesh Mesh;
        public float RelativeLength;
        public float AbsoluteLength;

        public MeshGenerationMode GenerationMode;
        public int SegmentCount = 1;

        public float FlexibleLength = 1f;
        public float MeshMinZ = -0.5f;
        public float MeshMaxZ = 0.5f;

        public enum MeshGenerationMode
        {
            Bend,
            BendPerVertex,
            Duplicate
        };

        internal readonly MeshBuffer Buffer = new MeshBuffer();

        internal void BufferMesh()
        {
            Buffer.BufferMesh(Mesh);
        }

        internal float GetRelativeLength(ICurve curve)
        {
            // Adds the fractional share to the absolute length scaled by curve length, e.g.
            // RelativeLength 0.25, AbsoluteLength 5 on a 20-unit curve gives 0.5.
            return RelativeLength + AbsoluteLength/curve.Length;
        }
    }
}
