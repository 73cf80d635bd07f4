/*
 * Fills a pooled list of image items from the controller on each initialize and passes a tapped
 * item's image data to the controller. Close clears every active item, so each item drops its
 * texture and handlers.
 */
using System.Collections.Generic;
using Scripts.MindMap.Data;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Popups
{
    public class ImportedImagesPopupView : PopupView
    {
        [SerializeField] private GameObjectPool _importedImageItemsPool;
        
        private IImportedImagesPopupController _controller;
        public override IPopupController Controller 
        {
            get => _controller;
            set => _controller = value as IImportedImagesPopupController;
        }

        private readonly List<ImportedImageItem> _activeItems = new List<ImportedImageItem>();

        public override Popups PopupType => Popups.ImportedImages;

        public override void Initialize()
        {
            // Returns every item first, so reopening starts from an empty list instead of adding
            // to the old one.
            _importedImageItemsPool.ReturnAll();
            _activeItems.Clear();
            
            foreach (var importedImage in _controller.ImportedImages)
            {
                var item = _importedImageItemsPool.Borrow<ImportedImageItem>();
                item.Setup(importedImage);
                // Removing before adding keeps one subscription per item, even if a borrowed item
                // still holds this handler.
                item.OnItemSelectedEvent -= OnImageItemSelected;
                item.OnItemSelectedEvent += OnImageItemSelected;
                _activeItems.Add(item);
            }
        }

        public override void Close()
        {
            base.Close();

            foreach (var item in _activeItems)
            {
                item.Clear();
            }
        }

        private void OnImageItemSelected(ImportedImageItem importedImageItem)
        {
            _controller.OnImageSelected(importedImageItem.ImageData);
        }
    }
}
