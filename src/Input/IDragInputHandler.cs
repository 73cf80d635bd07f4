namespace Scripts.Input
{
    /// <summary>
    /// Lower priority values are asked first; returning true consumes the event. A cancel reaches
    /// every handler.
    /// </summary>
    public interface IDragInputHandler
    {
        int DragHandlingPriority { get; }

        bool HandleDrag(DragEventData eventData);
        bool HandleDragEnded(DragEventData eventData);
        void HandleInputCanceled();
    }
}
