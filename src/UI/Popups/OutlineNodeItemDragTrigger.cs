/*
 * Passes Unity EventSystem drag callbacks (begin, drag, end) on a row on to any subscriber. It
 * passes itself, so the listener can read ItemToDrag, which is the linked OutlineNodeItem, and it
 * keeps no drag state of its own.
 */
using System;
using Scripts.UI.Components.OptimizedLayout;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scripts.UI.Popups
{
    public class OutlineNodeItemDragTrigger : CachedBehaviour, IOptimizedLayoutDragTrigger, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public event Action<IOptimizedLayoutDragTrigger, PointerEventData> OnBeginDragEvent;
        public event Action<IOptimizedLayoutDragTrigger, PointerEventData> OnDragEvent;
        public event Action<IOptimizedLayoutDragTrigger, PointerEventData> OnEndDragEvent;
        
        [SerializeField] private OutlineNodeItem _nodeItem;

        /// <summary>
        /// Returns the node item assigned in the inspector as the layout item to move.
        /// </summary>
        public IOptimizedLayoutItem ItemToDrag
        {
            get { return _nodeItem; }
        }
        
        /// <summary>
        /// Each of the three handlers does nothing when no one has subscribed to its event.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (OnBeginDragEvent != null)
            {
                OnBeginDragEvent(this, eventData);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (OnDragEvent != null)
            {
                OnDragEvent(this, eventData);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (OnEndDragEvent != null)
            {
                OnEndDragEvent(this, eventData);
            }
        }
    }
}
