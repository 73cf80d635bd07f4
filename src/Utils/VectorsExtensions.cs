using UnityEngine;

namespace Scripts.Utils
{
    public static class VectorsExtensions
    {
        /// <summary>
        /// Component-wise product: (2, 3, 4) by (1, 0, -1) gives (2, 0, -4), which keeps or flips
        /// the axes a direction selects.
        /// </summary>
        public static Vector3 MultiplyAxis(this Vector3 value, Vector3 axis)
        {
            return new Vector3(value.x * axis.x, value.y * axis.y, value.z * axis.z);
        }

        public static Vector2 MultiplyAxis(this Vector2 value, Vector2 axis)
        {
            return new Vector2(value.x * axis.x, value.y * axis.y);
        }

        public static Vector3 Abs(this Vector3 value)
        {
            return new Vector3(Mathf.Abs(value.x), Mathf.Abs(value.y), Mathf.Abs(value.z));
        }
    }
}
