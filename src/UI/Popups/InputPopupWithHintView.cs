/*
 * Shows a text-entry popup with a title, a placeholder, an optional voice-input button and a
 * clickable hint, and passes every user action to an IInputPopupWithHintController. The controller
 * must be set through Controller before Initialize, which copies its texts and voice settings into
 * the widgets. Start wires the controls: the overlay and cancel buttons close the popup, and
 * confirm sends the current text to the controller. Each edit asks the controller whether the
 * confirm button should be interactive, and a hint click is forwarded to the controller.
 */
using Scripts.CalsaTo.MobileInputKeyboard;
using Scripts.UI.Components;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
	public class InputPopupWithHintView : PopupView
	{
		[SerializeField] private Button _overlayButton;
		[SerializeField] private Button _confirmButton;
		[SerializeField] private Button _cancelButton;
		[SerializeField] private VoiceInputButton _voiceInputButton;
		[SerializeField] private TextMeshProUGUI _titleText;
		[SerializeField] private InputFieldWithCustomKeyboard _inputField;
		[SerializeField] private TextMeshProUGUI _inputPlaceholder;
		[SerializeField] private Button _clickableHint;
		[SerializeField] private TextMeshProUGUI _hintText;

		private IInputPopupWithHintController _controller;

		public override IPopupController Controller
		{
			get => _controller;
			// A controller of any other type leaves the field null; the close, hint and confirm
			// handlers check for that before calling it.
			set => _controller = value as IInputPopupWithHintController;
		}

		public override Popups PopupType
		{
			get { return Popups.InputWithHint; }
		}

		public override void Initialize()
		{
			_inputField.text = _controller.DefaultText;
			_inputPlaceholder.text = _controller.InputPlaceholder;
			_voiceInputButton.VoiceInputNotSupportedPrompt = _controller.VoiceInputNotSupportedPrompt;
			_voiceInputButton.VoiceInputPrompt = _controller.VoiceInputPrompt;
			// Hides the voice button entirely, rather than disabling it, when the controller turns
			// voice input off.
			_voiceInputButton.gameObject.SetActive(_controller.ShouldShowVoiceInput);
			_titleText.text = _controller.TitleText;
			_hintText.text = _controller.HintText;
		}

		public override void Close()
		{
			if (_controller != null)
			{
				_controller.OnBeforeViewClose();
			}

			base.Close();
		}

		public void UpdateInputText(string inputText)
		{
			_inputField.text = inputText;
		}

		protected void Start()
		{
			_overlayButton.onClick.AddListener(Close);
			_confirmButton.onClick.AddListener(OnConfirmInput);
			_cancelButton.onClick.AddListener(Close);
			_inputField.onValueChanged.AddListener(OnInputValueChanged);
			_clickableHint.onClick.AddListener(OnHintClicked);
		}

		private void OnHintClicked()
		{
			if (_controller != null)
			{
				_controller.OnHintClicked();
			}
		}

		private void OnInputValueChanged(string newValue)
		{
			// Example: with the promo-code controller, the button becomes interactive only once
			// the trimmed text equals the expected code.
			_confirmButton.interactable = _controller.IsValidInput(newValue);
		}

		protected void OnDestroy()
		{
			// Unity's overloaded null check also catches buttons already destroyed along with this
			// object.
			if (_overlayButton != null)
			{
				_overlayButton.onClick.RemoveAllListeners();
			}
			if (_confirmButton != null)
			{
				_confirmButton.onClick.RemoveAllListeners();
			}
			if (_cancelButton != null)
			{
				_cancelButton.onClick.RemoveAllListeners();
			}
		}

		private void OnConfirmInput()
		{
			if (_controller != null)
			{
				_controller.OnConfirmedInput(_inputField.text);
			}
		}
	}
}
