/*
 * Switches a node between two snapshots supplied by the caller, taken before and after a position
 * change, as an undoable command. Each direction restores one snapshot and then updates the
 * layout.
 */
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
	public class SetNodeCustomPositionCommand : MindMapCommand
	{
		private readonly LayoutNode _beforeState;
        private readonly LayoutNode _afterState;
        private readonly MindMapLayoutManager _layoutManager;

		/// <summary>
		/// Mind the argument order: the after state comes first. Both snapshots are stored as
		/// given, without cloning.
		/// </summary>
		public SetNodeCustomPositionCommand(LayoutNode afterState, LayoutNode beforeState)
		{
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _afterState = afterState;
            _beforeState = beforeState;
		}

		public override void Do()
		{
			Redo();
		}


		public override void Undo()
		{
            _layoutManager.RecoverNodeState(_beforeState);
            _layoutManager.UpdateLayout();
		}


		public override void Redo()
		{
            _layoutManager.RecoverNodeState(_afterState);
            _layoutManager.UpdateLayout();
		}
	}
}
