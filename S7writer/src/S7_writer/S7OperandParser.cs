using System;
using System.Collections.Generic;

namespace S7_writer
{
    /// <summary>
    /// Splits an operand text such as "DB 10.DBX 4.3" or "M4.3" into its segments: runs of
    /// letters and runs of digits, with blanks and dots between them ("DB", "10", "DBX", "4",
    /// "3"). Any other character makes the text invalid.
    /// </summary>
    internal class S7OperandParser
    {
        public readonly string[] Segments;

        public S7OperandParser(string text)
        {
            List<string> segments = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (c == ' ' || c == '.')
                {
                    i++;
                    continue;
                }
                int start = i;
                if (char.IsLetter(c))
                {
                    while (i < text.Length && char.IsLetter(text[i]))
                    {
                        i++;
                    }
                }
                else if (c >= '0' && c <= '9')
                {
                    while (i < text.Length && text[i] >= '0' && text[i] <= '9')
                    {
                        i++;
                    }
                }
                else
                {
                    throw new FormatException("Invalid character '" + c + "' in operand " + text);
                }
                segments.Add(text.Substring(start, i - start));
            }
            if (segments.Count == 0)
            {
                throw new FormatException("Empty operand");
            }
            Segments = segments.ToArray();
        }

        /// <summary>
        /// The number in the given segment; throws when it is missing, not a number or outside
        /// min..max.
        /// </summary>
        public int GetValue(int segment, int min, int max)
        {
            if (segment >= Segments.Length)
            {
                throw new FormatException("Operand segment " + segment + " is missing");
            }
            string text = Segments[segment];
            if (!char.IsDigit(text[0]))
            {
                throw new FormatException("Operand segment " + segment + " is not a number: " + text);
            }
            int value = int.Parse(text);
            if (value < min || value > max)
            {
                throw new ArgumentOutOfRangeException("segment", value, "Operand value must be in " + min + ".." + max);
            }
            return value;
        }
    }
}
