/*
 * Static entry point for platform features. It holds one implementation, created when the type is
 * first used, and routes every public member through it. Every public member checks for a null
 * implementation and then falls back: false for flags, null for FileName and RequestedPromoCode,
 * an empty string for language tags, -1 for notifications, and no action for commands. Camera
 * capture differs from the plain pass-throughs because it first dispatches a before-camera event
 * through the service locator. Callbacks passed in reach the implementation unchanged.
 */
using System;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.Native
{
    public class NativeUtils
    {
        /// <summary>
        /// Static readonly, so it is set once by the type initializer and shared by all callers.
        /// </summary>
        private static readonly INativeUtils Utils = CreateUtils();

        /// <summary>
        /// Returns an AndroidUtils instance unconditionally, so with this factory the null
        /// fallbacks below only apply if it is changed to return null.
        /// </summary>
        private static INativeUtils CreateUtils()
        {
            return new AndroidUtils();
        }
		
        public static string YouTubeApiKey
        {
            set
            {
                if (Utils != null)
                    Utils.YouTubeApiKey = value;
            }
        }

        public static bool IsApplicationOpeningContent
        {
            get { return Utils != null && Utils.IsApplicationOpeningContent; }
        }

        /// <summary>
        /// Null only when there is no implementation; AndroidUtils itself returns an empty string.
        /// </summary>
        public static string FileName
        {
            get { return Utils != null ? Utils.FileName : null; }
        }

        public static bool IsVoiceInputSupported
        {
            get { return Utils != null && Utils.IsVoiceInputSupported; }
        }

        public static bool IsPromoCodeRequested
        {
            get { return Utils != null && Utils.IsPromoCodeRequested; }
        }

        public static string RequestedPromoCode
        {
            // Null when there is no implementation, otherwise whatever string the implementation
            // returns.
            get { return Utils != null ? Utils.RequestedPromoCode : null; }
        }
		
        public static bool SaveContentPassedToApplication(string file)
        {
            return Utils != null && Utils.SaveContentPassedToApplication (file);
        }

        public static void ShareFile(string filePath, string messageSubject, string messageText, string messageHtmlText)
        {
            if (Utils == null)
                return;

            Utils.ShareFile (filePath, messageSubject, messageText, messageHtmlText);
        }
		
		public static void ShareViewFile(string filePath, string mimeType, string messageSubject, string messageText, string messageHtmlText)
		{
			if (Utils == null)
				return;

			Utils.ShareViewFile (filePath, mimeType, messageSubject, messageText, messageHtmlText);
		}

        public static void RequestVoiceInput(string prompt, string notSupportedPrompt, Action<string> callback)
        {
            if (Utils == null)
                return;

            Utils.VoiceInput (prompt, notSupportedPrompt, callback);
        }

		public static void RequestVoiceInputLong(string prompt, string notSupportedPrompt, Action<string> callback)
		{
			if (Utils == null)
				return;

			Utils.VoiceInputLong (prompt, notSupportedPrompt, callback);
		}
		
        public static void MakeCameraPhoto(string saveDirectory, string fileNamePrefix, Action<string> callback)
        {
            if (Utils == null)
                return;

            // The event is dispatched before the native request, so its listeners run before the
            // camera is asked to open.
            var eventDispatcher = ServiceLocator.Resolve<EventDispatcher> ();
            eventDispatcher.DispatchBeforeCameraUsed ();
            Utils.MakeCameraPhoto (saveDirectory, fileNamePrefix, callback);
        }

        public static void SelectImageFromGallery(string fileSavePath, string selectorTitle, Action<string> callback)
        {
            if (Utils == null)
                return;

            Utils.SelectImageFromGallery (fileSavePath, selectorTitle, callback);
        }

        public static void ImportMindMap(string fileSavePath, string selectorTitle, Action<string> callback)
        {
            if (Utils == null)
                return;

            Utils.ImportMindMap (fileSavePath, selectorTitle, callback);
        }
		
        public static void RateApp()
        {
            if (Utils == null)
                return;

            Utils.RateApp ();
        }

        public static void SendFeedback(string mail, string subject, string text, string selectorTitle)
        {
            if (Utils == null)
                return;

            Utils.SendFeedback (mail, subject, text, selectorTitle);
        }

        public static void StartNativeCast(Action<bool> callback)
        {
            if (Utils == null)
                return;

            Utils.StartNativeCast (callback);
        }

        public static int SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null, string channel = "default", params LocalNotification.Action[] actions)
        {
            // -1 signals that no implementation was available to schedule the notification.
            return Utils != null ? Utils.SendNotification(id, delay, title, message, bgColor, sound, vibrate, lights, bigIcon, soundName, channel, actions) : -1;
        }

        public static void CancelNotification(int id)
        {
            if (Utils == null)
                return;

            Utils.CancelNotification (id);
        }

        public static string GetSettingsLanguageTags()
        {
            // Falls back to an empty string, unlike FileName and RequestedPromoCode, which fall
            // back to null.
            return Utils != null ? Utils.GetSettingsLanguageTags () : string.Empty;
        }

        public static void OpenUrl(string url)
        {
            if (Utils == null)
                return;
            
            Utils.OpenUrl(url);
        }

        public static void PlayYouTubeVideo(string videoId, int startFromSeconds)
        {
            // The start time stays in seconds here; the implementation does any unit conversion.
            if (Utils != null)
            {
                Utils.PlayYouTubeVideo(videoId, startFromSeconds);
            }
        }

        public static void ClearRequestedPromoCode()
        {
            if (Utils != null)
            {
                Utils.ClearRequestedPromoCode();
            }
        }
    }
}
