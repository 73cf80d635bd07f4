using UnityEngine;

namespace Scripts.Utils
{
    public static class TransformUtils
    {
        /// <summary>
        /// True when the transform is the root itself or one of its descendants.
        /// </summary>
        public static bool IsInsideTransformHierarchy(Transform transform, Transform root)
        {
            while (transform != null)
            {
                if (transform == root)
                {
                    return true;
                }

                transform = transform.parent;
            }

            return false;
        }

        /// <summary>
        /// Turns the transform in place by Euler angles taken about the axes of relativeTo, e.g.
        /// x degrees about the camera's right axis, and returns the new world rotation.
        /// </summary>
        public static Quaternion RotateSelfRelativeTo(this Transform transform, Transform relativeTo, Vector3 eulerIncrement)
        {
            Quaternion relativeRotation = relativeTo.rotation;
            Quaternion worldIncrement = relativeRotation * Quaternion.Euler(eulerIncrement) * Quaternion.Inverse(relativeRotation);
            transform.rotation = worldIncrement * transform.rotation;
            return transform.rotation;
        }
    }
}
