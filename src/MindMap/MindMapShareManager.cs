/*
 * Exports a mind map file to a chosen format and passes it to the native share functions. Both
 * share methods build a request and run the same micro-coroutine through UniRx. The coroutine
 * shows an export progress menu, finds the settings for the format, reads the file and exports it
 * into the cache folder under the map's name. When the export job finishes, it emits the filled
 * request. The subscriber then calls the native share with the exported path and the localized
 * messages. Starting another share, or cancelling, disposes the current subscription. The
 * coroutine checks for this after each yielded frame and stops.
 */
using System;
using System.IO;
using System.Collections;
using Scripts.Localization;
using Scripts.MindMap.Data;
using Scripts.Native;
using Scripts.UI.Menus;
using Scripts.Utils;
using UniRx;
using UnityEngine;

namespace Scripts.MindMap
{
	public class MindMapShareManager : MonoBehaviour
	{
		public MindMapShareSettings[] shareSettings;

		private EventDispatcher _eventDispatcher;
		private MenusManager _menusManager;
		const string PreparingMindMapStageDescriptionText = "loading_mind_map_menu_progress_bar_preparing_mind_map";
		const string WrongShareSettingsErrorText = "loading_mind_map_menu_error_wrong_share_settings";
		const string FailedToReadMindMapFileErrorText = "loading_mind_map_menu_error_failed_to_read_mind_map";
		const string ExportingMindMapStageDescriptionText = "loading_mind_map_menu_progress_bar_exporting_mind_map";
		const string FailedToExportMindMapErrorText = "loading_mind_map_menu_error_failed_to_export_mind_map";
		private LocalizationManager _localizationManager;
		private MindMapFileManager _mindMapFileManager;
		/// <summary>
		/// Subscription for the share in progress; the subscriber sets it to null once sharing is
		/// handed off.
		/// </summary>
		private IDisposable _shareFileMicroCoroutine;

		protected void Awake()
		{
			_mindMapFileManager = ServiceLocator.Resolve<MindMapFileManager>();
			_eventDispatcher = ServiceLocator.Resolve<EventDispatcher>();
			_menusManager = ServiceLocator.Resolve<MenusManager>();
			_localizationManager = ServiceLocator.Resolve<LocalizationManager>();
		}

		public void CancelSharingMindMap()
		{
			if (_shareFileMicroCoroutine != null)
			{
				_shareFileMicroCoroutine.Dispose();
				_shareFileMicroCoroutine = null;
			}
		}

		public void ShareMapFile(string filePath, FileFormat targetFormat)
		{
			if (_shareFileMicroCoroutine != null)
			{
				_shareFileMicroCoroutine.Dispose();
			}

			ShareFileRequestResult shareRequest = new ShareFileRequestResult();
			shareRequest.FilePath = filePath;
			shareRequest.targetFormat = targetFormat;

			// FrameCountType.Update steps the micro-coroutine in the Update loop. The observer
			// gets the request only on success, so this subscriber runs at most once.
			_shareFileMicroCoroutine = Observable.FromMicroCoroutine<ShareFileRequestResult>(
					(observer, cancellationToken) => ShareMindMapFileMicroCoroutine(shareRequest, observer, cancellationToken)
				, FrameCountType.Update)
				.Subscribe((ShareFileRequestResult r)=>
				{
					// The shared name is the map name plus the extension of the exported path.
					NativeUtils.ShareFile(r.SaveData.filePath,
						r.SaveData.map.Name + FileUtils.GetFileExtension(r.SaveData.filePath),
						r.ShareSettings.GetShareMessageText(_localizationManager),
						r.ShareSettings.GetShareMessageHtmlText(_localizationManager));
					_shareFileMicroCoroutine = null;
				});
		}

		public void ShareViewMapFile(string filePath, FileFormat targetFormat)
		{
			if (_shareFileMicroCoroutine != null)
			{
				_shareFileMicroCoroutine.Dispose();
			}

			ShareFileRequestResult shareRequest = new ShareFileRequestResult();
			shareRequest.FilePath = filePath;
			shareRequest.targetFormat = targetFormat;

			_shareFileMicroCoroutine = Observable.FromMicroCoroutine<ShareFileRequestResult>(
					(observer, cancellationToken) => ShareMindMapFileMicroCoroutine(shareRequest, observer, cancellationToken)
				, FrameCountType.Update)
				.Subscribe((ShareFileRequestResult r) =>
				{
					// Same flow as ShareMapFile, except the settings' MIME type is also passed to
					// ShareViewFile.
					NativeUtils.ShareViewFile(r.SaveData.filePath,
						r.ShareSettings.MimeType,
						r.SaveData.map.Name + FileUtils.GetFileExtension(r.SaveData.filePath),
						r.ShareSettings.GetShareMessageText(_localizationManager),
						r.ShareSettings.GetShareMessageHtmlText(_localizationManager));
					_shareFileMicroCoroutine = null;
				});
		}

