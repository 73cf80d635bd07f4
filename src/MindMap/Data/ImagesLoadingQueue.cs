/*
 * Imports images one request at a time through a MonoBehaviour queue. RequestImageImport appends
 * to LoadingImages and starts the LoadImages coroutine if none is running; each pass re-sorts by
 * descending LoadingPriority, gives the front request to the first handler whose CanHandle accepts
 * it, waits for that handler's Import coroutine, raises OnImageImportedEvent and removes the
 * request. Handlers are built in Awake and share one ImportedImageDataFactory for building
 * results.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Scripts.MindMap.Data
{
    /// <summary>
    /// One kind of request source; the queue assigns Factory before any Import runs and waits on
    /// Import as a nested coroutine.
    /// </summary>
    public abstract class ImageRequestHandlerBase
    {
        public ImportedImageDataFactory Factory;

        public abstract bool CanHandle(ImportImageRequest importRequest);

        public abstract IEnumerator Import(ImportImageRequest importRequest);
    }

    /// <summary>
    /// Handles the queue of the images to load. 
    /// </summary>
    public class ImagesLoadingQueue : MonoBehaviour
    {
        #region Variables

        /// <summary>
        /// The request being imported stays at index 0 until it finishes, so IsLoading also reports
        /// it.
        /// </summary>
        [HideInInspector]
        public readonly List<ImportImageRequest> LoadingImages = new List<ImportImageRequest>();

        protected ImageRequestHandlerBase[] ImageRequestHandlers;
        /// <summary>
        /// Set on each add so the next pass sorts before taking the front request.
        /// </summary>
        private bool _isLoadingImagesUnsorted;
        private Coroutine _loadingImagesCoroutine;

        /// <summary>
        /// Checked only between requests; an import already started runs to its end.
        /// </summary>
        public bool IsPaused { get; set; } = false;

        #endregion

        #region Events

        /// <summary>
        /// Called when a new image has been imported.
        /// </summary>
        public event Action<ImportImageRequest> OnImageImportedEvent;

        #endregion

        #region Properties
        
        /// <summary>
        /// Returns the image that the queue is currently importing.
        /// </summary>
        public ImportImageRequest LoadingImageData { get; private set; } = null;

        #endregion

        #region Unity Methods

        private void Awake()
        {
            InitRequestHandlers();
        }

        private void OnDisable()
        {
            // Unity stops a behaviour's coroutines when its GameObject is deactivated, and
            // clearing the handle lets the next RequestImageImport start a new run.
            _loadingImagesCoroutine = null;
        }

        #endregion

        #region Queue Methods

        /// <summary>
        /// Handler order decides which one wins when several accept a request; subclasses can
        /// override this to supply their own set.
        /// </summary>
        protected virtual void InitRequestHandlers()
        {
            ImageRequestHandlers = new ImageRequestHandlerBase[]
            {
                new FileImageRequestHandler(),
                new UrlImageRequestHandler()
            };

            var factory = new ImportedImageDataFactory();
            foreach (var handler in ImageRequestHandlers)
            {
                handler.Factory = factory;
            }
        }

        /// <summary>
        /// Requests an image to be imported by the queue.
        /// </summary>
        /// <param name="imageRequest">A request with an image to import.</param>
        public void RequestImageImport(ImportImageRequest imageRequest)
        {
            LoadingImages.Add(imageRequest);
            _isLoadingImagesUnsorted = true;

            if (_loadingImagesCoroutine == null)
            {
                // Only one LoadImages run exists at a time; later requests just join the list it
                // is draining.
                _loadingImagesCoroutine = StartCoroutine(LoadImages());
            }
        }

        public bool IsLoading(string imageId)
        {
            return LoadingImages.Find(data => data.ImageId == imageId) != null;
        }

        public void StopLoading()
        {
            // Requests still queued, including the front one, stay in LoadingImages, and the next
            // RequestImageImport resumes from them.
            if (_loadingImagesCoroutine != null)
            {
                StopCoroutine(_loadingImagesCoroutine);
                _loadingImagesCoroutine = null;
            }
        }

        /// <summary>
        /// Sorting predicate used by the queue to sort images based on their loading priorities.
        /// </summary>
        private int LoadingPriorityPredicate(ImportImageRequest x, ImportImageRequest y)
        {
            // Comparing y to x sorts in descending order: priorities 1, 5, 3 become 5, 3, 1.
            return y.LoadingPriority.CompareTo(x.LoadingPriority);
        }

        private ImageRequestHandlerBase SelectImageRequestHandler(ImportImageRequest data)
        {
            foreach (var handler in ImageRequestHandlers)
            {
                if (handler.CanHandle(data))
                {
                    return handler;
                }
            }

            return null;
        }

        #endregion

        #region Routines

        /// <summary>
        /// Images loading coroutine. Ends execution after all images are loaded.
        /// </summary>
        private IEnumerator LoadImages()
        {
            // Waiting one frame lets requests made in the same frame all be sorted together before
            // the first one is taken.
            yield return null;

            while (LoadingImages.Count > 0)
            {
                while (IsPaused)
                {
                    yield return new WaitForEndOfFrame();
                }
                if (_isLoadingImagesUnsorted)
                {
                    LoadingImages.Sort(LoadingPriorityPredicate);
                }

                LoadingImageData = LoadingImages[0];

                var requestHandler = SelectImageRequestHandler(LoadingImageData);
                if (requestHandler == null)
                {
                    // The imported event still fires, carrying the error for listeners to see.
                    LoadingImageData.ImportError = "No request handler can handle request.";
                }
                else
                {
                    yield return StartCoroutine(requestHandler.Import(LoadingImageData));
                }
                OnImageImportedEvent?.Invoke(LoadingImageData);

                // Still the same request: new requests are appended at the end and sorting happens
                // only before the front is taken.
                LoadingImages.RemoveAt(0);
                
                if (!string.IsNullOrEmpty(LoadingImageData.ImportError))
                {
                    Debug.Log(LoadingImageData.ImportError);
                }
                
                LoadingImageData = null;

                yield return new WaitForEndOfFrame();
            }

            // Cleared once the list empties, so the next request starts a fresh run.
            _loadingImagesCoroutine = null;
        }

        #endregion
    }
}
