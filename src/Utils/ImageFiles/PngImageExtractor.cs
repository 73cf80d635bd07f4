/*
 * Decodes an icon entry whose data is a complete embedded image file: it copies the entry's byte
 * range out and passes it to Unity's LoadImage.
 */
using System;
using UnityEngine;

namespace Scripts.Utils.ImageFiles
{
    public class PngImageExtractor : ImageExtractorBase
    {
        public override Texture2D ExtractTexture(byte[] data, IcoImageEntry imageEntry)
        {
            // Rejects ranges outside the data; an offset past the end makes the right-hand side
            // negative, so every size fails.
            if (imageEntry.ImageDataOffsetFromFileBeginning < 0 || imageEntry.ImageDataBytesNumber < 0 ||
                imageEntry.ImageDataBytesNumber > data.Length - imageEntry.ImageDataOffsetFromFileBeginning)
            {
                Debug.LogWarning("Image data lies outside of the file data.");
                return null;
            }

            var texture = new Texture2D(2, 2);
            var imageBytes = new byte[imageEntry.ImageDataBytesNumber];
            Array.ConstrainedCopy(data, imageEntry.ImageDataOffsetFromFileBeginning, imageBytes, 0, imageEntry.ImageDataBytesNumber);
            // Null is returned when LoadImage cannot decode the bytes.
            return texture.LoadImage(imageBytes) ? texture : null;
        }
    }
}