		private IEnumerator ShareMindMapFileMicroCoroutine(ShareFileRequestResult shareRequest, UniRx.IObserver<ShareFileRequestResult> observer, CancellationToken cancellationToken)
		{
			// There are two stages: preparing (settings lookup and file read), then exporting.
			LoadingProgressInfo mindMapLoadingProgress = new LoadingProgressInfo(2);
			ExportingMindMapMenu loadingMindMapMenu = new ExportingMindMapMenu(mindMapLoadingProgress);
			mindMapLoadingProgress.StartNewStage(_localizationManager[PreparingMindMapStageDescriptionText]);
			_menusManager.RequestShowMenu(loadingMindMapMenu);
			// A frame is yielded so the menu can appear before the synchronous work.
			yield return null;
			if(cancellationToken.IsCancellationRequested)
			{
				yield break;
			}

			MindMapShareSettings shareSettings = GetShareSettings(shareRequest.targetFormat);

			// An unconfigured format fails before any shared event is dispatched.
			if (shareSettings == null)
			{
				mindMapLoadingProgress.CurrentLoadingStageDescription = _localizationManager[WrongShareSettingsErrorText];
				mindMapLoadingProgress.SetFailed();
				yield break;
			}
			yield return null;

			if (cancellationToken.IsCancellationRequested)
			{
				yield break;
			}

			SaveData saveData = null;
			// The shared event is dispatched before the file is read, so it fires even when
			// reading fails.
			_eventDispatcher.DispatchMindMapShared(shareSettings.name);
			string error;
			saveData = _mindMapFileManager.OpenMapFile(shareRequest.FilePath, out error);
			if (!string.IsNullOrEmpty(error))
			{
				mindMapLoadingProgress.CurrentLoadingStageDescription = _localizationManager[FailedToReadMindMapFileErrorText];
				mindMapLoadingProgress.SetFailed();
				yield break;
			}

			yield return null;
			if(cancellationToken.IsCancellationRequested)
			{
				yield break;
			}

			mindMapLoadingProgress.SetCurrentStageCompleted();
			mindMapLoadingProgress.StartNewStage(_localizationManager[ExportingMindMapStageDescriptionText]);

			string targetExtension = _mindMapFileManager.GetFormatExtension(shareRequest.targetFormat);
			string fileName = FileUtils.GetFileName(FileUtils.RemoveInvalidFileNameSymbols(saveData.map.Name));
			// The export path is the cache folder plus the sanitized map name, given the target
			// format's extension. The job writes there, not over the source file.
			saveData.filePath = FileUtils.GetCacheDataPath() + "/" + FileUtils.ReplaceFileExtension(fileName, targetExtension);
			saveData.format = shareRequest.targetFormat;
			
			// A file left by an earlier export with the same map name is removed first.
			if(File.Exists(saveData.filePath))
			{
				File.Delete(saveData.filePath);
			}
			
			JobData jobData = _mindMapFileManager.StartExportMapJob(saveData);
			// The job is polled once per frame until it is finished or failed, and its progress is
			// copied into the stage.
			while (!jobData.IsFinished && !jobData.IsFailed)
			{
				mindMapLoadingProgress.UpdateStageProgress(jobData.Progress);
				yield return null;
				if (cancellationToken.IsCancellationRequested)
				{
					yield break;
				}
			}
			if (jobData.IsFinished)
			{
				mindMapLoadingProgress.UpdateStageProgress(1);
				yield return null;
				if (cancellationToken.IsCancellationRequested)
				{
					yield break;
				}

				mindMapLoadingProgress.SetCurrentStageCompleted();
				shareRequest.SaveData = saveData;
				shareRequest.ShareSettings = shareSettings;
				// Only this path emits. On failure the menu is left in its failed state and the
				// subscriber is not called.
				observer.OnNext(shareRequest);
			}
			else
			{
				mindMapLoadingProgress.SetFailed();
				mindMapLoadingProgress.CurrentLoadingStageDescription = _localizationManager[FailedToExportMindMapErrorText];
			}

			yield return null;
		}

		/// <summary>
		/// The first entry whose format matches wins; the result is null when none matches,
		/// including when the array is empty.
		/// </summary>
		private MindMapShareSettings GetShareSettings(FileFormat targetFormat)
		{
			foreach (MindMapShareSettings settings in shareSettings)
			{
				if (settings.format == targetFormat)
				{
					return settings;
				}
			}

			return null;
		}

		/// <summary>
		/// Carries the input (path and format) into the coroutine and the output (exported data and
		/// settings) out to the subscriber.
		/// </summary>
		class ShareFileRequestResult
		{
			public string FilePath;
			public FileFormat targetFormat;

			public SaveData SaveData;
			public MindMapShareSettings ShareSettings;
		}
	}
}
