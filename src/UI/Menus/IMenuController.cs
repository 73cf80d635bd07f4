/*
 * Base menu controller: type, assignable view, name, plus view-closed and terminate hooks.
 */
namespace Scripts.UI.Menus
{
#pragma warning disable
    public interface IMenuController
    {
        Menus MenuType { get; }
        MenuView View { get; set; }

        string MenuName { get; }

        void OnViewClosed();
        void Terminate();
    }
#pragma warning restore
}
