/*
 * Drop-down popup controller: an array of button settings and a world position.
 */
using UnityEngine;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IDropDownPopupController : IPopupController
    {
        IButtonSettings[] ButtonsData { get; }

        Vector3 PopupWorldPosition { get; }
    }
#pragma warning restore
}
