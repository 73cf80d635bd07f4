/*
 * A test component that, in Awake, asks the scene's ImportImageManager to fetch the favicon for
 * TestUrl. A successful import is shown on FaviconImage.
 */
using Scripts.MindMap.Data;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Scripts
{
    public class FaviconImportTest : MonoBehaviour
    {
        public string TestUrl;
        public RawImage FaviconImage;

        private ImportImageManager _importManager;

        private void Awake()
        {
            _importManager = FindObjectOfType<ImportImageManager>();

            _importManager.RequestUrlFaviconImport(TestUrl, OnImageImported, OnImportImageFailed);
        }

        private void OnImportImageFailed(ImportImageRequest imageData)
        {
            // Failures are logged only for requests whose Url equals TestUrl.
            if(imageData.Url == TestUrl)
                Debug.LogError("Failed to import favicon for " + imageData.Url + " with exception: " + imageData.ImportError);
        }

        private void OnImageImported(ImportImageRequest request)
        {
            // The success handler does not check the request's Url.
            FaviconImage.texture = request.ImportedImage.Texture;
        }
    }
}
