/*
 * Decodes 1, 4 or 8 bit palette icon bitmaps into an RGBA32 texture. After the info header it
 * reads a palette of 4-byte entries. It then walks each pixel row, taking the palette index from
 * packed bits and the transparency bit from the mask that follows the colour data. Each pixel is
 * written as red, green and blue, with alpha 255, or alpha 0 where the mask bit is set. Bounds are
 * checked up front, so the loop indexes the data without further checks.
 */
using UnityEngine;

namespace Scripts.Utils.ImageFiles
{
    public class BmpWithPaletteImageExtractor : ImageExtractorBase
    {
        private const int BitmapInfoHeaderBytes = 40;

        public override Texture2D ExtractTexture(byte[] data, IcoImageEntry imageEntry)
        {
            if (imageEntry.ImageDataOffsetFromFileBeginning < 0 || imageEntry.ImageDataOffsetFromFileBeginning > data.Length - BitmapInfoHeaderBytes)
            {
                Debug.LogWarning("Bitmap header offset " + imageEntry.ImageDataOffsetFromFileBeginning + " lies outside of the file data.");
                return null;
            }

            var bitmapInfoHeader = new BitmapInfoHeader(data, imageEntry.ImageDataOffsetFromFileBeginning);
            if (bitmapInfoHeader.CompressionMethod != 0)
            {
                Debug.LogWarning("Bitmap compression method " + bitmapInfoHeader.CompressionMethod + " is not supported.");
                return null;
            }

            if (bitmapInfoHeader.HeaderSize < 0 || bitmapInfoHeader.HeaderSize > data.Length - imageEntry.ImageDataOffsetFromFileBeginning)
            {
                Debug.LogWarning("Bitmap header size " + bitmapInfoHeader.HeaderSize + " exceeds the file data.");
                return null;
            }

            // Palette size follows from the entry's bit depth, not from the header's colour count:
            // 1 gives 2 entries, 4 gives 16, 8 gives 256. The long cast keeps the byte count from
            // overflowing.
            var numberOfColorsInPalette = 1 << imageEntry.BitsPerPixel;
            if ((long)numberOfColorsInPalette * 4 > data.Length - imageEntry.ImageDataOffsetFromFileBeginning - bitmapInfoHeader.HeaderSize)
            {
                Debug.LogWarning("Bitmap palette exceeds the file data.");
                return null;
            }
            var palette = new byte[numberOfColorsInPalette][];
            var paletteCurrentIndex = imageEntry.ImageDataOffsetFromFileBeginning + bitmapInfoHeader.HeaderSize;
            for (var i = 0; i < numberOfColorsInPalette; i++)
            {
                // Entries are stored blue, green, red and then an unused byte, which is skipped;
                // the three colour bytes are kept in file order.
                palette[i] = new[] { data[paletteCurrentIndex], data[paletteCurrentIndex + 1], data[paletteCurrentIndex + 2] };
                paletteCurrentIndex += 4;
            }

            var textureBytes = new byte[imageEntry.Width * imageEntry.Height * 4];
            // Rows are padded to whole 4-byte words. Example: width 10 at 1 bit is 10 bits,
            // ceil(10/32) = 1, so 4 bytes; width 16 at 4 bits is 64 bits, so 8 bytes.
            var bytesPerRow = Mathf.CeilToInt(imageEntry.BitsPerPixel * imageEntry.Width / 32f) * 4;
            var bytesPerColorData = bytesPerRow * imageEntry.Height;
            // The mask follows the colour data; each mask row is width/8 bytes, rounded up, padded
            // up to 4. Example: width 16 gives 2, padded to 4.
            var alphaMaskCurrentIndex = paletteCurrentIndex + bytesPerColorData;
            var bytesPerAlphaMaskRow = (bitmapInfoHeader.BitmapWidthInPixels + 7) / 8;
            bytesPerAlphaMaskRow += (4 - bytesPerAlphaMaskRow % 4) % 4;
            // Checks the last mask byte the loop will read. The mask lies after the colour data,
            // so if it fits, the colour rows fit too. Zero width or height skips the check,
            // because the loop then reads nothing.
            if (imageEntry.Width > 0 && imageEntry.Height > 0 &&
                (bytesPerAlphaMaskRow < 0 ||
                 alphaMaskCurrentIndex + (long)bytesPerAlphaMaskRow * (imageEntry.Height - 1) + (imageEntry.Width - 1) / 8 >= data.Length))
            {
                Debug.LogWarning("Bitmap pixel data exceeds the file data.");
                return null;
            }
            var pixelsPerRow = imageEntry.Width * imageEntry.BitsPerPixel;
            var textureBytesCurrentIndex = 0;
            for (var h = 0; h < imageEntry.Height; h++)
            {
                var palettePixelsFromElementCurrentIndex = 0;
                var alphaArrayCurrentIndex = 0;
                while (palettePixelsFromElementCurrentIndex < pixelsPerRow)
                {
                    var imageDataPaletteIndexes = data[paletteCurrentIndex + palettePixelsFromElementCurrentIndex / 8];
                    // Shift that moves the current index into the low bits; indexes are packed
                    // from the high end of each byte. At 4 bits the first pixel uses shift 4 and
                    // the second shift 0; at 1 bit the shifts run from 7 down to 0.
                    var colorIndexesNumber = 8 - imageEntry.BitsPerPixel - palettePixelsFromElementCurrentIndex % 8;
                    var mask = GetTurnedOnBits(imageEntry.BitsPerPixel) << colorIndexesNumber;
                    var colorIndex = (imageDataPaletteIndexes & mask) >> colorIndexesNumber;

                    var alphaMask = data[alphaMaskCurrentIndex + alphaArrayCurrentIndex / 8];
                    var maskShift = 7 - alphaArrayCurrentIndex % 8;
                    // Reads this pixel's mask bit, most significant bit first; a set bit marks the
                    // pixel transparent.
                    var turnedOnT = (alphaMask & 1 << maskShift) >> maskShift;
                    textureBytes[textureBytesCurrentIndex] = palette[colorIndex][2];
                    textureBytes[textureBytesCurrentIndex + 1] = palette[colorIndex][1];
                    textureBytes[textureBytesCurrentIndex + 2] = palette[colorIndex][0];
                    textureBytes[textureBytesCurrentIndex + 3] = (byte)(turnedOnT == 0 ? 255 : 0);
                    textureBytesCurrentIndex += 4;

                    palettePixelsFromElementCurrentIndex += imageEntry.BitsPerPixel;
                    alphaArrayCurrentIndex += 1;
                }

                // Both cursors advance by their padded row sizes, so padding bytes are skipped;
                // rows are written in file order without flipping.
                paletteCurrentIndex += bytesPerRow;
                alphaMaskCurrentIndex += bytesPerAlphaMaskRow;
            }

            var texture = new Texture2D(imageEntry.Width, imageEntry.Height, TextureFormat.RGBA32, false);
            texture.LoadRawTextureData(textureBytes);
            texture.Apply(false);
            return texture;
        }

        /// <summary>
        /// Returns a value with the low bitsNumber bits set, for example 4 gives 15; it masks out
        /// one packed index.
        /// </summary>
        private static int GetTurnedOnBits(int bitsNumber)
        {
            var result = 0;
            for (var i = 0; i < bitsNumber; i++)
            {
                result += 1 << i;
            }

            return result;
        }
    }
}
