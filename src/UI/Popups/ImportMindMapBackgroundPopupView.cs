/*
 * Wires the gallery, photo and URL buttons of the background-import popup to the matching
 * controller methods and tells the controller before each close. Listeners are added in Awake and
 * removed on destroy, with null checks for buttons already destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class ImportMindMapBackgroundPopupView : PopupView 
    {
        [SerializeField] private Button _openGalleryButton;
        [SerializeField] private Button _makePhotoButton;
        [SerializeField] private Button _urlImageButton;
        private IImportMindMapBackgroundPopupController _controller;

        public override IPopupController Controller 
        {
            get => _controller;
            // The cast leaves _controller null for a controller of another type.
            set => _controller = value as IImportMindMapBackgroundPopupController;
        }
        
        public override Popups PopupType => Popups.ImportMindMapBackground;

        /// <summary>
        /// Nothing to prepare here, because the buttons carry no per-popup state.
        /// </summary>
        public override void Initialize()
        {
        }

        public override void Close()
        {
            _controller.OnViewClosed();
            base.Close();
        }

        protected void Awake()
        {
            _openGalleryButton.onClick.AddListener(OnOpenGallery);
            _makePhotoButton.onClick.AddListener(OnMakePhoto);
            _urlImageButton.onClick.AddListener(OnUrlImageButtonClicked);
        }

        private void OnDestroy()
        {
            if (_openGalleryButton != null)
            {
                _openGalleryButton.onClick.RemoveAllListeners();
            }

            if (_makePhotoButton != null)
            {
                _makePhotoButton.onClick.RemoveAllListeners();
            }

            if (_urlImageButton != null)
            {
                _urlImageButton.onClick.RemoveAllListeners();
            }
        }

        private void OnUrlImageButtonClicked()
        {
            _controller.OnUrlImageButtonClicked();
        }

        private void OnMakePhoto()
        {
            // Unlike the generic import view, these calls go straight to controller methods with
            // no null guard, because they are methods rather than Action properties.
            _controller.OnMakePhotoButtonClicked();
        }

        private void OnOpenGallery()
        {
            _controller.OnOpenGalleryButtonClicked();
        }
    }
}
