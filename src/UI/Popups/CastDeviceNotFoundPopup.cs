/*
 * Controller shown when no cast device was found. Retry opens the device list if devices are now
 * available, or the device search popup otherwise, then closes itself. Learn More opens the
 * manager's help URL.
 */
using Scripts.Cast;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Popups
{
    public class CastDeviceNotFoundPopup : ICastDeviceNotFoundPopupController
    {
        private readonly GoogleCastManager _googleCastManager;
        private readonly PopupsManager _popupsManager;

        public CastDeviceNotFoundPopup()
        {
            _googleCastManager = ServiceLocator.Resolve<GoogleCastManager>();
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
        }

        public Popups PopupType => Popups.CastDeviceNotFound;

        public PopupView View { get; set; }

        public string PopupName => "Cast Device Not Found";

        public void Terminate()
        {
        }

        public void OnRetry()
        {
            // Any count above zero skips the search, since there is already something to pick.
            if (_googleCastManager.AvailableDevicesCount > 0)
            {
                var popup = new CastDevicesPopup();
                _popupsManager.RequestShowPopup(popup);
            }
            else
            {
                var popup = new FindingCastDevicesPopup();
                _popupsManager.RequestShowPopup(popup);
            }

            _popupsManager.RequestClose(this);
        }

        public void OnLearnMore()
        {
            Application.OpenURL(_googleCastManager.LearnMoreUrl);
        }
    }
}
