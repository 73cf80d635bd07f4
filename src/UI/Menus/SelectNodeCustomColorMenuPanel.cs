/*
 * Holds one layout's placement and grid settings for the custom color menu. Activate moves the
 * view's shared widgets under this panel's placeholder rects and then applies this panel's scroll
 * directions and grid shape. This lets the same widgets be rearranged for landscape or portrait.
 */
using Scripts.MindMap.Layout;
using Scripts.UI.Popups;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Menus
{
    public class SelectNodeCustomColorMenuPanel : MenuPanel<SelectNodeCustomColorMenuView>
    {
        [SerializeField]
        private RectTransform _backgroundRect;

        [SerializeField]
        private RectTransform _applyButtonRect;

        [SerializeField]
        private RectTransform _restoreButtonRect;
        
        [SerializeField]
        private RectTransform _applyDownstreamRect;
        
        [SerializeField]
        [Header("Scroll View")]
        private RectTransform _colorsRect;
        
        [SerializeField]
        private bool _scrollHorizontal;

        [SerializeField]
        private bool _scrollVertical;
        
        [SerializeField]
        [Header("Grid Layout")]
        private Vector2 _colorCellSize;
        
        [SerializeField]
        private Vector2 _gridSpacing;
        
        [SerializeField]
        private GridLayoutGroup.Constraint _gridContraint;
        
        /// <summary>
        /// Number of rows or columns used when the constraint is a fixed count; Unity ignores it
        /// under the flexible constraint.
        /// </summary>
        [SerializeField]
        private int _gridContraintCount;
        
        public override void Activate(SelectNodeCustomColorMenuView menuView)
        {
            Reparent(menuView.BackgroundRect, _backgroundRect);
            Reparent(menuView.ApplyButtonRect, _applyButtonRect);
            Reparent(menuView.RestoreButtonRect, _restoreButtonRect);
            Reparent(menuView.ApplyDownstreamRect, _applyDownstreamRect);
            Reparent(menuView.ColorsScrollRectTransform, _colorsRect);
            
            menuView.ColorsScrollRect.horizontal = _scrollHorizontal;
            menuView.ColorsScrollRect.vertical = _scrollVertical;
            menuView.ColorsGrid.cellSize = _colorCellSize;
            menuView.ColorsGrid.spacing = _gridSpacing;
            menuView.ColorsGrid.constraint = _gridContraint;
            menuView.ColorsGrid.constraintCount = _gridContraintCount;
            // Resets the grid to its parent's origin after the settings change, so it does not
            // keep a position left from the previous layout.
            menuView.ColorsGridRectTransform.localPosition = Vector3.zero;
        }

        private void Reparent(RectTransform child, RectTransform parent)
        {
            // After reparenting, zero offsets put the child's edges exactly on its anchors, so a
            // child with stretched anchors fills its new placeholder whatever its earlier size.
            child.SetParent(parent);
            child.offsetMax = Vector2.zero;
            child.offsetMin = Vector2.zero;
        }
    }
}
