using UnityEngine;

namespace Scripts.Utils.Url
{
    /// <summary>
    /// Hands out the commands that open web links.
    /// </summary>
    public class UrlManager : MonoBehaviour
    {
        public OpenUrlCommand GetOpenUrlCommand(string url)
        {
            return new OpenUrlCommand();
        }
    }
}
