// Stand-in for the Unity engine's coroutine runner, driven by the frame loop (stubs/UnityEngine, engine core).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class CoroutineScheduler
    {
        private enum Phase
        {
            AfterUpdate,
            EndOfFrame,
            AfterFixedUpdate
        }

        private static readonly List<Coroutine> s_running = new List<Coroutine>();
        private static readonly Dictionary<Coroutine, int> s_yieldFrame = new Dictionary<Coroutine, int>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine coroutine = new Coroutine(owner, routine, methodName);
            s_running.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        private static void Step(Coroutine coroutine)
        {
            while (!coroutine.Done)
            {
                IEnumerator top = coroutine.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, coroutine.Owner);
                    Finish(coroutine);
                    return;
                }
                if (coroutine.Done)
                {
                    return;
                }
                if (!moved)
                {
                    coroutine.Stack.Pop();
                    if (coroutine.Stack.Count == 0)
                    {
                        Finish(coroutine);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    coroutine.Stack.Push(nested);
                    continue;
                }
                coroutine.Waiting = current;
                WaitForSeconds seconds = current as WaitForSeconds;
                if (seconds != null)
                {
                    coroutine.ResumeAt = Time.time + seconds.Seconds;
                }
                s_yieldFrame[coroutine] = Time.frameCount;
                return;
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine.Done = true;
            coroutine.Waiting = null;
            s_running.Remove(coroutine);
            s_yieldFrame.Remove(coroutine);
        }

        public static void RunAfterUpdate()
        {
            Run(Phase.AfterUpdate);
        }

        public static void RunEndOfFrame()
        {
            Run(Phase.EndOfFrame);
        }

        public static void RunAfterFixedUpdate()
        {
            Run(Phase.AfterFixedUpdate);
        }

        private static void Run(Phase phase)
        {
            List<Coroutine> ready = new List<Coroutine>();
            foreach (Coroutine coroutine in s_running)
            {
                if (IsReady(coroutine, phase))
                {
                    ready.Add(coroutine);
                }
            }
            foreach (Coroutine coroutine in ready)
            {
                if (!coroutine.Done)
                {
                    coroutine.Waiting = null;
                    Step(coroutine);
                }
            }
        }

        private static bool IsReady(Coroutine coroutine, Phase phase)
        {
            object waiting = coroutine.Waiting;
            if (waiting is WaitForEndOfFrame)
            {
                return phase == Phase.EndOfFrame;
            }
            if (waiting is WaitForFixedUpdate)
            {
                return phase == Phase.AfterFixedUpdate;
            }
            if (phase != Phase.AfterUpdate)
            {
                return false;
            }
            int yieldFrame;
            if (s_yieldFrame.TryGetValue(coroutine, out yieldFrame) && yieldFrame >= Time.frameCount)
            {
                return false;
            }
            if (waiting is WaitForSeconds)
            {
                return Time.time >= coroutine.ResumeAt;
            }
            Coroutine other = waiting as Coroutine;
            if (other != null)
            {
                return other.Done;
            }
            AsyncOperation operation = waiting as AsyncOperation;
            if (operation != null)
            {
                return operation.isDone;
            }
            return true;
        }

        public static void Stop(MonoBehaviour owner, Coroutine coroutine)
        {
            if (ReferenceEquals(coroutine.Owner, owner))
            {
                Finish(coroutine);
            }
        }

        public static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine coroutine in s_running.ToArray())
            {
                if (ReferenceEquals(coroutine.Owner, owner) && ReferenceEquals(coroutine.Routine, routine))
                {
                    Finish(coroutine);
                }
            }
        }

        public static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine coroutine in s_running.ToArray())
            {
                if (ReferenceEquals(coroutine.Owner, owner) && coroutine.MethodName == methodName)
                {
                    Finish(coroutine);
                }
            }
        }

        public static void StopAll(MonoBehaviour owner)
        {
            if (s_running.Count == 0)
            {
                return;
            }
            foreach (Coroutine coroutine in s_running.ToArray())
            {
                if (ReferenceEquals(coroutine.Owner, owner))
                {
                    Finish(coroutine);
                }
            }
        }

        public static void Clear()
        {
            foreach (Coroutine coroutine in s_running.ToArray())
            {
                Finish(coroutine);
            }
        }
    }
}
