/*
 * Cast-connecting popup controller exposing a device name, with view initialized, hidden and
 * closed callbacks.
 */
namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface ICastConnectingPopupController : IPopupController
    {
        string DeviceName { get; }

        void OnViewInitialized();
        void OnViewHidden();
        void OnViewClosed();
    }
#pragma warning restore
}
