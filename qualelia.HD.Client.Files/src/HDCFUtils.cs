/*
 * Extension methods over the file reader and channel reader types that turn their metadata into
 * values the client uses. Info fields are read through helpers that return an empty string or
 * false when a key is missing or the lookup throws, and the other methods build on them. Type
 * strings are mapped to DatChnType, the clk field becomes a blob size in ticks, and start and end
 * times are converted to UTC using the $PDA_UtcOffset field. The minscale and maxscale fields
 * become linear scale factors, and text metadata is cleaned of control characters before it is
 * packaged.
 */
using qualelia.HD.Common;
using qualelia.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

using qualelia.qualeliaFilesLiteDotNet;

// disabled nullable warnings for remaining hdClient code
#pragma warning disable CS8600, CS8601, CS8602, CS8603, CS8604

namespace qualelia.HD.Client.Files
{
    /// <summary>
    /// various extensions methods to qualelia File API types inside hdClientFilesLib
    /// </summary>
    internal static class HDCFUtils
    {
        /// <summary>
        /// These are the integer types whose raw values TryGetScaleFactors maps linearly onto the
        /// minscale..maxscale range; any other type makes it return false.
        /// </summary>
        private static readonly HashSet<DatChnType> ScaledTypes = new HashSet<DatChnType>()
        {
            DatChnType.NR_INT16, DatChnType.NR_INT32, DatChnType.INT16, DatChnType.INT32, DatChnType.R3_INT16, DatChnType.R3_INT32
        };

        /// <summary>
        /// Types that carry two scale ranges, read by TryGetDualScaleFactors.
        /// </summary>
        private static readonly HashSet<DatChnType> DualScaledTypes = new HashSet<DatChnType>()
        {
            DatChnType.NR_INT16DUALSCALE, DatChnType.INT16DUALSCALE, DatChnType.R3_INT16DUALSCALE
        };

        /// <summary>
        /// The lookup uses the default case-sensitive comparer, so "INT16" is not found. The ne_
        /// names map to the NR_ types, except ne_bool, which maps to NE_BOOL.
        /// </summary>
        private static readonly Dictionary<string, DatChnType> DatTypesByName = new Dictionary<string, DatChnType>()
        {
            { "int16", DatChnType.INT16 },
            { "int16dualscale", DatChnType.INT16DUALSCALE },
            { "int32", DatChnType.INT32 },
            { "int64", DatChnType.INT64 },
            { "real", DatChnType.REAL },
            { "double", DatChnType.DOUBLE },
            { "nr_int16", DatChnType.NR_INT16 },
            { "nr_int16dualscale", DatChnType.NR_INT16DUALSCALE },
            { "nr_int32", DatChnType.NR_INT32 },
            { "nr_int64", DatChnType.NR_INT64 },
            { "nr_real", DatChnType.NR_REAL },
            { "nr_double", DatChnType.NR_DOUBLE },
            { "text", DatChnType.TEXT },
            { "ne_bool", DatChnType.NE_BOOL },
            { "ne_int16", DatChnType.NR_INT16 },
            { "ne_int16dualscale", DatChnType.NR_INT16DUALSCALE },
            { "ne_int32", DatChnType.NR_INT32 },
            { "ne_real", DatChnType.NR_REAL },
            { "ne_double", DatChnType.NR_DOUBLE },
            { "r3_bool", DatChnType.R3_BOOL },
            { "r3_int16", DatChnType.R3_INT16 },
            { "r3_int16dualscale", DatChnType.R3_INT16DUALSCALE },
            { "r3_int32", DatChnType.R3_INT32 },
            { "r3_real", DatChnType.R3_REAL },
            { "r3_double", DatChnType.R3_DOUBLE },
        };

