/*
 * Holds the selected node and the cut node for copying, cutting and pasting node subtrees through
 * a buffer. Copy passes an instantiated subtree to the buffer. Cut only marks the selected subtree
 * with the cut state and buffers the original nodes. Paste goes into the selected node when there
 * is one, and otherwise creates a new tree at the camera's view center; either way it runs as a
 * command. Any executed command clears the cut marking held here, and cancelling the buffer clears
 * it too.
 */
using Scripts.ARCoreExtensions;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using Scripts.Utils.Buffer;
using UnityEngine;

namespace Scripts.MindMap
{
    public class NodesSelector : MonoBehaviour, IBufferedDataProvider, IPasteBufferDataHandler
    {
        private LayoutNode _target;
        /// <summary>
        /// Root of the last cut subtree, kept so its marking can be removed and its graphics
        /// refreshed later.
        /// </summary>
        private LayoutNode _cutNode;
        private MindMapLayoutManager _layoutManager;
        private MindMapCommander _commander;
        private MindMapCamera _mindMapCamera;
        private NodeStatesManager _nodeStatesManager;

        protected void Awake()
        {
            _nodeStatesManager = ServiceLocator.Resolve<NodeStatesManager>();
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _commander = ServiceLocator.Resolve<MindMapCommander>();
            _commander.OnCommandExecutedAction += OnMindMapOnCommandExecuted;
            _mindMapCamera = ServiceLocator.Resolve<MindMapCamera>();
        }

        protected void OnDestroy()
        {
            if (_commander != null)
            {
                _commander.OnCommandExecutedAction -= OnMindMapOnCommandExecuted;
            }
        }

        public void SelectNode(LayoutNode node)
        {
            // Only one node is selected at a time; the previous selection is dropped first.
            UnselectNode();
            _target = node;
        }

        public void UnselectNode()
        {
            _target = null;
        }

        public void ClearCutNode()
        {
            if (_cutNode != null)
            {
                // The cut state is removed from every node, not just this subtree. The node is
                // then looked up by ID and refreshed only if the layout still has it.
                _nodeStatesManager.RemoveStateFromAllNodes(LayoutNodeStateType.Cut);

                LayoutNode actualNode = _layoutManager.GetNode(_cutNode.ID);
                if (actualNode != null)
                {
                    _layoutManager.UpdateNodeAndChildrenGraphics(actualNode);
                }
                _cutNode = null;
            }
        }
        
        public void Clear()
        {
            UnselectNode();
            ClearCutNode();
        }
        
        private void OnMindMapOnCommandExecuted(MindMapCommand command)
        {
            ClearCutNode();
        }

        public IBufferedData Copy()
        {
            if (_target == null)
            {
                return null;
            }
            
            // Each paste calls InstantiateNodes again on these buffered nodes.
            LayoutNode nodes = _layoutManager.InstantiateNodes(_target);
            
            return new LayoutNodeBufferData(nodes, false);
        }

        public IBufferedData Cut()
        {
            if (_target == null)
            {
                return null;
            }
            
            _cutNode = _target;
            // The cut node is deselected, and every node in its subtree gets the cut state, so
            // CanPaste refuses those nodes as targets for this cut.
            UnselectNode();
            _cutNode.ForEach(node =>
            {
                _nodeStatesManager.SetState(node.ID, LayoutNodeStateType.Cut);
            });
            _layoutManager.UpdateNodeAndChildrenGraphics(_cutNode);
            return new LayoutNodeBufferData(_cutNode, true);
        }

        public void OnCancelled(IBufferedData data)
        {
            // Only valid cut data has a marking to undo. The data is then marked invalid, so a
            // second cancel does nothing.
            if (!data.IsCut || !data.IsValid)
            {
                return;
            }

            _nodeStatesManager.RemoveStateFromAllNodes(LayoutNodeStateType.Cut);

            var node = data.Data as LayoutNode;
            if (node == null)
            {
                return;
            }

            LayoutNode actualNode = _layoutManager.GetNode(node.ID);
            if (actualNode != null)
            {
                _layoutManager.UpdateNodeAndChildrenGraphics(actualNode);
            }

            data.IsValid = false;
        }

        public void OnPasted(IBufferedData data)
        {
        }

        public bool Paste(IBufferedData data)
        {
            // With no selection the data becomes a new tree; with a selection it is pasted under
            // the selected node.
            if(_target == null)
                return Paste(data as LayoutNodeBufferData);
            return PasteIntoNode(data as LayoutNodeBufferData);
        }

        public bool CanPaste(IBufferedData data)
        {
            var pasteData = data as LayoutNodeBufferData;
            if (_target != null && pasteData != null)
            {
                // Cut data cannot be pasted into any node still in the cut state, such as a node
                // of its own subtree. Copy data can go into any selected node.
                return !pasteData.IsCut || !_nodeStatesManager.IsInState(_target.ID, LayoutNodeStateType.Cut);
            }
            return false;
        }

        private bool PasteIntoNode(LayoutNodeBufferData data)
        {
            if (data == null)
            {
                return false;
            }
            
            var node = data.Data as LayoutNode;
            MindMapCommand command;
            
            // Cut data moves the original nodes, while copy data is instantiated again, so each
            // paste adds new nodes.
            if (data.IsCut)
            {
                command = new PasteCutNodesIntoNodeCommand(node, _target);
            }
            else
            {
                var nodes = _layoutManager.InstantiateNodes(node);
                command = new PasteNodesCopyIntoNodeCommand(nodes, _target);
            }
            
            _commander.Execute(command);
            return true;
        }

        private bool Paste(LayoutNodeBufferData data)
        {
            if (data == null)
                return false;
            
            var info = data.Data as LayoutNode;
            MindMapCommand command;
            
            if (data.IsCut)
            {
                // The cut marking is removed before the move, so the pasted tree is not shown as
                // cut.
                _nodeStatesManager.RemoveStateFromAllNodes(LayoutNodeStateType.Cut);

                command = new PasteTreeFromCutNodeCommand(info, _mindMapCamera.WorldViewCenter);
            }
            else
            {
                var node = _layoutManager.InstantiateNodes(info);
                command = new PasteTreeFromNodeCopyCommand(node, _mindMapCamera.WorldViewCenter);
            }
            _commander.Execute(command);
            return true;
        }
    }
}
