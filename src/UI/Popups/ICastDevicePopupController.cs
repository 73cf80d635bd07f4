/*
 * Cast device popup controller: an array of available devices, a selection callback, and view
 * initialized and closed callbacks.
 */
using Scripts.Cast;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface ICastDevicePopupController : IPopupController
    {
        CastDeviceInfo[] AvailableCastDevices { get; }

        void OnCastDeviceSelected(CastDeviceInfo info);
        void OnViewInitialized();

        void OnViewClosed();
    }
#pragma warning restore
}
