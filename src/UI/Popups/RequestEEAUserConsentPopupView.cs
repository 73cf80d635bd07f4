/*
 * Connects the consent popup's four buttons to its controller and publishes before-initialize and
 * before-close streams. Awake creates the two subjects and routes each button click to the
 * matching controller call, dropping clicks while no controller is set. Initialize first signals
 * before-initialized, then runs the base setup, then binds the controller's purchase-button
 * interactability until the next close or re-initialize. Close signals before-closed, which
 * triggers the controller's OnBeforePopupClosed, and then runs the base close.
 */
using Scripts.Utils;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class RequestEEAUserConsentPopupView : OrientationAdjustingPopupView<RequestEEAUserConsentPopupView, RequestEEAUserConsentPanel>
    {
#pragma warning disable 0649
        [SerializeField]
        private Button _acceptButton;
        [SerializeField]
        private Button _declineButton;
        [SerializeField]
        private Button _purchasePremiumButton;
        [SerializeField]
        private Button _learnMoreButton;
        public RectTransform TitleRectTransform;
        public RectTransform DescriptionRectTransform;
        public RectTransform AcceptButtonRectTransform;
        public RectTransform DeclineButtonRectTransform;
        public RectTransform PurchaseButtonRectTransform;
        public RectTransform LearnMoreButtonRectTransform;
        public RectTransform BackgroundRectTransform;


        private IRequestEEAUserConsentPopupController _controller;
#pragma warning restore 0649
        public override Popups PopupType
        {
            get { return Popups.RequestEEAUserConsent; }
        }

        public override IPopupController Controller
        {
            get { return _controller; }
            // If a controller of another type is assigned, the 'as' cast leaves _controller null,
            // and the button filters in Awake then ignore clicks.
            set { _controller = value as IRequestEEAUserConsentPopupController; }
        }
        private Subject<IPopupController> _beforeClosedSubject;
        private Subject<IPopupController> _beforeInitializedSubject;
        public IObservable<IPopupController> OnBeforeClosed { get; private set; }
        public IObservable<IPopupController> OnBeforeInitialized { get; private set; }
        
        void Awake()
        {
            _beforeClosedSubject = new Subject<IPopupController>();
            _beforeInitializedSubject = new Subject<IPopupController>();
            OnBeforeClosed = _beforeClosedSubject;
            OnBeforeInitialized = _beforeInitializedSubject;
            // Closing with no controller emits null, which is filtered out, so OnBeforePopupClosed
            // is not called. The callback reads _controller rather than the emitted value.
            _beforeClosedSubject
                .Where(x => x != null)
                .Subscribe(_ =>
                {
                    _controller.OnBeforePopupClosed();
                });
            _acceptButton
                .OnClickAsObservable()
                .Where(_ => _controller != null)
                .Subscribe(_ =>
                {
                    _controller.OnAccept();
                });
            _declineButton
                .OnClickAsObservable()
                .Where(_ => _controller != null)
                .Subscribe(_ =>
                {
                    _controller.OnDecline();
                });
            _purchasePremiumButton
                .OnClickAsObservable()
                .Where(_ => _controller != null)
                .Subscribe(_ =>
                {
                    _controller.OnPurchase();
                });
            _learnMoreButton
                .OnClickAsObservable()
                .Where(_ => _controller != null)
                .Subscribe(_ =>
                {
                    _controller.OnLearnMore();
                });
        }


        public override void Initialize()
        {
            // This is emitted before the new binding below is made. TakeUntil(OnBeforeInitialized)
            // therefore ends the binding left by the previous Initialize and not the one about to
            // be created.
            _beforeInitializedSubject.OnNext(_controller);
            base.Initialize();
            // Each Initialize adds one subscription that lasts until the next Close or Initialize,
            // so opening the popup again does not stack bindings on the button. _controller must
            // be set by this point.
            _controller
                .IsPurchaseButtonInterractable
                .TakeUntil(OnBeforeClosed)
                .TakeUntil(OnBeforeInitialized)
                .SubscribeToInteractable(_purchasePremiumButton);
        }

        public override void Close()
        {
            // The signal goes out before base.Close, so the controller hook and the unbinding of
            // the purchase button run ahead of the base close logic.
            _beforeClosedSubject.OnNext(_controller);
            base.Close();
        }
    }
}
