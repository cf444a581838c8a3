/*
 * Produces text from a format string (first argument) in which each %N, with N a non-zero integer,
 * is replaced by a counter that goes up once every N samples. At initialization the format is
 * converted once into a composite format with numbered placeholders, and each sample fills those
 * placeholders from one shared sample counter. Text is emitted only when it differs from the
 * previous output; otherwise null is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;


namespace qualelia.Expressions.Functions
{
    class GenerateTextFunction : ExpressionFunction
    {
        uint counter = 0;
        string formatText;

        List<int> dividers; //1 per counter, amount of samples per 1 increase of counter
        object[] formatArgs; //1 per counter, holds result of division of counter and divider

        string prevText;

        public GenerateTextFunction(FunctionInfo info)
            : base(info)
        { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            ITextChannelDataIterator formatArg = arguments[0] as ITextChannelDataIterator;
            if (formatArg == null)
                throw new ExpressionArgumentException(Info.type, 0);

            formatText = formatArg.CurrentString;
            if (string.IsNullOrEmpty(formatText))
                formatText = "";

            // formatText is rewritten in place, and dividers[i] belongs to placeholder {i}.
            dividers = ParseCountersFromText(ref formatText);
            formatArgs = new object[dividers.Count];
        }

        /// <summary>
        /// For example, "Run %10 of %1" becomes "Run {0} of {1}" with dividers [10, 1], and at
        /// counter 25 it formats as "Run 2 of 25". A % not followed by digits, %0, or a number too
        /// large for int stays as literal text.
        /// </summary>
        static List<int> ParseCountersFromText(ref string text)
        {
            //firstly escape the curlies
            text = text.Replace("{", "{{");
            text = text.Replace("}", "}}");

            StringBuilder newText = new StringBuilder();
            List<int> dividers = new List<int>();

            int startIndex = 0;
            int percentIndex = text.IndexOf('%', 0);
            // A % as the last character cannot start a counter and is left as text.
            while (percentIndex >= 0 && percentIndex < text.Length - 1)
            {
                int numIndex = percentIndex + 1;
                for (; numIndex < text.Length; ++numIndex)
                {
                    if (!char.IsDigit(text[numIndex]))
                        break;
                }
                int lenOfNumber = numIndex - percentIndex - 1;

                int divider;
                if (lenOfNumber > 0 && int.TryParse(text.Substring(percentIndex + 1, lenOfNumber), out divider) && divider != 0)
                {
                    //we found a counter
                    dividers.Add(divider);
                    if (percentIndex != startIndex)
                    {
                        newText.Append(text.Substring(startIndex, percentIndex - startIndex));
                    }
                    newText.Append('{');
                    newText.Append(dividers.Count - 1);
                    newText.Append('}');
                    startIndex = numIndex;
                    // Resumes the search after the digits just consumed.
                    percentIndex = numIndex - 1;
                }
                percentIndex = text.IndexOf('%', percentIndex + 1);
            }
            if (startIndex < text.Length)
            {
                newText.Append(text.Substring(startIndex));
            }
            text = newText.ToString();

            return dividers;
        }

        protected override void OnSample()
        {
            string newText = formatText;
            // With no counters, the counter does not advance, so the fixed text is emitted once
            // and null after that.
            if (formatArgs.Length > 0)
            {
                for (int i = 0; i < formatArgs.Length; ++i)
                    formatArgs[i] = counter / dividers[i];
                ++counter;

                newText = string.Format(formatText, formatArgs);
            }

            if (newText != prevText)
            {
                prevText = newText;
                ins.Add(newText, -1);
            }
            else
            {
                ins.Add(null, -1);
            }
        }
    }
}
