/*
 * Lets the user preview a custom color on one mind map node, with or without its children, and
 * then either commit it through the commander or drop it. The constructor snapshots the node as a
 * clone. Each color or checkbox change clears the selection highlight, recolors the live layout
 * node and highlights again, leaving the clone untouched. OnConfirmed turns the snapshot and the
 * choice into a SetNodeCustomColorCommand and nulls the snapshot. OnViewClosed restores the
 * snapshot only while it is still set, so closing after confirming keeps the change.
 */
using Scripts.MindMap;
using Scripts.MindMap.Data;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Layout;
using Scripts.UI.Popups;
using Scripts.Utils;

namespace Scripts.UI.Menus
{
    public class SelectNodeCustomColorMenu : ISelectNodeCustomColorMenuController
    {
        public Menus MenuType { get { return Menus.SelectNodeCustomColor; } }
        public MenuView View 
        { 
            get { return _view; }
            set { _view = value as SelectNodeCustomColorMenuView; }
        }
        public string MenuName { get { return "Select Node Custom Color"; } }
        
        private SelectNodeCustomColorMenuView _view;
        private readonly MindMapColors _mindMapColors;
        
        /// <summary>
        /// Clone of the node taken before any preview, and null once the change is confirmed; that
        /// null is how OnViewClosed tells a confirmed close from a cancelled one.
        /// </summary>
        private LayoutNode _nodeInitialState;
        private readonly MindMapCommander _commander;
        private readonly MindMapLayoutManager _layoutManager;

        private int _customNodeColor;
        /// <summary>
        /// Children flag as of the last highlight. It is kept apart from the view so the old
        /// highlight can be removed with the old setting before the new one applies.
        /// </summary>
        private bool _shouldAffectChildren;
        
        private readonly NodeStatesManager _nodeStatesManager;

        public SelectNodeCustomColorMenu(LayoutNode node)
        {
            _customNodeColor = node.CustomColorId;
            _nodeInitialState = node.Clone();
            _mindMapColors = ServiceLocator.Resolve<MindMapColors>();
            _commander = ServiceLocator.Resolve<MindMapCommander>();
            _layoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _nodeStatesManager = ServiceLocator.Resolve<NodeStatesManager>();
        }

        public void OnViewClosed()
        {
            if (_nodeInitialState != null)
            {
                _layoutManager.RecoverNodeState(_nodeInitialState);
                UpdateNodeHighlight(false);
            }
        }
        
        public void Terminate()
        {
        }
        
        public NodeColorData[] ColorsData { get { return _mindMapColors.NodeColors; } }

        public void OnConfirmed()
        {
            var command = new SetNodeCustomColorCommand(_nodeInitialState, _customNodeColor, _view.ShouldAffectChildren);
            _commander.Execute(command);
            // The highlight is removed before the snapshot is nulled, because UpdateNodeHighlight
            // finds the node through the snapshot's ID.
            UpdateNodeHighlight(false);
            _nodeInitialState = null;
            _view.Close();
        }

        public void OnShouldAffectChildrenValueChanged(bool newValue)
        {
            // Removing with the previous flag clears exactly the set that was highlighted, either
            // the node alone or the node plus matching children, before the flag changes.
            UpdateNodeHighlight(false);
            _shouldAffectChildren = newValue;
            UpdateNodeColor();
            UpdateNodeHighlight();
        }

        public void OnColorSelected(int colorId)
        {
            _customNodeColor = colorId;
            // Removal comes before recoloring because the highlighted set is found by matching the
            // root's current color. After recoloring, that match would pick different nodes.
            UpdateNodeHighlight(false);
            UpdateNodeColor();
            UpdateNodeHighlight();
        }

        public void OnClear()
        {
            OnColorSelected(-1);
        }

        public void OnViewInitialized()
        {
            _shouldAffectChildren = _view.ShouldAffectChildren;
            UpdateNodeHighlight();
        }

        private void UpdateNodeColor()
        {
            // The live node is fetched by ID, because the snapshot has to keep the original state.
            // If the node is no longer in the layout, nothing changes.
            var layoutNode = _layoutManager.GetNode(_nodeInitialState.ID);
            if (layoutNode != null)
                _layoutManager.SetNodeCustomColor(layoutNode, _customNodeColor, _view.ShouldAffectChildren);
        }

        private void UpdateNodeHighlight(bool addHighlight = true)
        {
            var layoutNode = _layoutManager.GetNode(_nodeInitialState.ID);
            // A child is highlighted only while its color equals the root's color at this moment;
            // for example, a child on color 5 under a root on color 3 is skipped.
            var oldCustomColor = layoutNode.CustomColorId;
            if (_shouldAffectChildren)
            {
                layoutNode.ForEach((n) => 
                {
                    if (n.CustomColorId == oldCustomColor)
                    {
                        if (addHighlight)
                            _nodeStatesManager.SetState(n.ID, LayoutNodeStateType.Selected);
                        else
                            _nodeStatesManager.RemoveState(n.ID, LayoutNodeStateType.Selected);
                    }
                }, (n) => { return n.CustomColorId == oldCustomColor || !n.ShouldChildrenInheritCustomColor; });

                _layoutManager.UpdateNodeAndChildrenGraphics(layoutNode);
            }
            else
            {
                if (addHighlight)
                    _nodeStatesManager.SetState(layoutNode.ID, LayoutNodeStateType.Selected);
                else
                    _nodeStatesManager.RemoveState(layoutNode.ID, LayoutNodeStateType.Selected);
                _layoutManager.UpdateNodeGrpahics(layoutNode);
            }
        }
    }
}
