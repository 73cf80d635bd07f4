/*
 * Undoable command that adds a named sibling next to a node. Do creates the node and snapshots its
 * parent with the new sibling in place. Undo deletes the created node by ID. Redo restores the
 * parent snapshot rather than creating a node, so Do has to run first.
 */
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
    public class AddSiblingNodeCommand : MindMapCommand
    {
        private readonly MindMapLayoutManager _layoutManager;
        private readonly LayoutNode _addToNode;
        private LayoutNode _parentClone;
        private LayoutNode _newNode;
        private readonly string _newNodeName;

        public AddSiblingNodeCommand(LayoutNode addToNode, string nodeName)
        {
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _addToNode = addToNode;
            _newNodeName = nodeName;
        }

        public override void Do()
        {
            _newNode = _layoutManager.AddSiblingTo(_addToNode, _newNodeName);
            _layoutManager.ApplyNewNodeEffectRecursively(_newNode);
            // Taken after the insert, so the snapshot contains the new sibling.
            _parentClone = _newNode.Parent.Clone();
        }

        public override void Undo()
        {
            LayoutNode node = _layoutManager.GetNode(_newNode.ID);
            _layoutManager.DeleteNode(node);
            _layoutManager.UpdateLayout();
        }

        public override void Redo()
        {
            _layoutManager.RecoverNodeState(_parentClone);
            _layoutManager.UpdateLayout();
        }
    }
}
