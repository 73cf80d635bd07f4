/*
 * Permission popup controller with allow, deny and view-closed callbacks for AR permissions.
 */
namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IAllowARPermissionsPopupController : IPopupController
    {
        void OnAllowPermissions();
        void OnDenyPermissions();

        void OnViewClosed();
    }
#pragma warning restore
}
