/*
 * Image entry with width, height and an index.
 */
namespace Scripts.Utils.ImageFiles
{
#pragma warning disable
    public interface IImageEntry
    {
        int Width { get; }
        int Height { get; }
        int Index { get; }
    }
#pragma warning restore
}
