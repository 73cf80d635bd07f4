/*
 * Unity view for a yes/no popup. It shows the controller's message. On a yes, no or overlay click
 * it runs the controller's matching action and then closes itself. The controller is assigned
 * through Controller as an IYesNoPopupController before Initialize.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class YesNoPopupView : PopupView
    {
        [SerializeField]
        private TextMeshProUGUI messageLabel = default;

        [SerializeField]
        private Button yesButton = default;

        [SerializeField]
        private Button noButton = default;

        [SerializeField]
        private Button overlayButton = default;

        public override Popups PopupType => Popups.YesNoPopup;

        private IYesNoPopupController _controller;

        public override IPopupController Controller
        {
            get
            {
                return _controller;
            }
            set
            {
                _controller = value as IYesNoPopupController;
            }
        }

        public override void Initialize()
        {
            messageLabel.text = _controller.MessageText;
        }

        protected void Start()
        {
            yesButton.onClick.AddListener(OnYesButton);
            noButton.onClick.AddListener(OnNoButton);
            // Overlay clicks take the same path as No, including running the no callback.
            overlayButton.onClick.AddListener(OnNoButton);
        }

        protected void OnDestroy()
        {
            yesButton.onClick.RemoveAllListeners();
            noButton.onClick.RemoveAllListeners();
            overlayButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// The action runs before Close, so the callback sees the popup still open; Close runs even
        /// when the action is null.
        /// </summary>
        private void OnYesButton()
        {
            if (_controller.OnYesButtonAction != null)
            {
                _controller.OnYesButtonAction();
            }

            Close();
        }

        private void OnNoButton()
        {
            if (_controller.OnNoButtonAction != null)
            {
                _controller.OnNoButtonAction();
            }

            Close();
        }
    }
}
