/*
 * Runs a tutorial step that holds the camera at a fixed serialized position until the user taps
 * the center button. The tap stops camera animations and flies the camera to the first root node,
 * if the layout has one. The tutorial is then completed even when there is no root node.
 */
using Scripts.ARCoreExtensions;
using Scripts.MindMap;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.FirstTimeFlowTutorial
{
    public class TapToCenterCameraPanel : FirstTimeFlowPanel
    {
        [SerializeField]
        private Button _centerButton;
        [SerializeField]
        private TMPro.TextMeshProUGUI _hint;

        [SerializeField]
        private Vector3 _lockCameraPosition;

        private MindMapCamera _mindMapCamera;
        private MindMapCameraAnimations _mindMapCameraAnimations;
        private MindMapLayoutManager _mindMapLayoutManager;

        protected void Awake()
        {
            _centerButton.onClick.AddListener(OnCalibrateClicked);

            _mindMapCamera = ServiceLocator.Resolve<MindMapCamera>();
            _mindMapCameraAnimations = ServiceLocator.Resolve<MindMapCameraAnimations>();
            _mindMapLayoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
        }

        public override void UpdateLanguage()
        {
            base.UpdateLanguage();
            _hint.text = LocalizationManager["tutorial_tap_to_center_mind_map"];
        }

        public override void Show()
        {
            base.Show();
            _mindMapCameraAnimations.LockCameraInPosition(_lockCameraPosition);
        }

        private void OnCalibrateClicked()
        {
            _mindMapCameraAnimations.StopCameraAnimations();
            // Only the first root node is wanted, so the enumerator is advanced once. An empty
            // root collection yields null, which skips the camera focus but still reaches
            // CompleteTutorial().
            var rootNodesEnumerator = _mindMapLayoutManager.RootNodes.GetEnumerator();
            LayoutNode rootNode = rootNodesEnumerator.MoveNext() ? rootNodesEnumerator.Current : null;
            if (rootNode != null)
            {
                NodeCore rootNodeCore = _mindMapLayoutManager.GetNodeCore(rootNode.ID);
                // The camera keeps its usual view-center distance, and 20f is passed straight
                // through to the focus animation.
                _mindMapCameraAnimations.FocusOnTarget(rootNodeCore.CachedTransform, _mindMapCamera.viewCenterDistance, 20f);
            }

            CompleteTutorial();
        }
    }
}
