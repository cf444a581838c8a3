/*
 * Formats doubles as short strings. Magnitudes from 1E-35 below 0.0001, and from 100000 up, use
 * exponent notation with five decimals. Everything else uses fixed notation with up to nine
 * significant digits. In both cases trailing zeros and a dangling decimal separator are dropped,
 * and RemoveZeros separately trims zeros from an exponent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace qualelia.View.GraphMan.Utility
{
    class TextFormatter
    {
        /// <summary>
        /// Read once from the culture of the thread that first uses the type. The trimming compares
        /// only the separator's first character.
        /// </summary>
        static readonly System.Globalization.NumberFormatInfo ni = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat;

        public static string AutoFormat(double val)
        {
            double absVal = Math.Abs(val);
            if ((absVal < 0.0001 && absVal >= 1E-35) || absVal >= 100000)
            {
                // Example: 100000 prints "1.00000e+005" and is trimmed to "1e+005". The exponent
                // digits are kept as they are.
                string s = val.ToString("e5");
                int i = s.IndexOf("e");
                if (i < 0)
                    return s;
                int j = i;
                while (j > 0 && s[j - 1] == '0')
                    j--;
                if (j > 0 && s[j - 1] == ni.NumberDecimalSeparator[0])
                    j--;
                if (j > 0)
                    s = s.Substring(0, j) + s.Substring(i, s.Length - i);
                else
                    s = s.Substring(i, s.Length - i);
                return s;
            }
            else
            {
                // Example: 12.5 has log10 1.09, so 7 decimals give "12.5000000", which trims to
                // "12.5". Zero prints "0.00000000" and trims to "0".
                int prec = absVal < 1 ? 8 : Math.Max(0, 8 - (int)Math.Log10(absVal));
                string s = val.ToString("f" + prec);
                int i = s.Length;
                while (i > 0 && s[i - 1] == '0')
                    i--;
                if (i > 0 && s[i - 1] == ni.NumberDecimalSeparator[0])
                    i--;
                if (i > 0)
                    s = s.Substring(0, i);
                return s;
            }
        }

        /// <summary>
        /// Treats the character after "e" as a sign. "1.5e+005" becomes "1.5e+5", and an all-zero
        /// exponent as in "1.5e+000" is removed entirely, giving "1.5".
        /// </summary>
        public static string RemoveZeros(string str)
        {
            int i = str.IndexOf("e");
            if (i < 0) return str;

            int j = i + 1;
            while (j < str.Length - 1 && str[j + 1] == '0')
                j++;

            if (j == str.Length - 1)
                return str.Substring(0, i);

            if (j > i + 1)
                return str.Remove(i + 2, j - i - 1);

            return str;
        }
    }
}
