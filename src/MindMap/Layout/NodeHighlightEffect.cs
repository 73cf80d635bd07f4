/*
 * Colors a sprite around a node to show its state. Cut takes precedence over search result, which
 * takes precedence over new. When none of these applies, OnExpired is raised. If a state has an
 * end time, a coroutine re-checks just after it expires: it removes expired states and refreshes
 * again. The effect then either changes color or expires.
 */
using System;
using System.Collections;
using Scripts.MindMap.Data;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    [RequireComponent(typeof(Animator))]
    public class NodeHighlightEffect : NodeVisualElement
    {
        [SerializeField]
        private SpriteRenderer _renderer;

        private MindMapColors _mindMapColors;
        private NodeStatesManager _nodeStatesManager;

        public event Action<NodeHighlightEffect> OnExpired;

        public Color Color
        {
            set
            {
                // Only the hue is replaced; the renderer's current alpha is kept.
                value.a = _renderer.color.a;
                _renderer.color = value;
            }
        }

        protected void Awake()
        {
            _nodeStatesManager = ServiceLocator.Resolve<NodeStatesManager>();
            _mindMapColors = ServiceLocator.Resolve<MindMapColors>();
        }

        protected void OnEnable()
        {
            // Restarts the Animator from its default state each time the effect is enabled.
            CachedAnimator.Rebind();
        }

        public override void Refresh()
        {
            LayoutNode node = NodeCore.Node;
            ApplyStateEffect(node);
        }

        public override void OnPositionUpdated()
        {
        }

        private void ApplyStateEffect(LayoutNode node)
        {
            // The order of these checks sets the precedence. A node that is both cut and new shows
            // the cut color.
            if (ValidateNodeState(node, LayoutNodeStateType.Cut)) {
                Color = _mindMapColors.NodeCutColor;
            }
            else if (ValidateNodeState(node, LayoutNodeStateType.FindTarget)) {
                Color = _mindMapColors.NodeSearchResultColor;
            }
            else if (ValidateNodeState(node, LayoutNodeStateType.New)) {
                Color = _mindMapColors.NewNodeColor;
            }
            else {
                OnExpired?.Invoke(this);
            }
        }

        private bool ValidateNodeState(LayoutNode node, LayoutNodeStateType stateType)
        {
            if (!_nodeStatesManager.IsInState(node.ID, stateType)) {
                return false;
            }

            LayoutNodeState nodeState = _nodeStatesManager.GetNodeState(node.ID, stateType);
            // An EndTime of zero or less means no timed expiry. Otherwise the re-check waits 0.001
            // s past the end. With EndTime 10.0 and Time.time 8.5, the delay is 1.501 s.
            if (nodeState.EndTime > 0) {
                StartCoroutine(DelayedCheckStates(0.001f + nodeState.EndTime - Time.time));
            }

            return true;
        }

        public virtual void FaceCamera(Transform cameraTransform)
        {
            Vector3 dirDifference = CachedTransform.position - cameraTransform.position;
            Quaternion faceCameraRotation = Quaternion.LookRotation(dirDifference);
            CachedTransform.rotation = faceCameraRotation;
        }

        public override void Clear()
        {
            base.Clear();
            OnExpired = null;
        }

        private IEnumerator DelayedCheckStates(float delay)
        {
            yield return new WaitForSeconds(delay);
            // NodeCore can be null if the effect was cleared while it waited.
            if (NodeCore != null) {
                _nodeStatesManager.RemoveExpiredStates(NodeCore.Node.ID);
            }

            Refresh();
        }
    }
}
