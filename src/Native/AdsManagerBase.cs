using UniRx;
using UnityEngine;

namespace Scripts.Native
{
    /// <summary>
    /// Rewarded ads, by ad unit. A load reports its outcome through the unit's IsLoaded; a show
    /// answers once with the result of the view.
    /// </summary>
    public abstract class AdsManagerBase : MonoBehaviour
    {
        public abstract bool IsLoading { get; }

        /// <summary>
        /// The unit of the load in progress; null when nothing is loading.
        /// </summary>
        public abstract RewardedAdUnitData LoadingRewardedAdUnit { get; }

        public abstract void LoadRewardedAd(RewardedAdUnitData adUnitData);

        public abstract IObservable<WatchRewardedAdResult> ShowRewardedAd(string adUnitId);
    }
}
