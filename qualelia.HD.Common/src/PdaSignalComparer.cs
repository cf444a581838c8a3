/*
 * Orders PDA signals for sorting by the numbers parsed from ids shaped like "[module:signal.sub]",
 * falling back to plain string order when an id does not parse. The reader-signal comparer stores
 * the parsed numbers on the signal itself, so later comparisons skip parsing. It sorts events
 * first, then by module, mapped type, signal and sub-signal. The segment-file comparer parses on
 * every call and sorts by mapped type before module, ignoring the sub-signal. LogicalType supplies
 * the index-backed type values, split into time and length families, that both comparers group by.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    /// <summary>
    /// compares pda signals by signalid where possible
    /// (uses interpretation as splitting needed)
    /// </summary>
    public class PdaSignalComparer : IComparer<HdReaderSignal>, IComparer<HdSegmentFileInfo.SignalInfo>
    {
        /// <summary>
        /// Folds the text and bit-decimal types onto analog and digital of the same family, so
        /// TimeText (2) sorts as 0, TimeBitDec (3) as 1, LengthText (7) as 5 and LengthBitDec (8)
        /// as 6.
        /// </summary>
        private static int MapLogicalType(LogicalType type)
        {
            if (type == LogicalType.TimeText) return (int)LogicalType.TimeAnalog;
            if (type == LogicalType.TimeBitDec) return (int)LogicalType.TimeDigital;
            if (type == LogicalType.LengthText) return (int)LogicalType.LengthAnalog;
            if (type == LogicalType.LengthBitDec) return (int)LogicalType.LengthDigital;
            return (int)type;
        }

        /// <summary>
        /// extracts module number, signal number and sub signal number from the id
        /// </summary>
        public static bool SetIdNrs(HdReaderSignal s)
        {
            // The -1 check means a signal is parsed only once, and the parsed numbers stay on it.
            if (s.IdModuleNr == -1 || s.IdSignalNr == -1 || s.IdSubSignalNr == -1)
            {
                try /* since string parsing is in use, this procedure should be catchall strong */
                {
                    if (s.Id.Contains(":") || s.Id.Contains("."))
                    {
                        // For example "[3:12.1]" splits into "[3", "12", "1]", and trimming gives
                        // 3, 12 and 1. "[3:12]" gives 3, 12 and 0. An id with neither separator
                        // leaves the numbers at -1.
                        string[] temp = s.Id.Split(new[] { ':', '.' });
                        temp[0] = temp[0].TrimStart('[');
                        temp[temp.Length - 1] = temp[temp.Length - 1].TrimEnd(']');

                        s.IdModuleNr = int.Parse(temp[0]);
                        s.IdSignalNr = temp.Length > 1 ? int.Parse(temp[1]) : 0;
                        s.IdSubSignalNr = temp.Length > 2 ? int.Parse(temp[2]) : 0; // see HdSegmentFileInfo.SignalInfo.SortIndex
                    }
                }
                catch
                {
                    // A non-numeric part or a null Id resets all three numbers, so a half-parsed
                    // id never counts as valid.
                    s.IdModuleNr = s.IdSignalNr = s.IdSubSignalNr = -1;
                }
            }

            return !(s.IdModuleNr == -1 || s.IdSignalNr == -1 || s.IdSubSignalNr == -1);
        }

        public int Compare(HdReaderSignal x, HdReaderSignal y)
        {
            // A single event sorts before any non-event. Two events are ordered by text name,
            // where a null name sorts first.
            if (x.Type == LogicalType.Event || y.Type == LogicalType.Event)
            {
                if ((x.Type == LogicalType.Event) != (y.Type == LogicalType.Event))
                {
                    return x.Type == LogicalType.Event ? -1 : 1;
                }
                return string.Compare(x.Text?.Name, y.Text?.Name);
            }

            // The && skips parsing y when x fails. Either failure falls through to comparing the
            // raw ids as strings.
            if (SetIdNrs(x) && SetIdNrs(y))
            {
                if (x.IdModuleNr != y.IdModuleNr)
                {
                    return x.IdModuleNr.CompareTo(y.IdModuleNr);
                }

                // Type is compared only within the same module, so a text signal sits among the
                // analog signals of its module.
                int tx = MapLogicalType(x.Type);
                int ty = MapLogicalType(y.Type);
                if (tx != ty)
                {
                    return tx.CompareTo(ty);
                }

                if (x.IdSignalNr != y.IdSignalNr)
                {
                    return x.IdSignalNr.CompareTo(y.IdSignalNr);
                }

                return x.IdSubSignalNr.CompareTo(y.IdSubSignalNr);
            }

            return x.Id.CompareTo(y.Id);
        }

        public int Compare(HdSegmentFileInfo.SignalInfo x, HdSegmentFileInfo.SignalInfo y)
        {
            // Here type outranks module, unlike the reader comparer. An event (4) sorts after all
            // time digital signals (mapped 1) and before the length types.
            int tx = MapLogicalType(x.Type);
            int ty = MapLogicalType(y.Type);
            if (tx != ty)
            {
                return tx.CompareTo(ty);
            }

            if (x.Type == LogicalType.Event)
            {
                return string.Compare(x.Text?.Name, y.Text?.Name);
            }

            // "[2:7.3]" yields module 2 and signal 7, and the sub-signal 3 is never read. An id
            // without a separator throws on index 1 and falls back to string order.
            try
            {
                string[] tx2 = x.SignalId.Split(new[] { ':', '.' });
                string[] ty2 = y.SignalId.Split(new[] { ':', '.' });
                tx2[0] = tx2[0].TrimStart('[');
                // This trim matters only for "[2:7]", where the second part is "7]".
                tx2[1] = tx2[1].TrimEnd(']');
                ty2[0] = ty2[0].TrimStart('[');
                ty2[1] = ty2[1].TrimEnd(']');
                int idmx = int.Parse(tx2[0]);
                int idmy = int.Parse(ty2[0]);
                if (idmx == idmy)
                {
                    idmx = int.Parse(tx2[1]);
                    idmy = int.Parse(ty2[1]);
                }
                return idmx.CompareTo(idmy);
            }
            catch { }
            // This is also the order whenever either id holds a non-numeric part.
            return x.SignalId.CompareTo(y.SignalId);
        }

    }

    /// <summary>
    /// type class for cytaRio signals
    /// </summary>
    [DataContract]
    public class LogicalType : Enumeration
    {
        public override string ToString()
        {
            // Time and length variants share one resource text. Event (4), DynEvent (11) and
            // TimePeriod (12) return "?".
            switch (index)
            {
                case 0: return qualelia.HD.Common.Properties.Resources.LogicalTypeAnalog;
                case 1: return qualelia.HD.Common.Properties.Resources.LogicalTypeDigital;
                case 2: return qualelia.HD.Common.Properties.Resources.LogicalTypeText;
                case 3: return qualelia.HD.Common.Properties.Resources.LogicalTypeBitDec;

                case 5: return qualelia.HD.Common.Properties.Resources.LogicalTypeAnalog;
                case 6: return qualelia.HD.Common.Properties.Resources.LogicalTypeDigital;
                case 7: return qualelia.HD.Common.Properties.Resources.LogicalTypeText;
                case 8: return qualelia.HD.Common.Properties.Resources.LogicalTypeBitDec;

                case 9: return qualelia.HD.Common.Properties.Resources.LogicalTypeCam;
                case 10: return qualelia.HD.Common.Properties.Resources.LogicalTypeCam;

                default: return "?";
            }
        }

        private LogicalType(int index)
        {
            this.index = index;
        }

        public static explicit operator LogicalType(int index)
        {
            return new LogicalType(index);
        }

        public bool IsCompatible(LogicalType other)
        {
            if (other == null)
                return false;
            // Digital and bit-decimal match each other only within the same time or length family.
            // Every other type must have the same index.
            if (index == 1 || index == 3)
                return (other.index == 1 || other.index == 3);
            else if (index == 6 || index == 8)
                return (other.index == 6 || other.index == 8);
            return (index == other.index);
        }

        /// <summary>
        /// Counts bit-decimal as digital in both families.
        /// </summary>
        public bool IsDigital()
        {
            return (index == 1 || index == 3 || index == 6 || index == 8);
        }

        /// <summary>
        /// The index values are the ones MapLogicalType, ToString, IsCompatible and IsDigital test
        /// for, so they must not be renumbered.
        /// </summary>
        public static LogicalType TimeAnalog = new LogicalType(0);
        public static LogicalType TimeDigital = new LogicalType(1);
        public static LogicalType TimeText = new LogicalType(2);
        public static LogicalType TimeBitDec = new LogicalType(3);
        public static LogicalType Event = new LogicalType(4);
        public static LogicalType LengthAnalog = new LogicalType(5);
        public static LogicalType LengthDigital = new LogicalType(6);
        public static LogicalType LengthText = new LogicalType(7);
        public static LogicalType LengthBitDec = new LogicalType(8);
        public static LogicalType TimeCamera = new LogicalType(9);
        public static LogicalType LengthCamera = new LogicalType(10);
        public static LogicalType DynEvent = new LogicalType(11);
        public static LogicalType TimePeriod = new LogicalType(12);
    }
}
