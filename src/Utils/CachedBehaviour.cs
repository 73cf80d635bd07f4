/*
 * Base MonoBehaviour that looks up its Transform, RectTransform and Animator on first access and
 * keeps the results in private fields for later calls.
 */
using UnityEngine;

namespace Scripts.Utils
{
    public class CachedBehaviour : MonoBehaviour, ICachedBehaviour
    {
        private Transform _cachedTransform;
        private RectTransform _cachedRectTransform;
        private Animator _cachedAnimator;

        public Transform CachedTransform
        {
            get
            {
                // The lookup is repeated whenever MonoBehaviourUtils.IsNull reports the cached
                // field as null.
                if (MonoBehaviourUtils.IsNull(_cachedTransform))
                {
                    _cachedTransform = transform;
                }

                return _cachedTransform;
            }
        }

        public RectTransform CachedRectTransform
        {
            get
            {
                // GetComponent returns null when the component is missing, so on an object without
                // it every access repeats the lookup.
                if (MonoBehaviourUtils.IsNull(_cachedRectTransform))
                {
                    _cachedRectTransform = GetComponent<RectTransform>();
                }

                return _cachedRectTransform;
            }
        }

        public Animator CachedAnimator
        {
            get
            {
                if (MonoBehaviourUtils.IsNull(_cachedAnimator))
                {
                    _cachedAnimator = GetComponent<Animator>();
                }

                return _cachedAnimator;
            }
        }
    }
}
