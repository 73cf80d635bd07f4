/*
 * Download controller for a mind map background image. When the view reports the import finished,
 * it closes the popup. If the import did not fail, it adds the image as a new background, selects
 * it and saves the images.
 */
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.MindMap.Resources;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
	public class DownloadingMindMapBackgroundImagePopup : IDownloadingImagePopupController
	{
		private DownloadingImagePopupView _view;

		private readonly ImportImageManager _importImageManager;
		private readonly BackgroundImagesManager _backgroundImagesManager;

		public DownloadingMindMapBackgroundImagePopup(ImportImageRequest imageRequest)
		{
			ImportRequest = imageRequest;

			_importImageManager = ServiceLocator.Resolve<ImportImageManager>();
			_backgroundImagesManager = ServiceLocator.Resolve<BackgroundImagesManager>();
		}

		public Popups PopupType
		{
			get { return Popups.DownloadingImage; }
		}

		public PopupView View
		{
			get { return _view; }
			set { _view = value as DownloadingImagePopupView; }
		}

		public string PopupName { get { return "Downloading Mind Map Background Image"; } }
		public void Terminate()
		{
			
		}
		#region Properties

		public void OnRetryDownloadClicked()
		{
			// Retry starts a new import from the same URL and replaces ImportRequest before the
			// view refreshes, so the view follows the new request.
			ImportRequest = _importImageManager.RequestUrlImageImport(ImportRequest.Url, null, null);
			_view.RefreshStatus();
		}

		public ImportImageRequest ImportRequest { get; private set; }

		public void OnImageDownloaded()
		{
			View.Close();

			if (!ImportRequest.IsFailed)
			{
				BackgroundImageData newImageData = _backgroundImagesManager.AddNewBackgroundImage(ImportRequest.ImportedImage);

				// Selection uses the id the manager gave the image when it was added.
				_backgroundImagesManager.SelectBackground(newImageData.Id);
				_backgroundImagesManager.SaveChangesToImages();
			}
		}

		#endregion
	}
}
