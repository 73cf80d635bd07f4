/*
 * Radial popup controller: world position, an enumerable of radial button data, a separate options
 * button, and a help action.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IRadialPopupController : IPopupController
    {
        Vector3 PopupWorldPosition { get; }

        IEnumerable<MindMapActionButtonData> RadialButtonsData { get; }
        MindMapActionButtonData OptionsButtonData { get; }

        void OnShowHelpClicked();
    }
#pragma warning restore
}
