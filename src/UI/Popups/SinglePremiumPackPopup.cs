/*
 * Controller for the single premium pack popup. It takes the first pack and the feature list,
 * sorted by OrderId, from PremiumFeaturesManager, answers the view's state queries, and forwards
 * purchase, rewarded ad and learn-more actions. The constructor subscribes to pack purchases and
 * to video ad availability, and pushes availability straight into the view once a view is
 * attached. Both subscriptions are released in Terminate and again in OnViewClosing, and a
 * purchase event closes the view.
 */
using System;
using System.Collections.Generic;
using Scripts.Localization;
using Scripts.MindMap.Data;
using Scripts.Native;
using Scripts.Utils;
using UniRx;

namespace Scripts.UI.Popups
{
    public class SinglePremiumPackPopup : ISinglePremiumPackPopupController
    {
        private SinglePremiumPackPopupView _view;
        private readonly PremiumFeaturesManager _premiumFeaturesManager;
        private readonly Popups _openedFrom;
        private readonly LocalizationManager _localizationManager;
        private readonly PopupsManager _popupsManager;
        private readonly PremiumFeaturesPack _premiumFeaturesPack;
        private readonly PopupsFactory _popupsFactory;
        private readonly IDisposable _isVideoAdAvailableSubscription;
        private readonly UserConsentManager _userConsentManager;

        public SinglePremiumPackPopup(Popups openedFrom = Popups.None)
        {
            _userConsentManager = ServiceLocator.Resolve<UserConsentManager>();
            _popupsFactory = ServiceLocator.Resolve<PopupsFactory>();
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
            _openedFrom = openedFrom;
            _premiumFeaturesManager = ServiceLocator.Resolve<PremiumFeaturesManager>();
            _premiumFeaturesManager.OnPremiumPackPurchased += OnPremiumPackPurchased;
            // The availability callback can run while no view is attached, so it checks the view
            // before writing the button and indicator state.
            _isVideoAdAvailableSubscription = _premiumFeaturesManager.IsVideoAdAvailable.Subscribe(isVideoAdAvailable =>
            {
                if (_view.NotNull())
                {
                    _view.IsRewardedAdButtonInteractable = isVideoAdAvailable;
                    _view.IsRewardedAdsUnavailableIndicatorEnabled = !isVideoAdAvailable;
                }
            });
            // Uses the first pack the manager lists; an empty pack collection makes the list
            // indexer throw.
            _premiumFeaturesPack =
                new List<PremiumFeaturesPack>(_premiumFeaturesManager.PremiumFeaturePacks)[0];
            PremiumFeatures = new List<PremiumFeatureProduct>(_premiumFeaturesManager.PremiumFeatures);
            // List.Sort is not stable, so products with equal OrderId can come out in any order;
            // the product at index 0 is the one OnLearnMore opens.
            PremiumFeatures.Sort((lhs, rhs) => lhs.OrderId.CompareTo(rhs.OrderId));
        }

        public Popups PopupType => Popups.SinglePremiumPack;

        public PopupView View
        {
            get { return _view; }
            set { _view = value as SinglePremiumPackPopupView; }
        }

        public string PopupName => "Single Premium Pack";
        public void Terminate()
        {
            _premiumFeaturesManager.OnPremiumPackPurchased -= OnPremiumPackPurchased;
            _isVideoAdAvailableSubscription.Dispose();
        }

        public List<PremiumFeatureProduct> PremiumFeatures { get; private set; }

        public void OnViewInitialized()
        {
            _premiumFeaturesManager.RequestLoadRewardedAd();
        }

        public void OnWatchRewardedAd()
        {
            // Does nothing until the consent state is known.
            if (!_userConsentManager.IsInitialized)
            {
                return;
            }

            if (_userConsentManager.CanObtainPersonalData)
            {
                // Take(1) handles only the first result and then ends the subscription;
                // re-initializing the view redraws its unlocked and ad state.
                _premiumFeaturesManager.WatchRewardedAdToUnlockPremium().Take(1).Subscribe(r =>
                {
                    if (View.NotNull())
                    {
                        View.Initialize();
                    }
                });
            }
            else
            {
                // Without consent to personal data, no ad is requested and the consent popup is
                // shown instead.
                RequestEEAUserConsentPopup requestEEAUserConsentPopup = new RequestEEAUserConsentPopup();
                _popupsManager.RequestShowPopup(requestEEAUserConsentPopup);
            }
        }

        public string PriceString
        {
            get
            {
                // When the pack can be activated by promo code, the promo-code text replaces the
                // price.
                return _premiumFeaturesManager.IsAvailableByPromoCode(_premiumFeaturesPack)
                    ? _premiumFeaturesManager.GetActivateByPromoCodeString(_premiumFeaturesPack)
                    : _premiumFeaturesManager.GetPrice(_premiumFeaturesPack);
            }
        }

        public float PremiumIndicatorAmount
        {
            get
            {
                // Fraction of temporary premium left, which the view polls every frame; for
                // example, 1800 left of a 3600 total gives 0.5, and it is 0 when no temporary
                // premium is running.
                return _premiumFeaturesManager.IsTemporaryPremiumActivated
                    ? _premiumFeaturesManager.TemporaryPremiumTimeLeft / _premiumFeaturesManager.PremiumTotalDuration
                    : 0;
            }
        }

        public bool IsPackUnlocked()
        {
            return !_premiumFeaturesManager.IsPackUnlocked(_premiumFeaturesPack);
        }

        public bool IsRewardedVideoAdIsAvailable
        {
            get
            {
                // Without consent, the button stays interactable even when no ad is loaded,
                // because a click then leads to the consent popup.
                return !_premiumFeaturesManager.IsPackUnlocked(_premiumFeaturesPack)
                       && (!_userConsentManager.CanObtainPersonalData || _premiumFeaturesManager.IsVideoAdAvailable.Value);
            }
        }

        /// <summary>
        /// The indicator shows only when the pack is locked, consent is given, and no ad is loaded.
        /// </summary>
        public bool IsRewardedAdsUnavailableIndicatorEnabled =>
            !_premiumFeaturesManager.IsPackUnlocked(_premiumFeaturesPack)
            && _userConsentManager.CanObtainPersonalData && !_premiumFeaturesManager.IsVideoAdAvailable.Value;

        public bool IsRewardedAdButtonGameActive => !_premiumFeaturesManager.IsPackUnlocked(_premiumFeaturesPack);

        public string PurchaseAvailabilityString => _localizationManager["subscribed"];

        public void OnViewClosing()
        {
            _isVideoAdAvailableSubscription.Dispose();
            _premiumFeaturesManager.OnPremiumPackPurchased -= OnPremiumPackPurchased;
        }

        public void OnPurchasePack()
        {
            _premiumFeaturesManager.PurchaseFeaturesPack(_premiumFeaturesPack);
        }

        public void OnLearnMore()
        {
            // When this popup was opened from the premium features popup, closing it is the whole
            // action; otherwise a feature popup opens for the first sorted feature, with this
            // popup type passed as its origin.
            if (_openedFrom == Popups.PremiumFeaturesPopup)
            {
                View.Close();
            }
            else
            {
                IPopupController popup = _popupsFactory.CreatePremiumFeaturePopup(PremiumFeatures[0].FeatureType, PopupType);
                _popupsManager.RequestShowPopup(popup);
            }
        }

        private void OnPremiumPackPurchased(PremiumFeaturesPack premiumFeaturesPack)
        {
            // Closes on any pack purchase; the pack argument is not checked.
            if (View != null)
            {
                View.Close();
            }
        }
    }
}
