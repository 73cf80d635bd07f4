using UnityEngine;
using UnityEngine.Serialization;

namespace Scripts.MindMap.Resources
{
    [System.Serializable]
    public class BackgroundImageData
    {
        public string Id;
        /// <summary>
        /// Filled at runtime for user images only; built-in images are identified by Id.
        /// </summary>
        [HideInInspector]
        public string FilePath;
        
        // A new background image will be inserted at position 0 and the order of other images will be shifted up.
        // If our app does not have new features of the same kind there is no need to change interface because of this
        // index.
        public int OrderId;

        public Texture2D PreviewTexture;

        /// <summary>
        /// Id under which the full-size texture is registered with the import manager, used to
        /// unload it later.
        /// </summary>
        [HideInInspector]
        public string ImportedBackgroundImageId;

        public Texture BackgroundTexture;

        [FormerlySerializedAs("TextureRealWidth")]
        public int BackgroundImageWidth;

        [FormerlySerializedAs("TextureRealHeight")]
        public int BackgroundImageHeight;

        [HideInInspector]
        public bool IsBuiltIn;
    }
}
