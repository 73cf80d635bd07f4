/*
 * Shows a searching popup for a fixed wait, then closes it and chooses the next step from how many
 * cast devices the cast manager knows of. One or more devices opens the device list popup, and
 * none hands over to the platform's native cast flow. If the native flow fails to start, a
 * not-found popup is shown. The wait runs as a coroutine on the view, so it starts when the view
 * initializes and stops when the view closes.
 */
using System.Collections;
using Scripts.Native;
using Scripts.Cast;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Popups
{
    public class FindingCastDevicesPopup : IFindingCastDevicesPopupController
    {
        private readonly GoogleCastManager _googleCastManager;
        private readonly PopupsManager _popupsManager;
        private Coroutine _searchCoroutine;
        /// <summary>
        /// Wait in seconds, counted in real time so Time.timeScale does not affect it.
        /// </summary>
        private float _searchTime = 3.0f;

        public FindingCastDevicesPopup()
        {
            _googleCastManager = ServiceLocator.Resolve<GoogleCastManager>();
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
        }
        
        public Popups PopupType { get => Popups.FindingCastDevices; }
        public PopupView View { get; set; }
        public string PopupName => "Finding Cast Devices";

        public void Terminate() { }

        public void OnViewInitialized()
        {
            // Stops an earlier wait, so a repeated initialize restarts the timer instead of
            // running two timers.
            if(_searchCoroutine != null) View.StopCoroutine(_searchCoroutine);
            _searchCoroutine = View.StartCoroutine(SearchForPopup());
        }

        private IEnumerator SearchForPopup()
        {
            yield return new WaitForSecondsRealtime(_searchTime);

            if (View != null)
            {
                View.Close();

                if (_googleCastManager.AvailableDevicesCount > 0)
                {
                    var popup = new CastDevicesPopup(); 
                    _popupsManager.RequestShowPopup(popup);
                }
                else
                {
                    NativeUtils.StartNativeCast(OnNativeCastResult);
                }
            }
        }

        private void OnNativeCastResult(bool isStarted)
        {
            if (!isStarted)
            {
                var popup = new CastDeviceNotFoundPopup(); 
                _popupsManager.RequestShowPopup(popup);
            }
        }
        
        public void OnViewClose()
        {
            if(_searchCoroutine != null) View.StopCoroutine(_searchCoroutine);
        }
    }
}
