namespace Scripts.Input
{
    /// <summary>
    /// Lower priority values are asked first; returning true consumes the event.
    /// </summary>
    public interface IPressInputHandler
    {
        int PressHandlingPriority { get; }

        bool HandlePress(PressEventData eventData);
        bool HandleUnpress(PressEventData eventData);
    }
}
