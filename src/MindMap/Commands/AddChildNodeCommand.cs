/*
 * Undoable command that adds a copy of a child node under a parent. Do unfolds a folded parent,
 * inserts the copy, lays out, builds visuals and then replaces _parent with a snapshot of the
 * parent that includes the new child. Undo deletes the child and folds the parent again if it
 * started folded. Redo restores the snapshot.
 */
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
    public class AddChildNodeCommand : MindMapCommand
    {
        private readonly MindMapLayoutManager _layoutManager;
        private LayoutNode _parent;
        private readonly LayoutNode _child;
        /// <summary>
        /// Fold state at construction, so Undo folds the parent back only if it was folded before.
        /// </summary>
        private readonly bool _isParentFolded;

        public AddChildNodeCommand(LayoutNode parent, LayoutNode child)
        {
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _parent = parent;
            _child = child;
            _isParentFolded = parent.IsFolded;
        }

        public override void Do()
        {
            if (_isParentFolded)
            {
                _layoutManager.UnfoldNode(_parent);
            }

            LayoutNode addedChild = _layoutManager.AddChildTo(_parent, _child.Clone());
            // The layout is updated before visuals are created for the new child.
            _layoutManager.UpdateLayout();
            _layoutManager.CreateLayoutVisuals(addedChild);
            _layoutManager.ApplyNewNodeEffectRecursively(addedChild);
            // From here on, _parent holds the after-state: Undo uses it for the ID, and Redo
            // restores it.
            _parent = _parent.Clone();
        }

        public override void Undo()
        {
            LayoutNode child = _layoutManager.GetNode(_child.ID);
            _layoutManager.DeleteNode(child);
            if (_isParentFolded)
            {
                LayoutNode addedToNode = _layoutManager.GetNode(_parent.ID);
                _layoutManager.FoldNode(addedToNode);
            }
            _layoutManager.UpdateLayout();
        }

        public override void Redo()
        {
            _layoutManager.RecoverNodeState(_parent);
            _layoutManager.UpdateLayout();
        }
    }
}
