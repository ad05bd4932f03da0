// Stand-ins for UnityEngine.Texture, Texture2D, RenderTexture and Sprite (Unity engine, not available here): a
// Texture2D holds real pixels, row 0 at the bottom; nothing is drawn, so ReadPixels reads the blank (black) screen.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3
    }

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

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        public Color[] GetPixels() => (Color[])m_Pixels.Clone();

        /// <summary>Copies the screen rect into the texture at (destX, destY), clipped to both.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (var y = 0; y < (int)source.height; y++)
                for (var x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, tx = destX + x, ty = destY + y;
                    if (sx >= 0 && sy >= 0 && sx < Screen.width && sy < Screen.height && tx < width && ty < height)
                        m_Pixels[ty * width + tx] = Color.black;
                }
        }

        public void Apply() { }
    }

    public class RenderTexture : Texture { }
}

namespace UnityEngine
{
    /// <summary>Stand-in for UnityEngine.Sprite: an image asset (a rect of a texture), drawn by nothing here.</summary>
    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite();
    }
}
