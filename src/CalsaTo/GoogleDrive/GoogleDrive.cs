/*
 * Drives Google Drive sign-in and file downloads through methods on the current Android activity,
 * which is fetched fresh for each call. OpenFile starts a coroutine that polls the activity's
 * progress field every 0.25 seconds and raises the progress event. Polling ends when the activity
 * calls android_call_open_file with the saved path, or when CancelOpenFileRequest stops it. The
 * signed-in state is read once in Start and afterwards updated by the android_call_user_signed_in
 * callback.
 */
using System;
using System.Collections;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.CalsaTo.GoogleDrive
{
    public class GoogleDrive : MonoBehaviour
    {
        public bool IsUserSignedIn { get; private set; }

        public event Action<bool> OnUserSignInEvent;
        public event Action<string> OnOpenFileEvent;
        public event Action<float> OnOpenFileProgressEvent;
        public event Action OnOpenFileCancelledEvent;

        private Coroutine _openFileCoroutine;

        private void Start()
        {
            using (AndroidJavaObject activity = GetCurrentActivity())
            {
                IsUserSignedIn = activity.Call<bool>("IsSignedIntoGoogleDrive");
            }
        }

        public void SignIn()
        {
            using (AndroidJavaObject activity = GetCurrentActivity())
            {
                activity.Call("SignInToGoogleDrive");
            }
        }

        public void OpenFile(string fileSavePath, string title, string fileExtension)
        {
            // Polling starts before the Java request is made, so progress is reported from the
            // first frame.
            _openFileCoroutine = StartCoroutine(CheckOpenFileProgress());

            using (AndroidJavaObject activity = GetCurrentActivity())
            {
                activity.Call("OpenGoogleDriveFile", fileSavePath, title, fileExtension);
            }
        }

        public void CancelOpenFileRequest()
        {
            // With no request running there is nothing to cancel, and no cancelled event is
            // raised.
            if (_openFileCoroutine == null)
                return;

            using (AndroidJavaObject activity = GetCurrentActivity())
            {
                activity.Call("CancelOpenGoogleDriveFileRequest");
            }

            StopCoroutine(_openFileCoroutine);
            _openFileCoroutine = null;

            if (OnOpenFileCancelledEvent != null)
                OnOpenFileCancelledEvent();
        }

        /// <summary>
        /// Only the class handle is disposed here; each caller disposes the returned activity
        /// object in its own using block.
        /// </summary>
        private AndroidJavaObject GetCurrentActivity()
        {
            using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                return playerClass.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }

        private IEnumerator CheckOpenFileProgress()
        {
            while (true)
            {
                using (AndroidJavaObject activity = GetCurrentActivity())
                {
                    var progress = activity.Get<float>("downloadGoogleDriveFileProgress");

                    if (OnOpenFileProgressEvent != null)
                        OnOpenFileProgressEvent(progress);
                }

                yield return new WaitForSeconds(0.25f);
            }
        }

        private void android_call_user_signed_in(string isSignedInString)
        {
            Log.Message("[Google Drive] User is signed in: " + isSignedInString);

            bool isSignedIn;
            // TryParse accepts "true" or "false" in any letter case. Any other string leaves
            // isSignedIn false, so it counts as signed out.
            bool.TryParse(isSignedInString, out isSignedIn);

            IsUserSignedIn = isSignedIn;

            if (OnUserSignInEvent != null)
                OnUserSignInEvent(isSignedIn);
        }

        private void android_call_open_file(string filePath)
        {
            Log.Message("[Google Drive] Open file path: " + filePath);

            // Stops polling once the download has finished, so no progress event follows the open
            // event.
            StopCoroutine(_openFileCoroutine);
            _openFileCoroutine = null;

            if (OnOpenFileEvent != null)
                OnOpenFileEvent(filePath);
        }
    }
}
