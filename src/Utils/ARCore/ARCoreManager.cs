/*
 * Wraps the ARCore session on Android, owning the anchors the app creates and recovering the
 * session after tracking is lost. Update does the per-frame work in order: it skips when there is
 * nothing to track, notes lost tracking, runs a two-step restart once tracking comes back, then,
 * throttled by an interval, checks anchor tracking to set IsEnvironmentScanned and prune paused
 * anchors. Motion tracking combines a saved user setting with a temporary override, and both
 * setters push the combined value to the tracker at once. Resuming the app destroys every anchor
 * and forces the restart path.
 */
using System;
using System.Collections.Generic;
using Scripts.ARCoreExtensions;
using UnityEngine;
using GoogleARCore;

namespace Scripts.Utils.ARCore
{
    [RequireComponent(typeof(ARCoreSession))]
    [RequireComponent(typeof(ARCoreDeviceMotionTracker))]
    public class ARCoreManager : MonoBehaviour
    {
        private const string AndroidCameraPermission = "android.permission.CAMERA";

        public event Action OnBeforeARCoreRestartEvent;

        public event Action OnARCoreRestartedEvent;
        [SerializeField]
        private float _updateAnchorsInterval;
        private readonly List<Anchor> _activeAnchors = new List<Anchor>();

        private ARCoreDeviceMotionTracker _motionTracker;

        private bool _wasConnectedBeforePause;

        private EventDispatcher _applicationEventDispatcher;

        /// <summary>
        /// Runtime-only override that sits on top of the saved setting; it is never saved.
        /// </summary>
        private bool _isMotionTrackingTemporaryDisabled;
        private float _lastAnchorsUpdateTime;

        private ARCoreSession _arCoreSession;
        /// <summary>
        /// Set when tracking was lost or the app resumed; the next Tracking frame uses it to begin
        /// a session restart.
        /// </summary>
        private bool _didLostTracking;
        private bool _isRestartingARCore;
        public bool _isPermissionsGranted;

        public bool IsPermissionsGranted => _isPermissionsGranted;

        //Gets a value indicating whether the Session is connected and ready to send and receive data.
        public bool IsConnected => Session.Status.IsValid();

        public bool IsRestartingArCore => _isRestartingARCore;

        public bool IsEnvironmentScanned { get; private set; }

        /// <summary>
        /// Enabled only when the saved setting is on and the temporary override is off; the setter
        /// saves the new value and then pushes this combined result, not the raw value, to the
        /// tracker.
        /// </summary>
        public bool IsMotionTrackingEnabled
        {
            get => UserSaveDataManager.IsMotionTrackingEnabled && !IsMotionTrackingTemporaryDisabled;

            set
            {
                UserSaveDataManager.IsMotionTrackingEnabled = value;

                _motionTracker.IsMotionTrackingEnabled = IsMotionTrackingEnabled;
                _motionTracker.Update();
            }
        }

        public bool IsMotionTrackingTemporaryDisabled
        {
            get => _isMotionTrackingTemporaryDisabled;

            set
            {
                _isMotionTrackingTemporaryDisabled = value;

                _motionTracker.IsMotionTrackingEnabled = IsMotionTrackingEnabled;
                _motionTracker.Update();
            }
        }

        protected void Awake()
        {
            _applicationEventDispatcher = ServiceLocator.Resolve<EventDispatcher>();
            _applicationEventDispatcher.OnBeforeDeviceCameraUsed += OnBeforeApplicationCameraUsed;
            _applicationEventDispatcher.OnAfterDeviceCameraUsed += OnAfterApplicationCameraUsed;

            _motionTracker = GetComponent<ARCoreDeviceMotionTracker>();
            _arCoreSession = GetComponent<ARCoreSession>();
        }

        public void Start()
        {
            //ARCore works only on Android
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            // Routing the saved value back through the setter syncs the tracker with the saved
            // setting at startup.
            IsMotionTrackingEnabled = UserSaveDataManager.IsMotionTrackingEnabled;
        }

        protected void OnDestroy()
        {
            if (_applicationEventDispatcher != null)
            {
                _applicationEventDispatcher.OnBeforeDeviceCameraUsed -= OnBeforeApplicationCameraUsed;
                _applicationEventDispatcher.OnAfterDeviceCameraUsed -= OnAfterApplicationCameraUsed;
            }
        }

