/*
 * Premium packs popup controller: lists packs and premium features, and for each pack gives price,
 * purchase check, availability text and promo-code availability, with purchase and promo-code
 * entry actions, plus closing and learn-more callbacks.
 */
using Scripts.MindMap.Data;
using System.Collections.Generic;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface IPremiumPacksPopupController : IPopupController
    {
        List<PremiumFeaturesPack> Packs { get; }
        List<PremiumFeatureProduct> PremiumFeatures { get; }

        void OnViewClosing();
        void OnPurchasePack(PremiumFeaturesPack pack);
        void OnLearnMore();

        string GetPriceString(PremiumFeaturesPack pack);
        bool CanPurchasePack(PremiumFeaturesPack pack);
        string GetPurchaseAvailabilityString(PremiumFeaturesPack pack);
        bool IsAvailableByPromoCode(PremiumFeaturesPack pack);
        void OnEnterPromoCodeClicked(PremiumFeaturesPack pack);
    }
#pragma warning restore
}
