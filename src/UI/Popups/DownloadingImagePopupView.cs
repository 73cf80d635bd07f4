/*
 * Shows the progress of an image import and lets the user retry after a failure. RefreshStatus
 * either passes a finished import to the controller or shows the loading or failed state. While
 * loading, it checks the request every frame until it ends, then refreshes again. The controller
 * owns the request and may replace it on retry before calling RefreshStatus.
 */
using Scripts.Localization;
using Scripts.Utils;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
	public class DownloadingImagePopupView : PopupView
	{
		#region Fields

		[SerializeField] private Button         _retryButton;
		[SerializeField] private Slider         _progressBar;
		[SerializeField] private TextMeshProUGUI _downloadStatusText;

		[SerializeField] private GameObject _downloadFailedIcon;
		[SerializeField] private GameObject _downloadInProgressIcon;

		#endregion

		private IDownloadingImagePopupController _controller;
		private LocalizationManager _localizationManager;

		private const string FailedToDownloadKey = "failed_to_download";
		private const string LoadingKey = "loading";

		#region Properties

		public override IPopupController Controller
		{
			get { return _controller; }
			set { _controller = value as IDownloadingImagePopupController; }
		}

		public override Popups PopupType
		{
			get { return Popups.DownloadingImage; }
		}

		#endregion

		public override void Initialize()
		{
			RefreshStatus();
		}

		#region Methods

		private void Awake()
		{
			_localizationManager = ServiceLocator.Resolve<LocalizationManager>();
			_retryButton.onClick.AddListener(OnRetryClicked);
		}
	
		private void OnRetryClicked()
		{
			_controller.OnRetryDownloadClicked();
		}

		public void RefreshStatus()
		{
			if (_controller.ImportRequest.IsLoaded)
			{
				// A loaded request is passed straight to the controller, so none of the status
				// display below is updated.
				_controller.OnImageDownloaded();
				return;
			}

			// Retry can be clicked only after a failure; the progress bar and the in-progress icon
			// show only while loading.
			_retryButton.interactable = _controller.ImportRequest.IsFailed;

			_downloadFailedIcon.SetActive(_controller.ImportRequest.IsFailed);
			_downloadInProgressIcon.SetActive(!_controller.ImportRequest.IsFailed);
			_progressBar.gameObject.SetActive(!_controller.ImportRequest.IsFailed);
			
			_progressBar.value = 0;

			_downloadStatusText.text = _localizationManager[_controller.ImportRequest.IsFailed ? FailedToDownloadKey : LoadingKey];

			if (!_controller.ImportRequest.IsFailed)
			{
				StartCoroutine(CheckDownloadProgress());
			}
		}

		private IEnumerator CheckDownloadProgress()
		{
			// Reads ImportRequest on every pass, so a request replaced on retry is followed from
			// then on; once it fails or loads, RefreshStatus shows the matching state.
			while (!_controller.ImportRequest.IsFailed && !_controller.ImportRequest.IsLoaded)
			{
				_progressBar.value = _controller.ImportRequest.ImportProgress;
				yield return new WaitForEndOfFrame();
			}

			RefreshStatus();
		}

		#endregion
	}
}
