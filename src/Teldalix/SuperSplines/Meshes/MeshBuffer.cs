/*
 * Resize replaces every array with a new one of the requested size, and each optional attribute
 * left out becomes an empty array rather than null; BufferMesh instead takes the arrays of an
 * existing mesh. VertexCount always follows the length of Vertices.
 */
using UnityEngine;

namespace Teldalix.SuperSplines.Meshes
{
    /// <summary>
    /// Geometry arrays: sized by a GeometryInfo, or copied from a mesh by BufferMesh.
    /// </summary>
    public class MeshBuffer
    {
        /// <summary>
        /// TriangleCount counts indices, three per triangle.
        /// </summary>
        public struct GeometryInfo
        {
            public int VertexCount;
            public int TriangleCount;
            public bool HasNormals;
            public bool HasTexCoord;
            public bool HasTangents;
            public bool HasColors;
        }

        /// <summary>
        /// Empty until Resize or BufferMesh, so reads before either see zero vertices rather than
        /// null.
        /// </summary>
        public Vector3[] Vertices { get; private set; } = new Vector3[0];
        public Vector3[] Normals { get; private set; } = new Vector3[0];
        public Vector4[] Tangents { get; private set; } = new Vector4[0];
        public Vector2[] UVs { get; private set; } = new Vector2[0];
        public Color32[] Colors { get; private set; } = new Color32[0];
        public int[] Triangles { get; private set; } = new int[0];

        public int VertexCount => Vertices.Length;

        public virtual void Resize(GeometryInfo info)
        {
            Vertices = new Vector3[info.VertexCount];
            // For example, VertexCount 4 with only HasNormals gives four normals and zero-length
            // Tangents, UVs and Colors.
            Normals = new Vector3[info.HasNormals ? info.VertexCount : 0];
            Tangents = new Vector4[info.HasTangents ? info.VertexCount : 0];
            UVs = new Vector2[info.HasTexCoord ? info.VertexCount : 0];
            Colors = new Color32[info.HasColors ? info.VertexCount : 0];
            // Sized in indices: two triangles need TriangleCount 6.
            Triangles = new int[info.TriangleCount];
        }

        public void BufferMesh(Mesh mesh)
        {
            // Contents from an earlier Resize are discarded; the new sizes are whatever the mesh
            // holds.
            Vertices = (Vector3[]) mesh.vertices.Clone();
            Normals = (Vector3[]) mesh.normals.Clone();
            Tangents = (Vector4[]) mesh.tangents.Clone();
            UVs = (Vector2[]) mesh.uv.Clone();
            Colors = (Color32[]) mesh.colors32.Clone();
            Triangles = (int[]) mesh.triangles.Clone();
        }
    }
}
