/*
 * Implements the native-utilities interface on Android by forwarding most requests to same-named
 * or similarly named Java methods on the Unity player's current activity through the JNI bridge.
 * Each such member fetches the activity anew and disposes the wrapper when done, so no Java
 * reference is held between calls. Requests whose results arrive later first register the caller's
 * callback with a shared, lazily created AndroidNativeCallbacks object and then invoke the Java
 * method. Notification scheduling and cancelling skip the activity and go straight to
 * LocalNotification.
 */
using System;
using UnityEngine;

namespace Scripts.Native
{
    public class AndroidUtils : INativeUtils
    {
        /// <summary>
        /// Created on first use by Callbacks and then reused for every callback registration made
        /// by this instance.
        /// </summary>
        private AndroidNativeCallbacks _androidNativeCallbacks;
		/// <summary>
		/// Sent as a third argument to PromptSpeechInput only by VoiceInputLong, which is the only
		/// difference between the two voice requests.
		/// </summary>
		private const int VoiceInputLongInputPauseLength = 2000;

        public AndroidUtils()
        {
			
        }

        /// <summary>
        /// Asks the activity on every read; nothing is cached here.
        /// </summary>
        public bool IsApplicationOpeningContent
        {
            get
            {
                using (var currentActivity = GetCurrentActivity ())
                {
                    // Call looks the Java method up by this exact name string, so it has to match
                    // the activity's method as written.
                    var isOpening = currentActivity.Call <bool> ("IsOpenningContent");
                    return isOpening;
                }
            }
        }

        public bool IsVoiceInputSupported
        {
            get { return true; }
        }

        public string FileName
        {
            // Always empty on Android, so NativeUtils.FileName yields an empty string here rather
            // than its null fallback.
            get { return string.Empty; }
        }

        /// <summary>
        /// The first registration creates the callbacks object; later ones reuse it.
        /// </summary>
        private AndroidNativeCallbacks Callbacks
        {
            get
            {
                if (_androidNativeCallbacks == null)
                {
                    _androidNativeCallbacks = AndroidNativeCallbacks.Create ();
                }

                return _androidNativeCallbacks;
            }
        }

        /// <summary>
        /// Returns whatever boolean the Java method reports for the given path.
        /// </summary>
        public bool SaveContentPassedToApplication(string filePath)
        {
            using (var currentActivity = GetCurrentActivity ())
                return currentActivity.Call<bool> ("OpenFileFromActivity", filePath);
        }

        public void ShareFile(string filePath, string messageSubject, string messageText, string messageHtmlText)
        {
            using (var currentActivity = GetCurrentActivity ())
            {
                currentActivity.Call ("ShareFile", filePath, messageSubject, messageText, messageHtmlText);
            }
        }
		
		/// <summary>
		/// Same as ShareFile but also passes a MIME type, and calls a different Java method.
		/// </summary>
		public void ShareViewFile(string filePath, string mimeType, string messageSubject, string messageText, string messageHtmlText)
		{
			using (var currentActivity = GetCurrentActivity ())
			{
				currentActivity.Call("ShareFileActionView", filePath, mimeType, messageSubject, messageText, messageHtmlText);
			}
		}
		
