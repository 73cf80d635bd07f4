/*
 * Undoable removal of the arrow between two nodes. The from node is snapshotted at construction.
 * Do and Redo both delete the link between the nodes found by ID, and Undo brings the arrow back
 * by restoring that snapshot.
 */
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
    public class DeleteArrowCommand : MindMapCommand
    {
        private readonly MindMapLayoutManager _layoutManager;
        private readonly LayoutNode _fromNodeBeforeState;
        private readonly LayoutNode _toNode;

        public DeleteArrowCommand(LayoutNode from, LayoutNode to)
        {
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _fromNodeBeforeState = from.Clone();
            _toNode = to;
        }

        public override void Do()
        {
            Redo();
        }

        public override void Undo()
        {
            _layoutManager.RecoverNodeState(_fromNodeBeforeState);
        }

        public override void Redo()
        {
            LayoutNode fromAddressedNode = _layoutManager.GetNode(_fromNodeBeforeState.ID);
            LayoutNode toAddressedNode = _layoutManager.GetNode(_toNode.ID);
            _layoutManager.DeleteArrowLink(fromAddressedNode, toAddressedNode);
        }
    }
}
