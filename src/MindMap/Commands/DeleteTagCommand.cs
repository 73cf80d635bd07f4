/*
 * Undoable deletion of a tag. Do records which node IDs carry the tag, then deletes the tag from
 * the tags manager and removes its name from each of those nodes. Undo puts the name back on each
 * recorded node and registers it again. Redo reuses the IDs recorded by Do.
 */
using System.Collections.Generic;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Utils;

namespace Scripts.MindMap.Commands
{
    public class DeleteTagCommand : MindMapCommand
    {
        private readonly NodeTag _tagToDelete;
        private readonly TagsManager _tagsManager;
        private readonly MindMapLayoutManager _mindMapLayoutManager;
        /// <summary>
        /// Filled only in Do, before the tag is removed, so Do must run before Undo or Redo.
        /// </summary>
        private HashSet<string> _nodeIds;

        public DeleteTagCommand(NodeTag tagToDelete)
        {
            _tagsManager = ServiceLocator.Resolve<TagsManager>();
            _mindMapLayoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _tagToDelete = tagToDelete;
        }

        public override void Do()
        {
            _nodeIds = _tagsManager.GetNodeIds(_tagToDelete.Name);
            Redo();
        }

        public override void Undo()
        {
            foreach (var nodeId in _nodeIds)
            {
                var node = _mindMapLayoutManager.GetNode(nodeId);
                // Skips nodes that already carry the name, so the name is never added to a node
                // twice.
                if (!node.Tags.Contains(_tagToDelete.Name))
                {
                    node.Tags.Add(_tagToDelete.Name);
                    _tagsManager.RegisterTag(node, _tagToDelete.Name);
                }
            }
        }

        public override void Redo()
        {
            _tagsManager.DeleteTag(_tagToDelete);
            foreach (var nodeId in _nodeIds)
            {
                var node = _mindMapLayoutManager.GetNode(nodeId);
                node.Tags.Remove(_tagToDelete.Name);
            }
        }
    }
}
