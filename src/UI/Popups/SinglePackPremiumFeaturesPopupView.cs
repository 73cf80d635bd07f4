/*
 * Shows the controller's premium feature products as a row or column of select buttons with
 * matching description images, and keeps the selected button, the name and description texts and
 * the scroll position in step. Initialize binds buttons and images by product index and picks the
 * product whose feature type matches the controller's FeatureToShow. Clicking a button selects it
 * and animates the scroll toward it. Scrolling by hand maps the scroll position back to a button
 * index and selects that button without moving the scroll. SelectedButtonId and ActiveButtons are
 * the state that all these paths read and write.
 */
using System.Collections.Generic;
using Scripts.Localization;
using Scripts.MindMap.Data;
using Scripts.UI.Components;
using Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class SinglePackPremiumFeaturesPopupView :
        OrientationAdjustingPopupView<SinglePackPremiumFeaturesPopupView, SinglePackPremiumFeaturesPanel>
    {
        public TextMeshProUGUI FeatureName;
        public TextMeshProUGUI FeatureDescription;

        /// <summary>
        /// Filled by position: the image at index i gets product i's description picture, so this
        /// array must hold at least as many entries as there are products.
        /// </summary>
        [SerializeField] private Image[] _featureItems;
        [SerializeField] private TextMeshProUGUI _purchaseLabel;
        [SerializeField] private Button _purchasePremiumButton;
        /// <summary>
        /// Pool of buttons; Initialize uses the first products.Length of them in order and leaves
        /// any others out of ActiveButtons.
        /// </summary>
        [SerializeField] private SelectButton[] _selectItemButtons;
        [SerializeField] private Image _featureUnlockedImage;

        /// <summary>
        /// Buttons in use after the last Initialize, kept so that ActiveButtons[i].Id equals i,
        /// which is also the product index; cleared and rebuilt on every Initialize.
        /// </summary>
        [HideInInspector]
        public readonly List<SelectButton> ActiveButtons = new List<SelectButton>();

        public AnimatedScrollRect PremiumFeaturesScrollRect;
        public GridLayoutGroup FeaturesLayout;

        [Header("Orientation rects")]
        public RectTransform BackgroundRectTransform;
        public RectTransform FeaturesScrollRectTransform;
        public RectTransform PurchasePremiumButtonRectTransform;
        public RectTransform FeatureDescriptionRectTransform;
        public RectTransform FeatureNameRectTransform;
        public RectTransform PicturesSwitcherRectTransform;
        public RectTransform ClosePopupButtonRectTransform;
        public RectTransform TitleRectTransform;
        public RectTransform SplitterRectTransform;

        private ISinglePackPremiumFeaturesPopupController _controller;

        /// <summary>
        /// Index into both ActiveButtons and the controller's products of the button now marked
        /// selected; after Initialize only OnNewItemSelected changes it.
        /// </summary>
        [HideInInspector]
        public int SelectedButtonId;

        private LocalizationManager _localizationManager;

        public override IPopupController Controller
        {
            get { return _controller; }
            set { _controller = value as ISinglePackPremiumFeaturesPopupController; }
        }

        public override Popups PopupType => Popups.SinglePackFeatures;

        public override void Initialize()
        {
            base.Initialize();

            // Reset before the loop so that the first button is selected when no product matches
            // FeatureToShow.
            SelectedButtonId = 0;
            ActiveButtons.Clear();
            PremiumFeatureProduct[] products = _controller.Products;

            for (int i = 0; i < products.Length; i++)
            {
                SelectButton selectButton = _selectItemButtons[i];
                selectButton.IsSelected = false;
                selectButton.Id = i;
                // Removing the handler before adding it keeps exactly one handler per button when
                // Initialize runs again on the same view.
                selectButton.OnSelectedAction -= OnSelectButtonClicked;
                selectButton.OnSelectedAction += OnSelectButtonClicked;
                // Puts the layout order in step with the product index, which the scroll math
                // relies on when it turns positions into indices and back.
                selectButton.CachedTransform.SetSiblingIndex(i);
                ActiveButtons.Add(selectButton);

                Image image = _featureItems[i];
                image.sprite = products[i].DescriptionImage;
                image.transform.SetSiblingIndex(i);

                // If several products match, the last match wins because each later match
                // overwrites the index.
                if (products[i].FeatureType == _controller.FeatureToShow)
                {
                    SelectedButtonId = i;
                }
            }

            // All buttons were just set to unselected, so the IsSelected guard does not skip this
            // call; it fills the texts and starts an animated scroll, and UpdateScroll then
            // scrolls to the same place with zero scroll time. At least one product is needed
            // here, or the list index throws.
            OnSelectButtonClicked(ActiveButtons[SelectedButtonId]);
            UpdateScroll();

            // When purchase is not possible, the label still receives the availability string but
            // is hidden, and the unlocked image is shown instead.
            bool canPurchase = _controller.CanPurchase();
            _purchaseLabel.gameObject.SetActive(canPurchase);
            _purchaseLabel.text = canPurchase ? _controller.GetPriceString() : _controller.GetPurchaseAvailabilityString();
            _featureUnlockedImage.gameObject.SetActive(!canPurchase);
            _purchasePremiumButton.interactable = canPurchase;
        }

        public override void Close()
        {
            _controller.OnViewClosing();
            base.Close();
        }

        protected void Awake()
        {
            ServiceLocator.Resolve<UIConfig>();
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();

            // Listeners are added once in Awake rather than in Initialize, so opening the popup
            // again does not stack them.
            _purchasePremiumButton.onClick.AddListener(OnPurchasePremium);
            PremiumFeaturesScrollRect.onValueChanged.AddListener(OnPremiumFeaturesScrolled);
        }

        private void OnPremiumFeaturesScrolled(Vector2 scrollValue)
        {
            // Only OnNewItemSelected is called from here, and it never scrolls, so scrolling by
            // hand changes the selection without starting a scroll animation.
            int newButtonIndex = PremiumFeaturesScrollRect.horizontal
                ? GetNewButtonIndexForHorizontalScroll(scrollValue)
                : GetNewButtonIndexForVerticalScroll(scrollValue);

            if (newButtonIndex != SelectedButtonId)
            {
                OnNewItemSelected(ActiveButtons[newButtonIndex]);
            }
        }

        /// <summary>
        /// Maps the normalized horizontal position to the button that the viewport's right edge has
        /// reached, with every size taken as a fraction of the content width. Example with content
        /// 1000, viewport 400, cell 200, no spacing or padding, and five buttons: scroll 0.5
        /// becomes a left edge of 0.3 and a right edge of 0.7; 0.7 - 0.1 = 0.6 lies above 0.2 and
        /// below 0.8, so the index is 1 + floor((0.7 - 0.2 - 0.1) / 0.2) = 3.
        /// </summary>
        private int GetNewButtonIndexForHorizontalScroll(Vector2 scrollValue)
        {
            float contentSizeX = PremiumFeaturesScrollRect.content.GetSize().x;
            // Scales the 0..1 scroll value by the scrollable share of the content, giving the
            // fraction of content hidden left of the viewport; adding the page size below then
            // gives the right edge.
            scrollValue.x *= (contentSizeX - FeaturesScrollRectTransform.GetSize().x) / contentSizeX;
            float scrollPageSizeNormalized = FeaturesScrollRectTransform.GetSize().x / contentSizeX;
            float firstButtonCenterNormalized = (FeaturesLayout.cellSize.x + FeaturesLayout.padding.left) / contentSizeX;
            float buttonSizePlusSpacingNormalized = (FeaturesLayout.cellSize.x + FeaturesLayout.spacing.x) / contentSizeX;
            float lastButtonCenterNormalized = (FeaturesLayout.cellSize.x + FeaturesLayout.spacing.x + FeaturesLayout.padding.right) / contentSizeX;

            int newButtonIndex;
            // Near the start the first button is chosen and near the end the last; between them
            // the middle branch steps one button per cell plus spacing.
            if (scrollValue.x + scrollPageSizeNormalized - firstButtonCenterNormalized / 2f <= firstButtonCenterNormalized)
            {
                newButtonIndex = 0;
            }
            else if (scrollValue.x + scrollPageSizeNormalized - buttonSizePlusSpacingNormalized / 2f < 1f - lastButtonCenterNormalized)
            {
                float currentButtonIndexUnclamped = (scrollValue.x + scrollPageSizeNormalized - firstButtonCenterNormalized - buttonSizePlusSpacingNormalized / 2f) / buttonSizePlusSpacingNormalized;
                newButtonIndex = 1 + Mathf.FloorToInt(currentButtonIndexUnclamped);
            }
            else
            {
                newButtonIndex = ActiveButtons.Count - 1;
            }
            return newButtonIndex;
        }

        /// <summary>
        /// Same mapping as the horizontal case, applied along y and measured from the top.
        /// </summary>
        private int GetNewButtonIndexForVerticalScroll(Vector2 scrollValue)
        {
            float contentSizeY = PremiumFeaturesScrollRect.content.GetSize().y;
            // Unity's vertical normalized position is 1 at the top, so it is flipped to count
            // downward, matching the layout order.
            scrollValue.y = 1f - scrollValue.y;
            scrollValue.y *= (contentSizeY - FeaturesScrollRectTransform.GetSize().y) / contentSizeY;
            float scrollPageSizeNormalized = FeaturesScrollRectTransform.GetSize().y / contentSizeY;
            float firstButtonCenterNormalized = (FeaturesLayout.cellSize.y + FeaturesLayout.padding.top) / contentSizeY;
            float buttonSizePlusSpacingNormalized = (FeaturesLayout.cellSize.y + FeaturesLayout.spacing.y) / contentSizeY;
            float lastButtonCenterNormalized = (FeaturesLayout.cellSize.y + FeaturesLayout.spacing.y + FeaturesLayout.padding.bottom) / contentSizeY;

            int newButtonIndex;
            if (scrollValue.y + scrollPageSizeNormalized - firstButtonCenterNormalized / 2f <= firstButtonCenterNormalized)
            {
                newButtonIndex = 0;
            }
            else if (scrollValue.y + scrollPageSizeNormalized - buttonSizePlusSpacingNormalized / 2f < 1f - lastButtonCenterNormalized)
            {
                float currentButtonIndexUnclamped = (scrollValue.y + scrollPageSizeNormalized - firstButtonCenterNormalized - buttonSizePlusSpacingNormalized / 2f) / buttonSizePlusSpacingNormalized;
                newButtonIndex = 1 + Mathf.FloorToInt(currentButtonIndexUnclamped);
            }
            else
            {
                newButtonIndex = ActiveButtons.Count - 1;
            }
            return newButtonIndex;
        }

        [ContextMenu("Print Info")]
        public void PrintInfo()
        {
            Debug.Log("Content size: " + PremiumFeaturesScrollRect.content.GetSize());
            Debug.Log("Scroll Rect size: " + FeaturesScrollRectTransform.GetSize());
            Debug.Log("Buttons count: " + ActiveButtons.Count);
            Debug.Log("Scroll value: " + PremiumFeaturesScrollRect.normalizedPosition);
        }

        private void OnPurchasePremium()
        {
            _controller.OnPurchasePack();
        }

        /// <summary>
        /// Moves the selection without scrolling: clears the old button, marks the new one, and
        /// shows the localized name and description of the product at the same index.
        /// </summary>
        private void OnNewItemSelected(SelectButton selectButton)
        {
            SelectButton currentButton = ActiveButtons[SelectedButtonId];
            currentButton.IsSelected = false;

            SelectedButtonId = selectButton.Id;
            selectButton.IsSelected = true;

            PremiumFeatureProduct currentFeature = _controller.Products[SelectedButtonId];
            FeatureName.text = _localizationManager[currentFeature.Name];
            FeatureDescription.text = _localizationManager[currentFeature.Description];
        }

        private void OnSelectButtonClicked(SelectButton selectButton)
        {
            // A click on the button that is already selected is ignored, so the texts are not
            // refreshed and no scroll starts.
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
        /// Computes a normalized target that lines up the item's far edge with the viewport's right
        /// edge; the first and last items snap to 0 and 1. Example with content 1000, viewport 400,
        /// cell 200, and no spacing or padding: item 2 gives (0.2 - 0.4 + 0.4 + 0) / 0.6 ≈ 0.333,
        /// which puts the viewport over 0.2..0.6, and 0.6 is where item 2 ends. Clamp01 keeps items
        /// that fit on the first page at 0.
        /// </summary>
        public void ScrollHorizontallyBasedOnSelectedButton(SelectButton selectButton, float scrollTime = 0.5f)
        {
            int itemIndex = selectButton.Id;
            float contentSizeX = PremiumFeaturesScrollRect.content.GetSize().x;
            // Scrollable share of the content; dividing by it turns a fraction of the content back
            // into a 0..1 scroll position.
            float scrollMax = (contentSizeX - FeaturesScrollRectTransform.GetSize().x) / contentSizeX;
            float scrollPageSizeNormalized = FeaturesScrollRectTransform.GetSize().x / contentSizeX;
            float firstFeatureCenterNormalized = (FeaturesLayout.cellSize.x + FeaturesLayout.padding.left) / contentSizeX;
            float cellSizePlusSpacing = (FeaturesLayout.cellSize.x + FeaturesLayout.spacing.x) / contentSizeX;
            float padding = FeaturesLayout.padding.left / contentSizeX;
            float newValueX;

            if (itemIndex == 0)
            {
                newValueX = 0;
            }
            else if (itemIndex == ActiveButtons.Count - 1)
            {
                newValueX = 1;
            }
            else
            {
                newValueX = Mathf.Clamp01((firstFeatureCenterNormalized - scrollPageSizeNormalized + itemIndex * cellSizePlusSpacing + padding) / scrollMax);
            }

            PremiumFeaturesScrollRect.MoveContentTo(new Vector2(newValueX, 0), scrollTime);
        }

        /// <summary>
        /// Same target as the horizontal case, computed along y and measured from the top.
        /// </summary>
        public void ScrollVerticallyBasedOnSelectedButton(SelectButton selectButton, float scrollTime = 0.5f)
        {
            int itemIndex = selectButton.Id;

            float contentSizeY = PremiumFeaturesScrollRect.content.GetSize().y;
            float scrollMax = (contentSizeY - FeaturesScrollRectTransform.GetSize().y) / contentSizeY;
            float scrollPageSizeNormalized = FeaturesScrollRectTransform.GetSize().y / contentSizeY;
            float firstFeatureCenterNormalized = (FeaturesLayout.cellSize.y + FeaturesLayout.padding.top) / contentSizeY;
            float cellSizePlusSpacing = (FeaturesLayout.cellSize.y + FeaturesLayout.spacing.y) / contentSizeY;
            float padding = FeaturesLayout.padding.top / contentSizeY;
            float newValueY;
            if (itemIndex == 0)
            {
                newValueY = 0;
            }
            else if (itemIndex == ActiveButtons.Count - 1)
            {
                newValueY = 1;
            }
            else
            {
                newValueY = Mathf.Clamp01((firstFeatureCenterNormalized - scrollPageSizeNormalized + itemIndex * cellSizePlusSpacing + padding) / scrollMax);
            }

            // Flipped back because Unity's vertical position is 1 at the top.
            PremiumFeaturesScrollRect.MoveContentTo(new Vector2(0, 1f - newValueY), scrollTime);
        }

        public void UpdateScroll()
        {
            // Returns without moving when the selection index is out of range, for example when
            // there are no active buttons.
            if (SelectedButtonId < 0 || SelectedButtonId >= ActiveButtons.Count)
            {
                return;
            }
            // Forces a layout pass so that the content and viewport sizes read by the scroll math
            // are current.
            Canvas.ForceUpdateCanvases();

            SelectButton selectButton = ActiveButtons[SelectedButtonId];
            if (PremiumFeaturesScrollRect.horizontal)
            {
                ScrollHorizontallyBasedOnSelectedButton(selectButton, 0);
            }
            else
            {
                ScrollVerticallyBasedOnSelectedButton(selectButton, 0);
            }
        }
    }
}
