/*
 * Shows a popup listing the premium feature products from the controller's Products array. For
 * each product it borrows one select button and one feature item from two pools, in array order.
 * SelectedButtonId indexes ActiveButtons, ActiveItems and Products alike, so the three must stay
 * in the same order. Choosing a product fills the localized texts, the price or availability
 * label, the unlocked image and the purchase button state, then scrolls the list toward that item;
 * dragging the list works the other way round and selects the item at the trailing visible edge.
 * Controller must be set before Initialize runs, and Awake must run before any selection so that
 * the localization manager is resolved.
 */
using System;
using System.Collections.Generic;
using Scripts.Localization;
using Scripts.MindMap.Data;
using Scripts.UI.Components;
using Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Scripts.UI.Popups
{
    public class PremiumFeaturesPopupView : OrientationAdjustingPopupView<PremiumFeaturesPopupView, PremiumAccountPanel>
    {
        public TextMeshProUGUI FeatureName;
        public TextMeshProUGUI FeatureDescription;

        [SerializeField]
        private TextMeshProUGUI _featurePackDescription;

        // Feature items
        [SerializeField]
        private GameObjectPool _featureItemsPool;

        // Purchase label, button, premium pack button
        [SerializeField]
        private TextMeshProUGUI _purchaseLabel;

        [SerializeField]
        private Button _purchasePremiumButton;

        [SerializeField]
        private Button _learnMoreButton;

        // Premium feature to select
        [SerializeField]
        private GameObjectPool _buttonsPool;

        [SerializeField]
        private Image _featureUnlockedImage;

        // Reference rects

        public AnimatedScrollRect PremiumFeaturesScrollRect;
        public GridLayoutGroup FeaturesLayout;

        [Header("Orientation rects")] public RectTransform BackgroundRectTransform;
        public RectTransform FeaturesScrollRectTransform;
        public RectTransform PurchasePremiumButtonRectTransform;

        public RectTransform FeatureDescriptionRectTransform;
        public RectTransform FeatureNameRectTransform;
        public RectTransform PremiumFunctionTitleRectTransform;

        public RectTransform PicturesSwitcherRectTransform;
        public RectTransform LearnMoreButtonRectTransform;
        public RectTransform ClosePopupButtonRectTransform;

        /// <summary>
        /// Backing field for Controller, typed to the premium popup interface so product, price and
        /// purchase calls need no casts.
        /// </summary>
        private IPremiumFeaturesPopupController _controller;

        /// <summary>
        /// Index of the current selection into ActiveButtons and Products; 0 whenever no product
        /// matches the controller's FeatureToShow.
        /// </summary>
        [HideInInspector]
        public int SelectedButtonId;

        /// <summary>
        /// Filled by Initialize in Products order; these readonly lists are cleared and refilled on
        /// each Initialize rather than replaced.
        /// </summary>
        [HideInInspector]
        public readonly List<PremiumFeatureItem> ActiveItems = new List<PremiumFeatureItem>();

        [HideInInspector]
        public readonly List<SelectButton> ActiveButtons = new List<SelectButton>();
        private LocalizationManager _localizationManager;

        public override IPopupController Controller
        {
            get { return _controller;}
            // The as cast turns a controller of another type into null instead of throwing.
            set{ _controller = value as IPremiumFeaturesPopupController; }
        }

        public override Popups PopupType
        {
            get { return Popups.PremiumFeaturesPopup; }
        }

        /// <summary>
        /// Rebuilds the list on every open: everything borrowed earlier goes back to the pools,
        /// then one button and one item are borrowed per product. Needs at least one product,
        /// because ActiveButtons[SelectedButtonId] is indexed directly at the end.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            SelectedButtonId = 0;

            // Returning all pooled objects and clearing both lists before borrowing keeps a
            // reopened popup from showing the previous entries twice.
            _buttonsPool.ReturnAll();
            _featureItemsPool.ReturnAll();
            ActiveButtons.Clear();
            ActiveItems.Clear();

            PremiumFeatureProduct[] products = _controller.Products;
            
            for (int i = 0; i < products.Length; ++i)
            {
                var selectButton = _buttonsPool.Borrow<SelectButton>();
                selectButton.IsSelected = false;
                selectButton.Id = i;
                // Removing before adding leaves exactly one subscription on a button that comes
                // back from the pool still subscribed; removing an absent handler does nothing.
                selectButton.OnSelectedAction -= OnSelectButtonClicked;
                selectButton.OnSelectedAction += OnSelectButtonClicked;
                // Sibling index i keeps the on-screen order equal to the Products order, which the
                // scroll math and SelectedButtonId rely on.
                selectButton.CachedTransform.SetSiblingIndex(i);
                ActiveButtons.Add(selectButton);
                
                var featureItem = _featureItemsPool.Borrow<PremiumFeatureItem>();
                // The second argument is the negation of CanPurchase, so it is true for features
                // the controller won't sell.
                featureItem.Setup(products[i], !_controller.CanPurchase(products[i].FeatureType));
                featureItem.CachedTransform.SetSiblingIndex(i);
                ActiveItems.Add(featureItem);
                
                // If several products share FeatureToShow the last one wins; if none match, the
                // selection stays at index 0.
                if (products[i].FeatureType == _controller.FeatureToShow)
                {
                    SelectedButtonId = i;
                }
            }

            // Every button was just reset to IsSelected false, so the IsSelected guard never skips
            // this call; it fills the texts and starts an animated scroll.
            OnSelectButtonClicked(ActiveButtons[SelectedButtonId]);
            // Then jumps straight to the final scroll position once the layout has been rebuilt.
            UpdateScroll();
        }

        public override void Close()
        {
            // The controller is told before the base close runs.
            _controller.OnViewClosing();
            base.Close();
        }

        /// <summary>
        /// Listeners are added once per object lifetime here, not in Initialize, so reopening the
        /// popup does not stack them.
        /// </summary>
        protected void Awake()
        {
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
            _learnMoreButton.onClick.AddListener(OnLearnMoreClicked);
            _purchasePremiumButton.onClick.AddListener(OnPurchasePremium);
            PremiumFeaturesScrollRect.onValueChanged.AddListener(OnPremiumFeaturesScrolled);
        }

        protected void OnDestroy()
        {
            // The null checks cover references Unity has already destroyed during teardown.
            if (_purchasePremiumButton != null)
            {
                _purchasePremiumButton.onClick.RemoveAllListeners();
            }

            if (PremiumFeaturesScrollRect != null)
            {
                PremiumFeaturesScrollRect.onValueChanged.RemoveAllListeners();
            }
        }

        /// <summary>
        /// Debug aid run from the component's context menu in the Inspector; it logs the sizes the
        /// scroll math below depends on.
        /// </summary>
        [ContextMenu("Print Info")]
        public void PrintInfo()
        {
            Debug.Log("Content size: " + PremiumFeaturesScrollRect.content.GetSize());
            Debug.Log("Scroll Rect size: " + FeaturesScrollRectTransform.GetSize());
            Debug.Log("Buttons count: " + ActiveButtons.Count);
            Debug.Log("Scroll value: " + PremiumFeaturesScrollRect.normalizedPosition);
        }
        
        /// <summary>
        /// Maps a manual scroll to a selection. It calls OnNewItemSelected instead of
        /// OnSelectButtonClicked, so dragging updates the texts without starting another animated
        /// scroll toward the item.
        /// </summary>
        private void OnPremiumFeaturesScrolled(Vector2 scrollValue)
        {
            var newSelectedButtonIndex = PremiumFeaturesScrollRect.horizontal ?
                                                GetNewButtonIndexForHorizontalScroll(scrollValue) :
                                                GetNewButtonIndexForVerticalScroll(scrollValue);

            if (newSelectedButtonIndex != SelectedButtonId)
            {
                OnNewItemSelected(ActiveButtons[newSelectedButtonIndex]);
            }
        }

        /// <summary>
        /// Selects the item whose middle the viewport's right edge has passed. Example: content
        /// 1000, viewport 400, cell 100, spacing 20, left and right padding 10, scroll 0.5. Then
        /// the left edge is 0.5*600/1000 = 0.3 and the right edge 0.7, with firstItem 0.11 and
        /// spacingPart 0.12. The index is 1 + floor((0.7 - 0.11 - 0.06) / 0.12) = 5, and item 5
        /// spans 610 to 710 px.
        /// </summary>
        private int GetNewButtonIndexForHorizontalScroll(Vector2 scrollValue)
        {
            var contentSize = PremiumFeaturesScrollRect.content.GetSize().x;
            // Turns the 0..1 normalized position into the viewport's left edge as a fraction of
            // the content width; at 1 the left edge sits at (content - viewport) / content.
            scrollValue.x *= (contentSize - FeaturesScrollRectTransform.GetSize().x) / contentSize;

            var visiblePart = FeaturesScrollRectTransform.GetSize().x / contentSize;
            var firstItem = (FeaturesLayout.cellSize.x + FeaturesLayout.padding.left) / contentSize;

            var spacingPart = (FeaturesLayout.cellSize.x + FeaturesLayout.spacing.x) / contentSize;
            var paddingPart = (FeaturesLayout.cellSize.x + FeaturesLayout.spacing.x + FeaturesLayout.padding.right) / contentSize;

            int newSelectedButtonIndex;
            // While the right edge has not gone past 1.5 times the first item's right edge, the
            // first item stays selected.
            if (scrollValue.x + visiblePart - firstItem / 2 <= firstItem)
            {
                newSelectedButtonIndex = 0;
            }
            else if (scrollValue.x + visiblePart - spacingPart / 2 < 1 - paddingPart)
            {
                // Counts cell-plus-spacing steps past the first item, offset by half a step so the
                // switch happens mid-item.
                newSelectedButtonIndex = 1 + Mathf.FloorToInt((scrollValue.x + visiblePart - firstItem - spacingPart / 2) / spacingPart);
            }
            else
            {
                // Near the end of the content the last item is selected.
                newSelectedButtonIndex = ActiveButtons.Count - 1;
            }
            return newSelectedButtonIndex;
        }
        
        /// <summary>
        /// Same math as the horizontal case, along y. Unity's vertical normalized position is 1 at
        /// the top, so it is inverted to measure from the top down, and the viewport's bottom edge
        /// decides the item.
        /// </summary>
        private int GetNewButtonIndexForVerticalScroll(Vector2 scrollValue)
        {
            var contentSize = PremiumFeaturesScrollRect.content.GetSize().y;
            scrollValue.y = 1.0f - scrollValue.y;
            scrollValue.y *= (contentSize - FeaturesScrollRectTransform.GetSize().y) / contentSize;

            var visiblePart = FeaturesScrollRectTransform.GetSize().y / contentSize;
            var firstItem = (FeaturesLayout.cellSize.y + FeaturesLayout.padding.top) / contentSize;

            var spacingPart = (FeaturesLayout.cellSize.y + FeaturesLayout.spacing.y) / contentSize;
            var paddingPart = (FeaturesLayout.cellSize.y + FeaturesLayout.spacing.y + FeaturesLayout.padding.bottom) / contentSize;

            int newSelectedButtonIndex;
            if (scrollValue.y + visiblePart - firstItem / 2 <= firstItem)
            {
                newSelectedButtonIndex = 0;
            }
            else if (scrollValue.y + visiblePart - spacingPart / 2 < 1 - paddingPart)
            {
                newSelectedButtonIndex = 1 + Mathf.FloorToInt((scrollValue.y + visiblePart - firstItem - spacingPart / 2) / spacingPart);
            }
            else
            {
                newSelectedButtonIndex = ActiveButtons.Count - 1;
            }
            return newSelectedButtonIndex;
        }

        private void OnPurchasePremium()
        {
            // Products is indexed with the button index, which works because Initialize borrowed
            // the buttons in Products order.
            var featureProduct = _controller.Products[SelectedButtonId];
            _controller.OnPurchasePack(featureProduct.FeatureType);
        }

        private void OnLearnMoreClicked()
        {
            _controller.OnLearnMore();
        }
        
        /// <summary>
        /// Moves the selected flag from the previous button to this one and refreshes everything
        /// shown for the product, without scrolling.
        /// </summary>
        private void OnNewItemSelected(SelectButton selectButton)
        {
            // During Initialize this is the same button as the new one, so it is cleared and then
            // set again.
            var lastSelectButton = ActiveButtons[SelectedButtonId];
            lastSelectButton.IsSelected = false;

            SelectedButtonId = selectButton.Id;
            selectButton.IsSelected = true;

            var featureProduct = _controller.Products[SelectedButtonId];

            FeatureName.text = _localizationManager[featureProduct.Name];
            FeatureDescription.text = _localizationManager[featureProduct.Description];
            _featurePackDescription.text = _localizationManager[featureProduct.PackDescription];

            var canPurchaseFeature = _controller.CanPurchase(featureProduct.FeatureType);
            // When the feature can't be purchased, the label is hidden, the unlocked image is
            // shown and the purchase button is disabled; the label text still receives the
            // availability string.
            _purchaseLabel.gameObject.SetActive(canPurchaseFeature);
            _purchaseLabel.text = canPurchaseFeature
                                     ? _controller.GetPriceString(featureProduct.FeatureType)
                                     : _controller.GetPurchaseAvailabilityString(featureProduct.FeatureType);
            
            _featureUnlockedImage.gameObject.SetActive(!canPurchaseFeature);

            _purchasePremiumButton.interactable = canPurchaseFeature;
        }

        /// <summary>
        /// Ignores a click on the already selected button; otherwise selects it and animates the
        /// list toward it along whichever axis the scroll rect uses.
        /// </summary>
        private void OnSelectButtonClicked(SelectButton selectButton)
        {
            if (selectButton.IsSelected)
            {
                return;
            }

            OnNewItemSelected(selectButton);

            if (PremiumFeaturesScrollRect.horizontal)
            {
                ScrollHorizontallyBasedOnSelectedButton(selectButton);
            }
            else
            {
                ScrollVerticallyBasedOnSelectedButton(selectButton);
            }
        }

        /// <summary>
        /// Computes the normalized position that brings the item to the viewport's right side. The
        /// first item scrolls to 0 and the last to 1. Any other item places the viewport's right
        /// edge one left padding past the item's right edge. With the numbers above, item 5 gives
        /// (0.11 - 0.4 + 5*0.12 + 0.01) / 0.6 = 0.533, which the scroll handler maps back to index
        /// 5.
        /// </summary>
        public void ScrollHorizontallyBasedOnSelectedButton(SelectButton selectButton, float scrollTime = 0.5f)
        {
            var selectButtonId = selectButton.Id;

            var contentSize = PremiumFeaturesScrollRect.content.GetSize().x;
            // Holds the scrollable share of the content, (content - viewport) / content, used to
            // turn a content fraction into a normalized position.
            var paddingPart = (contentSize - FeaturesScrollRectTransform.GetSize().x) / contentSize;
            var visiblePart = FeaturesScrollRectTransform.GetSize().x / contentSize;
            var firstItem = (FeaturesLayout.cellSize.x + FeaturesLayout.padding.left) / contentSize;

            var spacingPart = (FeaturesLayout.cellSize.x + FeaturesLayout.spacing.x) / contentSize;
            var preFeatureItemsPart = FeaturesLayout.padding.left / contentSize;

            float normalizedPositionValue;
            if (selectButtonId == 0)
            {
                normalizedPositionValue = 0f;
            }
            else if (selectButtonId == (ActiveButtons.Count - 1))
            {
                normalizedPositionValue = 1f;
            }
            else
            {
                // Clamp01 keeps early items in range: item 1 with the numbers above gives (0.11 -
                // 0.4 + 0.12 + 0.01) / 0.6, which is below 0, so it scrolls to 0.
                normalizedPositionValue = Mathf.Clamp01((firstItem - visiblePart + (selectButtonId) * spacingPart + preFeatureItemsPart) / paddingPart);
            }

            PremiumFeaturesScrollRect.MoveContentTo(new Vector2(normalizedPositionValue, 0f), scrollTime);
        }

        /// <summary>
        /// Vertical twin of the horizontal method; the result is measured from the top and flipped
        /// with 1 - value because Unity's vertical normalized position is 1 at the top.
        /// </summary>
        public void ScrollVerticallyBasedOnSelectedButton(SelectButton selectButton, float scrollTime = 0.5f)
        {
            var selectButtonId = selectButton.Id;

            var contentSize = PremiumFeaturesScrollRect.content.GetSize().y;
            var paddingPart = (contentSize - FeaturesScrollRectTransform.GetSize().y) / contentSize;
            var visiblePart = FeaturesScrollRectTransform.GetSize().y / contentSize;
            var firstItem = (FeaturesLayout.cellSize.y + FeaturesLayout.padding.top) / contentSize;

            var spacingPart = (FeaturesLayout.cellSize.y + FeaturesLayout.spacing.y) / contentSize;
            var preFeatureItemsPart = FeaturesLayout.padding.top / contentSize;

            float normalizedPositionValue;
            if (selectButtonId == 0)
            {
                normalizedPositionValue = 0f;
            }
            else if (selectButtonId == (ActiveButtons.Count - 1))
            {
                normalizedPositionValue = 1f;
            }
            else
            {
                normalizedPositionValue = Mathf.Clamp01((firstItem - visiblePart + (selectButtonId) * spacingPart + preFeatureItemsPart) / paddingPart);
            }

            PremiumFeaturesScrollRect.MoveContentTo(new Vector2(0f, 1.0f - normalizedPositionValue), scrollTime);
        }

        /// <summary>
        /// Snaps the list to the selected item with no animation; an out-of-range selection,
        /// including any call while the lists are empty, returns early.
        /// </summary>
        public void UpdateScroll()
        {
            if (SelectedButtonId < 0 || SelectedButtonId >= ActiveButtons.Count)
            {
                return;
            }
            
            // Forces a layout rebuild so the content size read by the scroll math includes the
            // items just borrowed.
            Canvas.ForceUpdateCanvases();
            var selectButton = ActiveButtons[SelectedButtonId];

            if (PremiumFeaturesScrollRect.horizontal)
            {
                ScrollHorizontallyBasedOnSelectedButton(selectButton, 0f);
            }
            else
            {
                ScrollVerticallyBasedOnSelectedButton(selectButton, 0f);
            }
        }
    }
}
