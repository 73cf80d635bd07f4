/*
 * Background import popup controller: photo, gallery, URL image and view-closed handlers, declared
 * as methods rather than delegates.
 */
namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IImportMindMapBackgroundPopupController : IPopupController
    {
        void OnMakePhotoButtonClicked();
        void OnOpenGalleryButtonClicked();

        void OnViewClosed();

        void OnUrlImageButtonClicked();
    }
#pragma warning restore
}
