/*
 * Gathers into one contract the platform features the app calls: file sharing and viewing, voice
 * input, camera and gallery images, mind map import, rating, feedback, casting, local
 * notifications, links and YouTube playback, plus state the platform hands in, such as opened
 * content and a requested promo code.
 */
using System;
using UnityEngine;

namespace Scripts.Native
{
    /// <summary>
    /// Platform utilities reached through NativeUtils. Requests that answer later take a callback,
    /// which the platform calls once with the result.
    /// </summary>
    public interface INativeUtils
    {
        bool IsApplicationOpeningContent { get; }
        bool IsVoiceInputSupported { get; }
        string FileName { get; }
        /// <summary>
        /// Set-only, so callers can hand the key over but never read it back through this
        /// interface.
        /// </summary>
        string YouTubeApiKey { set; }
        bool IsPromoCodeRequested { get; }
        string RequestedPromoCode { get; }

        bool SaveContentPassedToApplication(string filePath);
        void ShareFile(string filePath, string messageSubject, string messageText, string messageHtmlText);
        void ShareViewFile(string filePath, string mimeType, string messageSubject, string messageText, string messageHtmlText);
        void VoiceInput(string prompt, string notSupportedPrompt, Action<string> callback);
        void VoiceInputLong(string prompt, string notSupportedPrompt, Action<string> callback);
        void MakeCameraPhoto(string saveDirectory, string fileNamePrefix, Action<string> callback);
        void SelectImageFromGallery(string fileSavePath, string selectorTitle, Action<string> callback);
        void ImportMindMap(string saveFilePath, string selectorTitle, Action<string> callback);
        void RateApp();
        void SendFeedback(string mail, string subject, string text, string selectorTitle);
        void StartNativeCast(Action<bool> callback);
        /// <summary>
        /// Sound, vibration and lights default to on and the channel to default, so most callers
        /// pass only the texts, colour and delay; actions come last as params.
        /// </summary>
        int SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null, string channel = "default", params LocalNotification.Action[] actions);
        void CancelNotification(int id);
        string GetSettingsLanguageTags();
        void OpenUrl(string url);
        void PlayYouTubeVideo(string videoId, int startFromSeconds);
        void ClearRequestedPromoCode();
    }
}
