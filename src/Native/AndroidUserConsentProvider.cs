/*
 * Connects consent status to an Android Java utility through Unity's Java bridge. The constructor
 * registers a callback proxy whose results set IsUserInEea and IsInitialized; Init then asks the
 * Java class to request consent information for the current activity. Success and failure both
 * mark the provider initialized, so after a failure IsUserInEea keeps its default of false.
 */
using System;
using UnityEngine;

namespace Scripts.Native
{
    public class AndroidUserConsentProvider : UserConsentProviderBase
    {
        private readonly AndroidJavaClass _consentUtilityClass;
        private readonly ConsentUtilityCallbacks _callbacks;

        public AndroidUserConsentProvider()
        {
            _consentUtilityClass = new AndroidJavaClass("com.calsato.openfilehelperlib.UserConsentUtility");
            _callbacks = new ConsentUtilityCallbacks();
            _callbacks.OnConsentInfoUpdatedEvent += (b => {
                IsUserInEea = b;
                IsInitialized = true;
            });
            _callbacks.OnFailedToUpdateConsentInfoEvent += () => { IsInitialized = true; } ;
            // The listener is registered in the constructor so it is in place before Init can lead
            // to a callback.
            _consentUtilityClass.CallStatic("SetCallbacksListener", _callbacks);
        }
        
        public override bool IsInitialized { get; protected set; }
        public override bool IsUserInEea { get; protected set; }

        /// <summary>
        /// Releases the Java class reference only when the garbage collector finalizes the
        /// provider.
        /// </summary>
        ~AndroidUserConsentProvider()
        {
            _consentUtilityClass.Dispose();
        }

        public override void Init(string publishedId)
        {
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                // The activity is read from Unity's player class, which the using block disposes
                // once the request is sent.
                var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

                _consentUtilityClass.CallStatic("RequestConsentInformation", activity, publishedId);
            }
        }

        private class ConsentUtilityCallbacks : AndroidJavaProxy
        {
            public ConsentUtilityCallbacks() : base("com.calsato.openfilehelperlib.IConsentUtilityCallbacks")
            {
            }

            public event Action<bool> OnConsentInfoUpdatedEvent;
            public event Action OnFailedToUpdateConsentInfoEvent;

            /// <summary>
            /// AndroidJavaProxy dispatches Java interface calls by method name, so these names must
            /// match the interface's methods.
            /// </summary>
            public void OnConsentInfoUpdated(bool isUserInEea)
            {
                OnConsentInfoUpdatedEvent?.Invoke(isUserInEea);
            }

            public void OnFailedToUpdateConsentInfo()
            {
                OnFailedToUpdateConsentInfoEvent?.Invoke();
            }
        }
    }
}
