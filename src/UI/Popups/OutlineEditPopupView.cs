/*
 * Draws the outline popup as a recycled list: a fixed pool of OutlineNodeItem rows is given to
 * OptimizedLayout, which calls ProvideDataForItem to fill each row from the controller's
 * LayoutNodes by data index. Button and input events are forwarded to the
 * IOutlineEditPopupController, and search state, scroll position and highlighting are read back
 * from it. While a node is dragged, the dragged range of rows is replaced by placeholder rows and
 * the layout is rebuilt. Drag end or interruption clears the placeholders and rebuilds again.
 * Controller must be set before Initialize, which calls into it at once.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Scripts.CalsaTo.MobileInputKeyboard;
using Scripts.MindMap;
using Scripts.MindMap.Layout;
using Scripts.MindMap.UI;
using Scripts.UI.Components.OptimizedLayout;
using Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public partial class OutlineEditPopupView : PopupView, IOptimizedLayoutItemsDataProvider
    {
        [SerializeField] private OutlineEditPopupDragController _dragController;
        [SerializeField] private OptimizedLayoutDragEventsDispatcher _dragEventsDispatcher;
        [SerializeField] private TextMeshProUGUI _title;
        [SerializeField] private Button _exportToWord;
        [SerializeField] private GameObjectPool _nodeItemsPool;
        /// <summary>
        /// Number of pooled row objects that are recycled across the whole list, independent of how
        /// many nodes there are.
        /// </summary>
        [SerializeField] private int _nodeItemsCount = 20;
        /// <summary>
        /// Rows whose node Depth is below this hide the depth indicator.
        /// </summary>
        [SerializeField] private int _minDepthToShowDepthIndicator;
        [FormerlySerializedAs("optimizedLayout")] [SerializeField] private Components.OptimizedLayout.OptimizedLayout _optimizedLayout;
        [SerializeField] private OutlineNodeItemSizeCalculator _outlineNodeItemSizeCalculator;

        [Header("Search panel")]
        [SerializeField] private Button _nextSearchResult;
        [SerializeField] private Button _previousSearchResult;
        [SerializeField] private InputFieldWithCustomKeyboard _searchInputField;
        [Header("Search input field tween settings")]
        [SerializeField] private Vector2 _searchInputFieldShrinkedSize = new Vector2(652f, 108f);
        [SerializeField] private Vector2 _searchInputFieldStretchedSize = new Vector2(1010f, 108f);
        [SerializeField] private float _searchInputFieldTweenDuration = 0.2f;
        [SerializeField] private TextMeshProUGUI _searchResultsNumber;
        [SerializeField] private Button _searchByText;
        [SerializeField] private Button _cancelSearch;
        [SerializeField] private Canvas _searchPanelCanvas;
        
        private IOutlineEditPopupController _controller;
        private RectTransform _searchInputFieldRectTransform;
        /// <summary>
        /// Placeholder rows for the current drag in list order; an entry's DataIndex is not
        /// necessarily first index plus its position, because deeper descendants are skipped.
        /// </summary>
        private readonly List<ItemPlaceholderData> _placeholderItems = new List<ItemPlaceholderData>();
        /// <summary>
        /// Data-index range of the dragged rows, inclusive; both are -1 when no drag is in
        /// progress.
        /// </summary>
        private int _firstPlaceholderNodeDataIndex;
        private int _lastPlaceholderNodeDataIndex;

        private struct ItemPlaceholderData
        {
            public int DataIndex;
            public int ChildrenCount;
            public int NodeDepth;
            public Vector2 ItemSize;
        }
        
        #region IPopupView

        public override Popups PopupType { get { return Popups.OutlineEdit; } }
    
        public override IPopupController Controller
        {
            get { return _controller; }
            set { _controller = value as IOutlineEditPopupController; }
        }

        public bool IsNextSearchResultAvailable
        {
            set { _nextSearchResult.interactable = value; }
        }

        public bool IsPreviousSearchResultAvailable
        {
            set { _previousSearchResult.interactable = value; }
        }

        public string SearchResultsNavigationNumber
        {
            set { _searchResultsNumber.text = value; }
        }

        public Vector2 ScrollPosition { get { return _optimizedLayout.ScrollPosition; } }

        public override void Initialize()
        {
            // Resets the placeholder range so a drag left over from a hidden session is not
            // redrawn.
            _lastPlaceholderNodeDataIndex = _firstPlaceholderNodeDataIndex = -1;
            _dragController.OutlineEditPopupController = _controller;
            // Subscribes the controller to mind-map commands before any rows are built.
            _controller.OnBeforePopupInitialized();
            _title.text = _controller.MindMapName;

            _searchInputField.text = _controller.SearchInputFieldValue;
            _searchByText.interactable = _controller.CanSearchString(_controller.SearchInputFieldValue);
            _searchResultsNumber.text = _controller.SearchResultsNumberString;

            if (_controller.IsSearchPanelActivated)
            {
                ShowSearchPanel();
            }
            else
            {
                HideSearchPanel();
            }

            // Uses the scroll the controller saved on hide or edit, so reopening returns to the
            // same place.
            RebuildOutlineLayout(_controller.ScrollPosition);
        }

        /// <summary>
        /// Both overloads add item data before initializing the layout, so the layout starts with a
        /// full item set.
        /// </summary>
        public void RebuildOutlineLayout(int showAtIndex)
        {
            RebuildItems();
            _optimizedLayout.Initialize(this, showAtIndex);
        }

        public void RebuildOutlineLayout(Vector2 scrollPosition)
        {
            RebuildItems();
            _optimizedLayout.Initialize(this, scrollPosition);
        }

        /// <summary>
        /// Feeds the layout one entry per row, pooling rows again first if the layout's ItemsCount
        /// differs from _nodeItemsCount. Inside the drag range the i-th slot takes the i-th
        /// placeholder and surplus slots are dropped. For example, range 5–9 with placeholders for
        /// data 5, 6 and 9 adds 5, 6 and 9, skips 8 and 9, and shrinks the count by 2.
        /// </summary>
        private void RebuildItems()
        {
            if (_optimizedLayout.ItemsCount != _nodeItemsCount)
            {
                InitializeItemsList();
            }

            int itemLayoutIndex = 0;
            int layoutNodesNotPlaceholderCount = 0;
            for (int i = 0; i < _controller.LayoutNodesCount; i++)
            {
                if (i >= _firstPlaceholderNodeDataIndex && i <= _lastPlaceholderNodeDataIndex)
                {
                    // Calculate placeholder index
                    int placeholderIndex = i - _firstPlaceholderNodeDataIndex;
                    if (placeholderIndex >= _placeholderItems.Count)
                    {
                        // Skipped slots do not reach the counter below, so the item count excludes
                        // collapsed descendants.
                        continue;
                    }

                    ItemPlaceholderData placeholderData = _placeholderItems[placeholderIndex];
                    _optimizedLayout.AddItem(itemLayoutIndex++, placeholderData.DataIndex, placeholderData.ItemSize);
                }
                else
                {
                    LayoutNode node = _controller.LayoutNodes[i];
                    Vector2 itemSize = _outlineNodeItemSizeCalculator.GetOutlineNodeItemSize(node);
                    _optimizedLayout.AddItem(itemLayoutIndex++, i, itemSize);
                }

                layoutNodesNotPlaceholderCount++;
            }

            _optimizedLayout.SetItemsCount(layoutNodesNotPlaceholderCount);
        }

        public override void OnResolutionChanged(Vector2 newResolution)
        {
            base.OnResolutionChanged(newResolution);
            // Row sizes depend on resolution, so the layout is rebuilt, the same top row is
            // scrolled back into view, and any drag is interrupted because row positions have
            // moved.
            _optimizedLayout.RebuildLayout();
            _optimizedLayout.ScrollToItem(_optimizedLayout.TopVisibleItemLayoutIndex);
            _dragEventsDispatcher.OnDragInterrupted();
        }

        public override void OnDeviceOrientationChanged(DeviceOrientation newOrientation)
        {
            base.OnDeviceOrientationChanged(newOrientation);
            _optimizedLayout.RebuildLayout();
            _optimizedLayout.ScrollToItem(_optimizedLayout.TopVisibleItemLayoutIndex);
            _dragEventsDispatcher.OnDragInterrupted();
        }

        public void ScrollToItem(int index)
        {
            _optimizedLayout.ScrollToItem(index);
        }

        public void UpdateItemsData()
        {
            _optimizedLayout.UpdateItemsData();
        }

        public override void Close()
        {
            // Unsubscribes the controller from commands before the view drops it.
            _controller.OnBeforePopupClosed();
            _dragController.OutlineEditPopupController = null;
            base.Close();
        }
        
        #endregion

        private void Awake()
        {
            _exportToWord.onClick.AddListener(OnExportToWordButtonClicked);
            _searchByText.onClick.AddListener(OnSearchByTextButtonClicked);

            _nextSearchResult.onClick.AddListener(OnNextSearchResultClicked);
            _previousSearchResult.onClick.AddListener(OnPreviousSearchResultClicked);
            _cancelSearch.onClick.AddListener(OnCancelSearchClicked);
            _searchInputField.onValueChanged.AddListener(OnSearchStringValueChanged);
            _searchInputFieldRectTransform = _searchInputField.GetComponent<RectTransform>();

            // Drag start swaps the dragged rows for placeholders; both end and interruption
            // restore the normal list.
            _dragController.OnNodeDragStartedEvent += ReplaceNodesWithPlaceholder;
            _dragController.OnNodeDragEndedEvent += ClearPlaceholderNodes;
            _dragController.OnNodeDragInterruptedEvent += ClearPlaceholderNodes;
        }

        private void ClearPlaceholderNodes()
        {
            // -1 bounds mean no data index of 0 or above falls in the placeholder range.
            _firstPlaceholderNodeDataIndex = _lastPlaceholderNodeDataIndex = -1;
            _placeholderItems.Clear();
            
            // A drop that opened another popup has hidden this view and dropped its controller;
            // Initialize rebuilds the list when the view is shown again.
            if (_controller != null)
            {
                RebuildOutlineLayout(_optimizedLayout.ScrollPosition);
            }
        }

        private void OnSearchStringValueChanged(string searchString)
        {
            _searchByText.interactable = _controller.CanSearchString(searchString);
        }

        private void OnCancelSearchClicked()
        {
            if (_controller != null)
            {
                _controller.OnCancelSearch();
            }
        }

        public override void Hide()
        {
            // The controller can be null here, so the scroll is stored only when one is attached.
            if (_controller != null)
            {
                _controller.OnBeforePopupHide();
            }

            base.Hide();
        }

        private void OnSearchInputFieldShrinked()
        {
            _searchPanelCanvas.enabled = true;
            _searchByText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Builds one placeholder per dragged row whose depth is no more than one below the first
        /// row; the first row always gets one with ChildrenCount 0. For example, depths 1, 2, 3, 3
        /// and 2 at rows 5–9 keep rows 5, 6 and 9.
        /// </summary>
        public void ReplaceNodesWithPlaceholder(OutlineEditPopupDragController.DragGestureData eventData)
        {
            _lastPlaceholderNodeDataIndex = eventData.LastDraggedItemDataIndex;
            _firstPlaceholderNodeDataIndex = eventData.FirstDraggedItemDataIndex;
            _placeholderItems.Clear();
            
            // Add first placeholder
            LayoutNode layoutNode = _controller.LayoutNodes[_firstPlaceholderNodeDataIndex];
            ItemPlaceholderData firstPlaceholderData = new ItemPlaceholderData
            {
                DataIndex = _firstPlaceholderNodeDataIndex,
                NodeDepth = layoutNode.Depth,
                ChildrenCount = 0,
                ItemSize = _outlineNodeItemSizeCalculator.GetOutlineNodeItemSize(layoutNode)
            };
            _placeholderItems.Add(firstPlaceholderData);

            int firstPlaceholderNodeDepth = layoutNode.Depth;

            // Add rest placeholder items.
            for (int indexInPlaceholdersList = _firstPlaceholderNodeDataIndex + 1; indexInPlaceholdersList <= _lastPlaceholderNodeDataIndex; indexInPlaceholdersList++)
            {
                layoutNode = _controller.LayoutNodes[indexInPlaceholdersList];
                // Deeper descendants get no row of their own while dragging.
                if (layoutNode.Depth - firstPlaceholderNodeDepth > 1)
                {
                    continue;
                }
                ItemPlaceholderData placeholderData = new ItemPlaceholderData
                {
                    DataIndex = indexInPlaceholdersList,
                    NodeDepth = layoutNode.Depth,
                    ItemSize = _outlineNodeItemSizeCalculator.GetOutlineNodeItemSize(layoutNode),
                    ChildrenCount = layoutNode.GetChildrenCount()
                };
                _placeholderItems.Add(placeholderData);
            }
            
            // Rebuilt layout.
            RebuildOutlineLayout(_optimizedLayout.ScrollPosition);
        }

        private void OnPreviousSearchResultClicked()
        {
            if (_controller != null)
            {
                _controller.OnPreviousSearchResultClicked();
            }
        }

        private void OnNextSearchResultClicked()
        {
            if (_controller != null)
            {
                _controller.OnNextSearchResultClicked();
            }
        }

        private void InitializeItemsList()
        {
            // Returns every pooled row and clears the drag triggers before borrowing afresh, so no
            // row is registered twice.
            _nodeItemsPool.ReturnAll();
            _dragEventsDispatcher.ClearItems();
            
            for (int i = 0; i < _nodeItemsCount; i++)
            {
                OutlineNodeItem item = _nodeItemsPool.Borrow<OutlineNodeItem>();
                // Pooled items may be reused, so the handler is removed before it is added to keep
                // exactly one.
                item.OnEditNodeButtonClickedEvent -= OnOutlineNodeItemEditButtonClicked;
                item.OnEditNodeButtonClickedEvent += OnOutlineNodeItemEditButtonClicked;
                _optimizedLayout.AddItem(item);
                _dragEventsDispatcher.RegisterDragTrigger(item.DragTrigger);
            }
        }

        private void OnOutlineNodeItemEditButtonClicked(OutlineNodeItem outlineNodeItem)
        {
            if (_controller != null)
            {
                // DataIndex is the row's index in the controller's LayoutNodes.
                _controller.OnEditNode(outlineNodeItem.DataIndex);
            }
        }

        private void OnDestroy()
        {
            if (MonoBehaviourUtils.NotNull(_exportToWord))
            {
                _exportToWord.onClick.RemoveAllListeners();
            }
            
            if (MonoBehaviourUtils.NotNull(_searchByText))
            {
                _searchByText.onClick.RemoveAllListeners();
            }

            // Detaches the drag start and end handlers added in Awake, since the drag controller
            // is a separate serialized object.
            if (_dragController != null)
            {
                _dragController.OnNodeDragStartedEvent -= ReplaceNodesWithPlaceholder;
                _dragController.OnNodeDragEndedEvent -= ClearPlaceholderNodes;
            }
        }

        private void OnSearchByTextButtonClicked()
        {
            if (_controller != null)
            {
                _controller.OnSearch(_searchInputField.text);
            }
        }

        private void OnExportToWordButtonClicked()
        {
            if (_controller != null)
            {
                _controller.OnExportToWordClicked();
            }
        }
        
        #region IOptimizedLayoutItemsDataProvider implementation

        /// <summary>
        /// Rows whose data index is past the end of the data are left as they are. Otherwise the
        /// placeholder range decides which filler runs.
        /// </summary>
        public void ProvideDataForItem(IOptimizedLayoutItem item)
        {
            if (item.DataIndex >= _controller.LayoutNodesCount)
            {
                return;
            }

            OutlineNodeItem outlineNode = item as OutlineNodeItem;

            if (MonoBehaviourUtils.IsNull(outlineNode))
            {
                Log.Error("Failed to provide data for item of layout index " + item.LayoutIndex);
                return;
            }
            
            if (item.DataIndex >= _firstPlaceholderNodeDataIndex && item.DataIndex <= _lastPlaceholderNodeDataIndex)
            {
                ProvideDataForPlaceholder(outlineNode);
            }
            else
            {
                ProvideDataForOutlineNodeItem(outlineNode);
            }
        }

        private void ProvideDataForOutlineNodeItem(OutlineNodeItem item)
        {
            item.IsPlaceholder = false;
            LayoutNode outlineNode = _controller.LayoutNodes[item.DataIndex];
            item.IsHighlighted = _controller.IsItemHighlighted(outlineNode);
            item.NodeText = outlineNode.Text;
            item.NodeDescription = outlineNode.Memo;
            // Depth is assigned only when the indicator is shown.
            if (outlineNode.Depth < _minDepthToShowDepthIndicator)
            {
                item.IsDepthContainerVisible = false;
            }
            else
            {
                item.Depth = outlineNode.Depth;
                item.IsDepthContainerVisible = true;
            }
        }

        /// <summary>
        /// Finds the placeholder entry by data index with a linear search over the dragged rows.
        /// </summary>
        private void ProvideDataForPlaceholder(OutlineNodeItem item)
        {
            item.IsPlaceholder = true;
            
            // Find placeholder data index.
            ItemPlaceholderData placeholderData = new ItemPlaceholderData();
            int placeholderIndex;
            for (placeholderIndex = 0; placeholderIndex < _placeholderItems.Count; placeholderIndex++)
            {
                if (_placeholderItems[placeholderIndex].DataIndex == item.DataIndex)
                {
                    placeholderData = _placeholderItems[placeholderIndex];
                    break;
                }
            }

            // No entry means the row was collapsed; it is logged and left marked as a placeholder
            // with its old contents.
            if (placeholderIndex >= _placeholderItems.Count)
            {
                Debug.LogError("Failed to provide data for item with data index: " + item.DataIndex + " layoutIndex: " + item.LayoutIndex);
                return;
            }

            LayoutNode layoutNode = _controller.LayoutNodes[item.DataIndex];
            if (layoutNode.Depth < _minDepthToShowDepthIndicator)
            {
                item.IsDepthContainerVisible = false;
            }
            else
            {
                item.Depth = layoutNode.Depth;
                item.IsDepthContainerVisible = true;
            }
            
            // The first dragged row has ChildrenCount 0, so it shows an empty count.
            item.ChildrenCountText = placeholderData.ChildrenCount == 0 ? String.Empty : placeholderData.ChildrenCount.ToString();
        }
        
        #endregion
    }
}
