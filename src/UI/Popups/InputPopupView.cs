/*
 * Generic text-input popup view. Initialize fills the field, title and voice-input button from the
 * controller, and each edit re-checks the confirm button with the controller's IsValidInput.
 * Confirming passes the field's current text to the controller's confirm Action. The overlay and
 * cancel buttons both only close the popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class InputPopupView : PopupView
    {
        [SerializeField] private Button _overlayButton;
        [SerializeField] private Button _confirmButton;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private Scripts.UI.Components.VoiceInputButton _voiceInputButton;
        [SerializeField] private TMPro.TextMeshProUGUI _titleText;
        [SerializeField] private Scripts.CalsaTo.MobileInputKeyboard.InputFieldWithCustomKeyboard _inputField;
        private IInputPopupController _controller;

        public override IPopupController Controller 
        {
            get => _controller;
            set => _controller = value as IInputPopupController;
        }

        public override Popups PopupType => Popups.InputPopup;

        public override void Initialize()
        {
            // Initialize reads the controller, so the controller must be set before this is
            // called.
            _inputField.text = _controller.DefaultText;
            
            _voiceInputButton.VoiceInputNotSupportedPrompt = _controller.VoiceInputNotSupportedPrompt;
            _voiceInputButton.VoiceInputPrompt = _controller.VoiceInputPrompt;
            // The prompts are set even when the button ends up hidden.
            _voiceInputButton.gameObject.SetActive(_controller.ShouldShowVoiceInput);
            _titleText.text = _controller.TitleText;
        }

        public void UpdateInputText(string inputText)
        {
            _inputField.text = inputText;
        }

        /// <summary>
        /// Start runs once before the view's first Update, so the listeners are attached a single
        /// time for the view's lifetime.
        /// </summary>
        protected void Start()
        {
            _overlayButton.onClick.AddListener(Close);
            _confirmButton.onClick.AddListener(OnConfirmInput);
            _cancelButton.onClick.AddListener(Close);
            _inputField.onValueChanged.AddListener(OnInputValueChanged);
            _inputField.onSelect.AddListener(OnTextInputSelected);
        }

        private void OnTextInputSelected(string value)
        {
            _controller.OnTextInputSelected(value);
        }

        private void OnInputValueChanged(string newValue)
        {
            // Disables confirm for invalid text; under the base rule, clearing the field to ""
            // turns the button off.
            _confirmButton.interactable = _controller.IsValidInput(newValue);
        }

        protected void OnDestroy()
        {
            if (_overlayButton != null) _overlayButton.onClick.RemoveAllListeners();
            if (_confirmButton != null) _confirmButton.onClick.RemoveAllListeners();
            if (_cancelButton != null) _cancelButton.onClick.RemoveAllListeners();
        }

        private void OnConfirmInput()
        {
            // Passes the field's text as it stands at the moment of the click.
            if (_controller.OnConfirmedInputAction != null)
            {
                _controller.OnConfirmedInputAction(_inputField.text);
            }
        }
    }
}
