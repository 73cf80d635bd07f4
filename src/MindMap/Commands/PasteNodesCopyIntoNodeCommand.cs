/*
 * Pastes a copy of a node's subtree into a target node as an undoable command. Do unfolds the
 * target if it was folded, pastes a fresh clone and then snapshots the target. Undo deletes the
 * pasted node by ID and refolds the target. Redo restores the snapshot.
 */
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
	public class PasteNodesCopyIntoNodeCommand : MindMapCommand
	{
		private readonly LayoutNode _node;
        private LayoutNode _target;
        private readonly MindMapLayoutManager _layoutManager;
        private readonly bool _isParentFolded;

		public PasteNodesCopyIntoNodeCommand(LayoutNode nodes, LayoutNode target )
		{
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
			_node = nodes.Clone();
			// Link targets are cleared on the stored copy, so pasted copies carry none of the
			// source's links.
			_node.LinkTargets.Clear();
			_target = target;
			_isParentFolded = target.IsFolded;
		}


		public override void Do()
		{
			if( _isParentFolded )
				_layoutManager.UnfoldNode( _target );

			// Each paste gets a new clone, so the stored copy itself is never handed to the layout
			// manager.
			var node = _layoutManager.PasteIntoNode( _node.Clone(), _target, -1 );
			_layoutManager.UpdateLayout();
			_layoutManager.ApplyNewNodeEffectRecursively( node );

			_target = _target.Clone();
		}


		public override void Undo()
		{
			var node = _layoutManager.GetNode( _node.ID );

			_layoutManager.DeleteNode( node );

			if( _isParentFolded )
			{
				LayoutNode target = _layoutManager.GetNode( _target.ID );
				_layoutManager.FoldNode( target );
			}

			_layoutManager.UpdateLayout();
		}


		public override void Redo()
		{
			_layoutManager.RecoverNodeState( _target );

			_layoutManager.UpdateLayout();
		}
	}
}
