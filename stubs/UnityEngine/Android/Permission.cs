// Stand-in for the Unity engine's UnityEngine.Android.Permission names (stubs/UnityEngine, engine core).
namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string Camera = "android.permission.CAMERA";
        public const string ExternalStorageWrite = "android.permission.WRITE_EXTERNAL_STORAGE";
    }
}
