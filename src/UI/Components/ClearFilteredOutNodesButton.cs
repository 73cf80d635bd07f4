/*
 * Offers a button that clears the filtered-out state from every node and updates the map layout.
 * On enable the button shows only if some node is currently filtered out. Clicking removes that
 * state, asks the layout manager to update and hides the button again. The component registers as
 * a service so a placeholder can reparent it.
 */
using System;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Components
{
	/// <summary>
    /// Restores hidden nodes to layout as well as disable
    /// all node states.
    /// </summary>
    public class ClearFilteredOutNodesButton : CachedBehaviour, IService 
	{
	    [SerializeField]
	    private Button _button;

        private MindMapLayoutManager _mindMapLayoutManager;
        private NodeStatesManager _nodeStatesManager;

        private void Awake()
        {
            _button.onClick.AddListener(OnClicked);
            _nodeStatesManager = ServiceLocator.Resolve<NodeStatesManager>();
            _mindMapLayoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
        }
        
        private void OnEnable()
	    {
	        // If we have filtered out nodes, enable button
            _button.gameObject.SetActive(_nodeStatesManager.GetNodesInState(LayoutNodeStateType.FilteredOut).Count > 0);
        }

        private void OnClicked()
        {
            // The state is removed before UpdateLayout so the layout pass sees the restored nodes.
            _nodeStatesManager.RemoveStateFromAllNodes(LayoutNodeStateType.FilteredOut);
            _mindMapLayoutManager.UpdateLayout();
            _button.gameObject.SetActive(false);
        }
	    

	    #region IService implementation

        public Type ServiceType => GetType();

        #endregion
	}
}
