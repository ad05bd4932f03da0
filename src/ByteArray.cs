/*
 * Accumulates single bytes in a memory stream and returns them all as one array.
 */
using System.IO;

/// <summary>
/// Image Encoding class
/// </summary>
public class ByteArray
{
    MemoryStream stream;
    BinaryWriter writer;

    public ByteArray()
    {
        stream = new MemoryStream();
        writer = new BinaryWriter( stream );

    }
    public void writeByte( byte value )
    {
        writer.Write( value );
    }
    public byte[] GetAllBytes()
    {
        byte[] b = new byte[stream.Length];
        // Rewinds first, because each write leaves the position at the end.
        stream.Position = 0;
        stream.Read( b, 0, b.Length );
        return b;
    }
}
