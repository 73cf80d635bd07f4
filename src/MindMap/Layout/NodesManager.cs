/*
 * Gives each node without ImageData a NodeView, the opposite test to NodeImagesManager, and colors
 * its renderer. Filtered-out nodes get one shared material; other nodes get a material from
 * _nodeNormal, indexed by the node's custom color id, or by its ColorId when the custom id is -1.
 */
using System;
using Scripts.MindMap.Data;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class NodesManager : NodeVisualElementsManager
    {
        [SerializeField]
        private NodeMaterialsPool _nodeNormal;
        [SerializeField]
        private Material _filteredOutMaterial;
        private Type _visualElementType;
        
        private NodeStatesManager _nodeStatesManager;

        protected void Awake()
        {
            _nodeStatesManager = ServiceLocator.Resolve<NodeStatesManager>();
            var mindMapColors = ServiceLocator.Resolve<MindMapColors>();
            // The material pool is given the mind-map colors once, when this component wakes.
            _nodeNormal.SetColors(mindMapColors);
        }

        protected override bool IsVisualRequired(NodeCore core)
        {
            return core.Node.ImageData == null;
        }

        public override Type VisualElementType => typeof(NodeView);

        public override NodeVisualElement UpdateVisuals(NodeCore core)
        {
            NodeVisualElement element = base.UpdateVisuals(core);
            if (element != null)
            {
                UpdateNodeGraphics(element as NodeView);
            }

            return element;
        }

        private void UpdateNodeGraphics(NodeView view)
        {
            LayoutNode node = view.NodeCore.Node;
            // A filtered-out node ignores its colors entirely.
            if (_nodeStatesManager.IsInState(node.ID, LayoutNodeStateType.FilteredOut))
            {
                view.nodeRenderer.sharedMaterial = _filteredOutMaterial;
                return;
            }

            view.nodeRenderer.sharedMaterial = _nodeNormal[node.CustomColorId != -1 ? node.CustomColorId : node.ColorId];
        }
    }
}
