using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scripts.UI.Components
{
	/// <summary>
    /// Enables component to receive drag (touch) events.
	/// </summary>
    public class DragableItem : MonoBehaviour,
		IBeginDragHandler, IDragHandler, IEndDragHandler
    {

        /// <summary>
        /// Action on starting dragging ui object.
        /// </summary>
        public event Action<DragableItem, PointerEventData> OnBeginDragEvent;

        /// <summary>
        /// Action during dragging of ui object.
        /// </summary>
        public event Action<DragableItem, PointerEventData> OnDragEvent;

        /// <summary>
        /// Action on ending drag of ui object.
        /// </summary>
        public event Action<DragableItem, PointerEventData> OnEndDragEvent;

        /// <summary>
        /// Each drag callback is forwarded with this item as sender, so one listener can serve many
        /// items.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (OnBeginDragEvent != null)       // if we have registered dragging events, call it
            {
                OnBeginDragEvent(this, eventData);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (OnDragEvent != null)            // if we have registered dragging events, call it
            {
                OnDragEvent(this, eventData);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (OnEndDragEvent != null)         // if we have registered drag end events, call it
            {
                OnEndDragEvent(this, eventData);
            }
        }
    }
}
