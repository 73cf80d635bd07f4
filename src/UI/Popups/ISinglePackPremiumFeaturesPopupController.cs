/*
 * Single-pack premium features popup controller: products, the feature to show, and parameterless
 * price, purchase check, availability text, purchase and closing members.
 */
using Scripts.Utils;
using Scripts.MindMap.Data;

namespace Scripts.UI.Popups
{
    public interface ISinglePackPremiumFeaturesPopupController : IPopupController
    {
        PremiumFeatureProduct[] Products { get; }
        PremiumFeatureType FeatureToShow { get; }

        string GetPriceString();
        void OnPurchasePack();
        bool CanPurchase();
        string GetPurchaseAvailabilityString();
        void OnViewClosing();
    }
}
