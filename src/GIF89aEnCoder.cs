using UnityEngine;

class BitString
{
    public int len, val;
}

/// <summary>
/// Image Encoding
/// </summary>
public class BitmapData
{
    public int height;
    public int width;
    Color[] pixels;

    public BitmapData( Color[] _pixels, int _width, int _height )
    {
        height = _height;
        width = _width;
        pixels = _pixels;
    }
    public BitmapData( Texture2D texture )
    {
        height = texture.height;
        width = texture.width;
        pixels = texture.GetPixels();
    }
    /// <summary>
    /// Out-of-range coordinates clamp to the nearest edge pixel. With width 4, (5, -1) reads index
    /// 3.
    /// </summary>
    public Color getPixelColor( int x, int y )
    {
        if( x >= width )
        {
            x = width - 1;
        }
        if( y >= height )
        {
            y = height - 1;
        }
        if( x < 0 )
        {
            x = 0;
        }
        if( y < 0 )
        {
            y = 0;
        }
        // Row-major layout. For the Texture2D constructor, Unity's GetPixels puts row 0 at the
        // bottom.
        return pixels[y * width + x];
    }
}
