using Scripts.MindMap.Layout;
using Scripts.UI.Popups;
using Scripts.Utils;
using TMPro;
using UnityEngine;

namespace Scripts.MindMap.UI
{
    /// <summary>
    /// Copy of the dragged outline item that follows the pointer, marking whether children move
    /// with it.
    /// </summary>
    public class OutlineNodeItemDragged : CachedBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _titleText;
        [SerializeField]
        private TextMeshProUGUI _descriptionText;
        [SerializeField]
        private GameObject _oneChildNodeIndicator;
        [SerializeField]
        private GameObject _twoOrMoreChildrenNodeIndicators;
        [SerializeField]
        private OutlineNodeItemSizeCalculator _sizeCalculator;

        /// <summary>
        /// The part of the item held under the pointer while dragging.
        /// </summary>
        public RectTransform _dragTrigger;

        public string TitleText
        {
            set { _titleText.text = value; }
        }

        public string DescriptionText
        {
            set { _descriptionText.text = value; }
        }

        public bool IsOneChildNodeIndicatorVisible
        {
            set { _oneChildNodeIndicator.SetActive(value); }
        }

        public bool IsTwoOrMoreChildrenNodeIndicatorsVisible
        {
            set { _twoOrMoreChildrenNodeIndicators.SetActive(value); }
        }

        /// <summary>
        /// Takes the size the outline item of this node has.
        /// </summary>
        public void UpdatedSize(LayoutNode layoutNode)
        {
            Vector2 size = _sizeCalculator.GetOutlineNodeItemSize(layoutNode);
            CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
            CachedRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        }
    }
}
