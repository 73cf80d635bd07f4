/*
 * Controller for the send-report popups. The two variants behave the same and differ only in popup
 * type. Reporting marks the popup as engaged, closes the view, dispatches the click event and
 * opens the native feedback composer with a localized address, subject and text. Closing without
 * reporting dispatches a closed-popup event instead.
 */
using Scripts.Localization;
using Scripts.MindMap.Data;
using Scripts.Native;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
    public class SendReportPopup : ISendReportPopupController
    {
        private readonly EventDispatcher _eventDispatcher;
        private bool _isEngaged;
        private LocalizationManager _localizationManager;

        public SendReportPopup(string popupName, Popups popupType)
        {
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
            PopupName = popupName;
            PopupType = popupType;
            _eventDispatcher = ServiceLocator.Resolve<EventDispatcher>();
        }

        public Popups PopupType { get; private set; }

        public PopupView View { get; set; }

        public string PopupName { get; private set; }

        public void Terminate()
        {
        }

        public void OnReport()
        {
            // The flag is set before View.Close because the view's Close calls OnViewClosed.
            // Without it, a report would also be logged as a plain close.
            _isEngaged = true;
            View.Close();
            _eventDispatcher.DispatchUserClickedSendFeedback();
            var appConfig = ServiceLocator.Resolve<AppConfig>();
            // The address, subject and body are AppConfig keys resolved through the localization
            // manager.
            NativeUtils.SendFeedback(_localizationManager[appConfig.FeedbackMail], _localizationManager[appConfig.FeedbackSubject],
                _localizationManager[appConfig.FeedbackText], _localizationManager["native_send_feedback"]);
        }

        public void OnViewClosed()
        {
            if (!_isEngaged) _eventDispatcher.DispatchUserClosedPopup(PopupName);
        }

        public static SendReportPopup NewA()
        {
            return new SendReportPopup("Send Report", Popups.SendReportA);
        }

        public static SendReportPopup NewB()
        {
            return new SendReportPopup("Send Report", Popups.SendReportB);
        }
    }
}
