/*
 * Controller for a premium popup that shows every premium feature sorted by OrderId and sells a
 * single pack. The constructor subscribes to pack purchases, and any purchase closes the view;
 * OnViewClosing removes that subscription. Price, purchase and unlock state all go through the
 * premium features manager for that one pack.
 */
using System;
using Scripts.Localization;
using Scripts.MindMap.Data;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Popups
{
    public class SinglePackPremiumFeaturesPopup : ISinglePackPremiumFeaturesPopupController
    {
        private readonly PremiumFeaturesManager _premiumFeaturesManager;
        private readonly PremiumFeaturesPack _pack;
        private readonly LocalizationManager _localizationManager;

        public SinglePackPremiumFeaturesPopup(PremiumFeatureType featureToShow)
        {
            _localizationManager = ServiceLocator.Resolve<LocalizationManager>();
            FeatureToShow = featureToShow;
            _premiumFeaturesManager = ServiceLocator.Resolve<PremiumFeaturesManager>();
            _premiumFeaturesManager.OnPremiumPackPurchased += OnPremiumFeaturePurchased;
            // The array is sized by PremiumFeaturesCount, filled from the enumeration, then sorted
            // ascending by OrderId.
            Products = new PremiumFeatureProduct[_premiumFeaturesManager.PremiumFeaturesCount];
            var i = 0;
            foreach (var premiumFeatureProduct in _premiumFeaturesManager.PremiumFeatures)
                Products[i++] = premiumFeatureProduct;
            Array.Sort(Products,
                (lhs, rhs) => lhs.OrderId.CompareTo(rhs.OrderId));
            // Only the first enumerated pack is used. If there are no packs, _pack stays null.
            foreach (var structurePack2 in _premiumFeaturesManager.PremiumFeaturePacks)
            {
                _pack = structurePack2;
                break;
            }
        }

        public Popups PopupType
        {
            get { return Popups.SinglePackFeatures; }
        }

        public PopupView View { get; set; }

        public string PopupName
        {
            get { return "Singe Pack Premium Features"; }
        }

        public void Terminate()
        {
        }

        public PremiumFeatureProduct[] Products { get; private set; }
        public PremiumFeatureType FeatureToShow { get; private set; }

        public string GetPriceString()
        {
            return _premiumFeaturesManager.GetPrice(_pack);
        }

        public void OnPurchasePack()
        {
            _premiumFeaturesManager.PurchaseFeaturesPack(_pack);
        }

        public bool CanPurchase()
        {
            return !_premiumFeaturesManager.IsPackUnlocked(_pack);
        }

        /// <summary>
        /// This always returns the unlocked text. Whether a purchase is possible is answered by
        /// CanPurchase.
        /// </summary>
        public string GetPurchaseAvailabilityString()
        {
            return _localizationManager["premium_features_popup_feature_is_unlocked"];
        }

        public void OnViewClosing()
        {
            // Without this, the manager's event keeps a reference to this controller, and later
            // purchases would still reach it.
            if (_premiumFeaturesManager != null)
            {
                _premiumFeaturesManager.OnPremiumPackPurchased -= OnPremiumFeaturePurchased;
            }
        }

        private void OnPremiumFeaturePurchased(PremiumFeaturesPack premiumFeatureProduct)
        {
            // A purchase of any pack closes the open view.
            if (View != null)
            {
                View.Close();
            }
        }
    }
}
