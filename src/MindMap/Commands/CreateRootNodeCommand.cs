/*
 * Undoable command that adds a new root node from a copy taken at construction. Do adds that copy,
 * applies the new-node effect and updates the layout. Undo deletes the root found by its ID. Redo
 * adds a fresh clone of the stored copy, without the new-node effect.
 */
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
    public class CreateRootNodeCommand:MindMapCommand
    {
        private readonly MindMapLayoutManager _layoutManager;
        private readonly RootLayoutNode _newRoot;

        public CreateRootNodeCommand(RootLayoutNode node)
        {
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            // If the clone is not a RootLayoutNode, the as cast yields null.
            _newRoot = node.Clone() as RootLayoutNode;
        }

        public override void Do()
        {
            RootLayoutNode addedRoot = _layoutManager.AddNewRootNode(_newRoot);
            _layoutManager.ApplyNewNodeEffectRecursively(addedRoot);
            _layoutManager.UpdateLayout();
        }

        public override void Undo()
        {
            LayoutNode node = _layoutManager.GetNode(_newRoot.ID);
            _layoutManager.DeleteNode(node);
            _layoutManager.UpdateLayout();
        }

        public override void Redo()
        {
            _layoutManager.AddNewRootNode(_newRoot.Clone() as RootLayoutNode);
            _layoutManager.UpdateLayout();
        }
    }
}
