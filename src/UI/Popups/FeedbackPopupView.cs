/*
 * Binds the two answer buttons of the feedback popup to its controller and tells the controller
 * before every close, so the controller can decide whether to report a dismissal.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class FeedbackPopupView : PopupView
    {
        [SerializeField] private Button _satisfiedButton;
        [SerializeField] private Button _unsatisfiedButton;
        /// <summary>
        /// Serialized so one view class can serve either feedback variant; PopupType reports
        /// whatever value is set here.
        /// </summary>
        [SerializeField] private Popups _popupType;

        private IFeedbackPopupController _controller;
        
        public override Popups PopupType => _popupType;

        public override IPopupController Controller
        {
            get => _controller;
            // A controller of any other type is stored as null.
            set =>  _controller = value as IFeedbackPopupController;
        }

        public override void Initialize() { }

        public override void Close()
        {
            _controller.OnViewClosed();
            base.Close();
        }

        protected void Awake()
        {
            _satisfiedButton.onClick.AddListener(OnSatisfied);
            _unsatisfiedButton.onClick.AddListener(OnUnsatisfied);
        }

        protected void OnDestroy()
        {
            // Unity's overloaded null check also catches buttons already destroyed along with the
            // view.
            if (_satisfiedButton != null) _satisfiedButton.onClick.RemoveAllListeners();
            if (_unsatisfiedButton != null) _unsatisfiedButton.onClick.RemoveAllListeners();
        }
        
        private void OnUnsatisfied()
        {
            _controller.OnUnsatisfied();
        }

        private void OnSatisfied()
        {
            _controller.OnSatisfied();
        }
    }
}
