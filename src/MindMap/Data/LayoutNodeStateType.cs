namespace Scripts.MindMap.Data
{
    /// <summary>
    /// Temporary display states a node can be in; NodeStatesManager keeps them per node.
    /// </summary>
    public enum LayoutNodeStateType
    {
        IngoreFolding,
        Cut,
        FilteredOut,
        FindTarget,
        Focused,
        Linking,
        New,
        Selected
    }
}
