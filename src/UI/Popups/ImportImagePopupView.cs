/*
 * Wires the four buttons of the image-import popup to its controller. Gallery, photo and
 * imported-images clicks go through the controller's Action properties, while the URL button calls
 * its method directly. Every close first tells the controller through OnViewClosed. Listeners are
 * added once in Awake and removed on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class ImportImagePopupView : PopupView
    {
        [SerializeField] private Button _openGalleryButton;
        [SerializeField] private Button _makePhotoButton;
        [SerializeField] private Button _importedImagesButton;
        [SerializeField] private Button _urlImageButton;
        private IImportImagePopupController _controller;

        public override IPopupController Controller 
        {
            get => _controller;
            // A controller that does not implement IImportImagePopupController is stored as null.
            set => _controller = value as IImportImagePopupController;
        }

        public override Popups PopupType => Popups.ImportImagePopup;

        public override void Initialize()
        {
        }

        public override void Close()
        {
            // Notifies the controller before the base close runs, so the subclass's ViewClosed
            // runs on every close path, including OnCancel.
            _controller.OnViewClosed();
            base.Close();
        }

        protected void Awake()
        {
            _openGalleryButton.onClick.AddListener(OnOpenGallery);
            _makePhotoButton.onClick.AddListener(OnMakePhoto);
            _importedImagesButton.onClick.AddListener(OnOpenImportedImagesPopup);
            _urlImageButton.onClick.AddListener(OnUrlImageButtonClicked);
        }

        private void OnDestroy()
        {
            // Unity's overloaded null check also catches buttons already destroyed with the view,
            // so listeners are removed only from live buttons.
            if (_openGalleryButton != null)
            {
                _openGalleryButton.onClick.RemoveAllListeners();
            }

            if (_makePhotoButton != null)
            {
                _makePhotoButton.onClick.RemoveAllListeners();
            }

            if (_importedImagesButton != null)
            {
                _importedImagesButton.onClick.RemoveAllListeners();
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

        private void OnOpenImportedImagesPopup()
        {
            // The Action is checked before it is invoked; the photo and gallery buttons use the
            // same guard.
            if (_controller.OnOpenImportedImagesPopupClicked != null)
            {
                _controller.OnOpenImportedImagesPopupClicked();
            }
        }

        private void OnMakePhoto()
        {
            if (_controller.OnMakePhotoButtonClicked != null)
            {
                _controller.OnMakePhotoButtonClicked();    
            }
        }

        private void OnOpenGallery()
        {
            if (_controller.OnOpenGalleryButtonClicked != null)
            {
                _controller.OnOpenGalleryButtonClicked();
            }
        }
    }
}
