/*
 * Undoable command that links two nodes with a bidirectional arrow. The from node is snapshotted
 * before linking, at construction, and again after linking, in Do. Undo removes the link and
 * restores the first snapshot. Redo restores the second snapshot instead of linking again, so Do
 * must run before Redo.
 */
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
    public class AddBidirectionalArrowCommand : MindMapCommand
    {
        private readonly MindMapLayoutManager _layoutManager;
        private readonly LayoutNode _fromNodeBeforeState;
        private readonly LayoutNode _toNode;
        private LayoutNode _fromNodeAfterState;

        public AddBidirectionalArrowCommand(LayoutNode from, LayoutNode to)
        {
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _fromNodeBeforeState = from.Clone();
            _toNode = to;
        }

        public override void Do()
        {
            // Looks up the node by ID so the link goes onto the instance the layout manager
            // currently holds, not the reference passed to the constructor.
            var fromAddressedNode = _layoutManager.GetNode(_fromNodeBeforeState.ID);
            _layoutManager.LinkNodesWithBidirectionalArrow(fromAddressedNode, _toNode);
            _fromNodeAfterState = fromAddressedNode.Clone();
        }

        public override void Undo()
        {
            LayoutNode fromAddressedNode = _layoutManager.GetNode(_fromNodeBeforeState.ID);
            LayoutNode toAddressedNode = _layoutManager.GetNode(_toNode.ID);
            _layoutManager.DeleteArrowLink(fromAddressedNode, toAddressedNode);
            // Restoring the snapshot after deleting the link returns the from node to its pre-link
            // state.
            _layoutManager.RecoverNodeState(_fromNodeBeforeState);
        }

        public override void Redo()
        {
            _layoutManager.RecoverNodeState(_fromNodeAfterState);
        }
    }
}
