using System.Text.RegularExpressions;

namespace qualelia.Utility
{
    /// <summary>
    /// Wildcard match of a whole string ('*' any run, '?' one character).
    /// </summary>
    public static class SearchHelper
    {
        /// <summary>
        /// Without caseSensitive letters match in any case (the HD matcher, on the upper-cased
        /// pattern); with it they must match exactly.
        /// </summary>
        public static bool MatchString(string pattern, string s, bool caseSensitive)
        {
            if (pattern == null || s == null)
                return false;
            if (!caseSensitive)
                return qualelia.HD.Common.SearchHelper.MatchString(pattern.ToUpperInvariant(), s);
            string regex = "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            return Regex.IsMatch(s, regex, RegexOptions.Singleline);
        }
    }
}
