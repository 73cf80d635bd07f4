/*
 * Spins its object about the local Y axis while the mind-map camera stays still, and snaps it back
 * to no rotation when the camera moves. Each frame compares the camera position with the last
 * recorded one. A move beyond the threshold records the new position and restarts the delay
 * countdown; otherwise the countdown runs down toward zero. Rotation resumes only once a full
 * delay has passed with no such move.
 */
using Scripts.ARCoreExtensions;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class Rotator : CachedBehaviour
    {
        [SerializeField] private float _rotationSpeed;
        [SerializeField] private float _moveCameraTeshold;
        [SerializeField] private float _startRotatingDelay;

        private Vector3 _lastCameraPosition;
        private MindMapCamera _mindMapCamera;

        private float _delay;

        protected void Awake()
        {
            _mindMapCamera = ServiceLocator.Resolve<MindMapCamera>();
        }

        /// <summary>
        /// Each enable starts with no rotation and a full delay, so spinning never begins right
        /// away.
        /// </summary>
        protected void OnEnable()
        {
            _delay = _startRotatingDelay;
            _lastCameraPosition = _mindMapCamera.CachedTransform.position;
            CachedTransform.localRotation = Quaternion.identity;
        }

        private void Update()
        {
            if (Vector3.Distance(_lastCameraPosition, _mindMapCamera.CachedTransform.position) > _moveCameraTeshold)
            {
                // While still waiting the rotation has not changed since the last reset, so only a
                // running spin needs undoing.
                if (ShouldRotate)
                {
                    CachedTransform.localRotation = Quaternion.identity;
                }

                _lastCameraPosition = _mindMapCamera.CachedTransform.position;
                _delay = _startRotatingDelay;
            }
            else
            {
                _delay = Mathf.Max(0f, _delay - Time.deltaTime);
            }

            if (!ShouldRotate)
            {
                return;
            }
            
            Vector3 rotation = transform.localRotation.eulerAngles;
            // Adds speed times frame time to the Y Euler angle; e.g. speed 30 turns the object 30
            // degrees per second.
            rotation.y += _rotationSpeed * Time.deltaTime;
            CachedTransform.localRotation = Quaternion.Euler(rotation);
        }

        private bool ShouldRotate
        {
            get { return _delay <= 0f; }
        }
    }
}
