// Stand-in for the Unity engine's Debug and LogType: writes to the console and raises Application.logMessageReceived (stubs/UnityEngine, engine core).
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, message, null);
        }

        /// <summary>
        /// The context argument is dropped here and in every other overload that takes it; Unity
        /// keeps it with the console entry so the editor can highlight that object.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message, null);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, null);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message, null);
        }

        public static void LogException(Exception exception)
        {
            LogException(exception, null);
        }

        public static void LogException(Exception exception, Object context)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty);
        }

        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            if (stackTrace == null)
            {
                stackTrace = type == LogType.Log ? string.Empty : Environment.StackTrace;
            }
            string line = type == LogType.Log ? text : type + ": " + text;
            if (type == LogType.Exception)
            {
                line += Environment.NewLine + stackTrace;
            }
            Console.WriteLine(line);
            Application.RaiseLogMessage(text, stackTrace, type);
        }
    }
}
