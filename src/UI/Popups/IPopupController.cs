/*
 * Base popup controller: popup type, assignable view, name, and terminate.
 */
namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IPopupController
    {
        Popups PopupType { get; }
        PopupView View { get; set; }

        string PopupName { get; }

        void Terminate();
    }
#pragma warning restore
}
