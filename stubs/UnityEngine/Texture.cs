// Stand-ins for UnityEngine.Texture, Texture2D, RenderTexture and Sprite (Unity engine, not available here): a
// Texture2D and a RenderTexture hold real pixels, row 0 at the bottom. Nothing is drawn: ReadPixels reads the
// active RenderTexture (what a camera's Render left there: its background colour) or else the blank (black) screen.
// EncodeToPNG writes the pixels as a real PNG file (8-bit RGBA).
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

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

        /// <summary>Copies the rect of the active RenderTexture, or of the screen when none is active, into the
        /// texture at (destX, destY), clipped to both.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var active = RenderTexture.active;
            int w = active != null ? active.width : Screen.width, h = active != null ? active.height : Screen.height;
            for (var y = 0; y < (int)source.height; y++)
                for (var x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, tx = destX + x, ty = destY + y;
                    if (sx >= 0 && sy >= 0 && sx < w && sy < h && tx < width && ty < height)
                        m_Pixels[ty * width + tx] = active != null ? active.m_Pixels[sy * w + sx] : Color.black;
                }
        }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var raw = new byte[(4 * width + 1) * height];
            for (var y = 0; y < height; y++)
                for (var x = 0; x < width; x++)
                {
                    Color32 c = m_Pixels[(height - 1 - y) * width + x];
                    var i = (4 * width + 1) * y + 1 + 4 * x;
                    (raw[i], raw[i + 1], raw[i + 2], raw[i + 3]) = (c.r, c.g, c.b, c.a);
                }
            var rows = new MemoryStream();
            using (var z = new ZLibStream(rows, CompressionLevel.Fastest, true))
                z.Write(raw);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", rows.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte[] BigEndian(int value) => new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var crc = 0xFFFFFFFFu;
            foreach (var b in body)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            png.Write(BigEndian(data.Length));
            png.Write(body);
            png.Write(BigEndian((int)~crc));
        }
    }

    /// <summary>A camera's render target: real pixels, which Camera.Render clears to the camera's background.</summary>
    public class RenderTexture : Texture
    {
        internal readonly Color[] m_Pixels;

        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
        }
    }
}

namespace UnityEngine
{
    /// <summary>Stand-in for UnityEngine.Sprite: an image asset (a rect of a texture), drawn by nothing here.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture, rect = rect };
    }
}
