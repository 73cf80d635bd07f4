/*
 * Turns an image node's label toward the sum of its own forward vector and the camera's, then
 * scales it by its squared distance from the camera.
 */
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class ImageNodeLabel: NodeLabel
    {
        public override void AdjustToCamera(Transform cameraTransform)
        {
            var labelTr = CachedTransform;
            var direction = labelTr.forward + cameraTransform.forward;
            var newRotation = Quaternion.LookRotation(direction);

            labelTr.rotation = newRotation;
            ScaleLabelBasedOnDistanceToCamera((labelTr.position - cameraTransform.position).sqrMagnitude);
        }
    }
}
