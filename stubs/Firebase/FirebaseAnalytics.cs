// Stand-in for Firebase Analytics (stubs/Firebase): logs what it is given to the console and keeps it for tests (stand-in-only: LoggedEvents, UserId, UserProperties, CurrentScreen, Reset).
using System;
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        /// <summary>Stand-in-only: one logged event, its name and its parameters (name to value).</summary>
        public sealed class LoggedEvent
        {
            public string Name;
            public Dictionary<string, object> Parameters;
        }

        private static readonly object s_lock = new object();

        /// <summary>Stand-in-only: every event logged, in order.</summary>
        public static readonly List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();
        /// <summary>Stand-in-only: user properties as last set.</summary>
        public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();
        /// <summary>Stand-in-only.</summary>
        public static string UserId { get; private set; }
        /// <summary>Stand-in-only: screen name and class as last set.</summary>
        public static string CurrentScreen { get; private set; }
        public static string CurrentScreenClass { get; private set; }
        /// <summary>
        /// This flag starts false and Reset sets it false again, while Firebase Analytics collects
        /// by default. No method in this stub reads the flag when an event is logged.
        /// </summary>
        public static bool IsAnalyticsCollectionEnabled { get; private set; }

        public static void LogEvent(string name)
        {
            Log(name, new Dictionary<string, object>());
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Log(name, new Dictionary<string, object> { { parameterName, parameterValue } });
        }

        public static void LogEvent(string name, string parameterName, long parameterValue)
        {
            Log(name, new Dictionary<string, object> { { parameterName, parameterValue } });
        }

        public static void SetUserId(string userId)
        {
            Console.WriteLine("[Firebase Analytics] user id: " + userId);
            UserId = userId;
        }

        public static void SetUserProperty(string name, string property)
        {
            Console.WriteLine("[Firebase Analytics] user property " + name + ": " + property);
            lock (s_lock)
            {
                UserProperties[name] = property;
            }
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Console.WriteLine("[Firebase Analytics] screen: " + screenName + " (" + screenClass + ")");
            CurrentScreen = screenName;
            CurrentScreenClass = screenClass;
        }

        /// <summary>
        /// Only the flag changes here. Events logged afterwards are still printed and kept in
        /// LoggedEvents, whereas the Firebase SDK stops collecting analytics while collection is
        /// disabled.
        /// </summary>
        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            IsAnalyticsCollectionEnabled = enabled;
        }

        /// <summary>Stand-in-only: forgets everything logged and set.</summary>
        public static void Reset()
        {
            lock (s_lock)
            {
                LoggedEvents.Clear();
                UserProperties.Clear();
            }
            UserId = null;
            CurrentScreen = null;
            CurrentScreenClass = null;
            IsAnalyticsCollectionEnabled = false;
        }

        private static void Log(string name, Dictionary<string, object> parameters)
        {
            List<string> shown = new List<string>();
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                shown.Add(parameter.Key + "=" + parameter.Value);
            }
            Console.WriteLine("[Firebase Analytics] event: " + name + (shown.Count > 0 ? " " + string.Join(", ", shown) : string.Empty));
            lock (s_lock)
            {
                LoggedEvents.Add(new LoggedEvent { Name = name, Parameters = parameters });
            }
        }
    }
}
