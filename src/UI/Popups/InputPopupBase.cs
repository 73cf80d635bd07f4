/*
 * Base for text-input popup controllers. Subclasses supply the texts and the confirm handler. This
 * class resolves the localization manager, exposes the confirm handler as an Action, and rejects
 * null or empty input by default.
 */
using System;
using Scripts.Localization;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
    public abstract class InputPopupBase : IInputPopupController
    {
        public abstract string PopupName { get; }
        public abstract string DefaultText { get; }
        public abstract string VoiceInputPrompt { get; }
        public abstract string VoiceInputNotSupportedPrompt { get; }
        public abstract string TitleText { get; }

        protected InputPopupView view;
        protected LocalizationManager LocalizationManager;
        
        public InputPopupBase()
        {
            LocalizationManager = ServiceLocator.Resolve<LocalizationManager>();
        }
        
        public void Terminate() { }

        public Popups PopupType { get => Popups.InputPopup; }

        public PopupView View
        {
            get => view;
            // A view of any other type is stored as null.
            set => view = value as InputPopupView;
        }

        public virtual bool IsValidInput(string value)
        {
            // Only null and empty strings fail: "" is rejected, but " " is accepted.
            return !string.IsNullOrEmpty(value);
        }

        public Action<string> OnConfirmedInputAction => OnConfirmedChanges;
        public virtual void OnTextInputSelected(string textValue) {}

        public virtual bool ShouldShowVoiceInput => true;

        protected abstract void OnConfirmedChanges(string newTextValue);
    }
}
