/*
 * Extracts favicon link tags from an HTML page's head into HtmlFaviconLinkData records. Parse
 * finds each link element whose rel is one of four icon values. TryGetFaviconData then reads its
 * rel, type, href and sizes attributes with separate regular expressions and maps them to an
 * HtmlLinkType. Links that cannot be mapped are dropped, and the rest are returned in document
 * order.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Scripts.Utils.ImageFiles
{
    public class FaviconHtmlParser
    {
        private const string RelValueShortcutIcon = "shortcut icon";
        private const string RelValueIcon = "icon";
        private const string RelValueAppleTouchIcon = "apple-touch-icon";
        private const string RelValueAppleTouchIconPrecomposed = "apple-touch-icon-precomposed";
        private const string TypeValueImageVndMicrosoftIcon = "image/vnd.microsoft.icon";
        private const string TypeValueImageXIcon = "image/x-icon";
        private const string IcoFileFormatEnding = ".ico";
        private const string TypeValueImagePng = "image/png";
        private const string PngFileFormatEnding = ".png";
        /// <summary>
        /// The attribute patterns accept only double-quoted values; a single-quoted or unquoted
        /// attribute is not found, and the default value is used instead.
        /// </summary>
        private static readonly Regex HrefAttributeRegEx = new Regex("href\\s*=\\s*\"([^\"]+)\"", RegexOptions.IgnoreCase);
        private static readonly Regex TypeAttributeRegEx = new Regex("type\\s*=\\s*\"([^\"]+)\"", RegexOptions.IgnoreCase);
        private static readonly Regex RelAttributeRegEx = new Regex("rel\\s*=\\s*\"([^\"]+)\"", RegexOptions.IgnoreCase);
        /// <summary>
        /// Only a single WxH pair matches: sizes="32x32" yields 32 and 32, while "16x16 32x32" or
        /// "any" does not match, so both dimensions fall back to 0.
        /// </summary>
        private static readonly Regex SizesAttributeRegEx = new Regex("sizes\\s*=\\s*\"(\\d+)x(\\d+)\"", RegexOptions.IgnoreCase);
        /// <summary>
        /// The link tag must carry rel in double quotes with exactly one of the four values; the
        /// match ignores case.
        /// </summary>
        private const string RegExLinkElement = "<link[^>]+rel=\"(shortcut icon|icon|apple-touch-icon|apple-touch-icon-precomposed)\"[^>]*>";

        public static List<HtmlFaviconLinkData> Parse(string html)
        {
            var regex = new Regex(RegExLinkElement, RegexOptions.IgnoreCase);
            // The search is limited to the text before the closing head tag, or to the whole
            // string when there is none, so links in the body are ignored.
            var headEndIndex = html.IndexOf("</head>", System.StringComparison.OrdinalIgnoreCase);
            if (headEndIndex == -1)
            {
                headEndIndex = html.Length;
            }

            var startIndex = 0;
            var match = regex.Match(html, startIndex, headEndIndex);
            var result = new List<HtmlFaviconLinkData>();
            while (match.Success)
            {
                var restoredData = TryGetFaviconData(match.Value, out var data);
                if (restoredData)
                {
                    result.Add(data);
                }

                // Each new search starts after the previous match, and its length shrinks so the
                // window still ends at headEndIndex.
                startIndex = match.Index + match.Length;
                match = regex.Match(html, startIndex, headEndIndex - startIndex);
            }

            return result;
        }

        private static string GetRelAttributeValue(string linkString, string defaultValue = "")
        {
            var match = RelAttributeRegEx.Match(linkString);
            return match.Success && match.Groups.Count > 1 ? match.Groups[1].Value : defaultValue;
        }

        private static string GetHrefAttributeValue(string linkString, string defaultValue = "")
        {
            var match = HrefAttributeRegEx.Match(linkString);
            return match.Success && match.Groups.Count > 1 ? match.Groups[1].Value : defaultValue;
        }

        private static string GetTypeAttributeValue(string linkString, string defaultValue = "")
        {
            var match = TypeAttributeRegEx.Match(linkString);
            return match.Success && match.Groups.Count > 1 ? match.Groups[1].Value : defaultValue;
        }

        private static int GetWidhtSizeAttributeValue(string linkString, int defaultValue = 0)
        {
            var match = SizesAttributeRegEx.Match(linkString);
            return match.Success && match.Groups.Count > 2 && int.TryParse(match.Groups[1].Value, out var result) ? result : defaultValue;
        }

        private static int GetHeightSizeAttributeValue(string linkString, int defaultValue = 0)
        {
            var match = SizesAttributeRegEx.Match(linkString);
            return match.Success && match.Groups.Count > 2 && int.TryParse(match.Groups[2].Value, out var result) ? result : defaultValue;
        }

        /// <summary>
        /// Returns false when rel is missing or its value is not one of the exact strings below.
        /// The switch compares case-sensitively, so a tag that matched with rel="Icon" is dropped
        /// here.
        /// </summary>
        private static bool TryGetFaviconData(string linkString, out HtmlFaviconLinkData faviconData)
        {
            faviconData = new HtmlFaviconLinkData();

            var relAttributeValue = GetRelAttributeValue(linkString, string.Empty);
            if (string.IsNullOrEmpty(relAttributeValue))
            {
                return false;
            }

            var typeAttributeValue = GetTypeAttributeValue(linkString, string.Empty);
            var hrefAttributeValue = GetHrefAttributeValue(linkString, string.Empty);
            faviconData.Url = hrefAttributeValue;

            switch (relAttributeValue)
            {
                case RelValueShortcutIcon:
                    faviconData.IconType = HtmlLinkType.ShortcutIcon;
                    break;
                // Plain icon links are sorted by type or file ending: an ico type or a .ico href
                // gives Icon, and a png type or a .png href gives IconPng. Otherwise IconType
                // keeps its default value and the link is still returned.
                case RelValueIcon:
                    if (typeAttributeValue == TypeValueImageVndMicrosoftIcon || typeAttributeValue == TypeValueImageXIcon || hrefAttributeValue.EndsWith(IcoFileFormatEnding))
                    {
                        faviconData.IconType = HtmlLinkType.Icon;
                    }
                    else if (typeAttributeValue == TypeValueImagePng || hrefAttributeValue.EndsWith(PngFileFormatEnding))
                    {
                        faviconData.IconType = HtmlLinkType.IconPng;
                    }

                    break;
                case RelValueAppleTouchIcon:
                    faviconData.IconType = HtmlLinkType.AppleTouchIcon;
                    break;
                case RelValueAppleTouchIconPrecomposed:
                    faviconData.IconType = HtmlLinkType.AppleTouchIconPrecomposed;
                    break;
                default:
                    return false;
            }

            // Sizes are optional; a missing or unparsable attribute leaves 0.
            faviconData.Width = GetWidhtSizeAttributeValue(linkString);
            faviconData.Height = GetHeightSizeAttributeValue(linkString);

            return true;
        }
    }

    /// <summary>
    /// Result record for one link: its kind, its href as written, and its declared size or 0.
    /// </summary>
    public struct HtmlFaviconLinkData
    {
        public HtmlLinkType IconType;
        public string Url;
        public int Width;
        public int Height;

        public override string ToString()
        {
            return string.Format("iconType: {0} url: {1} width: {2} height: {3}", IconType, Url, Width, Height);
        }
    }
}
