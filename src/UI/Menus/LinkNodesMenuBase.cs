/*
 * Shared controller for menus that link one layout node to another. The node given to the
 * constructor is marked Linking, the user taps a target node, and confirming runs the subclass's
 * LinkNodes and closes the view. Node states and graphics are kept in step with the selection, and
 * OnViewClosed clears both states and the references. Subclasses supply the menu name, icon, hint
 * text and link action. They may also narrow which targets are valid or when linking is allowed.
 */
using Scripts.MindMap.Commands;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Menus
{
    public abstract class LinkNodesMenuBase : ILinkNodesMenuController
    {
        protected LayoutNode LinkNode;
        private LinkNodesMenuView _view;
        protected MindMapLayoutManager LayoutManager;
        protected MindMapCommander Commander;
        protected LayoutNode SelectedNode;
        protected MenusManager MenusManager;
        private NodeStatesManager _nodeStatesManager;

        protected LinkNodesMenuBase( LayoutNode node )
        {
            LinkNode = node;
            LayoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            // Captured at construction so the view can place the linking marker on the source node
            // before any target is chosen.
            LinkingNodeCore = LayoutManager.GetNodeCore( node.ID );
            Commander = ServiceLocator.Resolve<MindMapCommander>();
            MenusManager = ServiceLocator.Resolve<MenusManager>();
            _nodeStatesManager = ServiceLocator.Resolve<NodeStatesManager>();
        }

        public Menus MenuType
        {
            get
            {
                return Menus.LinkNodes;
            }
        }

        public MenuView View
        {
            get
            {
                return _view;
            }
            set
            {
                _view = value as LinkNodesMenuView;
            }
        }

        /// <summary>
        /// After this runs, LinkNode is null, so CanLinkNodes stays false for this instance.
        /// </summary>
        public void OnViewClosed()
        {
            if( SelectedNode != null )
            {
                _nodeStatesManager.RemoveState( SelectedNode.ID, LayoutNodeStateType.Selected );
                LayoutManager.UpdateNodeGrpahics( SelectedNode );
                SelectedNode = null;
            }

            _nodeStatesManager.RemoveState( LinkNode.ID, LayoutNodeStateType.Linking );
            LayoutManager.UpdateNodeGrpahics( LinkNode );
            LinkNode = null;
            LinkToNodeCore = null;
        }

        public void Terminate()
        {
        }

        public NodeCore LinkingNodeCore
        {
            get;
            private set;
        }

        public NodeCore LinkToNodeCore
        {
            get;
            private set;
        }

        /// <summary>
        /// The confirm button starts disabled in the base rule, because no target has been selected
        /// yet.
        /// </summary>
        public void OnViewInitialized()
        {
            _view.IsConfirmButtonEnabled = CanLinkNodes;
            _nodeStatesManager.SetState( LinkNode.ID, LayoutNodeStateType.Linking );
            LayoutManager.UpdateNodeGrpahics( LinkNode );
        }

        public void OnConfirmLink()
        {
            // Rechecked here, so a confirm without a valid selection does nothing even if the
            // click reaches this method.
            if( !CanLinkNodes )
            {
                return;
            }

            LinkNodes();
            View.Close();
        }

        public void OnNodeSelected( NodeCore nodeCore )
        {
            // Invalid taps are ignored and keep the earlier selection. In the base rule, the only
            // invalid tap is on the source node itself.
            if( !IsValidSelectedNode( nodeCore ) )
            {
                return;
            }

            // The previous target loses its Selected state first, so at most one target is
            // highlighted. Example: tapping A then B leaves only B marked Selected, with
            // LinkToNodeCore pointing at B's core.
            if( SelectedNode != null )
            {
                _nodeStatesManager.RemoveState( SelectedNode.ID, LayoutNodeStateType.Selected );
                LayoutManager.UpdateNodeGrpahics( SelectedNode );
            }

            LinkToNodeCore = nodeCore;
            SelectedNode = nodeCore.Node;
            _nodeStatesManager.SetState( SelectedNode.ID, LayoutNodeStateType.Selected );
            LayoutManager.UpdateNodeGrpahics( SelectedNode );

            _view.IsConfirmButtonEnabled = CanLinkNodes;
        }

        protected virtual bool CanLinkNodes
        {
            get
            {
                return LinkNode != null && SelectedNode != null;
            }
        }

        /// <summary>
        /// Base rule: any node except the one being linked from is a valid target.
        /// </summary>
        protected virtual bool IsValidSelectedNode( NodeCore nodeCore )
        {
            return nodeCore.Node != LinkNode;
        }

        public abstract string MenuName
        {
            get;
        }

        public abstract Sprite LinkIcon
        {
            get;
        }

        public abstract string LinkActionString
        {
            get;
        }

        protected abstract void LinkNodes();
    }
}
