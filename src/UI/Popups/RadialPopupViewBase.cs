/*
 * Base for radial popups that follow a world position supplied by the controller and offer an
 * options button plus a help mode. Initialize sets up the options button, registers its tooltip
 * scroller and resets help to hidden. The help buttons toggle the tooltips on the options button
 * and on every button a subclass returns from ActiveButtons, together with an overlay animation
 * and tooltip text scrolling. Update keeps the panel at the controller's position every frame.
 */
using System.Collections.Generic;
using Scripts.UI.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public abstract class RadialPopupViewBase : AnimatedPopupView
    {
        [SerializeField]
        private Transform _popupPanel;

        [SerializeField]
        private Button _showHelpButton;
        
        [SerializeField]
        private Button _hideHelpButton;
        
        [SerializeField]
        private RadialButton _optionsButton;

        [SerializeField]
        private Animator _overlayAnimator;

        [SerializeField]
        protected TextMeshProUGUIScrollerManager TooltipsScrollerManager;

        protected IRadialPopupController RadialPopupController;

        /// <summary>
        /// Supplied by subclasses and enumerated each time help is shown or hidden.
        /// </summary>
        protected abstract IEnumerable<RadialButton> ActiveButtons { get; }

        public override IPopupController Controller
        {
            get { return RadialPopupController; }
            set { RadialPopupController = value as IRadialPopupController; }
        }

        /// <summary>
        /// Hiding is handled as closing.
        /// </summary>
        public override void Hide ()
        {
            Close();
        }

        public override void Initialize ()
        {
            base.Initialize();
            
            // Clearing before adding keeps a reopened popup from registering the options tooltip
            // twice.
            TooltipsScrollerManager.ClearItems();
            TooltipsScrollerManager.AddScrollingItem(_optionsButton.TooltipScroller);
            
            _optionsButton.Setup (RadialPopupController.OptionsButtonData);

            _popupPanel.position = RadialPopupController.PopupWorldPosition;
            _overlayAnimator.Rebind();
            _showHelpButton.gameObject.SetActive(true);
            _hideHelpButton.gameObject.SetActive(false);
        }

        private void ShowHelp()
        {
            _overlayAnimator.SetTrigger("Show");

            _optionsButton.ShowTooltip();
            foreach (var activeButton in ActiveButtons)
            {
                activeButton.ShowTooltip();
            }
            _showHelpButton.gameObject.SetActive(false);
            _hideHelpButton.gameObject.SetActive(true);
            TooltipsScrollerManager.StartScrolling();
            
            // Only showing help is reported to the controller; hiding is not.
            RadialPopupController.OnShowHelpClicked();
        }

        private void HideHelp()
        {
            _overlayAnimator.SetTrigger("Hide");
            
            _optionsButton.HideTooltip();
            foreach (var activeButton in ActiveButtons)
            {
                activeButton.HideTooltip();
            }
            _showHelpButton.gameObject.SetActive(true);
            _hideHelpButton.gameObject.SetActive(false);
            TooltipsScrollerManager.StopScrolling();
        }

        /// <summary>
        /// The help listeners are attached here, so a subclass overriding Start or OnDestroy must
        /// call the base to keep them wired and removed.
        /// </summary>
        protected virtual void Start()
        {
            _showHelpButton.onClick.AddListener(ShowHelp);
            _hideHelpButton.onClick.AddListener(HideHelp);
        }

        protected virtual void OnDestroy()
        {
            if (_showHelpButton != null)
            {
                _showHelpButton.onClick.RemoveAllListeners();
            }
            
            if (_hideHelpButton != null)
            {
                _hideHelpButton.onClick.RemoveAllListeners();
            }
        }

        protected void Update()
        {
            // Update can run before a controller is assigned, and the as cast in the Controller
            // setter leaves it null for other controller types.
            if (RadialPopupController != null)
            {
                _popupPanel.position = RadialPopupController.PopupWorldPosition;
            }
        }
    }
}
