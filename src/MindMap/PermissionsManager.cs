/*
 * Service that reports whether AR permissions still need to be asked for and shows the popup that
 * asks. Asking counts as needed only on Android while the ARCore manager reports the permissions
 * as not granted. RequestARPermissions passes its optional callback to AllowARPermissionsPopup and
 * queues that popup with the popups manager.
 */
using System;
using Scripts.UI.Popups;
using Scripts.Utils;
using Scripts.Utils.ARCore;
using UnityEngine;

namespace Scripts.MindMap
{
    public class PermissionsManager : MonoBehaviour, IService
    {
        public Type ServiceType => GetType();

        public bool ShouldRequestARPermissions
        {
            get
            {
                return Application.platform == RuntimePlatform.Android &&
                       !_arCoreManager.IsPermissionsGranted;
            }
        }

        private ARCoreManager _arCoreManager;
        private PopupsManager _popupsManager;

        protected void Awake()
        {
            _arCoreManager = ServiceLocator.Resolve<ARCoreManager>();
            _popupsManager = ServiceLocator.Resolve<PopupsManager>();
        }

        public void RequestARPermissions(Action<bool> callback = null)
        {
            var allowARPermissionsPopup = new AllowARPermissionsPopup(callback);
            
            _popupsManager.RequestShowPopup(allowARPermissionsPopup);
        }
    }
}
