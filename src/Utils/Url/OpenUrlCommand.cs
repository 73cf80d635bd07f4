using Scripts.Native;

namespace Scripts.Utils.Url
{
    /// <summary>
    /// Opens a link outside the app through the native side.
    /// </summary>
    public class OpenUrlCommand
    {
        public void Execute(string url)
        {
            NativeUtils.OpenUrl(url);
        }
    }
}
