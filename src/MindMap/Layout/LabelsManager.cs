/*
 * Manages NodeLabel visuals for nodes without image data, which are the nodes ImageLabelsManager
 * leaves out. On each UpdateVisuals it picks the selected or normal background and text color from
 * the node's state, passes in the MindMapColors and turns the label toward the mind-map camera. On
 * every LateUpdate, while any labels exist, it turns all labels toward the camera again and eases
 * each label's alpha toward a value that falls with camera distance. Awake resolves the
 * node-state, scene and color services, so these must be registered before it runs.
 */
using Scripts.MindMap.Data;
using Scripts.Utils;
using System.Linq;
using UnityEngine;
namespace Scripts.MindMap.Layout
{
    public class LabelsManager : NodeVisualElementsManager
    {
        [SerializeField]
        private float minDistance;

        [SerializeField]
        private float maxDistance;

        [SerializeField]
        [Range(0, 10)] private float powerOfDistanceCoeficient;

        [SerializeField]
        [Range(0, 10)] private float alphaInerpolation;

        [SerializeField]
        private Material _labelBackgroundNormal;

        [SerializeField]
        private Material _labelBackgroundSelected;

        [SerializeField]
        private Color _textNormalColor;

        [SerializeField]
        private Color _textSelectedColor;

        private Camera _cameraLabelsFace;
        private Transform _cameraTransform;

        private MindMapColors _mindMapColors;

        private System.Type _visualElementType;

        private NodeStatesManager _nodeStatesManager;

        protected void Awake()
        {
            _nodeStatesManager = ServiceLocator.Resolve<NodeStatesManager>();

            SceneComponents sceneComponents = ServiceLocator.Resolve<SceneComponents>();
            _cameraLabelsFace = sceneComponents.mindMapCamera;
            _cameraTransform = _cameraLabelsFace.transform;

            _mindMapColors = ServiceLocator.Resolve<MindMapColors>();
        }

        public override System.Type VisualElementType
        {
            get
            {
                return typeof(NodeLabel);
            }
        }

        public override NodeVisualElement UpdateVisuals(NodeCore core)
        {
            // A null result from the base call means the node has no label, and nothing is styled.
            var visualElement = base.UpdateVisuals(core);
            if (visualElement != null)
            {
                var nodeLabel = (NodeLabel) visualElement;
                UpdateLabelGraphics(nodeLabel);
                nodeLabel.Setup(_mindMapColors);
                nodeLabel.AdjustToCamera(_cameraTransform);
            }
            return visualElement;
        }

        private void UpdateLabelGraphics(NodeLabel label)
        {
            string nodeId = label.NodeCore.Node.ID;

            // The Linking and Selected states share the highlighted look; every other state gets
            // the normal background and text color.
            if (_nodeStatesManager.IsInState(nodeId, LayoutNodeStateType.Linking) ||
                _nodeStatesManager.IsInState(nodeId, LayoutNodeStateType.Selected))
            {
                label.SetBackgroundMaterial(_labelBackgroundSelected);
                label.TextColor = _textSelectedColor;
                return;
            }

            label.TextColor = _textNormalColor;
            label.SetBackgroundMaterial(_labelBackgroundNormal);
        }

        protected void LateUpdate()
        {
            // Skips both per-frame passes when no labels exist.
            if (_elementsByNodeId.Count == 0)
            {
                return;
            }
            MakeLabelsFaceCamera();
            UpdateLabelsAlpha();
        }

        private void UpdateLabelsAlpha()
        {
            var cameraPosition = _cameraTransform.position;

            foreach (var nodeId in _elementsByNodeId)
            {
                var nodeLabel = nodeId.Value as NodeLabel;
                float distance = Vector3.Distance(cameraPosition, nodeLabel.CachedTransform.position);

                // With min 10, max 110 and power 1, a label at distance 60 gets 1 - 50/100 = 0.5,
                // and anything nearer than min gets 1. The raised distance is still divided by the
                // plain range, so with power 2 the same label is already at 0.
                float targetAlpha = Mathf.Clamp01(1f - (Mathf.Pow(Mathf.Max(0f, distance - minDistance), powerOfDistanceCoeficient) / (maxDistance - minDistance)));
                // Lerp by alphaInerpolation times deltaTime eases alpha toward the target at a
                // rate scaled by frame time; once that factor reaches 1 the alpha snaps straight
                // to the target.
                nodeLabel.Alpha = Mathf.Lerp(nodeLabel.Alpha, targetAlpha, alphaInerpolation * Time.deltaTime);
            }
        }

        private void MakeLabelsFaceCamera()
        {
            foreach (var nodeId in _elementsByNodeId)
            {
                var nodeLabel = nodeId.Value as NodeLabel;
                nodeLabel.AdjustToCamera(_cameraTransform);
            }
        }

        protected override bool IsVisualRequired(NodeCore core)
        {
            // Text nodes only; image nodes get their labels from ImageLabelsManager.
            return core.Node.ImageData == null;
        }
    }
}
