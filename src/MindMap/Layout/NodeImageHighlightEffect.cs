/*
 * Highlight effect for image nodes. Instead of pointing away from the camera's position, it blends
 * toward the camera's facing by looking along the sum of both forward vectors.
 */
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class NodeImageHighlightEffect : NodeHighlightEffect
    {
        public override void FaceCamera(Transform cameraTransform)
        {
            Vector3 normalSum = CachedTransform.forward + cameraTransform.forward;
            Quaternion rot = Quaternion.LookRotation(normalSum);
            CachedTransform.rotation = rot;
        }
    }
}
