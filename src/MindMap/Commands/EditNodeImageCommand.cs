/*
 * Undoable change of a node's image. At construction the node is snapshotted without the new
 * image. Do writes the image data through the layout manager, rebuilds the node's visuals and
 * arrows, updates the layout and keeps a clone of the result. Undo restores the first snapshot and
 * Redo the second.
 */
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
    public class EditNodeImageCommand : MindMapCommand
    {
        private readonly MindMapLayoutManager _layoutManager;
        private readonly CroppedImageData _imageData;
        private readonly LayoutNode _nodeWithoutImageState;
        private LayoutNode _node;

        public EditNodeImageCommand(LayoutNode node, CroppedImageData imageData)
        {
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _nodeWithoutImageState = node.Clone();
            _node = node;
            _imageData = imageData;
        }

        public override void Do()
        {
            // The returned node replaces the constructor's reference, and the visuals are rebuilt
            // for that node.
            _node = _layoutManager.EditImageNodeData(_node, _imageData);
            _layoutManager.DeleteLayoutVisuals(_node);
            _layoutManager.CreateLayoutVisuals(_node);
            _layoutManager.CreateArrowsLayoutVisuals(_node);
            _layoutManager.UpdateLayout();
            // Taken after the layout update, so Redo restores the node as it stands with the image
            // applied.
            _node = _node.Clone();
        }

        public override void Undo()
        {
            _layoutManager.RecoverNodeState(_nodeWithoutImageState);
        }

        public override void Redo()
        {
            _layoutManager.RecoverNodeState(_node);
        }
    }
}
