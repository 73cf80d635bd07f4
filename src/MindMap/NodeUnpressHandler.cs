/*
 * Opens a radial menu for a mind-map node when a press on it is released. ProcessGameObjectHit
 * stores the node in _pressedNodeCore. With motion tracking enabled the popup opens at once.
 * Otherwise the camera first animates to focus on the node, and the popup opens from that
 * animation's finished event. OpenRadialPopup picks the simplified or the full radial menu from a
 * saved user setting and passes it to the popups manager.
 */
using Scripts.Input;
using Scripts.MindMap.Layout;
using Scripts.UI.Popups;
using Scripts.Utils;

namespace Scripts.MindMap
{
    public class NodeUnpressHandler : UnpressHandlerBase
    {
        private PopupsManager _popupsManager;

        private MindMapCameraAnimations _mindMapCameraAnimations;

        private NodeCore _pressedNodeCore;

        private ARCoreExtensions.MindMapCamera _mindMapCamera;

        protected override void Awake()
        {
            base.Awake();
            _mindMapCamera = ServiceLocator.Resolve<ARCoreExtensions.MindMapCamera>();
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
            _mindMapCameraAnimations = ServiceLocator.Resolve<MindMapCameraAnimations>();
        }

        public override int PressHandlingPriority => 4;

        protected override bool ProcessGameObjectHit(UnityEngine.GameObject obj)
        {
            var nodeCore = obj.transform.GetComponent<NodeCore>();
            // A hit object without a NodeCore is reported as not handled by this handler.
            if (nodeCore == null)
            {
                return false;
            }

            // Kept in a field because OpenRadialPopup takes no argument and may run later, from
            // the animation callback.
            _pressedNodeCore = nodeCore;
            if (UserSaveDataManager.IsMotionTrackingEnabled)
            {
                OpenRadialPopup();
            }
            else
            {
                // The popup waits for the focus animation to finish. If another node is pressed
                // first, _pressedNodeCore already points at the newer node when this callback
                // fires.
                var cameraAnimation = _mindMapCameraAnimations.FocusOnTarget(nodeCore.CachedTransform,
                    _mindMapCamera.viewCenterDistance, 10f);
                cameraAnimation.OnFinishedEvent += OpenRadialPopup;
            }

            return true;
        }

        private void OpenRadialPopup()
        {
            IPopupController radialTypePopupController;
            if (UserSaveDataManager.UseSimplifiedNodeRadialMenu)
            {
                radialTypePopupController =
                    new Scripts.UI.Popups.SimplifiedNodeRadialMenu(_pressedNodeCore);
            }
            else
            {
                radialTypePopupController = new NodeRadialPopup(_pressedNodeCore);
            }

            _popupsManager.RequestShowPopup(radialTypePopupController);
        }
    }
}
