/*
 * Drives the stick-to-camera move. Each frame it smooths a point held in front of the camera at
 * the node's starting distance and reports how far that point has moved since the menu opened. The
 * drop button confirms the move.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Menus
{
    public class StickToCameraMenuView : MenuView
    {
        [SerializeField] 
        private Button _dropButton;
        
        private IStickToCameraMenuController _controller;
        public float LerpPerSecond = 1f;
        private Vector3 _cameraInitialPosition;
        private Vector3 _cameraCurrentPosition;
        private float _distanceToTarget;

        public override IMenuController Controller
        {
            get { return _controller; }
            set { _controller = value as IStickToCameraMenuController; }
        }

        public override Menus MenuType { get { return Menus.StickToCamera; } }

        public override void Initialize()
        {
            // The controller selects the subtree first; the distance is then measured to the
            // node's current position.
            _controller.OnViewInitialized();
            _distanceToTarget = Vector3.Distance(CameraTransform.position, _controller.TargetPosition);
            // Both points start at the camera's forward point at that distance, so the first
            // reported translation is zero if the camera has not moved.
            _cameraCurrentPosition = _cameraInitialPosition = CameraTransform.position + CameraTransform.forward * _distanceToTarget;
        }

        private Transform CameraTransform
        {
            get { return _controller.CameraTransform; }
        }

        protected void Awake()
        {
            _dropButton.onClick.AddListener(OnDrop);
        }

        protected void OnDestroy()
        {
            // The button may already be destroyed during teardown, so listeners are removed only
            // while it still exists.
            if (_dropButton != null)
            {
                _dropButton.onClick.RemoveAllListeners();
            }
        }

        protected void LateUpdate()
        {
            var cameraTargetPoint = CameraTransform.position + CameraTransform.forward * _distanceToTarget;
            // The step is LerpPerSecond times the frame time. At 1 and 60 frames per second the
            // point closes about 1.7 percent of the gap each frame, and Vector3.Lerp clamps a step
            // above 1 to a full jump.
            _cameraCurrentPosition = Vector3.Lerp(_cameraCurrentPosition, cameraTargetPoint, LerpPerSecond * Time.deltaTime);
            _controller.OnUpdatePosition(_cameraCurrentPosition - _cameraInitialPosition);
        }

        private void OnDrop()
        {
            _controller.OnConfirmReplacement();
        }
    }
}
