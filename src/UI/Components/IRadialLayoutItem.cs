namespace Scripts.UI.Components
{
    /// <summary>
    /// Told by RadialLayout where it has placed the item.
    /// </summary>
    public interface IRadialLayoutItem
    {
        void OnLocalRectPositionUpdatedByCircleLayout(RadialLayoutPositioningData data);
    }
}
