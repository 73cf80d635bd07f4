/*
 * User actions, one per feature; values are implicit from 0 in declaration order, so inserting a
 * member renumbers every later one.
 */
namespace Scripts.Utils
{
#pragma warning disable
    public enum UserAction
    {
        ShareMindMapActivated,
        ImportMindMapActivated,
        CastMindMapActivated,
        FindNodesActivated,
        CopyPasteUsed,
        MoveNodeActivated,
        ArrowsActivated,
        CustomNodeColorActivated,
        ImageNodesActivated,
        MotionTrackingToggleUsed,
        VRCanvasActivated
    }
#pragma warning restore
}