        private void Update()
        {
            // With no anchors, tracking off or no session there is nothing to wait for, so the
            // environment counts as scanned.
            if (_activeAnchors.Count == 0 || !IsMotionTrackingEnabled || !IsConnected)
            {
                IsEnvironmentScanned = true;
                return;
            }

            // During a restart, lost tracking is not recorded again, so a restart already under
            // way is not started a second time.
            if (Session.Status == SessionStatus.LostTracking && !_isRestartingARCore)
            {
                _didLostTracking = true;
                IsEnvironmentScanned = false;
                return;
            }

            if (Session.Status == SessionStatus.Tracking)
            {
                // The restart takes two Tracking frames: the first sets _isRestartingARCore and
                // raises OnBeforeARCoreRestartEvent, the second cycles the session off and on and
                // clears the lost flag.
                if (_didLostTracking)
                {
                    if (_isRestartingARCore)
                    {
                        _arCoreSession.OnDisable();
                        _arCoreSession.OnEnable();
                        _didLostTracking = false;
                    }
                    else
                    {
                        _isRestartingARCore = true;
                        OnBeforeARCoreRestartEvent?.Invoke();
                    }

                    return;
                }

                // The first Tracking frame after the session was cycled ends the restart and
                // raises OnARCoreRestartedEvent.
                if (_isRestartingARCore)
                {
                    _isRestartingARCore = false;
                    Log.Message("[ARCore] Session restarted");
                    OnARCoreRestartedEvent?.Invoke();
                }
            }

            // Anchor checks run at most once per _updateAnchorsInterval seconds of real time.
            if (Time.realtimeSinceStartup - _lastAnchorsUpdateTime < _updateAnchorsInterval)
            {
                return;
            }

            IsEnvironmentScanned = false;

            var hasNotTrackingAnchors = false;

            // The environment counts as scanned if at least one anchor is tracking.
            for (var i = 0; i < _activeAnchors.Count; i++)
            {
                var anchor = _activeAnchors[i];
                if (anchor.NotNull() && anchor.TrackingState == TrackingState.Tracking)
                {
                    IsEnvironmentScanned = true;
                }
                else
                {
                    hasNotTrackingAnchors = true;
                }
            }

            // Paused anchors are pruned only while another anchor still tracks; the loop runs
            // backwards so RemoveAt does not skip entries. For example, with [Tracking, Paused,
            // Stopped] only the paused anchor is removed and destroyed.
            if (IsEnvironmentScanned && hasNotTrackingAnchors)
            {
                for (int i = _activeAnchors.Count - 1; i >= 0; i--)
                {
                    var anchor = _activeAnchors[i];
                    if (anchor.TrackingState == TrackingState.Paused)
                    {
                        _activeAnchors.RemoveAt(i);
                        Destroy(anchor);
                    }
                }
            }

            _lastAnchorsUpdateTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Any exception from ARCore is logged and null is returned; only anchors that were created
        /// are added to the tracked list.
        /// </summary>
        public Anchor CreateAnchor(Vector3 position, Quaternion rotation)
        {
            Anchor anchor = null;
            try
            {
                anchor = Session.CreateAnchor(new Pose(position, rotation), null);
                if (anchor != null)
                {
                    _activeAnchors.Add(anchor);
                }
            }
            catch (Exception e)
            {
                Log.Error(e.ToString());
            }

            return anchor;
        }

        public void ReleaseAnchor(Anchor anchor)
        {
            _activeAnchors.Remove(anchor);
            Destroy(anchor);
        }

        public void RequestServiceInstallation()
        {
            Session.RequestApkInstallation(true);
        }

        /// <summary>
        /// The permission request is always sent; a null callback just means no one is told the
        /// result, and a request that is already complete reports back at once.
        /// </summary>
        public void RequestPermissions(Action<bool> callbackAction)
        {
            var task = AndroidPermissionsManager.RequestPermission(AndroidCameraPermission);
            if (callbackAction == null)
            {
                return;
            }

            if (task.IsComplete)
            {
                callbackAction(task.Result.IsAllGranted);
            }
            else
            {
                task.ThenAction((result) => { callbackAction(result.IsAllGranted); });
            }
        }

        private void OnAfterApplicationCameraUsed()
        {
        }

        private void OnBeforeApplicationCameraUsed()
        {
        }

        /// <summary>
        /// Runs only on resume: every anchor is destroyed, the lost flag forces a session restart
        /// on the next Tracking frame, and the camera permission is checked again.
        /// </summary>
        private void OnApplicationPause(bool isPaused)
        {
            if (isPaused)
            {
                return;
            }

            foreach (var anchor in _activeAnchors)
            {
                Destroy(anchor);
            }

            _activeAnchors.Clear();

            _didLostTracking = true;
            _isPermissionsGranted = AndroidPermissionsManager.IsPermissionGranted(AndroidCameraPermission);
        }
    }
}
