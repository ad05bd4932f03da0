/*
 * Callers Resize, then for each vertex set Vertex, Normal, UV and Color and call NextVertex, fill
 * Triangles using CurrentTriangleIndex as their own cursor, optionally call GenerateTangents, and
 * finally call Apply to copy everything into Mesh. Each setter writes at the current vertex and
 * throws once past VertexCount or on an array that Resize left empty.
 */
using UnityEngine;

namespace Teldalix.SuperSplines.Meshes
{
    /// <summary>
    /// A MeshBuffer that is written one vertex at a time and applied to its own Mesh.
    /// </summary>
    public class BufferedMesh : MeshBuffer
    {
        private int _currentVertex;

        public Mesh Mesh { get; } = new Mesh();

        public int CurrentTriangleIndex { get; set; }

        public Vector3 Vertex { set => Vertices[_currentVertex] = value; }
        public Vector3 Normal { set => Normals[_currentVertex] = value; }
        public Vector2 UV { set => UVs[_currentVertex] = value; }
        public Color32 Color { set => Colors[_currentVertex] = value; }

        public void NextVertex()
        {
            _currentVertex++;
        }

        /// <summary>
        /// Writing starts again at the first vertex and the first triangle index.
        /// </summary>
        public override void Resize(GeometryInfo info)
        {
            base.Resize(info);
            _currentVertex = 0;
            CurrentTriangleIndex = 0;
        }

        /// <summary>
        /// Per-vertex tangents from the triangles' positions and UVs, with w giving the bitangent's side.
        /// </summary>
        public void GenerateTangents()
        {
            var uTangents = new Vector3[VertexCount];
            var vTangents = new Vector3[VertexCount];
            for (var i = 0; i < Triangles.Length; i += 3)
            {
                int a = Triangles[i], b = Triangles[i + 1], c = Triangles[i + 2];
                var e1 = Vertices[b] - Vertices[a];
                var e2 = Vertices[c] - Vertices[a];
                var d1 = UVs[b] - UVs[a];
                var d2 = UVs[c] - UVs[a];
                var det = d1.x * d2.y - d2.x * d1.y;
                // Degenerate UVs give no direction, so the triangle is skipped, and a vertex
                // touched by no other triangle ends with a zero tangent.
                if (Mathf.Abs(det) < 1e-12f) continue;
                // Example: e1 (1,0,0), e2 (0,1,0), d1 (1,0) and d2 (0,1) give det 1, u (1,0,0) and
                // v (0,1,0).
                var u = (e1 * d2.y - e2 * d1.y) / det;
                var v = (e2 * d1.x - e1 * d2.x) / det;
                foreach (var k in new[] { a, b, c })
                {
                    uTangents[k] += u;
                    vTangents[k] += v;
                }
            }
            for (var i = 0; i < VertexCount; i++)
            {
                var normal = Normals[i];
                var tangent = (uTangents[i] - normal * Vector3.Dot(normal, uTangents[i])).normalized;
                // With normal (0,0,1), tangent (1,0,0) and v (0,1,0), the cross product is
                // (0,1,0), so w is 1; mirrored UVs give -1.
                var w = Vector3.Dot(Vector3.Cross(normal, tangent), vTangents[i]) < 0f ? -1f : 1f;
                Tangents[i] = new Vector4(tangent.x, tangent.y, tangent.z, w);
            }
        }

        public void Apply()
        {
            // Clearing first drops the old triangles, so a smaller vertex array isn't checked
            // against stale indices; the clones keep later buffer writes out of the mesh.
            Mesh.Clear();
            Mesh.vertices = (Vector3[]) Vertices.Clone();
            Mesh.normals = (Vector3[]) Normals.Clone();
            Mesh.tangents = (Vector4[]) Tangents.Clone();
            Mesh.uv = (Vector2[]) UVs.Clone();
            Mesh.colors32 = (Color32[]) Colors.Clone();
            Mesh.triangles = (int[]) Triangles.Clone();
        }
    }
}
