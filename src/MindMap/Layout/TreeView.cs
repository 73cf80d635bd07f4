/*
 * Places the tree's root transform in the world. It follows an ARCore anchor when AR tracking is
 * available and uses the raw layout position otherwise. Setup records the root's layout position
 * as the reference point, releases any old anchor, tries to create a new one, and snaps into
 * place. Each frame, UpdateLayout moves toward the anchor's position plus the root's offset from
 * that reference, and recreates the anchor once its tracking has stopped.
 */
using GoogleARCore;
using UnityEngine;
using Scripts.Utils;
using Scripts.Utils.ARCore;

namespace Scripts.MindMap.Layout
{
    public class TreeView : CachedBehaviour
    {
        public LayoutNode Root;
        private Transform _anchorTransform;
        [SerializeField] private float _positionLerpFactor;

        private GoogleARCore.Anchor _anchor;

        private bool IsAnchorInitialized { get; set; }
        
        private ARCoreManager _arCoreManager;
        private PermissionsManager _permissionsManager;

        private Vector3 _initialAnchorPosition;

        protected void Awake()
        {
            _permissionsManager = ServiceLocator.Resolve<PermissionsManager>();
            _arCoreManager = ServiceLocator.Resolve<ARCoreManager>();
        }

        public void Setup(LayoutNode root)
        {
            Root = root;
            _initialAnchorPosition = Root.LocalLayoutPosition;
            ReleaseAnchor();
            if (!_permissionsManager.ShouldRequestARPermissions
                && _arCoreManager.IsConnected
                && Session.Status == GoogleARCore.SessionStatus.Tracking)
            {
                CreateAnchor();
            }
            else
            {
                _anchorTransform = null;
            }
            // Lerp 1 snaps to the target on setup; per-frame updates move by the serialized factor per
            // second.
            UpdateLayout(1f);
        }

        /// <summary>
        /// Releases the anchor without clearing _anchor; once re-enabled, the next tracking
        /// UpdateLayout sees no initialized anchor and creates one.
        /// </summary>
        private void OnDisable()
        {
            if (IsAnchorInitialized)
            {
                _arCoreManager.ReleaseAnchor(_anchor);
                IsAnchorInitialized = false;
            }
        }

        public void UpdateLayout()
        {
            UpdateLayout(_positionLerpFactor * Time.deltaTime);
        }

        public void UpdateLayout(float lerp)
        {
            // In the editor, or without AR permissions, connection or motion tracking, the layout
            // position is used directly with no smoothing.
            if (Application.isEditor || !_arCoreManager.IsPermissionsGranted || !_arCoreManager.IsConnected || !_arCoreManager.IsMotionTrackingEnabled)
            {
                CachedTransform.position = Root.LocalLayoutPosition;
            }
            else
            {
                // While the session is not tracking, both position and rotation are left as they
                // were.
                if (Session.Status.IsNotInitialized() || Session.Status != GoogleARCore.SessionStatus.Tracking)
                {
                    return;
                }

                if (!IsAnchorInitialized || _anchor.TrackingState == GoogleARCore.TrackingState.Stopped)
                {
                    ReleaseAnchor();
                    CreateAnchor();
                }

                // Keeps the last position when no anchor could be created.
                if (!IsAnchorInitialized)
                {
                    return;
                }

                // The target is the anchor position shifted by how far the root has moved since
                // Setup; e.g. anchor (0, 0, 2), initial (1, 0, 0) and current layout (1, 1, 0)
                // target (0, 1, 2). A lerp of 1 jumps straight there.
                CachedTransform.position = Vector3.Lerp(CachedTransform.position, _anchorTransform.position - _initialAnchorPosition + Root.LocalLayoutPosition, lerp);
            }
            CachedTransform.rotation = Quaternion.Euler(Root.Rotation);
        }

        private void Update()
        {
            UpdateLayout();
        }

        public void Clear()
        {
            Root = null;
        }

        private void CreateAnchor()
        {
            GoogleARCore.Anchor anchor = _arCoreManager.CreateAnchor(Root.LocalLayoutPosition, Quaternion.identity);
            if (anchor != null)
            {
                _anchorTransform = anchor.transform;
                _anchor = anchor;
                IsAnchorInitialized = true;
            }
        }

        private void ReleaseAnchor()
        {
            if (IsAnchorInitialized)
            {
                _arCoreManager.ReleaseAnchor(_anchor);
                _anchor = null;
                IsAnchorInitialized = false;
            }
        }
    }
}
