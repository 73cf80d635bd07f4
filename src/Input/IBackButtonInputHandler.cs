namespace Scripts.Input
{
    /// <summary>
    /// Lower priority values are asked first; returning true consumes the click.
    /// </summary>
    public interface IBackButtonInputHandler
    {
        int BackButtonHandlingPriority { get; }

        bool HandleBackButtonClicked();
    }
}
