/*
 * Checks image and CSV parsing on data built in memory. A PNG and a JPEG are encoded from a small
 * texture and shown through FileParsersTest. An ICO file is assembled byte by byte from four
 * bitmap entries and read back through IcoFileParser. A CSV string is read by CsvParser.
 * BitmapInfo and DirectoryEntry write the header structures the ICO test joins together, and Pixel
 * reads a texture pixel by column and row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Scripts;
using Scripts.Utils.CSV;
using Scripts.Utils.ImageFiles;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace MindMap.Tests
{
    public class ImageFileTests
    {
        [Fact]
        public void FileParsersTestShowsTheFirstImageOfPngAndJpg()
        {
            // A 4 by 2 texture, red except index 7. Unity pixel arrays start at the bottom-left,
            // so index 7 is the top-right pixel.
            var source = new Texture2D(4, 2, TextureFormat.RGBA32, false);
            var pixels = new Color32[8];
            for (var i = 0; i < pixels.Length; i++)
            {
                pixels[i] = new Color32(255, 0, 0, 255);
            }
            pixels[7] = new Color32(0, 0, 255, 255);
            source.SetPixels32(pixels);
            source.Apply();

            var gameObject = new GameObject("FileParsersTest");
            // The component is added to an inactive object so its fields can be filled before it
            // runs. The textures are read straight after SetActive(true).
            gameObject.SetActive(false);
            var component = gameObject.AddComponent<FileParsersTest>();
            component.PngRawImage = new GameObject("Png").AddComponent<RawImage>();
            component.JpgRawImage = new GameObject("Jpg").AddComponent<RawImage>();
            component.pngFile = new TextAsset(source.EncodeToPNG());
            component.jpgFile = new TextAsset(source.EncodeToJPG(100));
            gameObject.SetActive(true);

            var png = (Texture2D)component.PngRawImage.texture;
            Assert.Equal(4, png.width);
            Assert.Equal(2, png.height);
            Assert.Equal(new Color32(255, 0, 0, 255), png.GetPixels32()[0]);
            Assert.Equal(new Color32(0, 0, 255, 255), png.GetPixels32()[7]);
            var jpg = (Texture2D)component.JpgRawImage.texture;
            Assert.Equal(4, jpg.width);
            Assert.Equal(2, jpg.height);
            // JPEG is lossy, so only a loose check is made that the first pixel stays mostly red.
            Assert.True(jpg.GetPixels32()[0].r > 200 && jpg.GetPixels32()[0].b < 60);
        }

        [Fact]
        public void IcoParserDecodesTrueColourAndPalettedEntries()
        {
            var trueColour = BitmapInfo(2, 2, 32);
            // Bottom row first: red, green; then blue, half-transparent white. AND mask follows.
            trueColour.AddRange(new byte[] { 0, 0, 255, 255, 0, 255, 0, 255, 255, 0, 0, 255, 255, 255, 255, 128 });
            // The mask for two rows, each padded to four bytes.
            trueColour.AddRange(new byte[8]);

            var paletted = BitmapInfo(16, 16, 4);
            // A 4-bit image needs a 16-entry palette of four bytes each: two entries are written
            // here and fourteen are zeroed below.
            paletted.AddRange(new byte[] { 0, 0, 0, 0, 0, 0, 255, 0 });
            paletted.AddRange(new byte[14 * 4]);
            for (var row = 0; row < 16; row++)
            {
                // Pixel 0 uses colour 1 (red); the rest colour 0 (black).
                paletted.AddRange(new byte[] { 0x10, 0, 0, 0, 0, 0, 0, 0 });
            }
            // Mask rows hold one bit per pixel, 16 bits here, padded to four bytes.
            for (var row = 0; row < 16; row++)
            {
                // The last pixel of each row is masked out (transparent).
                paletted.AddRange(new byte[] { 0x00, 0x01, 0, 0 });
            }

            var trueColour24 = BitmapInfo(4, 1, 24);
            // Blue-green-red bytes: red, green, blue, white; then the AND mask.
            trueColour24.AddRange(new byte[] { 0, 0, 255, 0, 255, 0, 255, 0, 0, 255, 255, 255, 0, 0, 0, 0 });

            var narrow = BitmapInfo(4, 2, 4);
            narrow.AddRange(new byte[] { 0, 0, 0, 0, 0, 0, 255, 0 });
            // The same 16-entry palette as the paletted entry.
            narrow.AddRange(new byte[14 * 4]);
            // Rows of four 4-bit pixels take two bytes, padded to four, so each row has two zero
            // bytes after the pixels.
            narrow.AddRange(new byte[] { 0x11, 0x11, 0, 0, 0x11, 0x11, 0, 0 });
            // Mask rows of one byte padded to four: only the first pixel of the top row is masked out.
            narrow.AddRange(new byte[] { 0, 0, 0, 0, 0x80, 0, 0, 0 });

            // A six-byte header is followed by four 16-byte directory entries (8 bytes plus two
            // 4-byte ints each). The first image therefore starts at 6 + 64 = 70, and each later
            // offset adds the previous image's size.
            var file = new List<byte> { 0, 0, 1, 0, 4, 0 };
            var offset = 6 + 4 * 16;
            file.AddRange(DirectoryEntry(2, 2, 32, trueColour.Count, offset));
            file.AddRange(DirectoryEntry(16, 16, 4, paletted.Count, offset += trueColour.Count));
            file.AddRange(DirectoryEntry(4, 1, 24, trueColour24.Count, offset += paletted.Count));
            file.AddRange(DirectoryEntry(4, 2, 4, narrow.Count, offset + trueColour24.Count));
            file.AddRange(trueColour);
            file.AddRange(paletted);
            file.AddRange(trueColour24);
            file.AddRange(narrow);
            var bytes = file.ToArray();

            var parser = new IcoFileParser();
            Assert.True(parser.ParseFileConfiguration(bytes));
            Assert.Equal(4, parser.ImageEntries.Length);

            var first = parser.GetTexture(parser.ImageEntries[0], bytes);
            Assert.Equal(2, first.width);
            // Row 0 is the bottom row, which the bitmap stores first.
            Assert.Equal(new Color32(255, 0, 0, 255), Pixel(first, 0, 0));
            Assert.Equal(new Color32(0, 255, 0, 255), Pixel(first, 1, 0));
            Assert.Equal(new Color32(255, 255, 255, 128), Pixel(first, 1, 1));

            var second = parser.GetTexture(parser.ImageEntries[1], bytes);
            Assert.Equal(16, second.height);
            Assert.Equal(new Color32(255, 0, 0, 255), Pixel(second, 0, 5));
            Assert.Equal(new Color32(0, 0, 0, 255), Pixel(second, 1, 5));
            Assert.Equal(0, Pixel(second, 15, 5).a);

            var third = parser.GetTexture(parser.ImageEntries[2], bytes);
            Assert.Equal(new Color32(255, 0, 0, 255), Pixel(third, 0, 0));
            Assert.Equal(new Color32(0, 0, 255, 255), Pixel(third, 2, 0));

            var fourth = parser.GetTexture(parser.ImageEntries[3], bytes);
            Assert.Equal(new Color32(255, 0, 0, 255), Pixel(fourth, 0, 0));
            Assert.Equal(0, Pixel(fourth, 0, 1).a);

            // A header that differs from the one above only in its type field is rejected.
            Assert.False(new IcoFileParser().ParseFileConfiguration(new byte[] { 0, 0, 2, 0, 1, 0 }));
        }

        [Fact]
        public void CsvParserReadsQuotedEscapedAndMultiLineFields()
        {
            // Quoted fields may hold commas, doubled quotes and newlines. The parser yields fields
            // one after another across lines, and a newline inside quotes comes back as
            // Environment.NewLine.
            var fields = new CsvParser("key,\"Hello, world\"\nsay,\"a \"\"b\"\" c\"\n\"two\nlines\",last\nnext,\"three\nlines\"").ToList();

            Assert.Equal(new[] { "key", "Hello, world", "say", "a \"b\" c", "two" + Environment.NewLine + "lines", "last", "next", "three" + Environment.NewLine + "lines" }, fields);
        }

        /// <summary>
        /// Index y * width + x with rows counted from the bottom; for example, (1, 1) in a 2-wide
        /// texture is index 3.
        /// </summary>
        private static Color32 Pixel(Texture2D texture, int x, int y)
        {
            return texture.GetPixels32()[y * texture.width + x];
        }

        /// <summary>
        /// A 40-byte bitmap info header: size, width and height as 4 bytes each, planes and bit
        /// count as 2 bytes each, then 24 zero bytes. The height is doubled because icon bitmaps
        /// count image rows and mask rows together.
        /// </summary>
        private static List<byte> BitmapInfo(int width, int height, int bitsPerPixel)
        {
            var header = new List<byte>();
            header.AddRange(BitConverter.GetBytes(40));
            header.AddRange(BitConverter.GetBytes(width));
            header.AddRange(BitConverter.GetBytes(height * 2));
            header.AddRange(BitConverter.GetBytes((short)1));
            header.AddRange(BitConverter.GetBytes((short)bitsPerPixel));
            header.AddRange(new byte[24]);
            return header;
        }

        /// <summary>
        /// A 16-byte icon directory entry: width and height as one byte each, then a zero colour
        /// count and reserved byte, two bytes each for planes and bit count, and the image size and
        /// offset as 4 bytes each.
        /// </summary>
        private static IEnumerable<byte> DirectoryEntry(int width, int height, int bitsPerPixel, int size, int offset)
        {
            var entry = new List<byte> { (byte)width, (byte)height, 0, 0, 1, 0, (byte)bitsPerPixel, 0 };
            entry.AddRange(BitConverter.GetBytes(size));
            entry.AddRange(BitConverter.GetBytes(offset));
            return entry;
        }
    }
}
