/*
 * Text input popup that asks for a new mind map name. It is pre-filled with the given default,
 * shows a localized title and voice prompts, and passes the confirmed name to the caller's
 * callback.
 */
using Scripts.UI.Popups;
using System;

namespace Scripts.MindMap
{
    public class InputNewMindMapNamePopup : InputPopupBase
    {
        private readonly string _defaultName;
        private readonly Action<string> _callbackAction;

        public InputNewMindMapNamePopup(string defaultName, Action<string> callbackAction)
        {
            _defaultName = defaultName;
            _callbackAction = callbackAction;
        }

        public override string PopupName => "Set Mind Map Name Popup";

        public override string DefaultText => _defaultName;

        public override string VoiceInputPrompt => LocalizationManager["voice_input_mind_map_name"];

        public override string VoiceInputNotSupportedPrompt => LocalizationManager["voice_input_not_supported"];

        public override string TitleText => LocalizationManager["new_mind_map_popup_title"];

        protected override void OnConfirmedChanges(string newTextValue)
        {
            // An empty or null name returns without closing the view or calling the callback.
            if (string.IsNullOrEmpty(newTextValue))
                return;// Do nothing

            // The popup closes before the callback runs, as the callback may open another popup.
            view.Close();
            _callbackAction?.Invoke(newTextValue);
        }
    }
}
