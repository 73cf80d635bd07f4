/*
 * Controls a two-choice feedback popup. A positive answer opens the rate-app popup and a negative
 * one opens the send-report popup, and each answer dispatches a matching event. The factories pair
 * each feedback variant with the same-letter variants of the follow-up popups. The view calls
 * OnViewClosed whenever it closes, and the engaged flag decides whether that close counts as the
 * user dismissing the popup.
 */
using Scripts.Utils;

namespace Scripts.UI.Popups
{
    public class FeedbackPopup : IFeedbackPopupController
    {
        private readonly SendReportPopup _sendReportPopup;
        private readonly RateAppPopup _rateAppPopup;
        private readonly PopupsManager _popupsManager;
        private readonly EventDispatcher _eventDispatcher;
        /// <summary>
        /// Set by either answer before the view closes. It stays false only when the popup is
        /// closed some other way.
        /// </summary>
        private bool _isUserEngaged;
        
        public FeedbackPopup(string popupName, Popups popupType, SendReportPopup sendReportPopup, RateAppPopup rateAppPopup)
        {
            _sendReportPopup = sendReportPopup;
            _rateAppPopup = rateAppPopup;
            PopupName = popupName;
            PopupType = popupType;
            
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
            _eventDispatcher = ServiceLocator.Resolve<EventDispatcher>();
        }
        
        public Popups PopupType { get; private set; }
        public PopupView View { get; set; }
        public string PopupName { get; private set; }
       
        public void Terminate() {}

        public void OnSatisfied()
        {
            // Must be set before View.Close, because closing the view calls OnViewClosed, which
            // would otherwise report a dismissal.
            _isUserEngaged = true;
            View.Close();

            _eventDispatcher.DispatchUserClickedLike();
            _popupsManager.RequestShowPopup(_rateAppPopup);
        }

        public void OnUnsatisfied()
        {
            _isUserEngaged = true;
            View.Close();

            _eventDispatcher.DispatchUserClickedDislike();
            _popupsManager.RequestShowPopup(_sendReportPopup);
        }

        public void OnViewClosed()
        {
            if (!_isUserEngaged)
            {
                _eventDispatcher.DispatchUserClosedPopup(PopupName);
            }
        }

        public static FeedbackPopup NewA()
        {
            return new FeedbackPopup("Feedback", Popups.FeedbackA, SendReportPopup.NewA(), RateAppPopup.NewA());
        }
        public static FeedbackPopup NewB()
        {
            return new FeedbackPopup("Feedback", Popups.FeedbackB, SendReportPopup.NewB(), RateAppPopup.NewB());
        }
    }
}
