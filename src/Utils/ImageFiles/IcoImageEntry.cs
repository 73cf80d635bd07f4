/*
 * Holds one 16-byte icon directory entry decoded from the file bytes, together with its position
 * in the directory.
 */
namespace Scripts.Utils.ImageFiles
{
    public struct IcoImageEntry : IImageEntry
    {
        private readonly int _index;

        public int ImageWidth;
        public int ImageHeight;
        public byte NumberOfColors;
        public int ColorPlanes;
        public int BitsPerPixel;
        public int ImageDataBytesNumber;
        public int ImageDataOffsetFromFileBeginning;

        /// <summary>
        /// Width, height and colour count are single bytes and byte 3 is skipped. Planes and bit
        /// depth follow at 2 bytes each, then size and offset at 4 bytes each. bytesOffset must
        /// leave 16 bytes in the array.
        /// </summary>
        public IcoImageEntry(byte[] bytes, int bytesOffset, int index)
        {
            ImageWidth = bytes[bytesOffset];
            ImageHeight = bytes[bytesOffset + 1];
            NumberOfColors = bytes[bytesOffset + 2];
            ColorPlanes = bytes.Read2BytesLittleEndian(bytesOffset + 4);
            BitsPerPixel = bytes.Read2BytesLittleEndian(bytesOffset + 6);
            ImageDataBytesNumber = bytes.Read4BytesLittleEndian(bytesOffset + 8);
            ImageDataOffsetFromFileBeginning = bytes.Read4BytesLittleEndian(bytesOffset + 12);

            _index = index;
        }

        public int Width { get { return ImageWidth; } }
        public int Height { get { return ImageHeight; } }
        /// <summary>
        /// Position in the directory, which IcoFileParser.GetTexture uses to look the entry up
        /// again.
        /// </summary>
        public int Index { get { return _index; } }

        public override string ToString()
        {
            return string.Format("width: {0} height: {1} numberOfColors: {2} colorPlanes: {3} bitsPerPixel: {4} imageDataBytesNumber: {5} imageDataOffseetFromFileBeggining: {6}", ImageWidth, ImageHeight, NumberOfColors, ColorPlanes, BitsPerPixel, ImageDataBytesNumber, ImageDataOffsetFromFileBeginning);
        }
    }
}
