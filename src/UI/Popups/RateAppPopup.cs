/*
 * Controller for a rate-the-app popup that reports the user's choice through the event dispatcher;
 * the four factories differ only in the popup type they assign.
 */
using Scripts.Native;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
    public class RateAppPopup : IRateAppPopupController
    {
        private readonly EventDispatcher _eventDispatcher;

        /// <summary>
        /// Set by either button before the view closes, so OnViewClosed does not also report a
        /// plain dismiss.
        /// </summary>
        private bool _isEngaged;

        public RateAppPopup(string popupName, Popups popupType)
        {
            PopupName = popupName;
            PopupType = popupType;
            _eventDispatcher = ServiceLocator.Resolve<EventDispatcher>();
        }

        public Popups PopupType { get; set; }
        public PopupView View { get; set; }

        public string PopupName { get; private set; }

        public void Terminate()
        {
        }

        public void OnRateApp()
        {
            _isEngaged = true;
            // The view's Close calls back into OnViewClosed, and _isEngaged is already true at
            // that point.
            View.Close();

            _eventDispatcher.DispatchUserClickedRateApp();

            // Marks the app as rated in saved user data.
            UserSaveDataManager.IsAppRated = true;
            NativeUtils.RateApp();
        }

        public void OnCancelRateApp()
        {
            _isEngaged = true;
            View.Close();
           
            _eventDispatcher.DispatchUserClickedRateAppLater();
        }

        public void OnViewClosed()
        {
            if (!_isEngaged)
            {
                _eventDispatcher.DispatchUserClosedPopup(PopupName);
            }
        }

        public static RateAppPopup NewA()
        {
            return new RateAppPopup("Rate App", Popups.RateAppA);
        }

        public static RateAppPopup NewB()
        {
            return new RateAppPopup("Rate App", Popups.RateAppB);
        }

        public static RateAppPopup NewC()
        {
            return new RateAppPopup("Rate App", Popups.RateAppC);
        }

        public static RateAppPopup NewD()
        {
            return new RateAppPopup("Rate App", Popups.RateAppD);
        }
    }
}
