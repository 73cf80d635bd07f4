/*
 * Input popup for renaming a mind map. It starts with the current name in the field, shows
 * localized title and voice-unsupported texts, and on confirmation closes itself before passing
 * the new text to the caller's callback.
 */
using System;
using Scripts.UI.Popups;

namespace Scripts.MindMap
{
    public class ChangeMindMapNamePopup : InputPopupBase
    {
        private readonly string _oldName;
        private readonly Action<string> _callback;

        public ChangeMindMapNamePopup(string oldName, Action<string> callback)
        {
            _callback = callback;
            _oldName = oldName;
        }

        public override string PopupName => "Change Mind Map Name Popup";
        /// <summary>
        /// The old name given to the constructor is the text the field starts with.
        /// </summary>
        public override string DefaultText => _oldName;
        public override string VoiceInputPrompt =>"Say Mind Map Name";
        public override string VoiceInputNotSupportedPrompt => LocalizationManager["voice_input_not_supported"];
        public override string TitleText => LocalizationManager["change_mind_map_name_popup_title"];
        
        protected override void OnConfirmedChanges(string newTextValue)
        {
            // The popup closes before the callback runs, as the callback may open another popup.
            view.Close();
            // A null callback is skipped, and the popup still closes.
            _callback?.Invoke(newTextValue);
        }
    }
}
