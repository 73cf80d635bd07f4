/*
 * Settings for one button: its click action, interactivity and label text.
 */
using System;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IButtonSettings
    {
        Action ClickAction { get; }
        bool IsInteractable { get; }
        string Text { get; }
    }
#pragma warning restore
}
