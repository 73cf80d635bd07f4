/*
 * Fills a custom-keyboard input field from native speech recognition when the button is clicked.
 * The recognized text is capitalized when it starts a new sentence or replaces the field, and gets
 * a leading space when appended after text. It is then pasted at the caret, appended or
 * substituted depending on focus and the additive flag. A finish event follows every callback.
 */
using System;
using System.Text.RegularExpressions;
using Scripts.CalsaTo.MobileInputKeyboard;
using Scripts.Native;
using UnityEngine;
using UnityEngine.UI;


namespace Scripts.UI.Components
{
    [RequireComponent(typeof(Button))]
    public class VoiceInputButton : MonoBehaviour
    {
        /// <summary>
        /// Matches text ending in a period followed by optional spaces, that is, a finished
        /// sentence.
        /// </summary>
        private const string CompleteSentenceRegex = ".*\\. *$";
        /// <summary>
        /// Matches text whose last character is not a space.
        /// </summary>
        private const string DoNotEndWithWhitespace = ".*[^ ]+$";


        public string VoiceInputPrompt = "Say"; 
        public string VoiceInputNotSupportedPrompt = "Voice input isn't supported";

        public bool IsAdditive;
        public bool IsLongInput;

        public event Action OnVoiceInputFinished;


        [SerializeField]
        private InputFieldWithCustomKeyboard _inputToFill;


        private Button _button;


        protected void Awake()
        {
            _button = GetComponent<Button>();
            _button.onClick.AddListener(OnVoiceInput);
        }

        protected void OnDestroy()
        {
            if (_button != null)
            {
                _button.onClick.RemoveAllListeners();                
            }
        }


        private void OnVoiceInput()
        {
            if (IsLongInput)
            {
                NativeUtils.RequestVoiceInputLong(VoiceInputPrompt, VoiceInputNotSupportedPrompt, VoiceInputCallback);                
            }
            else
            {
                NativeUtils.RequestVoiceInput(VoiceInputPrompt, VoiceInputNotSupportedPrompt, VoiceInputCallback);
            }
        }

        private void VoiceInputCallback(string input)
        {
            // Null or empty results leave the field untouched but still raise the finish event.
            if (!string.IsNullOrEmpty(input))
            {
                if (ShouldMakeCapital())
                {
                    var firstSymbol = input[0];
                    if (char.IsLetter(firstSymbol))
                    {
                        firstSymbol = char.ToUpper(firstSymbol);
                        input = firstSymbol + input.Remove(0, 1);
                    }                    
                }

                // Example: an additive field holding "Hello." and input "world" give "World", then
                // " World", so the field reads "Hello. World".
                if (ShouldAddWhitespace())
                {
                    input = " " + input;
                }

                if (_inputToFill.isFocused)
                {
                    _inputToFill.PasteText(input);                    
                }
                else if (IsAdditive)
                {
                    _inputToFill.text += input;
                }
                else
                {
                    _inputToFill.text = input;
                }
            }

            OnVoiceInputFinished?.Invoke();
        }


        private bool ShouldMakeCapital()
        {
            // Capitalize when the field will be replaced, is empty, or ends with a finished
            // sentence.
            return (!_inputToFill.isFocused && !IsAdditive) || string.IsNullOrEmpty(_inputToFill.text) || Regex.IsMatch(_inputToFill.text, CompleteSentenceRegex);
        }

        private bool ShouldAddWhitespace()
        {
            // A space is added only in additive mode, after non-empty text that does not already
            // end in a space.
            return IsAdditive && !string.IsNullOrEmpty(_inputToFill.text) && Regex.IsMatch(_inputToFill.text, DoNotEndWithWhitespace);
        }
    }
}
