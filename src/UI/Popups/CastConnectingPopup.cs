/*
 * Controller for the wait while a cast device connects. When the view starts, it closes at once if
 * already casting; otherwise it listens for the connect and session-stopped events. A connect
 * closes the popup, and a stopped session either retries the same device or shows an error and
 * closes. Closing or terminating unsubscribes and stops the session when casting never began,
 * whereas hiding only unsubscribes.
 */
using Scripts.Cast;
using Scripts.Localization;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Popups
{
    public class CastConnectingPopup : ICastConnectingPopupController
    {
        private readonly CastDeviceInfo _castDeviceInfo;
        private readonly GoogleCastManager _googleCastManager;

        private readonly PopupsManager _popupsManager;
        private readonly LocalizationManager _localizationManager;

        public CastConnectingPopup(CastDeviceInfo castDeviceInfo)
        {
            _castDeviceInfo = castDeviceInfo;

            _googleCastManager = ServiceLocator.Resolve<GoogleCastManager>();

            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
        }

        public Popups PopupType => Popups.CastConnecting;

        public PopupView View { get; set; }

        public string PopupName => "Cast Connecting";

        public void Terminate()
        {
            if (_googleCastManager != null)
            {
                _googleCastManager.OnConnectedToCastDeviceEvent -= OnConnectedToCastDeviceEvent;
                _googleCastManager.OnCastSessionStoppedEvent -= OnCastSessionStopped;

                // A session that never reached casting is stopped, so the attempt does not
                // continue without this popup.
                if (!_googleCastManager.IsCasting)
                {
                    _googleCastManager.StopCastSession();
                }
            }
        }

        public string DeviceName => _castDeviceInfo.DeviceName;

        public void OnViewInitialized()
        {
            if (_googleCastManager.IsCasting)
            {
                // Already casting: the wait is over before it starts, so no events are subscribed.
                View.Close();
            }
            else if (_googleCastManager != null)
            {
                _googleCastManager.OnConnectedToCastDeviceEvent += OnConnectedToCastDeviceEvent;
                _googleCastManager.OnCastSessionStoppedEvent += OnCastSessionStopped;
            }
        }

        public void OnViewHidden()
        {
            // Hiding leaves the connection attempt running but stops reacting to it.
            if (_googleCastManager != null)
            {
                _googleCastManager.OnConnectedToCastDeviceEvent -= OnConnectedToCastDeviceEvent;
                _googleCastManager.OnCastSessionStoppedEvent -= OnCastSessionStopped;
            }
        }

        public void OnViewClosed()
        {
            if (_googleCastManager != null)
            {
                _googleCastManager.OnConnectedToCastDeviceEvent -= OnConnectedToCastDeviceEvent;
                _googleCastManager.OnCastSessionStoppedEvent -= OnCastSessionStopped;

                if (!_googleCastManager.IsCasting)
                {
                    _googleCastManager.StopCastSession();
                }
            }
        }

        private void OnConnectedToCastDeviceEvent()
        {
            View.Close();
        }

        private void OnCastSessionStopped()
        {
            // A stopped session with a still-valid device is retried by selecting it again.
            // Otherwise the user gets an error message and this popup closes.
            if (_googleCastManager.IsDeviceValid(_castDeviceInfo))
            {
                _googleCastManager.SelectCastDevice(_castDeviceInfo);
            }
            else
            {
                var popup = new MessagePopup(_localizationManager["error_cast_session_was_stopped"]);

                _popupsManager.RequestShowPopup(popup);
                _popupsManager.RequestClose(this);
            }
        }
    }
}
