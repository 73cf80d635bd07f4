/*
 * Zooms the mind map camera along its forward axis during a two-finger pinch. Once either touch
 * has travelled 0.2 inch from its start, the handler claims the gesture by marking the event in
 * use and keeping its id. It then seeds a target from the current camera position. On each event
 * it moves that target by the two fingers' summed travel, forward when moving out and backward
 * otherwise, and an interruptible MoveToPositionAnimation eases the camera toward it.
 */
using Scripts.Input;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Input
{
    public class CameraPinch : MonoBehaviour, ITwoFingerDragInputHandler
    {
        private InputManager _inputManager;
        private Camera _targetCamera;
        [Tooltip("Coefficient of converting inches length of pinch to unity space units")]
        public float unitsPerInch = 5f;
        /// <summary>
        /// Falls back to 300 when the platform reports a DPI of 0 or less.
        /// </summary>
        private float ScreenDpi => Screen.dpi > 0 ? Screen.dpi : 300;
        private Transform _cameraTransform;

        #region Camera position interpolation

        [Tooltip("Position interpolation between current position and end position per second.")]
        public float interpolationValue = 0.5f;
        private Vector3 _moveToPosition;
        private readonly MoveToPositionAnimation _moveToPositionAnimation = new MoveToPositionAnimation();
        private MindMapCameraAnimations _cameraAnimations;
        private int _eventId;
        private bool _isHandlerActive;

        #endregion Camera position interpolation

        private void Awake()
        {
            _moveToPositionAnimation.LerpFactor = interpolationValue;
            _moveToPositionAnimation.IsInterruptible = true;
        }

        protected void Start()
        {
            _inputManager = ServiceLocator.Resolve<InputManager>();
            _inputManager.SubscribeToTwoFingerDrag(this);
            SceneComponents sceneComponents = ServiceLocator.Resolve<SceneComponents>();
            _targetCamera = sceneComponents.mindMapCamera;
            _cameraTransform = _targetCamera.transform;
            _cameraAnimations = ServiceLocator.Resolve<MindMapCameraAnimations>();
        }

        protected void OnDestroy()
        {
            if (MonoBehaviourUtils.NotNull(_inputManager))
                _inputManager.UnsubscribeFromTwoFingerDrag(this);
        }

        private void OnEnable() => _isHandlerActive = true;

        protected void OnDisable() => _isHandlerActive = false;

        public int TwoFingerDragHandlingPriority => 3;

        public bool HandleTwoFingerDrag(TwoFingerDragEventData eventData)
        {
            if (!_isHandlerActive)
                return false;

            // A gesture already claimed under another id, for instance by the two-finger rotation
            // handler, is left alone.
            if (eventData.IsInUse && eventData.EventId != _eventId)
                return false;

            Vector2 startTouch1Path = eventData.Drag1.currentPosition - eventData.Drag1.Position;
            Vector2 startTouch2Path = eventData.Drag2.currentPosition - eventData.Drag2.Position;
            // These are distances from each touch's start in inches, pixels divided by DPI; a
            // 60-pixel path at 300 DPI gives 0.2.
            float isTouch1MovedLessthanCentimeter = startTouch1Path.magnitude / ScreenDpi;
            float isTouch2MovedLessthanCentimeter = startTouch2Path.magnitude / ScreenDpi;
            // do not react while neither touch has moved far enough from its start
            if (isTouch1MovedLessthanCentimeter < 0.2f && isTouch2MovedLessthanCentimeter < 0.2f)
                return false;

            // Claiming happens once per gesture; later events with the same id skip this and keep
            // adding onto _moveToPosition.
            if (!eventData.IsInUse)
            {
                eventData.IsInUse = true;
                _eventId = eventData.EventId;
                _moveToPosition = _cameraTransform.position;
            }

            // Each frame delta becomes world units. At 300 DPI and the default 5 units per inch,
            // two 30-pixel deltas give 0.5 + 0.5, moving the target 1 unit.
            float oneFingerDeltaMagnitude = (eventData.Drag1.delta / ScreenDpi * unitsPerInch).magnitude;
            float secondFingerDeltaMagnitude = (eventData.Drag2.delta / ScreenDpi * unitsPerInch).magnitude;
            _moveToPosition += _cameraTransform.forward * (eventData.IsMovingOut
                ? oneFingerDeltaMagnitude + secondFingerDeltaMagnitude
                : -oneFingerDeltaMagnitude - secondFingerDeltaMagnitude);

            _moveToPositionAnimation.MoveToPosition = _moveToPosition;
            // Restarted only when not already playing; otherwise the new target is written to the
            // animation that is running.
            if (!_cameraAnimations.IsPlaying ||
                _cameraAnimations.PlayingAnimation != _moveToPositionAnimation)
            {
                _cameraAnimations.PlayAnimation(_moveToPositionAnimation, false);
            }

            return true;
        }

        public bool HandleTwoFingerDragEnd(TwoFingerDragEventData eventData) => _isHandlerActive;

        public void HandleInputCanceled() { }
    }
}
