/*
 * Works out the size an outline row needs for a layout node. Width shrinks with depth down to a
 * floor. Height comes from how many lines the node's memo wraps to in a measuring text field. The
 * component resizes its own RectTransform to the chosen width before measuring, so the text wraps
 * at the width the row will have.
 */
using Scripts.MindMap.Layout;
using Scripts.Utils;
using TMPro;
using UnityEngine;

namespace Scripts.UI.Popups
{
    public class OutlineNodeItemSizeCalculator : CachedBehaviour
    {
        public float MaxWidth;
        public float MinWidth;
        public float WidthDecrementPerDepth;
        
        public float EmptyDescriptionHeight;
        public float MinDescriptionHeight;
        public float MaxDescriptionHeight;

        [SerializeField] private TextMeshProUGUI _nodeItemDescriptionField;
        
        public Vector2 GetOutlineNodeItemSize(LayoutNode layoutNode)
        {
            Vector2 newSize = Vector2.zero;

            // Example: MaxWidth 600, WidthDecrementPerDepth 50 and MinWidth 400 give 500 at depth
            // 2, and 400 at depth 5 because of the floor.
            newSize.x = Mathf.Max(MaxWidth - WidthDecrementPerDepth * layoutNode.Depth, MinWidth);
            // This has to happen before GetTextInfo so that line wrapping uses the new width.
            CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newSize.x);

            if (!string.IsNullOrEmpty(layoutNode.Memo))
            {
                var overflowModeToRestor = _nodeItemDescriptionField.overflowMode;
                // Overflow mode is switched for the measurement, so truncation or ellipsis
                // settings do not cut the line count, and it is restored right after.
                _nodeItemDescriptionField.overflowMode = TextOverflowModes.Overflow;
                var textInfo = _nodeItemDescriptionField.GetTextInfo(layoutNode.Memo);
                _nodeItemDescriptionField.overflowMode = overflowModeToRestor;
                float lineHeight = 0;
                for (int i = 0; i < textInfo.lineCount; i++)
                {
                    lineHeight += textInfo.lineInfo[i].lineHeight;
                }
                // Example: three lines of 20 each with MinDescriptionHeight 30 give 90. With
                // MaxDescriptionHeight 80 the result is capped at 80.
                newSize.y = Mathf.Min(lineHeight + MinDescriptionHeight, MaxDescriptionHeight);
            }
            else
            {
                // A null or empty memo gets the fixed height and skips text measurement.
                newSize.y = EmptyDescriptionHeight;
            }

            return newSize;
        }
    }
}
