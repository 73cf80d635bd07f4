/*
 * Carries the scroll amount of one scroll event to the scroll handlers.
 */
using UnityEngine;

namespace Scripts.Input
{
    public class ScrollEventData
    {
        public Vector2 scrollDelta;
    }
}
