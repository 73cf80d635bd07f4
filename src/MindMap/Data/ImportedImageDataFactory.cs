/*
 * Builds the result record for a finished import from its request and the loaded texture.
 */
using UnityEngine;

namespace Scripts.MindMap.Data
{
    /// <summary>
    /// Factory type used to create <see cref="ImportedImageData" /> instances.
    /// </summary>
    public class ImportedImageDataFactory
    {
        #region Create Image Data

        /// <summary>
        /// Copies id, source, memory-only, favicon and crop fields; IsCropped,
        /// ShouldAdjustSourceSize and MaxSize are not carried over.
        /// </summary>
        public ImportedImageData CreateFromTexture2D(ImportImageRequest importRequest, Texture2D texture)
        {
            var imageData = new ImportedImageData
            {
                ImageId = importRequest.ImageId,
                FilePath = importRequest.FilePath,
                Url = importRequest.Url,
                Texture = texture,
                IsMemoryOnly = importRequest.IsMemoryOnly,
                IsFavicon = importRequest.IsFavicon,
                CropPosition = importRequest.CropPosition,
                CropSize = importRequest.CropSize,
            };

            return imageData;
        }

        #endregion
    }
}
