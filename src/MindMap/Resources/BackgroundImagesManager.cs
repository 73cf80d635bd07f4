/*
 * Keeps background images by Id: built-ins from the serialized list, and custom images, loaded
 * from the saved list or added at runtime, whose Id is a fixed prefix plus the file path. OrderId
 * gives the display order from 0; SetImageOrder, AddNewBackgroundImage and DeleteImage shift the
 * other images to keep the sequence gap-free and raise OnBackgroundImagesOrderChangedEvent.
 * SelectBackground applies one image to the camera background, loading a custom image's full
 * texture synchronously and unloading the one it replaces. Small previews load asynchronously once
 * Initialize has merged the saved order, and changes reach disk only through SaveChangesToImages.
 */
using System;
using System.Collections.Generic;
using Scripts.MindMap.Data;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Resources
{
    public class BackgroundImagesManager: MonoBehaviour
    {
        /// <summary>
        /// Custom ids are this prefix plus the file path, so looking up a raw path in
        /// _backgroundImagesById only finds a built-in whose Id equals it.
        /// </summary>
        private const string BackgroundPreviewImageUniqueIdentifierPrefix = "__bckprvw__";
        
        [SerializeField]
        private List<BackgroundImageData> _builtInBackgrounds;
        
        private ImportImageManager _importImageManager;
        private MindMapCameraBackground _mindMapCameraBackground;
        private MindMapFileManager _mindMapFileManager;
        
        private readonly Dictionary<string, BackgroundImageData> _backgroundImagesById = new Dictionary<string, BackgroundImageData>();
        
        private bool IsInitialized { get; set; }
        public bool IsImagesIconsLoadingRequested { get; private set; }
        public BackgroundImageData SelectedBackgroundImageData { get; private set;  }
        public IEnumerable<BackgroundImageData> BackgroundImages => _backgroundImagesById.Values;

        public event Action OnBackgroundImagesOrderChangedEvent;
        public event Action<BackgroundImageData> OnSelectedBackgroundChangedEvent;

        
        private void Awake()
        {
            _importImageManager = ServiceLocator.Resolve<ImportImageManager>();
            _mindMapCameraBackground = ServiceLocator.Resolve<MindMapCameraBackground>();
            _mindMapFileManager = ServiceLocator.Resolve<MindMapFileManager>();

            // Built-ins are flagged here rather than in serialized data; a duplicate Id makes Add
            // throw.
            foreach (var builtInBackground in _builtInBackgrounds)
            {
                builtInBackground.IsBuiltIn = true;
                _backgroundImagesById.Add(builtInBackground.Id, builtInBackground);
            }
        }

        /// <summary>
        /// Linear scan over all images; returns the first match, or null when no image has that
        /// OrderId.
        /// </summary>
        public BackgroundImageData GetImageDataByOrderId(int orderId)
        {
            foreach (var imageData in _backgroundImagesById.Values)
            {
                if (imageData.OrderId == orderId)
                {
                    return imageData;
                }
            }

            return null;
        }
        
        public void SelectBackgroundByFile(string filePath)
        {
            // Null becomes empty because Dictionary.ContainsKey throws on a null key.
            if (filePath == null)
            {
                filePath = string.Empty;
            }
            
            if (_backgroundImagesById.ContainsKey(filePath)) // Building on editor, not yet imported.
            {
                SelectBackground(filePath);
            }
            else
            {
                SelectBackground(CreatePreviewImageId(filePath)); // Importing from map document.
            }
        }
        
        public void SelectBackground(string imageId)
        {
            // An empty or unknown id falls back to the image at OrderId 0, so a file that is no
            // longer in the list selects the first image.
            if (string.IsNullOrEmpty(imageId) || !_backgroundImagesById.TryGetValue(imageId, out BackgroundImageData imageData))
            {
                imageData = GetImageDataByOrderId(0);
            }

            if (SelectedBackgroundImageData != null)
            {
                // Reselecting the current image returns early, so nothing is reloaded and no event
                // is raised.
                if (SelectedBackgroundImageData.Id == imageData.Id)
                {
                    return;
                }
                
                // Built-in textures are serialized assets, so only custom images are released
                // through ImportImageManager.
                if(!SelectedBackgroundImageData.IsBuiltIn)
                {
                    // Unregister the previously selected image to unload it later.
                    _importImageManager.UnregisterImageInUse(SelectedBackgroundImageData.ImportedBackgroundImageId);
                    _importImageManager.UnloadImage(SelectedBackgroundImageData.ImportedBackgroundImageId);
                }
            }

            SelectedBackgroundImageData = imageData;
            
            if (!SelectedBackgroundImageData.IsBuiltIn)
            {
                // Load the image to memory so it will not be unloaded by Unity. We will unload it manually later.
                var importRequest = new ImportImageRequest
                {
                    FilePath = imageData.FilePath,
                };
                // The import is synchronous so the texture and its size exist before
                // SetBackgroundTexture below.
                importRequest = _importImageManager.RequestImageImportByFilePathImmediatelly(importRequest);
                _importImageManager.RegisterImageInUse(importRequest.ImageId);
                // Width and height are taken from the loaded texture, replacing any stored values.
                imageData.BackgroundTexture = importRequest.ImportedImage.Texture;
                imageData.BackgroundImageWidth = imageData.BackgroundTexture.width;
                imageData.BackgroundImageHeight = imageData.BackgroundTexture.height;
                imageData.ImportedBackgroundImageId = importRequest.ImageId;
            }

            _mindMapCameraBackground.SetBackgroundTexture(SelectedBackgroundImageData.BackgroundTexture,
                SelectedBackgroundImageData.BackgroundImageWidth,
                SelectedBackgroundImageData.BackgroundImageHeight);
            
            if(OnSelectedBackgroundChangedEvent != null)
            {
                OnSelectedBackgroundChangedEvent(SelectedBackgroundImageData);
            }
        }
        
        /// <summary>
        /// There may be an error if the image was deleted from another place since the background deletion will result in the file deletion.
        /// </summary>
        public void DeleteImage(string imageId)
        {
            if (!_backgroundImagesById.TryGetValue(imageId, out BackgroundImageData imageData))
            {
                return;
            }
            
            // Removed before the reorder loop so the deleted image's own OrderId is not shifted.
            _backgroundImagesById.Remove(imageId);
            
            _importImageManager.UnregisterImageInUse(imageId);
            _importImageManager.UnloadImage(imageId);
            
            // Reorder the images.
            foreach (var otherImageData in _backgroundImagesById.Values)
            {
                // Deleting OrderId 1 from images 0, 1, 2, 3 turns 2 and 3 into 1 and 2.
                if(otherImageData.OrderId > imageData.OrderId)
                {
                    otherImageData.OrderId--;
                }
            }
            
            _mindMapFileManager.DeleteBackgroundImage(imageData);
            
            // Runs after the reorder, so OrderId 0 now names the first remaining image; if the
            // deleted image was first, its successor is selected.
            if(SelectedBackgroundImageData.Id == imageId)
            {
                SelectBackground(GetImageDataByOrderId(0).Id);
            }

            if(OnBackgroundImagesOrderChangedEvent != null)
            {
                OnBackgroundImagesOrderChangedEvent();
            }
        }
        
        public void SaveChangesToImages()
        {
            // Writes the current in-memory order and set of images to the config file.
            _mindMapFileManager.SaveChangesToImages(BackgroundImages);
        }
        
        public BackgroundImageData AddNewBackgroundImage(ImportedImageData imageData)
        {
            // The file is copied first; if that fails, nothing is added and null is returned.
            var newBackgroundFile = _mindMapFileManager.SaveNewBackgroundImage(imageData.FilePath);
            if (string.IsNullOrEmpty(newBackgroundFile))
            {
                return null;
            }

            // Starts at the end of the order, OrderId equal to the old count, so SetImageOrder can
            // shift every other image up by one: with 3 images it gets 3, then 0, and the others
            // 0, 1, 2 become 1, 2, 3.
            var backgroundImage = new BackgroundImageData
            {
                Id = CreatePreviewImageId(newBackgroundFile),
                FilePath = newBackgroundFile,
                OrderId = _backgroundImagesById.Count,
            };
            
            _backgroundImagesById.Add(backgroundImage.Id, backgroundImage);

            // AddNewBackgroundImage always adds a new image on 0 position.
            SetImageOrder(backgroundImage.Id, 0);
            // Don't need to use return value as long as backgroundImage itself should be processed.
            RequestPreviewImageImport(backgroundImage);
            return backgroundImage;
        }

        public void SetImageOrder(string backgroundImageId, int orderId)
        {
            if (!_backgroundImagesById.TryGetValue(backgroundImageId, out BackgroundImageData backgroundImageData))
            {
                return;
            }

            // Moving an image from 1 to 3 among 0 to 4 shifts 2 and 3 down to 1 and 2; moving from
            // 3 to 0 shifts 0, 1 and 2 up to 1, 2 and 3.
            var currentOrderId = backgroundImageData.OrderId;
            if (currentOrderId == orderId)
            {
                return;
            }
            
            foreach (BackgroundImageData imageData in _backgroundImagesById.Values)
            {
                if (currentOrderId < orderId && imageData.OrderId <= orderId && imageData.OrderId > currentOrderId)
                {
                    imageData.OrderId--;
                }
                else if (currentOrderId > orderId && imageData.OrderId >= orderId && imageData.OrderId < currentOrderId)
                {
                    imageData.OrderId++;
                }
            }

            backgroundImageData.OrderId = orderId;
            
            if(OnBackgroundImagesOrderChangedEvent != null)
            {
                OnBackgroundImagesOrderChangedEvent();
            }
        }

        public void Initialize()
        {
            var index = 0;
            // Lines are read in saved order and numbered from 0; built-ins that do not appear in
            // the file keep their serialized OrderId.
            foreach (var imageFile in _mindMapFileManager.GetBackgroundImageFilesOrdered())
            {
                // A line matching a built-in Id reuses that entry; any other line is treated as a
                // custom file path and gets a prefixed Id.
                if (!_backgroundImagesById.TryGetValue(imageFile, out var imageData) || !imageData.IsBuiltIn)
                {
                    imageData = new BackgroundImageData {
                        Id = CreatePreviewImageId(imageFile),
                        FilePath = imageFile,
                    };
                    // The indexer replaces an existing entry, so running Initialize again does not
                    // throw on ids already present.
                    _backgroundImagesById[imageData.Id] = imageData;
                }
                imageData.OrderId = index++;
            }

            IsInitialized = true;
        }

        public void RequestLoadImagesIcons()
        {
            // Previews are requested at most once per instance, even after images are added later
            // through AddNewBackgroundImage.
            if (IsImagesIconsLoadingRequested)
            {
                return;
            }
            if (!IsInitialized)
            {
                Initialize();
            }
            
            // Some of the have not been imported yet.
            foreach (var backgroundImageData in _backgroundImagesById.Values)
            {
                if (!backgroundImageData.IsBuiltIn)
                {
                    RequestPreviewImageImport(backgroundImageData);
                }
            }

            IsImagesIconsLoadingRequested = true;
        }

        private void RequestPreviewImageImport(BackgroundImageData imageData)
        {
            // Each preview is requested memory-only with MaxSize 100 under the image's own Id, and
            // registered as in use before the request is sent.
            var importRequest = new ImportImageRequest
            {
                ImageId = imageData.Id,
                FilePath = imageData.FilePath,
                IsMemoryOnly = true,
                MaxSize = 100,
                OnLoadingCompleted = OnImageImported,
            };

            _importImageManager.RegisterImageInUse(importRequest.ImageId);
            _importImageManager.RequestImageImport(importRequest);
        }

        private void OnImageImported(ImportImageRequest importRequest)
        {
            // The image may have been deleted while importing; the result is then ignored.
            if (_backgroundImagesById.TryGetValue(importRequest.ImageId, out var imageData))
            {
                imageData.PreviewTexture = importRequest.ImportedImage.Texture;
            }
        }

        private static string CreatePreviewImageId(string imageFilePath)
        {
            // A file "/data/background_images/a.png" gets the Id
            // "__bckprvw__/data/background_images/a.png".
            return BackgroundPreviewImageUniqueIdentifierPrefix + imageFilePath;
        }
    }
}
