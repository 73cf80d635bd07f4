/*
 * Controller for a plain yes/no popup that holds a message and two callbacks. The view reads
 * MessageText and invokes OnYesButtonAction or OnNoButtonAction. These always return non-null
 * wrappers, which run the matching callback only if one was given, so either callback may be null.
 */
using System;

namespace Scripts.UI.Popups
{
    public class YesNoPopup : IYesNoPopupController
    {
        public YesNoPopup(Action yesCallback, Action noCallback, String message)
        {
            _yesAction = yesCallback;
            _noAction = noCallback;
            _message = message;
        }

        public string PopupName => "Yes/No Popup";
        public void Terminate()
        {

        }

        public Popups PopupType => Popups.YesNoPopup;

        public PopupView View { get; set; }
        public string MessageText => _message;

        /// <summary>
        /// Returns a delegate to the private wrapper, which is non-null even when yesCallback was
        /// null.
        /// </summary>
        public Action OnYesButtonAction => OnYesButton;

        public Action OnNoButtonAction => OnNoButton;

        private void OnYesButton()
        {
            if (_yesAction != null)
            {
                _yesAction();
            }
        }

        private void OnNoButton()
        {
            if (_noAction != null)
            {
                _noAction();
            }
        }

        private readonly Action _yesAction;
        private readonly Action _noAction;
        private readonly String _message;
    }
}
