/*
 * Lists the available cast devices as pooled, clickable items and passes a click to the controller
 * as that device's info. The controller supplies the device list, is told once the list is built,
 * and is told before the view closes.
 */
using System.Collections.Generic;
using Scripts.Cast;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Popups
{
	public class CastDevicesPopupView : PopupView
	{

		#region Fields

		[SerializeField] private GameObjectPool _gameObjectPool;

		#endregion

		private ICastDevicePopupController _controller;

		private List<CastDeviceItem> _activeItems = new List<CastDeviceItem>();


		#region Properties

		public override IPopupController Controller
		{
			get => _controller;
			// The as cast leaves the field null when the assigned controller is not an
			// ICastDevicePopupController.
			set => _controller = value as ICastDevicePopupController;
		}

		public override Popups PopupType => Popups.CastDevices;

		#endregion


		#region Methods
		public override void Initialize()
		{
			SetupDevices();

			_controller.OnViewInitialized();
		}

		public override void Close()
		{
			_controller.OnViewClosed();

			base.Close();
		}

		private void OnCastDeviceItemSelected(CastDeviceItem castDeviceItem)
		{
			_controller.OnCastDeviceSelected(castDeviceItem.DeviceInfo);
		}

		public void SetupDevices()
		{
			// Return all devices from the last pool use.
			_gameObjectPool.ReturnAll();
			_activeItems.Clear();

			foreach (CastDeviceInfo device in _controller.AvailableCastDevices)
			{
				var item = _gameObjectPool.Borrow<CastDeviceItem>();
				item.Setup(device);

				// Pooled items are reused across SetupDevices calls, so the handler is removed
				// before it is added. This leaves each item with one subscription rather than one
				// per past use.
				item.OnClickedEvent -= OnCastDeviceItemSelected;
				item.OnClickedEvent += OnCastDeviceItemSelected;

				_activeItems.Add(item);
			}
		}
		#endregion
	}
}
