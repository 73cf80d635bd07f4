/*
 * Swaps one node's text between an old and a new value as an undoable command. It looks the node
 * up by ID on each step and refreshes only that node's graphics, not the whole layout.
 */
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
	public class ReplaceInNodeTextCommand : MindMapCommand
	{
		private readonly string _nodeId;
		private readonly string _oldText;
		private readonly string _newText;

		private MindMapLayoutManager _mindMapLayoutManager;


		public ReplaceInNodeTextCommand( string nodeId, string oldText, string newText )
		{
			_nodeId = nodeId;
			_oldText = oldText;
			_newText = newText;
			_mindMapLayoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
		}


		public override void Do()
		{
			Redo();
		}


		public override void Undo()
		{
			var node = _mindMapLayoutManager.GetNode( _nodeId );
			node.Text = _oldText;
			_mindMapLayoutManager.UpdateNodeGrpahics( node );
		}


		public override void Redo()
		{
			var node = _mindMapLayoutManager.GetNode( _nodeId );
			node.Text = _newText;
			_mindMapLayoutManager.UpdateNodeGrpahics( node );
		}
	}
}
