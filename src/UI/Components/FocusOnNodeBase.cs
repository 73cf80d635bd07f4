/*
 * Asks the camera animations to focus on a mind map node, then makes this UI rect follow that node
 * on screen, sized to its projected extent. Subclasses choose the node in SelectNode by assigning
 * Node. FocusOnNode clears Node, calls SelectNode and starts the camera focus only when a node was
 * found. LateUpdate then tracks the node every frame, smoothing size and position with lerp
 * factors. Services are resolved in Awake, which runs before the optional focus in OnEnable.
 */
using Scripts.ARCoreExtensions;
using Scripts.MindMap;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
    public abstract class FocusOnNodeBase : CachedBehaviour
	{
        /// <summary> Node to focus on. </summary>
        [HideInInspector]
	    public NodeCore Node;
        /// <summary>
        /// When true, OnEnable focuses immediately.
        /// </summary>
        public bool FocusOnEnable = true;

        /// <summary>
        /// World-space height assumed for the node. LateUpdate projects half of it upward from the
        /// node's centre to measure its size on the canvas.
        /// </summary>
        [SerializeField] 
        private float _objectSizeInUnits = 1f;
        /// <summary>
        /// Per-frame interpolation weights. A value of 1 snaps straight to the target; smaller
        /// values ease toward it each frame.
        /// </summary>
        [SerializeField] 
        private Vector2 _lerpSizeVector = new Vector2(1f, 1f);
        [SerializeField]
        private Vector2 _lerpPositionVector = new Vector2(1f, 1f);

        /// <summary>
        /// Passed to the camera animation as focus distance and lerp factor. Their effect is
        /// defined there.
        /// </summary>
        public float _distanceFromObject = 5.0f;
        public float _focusLerpFactor = 2.0f;

        private MindMapCamera _mindMapCamera;
	    private CanvasManager _canvasManager;
	    private MindMapCameraAnimations _mindMapCameraAnimations;

        protected abstract void SelectNode();

        protected void Awake()
	    {
            _mindMapCamera = ServiceLocator.Resolve<MindMapCamera>();
            _canvasManager = ServiceLocator.Resolve<CanvasManager>();
            _mindMapCameraAnimations = ServiceLocator.Resolve<MindMapCameraAnimations>();
        }

        private void OnEnable()
        {
            if (FocusOnEnable)
            {
                FocusOnNode();
            }
        }

        public bool FocusOnNode()
        {
            // Node is cleared first so a node from an earlier focus is not reused when SelectNode
            // finds nothing.
            Node = null;
            SelectNode();

            if (Node == null)
	        {
                Log.Error("Failed to focus, node isn't found");
	        }
	        else
	        {
                _mindMapCameraAnimations.FocusOnTarget(Node.CachedTransform, _distanceFromObject, _focusLerpFactor);
            }

            return Node != null;
        }

	    protected void LateUpdate()
	    {
	        // With no node, the rect keeps its last size and position.
	        if (Node == null)
	        {
	            return;
	        }

            // Calculating size
	        var objectScreenPosition = _mindMapCamera.CachedCamera.WorldToScreenPoint(Node.CachedTransform.position);
	        var objectPoint = _canvasManager.ScreenPointToCanvasLocalPosition(objectScreenPosition);
	        // Projects a point half the object size above the node, along the camera's up axis.
	        // Twice its canvas distance from the centre gives the full on-screen size, used for
	        // both width and height. Example: a centre at (100,50) and up point at (100,80) give a
	        // 60x60 target.
	        var worldUpPoint = _mindMapCamera.CachedCamera.WorldToScreenPoint(Node.CachedTransform.position + 
	                                                                          _mindMapCamera.CachedTransform.up * _objectSizeInUnits / 2);
	        var worldUpLocalPoint = _canvasManager.ScreenPointToCanvasLocalPosition(worldUpPoint);
	        var objectSize = Vector2.one * Vector2.Distance(objectPoint, worldUpLocalPoint) * 2f;
            var currentObjectSize = CachedRectTransform.GetSize();
            // The lerp is applied per frame and is not scaled by time. For example, a factor of
            // 0.5 covers half the remaining gap each frame.
            objectSize.x = Mathf.Lerp(currentObjectSize.x, objectSize.x, _lerpSizeVector.x);
	        objectSize.y = Mathf.Lerp(currentObjectSize.y, objectSize.y, _lerpSizeVector.y);

            // Calculating position
            var currentCachedPosition = CachedRectTransform.localPosition;
	        currentCachedPosition.x = Mathf.Lerp(currentCachedPosition.x, objectPoint.x, _lerpPositionVector.x);
	        currentCachedPosition.y = Mathf.Lerp(currentCachedPosition.y, objectPoint.y, _lerpPositionVector.y);

            // Updating Cached Transform
            CachedRectTransform.SetSize(objectSize);
	        CachedTransform.localPosition = currentCachedPosition;
	    }
	}
}
