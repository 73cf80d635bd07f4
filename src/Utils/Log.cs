/*
 * Static logging front end that writes to the Unity console and raises events for errors, messages
 * and exceptions so other code can listen; warnings go to the console only.
 */
using System;
using UnityEngine;

namespace Scripts.Utils
{
    public class Log
    {
        public static event Action<string> OnErrorLogged;
        public static event Action<string> OnMessageLogged;
        public static event Action<Exception> OnExceptionLogged;

        /// <summary>
        /// The object overloads forward the object's ToString to the string overloads, so a null
        /// argument throws.
        /// </summary>
        public static void Error(object obj)
        {
            Error(obj.ToString());
        }

        public static void Message(object obj)
        {
            Message(obj.ToString());
        }

        public static void Warning(object obj)
        {
            Warning(obj.ToString());
        }        
        
        public static void Exception(Exception exception)
        {
            Debug.LogError("Exception: " + exception);
            OnExceptionLogged?.Invoke(exception);
        }

        public static void Error(string error)
        {
            Debug.LogError("[Handled] " + error);
            OnErrorLogged?.Invoke("[Handled] " + error);
            // Each handled error also copies the current session count into ErrorSessionsNumber.
            UserSaveDataManager.ErrorSessionsNumber = UserSaveDataManager.SessionsNumber;
        }

        public static void Message(string message)
        {
            Debug.Log(message);
            OnMessageLogged?.Invoke(message);
        }

        public static void Warning(string warning)
        {
            Debug.LogWarning(warning);
        }
    }
}
