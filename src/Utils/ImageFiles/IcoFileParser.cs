/*
 * Reads an icon container: a 6-byte header followed by 16-byte directory entries, each of which
 * becomes an IcoImageEntry. GetTexture then picks a decoder for the chosen entry by its bit depth
 * and decodes it from the same byte array. ParseFileConfiguration has to succeed before GetTexture
 * is called, since only it fills the entry arrays.
 */
using UnityEngine;

namespace Scripts.Utils.ImageFiles
{
    public class IcoFileParser : ImageFileParserBase
    {
        private IcoImageEntry[] _icoImageEntries;
        /// <summary>
        /// The same entries exposed through the interface; both arrays share the same indexes.
        /// </summary>
        private IImageEntry[] _imageEntries;
        public override IImageEntry[] ImageEntries { get { return _imageEntries; } }

        public override bool ParseFileConfiguration(byte[] bytes)
        {
            if (bytes.Length < 6 || bytes[0] != 0x00 || bytes[1] != 0x00)
            {
                Debug.LogWarning("Failed to extract image, unssuported file structure");
                return false;
            }

            var imageType = bytes[2]; 
            if (imageType != 0x01)
            {
                Debug.LogWarning("Failed to extract image, because of unsupported image type: " + imageType);
                return false;
            }

            // Only the low byte of the count is read, so there are at most 255 entries, each
            // needing 16 bytes after the header.
            var numberOfImages = bytes[4];
            if (6 + numberOfImages * 16 > bytes.Length)
            {
                Debug.LogWarning("Failed to extract image, image directory exceeds the file data");
                return false;
            }

            _icoImageEntries = new IcoImageEntry[numberOfImages];
            _imageEntries = new IImageEntry[numberOfImages];

            var imageEntryOffset = 6;
            for (var i = 0; i < numberOfImages; i++)
            {
                var icoImageEntry = new IcoImageEntry(bytes, imageEntryOffset, i);
                _icoImageEntries[i] = icoImageEntry;
                _imageEntries[i] = icoImageEntry;
                imageEntryOffset += 16;
            }

            return true;
        }

        public override Texture2D GetTexture(IImageEntry icoImageEntry, byte[] bytes)
        {
            // An out-of-range index yields Unity's shared white texture rather than null.
            if (icoImageEntry.Index >= _icoImageEntries.Length)
            {
                return Texture2D.whiteTexture;
            }

            var icoImage = _icoImageEntries[icoImageEntry.Index];
            var dataExtractor = SelectImageExtractor(icoImage);
            return dataExtractor.ExtractTexture(bytes, icoImage);
        }

        private ImageExtractorBase SelectImageExtractor(IcoImageEntry icoImageEntry)
        {
            // Depth 0, or any other value not listed, goes to the PNG decoder; a new extractor is
            // created on each call.
            switch (icoImageEntry.BitsPerPixel)
            {
                case 32:
                case 24:
                case 16:
                    return new BmpImageExtractor();
                case 8:
                case 4:
                case 1:
                    return new BmpWithPaletteImageExtractor();
                default:
                    return new PngImageExtractor();
            }
        }
    }
}
