/*
 * Unity view for a confirmation popup with a checkbox. Initialize copies the title, message, hint
 * and starting checkbox state from an IYesNoCheckboxPopupController, and button clicks are
 * forwarded to that controller. Unlike the plain yes/no view, this view does not close itself on a
 * click. Closing goes through Close, which first notifies the controller. The controller reads the
 * user's choice through CheckboxValue.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class YesNoCheckboxPopupView : PopupView
    {
        [SerializeField]
        private TextMeshProUGUI _messageLabel = default;

        [SerializeField]
        private TextMeshProUGUI _titleLabel = default;

        [SerializeField]
        private TextMeshProUGUI _checkboxHintLabel = default;

        [SerializeField]
        private Toggle _checkbox = default;

        [SerializeField]
        private Button _yesButton = default;

        [SerializeField]
        private Button _noButton = default;

        [SerializeField]
        private Button _overlayButton = default;

        /// <summary>
        /// Reads the live toggle at the time of the call, not the value set in Initialize.
        /// </summary>
        public bool CheckboxValue => _checkbox.isOn;

        private IYesNoCheckboxPopupController _controller;

        public override Popups PopupType => Popups.YesNoCheckbox;

        public override IPopupController Controller
        {
            get
            {
                return _controller;
            }
            set
            {
                _controller = value as IYesNoCheckboxPopupController;
            }
        }

        public override void Initialize()
        {
            _messageLabel.text = _controller.MessageText;
            _titleLabel.text = _controller.TitleText;
            _checkboxHintLabel.text = _controller.CheckboxHintText;
            _checkbox.isOn = _controller.CheckBoxValue;
        }

        public override void Close()
        {
            _controller.OnPopupClosed();
            base.Close();
        }

        /// <summary>
        /// Listeners are added in Start and all removed in OnDestroy, so each button has only these
        /// handlers while the view lives.
        /// </summary>
        protected void Start()
        {
            _yesButton.onClick.AddListener(OnYesButton);
            _noButton.onClick.AddListener(OnNoButton);
            // A click on the overlay counts as No.
            _overlayButton.onClick.AddListener(OnNoButton);
        }

        protected void OnDestroy()
        {
            _yesButton.onClick.RemoveAllListeners();
            _noButton.onClick.RemoveAllListeners();
            _overlayButton.onClick.RemoveAllListeners();
        }

        private void OnYesButton()
        {
            _controller.OnYesButtonClicked();
        }

        private void OnNoButton()
        {
            _controller.OnNoButtonClicked();
        }
    }
}
