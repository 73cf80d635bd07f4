/*
 * Undoable command that adds a one-way arrow from one node to another. It snapshots the from node
 * before linking, and again after linking in Do. Undo deletes the link and restores the first
 * snapshot; Redo restores the second.
 */
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
    public class AddUnidirectionalArrowCommand : MindMapCommand
    {
        private readonly MindMapLayoutManager _layoutManager;
        private readonly LayoutNode _fromNodeBeforeState;
        private readonly LayoutNode _toNode;
        private LayoutNode _fromNodeAfterState;

        public AddUnidirectionalArrowCommand(LayoutNode from, LayoutNode to)
        {
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _fromNodeBeforeState = from.Clone();
            _toNode = to;
        }

        public override void Do()
        {
            LayoutNode fromAddressedNode = _layoutManager.GetNode(_fromNodeBeforeState.ID);
            // The target is the reference given to the constructor; only the from node is looked
            // up by ID here.
            _layoutManager.LinkNodesWithUnidirectionalArrow(fromAddressedNode, _toNode);
            _fromNodeAfterState = fromAddressedNode.Clone();
        }

        public override void Undo()
        {
            // Both ends are looked up by ID so Undo acts on the instances currently in the layout.
            LayoutNode fromAddressedNode = _layoutManager.GetNode(_fromNodeBeforeState.ID);
            LayoutNode toAddressedNode = _layoutManager.GetNode(_toNode.ID);
            _layoutManager.DeleteArrowLink(fromAddressedNode, toAddressedNode);
            _layoutManager.RecoverNodeState(_fromNodeBeforeState);
        }

        public override void Redo()
        {
            _layoutManager.RecoverNodeState(_fromNodeAfterState);
        }
    }
}
