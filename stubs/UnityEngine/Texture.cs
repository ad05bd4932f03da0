// Stand-ins for UnityEngine.Texture and Texture2D (Unity engine, not available here): a Texture2D holds real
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
