/*
 * Three variants of segment reactivation info, named for the Time, Length and Event store types.
 * Each adds its own fields to the base record and round-trips through a single CSV line.
 * GetCsvHeader and ToCsv emit fields in one order, joined by the base DefaultSeparator.
 * FromCsvLine maps columns by header name rather than position, so reordered columns still read
 * back. Parsing returns null instead of throwing when the header and line column counts differ or
 * when any value fails to parse.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    public class TimeSegmentReactivationInfo : SegmentReactivationInfo
    {
        /// <summary>
        /// profileId starts at -1, so a CSV line without a profileId column leaves it at -1 rather
        /// than 0.
        /// </summary>
        public TimeSegmentReactivationInfo()
        {
            profileId = -1;
        }

        [DataMember]
        private long t_write;
        [DataMember]
        private int set_id;
        [DataMember]
        private int tbRaw;
        [DataMember]
        private Int32 profileId;
        [DataMember]
        private byte level;

        public byte Level { get { return level; } }
        public int Set_id { get { return set_id; } }
        public int TbRaw { get { return tbRaw; } }
        public Int32 ProfileId { get { return profileId; } }
        public long T_write { get { return t_write; } }

        public static string GetCsvHeader()
        {
            // Column order must match the value order in ToCsv, because FromCsvLine pairs each
            // value with the header name at the same position.
            string[] toStrings = new string[] { "t_unknown", "reactivated", "segment_id", "level", "set_id", "tbRaw", "profileId", "t_from", "t_to", "t_write", "temp" };
            return String.Join(DefaultSeparator.ToString(), toStrings);
        }

        /// <summary>
        /// Splits the header and the line on the same separator and assigns each value to the field
        /// named by its header column. Unknown column names are skipped, and fields with no column
        /// keep their constructor values. A parse failure, such as "yes" in a Boolean column, is
        /// caught and yields null.
        /// </summary>
        public static TimeSegmentReactivationInfo FromCsvLine(char separator, string header, string line)
        {
            try
            {
                TimeSegmentReactivationInfo returnValue = new TimeSegmentReactivationInfo();
                string[] headerSplit = header.Split(separator);
                string[] lineSplit = line.Split(separator);

                // A 9-column header with a 10-column line is read with a fixed 10-name layout that
                // includes t_write and omits reactivated, so the line's columns map by that order.
                // The replacement names are comma-joined, so this relies on the separator being a
                // comma.
                if (headerSplit.Length == 9 && lineSplit.Length == 10) //older segments miss new variable T_write, so we patch it for reading
                    headerSplit = "t_unknown,segment_id,level,set_id,tbRaw,profileId,t_from,t_to,t_write,temp".Split(separator);

                // Columns can only be paired by position when the counts are equal, so the whole
                // line is rejected otherwise.
                if (headerSplit.Length != lineSplit.Length)
                    return null;

                for (int i = 0; i < headerSplit.Length; ++i)
                {
                    // Trimming lets padded values still parse; for example, " 42 " under
                    // segment_id gives 42.
                    string name = headerSplit[i].Trim();
                    string value = lineSplit[i].Trim();

                    // Names are compared exactly and case-sensitively, so a column headed "Level"
                    // would be ignored and level would stay 0.
                    if (name.Equals("t_unknown"))
                        returnValue.t_unknown = long.Parse(value);
                    else if (name.Equals("reactivated"))
                        returnValue.Reactivated = Boolean.Parse(value);
                    else if (name.Equals("segment_id"))
                        returnValue.segment_id = Int32.Parse(value);
                    else if (name.Equals("level"))
                        returnValue.level = Byte.Parse(value);
                    else if (name.Equals("set_id"))
                        returnValue.set_id = Int32.Parse(value);
                    else if (name.Equals("tbRaw"))
                        returnValue.tbRaw = Int32.Parse(value);
                    else if (name.Equals("profileId"))
                        returnValue.profileId = Int32.Parse(value);
                    else if (name.Equals("t_from"))
                        returnValue.t_from = long.Parse(value);
                    else if (name.Equals("t_to"))
                        returnValue.t_to = long.Parse(value);
                    else if (name.Equals("t_write"))
                        returnValue.t_write = long.Parse(value);
                    else if (name.Equals("temp"))
                        returnValue.temp = Boolean.Parse(value);
                }

                return returnValue;
            }
            catch
            {
                return null;
            }
        }

        public override string ToCsv()
        {
            // Values use each type's default ToString, so Booleans come out as True or False,
            // which Boolean.Parse in FromCsvLine reads back.
            object[] values = new object[] { t_unknown, Reactivated, segment_id, level, set_id, tbRaw, profileId, t_from, t_to, t_write, temp };
            return String.Join(DefaultSeparator.ToString(), values.Select(x => x.ToString()));
        }
    }

    [DataContract]
    public class LengthSegmentReactivationInfo : SegmentReactivationInfo
    {
        [DataMember]
        private int set_id;
        [DataMember]
        private int lb;
        [DataMember]
        private long l_from;
        [DataMember]
        private long l_to; 

        public int Set_id { get { return set_id; } }
        public int Lb { get { return lb; } }
        public long L_from { get { return l_from; } }
        public long L_to { get { return l_to; } }

        public static string GetCsvHeader()
        {
            string[] toStrings = new string[] { "t_unknown", "reactivated", "segment_id", "set_id", "lb,t_from", "t_to", "l_from", "l_to", "temp" };
            return String.Join(DefaultSeparator.ToString(), toStrings);
        }

        /// <summary>
        /// Uses the same name-driven mapping as the time variant but has no fallback for older
        /// layouts: any column-count mismatch gives null. Fields named by no column, such as lb
        /// when it is absent, stay 0.
        /// </summary>
        public static LengthSegmentReactivationInfo FromCsvLine(char separator, string header, string line)
        {
            try
            {
            LengthSegmentReactivationInfo returnValue = new LengthSegmentReactivationInfo();
            var headerSplit = header.Split(separator);
            var lineSplit = line.Split(separator);

            if (headerSplit.Length != lineSplit.Length)
                return null;

            for (int i = 0; i < headerSplit.Length; ++i)
            {
                string name = headerSplit[i].Trim();
                string value = lineSplit[i].Trim();

                if (name.Equals("t_unknown"))
                    returnValue.t_unknown = long.Parse(value);
                else if (name.Equals("reactivated"))
                    returnValue.Reactivated = Boolean.Parse(value);
                else if (name.Equals("segment_id"))
                    returnValue.segment_id = Int32.Parse(value);
                else if (name.Equals("set_id"))
                    returnValue.set_id = Int32.Parse(value);
                else if (name.Equals("lb"))
                    returnValue.lb = Int32.Parse(value);
                else if (name.Equals("t_from"))
                    returnValue.t_from = long.Parse(value);
                else if (name.Equals("t_to"))
                    returnValue.t_to = long.Parse(value);
                else if (name.Equals("l_from"))
                    returnValue.l_from = long.Parse(value);
                else if (name.Equals("l_to"))
                    returnValue.l_to = long.Parse(value);
                else if (name.Equals("temp"))
                    returnValue.temp = Boolean.Parse(value);
            }
            return returnValue;
        }
        catch
        {
            return null;
        }
    }

        public override string ToCsv()
    {
        // The value order must stay aligned with GetCsvHeader for lines written here to map back
        // by name.
        object[] values = new object[] { t_unknown, Reactivated, segment_id, set_id, lb, t_from, t_to, l_from, l_to, temp };
        return String.Join(DefaultSeparator.ToString(), values.Select(x => x.ToString()));
    }
    }


    /// <summary>
    /// Adds only note_key, which has no public accessor here and travels through data contract
    /// serialization and CSV.
    /// </summary>
    [DataContract]
    public class EventSegmentReactivationInfo : SegmentReactivationInfo
    {
        [DataMember]
        private int note_key;

        public static string GetCsvHeader()
        {
            string[] toStrings = new string[] { "t_unknown", "reactivated", "segment_id", "t_from", "t_to", "temp", "note_key" };
            return String.Join(DefaultSeparator.ToString(), toStrings);
        }

        /// <summary>
        /// Same by-name mapping as the other variants. It rejects the line with null on a count
        /// mismatch or on any unparsable value.
        /// </summary>
        public static EventSegmentReactivationInfo FromCsvLine(char separator, string header, string line)
        {
            try
            {
                EventSegmentReactivationInfo returnValue = new EventSegmentReactivationInfo();
                var headerSplit = header.Split(separator);
                var lineSplit = line.Split(separator);

                if (headerSplit.Length != lineSplit.Length)
                    return null;

                for (int i = 0; i < headerSplit.Length; ++i)
                {
                    string name = headerSplit[i].Trim();
                    string value = lineSplit[i].Trim();

                    if (name.Equals("t_unknown"))
                        returnValue.t_unknown = long.Parse(value);
                    else if (name.Equals("reactivated"))
                        returnValue.Reactivated = Boolean.Parse(value);
                    else if (name.Equals("segment_id"))
                        returnValue.segment_id = Int32.Parse(value);
                    else if (name.Equals("t_from"))
                        returnValue.t_from = long.Parse(value);
                    else if (name.Equals("t_to"))
                        returnValue.t_to = long.Parse(value);
                    else if (name.Equals("temp"))
                        returnValue.temp = Boolean.Parse(value);
                    else if (name.Equals("note_key"))
                        returnValue.note_key = Int32.Parse(value);
                }
                return returnValue;
            }
            catch
            {
                return null;
            }
        }

        public override string ToCsv()
        {
            object[] values = new object[] { t_unknown, Reactivated, segment_id, t_from, t_to, temp, note_key };
            return String.Join(DefaultSeparator.ToString(), values.Select(x => x.ToString()));
        }
    }
}
