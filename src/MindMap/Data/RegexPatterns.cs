/*
 * Extracts the host part of a URL with static regular expressions; GetDomain returns an empty
 * string when no dotted host is found.
 */
using System.Text.RegularExpressions;

namespace Scripts.MindMap.Data
{
    public class RegexPatterns
    {

        public static Regex GetUrlRoot = new Regex("^(.*://)?[^/]+");
        public static Regex GetUrlDomain = new Regex("(://|^)(?<domain>[^/]+\\.[^/]+)");

        public static string GetDomain(string url)
        {
            var domainMatch = GetUrlDomain.Match(url);
            return domainMatch.Success ? domainMatch.Groups["domain"].Value : string.Empty;
        }
        
    }
}
