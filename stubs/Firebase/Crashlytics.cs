// Stand-in for Firebase Crashlytics (stubs/Firebase): logs what it is given to the console and keeps it for tests (stand-in-only: Messages, Exceptions, UserId, Reset).
using System;
using System.Collections.Generic;

namespace Firebase.Crashlytics
{
    public static class Crashlytics
    {
        private static readonly object s_lock = new object();

        /// <summary>Stand-in-only: every message logged, in order.</summary>
        public static readonly List<string> Messages = new List<string>();
        /// <summary>Stand-in-only: every exception logged, in order.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Stand-in-only.</summary>
        public static string UserId { get; private set; }

        public static void Log(string message)
        {
            Console.WriteLine("[Crashlytics] " + message);
            lock (s_lock)
            {
                Messages.Add(message);
            }
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("[Crashlytics] exception: " + exception);
            lock (s_lock)
            {
                Exceptions.Add(exception);
            }
        }

        public static void SetUserId(string identifier)
        {
            Console.WriteLine("[Crashlytics] user id: " + identifier);
            UserId = identifier;
        }

        /// <summary>Stand-in-only: forgets everything logged and set.</summary>
        public static void Reset()
        {
            lock (s_lock)
            {
                Messages.Clear();
                Exceptions.Clear();
            }
            UserId = null;
        }
    }
}
