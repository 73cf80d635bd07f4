/*
 * Removes a node's link as an undoable command. The link value is read at construction, so Undo
 * can fetch the linked node by it and link the two again. Both directions update the layout
 * afterwards.
 */
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
	internal class UnlinkNodeCommand : MindMapCommand
	{
		private readonly LayoutNode _layoutNode;
		private readonly string _link;
		private readonly MindMapLayoutManager _layoutManager;
		
		public UnlinkNodeCommand(LayoutNode node)
		{
			_layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
			_layoutNode = node;
			// Captured before Redo unlinks the node; Undo passes it to GetNode as an ID.
			_link = _layoutNode.Link;
		}


		public override void Do()
		{
			Redo();
		}


		public override void Undo()
		{
			LayoutNode node = _layoutManager.GetNode( _layoutNode.ID );
			var linkNode = _layoutManager.GetNode( _link );
			_layoutManager.LinkNode( node, linkNode );
			_layoutManager.UpdateLayout();
		}


		public override void Redo()
		{
			LayoutNode node = _layoutManager.GetNode( _layoutNode.ID );
			_layoutManager.UnlinkNode( node );
			_layoutManager.UpdateLayout();
		}
	}
}
