using System.Collections.Generic;
using System.Text;

namespace qualelia.HD.Common
{
    /// <summary>
    /// Sizes are UTF-16 byte counts, two bytes per char, so "abc" counts 6.
    /// </summary>
    public static class ByteSizeCalulator
    {
        /// <summary>
        /// Calculates the required size in bytes for sending string as UTF-16.
        /// </summary>
        /// <param name="text">The string</param>
        /// <returns></returns>
        public static int Calculate(string? text)
        {
            // Null counts as zero, so absent optional texts add nothing.
            if (text == null)
                return 0;
            return Encoding.Unicode.GetByteCount(text);
        }

        /// <summary>
        /// Calculates the required size in bytes for sending the array parameter as UTF-16.
        /// </summary>
        /// <param name="texts">The array.</param>
        /// <returns></returns>
        public static int Calculate(IEnumerable<string> texts)
        {
            int Count = 0;
            // A null sequence counts as zero, and null elements count zero through the string
            // overload.
            if (texts != null)
            {
                foreach (string text in texts)
                    Count += Calculate(text);
            }

            return Count;
        }

        /// <summary>
        /// Calculates the required size in bytes for sending the HdSegmentText as UTF-16.
        /// </summary>
        /// <param name="text">The hd segment text.</param>
        /// <returns></returns>
        public static int Calculate(HdSegmentText? text)
        {
            if (text == null)
                return 0;

            // Each null field contributes zero.
            return Calculate(text.Name)
                + Calculate(text.Unit)
                + Calculate(text.Comment1)
                + Calculate(text.Comment2);
        }

        /// <summary>
        /// Calculates the required size in bytes for sending an array of HdSegmentText objects as UTF-16.
        /// </summary>
        /// <param name="texts">The array.</param>
        /// <returns></returns>
        public static int Calculate(HdSegmentText[]? texts)
        {
            int Count = 0;
            if (texts != null)
            {
                foreach (var text in texts)
                    Count += Calculate(text);
            }

            return Count;
        }
    }
}
