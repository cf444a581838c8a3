/*
 * Converts between numbers and text per sample. ConvertToTextFunction formats the numeric first
 * argument, either in decimal through CustomTechnoFormat or as a digit string in base 2, 8 or 16.
 * Its width, decimals, sign mode, decimal comma and base are read once via GetFirstVal at
 * initialization. ConvertFromTextFunction parses the text first argument, optionally cut to a
 * character range, as a decimal number or as a base 2, 8 or 16 integer sign-extended from a chosen
 * bit width. Both skip reformatting or reparsing while their input is unchanged.
 */
using qualelia.Expressions.Data;
using qualelia.IoConfiguration;
using qualelia.Utility;
using System;
using System.Linq;

namespace qualelia.Expressions.Functions
{
    internal class ConvertToTextFunction : ExpressionFunction
    {
        public ConvertToTextFunction(FunctionInfo info) : base(info) { }

        double prevVal = 0d;
        string prevText = null;
        CustomTechnoFormat format;
        int numericalBase = 10;
        /// <summary>
        /// Prepended only to base 2, 8 and 16 output: a space or a plus for sign modes 0 and 1, or
        /// a C-style base marker for mode 3.
        /// </summary>
        string base_prefix = "";

        static int[] AcceptedBases = { 2, 8, 10, 16 };

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            // NaN differs from every value, so the first sample is always formatted.
            prevVal = double.NaN;

            format = new CustomTechnoFormat();

            if (arguments.Length > 1)
            {
                // Total digit count is clamped to 1..100, so a value of 0 or less gives 1.
                format.NrDigits = (int)Math.Max(1d, Math.Min(100.0, GetFirstVal(1, arguments, xBegin, false)));
            }
            else
                format.NrDigits = 1;

            // A negative decimals value n means |n| decimals with trailing zeros removed. For
            // example, -3 gives 3 decimals trimmed, and the default -6 gives up to 6.
            int ndec = -6;
            if (arguments.Length > 2)
            {
                ndec = (int)Math.Max(-20, Math.Min(100.0, GetFirstVal(2, arguments, xBegin, false)));
            }
            format.RemoveTrailingZeros = ndec < 0;
            format.NrDecimals = Math.Abs(ndec);


            bool bCStyle = false;
            if (arguments.Length > 3)
            {
                int plusSign = (int)GetFirstVal(3, arguments, xBegin, false);

                // Clamping to 0..2 maps negatives to 0. Mode 3 would clamp to 2, but it is
                // overridden to Minus below and instead selects the C-style base prefixes.
                format.PlusSign = (CustomTechnoPlusSign)Math.Max(0, Math.Min(2, plusSign));
                if (plusSign > 2) //ignore unknown values -> switch them to - which means nothing special
                    format.PlusSign = CustomTechnoPlusSign.Minus;

                if (plusSign == 0)
                    base_prefix = " ";
                else if (plusSign == 1)
                    base_prefix = "+";
                if (plusSign == 3)
                    bCStyle = true;
            }
            else
                format.PlusSign = CustomTechnoPlusSign.Minus;

            if (arguments.Length > 4)
            {
                format.UseComma = GetFirstVal(4, arguments, xBegin, false) == 1d;
            }
            else
                format.UseComma = false;

            if (arguments.Length > 5)
            {
                int val = (int)GetFirstVal(5, arguments, xBegin, false);
                if (AcceptedBases.Contains(val))
                {
                    numericalBase = val;
                    if (bCStyle)
                    {
                        if (val == 2)
                            base_prefix = "0b";
                        else if (val == 8)
                            base_prefix = "0o";
                        else if (val == 16)
                            base_prefix = "0x";
                    }
                }
                else
                    throw new ExpressionArgumentException(info.type, 5, Localizer.Format("ErrorInvalidBaseParameter", val));
            }
        }

