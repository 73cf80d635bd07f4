/*
 * Eases the rig toward a point DistanceToTarget back along the camera's forward axis from
 * FocusTarget. The point is recomputed every tick, so a moving target is followed. The animation
 * can be interrupted once the rig is close and finishes when it is very close.
 */
using UnityEngine;

namespace Scripts.MindMap
{
    public class FocusOnTargetAnimation : CameraAnimation
    {
        /// <summary>
        /// Squared distance, so interruption is allowed within 0.5 units.
        /// </summary>
        private static float AnimationBreakDistanceSqr = 0.25f;
        
        public Transform FocusTarget;
        public float DistanceToTarget;
        public float LerpFactor;

        private bool _canBeInterrupted;
        
        public override bool CanBeInterrupted => _canBeInterrupted;
        
        public override void Tick(Transform animationsTransform, Transform cameraTransform)
        {
            // For example, a target at (0, 0, 10) with forward (0, 0, 1) and distance 5 gives (0,
            // 0, 5).
            Vector3 target = FocusTarget.position - (cameraTransform.forward * DistanceToTarget);
            float distanceSqr = (animationsTransform.position - target).sqrMagnitude;
            // With LerpFactor 5 at 0.02 s per frame, the rig covers 10% of the remaining gap each
            // frame. A product of 1 or more jumps straight to the target.
            animationsTransform.position = Vector3.Lerp(animationsTransform.position, target, LerpFactor * Time.deltaTime);
            // Measured before the step just taken, not after it.
            _canBeInterrupted = distanceSqr <= AnimationBreakDistanceSqr;

            distanceSqr = (animationsTransform.position - target).sqrMagnitude;
            // 0.01 squared means within 0.1 units of the target.
            if (distanceSqr <= 0.01f)
            {
                Finish();
            }
        }

        public override void Reset()
        {
            base.Reset();
            _canBeInterrupted = false;
        }
    }
}
