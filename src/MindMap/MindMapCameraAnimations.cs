/*
 * Plays one camera animation at a time on this component's transform, using the MindMapCamera's
 * transform for view direction and position. A coroutine ticks the playing animation each frame
 * until it finishes; starting another animation stops the coroutine and interrupts the old one.
 * The animation objects are reused: helpers set their fields and force-play them, and each play
 * resets their flags and clears their event subscribers. Translate and Move stop an interruptible
 * animation, and their change is dropped while an uninterruptible one is still playing.
 */
using System;
using System.Collections;
using Scripts.ARCoreExtensions;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.Serialization;

namespace Scripts.MindMap
{
    [RequireComponent(typeof(MindMapCamera))]
    public class MindMapCameraAnimations : CachedBehaviour
    {
        public event Action OnAnimationFinishedEvent;
        
        public event Action OnAnimationInterruptedEvent;
        
        public event Action OnAnimationTickEvent;

        public CameraAnimation PlayingAnimation { get; private set; }
        
        /// <summary>
        /// True when nothing is playing, when the playing animation allows it, or when the
        /// coroutine handle has been cleared.
        /// </summary>
        public bool CanBeInterrupted => PlayingAnimation == null || PlayingAnimation.CanBeInterrupted || _animationCoroutine == null;
        
        public bool IsPlaying => PlayingAnimation != null && PlayingAnimation.IsPlaying;
        
        /// <summary>
        /// Lerp factor that FocusOnNode and Focus give to the move animation.
        /// </summary>
        [SerializeField] private float _focusLerpFactor;
        
        private Coroutine _animationCoroutine;
        
        private readonly LockCameraInPositionAnimation _lockCameraInPositionAnimation = new LockCameraInPositionAnimation();

        private readonly LockOnTargetAnimation _lockOnTargetAnimation = new LockOnTargetAnimation();
        
        private readonly FocusOnTargetAnimation _focusOnTargetAnimation = new FocusOnTargetAnimation();

        private readonly MoveToPositionAnimation _moveToPositionAnimation = new MoveToPositionAnimation();

        private MindMapCamera _camera;

        protected void Awake()
        {
            _camera = GetComponent<MindMapCamera>();
        }

        public bool PlayAnimation(CameraAnimation cameraAnimation, bool force = false)
        {
            // Without force, an uninterruptible animation keeps playing and this returns false.
            // With force, it is always replaced.
            if (!CanBeInterrupted && !force)
                return false;

            StopCurrentAnimation();
            StartPlayingAnimation(cameraAnimation);
            return true;
        }

        private void StartPlayingAnimation(CameraAnimation cameraAnimation)
        {
            PlayingAnimation = cameraAnimation;
            // Reset runs before IsPlaying is set because Reset clears IsPlaying. Reset also drops
            // the animation's subscribers, so callers must subscribe after the play call, which
            // FocusOnTarget's return value makes possible.
            PlayingAnimation.Reset();
            PlayingAnimation.IsPlaying = true;
            _animationCoroutine = StartCoroutine(PlayCameraAnimation());
        }

        private IEnumerator PlayCameraAnimation()
        {
            // The first tick happens on the next frame, not during the call that started the
            // animation.
            yield return null;
            while (!PlayingAnimation.IsFinished)
            {
                PlayingAnimation.Tick(CachedTransform, _camera.CachedTransform);
                OnAnimationTickEvent?.Invoke();
                yield return null;
            }

            PlayingAnimation.IsPlaying = false;
            // Captured before the finished event. If a handler starts another animation, that
            // replaces the handle and PlayingAnimation, and the check below then leaves the new
            // animation in place instead of clearing it.
            Coroutine runningCoroutine = _animationCoroutine;
            if (PlayingAnimation.IsFinished)
            {
                OnAnimationFinishedEvent?.Invoke();
            }
            if (_animationCoroutine == runningCoroutine)
                PlayingAnimation = null;
        }

