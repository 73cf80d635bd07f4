/*
 * Controller for the cast device list. The view reads the manager's devices through
 * AvailableCastDevices, and a device-list update refreshes the view. Picking a device closes the
 * list, starts selection and opens the connecting popup. The subscription to the update event
 * lasts from view initialization until the view closes or the controller terminates.
 */
using Scripts.Cast;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Popups
{
    public class CastDevicesPopup : ICastDevicePopupController
    {
        private CastDevicesPopupView _view;

        private readonly GoogleCastManager _googleCastManager;
        private readonly PopupsManager _popupsManager;

        public CastDevicesPopup()
        {
            _googleCastManager = ServiceLocator.Resolve<GoogleCastManager>();
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
        }

        public Popups PopupType => Popups.CastDevices;

        public PopupView View
        {
            get => _view;
            set => _view = value as CastDevicesPopupView;
        }

        public string PopupName => "Cast Devices";

        public void Terminate()
        {
            if (_googleCastManager != null)
            {
                _googleCastManager.OnAvailableCastDevicesUpdatedEvent -= OnAvailableCastDevicesUpdated;
            }
        }

        /// <summary>
        /// Queried fresh from the manager on every read.
        /// </summary>
        public CastDeviceInfo[] AvailableCastDevices => _googleCastManager.GetDevicesInfo();

        public void OnCastDeviceSelected(CastDeviceInfo info)
        {
            View.Close();
            _googleCastManager.SelectCastDevice(info);

            var popup = new CastConnectingPopup(info);
            _popupsManager.RequestShowPopup(popup);
        }

        public void OnViewInitialized()
        {
            // Removing before adding keeps a repeated initialization from subscribing twice.
            _googleCastManager.OnAvailableCastDevicesUpdatedEvent -= OnAvailableCastDevicesUpdated;
            _googleCastManager.OnAvailableCastDevicesUpdatedEvent += OnAvailableCastDevicesUpdated;
        }

        private void OnAvailableCastDevicesUpdated()
        {
            // The cast to CastDevicesPopupView leaves _view null for any other view, so updates
            // are then ignored.
            if (_view != null)
            {
                _view.SetupDevices();
            }
        }

        public void OnViewClosed()
        {
            _googleCastManager.OnAvailableCastDevicesUpdatedEvent -= OnAvailableCastDevicesUpdated;
        }
    }
}
