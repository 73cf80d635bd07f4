/*
 * Decodes the 40-byte bitmap info header that precedes an icon image's pixel data into plain
 * integer fields. The BMP extractors use these fields to check compression, header size and image
 * size before they copy any pixels.
 */
namespace Scripts.Utils.ImageFiles
{
    public struct BitmapInfoHeader
    {
        public int HeaderSize;
        public int BitmapWidthInPixels;
        public int BitmapHeightInPixels;
        public int ColorPlanes;
        public int BitsPerPixel;
        public int CompressionMethod;
        public int ImageSizeInBytes;
        public int HorizontalResolution;
        public int VerticalResolution;
        public int NumberOfColorsInPalette;
        public int NumberOfImportantColorsUsed;
        /// <summary>
        /// Reads each field at its fixed offset from the header start; the two 2-byte fields are
        /// planes and bit depth at +12 and +14. No bounds are checked here, so the caller must
        /// leave 40 bytes after offset, which both extractors verify first. Four-byte values whose
        /// top bit is set come out negative.
        /// </summary>
        public BitmapInfoHeader(byte[] imageBytes, int offset)
        {
            HeaderSize = imageBytes.Read4BytesLittleEndian(offset);
            BitmapWidthInPixels = imageBytes.Read4BytesLittleEndian(offset + 4);
            BitmapHeightInPixels = imageBytes.Read4BytesLittleEndian(offset + 8);
            ColorPlanes = imageBytes.Read2BytesLittleEndian(offset + 12);
            BitsPerPixel = imageBytes.Read2BytesLittleEndian(offset + 14);
            CompressionMethod = imageBytes.Read4BytesLittleEndian(offset + 16);
            ImageSizeInBytes = imageBytes.Read4BytesLittleEndian(offset + 20);
            HorizontalResolution = imageBytes.Read4BytesLittleEndian(offset + 24);
            VerticalResolution = imageBytes.Read4BytesLittleEndian(offset + 28);
            NumberOfColorsInPalette = imageBytes.Read4BytesLittleEndian(offset + 32);
            NumberOfImportantColorsUsed = imageBytes.Read4BytesLittleEndian(offset + 36);
        }

        /// <summary>
        /// Debug text listing every field under a dib prefix.
        /// </summary>
        public override string ToString()
        {
            return string.Format("dibHeaderSize: {0} dibBitmapWidthInPixels: {1} dibBitmapHeightInPixels: {2} dibColorPlanes: {3} dibBitsPerPixel: {4} dibCompressionMethod: {5} dibImageSizeInBytes: {6} dibHorizontalResolution: {7} dibVerticalResolution: {8} dibNumberOfColorsInPalette: {9} dibNumberOfImportantColorsUsed: {10}", HeaderSize, BitmapWidthInPixels, BitmapHeightInPixels, ColorPlanes, BitsPerPixel, CompressionMethod, ImageSizeInBytes, HorizontalResolution, VerticalResolution, NumberOfColorsInPalette, NumberOfImportantColorsUsed);
        }
    }
}
