/*
 * Unity view for the cast-connecting popup. It shows the device name and passes its initialize,
 * hide and close steps to the controller before the base behaviour runs.
 */
using TMPro;
using UnityEngine;

namespace Scripts.UI.Popups
{
    public class CastConnectingPopupView : PopupView
    {
        [SerializeField] private TextMeshProUGUI _deviceNameLabel = null;

        private ICastConnectingPopupController _controller;

        public override IPopupController Controller
        {
            get => _controller;
            set => _controller = value as ICastConnectingPopupController;
        }

        public override Popups PopupType => Popups.CastConnecting;

        public override void Initialize()
        {
            // The label is filled before the controller runs, since the controller may close the
            // view straight away.
            _deviceNameLabel.text = _controller.DeviceName;
            _controller.OnViewInitialized();
        }

        public override void Hide()
        {
            _controller.OnViewHidden();
            base.Hide();
        }

        public override void Close()
        {
            _controller.OnViewClosed();
            base.Close();
        }
    }
}
