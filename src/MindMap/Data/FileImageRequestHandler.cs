/*
 * Loads a local image file into a texture for an import request and reports each failure through
 * ImportError, using the public message constants.
 */
using System;
using System.Collections;
using System.IO;
using Scripts.MindMap.Data;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Data
{
    public class FileImageRequestHandler : ImageRequestHandlerBase
    {
        public const string ImageFileDoesntExistError = "Failed to load image, file doesn't exist.";
        public const string FailedToReadImage = "Failed to read image.";
        public const string FailedToConvertImageError = "Failed to convert image.";

        public FileImageRequestHandler()
        {
        }

        /// <summary>
        /// Claims only requests whose FilePath names an existing file.
        /// </summary>
        public override bool CanHandle(ImportImageRequest importRequest)
        {
            return !string.IsNullOrEmpty(importRequest.FilePath) && File.Exists(importRequest.FilePath);;
        }

        public override IEnumerator Import(ImportImageRequest importRequest)
        {
            // Waits one frame before touching the disk, then checks existence again, because the
            // file can be gone by the time Import runs after CanHandle.
            yield return null;

            if (!File.Exists(importRequest.FilePath))
            {
                importRequest.ImportError = ImageFileDoesntExistError;
                yield break;
            }

            byte[] bytes;

            try
            {
                bytes = File.ReadAllBytes(importRequest.FilePath);
            }
            catch (Exception e)
            {
                // Read errors are logged and turned into FailedToReadImage instead of escaping the
                // coroutine.
                Log.Exception(e);
                importRequest.ImportError = FailedToReadImage;
                yield break;
            }

            // 2x2 is a placeholder: LoadImage replaces the size with the decoded one and returns
            // false for data it cannot decode.
            Texture2D texture = new Texture2D(2, 2);
            if (!texture.LoadImage(bytes))
            {
                importRequest.ImportError = FailedToConvertImageError;
                yield break;
            }

            // Set only after a successful decode, so ImportedImage stays null whenever this method
            // sets ImportError.
            importRequest.ImportedImage = Factory.CreateFromTexture2D(importRequest, texture);
        }
    }
}
