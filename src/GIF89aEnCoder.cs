using System;
using System.Collections.Generic;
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

/// <summary>
/// GIF89a animation that loops forever: each frame is quantized to one fixed 6x7x6 colour cube
/// (the global colour table), LZW-compressed and shown for 1/frameRate s. Add frames one by one,
/// then finish for the file's bytes.
/// </summary>
public class GIF89aEnCoder
{
    ByteArray output = new ByteArray();
    ByteArray data;
    BitString bits;
    int width, height, delay, codeSize;
    bool started;

    public GIF89aEnCoder( int frameRate )
    {
        // Delays are in hundredths of a second: 30 fps gives 3.
        delay = ( 100 + frameRate / 2 ) / frameRate;
    }

    public void addFrame( Texture2D texture )
    {
        addFrame( new BitmapData( texture ) );
    }

    /// <summary>
    /// The first frame sets the size; later frames are read at that size (edges clamp).
    /// </summary>
    public void addFrame( BitmapData image )
    {
        if( !started )
        {
            started = true;
            width = image.width;
            height = image.height;
            writeString( "GIF89a" );
            writeShort( width );
            writeShort( height );
            // Global colour table of 256 entries, 8 bits per primary; background 0, no aspect.
            output.writeByte( 0xF7 );
            output.writeByte( 0 );
            output.writeByte( 0 );
            for( int i = 0; i < 256; i++ )
            {
                bool used = i < 252;
                output.writeByte( (byte)( used ? i / 42 * 51 : 0 ) );
                output.writeByte( (byte)( used ? ( i / 6 % 7 * 255 + 3 ) / 6 : 0 ) );
                output.writeByte( (byte)( used ? i % 6 * 51 : 0 ) );
            }
            // NETSCAPE2.0 extension: loop count 0, forever.
            output.writeByte( 0x21 );
            output.writeByte( 0xFF );
            output.writeByte( 11 );
            writeString( "NETSCAPE2.0" );
            output.writeByte( 3 );
            output.writeByte( 1 );
            writeShort( 0 );
            output.writeByte( 0 );
        }
        // Graphic control extension with the delay, then the image descriptor at (0, 0).
        output.writeByte( 0x21 );
        output.writeByte( 0xF9 );
        output.writeByte( 4 );
        output.writeByte( 0 );
        writeShort( delay );
        output.writeByte( 0 );
        output.writeByte( 0 );
        output.writeByte( 0x2C );
        writeShort( 0 );
        writeShort( 0 );
        writeShort( width );
        writeShort( height );
        output.writeByte( 0 );
        output.writeByte( 8 );
        byte[] compressed = compress( image );
        for( int i = 0; i < compressed.Length; i += 255 )
        {
            int n = Math.Min( 255, compressed.Length - i );
            output.writeByte( (byte)n );
            for( int j = 0; j < n; j++ )
            {
                output.writeByte( compressed[i + j] );
            }
        }
        output.writeByte( 0 );
    }

    /// <summary>
    /// Writes the trailer and returns the whole file.
    /// </summary>
    public byte[] finish()
    {
        output.writeByte( 0x3B );
        return output.GetAllBytes();
    }

    static int paletteIndex( Color c )
    {
        return (int)( Mathf.Clamp01( c.r ) * 5 + 0.5f ) * 42 + (int)( Mathf.Clamp01( c.g ) * 6 + 0.5f ) * 6 + (int)( Mathf.Clamp01( c.b ) * 5 + 0.5f );
    }

    /// <summary>
    /// LZW with 8-bit roots: clear code 256, end code 257, codes from 9 bits up to 12; a full
    /// table of 4096 codes is cleared.
    /// </summary>
    byte[] compress( BitmapData image )
    {
        data = new ByteArray();
        bits = new BitString();
        Dictionary<int, int> codes = new Dictionary<int, int>();
        int next = 258, prefix = -1;
        codeSize = 9;
        writeCode( 256 );
        // Rows run bottom-up as Unity's pixels do; the GIF's run top-down.
        for( int y = height - 1; y >= 0; y-- )
        {
            for( int x = 0; x < width; x++ )
            {
                int c = paletteIndex( image.getPixelColor( x, y ) ), code;
                if( prefix < 0 )
                {
                    prefix = c;
                }
                else if( codes.TryGetValue( prefix << 8 | c, out code ) )
                {
                    prefix = code;
                }
                else
                {
                    writeCode( prefix );
                    if( next == 4096 )
                    {
                        writeCode( 256 );
                        codes.Clear();
                        next = 258;
                        codeSize = 9;
                    }
                    else
                    {
                        // The decoder adds its entry one code later, so it widens after this code.
                        if( next == 1 << codeSize )
                        {
                            codeSize++;
                        }
                        codes[prefix << 8 | c] = next++;
                    }
                    prefix = c;
                }
            }
        }
        writeCode( prefix );
        if( next == 1 << codeSize && codeSize < 12 )
        {
            codeSize++;
        }
        writeCode( 257 );
        if( bits.len > 0 )
        {
            data.writeByte( (byte)bits.val );
        }
        return data.GetAllBytes();
    }

    void writeCode( int code )
    {
        bits.val |= code << bits.len;
        bits.len += codeSize;
        while( bits.len >= 8 )
        {
            data.writeByte( (byte)bits.val );
            bits.val >>= 8;
            bits.len -= 8;
        }
    }

    void writeShort( int value )
    {
        output.writeByte( (byte)value );
        output.writeByte( (byte)( value >> 8 ) );
    }

    void writeString( string s )
    {
        foreach( char c in s )
        {
            output.writeByte( (byte)c );
        }
    }
}
