/*
 * Exposes cached references to a behaviour's transform, rect transform and animator.
 */
using UnityEngine;

namespace Scripts.Utils
{
#pragma warning disable
    public interface ICachedBehaviour
    {
        Transform CachedTransform { get; }
        RectTransform CachedRectTransform { get; }
        Animator CachedAnimator { get; }
    }
#pragma warning restore
}