        /// <summary>
        /// Reads the static currentActivity field of UnityPlayer. The class wrapper is disposed
        /// here, but the returned activity wrapper belongs to the caller, which disposes it in its
        /// own using block.
        /// </summary>
        private AndroidJavaObject GetCurrentActivity()
        {
            using (var unityClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
            {
                var activity = unityClass.GetStatic <AndroidJavaObject> ("currentActivity");
                return activity;
            }
        }

        public void VoiceInput(string prompt, string notSupportedPrompt, Action<string> callback)
        {
            // The callback is registered before the Java prompt starts, so it is already in place
            // when a result comes back.
            Callbacks.RegisterVoiceInputCallback (callback);

            using (var currentActivity = GetCurrentActivity ())
            {
                currentActivity.Call ("PromptSpeechInput", prompt, notSupportedPrompt);
            }
        }

        public void MakeCameraPhoto(string saveDirectory, string fileNamePrefix, Action<string> callback)
        {
            using (var currentActivity = GetCurrentActivity ())
            {
                // Registration comes before the Java call, as in the other callback-based
                // requests.
                Callbacks.RegisterMakePhotoCallback (callback);
                currentActivity.Call ("RequestImageCapture", saveDirectory, fileNamePrefix);
            }
        }

        public void SelectImageFromGallery(string fileSavePath, string selectorTitle, Action<string> callback)
        {
            using (var currentActivity = GetCurrentActivity ())
            {
                Callbacks.RegisterImageFromGalleryCallback (callback);
                currentActivity.Call ("SelectImageFromGallery", fileSavePath, selectorTitle);
            }
        }

		/// <summary>
		/// Uses the same callback slot and Java method as VoiceInput; the only change is the added
		/// pause-length argument.
		/// </summary>
		public void VoiceInputLong(string prompt, string notSupportedPrompt, Action<string> callback)
		{
			Callbacks.RegisterVoiceInputCallback (callback);

			using (var currentActivity = GetCurrentActivity ())
			{
				currentActivity.Call ("PromptSpeechInput", prompt, notSupportedPrompt, VoiceInputLongInputPauseLength);
			}
		}

		public void ImportMindMap(string saveFilePath, string selectorTitle, Action<string> callback)
		{
			using (var currentActivity = GetCurrentActivity ())
			{
				Callbacks.RegisterImportMindMapCallback (callback);
				currentActivity.Call ("ImportMindMap", saveFilePath, selectorTitle);
			}
		}
        
        public void RateApp()
        {
            using (var currentActivity = GetCurrentActivity ())
            {
                currentActivity.Call ("RateApp");
            }
        }

        public void SendFeedback(string mail, string subject, string text, string selectorTitle)
        {
            using (var currentActivity = GetCurrentActivity())
            {
                currentActivity.Call ("SendFeedback", mail, subject, text, selectorTitle);
            }
        }

        /// <summary>
        /// Unlike the other callback requests, the result here is a bool.
        /// </summary>
        public void StartNativeCast(Action<bool> callback)
        {
            using (var currentActivity = GetCurrentActivity())
            {
                Callbacks.RegisterStartNativeActivityCallback (callback);
                currentActivity.Call ("StartNativeCast");
            }
        }

        /// <summary>
        /// Passes every argument through to LocalNotification unchanged and returns its int result.
        /// </summary>
        public int SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null, string channel = "default", params LocalNotification.Action[] actions)
        {
            return LocalNotification.SendNotification (id, delay, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel, actions);
        }

        public void CancelNotification(int id)
        {
            LocalNotification.CancelNotification (id);
        }
		
        public string GetSettingsLanguageTags()
        {
            using (var currentActivity = GetCurrentActivity())
            {
                var tag = currentActivity.Call<string> ("GetSettingsLanguageTags");
                return tag;
            }
        }
        
		public void OpenUrl(string url)
        {
            using (var currentActivity = GetCurrentActivity())
            {
                currentActivity.Call ("OpenUrl", url);
            }
        }

		/// <summary>
		/// Write-only; each assignment forwards the key to the activity immediately.
		/// </summary>
		public string YouTubeApiKey
        {
            set
            {
                using (var currentActivity = GetCurrentActivity())
                {
                    currentActivity.Call("SetYouTubeApiKey", value);
                }
            }
        }

        public void PlayYouTubeVideo(string videoId, int startFromSeconds)
        {
            using (var currentActivity = GetCurrentActivity())
            {
                // The caller gives whole seconds and the Java side receives the value times 1000,
                // so 90 becomes 90000.
                currentActivity.Call("PlayYouTubeVideo", videoId, startFromSeconds * 1000);
            }
        }

        /// <summary>
        /// This and the next two members read or reset a promo code kept on the activity side; each
        /// access is a separate Java call.
        /// </summary>
        public bool IsPromoCodeRequested
        {
            get
            {
                using (var currentActivity = GetCurrentActivity ())
                {
                    return currentActivity.Call<bool>("IsPromoCodeRequested");
                }
            }
        }

        public string RequestedPromoCode
        {
            get
            {
                using (var currentActivity = GetCurrentActivity ())
                {
                    return currentActivity.Call<string>("GetRequestedPromoCode");
                }
            }
        }

        public void ClearRequestedPromoCode()
        {
            using (var currentActivity = GetCurrentActivity ())
            {
                currentActivity.Call("ClearRequestedPromoCode");
            }
        }
    }
}
