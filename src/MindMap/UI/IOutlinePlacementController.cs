using Scripts.UI.Components.OptimizedLayout;

namespace Scripts.MindMap.UI
{
    /// <summary>
    /// One way of dropping dragged outline nodes, with the indicator that shows it while dragging.
    /// </summary>
    public interface IOutlinePlacementController
    {
        void EnableIndicator();
        void DisableIndicator();
        void UpdateIndicatorPosition(IOptimizedLayoutItem draggedOver);
        void ExecutePlacement(OutlineEditPopupDragController.DragGestureData dragData);
    }
}
