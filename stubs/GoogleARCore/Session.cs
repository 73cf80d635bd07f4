// Stand-in for the ARCore SDK's session (stubs/GoogleARCore) on a device without AR: an enabled ARCoreSession finds the AR service unavailable.
using System;
using UnityEngine;

namespace GoogleARCore
{
    public enum SessionStatus
    {
        None,
        Initializing,
        Tracking,
        LostTracking,
        NotTracking,
        FatalError,
        ErrorApkNotAvailable,
        ErrorSessionConfigurationNotSupported
    }

    public static class SessionStatusExtensions
    {
        public static bool IsNotInitialized(this SessionStatus status)
        {
            return status == SessionStatus.None || status == SessionStatus.Initializing;
        }

        public static bool IsValid(this SessionStatus status)
        {
            return status == SessionStatus.Tracking || status == SessionStatus.LostTracking || status == SessionStatus.NotTracking;
        }
    }

    public enum TrackingState
    {
        Tracking,
        Paused,
        Stopped
    }

    public enum ApkInstallationStatus
    {
        ErrorDeviceNotCompatible
    }

    public struct Pose
    {
        public Vector3 position;
        public Quaternion rotation;

        public Pose(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }
    }

    public abstract class Trackable
    {
    }

    public class Anchor : MonoBehaviour
    {
        public TrackingState TrackingState { get; internal set; }
    }

    public static class Session
    {
        public static SessionStatus Status { get; internal set; }

        /// <summary>Anchors exist only while the session tracks; otherwise there is none to give.</summary>
        public static Anchor CreateAnchor(Pose pose, Trackable trackable = null)
        {
            if (Status != SessionStatus.Tracking)
            {
                return null;
            }
            GameObject anchorObject = new GameObject("Anchor");
            anchorObject.transform.position = pose.position;
            anchorObject.transform.rotation = pose.rotation;
            Anchor anchor = anchorObject.AddComponent<Anchor>();
            anchor.TrackingState = TrackingState.Tracking;
            return anchor;
        }

        /// <summary>The device cannot run the AR service, so an install request answers that.</summary>
        public static AsyncTask<ApkInstallationStatus> RequestApkInstallation(bool userRequested)
        {
            Debug.Log("[ARCore] APK installation requested: device not compatible");
            return new AsyncTask<ApkInstallationStatus>(ApkInstallationStatus.ErrorDeviceNotCompatible);
        }
    }

    /// <summary>Starts the session when enabled; on this device the AR service is not available.</summary>
    public class ARCoreSession : MonoBehaviour
    {
        public void OnEnable()
        {
            Session.Status = SessionStatus.ErrorApkNotAvailable;
        }

        public void OnDisable()
        {
            Session.Status = SessionStatus.None;
        }
    }

    public class ARCoreBackgroundRenderer : MonoBehaviour
    {
    }

    /// <summary>An answer of the ARCore SDK that may come later; here it is always already complete.</summary>
    public class AsyncTask<T>
    {
        internal AsyncTask(T result)
        {
            Result = result;
            IsComplete = true;
        }

        public bool IsComplete { get; private set; }

        public T Result { get; private set; }

        public AsyncTask<T> ThenAction(Action<T> doAfterTaskComplete)
        {
            doAfterTaskComplete(Result);
            return this;
        }
    }
}
