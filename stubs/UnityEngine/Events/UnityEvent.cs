// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): listeners added at run time, called in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    // Listeners added at run time; not serializable, so Instantiate gives a copy its own empty list, as Unity does.
    internal sealed class InvokableCallList
    {
        public readonly List<Delegate> Calls = new List<Delegate>();
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly InvokableCallList _listeners = new InvokableCallList();

        protected void AddDelegate(Delegate listener)
        {
            if (listener != null)
            {
                _listeners.Calls.Add(listener);
            }
        }

        protected void RemoveDelegate(Delegate listener)
        {
            // Removes every registration of the same method on the same target, as Unity does.
            _listeners.Calls.RemoveAll(d => d.Equals(listener));
        }

        public void RemoveAllListeners()
        {
            _listeners.Calls.Clear();
        }

        // A listener added or removed while the event runs takes effect from the next call.
        protected Delegate[] Snapshot()
        {
            return _listeners.Calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

        public void Invoke()
        {
            foreach (var listener in Snapshot())
            {
                ((UnityAction)listener)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var listener in Snapshot())
            {
                ((UnityAction<T0>)listener)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var listener in Snapshot())
            {
                ((UnityAction<T0, T1>)listener)(arg0, arg1);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var listener in Snapshot())
            {
                ((UnityAction<T0, T1, T2>)listener)(arg0, arg1, arg2);
            }
        }
    }
}
