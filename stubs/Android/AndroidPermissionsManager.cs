// Stand-in for the ARCore SDK's Android permissions helper (stubs/Android): nothing is granted until a test grants it (stand-in-only: GrantPermission, Reset, RequestedPermissions).
using System.Collections.Generic;

namespace GoogleARCore
{
    public struct AndroidPermissionsRequestResult
    {
        internal AndroidPermissionsRequestResult(bool isAllGranted)
        {
            IsAllGranted = isAllGranted;
        }

        public bool IsAllGranted { get; private set; }
    }

    public static class AndroidPermissionsManager
    {
        private static readonly HashSet<string> s_granted = new HashSet<string>();

        /// <summary>Stand-in-only: every permission the app asked for, in order.</summary>
        public static readonly List<string> RequestedPermissions = new List<string>();

        public static bool IsPermissionGranted(string permissionName)
        {
            return s_granted.Contains(permissionName);
        }

        /// <summary>The user answers the system dialog at once: granted only if a test granted it before.</summary>
        public static AsyncTask<AndroidPermissionsRequestResult> RequestPermission(string permissionName)
        {
            RequestedPermissions.Add(permissionName);
            return new AsyncTask<AndroidPermissionsRequestResult>(new AndroidPermissionsRequestResult(IsPermissionGranted(permissionName)));
        }

        /// <summary>Stand-in-only: the user grants the permission.</summary>
        public static void GrantPermission(string permissionName)
        {
            s_granted.Add(permissionName);
        }

        /// <summary>Stand-in-only: nothing granted, nothing asked.</summary>
        public static void Reset()
        {
            s_granted.Clear();
            RequestedPermissions.Clear();
        }
    }
}
