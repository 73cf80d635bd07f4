using System.Collections.Generic;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Popups
{
    public class DropDownPopupView : AnimatedPopupView
    {
        [SerializeField] GameObjectPool _buttonsPool;

        IDropDownPopupController _controller;
        CanvasManager _canvasManager;


        public override IPopupController Controller
        {
            get => _controller;
            set => _controller = value as IDropDownPopupController;
        }
        public override Popups PopupType { get { return Popups.DropDownPopup; } }

        protected void Awake()
        {
            _canvasManager = ServiceLocator.Resolve<CanvasManager>();
        }

        /// <summary>
        /// Rebuilds the whole button list from the controller each time the popup is shown.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Returns every pooled button first so buttons from a previous showing are reused
            // rather than stacked.
            _buttonsPool.ReturnAll();

            // instantiate all buttons
            int siblingIndex = 0;
            float preferredWidth = 0f;
            List<DropDownPopupButton> buttons = new List<DropDownPopupButton>();
            
            foreach (IButtonSettings buttonData in _controller.ButtonsData)
            {
                DropDownPopupButton button = _buttonsPool.Borrow<DropDownPopupButton>();
                button.Init(buttonData);
                // this is done to ensure proper texts setting and width measurements
                button.CachedTransform.SetSiblingIndex(siblingIndex++);
                // find out what is the preferred button width
                preferredWidth = Mathf.Max(preferredWidth, button.PreferredWidth);
                buttons.Add(button);
            }

            // set same width for all buttons
            foreach (DropDownPopupButton button in buttons)
            {
                button.PreferredWidth = preferredWidth;
            }
            // The list is only scratch space for the width pass and holds nothing after it.
            buttons.Clear();

            CachedTransform.position = _controller.PopupWorldPosition;

            // Has to be done after the buttons are instantiated since
            // RectTransform.sizeDelta is used to adjust the size of the popup
            Canvas.ForceUpdateCanvases();
            // Scale is reset before fitting so the bounds check measures the popup at its unscaled
            // size.
            CachedTransform.localScale = Vector3.one;
            _canvasManager.FitIntoCanvasBounds(CachedRectTransform);
        }

        public override void Hide()
        {
            Close();
        }

        /// <summary>
        /// Follows the controller's world position each frame and re-clamps it into the canvas, so
        /// the popup tracks a moving anchor.
        /// </summary>
        protected void Update()
        {
            CachedTransform.position = _controller.PopupWorldPosition;
            _canvasManager.FitIntoCanvasBounds(CachedRectTransform);
        }
    }
}
