// Stand-in for UniRx.Triggers (stubs/UniRx): hidden components that turn a GameObject's OnEnable/OnDisable/OnDestroy messages into observables.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    internal sealed class ObservableEnableTrigger : MonoBehaviour
    {
        public readonly Subject<Unit> Enabled = new Subject<Unit>();
        public readonly Subject<Unit> Disabled = new Subject<Unit>();

        private void OnEnable()
        {
            Enabled.OnNext(Unit.Default);
        }

        private void OnDisable()
        {
            Disabled.OnNext(Unit.Default);
        }

        private void OnDestroy()
        {
            Enabled.OnCompleted();
            Disabled.OnCompleted();
        }
    }

    internal sealed class ObservableDestroyTrigger : MonoBehaviour
    {
        /// <summary>
        /// Once OnDestroy has run, a late subscriber gets only OnCompleted from this stopped
        /// Subject, with no value. UniRx's destroy trigger sends a late subscriber one value and
        /// then completes.
        /// </summary>
        public readonly Subject<Unit> Destroyed = new Subject<Unit>();

        private void OnDestroy()
        {
            Destroyed.OnNext(Unit.Default);
            Destroyed.OnCompleted();
        }
    }

    public static class ObservableTriggerExtensions
    {
        public static IObservable<Unit> OnEnableAsObservable(this Component component)
        {
            return GetOrAddTrigger<ObservableEnableTrigger>(component).Enabled;
        }

        internal static IObservable<Unit> OnDisableAsObservable(Component component)
        {
            return GetOrAddTrigger<ObservableEnableTrigger>(component).Disabled;
        }

        /// <summary>A component already destroyed reports its end at once.</summary>
        internal static IObservable<Unit> OnDestroyAsObservable(Component component)
        {
            if (component == null)
            {
                return new AnonymousObservable<Unit>(observer =>
                {
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                    return new ActionDisposable(null);
                });
            }
            return GetOrAddTrigger<ObservableDestroyTrigger>(component).Destroyed;
        }

        private static T GetOrAddTrigger<T>(Component component) where T : Component
        {
            T trigger = component.GetComponent<T>();
            return trigger != null ? trigger : component.gameObject.AddComponent<T>();
        }
    }
}
