/*
 * Owns the action menus of nodes and animates them every LateUpdate. Each menu is turned toward
 * the mind map camera and faded by its distance from that camera. IsVisualRequired picks which
 * nodes get a menu: nodes without image data that are folded or have a hyperlink, a jump link or a
 * memo. Every stored element is cast to NodeActionMenu.
 */
using System;
using System.Collections.Generic;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap.Layout
{
    public class NodeActionMenuManager : NodeVisualElementsManager
    {
        [SerializeField]
        private float _minDistance;
        [SerializeField]
        private float _maxDistance;

        private Camera _cameraMenusFace;
        private Type _visualElementType;

        protected void Awake()
        {
            SceneComponents sceneComponents = ServiceLocator.Resolve<SceneComponents>();
            _cameraMenusFace = sceneComponents.mindMapCamera;
        }

        protected void LateUpdate()
        {
            if (_elementsByNodeId.Count == 0) {
                return;
            }

            MakeMenusFaceCamera();
            UpdateMenusAlpha();
        }

        private void UpdateMenusAlpha()
        {
            Vector3 cameraPosition = _cameraMenusFace.transform.position;

            foreach (KeyValuePair<string, NodeVisualElement> kvp in _elementsByNodeId) {
                var nodeActionMenu = kvp.Value as NodeActionMenu;
                float distance = Vector3.Distance(cameraPosition, nodeActionMenu.CachedTransform.position);
                // Full opacity up to _minDistance, then a linear fade that reaches zero at
                // _maxDistance. With min 2, max 12 and distance 7: 1 − 5/10 = 0.5. A distance of 1
                // gives 1, and 20 is clamped to 0.
                float newAlpha = Mathf.Clamp01(1 - Mathf.Max(0, distance - _minDistance) / (_maxDistance - _minDistance));
                // Changes below 0.05 are skipped, so small camera moves don't rewrite every canvas
                // group.
                if (Mathf.Abs(newAlpha - nodeActionMenu.Alpha) < 0.05f) {
                    continue;
                }

                nodeActionMenu.Alpha = newAlpha;
            }
        }

        private void MakeMenusFaceCamera()
        {
            Transform cameraMenusFaceTransform = _cameraMenusFace.transform;
            foreach (KeyValuePair<string, NodeVisualElement> kvp in _elementsByNodeId) {
                var nodeActionMenu = kvp.Value as NodeActionMenu;
                nodeActionMenu.FaceCamera(cameraMenusFaceTransform);
            }
        }

        public override Type VisualElementType
        {
            get { return typeof(NodeActionMenu); }
        }

        protected override bool IsVisualRequired(NodeCore core)
        {
            return core.Node.ImageData == null && (core.Node.IsFolded || core.Node.HasHyperlink || core.Node.HasLinkToNode ||
                    !string.IsNullOrEmpty(core.Node.Memo));
        }
    }
}