        protected override void OnSample()
        {
            double value = args[0].CurrentDouble;
            if (value != prevVal)
            {
                prevVal = value;
                string text;
                if (numericalBase != 10)
                {
                    // Rounds half away from zero before conversion, so 2.5 becomes 3 and -2.5
                    // becomes -3. Convert.ToString writes negative values in bases 2, 8 and 16 as
                    // 64-bit two's complement.
                    text = Convert.ToString((long)Math.Round(value, 0, MidpointRounding.AwayFromZero), numericalBase).ToUpper();
                    // Too many digits keeps only the low-order ones. For example, -1 in base 16 is
                    // "FFFFFFFFFFFFFFFF", which becomes "FFFF" with 4 digits.
                    if (text.Length > format.NrDigits)
                        text = text.Substring(text.Length - format.NrDigits);
                    else if (text.Length < format.NrDigits)
                    {
                        // Too few digits are padded. Non-negative values get zeros: 255 in base 16
                        // with 4 digits gives "00FF", or "0x00FF" in C style. Negative values are
                        // padded with the base's highest digit so the two's complement pattern
                        // stays sign-extended.
                        if (value >= 0)
                            text = text.PadLeft(format.NrDigits, '0');
                        else
                        {
                            char c = ' ';
                            if (numericalBase == 2) c = '1';
                            else if (numericalBase == 8) c = '7';
                            else if (numericalBase == 16) c = 'F';
                            text = text.PadLeft(format.NrDigits, c);
                        }
                    }
                    text = base_prefix + text;
                }
                else
                    text = format.Format(value);

                // Only changed text is emitted; identical text adds null instead, as an unchanged
                // value does.
                if (text != prevText)
                {
                    ins.Add(text, -1);
                    prevText = text;
                }
                else
                    ins.Add(null, -1);
            }
            else
                ins.Add(null, -1);
        }
    }

    public class ConvertFromTextFunction : ExpressionFunction
    {
        double prevVal = 0d;
        /// <summary>
        /// prevStringX, prevBegin and prevEnd record the input last parsed, and prevVal is
        /// re-emitted while they stay the same.
        /// </summary>
        long prevStringX = -1;
        int prevBegin = 0;
        int prevEnd = -1;
        bool bUseComma = false;

        int numericalBase = 10;
        int bitsize = 32;

        static int[] AcceptedBases = { 2, 8, 10, 16 };

        /// <summary>
        /// Public static parsers assigned in the static constructor; replacing them changes parsing
        /// for every instance.
        /// </summary>
        public static Func<string, bool, double> ParseDouble;
        public static Func<string, int, int, long> ParseInt64;

        private static System.Globalization.NumberFormatInfo commaFormatInfo;

        public ConvertFromTextFunction(FunctionInfo info) : base(info) { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            prevVal = double.NaN;
            prevStringX = -1;
            prevBegin = 0;
            prevEnd = -1;
            bUseComma = false;
            if (arguments.Length > 1)
            {
                bUseComma = GetFirstVal(1, arguments, xBegin, false) == 1d;
            }

            if (bUseComma)
            {
                if (commaFormatInfo == null)//initialize statics
                {
                    // Created once on demand and shared by all instances: the invariant number
                    // format with a comma as decimal separator.
                    commaFormatInfo = (System.Globalization.NumberFormatInfo)System.Globalization.CultureInfo.InvariantCulture.NumberFormat.Clone();
                    commaFormatInfo.NumberDecimalSeparator = ",";
                }
            }

            if (arguments[0] as ITextChannelDataIterator == null)
                throw new ExpressionArgumentException(info.type, 0, Localizer.GetString("ErrorNotATextSignal"));

            if (arguments.Length > 4)
            {
                int val = (int)GetFirstVal(4, arguments, xBegin, false);
                if (AcceptedBases.Contains(val))
                    numericalBase = val;
                else
                    throw new ExpressionArgumentException(info.type, 4, Localizer.Format("ErrorInvalidBaseParameter", val));
            }

            if (arguments.Length > 5)
            {
                int val = (int)GetFirstVal(5, arguments, xBegin, false);
                // The bit width must be 1..64; it sets the bit from which parsed integers are
                // sign-extended.
                if (val > 0 && val <= 64)
                    bitsize = val;
                else
                    throw new ExpressionArgumentException(info.type, 5, Localizer.Format("ErrorInvalidBitsizeParameter", val));
            }
        }

        protected override void OnSample()
        {
            ITextChannelDataIterator ti = (ITextChannelDataIterator)args[0];
            string text = ti.CurrentString;
            // Null or empty text yields 0 and leaves prevStringX unchanged.
            if (string.IsNullOrEmpty(text))
                prevVal = 0d;
            else
            {
                bool bCalculateValue = ti.CurrentStringX != prevStringX;
                if (args.Length > 2)
                {
                    // Begin is clamped to 0, and end is an inclusive index that defaults to -1,
                    // meaning to the end. For "ABCDEF", begin 2 with end 4 gives "CDE", and begin
                    // 4 with end 2 gives an empty string.
                    int begin = Math.Max(0, (int)args[2].CurrentDouble);
                    int end = args.Length > 3 ? (int)args[3].CurrentDouble : -1;

                    // A change of the range forces a reparse even while the same string is
                    // current.
                    if (begin != prevBegin || end != prevEnd)
                    {
                        prevBegin = begin;
                        prevEnd = end;
                        bCalculateValue = true;
                    }

                    if (bCalculateValue)
                    {
                        if (begin > 0 || end >= 0)
                        {
                            if (begin >= text.Length)
                                text = "";
                            else if (end < 0 || end >= text.Length)
                                text = text.Substring(begin);
                            else if (end < begin)
                                text = "";
                            else
                                text = text.Substring(begin, end - begin + 1);
                        }
                    }
                }

                // Base 10 parses a floating-point number and ignores the bit width.
                if (bCalculateValue)
                {
                    if (numericalBase != 10)
                    {
                        this.prevVal = ParseInt64(text, numericalBase, bitsize);
                    }
                    else
                        this.prevVal = ParseDouble(text, bUseComma);
                    prevStringX = ti.CurrentStringX;
                }
            }

            ins.Add(this.prevVal);
        }

        private static double ParseDoubleFunction(string text, bool bUseComma)
        {
            double val;
            // The TryParse result is ignored; on failure it leaves 0 in val, so unparsable text
            // yields 0.
            double.TryParse(text, System.Globalization.NumberStyles.Float,
                bUseComma ? commaFormatInfo :
                                System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out val);
            return val;
        }

        private static long ParseInt64Function(string text, int numericalBase, int bits)
        {
            long val = 0L;
            try
            {
                val = Convert.ToInt64(text, numericalBase);
                // Shifting left and then arithmetically right sign-extends from the chosen width.
                // "FF" in base 16 with 8 bits is 255; moved to the top byte and back, it becomes
                // -1. With 64 bits the shift is 0 and nothing changes.
                int shift = 64 - bits;
                val = (val << shift) >> shift;
            }
            catch
            {
                //ignore
            }
            // When Convert.ToInt64 throws, val keeps its initial 0, so invalid digits or overflow
            // yield 0.
            return val;
        }

        static ConvertFromTextFunction()
        {
            ParseDouble = ParseDoubleFunction;
            ParseInt64 = ParseInt64Function;
        }
    }
}
