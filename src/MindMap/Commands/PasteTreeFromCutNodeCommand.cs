/*
 * Turns a cut node and its subtree into a root tree at a new world position as an undoable
 * command. The constructor snapshots the node, and also its parent or, for a node that is already
 * a root, its index among the roots. Do and Redo remove the node and add a clone as a root at the
 * new position and root index. Undo puts it back under the saved parent, or returns a former root
 * to its old position and index.
 */
using UnityEngine;
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
	public class PasteTreeFromCutNodeCommand : MindMapCommand
	{
		private readonly LayoutNode _cutNodeParentState;
		private readonly LayoutNode _cutNodeState;
        private readonly MindMapLayoutManager _layoutManager;
        private readonly Vector3 _newWorldPosition;
		private readonly Vector3 _oldWorldPosition;
        private readonly int _rootIndex;
        private readonly int _oldRootIndex;

		public PasteTreeFromCutNodeCommand(LayoutNode node, Vector3 newWorldPosition, int rootIndex = -1) {
            _rootIndex = rootIndex;
			// Only Undo of a former root reads it, and a root always has a real position; a node
			// hidden in a folded branch has none.
			_oldWorldPosition = node.RealLocalPosition.GetValueOrDefault();
			_newWorldPosition = newWorldPosition;

			_cutNodeState = node.Clone();
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();

			if (!_cutNodeState.IsRoot)
			{
				_cutNodeParentState = node.Parent.Clone();
			}
			else {
                // Only roots record this index; for other nodes it stays 0, and Undo reads it only
                // in the root branch.
                _oldRootIndex = _layoutManager.GetRootNodeIndex(_cutNodeState.ID);
			}
		}


		public override void Do()
		{
			LayoutNode newRoot = _layoutManager.GetNode( _cutNodeState.ID );
			_layoutManager.DeleteNode( newRoot );
			// The snapshot is never handed over; each add gets a fresh clone, so Undo and Redo can
			// reuse it.
			LayoutNode addedRoot = _layoutManager.AddNewRootNode( _newWorldPosition, _cutNodeState.Clone(), _rootIndex );

			_layoutManager.UpdateLayout();
			_layoutManager.ApplyNewNodeEffectRecursively( addedRoot );
		}


		public override void Undo()
		{
			LayoutNode newRoot = _layoutManager.GetNode( _cutNodeState.ID );

			if( _cutNodeState.IsRoot )
			{
				_layoutManager.SoftDeleteNode( newRoot );
				_layoutManager.AddNewRootNode( _oldWorldPosition, _cutNodeState.Clone(), _oldRootIndex );
			}
			else
			{
				_layoutManager.DeleteNode( newRoot );
				_layoutManager.RecoverNodeState( _cutNodeParentState );
			}

			_layoutManager.UpdateLayout();
		}


		public override void Redo()
		{
			LayoutNode newRoot = _layoutManager.GetNode( _cutNodeState.ID );
			_layoutManager.SoftDeleteNode( newRoot );
            _layoutManager.AddNewRootNode(_newWorldPosition, _cutNodeState.Clone(), _rootIndex);

			_layoutManager.UpdateLayout();
		}
	}
}
