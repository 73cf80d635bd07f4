/*
 * Menu view that lists color choices for a node, with an apply-to-children toggle and a confirm
 * button. Initialize borrows one pooled item per controller color, orders the items by
 * ColorData.Order both in the list and in the transform hierarchy, and then tells the controller
 * the view is ready. Clear returns the items to the pool. Color picks, toggle changes and confirm
 * are all forwarded to the controller, and the view keeps no selection of its own.
 */
using System.Collections.Generic;
using Scripts.MindMap;
using Scripts.MindMap.Data;
using Scripts.UI.Menus;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class SelectNodeCustomColorMenuView : OrientationAdjustingMenuView<SelectNodeCustomColorMenuView, SelectNodeCustomColorMenuPanel>
    {
#pragma warning disable 0649
        [SerializeField]
        private GameObjectPool _colorItems;
        [SerializeField]
        private Toggle _shouldAffectChildren;
        [SerializeField]
        private Button _confirmButton;
        [Header("For Orientation Adjusting")]
        public RectTransform BackgroundRect;
        public RectTransform ApplyButtonRect;
        public RectTransform RestoreButtonRect;
        public RectTransform ApplyDownstreamRect;
        public RectTransform ColorsScrollRectTransform;
        public RectTransform ColorsGridRectTransform;
        public GridLayoutGroup ColorsGrid;
        public ScrollRect ColorsScrollRect;


        private ISelectNodeCustomColorMenuController _controller;
        private SelectNodeByTap _nodeSelector;

#pragma warning restore 0649
        public override IMenuController Controller
        {
            get { return _controller; }
            set { _controller = value as ISelectNodeCustomColorMenuController; }
        }

        public override Menus.Menus MenuType
        {
            get { return Menus.Menus.SelectNodeCustomColor; }
        }

        public override void Initialize()
        {
            base.Initialize();
            foreach (var colorData in _controller.ColorsData)
            {
                var colorItem = _colorItems.Borrow<ColorItem>();
                colorItem.Setup(colorData);
                // A pooled item can be borrowed again later, so the handler is removed before it
                // is added. This keeps it attached once, and one tap raises one OnColorSelected.
                colorItem.OnSelectedAction -= OnColorSelected;
                colorItem.OnSelectedAction += OnColorSelected;
                _activeItems.Add(colorItem);
            }
            // The sort is ascending by Order despite the swapped parameter names. For example,
            // orders 3, 1, 2 come out as 1, 2, 3.
            _activeItems.Sort((rhs, lhs) => rhs.ColorData.Order.CompareTo(lhs.ColorData.Order));
            for (var i = 0; i < _activeItems.Count; i++)
            {
                var menuItemView = _activeItems[i];
                // Sibling index sets the visual order in the parent, so the item at position i in
                // the sorted list is placed at position i on screen.
                menuItemView.CachedTransform.SetSiblingIndex(i);
            }
            // Called last, after every item exists and is in order.
            _controller.OnViewInitialized();
        }

        public override void Clear()
        {
            base.Clear();
            // Each item is cleared before the pool takes them all back.
            foreach (var button in _activeItems)
            {
                button.Clear();
            }
            _activeItems.Clear();
            _colorItems.ReturnAll();
        }

        /// <summary>
        /// Holds the items borrowed by the current Initialize. Clear empties it.
        /// </summary>
        private readonly List<ColorItem> _activeItems = new List<ColorItem>();

        public bool ShouldAffectChildren
        {
            get { return _shouldAffectChildren.isOn; }
        }

        protected void Awake()
        {
            _shouldAffectChildren.onValueChanged.AddListener(OnShouldAffectChildrenValueChanged);
            _confirmButton.onClick.AddListener(OnConfirm);
        }

        protected void OnDestroy()
        {
            // Unity's null check also catches components that are already destroyed during
            // teardown.
            if (_shouldAffectChildren != null)
            {
                _shouldAffectChildren.onValueChanged.RemoveAllListeners();
            }
            if (_confirmButton != null)
            {
                _confirmButton.onClick.RemoveAllListeners();
            }
        }

        private void OnConfirm()
        {
            _controller.OnConfirmed();
        }

        private void OnShouldAffectChildrenValueChanged(bool newValue)
        {
            _controller.OnShouldAffectChildrenValueChanged(newValue);
        }
        
        private void OnColorSelected(ColorItem colorItem)
        {
            // Only the color's Id is passed to the controller.
            _controller.OnColorSelected(colorItem.ColorData.Id);
        }
    }
}
