// Stand-in for UnityEngine.Camera (Unity engine, not available here): it keeps its settings and renders nothing
// (Render leaves the screen blank and clears its target texture to its background colour). Camera.main is the first enabled camera tagged "MainCamera".
using System;
using System.Linq;

namespace UnityEngine
{
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1
    }

    public class Camera : Behaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public DepthTextureMode depthTextureMode;
        public Color backgroundColor = Color.black;
        public RenderTexture targetTexture;

        public void Render()
        {
            if (targetTexture != null)
                Array.Fill(targetTexture.m_Pixels, backgroundColor);
        }
    }

    /// <summary>The scene's render settings; the host reads what scripts set.</summary>
    public static class RenderSettings
    {
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
    }
}
