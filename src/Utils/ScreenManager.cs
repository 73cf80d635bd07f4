/*
 * Awake seeds the stored size and orientation, and each Update compares fresh readings against
 * them, so an event fires only on a real change. Each stored value is replaced before its event is
 * raised, so a listener reading Orientation already sees the new one.
 */
using System;
using UnityEngine;

namespace Scripts.Utils
{
    /// <summary>
    /// Watches the screen size and the device orientation each frame and tells listeners when
    /// either changes.
    /// </summary>
    public class ScreenManager : MonoBehaviour
    {
        private Vector2 _resolution;

        public event Action<DeviceOrientation> OnOrientationChange;
        public event Action<Vector2> OnResolutionChange;

        /// <summary>
        /// The last portrait or landscape orientation; face up, face down and unknown readings
        /// keep the previous one.
        /// </summary>
        public DeviceOrientation Orientation { get; private set; }

        protected void Awake()
        {
            _resolution = CurrentResolution;
            DeviceOrientation deviceOrientation = UnityEngine.Input.deviceOrientation;
            // When the device gives no portrait or landscape reading at start, the screen's shape
            // decides: wider than tall gives LandscapeLeft, otherwise Portrait, e.g. 1920x1080
            // gives LandscapeLeft.
            Orientation = IsScreenOrientation(deviceOrientation)
                ? deviceOrientation
                : (Screen.width > Screen.height ? DeviceOrientation.LandscapeLeft : DeviceOrientation.Portrait);
        }

        protected void Update()
        {
            DeviceOrientation deviceOrientation = UnityEngine.Input.deviceOrientation;
            // Flat and unknown readings are skipped here, so laying the device down raises no
            // event.
            if (IsScreenOrientation(deviceOrientation) && deviceOrientation != Orientation)
            {
                Orientation = deviceOrientation;
                if (OnOrientationChange != null)
                {
                    OnOrientationChange(deviceOrientation);
                }
            }

            // Size is checked on its own, so one frame can raise both events, orientation first.
            Vector2 resolution = CurrentResolution;
            if (resolution != _resolution)
            {
                _resolution = resolution;
                if (OnResolutionChange != null)
                {
                    OnResolutionChange(resolution);
                }
            }
        }

        private static Vector2 CurrentResolution
        {
            get { return new Vector2(Screen.width, Screen.height); }
        }

        private static bool IsScreenOrientation(DeviceOrientation deviceOrientation)
        {
            return deviceOrientation == DeviceOrientation.Portrait ||
                   deviceOrientation == DeviceOrientation.PortraitUpsideDown ||
                   deviceOrientation == DeviceOrientation.LandscapeLeft ||
                   deviceOrientation == DeviceOrientation.LandscapeRight;
        }
    }
}
