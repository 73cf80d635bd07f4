/*
 * Kinds of HTML icon link elements; Unknown comes first, so it is the default.
 */
namespace Scripts.Utils.ImageFiles
{
#pragma warning disable
    public enum HtmlLinkType
    {
        Unknown,
        ShortcutIcon,
        Icon,
        IconPng,
        AppleTouchIcon,
        AppleTouchIconPrecomposed
    }
#pragma warning restore
}
