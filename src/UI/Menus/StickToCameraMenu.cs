/*
 * Lets the user carry a subtree of the mind map with the camera and drop it in a new place. The
 * constructor clones the node and records its world position. The view then calls
 * OnViewInitialized once, OnUpdatePosition every frame with the total offset since the start, and
 * OnConfirmReplacement on drop. Confirming records the move as a SetNodeCustomPositionCommand,
 * while closing without confirming restores the cloned state and re-runs the layout.
 */
using Scripts.ARCoreExtensions;
using Scripts.MindMap;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Menus
{
    public class StickToCameraMenu : IStickToCameraMenuController
    {
        private readonly Transform _cameraTransform;
        private readonly MindMapLayoutManager _layoutManager;
        private readonly Vector3 _startWorldPosition;
        private readonly MindMapCommander _commander;
        private readonly LayoutNode _nodeInitialState;
        private readonly NodeStatesManager _nodeStatesManager;
        private bool _changesConfirmed;

        public Menus MenuType { get { return Menus.StickToCamera; } }
        public MenuView View { get; set; }
        public string MenuName { get { return "Stick To Camera"; } }
        public Transform CameraTransform { get { return _cameraTransform; } }
        public Vector3 TargetPosition { get { return NodeCore.CachedTransform.position; } }

        /// <summary>
        /// Looked up by ID on each access, so it reflects whatever node core the layout currently
        /// holds for the cloned node.
        /// </summary>
        private NodeCore NodeCore
        {
            get { return _layoutManager.GetNodeCore(_nodeInitialState.ID); }
        }

        public StickToCameraMenu(LayoutNode node)
        {
            _nodeInitialState = node.Clone();
            var mindMapCamera = ServiceLocator.Resolve<MindMapCamera>();
            _cameraTransform = mindMapCamera.transform;
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _commander = ServiceLocator.Resolve<MindMapCommander>();
            _nodeStatesManager = ServiceLocator.Resolve<NodeStatesManager>();
            // Taken once here. Each later position is this point plus a total translation, so
            // offsets are not summed frame by frame.
            _startWorldPosition = NodeCore.CachedTransform.position;
        }

        public void OnConfirmReplacement()
        {
            if (NodeCore.NotNull())
            {
                NodeCore.Node.ForEachUnfolded((n) =>
                {
                    _nodeStatesManager.RemoveState(n.ID, LayoutNodeStateType.Selected);
                    var nCore = _layoutManager.GetNodeCore(n.ID);
                    // Priority goes back to the node's depth, replacing the fixed value set in
                    // OnViewInitialized.
                    nCore.Priority = n.Depth;
                });
                
                // A fresh clone of the moved node and the snapshot from construction give the
                // command both the new and the old state.
                var command = new SetNodeCustomPositionCommand(NodeCore.Node.Clone(), _nodeInitialState);
                _commander.Execute(command);
            }

            // Set even when the node core is gone, so OnViewClosed never attempts a revert after a
            // drop.
            _changesConfirmed = true;
            View.Close();
        }

        public void OnViewInitialized()
        {
            NodeCore.Node.ForEachUnfolded((n) =>
            {
                _nodeStatesManager.SetState(n.ID, LayoutNodeStateType.Selected);
                var nCore = _layoutManager.GetNodeCore(n.ID);
                // Each unfolded node in the carried subtree is selected and gets the fixed
                // priority -10000 until the drop.
                nCore.Priority = -10000f;
            });
            _layoutManager.UpdateNodeAndChildrenGraphics(NodeCore.Node);
        }

        public void OnUpdatePosition(Vector3 totalTranslation)
        {
            // Example: start (0, 1, 2) plus translation (0.5, 0, 0) gives world (0.5, 1, 2). That
            // point is converted into the node core's local space before being stored as the
            // custom position.
            _layoutManager.SetNodeCustomPosition(NodeCore.Node, NodeCore.ToLocalSpace(_startWorldPosition + totalTranslation));
        }

        public void OnViewClosed()
        {
            if (NodeCore.NotNull() && !_changesConfirmed)
            {
                // The snapshot is restored and the layout recomputed only when the drop was not
                // confirmed.
                _layoutManager.RecoverNodeState(_nodeInitialState);
                _layoutManager.UpdateLayout();
            }
        }

        public void Terminate()
        {
        }
    }
}
