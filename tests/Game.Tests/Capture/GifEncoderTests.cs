/*
 * Checks the GIF89a encoder by decoding its output: Decode walks the blocks after the header and
 * global colour table, keeps each frame delay, joins each image's sub-blocks for Lzw and maps the
 * returned indices to RGB colours. One test checks the header, the loop extension and the row
 * order; the other forces wider codes and table clears.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Capture
{
    public class GifEncoderTests : World
    {
        /// <summary>Each image's pixels as RGB of the global colour table, top row first, and each
        /// frame's delay.</summary>
        internal static (List<Color32[]> frames, List<int> delays) Decode(byte[] gif)
        {
            var frames = new List<Color32[]>();
            var delays = new List<int>();
            // Blocks start after 13 bytes of header and screen descriptor and 768 bytes of global
            // table, which is 256 RGB entries.
            var p = 13 + 768;
            while (gif[p] != 0x3B)
            {
                // A Graphic Control Extension holds the frame delay little-endian at p+4 and p+5.
                if (gif[p] == 0x21 && gif[p + 1] == 0xF9) delays.Add(gif[p + 4] | gif[p + 5] << 8);
                var image = gif[p] == 0x2C;
                var minSize = gif[p + 10];
                // An image descriptor is ten bytes plus the minimum code size byte, and an
                // extension's sub-blocks follow its label at p+2. Images must carry no local
                // colour table, because the data is read straight after the code size byte.
                p += image ? 11 : 2;
                var data = new List<byte>();
                // Each sub-block is a length byte followed by that many bytes; a zero length ends
                // the chain and is skipped below.
                for (; gif[p] != 0; p += gif[p] + 1) data.AddRange(gif.Skip(p + 1).Take(gif[p]));
                p++;
                if (image)
                    frames.Add(Lzw(data.ToArray(), minSize)
                        .Select(i => new Color32(gif[13 + 3 * i], gif[14 + 3 * i], gif[15 + 3 * i], 255)).ToArray());
            }
            return (frames, delays);
        }

        /// <summary>
        /// Reads codes least significant bit first. With minSize 8, clear is 256 and end is 257, so
        /// the first new entry is 258; codes start at 9 bits and widen up to 12.
        /// </summary>
        private static List<int> Lzw(byte[] data, int minSize)
        {
            int clear = 1 << minSize, size = minSize + 1, bit = 0;
            var table = new List<int[]>();
            int[] prev = null;
            var output = new List<int>();
            while (true)
            {
                var code = 0;
                for (var i = 0; i < size; i++, bit++) code |= (data[bit >> 3] >> (bit & 7) & 1) << i;
                if (code == clear)
                {
                    table = Enumerable.Range(0, clear + 2).Select(i => new[] { i }).ToList();
                    size = minSize + 1;
                    prev = null;
                    continue;
                }
                if (code == clear + 1) return output;
                // A code one past the table stands for the previous string plus its own first
                // index.
                var entry = code < table.Count ? table[code] : prev.Append(prev[0]).ToArray();
                if (prev != null && table.Count < 4096) table.Add(prev.Append(entry[0]).ToArray());
                // Widens once the next code needs another bit, so a 9-bit table that reaches 512
                // entries moves to 10 bits.
                if (table.Count == 1 << size && size < 12) size++;
                output.AddRange(entry);
                prev = entry;
            }
        }

        [Fact]
        public void TwoFramesEncodeToALoopingGifWithTheirColoursAndDelay()
        {
            // Unity's pixel rows run bottom-up: the bottom row is red, the top row blue.
            var encoder = new GIF89aEnCoder(25);
            encoder.addFrame(new BitmapData(new[] { Color.red, Color.red, Color.red, Color.blue, Color.blue, Color.white }, 3, 2));
            encoder.addFrame(new BitmapData(Enumerable.Repeat(Color.black, 6).ToArray(), 3, 2));
            var gif = encoder.finish();

            Assert.Equal("GIF89a", System.Text.Encoding.ASCII.GetString(gif, 0, 6));
            Assert.Equal(new byte[] { 3, 0, 2, 0, 0xF7 }, gif.Skip(6).Take(5));
            Assert.Equal("NETSCAPE2.0", System.Text.Encoding.ASCII.GetString(gif, 13 + 768 + 3, 11));
            var (frames, delays) = Decode(gif);
            Assert.Equal(new[] { 4, 4 }, delays);
            Color32 r = Color.red, b = Color.blue, w = Color.white, k = Color.black;
            Assert.Equal(new[] { b, b, w, r, r, r }, frames[0]);
            Assert.Equal(Enumerable.Repeat(k, 6), frames[1]);
        }

        [Fact]
        public void NoisyFrameRoundTripsThroughWiderCodesAndTableClears()
        {
            // 10000 random pixels of 144 colours need far more than 4096 codes: the codes widen from
            // 9 to 12 bits and the full table is cleared more than once.
            var rnd = new System.Random(1);
            var pixels = Enumerable.Range(0, 10000)
                .Select(_ => new Color(rnd.Next(6) / 5f, rnd.Next(4) / 3f, rnd.Next(6) / 5f)).ToArray();
            var encoder = new GIF89aEnCoder(30);
            encoder.addFrame(new BitmapData(pixels, 100, 100));

            var decoded = Decode(encoder.finish()).frames.Single();

            // Decoded rows run top first, so j = 0 reads pixels[9900], the start of Unity's top
            // row.
            Assert.Equal(Enumerable.Range(0, 10000).Select(j => (Color32)pixels[(99 - j / 100) * 100 + j % 100]), decoded);
        }
    }
}
