/*
 * Plain record holding a tree's root node and id with its visible-node count and visibility flag.
 */
namespace Scripts.MindMap.Layout
{
    public class VisibleTreeData
    {
        public string RootNodeId;
        public int VisibleNodesCount;
        public bool IsVisible;
        public LayoutNode Root;
    }
}
