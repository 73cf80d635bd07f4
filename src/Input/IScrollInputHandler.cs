namespace Scripts.Input
{
    /// <summary>
    /// Lower priority values are asked first; returning true consumes the event.
    /// </summary>
    public interface IScrollInputHandler
    {
        int ScrollHandlingPriority { get; }

        bool HandleScroll(ScrollEventData eventData);
    }
}
