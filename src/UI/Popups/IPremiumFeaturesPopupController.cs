/*
 * Premium features popup controller: a product array and the feature to show, with per-feature
 * price, availability text, purchase check and purchase, plus closing and learn-more callbacks.
 */
using Scripts.MindMap.Data;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IPremiumFeaturesPopupController : IPopupController
    {
        PremiumFeatureProduct[] Products { get; }
        PremiumFeatureType FeatureToShow { get; }

        string GetPriceString(PremiumFeatureType featureType);
        void OnPurchasePack(PremiumFeatureType featureType);
        bool CanPurchase(PremiumFeatureType featureType);
        string GetPurchaseAvailabilityString(PremiumFeatureType featureType);
        void OnViewClosing();
        void OnLearnMore();
    }
#pragma warning restore
}
