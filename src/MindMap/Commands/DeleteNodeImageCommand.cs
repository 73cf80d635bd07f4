using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
    /// <summary>
    /// Undo restores the node snapshot taken at construction, image included.
    /// </summary>
    public class DeleteNodeImageCommand : MindMapCommand
    {
        private readonly MindMapLayoutManager _layoutManager;
        private readonly LayoutNode _nodeBeforeDeleteState;

        public DeleteNodeImageCommand(LayoutNode node)
        {
            _nodeBeforeDeleteState = node.Clone();
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
        }

        public override void Do()
        {
            Redo();
        }

        public override void Undo()
        {
            _layoutManager.RecoverNodeState(_nodeBeforeDeleteState);
        }

        public override void Redo()
        {
            LayoutNode node = _layoutManager.GetNode(_nodeBeforeDeleteState.ID);
            
            _layoutManager.DeleteNodeImage(node);
            // Visuals are rebuilt after the data change so the node is redrawn without its image,
            // with its arrows and the layout of its new size.
            _layoutManager.DeleteLayoutVisuals(node);
            _layoutManager.CreateLayoutVisuals(node);
            _layoutManager.CreateArrowsLayoutVisuals(node);
            _layoutManager.UpdateLayout();
        }
    }
}
