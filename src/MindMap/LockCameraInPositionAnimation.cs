/*
 * Pins the rig to LockPosition on every tick. It never finishes and never allows interruption, so
 * it runs until a forced play replaces it or it is stopped.
 */
using UnityEngine;

namespace Scripts.MindMap
{
    public class LockCameraInPositionAnimation : CameraAnimation
    {
        public Vector3 LockPosition;

        public override bool CanBeInterrupted => false;
        
        public override void Tick(Transform animationsTransform, Transform cameraTransform)
        {
            animationsTransform.position = LockPosition;
        }
    }
}
