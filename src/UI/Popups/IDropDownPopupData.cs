/*
 * Drop-down popup data: the same world position and buttons as the controller, plus a popup name.
 */
using UnityEngine;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IDropDownPopupData
    {
        Vector3 PopupWorldPosition { get; }
        IButtonSettings[] ButtonsData { get; }
        string DropDownPopupName { get; }
    }
#pragma warning restore
}
