/*
 * Rate-app popup controller with rate, cancel and view-closed callbacks.
 */
namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IRateAppPopupController : IPopupController
    {
        void OnRateApp();
        void OnCancelRateApp();
        void OnViewClosed();
    }
#pragma warning restore
}
