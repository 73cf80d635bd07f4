/*
 * Backs the outline-editing popup by flattening the mind map's layout trees into one list of
 * LayoutNode rows that the view reads by row index. It also runs text search over the map, steps
 * between hits, and forwards edit, export and drag-reorder actions to the other services. Those
 * services are fetched from ServiceLocator in the constructor, so they must be registered before
 * the popup is created. The row list is rebuilt lazily: reading LayoutNodes or LayoutNodesCount
 * calls UpdateNodesData while the cached flag is false, and every executed, undone or redone
 * mind-map command clears that flag and asks the view to rebuild. The command subscriptions are
 * added in OnBeforePopupInitialized and removed in OnBeforePopupClosed.
 */
using System.Collections.Generic;
using Scripts.MindMap;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Data;
using Scripts.MindMap.Layout;
using Scripts.MindMap.UI;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Popups
{
    public class OutlineEditPopup : IOutlineEditPopupController, IPopupController
    {
        /// <summary>
        /// Static, so every instance of the popup shares one row list; a row's position here is the
        /// data index the view passes back to OnEditNode and the drag handlers. The 100 is only an
        /// initial capacity.
        /// </summary>
        private static readonly List<LayoutNode> _layoutNodes = new List<LayoutNode>(100);
        /// <summary>
        /// Maps a node ID to its row in _layoutNodes, so a search hit, which carries only a node
        /// ID, can be turned into a row to scroll to.
        /// </summary>
        private static readonly Dictionary<string, int> _layoutIndexByNodeId = new Dictionary<string, int>(100);

        private readonly MindMapLayoutManager _mindMapLayoutManager;
        /// <summary>
        /// False means _layoutNodes may be stale; it starts false so the first read builds the
        /// list.
        /// </summary>
        private bool _isNodesDataUpdated;
        private int _layoutNodesCount;
        private readonly MindMapShareManager _mindMapShareManager;
        private readonly EventDispatcher _eventDispatcher;
        private readonly MindMapManager _mindMapManager;
        private readonly PopupsManager _popupsManager;
        private readonly MindMapCommander _mindMapCommander;
        
        /// <summary>
        /// Hits of the latest search, or null before any search and after OnCancelSearch.
        /// </summary>
        private NodeSearchResult[] _nodeSearchResults;
        /// <summary>
        /// Position in _nodeSearchResults of the hit being shown; next and previous keep it between
        /// 0 and Length - 1.
        /// </summary>
        private int _currentSearchResultIndex;
        private OutlineEditPopupView _view;
        private readonly PremiumFeaturesManager _premiumFeaturesManager;
        private readonly PopupsFactory _popupsFactory;
        private readonly ARCoreExtensions.MindMapCamera _mindMapCamera;
        private MindMapCameraAnimations _mindMapCameraAnimations;

        #region IOutlineEditDataProvider

        public string MindMapName { get; private set; }
        
        #endregion

        public OutlineEditPopup()
        {
            _popupsFactory = ServiceLocator.Resolve<PopupsFactory>();
            _premiumFeaturesManager = ServiceLocator.Resolve<PremiumFeaturesManager>();
            _mindMapManager = ServiceLocator.Resolve<MindMapManager>();
            _mindMapLayoutManager = ServiceLocator.Resolve<MindMapLayoutManager>();
            _mindMapShareManager = ServiceLocator.Resolve<MindMapShareManager>();
            _eventDispatcher = ServiceLocator.Resolve<EventDispatcher>();
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
            _mindMapCommander = ServiceLocator.Resolve<MindMapCommander>();
            _mindMapCamera = ServiceLocator.Resolve<ARCoreExtensions.MindMapCamera>();
            _mindMapCameraAnimations = ServiceLocator.Resolve<MindMapCameraAnimations>();

            // OpenedMapData must be non-null when the popup is constructed. The name is read only
            // here, so it is fixed for the life of this instance.
            MindMapName = _mindMapManager.OpenedMapData.map.Name;
            SearchInputFieldValue = string.Empty;
        }

        public Popups PopupType
        {
            get { return Popups.OutlineEdit; }
        }

        public PopupView View
        {
            get { return _view; }
            set { _view = value as OutlineEditPopupView; }
        }

        public string PopupName
        {
            get { return "Outline Edit"; }
        }
        
        public string SearchInputFieldValue { get; private set; }

        /// <summary>
        /// Hands out the shared static list itself, so a later rebuild changes the contents a
        /// caller already holds.
        /// </summary>
        public List<LayoutNode> LayoutNodes
        {
            get
            {
                if (!_isNodesDataUpdated)
                {
                    UpdateNodesData();
                }

                return _layoutNodes;
            }
        }

        public int LayoutNodesCount
        {
            get
            {
                if (!_isNodesDataUpdated)
                {
                    UpdateNodesData();
                }

                return _layoutNodesCount;
            }
        }

        /// <summary>
        /// Saved on hide and before opening the edit popup; the view's Initialize passes it back to
        /// RebuildOutlineLayout to restore the scroll.
        /// </summary>
        public Vector2 ScrollPosition { get; private set; }
        public bool IsSearchPanelActivated { get; private set; }
        public string SearchResultsNumberString { get; private set; }

        public void Terminate()
        {
            
        }
        #region IOutlineEditCommandReceiver implementation

        public void OnExportToWordClicked()
        {
            // Saving comes first so the shared file includes in-memory edits. If no map is open
            // the method logs and returns without closing the popup.
            _mindMapManager.SaveOpenedMap();
            SaveData saveData = _mindMapManager.OpenedMapData;
            if (saveData == null)
            {
                Log.Error("Failed to share mind map, can't find opened mind map");
                return;
            }
            
            _eventDispatcher.DispatchOnUserAction(UserAction.ShareMindMapActivated);
            _mindMapShareManager.ShareViewMapFile(saveData.filePath, FileFormat.Outline);
            _popupsManager.RequestClose(this);
        }

        public void OnSearch(string searchString)
        {
            // Starts a new search: the hits are replaced and the cursor goes back to the first
            // hit. For example, 3 hits give "1/3", next enabled, previous disabled, and a scroll
            // to the row of hit 0.
            _nodeSearchResults = _mindMapLayoutManager.FindNodes(searchString);
            _currentSearchResultIndex = 0;
            IsSearchPanelActivated = true;
            
            if (MonoBehaviourUtils.NotNull(_view))
            {
                _view.ShowSearchPanel();
            }

            UpdateSearchResultsString();
            UpdateViewSearchNavigationButton();
            
            // Highlight and scroll to item
            if (MonoBehaviourUtils.NotNull(_view) && _nodeSearchResults != null && _nodeSearchResults.Length > 0)
            {
                _view.ScrollToItem(GetNodeLayoutIndexBySearchResultIndex(_currentSearchResultIndex));
            }
            else if (MonoBehaviourUtils.NotNull(_view))
            {
                // Nothing to scroll to; refreshes the rows so the earlier search's highlight is removed.
                _view.UpdateItemsData();
            }
        }

        public void OnEditNode(int nodeIndex)
        {
            // nodeIndex is a row in _layoutNodes. The scroll is stored first so it can be restored
            // when this popup is shown again after the edit popup.
            ScrollPosition = _view.ScrollPosition;

            EditNodePopup editNodePopup = new EditNodePopup(_layoutNodes[nodeIndex]);
            _popupsManager.RequestShowPopup(editNodePopup);
        }
        
        #endregion

        /// <summary>
        /// Numbers the rows in the order each root node enumerates its nodes. For example, roots
        /// with 3 and 2 nodes fill rows 0–2 and 3–4 and set the count to 5.
        /// </summary>
        private void UpdateNodesData()
        {
            int layoutIndex = 0;
            _layoutNodes.Clear();
            
            foreach (var rootNode in _mindMapLayoutManager.RootNodes)
            {
                foreach (var node in rootNode)
                {
                    // Indexer assignment, so a repeated ID overwrites the earlier row instead of
                    // throwing.
                    _layoutIndexByNodeId[node.ID] = layoutIndex++;
                    _layoutNodes.Add(node);
                }
            }

            _layoutNodesCount = layoutIndex;
            _isNodesDataUpdated = true;
        }

        #region IPopupController implementation

        public void OnBeforePopupHide()
        {
            ScrollPosition = _view.ScrollPosition;
        }

        public void OnBeforePopupClosed()
        {
            if (MonoBehaviourUtils.NotNull(_mindMapCommander))
            {
                _mindMapCommander.OnCommandExecutedAction -= OnMindMapCommandExecuted;
                _mindMapCommander.OnCommandRedoAction -= OnMindMapCommandExecuted;
                _mindMapCommander.OnCommandUndoAction -= OnMindMapCommandExecuted;
            }
        }

        public void OnBeforePopupInitialized()
        {
            // Removing before adding leaves exactly one handler per event even if Initialize runs
            // again on re-show, so one command does not trigger several rebuilds.
            if (MonoBehaviourUtils.NotNull(_mindMapCommander))
            {
                // Unsubscribe if already subscribed.
                _mindMapCommander.OnCommandExecutedAction -= OnMindMapCommandExecuted;
                _mindMapCommander.OnCommandRedoAction -= OnMindMapCommandExecuted;
                _mindMapCommander.OnCommandUndoAction -= OnMindMapCommandExecuted;
                
                // Subscribe.
                _mindMapCommander.OnCommandExecutedAction += OnMindMapCommandExecuted;
                _mindMapCommander.OnCommandRedoAction += OnMindMapCommandExecuted;
                _mindMapCommander.OnCommandUndoAction += OnMindMapCommandExecuted;
            }
        }

        #endregion

        /// <summary>
        /// Needs non-null hits and an index in range. It falls back to row 0 when the hit's node ID
        /// has no row.
        /// </summary>
        private int GetNodeLayoutIndexBySearchResultIndex(int searchResultIndex)
        {
            NodeSearchResult nodeSearchResult = _nodeSearchResults[searchResultIndex];
            return _layoutIndexByNodeId.TryGetValue(nodeSearchResult.NodeId, out int layoutIndex) ? layoutIndex : 0;
        }

        public void OnNextSearchResultClicked()
        {
            // Clamped at the last hit: with 3 hits, index 2 stays 2.
            _currentSearchResultIndex = Mathf.Min(_nodeSearchResults.Length - 1, _currentSearchResultIndex + 1);
            UpdateViewSearchNavigationButton();
            UpdateSearchResultsString();
            
            if (MonoBehaviourUtils.NotNull(_view) && _nodeSearchResults != null && _nodeSearchResults.Length > 0)
            {
                _view.ScrollToItem(GetNodeLayoutIndexBySearchResultIndex(_currentSearchResultIndex));
            }
        }

        public void OnPreviousSearchResultClicked()
        {
            // Clamped at the first hit, so repeated clicks stay on 0.
            _currentSearchResultIndex = Mathf.Max(0, _currentSearchResultIndex - 1);
            UpdateViewSearchNavigationButton();
            UpdateSearchResultsString();

            if (MonoBehaviourUtils.NotNull(_view) && _nodeSearchResults != null && _nodeSearchResults.Length > 0)
            {
                _view.ScrollToItem(GetNodeLayoutIndexBySearchResultIndex(_currentSearchResultIndex));
            }
        }

        private void UpdateViewSearchNavigationButton()
        {
            if (MonoBehaviourUtils.NotNull(_view))
            {
                // Next is enabled only when a later hit exists, and previous only when the cursor
                // is past the first hit. With zero hits both are disabled.
                _view.IsNextSearchResultAvailable = _currentSearchResultIndex < _nodeSearchResults.Length - 1;
                _view.IsPreviousSearchResultAvailable = _currentSearchResultIndex > 0 && _nodeSearchResults.Length != 0;
            }
        }

        private void UpdateSearchResultsString()
        {
            int searchResultsCount = _nodeSearchResults != null ? _nodeSearchResults.Length : 0;
            // Min turns zero hits into "0/0" rather than "1/0"; cursor 1 of 4 hits shows "2/4".
            SearchResultsNumberString = $"{Mathf.Min(_currentSearchResultIndex + 1, searchResultsCount)}/{searchResultsCount}";

            if (MonoBehaviourUtils.NotNull(_view))
            {
                _view.SearchResultsNavigationNumber = SearchResultsNumberString;
            }
        }

        public void OnCancelSearch()
        {
            IsSearchPanelActivated = false;
            // Clearing the hits makes IsItemHighlighted return false, and UpdateItemsData then
            // redraws the visible rows without the highlight.
            _nodeSearchResults = null;
            
            if (MonoBehaviourUtils.NotNull(_view))
            {
                _view.HideSearchPanel();
                _view.UpdateItemsData();
            }
        }

        /// <summary>
        /// Only the hit under the cursor is highlighted, not every hit.
        /// </summary>
        public bool IsItemHighlighted(LayoutNode node)
        {
            if (_nodeSearchResults == null || _nodeSearchResults.Length == 0)
            {
                return false;
            }

            NodeSearchResult currentSearchResult = _nodeSearchResults[_currentSearchResultIndex];
            return currentSearchResult.NodeId == node.ID;
        }

        public bool CanSearchString(string searchString)
        {
            // Any non-empty string counts, including whitespace.
            return searchString.Length > 0;
        }

        /// <summary>
        /// Runs for every command the commander reports, not only those started here. The view
        /// rebuilds at its current scroll, and that rebuild reads LayoutNodesCount, which
        /// regenerates the rows.
        /// </summary>
        private void OnMindMapCommandExecuted(MindMapCommand command)
        {
            _isNodesDataUpdated = false;
            
            if (MonoBehaviourUtils.NotNull(View))
            {
                _view.RebuildOutlineLayout(_view.ScrollPosition);
            }
        }

        /// <summary>
        /// Both arguments are row indices from the view's drag. Without the TextOrder feature a
        /// premium popup is shown and nothing moves. Otherwise the move goes through the commander,
        /// so OnMindMapCommandExecuted refreshes the rows.
        /// </summary>
        public void OnPlaceNodeIntoNode(int nodeToReparentIndex, int nodeToPutIntoIndex)
        {
            if (!_premiumFeaturesManager.IsFeatureUnlocked(PremiumFeatureType.TextOrder))
            {
                _popupsManager.RequestShowPopup(_popupsFactory.CreatePremiumPacksPopup(Popups.None));
                return;
            }
            
            LayoutNode nodeToDrag = _layoutNodes[nodeToReparentIndex];
            LayoutNode nodeToPutFragIn = _layoutNodes[nodeToPutIntoIndex];

            PasteCutNodesIntoNodeCommand pasteCutNodesIntoNodeCommand = new PasteCutNodesIntoNodeCommand(nodeToDrag, nodeToPutFragIn, 0);
            _mindMapCommander.Execute(pasteCutNodesIntoNodeCommand);
        }

        /// <summary>
        /// rootNodeToReplaceIndex is -1 when no root is targeted; otherwise its row is converted to
        /// that node's index among the root nodes. The new root is positioned by the layout manager
        /// relative to the camera's world view center, and the camera then focuses on it.
        /// </summary>
        public void OnPlaceAsNewRoot(int nodeToPlaceIndex, int rootNodeToReplaceIndex)
        {
            if (!_premiumFeaturesManager.IsFeatureUnlocked(PremiumFeatureType.TextOrder))
            {
                _popupsManager.RequestShowPopup(_popupsFactory.CreatePremiumPacksPopup(Popups.None));
                return;
            }
            
            int replaceRootNodeIndex = -1;

            if (rootNodeToReplaceIndex != -1)
            {
                LayoutNode rootNodeToReplace = _layoutNodes[rootNodeToReplaceIndex];
                replaceRootNodeIndex = _mindMapLayoutManager.GetRootNodeIndex(rootNodeToReplace.ID);
            }
            
            LayoutNode layoutNodeToPlace = _layoutNodes[nodeToPlaceIndex];
            Vector3 position = _mindMapLayoutManager.GetNewRootPosition(_mindMapCamera.WorldViewCenter);
            
            PasteTreeFromCutNodeCommand pasteTreeFromCutNodeCommand = new PasteTreeFromCutNodeCommand(layoutNodeToPlace, position, replaceRootNodeIndex);
            _mindMapCommander.Execute(pasteTreeFromCutNodeCommand);
            _mindMapCameraAnimations.FocusOnNode(position);
        }
    }
}
