/*
 * Requests the AR permissions when the camera is in AR mode and the permissions manager reports
 * that a request is needed. The check runs on every enable and again each time the app resumes
 * from pause, so the state is rechecked after returning from the background.
 */
using Scripts.ARCoreExtensions;
using Scripts.MindMap;
using Scripts.Utils;
using UnityEngine;

namespace Scripts.UI.Components
{
    /// <summary>
    /// Checks for necessary permissions (like Camera) in Augmented reality mode.
    /// </summary>
    public class ARPermissionsChecker : MonoBehaviour
    {
        #region Private members

        private MindMapCamera _mindMapCamera;
        private PermissionsManager _permissionsManager;

        #endregion

        #region MonoBehaviour implementation

        protected void Awake()
        {
            _mindMapCamera = ServiceLocator.Resolve<MindMapCamera>();
            _permissionsManager = ServiceLocator.Resolve<PermissionsManager>();
        }

        protected void OnEnable()
        {
            CheckPermissions();
        }

        /// <summary>
        /// Unity passes false on resume. Pausing itself triggers nothing.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                CheckPermissions();
            }
        }

        #endregion

        #region Private API

        private void CheckPermissions()
        {
            if (!_mindMapCamera.IsAR)
            {
                return;
            }
            // Both guards must pass, so non-AR camera modes never request anything.
            if (!_permissionsManager.ShouldRequestARPermissions)
            {
                return;
            }

            // Request permissions
            _permissionsManager.RequestARPermissions(null);
        }

        #endregion
    }
}
