/*
 * Undoable edit of a node that keeps clones of the state before and after the edit, both taken at
 * construction. Do and Redo apply the new state, and Undo applies the old one, through
 * RecoverNodeState. Nothing is applied until Do runs.
 */
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
    public class EditNodeCommand : MindMapCommand
    {
        private readonly MindMapLayoutManager _layoutManager;
        private readonly LayoutNode _oldNodeState;
        private readonly LayoutNode _newNodeState;

        public EditNodeCommand(LayoutNode node, LayoutNode newNode)
        {
            _oldNodeState = node.Clone();
            _newNodeState = newNode.Clone();
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
        }

        public override void Do()
        {
            Redo();
        }

        public override void Undo()
        {
            _layoutManager.RecoverNodeState(_oldNodeState);
        }

        public override void Redo()
        {
            _layoutManager.RecoverNodeState(_newNodeState);
        }
    }
}
