/*
 * Controls an arrow-editing menu in which one node is the current "selected" node and the user
 * picks a tool that acts on the next tapped node. The tool that is currently active receives each
 * node tap. Only the select tool ever changes the selected node, and switching tools copies that
 * node from the old tool to the new one, so every active tool works from the same node. Arrow
 * changes are wrapped in commands and sent to the shared MindMapCommander. Remove-all goes through
 * a yes/no confirmation popup first.
 */
using Scripts.Input;
using Scripts.Localization;
using Scripts.MindMap;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.UI.Menus;
using Scripts.UI.Popups;
using Scripts.Utils;

namespace Scripts.UI.Menus
{
    public class EditArrowsMenu : IEditArrowsMenuController
    {
        private readonly SelectNodeTool _selectNodeTool;
        private readonly DeleteArrowTool _deleteArrowTool;
        private readonly UnidirectionalArrowTool _unidirectionalArrowTool;
        private readonly BidirectionalArrowTool _bidirectionalArrowTool;
        private BaseTool _selectedTool;
        private readonly MindMapCommander _mindMapCommander;
        private readonly PopupsManager _popupsManager;

        private readonly LocalizationManager _localizationManager;

        public EditArrowsMenu(LayoutNode selectedNode)
        {
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();

            // Only the select tool needs layout and state services, because it alone changes node
            // highlighting. The arrow tools only need the commander.
            _selectNodeTool = new SelectNodeTool(
                ServiceLocator.Resolve<MindMapLayoutManager>(),
                ServiceLocator.Resolve<NodeStatesManager>()
            );

            _mindMapCommander = ServiceLocator.Resolve<MindMapCommander>();
            _deleteArrowTool = new DeleteArrowTool(_mindMapCommander);
            _unidirectionalArrowTool = new UnidirectionalArrowTool(_mindMapCommander);
            _bidirectionalArrowTool = new BidirectionalArrowTool(_mindMapCommander);

            _selectNodeTool.SelectedNode = selectedNode;
            // The initial node is highlighted at construction, and OnViewClosed removes that
            // highlight again. The two must stay paired, or a node is left marked as selected
            // after the menu closes.
            _selectNodeTool.AddSelectedEffectToNode();

            // The select tool starts active, so a node tapped before the view picks another tool
            // moves the highlight instead of editing arrows.
            _selectedTool = _selectNodeTool;
        }

        #region IMenuController

        public Menus MenuType => Menus.EditArrowsMenu;
        public MenuView View { get; set; }
        public string MenuName => "Edit Arrows Menu";

        public void OnViewClosed()
        {
            _selectNodeTool.SelectedNode = _selectNodeTool.SelectedNode;
            _selectNodeTool.RemoveSelectedEffectFromNode();
        }

        public void Terminate()
        {
        }

        #endregion

        #region IEditArrowsMenuController

        public void OnSelectNodeToolSelected()
        {
            // Choosing the tool that is already active does nothing, which keeps its SelectedNode
            // unchanged. Example: select tool holds node A and the user taps B, which gives the
            // select tool node B. Switching to delete copies B to the delete tool, and switching
            // back copies B again.
            if (_selectedTool != _selectNodeTool)
            {
                _selectNodeTool.SelectedNode = _selectedTool.SelectedNode;
                _selectedTool = _selectNodeTool;
            }
        }

        public void OnDeleteToolSelected()
        {
            if (_selectedTool != _deleteArrowTool)
            {
                _deleteArrowTool.SelectedNode = _selectedTool.SelectedNode;
                _selectedTool = _deleteArrowTool;
            }
        }

        public void OnUnidirectionArrowToolSelected()
        {
            if (_selectedTool != _unidirectionalArrowTool)
            {
                _unidirectionalArrowTool.SelectedNode = _selectedTool.SelectedNode;
                _selectedTool = _unidirectionalArrowTool;
            }
        }

        public void OnBidirectionalArrowToolSelected()
        {
            if (_selectedTool != _bidirectionalArrowTool)
            {
                _bidirectionalArrowTool.SelectedNode = _selectedTool.SelectedNode;
                _selectedTool = _bidirectionalArrowTool;
            }
        }

        public void OnRemoveAllArrows()
        {
            // The message is built with the select tool's node text. Tool switches keep that node
            // equal to the active tool's node, which the confirm handler below reads.
            string confirmationMessage = _localizationManager.GetFormattedString("remove_all_arrows_confirm_message", _selectNodeTool.SelectedNode.Text);
            // The no-callback is null, so declining closes the popup without any change.
            YesNoPopup popup = new YesNoPopup(OnRemoveAllArrowsConfirmed, null, message: confirmationMessage);
            _popupsManager.RequestShowPopup(popup);
        }

