/*
 * Moves the mind map camera along its forward axis with the scroll wheel. Scroll events add to a
 * pending translation. A coroutine spends it frame by frame, moving the camera by a fraction of it
 * and shrinking the rest, until its length drops to about 0.1 or the camera animations can no
 * longer be interrupted.
 */
using Scripts.Input;
using Scripts.Utils;
using System.Collections;
using UnityEngine;

namespace Scripts.MindMap.Input
{
    public class CameraScroll : MonoBehaviour, IScrollInputHandler
    {
        private InputManager inputManager;
        private Coroutine movingCoroutine;
        private Camera targetCamera;
        private Transform cameraTransform;
        private Vector3 translation;

        public float scrollToPoint = 10f;

        #region Camera position interpolation

        [Tooltip("Position interpolation between current position and end position per second.")]
        public float interpolationValue = .5f;
        private MindMapCameraAnimations _cameraAnimations;

        #endregion Camera position interpolation

        protected void Start()
        {
            inputManager = ServiceLocator.Resolve<InputManager>();
            inputManager.SubscribeToScroll(this);
            SceneComponents sceneComponents = ServiceLocator.Resolve<SceneComponents>();
            targetCamera = sceneComponents.mindMapCamera;
            cameraTransform = targetCamera.transform;
            _cameraAnimations = ServiceLocator.Resolve<MindMapCameraAnimations>();
        }

        protected void OnDestroy()
        {
            if (inputManager != null)
                inputManager.UnsubscribeFromScroll(this);
        }

        protected void OnDisable()
        {
            if (movingCoroutine != null)
            {
                StopCoroutine(movingCoroutine);
                movingCoroutine = null;
            }
        }

        private IEnumerator MovingCoroutine()
        {
            // StartCoroutine runs the body at once up to the first yield, and HandleScroll adds
            // the translation only after starting it. Waiting one frame here lets the loop see
            // that first scroll instead of a zero vector.
            yield return null;
            while (translation.sqrMagnitude > 0.01f && _cameraAnimations.CanBeInterrupted)
            {
                _cameraAnimations.Move(cameraTransform.position + translation * interpolationValue * Time.deltaTime);
                // With interpolationValue 0.5 and a 0.02 s frame, the camera moves 1% of the
                // translation and the rest is scaled by 0.99. Max keeps the factor from going
                // negative on very long frames.
                translation *= Mathf.Max(0, 1 - interpolationValue * Time.deltaTime);
                yield return null;
            }
            movingCoroutine = null;
        }

        public int ScrollHandlingPriority => 1;

        public bool HandleScroll(ScrollEventData eventData)
        {
            if (!gameObject.activeInHierarchy)
                return false;

            // While an uninterruptible camera animation plays, the scroll is consumed but has no
            // effect.
            if (!_cameraAnimations.CanBeInterrupted)
                return true;

            if (movingCoroutine == null)
            {
                translation = Vector3.zero;
                movingCoroutine = StartCoroutine(MovingCoroutine());
            }
            translation += cameraTransform.forward * eventData.scrollDelta.y * scrollToPoint;

            return true;
        }
    }
}
