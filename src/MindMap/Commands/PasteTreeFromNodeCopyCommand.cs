/*
 * Pastes a copy of a node's tree as a new root at a world position, as an undoable command. Do and
 * Redo each add a fresh clone of the stored copy with root index -1. Undo finds the pasted tree by
 * the copy's ID and deletes it. Only Do applies the new-node effect.
 */
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Commands
{
	public class PasteTreeFromNodeCopyCommand : MindMapCommand
	{
		private readonly LayoutNode _copy;
		private readonly MindMapLayoutManager _layoutManager;
		private readonly Vector3 _worldPosition;


		public PasteTreeFromNodeCopyCommand(LayoutNode node, Vector3 worldPosition )
		{
            _worldPosition = worldPosition;
			_copy = node.Clone();
			_layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
		}


		public override void Do()
		{
			LayoutNode addedRoot = _layoutManager.AddNewRootNode( _worldPosition, _copy.Clone(), -1 );
			_layoutManager.ApplyNewNodeEffectRecursively( addedRoot );
			_layoutManager.UpdateLayout();
		}


		public override void Undo()
		{
			LayoutNode node = _layoutManager.GetNode( _copy.ID );
			_layoutManager.DeleteNode( node );

			_layoutManager.UpdateLayout();
		}


		public override void Redo()
		{
            _layoutManager.AddNewRootNode(_worldPosition, _copy.Clone(), -1);
			_layoutManager.UpdateLayout();
		}
	}
}
