/*
 * Action menu for image nodes. On each call it turns about halfway toward the camera's facing, by
 * looking along the sum of its forward and the camera's forward.
 */
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class NodeImageActionMenu : NodeActionMenu
    {
        public override void FaceCamera(Transform cameraTransform)
        {
            Vector3 normalSum = CachedTransform.forward + cameraTransform.forward;
            Quaternion rot = Quaternion.LookRotation(normalSum);
            CachedTransform.rotation = rot;
        }
    }
}
