/*
 * One row of an outline list. It shows a node's text, description, depth and child count, and
 * switches between a normal look and a placeholder look. The layout system reads the row's
 * RectTransform and its layout and data indices. The edit button is forwarded as an event that
 * carries the row itself, and drag input reaches the layout through the DragTrigger reference. The
 * highlight and placeholder setters skip work when the value has not changed, so callers can set
 * them on every refresh.
 */
using System;
using Scripts.UI.Components.OptimizedLayout;
using Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class OutlineNodeItem : CachedBehaviour, IOptimizedLayoutItem
    {
        /// <summary>
        /// Raised with this row as the argument when the edit button is pressed; the listener added
        /// in Awake routes the click here.
        /// </summary>
        public event Action<OutlineNodeItem> OnEditNodeButtonClickedEvent;
        
        [SerializeField] private Image _background;
        [SerializeField] private Image _depthIndicatorImage;
        [SerializeField] private Sprite _backgroundSpriteNormal;
        [SerializeField] private Sprite _backgroundSpriteHighlighted;
        [SerializeField] private TextMeshProUGUI _nodeText;
        [SerializeField] private TextMeshProUGUI _nodeDescription;
        [SerializeField] private TextMeshProUGUI _depthText;
        [SerializeField] private GameObject _depthIndicatorContainer;
        [SerializeField] private Button _editNodeButton;
        [SerializeField] private TextMeshProUGUI _childrenNumberText;
        
        /// <summary>
        /// Public so the layout can subscribe to this row's drag events; it is expected to point at
        /// the trigger that wraps this same row.
        /// </summary>
        public OutlineNodeItemDragTrigger DragTrigger;

        [SerializeField] private RectTransform _normalStateContainer;
        [SerializeField] private RectTransform _placeholderStateContainer;

        [SerializeField] private Color _normalStateDepthIndicatorColor;
        [SerializeField] private Color _placeholderStateDepthIndicatorColor;

        /// <summary>
        /// Both flags start false, so the first assignment of false to either setter returns early
        /// and leaves the prefab's look as it is.
        /// </summary>
        private bool _isHighlighted;
        private bool _isPlaceholderState;
        
        /// <summary>
        /// Write-only, and it swaps the background sprite only on a real change of state. Setting
        /// true twice changes the sprite once.
        /// </summary>
        public bool IsHighlighted
        {
            set
            {
                if (_isHighlighted == value)
                {
                    return;
                }
                _isHighlighted = value;
                _background.sprite = _isHighlighted ? _backgroundSpriteHighlighted : _backgroundSpriteNormal;
            }
        }

        public RectTransform RectTransform
        {
            get { return CachedRectTransform; }
        }

        /// <summary>
        /// Set and read by the layout system; the row itself only stores the value.
        /// </summary>
        public int LayoutIndex { get; set; }

        public int DataIndex { get; set; }

        public string NodeText
        {
            set
            {
                _nodeText.text = value;
            }
        }
        
        public string NodeDescription
        {
            set
            {
                _nodeDescription.text = value;
            }
        }        
        
        public int Depth
        {
            set
            {
                _depthText.text = value.ToString();
            }
        }

        public bool IsDepthContainerVisible
        {
            set
            {
                _depthIndicatorContainer.SetActive(value);
            }
        }
        
        public string ChildrenCountText
        {
            set
            {
                _childrenNumberText.text = value.ToString();
            }
        }
        
        /// <summary>
        /// The hidden state is moved 10000 units to the right instead of being deactivated, so both
        /// containers stay active. The containers, the depth text color and the depth image color
        /// always switch together in one step.
        /// </summary>
        public bool IsPlaceholder
        {
            set  
            {
                if (_isPlaceholderState == value)
                {
                    return;
                }
                _placeholderStateContainer.anchoredPosition = value ? Vector2.zero : Vector2.right * 10000;
                _normalStateContainer.anchoredPosition = !value ? Vector2.zero : Vector2.right * 10000;
                _depthText.color = value ? _placeholderStateDepthIndicatorColor : _normalStateDepthIndicatorColor;
                _depthIndicatorImage.color = value ? _placeholderStateDepthIndicatorColor : _normalStateDepthIndicatorColor;
                // The flag is stored last, after every visual has changed, so the early-return
                // check above stays in step with what is shown.
                _isPlaceholderState = value;
            }
        }

        /// <summary>
        /// The listener is added once for the life of the instance, and nothing shown removes it.
        /// </summary>
        void Awake()
        {
            _editNodeButton.onClick.AddListener(OnEditNodeButtonClicked);
        }

        private void OnEditNodeButtonClicked()
        {
            // The null check avoids invoking the event when it has no subscribers.
            if (OnEditNodeButtonClickedEvent != null)
            {
                OnEditNodeButtonClickedEvent(this);
            }
        }
    }
}
