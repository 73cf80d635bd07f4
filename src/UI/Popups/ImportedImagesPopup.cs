/*
 * Supplies a layout node's imported images to the list view and turns a selection into the crop
 * popup for that node. Images are read from the import manager by tag and reduced to one per file
 * path. A selected image flagged memory-only is first requested again by file path. Both paths end
 * in the same OnImageReceived, which opens CropNodeImagePopup.
 */
using System.Collections.Generic;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
    public class ImportedImagesPopup : IImportedImagesPopupController
    {
        private readonly ImportImageManager _importImageManager;
        private readonly LayoutNode _layoutNode;
        private readonly PopupsManager _popupsManager;

        public ImportedImagesPopup(LayoutNode layoutNode)
        {
            _layoutNode = layoutNode;
            _importImageManager = ServiceLocator.Resolve<ImportImageManager>();
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
        }

        public Popups PopupType { get => Popups.ImportedImages; }
        public PopupView View { get; set; }
        public string PopupName => "Imported Images";

        public void Terminate() { }

        public IEnumerable<ImportedImageData> ImportedImages
        {
            get
            {
                // The images are queried again on every read of the property.
                var images = _importImageManager.GetImagesByTag("node_image");
                var imagesByPath = new Dictionary<string, ImportedImageData>();
                foreach (var imageData in images)
                {
                    // The first entry for a path wins: images at paths a, b, a give two results,
                    // and the first a is kept.
                    if (!imagesByPath.ContainsKey(imageData.FilePath))
                    {
                        imagesByPath[imageData.FilePath] = imageData;
                    }
                }
                return imagesByPath.Values;
            }
        }

        public void OnImageSelected(ImportedImageData image)
        {
            // Closes the list at once, whether the image is ready or must be loaded first.
            View.Close();
            
            if (image.IsMemoryOnly)
            {
                var request = new ImportImageRequest
                {
                    FilePath = image.FilePath,
                    Url = image.Url,
                    OnLoadingCompleted = OnImageReceived
                };
                
                _importImageManager.RequestImageImportByFilePath(request);
            }
            else
            {
                OnImageReceived(image);
            }
        }

        /// <summary>
        /// Callback overload for the file-path request; it takes the loaded image out of the
        /// request.
        /// </summary>
        private void OnImageReceived(ImportImageRequest imageRequest)
        {
            OnImageReceived(imageRequest.ImportedImage);
        }

        private void OnImageReceived(ImportedImageData importedImageData)
        {
            var popup = new CropNodeImagePopup(_layoutNode, importedImageData);
            _popupsManager.RequestShowPopup(popup);
        }
    }
}