        #region MetaField
        public static int GetFileVersion(this QualeliaFileReader reader)
        {
            // Calls a non-public GetFileVersion method by reflection and unboxes its result as
            // int; a missing method or a different return type makes this throw.
            return (int)reader.GetType().GetMethod("GetFileVersion", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(reader, new object[] { });
        }

        /// <summary>
        /// general wrapper for try-catch
        /// </summary>
        public static string GetInfoField(this QualeliaFileReader reader, string key)
        {
            // A missing key and a failing lookup both return string.Empty, so callers cannot tell
            // them apart from a field whose value is empty.
            try
            {
                string val;
                if (reader.InfoFields.TryGetValue(key, out val))
                    return val;
            }
            catch
            {
            }
            return string.Empty;
        }
        #endregion
        public static int GetBlobSize(this QualeliaFileReader reader)
        {
            // The fallback of 10000 ticks is used when clk is missing or unparseable. Otherwise
            // clk is read as seconds, so "0.001" gives 0.001 * 10,000,000 = 10000 ticks.
            int val = 10000;
            double dTime;
            if (double.TryParse(reader.GetInfoField("clk"), NumberStyles.Float, CultureInfo.InvariantCulture, out dTime))
            {
                val = (int)Math.Round(dTime * TimeSpan.TicksPerSecond); // convert to ticks -> blob size
            }
            return val;
        }

        /// <summary>
        /// Converts time from HD.File to Utc.
        /// </summary>
        public static DateTime ToUtc(DateTime fileTime, string utcOffset)
        {
            // Utc values pass through unchanged. Local and Unspecified values are shifted either
            // by the offset field or, when that is empty or unparseable, by the machine's time
            // zone through ToUniversalTime.
            if (fileTime.Kind == DateTimeKind.Utc)      // already in UTC
                return fileTime;

            // Convert to UTC time based on local time and utc offset
            if (!String.IsNullOrEmpty(utcOffset))
            {
                // The plus sign is stripped before parsing, and the parsed offset is subtracted.
                // So "+02:00" turns a file time of 12:00 into 10:00 UTC, while "-05:00" parses as
                // negative and moves the time forward by five hours.
                utcOffset = utcOffset.Replace("+", string.Empty);
                if (TimeSpan.TryParse(@utcOffset, out var ts))
                    return new DateTime(fileTime.Ticks - ts.Ticks, DateTimeKind.Utc);
            }
            return fileTime.ToUniversalTime();
        }

        public static DateTime IncrementDateTime(DateTime iTime, string clk, string ticksInDay)
        {
            double dTime;
            if (double.TryParse(clk, NumberStyles.Float, CultureInfo.InvariantCulture, out dTime))
            {
                // clk is read as seconds and ticksInDay as a count of clock periods, so clk
                // "0.001" with ticksInDay "500" adds 10000 * 500 ticks = 0.5 s. If either parse
                // fails, the time is not advanced but is still converted with ToUniversalTime.
                long clkInTicks = (long)Math.Round(dTime * TimeSpan.TicksPerSecond);

                int days;
                if (int.TryParse(ticksInDay, NumberStyles.Integer, CultureInfo.InvariantCulture, out days))
                {
                    // Thrown instead of returning a time, so callers get an exception for a file
                    // that is still marked as not finished.
                    if (days == 1000000000) // exceptional value
                        throw new Exception("DAT file not finished (yet)");

                    iTime = new DateTime(iTime.Ticks + clkInTicks * days, iTime.Kind);
                }
            }

            return iTime.ToUniversalTime();
        }

        public static DateTime StartTimeASUtc(this QualeliaFileReader reader)
        {
            DateTime st = reader.StartTime;
            // Start and end times use the same offset field, so both are shifted by the same
            // amount when it parses.
            string utcOffset = GetInfoField(reader, "$PDA_UtcOffset");
            return ToUtc(st, utcOffset);
        }

        public static DateTime EndTimeAsUtc(this QualeliaFileReader reader)
        {
            DateTime et = reader.EndTime;
            string utcOffset = GetInfoField(reader, "$PDA_UtcOffset");
            return ToUtc(et, utcOffset);
        }


        public static bool ContainsInfoField(this QualeliaFileChannelReader reader, string key)
        {
            try
            {
                // Only the presence of the key matters, not its value; a lookup that throws counts
                // as absent.
                return reader.InfoFields.ContainsKey(key);
            }
            catch
            {
            }
            return false;
        }

        public static string GetInfoField(this QualeliaFileChannelReader reader, string key)
        {
            try
            {
                string val;
                if (reader.InfoFields.TryGetValue(key, out val))
                    return val;
            }
            catch  // swallow everything !!!!!
            {
            }
            return string.Empty;
        }

        public static bool TryGetInfoField(this QualeliaFileChannelReader reader, string key, out string val)
        {
            // val starts as null so it has a value on every false return, including when the
            // lookup throws.
            val = null;
            try
            {
                if (reader.InfoFields.TryGetValue(key, out val))
                    return true;
            }
            catch   // swallow everything !!!!!
            {
            }
            return false;
        }

        private static DatChnType ParseDatTypeString(string type)
        {
            // Null or empty gives NONE, and a non-empty string missing from the table gives
            // UNKNOWN, so an absent type can be told apart from an unrecognised one.
            if (string.IsNullOrEmpty(type))
                return DatChnType.NONE;

            DatChnType result;
            if (!DatTypesByName.TryGetValue(type, out result))
                result = DatChnType.UNKNOWN;
            return result;
        }

        public static DatChnType GetDatType(this QualeliaFileReader reader)
        {
            return ParseDatTypeString(reader.GetInfoField("typ"));
        }

        public static DatChnType GetDatType(this QualeliaFileChannelReader reader, int numHd)
        {
            // The presence of the digchannel key alone marks a digital channel. Its type then
            // follows from numHd: non-equidistant gives NE_BOOL, 0 or 1 gives BOOL, 2 gives
            // BOOL_INT16, and 3 or more gives BOOL_INT16 unless $PDA_Typ is exactly r3_bool.
            if (reader.ContainsInfoField("digchannel")) //Digital
            {
                if (reader.NonEquidistant)
                    return DatChnType.NE_BOOL;

                if (numHd <= 1)
                    return DatChnType.BOOL;
                if (numHd == 2)
                    return DatChnType.BOOL_INT16;

                // special case, only save boolean NEQ in r3_bool otherwise convert to int16
                string type = reader.GetInfoField("$PDA_Typ");
                if (type.Equals("r3_bool"))
                    return ParseDatTypeString(type);
                return DatChnType.BOOL_INT16;         // convert to int16        
            }
            // Text channels give TEXT for numHd below 3 and TEXT_PAD from 3 on; all other channels
            // map their $PDA_Typ string.
            if (reader.Text)
                return numHd < 3 ? DatChnType.TEXT : DatChnType.TEXT_PAD;
            return ParseDatTypeString(reader.GetInfoField("$PDA_Typ"));
        }
        #region Text

        static string FilterOutInvalidChars(string text)
        {
            if (text == null)
                return text;

            // The builder is created only at the first character below 0x20, copying the
            // characters before it, so a string without any is returned as the same instance. A
            // tab between A and B becomes a space.
            StringBuilder sb = null;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c < 0x20)    // illegal control char
                {
                    if (sb == null) //if it is null than first time insert
                    {
                        sb = new StringBuilder();
                        sb.Append(text, 0, i);
                    }
                    c = ' '; // replace
                }
                sb?.Append(c);
            }
            return sb != null ? sb.ToString() : text;
        }
        public static HdSegmentText GetHdSegmentText(this QualeliaFileChannelReader reader, bool isTextSignal)
        {
            string name = FilterOutInvalidChars(reader.Name);
            string comm1 = FilterOutInvalidChars(reader.Comment1);
            string comm2 = FilterOutInvalidChars(reader.Comment2);
            string unit = isTextSignal ? string.Empty : FilterOutInvalidChars(reader.Unit); // text signals CANNOT have a unit
            return new HdSegmentText(name, comm1, comm2, unit);
        }
        #endregion
        #region Visual Range & Coding
        /// <summary>
        /// Digital channels skip the lookup and return false with both values NaN.
        /// </summary>
        public static bool TryGetVisualRange(this QualeliaFileChannelReader reader, out double min, out double max)
        {
            min = double.NaN;
            max = double.NaN;

            if (!reader.Digital)                        // digital => Boolean has no visual range
            {
                string val = reader.GetInfoField("visualmin");
                // Like the scale fields, visualmin and visualmax are parsed with the invariant
                // culture. If only one of them parses, the method returns false, although min may
                // already hold a value.
                if (!string.IsNullOrEmpty(val) && double.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out min))
                {
                    val = reader.GetInfoField("visualmax");
                    if (!string.IsNullOrEmpty(val) && double.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out max))
                        return true;
                }
            }
            return false;
        }

        private static bool TryGetScales(QualeliaFileChannelReader iCh, out double minScale, out double maxScale, string post = "")
        {
            // post selects the field pair: empty reads minscale and maxscale, and "2" reads
            // minscale2 and maxscale2. Both must parse in the invariant culture, and on false
            // minScale may already hold a parsed value.
            minScale = maxScale = double.NaN;
            string val = iCh.GetInfoField("minscale" + post);
            if (!string.IsNullOrEmpty(val) && double.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out minScale))
            {
                val = iCh.GetInfoField("maxscale" + post);
                if (!string.IsNullOrEmpty(val) && double.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out maxScale))
                    return true;
            }

            return false;
        }
        /// <summary>
        /// using the metadata "minscale" and "maxscale" fields, this function calculates the scale factors
        /// for int16 and int32 data-types.
        /// </summary>
        /// <returns>
        /// scale = (max-min) / (maxScaled.int - minScaled.int);   // division always without rounding
        /// offset = Min(Meta) - (minScaled.int * scale);
        /// </returns>
        public static bool TryGetScaleFactors(this QualeliaFileChannelReader reader, DatChnType type, out double scale, out double offset)
        {
            // Every false return leaves the caller with scale 1 and offset 0, an identity mapping.
            scale = 1.0;        // correct any way
            offset = 0.0;

            if (!ScaledTypes.Contains(type))
                return false;

            if (!TryGetScales(reader, out double minScale, out double maxScale))
                return false;

            double minScaled, maxScaled;
            // The raw integer limits of the type give the other end of the mapping. For INT16 with
            // minscale -10 and maxscale 10, scale = 20 / 65535 ≈ 0.000305 and offset = -10 + 32768
            // * scale ≈ 0.000153, so raw -32768 maps to -10 and raw 32767 maps to 10.
            switch (type)
            {
                case DatChnType.NR_INT16:
                case DatChnType.INT16:
                case DatChnType.R3_INT16:
                    {
                        minScaled = (double)short.MinValue;
                        maxScaled = (double)short.MaxValue;
                        break;
                    }
                case DatChnType.NR_INT32:
                case DatChnType.INT32:
                case DatChnType.R3_INT32:
                    {
                        minScaled = (double)int.MinValue;
                        maxScaled = (double)int.MaxValue;
                        break;
                    }
                case DatChnType.NR_INT64:
                case DatChnType.INT64:
                    {
                        minScaled = (double)long.MinValue;
                        maxScaled = (double)long.MaxValue;
                        break;
                    }
                default:
                    minScaled = maxScaled = 0;
                    break;
            }
            // The default branch leaves both limits at zero, which this check turns into a false
            // return.
            if (minScaled != 0 && maxScaled != 0)
            {
                scale = (maxScale - minScale) / (maxScaled - minScaled);
                offset = minScale - (scale * minScaled);
                return true;
            }

            return false;
        }

        public static bool TryGetDualScaleFactors(this QualeliaFileChannelReader reader, DatChnType type, out double minScale0, out double maxScale0, out double minScale1, out double maxScale1)
        {
            minScale0 = minScale1 = double.NaN;
            maxScale0 = maxScale1 = double.NaN;

            // Evaluation stops at the first false. A type outside DualScaledTypes reads no fields,
            // and if the unsuffixed pair fails, the suffixed pair stays NaN.
            return DualScaledTypes.Contains(type)
                && TryGetScales(reader, out minScale0, out maxScale0)
                && TryGetScales(reader, out minScale1, out maxScale1, "2");
        }
        #endregion
    }
}
