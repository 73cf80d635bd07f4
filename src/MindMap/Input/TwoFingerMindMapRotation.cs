/*
 * Rotates the mind map when two fingers drag in roughly the same direction. A gesture is claimed
 * through the event's IsInUse flag and id. After that, the first finger's frame delta, converted
 * from pixels to degrees, rotates the map around the selected rotation centre, or through
 * RotateMindMap when no centre is selected.
 */
using Scripts.Input;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Input
{
    public class TwoFingerMindMapRotation : MonoBehaviour, ITwoFingerDragInputHandler
    {
        [Tooltip("The number of euler angles per inch")]
        public float eulerAnglesPerInch = 5f;
        private InputManager _inputManager;
        private MindMapLayoutManager _mindMapLayoutManager;
        private bool _isActive;
        private MindMapRotationCenterSelector _mindMapRotationCenterSelector;
        private int _eventId;

        private float ScreenDpi => Screen.dpi > 0 ? Screen.dpi : 300;

        protected void Awake()
        {
            _inputManager = ServiceLocator.Resolve<InputManager>();
            _inputManager.SubscribeToTwoFingerDrag(this);
            _mindMapLayoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _mindMapRotationCenterSelector = ServiceLocator.Resolve<MindMapRotationCenterSelector>();
        }

        protected void OnDestroy()
        {
            if (_inputManager != null)
                _inputManager.UnsubscribeFromTwoFingerDrag(this);
        }

        private void OnEnable() => _isActive = true;

        private void OnDisable() => _isActive = false;

        public virtual int TwoFingerDragHandlingPriority => 2;

        public bool HandleTwoFingerDrag(TwoFingerDragEventData eventData)
        {
            if (!_isActive)
                return false;

            // Events claimed under a different id, for example by the pinch handler, are ignored.
            if (eventData.IsInUse && eventData.EventId != _eventId)
                return false;

            Vector2 oneFingerDragPath = eventData.Drag1.currentPosition - eventData.Drag1.Position;
            Vector2 oneFingerDragDirection = oneFingerDragPath.normalized;
            Vector2 secondFingerDragPath = eventData.Drag2.currentPosition - eventData.Drag2.Position;
            Vector2 secondFingerDragDirection = secondFingerDragPath.normalized;
            float isTouch1MovedLessthanCentimeter = oneFingerDragPath.magnitude / ScreenDpi;
            float isTouch2MovedLessthanCentimeter = secondFingerDragPath.magnitude / ScreenDpi;
            // do not react if a touch hasn't moved far enough from start or the touches moved in different directions
            // (the angle between directions is not near zero, i.e. cosine of angle is not near 1)
            if ((!eventData.IsInUse && isTouch1MovedLessthanCentimeter < 0.1f)
                || isTouch2MovedLessthanCentimeter < 0.1f
                || Vector2.Dot(oneFingerDragDirection, secondFingerDragDirection) < 0.9f)
                return false;

            if (!eventData.IsInUse)
            {
                eventData.IsInUse = true;
                _eventId = eventData.EventId;
            }

            // At 300 DPI and 5 degrees per inch, a delta of (60, 0) pixels gives (1, 0).
            Vector2 digit = eventData.Drag1.delta / ScreenDpi * eulerAnglesPerInch;

            // The rotation centre is read on every event, so changing the selection during a
            // gesture changes the pivot.
            if (_mindMapRotationCenterSelector.RotatioCenter != null)
                _mindMapLayoutManager.RotateMindMapAround(_mindMapRotationCenterSelector.RotatioCenter, digit);
            else
                _mindMapLayoutManager.RotateMindMap(digit);
            return true;
        }

        /// <summary>
        /// Reports the end as handled whenever the component is enabled; the stored _eventId is not
        /// reset here.
        /// </summary>
        public virtual bool HandleTwoFingerDragEnd(TwoFingerDragEventData eventData) => _isActive;

        public void HandleInputCanceled() { }
    }
}
