/*
 * Shows the mind map's background images as a reorderable, selectable list. Init fills it from the
 * controller by borrowing one pooled SelectBackgroundItem per image, keys each by image Id in
 * _activeItems and orders them by OrderId, with the add button kept last. Clicks and drags are
 * forwarded to the controller, which answers through OnSelectedBackgroundItemChanged and
 * RemoveItem. Init must run before any item event, since the selection handlers read the
 * _selectBackgroundItem and _controller it sets. The drag manipulator owns drag state, and
 * removals and app resume interrupt an active drag.
 */
using System.Collections.Generic;
using Scripts.MindMap.Resources;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
    public class SelectMindMapBackgroundPanelView : MonoBehaviour
    {
        [SerializeField]
        private GameObjectPool _itemsPool;

        [SerializeField]
        private PremiumFeatureButton _addNewBackgroundButton;
        
        [SerializeField]
        private VerticalLayoutDragManipulator _dragManipulator;

        private ISelectMindMapBackgroundPanelController _controller;
        /// <summary>
        /// The item currently shown as selected; replaced on every selection change.
        /// </summary>
        private SelectBackgroundItem _selectBackgroundItem;

        /// <summary>
        /// Maps image Id to its live item, so drag, selection and removal events can be resolved
        /// back to items.
        /// </summary>
        private readonly Dictionary<string, SelectBackgroundItem> _activeItems
            = new Dictionary<string, SelectBackgroundItem>();

        /// <summary>
        /// Scratch list reused by Init to order items by OrderId; cleared at the start of each
        /// Init.
        /// </summary>
        private readonly SortedList<int, SelectBackgroundItem> _cachedSortedList
            = new SortedList<int, SelectBackgroundItem>();
        
        #region Unity Messages

        /// <summary>
        /// Subscribed once per component lifetime, so Init can run repeatedly without adding more
        /// drag handlers.
        /// </summary>
        private void Awake()
        {
            _dragManipulator.OnItemSwappedEvent += OnItemsSwapped;
            _dragManipulator.OnItemDragEndedEvent += OnItemDragEndded;
        }

        /// <summary>
        /// Reports the dropped item's final position to the controller; an unknown id is logged and
        /// ignored.
        /// </summary>
        private void OnItemDragEndded(IDraggableItem draggableItem)
        {
            if (!_activeItems.TryGetValue(draggableItem.Id, out var swappedItem))
            {
                Log.Error("Failed to find SelectBackgroundItem with id: " + draggableItem.Id);
                return;
            }

            // The sibling index includes the add button, so positions after it are
            // shifted down by one to get the position in the list of images.
            var swappedToIndex = draggableItem.DragTransform.GetSiblingIndex();
            
            // last item is not taken into account by switch method, hence decrese swap index by one
            if (swappedToIndex > _addNewBackgroundButton.CachedRectTransform.GetSiblingIndex())
                --swappedToIndex;
            
            // Example: with the add button at sibling index 2 and the item dropped at index 3, the
            // controller receives 2; a drop at or before the button passes its sibling index
            // unchanged.
            _controller.OnBackgroundItemsOrderChanged(swappedItem.BackgroundImageData, swappedToIndex);
        }

        public void OnBeforeViewClosed()
        {
            if (_controller != null)
                _controller.OnBeforeViewClosed();
        }

        #endregion

        #region Events

        /// <summary>
        /// Any swap can move the add button, so it is put back at the end after every swap.
        /// </summary>
        private void OnItemsSwapped(IDraggableItem draggableItem)
        {
            // add new elements button should always be last
            _addNewBackgroundButton.CachedRectTransform.SetAsLastSibling();
        }

        #endregion
        
        /// <summary>
        /// Rebuilds the whole list from controller.BackgroundImages, so it can be called again
        /// after the image set changes. Image Ids must be unique because Dictionary.Add throws on a
        /// repeat, and SelectedImageId must be one of them because the indexer below throws on a
        /// missing key.
        /// </summary>
        public void Init(ISelectMindMapBackgroundPanelController controller)
        {
            _controller = controller;
            _controller.View = this;

            var items = controller.BackgroundImages;

            _activeItems.Clear();
            // All pooled items go back first, so items from a previous Init are reused rather than
            // left active.
            _itemsPool.ReturnAll();
            _itemsPool.SetPoolSize(items.Count);
            _cachedSortedList.Clear();
            foreach (var backgroundImageData in items)
            {
                var item = _itemsPool.Borrow<SelectBackgroundItem>();
                _activeItems.Add(backgroundImageData.Id, item);

                item.Setup(backgroundImageData);
                item.IsSelected = false;
                // Removing before adding keeps exactly one handler on a pooled item that an
                // earlier Init already set up.
                item.OnDeleteButtonClickedEvent -= OnDeleteBackgroundItem;
                item.OnDeleteButtonClickedEvent += OnDeleteBackgroundItem;
                item.OnSelectButtonClickedEvent -= OnSelectBackground;
                item.OnSelectButtonClickedEvent += OnSelectBackground;

                // For the same reason, unregistering first keeps a reused item from being
                // registered twice.
                _dragManipulator.UnregisterDraggableItem(item);
                _dragManipulator.RegisterDraggableItem(item);

                // Keyed by OrderId; if two images share one, the later item overwrites the earlier
                // here and only the later one gets positioned below.
                _cachedSortedList[item.BackgroundImageData.OrderId] = item;
            }

            _selectBackgroundItem = _activeItems[controller.SelectedImageId];
            _selectBackgroundItem.IsSelected = true;

            // SortedList enumerates by ascending key, and each OrderId is used directly as the
            // sibling index; e.g. OrderIds 0, 1, 2 put the items at indices 0, 1, 2.
            foreach (var kvp in _cachedSortedList)
                kvp.Value.CachedTransform.SetSiblingIndex(kvp.Key);

            // Set after the items are placed so the add button ends up at the end of the list.
            _addNewBackgroundButton.CachedTransform.SetAsLastSibling();
            _addNewBackgroundButton.Init(_controller.AddNewBackgroundButtonData);
        }

        /// <summary>
        /// Called back by the controller. If the id has no live item, the old item is still
        /// deselected and no item is marked selected.
        /// </summary>
        public void OnSelectedBackgroundItemChanged(BackgroundImageData selectedItem)
        {
            if (_selectBackgroundItem != null)
                _selectBackgroundItem.IsSelected = false;
            if (_activeItems.TryGetValue(selectedItem.Id, out var newSelectedItem))
            {
                _selectBackgroundItem = newSelectedItem;
                newSelectedItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Images with no live item are ignored, so a repeated removal does nothing.
        /// </summary>
        public void RemoveItem(BackgroundImageData imageData)
        {
            if (!_activeItems.TryGetValue(imageData.Id, out var item))
                return;

            _activeItems.Remove(imageData.Id);
            // The item is moved to the end before it returns to the pool, then the add button is
            // moved after it so the button stays last.
            item.CachedTransform.SetAsLastSibling();
            _itemsPool.ReturnItem(item.CachedTransform);
            _addNewBackgroundButton.CachedRectTransform.SetAsLastSibling();
            
            // A drag in progress on this item is interrupted before the item is unregistered from
            // the manipulator.
            if (_dragManipulator.DraggedItem == item)
                _dragManipulator.OnDragInterrupted(item);
            _dragManipulator.UnregisterDraggableItem(item);
        }

        #region Unity

        /// <summary>
        /// On resume (pause is false), any drag still in progress is interrupted.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                if (_dragManipulator.IsDragInProgress)
                    _dragManipulator.OnDragInterrupted(_dragManipulator.DraggedItem);
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        #endregion

        #region Events

        /// <summary>
        /// Updates the highlight locally right away, then informs the controller;
        /// _selectBackgroundItem must already have been set by Init.
        /// </summary>
        private void OnSelectBackground(SelectBackgroundItem item)
        {
            _selectBackgroundItem.IsSelected = false;
            _selectBackgroundItem = item;
            item.IsSelected = true;
            if (_controller != null)
                _controller.OnSelectBackgroundImage(item.BackgroundImageData);
        }

        /// <summary>
        /// A delete click on the item currently being dragged is ignored; delete clicks on other
        /// items go to the controller.
        /// </summary>
        private void OnDeleteBackgroundItem(SelectBackgroundItem item)
        {
            if (_controller != null)
            {
                if (!_dragManipulator.IsDragInProgress || _dragManipulator.DraggedItem != item)
                    _controller.OnDeleteBackgroundImage(item.BackgroundImageData);
            }
        }

        #endregion
    }
}
