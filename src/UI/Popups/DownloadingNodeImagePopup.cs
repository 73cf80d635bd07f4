/*
 * Download controller for a node image: when the import finishes, it closes itself and opens a
 * CropNodeImagePopup for the node and the imported image through the popups manager, so the
 * download leads straight into cropping.
 */
using Scripts.MindMap;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.UI.Popups
{
	public class DownloadingNodeImagePopup : IDownloadingImagePopupController
	{
		private DownloadingImagePopupView _view;

		private readonly LayoutNode        _node;
		private readonly PopupsManager     _popupsManager;
		private readonly ImportImageManager _importImageManager;

		public DownloadingNodeImagePopup(LayoutNode node, ImportImageRequest importRequest)
		{
			_node = node;
			ImportRequest = importRequest;
			_popupsManager = ServiceLocator.Resolve<PopupsManager>();
			_importImageManager = ServiceLocator.Resolve<ImportImageManager>();
		}

		#region Properties

		public Popups PopupType
		{
			get { return Popups.DownloadingImage; }
		}

		public PopupView View
		{
			get { return _view; }
			set { _view = value as DownloadingImagePopupView; }
		}

		public string PopupName { get { return "Downloading Node Image";} }
		public void Terminate()
		{
			
		}
		public void OnRetryDownloadClicked()
		{
			// A new import for the same URL replaces ImportRequest, and the view then restarts its
			// status display on it.
			ImportRequest = _importImageManager.RequestUrlImageImport(ImportRequest.Url, null, null);
			_view.RefreshStatus();
		}

		public ImportImageRequest ImportRequest { get; private set; }

		public void OnImageDownloaded()
		{
			// The download view is closed before the crop popup is requested.
			View.Close();

			CropNodeImagePopup popup = new CropNodeImagePopup(_node, ImportRequest.ImportedImage);

			_popupsManager.RequestShowPopup(popup);
		}

		#endregion

	}
}
