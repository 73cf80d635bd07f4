/*
 * Describes one image to import: where it comes from, as file path or URL, crop and size options,
 * its priority in the queue, and the fields the import fills in, namely progress, result and
 * error.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using Scripts.Utils;

namespace Scripts.MindMap.Data
{
    /// <summary>
    /// Contains information about one image to load.
    /// </summary>
    public class ImportImageRequest
    {
        public string ImageId;
        public string FilePath;
        public string Url;

        public float ImportProgress;

        public bool IsLoaded;
        public bool IsFavicon;
        public bool IsMemoryOnly;
        public bool IsCropped;
        public bool ShouldAdjustSourceSize;

        public string ImportError;

        public Vector2 CropPosition;
        public Vector2 CropSize;

        /// <summary>
        /// Higher values are imported first.
        /// </summary>
        public int LoadingPriority;
        public int MaxSize;

        public ImportedImageData ImportedImage;
        public Action<ImportImageRequest> OnLoadingCompleted;
        public Action<ImportImageRequest> OnLoadingFailed;

        /// <summary>
        /// True whenever ImportError has any text.
        /// </summary>
        public bool IsFailed => !string.IsNullOrEmpty(ImportError);
    }
}
