/*
 * Lists the features treated as premium, with None as the default value 0.
 */
namespace Scripts.MindMap.Data
{
    public enum PremiumFeatureType
    {
        None,
        CustomBackground,
        CustomNodeColoring,
        FreeNodePositioning,
        ImageNodes,
        JumpToNode,
        MultipleLinks,
        MultipleRoots,
        ScreenCapture,
        TagFiltering,
        TextOrder
    }
}
