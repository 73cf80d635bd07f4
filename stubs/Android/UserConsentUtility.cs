// Stand-in for the consent utility's Java class UserConsentUtility (stubs/Android): the user is not in the EEA unless a test says so (stand-in-only: IsUserInEea, Listener, RequestedPublisherIds, Reset).
using System.Collections.Generic;
using UnityEngine;

namespace Android
{
    public static class UserConsentUtility
    {
        /// <summary>Stand-in-only: what the consent lookup finds.</summary>
        public static bool IsUserInEea;

        /// <summary>Stand-in-only: every publisher id the app asked about, in order.</summary>
        public static readonly List<string> RequestedPublisherIds = new List<string>();

        /// <summary>The app's callbacks object; a test may call it back through Invoke.</summary>
        public static AndroidJavaProxy Listener { get; private set; }

        public static void SetCallbacksListener(AndroidJavaProxy listener)
        {
            Listener = listener;
        }

        /// <summary>Looks the user up and answers through the listener.</summary>
        public static void RequestConsentInformation(UnityPlayerActivity activity, string publisherId)
        {
            RequestedPublisherIds.Add(publisherId);
            if (Listener != null)
            {
                Listener.Invoke("OnConsentInfoUpdated", new object[] { IsUserInEea });
            }
        }

        /// <summary>Stand-in-only: not in the EEA, no listener, nothing asked.</summary>
        public static void Reset()
        {
            IsUserInEea = false;
            Listener = null;
            RequestedPublisherIds.Clear();
        }
    }
}
