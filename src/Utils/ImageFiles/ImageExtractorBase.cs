/*
 * Common contract for decoders that turn one icon entry's bytes into a texture.
 */
using UnityEngine;

namespace Scripts.Utils.ImageFiles
{
    public abstract class ImageExtractorBase
    {
        public abstract Texture2D ExtractTexture(byte[] data, IcoImageEntry imageEntry);
    }
}
