/*
 * Tab view lifecycle: initialize with a controller, then open, close and terminate.
 */
namespace Scripts.UI.Menus
{
#pragma warning disable
    public interface ITabView
    {
        void Initialize(ITabController controller);

        void Open();
        void Close();

        void Terminate();
    }
#pragma warning restore
}
