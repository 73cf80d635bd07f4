using System;
using UnityEngine.EventSystems;

namespace Scripts.CalsaTo.MobileInputKeyboard
{
    /// <summary>
    /// A selectable whose select and deselect go through SelectionManager: it reports them with
    /// the events and applies them only when the manager confirms.
    /// </summary>
    public interface IManagedSelectable
    {
        event Action<BaseEventData> OnManageDeselectEvent;
        event Action<BaseEventData> OnManageSelectEvent;

        void OnSelectConfirmation(BaseEventData eventData);

        /// <summary>
        /// A null eventData means the deselect is forced by unregistering.
        /// </summary>
        void OnDeselectConfirmation(BaseEventData eventData);
    }
}
