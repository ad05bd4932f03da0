// Stand-ins for UnityEngine.Texture, Texture2D and Sprite (Unity engine, not available here): a Texture2D holds real
// pixels, row 0 at the bottom; nothing is drawn.
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private readonly Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
        }

        public Color[] GetPixels() => (Color[])m_Pixels.Clone();
    }
}

namespace UnityEngine
{
    /// <summary>Stand-in for UnityEngine.Sprite: an image asset, drawn by nothing here.</summary>
    public class Sprite : Object { }
}
