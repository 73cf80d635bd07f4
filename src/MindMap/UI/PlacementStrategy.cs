using System.Collections.Generic;
using Scripts.MindMap.Layout;
using Scripts.UI.Components.OptimizedLayout;
using Scripts.UI.Popups;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scripts.MindMap.UI
{
    /// <summary>
    /// Chooses how the dragged outline nodes would be dropped on the item under the pointer and
    /// shows that placement's indicator. The lower RootPlacementThreshold of an item's height
    /// places them into the item as its child; the rest of the item makes them a new root in the
    /// place of the item's tree. The lower RootAtTheEndOfOutlinePlacementThreshold of the last
    /// item, and the space below it, makes them a new root after all roots.
    /// </summary>
    public class PlacementStrategy
    {
        public OutlineEditPopupDragController OutlineEditPopupDragController;
        public PlaceDraggedOutlineItemIndicator PlaceDraggedOutlineItemIndicator;
        public CreateNewRootOutlineDragIndicator CreateNewRootOutlineDragIndicator;
        public OptimizedLayout OptimizedLayout;
        public float RootPlacementThreshold;
        public float RootAtTheEndOfOutlinePlacementThreshold;

        private readonly ChildNodePlacementController _childNodePlacementController = new ChildNodePlacementController();
        private readonly RootNodePlacementController _rootNodePlacementController = new RootNodePlacementController();
        private IOutlinePlacementController _activePlacementController;
        private IOutlineEditPopupController _outlineEditPopupController;

        public IOutlineEditPopupController OutlineEditPopupController
        {
            get => _outlineEditPopupController;
            set
            {
                _outlineEditPopupController = value;
                _childNodePlacementController.PopupController = value;
                _rootNodePlacementController.PopupController = value;
            }
        }

        /// <summary>
        /// Hands the indicators to the placements and hides them, with no placement chosen.
        /// </summary>
        public void Init()
        {
            _childNodePlacementController.Indicator = PlaceDraggedOutlineItemIndicator;
            _rootNodePlacementController.Indicator = CreateNewRootOutlineDragIndicator;
            _childNodePlacementController.DisableIndicator();
            _rootNodePlacementController.DisableIndicator();
            _activePlacementController = null;
        }

        public void Disable()
        {
            SetActivePlacementController(null);
        }

        /// <summary>
        /// Takes the item under the pointer as the dragged-over item. Over the dragged nodes
        /// themselves no placement is chosen, except at the end of the outline.
        /// </summary>
        public void Update(OutlineEditPopupDragController.DragGestureData dragData)
        {
            IOptimizedLayoutItem draggedOver = dragData.EventData != null
                ? OptimizedLayout.GetItemByPointerEventData(dragData.EventData)
                : null;

            if (draggedOver == null)
            {
                SetActivePlacementController(null);
                return;
            }

            dragData.DraggedOverItemDataIndex = draggedOver.DataIndex;
            dragData.DraggedOverItemLayoutIndex = draggedOver.LayoutIndex;

            float heightFromBottom = GetPointerHeightFromItemBottom(draggedOver, dragData.EventData);
            bool isLastItem = OptimizedLayout.GetLayoutData(draggedOver.LayoutIndex + 1) == null;

            if (isLastItem && heightFromBottom < RootAtTheEndOfOutlinePlacementThreshold)
            {
                SetActivePlacementController(_rootNodePlacementController);
                _rootNodePlacementController.UpdateIndicatorPosition(null);
            }
            else if (!dragData.IsDragOverItem)
            {
                SetActivePlacementController(null);
            }
            else
            {
                SetActivePlacementController(heightFromBottom < RootPlacementThreshold
                    ? (IOutlinePlacementController)_childNodePlacementController
                    : _rootNodePlacementController);
                _activePlacementController.UpdateIndicatorPosition(draggedOver);
            }
        }

        /// <summary>
        /// Drops the nodes as the indicator shown last said; nothing happens when none was shown.
        /// </summary>
        public void PlaceNodes(OutlineEditPopupDragController.DragGestureData dragData)
        {
            if (_activePlacementController != null)
            {
                _activePlacementController.ExecutePlacement(dragData);
            }
        }

        private void SetActivePlacementController(IOutlinePlacementController placementController)
        {
            if (_activePlacementController == placementController)
            {
                return;
            }

            if (_activePlacementController != null)
            {
                _activePlacementController.DisableIndicator();
            }

            _activePlacementController = placementController;

            if (_activePlacementController != null)
            {
                _activePlacementController.EnableIndicator();
            }
        }

        /// <summary>
        /// Pointer height above the item's bottom edge as a fraction of the item's height: 0 at
        /// the bottom, 1 at the top, negative below the item.
        /// </summary>
        private static float GetPointerHeightFromItemBottom(IOptimizedLayoutItem item, PointerEventData eventData)
        {
            Vector2 localPosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(item.RectTransform, eventData.position,
                eventData.pressEventCamera, out localPosition);
            Rect rect = item.RectTransform.rect;
            return rect.height > 0f ? (localPosition.y - rect.yMin) / rect.height : 0f;
        }

        /// <summary>
        /// Makes the dragged node a new root. Its indicator stays where it is; the dragged-over
        /// item only picks the root whose place the new root takes.
        /// </summary>
        private class RootNodePlacementController : IOutlinePlacementController
        {
            public CreateNewRootOutlineDragIndicator Indicator;

            public IOutlineEditPopupController PopupController;

            /// <summary>
            /// Data index of the root the new root is put before; -1 puts it after all roots.
            /// </summary>
            private int _rootNodeToReplaceDataIndex = -1;

            public void EnableIndicator()
            {
                Indicator.IsActive = true;
            }

            public void DisableIndicator()
            {
                Indicator.IsActive = false;
            }

            /// <summary>
            /// A null item means the end of the outline.
            /// </summary>
            public void UpdateIndicatorPosition(IOptimizedLayoutItem draggedOver)
            {
                _rootNodeToReplaceDataIndex = draggedOver != null ? GetRootDataIndex(draggedOver.DataIndex) : -1;
            }

            public void ExecutePlacement(OutlineEditPopupDragController.DragGestureData dragData)
            {
                PopupController.OnPlaceAsNewRoot(dragData.FirstDraggedItemDataIndex, _rootNodeToReplaceDataIndex);
            }

            /// <summary>
            /// Rows list each tree root first, so the nearest root at or above the row is its
            /// tree's root.
            /// </summary>
            private int GetRootDataIndex(int dataIndex)
            {
                List<LayoutNode> layoutNodes = PopupController.LayoutNodes;
                for (int i = Mathf.Min(dataIndex, layoutNodes.Count - 1); i >= 0; i--)
                {
                    if (layoutNodes[i].IsRoot)
                    {
                        return i;
                    }
                }

                return -1;
            }
        }
    }
}
