namespace Scripts.UI.Components
{
    /// <summary>
    /// Invalid is reported for a drag with no dominant axis.
    /// </summary>
    public enum SwipeDirection
    {
        Left,
        Right,
        Up,
        Down,
        Invalid
    }
}
