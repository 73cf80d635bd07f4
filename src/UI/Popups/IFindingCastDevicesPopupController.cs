/*
 * Device-search popup controller with view initialized and close callbacks.
 */
namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IFindingCastDevicesPopupController : IPopupController
    {
        void OnViewInitialized();

        void OnViewClose();
    }
#pragma warning restore
}
