namespace Scripts.Input
{
    /// <summary>
    /// Lower priority values are asked first; returning true consumes the event. A cancel reaches
    /// every handler.
    /// </summary>
    public interface ITwoFingerDragInputHandler
    {
        int TwoFingerDragHandlingPriority { get; }

        bool HandleTwoFingerDrag(TwoFingerDragEventData eventData);
        bool HandleTwoFingerDragEnd(TwoFingerDragEventData eventData);
        void HandleInputCanceled();
    }
}
