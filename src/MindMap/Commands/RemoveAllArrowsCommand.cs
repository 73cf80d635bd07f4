/*
 * Removes all arrows from a node as an undoable command. Redo, which Do also uses, tears down the
 * node's visuals, unlinks all its arrows and rebuilds the visuals. Undo restores the node from the
 * clone taken at construction.
 */
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
	public class RemoveAllArrowsCommand : MindMapCommand
	{
		private readonly LayoutNode _layoutNode;
		private readonly MindMapLayoutManager _mindMapLayoutManager;

		public RemoveAllArrowsCommand(LayoutNode node)
		{
			_layoutNode = node.Clone();
			_mindMapLayoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
		}


		public override void Do()
		{
			Redo();
		}


		public override void Undo()
		{
			_mindMapLayoutManager.RecoverNodeState( _layoutNode );
		}


		public override void Redo()
		{
			LayoutNode node = _mindMapLayoutManager.GetNode( _layoutNode.ID );
			_mindMapLayoutManager.DeleteLayoutVisuals( node );
			_mindMapLayoutManager.UnlinkAllArrows( node );
			_mindMapLayoutManager.CreateLayoutVisuals( node );
			_mindMapLayoutManager.UpdateLayout();
		}
	}
}