        public void OnRemoveAllArrowsConfirmed()
        {
            RemoveAllArrowsCommand command = new RemoveAllArrowsCommand(_selectedTool.SelectedNode);
            _mindMapCommander.Execute(command);
        }

        public void OnNodeSelected(NodeCore nodeCore)
        {
            // Every tap is passed to the active tool. Taps on the selected node itself are
            // filtered inside the arrow tools, not here.
            _selectedTool.PerformActionOn(nodeCore.Node);
        }

        #endregion

        #region Tools

        /// <summary>
        /// Base for the menu's tools. SelectedNode is the node the tool acts from, and
        /// PerformActionOn receives the node that was tapped.
        /// </summary>
        private abstract class BaseTool
        {
            public LayoutNode SelectedNode { get; set; }

            public abstract void PerformActionOn(LayoutNode node);
        }

        private class SelectNodeTool : BaseTool
        {
            private readonly MindMapLayoutManager _mindMapLayoutManager;
            private readonly NodeStatesManager _statesManager;

            public SelectNodeTool(MindMapLayoutManager mindMapLayout, NodeStatesManager statesManager)
            {
                _mindMapLayoutManager = mindMapLayout;
                _statesManager = statesManager;
            }

            public void AddSelectedEffectToNode()
            {
                // The select tool's highlight is a node state plus a graphics refresh.
                // UpdateNodeGrpahics is needed so the visual change shows immediately.
                _statesManager.SetState(SelectedNode.ID, LayoutNodeStateType.Selected, -1f);
                _mindMapLayoutManager.UpdateNodeGrpahics(SelectedNode);
            }

            public void RemoveSelectedEffectFromNode()
            {
                _statesManager.RemoveState(SelectedNode.ID, LayoutNodeStateType.Selected);
                _mindMapLayoutManager.UpdateNodeGrpahics(SelectedNode);
            }

            public override void PerformActionOn(LayoutNode node)
            {
                // The old node is un-highlighted before SelectedNode is replaced. Reversing the
                // order would remove the state from the new node and leave the old one
                // highlighted.
                RemoveSelectedEffectFromNode();
                SelectedNode = node;
                AddSelectedEffectToNode();
            }
        }

        private class DeleteArrowTool : BaseTool
        {
            private readonly MindMapCommander _mindMapCommander;
            public DeleteArrowTool(MindMapCommander commander)
            {
                _mindMapCommander = commander;
            }

            public override void PerformActionOn(LayoutNode node)
            {
                // An arrow may run either way between the two nodes. The outgoing direction from
                // the selected node is tried first, and the incoming direction is tried only if
                // there is no outgoing arrow. With no arrow in either direction, nothing happens.
                if (SelectedNode.IsLinkedWithArrowTo(node))
                {
                    DeleteArrowCommand command = new DeleteArrowCommand(SelectedNode, node);
                    _mindMapCommander.Execute(command);
                }
                else if (node.IsLinkedWithArrowTo(SelectedNode))
                {
                    DeleteArrowCommand command = new DeleteArrowCommand(node, SelectedNode);
                    _mindMapCommander.Execute(command);
                }
            }
        }

        private class UnidirectionalArrowTool : BaseTool
        {
            private readonly MindMapCommander _mindMapCommander;
            public UnidirectionalArrowTool(MindMapCommander commander)
            {
                _mindMapCommander = commander;
            }

            public override void PerformActionOn(LayoutNode node)
            {
                // Nothing is added when the tapped node is the selected node itself, or when
                // IsLinkedWithArrow already reports an arrow between the two. Example: selected B,
                // tap C with no arrow, and an arrow from B to C is added. Tapping C again adds
                // nothing.
                if (SelectedNode.ID != node.ID && !SelectedNode.IsLinkedWithArrow(node))
                {
                    AddUnidirectionalArrowCommand command = new AddUnidirectionalArrowCommand(SelectedNode, node);
                    _mindMapCommander.Execute(command);
                }
            }
        }

        private class BidirectionalArrowTool : BaseTool
        {
            private readonly MindMapCommander _mindMapCommander;
            public BidirectionalArrowTool(MindMapCommander commander)
            {
                _mindMapCommander = commander;
            }

            public override void PerformActionOn(LayoutNode node)
            {
                // The guard is the same as for the unidirectional tool, so at most one arrow
                // command is issued per node pair while they stay linked.
                if (SelectedNode.ID != node.ID && !SelectedNode.IsLinkedWithArrow(node))
                {
                    AddBidirectionalArrowCommand command = new AddBidirectionalArrowCommand(SelectedNode, node);
                    _mindMapCommander.Execute(command);
                }
            }
        }

        #endregion
    }
}
