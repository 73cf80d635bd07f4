/*
 * Single premium pack popup controller: the pack's features, price and availability strings, an
 * unlocked check, purchase and learn-more actions, rewarded-ad availability, indicator and button
 * flags with a watch-ad action, a premium indicator amount, and init and closing hooks.
 */
using Scripts.MindMap.Data;
using System.Collections.Generic;

namespace Scripts.UI.Popups
{
#pragma warning disable
    public interface ISinglePremiumPackPopupController : IPopupController
    {
        List<PremiumFeatureProduct> PremiumFeatures { get; }

        void OnViewClosing();
        void OnPurchasePack();
        void OnLearnMore();

        string PriceString { get; }
        bool IsPackUnlocked();
        bool IsRewardedVideoAdIsAvailable { get; }
        bool IsRewardedAdsUnavailableIndicatorEnabled { get; }
        bool IsRewardedAdButtonGameActive { get; }
        string PurchaseAvailabilityString { get; }
        void OnViewInitialized();
        void OnWatchRewardedAd();
        float PremiumIndicatorAmount { get; }
    }
#pragma warning restore
}
