/*
 * Names the icons the UI can look up, one member for each icon.
 */
namespace Scripts.UI
{
    /// <summary>
    /// Key of an icon in UIConfig.
    /// </summary>
    public enum IconId
    {
        /// <summary>
        /// Members carry no explicit values, so each one equals its position counted from zero;
        /// adding one in the middle renumbers every later member, which matters wherever these
        /// numbers are stored.
        /// </summary>
        AddChildNode,
        AddCustomBackground,
        CameraCanvas,
        Cast,
        CloudySkybox,
        CopyNode,
        CosmicSkybox,
        CreateRootNode,
        Cut,
        DeleteLinkToNode,
        DeleteNode,
        EditNodeText,
        FileMenu,
        Find,
        FoldNode,
        Folder,
        Help,
        ImageNode,
        JsonFile,
        LessFeatures,
        LinkToNode,
        MoreFeatures,
        MotionTrackingOff,
        MotionTrackingOn,
        NodeActionMenuHyperlink,
        NodeRadialMenuHyperlink,
        Paste,
        PremiumFeatureUnlocked,
        PremiumFeatures,
        PrivateData,
        Redo,
        SelectNodeColor,
        Share2,
        StarsSkybox,
        StickToCamera,
        Undo,
        UnfoldNode,
        UnidirectionalArrow
    }
}
