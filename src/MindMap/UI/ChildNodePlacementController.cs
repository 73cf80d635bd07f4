/*
 * Placement mode for dropping a dragged outline item into another item as its child. It shows the
 * placement indicator and moves it to the bottom edge of the item being dragged over. For targets
 * deeper than depth 1 it also shows a depth marker. Repeated updates for the same data index are
 * skipped. ExecutePlacement asks the popup controller to place the first dragged item into the
 * item being dragged over.
 */
using Scripts.UI.Components.OptimizedLayout;
using Scripts.UI.Popups;
using UnityEngine;

namespace Scripts.MindMap.UI
{
    public class ChildNodePlacementController : IOutlinePlacementController
    {
        public PlaceDraggedOutlineItemIndicator Indicator;
        
        public IOutlineEditPopupController PopupController;

        /// <summary>
        /// Reused buffer for GetWorldCorners, which fills exactly four corners, so no array is
        /// allocated per update.
        /// </summary>
        private readonly Vector3[] _fourVector3Array = new Vector3[4];

        private IOptimizedLayoutItem _lastDraggedOverItem;

        public void EnableIndicator()
        {
            Indicator.IsActive = true;
            // Reset so that the first update after enabling always positions the indicator, even
            // over the same item as before.
            _lastDraggedOverItem = null;
        }

        public void DisableIndicator()
        {
            Indicator.IsActive = false;
        }

        public void UpdateIndicatorPosition(IOptimizedLayoutItem draggedOver)
        {
            if (_lastDraggedOverItem != null && _lastDraggedOverItem.DataIndex == draggedOver.DataIndex)
            {
                return;
            }

            _lastDraggedOverItem = draggedOver;

            var layoutNode = PopupController.LayoutNodes[draggedOver.DataIndex];
            if (layoutNode.Depth > 1)
            {
                // The indicator shows the child's depth, one more than the target's; a target at
                // depth 2 yields 3.
                Indicator.Depth = layoutNode.Depth + 1;
                Indicator.IsDepthIndicatorActive = true;
            }
            else
            {
                Indicator.IsDepthIndicatorActive = false;
            }

            draggedOver.RectTransform.GetWorldCorners(_fourVector3Array);
            // Corner 0 is the bottom-left corner, so this is the lower edge of the item.
            var draggedOverPositionY = _fourVector3Array[0].y;

            Indicator.CachedRectTransform.GetWorldCorners(_fourVector3Array);
            // Only the y coordinate changes; the indicator keeps its own x and z.
            var position = Indicator.CachedTransform.position;

            position.y = draggedOverPositionY;
            Indicator.CachedRectTransform.position = position;
        }

        public void ExecutePlacement(OutlineEditPopupDragController.DragGestureData dragData)
        {
            PopupController.OnPlaceNodeIntoNode(dragData.FirstDraggedItemDataIndex, dragData.DraggedOverItemDataIndex);
        }
    }
}
