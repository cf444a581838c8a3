/*
 * Turns a legend pattern such as "%n: %.2y1 %u" into a composite format string plus a list of
 * typed fields, then fills those fields for one channel at a time. SetFormatString parses the
 * pattern and resets the marker cache. GenerateXTexts stores the two marker positions and scales
 * and, only when they change, refreshes the X texts through markerGrid. GenerateText reads those
 * cached positions to fetch the channel's Y values and joins everything with string.Format, so it
 * has to follow GenerateXTexts for marker values to be current.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using qualelia.View.GraphMan.Utility;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    using DoubleEx = qualelia.View.Utility.DoubleEx;
    public class GraphLegendTextGenerator
    {
        /// <summary>
        /// Pattern codes in the same order as FieldType, because a code's index in this array is
        /// cast straight to the enum; both lists hold 12 entries and must stay aligned.
        /// </summary>
        private static readonly string[] customParameters;
        static GraphLegendTextGenerator()
        {
            customParameters = new string[]{ "n", "u", "c1", "c2", "x1", "x2", "dx", "y1", "y2", "dy", "s", "m" };

            StringBuilder sb = new StringBuilder();
            // Example: "%8z.3y1" gives width 8, leadingzeros "z", precision 3 and type y1. Without
            // a dot, as in "%12y1", width takes all the digits and precision stays empty.
            sb.Append("%(?<width>\\d*)(?<leadingzeros>z*)\\.?(?<precision>\\d*)(?<type>");
            for (int i = 0; i < customParameters.Length; ++i)
            {
                // The codes are joined as alternatives, giving (?<type>n|u|c1|...|m).
                if (i > 0) sb.Append('|');
                sb.Append(customParameters[i]);
            }
            sb.Append(')');
            expression = new Regex(sb.ToString());
        }
        private static readonly Regex expression;

        private enum FieldType
        {
            Name, Unit, Comment1, Comment2,
            X1, X2, DeltaX,
            Y1, Y2, DeltaY,
            Timebase,
            Module
        }

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private class LegendField
        {
            public readonly FieldType Type;
            public readonly int Precision;
            /// <summary>
            /// Only X1, X2 and DeltaX fields use this, and GenerateXTexts writes it; other types
            /// are formatted into a local array on each GenerateText call.
            /// </summary>
            public string Value;
            public readonly int Width;
            public readonly bool ReachWidthWithLeadingZeros;

            public LegendField(FieldType type, int prec, int width, bool bReachWidthWithLeadingZeros)
            {
                Type = type;
                Precision = prec;
                Value = string.Empty;
                Width = width;
                ReachWidthWithLeadingZeros = bReachWidthWithLeadingZeros;
            }
        }

        public bool IsValid
        {
            // False until a pattern has been set, and false again after SetFormatString(null).
            get { return FormatString != null; }
        }
        public string FormatString
        {
            get;
            private set;
        }

        readonly MarkerGrid markerGrid;

        public GraphLegendTextGenerator(MarkerGrid markerGrid)
        {
            this.markerGrid = markerGrid;
            FormatString = null;
            fields = new List<LegendField>();
        }

        private string unformattedString;
        readonly List<LegendField> fields;
        /// <summary>
        /// Index 0 and 1 are the two markers, and long.MinValue means a marker is not placed. The
        /// -1 reset makes the next GenerateXTexts see a change and rebuild the X texts for the new
        /// field list.
        /// </summary>
        readonly long[] cachedX = new long[2];
        readonly double[] cachedScale = new double[2];

        public void UpdateTextSignalFormat(string input)
        {
            // A null or empty pattern leaves the current one in place; only SetFormatString(null)
            // clears it.
            if (String.IsNullOrEmpty(input))
                return;

            // An unchanged pattern is skipped so the field list and the marker cache survive.
            if (input.Equals(unformattedString))
                return;
            SetFormatString(input);
        }

        public void SetFormatString(string input)
        {
            unformattedString = input;

            for (int i = 0; i < cachedX.Length; ++i)
            {
                cachedX[i] = -1;
                cachedScale[i] = -1;
            }

            fields.Clear();
            if (input == null)
            {
                FormatString = null;
                return;
            }

            StringBuilder fs = new StringBuilder();

            int stringStart = 0;
            for (Match m = expression.Match(input); m.Success; m = m.NextMatch())
            {
                string fieldType = m.Groups["type"].Value;
                // Safe only because the regex matches nothing but codes from customParameters, so
                // IndexOf never returns -1 here.
                FieldType type = (FieldType) Array.IndexOf(customParameters, fieldType);
                int prec;
                Group precGroup = m.Groups["precision"];
                // -1 means no explicit precision, which later selects the channel's or
                // markerGrid's own formatting instead of a fixed "f" format.
                if (precGroup.Value.Length <= 0 || !Int32.TryParse(precGroup.Value, out prec))
                    prec = -1;

                Group widthGroup = m.Groups["width"];
                int width;
                if (widthGroup.Value.Length <= 0 || !Int32.TryParse(widthGroup.Value, out width))
                    width = 0;

                bool bReachWidthWithLeadingZeros = false;
                // Only a single "z" sets zero padding; "zz" is still consumed by the match but
                // leaves the flag false.
                if (m.Groups["leadingzeros"].Value == "z")
                    bReachWidthWithLeadingZeros = true;

                int field = fields.Count;
                fields.Add(new LegendField(type, prec, width, bReachWidthWithLeadingZeros));

                // Literal braces are doubled so string.Format prints them instead of reading them
                // as placeholders, e.g. "{%n}" becomes "{{{0}}}".
                if (stringStart < m.Index)
                    fs.Append(input.Substring(stringStart, m.Index - stringStart).Replace("{", "{{").Replace("}", "}}"));
                // The placeholder number equals the field's index in fields, which is what lines
                // fieldTexts up with FormatString in GenerateText.
                fs.Append("{" + field + "}");
                stringStart = m.Index + m.Length;
            }

            if (stringStart < input.Length) // add tail.
                fs.Append(input.Substring(stringStart, input.Length - stringStart).Replace("{", "{{").Replace("}", "}}"));

            FormatString = fs.ToString();
        }

        public void GenerateXTexts(long[] x, double[] scale, bool bRealTime)
        {
            Debug.Assert(x.Length == 2 && scale.Length == 2);

            // X texts are rebuilt only when a position or scale differs from the cached pair, so
            // repeated calls with the same markers cost nothing.
            bool needUpdate = false;
            for (int i = 0; i < x.Length; ++i)
            {
                if (cachedX[i] != x[i])
                {
                    cachedX[i] = x[i];
                    needUpdate = true;
                }
                if (cachedScale[i] != scale[i])
                {
                    cachedScale[i] = scale[i];
                    needUpdate = true;
                }
            }

            if (!needUpdate)
                return;

            foreach (LegendField field in fields)
            {
                switch (field.Type)
                {
                    case FieldType.X1:
                        // long.MinValue stands for an unplaced marker and is shown as "-".
                        field.Value = x[0] == long.MinValue ? "-" : markerGrid.FormatXValue(x[0], scale[0], false, field.Precision);
                        break;

                    case FieldType.X2:
                        // In real time the second marker is always shown as "-".
                        field.Value = bRealTime || x[1] == long.MinValue ? "-" : markerGrid.FormatXValue(x[1], scale[1], false, field.Precision);
                        break;

                    case FieldType.DeltaX:
                        // In real time, delta-X shows the axis range from markerGrid instead of
                        // the marker difference.
                        if (bRealTime)
                            field.Value = markerGrid.FormatXAxisRange(field.Precision);
                        else if (x[0] == long.MinValue || x[1] == long.MinValue)
                            field.Value = "-";
                        else
                            field.Value = markerGrid.FormatDeltaXValue(x[0], scale[0], x[1], scale[1], field.Precision);
                        break;
                }
            }
        }

        public string GenerateText(ChannelRef channel, bool bRealTime)
        {
            // Without a parsed pattern there are no fields to fill.
            if (FormatString == null)
                return string.Empty;

            // NaN and null mean "not fetched yet", so one call reads each marker's value once even
            // when the pattern holds y1, y2 and dy. A NaN result is fetched again by the next
            // field that needs it.
            double y1 = Double.NaN, y2 = Double.NaN;
            string text1 = null, text2 = null;
            string[] fieldTexts = new string[fields.Count];
            for (int i = 0; i < fields.Count; ++i)
            {
                LegendField field = fields[i];
                FieldType type = field.Type;
                switch (type)
                {
                    case FieldType.Name:
                        // Channel text fields are used as they are; width and zero padding are not
                        // applied to them.
                        fieldTexts[i] = channel.Name;
                        break;

                    case FieldType.Unit:
                        fieldTexts[i] = channel.Unit;
                        break;

                    case FieldType.Comment1:
                        fieldTexts[i] = channel.Comment1;
                        break;

                    case FieldType.Comment2:
                        fieldTexts[i] = channel.Comment2;
                        break;

                    case FieldType.Module:
                        fieldTexts[i] = channel.ModuleName;
                        break;

                    case FieldType.X1:
                    case FieldType.X2:
                    case FieldType.DeltaX:
                        // The X texts were formatted in GenerateXTexts; only the padding is
                        // applied here.
                        fieldTexts[i] = ExtendToReachWidth(field, field.Value);
                        break;

                    case FieldType.Y1:
                       // The position comes from the last GenerateXTexts call, not from a
                       // parameter, and !bRealTime is passed as the third argument to the channel
                       // lookups.
                       if (cachedX[0] != long.MinValue)
                       {
                            if (channel.IsText)
                            {
                                if (text1 == null)
                                    text1 = channel.GetText(cachedX[0],cachedScale[0],!bRealTime);
                                fieldTexts[i] = text1 ?? "-";
                            }
                            else
                            { 
                                if (Double.IsNaN(y1))
                                    y1 = channel.GetDouble(cachedX[0], cachedScale[0], !bRealTime);
                                // NaN or infinite values show as "-". Otherwise an explicit
                                // precision gives fixed digits, e.g. precision 2 turns 3.14159
                                // into "3.14", and with no precision the channel formats the
                                // value.
                                if (DoubleEx.IsNaNOrInfinity(y1))
                                    fieldTexts[i] = "-";
                                else if (field.Precision >= 0) 
                                    fieldTexts[i] = y1.ToString("f" + field.Precision);
                                else 
                                    fieldTexts[i] = channel.FormatValue(y1, false);
                            }
                       }
                        else
                            fieldTexts[i] = "-";
                        // Example: "%8.2y1" pads "3.14" to "    3.14".
                        fieldTexts[i] = ExtendToReachWidth(field, fieldTexts[i]);
                        break;

                    case FieldType.Y2:
                        if (cachedX[1] != long.MinValue)
                        {
                            if (channel.IsText)
                            {
                                if (text2 == null)
                                    text2 = channel.GetText(cachedX[1], cachedScale[1], !bRealTime);
                                fieldTexts[i] = text2 ?? "-";
                            }
                            else
                            {
                                if (Double.IsNaN(y2))
                                    y2 = channel.GetDouble(cachedX[1], cachedScale[1], !bRealTime);
                                if (DoubleEx.IsNaNOrInfinity(y2))
                                    fieldTexts[i] = "-";
                                else if (field.Precision >= 0) 
                                    fieldTexts[i] = y2.ToString("f" + field.Precision);
                                else 
                                    fieldTexts[i] = channel.FormatValue(y2, false);
                            }
                        }
                       else
                            fieldTexts[i] = "-";
                        fieldTexts[i] = ExtendToReachWidth(field, fieldTexts[i]);
                        break;

                    case FieldType.DeltaY:
                        if (cachedX[0] != long.MinValue && cachedX[1] != long.MinValue)
                        {
                            if (channel.IsText)
                            {
                                // A text channel has no numeric difference, so delta-Y is always
                                // "-".
                                fieldTexts[i] = "-";
                            }
                            else
                            {
                                if (Double.IsNaN(y1))
                                    y1 = channel.GetDouble(cachedX[0], cachedScale[0], !bRealTime);
                                if (Double.IsNaN(y2))
                                    y2 = channel.GetDouble(cachedX[1], cachedScale[1], !bRealTime);
                                // Example: y1 = 2.5, y2 = 4.0 and precision 1 give "1.5". A NaN on
                                // either side makes d NaN, which is shown as "-".
                                double d = y2 - y1;
                                if (DoubleEx.IsNaNOrInfinity(d))
                                    fieldTexts[i] = "-";
                                else if (field.Precision >= 0)
                                    fieldTexts[i] = d.ToString("f" + field.Precision);
                                else
                                    fieldTexts[i] = channel.FormatValue(d, false);
                            }
                        }
                        else
                            fieldTexts[i] = "-";
                        fieldTexts[i] = ExtendToReachWidth(field, fieldTexts[i]);
                        break;

                    case FieldType.Timebase:
                        // Example: a Timebase of 5000000 gives 0.5, shown as "0.50 s" with
                        // precision 2. A negative result is shown as "-".
                        double timebaseSeconds = channel.Timebase / 1.0e7;
                        if (timebaseSeconds < 0)
                            fieldTexts[i] = "-";
                        else if (field.Precision >= 0) 
                            fieldTexts[i] = timebaseSeconds.ToString("f" + field.Precision) + " s";
                        else
                            fieldTexts[i] = TextFormatter.AutoFormat(timebaseSeconds) + " s";
                        fieldTexts[i] = ExtendToReachWidth(field, fieldTexts[i]);
                        break;
                }
            }

            // string.Format writes null entries, such as a channel with no comment, as empty text.
            return string.Format(FormatString, fieldTexts);
        }

        private static string ExtendToReachWidth(LegendField f, string v)
        {
            return ExtendToReachWidth(f.Width, f.ReachWidthWithLeadingZeros, v);
        }

        public static string ExtendToReachWidth(int width, bool bReachWidthWithLeadingZeros, string v)
        {
            // broken value "-", or undefined width.
            if (width == 0)
                return v;
            // The "-" placeholder is never padded, so missing values keep the same look in every
            // column.
            if (v == "-")
                return v;

            // extension
            int extendCount = Math.Max(width - v.Length, 0);
            // Values already at or beyond width are returned whole, never truncated.
            if (extendCount == 0)
                return v;

            string fillString = new string(bReachWidthWithLeadingZeros ? '0' : ' ', extendCount);
            string extendedText;
            // Zeros go after a leading minus sign, so width 6 turns "-1.5" into "-001.5", while
            // space padding gives "  -1.5".
            if (v.StartsWith("-") & bReachWidthWithLeadingZeros)
                extendedText = v.Insert(1, fillString);
            else
                extendedText = fillString + v;
            return extendedText;
        }
    }
}
