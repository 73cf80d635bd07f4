// Stand-in for the Unity engine's Application, RuntimePlatform and NetworkReachability (stubs/UnityEngine, engine core).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static readonly object s_lock = new object();
        private static readonly List<string> s_openedUrls = new List<string>();
        private static string s_persistentDataPath;
        private static string s_temporaryCachePath;
        private static string s_dataPath;
        private static string s_streamingAssetsPath;
        private static int s_mainThreadId = Thread.CurrentThread.ManagedThreadId;

        public static event LogCallback logMessageReceived;

        public static event LogCallback logMessageReceivedThreaded;

        public static RuntimePlatform platform
        {
            // Fixed in this stub: always Android, whatever the host, while Unity reports the
            // platform the player really runs on.
            get { return RuntimePlatform.Android; }
        }

        /// <summary>
        /// Fixed values here: isEditor is always false and isPlaying is always true, while Unity
        /// reports the real editor and play state.
        /// </summary>
        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>The app's version; the player may set it (stand-in-only setter).</summary>
        public static string version { get; set; } = "1.0";

        /// <summary>Reachable via LAN unless a test or the player sets otherwise (stand-in-only setter).</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Defaults to MINDMAP_DATA_PATH, else a folder under the temp dir; settable (stand-in-only setter).</summary>
        public static string persistentDataPath
        {
            get { return Folder(ref s_persistentDataPath, "MINDMAP_DATA_PATH", "data"); }
            set { lock (s_lock) { s_persistentDataPath = value; } }
        }

        /// <summary>Defaults to MINDMAP_CACHE_PATH, else a folder under the temp dir; settable (stand-in-only setter).</summary>
        public static string temporaryCachePath
        {
            get { return Folder(ref s_temporaryCachePath, "MINDMAP_CACHE_PATH", "cache"); }
            set { lock (s_lock) { s_temporaryCachePath = value; } }
        }

        public static string dataPath
        {
            get { return Folder(ref s_dataPath, null, "app"); }
            set { lock (s_lock) { s_dataPath = value; } }
        }

        public static string streamingAssetsPath
        {
            get { return Folder(ref s_streamingAssetsPath, null, "streamingassets"); }
            set { lock (s_lock) { s_streamingAssetsPath = value; } }
        }

        /// <summary>Every URL passed to OpenURL, oldest first (stand-in only).</summary>
        public static IList<string> OpenedUrls
        {
            get { lock (s_lock) { return s_openedUrls.ToArray(); } }
        }

        private static string Folder(ref string field, string variable, string leaf)
        {
            lock (s_lock)
            {
                if (string.IsNullOrEmpty(field))
                {
                    string fromEnvironment = variable == null ? null : Environment.GetEnvironmentVariable(variable);
                    field = !string.IsNullOrEmpty(fromEnvironment) ? fromEnvironment : Path.Combine(Path.GetTempPath(), "mindmap-player", leaf);
                }
                // Every read creates the folder if it is missing. In Unity these paths are chosen
                // by the platform for each app and have no setter.
                Directory.CreateDirectory(field);
                return field;
            }
        }

        public static void OpenURL(string url)
        {
            lock (s_lock)
            {
                // Nothing is opened here, and the URL is only recorded and logged; Unity hands it
                // to the system to open.
                s_openedUrls.Add(url);
            }
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            // Only sets a flag for EngineLoop, while Unity's Quit shuts the player down.
            EngineLoop.QuitRequested = true;
        }

        internal static void SetMainThread()
        {
            s_mainThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        [ThreadStatic]
        private static bool t_raising;

        // A failing or logging handler must not throw into the caller of Debug.Log or recurse.
        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            if (t_raising)
            {
                return;
            }
            t_raising = true;
            try
            {
                Raise(logMessageReceivedThreaded, condition, stackTrace, type);
                if (Thread.CurrentThread.ManagedThreadId == s_mainThreadId)
                {
                    Raise(logMessageReceived, condition, stackTrace, type);
                }
            }
            finally
            {
                t_raising = false;
            }
        }

        private static void Raise(LogCallback callback, string condition, string stackTrace, LogType type)
        {
            if (callback == null)
            {
                return;
            }
            foreach (LogCallback handler in callback.GetInvocationList())
            {
                try
                {
                    handler(condition, stackTrace, type);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Exception in a log handler: " + e);
                }
            }
        }
    }
}
