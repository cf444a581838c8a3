using System;
using qualelia.HD.Common;
using qualelia.qualeliaFilesLiteDotNet;

namespace qualelia.HD.Client.Files
{
    /// <summary>
    /// What DatFileWriter reads from a .dat file and its channels beyond the file reader's own
    /// members: formats, info fields, scaling, texts and UTC times.
    /// </summary>
    internal static class DatFileHelper
    {
        /// <summary>
        /// The file's default sample format; channels name their own.
        /// </summary>
        public static DatDataFormat GetFileFormat(QualeliaFileReader reader) => DatDataFormat.FileDefault;

        public static int GetFileVersion(QualeliaFileReader reader) => reader.GetFileVersion();

        public static int GetHeaderVersion(QualeliaFileReader reader)
        {
            int v;
            return int.TryParse(GetInfoField(reader, "headerversion"), out v) ? v : GetFileVersion(reader);
        }

        /// <summary>
        /// The format of the samples the channel's blob read gives: the channel's own value type.
        /// </summary>
        public static DatDataFormat GetChannelFormat(QualeliaFileChannelReader ch, int fileVersion)
        {
            switch (ch.ChannelType)
            {
                case ChannelTypeEnum.Digital:
                case ChannelTypeEnum.NE_Digital: return DatDataFormat.Bool;
                case ChannelTypeEnum.Int16:
                case ChannelTypeEnum.NE_Int16: return DatDataFormat.Int16;
                case ChannelTypeEnum.Int32:
                case ChannelTypeEnum.NE_Int32: return DatDataFormat.Int32;
                case ChannelTypeEnum.Int64: return DatDataFormat.Int64;
                case ChannelTypeEnum.Double:
                case ChannelTypeEnum.NE_Double: return DatDataFormat.Double;
                case ChannelTypeEnum.Text: return DatDataFormat.TextUtf8;
                case ChannelTypeEnum.Real:
                case ChannelTypeEnum.NE_Real: return DatDataFormat.Float;
            }
            return DatDataFormat.Undefined;
        }

        public static string GetInfoField(QualeliaFileReader reader, string key) => reader.GetInfoField(key);

        public static string GetChannelInfo(QualeliaFileChannelReader ch, string key) => ch.GetInfoField(key);

        public static bool HasChannelInfo(QualeliaFileChannelReader ch, string key) => ch.ContainsInfoField(key);

        public static bool TryGetChannelInfo(QualeliaFileChannelReader ch, string key, out string value) => ch.TryGetInfoField(key, out value);

        public static HdSegmentText GetSegmentText(QualeliaFileChannelReader ch, string name)
        {
            HdSegmentText t = ch.GetHdSegmentText(ch.Text);
            return new HdSegmentText(name, t.Comment1, t.Comment2, t.Unit);
        }

        /// <summary>
        /// Gain and offset of integer samples scaled by "minscale"/"maxscale".
        /// </summary>
        public static bool TryGetGainOffset(QualeliaFileChannelReader ch, DatDataFormat format, out double gain, out double offset)
        {
            DatChnType type = format == DatDataFormat.Int16 ? DatChnType.INT16 : format == DatDataFormat.Int32 ? DatChnType.INT32 : DatChnType.NONE;
            return ch.TryGetScaleFactors(type, out gain, out offset);
        }

        /// <summary>
        /// The two value ranges of 16-bit analog codes (even and odd codes).
        /// </summary>
        public static bool TryGetScaling(QualeliaFileChannelReader ch, DatDataFormat format, out double min, out double max, out double minNe, out double maxNe)
        {
            min = max = minNe = maxNe = double.NaN;
            if (format != DatDataFormat.Analog16 && format != DatDataFormat.Analog16Counted && format != DatDataFormat.PackedAnalog16)
                return false;
            return ch.TryGetDualScaleFactors(DatChnType.INT16DUALSCALE, out min, out max, out minNe, out maxNe);
        }

        public static bool TryGetVisibleRange(QualeliaFileChannelReader ch, out double min, out double max) => ch.TryGetVisualRange(out min, out max);

        public static DateTime GetStartTime(QualeliaFileReader reader) => reader.StartTimeASUtc();

        public static DateTime GetEndTime(QualeliaFileReader reader) => reader.EndTimeAsUtc();
    }
}
