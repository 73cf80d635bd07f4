/*
 * Drives dragging of outline items in the outline edit popup, tracking one gesture at a time in a
 * shared DragGestureData. Drag start records the dragged range of data indices (the item and its
 * children), fills the floating dragged-item indicator and stores the pointer offset. Each drag or
 * drag-over event updates the placement strategy. Drag end hands the gesture to the strategy to
 * place nodes, then clears the gesture. An interruption clears the gesture without placing
 * anything. The strategy gets its indicators, layout and thresholds in Awake. It gets the popup
 * controller whenever OutlineEditPopupController is assigned.
 */
using System;
using Scripts.UI;
using Scripts.UI.Components.OptimizedLayout;
using Scripts.UI.Popups;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scripts.MindMap.UI
{
    public class OutlineEditPopupDragController : MonoBehaviour
    {
        /// <summary>
        /// Mutable state of the current drag, shared with the placement strategy and with
        /// OnNodeDragStartedEvent listeners. The value -1 marks an unset index.
        /// </summary>
        public class DragGestureData
        {
            public PointerEventData EventData;
            public int DraggedOverItemDataIndex;
            public int DraggedOverItemLayoutIndex;
            public int FirstDraggedItemDataIndex;
            public int LastDraggedItemDataIndex;

            public void Clear()
            {
                DraggedOverItemDataIndex = -1;
                DraggedOverItemLayoutIndex = -1;
                FirstDraggedItemDataIndex = -1;
                LastDraggedItemDataIndex = -1;
                EventData = null;
            }

            /// <summary>
            /// True only while over an item outside the dragged range. When dragging 5 to 8,
            /// hovering data index 7 gives false and hovering 9 gives true.
            /// </summary>
            public bool IsDragOverItem => DraggedOverItemDataIndex != -1 && !IsItemBeingDraggedDataIndex(DraggedOverItemDataIndex);

            public bool IsItemBeingDraggedDataIndex(int dataIndex)
            {
                // Inclusive range over contiguous data indices.
                return dataIndex >= FirstDraggedItemDataIndex &&
                       dataIndex <= LastDraggedItemDataIndex;
            }
        }

        public OptimizedLayout OptimizedLayout;

        [SerializeField]
        private Canvas _canvasContainingOutlineNodeItemDragged;

        [Tooltip("Amount of item height used for child node placement (from bottom of an item to top), otherwise root placement activated")]
        [SerializeField]
        private float _rootPlacementThreshold = 0.5f;

        [SerializeField]
        private float _rootAtTheEndOfOutlinePlacementThreshold = 0.15f;

        public OptimizedLayoutDragEventsDispatcher DragEventsDispatcher;

        public OutlineNodeItemDragged DraggedItemIndicator;

        public PlaceDraggedOutlineItemIndicator PlaceDraggedOutlineItemIndicator;

        public CreateNewRootOutlineDragIndicator CreateNewRootOutlineDragIndicator;

        public event Action<DragGestureData> OnNodeDragStartedEvent;
        public event Action OnNodeDragEndedEvent;
        public event Action OnNodeDragInterruptedEvent;

        private IOutlineEditPopupController _outlineEditPopupController;

        /// <summary>
        /// Offset from the pointer's canvas world position to the drag trigger at drag start.
        /// Keeping it stops the floating indicator from snapping onto the pointer.
        /// </summary>
        private Vector3 _dragPositionMargin;
        private readonly PlacementStrategy _placementStrategy = new PlacementStrategy();
        private readonly DragGestureData _dragGestureData = new DragGestureData();
        private CanvasManager _canvasManager;

        public IOutlineEditPopupController OutlineEditPopupController
        {
            get => _outlineEditPopupController;
            // The setter also forwards the controller to the strategy, so assigning it here keeps
            // both in sync.
            set
            {
                _outlineEditPopupController = value;
                _placementStrategy.OutlineEditPopupController = value;
            }
        }

        private void Awake()
        {
            // Thresholds are copied once here, so later changes to the serialized fields do not
            // reach the strategy.
            _placementStrategy.OutlineEditPopupDragController = this;
            _placementStrategy.PlaceDraggedOutlineItemIndicator = PlaceDraggedOutlineItemIndicator;
            _placementStrategy.CreateNewRootOutlineDragIndicator = CreateNewRootOutlineDragIndicator;
            _placementStrategy.OptimizedLayout = OptimizedLayout;
            _placementStrategy.RootPlacementThreshold = _rootPlacementThreshold;
            _placementStrategy.RootAtTheEndOfOutlinePlacementThreshold = _rootAtTheEndOfOutlinePlacementThreshold;
            _canvasManager = ServiceLocator.Resolve<CanvasManager>();

            DragEventsDispatcher.OnItemDragStartedEvent += OnItemDragStarted;
            DragEventsDispatcher.OnItemBeingDraggedEvent += OnItemBeingDragged;
            DragEventsDispatcher.OnDragOverItemEvent += OnDragOverItem;
            DragEventsDispatcher.OnItemDragEndedEvent += OnItemDragEnded;
            DragEventsDispatcher.OnItemDragInterruptedEvent += OnItemDragInterrupted;
        }

        private void SetOutlineNodeDraggedItemActive(bool isActive)
        {
            _canvasContainingOutlineNodeItemDragged.enabled = isActive;
        }

        private void OnEnable()
        {
            // Each enable resets the strategy and hides both the floating item and the placement
            // indicator.
            _placementStrategy.Init();

            SetOutlineNodeDraggedItemActive(false);
            PlaceDraggedOutlineItemIndicator.IsActive = false;
        }

        private void OnDestroy()
        {
            if (DragEventsDispatcher != null)
            {
                DragEventsDispatcher.OnItemDragStartedEvent -= OnItemDragStarted;
                DragEventsDispatcher.OnItemBeingDraggedEvent -= OnItemBeingDragged;
                DragEventsDispatcher.OnDragOverItemEvent -= OnDragOverItem;
                DragEventsDispatcher.OnItemDragEndedEvent -= OnItemDragEnded;
                DragEventsDispatcher.OnItemDragInterruptedEvent -= OnItemDragInterrupted;
            }
        }

        private void OnItemDragInterrupted(IOptimizedLayoutDragTrigger draggedItem)
        {
            SetOutlineNodeDraggedItemActive(false);
            _dragGestureData.DraggedOverItemDataIndex = -1;
            _dragGestureData.DraggedOverItemLayoutIndex = -1;
            _placementStrategy.Disable();
            // PlaceNodes is not called on interruption, so no node moves.
            _dragGestureData.Clear();
            
            OnNodeDragInterruptedEvent?.Invoke();
        }

        private void OnItemDragEnded(IOptimizedLayoutDragTrigger draggedItem, PointerEventData eventData)
        {
            // The final pointer event is stored before placement so the strategy sees the drop
            // position. Clear runs only after PlaceNodes because it wipes the indices the strategy
            // reads.
            _dragGestureData.EventData = eventData;
            _placementStrategy.PlaceNodes(_dragGestureData);

            SetOutlineNodeDraggedItemActive(false);
            _dragGestureData.Clear();
            OnNodeDragEndedEvent?.Invoke();
            _placementStrategy.Disable();
        }

        private void OnDragOverItem(IOptimizedLayoutDragTrigger draggedItem, IOptimizedLayoutItem draggedOver,
            PointerEventData eventData)
        {
            _dragGestureData.EventData = eventData;
            // Overwritten on each drag-over; nothing in this class resets them when the pointer
            // leaves an item during the drag.
            _dragGestureData.DraggedOverItemDataIndex = draggedOver.DataIndex;
            _dragGestureData.DraggedOverItemLayoutIndex = draggedOver.LayoutIndex;

            _placementStrategy.Update(_dragGestureData);
        }

        private void OnItemBeingDragged(IOptimizedLayoutDragTrigger draggedItem, PointerEventData eventData)
        {
            _dragGestureData.EventData = eventData;
            // The strategy gets the new pointer together with the last recorded drag-over indices.
            _placementStrategy.Update(_dragGestureData);
            UpdateDraggedItemIndicatorPosition(eventData);
        }

        private void OnItemDragStarted(IOptimizedLayoutDragTrigger dragTrigger, PointerEventData eventData)
        {
            _dragGestureData.Clear();
            _dragGestureData.EventData = eventData;

            // Trigger position minus pointer position, both in canvas world space, computed once
            // per drag.
            _dragPositionMargin = dragTrigger.CachedRectTransform.position - _canvasManager.ScreenPointToCanvasWorldPosition(eventData.position);
            
            var layoutNode = OutlineEditPopupController.LayoutNodes[dragTrigger.ItemToDrag.DataIndex];
            // Example: an item at data index 5 with a children count of 3 gives a dragged range of
            // 5 to 8.
            var childrenCount = LayoutNodeExtensions.GetChildrenCount(layoutNode);

            _dragGestureData.FirstDraggedItemDataIndex = dragTrigger.ItemToDrag.DataIndex;
            _dragGestureData.LastDraggedItemDataIndex = _dragGestureData.FirstDraggedItemDataIndex + childrenCount;

            var hasChildren = layoutNode.HasChildren;
            var hasTwoOrMoreChildren = false;

            // Chooses between the single and the stacked child markers. hasTwoOrMoreChildren
            // becomes true if the first direct child has children of its own, or once a second
            // direct child is reached.
            if (hasChildren)
            {
                var i = 0;

                foreach (var child in layoutNode.DirectChildren)
                {
                    i++;
                    hasTwoOrMoreChildren = child.HasChildren || i == 2;
                    if (hasTwoOrMoreChildren)
                    {
                        break;
                    }
                }
            }

            DraggedItemIndicator.IsOneChildNodeIndicatorVisible = hasChildren;
            DraggedItemIndicator.IsTwoOrMoreChildrenNodeIndicatorsVisible = hasTwoOrMoreChildren;
            DraggedItemIndicator.TitleText = layoutNode.Text;
            DraggedItemIndicator.DescriptionText = layoutNode.Memo;
            DraggedItemIndicator.UpdatedSize(layoutNode);

            SetOutlineNodeDraggedItemActive(true);
            // The placement indicator starts hidden for each new drag.
            PlaceDraggedOutlineItemIndicator.IsActive = false;
            OnNodeDragStartedEvent?.Invoke(_dragGestureData);
        }

        private void UpdateDraggedItemIndicatorPosition(PointerEventData eventData)
        {
            var newPosition = _canvasManager.ScreenPointToCanvasWorldPosition(eventData.position);
            // The final position is the pointer, plus the offset taken at drag start, plus the
            // indicator's offset from its own trigger child. The indicator's trigger therefore
            // stays where the grabbed trigger was relative to the pointer.
            var initialOffset = DraggedItemIndicator.CachedRectTransform.position - DraggedItemIndicator._dragTrigger.position;
            DraggedItemIndicator.CachedRectTransform.position = newPosition + _dragPositionMargin +
                                                                initialOffset;
        }
    }
}
