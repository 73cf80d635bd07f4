/*
 * Unity view for the no-device popup that only wires its Retry and Learn More buttons to the
 * controller and removes the listeners on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class CastDeviceNotFoundPopupView : PopupView
    {
        [SerializeField] private Button _learnMoreButton = null;
        [SerializeField] private Button _retryButton = null;

        private ICastDeviceNotFoundPopupController _controller;

        public override IPopupController Controller
        {
            get => _controller;
            set => _controller = value as ICastDeviceNotFoundPopupController;
        }

        public override Popups PopupType => Popups.CastDeviceNotFound;

        public override void Initialize()
        {
        }

        protected void Awake()
        {
            _retryButton.onClick.AddListener(OnRetryClicked);
            _learnMoreButton.onClick.AddListener(OnLearnMoreClicked);
        }

        protected void OnDestroy()
        {
            // Unity-destroyed buttons compare equal to null, so only live buttons have their
            // listeners removed.
            if (_retryButton != null)
            {
                _retryButton.onClick.RemoveAllListeners();
            }

            if (_learnMoreButton != null)
            {
                _learnMoreButton.onClick.RemoveAllListeners();
            }
        }

        private void OnLearnMoreClicked()
        {
            // Clicks are ignored before a controller is assigned, or when the assigned controller
            // is of another type, since the setter's cast then leaves null.
            if (_controller != null)
            {
                _controller.OnLearnMore();
            }
        }

        private void OnRetryClicked()
        {
            if (_controller != null)
            {
                _controller.OnRetry();
            }
        }
    }
}
