/*
 * Shows the controller's message in a label and closes when the OK button is pressed. The
 * controller must be set before Initialize, which reads MessageText. Start adds the close
 * listener, and OnDestroy removes it if the button still exists.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
	public class MessagePopupView : PopupView
	{
		[SerializeField] private TextMeshProUGUI _messageLabel;
		[SerializeField] private Button _okayButton;

		private IMessagePopupController _controller;

		public override IPopupController Controller
		{
			get => _controller;
			set => _controller = value as IMessagePopupController;
		}

		public override Popups PopupType
		{
			get { return Popups.MessagePopup; }
		}

		public override void Initialize()
		{
			_messageLabel.text = _controller.MessageText;
		}

		protected void Start()
		{
			_okayButton.onClick.AddListener(Close);
		}

		protected void OnDestroy()
		{
			if (_okayButton != null)
			{
				_okayButton.onClick.RemoveAllListeners();
			}
		}
	}
}
