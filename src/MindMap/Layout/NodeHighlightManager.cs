/*
 * Manages the highlight effects of nodes without image data that are cut, search results or new,
 * and turns them toward the mind map camera every LateUpdate. Expired states are removed before
 * each visual update. When an effect reports expiry, the manager runs its update again for that
 * core, or disables the effect if it no longer has a core.
 */
using System;
using Scripts.MindMap.Data;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class NodeHighlightManager : NodeVisualElementsManager
    {
        private Camera _cameraToFace;
        private Type _visualElementType;
        private NodeStatesManager _nodeStatesManager;

        protected void Awake()
        {
            _nodeStatesManager = ServiceLocator.Resolve<NodeStatesManager>();

            SceneComponents sceneComponents = ServiceLocator.Resolve<SceneComponents>();
            _cameraToFace = sceneComponents.mindMapCamera;
        }

        protected void LateUpdate()
        {
            if (_elementsByNodeId.Count == 0) {
                return;
            }

            MakeEffectsFaceCamera();
        }

        private void MakeEffectsFaceCamera()
        {
            Transform cameraTransform = _cameraToFace.transform;
            foreach (NodeHighlightEffect effect in _elementsByNodeId.Values) {
                effect.FaceCamera(cameraTransform);
            }
        }

        public override Type VisualElementType
        {
            get { return typeof(NodeHighlightEffect); }
        }

        public override NodeVisualElement UpdateVisuals(NodeCore core)
        {
            // Expired states are removed first, so IsVisualRequired only sees states that are
            // still live.
            _nodeStatesManager.RemoveExpiredStates(core.Node.ID);
            NodeVisualElement element = base.UpdateVisuals(core);
            if (element != null) {
                var effect = (NodeHighlightEffect)element;
                // Lets the effect ask for a new evaluation when none of its states hold any more.
                // Clear on the effect drops this handler.
                effect.OnExpired += OnEffectExpired;
            }

            return element;
        }

        private void OnEffectExpired(NodeHighlightEffect nodeHighlightEffect)
        {
            // An effect still attached to a core is evaluated again through the usual path. A
            // detached one is disabled directly.
            if (nodeHighlightEffect.NodeCore != null) {
                UpdateVisuals(nodeHighlightEffect.NodeCore);
            }
            else {
                DisableElement(nodeHighlightEffect);
            }
        }

        protected override bool IsVisualRequired(NodeCore core)
        {
            return core.Node.ImageData == null && CheckIfStateRequiresHighlighting(core);
        }

        protected bool CheckIfStateRequiresHighlighting(NodeCore core)
        {
            string nodeId = core.Node.ID;
            return _nodeStatesManager.IsInState(nodeId, LayoutNodeStateType.Cut) || _nodeStatesManager.IsInState(nodeId, LayoutNodeStateType.FindTarget) ||
                    _nodeStatesManager.IsInState(nodeId, LayoutNodeStateType.New);
        }
    }
}
