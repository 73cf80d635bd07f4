/*
 * A UI Button that re-raises select and deselect as events after its normal handling, so a
 * selection manager it is registered with can react when focus moves onto or off it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scripts.CalsaTo.MobileInputKeyboard
{
    public class InputActionButton : Button, ISelectableEventsDispatcher
    {
        public event Action<BaseEventData> OnManageDeselectEvent;
        public event Action<BaseEventData> OnManageSelectEvent;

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
