/*
 * View for the message popup: it shows the controller's title and message when initialized, and
 * its OK button closes the popup.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
	public class DescriptionPopupView : PopupView
	{
		#region Fields

		[SerializeField] private TextMeshProUGUI    _titleLabel;
		[SerializeField] private TextMeshProUGUI    _messageLabel;
		[SerializeField] private Button             _okayButton;

		#endregion
		
		private IDescriptionPopupController _controller;

		#region Properties
		
		public override IPopupController Controller
		{
			get { return _controller; }
			set { _controller = value as IDescriptionPopupController; }
		}
		
		public override Popups PopupType
		{
			get { return Popups.DescriptionPopup; }
		}

		#endregion

		#region Methods
		
		public override void Initialize()
		{
			_titleLabel.text = _controller.TitleText;
			_messageLabel.text = _controller.MessageText;
		}

		protected void Start()
		{
			// The OK listener is added in Start rather than Awake. OnDestroy removes every
			// listener on the button, with a null check for when the button is already gone.
			_okayButton.onClick.AddListener(Close);
		}

		protected void OnDestroy()
		{
			if (_okayButton != null)
			{
				_okayButton.onClick.RemoveAllListeners();
			}
		}

		#endregion
	}
}
