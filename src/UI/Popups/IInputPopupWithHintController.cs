/*
 * Internal hinted input popup controller: title, default text, placeholder, voice prompts and
 * visibility, a validity check and confirm method, hint text with click handler, and a
 * before-close hook.
 */
namespace Scripts.UI.Popups
{
#pragma warning disable
    internal interface IInputPopupWithHintController : IPopupController
    {
        string TitleText { get; }
        string DefaultText { get; }
        string InputPlaceholder { get; }
        string VoiceInputPrompt { get; }
        string VoiceInputNotSupportedPrompt { get; }

        bool ShouldShowVoiceInput { get; }
        bool IsValidInput(string value);
        void OnConfirmedInput(string input);

        string HintText { get; }
        void OnHintClicked();
        void OnBeforeViewClose();
    }
#pragma warning restore
}
