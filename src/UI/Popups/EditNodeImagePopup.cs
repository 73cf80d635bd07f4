/*
 * Controls the popup that shows a node's cropped image and offers cropping, replacing or deleting
 * it. The constructor starts an asynchronous cropped-image import and shows a placeholder texture
 * until it finishes. The success or failure callback stores the texture and crop flag and pushes
 * them to the view if one exists, so a view initialized later reads the same values. While an
 * import runs, the three actions do nothing. Edit crop either hands a url image to a downloading
 * popup or imports the file and then opens the crop popup.
 */
using Scripts.MindMap;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Popups
{
    public class EditNodeImagePopup : IEditNodeImagePopupController
    {
        public Popups PopupType => Popups.EditNodeImagePopup;

        public PopupView View
        {
            get => _view;
            set => _view = value as EditNodeImagePopupView;
        }

        public string PopupName => "Edit Node Image";

        public bool IsCropEnabled { get; private set; }

        public Texture CroppedImage { get; private set; }

        EditNodeImagePopupView _view;
        readonly LayoutNode _node;
        readonly PopupsManager _popupsManager;
        readonly ImportImageManager _importImageManager;
        /// <summary>
        /// True while an import started by this controller is pending; it keeps the action methods
        /// from acting on a half-loaded image.
        /// </summary>
        bool _isImportingImage;
        readonly MindMapCommander _commander;
        readonly UIConfig _uiConfig;

        public EditNodeImagePopup(LayoutNode node)
        {
            _node = node;
            _commander = ServiceLocator.Resolve<MindMapCommander>();
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
            _importImageManager = ServiceLocator.Resolve<ImportImageManager>();
            _uiConfig = ServiceLocator.Resolve<UIConfig>();

            _isImportingImage = true;

            CroppedImage = _uiConfig.GetTexture(TextureId.ImageDownloading);
            _importImageManager.RequestCroppedImageImport(node.ImageData,
                OnImageCroppedImported, OnFailedToImportImage);
        }

        public void Terminate()
        {
        }

        public void OnClose()
        {
            View.Close();
        }

        public void OnEditCrop()
        {
            if(_isImportingImage)
            {
                return;
            }

            // url images are downloaded again before cropping
            if (_node.ImageData.IsUrlImage)
            {
                // The download request is passed to the downloading popup with no callbacks here,
                // and this popup is closed through the manager rather than through the view.
                var request = _importImageManager.RequestUrlImageImport(_node.ImageData.Url, null, null);
                DownloadingNodeImagePopup downloadingPopup = new DownloadingNodeImagePopup(_node, request);
                _popupsManager.RequestShowPopup(downloadingPopup);
                _popupsManager.RequestClose(this);
            }
            else
            {
                // Blocks further actions until OnImageForCropEditPopupImported or
                // OnFailedToImportImage clears the flag.
                _isImportingImage = true;
                var request = new ImportImageRequest
                {
                    FilePath = _node.ImageData.FilePath,
                    Url = _node.ImageData.Url,
                    OnLoadingCompleted = OnImageForCropEditPopupImported,
                    OnLoadingFailed = OnFailedToImportImage
                };
                _importImageManager.RequestImageImportByFilePath(request);
            }
        }

        public void OnAddNewImage()
        {
            if (_isImportingImage)
            {
                return;
            }

            _view.Close();
            ImportNodeImagePopup popup = new ImportNodeImagePopup(_node);
            _popupsManager.RequestShowPopup(popup);
        }

        public void OnDeleteImage()
        {
            if (_isImportingImage)
            {
                return;
            }

            DeleteNodeImageCommand deleteCommand = new DeleteNodeImageCommand(_node);
            _commander.Execute(deleteCommand);
            _view.Close();
        }

        void OnFailedToImportImage(ImportImageRequest imageRequest)
        {
            _isImportingImage = false;
            // On failure the failed-download texture replaces the placeholder and cropping stays
            // disabled, while adding or deleting an image becomes possible again.
            CroppedImage = _uiConfig.GetTexture(TextureId.ImageDownloadFailed);
            IsCropEnabled = false;
            // The view may not be assigned yet when the callback arrives; in that case its
            // Initialize reads these properties instead.
            if (_view != null)
            {
                _view.CroppedImage = CroppedImage;
                _view.IsCropEnabled = false;
            }
        }

        void OnImageCroppedImported(ImportImageRequest importedImageData)
        {
            _isImportingImage = false;
            IsCropEnabled = true;
            CroppedImage = importedImageData.ImportedImage.Texture;
            if (_view != null)
            {
                _view.CroppedImage = CroppedImage;
                _view.IsCropEnabled = true;
            }
        }

        void OnImageForCropEditPopupImported(ImportImageRequest importRequest)
        {
            _isImportingImage = false;

            // The crop popup opens even if this view is already gone.
            if (_view != null)
            {
                _view.Close();
            }
            CropNodeImagePopup cropPopup = new CropNodeImagePopup(_node, importRequest.ImportedImage);
            _popupsManager.RequestShowPopup(cropPopup);
        }
    }
}
