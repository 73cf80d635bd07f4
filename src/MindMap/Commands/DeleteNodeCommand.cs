/*
 * Undoable deletion of a node. The node is snapshotted at construction, and so is its parent
 * unless the node is a root. Do and Redo delete the node found by ID. Undo adds a root back as a
 * new root at its old local layout position; for any other node it restores the parent snapshot.
 */
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
    public class DeleteNodeCommand : MindMapCommand
    {
        private readonly MindMapLayoutManager _layoutManager;
        private readonly LayoutNode _targetNode;
        private readonly LayoutNode _parentBeforeDelete;

        public DeleteNodeCommand(LayoutNode node)
        {
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _targetNode = node.Clone();
            // A root has no parent, so _parentBeforeDelete stays null for it and Undo takes the
            // root branch instead.
            if (!_targetNode.IsRoot)
            {
                _parentBeforeDelete = _targetNode.Parent.Clone();
            }
        }
        public override void Do()
        {
            Redo();
        }

        public override void Undo()
        {
            if (_targetNode.IsRoot)
            {
                _layoutManager.AddNewRootNode(_targetNode.LocalLayoutPosition, _targetNode.Clone(), -1);
            }
            else
            {
                _layoutManager.RecoverNodeState(_parentBeforeDelete);
            }
            _layoutManager.UpdateLayout();
        }

        public override void Redo()
        {
            LayoutNode newAddressedNode = _layoutManager.GetNode(_targetNode.ID);
            _layoutManager.DeleteNode(newAddressedNode);
            _layoutManager.UpdateLayout();
        }
    }
}
