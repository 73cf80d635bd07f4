// Stand-in for the ad service (the scene's ads manager): no rewarded ad ever loads, and showing one
// answers that no reward was earned. It stays in src/ because ServiceLocator registers it by name.
using System.Collections;
using System.Collections.Generic;
using Scripts.Utils;
using UniRx;
using UnityEngine;

namespace Scripts.Native
{
    public class AdMobManager : AdsManagerBase
    {
        [SerializeField]
        private string _publisherId;

        private readonly Dictionary<string, RewardedAdUnitData> _adUnitsById = new Dictionary<string, RewardedAdUnitData>();
        private RewardedAdUnitData _loadingRewardedAdUnit;

        public override bool IsLoading => _loadingRewardedAdUnit != null;

        public override RewardedAdUnitData LoadingRewardedAdUnit => _loadingRewardedAdUnit;

        private void Start()
        {
            ServiceLocator.Resolve<UserConsentManager>().Init(_publisherId);
        }

        public override void LoadRewardedAd(RewardedAdUnitData adUnitData)
        {
            _adUnitsById[adUnitData.Id] = adUnitData;
            _loadingRewardedAdUnit = adUnitData;
            StartCoroutine(FailLoading(adUnitData));
        }

        /// <summary>
        /// The service answers a frame later that it has no ad to fill the unit with.
        /// </summary>
        private IEnumerator FailLoading(RewardedAdUnitData adUnitData)
        {
            yield return null;

            adUnitData.IsLoaded.Value = false;
            if (_loadingRewardedAdUnit == adUnitData)
            {
                _loadingRewardedAdUnit = null;
            }
        }

        public override IObservable<WatchRewardedAdResult> ShowRewardedAd(string adUnitId)
        {
            RewardedAdUnitData adUnitData;
            _adUnitsById.TryGetValue(adUnitId, out adUnitData);

            var result = new WatchRewardedAdResult
            {
                AdUnitData = adUnitData,
                RewardAmount = 0,
                IsCancelled = true
            };

            var resultSubject = new Subject<WatchRewardedAdResult>();
            StartCoroutine(AnswerShowRequest(resultSubject, result));
            return resultSubject;
        }

        /// <summary>
        /// Answered a frame later, as the service does once its (here absent) ad closes, so the
        /// caller has subscribed by then.
        /// </summary>
        private IEnumerator AnswerShowRequest(Subject<WatchRewardedAdResult> resultSubject, WatchRewardedAdResult result)
        {
            yield return null;

            resultSubject.OnNext(result);
            resultSubject.OnCompleted();
        }
    }
}
