/*
 * Marks the node that the mind map rotates around. Setup assigns the node, resets the spinning
 * child, copies the node's local scale and activates the indicator. Each Update follows the node's
 * position, turns to face along the camera's view line without roll, and spins the inner transform
 * at _rotationSpeed degrees per second. The indicator hides itself whenever it has no node or the
 * node is inactive.
 */
using Scripts.ARCoreExtensions;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
    public class MindMapRotationCenterIndicator : CachedBehaviour
    {
        [SerializeField][Range(0, 360)] private float _rotationSpeed;
        [SerializeField] private Transform _rotatingTransform;

        private NodeCore _nodeCore;
        private MindMapCamera _mindMapCamera;

        private void Awake()
        {
            _mindMapCamera = ServiceLocator.Resolve<MindMapCamera>();

            if (_nodeCore == null)
            {
                gameObject.SetActive(false);
            }
        }

        public void Setup(NodeCore target)
        {
            _nodeCore = target;
            _rotatingTransform.localRotation = Quaternion.identity;
            CachedTransform.localScale = _nodeCore.CachedTransform.localScale;
            gameObject.SetActive(true);
        }

        private void Update()
        {
            if (_nodeCore == null || !_nodeCore.gameObject.activeSelf)
            {
                gameObject.SetActive(false);
                return;
            }

            CachedTransform.position = _nodeCore.CachedTransform.position;
            // The view direction runs from the camera to the indicator, so the indicator's forward
            // axis points away from the camera.
            var viewDirection = CachedTransform.position - _mindMapCamera.CachedTransform.position;
            var targetRotation = Quaternion.LookRotation(viewDirection);
            var eulerRotation = targetRotation.eulerAngles;
            // Zeroing the Euler z angle removes roll, keeping yaw and pitch toward the camera.
            eulerRotation.z = 0;
            CachedTransform.rotation = Quaternion.Euler(eulerRotation);
            // Scaling by deltaTime makes the spin frame-rate independent. At 90 degrees per second
            // and 60 fps, each frame adds 1.5°.
            _rotatingTransform.Rotate(Vector3.forward, _rotationSpeed * Time.deltaTime, Space.Self);
        }
    }
}
