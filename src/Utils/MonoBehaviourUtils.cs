/*
 * Reference comparisons for Unity objects that bypass UnityEngine.Object's overloaded ==, so a
 * destroyed object that has not been collected still counts as not null here.
 */
using UnityEngine;

namespace Scripts.Utils
{
    public static class MonoBehaviourUtils
    {
        public static bool IsNull(this Object obj)
        {
            return ReferenceEquals(obj, null);
        }

        public static bool NotNull(this Object obj)
        {
            return !ReferenceEquals(obj, null);
        }

        public static bool RefEquals(this Object obj, Object target)
        {
            return ReferenceEquals(obj, target);
        }
    }
}
