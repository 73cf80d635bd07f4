/*
 * Placeholder entry with zero size and index 0, used by formats that hold a single image.
 */
namespace Scripts.Utils.ImageFiles
{
    public struct EmptyImageEntry : IImageEntry
    {
        public int Width { get { return 0; } }
        public int Height { get { return 0; } }
        public int Index { get { return 0; } }
    }
}
