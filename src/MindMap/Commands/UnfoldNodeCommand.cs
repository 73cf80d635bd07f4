/*
 * Unfolds a node as an undoable command. Only the node's ID is kept, so each step fetches the
 * current node: Redo, which Do also uses, unfolds it, and Undo folds it again.
 */
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
    public class UnfoldNodeCommand : MindMapCommand
    {
        private readonly MindMapLayoutManager _layoutManager;
        private readonly string _targetId;

        public UnfoldNodeCommand(LayoutNode target)
        {
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _targetId = target.ID;
        }
        public override void Do()
        {
            Redo();
        }

        public override void Undo()
        {
            var node = _layoutManager.GetNode(_targetId);
            _layoutManager.FoldNode(node);
        }

        public override void Redo()
        {
            var node = _layoutManager.GetNode(_targetId);
            _layoutManager.UnfoldNode(node);
        }
    }
}
