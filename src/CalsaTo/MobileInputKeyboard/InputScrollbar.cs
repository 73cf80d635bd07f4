/*
 * Scrollbar that, besides doing its own select and deselect, reports each of them through the two
 * events, so a listener can tell that the scrollbar took the selection.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scripts.CalsaTo.MobileInputKeyboard
{
    /// <summary>
    /// Scrollbar of an input field; dragging it keeps the field focused.
    /// </summary>
    public class InputScrollbar : Scrollbar, ISelectableEventsDispatcher
    {
        public event Action<BaseEventData> OnManageDeselectEvent;
        public event Action<BaseEventData> OnManageSelectEvent;

        /// <summary>
        /// The base select runs first and nothing waits for a confirmation, unlike the input field:
        /// the scrollbar is selected whether or not anyone listens.
        /// </summary>
        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);

            if (OnManageSelectEvent != null)
                OnManageSelectEvent(eventData);
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);

            if (OnManageDeselectEvent != null)
                OnManageDeselectEvent(eventData);
        }
    }
}
