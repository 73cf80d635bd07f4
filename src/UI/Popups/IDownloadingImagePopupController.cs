/*
 * Image download popup controller: the import request, a retry handler, and a downloaded callback.
 */
using Scripts.MindMap.Data;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IDownloadingImagePopupController : IPopupController
    {
        void OnRetryDownloadClicked();
        ImportImageRequest ImportRequest { get; }

        void OnImageDownloaded();
    }
#pragma warning restore
}
