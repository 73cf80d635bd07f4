/*
 * Image import popup controller: photo, gallery, imported-images and view-closed actions as
 * delegates, and a URL-image handler method.
 */
using System;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IImportImagePopupController : IPopupController
    {
        Action OnMakePhotoButtonClicked { get; }
        Action OnOpenGalleryButtonClicked { get; }
        Action OnOpenImportedImagesPopupClicked { get; }
        Action OnViewClosed { get; }

        void OnUrlImageButtonClicked();
    }
#pragma warning restore
}
