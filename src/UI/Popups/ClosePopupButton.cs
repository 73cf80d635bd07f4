/*
 * Button that closes the assigned popup view when clicked, or logs an error if no view is
 * assigned; the click listener is added on Awake and removed on destroy.
 */
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(Button))]
	public class ClosePopupButton : MonoBehaviour
	{
		public PopupView PopupView;

		private Button _button;

		protected void Awake()
		{
			_button = GetComponent<Button>();
			_button.onClick.AddListener(OnClosePopup);
		}

		protected void OnDestroy()
		{
			if (_button != null)
			{
				_button.onClick.RemoveAllListeners();
			}
		}

		private void OnClosePopup()
		{
			if (PopupView != null)
			{
				PopupView.Close();
			}
			else
			{
				Log.Error("Trying to close popup, while popup is a null reference.");
			}
		}
	}
}
