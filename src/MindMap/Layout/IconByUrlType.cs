/*
 * Serializable pairing of a UrlType with an IconId, stored as Unity serialized data.
 */
using Scripts.UI;
using Scripts.Utils.Url;

namespace Scripts.MindMap.Layout
{
    [System.Serializable]
    public class IconByUrlType
    {
        public UrlType UrlType;
        public IconId IconId;
    }
}
