/*
 * Eases the rig toward MoveToPosition each tick, snapping onto it and finishing once within 0.01
 * units. It becomes interruptible once within 0.5 units after a step, or at any time while
 * IsInterruptible is set.
 */
using UnityEngine;

namespace Scripts.MindMap
{
    public class MoveToPositionAnimation : CameraAnimation
    {
        public Vector3 MoveToPosition;

        public float LerpFactor;

        private bool _canBeInterrupted;
        
        private static float AnimationBreakDistanceSqr = 0.25f;
        
        /// <summary>
        /// Not cleared by Reset, so a value set once stays in force for later plays of the same
        /// instance.
        /// </summary>
        public bool IsInterruptible { get; set; }

        public override bool CanBeInterrupted => IsInterruptible || _canBeInterrupted;

        public override void Reset()
        {
            base.Reset();
            _canBeInterrupted = false;
        }

        public override void Tick(Transform animationsTransform, Transform cameraTransform)
        {
            Vector3 cameraPos = animationsTransform.position;
            // Lerps from the rig's position and writes the rig position, so the camera-to-rig
            // offset does not shift the result.
            Vector3 position = Vector3.Lerp(cameraPos, MoveToPosition, LerpFactor * Time.deltaTime);
            // Without the snap the lerp would only keep approaching the point. For example,
            // LerpFactor 10 at 0.016 s per frame covers 16% of the gap each frame.
            if (Vector3.Distance(position, MoveToPosition) < 0.01f)
            {
                position = MoveToPosition;
                Finish();
            }
            animationsTransform.position = position;

            float distance = (position - MoveToPosition).sqrMagnitude;

            // Squared distance compared with 0.25, so within 0.5 units; after a snap it is 0.
            _canBeInterrupted = distance <= AnimationBreakDistanceSqr;
        }
    }
}
