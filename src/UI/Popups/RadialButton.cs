/*
 * Drives one button of a radial menu. Setup binds the click handler, enabled state, icon, label
 * and indicator from a MindMapActionButtonData. The radial layout calls back with the button's
 * direction so the tooltip is placed outward on that side, and tooltip show and hide go through
 * Animator triggers. Awake must run before Setup or the layout callback, since both use the cached
 * animator and tooltip distance.
 */
using Scripts.UI.Components;
using Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    [RequireComponent(typeof(Animator))]
    public class RadialButton : CachedBehaviour, IRadialLayoutItem
    {
        public Button button;
        public Button tooltipButton;
        public Image icon;
        
        [SerializeField]
        private Image _indicatorImage;
        
        public RectTransform tooltipRect;
        public TextMeshProUGUI tooltipText;
        public TextMeshProUGUIScroller TooltipScroller;

        private float _tooltipDistance;
        private Animator _animator;

        protected void Awake ()
        {
            // The tooltip's starting distance from the button is kept, so later layout updates
            // change only its direction.
            _tooltipDistance = tooltipRect.GetRectLocalPosition().magnitude;
            _animator = GetComponent<Animator>();
        }

        public void Setup (MindMapActionButtonData data)
        {
            // Clearing first keeps a reused button from stacking listeners from earlier setups.
            Clear();

            if (data.OnClicked != null)
            {
                button.onClick.AddListener (data.OnClicked);
            }

            if (data.OnClicked != null)
            {
                tooltipButton.onClick.AddListener (data.OnClicked);
            }

            button.interactable = data.IsEnabled;
            tooltipButton.interactable = data.IsEnabled;
            
            icon.sprite = data.Icon;
            icon.gameObject.SetActive (true);
            tooltipRect.gameObject.SetActive (true);
            tooltipText.text = data.ActionName;
            tooltipText.ForceMeshUpdate();
            
            // Rebind resets the animator so a reused button does not start in an earlier tooltip
            // state.
            _animator.Rebind();

            _indicatorImage.gameObject.SetActive(data.ShowIndicator);
            
            TooltipScroller.ResetTextPosition();
        }

        public void ShowTooltip()
        {
            _animator.SetTrigger("ShowTooltip");
        }
        
        public void HideTooltip()
        {
            _animator.SetTrigger("HideTooltip");
        }

        public void Clear ()
        {
            button.onClick.RemoveAllListeners();
            tooltipButton.onClick.RemoveAllListeners();
        }

        public void Disable ()
        {
            icon.gameObject.SetActive (false);
            button.interactable = false;
            tooltipButton.interactable = false;
            tooltipRect.gameObject.SetActive (false);
            _indicatorImage.gameObject.SetActive(false);
        }

        public void OnLocalRectPositionUpdatedByCircleLayout (RadialLayoutPositioningData data)
        {
            Vector2 pivot;
            pivot = new Vector2();

            // Directions within 0.1 of vertical center the tooltip; to the right its pivot is its
            // left edge and to the left its right edge, so the tooltip extends away from the
            // button.
            if (data.DirectionFromCenter.x >= - 0.1f && data.DirectionFromCenter.x <= 0.1)
            {
                pivot.x = 0.5f;
            }
            else if (data.DirectionFromCenter.x > 0f)
            {
                pivot.x = 0f;
            }
            else
            {
                pivot.x = 1f;
            }

            // Maps y from -1..1 to 1..0: straight up gives pivot.y 0, straight down 1 and sideways
            // 0.5; for example, direction (0.7, 0.7) gives pivot (0, 0.15).
            pivot.y = 1 - (data.DirectionFromCenter.y + 1) / 2;
            
            tooltipRect.pivot = pivot;
            tooltipRect.SetLocalPosition (data.DirectionFromCenter * _tooltipDistance);
        }
    }
}
