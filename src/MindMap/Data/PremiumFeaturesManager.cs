/*
 * Tracks which premium features the user may use and sells the packs that unlock them. A feature
 * counts as unlocked during a timed temporary premium, or when a pack that includes it has been
 * bought (under its current or deprecated product id) or unlocked by a promo code. Temporary
 * premium time comes from rewarded ads or a one-off consent reward, and its remaining seconds are
 * saved in UserSaveDataManager on pause and quit. Awake resolves services and starts the timer,
 * and Start sets up in-app purchases and the ads manager. Promo codes that arrive before purchases
 * are initialized are held and replayed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Scripts.CalsaTo.Billing;
using Scripts.Localization;
using Scripts.Native;
using Scripts.UI;
using Scripts.UI.Popups;
using Scripts.Utils;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace Scripts.MindMap.Data
{
    /// <summary>
    /// Inspector-edited description of one premium feature, looked up by FeatureType.
    /// </summary>
    [Serializable]
    public class PremiumFeatureProduct
    {
        public int OrderId;
        public PremiumFeatureType FeatureType;
        public string Name;
        public string Description;
        public string PackDescription;
        public Sprite DescriptionImage;
        public IconId Icon;
        public IconId TierIcon;
    }

    /// <summary>
    /// Components must be ready by Awake and Start, since both methods resolve services from
    /// ServiceLocator and subscribe to their events.
    /// </summary>
    public class PremiumFeaturesManager : MonoBehaviour
    {
        [SerializeField]
        private PremiumFeatureProduct[] _premiumFeatures;

        [SerializeField]
        private PremiumFeaturesPack[] _packs;

        [SerializeField]
        private UnlockPremiumAdData _unlockPremiumRewardedAdUnitData;

        private IAPManager _iapManager;
        /// <summary>
        /// Set from purchase callbacks and used by PurchaseFeaturesPack to decide between a
        /// subscription upgrade and a new purchase.
        /// </summary>
        private PremiumFeaturesPack _purchasedPack;
        /// <summary>
        /// Pack that the user is currently buying. It is cleared on success or failure, and only a
        /// purchase of this pack raises OnPremiumPackPurchased.
        /// </summary>
        private PremiumFeaturesPack _purchaseInProgress;

        private PromoCodeManager _promoCodeManager;
        private LocalizationManager _localizationManager;
        private PopupsManager _popupsManager;
        /// <summary>
        /// Latest promo code that arrived before in-app purchases finished initializing.
        /// </summary>
        private PromoCode _promoCodeToActivate;
        private bool _isInitialized;

        /// <summary>
        /// Both dictionaries are filled in Awake with the indexer, so a duplicate key keeps the
        /// last entry. Packs are keyed only by their current Android product id.
        /// </summary>
        private readonly Dictionary<PremiumFeatureType, PremiumFeatureProduct> _premiumFeatureByType =
            new Dictionary<PremiumFeatureType, PremiumFeatureProduct>();

        private readonly Dictionary<string, PremiumFeaturesPack> _packsById =
            new Dictionary<string, PremiumFeaturesPack>();

        public event Action<PremiumFeaturesPack> OnPremiumPackPurchased;

        public UniRx.IObservable<float> TemporaryPremiumGrantedObservable => _temporaryPremiumGrantedSubject;

        public ReactiveProperty<bool> IsVideoAdAvailable { get; private set; }

        private readonly Subject<bool> _watchRewardedAdSubject = new Subject<bool>();

        private readonly Subject<float> _temporaryPremiumGrantedSubject = new Subject<float>();

        public IEnumerable<PremiumFeaturesPack> PremiumFeaturePacks => _packs;

        public IEnumerable<PremiumFeatureProduct> PremiumFeatures => _premiumFeatures;

        public int PremiumFeaturesCount => _premiumFeatures.Length;

        /// <summary>
        /// Compared against realtimeSinceStartup, which keeps advancing when the timer is restarted
        /// after pauses and reloads.
        /// </summary>
        public bool IsTemporaryPremiumActivated => _premiumFeaturesEndTime > Time.realtimeSinceStartup;

        public float TemporaryPremiumTimeLeft
        {
            get { return Mathf.Max(0, _premiumFeaturesEndTime - Time.realtimeSinceStartup); }
        }

        /// <summary>
        /// Returns the last saved remaining time, not a live countdown.
        /// </summary>
        public float PremiumTotalDuration => UserSaveDataManager.UnlockPremiumFeaturesTimeLeft;


        protected void Awake()
        {
            // Shares the ad unit's own reactive property rather than copying its value, so this
            // always reflects whether that ad has loaded.
            IsVideoAdAvailable = _unlockPremiumRewardedAdUnitData.AdUnitData.IsLoaded;

            foreach (var premiumFeature in _premiumFeatures)
            {
                _premiumFeatureByType[premiumFeature.FeatureType] = premiumFeature;
            }

            foreach (var pack in _packs)
            {
                _packsById[pack.AndroidProductId] = pack;
            }

            _popupsFactory = ServiceLocator.Resolve<PopupsFactory>();
            _promoCodeManager = ServiceLocator.Resolve<PromoCodeManager>();
            _promoCodeManager.OnPromoCodeActivatedFromOutsideAppEvent +=
                OnPromoCodeActivatedOutsideOfTheApp;
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();

            _userConsentManager = ServiceLocator.Resolve<UserConsentManager>();
            _userConsentManager.OnUserConsentGrantedEvent.AddListener(OnUserConsentGranted);
            // Resumes any temporary premium left over from the previous session.
            StartTemporaryPremium();
        }

        private PopupsFactory _popupsFactory;
        private AdsManagerBase _adMobManager;
        private float _premiumFeaturesEndTime;
        private UserConsentManager _userConsentManager;

        /// <summary>
        /// Runs only the first time consent is ever granted, because the saved flag persists across
        /// sessions. It starts loading the rewarded ad, and if no ad has loaded 3 seconds later, it
        /// grants TemporaryPremiumRewardForUserConsent seconds instead.
        /// </summary>
        private void OnUserConsentGranted()
        {
            if (UserSaveDataManager.IsConsentGrantedEarlier)
            {
                return;
            }

            UserSaveDataManager.IsConsentGrantedEarlier = true;

            RequestLoadRewardedAd();
            Observable.Timer(TimeSpan.FromSeconds(3)).Subscribe(_ =>
            {
                if (!IsVideoAdAvailable.Value)
                {
                    GrantTemporaryPremium(TemporaryPremiumRewardForUserConsent);
                }
            });
        }

        /// <summary>
        /// Does nothing once the ad is loaded. It starts a load unless the ads manager is already
        /// loading this same ad unit, which is why the second call in Start adds no duplicate
        /// request. It relies on _adMobManager, which is assigned in Start.
        /// </summary>
        public void RequestLoadRewardedAd()
        {
            if (IsVideoAdAvailable.Value)
            {
                return;
            }

            if (!_adMobManager.IsLoading ||
                _adMobManager.LoadingRewardedAdUnit.Id != _unlockPremiumRewardedAdUnitData.AdUnitData.Id)
            {
                _adMobManager.LoadRewardedAd(
                    _unlockPremiumRewardedAdUnitData.AdUnitData);
            }
        }

        /// <summary>
        /// Treats the ad's RewardAmount as seconds of temporary premium. The returned observable is
        /// shared by all calls, so earlier subscribers also receive later results: true when the ad
        /// was watched, false when it was cancelled.
        /// </summary>
        public UniRx.IObservable<bool> WatchRewardedAdToUnlockPremium()
        {
            _adMobManager.ShowRewardedAd(_unlockPremiumRewardedAdUnitData.AdUnitData.Id)
                .Subscribe(r =>
                {
                    if (!r.IsCancelled)
                    {
                        Debug.Log("Rewarded Ad RewardAmount: " + r.RewardAmount);
                        var seconds = (float) r.RewardAmount;
                        GrantTemporaryPremium(seconds);
                    }

                    _watchRewardedAdSubject.OnNext(!r.IsCancelled);
                });

            return _watchRewardedAdSubject.AsObservable();
        }

        /// <summary>
        /// Extends the current remaining time rather than replacing it. For example, with 50
        /// seconds left, a 120-second grant saves 170 and moves the end time to now + 170, and the
        /// subject then emits 170.
        /// </summary>
        public void GrantTemporaryPremium(float seconds)
        {
            UserSaveDataManager.UnlockPremiumFeaturesTimeLeft = TemporaryPremiumTimeLeft + seconds;
            Debug.Log("UnlockPremiumFeaturesTimeLeft " + UserSaveDataManager.UnlockPremiumFeaturesTimeLeft);
            StartTemporaryPremium();
            _temporaryPremiumGrantedSubject.OnNext(TemporaryPremiumTimeLeft);
        }

        public float TemporaryPremiumRewardForUserConsent = 120;

        /// <summary>
        /// For example, 120 saved seconds at realtimeSinceStartup 30 gives an end time of 150, so
        /// at 100 there are 50 seconds left.
        /// </summary>
        private void StartTemporaryPremium()
        {
            _premiumFeaturesEndTime =
                Time.realtimeSinceStartup + UserSaveDataManager.UnlockPremiumFeaturesTimeLeft;
        }

        /// <summary>
        /// Saves what is left when the app pauses and restarts the timer from that saved value on
        /// resume, so time spent paused does not use up temporary premium.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                UserSaveDataManager.UnlockPremiumFeaturesTimeLeft =
                    Mathf.Max(0, _premiumFeaturesEndTime - Time.realtimeSinceStartup);
            }
            else
            {
                StartTemporaryPremium();
            }
        }

        private void OnApplicationQuit()
        {
            UserSaveDataManager.UnlockPremiumFeaturesTimeLeft =
                Mathf.Max(0, _premiumFeaturesEndTime - Time.realtimeSinceStartup);
        }

        /// <summary>
        /// Before initialization it only stores the code. Afterwards, if the code's id matches a
        /// pack name, it closes any open premium packs popups and shows a fresh one.
        /// </summary>
        private void OnPromoCodeActivatedOutsideOfTheApp(PromoCode promoCode)
        {
            if (!_isInitialized)
            {
                _promoCodeToActivate = promoCode;
                return;
            }

            foreach (var pack in PremiumFeaturePacks)
            {
                if (pack.Name == promoCode.Id)
                {
                    _popupsManager.TerminateAllPopups(Popups.PremiumPacks);
                    _popupsManager.RequestShowPopup(_popupsFactory.CreatePremiumPacksPopup(Popups.None));
                    break;
                }
            }
        }

        /// <summary>
        /// Registers every current and deprecated product id before calling Initialize, so all of
        /// them are known when purchase state is checked.
        /// </summary>
        protected void Start()
        {
            _iapManager = ServiceLocator.Resolve<IAPManager>();
            foreach (var pack in _packs)
            {
                _iapManager.RegisterProduct(pack.AndroidProductId);
                foreach (string productId in pack.DeprecatedProductIds)
                {
                    _iapManager.RegisterProduct(productId);
                }
            }

            _iapManager.OnInitializedEvent += OnIAPInitialized;
            _iapManager.OnPurchasedEvent += OnProductPurchasedEvent;
            _iapManager.OnPurchaseFailedEvent += OnPurchaseFailedEvent;
            _iapManager.Initialize();

            _adMobManager = ServiceLocator.Resolve<AdsManagerBase>();
            _adMobManager.LoadRewardedAd(_unlockPremiumRewardedAdUnitData.AdUnitData);

            RequestLoadRewardedAd();
        }

        /// <summary>
        /// Replays the promo code that was held back before initialization.
        /// </summary>
        private void OnIAPInitialized()
        {
            _isInitialized = true;
            if (_promoCodeToActivate != null)
            {
                OnPromoCodeActivatedOutsideOfTheApp(_promoCodeToActivate);
            }
        }

        protected void OnDestroy()
        {
            if (_iapManager != null)
            {
                _iapManager.OnPurchasedEvent -= OnProductPurchasedEvent;
                _iapManager.OnInitializedEvent -= OnIAPInitialized;
            }

            if (_promoCodeManager != null)
            {
                _promoCodeManager.OnPromoCodeActivatedFromOutsideAppEvent -=
                    OnPromoCodeActivatedOutsideOfTheApp;
            }
        }

        /// <summary>
        /// Checks in order: active temporary premium unlocks everything, then
        /// PremiumFeatureType.None always counts as unlocked, then any pack unlocked by promo code
        /// or purchase that lists the feature.
        /// </summary>
        public bool IsFeatureUnlocked(PremiumFeatureType featureType)
        {
            if (IsTemporaryPremiumActivated)
            {
                return true;
            }

            if (featureType == PremiumFeatureType.None)
            {
                return true;
            }

            foreach (var pack in PremiumFeaturePacks)
            {
                if (!_promoCodeManager.IsPromoCodeActivated(pack.Name) &&
                    !IsPremiumFeaturesPackPurchased(pack))
                {
                    continue;
                }

                if (pack.PremiumFeaturesIncluded.Contains(featureType))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A pack counts as bought when either its current product id or any of its deprecated ids
        /// has been purchased.
        /// </summary>
        private bool IsPremiumFeaturesPackPurchased(PremiumFeaturesPack pack)
        {
            if (_iapManager.IsPurchased(pack.AndroidProductId))
            {
                return true;
            }

            foreach (string productId in pack.DeprecatedProductIds)
            {
                if (_iapManager.IsPurchased(productId))
                {
                    return true;
                }
            }

            return false;
        }

        public void RequestPromoCode(PremiumFeaturesPack pack)
        {
            _promoCodeManager.OpenRequestPromoCodeUrl(pack.Name);
        }

        /// <summary>
        /// Records the pack as pending so the purchase callback can report it. If a pack was
        /// already bought, the subscription is upgraded from the old product id; otherwise a new
        /// purchase starts.
        /// </summary>
        public void PurchaseFeaturesPack(PremiumFeaturesPack featuresPack)
        {
            _purchaseInProgress = featuresPack;

            if (_purchasedPack != null)
            {
                string currentProductId = _purchasedPack.AndroidProductId;

                // Check if current purchased id is deprecated. Use it in that case to update subscription.
                if (!_iapManager.IsPurchased(currentProductId))
                {
                    foreach (string productId in _purchasedPack.DeprecatedProductIds)
                    {
                        if (_iapManager.IsPurchased(productId))
                        {
                            currentProductId = productId;
                            break;
                        }
                    }
                }

                // If neither the current id nor any deprecated id is reported as purchased, the
                // upgrade starts from the pack's current id.
                _iapManager.UpgradeSubscription(featuresPack.AndroidProductId, currentProductId);
            }
            else
            {
                _iapManager.PurchaseProduct(featuresPack.AndroidProductId);
            }
        }

        public bool IsPackUnlocked(PremiumFeaturesPack pack)
        {
            return IsPremiumFeaturesPackPurchased(pack) || _promoCodeManager.IsPromoCodeActivated(pack.Name);
        }

        public bool IsAvailableByPromoCode(PremiumFeaturesPack pack)
        {
            return _promoCodeManager.IsPromoCodeExists(pack.Name);
        }

        /// <summary>
        /// Returns the localized activation text for the pack's promo code, or an empty string when
        /// no code exists.
        /// </summary>
        public String GetActivateByPromoCodeString(PremiumFeaturesPack pack)
        {
            PromoCode promoCode = _promoCodeManager.GetPromoCode(pack.Name);
            return promoCode != null ? _localizationManager[promoCode.ActivatePromoCodeLocalizationKey] : String.Empty;
        }

        /// <summary>
        /// Returns the store's price text, or an empty string when the product is unknown.
        /// </summary>
        public String GetPrice(PremiumFeaturesPack pack)
        {
            var product = _iapManager.GetProduct(pack.AndroidProductId);
            return product != null ? product.price : String.Empty;
        }

        /// <summary>
        /// Ignores ids that are not a pack's current product id. A known purchase is always
        /// recorded as the bought pack, but the event is raised only when it completes the pending
        /// purchase.
        /// </summary>
        private void OnProductPurchasedEvent(GooglePlayPurchase purchase)
        {
            PremiumFeaturesPack premiumFeaturesPack;
            if (!_packsById.TryGetValue(purchase.productId, out premiumFeaturesPack))
            {
                return;
            }

            _purchasedPack = premiumFeaturesPack;
            if (_purchaseInProgress != null && _purchaseInProgress.AndroidProductId == purchase.productId)
            {
                _purchaseInProgress = null;
                if (OnPremiumPackPurchased != null)
                {
                    OnPremiumPackPurchased(premiumFeaturesPack);
                }
            }
        }

        private void OnPurchaseFailedEvent()
        {
            _purchaseInProgress = null;
        }
    }
}
