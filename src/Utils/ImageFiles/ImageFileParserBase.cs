/*
 * Common contract for image file readers: check and parse the bytes first, then list the entries
 * and decode one of them into a texture.
 */
using UnityEngine;

namespace Scripts.Utils.ImageFiles
{
    public abstract class ImageFileParserBase
    {
        public abstract IImageEntry[] ImageEntries { get; }

        public abstract bool ParseFileConfiguration(byte[] bytes);

        public abstract Texture2D GetTexture(IImageEntry icoImageEntry, byte[] bytes);
    }
}
