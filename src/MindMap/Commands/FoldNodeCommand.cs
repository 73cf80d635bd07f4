/*
 * Undoable fold of a node, kept as an ID so each step acts on the node the layout manager
 * currently holds. Do and Redo fold it, and Undo unfolds it.
 */
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
    public class FoldNodeCommand : MindMapCommand
    {
        private readonly MindMapLayoutManager _layoutManager;
        private readonly string _targetId;

        public FoldNodeCommand(LayoutNode target)
        {
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            // A non-root leaf folds its parent instead: picking leaf C under B folds B. A root, or
            // a node with children, folds itself.
            _targetId = !target.HasChildren && !target.IsRoot
                ? _targetId = target.Parent.ID
                : _targetId = target.ID;
        }

        public override void Do()
        {
            Redo();
        }

        public override void Undo()
        {
            LayoutNode targetNode = _layoutManager.GetNode(_targetId);
            _layoutManager.UnfoldNode(targetNode);
        }

        public override void Redo()
        {
            LayoutNode targetNode = _layoutManager.GetNode(_targetId);
            _layoutManager.FoldNode(targetNode);
        }
    }
}
