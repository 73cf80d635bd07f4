/*
 * Cast-disconnect popup controller exposing a device name and a stop-casting action.
 */
namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface ICastDisconnectPopupController : IPopupController
    {
        void OnStopCasting();

        string DeviceName { get; }
    }
#pragma warning restore
}
