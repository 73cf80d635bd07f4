/*
 * Sets a node's custom color as an undoable command, with the option to color its children too.
 * The constructor clones the node before the change. Redo, which Do also uses, applies the color
 * to the node found by ID, and Undo restores the clone through the layout manager.
 */
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
	public class SetNodeCustomColorCommand : MindMapCommand
	{
		private readonly LayoutNode _nodeState;
		private readonly int _colorId;
		private readonly bool _shouldColorChildren;
		private readonly MindMapLayoutManager _layoutManager;

		public SetNodeCustomColorCommand( LayoutNode node, int colorId, bool shouldColorChildren )
		{
			_nodeState = node.Clone();
			_colorId = colorId;
			_shouldColorChildren = shouldColorChildren;
			_layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
		}


		public override void Do()
		{
			Redo();
		}


		public override void Undo()
		{
			_layoutManager.RecoverNodeState( _nodeState );
		}


		public override void Redo()
		{
			var node = _layoutManager.GetNode( _nodeState.ID );
			_layoutManager.SetNodeCustomColor( node, _colorId, _shouldColorChildren );
		}
	}
}
