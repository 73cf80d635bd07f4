/*
 * Base contract for undoable mind-map edits: perform once, reverse, and perform again.
 */
namespace Scripts.MindMap.Commands
{
	public abstract class MindMapCommand
	{
		public abstract void Do();
		public abstract void Undo();
		public abstract void Redo();
	}
}
