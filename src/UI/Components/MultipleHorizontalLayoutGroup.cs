/*
 * Spreads items across a fixed set of horizontal rows stacked inside a vertical layout, wrapping
 * them like words in text. AddItem scans only the first ActiveLayoutsCount rows and places the
 * item in the first one it fits. If none fits, the item goes to the narrowest of those rows. If
 * ActiveLayoutsCount is zero, it goes to row 0. UsedLayoutsCount counts non-empty rows.
 * OutOfViewPortBounds reports whether any row, plus the vertical group's padding, is wider than
 * the viewport. Awake caches the row RectTransforms, and every member except LayoutsCount relies
 * on that cache.
 */
using UnityEngine;
using UnityEngine.UI;
using Scripts.Utils;

namespace Scripts.UI.Components
{
    public class MultipleHorizontalLayoutGroup : MonoBehaviour
    {
        [SerializeField] private VerticalLayoutGroup _verticalLayout;
        [SerializeField] private RectTransform _viewPort;
        [SerializeField] private HorizontalLayoutGroup[] _layouts;

        private RectTransform[] _layoutTransforms;
        private RectTransform _verticalLayoutTransform;

        public int ActiveLayoutsCount { get; set; }
        public int LayoutsCount { get => _layouts.Length; }
        public int UsedLayoutsCount
        {
            get
            {
                var count = 0;
                foreach (var layoutTransform in _layoutTransforms)
                {
                    if (layoutTransform.childCount > 0)
                    {
                        count++;
                    }
                }

                return count;
            }
        }
        public bool OutOfViewPortBounds
        {
            get
            {
                var viewPortSize = _viewPort.GetSize();
                foreach (var layoutTransform in _layoutTransforms)
                {
                    var width = layoutTransform.GetSize().x + _verticalLayout.padding.horizontal;
                    if (width > viewPortSize.x)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        protected void Awake()
        {
            _layoutTransforms = new RectTransform[_layouts.Length];
            for (int i = 0; i < _layouts.Length; i++)
            {
                _layoutTransforms[i] = _layouts[i].GetComponent<RectTransform>();
            }

            _verticalLayoutTransform = _verticalLayout.GetComponent<RectTransform>();
        }

        public void AddItem(RectTransform item)
        {
            // Rebuilding the item first makes GetSize return its laid-out size rather than a stale
            // one.
            LayoutRebuilder.ForceRebuildLayoutImmediate(item);
            var itemSize = item.GetSize();
            // Subtracting the vertical group's horizontal padding makes the fit test use only the
            // usable width.
            var viewPortWidth = _viewPort.GetSize().x - _verticalLayout.padding.horizontal;
            RectTransform candidate = null;
            var minimalSize = _layoutTransforms[0].GetSize();
            var minimalSizeIndex = 0;

            for (int i = 0; i < ActiveLayoutsCount; i++)
            {
                var layoutTransform = _layoutTransforms[i];
                var layoutSize = layoutTransform.GetSize();
                if (candidate == null)
                {
                    var width = layoutSize.x + itemSize.x;
                    // Spacing is added only when the row already has children, because the first
                    // element has no gap before it. For example, a 200-wide row with one child,
                    // spacing 10 and an 80-wide item needs 290. With a 300-wide viewport and
                    // padding 20, the limit is 280, so the item does not fit.
                    if (layoutTransform.childCount > 0)
                    {
                        width += _layouts[i].spacing;
                    }

                    if (width <= viewPortWidth)
                    {
                        candidate = layoutTransform;
                    }
                }

                // The narrowest row is tracked across every active row, even after a candidate is
                // found. It is only used when no row can fit the item.
                if (layoutSize.x < minimalSize.x)
                {
                    minimalSize = layoutSize;
                    minimalSizeIndex = i;
                }
            }

            item.SetParent(candidate != null ? candidate : _layoutTransforms[minimalSizeIndex]);
            // Rebuilding the whole group updates the row sizes, which the next AddItem call reads
            // for its fit test.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_verticalLayoutTransform);
        }

        public void ResetLayout()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(_verticalLayoutTransform);
        }
    }
}
