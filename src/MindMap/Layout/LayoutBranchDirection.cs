namespace Scripts.MindMap.Layout
{
    /// <summary>
    /// Key of the branch settings; the default value is the direction used for nodes with no
    /// known position.
    /// </summary>
    public enum LayoutBranchDirection
    {
        Right = 0,
        Left = 1
    }
}
