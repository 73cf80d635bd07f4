/*
 * Offers two mutually exclusive choices, image with background or transparent, plus a save button,
 * and mirrors the choice into the controller. Initialize reads IsTransparentSelected to set both
 * buttons. Each selection handler sets both buttons and writes the flag back. Save forwards to the
 * controller, which does the sharing.
 */
using Scripts.UI.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class ScreenCapturePopupView : PopupView
    {
#pragma warning disable 0649
        [SerializeField] 
        private SelectButton _selectImageWithBackgroundButton;
        [SerializeField] 
        private SelectButton _selectTransparentBackgroundButton;
        [SerializeField]
        private Button _saveButton;

        private IScreenCapturePopupConotroller _controller;
#pragma warning restore 0649

        public override IPopupController Controller
        {
            get { return _controller; }
            set { _controller = value as IScreenCapturePopupConotroller; }
        }

        public override Popups PopupType
        {
            get { return Popups.ScreenCapture; }
        }

        /// <summary>
        /// base.Initialize is not called. Both buttons are set from one flag, so exactly one of
        /// them shows as selected.
        /// </summary>
        public override void Initialize()
        {
            _selectImageWithBackgroundButton.IsSelected = !_controller.IsTransparentSelected;
            _selectTransparentBackgroundButton.IsSelected = _controller.IsTransparentSelected;
        }

        /// <summary>
        /// Listeners are attached once per view instance. Each handler reads _controller when it
        /// runs, so a controller assigned after Awake is still used.
        /// </summary>
        protected void Awake()
        {
            _saveButton.onClick.AddListener(OnSaveClicked);
            _selectImageWithBackgroundButton.OnSelectedAction += OnSelectImageWithBackgroundClicked;
            _selectTransparentBackgroundButton.OnSelectedAction += OnSelectTransparentImageClicked;
        }

        /// <summary>
        /// Both buttons are set explicitly, so tapping the choice that is already selected leaves
        /// it selected rather than toggling it off.
        /// </summary>
        private void OnSelectTransparentImageClicked(SelectButton obj)
        {
            _selectImageWithBackgroundButton.IsSelected = false;
            _selectTransparentBackgroundButton.IsSelected = true;
            _controller.IsTransparentSelected = true;
        }

        private void OnSelectImageWithBackgroundClicked(SelectButton obj)
        {
            _selectImageWithBackgroundButton.IsSelected = true;
            _selectTransparentBackgroundButton.IsSelected = false;
            _controller.IsTransparentSelected = false;
        }

        private void OnSaveClicked()
        {
            _controller.OnSaveClicked();
        }
    }
}
