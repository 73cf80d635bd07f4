using Scripts.Native;
using UnityEngine;

namespace Scripts.Utils.Url
{
    /// <summary>
    /// Opens a link outside the app: on Android through the native side, elsewhere through the
    /// engine.
    /// </summary>
    public class OpenUrlCommand
    {
        public void Execute(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            if (Application.platform == RuntimePlatform.Android)
            {
                NativeUtils.OpenUrl(url);
            }
            else
            {
                Application.OpenURL(url);
            }
        }
    }
}
