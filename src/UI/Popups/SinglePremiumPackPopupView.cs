/*
 * View for the single premium pack popup. It fills feature icons and names from the controller,
 * sets the price label, the unlocked icon and the rewarded ad controls from controller queries,
 * and routes button clicks back to the controller. Feature name scrollers are registered once in
 * Awake and restarted after every Initialize, resolution change and orientation change. Each
 * frame, the fill of the premium timer image is read from the controller.
 */
using Scripts.Localization;
using Scripts.MindMap.Data;
using Scripts.UI.Components;
using Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Popups
{
    public class SinglePremiumPackPopupView : OrientationAdjustingPopupView<SinglePremiumPackPopupView, SinglePackPanel>
    {
        [SerializeField] private PremiumPackFeatureItem[] _featureItems;
        [SerializeField] private TextMeshProUGUI _purchaseLabel;
        [SerializeField] private Button _purchasePackButton;
        [SerializeField] private Button _learnMoreButton;
        [SerializeField] private Image _premiumTimerIndicatorImage;
        [SerializeField] private Button _watchRewardedAdButton;
        [SerializeField] private GameObject _rewardedAdsUnavailableIndicator;
        [SerializeField] private Image _packUnlockedIcon;
        [SerializeField] private TextMeshProUGUIScrollerManager _featuresItemsScroller;
        
        public GridLayoutGroup FeaturesLayout;

        [Header("Orientation rects")]
        public RectTransform BackgroundRectTransform;
        public RectTransform FeaturesScrollRectTransform;
        public RectTransform PurchasePremiumButtonRectTransform;
        public RectTransform WatchRewardedAdButtonRectTransform;
        public RectTransform TitleRectTransform;
        public RectTransform LearnMoreButtonRectTransform;
        public RectTransform ClosePopupButtonRectTransform;
        public RectTransform SplitterRectTransform;

        private ISinglePremiumPackPopupController _controller;
        private UIConfig _uiConfig;
        private LocalizationManager _localizationManager;

        public override IPopupController Controller
        {
            get { return _controller; }
            set { _controller = value as ISinglePremiumPackPopupController; }
        }

        public override Popups PopupType => Popups.SinglePremiumPack;

        /// <summary>
        /// These write-only setters let the controller push ad availability changes from its
        /// subscription without rebuilding the whole view.
        /// </summary>
        public bool IsRewardedAdButtonInteractable
        {
            set { _watchRewardedAdButton.interactable = value; }
        }

        public bool IsRewardedAdButtonGameObjectActive
        {
            set { WatchRewardedAdButtonRectTransform.gameObject.SetActive(value); }
        }

        public bool IsRewardedAdsUnavailableIndicatorEnabled
        {
            set { _rewardedAdsUnavailableIndicator.SetActive(value); }
        }

        public override void Initialize()
        {
            base.Initialize();

            InitFeatureItems();

            _purchaseLabel.text = _controller.PriceString;
            _purchaseLabel.gameObject.SetActive(_controller.IsPackUnlocked());
            _packUnlockedIcon.gameObject.SetActive(!_controller.IsPackUnlocked());
            _watchRewardedAdButton.interactable = _controller.IsRewardedVideoAdIsAvailable;
            _rewardedAdsUnavailableIndicator.SetActive(_controller.IsRewardedAdsUnavailableIndicatorEnabled);
            IsRewardedAdButtonGameObjectActive = _controller.IsRewardedAdButtonGameActive;

            // Called last, after all state is drawn, so the controller can ask for a rewarded ad
            // to load.
            _controller.OnViewInitialized();
        }

        private void InitFeatureItems()
        {
            // Items are filled in the order of the controller's list, so _featureItems must hold
            // at least as many entries as there are features.
            int i = 0;
            foreach (PremiumFeatureProduct product in _controller.PremiumFeatures)
            {
                _featureItems[i].Icon = _uiConfig[product.Icon];
                _featureItems[i].Name = _localizationManager[product.Name];
                i++;
            }
            
            // Runs after the names are set, so the scroller restarts with the new texts.
            _featuresItemsScroller.InitItems();
            _featuresItemsScroller.StartScrolling();
        }

        public override void Close()
        {
            // The controller releases its subscriptions before the base close runs.
            _controller.OnViewClosing();
            base.Close();
        }

        protected void Awake()
        {
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
            _uiConfig = ServiceLocator.Resolve<UIConfig>();
            
            _learnMoreButton.onClick.AddListener(OnLearnMoreClicked);
            _purchasePackButton.onClick.AddListener(OnPurchasePremium);
            _watchRewardedAdButton.onClick.AddListener(OnWatchRewardedAdClicked);

            // Each item's name scroller is registered only here; later calls only re-initialize
            // and restart the scroller.
            foreach (PremiumPackFeatureItem featureItem in _featureItems)
            {
                _featuresItemsScroller.AddScrollingItem(featureItem.NameScroller);
            }
        }

        private void OnWatchRewardedAdClicked()
        {
            _controller.OnWatchRewardedAd();
        }

        public override void OnResolutionChanged(Vector2 newResolution)
        {
            base.OnResolutionChanged(newResolution);
            
            // Scrolling is set up again after the base class has handled the new resolution.
            _featuresItemsScroller.InitItems();
            _featuresItemsScroller.StartScrolling();
        }

        public override void OnDeviceOrientationChanged(DeviceOrientation newOrientation)
        {
            base.OnDeviceOrientationChanged(newOrientation);
            
            _featuresItemsScroller.InitItems();
            _featuresItemsScroller.StartScrolling();
        }

        private void Update()
        {
            // Update can run before a controller is assigned, so the controller is checked first.
            if (_controller != null)
            {
                _premiumTimerIndicatorImage.fillAmount = _controller.PremiumIndicatorAmount;
            }
        }

        private void OnPurchasePremium()
        {
            _controller.OnPurchasePack();
        }

        private void OnLearnMoreClicked()
        {
            _controller.OnLearnMore();
        }
    }
}
