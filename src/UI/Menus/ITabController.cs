/*
 * Tab controller hooks for before-initialize, before-open, before-close and before-terminate.
 */
namespace Scripts.UI.Menus
{
#pragma warning disable
    public interface ITabController
    {
        void OnBeforeInitialize(ITabView view);

        void OnBeforeTabOpen();
        void OnBeforeTabClose();

        void OnBeforeTerminate();
    }
#pragma warning restore
}
