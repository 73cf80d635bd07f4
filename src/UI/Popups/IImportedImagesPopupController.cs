/*
 * Imported images popup controller: an enumerable of imported image data and a callback for when
 * one is selected.
 */
using Scripts.MindMap.Data;
using System.Collections.Generic;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IImportedImagesPopupController : IPopupController
    {
        IEnumerable<ImportedImageData> ImportedImages { get; }

        void OnImageSelected(ImportedImageData image);
    }
#pragma warning restore
}
