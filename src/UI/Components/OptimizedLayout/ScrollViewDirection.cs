/*
 * The two scroll axes a scroll view can be set to.
 */
namespace Scripts.UI.Components.OptimizedLayout
{
    public enum ScrollViewDirection
    {
        Horizontal,
        Vertical
    }
}
