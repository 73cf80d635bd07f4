/*
 * Replaces text in many nodes at once as an undoable command, using three parallel lists: node
 * IDs, old texts and new texts. Undo walks the old texts alongside the IDs, and Redo, which Do
 * also uses, walks the new texts. Each pass updates the layout once at the end.
 */
using System.Collections.Generic;
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
	public class ReplaceAllTextInNodesCommand : MindMapCommand
	{
		private readonly List<string> _nodeIds;
		private readonly List<string> _oldTexts;
		private readonly List<string> _newTexts;
		private readonly MindMapLayoutManager _mindMapLayoutManager;


		public ReplaceAllTextInNodesCommand(List<string> nodeIds, List<string> oldTexts, List<string> newTexts)
		{
			_nodeIds = nodeIds;
			_oldTexts = oldTexts;
			_newTexts = newTexts;
			_mindMapLayoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
		}


		public override void Do()
		{
			Redo();
		}


		public override void Undo()
		{
			using( var oldTexts = _oldTexts.GetEnumerator() )
				ApplyTexts( oldTexts );
		}


		public override void Redo()
		{
			using( var newTexts = _newTexts.GetEnumerator() )
				ApplyTexts( newTexts );
		}


		/// <summary>
		/// Pairs IDs with texts by position and stops at the shorter list. An ID for which GetNode
		/// returns null still consumes its text, so the later pairs stay aligned.
		/// </summary>
		private void ApplyTexts(IEnumerator<string> textsEnumerator)
		{
			foreach (var nodeId in _nodeIds)
			{
				if (!textsEnumerator.MoveNext())
					break;

				var node = _mindMapLayoutManager.GetNode(nodeId);

				if (node == null)
					continue;

				node.Text = textsEnumerator.Current;
			}

			_mindMapLayoutManager.UpdateLayout();
		}
	}
}
