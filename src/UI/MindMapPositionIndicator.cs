/*
 * Keeps an edge-of-screen marker for each mind map tree whose root is off screen. It tracks a
 * VisibleTreeData per root ID in _treesData, and a marker per tree not known to be visible in
 * _activeIndicators. The navigation helper's visibility events add or remove markers, and every
 * executed, undone or redone command rebuilds both maps through Initialize. LateUpdate moves each
 * remaining marker to the screen edge its root lies beyond and rotates it by that edge. Markers
 * come from a pool and are returned all at once by Clear.
 */
using System.Collections.Generic;
using Scripts.ARCoreExtensions;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Layout;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI
{
    public class MindMapPositionIndicator : CachedBehaviour
    {
        [SerializeField]
        private GameObjectPool _indicatorsPool;

        /// <summary>
        /// Set and cleared by MindMapPositionIndicatorContainerSetter; while it is null, no marker
        /// is moved.
        /// </summary>
        public RectTransform IndicatorsContainer;

        private MindMapNavigationHelper _mindMapNavigationHelper;
        private MindMapLayoutManager _mindMapLayoutManager;
        private MindMapCamera _mindMapCamera;
        private CanvasManager _canvasManager;
        private MindMapCommander _commander;

        private readonly Dictionary<string, VisibleTreeData > _treesData = new Dictionary<string, VisibleTreeData>();
        /// <summary>
        /// Expected to hold a marker for each tree whose IsVisible is false, since UpdateIndicators
        /// indexes it directly for those trees.
        /// </summary>
        private readonly Dictionary<string, MindMapPositionMarker> _activeIndicators = new Dictionary<string, MindMapPositionMarker>();

        protected void Awake()
        {
            _commander = ServiceLocator.Resolve<MindMapCommander>();
            // Execute, undo and redo all lead to a full rebuild through Initialize.
            _commander.OnCommandExecutedAction += OnMindMapOnCommandExecuted;
            _commander.OnCommandRedoAction += OnMindMapOnCommandExecuted;
            _commander.OnCommandUndoAction += OnMindMapOnCommandExecuted;
            
            _canvasManager = ServiceLocator.Resolve<CanvasManager>();
            _mindMapCamera = ServiceLocator.Resolve<MindMapCamera>();
            _mindMapLayoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _mindMapNavigationHelper = ServiceLocator.Resolve<MindMapNavigationHelper>();
            _mindMapNavigationHelper.OnTreeBecomeVisibleAction += OnTreeBecomeVisible;
            _mindMapNavigationHelper.OnTreeBecomeInvisibleAction += OnTreeBecomeInvisible;
        }

        private void OnMindMapOnCommandExecuted(MindMapCommand mindMapCommand)
        {
            Initialize();
        }

        protected void OnDestroy()
        {
            if (_mindMapNavigationHelper != null)
            {
                _mindMapNavigationHelper.OnTreeBecomeVisibleAction -= OnTreeBecomeVisible;
                _mindMapNavigationHelper.OnTreeBecomeInvisibleAction -= OnTreeBecomeInvisible;
            }

            if (_commander != null)
            {
                _commander.OnCommandRedoAction -= OnMindMapOnCommandExecuted;
                _commander.OnCommandUndoAction -= OnMindMapOnCommandExecuted;
                _commander.OnCommandExecutedAction -= OnMindMapOnCommandExecuted;
            }
        }

        protected void LateUpdate()
        {
            UpdateIndicators();
        }

        private void UpdateIndicators()
        {
            if (IndicatorsContainer == null)
            {
                return;
            }

            foreach (var treeDataPair in _treesData)
            {
                var treeData = treeDataPair.Value;
                if (treeData.IsVisible)
                {
                    continue;
                }

                // Relies on the rule above that every non-visible tree has a marker entry.
                var indicator = _activeIndicators[treeData.RootNodeId];
                var worldPosition = _mindMapLayoutManager.GetNodeCore(treeData.RootNodeId).CachedTransform.position;
                var mainCamera = _mindMapCamera.CachedCamera;
                var viewportPoint = mainCamera.WorldToViewportPoint(worldPosition);

                //Check if treee is visible
                if (viewportPoint.x >= 0f && viewportPoint.x <= 1f && viewportPoint.y >= 0f && viewportPoint.y <= 1f)
                {
                    // The root has entered the viewport on its own, so the tree is marked visible
                    // and its marker hidden and dropped here, without waiting for the navigation
                    // helper's event.
                    treeData.IsVisible = true;
                    indicator = _activeIndicators[treeData.RootNodeId];
                    indicator.gameObject.SetActive(false);
                    _activeIndicators.Remove(treeData.RootNodeId);
                    continue;
                }

                // Multiplying by the sign of z flips points behind the camera before clamping:
                // (0.7, 0.2, -3) becomes (-0.7, -0.2) and clamps to (0, 0), while (1.3, 0.4, 5)
                // clamps to (1, 0.4) on the right edge.
                viewportPoint.x = Mathf.Clamp01(viewportPoint.x * Mathf.Sign(viewportPoint.z));
                viewportPoint.y = Mathf.Clamp01(viewportPoint.y * Mathf.Sign(viewportPoint.z));


                // Only points still strictly inside after clamping get here, such as (-0.3, -0.6,
                // -2) turning into (0.3, 0.6). x is then pushed to a side: x 0.3 gives yExtreme 0,
                // multiplier 0 and x 0, while x 0.7 gives multiplier 1/0.7 and x 1. The check
                // rules out x at 0, so the division is defined.
                if (!Mathf.Approximately(viewportPoint.x, 1f) &&
                    !Mathf.Approximately(viewportPoint.x, 0f) &&
                    !Mathf.Approximately(viewportPoint.y, 1f) &&
                    !Mathf.Approximately(viewportPoint.y, 0f))
                {
                    //Find extreme X position when Y is either 1 or 0
                    float yExtreme = viewportPoint.x > 0.5f ? 1f : 0f;
                    float multiplier = yExtreme / viewportPoint.x;
                    viewportPoint.x = Mathf.Clamp01(viewportPoint.x * multiplier);
                }
                
                var screenPosition = _mindMapCamera.CachedCamera.ViewportToScreenPoint(viewportPoint);
                // The viewport point is turned into screen pixels and then, through the canvas
                // manager, into a world position inside IndicatorsContainer.
                indicator.CachedTransform.position = _canvasManager.ScreenPointToRectTransformWorldPosition(screenPosition, IndicatorsContainer);

                // The x checks come first, so a corner such as (1, 1) takes the right-edge
                // rotation of 270 degrees rather than the top-edge 0.
                if (Mathf.Approximately(viewportPoint.x, 1f))
                {
                    indicator.CachedTransform.rotation = Quaternion.AngleAxis(270f, Vector3.forward);
                }
                else if (Mathf.Approximately(viewportPoint.x, 0f))
                {
                    indicator.CachedTransform.rotation = Quaternion.AngleAxis(90f, Vector3.forward);
                }
                else if (Mathf.Approximately(viewportPoint.y, 1f))
                {
                    indicator.CachedTransform.rotation = Quaternion.AngleAxis(0f, Vector3.forward);
                }
                else
                {
                    indicator.CachedTransform.rotation = Quaternion.AngleAxis(180f, Vector3.forward);
                }
                
                // Graphics stay hidden while the navigation helper is restarting and shown
                // otherwise. The property is written only when it differs, since its setter
                // toggles a GameObject.
                if (indicator.DisplayGraphics == _mindMapNavigationHelper.IsRestarting)
                    indicator.DisplayGraphics = !_mindMapNavigationHelper.IsRestarting;
            }
        }

        public void Initialize()
        {
            Clear();
            // Every root starts as not visible with a hidden marker; the reboot then reports the
            // visible trees through the events.
            foreach (var rootNode in _mindMapLayoutManager.RootNodes)
            {
                var treeData = new VisibleTreeData()
                {
                    Root = rootNode,
                    RootNodeId = rootNode.ID,
                    IsVisible = false,
                    VisibleNodesCount = 0
                };

                // Dictionary.Add throws ArgumentException if two roots share an ID.
                _treesData.Add(treeData.RootNodeId, treeData);
                var markerIndicator = BorrowMindMapPositionMarker();
                markerIndicator.DisplayGraphics = false;
                _activeIndicators.Add(treeData.RootNodeId, markerIndicator);
            }

            _mindMapNavigationHelper.Reboot();
            // Running once here places the markers left after the reboot straight away instead of
            // at the next LateUpdate.
            UpdateIndicators();
        }

        public void Clear()
        {
            _treesData.Clear();
            // The pool is returned in one call and the map emptied after it, so no entry is left
            // pointing at a returned marker.
            _indicatorsPool.ReturnAll();
            _activeIndicators.Clear();
        }

        private void OnTreeBecomeInvisible(VisibleTreeData visibleTreeData)
        {
            VisibleTreeData treeData;
            
            // Events for roots unknown since the last Initialize are ignored.
            if (!_treesData.TryGetValue(visibleTreeData.RootNodeId, out treeData))
                return;
            
            treeData.IsVisible = false;
            
            MindMapPositionMarker markerIndicator;
            // A tree that already has a marker keeps it; otherwise a fresh one is borrowed.
            if (_activeIndicators.TryGetValue(visibleTreeData.RootNodeId, out markerIndicator))
                return;
            
            markerIndicator = BorrowMindMapPositionMarker();

            _activeIndicators.Add(treeData.RootNodeId, markerIndicator);
        }
        
        private MindMapPositionMarker BorrowMindMapPositionMarker()
        {
            var markerIndicator = _indicatorsPool.Borrow<MindMapPositionMarker>();
            // Init turns the graphic on, so a caller that wants it hidden, such as Initialize, has
            // to switch it off afterwards.
            markerIndicator.Init();
            return markerIndicator;
        }

        private void OnTreeBecomeVisible(VisibleTreeData visibleTreeData)
        {
            VisibleTreeData treeData;
            
            if (!_treesData.TryGetValue(visibleTreeData.RootNodeId, out treeData))
                return;
            
            treeData.IsVisible = true;
            
            MindMapPositionMarker markerIndicator;
            if (!_activeIndicators.TryGetValue(visibleTreeData.RootNodeId, out markerIndicator))
                return;
            
            // The marker is deactivated and dropped from the map but not handed back to the pool
            // here; Clear returns the pool as a whole.
            markerIndicator.gameObject.SetActive(false);
            _activeIndicators.Remove(visibleTreeData.RootNodeId);
        }
    }
}
