/*
 * Holds a button's click action, interactable flag and label, all fixed by the constructor since
 * the setters are private.
 */
using System;

namespace Scripts.UI.Popups
{
    public class ButtonSettings : IButtonSettings
    {
        public ButtonSettings(Action clickAction, bool isInteractable, string text)
        {
            ClickAction = clickAction;
            IsInteractable = isInteractable;
            Text = text;
        }

        public Action ClickAction { get; private set; }
        public bool IsInteractable { get; private set; }
        public string Text { get; private set; }
    }
}
