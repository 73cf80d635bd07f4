/*
 * Scrolls a vertical OptimizedLayout while a dragged pointer is held above or below the viewport.
 * Drag start and each drag step store the latest pointer data and start one coroutine if none
 * runs. Each frame the coroutine checks where that pointer is, until drag end or interruption
 * clears the data and stops it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scripts.UI.Components.OptimizedLayout
{
	public class OptimizedLayoutScrollerByDrag : MonoBehaviour
	{
		public float ScrollingSpeed;
		public OptimizedLayoutDragEventsDispatcher DragEventsDispatcher;
		public RectTransform Viewport;
		public OptimizedLayout LayoutToScroll;

		private PointerEventData _lastEventData;
		private Coroutine _scrollingCoroutine;
		private readonly Vector3[] _viewportWorldCorners = new Vector3[4];

		/// <summary>
		/// DragEventsDispatcher must be assigned by Start; OnDestroy removes the same four
		/// handlers.
		/// </summary>
		private void Start()
		{
			DragEventsDispatcher.OnItemDragStartedEvent += OnDrag;
			DragEventsDispatcher.OnItemBeingDraggedEvent += OnDrag;
			DragEventsDispatcher.OnItemDragEndedEvent += OnDragEnded;
			DragEventsDispatcher.OnItemDragInterruptedEvent += OnDragInterrupted;
		}

		private void OnDestroy()
		{
			if (DragEventsDispatcher != null)
			{
				DragEventsDispatcher.OnItemDragStartedEvent -= OnDrag;
				DragEventsDispatcher.OnItemBeingDraggedEvent -= OnDrag;
				DragEventsDispatcher.OnItemDragEndedEvent -= OnDragEnded;
				DragEventsDispatcher.OnItemDragInterruptedEvent -= OnDragInterrupted;
			}
		}

		private void StopScrolling()
		{
			if(_scrollingCoroutine != null)
			{
				StopCoroutine(_scrollingCoroutine);
				_scrollingCoroutine = null;
			}

			_lastEventData = null;
		}

		private void OnDragInterrupted(IOptimizedLayoutDragTrigger obj)
		{
			StopScrolling();
		}

		private void OnDragEnded(IOptimizedLayoutDragTrigger arg1, PointerEventData arg2)
		{
			StopScrolling();
		}

		private void OnDrag(IOptimizedLayoutDragTrigger arg1, PointerEventData eventData)
		{
			if(_scrollingCoroutine == null)
			{
				_scrollingCoroutine = StartCoroutine(ScrollLayoutChecker());
			}

			_lastEventData = eventData;
		}

		private IEnumerator ScrollLayoutChecker()
		{
			while (_lastEventData != null)
			{
				RectTransformUtility.ScreenPointToWorldPointInRectangle(Viewport, _lastEventData.position,
					_lastEventData.pressEventCamera, out var pressWorldPoint);
				// Corners come bottom-left, top-left, top-right, bottom-right, so index 1 gives
				// the top edge and index 0 the bottom.
				Viewport.GetWorldCorners(_viewportWorldCorners);

				if (LayoutToScroll.Direction == ScrollViewDirection.Vertical)
				{
					float topYPos = _viewportWorldCorners[1].y;
					float bottomYPos = _viewportWorldCorners[0].y;

					if (pressWorldPoint.y > topYPos)
					{
						// Pointer above the viewport lowers the anchored y, showing earlier items;
						// speed is per second, so 500 at 0.02 s a frame moves 10 units, and the
						// clamp keeps content in range.
						LayoutToScroll.ScrollToPositionClamped(LayoutToScroll.ScrollPosition
						                                       + Vector2.down * ScrollingSpeed * Time.deltaTime);
					}

					else if (pressWorldPoint.y < bottomYPos)
					{
						LayoutToScroll.ScrollToPositionClamped(LayoutToScroll.ScrollPosition 
						                                       + Vector2.up * ScrollingSpeed * Time.deltaTime);
					}
				}

				// Waits one frame between checks; horizontal layouts are never scrolled here.
				yield return null;
			}
		}
	}
}
