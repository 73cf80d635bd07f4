/*
 * Turns an uncompressed 32, 24 or 16 bit icon bitmap into a Unity texture. It picks a texture
 * format from the entry's bit depth, validates the info header against the file length, and loads
 * the pixel bytes raw. The header is parsed at the entry's data offset, and the pixels start
 * HeaderSize bytes after it. Every failed check logs a warning and returns null rather than
 * throwing.
 */
using System;
using UnityEngine;

namespace Scripts.Utils.ImageFiles
{
    public class BmpImageExtractor : ImageExtractorBase
    {
        /// <summary>
        /// Fixed size of the header that BitmapInfoHeader reads; the offset check requires this
        /// many bytes after the offset.
        /// </summary>
        private const int BitmapInfoHeaderBytes = 40;
        /// <summary>
        /// Copies the entry's pixel bytes into the texture after the info header. Returns
        /// null for an unsupported depth, compression or sizes outside the data.
        /// </summary>
        public override Texture2D ExtractTexture(byte[] data, IcoImageEntry imageEntry)
        {
            TextureFormat textureFormat;

            switch (imageEntry.BitsPerPixel)
            {
                // 32-bit BMP pixels are stored blue, green, red, alpha, which matches BGRA32, so
                // no reordering is needed.
                case 32:
                    textureFormat = TextureFormat.BGRA32;
                    break;
                case 24:
                    textureFormat = TextureFormat.RGB24;
                    break;
                case 16:
                    textureFormat = TextureFormat.RGBA4444;
                    break;
                default:
                    Debug.LogWarning("Unsupported bits per pixel number " + imageEntry.BitsPerPixel);
                    return null;
            }

            if (imageEntry.ImageDataOffsetFromFileBeginning < 0 || imageEntry.ImageDataOffsetFromFileBeginning > data.Length - BitmapInfoHeaderBytes)
            {
                Debug.LogWarning("Bitmap header offset " + imageEntry.ImageDataOffsetFromFileBeginning + " lies outside of the file data.");
                return null;
            }

            var texture = new Texture2D(imageEntry.Width, imageEntry.Height, textureFormat, false);
            var bitmapInfoHeader = new BitmapInfoHeader(data, imageEntry.ImageDataOffsetFromFileBeginning);

            if (bitmapInfoHeader.CompressionMethod != 0)
            {
                Debug.LogWarning("Bitmap compression method " + bitmapInfoHeader.CompressionMethod + " is not supported.");
                return null;
            }

            // HeaderSize comes from file bytes and can be negative or huge; bounding it keeps the
            // pixel start inside the data.
            if (bitmapInfoHeader.HeaderSize < 0 || bitmapInfoHeader.HeaderSize > data.Length - imageEntry.ImageDataOffsetFromFileBeginning)
            {
                Debug.LogWarning("Bitmap header size " + bitmapInfoHeader.HeaderSize + " exceeds the file data.");
                return null;
            }

            // A zero size is allowed for uncompressed bitmaps, so everything after the header is
            // taken as pixel data. Example: 1000 bytes of data, offset 22 and header 40 give 938.
            if (bitmapInfoHeader.ImageSizeInBytes <= 0)
            {
                bitmapInfoHeader.ImageSizeInBytes = data.Length - imageEntry.ImageDataOffsetFromFileBeginning - bitmapInfoHeader.HeaderSize;
            }

            if (bitmapInfoHeader.ImageSizeInBytes > data.Length - imageEntry.ImageDataOffsetFromFileBeginning - bitmapInfoHeader.HeaderSize)
            {
                Debug.LogWarning("Bitmap image size " + bitmapInfoHeader.ImageSizeInBytes + " exceeds the file data.");
                return null;
            }

            var imageBytes = new byte[bitmapInfoHeader.ImageSizeInBytes];
            Array.ConstrainedCopy(data, imageEntry.ImageDataOffsetFromFileBeginning + bitmapInfoHeader.HeaderSize, imageBytes, 0, imageBytes.Length);

            // RGB24 expects red first while the file holds blue first, so the first and third
            // bytes of each 3-byte triple are swapped in place.
            if (imageEntry.BitsPerPixel == 24)
            {
                for (var i = 0; i + 2 < imageBytes.Length; i += 3)
                {
                    var blue = imageBytes[i];
                    imageBytes[i] = imageBytes[i + 2];
                    imageBytes[i + 2] = blue;
                }
            }

            texture.LoadRawTextureData(imageBytes);
            texture.Apply();

            return texture;
        }
    }
}