        private void StopCurrentAnimation()
        {
            if (_animationCoroutine != null)
            {
                StopCoroutine(_animationCoroutine);
                _animationCoroutine = null;
            }
            if (PlayingAnimation != null)
            {
                PlayingAnimation.IsPlaying = false;
                // A finished animation is not interrupted, so stopping it raises no interrupted
                // event.
                if (!PlayingAnimation.IsFinished)
                {
                    PlayingAnimation.Interrupt();    
                }
                
                if (PlayingAnimation.IsInterrupted)
                {
                    OnAnimationInterruptedEvent?.Invoke();
                }
                PlayingAnimation = null;
            }
        }

        public void FocusOnNode(Vector3 worldPosition)
        {
            // Moves the camera by the offset from the view center to the point. For example,
            // camera at (0, 0, 0), view center (2, 0, 5) and node at (3, 0, 5) give (1, 0, 0).
            Vector3 focusPosition = worldPosition - _camera.WorldViewCenter + _camera.CachedTransform.position;
            _moveToPositionAnimation.MoveToPosition = focusPosition;
            _moveToPositionAnimation.LerpFactor = _focusLerpFactor;
            PlayAnimation(_moveToPositionAnimation, true);
        }
        
        public void Focus(Vector3 worldPosition, float distance)
        {
            // The target is distance units back along the camera's forward axis from the point.
            Vector3 focusPosition = worldPosition - _camera.CachedTransform.forward * distance;
            _moveToPositionAnimation.MoveToPosition = focusPosition;
            _moveToPositionAnimation.LerpFactor = _focusLerpFactor;
            PlayAnimation(_moveToPositionAnimation, true);
        }

        public void MoveToAnimated(Vector3 worldPosition, float lerpFactor)
        {
            _moveToPositionAnimation.MoveToPosition = worldPosition;
            _moveToPositionAnimation.LerpFactor = lerpFactor;
            PlayAnimation(_moveToPositionAnimation, true);
        }

        public CameraAnimation FocusOnTarget(Transform target, float distance, float lerpFactor)
        {
            _focusOnTargetAnimation.FocusTarget = target;
            _focusOnTargetAnimation.DistanceToTarget = distance;
            _focusOnTargetAnimation.LerpFactor = lerpFactor;
            PlayAnimation(_focusOnTargetAnimation, true);
            return _focusOnTargetAnimation;
        }
        
        /// <summary>
        /// Sets the rotation directly; a playing animation is not stopped.
        /// </summary>
        public void SetRotationIgnoringAnimations(Quaternion rotation)
        {
            CachedTransform.rotation = rotation;
        }
        
        public void TranslateIgnoringAnimations(Vector3 translation)
        {
            CachedTransform.position += translation;
        }
        
        public void Translate(Vector3 translation)
        {
            if (CanBeInterrupted)
            {
                StopCurrentAnimation();
            }

            // If an uninterruptible animation is still running, the translation is dropped.
            if(!IsPlaying)
                CachedTransform.position += translation;
        }

        public void Move(Vector3 worldPosition)
        {
            if (CanBeInterrupted)
            {
                StopCurrentAnimation();
            }
            if(!IsPlaying)
                CachedTransform.position = worldPosition;
        }

        public void StopCameraAnimations()
        {
            if (IsPlaying)
                StopCurrentAnimation();
        }

        public bool LockCameraInPosition(Vector3 position)
        {
            _lockCameraInPositionAnimation.LockPosition = position;
            // Always true here, since a forced play replaces any animation.
            return PlayAnimation(_lockCameraInPositionAnimation, true);
        }

        public void LockCameraOnTarget(Transform target, float distance, float lerpFactor)
        {
            _lockOnTargetAnimation.LockTarget = target;
            _lockOnTargetAnimation.DistanceToTarget = distance;
            _lockOnTargetAnimation.LerpFactor = lerpFactor;
            PlayAnimation(_lockOnTargetAnimation, true);
        }
    }
}
