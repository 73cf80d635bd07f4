/*
 * Lets the user pick a mind map background from a new photo, the gallery or a URL. Photo and
 * gallery imports come back through OnImageImported, which adds the image as a background, selects
 * it, saves the images and closes this popup. The URL choice instead opens the URL input popup and
 * closes this one.
 */
using Scripts.MindMap.Data;
using Scripts.MindMap.Resources;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
    public class ImportMindMapBackgroundPopup : IImportMindMapBackgroundPopupController
    {
        private readonly ImportImageManager _importImageManager;
        private readonly PopupsManager _popupsManager;
        private readonly BackgroundImagesManager _backgroundImagesManager;

        public ImportMindMapBackgroundPopup()
        {
            _backgroundImagesManager = ServiceLocator.Resolve<BackgroundImagesManager>();
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
            _importImageManager = ServiceLocator.Resolve<ImportImageManager>();
        }

        public Popups PopupType { get => Popups.ImportMindMapBackground; }
        public PopupView View { get; set; }
        public string PopupName => "Import Mind Map Background";

        public void Terminate() { }

        public void OnMakePhotoButtonClicked()
        {
            _importImageManager.RequestMakePhoto(OnImageImported);
        }
        
        /// <summary>
        /// Runs only as the import manager's callback. The new entry's Id is needed to select it,
        /// so adding comes first and saving follows both changes.
        /// </summary>
        private void OnImageImported(ImportImageRequest data)
        {
            var backgroundImageData = _backgroundImagesManager.AddNewBackgroundImage(data.ImportedImage);
            _backgroundImagesManager.SelectBackground(backgroundImageData.Id);
            _backgroundImagesManager.SaveChangesToImages();
            _popupsManager.RequestClose(this);
        }

        public void OnOpenGalleryButtonClicked()
        {
            _importImageManager.RequestImportImageFromGallery(OnImageImported);
        }

        public void OnViewClosed() { }

        public void OnUrlImageButtonClicked()
        {
            var popup = new InputMindMapBackgrounImageUrlPopup();
            _popupsManager.RequestShowPopup(popup);
            _popupsManager.RequestClose(this);
        }
    }
}
