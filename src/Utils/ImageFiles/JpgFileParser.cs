/*
 * Recognises a JPEG by comparing its first three bytes with JpgFileBytes, and decodes the whole
 * file with Unity's LoadImage as a single image entry.
 */
using UnityEngine;

namespace Scripts.Utils.ImageFiles
{
    public class JpgFileParser : ImageFileParserBase
    {
        private static readonly byte[] JpgFileBytes = { 0xff, 0xd8, 0xff };
        private readonly IImageEntry[] _imageEntries = { new EmptyImageEntry() };

        public override IImageEntry[] ImageEntries { get { return _imageEntries; } }

        public override bool ParseFileConfiguration(byte[] bytes)
        {
            if (bytes.Length < JpgFileBytes.Length)
            {
                return false;
            }

            for (var i = 0; i < JpgFileBytes.Length; i++)
            {
                if (JpgFileBytes[i] != bytes[i])
                {
                    return false;
                }
            }

            return true;
        }

        public override Texture2D GetTexture(IImageEntry icoImageEntry, byte[] bytes)
        {
            // The 1x1 size is only a starting value, since LoadImage resizes the texture to the
            // decoded image; the entry argument is not used.
            var texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
            texture.LoadImage(bytes);
            return texture;
        }
    }
}
