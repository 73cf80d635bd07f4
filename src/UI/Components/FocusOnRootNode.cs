/*
 * Chooses the NodeCore of the first root node in the opened map as the focus target, logging an
 * error when no map is open or the map has no roots.
 */
using Scripts.MindMap;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
    /// <summary>
    /// Selects and focuses on root node.
    /// </summary>
	public class FocusOnRootNode : FocusOnNodeBase 
	{
        protected override void SelectNode()
	    {
	        var mindMapLayoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            var mindMapManager = ServiceLocator.Resolve<MindMapManager>();
            var mapData = mindMapManager.OpenedMapData;
            if (mapData == null)
	        {
	            Log.Error("Failed to focus on node, no map data");
                return;
	        }

            // The loop exits on its first item. It either takes the first root or falls through to
            // the error when RootNodes is empty.
            foreach (var node in mapData.map.NodesTree.RootNodes)
	        {
                Node = mindMapLayoutManager.GetNodeCore(node.data.Id);
                return;
	        }

            Log.Error("Failed to focus, no root nodes");
        }
    }
}
