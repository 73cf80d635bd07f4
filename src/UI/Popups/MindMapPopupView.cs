/*
 * Fills the mind map popup with buttons and selection items from the controller, then arranges
 * them on screen by each item's sorting id. Initialize first clears the scrolling manager and
 * returns every pooled object, and only then lets PopulateItems borrow fresh items. PopulateItems
 * records each item's transform in a sorted dictionary keyed by sorting id, and registers the
 * item's scroller with the scrolling manager. Initialize then walks the dictionary in ascending
 * key order, assigns sibling indices 0, 1, 2 and so on, and starts scrolling.
 */
using System.Collections.Generic;
using Scripts.UI.Components;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Popups
{
    /// <summary>
    /// Mind map popup has two orientations - landscape and portrait.
    /// </summary>
	public class MindMapPopupView : AnimatedOrientationAdjustingPopupView<MindMapPopupView, MindMapPopupPanel>
	{
        /// <summary>
        /// Pools for MindMapPopupButton and SelectionItem instances. All borrowed instances are
        /// returned at the start of each Initialize, before new ones are borrowed.
        /// </summary>
        [SerializeField] private GameObjectPool _buttonsPool;
        [SerializeField] private GameObjectPool _selectionsPool;
        [SerializeField] private TextMeshProUGUIScrollerManager _scrollingManager;

        [Header("Orientation adjusting transforms")]
        public RectTransform ButtonsScrollRectTransform;

        private IMindMapPopupController _controller;

        /// <summary>
        /// The setter uses `as`, so a controller that is not an IMindMapPopupController is stored
        /// as null, and PopulateItems reads from this field.
        /// </summary>
        public override IPopupController Controller
        {
            get { return _controller; }
            set { _controller = value as IMindMapPopupController; }
        }

        public override Popups PopupType
        {
            get { return Popups.MindMapPopup; }
        }

        public override void Hide()
        {
            Close();
        }

        /// <summary>
        /// Clearing the scroller list and returning pooled objects must come before PopulateItems.
        /// Otherwise scrollers and objects from an earlier initialization would stay registered and
        /// borrowed next to the new ones.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // prepare the items
            _scrollingManager.ClearItems();
            _buttonsPool.ReturnAll();
            _selectionsPool.ReturnAll();

            // Buttons and selections share one key space. If two items have the same sorting id,
            // the later one overwrites the entry, and the earlier item keeps whatever sibling
            // index it already had.
            var transformByOrder = new SortedDictionary<int, Transform>();
            PopulateItems(transformByOrder);

            // sort the items
            var siblingId = 0;
            // Example: items with ids 5, 2 and 9 get sibling indices 1, 0 and 2, whatever order
            // they were borrowed in.
            foreach (var pair in transformByOrder)
                pair.Value.SetSiblingIndex(siblingId++);
            transformByOrder.Clear();

            _scrollingManager.StartScrolling();
        }

        /// <summary>
        /// A subclass can override this to change the items. Only transforms put in the dictionary
        /// get reordered, and only scrollers registered here take part in scrolling.
        /// </summary>
        protected virtual void PopulateItems(SortedDictionary<int, Transform> transformByOrder)
        {
            foreach (var buttonData in _controller.ButtonsData)
            {
                var button = _buttonsPool.Borrow<MindMapPopupButton>();
                button.Setup(buttonData);
                transformByOrder[buttonData.SortingId] = button.CachedTransform;
                _scrollingManager.AddScrollingItem(button.Scroller);
            }

            foreach (var selectionData in _controller.SelectionsData)
            {
                var selection = _selectionsPool.Borrow<SelectionItem>();
                selection.Setup(selectionData.SelectionText, selectionData.ButtonsData);
                transformByOrder[selectionData.SortingId] = selection.CachedTransform;
                _scrollingManager.AddScrollingItem(selection.Scroller);
            }
        }
    }
}
