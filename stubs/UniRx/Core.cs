// Stand-in for UniRx's own observer interfaces and small types (stubs/UniRx): IObservable/IObserver as the old-runtime UniRx declared them, CancellationToken, Unit, FrameCountType.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace UniRx
{
    public interface IObserver<T>
    {
        void OnCompleted();
        void OnError(Exception error);
        void OnNext(T value);
    }

    public interface IObservable<T>
    {
        IDisposable Subscribe(IObserver<T> observer);
    }

    public struct Unit
    {
        public static Unit Default
        {
            get { return default(Unit); }
        }
    }

    public enum FrameCountType
    {
        /// <summary>
        /// Only Update exists here; UniRx also offers FixedUpdate and EndOfFrame.
        /// </summary>
        Update
    }

    public struct CancellationToken
    {
        private readonly BooleanDisposable _source;

        internal CancellationToken(BooleanDisposable source)
        {
            _source = source;
        }

        public bool IsCancellationRequested
        {
            get { return _source != null && _source.IsDisposed; }
        }
    }

    internal sealed class BooleanDisposable : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    internal sealed class ActionDisposable : IDisposable
    {
        private Action _dispose;

        public ActionDisposable(Action dispose)
        {
            _dispose = dispose;
        }

        public void Dispose()
        {
            Action dispose = _dispose;
            _dispose = null;
            if (dispose != null)
            {
                dispose();
            }
        }
    }

    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> _subscribe;

        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
        {
            _subscribe = subscribe;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return _subscribe(observer);
        }
    }

    internal sealed class AnonymousObserver<T> : IObserver<T>
    {
        private readonly Action<T> _onNext;
        private readonly Action<Exception> _onError;
        private readonly Action _onCompleted;
        private bool _isStopped;

        public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            _onNext = onNext;
            _onError = onError;
            _onCompleted = onCompleted;
        }

        public void OnNext(T value)
        {
            if (!_isStopped)
            {
                _onNext(value);
            }
        }

        public void OnError(Exception error)
        {
            if (!_isStopped)
            {
                _isStopped = true;
                _onError(error);
            }
        }

        public void OnCompleted()
        {
            if (!_isStopped)
            {
                _isStopped = true;
                _onCompleted();
            }
        }

        public static void Rethrow(Exception error)
        {
            ExceptionDispatchInfo.Capture(error).Throw();
        }
    }

    /// <summary>One subscription of an operator: forwards to the downstream observer until it stops, then releases what it holds upstream.</summary>
    internal sealed class Sink<T> : IDisposable
    {
        private readonly IObserver<T> _observer;
        private readonly List<IDisposable> _resources = new List<IDisposable>();

        public Sink(IObserver<T> observer)
        {
            _observer = observer;
        }

        public bool IsStopped { get; private set; }

        public void Add(IDisposable resource)
        {
            if (IsStopped)
            {
                resource.Dispose();
            }
            else
            {
                _resources.Add(resource);
            }
        }

        public void Next(T value)
        {
            if (!IsStopped)
            {
                _observer.OnNext(value);
            }
        }

        public void Error(Exception error)
        {
            if (!IsStopped)
            {
                // Upstream is released before the observer hears of the error, and in Completed
                // before it hears of completion. UniRx operators do it the other way round: they
                // notify first and dispose after.
                Dispose();
                _observer.OnError(error);
            }
        }

        public void Completed()
        {
            if (!IsStopped)
            {
                Dispose();
                _observer.OnCompleted();
            }
        }

        public void Dispose()
        {
            IsStopped = true;
            IDisposable[] resources = _resources.ToArray();
            _resources.Clear();
            foreach (IDisposable resource in resources)
            {
                resource.Dispose();
            }
        }
    }
}
