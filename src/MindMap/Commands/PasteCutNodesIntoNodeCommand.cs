/*
 * Moves a cut node and its subtree under another node as an undoable command. The constructor
 * snapshots the cut node and its former parent. Do unfolds the target if it was folded, deletes
 * the node from its old place, pastes it into the target at the given index, then snapshots the
 * target. Undo removes the pasted node, restores the old parent or re-adds the node as a root, and
 * refolds the target. Redo removes it again and restores the saved target snapshot.
 */
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
	public class PasteCutNodesIntoNodeCommand : MindMapCommand
	{
		private readonly LayoutNode _cutNodeParentState;
        private readonly LayoutNode _cutNode;
        private LayoutNode _intoNodeState;
        private readonly MindMapLayoutManager _layoutManager;
        private readonly bool _isParentFolded;
        private readonly int _pasteIndex;

		public PasteCutNodesIntoNodeCommand( LayoutNode cutNode, LayoutNode intoNode, int index = -1 )
		{
            _pasteIndex = index;
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
			_cutNode = cutNode.Clone();
			_intoNodeState = intoNode;
			_isParentFolded = intoNode.IsFolded;

			// A root has no parent to snapshot, so Undo re-adds it as a root at its saved local
			// position instead.
			if( !_cutNode.IsRoot )
				_cutNodeParentState = _cutNode.Parent.Clone();
		}


		public override void Do()
		{
			if( _isParentFolded )
				_layoutManager.UnfoldNode( _intoNodeState );

			LayoutNode oldNode = _layoutManager.GetNode( _cutNode.ID );
			LayoutNode intoNode = _layoutManager.GetNode( _intoNodeState.ID );

			_layoutManager.DeleteNode( oldNode );
			LayoutNode newNode = _layoutManager.PasteIntoNode( oldNode, intoNode, _pasteIndex );
			_layoutManager.ApplyNewNodeEffectRecursively( newNode );

			// Taken after the paste so that Redo can restore the target with the moved node
			// already inside it.
			_intoNodeState = intoNode.Clone();
		}


		public override void Undo()
		{
			LayoutNode node = _layoutManager.GetNode( _cutNode.ID );
			_layoutManager.DeleteNode( node );

			if( _cutNode.IsRoot )
			{
				_layoutManager.AddNewRootNode( _cutNode.RealLocalPosition.Value, _cutNode.Clone(), -1 );
			}
			else
			{
				_layoutManager.RecoverNodeState( _cutNodeParentState );
			}

			if( _isParentFolded )
			{
				LayoutNode intoNode = _layoutManager.GetNode( _intoNodeState.ID );
				_layoutManager.FoldNode( intoNode );
			}

			_layoutManager.UpdateLayout();
		}


		public override void Redo()
		{
			LayoutNode node = _layoutManager.GetNode( _cutNode.ID );

			_layoutManager.DeleteNode( node );
			_layoutManager.RecoverNodeState( _intoNodeState );

			_layoutManager.UpdateLayout();
		}


	}
}
