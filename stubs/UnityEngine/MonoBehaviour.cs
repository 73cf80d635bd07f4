// Stand-in for the Unity engine's MonoBehaviour: lifecycle messages and coroutines (stubs/UnityEngine, engine core).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _awakened;
        internal bool _onEnableSent;
        internal bool _started;

        /// <summary>The object became active in hierarchy (or the component was added to an active one): Awake, then OnEnable.</summary>
        internal void OnBecameActive()
        {
            if (_destroyed)
            {
                return;
            }
            if (!_awakened)
            {
                _awakened = true;
                EngineMessages.Send(this, "Awake");
            }
            if (enabled && !_onEnableSent && !_destroyed && _gameObject.activeInHierarchy)
            {
                _onEnableSent = true;
                EngineMessages.Send(this, "OnEnable");
            }
        }

        /// <summary>The object left the hierarchy's active part: OnDisable, and its coroutines stop.</summary>
        internal void OnBecameInactive()
        {
            CoroutineScheduler.StopAll(this);
            if (_onEnableSent)
            {
                _onEnableSent = false;
                EngineMessages.Send(this, "OnDisable");
            }
        }

        internal void OnBeingDestroyed()
        {
            CoroutineScheduler.StopAll(this);
            if (_awakened)
            {
                _awakened = false;
                EngineMessages.Send(this, "OnDestroy");
            }
        }

        internal override void OnEnabledChanged()
        {
            if (_destroyed || _gameObject == null || !_gameObject.activeInHierarchy || !_awakened)
            {
                return;
            }
            if (enabled && !_onEnableSent)
            {
                _onEnableSent = true;
                EngineMessages.Send(this, "OnEnable");
            }
            else if (!enabled && _onEnableSent)
            {
                _onEnableSent = false;
                EngineMessages.Send(this, "OnDisable");
            }
        }

        internal override void MarkDestroyedByOwner()
        {
            CoroutineScheduler.StopAll(this);
            base.MarkDestroyedByOwner();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (_destroyed || _gameObject == null || !_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineScheduler.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = FindCoroutineMethod(methodName);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
            IEnumerator routine = (IEnumerator)method.Invoke(this, args);
            if (_destroyed || !_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineScheduler.Start(this, routine, methodName);
        }

        private MethodInfo FindCoroutineMethod(string methodName)
        {
            for (Type t = GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == methodName && typeof(IEnumerator).IsAssignableFrom(m.ReturnType) && m.GetParameters().Length <= 1)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                CoroutineScheduler.Stop(this, routine);
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine != null)
            {
                CoroutineScheduler.Stop(this, routine);
            }
        }

        public void StopCoroutine(string methodName)
        {
            CoroutineScheduler.Stop(this, methodName);
        }

        public void StopAllCoroutines()
        {
            CoroutineScheduler.StopAll(this);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
