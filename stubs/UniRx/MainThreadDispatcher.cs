// Stand-in for UniRx's MainThreadDispatcher (stubs/UniRx): a hidden scene object whose Update steps the per-frame work of timers, EveryUpdate and micro coroutines; it goes with the scene.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    internal sealed class MainThreadDispatcher : MonoBehaviour
    {
        private sealed class Step : IDisposable
        {
            public Func<bool> Tick;
            public bool IsDisposed;

            public void Dispose()
            {
                IsDisposed = true;
            }
        }

        private static MainThreadDispatcher s_instance;
        private readonly List<Step> _steps = new List<Step>();

        /// <summary>Runs tick once a frame, from the next frame, until it returns false, throws, or the returned handle is disposed.</summary>
        public static IDisposable AddUpdate(Func<bool> tick)
        {
            if (s_instance == null)
            {
                GameObject dispatcherObject = new GameObject("MainThreadDispatcher");
                DontDestroyOnLoad(dispatcherObject);
                s_instance = dispatcherObject.AddComponent<MainThreadDispatcher>();
            }
            Step step = new Step { Tick = tick };
            s_instance._steps.Add(step);
            return step;
        }

        private void Update()
        {
            foreach (Step step in _steps.ToArray())
            {
                if (step.IsDisposed)
                {
                    continue;
                }
                try
                {
                    step.IsDisposed = !step.Tick();
                }
                catch (Exception e)
                {
                    step.IsDisposed = true;
                    Debug.LogException(e);
                }
            }
            _steps.RemoveAll(step => step.IsDisposed);
        }
    }
}
