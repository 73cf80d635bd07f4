/*
 * Tutorial variant of the rotation handler. It reports priority 1 and raises OnRotationEndedEvent
 * whenever it handles a two-finger drag end, which the base does while the component is enabled.
 */
using Scripts.Input;
using System;

namespace Scripts.MindMap.Input
{
    public class TutorialTwoFingerMindMapRotation : TwoFingerMindMapRotation
    {
        public event Action OnRotationEndedEvent;

        public override int TwoFingerDragHandlingPriority => 1;

        public override bool HandleTwoFingerDragEnd(TwoFingerDragEventData eventData)
        {
            bool handled = base.HandleTwoFingerDragEnd(eventData);
            if (handled)
                OnRotationEndedEvent?.Invoke();
            return handled;
        }
    }
}
