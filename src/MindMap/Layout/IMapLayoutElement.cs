namespace Scripts.MindMap.Layout
{
    /// <summary>
    /// A scene object that stands for a layout node.
    /// </summary>
    public interface IMapLayoutElement
    {
        LayoutNode Node { get; }
    }
}
