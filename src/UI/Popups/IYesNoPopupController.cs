/*
 * Yes/no popup controller: message text, with yes and no actions as delegates.
 */
using System;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IYesNoPopupController : IPopupController
    {
        string MessageText { get; }

        Action OnYesButtonAction { get; }
        Action OnNoButtonAction { get; }
    }
#pragma warning restore
}
