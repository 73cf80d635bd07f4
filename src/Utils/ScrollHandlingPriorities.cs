/*
 * Scroll handling priorities: tutorial blocker at 0, camera scroll at 1.
 */
namespace Scripts.Utils
{
#pragma warning disable
    public enum ScrollHandlingPriorities
    {
        TutorialBlocker = 0,
        CameraScroll = 1,
    }
#pragma warning restore
}
