/*
 * Extension helpers that build little-endian integers from a byte array; a four-byte read comes
 * out negative when the high bit of the last byte is set.
 */
namespace Scripts.Utils.ImageFiles
{
    public static class ByteHelper
    {
        public static int Read2BytesLittleEndian(this byte[] array, int index)
        {
            return array[index] + (array[index + 1] << 8);
        }

        public static int Read4BytesLittleEndian(this byte[] array, int index)
        {
            return array[index] + (array[index + 1] << 8) + (array[index + 2] << 16) + (array[index + 3] << 24);
        }
    }
}
