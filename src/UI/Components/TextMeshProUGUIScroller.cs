/*
 * Scrolls a TextMeshPro label by moving its RectTransform left until the text's right edge reaches
 * the right side of _scrollBoundsRectTransform, then stops. Positions are local x, with the bounds
 * treated as centered on 0. TextPivot gives the point of the label rect that the text is anchored
 * to for its alignment. Init does nothing; Awake caches the label's RectTransform that the other
 * methods use.
 */
using Scripts.Utils;
using TMPro;
using UnityEngine;

namespace Scripts.UI.Components
{
    public class TextMeshProUGUIScroller : MonoBehaviour, IScroller
    {
        [SerializeField, 
         Tooltip("Unity units per second.")]
        private float _speed;
        
        [SerializeField] 
        private TextMeshProUGUI _label;
        [SerializeField]
        private RectTransform _scrollBoundsRectTransform;

        private RectTransform _labelRectTransform;

        public float Speed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        public bool ShouldScroll => _label.preferredWidth > _scrollBoundsRectTransform.GetSize().x;

        private Vector3 BoundsLeftBorder
        {
            get
            {
                var xBound = Vector3.zero;
                xBound.x -= _scrollBoundsRectTransform.GetSize().x / 2f;
                return xBound;
            }
        }
        
        private Vector3 BoundsRightBorder
        {
            get
            {
                var xBound = Vector3.zero;
                xBound.x += _scrollBoundsRectTransform.GetSize().x / 2f;
                return xBound;
            }
        }
        
        /// <summary>
        /// Left alignments anchor the text at the rect's left edge; every other alignment, right
        /// ones included, is treated as centered.
        /// </summary>
        private Vector2 TextPivot
        {
            get
            {
                switch (_label.alignment)
                {
                    case TextAlignmentOptions.Center:
                        return new Vector2(0.5f, 0.5f);
                    case TextAlignmentOptions.Left:
                    case TextAlignmentOptions.TopLeft:
                    case TextAlignmentOptions.BottomLeft:
                        return new Vector2(0, 0.5f);
                    default:
                        return new Vector2(0.5f, 0.5f);
                }
            }
        }

        public bool IsScrollingEnded { get; private set; }

        #region Unity Messages

        private void Awake()
        {
            _labelRectTransform = _label.GetComponent<RectTransform>();
        }

        #endregion
        
        public void Init()
        {
            
        }

        /// <summary>
        /// Puts the text's left edge on the left bound. Example: bounds 200, a rect 300 wide with
        /// pivot 0.5, and centered text 400 wide give -100 + 150 - 150 + 200 = 100, so the text
        /// spans -100 to 300. Text that fits is centered instead and marked ended.
        /// </summary>
        public void ResetTextPosition()
        {
            if (ShouldScroll)
            {
                var xBound = BoundsLeftBorder;
                xBound.x += _labelRectTransform.GetSize().x * _labelRectTransform.pivot.x;
                xBound.x -= _labelRectTransform.GetSize().x * TextPivot.x;
                xBound.x += _label.preferredWidth * TextPivot.x;

                _labelRectTransform.SetLocalPosition(xBound);
                
                IsScrollingEnded = false;
            }
            else
            {
                // Offset from 0 by preferredWidth times (pivot - 0.5); with pivot 0.5 the label
                // sits at 0.
                var xPosition = Vector3.right * _label.preferredWidth * (_labelRectTransform.pivot.x - 0.5f);
                _labelRectTransform.SetLocalPosition(xPosition);
                IsScrollingEnded = true;
            }
        }

        /// <summary>
        /// Finds the text's right edge the same way ResetTextPosition finds the left edge, using 1
        /// - pivot factors. In that example the right edge is at 300 when x is 100, so scrolling
        /// ends when x reaches -100.
        /// </summary>
        public void Scroll(float timeDelta)
        {
            if (!ShouldScroll || IsScrollingEnded)
                return;
            
            var localPosition = _labelRectTransform.GetRectLocalPosition();
            localPosition.x -= Speed * timeDelta;

            var xBound = localPosition;
            xBound.x += _labelRectTransform.GetSize().x * Mathf.Clamp01(1 - _labelRectTransform.pivot.x);
            xBound.x -= _labelRectTransform.GetSize().x * (1 - TextPivot.x);
            xBound.x += _label.preferredWidth * (1 - TextPivot.x);

            // Any overshoot in the last step is pulled back, so the right edge lands exactly on
            // the bound.
            if (xBound.x <= BoundsRightBorder.x)
            {
                localPosition.x += BoundsRightBorder.x - xBound.x;
                IsScrollingEnded = true;
            }

            _labelRectTransform.SetLocalPosition(localPosition);
        }
    }
}
