/*
 * Base for image-import popup controllers. Taking a photo or opening the gallery goes through the
 * import image manager, whose result comes back to the subclass's OnImageImported. The
 * imported-images, URL and close reactions are left to subclasses. Button handlers reach the view
 * as Action properties, and each read wraps a private or abstract method.
 */
using System;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
    public abstract class ImportImagePopup : IImportImagePopupController
    {
        private ImportImagePopupView _view;
        protected readonly ImportImageManager ImportImageManager;
        
        protected ImportImagePopup()
        {
            ImportImageManager = ServiceLocator.Resolve<ImportImageManager>();
        }

        public Popups PopupType { get => Popups.ImportImagePopup; }
        public PopupView View
        {
            get => _view;
            // A view of any other type is stored as null.
            set => _view = value as ImportImagePopupView;
        }
        public abstract string PopupName { get; }

        public void Terminate() { }

        public Action OnMakePhotoButtonClicked => OnMakePhoto;
        public Action OnOpenGalleryButtonClicked => OnOpenGallery;
        public Action OnOpenImportedImagesPopupClicked => OnOpenImportedImagesPopup;
        public Action OnViewClosed => ViewClosed;
        
        protected abstract void OnOpenImportedImagesPopup();
        protected abstract void OnImageImported(ImportImageRequest importRequest);
        public abstract void OnUrlImageButtonClicked();
        protected abstract void ViewClosed();

        protected virtual void OnCancel()
        {
            // Closing goes through the view, whose Close reports back through OnViewClosed to
            // ViewClosed.
            _view.Close();
        }
        private void OnMakePhoto()
        {
            ImportImageManager.RequestMakePhoto(OnImageImported);
        }

        private void OnOpenGallery()
        {
            ImportImageManager.RequestImportImageFromGallery(OnImageImported);
        }
    }
}
