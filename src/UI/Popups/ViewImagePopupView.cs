/*
 * Unity view for the image popup: it shows the controller's texture in a RawImage and re-fits it
 * to its aspect whenever the texture, the resolution or the device orientation changes. The edit
 * button and Close are forwarded to an IViewImagePopupConotroller, which must be assigned through
 * Controller before Initialize runs.
 */
using Scripts.UI.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class ViewImagePopupView : OrientationAdjustingPopupView<ViewImagePopupView, ViewImagePopupViewPanel>
    {
        [SerializeField]
        private RawImage _image = default;

        [SerializeField]
        private Button _editButton = default;

        [SerializeField]
        private AdjustSizeToKeepAspectInRawImage _rawImageAspect = default;

        public RectTransform BackgroundRectTransform;

        /// <summary>
        /// Write-only; each assignment re-runs the aspect fit so a texture with other proportions
        /// is not stretched.
        /// </summary>
        public Texture2D Image
        {
            set
            {
                this._image.texture = value;
                _rawImageAspect.AdjustSize();
            }
        }

        private IViewImagePopupConotroller _controller;
        public override IPopupController Controller
        {
            get
            {
                return _controller;
            }
            set
            {
                // A controller of any other type leaves _controller null.
                _controller = value as IViewImagePopupConotroller;
            }
        }

        

        public override Popups PopupType => Popups.ViewImage;

        public override void Initialize()
        {
            Image = _controller.Image;
        }

        /// <summary>
        /// Lets the controller unload its image before the base close runs.
        /// </summary>
        public override void Close()
        {
            _controller.OnBeforeViewClose();
            base.Close();
        }

        protected void Awake()
        {
            _editButton.onClick.AddListener(OnEditButtonClicked);
        }

        public override void OnResolutionChanged(Vector2 newResolution)
        {
            base.OnResolutionChanged(newResolution);
            _rawImageAspect.AdjustSize();
        }

        public override void OnDeviceOrientationChanged(DeviceOrientation newOrientation)
        {
            base.OnDeviceOrientationChanged(newOrientation);
            _rawImageAspect.AdjustSize();
        }

        private void OnEditButtonClicked()
        {
            _controller.OnEditClicked();
        }
    }
}
