/*
 * Describes one output for generated geometry: a MeshFilter and/or MeshCollider that receive a
 * BufferedMesh, plus a segment range chosen by Mode. Generators call GetSegmentCount to size a
 * target's buffer and ContainsSegment per segment index to decide which buffers receive each
 * vertex row.
 */
using System;
using UnityEngine;

namespace Teldalix.SuperSplines.Meshes
{
    [Serializable]
    public class MeshTarget
    {
        public enum SegmentMode
        {
            Full,
            FixedStart,
            FixedEnd,
            Fixed
        };

        public bool IsVertexCountCapped;
        public MeshFilter MeshFilter;
        public MeshCollider MeshCollider;
        public SegmentMode Mode;
        public int SegmentStart;
        /// <summary>
        /// SegmentStart is inclusive and SegmentEnd exclusive; the int.MaxValue default leaves the
        /// end open.
        /// </summary>
        public int SegmentEnd = int.MaxValue;

        public BufferedMesh Buffer;

        internal void SetBuffer(BufferedMesh meshBuffer)
        {
            Buffer = meshBuffer;
            // Assigns only when the mesh differs, so repeated regeneration does not reassign it;
            // Unity's bool conversion skips components that are unset or destroyed.
            if(MeshFilter && MeshFilter.sharedMesh != meshBuffer.Mesh)
                MeshFilter.sharedMesh = meshBuffer.Mesh;
            if (MeshCollider && MeshCollider.sharedMesh != meshBuffer.Mesh)
                MeshCollider.sharedMesh = meshBuffer.Mesh;
        }

        /// <summary>
        /// Tests one segment index against the range selected by Mode; an unknown Mode contains
        /// nothing.
        /// </summary>
        internal bool ContainsSegment(int i)
        {
            switch (Mode)
            {
                case SegmentMode.Full:
                    return true;
                case SegmentMode.FixedStart:
                    return i >= SegmentStart;
                case SegmentMode.FixedEnd:
                    return i < SegmentEnd;
                case SegmentMode.Fixed:
                    return i >= SegmentStart && i < SegmentEnd;
                default:
                    return false;
            }
        }

        internal int GetSegmentCount(int maxSegments)
        {
            switch (Mode)
            {
                case SegmentMode.FixedStart:
                    return Mathf.Max(maxSegments - SegmentStart, 0);
                case SegmentMode.FixedEnd:
                    return Mathf.Min(maxSegments, SegmentEnd);
                case SegmentMode.Fixed:
                    // Clamps the end to maxSegments and floors the result at zero, e.g.
                    // maxSegments 24, SegmentStart 20, SegmentEnd 30 gives 4; a start past the end
                    // gives 0.
                    return Mathf.Max(Mathf.Min(maxSegments, SegmentEnd) - SegmentStart, 0);
                default:
                    return maxSegments;
            }
        }
    }
}
