/*
 * Keeps easing the rig toward a point DistanceToTarget back along the camera's forward axis from
 * LockTarget. It never calls Finish and never allows interruption, so it follows the target until
 * a forced play replaces it or it is stopped.
 */
using UnityEngine;

namespace Scripts.MindMap
{
    public class LockOnTargetAnimation : CameraAnimation
    {
        public Transform LockTarget;
        public float DistanceToTarget;
        public float LerpFactor;
        
        public override bool CanBeInterrupted => false;

        public override void Tick(Transform animationsTransform, Transform cameraTransform)
        {
            Vector3 target = LockTarget.position - (cameraTransform.forward * DistanceToTarget);
            animationsTransform.position = Vector3.Lerp(animationsTransform.position, target, LerpFactor * Time.deltaTime);
        }
    }
}
