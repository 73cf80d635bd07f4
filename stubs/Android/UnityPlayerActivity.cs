// Stand-in for the app's Android activity (stubs/Android), reached as UnityPlayer.currentActivity: records each call (stand-in-only: Calls) and answers as a device where nothing is picked, passed or signed in.
// Pickers, camera, voice input and native cast stay open: a test answers them with UnityPlayer.UnitySendMessage to the app's callbacks object.
using System.Collections.Generic;
using System.IO;

namespace Android
{
    public sealed class UnityPlayerActivity
    {
        private static readonly object s_lock = new object();

        /// <summary>Stand-in-only: every call the app made on the activity, in order.</summary>
        public static readonly List<JavaCall> Calls = new List<JavaCall>();

        /// <summary>Stand-in-only: a file another app passed to this one (null: none); IsOpenningContent answers whether one waits.</summary>
        public static string PassedContentPath;

        /// <summary>Stand-in-only: a promo code passed in by a link (null: none).</summary>
        public static string RequestedPromoCode;

        /// <summary>Stand-in-only: the device's language settings, comma separated.</summary>
        public static string LanguageTags = "en-US";

        /// <summary>Read by the app's Drive download poll; nothing downloads here.</summary>
        public float downloadGoogleDriveFileProgress;

        /// <summary>Stand-in-only: the calls made with that method name.</summary>
        public static List<JavaCall> CallsTo(string method)
        {
            lock (s_lock)
            {
                return Calls.FindAll(call => call.Method == method);
            }
        }

        /// <summary>Stand-in-only: forgets the calls and the passed content, promo code and language settings.</summary>
        public static void Reset()
        {
            lock (s_lock)
            {
                Calls.Clear();
            }
            PassedContentPath = null;
            RequestedPromoCode = null;
            LanguageTags = "en-US";
        }

        public bool IsOpenningContent()
        {
            Record("IsOpenningContent");
            return PassedContentPath != null;
        }

        /// <summary>Saves the passed content to filePath; the content is then taken.</summary>
        public bool OpenFileFromActivity(string filePath)
        {
            Record("OpenFileFromActivity", filePath);
            if (PassedContentPath == null || !File.Exists(PassedContentPath))
            {
                return false;
            }
            File.Copy(PassedContentPath, filePath, true);
            PassedContentPath = null;
            return true;
        }

        public void ShareFile(string filePath, string messageSubject, string messageText, string messageHtmlText)
        {
            Record("ShareFile", filePath, messageSubject, messageText, messageHtmlText);
        }

        public void ShareFileActionView(string filePath, string mimeType, string messageSubject, string messageText, string messageHtmlText)
        {
            Record("ShareFileActionView", filePath, mimeType, messageSubject, messageText, messageHtmlText);
        }

        public void PromptSpeechInput(string prompt, string notSupportedPrompt)
        {
            Record("PromptSpeechInput", prompt, notSupportedPrompt);
        }

        public void PromptSpeechInput(string prompt, string notSupportedPrompt, int pauseLength)
        {
            Record("PromptSpeechInput", prompt, notSupportedPrompt, pauseLength);
        }

        public void RequestImageCapture(string saveDirectory, string fileNamePrefix)
        {
            Record("RequestImageCapture", saveDirectory, fileNamePrefix);
        }

        public void SelectImageFromGallery(string fileSavePath, string selectorTitle)
        {
            Record("SelectImageFromGallery", fileSavePath, selectorTitle);
        }

        public void ImportMindMap(string saveFilePath, string selectorTitle)
        {
            Record("ImportMindMap", saveFilePath, selectorTitle);
        }

        public void RateApp()
        {
            Record("RateApp");
        }

        public void SendFeedback(string mail, string subject, string text, string selectorTitle)
        {
            Record("SendFeedback", mail, subject, text, selectorTitle);
        }

        public void StartNativeCast()
        {
            Record("StartNativeCast");
        }

        public string GetSettingsLanguageTags()
        {
            Record("GetSettingsLanguageTags");
            return LanguageTags;
        }

        public void OpenUrl(string url)
        {
            Record("OpenUrl", url);
        }

        public void SetYouTubeApiKey(string key)
        {
            Record("SetYouTubeApiKey", key);
        }

        public void PlayYouTubeVideo(string videoId, int startFromMilliseconds)
        {
            Record("PlayYouTubeVideo", videoId, startFromMilliseconds);
        }

        public bool IsPromoCodeRequested()
        {
            Record("IsPromoCodeRequested");
            return !string.IsNullOrEmpty(RequestedPromoCode);
        }

        public string GetRequestedPromoCode()
        {
            Record("GetRequestedPromoCode");
            return RequestedPromoCode;
        }

        public void ClearRequestedPromoCode()
        {
            Record("ClearRequestedPromoCode");
            RequestedPromoCode = null;
        }

        public bool IsSignedIntoGoogleDrive()
        {
            Record("IsSignedIntoGoogleDrive");
            return false;
        }

        public void SignInToGoogleDrive()
        {
            Record("SignInToGoogleDrive");
        }

        public void OpenGoogleDriveFile(string fileSavePath, string title, string fileExtension)
        {
            Record("OpenGoogleDriveFile", fileSavePath, title, fileExtension);
        }

        public void CancelOpenGoogleDriveFileRequest()
        {
            Record("CancelOpenGoogleDriveFileRequest");
        }

        private static void Record(string method, params object[] args)
        {
            lock (s_lock)
            {
                Calls.Add(new JavaCall(method, args));
            }
        }
    }
}
