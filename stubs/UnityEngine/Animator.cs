// Stand-in for the Unity engine's Animator: keeps its parameters; a trigger with a registered animation event calls that method one frame later (stubs/UnityEngine, engine core).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Parameters, triggers and speed are plain stored values, with no controller, states or
    /// playback, so speed changes nothing; a trigger reaches code only through a method registered
    /// with RegisterAnimationEvent, which RunPendingEvents sends once its frame is due.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        private struct PendingEvent
        {
            public Animator Animator;
            public string Trigger;
            public string Method;
            public int Frame;
        }

        private static readonly Dictionary<string, List<string>> s_events = new Dictionary<string, List<string>>();
        private static readonly List<PendingEvent> s_pending = new List<PendingEvent>();

        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private readonly HashSet<string> _triggers = new HashSet<string>();

        public float speed { get; set; } = 1f;

        /// <summary>
        /// Registers the animation event of the clip a trigger starts: after SetTrigger(trigger) the method is sent to the
        /// animator's GameObject one frame later (stand-in only).
        /// </summary>
        public static void RegisterAnimationEvent(string trigger, string methodName)
        {
            List<string> methods;
            if (!s_events.TryGetValue(trigger, out methods))
            {
                methods = new List<string>();
                s_events[trigger] = methods;
            }
            if (!methods.Contains(methodName))
            {
                methods.Add(methodName);
            }
        }

        public void SetTrigger(string name)
        {
            _triggers.Add(name);
            List<string> methods;
            if (!isActiveAndEnabled || !s_events.TryGetValue(name, out methods))
            {
                return;
            }
            foreach (string method in methods)
            {
                s_pending.Add(new PendingEvent { Animator = this, Trigger = name, Method = method, Frame = Time.frameCount + 1 });
            }
        }

        public void ResetTrigger(string name)
        {
            _triggers.Remove(name);
            s_pending.RemoveAll(e => ReferenceEquals(e.Animator, this) && e.Trigger == name);
        }

        /// <summary>Whether the trigger is set and not yet used (stand-in only).</summary>
        public bool IsTriggerSet(string name)
        {
            return _triggers.Contains(name);
        }

        public void SetBool(string name, bool value)
        {
            // Any name is stored here, and the getters give false, 0 or 0f for a name never set,
            // whereas Unity accepts only parameters defined in the controller and logs a warning
            // for others.
            _parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            object value;
            return _parameters.TryGetValue(name, out value) && value is bool && (bool)value;
        }

        public void SetInteger(string name, int value)
        {
            _parameters[name] = value;
        }

        public int GetInteger(string name)
        {
            object value;
            return _parameters.TryGetValue(name, out value) && value is int ? (int)value : 0;
        }

        public void SetFloat(string name, float value)
        {
            _parameters[name] = value;
        }

        public float GetFloat(string name)
        {
            object value;
            return _parameters.TryGetValue(name, out value) && value is float ? (float)value : 0f;
        }

        /// <summary>Rebinds the animator: it starts again from its default state, so pending transitions are dropped.</summary>
        public void Rebind()
        {
            s_pending.RemoveAll(e => ReferenceEquals(e.Animator, this));
        }

        internal static void RunPendingEvents()
        {
            if (s_pending.Count == 0)
            {
                return;
            }
            List<PendingEvent> due = s_pending.FindAll(e => e.Frame <= Time.frameCount);
            s_pending.RemoveAll(e => e.Frame <= Time.frameCount);
            foreach (PendingEvent pending in due)
            {
                Animator animator = pending.Animator;
                if (animator.isActiveAndEnabled)
                {
                    animator._triggers.Remove(pending.Trigger);
                    animator.gameObject.SendMessage(pending.Method, null, SendMessageOptions.RequireReceiver);
                }
            }
        }

        internal static void ClearPendingEvents()
        {
            s_pending.Clear();
        }
    }
}
