using UnityEngine;

namespace Scripts.MindMap.Data
{
    /// <summary>
    /// Contains and information about image data to save and load, as loading/saving request result.
    /// </summary>
    public class ImportedImageData
    {
        public const string NodeImageTag = "node_image";
        public string ImageId;
        public Texture2D Texture;
        public string FilePath;
        public string Url;
        public bool IsFavicon;
        public bool IsMemoryOnly;
        public Vector2 CropPosition;
        public Vector2 CropSize;
    }
}
