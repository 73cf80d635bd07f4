// Stand-in for UniRx's Subject and ReactiveProperty (stubs/UniRx).
using System;
using System.Collections.Generic;

namespace UniRx
{
    public sealed class Subject<T> : IObservable<T>, IObserver<T>
    {
        /// <summary>
        /// This stub takes no lock around its observer list, unlike UniRx's Subject, so calls from
        /// several threads at once are not guarded here.
        /// </summary>
        private readonly List<IObserver<T>> _observers = new List<IObserver<T>>();
        private bool _isStopped;
        private Exception _error;

        public void OnNext(T value)
        {
            if (_isStopped)
            {
                return;
            }
            foreach (IObserver<T> observer in _observers.ToArray())
            {
                observer.OnNext(value);
            }
        }

        public void OnError(Exception error)
        {
            if (_isStopped)
            {
                return;
            }
            _isStopped = true;
            // A null error is stored as it is, so later subscribers get OnCompleted instead of
            // OnError; UniRx's Subject rejects a null error with ArgumentNullException.
            _error = error;
            IObserver<T>[] observers = _observers.ToArray();
            _observers.Clear();
            foreach (IObserver<T> observer in observers)
            {
                observer.OnError(error);
            }
        }

        public void OnCompleted()
        {
            if (_isStopped)
            {
                return;
            }
            _isStopped = true;
            IObserver<T>[] observers = _observers.ToArray();
            _observers.Clear();
            foreach (IObserver<T> observer in observers)
            {
                observer.OnCompleted();
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (_isStopped)
            {
                if (_error != null)
                {
                    observer.OnError(_error);
                }
                else
                {
                    observer.OnCompleted();
                }
                return new ActionDisposable(null);
            }
            _observers.Add(observer);
            return new ActionDisposable(() => _observers.Remove(observer));
        }
    }

    /// <summary>A value that tells its subscribers the current value at once and then every change.</summary>
    public class ReactiveProperty<T> : IObservable<T>
    {
        private readonly Subject<T> _changes = new Subject<T>();
        private T _value;

        public ReactiveProperty() : this(default(T))
        {
        }

        public ReactiveProperty(T initialValue)
        {
            _value = initialValue;
        }

        public T Value
        {
            get { return _value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value))
                {
                    return;
                }
                _value = value;
                _changes.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(_value);
            return _changes.Subscribe(observer);
        }
    }
}
