/*
 * String utilities for text kept in line-oriented or command-line settings: newline escaping with
 * placeholder tokens, boolean normalisation, blank stripping, and a length-prefixed encoding for
 * string arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace qualelia.Utility
{
    public static class StringHelper
    {
        private const string CrPlaceholder = @"<#CR#>";
        private const string LfPlaceholder = @"<#LF#>";

        public static string EscapeNewLines(string input)
        {
            if (!string.IsNullOrEmpty(input))
            {
                // CR is replaced before LF, so "\r\n" becomes "<#CR#><#LF#>"; null and empty input
                // come back unchanged.
                return input
                    .Replace("\r", CrPlaceholder)
                    .Replace("\n", LfPlaceholder);
            }
            return input;
        }

        public static string ResolveEscapedNewLines(string input)
        {
            if (!string.IsNullOrEmpty(input))
            {
                // Placeholder text that was already in the string before escaping also turns into
                // a newline here.
                return input
                    .Replace(CrPlaceholder, "\r")
                    .Replace(LfPlaceholder, "\n");
            }
            return input;
        }

        //used for saving config in command lines
        public static string FormatBoolean(string boolString, bool asInt)
        {
            if (String.IsNullOrEmpty(boolString)) return boolString; // no formatting

            // Recognises "1", "0", and true or false in any case; e.g. "TRUE" gives "1" with asInt
            // and "True" without it. Anything else comes back unchanged.
            bool isTrue = boolString.Equals("1") || boolString.Equals(Boolean.TrueString, StringComparison.OrdinalIgnoreCase);
            bool isFalse = boolString.Equals("0") || boolString.Equals(Boolean.FalseString, StringComparison.OrdinalIgnoreCase);

            if (!isTrue && !isFalse) return boolString; // no formatting

            if (!isTrue) return asInt ? "0" : Boolean.FalseString;
            return asInt ? "1" : Boolean.TrueString;
        }

        //Remove all space characters (' ', '\t') from a string
        public static string RemoveAllBlanks(string input)
        {
            if (String.IsNullOrEmpty(input)) return input;
            char[] tmp = new char[input.Length];
            int count = 0;
            foreach (char c in input)
            {
                if ((c == ' ') || (c == '\t')) continue;
                tmp[count++] = c;
            }
            // When nothing was removed, the original instance is returned.
            if (count == tmp.Length) return input;
            return new String(tmp, 0, count);
        }

        public static string Serialize(string[] strArr)
        {
            if (null == strArr)
                return null;
            int length = strArr.Length;
            if (0 == length)
                return "";
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < length; ++i)
            {
                // Each item is written as its length, a comma and its text, joined by '|', so
                // {"ab", ""} becomes "2,ab|0,". Items may contain commas or '|' because the length
                // controls reading.
                sb.Append(strArr[i].Length);
                sb.Append(',');
                sb.Append(strArr[i]);
                if (i < length - 1)
                    sb.Append('|');
            }
            return sb.ToString();
        }

        public static string[] Deserialize(string src)
        {
            if (null == src)
                return null;
            List<string> tmp = new List<string>();
            // Tracing "2,ab|0,": the first comma gives length 2 and item "ab"; 2+1+1 is not the
            // full length 7, so the string is cut at index+len+2 = 5 to "0,". That adds "" and
            // stops, because 0+1+1 equals its length. An empty input gives an empty array.
            while (src.Length > 0)
            {
                int index = src.IndexOf(',');
                // A missing comma makes the whole result null.
                if (-1 == index)
                    return null;
                int len;
                // An unparsable length leaves len at 0, which adds an empty item.
                Int32.TryParse(src.Substring(0, index), out len);
                if (0 == len)
                    tmp.Add("");
                else
                {
                    if (src.Length - index < len)
                        return null;
                    tmp.Add(src.Substring(index + 1, len));
                }
                if (len + index + 1 == src.Length)
                    break;
                src = src.Substring(index + len + 2);
            }
            return tmp.ToArray();
        }
    }
}
