using System.Collections.Generic;
using System.Text;

namespace qualelia.Utilities
{
    /// <summary>
    /// Joins several strings into one and splits them back. Parts are separated by '|'; a '|' or
    /// '\' inside a part is escaped with '\'.
    /// </summary>
    public static class Escaper
    {
        private const char separator = '|';
        private const char escape = '\\';

        public static string Merge(params string[] parts)
        {
            return Merge((IEnumerable<string>)parts);
        }

        public static string Merge(IEnumerable<string> parts)
        {
            var sb = new StringBuilder();
            bool first = true;
            foreach (string part in parts)
            {
                if (!first)
                    sb.Append(separator);
                first = false;
                foreach (char c in part ?? string.Empty)
                {
                    if (c == separator || c == escape)
                        sb.Append(escape);
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>The parts of a merged string; "" or null gives no parts.</summary>
        public static List<string> Unmerge(string merged)
        {
            var parts = new List<string>();
            if (string.IsNullOrEmpty(merged))
                return parts;
            var sb = new StringBuilder();
            for (int i = 0; i < merged.Length; i++)
            {
                char c = merged[i];
                if (c == escape && i + 1 < merged.Length)
                    sb.Append(merged[++i]);
                else if (c == separator)
                {
                    parts.Add(sb.ToString());
                    sb.Clear();
                }
                else
                    sb.Append(c);
            }
            parts.Add(sb.ToString());
            return parts;
        }

        /// <summary>The parts of a merged string joined by newSeparator, e.g. "A|B" with '/' gives "A/B".</summary>
        public static string Replace(string merged, char newSeparator)
        {
            return string.Join(newSeparator.ToString(), Unmerge(merged));
        }
    }
}
