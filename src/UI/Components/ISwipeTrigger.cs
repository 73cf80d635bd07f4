/*
 * Raises one event for each detected swipe, with its direction.
 */
using System;

namespace Scripts.UI.Components
{
    public interface ISwipeTrigger
    {
        event Action<SwipeDirection> OnSwipeAction;
    }
}
