/*
 * Recognises a PNG by comparing its first eight bytes with PngFileBytes, and decodes the whole
 * file with Unity's LoadImage, exposing one placeholder entry.
 */
using UnityEngine;

namespace Scripts.Utils.ImageFiles
{
    public class PngFileParser : ImageFileParserBase
    {
        private static readonly byte[] PngFileBytes = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private readonly IImageEntry[] _imageEntries = { new EmptyImageEntry() };
        public override IImageEntry[] ImageEntries { get { return _imageEntries; } }

        public override bool ParseFileConfiguration(byte[] bytes)
        {
            if (bytes.Length < PngFileBytes.Length)
            {
                return false;
            }

            for (var i = 0; i < PngFileBytes.Length; i++)
            {
                if (bytes[i] != PngFileBytes[i])
                {
                    return false;
                }
            }
            return true;
        }

        public override Texture2D GetTexture(IImageEntry icoImageEntry, byte[] bytes)
        {
            // LoadImage replaces the 2x2 size with the decoded size; the entry argument is not
            // used because the file holds a single image.
            var texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            texture.LoadImage(bytes);
            return texture;
        }
    }
}
