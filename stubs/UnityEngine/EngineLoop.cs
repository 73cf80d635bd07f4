// Stand-in for the Unity engine's player loop: runs one frame of the scene's scripts (stubs/UnityEngine, engine core; stand-in-only API).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private struct PendingDestroy
        {
            public Object Target;
            public float At;
        }

        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly List<PendingDestroy> s_pendingDestroys = new List<PendingDestroy>();
        private static bool s_quitSent;

        /// <summary>Set by Application.Quit; the player stops its loop when it is set.</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>Raised each frame right after the Update phase.</summary>
        public static event Action Updated;

        internal static void RegisterBehaviour(MonoBehaviour behaviour)
        {
            s_behaviours.Add(behaviour);
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            s_pendingDestroys.Add(new PendingDestroy { Target = target, At = Time.time + Math.Max(0f, delay) });
        }

        /// <summary>Runs one frame: Start, FixedUpdate and trigger messages, Update, coroutines, LateUpdate, OnPostRender, end-of-frame coroutines, deferred destroys.</summary>
        public static void RunFrame()
        {
            Application.SetMainThread();
            Time.AdvanceFrame();
            Input.NextFrame();

            List<MonoBehaviour> behaviours = LiveBehaviours();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour._started && behaviour.isActiveAndEnabled)
                {
                    behaviour._started = true;
                    EngineMessages.Send(behaviour, "Start");
                }
            }

            while (Time.NextFixedStep())
            {
                foreach (MonoBehaviour behaviour in behaviours)
                {
                    if (behaviour._started && behaviour.isActiveAndEnabled)
                    {
                        EngineMessages.Send(behaviour, "FixedUpdate");
                    }
                }
                PhysicsTriggers.Step();
                CoroutineScheduler.RunAfterFixedUpdate();
            }

            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour._started && behaviour.isActiveAndEnabled)
                {
                    EngineMessages.Send(behaviour, "Update");
                }
            }
            Action updated = Updated;
            if (updated != null)
            {
                foreach (Action handler in updated.GetInvocationList())
                {
                    try
                    {
                        handler();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
            Animator.RunPendingEvents();
            CoroutineScheduler.RunAfterUpdate();

            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour._started && behaviour.isActiveAndEnabled)
                {
                    EngineMessages.Send(behaviour, "LateUpdate");
                }
            }

            // Rendering draws nothing here; scripts on an enabled camera still get OnPostRender.
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.isActiveAndEnabled && EngineMessages.Has(behaviour, "OnPostRender"))
                {
                    Camera camera = behaviour.GetComponent<Camera>();
                    if (camera != null && camera.isActiveAndEnabled)
                    {
                        EngineMessages.Send(behaviour, "OnPostRender");
                    }
                }
            }

            CoroutineScheduler.RunEndOfFrame();
            // Due destroys run only here, after LateUpdate, OnPostRender and the end-of-frame
            // coroutines, whereas Unity carries out Destroy after the Update loop and before
            // rendering.
            RunPendingDestroys();

            if (QuitRequested && !s_quitSent)
            {
                SendApplicationQuit();
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                RunFrame();
            }
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            s_behaviours.RemoveAll(b => b._destroyed);
            return new List<MonoBehaviour>(s_behaviours);
        }

        private static void RunPendingDestroys()
        {
            if (s_pendingDestroys.Count == 0)
            {
                return;
            }
            List<PendingDestroy> due = new List<PendingDestroy>();
            for (int i = s_pendingDestroys.Count - 1; i >= 0; i--)
            {
                if (s_pendingDestroys[i].At <= Time.time)
                {
                    due.Insert(0, s_pendingDestroys[i]);
                    s_pendingDestroys.RemoveAt(i);
                }
            }
            foreach (PendingDestroy pending in due)
            {
                if (!Object.IsNullOrDestroyed(pending.Target))
                {
                    pending.Target.DestroyNow();
                }
            }
        }

        /// <summary>Destroys every object of the previous scene at once and clears coroutines and pending work; PlayerPrefs stay.</summary>
        public static void ResetScene()
        {
            s_pendingDestroys.Clear();
            GameObject.DestroyAll();
            CoroutineScheduler.Clear();
            s_behaviours.Clear();
            Animator.ClearPendingEvents();
            Transform.ClearRoots();
            Input.Clear();
            QuitRequested = false;
            s_quitSent = false;
        }

        /// <summary>Sends OnApplicationPause(paused) to every active behaviour, as the OS pausing or resuming the app does.</summary>
        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (behaviour.isActiveAndEnabled)
                {
                    EngineMessages.SendWithArgument(behaviour, "OnApplicationPause", paused);
                }
            }
        }

        /// <summary>Sends OnApplicationFocus(focused) to every active behaviour.</summary>
        public static void SendApplicationFocus(bool focused)
        {
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (behaviour.isActiveAndEnabled)
                {
                    EngineMessages.SendWithArgument(behaviour, "OnApplicationFocus", focused);
                }
            }
        }

        /// <summary>Sends OnApplicationQuit to every active behaviour and writes PlayerPrefs, once per scene.</summary>
        public static void SendApplicationQuit()
        {
            if (s_quitSent)
            {
                return;
            }
            s_quitSent = true;
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (behaviour.isActiveAndEnabled)
                {
                    EngineMessages.Send(behaviour, "OnApplicationQuit");
                }
            }
            PlayerPrefs.Save();
        }
    }
}
