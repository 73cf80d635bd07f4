/*
 * ScrollRect that can glide normalizedPosition to a target over a given time with a coroutine.
 * Only one animation runs at a time. A new MoveContentTo request cancels the running animation,
 * and so do user scrolling and the start of a potential drag, so input always takes over. A
 * near-zero duration jumps to the target straight away.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scripts.UI.Components
{
    public class AnimatedScrollRect : ScrollRect
    {
        private Coroutine _animationCoroutine;

        public override void OnScroll(PointerEventData data)
        {
            base.OnScroll (data);

			StopAnimationCoroutine ();
        }
		
		public override void OnInitializePotentialDrag(PointerEventData eventData)
		{
			base.OnInitializePotentialDrag (eventData);
			
			StopAnimationCoroutine ();
		}

        public void MoveContentTo(Vector2 normalizedPosition, float time)
        {
            // Clears the scroll velocity so inertia does not keep moving the content against the
            // animation.
            StopMovement ();
            StopAnimationCoroutine ();
            // Durations under 0.001 in magnitude jump straight to the target, which also avoids
            // dividing by a near-zero time in MoveTo.
            if (System.Math.Abs (time) < 0.001f)
            {
                this.normalizedPosition = normalizedPosition;
            }
            else
            {
                _animationCoroutine = StartCoroutine (MoveTo (normalizedPosition, time));
            }
        }

        /// <summary>
        /// Interpolates linearly from the starting position. For example, time 0.5 gives speed 2,
        /// which reaches the target in about 30 frames at 60 fps. The loop stops when the factor
        /// reaches 0.999 or the time runs out, then snaps to the exact target. A negative time
        /// skips the loop and snaps at once.
        /// </summary>
        IEnumerator MoveTo(Vector2 normalizedPosition, float time)
        {
            var speed = 1f / time;
            var initialPosition = this.normalizedPosition;
            var lerpFactor = 0f;
            while (time > 0 && lerpFactor < 0.999f)
            {
                lerpFactor = Mathf.Clamp01(lerpFactor + speed * Time.deltaTime);
                this.normalizedPosition = Vector2.Lerp (initialPosition, normalizedPosition, lerpFactor);
                time -= Time.deltaTime;
                yield return null;
            }
            this.normalizedPosition = normalizedPosition;
        }

        /// <summary>
        /// Clearing the field as well lets later calls tell that no animation is running.
        /// </summary>
        private void StopAnimationCoroutine()
        {
            if (_animationCoroutine != null)
            {
                StopCoroutine (_animationCoroutine);
                _animationCoroutine = null;
            }
        }
    }
}
