/*
 * Links one mind-map node to another as an undoable command. Do and Redo fetch both nodes by ID,
 * link them and rebuild the first node's visuals and arrows. Undo unlinks the node and rebuilds
 * the same visuals.
 */
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
	public class LinkToNodeCommand : MindMapCommand
	{
		private readonly LayoutNode _nodeClone;
		private readonly LayoutNode _linkToNode;
		private readonly MindMapLayoutManager _layoutManager;

		public LinkToNodeCommand( LayoutNode node, LayoutNode linkTo )
		{
			_layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
			// Undo and Redo read only the clone's ID and fetch the current node from the layout
			// manager each time.
			_nodeClone = node.Clone();
			_linkToNode = linkTo;
		}

		public override void Do()
		{
			Redo();
		}

		public override void Undo()
		{
			LayoutNode node = _layoutManager.GetNode( _nodeClone.ID );

			_layoutManager.UnlinkNode( node );
			_layoutManager.DeleteLayoutVisuals( node );
			_layoutManager.CreateLayoutVisuals( node );
			_layoutManager.CreateArrowsLayoutVisuals( node );
		}

		public override void Redo()
		{
			LayoutNode node = _layoutManager.GetNode( _nodeClone.ID );
			LayoutNode linkNode = _layoutManager.GetNode( _linkToNode.ID );

			_layoutManager.LinkNode( node, linkNode );
			_layoutManager.DeleteLayoutVisuals( node );
			_layoutManager.CreateLayoutVisuals( node );
			_layoutManager.CreateArrowsLayoutVisuals( node );
		}
	}
}
