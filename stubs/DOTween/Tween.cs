// Stand-in for DOTween (DG.Tweening): tweens advanced by the engine's frame loop (Time.deltaTime per frame).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// This stub has fewer eases than DOTween's Ease enum, which also includes Quart, Quint, Expo,
    /// Circ, Elastic, Bounce and others.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InBack,
        OutBack,
        InOutBack
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal float elapsed;
        internal Ease ease;
        internal bool autoKill = true;
        internal bool isPlaying = true;
        internal bool isActive = true;
        internal bool isComplete;
        internal bool started;

        public TweenCallback onComplete;
        public TweenCallback onUpdate;

        // Reads the start value when the tween starts (after its delay), then writes the eased value.
        internal abstract void Begin();
        internal abstract void Apply(float easedTime);

        // A tween whose target was destroyed is dropped without callbacks, as DOTween's safe mode does.
        internal bool IsTargetDestroyed()
        {
            var unityObject = target as UnityEngine.Object;
            return !ReferenceEquals(unityObject, null) && unityObject == null;
        }

        internal void Advance(float deltaTime)
        {
            if (!isActive || !isPlaying || isComplete)
            {
                return;
            }
            elapsed += deltaTime;
            if (elapsed < delay)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            if (elapsed - delay >= duration)
            {
                Complete();
                return;
            }
            Apply(Easing.Evaluate(ease, (elapsed - delay) / duration));
            onUpdate?.Invoke();
        }

        internal void Complete()
        {
            if (!isActive || isComplete)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            isComplete = true;
            isPlaying = false;
            elapsed = delay + duration;
            Apply(1f);
            onUpdate?.Invoke();
            onComplete?.Invoke();
            if (autoKill)
            {
                Kill(false);
            }
        }

        internal void Kill(bool complete)
        {
            if (!isActive)
            {
                return;
            }
            if (complete)
            {
                Complete();
                if (!isActive)
                {
                    return;
                }
            }
            isActive = false;
            isPlaying = false;
            DOTween.Remove(this);
        }
    }

    public abstract class Tweener : Tween
    {
    }

    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly T _endValue;
        private readonly Func<T, T, float, T> _lerp;
        private T _startValue;

        public TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _lerp = lerp;
            this.duration = Mathf.Max(0f, duration);
        }

        internal override void Begin()
        {
            _startValue = _getter();
        }

        internal override void Apply(float easedTime)
        {
            _setter(easedTime >= 1f ? _endValue : _lerp(_startValue, _endValue, easedTime));
        }
    }

    internal static class Easing
    {
        private const float BackOvershoot = 1.70158f;

        public static float Evaluate(Ease ease, float t)
        {
            t = Mathf.Clamp01(t);
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (-2f * t + 2f) * (-2f * t + 2f) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
                case Ease.InBack: return (BackOvershoot + 1f) * t * t * t - BackOvershoot * t * t;
                case Ease.OutBack: return 1f + (BackOvershoot + 1f) * Mathf.Pow(t - 1f, 3f) + BackOvershoot * Mathf.Pow(t - 1f, 2f);
                case Ease.InOutBack:
                    float c = BackOvershoot * 1.525f;
                    return t < 0.5f
                        ? (Mathf.Pow(2f * t, 2f) * ((c + 1f) * 2f * t - c)) / 2f
                        : (Mathf.Pow(2f * t - 2f, 2f) * ((c + 1f) * (t * 2f - 2f) + c) + 2f) / 2f;
                // Unset and OutQuad: DOTween's default ease.
                default: return 1f - (1f - t) * (1f - t);
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static bool _hooked;


        internal static T Add<T>(T tween, object target) where T : Tween
        {
            if (!_hooked)
            {
                _hooked = true;
                EngineLoop.Updated += Update;
            }
            tween.target = target;
            _tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            _tweens.Remove(tween);
        }

        // Runs once per frame, right after the scripts' Update.
        private static void Update()
        {
            foreach (var tween in _tweens.ToArray())
            {
                if (tween.IsTargetDestroyed())
                {
                    tween.isActive = false;
                    _tweens.Remove(tween);
                    continue;
                }
                // Only Time.deltaTime moves tweens in this stub. DOTween also scales time by
                // DOTween.timeScale and by each tween's own timeScale, and can run on unscaled
                // time; this stub offers none of these.
                tween.Advance(Time.deltaTime);
            }
        }

        /// <summary>
        /// These overloads return a plain Tweener, whereas DOTween's To returns a TweenerCore with
        /// plug-in options.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new TweenerCore<float>(getter, setter, endValue, duration, Mathf.LerpUnclamped), null);
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Add(new TweenerCore<Vector2>(getter, setter, endValue, duration, Vector2.LerpUnclamped), null);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, Vector3.LerpUnclamped), null);
        }

        /// <summary>Kills the tweens with this target; with complete, they first jump to their end and call OnComplete.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int killed = 0;
            foreach (var tween in _tweens.ToArray())
            {
                // This stub compares only the target set by Add or SetTarget. DOTween's Kill also
                // matches an id given with SetId, which this stub cannot set.
                if (Equals(tween.target, targetOrId))
                {
                    tween.Kill(complete);
                    killed++;
                }
            }
            return killed;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            t.Kill(complete);
        }

        public static void Complete(this Tween t)
        {
            t.Complete();
        }

        public static T Play<T>(this T t) where T : Tween
        {
            t.isPlaying = t.isActive && !t.isComplete;
            return t;
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.isActive;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t.isActive && t.isPlaying;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.To(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration).SetTarget(target);
        }
    }
}
