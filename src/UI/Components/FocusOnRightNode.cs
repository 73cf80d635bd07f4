/*
 * Chooses the first direct child of the first root node in the opened map as the focus target. It
 * falls back to that root when the root has no children or the child lookup yields null. Errors
 * are logged when no map is open or the map has no roots.
 */
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
    /// <summary>
    /// Selects and focuses on node right after root node.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
	public class FocusOnRightNode : FocusOnNodeBase
	{
        protected override void SelectNode()
	    {
            var mindMapLayoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            var mindMapManager = ServiceLocator.Resolve<MindMap.MindMapManager>();
            var mapData = mindMapManager.OpenedMapData;
	        if (mapData == null)
	        {
	            Log.Error("Failed to focus on node, no map data");
                return;
	        }

            foreach (var rootNode in mapData.map.NodesTree.RootNodes)
            {
                if (rootNode.ChildrenCount > 0)
                {
                    foreach (var node in rootNode.DirectChildren)
                    {
                        Node = mindMapLayoutManager.GetNodeCore(node.data.Id);
                        // The break keeps only the first child in enumeration order.
                        break;
                    }
                }
                if (Node == null)
                {
                    Node = mindMapLayoutManager.GetNodeCore(rootNode.data.Id);
                }
                // Returns after the first root in every case, so the error below is reached only
                // when RootNodes is empty.
                return;
            }

            Log.Error("Failed to focus, no root nodes");
        }
    }
}
