/*
 * Unity view for the AR permission prompt that wires its Allow and Cancel buttons to the
 * controller and notifies the controller before closing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class AllowARPermissionsPopupView : PopupView
    {
        [SerializeField] private Button _cancelButton = null;
        [SerializeField] private Button _allowButton = null;

        private IAllowARPermissionsPopupController _controller;

        public override IPopupController Controller
        {
            get => _controller;
            set => _controller = value as IAllowARPermissionsPopupController;
        }

        public override Popups PopupType => Popups.AllowARPermissionsPopup;

        public override void Initialize()
        {
        }

        public override void Close()
        {
            // Notifies the controller before the base close, so the camera mode and callback are
            // settled while the view still exists.
            _controller.OnViewClosed();
            base.Close();
        }

        protected void Awake()
        {
            _cancelButton.onClick.AddListener(OnCancelClicked);
            _allowButton.onClick.AddListener(OnAllowClicked);
        }

        protected void OnDestroy()
        {
            // Unity-destroyed buttons compare equal to null, so the checks skip listener removal
            // for buttons already torn down.
            if (_cancelButton != null)
            {
                _cancelButton.onClick.RemoveAllListeners();
            }

            if (_allowButton != null)
            {
                _allowButton.onClick.RemoveAllListeners();
            }
        }

        private void OnAllowClicked()
        {
            _controller.OnAllowPermissions();
        }

        private void OnCancelClicked()
        {
            _controller.OnDenyPermissions();
        }
    }
}
