/*
 * Device-not-found popup controller offering retry and learn-more actions.
 */
namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface ICastDeviceNotFoundPopupController : IPopupController
    {
        void OnRetry();
        void OnLearnMore();
    }
#pragma warning restore
}
