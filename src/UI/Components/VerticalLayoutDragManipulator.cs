/*
 * Reorders the items of a vertical layout by vertical dragging. Registered items report begin,
 * drag and end events. On begin, the dragged item is lifted out of the layout and a placeholder
 * copying its layout size takes its slot. As the pointer moves, the item follows it vertically,
 * the sorted item list is reordered when it passes neighbours, and the placeholder moves to the
 * new slot. On end or interruption, the item drops into the placeholder's slot, and while a drag
 * runs it reports drag input to the input manager as handled.
 */
using System;
using System.Collections.Generic;
using Scripts.Input;
using Scripts.Utils;
using Scripts.Utils.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Scripts.UI.Components
{
    public class VerticalLayoutDragManipulator : MonoBehaviour, IDragInputHandler
    {
        public event Action<IDraggableItem> OnItemSwappedEvent;
        public event Action<IDraggableItem> OnItemDragEndedEvent;


        public int DragHandlingPriority => 1;

        public IDraggableItem DraggedItem { get; private set; }
        public bool IsDragInProgress { get; private set; }

         
        /// <summary>
        /// Layout element that holds the dragged item's slot; assigned in the inspector and
        /// required by Awake.
        /// </summary>
        public LayoutElement PlaceholderForDraggedItem;



        /// <summary>
        /// Cleared on every registration change so the list is re-sorted top to bottom on the next
        /// drag start.
        /// </summary>
        private bool _isListSorted;
        private int _draggedItemIndex;
        private GameObject _placeholderGameObject;
        private RectTransform _placeholderRectTransform;
        private InputManager _inputManager;


        private readonly List<IDraggableItem> _draggableItems = new List<IDraggableItem>();


        private void Awake()
        {
            _inputManager = ServiceLocator.Resolve<InputManager>();

            _placeholderGameObject = PlaceholderForDraggedItem.gameObject;
            _placeholderRectTransform = PlaceholderForDraggedItem.GetComponent<RectTransform>();

            _placeholderGameObject.SetActive(false);
        }

        private void OnDisable()
        {
            if (MonoBehaviourUtils.NotNull(_inputManager))
            {
                _inputManager.UnsubscribeFromDrag(this);
            }
        }

        private void OnEnable()
        {
            // Drag input is subscribed only while the component is enabled.
            if (MonoBehaviourUtils.NotNull(_inputManager))
            {
                _inputManager.SubscribeToDrag(this);
            }
        }

        public void RegisterDraggableItem(IDraggableItem item)
        {
            _draggableItems.Add(item);

            item.OnBeginDragEvent += OnItemBeginDragEvent;
            item.OnDragEvent += OnItemDragEvent;
            item.OnEndDragEvent += OnItemEndDragEvent;

            _isListSorted = false;
        }

        public void UnregisterDraggableItem(IDraggableItem item)
        {
            _draggableItems.Remove(item);

            item.OnBeginDragEvent -= OnItemBeginDragEvent;
            item.OnDragEvent -= OnItemDragEvent;
            item.OnEndDragEvent -= OnItemEndDragEvent;

            _isListSorted = false;
        }

        private void OnItemBeginDragEvent(IDraggableItem dragableItem, PointerEventData pointerEventData)
        {
            if (!_isListSorted)
            {
                // Sorting by descending world y puts the topmost item at index 0, which the
                // neighbour scans in OnItemDragEvent rely on.
                _draggableItems.Sort(ItemComparisonByY);
                _isListSorted = true;
            }

            _draggedItemIndex = _draggableItems.FindIndex(item => item == dragableItem);
            if (_draggedItemIndex < 0)
            {
                Debug.LogError("Failed to find dragged item in items list");
                return;
            }

            var siblingIndex = dragableItem.DragTransform.GetSiblingIndex();

            // As last sibling the item draws above the others; the placeholder is sized like it
            // and takes its old sibling index so the layout keeps the gap.
            dragableItem.DragTransform.SetAsLastSibling();
            PlaceholderForDraggedItem.FillWith(dragableItem.LayoutElement);
            _placeholderRectTransform.SetSiblingIndex(siblingIndex);

            _placeholderGameObject.SetActive(true);

            // Ignoring layout lets SetDraggedPosition move the item without the layout group
            // snapping it back.
            dragableItem.LayoutElement.ignoreLayout = true;

            SetDraggedPosition(dragableItem, pointerEventData);

            DraggedItem = dragableItem;
            IsDragInProgress = true;
        }

        private int ItemComparisonByY(IDraggableItem lhs, IDraggableItem rhs)
        {
            return rhs.DragTransform.position.y.CompareTo(lhs.DragTransform.position.y);
        }

        private void OnItemDragEvent(IDraggableItem draggableItem, PointerEventData pointerEventData)
        {
            IsDragInProgress = true;

            SetDraggedPosition(draggableItem, pointerEventData);

            IDraggableItem swappedItem = null;
            var swappedItemNewIndex = 0;

            // Upward movement scans the items above; the farthest one passed whose y is not above
            // the dragged item's y becomes the target. Example: items at y 300, 200, 100 with the
            // one at 100 dragged to 250 give target index 1, and the scan stops at 300.
            if (pointerEventData.delta.y > 0) 
            {
                for (var i = _draggedItemIndex - 1; i >= 0; i--)
                {
                    var currentItem = _draggableItems[i];

                    if (currentItem.DragTransform.position.y <= draggableItem.DragTransform.position.y)
                    {
                        swappedItem = currentItem;
                        swappedItemNewIndex = i;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else if (pointerEventData.delta.y < 0) 
            {
                // Downward movement mirrors the upward scan over the items below.
                for (var i = _draggedItemIndex + 1; i < _draggableItems.Count; i++)
                {
                    var currentItem = _draggableItems[i];

                    if (currentItem.DragTransform.position.y >= draggableItem.DragTransform.position.y)
                    {
                        swappedItem = currentItem;
                        swappedItemNewIndex = i;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // Remove then Insert at the target index gives the right order in both directions; in
            // the example the list becomes 300, dragged, 200.
            if (swappedItem != null)
            {
                _draggableItems.Remove(draggableItem);
                _draggableItems.Insert(swappedItemNewIndex, draggableItem);

                _draggedItemIndex = swappedItemNewIndex;

                // The placeholder takes the swapped item's sibling slot so the layout shows the
                // gap at the dragged item's new place.
                _placeholderRectTransform.SetSiblingIndex(swappedItem.DragTransform.GetSiblingIndex());

                OnItemSwappedEvent?.Invoke(draggableItem);
            }
        }

        public void OnDragInterrupted(IDraggableItem draggableItem)
        {
            ProcessDragEnded(draggableItem);
        }

        private void OnItemEndDragEvent(IDraggableItem draggableItem, PointerEventData pointerEventData)
        {
            ProcessDragEnded(draggableItem);
        }

        private void ProcessDragEnded(IDraggableItem draggableItem)
        {
            // Ends for any item other than the current one are ignored, so a stray or repeated end
            // changes nothing.
            if (draggableItem != DraggedItem)
            {
                return;
            }

            DraggedItem = null;
            IsDragInProgress = false;

            draggableItem.LayoutElement.ignoreLayout = false;

            // The item takes the placeholder's sibling index before the placeholder is hidden and
            // sent to the end, so it lands in the gap.
            draggableItem.DragTransform.SetSiblingIndex(_placeholderRectTransform.GetSiblingIndex());
            _placeholderGameObject.SetActive(false);
            _placeholderRectTransform.SetAsLastSibling();

            OnItemDragEndedEvent?.Invoke(draggableItem);
        }

        private void SetDraggedPosition(IDraggableItem dragableItem, PointerEventData data)
        {
            // Only y follows the pointer; x and z keep their values, and nothing moves if the
            // screen point cannot be mapped onto the item's plane.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(dragableItem.DragTransform, data.position, data.pressEventCamera, out var globalMousePos))
            {
                var draggedTransformPosition = dragableItem.DragTransform.position;
                draggedTransformPosition.y = globalMousePos.y;
                dragableItem.DragTransform.position = draggedTransformPosition;
            }
        }

        public bool HandleDrag(DragEventData eventData)
        {
            // Reports drag input as handled only while an item is being dragged.
            return IsDragInProgress;
        }

        public bool HandleDragEnded(DragEventData eventData)
        {
            return IsDragInProgress;
        }

        public void HandleInputCanceled()
        {
            
        }
    }
}
