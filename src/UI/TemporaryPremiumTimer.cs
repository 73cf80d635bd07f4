/*
 * Shows a radial countdown for temporary premium and animates it in and out as that premium starts
 * and ends. Awake records whether the canvas starts visible, then on each enable re-subscribes to
 * premium grants and snaps the timer to the current state through Init. While the timer is shown,
 * a per-frame loop updates the fill and calls RefreshAnimated, which hides the timer once premium
 * has run out. IsTimerActivated is the shared flag that ends that loop and stops repeat show or
 * hide animations. Every subscription ends on disable, so enabling the component again has to
 * recreate them.
 */
using DG.Tweening;
using Scripts.MindMap.Data;
using Scripts.Utils;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI
{
    public class TemporaryPremiumTimer : CachedBehaviour
    {
        [SerializeField]
        private Image _timerImage;
        [SerializeField]
        private Canvas _canvas;
        [SerializeField]
        private Transform _animationsContainer;

        private PremiumFeaturesManager _premiumFeaturesManager;
        /// <summary>
        /// Mirrors what the timer is meant to show, not the canvas: while the hide tween runs this
        /// is already false even though the canvas is still enabled.
        /// </summary>
        private bool IsTimerActivated { get; set; }

        private void Awake()
        {
            IsTimerActivated = _canvas.enabled;
            _premiumFeaturesManager = ServiceLocator.Resolve<PremiumFeaturesManager>();

            // The grant subscription and the update loop both end on disable, so each later enable
            // has to rebuild them and resync the display.
            this.OnEnableAsObservable()
                .TakeUntilDestroy(this)
                .Subscribe(
                    _ =>
                    {
                        SubscribeToTemporaryPremiumFeaturesUnlock();
                        Init();
                    });

            SubscribeToTemporaryPremiumFeaturesUnlock();
            Init();
        }

        private void SubscribeToTemporaryPremiumFeaturesUnlock()
        {
            _premiumFeaturesManager.TemporaryPremiumGrantedObservable
                .TakeUntilDisable(this)
                .Subscribe(
                    _ =>
                    {
                        RefreshAnimated();
                    });
        }

        /// <summary>
        /// Acts only when the shown state and the premium state differ, so calling it every frame
        /// starts at most one tween per change.
        /// </summary>
        private void RefreshAnimated()
        {
            if (_premiumFeaturesManager.IsTemporaryPremiumActivated)
            {
                if (!IsTimerActivated)
                {
                    ActivateTimerAnimated();
                }
            }
            else
            {
                if (IsTimerActivated)
                {
                    DeactivateTimerAnimated();
                }
            }
        }

        /// <summary>
        /// Sets the state with no animation; scale is reset to 1 because an earlier hide tween may
        /// have left the container at 0.2.
        /// </summary>
        private void Init()
        {
            if (_premiumFeaturesManager.IsTemporaryPremiumActivated)
            {
                _animationsContainer.localScale = Vector3.one;
                ActivateTimerImmediately();
            }
            else
            {
                IsTimerActivated = false;
                _canvas.enabled = false;
            }
        }

        private void ActivateTimerImmediately()
        {
            _canvas.enabled = true;
            IsTimerActivated = true;
            // Runs every frame until IsTimerActivated goes false or the object is disabled; the
            // RefreshAnimated call inside is what notices expiry and starts the hide.
            Observable.EveryUpdate()
                .TakeWhile(_ => IsTimerActivated)
                .TakeUntilDisable(this)
                .Subscribe(
                    _ =>
                    {
                        UpdateTimerGraphics();
                        RefreshAnimated();
                    });
        }

        private void UpdateTimerGraphics()
        {
            // Fill is the share of time left, clamped to 0..1; for example 30 left of 120 total
            // gives 0.25.
            var fillAmount = Mathf.Clamp01(_premiumFeaturesManager.TemporaryPremiumTimeLeft / _premiumFeaturesManager.PremiumTotalDuration);
            _timerImage.fillAmount = fillAmount;

        }

        private void ActivateTimerAnimated()
        {
            ActivateTimerImmediately();

            // Kills any running hide tween on the container first, so its OnComplete cannot switch
            // the canvas off after the timer has been shown again.
            DOTween.Kill(_animationsContainer);
            _animationsContainer.DOScale(1.0f, 0.3f)
                .SetEase(Ease.InOutQuad)
                .SetAutoKill();
        }

        private void DeactivateTimerAnimated()
        {
            // Clearing the flag first makes the per-frame loop's TakeWhile end it on the next
            // frame.
            IsTimerActivated = false;

            DOTween.Kill(_animationsContainer);
            _animationsContainer.DOScale(0.2f, 0.3f)
                .SetEase(Ease.InOutQuad)
                .SetAutoKill()
                .OnComplete(() =>
                {
                    _canvas.enabled = false;
                });
        }
    }
}
