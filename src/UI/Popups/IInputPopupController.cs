/*
 * Internal input popup controller: title, default text, voice prompts and visibility, a validity
 * check, a confirmed-input delegate and a text-selected callback.
 */
using System;

namespace Scripts.UI.Popups
{
    internal interface IInputPopupController : IPopupController
    {
        string TitleText { get; }
        string DefaultText { get; }
        string VoiceInputPrompt { get; }
        string VoiceInputNotSupportedPrompt { get; }

        bool ShouldShowVoiceInput { get; }
        bool IsValidInput(string value);
        Action<string> OnConfirmedInputAction { get; }

        void OnTextInputSelected(string textValue);
    }
}
