/*
 * Controller for a popup that shows a node's image. The constructor picks the image source. A URL
 * image gets a downloading placeholder and an asynchronous import whose callbacks swap in the
 * result. A file-path image is imported at once and resolved before the constructor returns. Image
 * holds whichever texture is current, so a view attached later can read it, and the callbacks also
 * push the texture into a view that is already attached. Closing the view unloads the imported
 * image, and the edit action hands the node to an edit popup.
 */
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Popups
{
    public class ViewImagePopup : IViewImagePopupConotroller
    {
        public ViewImagePopup(LayoutNode node)
        {
            _node = node;

            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
            _importImageManager = ServiceLocator.Resolve<ImportImageManager>();
            _uiConfig = ServiceLocator.Resolve<UIConfig>();

            // URL images show the downloading placeholder until OnImageImported or
            // OnFailedToLoadImage runs; the returned request is kept so its image can be unloaded
            // on close.
            if (node.ImageData.IsUrlImage)
            {
                Image = _uiConfig.GetTexture(TextureId.ImageDownloading) as Texture2D;
                _importRequest = _importImageManager.RequestUrlImageImport(_node.ImageData.Url, OnImageImported, OnFailedToLoadImage);
            }
            else
            {
                var importRequest = new ImportImageRequest() {FilePath = node.ImageData.FilePath, Url = node.ImageData.Url};
                // The returned request already carries success or failure, so one callback runs
                // before the constructor finishes, while _view is still null and only Image is
                // set.
                importRequest = _importImageManager.RequestImageImportByFilePathImmediatelly(importRequest);

                if (importRequest.IsFailed)
                {
                    OnFailedToLoadImage(importRequest);
                }
                else
                {
                    OnImageImported(importRequest);
                }
            }

            
        }

        public Popups PopupType => Popups.ViewImage;

        private ViewImagePopupView _view;
        public PopupView View
        {
            get
            {
                return _view;
            }
            set
            {
                _view = value as ViewImagePopupView;
            }
        }

        public string PopupName => "View Image";

        public void Terminate()
        {

        }

        public Texture2D Image { get; private set; }

        private ImportImageRequest _importRequest;
        private readonly PopupsManager _popupsManager;
        private readonly LayoutNode _node;
        private readonly ImportImageManager _importImageManager;
        private readonly UIConfig _uiConfig;

        public void OnEditClicked()
        {
            // Clearing the request before View.Close() makes OnBeforeViewClose skip the unload, so
            // the image stays loaded when the edit popup opens for the same node.
            _importRequest = null;
            View.Close();

            EditNodeImagePopup newPopup = new EditNodeImagePopup(_node);
            _popupsManager.RequestShowPopup(newPopup);
        }

        /// <summary>
        /// Called from the view's Close; it unloads only when an import request was recorded.
        /// </summary>
        public void OnBeforeViewClose()
        {
            if (_importImageManager != null && _importRequest != null)
            {
                _importImageManager.UnloadImage(_importRequest.ImageId);
            }
        }

        /// <summary>
        /// Sets the failure texture on the live view, if any, and on Image, so a view initialised
        /// later shows it too.
        /// </summary>
        private void OnFailedToLoadImage(ImportImageRequest imageRequest)
        {
            if (_view != null)
            {
                _view.Image = _uiConfig.GetTexture(TextureId.ImageDownloadFailed) as Texture2D;
            }
            Image = _uiConfig.GetTexture(TextureId.ImageDownloadFailed) as Texture2D;
        }

        /// <summary>
        /// Stores the completed request in place of the one kept at construction, so its ImageId is
        /// the one unloaded on close.
        /// </summary>
        private void OnImageImported(ImportImageRequest importRequest)
        {
            _importRequest = importRequest;
            Image = _importRequest.ImportedImage.Texture;

            if (_view != null)
            {
                _view.Image = Image;
            }
        }
    }
}
