// Stand-in for UniRx's Observable factories and the operators the app uses, run on the engine stand-in's frame loop (stubs/UniRx).
using System;
using System.Collections;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public static class Observable
    {
        /// <summary>Emits 0 once on the first frame at least dueTime of game time after subscribing, then completes.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return new AnonymousObservable<long>(observer =>
            {
                Sink<long> sink = new Sink<long>(observer);
                float start = Time.time;
                float due = (float)dueTime.TotalSeconds;
                sink.Add(MainThreadDispatcher.AddUpdate(() =>
                {
                    if (Time.time - start < due)
                    {
                        return true;
                    }
                    sink.Next(0L);
                    sink.Completed();
                    return false;
                }));
                return sink;
            });
        }

        /// <summary>Emits the number of frames counted since subscribing (from 0) on each following frame.</summary>
        public static IObservable<long> EveryUpdate()
        {
            return new AnonymousObservable<long>(observer =>
            {
                Sink<long> sink = new Sink<long>(observer);
                long count = 0;
                sink.Add(MainThreadDispatcher.AddUpdate(() =>
                {
                    sink.Next(count++);
                    return !sink.IsStopped;
                }));
                return sink;
            });
        }

        /// <summary>
        /// Steps the coroutine once a frame from the next frame until it ends; it reports through the observer itself.
        /// Disposing the subscription stops what reaches the subscriber and raises the token the coroutine checks.
        /// </summary>
        public static IObservable<T> FromMicroCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine, FrameCountType frameCountType = FrameCountType.Update)
        {
            return new AnonymousObservable<T>(observer =>
            {
                Sink<T> sink = new Sink<T>(observer);
                BooleanDisposable cancel = new BooleanDisposable();
                sink.Add(cancel);
                IEnumerator routine = coroutine(new AnonymousObserver<T>(sink.Next, sink.Error, sink.Completed), new CancellationToken(cancel));
                MainThreadDispatcher.AddUpdate(routine.MoveNext);
                return sink;
            });
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext, AnonymousObserver<T>.Rethrow, () => { }));
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Forward<T>(source, (sink, value) =>
            {
                // A throwing predicate escapes to the caller of OnNext here, whereas UniRx catches
                // the exception and sends it downstream as OnError.
                if (predicate(value))
                {
                    sink.Next(value);
                }
            });
        }

        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Forward<T>(source, (sink, value) =>
            {
                // As in Where, an exception from the predicate is not turned into OnError in this
                // stub.
                if (predicate(value))
                {
                    sink.Next(value);
                }
                else
                {
                    sink.Completed();
                }
            });
        }

        public static IObservable<T> AsObservable<T>(this IObservable<T> source)
        {
            return Forward<T>(source, (sink, value) => sink.Next(value));
        }

        public static IObservable<T> Take<T>(this IObservable<T> source, int count)
        {
            return new AnonymousObservable<T>(observer =>
            {
                Sink<T> sink = new Sink<T>(observer);
                int left = count;
                if (left <= 0)
                {
                    sink.Completed();
                    return sink;
                }
                sink.Add(source.Subscribe(new AnonymousObserver<T>(value =>
                {
                    if (sink.IsStopped)
                    {
                        return;
                    }
                    left--;
                    sink.Next(value);
                    if (left == 0)
                    {
                        sink.Completed();
                    }
                }, sink.Error, sink.Completed)));
                return sink;
            });
        }

        /// <summary>Passes values until other emits a value; other completing without a value changes nothing.</summary>
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
        {
            return new AnonymousObservable<T>(observer =>
            {
                Sink<T> sink = new Sink<T>(observer);
                sink.Add(other.Subscribe(new AnonymousObserver<TOther>(_ => sink.Completed(), sink.Error, () => { })));
                sink.Add(source.Subscribe(new AnonymousObserver<T>(sink.Next, sink.Error, sink.Completed)));
                return sink;
            });
        }

        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target)
        {
            return source.TakeUntil(ObservableTriggerExtensions.OnDestroyAsObservable(target));
        }

        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target)
        {
            return source.TakeUntil(ObservableTriggerExtensions.OnDisableAsObservable(target));
        }

        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return new AnonymousObservable<Unit>(observer =>
            {
                UnityAction handler = () => observer.OnNext(Unit.Default);
                button.onClick.AddListener(handler);
                return new ActionDisposable(() => button.onClick.RemoveListener(handler));
            });
        }

        public static IDisposable SubscribeToInteractable(this IObservable<bool> source, Selectable selectable)
        {
            return source.Subscribe(value => selectable.interactable = value);
        }

        private static IObservable<T> Forward<T>(IObservable<T> source, Action<Sink<T>, T> onNext)
        {
            return new AnonymousObservable<T>(observer =>
            {
                Sink<T> sink = new Sink<T>(observer);
                sink.Add(source.Subscribe(new AnonymousObserver<T>(value => onNext(sink, value), sink.Error, sink.Completed)));
                return sink;
            });
        }
    }
}
