/*
 * Smooths the pose that the required TrackedPoseDriver writes to this transform and, while motion
 * tracking is enabled, passes it on to the mind map camera animations. Each Update moves a private
 * smoothed position and rotation toward the live transform, faster the further they lag. It then
 * sends the scaled step as a camera translation and sets the smoothed rotation on the camera.
 * Awake resolves the animations service, so the IsMotionTrackingEnabled setter must not run before
 * Awake.
 */
using Scripts.MindMap;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.SpatialTracking;

namespace Scripts.ARCoreExtensions
{
    [RequireComponent(typeof(TrackedPoseDriver))]
    public class ARCoreDeviceMotionTracker : CachedBehaviour
    {
        [SerializeField]
        private float _cameraTranslationMultiplier;
        private Vector3 _lastPosition;
        private Quaternion _lastRotation;
        private MindMapCameraAnimations _cameraAnimations;
        private bool _isMotionTrackingEnabled = false;

        [SerializeField]
        private float _minLerpFactor = 8.0f;
        [SerializeField]
        private float _maxLerpFactor = 16.0f;
        [SerializeField]
        private float _angleRotationToAdoptMaxLerpSpeed = 25.0f;
        [SerializeField]
        private float _positionTranslationToAdopMaxLerpSpeed = 10.0f;

        public bool IsMotionTrackingEnabled
        {
            get { return _isMotionTrackingEnabled; } 
            set
            {
                // Turning tracking off leaves the camera at the last smoothed rotation with its
                // roll (z) zeroed, so it stays level.
                if(value == false)
                {
                    Vector3 euler = _lastRotation.eulerAngles;
                    euler.z = 0;
                    _cameraAnimations.SetRotationIgnoringAnimations(Quaternion.Euler(euler));
                }

                _isMotionTrackingEnabled = value; 
            }
        }

        protected void Awake()
        {
            _cameraAnimations = ServiceLocator.Resolve<MindMapCameraAnimations>();
            _lastPosition = CachedTransform.position;
            _lastRotation = CachedTransform.rotation;
        }

        public void Update()
        {
            float distance = Vector3.Distance(_lastPosition, CachedTransform.position);
            // Mathf.Lerp clamps its t to 0..1, so the factor stays between min and max. For
            // example, a lag of 1 with multiplier 2 and threshold 10 gives t = 0.2 and a factor of
            // 8 + 0.2 * 8 = 9.6.
            float lerpFactor = Mathf.Lerp(_minLerpFactor, _maxLerpFactor, distance * _cameraTranslationMultiplier / _positionTranslationToAdopMaxLerpSpeed);
            float angle = Quaternion.Angle(_lastRotation, CachedTransform.rotation);
            // Whichever lag is larger, position or angle, sets the speed. An angle of 25 degrees
            // or more reaches the maximum of 16.
            lerpFactor = Mathf.Max(lerpFactor, Mathf.Lerp(_minLerpFactor, _maxLerpFactor, angle / _angleRotationToAdoptMaxLerpSpeed));

            // The step is measured from the old smoothed position, so the same vector can advance
            // _lastPosition and also be forwarded to the camera.
            Vector3 distanceWithMultiplier = Vector3.Lerp(_lastPosition, CachedTransform.position, lerpFactor * Time.deltaTime) - _lastPosition;
            _lastPosition += distanceWithMultiplier;
            _lastRotation = Quaternion.Lerp(_lastRotation, CachedTransform.rotation, lerpFactor * Time.deltaTime);

            if(IsMotionTrackingEnabled == true)
            {
                // While an animation plays, the smoothed position still advances but its step is
                // not applied to the camera, so that movement is dropped rather than queued.
                if(_cameraAnimations.IsPlaying == false)
                {
                    _cameraAnimations.Translate(distanceWithMultiplier * _cameraTranslationMultiplier);
                }
                _cameraAnimations.SetRotationIgnoringAnimations(_lastRotation);
            }
        }
    }
}
