using System;
using UnityEngine;

namespace Scripts.Native
{
    /// <summary>
    /// Receives the activity's answers, which the Java side sends with UnitySendMessage to the
    /// GameObject named GameObjectName. Each kind of request has one pending callback: registering
    /// replaces the previous one, and an answer calls it once and clears it.
    /// </summary>
    public class AndroidNativeCallbacks : MonoBehaviour
    {
        public const string GameObjectName = "AndroidNativeCallbacks";

        private Action<string> _voiceInputCallback;
        private Action<string> _makePhotoCallback;
        private Action<string> _imageFromGalleryCallback;
        private Action<string> _importMindMapCallback;
        private Action<bool> _startNativeActivityCallback;

        public static AndroidNativeCallbacks Create()
        {
            var callbacksGameObject = new GameObject(GameObjectName);
            DontDestroyOnLoad(callbacksGameObject);
            return callbacksGameObject.AddComponent<AndroidNativeCallbacks>();
        }

        public void RegisterVoiceInputCallback(Action<string> callback)
        {
            _voiceInputCallback = callback;
        }

        public void RegisterMakePhotoCallback(Action<string> callback)
        {
            _makePhotoCallback = callback;
        }

        public void RegisterImageFromGalleryCallback(Action<string> callback)
        {
            _imageFromGalleryCallback = callback;
        }

        public void RegisterImportMindMapCallback(Action<string> callback)
        {
            _importMindMapCallback = callback;
        }

        public void RegisterStartNativeActivityCallback(Action<bool> callback)
        {
            _startNativeActivityCallback = callback;
        }

        #region Messages from the Java side

        public void OnVoiceInputResult(string result)
        {
            Answer(ref _voiceInputCallback, result);
        }

        public void OnMakePhoto(string path)
        {
            Answer(ref _makePhotoCallback, path);
        }

        public void OnImageFromGallery(string path)
        {
            Answer(ref _imageFromGalleryCallback, path);
        }

        public void OnImportMindMap(string path)
        {
            Answer(ref _importMindMapCallback, path);
        }

        /// <summary>
        /// UnitySendMessage carries a string, so the activity's success flag arrives as "true" or
        /// "false".
        /// </summary>
        public void OnNativeActivityFinished(string isSuccess)
        {
            bool success;
            Answer(ref _startNativeActivityCallback, bool.TryParse(isSuccess, out success) && success);
        }

        #endregion

        /// <summary>
        /// Cleared before the call, so the callback may register a new request.
        /// </summary>
        private static void Answer<T>(ref Action<T> pendingCallback, T answer)
        {
            var callback = pendingCallback;
            pendingCallback = null;
            callback?.Invoke(answer);
        }
    }
}
