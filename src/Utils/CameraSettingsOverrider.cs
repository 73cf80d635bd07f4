/*
 * Reads and writes the clear flags and background color of the assigned CameraToOverride;
 * GetCameraSettings returns a snapshot that can later be passed back to OverrideCameraSettings to
 * restore the camera.
 */
using System;
using UnityEngine;

namespace Scripts.Utils
{
    public class CameraSettingsOverrider : MonoBehaviour
    {
        [Serializable]
        public struct CameraSettings
        {
            public CameraClearFlags ClearFlags;
            public Color BackgroundColor;
        }

        public CameraSettings Settings;
        public Camera CameraToOverride;

        public CameraSettings GetCameraSettings()
        {
            return new CameraSettings
            {
                ClearFlags = CameraToOverride.clearFlags,
                BackgroundColor = CameraToOverride.backgroundColor
            };
        }

        public void OverrideCameraSettings(CameraSettings settings)
        {
            CameraToOverride.clearFlags = settings.ClearFlags;
            CameraToOverride.backgroundColor = settings.BackgroundColor;
        }

        /// <summary>
        /// Applies the serialized Settings field; CameraToOverride must be assigned before any of
        /// these methods run.
        /// </summary>
        public void OverrideCameraSettings()
        {
            OverrideCameraSettings(Settings);
        }
    }
}
