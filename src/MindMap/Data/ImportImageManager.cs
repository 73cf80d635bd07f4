/*
 * Loads images for mind map nodes from files, URLs, the camera and the gallery, keeps each loaded
 * texture under an id, and hands it to every caller that asked for that id. A request for an id
 * that is already cached is answered at once. Otherwise the request is registered and, unless a
 * queue is already loading that id, passed to one of two loading queues: one for favicons, one for
 * everything else. Both queues report to ProcessLoadImageResult, which adjusts, crops and rescales
 * the texture, caches it and notifies waiting requests, or counts the failure. A use-count
 * registry keeps textures from being unloaded.
 */
using System;
using Scripts.Localization;
using Scripts.Native;
using Scripts.Utils;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Scripts.MindMap.Data
{
	public class ImportImageManager : MonoBehaviour
	{
		/// <summary>
		/// Default bound in pixels for each side of a loaded texture, used when a request has no
		/// MaxSize of its own.
		/// </summary>
		[SerializeField]
		private int _maxImageSize = 2048;

		/// <summary>
		/// Side bound for cropped textures; also the scale that turns crop fractions into the
		/// integers of a cropped image id.
		/// </summary>
		[SerializeField]
		private int _maxCroppedImageSize = 256;

		[SerializeField]
		private ImagesLoadingQueue _commonLoadingQueue;

		[SerializeField]
		private ImagesLoadingQueue _faviconsLoadingQueue;

		/// <summary>
		/// Loaded images by id; an id present here lets later requests complete synchronously
		/// without loading.
		/// </summary>
		private readonly Dictionary<string, ImportedImageData> _importedImages = new Dictionary<string, ImportedImageData>();
		/// <summary>
		/// Requests waiting on each id, filled by RegisterRequest and emptied once the load for
		/// that id succeeds or fails.
		/// </summary>
		private readonly Dictionary<string, List<ImportImageRequest>> _importRequests = new Dictionary<string, List<ImportImageRequest>>();
		/// <summary>
		/// Tag to (id to image) index; an entry is removed whenever its image is unloaded.
		/// </summary>
		private readonly Dictionary<string, Dictionary<string, ImportedImageData>> _imagesByTag = new Dictionary<string, Dictionary<string, ImportedImageData>>();
		/// <summary>
		/// Use count per id; any id present here is kept by UnloadImage and
		/// UnloadAllUnregisteredImages.
		/// </summary>
		private readonly Dictionary<string, int> _imagesInUseRegistry = new Dictionary<string, int>();
		/// <summary>
		/// Failure count per id; only favicon requests consult it, refusing an id after more than
		/// MaximumImportRetries failures.
		/// </summary>
		private readonly Dictionary<string, int> _importBlackList = new Dictionary<string, int>();
		/// <summary>
		/// Scratch set reused by UnloadAllUnregisteredImages so ids can be collected while
		/// enumerating _importedImages and removed afterward.
		/// </summary>
		private readonly HashSet<string> _imagesToRemove = new HashSet<string>();
		
		/// <summary>
		/// The single camera or gallery request awaiting the native callback; each new camera or
		/// gallery call replaces it.
		/// </summary>
		private ImportImageRequest _postponedImageRequest;

		/// <summary>
		/// Cropped image id: integer crop x, y, width and height, then the source URL or file path.
		/// </summary>
		private const string CroppedImageIdPattern = "*x{0}y{1}w{2}h{3}*{4}";
		/// <summary>
		/// Prefix that keeps a favicon's id apart from an image loaded from the same URL.
		/// </summary>
		private const string FaviconIdPrefix = "favicon:";
		private const int FaviconLoadingPriority = 2;
		private const int UrlImageLoadingPriority = 1;
		private const int MaximumImportRetries = 3;

		private const string ErrorRequestIsBlackListed = "Requset is black listed";
		
		private LocalizationManager _localizationManager;
		
		private List<ImagesLoadingQueue> _loadingQueues;
		
		/// <summary>
		/// Folder under the cache path where camera and gallery images are written; emptied on
		/// Awake.
		/// </summary>
		private string TemporaryImportPath => FileUtils.GetCacheDataPath() + "/nodeimagecache";

		/// <summary>
		/// Counts only requests in the common queue that have a file path; the favicon queue is not
		/// counted.
		/// </summary>
		public int PendingForLoadingFromDiskImagesCount 
		{
			get
			{
				int count = 0;
				for (int i = 0; i < _commonLoadingQueue.LoadingImages.Count; i++)
				{
					ImportImageRequest importRequest = _commonLoadingQueue.LoadingImages[i];
					if (!string.IsNullOrEmpty(importRequest.FilePath))
					{
						count++;
					}
				}

				return count;
			}
		}

		/// <summary>
		/// Counts common-queue requests with a URL but no file path, so no request counts in both
		/// properties.
		/// </summary>
		public int PendingForLoadingUrlImagesCount 
		{
			get
			{
				int count = 0;
				for (int i = 0; i < _commonLoadingQueue.LoadingImages.Count; i++)
				{
					ImportImageRequest importRequest = _commonLoadingQueue.LoadingImages[i];
					if (string.IsNullOrEmpty(importRequest.FilePath) && !string.IsNullOrEmpty(importRequest.Url))
					{
						count++;
					}
				}
				return count;
			}
		}

		public IEnumerable<ImportedImageData> ImportedImages => _importedImages.Values;
		
		/// <summary>
		/// The getter reads only the common queue; the setter pauses or resumes both queues.
		/// </summary>
		public bool IsPaused 
		{
			get
			{
				return _commonLoadingQueue.IsPaused;
			}
			set
			{
				foreach (ImagesLoadingQueue queue in _loadingQueues)
				{
					queue.IsPaused = value;
				}
			}
		}

		/// <summary>
		/// Subscribes to both queues, then deletes files left in the temporary import folder.
		/// </summary>
		private void Awake()
		{
			_localizationManager = ServiceLocator.Resolve<LocalizationManager>();
			_loadingQueues = new List<ImagesLoadingQueue>{_commonLoadingQueue, _faviconsLoadingQueue};
			foreach (ImagesLoadingQueue queue in _loadingQueues)
			{
				queue.OnImageImportedEvent += ProcessLoadImageResult;
			}
			DeleteCachedImages();
		}

		public bool TryGetImportedImage(string imageId, out ImportedImageData imageData)
		{
			return _importedImages.TryGetValue(imageId, out imageData);
		}
		
		/// <summary>
		/// The image must already be loaded; otherwise a warning is logged and nothing changes.
		/// Assigning the same tag twice overwrites the same entry.
		/// </summary>
		public void AssignTagToImage(string imageId, string imageTag)
		{
			if (!_importedImages.TryGetValue(imageId, out ImportedImageData imageData))
			{
				Log.Warning($"Failed to assign imageTag:{imageTag} for image with id: {imageId}");
				return;
			}

			if (!_imagesByTag.TryGetValue(imageTag, out Dictionary<string, ImportedImageData> images))
			{
				images = new Dictionary<string, ImportedImageData>();
				_imagesByTag[imageTag] = images;
			}

			images[imageId] = imageData;
		}

		/// <summary>
		/// Returns an empty array for an unknown tag, so callers can enumerate without a null
		/// check.
		/// </summary>
		public IEnumerable<ImportedImageData> GetImagesByTag(string imageTag)
		{
			if (_imagesByTag.TryGetValue(imageTag, out Dictionary<string, ImportedImageData> images))
			{
				return images.Values;
			}
			return new ImportedImageData[]{};
		}
		
		/// <summary>
		/// Skips null queues before unsubscribing.
		/// </summary>
		private void OnDestroy()
		{
			foreach (ImagesLoadingQueue queue in _loadingQueues)
			{
				if (queue != null)
				{
					queue.OnImageImportedEvent -= ProcessLoadImageResult;
				}
			}
		}

		/// <summary>
		/// Example: with _maxCroppedImageSize 256 and crop x 0.5, y 0, width 0.25, height 1 of
		/// "a.png", the id is "*x128y0w64h256*a.png". The same crop of the same source always
		/// yields the same id, and crops closer than 1/256 share one.
		/// </summary>
		public string CalculateCroppedImageId(CroppedImageData imageData)
		{
			string formattedCropSize = string.Format(CroppedImageIdPattern, Mathf.FloorToInt(imageData.CropX * _maxCroppedImageSize),
				Mathf.FloorToInt(imageData.CropY * _maxCroppedImageSize), Mathf.FloorToInt(imageData.CropWidth * _maxCroppedImageSize),
				Mathf.FloorToInt(imageData.CropHeight * _maxCroppedImageSize), string.IsNullOrEmpty(imageData.Url) ? imageData.FilePath : imageData.Url);
			return formattedCropSize;
		}
		
		/// <summary>
		/// Returns null when no image is loaded under the id, unlike TryGetImportedImage.
		/// </summary>
		public ImportedImageData GetImportedImageData(string imageId)
		{
			ImportedImageData importedImageData = null;
			_importedImages.TryGetValue(imageId, out importedImageData);
			return importedImageData;
		}

		/// <summary>
		/// An in-use image is left loaded. Otherwise its texture is destroyed and it is dropped
		/// from the cache and from every tag; pending requests under the id are left in place.
		/// </summary>
		public void UnloadImage(string imageId)
		{
			if (_imagesInUseRegistry.ContainsKey(imageId))
			{
				return;
			}
			if (_importedImages.TryGetValue(imageId, out ImportedImageData importedImage))
			{
				foreach (Dictionary<string, ImportedImageData> images in _imagesByTag.Values)
				{
					images.Remove(imageId);
				}
				Destroy(importedImage.Texture);
				_importedImages.Remove(imageId);
			}
		}

		/// <summary>
		/// Frees every image that has no use count, then drops their pending requests and queued
		/// loads. Each queue's current load is stopped unless it is for an in-use id, and the
		/// postponed camera or gallery request is dropped.
		/// </summary>
		public void UnloadAllUnregisteredImages()
		{
			_imagesToRemove.Clear();
			foreach (ImportedImageData importedImageData in _importedImages.Values)
			{
				if (!_imagesInUseRegistry.ContainsKey(importedImageData.ImageId))
				{
					Destroy(importedImageData.Texture);
					_imagesToRemove.Add(importedImageData.ImageId);
				}
			}

			// Second pass, because removing from _importedImages while enumerating its Values
			// would throw.
			foreach (string imageId in _imagesToRemove)
			{
				_importedImages.Remove(imageId);
				_importRequests.Remove(imageId);
				foreach (Dictionary<string, ImportedImageData> images in _imagesByTag.Values)
				{
					images.Remove(imageId);
				}
			}

			for (int j = 0; j < _loadingQueues.Count; j++)
			{
				ImagesLoadingQueue queue = _loadingQueues[j];
				if (queue.LoadingImageData == null ||
				    !_imagesInUseRegistry.ContainsKey(queue.LoadingImageData.ImageId))
				{
					queue.StopLoading();
				}

				// Walks backward so RemoveAt does not shift entries not yet visited.
				for (int i = queue.LoadingImages.Count - 1; i >= 0; i--)
				{
					ImportImageRequest request = queue.LoadingImages[i];
					if (_imagesToRemove.Contains(request.ImageId))
					{
						queue.LoadingImages.RemoveAt(i);
					}
				}
			}
			_postponedImageRequest = null;
		}

		/// <summary>
		/// Deletes files only, not subfolders; any exception is logged and swallowed.
		/// </summary>
		public void DeleteCachedImages()
		{
			if (!Directory.Exists(TemporaryImportPath))
			{
				return;
			}
			try
			{
				string[] files = FileUtils.GetFiles(TemporaryImportPath);
				foreach (var file in files)
				{
					File.Delete(file);
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				// Just a notification. Such exception can happen during the app shutdown.
			}
		}

		/// <summary>
		/// Each call adds one use, and each use must be matched by one UnregisterImageInUse before
		/// the image can be unloaded.
		/// </summary>
		public void RegisterImageInUse(string imageId)
		{
			_imagesInUseRegistry[imageId] = _imagesInUseRegistry.ContainsKey(imageId) 
				? _imagesInUseRegistry[imageId] + 1 
				: 1;
		}

		/// <summary>
		/// Example: two registers and one unregister leave a count of 1; a second unregister
		/// removes the id. An unknown id is ignored.
		/// </summary>
		public void UnregisterImageInUse(string imageId)
		{
			if (_imagesInUseRegistry.TryGetValue(imageId, out int importsCount))
			{
				if (importsCount < 2)
				{
					_imagesInUseRegistry.Remove(imageId);
				}
				else
				{
					_imagesInUseRegistry[imageId] = importsCount - 1;
				}
			}
		}

		/// <summary>
		/// A blacklisted id fails at once with ErrorRequestIsBlackListed, and a cached one
		/// completes at once. Otherwise the request joins the waiting list only if it has a
		/// completion callback. It is queued only when the favicon queue is not already loading
		/// that id, so a duplicate is served by the first load.
		/// </summary>
		public void RequestUrlFaviconImport(string url, Action<ImportImageRequest> onImported, Action<ImportImageRequest> onFailedToImport = null)
		{
			string faviconId = FaviconIdPrefix + url;
			var request = new ImportImageRequest
			{
				Url = url,
				ImageId = faviconId,
				LoadingPriority = FaviconLoadingPriority,
				IsFavicon = true,
				OnLoadingCompleted = onImported,
				OnLoadingFailed = onFailedToImport
			};

			if (IsImportRequestBlackListed(faviconId))
			{
				request.ImportError = ErrorRequestIsBlackListed;
				request.OnLoadingFailed?.Invoke(request);
			}
			else
			{
				if (_importedImages.TryGetValue(faviconId, out ImportedImageData importedImage))
				{
					request.ImportedImage = importedImage;
					request.IsLoaded = true;
					request.OnLoadingCompleted?.Invoke(request);
				}
				else
				{
					if (onImported != null)
					{
						RegisterRequest(request);
					}
					if (!_faviconsLoadingQueue.IsLoading(request.ImageId))
					{
						_faviconsLoadingQueue.RequestImageImport(request);
					}
				}
			}
		}

		/// <summary>
		/// The URL is the id, so one URL maps to one cached texture. Unlike favicons, no blacklist
		/// check is made. The returned request is already completed when the image was cached.
		/// </summary>
		public ImportImageRequest RequestUrlImageImport(string url, Action<ImportImageRequest> onImported, Action<ImportImageRequest> onFailed = null)
		{
			var request = new ImportImageRequest
			{
				Url = url,
				ImageId = url,
				LoadingPriority = UrlImageLoadingPriority,
				OnLoadingCompleted = onImported,
				OnLoadingFailed = onFailed
			};
			if (_importedImages.TryGetValue(request.ImageId, out ImportedImageData importedImage))
			{
				request.ImportedImage = importedImage;
				request.IsLoaded = true;
				request.OnLoadingCompleted?.Invoke(request);
				return request;
			}
			if (onImported != null)
			{
				RegisterRequest(request);
			}
			if (!_commonLoadingQueue.IsLoading(request.ImageId))
			{
				_commonLoadingQueue.RequestImageImport(request);
			}
			return request;
		}

		/// <summary>
		/// Uses the file path as the id and loads on the calling thread, blocking until done; the
		/// completion callback runs before this returns.
		/// </summary>
		public ImportImageRequest RequestImageImportByFilePathImmediatelly(ImportImageRequest importRequest)
		{
			importRequest.ImageId = importRequest.FilePath;
			if (_importedImages.TryGetValue(importRequest.FilePath, out ImportedImageData importedImage))
			{
				importRequest.ImportedImage = importedImage;
				importRequest.IsLoaded = true;
				importRequest.OnLoadingCompleted?.Invoke(importRequest);
				return importRequest;
			}

			RegisterRequest(importRequest);
			LoadImageFromFileNow(importRequest);
			return importRequest;
		}
		
		/// <summary>
		/// Keeps the caller's ImageId as given, unlike the file-path variants.
		/// </summary>
		public void RequestImageImport(ImportImageRequest importRequest)
		{
			if (_importedImages.TryGetValue(importRequest.ImageId, out ImportedImageData importedImage))
			{
				importRequest.ImportedImage = importedImage;
				importRequest.IsLoaded = true;
				importRequest.OnLoadingCompleted?.Invoke(importRequest);
				return;
			}
			RegisterRequest(importRequest);
			if (!_commonLoadingQueue.IsLoading(importRequest.ImageId))
			{
				_commonLoadingQueue.RequestImageImport(importRequest);
			}
		}
		
		/// <summary>
		/// The cache is checked under the file path before ImageId is overwritten with it.
		/// </summary>
		public void RequestImageImportByFilePath(ImportImageRequest importRequest)
		{
			if (_importedImages.TryGetValue(importRequest.FilePath, out ImportedImageData importedImage))
			{
				importRequest.ImportedImage = importedImage;
				importRequest.IsLoaded = true;
				importRequest.OnLoadingCompleted?.Invoke(importRequest);
				return;
			}
			importRequest.ImageId = importRequest.FilePath;
			RegisterRequest(importRequest);
			if (!_commonLoadingQueue.IsLoading(importRequest.ImageId))
			{
				_commonLoadingQueue.RequestImageImport(importRequest);
			}
		}
		
		/// <summary>
		/// Keyed by the computed crop id, so each distinct crop is cached apart from the full
		/// image, and MaxSize bounds the result to _maxCroppedImageSize.
		/// </summary>
		public void RequestCroppedImageImport(CroppedImageData imageData, Action<ImportImageRequest> onImported, Action<ImportImageRequest> onFailed = null)
		{
			string imageId = CalculateCroppedImageId(imageData);
			var importRequest = new ImportImageRequest
			{
				ImageId = imageId,
				FilePath = imageData.FilePath,
				Url = imageData.Url,
				IsMemoryOnly = true,
				IsCropped = true,
				CropSize = new Vector2(imageData.CropWidth, imageData.CropHeight),
				CropPosition = new Vector2(imageData.CropX, imageData.CropY),
				ShouldAdjustSourceSize = imageData.ShouldAdjustSourceSize,
				MaxSize = _maxCroppedImageSize,
				OnLoadingCompleted = onImported,
				OnLoadingFailed = onFailed
			};
			if (_importedImages.TryGetValue(imageId, out ImportedImageData importedImage))
			{
				importRequest.ImportedImage = importedImage;
				importRequest.IsLoaded = true;
				onImported(importRequest);
				return;
			}
			RegisterRequest(importRequest);
			if (!_commonLoadingQueue.IsLoading(imageId))
			{
				_commonLoadingQueue.RequestImageImport(importRequest);
			}
		}

		/// <summary>
		/// The native camera saves into the temporary folder under a generated id, then calls
		/// OnImageImported with the file path.
		/// </summary>
		public void RequestMakePhoto(Action<ImportImageRequest> callbackAction)
		{
			if (!Directory.Exists(TemporaryImportPath))
			{
				Directory.CreateDirectory(TemporaryImportPath);
			}
			_postponedImageRequest = new ImportImageRequest() 
			{ 
				ImageId = GenerateImageId(),
				OnLoadingCompleted = callbackAction
			};
			RegisterRequest(_postponedImageRequest);
			NativeUtils.MakeCameraPhoto(TemporaryImportPath, _postponedImageRequest.ImageId, OnImageImported);
		}

		/// <summary>
		/// The native picker gets a unique .png path in the temporary folder as its target, plus a
		/// localized prompt.
		/// </summary>
		public void RequestImportImageFromGallery(Action<ImportImageRequest> callbackAction)
		{
			if (!Directory.Exists(TemporaryImportPath))
			{
				Directory.CreateDirectory(TemporaryImportPath);
			}
			string uniqueFilePath = BuildUniqueImportCachePath();
			_postponedImageRequest = new ImportImageRequest() 
			{ 
				ImageId = GenerateImageId(), 
				OnLoadingCompleted = callbackAction
			};
			RegisterRequest(_postponedImageRequest);
			NativeUtils.SelectImageFromGallery(uniqueFilePath, _localizationManager["native_select_from_gallery"], OnImageImported);
		}

		private void RegisterRequest(ImportImageRequest importRequest)
		{
			// Every request joins the list for its id; the request that starts the load is notified
			// directly and skipped when the list is notified.
			if (_importRequests.TryGetValue(importRequest.ImageId, out List<ImportImageRequest> requests))
			{
				requests.Add(importRequest);
			}
			else
			{
				requests = new List<ImportImageRequest>();
				requests.Add(importRequest);
				_importRequests.Add(importRequest.ImageId, requests);
			}
		}

		private string BuildUniqueImportCachePath()
		{
			return $"{TemporaryImportPath}/{GenerateImageId()}.png";
		}

		/// <summary>
		/// UTC file time followed by a random non-negative int, making clashes between quick
		/// successive calls unlikely.
		/// </summary>
		private string GenerateImageId()
		{
			return DateTime.UtcNow.ToFileTime().ToString() + UnityEngine.Random.Range(0, int.MaxValue);
		}

		/// <summary>
		/// Runs the file handler's coroutine to the end in a tight loop, so its yielded values are
		/// not waited on across frames. The result is then processed the same way as a queued load.
		/// </summary>
		private void LoadImageFromFileNow(ImportImageRequest importRequest)
		{
			var requestHandler = new FileImageRequestHandler();
			requestHandler.Factory = new ImportedImageDataFactory();
			var importCoroutine = requestHandler.Import(importRequest);
			while (importCoroutine.MoveNext()){}
			ProcessLoadImageResult(importRequest);
		}

		/// <summary>
		/// Shared by both queues and the synchronous path. The order matters: the full source is
		/// shrunk and saved first, then cropped, then rescaled to the request's MaxSize (or
		/// _maxImageSize when that is 0). The image is cached before any callback, so a callback
		/// that requests the same id finds it loaded.
		/// </summary>
		private void ProcessLoadImageResult(ImportImageRequest importRequest)
		{
			if (importRequest.IsFailed)
			{
				OnFailedLoading(importRequest);
			}
			else
			{
				importRequest.IsLoaded = true;
				TryAdjustImageMaxSize(importRequest);
				if (importRequest.IsCropped)
				{
					CropImage(importRequest.ImportedImage);
				}
				RescaleTexture(importRequest.ImportedImage.Texture, importRequest.MaxSize != 0 ? importRequest.MaxSize : _maxImageSize);
				_importedImages[importRequest.ImageId] = importRequest.ImportedImage;
				importRequest.OnLoadingCompleted?.Invoke(importRequest);
				// Other waiting requests get the same texture, except those without a completion
				// callback. The list is then removed so it cannot be notified twice.
				if (_importRequests.TryGetValue(importRequest.ImageId, out List<ImportImageRequest> requests))
				{
					foreach (ImportImageRequest request in requests)
					{
						if (request != importRequest && request.OnLoadingCompleted != null)
						{
							request.IsLoaded = true;
							request.ImportProgress = 1;
							request.ImportedImage = importRequest.ImportedImage;
							request.OnLoadingCompleted.Invoke(request);
						}
					}
					_importRequests.Remove(importRequest.ImageId);
				}
			}
		}

		/// <summary>
		/// True only after more than MaximumImportRetries failures; with the limit of 3, the fourth
		/// failure blocks the id.
		/// </summary>
		private bool IsImportRequestBlackListed(string imageId)
		{
			return _importBlackList.TryGetValue(imageId, out int count) && count > MaximumImportRetries;
		}

		/// <summary>
		/// Callback from the native camera or gallery. An empty path returns without loading and
		/// leaves the postponed request registered; otherwise the request is queued with its file
		/// path and no IsLoading check.
		/// </summary>
		private void OnImageImported(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				return;
			}
			
			_postponedImageRequest.FilePath = filePath;
			_commonLoadingQueue.RequestImageImport(_postponedImageRequest);
		}

		/// <summary>
		/// Counts the failure, then notifies the failed request and every other waiting request,
		/// copying its error to them. The list for the id is cleared, so a later request starts a
		/// fresh load.
		/// </summary>
		private void OnFailedLoading(ImportImageRequest importRequest)
		{
			if (_importBlackList.TryGetValue(importRequest.ImageId, out int currentFailCount))
			{
				currentFailCount++;
			}
			else
			{
				currentFailCount = 1;
			}
			_importBlackList[importRequest.ImageId] = currentFailCount;
			importRequest.OnLoadingFailed?.Invoke(importRequest);
			if (_importRequests.TryGetValue(importRequest.ImageId, out List<ImportImageRequest> requests))
			{
				for (int i = 0; i < requests.Count; i++)
				{
					ImportImageRequest request = requests[i];
					if (request == importRequest)
					{
						continue;
					}
					request.ImportError = importRequest.ImportError;
					request.OnLoadingFailed?.Invoke(request);
				}

			}
			_importRequests.Remove(importRequest.ImageId);
		}

		/// <summary>
		/// Acts only when the request asks for it and the texture reaches _maxImageSize on a side:
		/// it shrinks the texture and overwrites the source file with JPG bytes. A missing path, a
		/// missing file or any exception is logged and does not stop the load.
		/// </summary>
		private void TryAdjustImageMaxSize(ImportImageRequest importRequest)
		{
			try
			{
				ImportedImageData importedImageData = importRequest.ImportedImage;
				if (!importRequest.ShouldAdjustSourceSize || IsSmaller(importedImageData.Texture, _maxImageSize))
				{
					return;
				}
				if (string.IsNullOrEmpty(importedImageData.FilePath))
				{
					Log.Error("Can't adjust image size, file path is not specified.");
					return;
				}
				if (!File.Exists(importedImageData.FilePath))
				{
					Log.Error("Can't adjust image size, the file " + importRequest.FilePath + " doesn't exist.");
					return;
				}
				RescaleTexture(importedImageData.Texture, _maxImageSize);
				File.WriteAllBytes(importedImageData.FilePath, importedImageData.Texture.EncodeToJPG());
			}
			catch (Exception e)
			{
				Log.Error(e);
			}
		}

		/// <summary>
		/// Keeps the aspect ratio, with the longer side set to maxSize. Example: 4000x3000 with
		/// 2048 gives 2048x1536; a 3000x3000 square takes the aspect-ratio branch for both sides
		/// and gives 2048x2048.
		/// </summary>
		private void RescaleTexture(Texture2D texture, float maxSize)
		{
			if (IsSmaller(texture, maxSize))
			{
				return;
			}

			// Resize the image using scaling and limit the dimensions to maxImageSize
			float aspectRatio = (float)texture.width / texture.height;
			int scaledWidth = (int)Mathf.Clamp(texture.width > texture.height ? maxSize : maxSize * aspectRatio, 0, maxSize);
			int scaledHeight = (int)Mathf.Clamp(texture.height > texture.width ? maxSize : maxSize / aspectRatio, 0, maxSize);
			TextureScaler.Scale(texture, scaledWidth, scaledHeight, FilterMode.Bilinear);
		}

		/// <summary>
		/// Both sides must be strictly below maxSize, so a 2048x100 texture with 2048 is still
		/// passed to scaling, which keeps it at 2048x100.
		/// </summary>
		private bool IsSmaller(Texture2D texture, float maxSize)
		{
			return texture.width < maxSize && texture.height < maxSize;
		}

		/// <summary>
		/// CropSize and CropPosition are fractions of the texture, and CropPosition is the crop's
		/// center. Example: 1000x800 with size (0.5, 0.5) and center (0.5, 0.5) gives a rect at x
		/// 250, y 200, 500 wide and 400 high.
		/// </summary>
		private void CropImage(ImportedImageData imageData)
		{
			int scaledWidth = Mathf.RoundToInt(imageData.CropSize.x * imageData.Texture.width);
			int scaledHeight = Mathf.RoundToInt(imageData.CropSize.y * imageData.Texture.height);
			int croppedX = Mathf.RoundToInt(imageData.CropPosition.x * imageData.Texture.width - (scaledWidth / 2f));
			int croppedY = Mathf.RoundToInt(imageData.CropPosition.y * imageData.Texture.height - (scaledHeight / 2f));
			var cropRect = new Rect(croppedX, croppedY, scaledWidth, scaledHeight);
			TextureScaler.Crop(imageData.Texture, cropRect, FilterMode.Trilinear);
		}
	}
}
