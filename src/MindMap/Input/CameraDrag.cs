/*
 * Pans the mind map camera while one finger drags across the screen outside UI. At the start of
 * each drag it records the camera pose and a plane through a target node that faces the camera.
 * Every later event turns the finger's screen delta into a world offset on that plane, using the
 * recorded pose, and adds it to a target position. An interruptible MoveToPositionAnimation then
 * eases the camera toward that target. DragTargetSelector supplies the node nearest the view, and
 * the first root node is the fallback.
 */
using Scripts.ARCoreExtensions;
using Scripts.Input;
using Scripts.MindMap.Layout;
using Scripts.UI;
using Scripts.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.MindMap.Input
{
    [RequireComponent(typeof(DragTargetSelector))]
    public class CameraDrag : MonoBehaviour, IDragInputHandler
    {
        private InputManager _inputManager;
        private CanvasManager _canvasManager;
        private Transform _cameraTransform;
        private Vector3 _translation;
        private Camera _targetCamera;

        #region Camera position interpolation

        [Tooltip("Position interpolation between current position and end position per second.")]
        public float interpolationValue = 0.5f;
        private readonly MoveToPositionAnimation _moveToPositionAnimation = new MoveToPositionAnimation();
        private MindMapCameraAnimations _cameraAnimations;
        private bool _isHandlerActive;

        #endregion Camera position interpolation

        private DragTargetSelector _dragTargetSelector;

        /// <summary>
        /// Last event of the current drag. A null value, or a different Id, marks the incoming
        /// event as the start of a new drag.
        /// </summary>
        private DragEventData _lastEventData;
        private string _dragTargetNodeId;
        private MindMapLayoutManager _mindMapLayoutManager;
        /// <summary>
        /// The camera's drag-start position minus the plane point under the screen centre.
        /// </summary>
        private Vector3 _cameraOffset;
        private Plane _nodePlane;

        private Vector3 _cameraInitialPosition;
        private Vector3 _targetPosition;
        private Quaternion _initialCameraRotation;

        private void Awake()
        {
            _moveToPositionAnimation.LerpFactor = interpolationValue;
            _moveToPositionAnimation.IsInterruptible = true;
            _dragTargetSelector = GetComponent<DragTargetSelector>();
            _canvasManager = ServiceLocator.Resolve<CanvasManager>();
            _inputManager = ServiceLocator.Resolve<InputManager>();
            _inputManager.SubscribeToDrag(this);
            SceneComponents sceneComponents = ServiceLocator.Resolve<SceneComponents>();
            _targetCamera = sceneComponents.mindMapCamera;
            _cameraTransform = _targetCamera.transform;
            _cameraAnimations = ServiceLocator.Resolve<MindMapCameraAnimations>();
            _mindMapLayoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
        }

        protected void OnDestroy()
        {
            if (MonoBehaviourUtils.NotNull(_inputManager))
                _inputManager.UnsubscribeFromDrag(this);
        }

        private void OnEnable() => _isHandlerActive = true;

        public void OnDisable() => _isHandlerActive = false;

        public int DragHandlingPriority => 4;

        public bool HandleDrag(DragEventData eventData)
        {
            if (!_isHandlerActive || _canvasManager.IsOverlapedByUI(eventData.Position))
                return false;

            if (_lastEventData == null || _lastEventData.Id != eventData.Id)
            {
                if (_dragTargetSelector.IsDragTargetFound)
                {
                    _dragTargetNodeId = _dragTargetSelector.DragTargetNodeId;
                }
                else
                {
                    // Without a found target, the first root node is used, which requires the
                    // layout to hold at least one root node.
                    using (IEnumerator<LayoutNode> rootNodesEnum = _mindMapLayoutManager.RootNodes.GetEnumerator())
                    {
                        rootNodesEnum.MoveNext();
                        LayoutNode rootNode = rootNodesEnum.Current;
                        _dragTargetNodeId = rootNode.ID;
                    }
                }

                _cameraInitialPosition = _targetPosition = _cameraTransform.position;
                _initialCameraRotation = _cameraTransform.rotation;

                NodeCore dragNodeCore = _mindMapLayoutManager.GetNodeCore(_dragTargetNodeId);
                // The plane passes through the target node and is perpendicular to the camera's
                // forward axis, so screen movement maps to movement parallel to the view.
                _nodePlane = new Plane(_cameraTransform.forward, dragNodeCore.CachedTransform.position);
                _cameraOffset = _cameraInitialPosition - GetWorldPosAtScreenPoint(Screen.width / 2f, Screen.height / 2f);
            }

            Vector2 centerPoint = new Vector2(Screen.width / 2f, Screen.height / 2f);
            // The delta is negated so the camera moves against the finger and the content follows
            // it. For example, a delta of (10, 0) samples the point 10 pixels left of the centre.
            Vector2 draggedPoint = eventData.delta * -1f + centerPoint;
            Vector3 hitWorldPos = GetWorldPosAtScreenPoint(draggedPoint.x, draggedPoint.y);

            // Because _cameraOffset is the initial position minus the centre hit, this adds
            // hitWorldPos minus the centre hit. That is the world distance on the plane matching
            // the negated delta, accumulated over the drag's events.
            _targetPosition += hitWorldPos + _cameraOffset - _cameraInitialPosition;

            _moveToPositionAnimation.MoveToPosition = _targetPosition;
            // The animation is restarted only when it is not already playing; otherwise only its
            // MoveToPosition is replaced.
            if (!_cameraAnimations.IsPlaying ||
                _cameraAnimations.PlayingAnimation != _moveToPositionAnimation)
            {
                _cameraAnimations.PlayAnimation(_moveToPositionAnimation, false);
            }

            _lastEventData = eventData;
            return true;
        }

        /// <summary>
        /// Casts the ray with the camera temporarily set back to its drag-start pose, then restores
        /// the pose. This keeps the screen-to-plane mapping fixed while the animation moves the
        /// camera.
        /// </summary>
        private Vector3 GetWorldPosAtScreenPoint(float vx, float vy)
        {
            Vector3 previousCameraPosition = _cameraTransform.position;
            Quaternion previousCameraRotation = _cameraTransform.rotation;
            _cameraTransform.position = _cameraInitialPosition;
            _cameraTransform.rotation = _initialCameraRotation;
            Ray ray = _targetCamera.ScreenPointToRay(new Vector3(vx, vy, 0));
            _cameraTransform.position = previousCameraPosition;
            _cameraTransform.rotation = previousCameraRotation;
            _nodePlane.Raycast(ray, out float distance);
            return ray.GetPoint(distance);
        }

        public bool HandleDragEnded(DragEventData eventData)
        {
            // Clearing the last event makes the next drag choose its target and plane again.
            _lastEventData = null;
            return _isHandlerActive;
        }

        public void HandleInputCanceled() { }
    }
}
