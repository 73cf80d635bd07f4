namespace Scripts.MindMap.Data
{
    /// <summary>
    /// The number of a value is written into saved files, so new values go at the end.
    /// </summary>
    public enum FileFormat
    {
        None,
        Unrecognized,
        MindMapAR,
        MindMapARExtended,
        FreeMind,
        Outline
    }
}
