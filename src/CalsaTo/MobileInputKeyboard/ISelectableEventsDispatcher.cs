using System;
using UnityEngine.EventSystems;

namespace Scripts.CalsaTo.MobileInputKeyboard
{
    /// <summary>
    /// A control that may take the selection from a managed input field (an action button, a
    /// scrollbar) without that field losing its focus.
    /// </summary>
    public interface ISelectableEventsDispatcher
    {
        event Action<BaseEventData> OnManageDeselectEvent;
        event Action<BaseEventData> OnManageSelectEvent;
    }
}
