/*
 * Controller for the AR permission prompt. Allow asks the ARCore manager for permissions and
 * closes only if they are granted, while Deny closes directly. On close, the camera's AR mode and
 * the optional callback both receive the manager's current permission state.
 */
using System;
using Scripts.ARCoreExtensions;
using Scripts.Utils;
using Scripts.Utils.ARCore;

namespace Scripts.UI.Popups
{
    public class AllowARPermissionsPopup : IAllowARPermissionsPopupController
    {
        private readonly ARCoreManager _arCoreManager;
        private readonly MindMapCamera _mindMapCamera;

        private readonly Action<bool> _callback;

        public AllowARPermissionsPopup(Action<bool> callback = null)
        {
            _callback = callback;

            _arCoreManager = ServiceLocator.Resolve<ARCoreManager>();
            _mindMapCamera = ServiceLocator.Resolve<MindMapCamera>();
        }

        public Popups PopupType => Popups.AllowARPermissionsPopup;

        public PopupView View { get; set; }

        public string PopupName => "Allow AR Permissions Popup";

        public void Terminate()
        {
        }

        public void OnAllowPermissions()
        {
            _arCoreManager.RequestPermissions(OnRequestPermissionsResult);
        }

        private void OnRequestPermissionsResult(bool result)
        {
            // A refusal leaves the prompt open, so the user can press Allow again or deny.
            if (result)
            {
                View.Close();
            }
        }

        public void OnDenyPermissions()
        {
            View.Close();
        }

        public void OnViewClosed()
        {
            // Read at close time, so the result reflects the permission state however the prompt
            // was closed.
            _mindMapCamera.IsAR = _arCoreManager.IsPermissionsGranted;
            _callback?.Invoke(_arCoreManager.IsPermissionsGranted);
        }
    }
}
