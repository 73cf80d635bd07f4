/*
 * Gathers begin, drag and end callbacks from every registered drag trigger and re-raises them as
 * events, tracking the trigger that is dragging and the layout item under the pointer. A drag
 * starts when a trigger begins dragging. It ends through that trigger's end callback or through
 * OnDragInterrupted, and both clear the tracked state. Each drag step looks up the item under the
 * pointer in OptimizedLayout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scripts.UI.Components.OptimizedLayout
{
	public class OptimizedLayoutDragEventsDispatcher : MonoBehaviour
	{
		public IOptimizedLayoutDragTrigger ActiveDragTrigger { get; private set; }

		/// <summary>
		/// View last found under the pointer during a drag; null when the pointer is over no pooled
		/// view.
		/// </summary>
		public IOptimizedLayoutItem ItemToReplace { get; private set; }

		public bool IsDragInProgress { get; private set; }

		public OptimizedLayout OptimizedLayout;

		private int _draggedItemIndex;
		private readonly List<IOptimizedLayoutDragTrigger> _dragTriggers = new List<IOptimizedLayoutDragTrigger>();

		public event Action<IOptimizedLayoutDragTrigger, IOptimizedLayoutItem, PointerEventData> OnDragOverItemEvent;
		public event Action<IOptimizedLayoutDragTrigger, PointerEventData> OnItemDragEndedEvent;
		public event Action<IOptimizedLayoutDragTrigger, PointerEventData> OnItemDragStartedEvent;
		public event Action<IOptimizedLayoutDragTrigger, PointerEventData> OnItemBeingDraggedEvent;
		public event Action<IOptimizedLayoutDragTrigger> OnItemDragInterruptedEvent;

		/// <summary>
		/// No duplicate check, so registering a trigger twice makes each of its callbacks arrive
		/// twice.
		/// </summary>
		public void RegisterDragTrigger(IOptimizedLayoutDragTrigger dragTrigger)
		{
			_dragTriggers.Add(dragTrigger);
			dragTrigger.OnBeginDragEvent += OnItemBeginDrag;
			dragTrigger.OnDragEvent += OnItemDrag;
			dragTrigger.OnEndDragEvent += OnItemEndDrag;
		}

		public void UnregisterDragTrigger(IOptimizedLayoutDragTrigger dragTrigger)
		{
			_dragTriggers.Remove(dragTrigger);
			UnsubscribeFromDragTriggerEvents(dragTrigger);
		}

		private void UnsubscribeFromDragTriggerEvents(IOptimizedLayoutDragTrigger dragTrigger)
		{
			dragTrigger.OnBeginDragEvent -= OnItemBeginDrag;
			dragTrigger.OnDragEvent -= OnItemDrag;
			dragTrigger.OnEndDragEvent -= OnItemEndDrag;
		}

		/// <summary>
		/// Unsubscribes from and forgets every trigger; a drag in progress is not reset here.
		/// </summary>
		public void ClearItems()
		{
			foreach (var trigger in _dragTriggers)
			{
				UnsubscribeFromDragTriggerEvents(trigger);
			}

			_dragTriggers.Clear();
		}

		private void OnItemBeginDrag(IOptimizedLayoutDragTrigger draggedItem, PointerEventData pointerEventData)
		{
			ActiveDragTrigger = draggedItem;
			IsDragInProgress = true;
			
			if (OnItemDragStartedEvent != null)
			{
				OnItemDragStartedEvent(draggedItem, pointerEventData);
			}
		}

		private void OnItemDrag(IOptimizedLayoutDragTrigger dragTrigger, PointerEventData pointerEventData)
		{
			IsDragInProgress = true;
			
			IOptimizedLayoutItem currentIndex = OptimizedLayout.GetItemByPointerEventData(pointerEventData);

			if (OnItemBeingDraggedEvent != null)
			{
				OnItemBeingDraggedEvent(dragTrigger, pointerEventData);
			}

			// Compares layout indices rather than references, because views are recycled;
			// OnDragOverItemEvent fires only when the pointer reaches a different item.
			if (!ReferenceEquals(currentIndex, null)
			    && !ReferenceEquals(ItemToReplace, null)
			    && currentIndex.LayoutIndex == ItemToReplace.LayoutIndex)
			{
				return;
			}

			ItemToReplace = currentIndex;

			if (ItemToReplace != null && OnDragOverItemEvent != null)
			{
				OnDragOverItemEvent(dragTrigger, ItemToReplace, pointerEventData);
			}
		}

		/// <summary>
		/// Listeners receive the active trigger, which is null if no drag began.
		/// </summary>
		public void OnDragInterrupted()
		{
			if (OnItemDragInterruptedEvent != null)
			{
				OnItemDragInterruptedEvent(ActiveDragTrigger);
			}
			
			ActiveDragTrigger = null;
			ItemToReplace = null;
			IsDragInProgress = false;
		}

		private void OnItemEndDrag(IOptimizedLayoutDragTrigger dragTrigger, PointerEventData pointerEventData)
		{
			// End callbacks from any trigger other than the one that began the drag are ignored.
			if (!ReferenceEquals(dragTrigger, ActiveDragTrigger))
			{
				return;
			}

			if (OnItemDragEndedEvent != null)
			{
				OnItemDragEndedEvent(dragTrigger, pointerEventData);
			}

			ActiveDragTrigger = null;
			ItemToReplace = null;
			IsDragInProgress = false;
		}
	}
}
