/*
 * Node-specific version of the image import popup. Each of its three exits closes this view and
 * passes the bound LayoutNode to the next popup through PopupsManager. The next popup is an
 * imported-images list, a crop step after a fresh import, or a URL input.
 */
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.UI.Popups;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap
{
    public class ImportNodeImagePopup : ImportImagePopup
    {
        private readonly LayoutNode _node;
        private readonly PopupsManager _popupsManager;

        public ImportNodeImagePopup(LayoutNode node)
        {
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
            _node = node;
        }

        public override string PopupName => "Import Node Image";

        protected override void OnOpenImportedImagesPopup()
        {
            View.Close();
            ImportedImagesPopup importedImagesPopup = new ImportedImagesPopup(_node);
            _popupsManager.RequestShowPopup(importedImagesPopup);
        }

        /// <summary>
        /// Saves the imported texture as JPG into the open map's resources under the source file's
        /// name. On success, the request's FilePath is replaced by the stored path. On failure,
        /// only an error is logged, and the crop popup still opens with the in-memory image.
        /// </summary>
        protected override void OnImageImported(ImportImageRequest importRequest)
        {
            View.Close();
            MindMapResourceFileManager resourceFileManager = new MindMapResourceFileManager(ServiceLocator.Resolve<MindMapManager>().OpenedMapData);
            string resPath = resourceFileManager.SaveImage(
                FileUtils.GetFileName(importRequest.FilePath),
                importRequest.ImportedImage.Texture.EncodeToJPG());
            if (string.IsNullOrEmpty(resPath))
                Log.Error($"Failed to save image after importing. Path: {importRequest.FilePath}");
            else
                importRequest.FilePath = resPath;

            CropNodeImagePopup cropNodeImagePopup = new CropNodeImagePopup(_node, importRequest.ImportedImage);
            _popupsManager.RequestShowPopup(cropNodeImagePopup);
        }

        public override void OnUrlImageButtonClicked()
        {
            View.Close();
            InputNodeImageUrlPopup inputNodeImageUrlPopup = new InputNodeImageUrlPopup(_node);
            _popupsManager.RequestShowPopup(inputNodeImageUrlPopup);
        }

        protected override void ViewClosed() { }
    }
}
