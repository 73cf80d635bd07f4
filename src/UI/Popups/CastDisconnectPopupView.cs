/*
 * View for stopping a cast: it fills its label with the controller's device name when initialized
 * and passes the stop button's clicks to the controller.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
	public class CastDisconnectPopupView : PopupView
	{
		#region Fields

		[SerializeField] private TextMeshProUGUI _deviceNameLabel;
		[SerializeField] private Button          _stopCastingButton;

		#endregion

		private ICastDisconnectPopupController _controller;

		#region Properties

		public override IPopupController Controller
		{
			get => _controller;
			set => _controller = value as ICastDisconnectPopupController;
		}

		public override Popups PopupType => Popups.CastDisconnect;

		#endregion

		#region Methods
		public override void Initialize()
		{
			_deviceNameLabel.text = _controller.DeviceName;
		}

		protected void Awake()
		{
			_stopCastingButton.onClick.AddListener(OnStopCastingClicked);
		}

		protected void OnDestroy()
		{
			// The button may already be destroyed or unassigned when this object is torn down, so
			// removal is skipped in that case.
			if (_stopCastingButton != null)
			{
				_stopCastingButton.onClick.RemoveAllListeners();
			}
		}

		private void OnStopCastingClicked()
		{
			// Clicks that arrive before a controller is assigned are ignored.
			if (_controller != null)
			{
				_controller.OnStopCasting();
			}
		}
		#endregion
	}
}
