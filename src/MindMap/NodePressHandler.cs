/*
 * Reacts to a press on a node by opening a radial popup for it. With motion tracking enabled the
 * popup opens at once. Otherwise the camera first animates to the node, and the popup opens when
 * that animation finishes. The pressed node is kept in a field so the deferred callback knows
 * which node to use, and a user setting picks the simplified or the full radial menu.
 */
using Scripts.Input;
using Scripts.MindMap.Layout;
using Scripts.UI.Popups;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.MindMap
{
    public class NodePressHandler : PressHandlerBase
    {
        
        private PopupsManager _popupsManager;
        private MindMapCameraAnimations _mindMapCameraAnimations;
        private NodeCore _pressedNodeCore;

        protected override void Awake()
        {
            base.Awake();
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
            _mindMapCameraAnimations = ServiceLocator.Resolve<MindMapCameraAnimations>();
        }

        public override int PressHandlingPriority
        {
            get { return 4; }
        }
        
        protected override bool ProcessGameObjectHit(GameObject obj)
        {
            // Objects without a NodeCore make this return false and are not handled here.
            NodeCore nodeCore = obj.transform.GetComponent<NodeCore>();
            
            if (nodeCore == null)
            {
                return false;
            }

            _pressedNodeCore = nodeCore;

            if (UserSaveDataManager.IsMotionTrackingEnabled)
            {
                OpenRadialPopup();
            }
            else
            {
                CameraAnimation animation = _mindMapCameraAnimations.FocusOnTarget(nodeCore.CachedTransform, 20f, 10f);
                // The popup waits for the camera animation's finish event rather than opening at
                // once.
                animation.OnFinishedEvent += OpenRadialPopup;
            }

            return true;
        }

        private void OpenRadialPopup()
        {
            Debug.Log("Open Radial Popup");
            IPopupController popup;
            if (UserSaveDataManager.UseSimplifiedNodeRadialMenu)
            {
                popup = new SimplifiedNodeRadialMenu(_pressedNodeCore);
            }
            else
            {
                popup = new NodeRadialPopup(_pressedNodeCore);
            }
            
            _popupsManager.RequestShowPopup(popup);
        }
        
    }
}
