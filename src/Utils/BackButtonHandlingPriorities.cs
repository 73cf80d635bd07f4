/*
 * Back button handling priorities, with explicit ordered values from 0 to 3.
 */
namespace Scripts.Utils
{
#pragma warning disable
    public enum BackButtonHandlingPriorities
    {
        TutorialBlocker = 0,
        Popups = 1,
        Menus = 2,
        QuitApplication = 3,
    }
#pragma warning restore
}
