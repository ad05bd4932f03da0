// Stand-ins for UnityEngine.Mesh, MeshFilter, Renderer, MeshRenderer, LineRenderer, TrailRenderer, Material and
// Shader (Unity engine, not available here): they hold the geometry and settings that scripts give them and draw
// nothing. A material has the properties that were set on it (the host sets a shader's properties when it builds a
// material); Shader.Find names a shader and compiles nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            normals = new Vector3[0];
            tangents = new Vector4[0];
            uv = new Vector2[0];
            colors32 = new Color32[0];
            triangles = new int[0];
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        private bool m_Instanced;

        /// <summary>This renderer's own copies of its shared materials, made on first use.</summary>
        public Material[] materials
        {
            get
            {
                if (!m_Instanced) sharedMaterials = sharedMaterials.Select(m => m != null ? (Material)m.CloneAsset() : null).ToArray();
                m_Instanced = true;
                // The stored array itself is returned, so writing into it changes the renderer,
                // unlike Unity, which returns a copy.
                return sharedMaterials;
            }
        }

        public Material material
        {
            get => materials.FirstOrDefault();
            set
            {
                sharedMaterials = new[] { value };
                m_Instanced = true;
            }
        }
    }

    public class TrailRenderer : Renderer { }

    public class MeshRenderer : Renderer { }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, unlike Unity, whose Shader.Find gives null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        public Material() { }
        public Material(Shader shader) { }

        /// <summary>
        /// True only for names set on this material or copied in a clone, unlike Unity, which
        /// answers from the shader's properties.
        /// </summary>
        public bool HasProperty(string name) => m_Floats.ContainsKey(name) || m_Textures.ContainsKey(name);
        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out var value) ? value : 0f;
        public void SetTexture(string name, Texture value) => m_Textures[name] = value;

        internal override Object CloneAsset()
        {
            var copy = (Material)base.CloneAsset();
            copy.m_Floats = new Dictionary<string, float>(m_Floats);
            copy.m_Textures = new Dictionary<string, Texture>(m_Textures);
            return copy;
        }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[0];

        public bool useWorldSpace = true;

        public int positionCount
        {
            get => m_Positions.Length;
            set => System.Array.Resize(ref m_Positions, value);
        }

        public void SetVertexCount(int count) => positionCount = count;
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
    }
}
