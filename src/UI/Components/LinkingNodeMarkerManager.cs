/*
 * Places two markers and a connecting line over a pair of mind-map nodes while one node is being
 * linked to another. Awake resolves the camera services. It hides the object if LinkingCore is
 * still unset. While enabled, LateUpdate runs every frame and also on each camera animation tick
 * through the subscribed event. Each marker is offset from its node along the direction between
 * the two nodes. The line is stretched between the markers and rolled to face the camera. With no
 * LinkToCore, only the linking marker is shown.
 */
using UnityEngine;
using Scripts.ARCoreExtensions;
using Scripts.MindMap;
using Scripts.Utils;
using Scripts.MindMap.Layout;

namespace Scripts.UI.Components
{
    public class LinkingNodeMarkerManager : MonoBehaviour, IService
    {
        [SerializeField] private RectTransform _linkingNodeMarker;
        [SerializeField] private RectTransform _linkToNodeMarker;
        [SerializeField] private RectTransform _linkingLine;

        private MindMapCamera _mindMapCamera;
        private MindMapCameraAnimations _mindMapCameraAnimations;

        public NodeCore LinkingCore { get; set;}
        public NodeCore LinkToCore { get; set;}

        protected void Awake()
        {
            _mindMapCamera = ServiceLocator.Resolve<MindMapCamera>();
            _mindMapCameraAnimations = ServiceLocator.Resolve<MindMapCameraAnimations>();

            // LinkingCore has to be assigned before the object is first activated, otherwise the
            // object deactivates itself here.
            if (LinkingCore == null)
            {
                gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            // Hooking LateUpdate to the animation tick keeps the markers in place during camera
            // animations. The handler is removed in OnDisable, so a disabled manager is not driven
            // by the event.
            _mindMapCameraAnimations.OnAnimationTickEvent += LateUpdate;
        }

        private void OnDisable()
        {
            _mindMapCameraAnimations.OnAnimationTickEvent -= LateUpdate;
        }

        protected void LateUpdate()
        {
            // With a target, this is the unit direction from the target node to the linking node.
            // Without one, the fixed vector (-1, -1, 0) is passed as it is, not normalized.
            var center = LinkToCore != null ? (LinkingCore.CachedTransform.position - LinkToCore.CachedTransform.position).normalized : new Vector3(-1, -1);
            // The attachment offset is scaled by 1.5 to push the marker beyond the node's edge.
            // For example, an offset of (0.2, 0, 0) places the marker 0.3 units along X from the
            // node's position.
            var boxPosition = LinkingCore.CachedTransform.position + LinkingCore.GetAttachmentPoint(center) * 1.5f;
            _linkingNodeMarker.position = boxPosition;

            if (LinkToCore != null)
            {
                _linkToNodeMarker.gameObject.SetActive(true);
                // Same placement as the linking marker, but with the reversed direction, from the
                // linking node toward the target.
                var boxPosition2 = LinkToCore.CachedTransform.position + LinkToCore.GetAttachmentPoint((LinkToCore.CachedTransform.position - LinkingCore.CachedTransform.position).normalized) * 1.5f;
                _linkToNodeMarker.position = boxPosition2;

                _linkingLine.gameObject.SetActive(true);
                // The line's width is the distance between the two markers, measured from their
                // local positions.
                _linkingLine.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Vector3.Distance(_linkingNodeMarker.localPosition, _linkToNodeMarker.localPosition));
                var normal = (LinkingCore.CachedTransform.position - LinkToCore.CachedTransform.position).normalized;
                _linkingLine.position = Vector3.Lerp(boxPosition, boxPosition2, 0.5f);
                // LookRotation with the node-to-node direction points the line's Z axis along the
                // link. The roll is then fixed below.
                _linkingLine.rotation = Quaternion.LookRotation(normal);

                // A point one unit in front of the camera is converted into the line's local
                // space. Zeroing z projects it onto the line's XY plane.
                var localDir = _linkingLine.InverseTransformPoint(_mindMapCamera.CachedTransform.position + _mindMapCamera.CachedTransform.forward);
                localDir.z = 0; // Project on plane on Z axis
                // Acos gives an unsigned angle from 0 to 180. Mirroring it to 360 minus the angle
                // when x > 0 covers the full circle. For example, localDir (1, 1) gives 45°, which
                // becomes 315°, and rotating local up by 315° turns it toward (1, 1), so the
                // line's up faces the camera point.
                var angle = Mathf.Acos(Vector3.Dot(localDir.normalized, Vector3.up)) * Mathf.Rad2Deg;
                if (localDir.x > 0)
                {
                    angle = 360f - angle;
                }
                _linkingLine.Rotate(Vector3.forward, angle);
            }
            else
            {
                _linkToNodeMarker.gameObject.SetActive(false);
                _linkingLine.gameObject.SetActive(false);
            }
        }

        public System.Type ServiceType
        {
            get
            {
                return GetType();
            }
        }
    }
}
