/*
 * Periodically picks the mind map node nearest the camera's line of sight, for CameraDrag to read
 * through IsDragTargetFound and DragTargetNodeId. While enabled, a coroutine sweeps a capsule
 * forward from the mind map camera: first a small one, then a frame later a large one if nothing
 * was found. It stores the id of the closest node whose centre is on screen, then waits
 * _findNodeRepeatTime before sweeping again.
 */
using Scripts.ARCoreExtensions;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

namespace Scripts.MindMap.Input
{
    public class DragTargetSelector : CachedBehaviour
    {
        [SerializeField] private float _findNodeRepeatTime;
        [FormerlySerializedAs("_raycastDistance")]
        [SerializeField] private float _smallRaycastDistance;
        [FormerlySerializedAs("_raycastSize")]
        [SerializeField] private float _smallRaycastSize;
        [SerializeField] private float _largeRaycastDistance;
        [SerializeField] private float _largeRaycastSize;
        [SerializeField] private LayerMask _layerMask;

        /// <summary>
        /// Fixed buffer for the non-allocating overlap query; hits beyond 100 colliders are not
        /// reported.
        /// </summary>
        private readonly Collider[] _raycastResults = new Collider[100];
        private Coroutine _selectorCoroutine;
        private Transform _targetTransform;
        private string _scrollingNodeId;
        private MindMapCamera _mindMapCamera;

        public bool IsDragTargetFound => !string.IsNullOrEmpty(_scrollingNodeId);

        public string DragTargetNodeId => _scrollingNodeId;

        protected void Awake()
        {
            _mindMapCamera = ServiceLocator.Resolve<MindMapCamera>();
            _targetTransform = _mindMapCamera.CachedTransform;
        }

        public void OnEnable()
        {
            // Any running loop is stopped first so that only one selector coroutine runs.
            if (_selectorCoroutine != null)
                StopCoroutine(_selectorCoroutine);
            _selectorCoroutine = StartCoroutine(SelectNodes());
        }

        public void OnDisable()
        {
            if (_selectorCoroutine != null)
            {
                StopCoroutine(_selectorCoroutine);
                _selectorCoroutine = null;
            }
            // Clearing the id makes IsDragTargetFound false while disabled.
            _scrollingNodeId = null;
        }

        private IEnumerator SelectNodes()
        {
            while (true)
            {
                NodeCore scrollingNode = null;
                scrollingNode = FindNearestScrollingNode(_smallRaycastSize, _smallRaycastDistance);
                if (MonoBehaviourUtils.IsNull(scrollingNode))
                {
                    // The large sweep waits one frame, so the two physics queries run in separate
                    // frames.
                    yield return null;
                    scrollingNode = FindNearestScrollingNode(_largeRaycastSize, _largeRaycastDistance);
                }
                // The id is replaced every round and becomes null when neither sweep finds a node.
                _scrollingNodeId = MonoBehaviourUtils.NotNull(scrollingNode) ? scrollingNode.Node.ID : null;
                yield return new WaitForSeconds(_findNodeRepeatTime);
            }
        }

        private NodeCore FindNearestScrollingNode(float raycastSize, float raycastDistance)
        {
            NodeCore nearestNode = null;

            Vector3 targetPoint = _targetTransform.position;
            // The capsule runs from the camera position along its forward axis for
            // raycastDistance, with raycastSize as its radius.
            Vector3 farTargetPoint = targetPoint + _targetTransform.forward * raycastDistance;
            int hitsCount = Physics.OverlapCapsuleNonAlloc(targetPoint, farTargetPoint, raycastSize, _raycastResults, _layerMask);
            float minDistance = 0;

            for (int i = 0; i < hitsCount; i++)
            {
                NodeCore node = _raycastResults[i].gameObject.GetComponent<NodeCore>();
                if (MonoBehaviourUtils.IsNull(node) || !IsInCameraViewport(node.CachedTransform.position))
                    continue;

                // Distance is measured from each node's transform to the camera position, not to
                // the collider hit; the first visible node sets the starting minimum.
                if (MonoBehaviourUtils.IsNull(nearestNode))
                {
                    nearestNode = node;
                    minDistance = Vector3.Distance(nearestNode.CachedTransform.position, targetPoint);
                }
                else
                {
                    float distance = Vector3.Distance(node.CachedTransform.position, targetPoint);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        nearestNode = node;
                    }
                }
            }
            return nearestNode;
        }

        private bool IsInCameraViewport(Vector3 targetPoint)
        {
            Vector3 nodeViewportPoint = _mindMapCamera.CachedCamera.WorldToViewportPoint(targetPoint);
            // Visible means in front of the camera (z > 0) and strictly inside the 0–1 viewport
            // range on both axes, so a node exactly on the screen edge is rejected.
            return nodeViewportPoint.z > 0
                && nodeViewportPoint.x > 0 && nodeViewportPoint.x < 1
                && nodeViewportPoint.y > 0 && nodeViewportPoint.y < 1;
        }
    }
}
