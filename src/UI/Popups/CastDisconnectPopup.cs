/*
 * Controller for the stop-casting popup: it shows the name of the selected cast device and, on
 * request, ends the cast session through the cast manager resolved at construction and then closes
 * its view.
 */
using Scripts.Cast;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
	public class CastDisconnectPopup : ICastDisconnectPopupController
	{
		private readonly GoogleCastManager _googleCastManager;

		public CastDisconnectPopup()
		{
			_googleCastManager = ServiceLocator.Resolve<GoogleCastManager>();
		}

		#region Properties

		public Popups PopupType => Popups.CastDisconnect;

		public PopupView View { get; set; }

		public string PopupName => "Stop Casting";

		public string DeviceName => _googleCastManager.SelectedCastDeviceInfo.DeviceName;

		#endregion


		public void Terminate()
		{
		}

		public void OnStopCasting()
		{
			_googleCastManager.StopCastSession();
			View.Close();
		}
	}
}
