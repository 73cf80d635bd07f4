/*
 * Loading menu controller that only adds a view-initialized callback.
 */
namespace Scripts.UI.Menus
{
#pragma warning disable
    public interface ILoadingMindMapMenuController : IMenuController
    {
        void OnViewInitialized();
    }
#pragma warning restore
}
