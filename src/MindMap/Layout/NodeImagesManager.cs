/*
 * Shows a pooled NodeImage for each node whose data carries ImageData. It picks normal or
 * filtered-out materials from the node's FilteredOut state and keeps each image turned toward the
 * mind-map camera. Textures come from ImportImageManager: an already imported cropped image is
 * applied at once; otherwise the element waits in a pending list keyed by the cropped image id
 * while an import is requested. The import callbacks fill every element waiting on that id with
 * the texture or a failure icon, then drop the entry.
 */
using System;
using Scripts.MindMap.Data;
using Scripts.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class NodeImagesManager : NodeVisualElementsManager
    {
        [SerializeField]
        private Material _imageMaterial;
        [SerializeField]
        private Material _imageOutlineMaterial;
        [SerializeField]
        private Material _foldedIndicatorMaterial;
        [SerializeField]
        private Material _filteredOutImageMaterial;
        [SerializeField]
        private Material _filteredOutImageOutlineMaterial;
        [SerializeField]
        private Material _filteredOutFoldedIndicatorMaterial;
        [SerializeField]
        private Texture _imageDownloadingIcon;
        [SerializeField]
        private Texture _imageDownloadingFailedIcon;

        private Camera _mindmapCamera;
        private ImportImageManager _importImageManager;
        private Type _visualElementType;

        /// <summary>
        /// Pending imports: each cropped image id maps to every NodeImage waiting for it, so nodes
        /// sharing one image are all filled by a single callback. Clear empties it, after which
        /// late callbacks find nothing and return.
        /// </summary>
        private readonly Dictionary<string, List<NodeImage>> _requestedImages = new Dictionary<string, List<NodeImage>>();

        private NodeStatesManager _nodeStatesManager;

        protected void Awake()
        {
            _nodeStatesManager = ServiceLocator.Resolve<NodeStatesManager>();
            _mindmapCamera = ServiceLocator.Resolve<SceneComponents>().mindMapCamera;
            _importImageManager = ServiceLocator.Resolve<ImportImageManager>();
        }

        protected override bool IsVisualRequired(NodeCore core)
        {
            return core.Node.ImageData != null;
        }

        public override Type VisualElementType => typeof(NodeImage);

        /// <summary>
        /// The base call returns null when the node has no ImageData and releases any old element;
        /// only a live element is oriented, given materials and sent for import.
        /// </summary>
        public override NodeVisualElement UpdateVisuals(NodeCore core)
        {
            NodeVisualElement element = base.UpdateVisuals(core);
            if (element != null)
            {
                NodeImage nodeImage = (NodeImage) element;
                MakeImageFaceCamera(nodeImage, _mindmapCamera.transform);

                bool isFiltered =
                    _nodeStatesManager.IsInState(core.Node.ID, LayoutNodeStateType.FilteredOut);
                nodeImage.ImageRenderer.material =
                    isFiltered ? _filteredOutImageMaterial : _imageMaterial;
                nodeImage.OutlineRenderer.material = isFiltered
                    ? _filteredOutImageOutlineMaterial
                    : _imageOutlineMaterial;

                RequestImageImport(nodeImage);
            }

            return element;
        }

        public override void Clear()
        {
            base.Clear();
            _requestedImages.Clear();
        }

        /// <summary>
        /// Resolves the texture for one element. Example: two nodes with the same cropped id both
        /// update before the import finishes; both land in the same list, and the one callback for
        /// that id sets the texture on both.
        /// </summary>
        private void RequestImageImport(NodeImage nodeImage)
        {
            string id = _importImageManager.CalculateCroppedImageId(nodeImage.NodeCore.Node.ImageData);
            if (_importImageManager.TryGetImportedImage(id, out ImportedImageData importedImageData))
            {
                nodeImage.Image = importedImageData.Texture;
            }
            else
            {
                if (!_requestedImages.TryGetValue(id, out List<NodeImage> requestedNodeImages))
                {
                    requestedNodeImages = new List<NodeImage>();
                    _requestedImages.Add(id, requestedNodeImages);
                }

                requestedNodeImages.Add(nodeImage);

                // The downloading icon is only shown when the image data has no file path;
                // otherwise the element keeps its current texture until a callback arrives.
                if (string.IsNullOrEmpty(nodeImage.NodeCore.Node.ImageData.FilePath))
                {
                    nodeImage.Image = _imageDownloadingIcon;
                }

                _importImageManager.RequestCroppedImageImport(nodeImage.NodeCore.Node.ImageData,
                    OnImageImported, OnFailedToImportImage);
            }
        }

        private void OnImageImported(ImportImageRequest importedImageData)
        {
            if (!_requestedImages.TryGetValue(importedImageData.ImageId, out List<NodeImage> requestedNodeImages))
            {
                return;
            }

            foreach (NodeImage nodeImage in requestedNodeImages)
            {
                nodeImage.Image = importedImageData.ImportedImage.Texture;
            }

            // Removing the entry means a later update of the same node goes through
            // TryGetImportedImage first instead of joining a stale list.
            _requestedImages.Remove(importedImageData.ImageId);
            _importImageManager.AssignTagToImage(importedImageData.ImageId, "node_image");
        }

        private void OnFailedToImportImage(ImportImageRequest imageRequest)
        {
            if (!_requestedImages.TryGetValue(imageRequest.ImageId, out List<NodeImage> requestedNodeImages))
            {
                return;
            }

            foreach (NodeImage nodeImage in requestedNodeImages)
            {
                nodeImage.Image = _imageDownloadingFailedIcon;
            }

            _requestedImages.Remove(imageRequest.ImageId);
        }

        /// <summary>
        /// LateUpdate runs after every Update of the frame, so images turn toward the camera pose
        /// set during that frame; it is skipped when nothing is shown.
        /// </summary>
        protected void LateUpdate()
        {
            if (_elementsByNodeId.Count == 0)
            {
                return;
            }

            MakeImagesFaceCamera();
        }

        private void MakeImagesFaceCamera()
        {
            Transform camTransform = _mindmapCamera.transform;
            foreach (var nodePair in _elementsByNodeId)
            {
                MakeImageFaceCamera((NodeImage) nodePair.Value, camTransform);
            }
        }

        /// <summary>
        /// Sets forward to the sum of the current forward and the camera's forward. For two unit
        /// vectors the sum bisects them, so each call halves the angle: an image 90 degrees off
        /// turns to 45, then 22.5, easing into line with the camera's view direction over
        /// successive frames.
        /// </summary>
        private void MakeImageFaceCamera(NodeImage nodeImage, Transform cameraTransform)
        {
            Transform cachedTransform = nodeImage.CachedTransform;
            Vector3 tempLookRotation = cachedTransform.forward + cameraTransform.forward;
            Quaternion result = Quaternion.LookRotation(tempLookRotation);
            cachedTransform.rotation = result;
        }
    }
}
