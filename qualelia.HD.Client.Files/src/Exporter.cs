/*
 * Holds the per-channel state used while exporting signal data read through a
 * QualeliaFileChannelReader. Signal pairs a data Blob with the UncompressedSignal that owns it,
 * and TimedSignal and NonTimedSignal add an EquiTime or NequiTime time base. UncompressedSignal
 * keeps the channel's reader, writer column, time bounds, info-field state and fill state, and
 * orders channels by the start time of their last segment.
 */
using System;
using System.IO;
using qualelia.HD.Core;
using qualelia.HD.Common;
using qualelia.qualeliaFilesLiteDotNet;
using System.Windows.Forms;

namespace qualelia.HD.Client.Files
{
    abstract class Signal
    {
        public Blob m_blob;
        public UncompressedSignal m_parent;
        protected Signal(UncompressedSignal parent, Blob blob)
        {
            m_blob = blob;
            this.m_parent = parent;
        }
    }


    class TimedSignal : Signal
    {
        public EquiTime m_time;
        public TimedSignal(UncompressedSignal parent, EquiTime time, Blob blob)
            : base(parent, blob)
        {
            m_time = time;
        }
    }

    class NonTimedSignal : Signal
    {
        public NequiTime m_time;
        public NonTimedSignal(UncompressedSignal parent, long time, Blob blob)
            : base(parent, blob)
        {
            // The long overload wraps the raw time in a new NequiTime, while the other overload
            // stores the NequiTime it is given.
            m_time = new NequiTime(time);
        }
        public NonTimedSignal(UncompressedSignal parent, NequiTime time, Blob blob)
            : base(parent, blob)
        {
            m_time = time;
        }
    }

    class UncompressedSignal : IComparable<UncompressedSignal>
    {
        public ushort m_width;
        public UncompressedSignalState m_state;
        public BaseWriterSignal m_columnSignal;
        public TimePoint m_timePoint;
        public DatFileInfoField m_infoField;
        public InfoValueState m_infoState;
        public QualeliaFileChannelReader m_signalReader;
        public TimeComputer m_timeComputer;

        /// <summary>
        /// Only the reader is set here, so Type and CompareTo throw until m_columnSignal and
        /// m_timeComputer are assigned.
        /// </summary>
        public UncompressedSignal(QualeliaFileChannelReader signalReader)
        {
            m_columnSignal = null;
            m_timePoint = null;
            m_infoState = null;
            // Width starts at UInt16.MaxValue and the state starts as unfilled.
            m_width = UInt16.MaxValue;
            m_state = UncompressedSignalState.unfilled;
            m_timeComputer = null;
            this.m_signalReader = signalReader;
        }

        /// <summary>
        /// Returns false for unfilled and for any state not listed here.
        /// </summary>
        public bool UsableState()
        { return m_state == UncompressedSignalState.filled_sorted ||
            m_state == UncompressedSignalState.first ||
            m_state == UncompressedSignalState.last ||
            m_state == UncompressedSignalState.empty; }
       
        public XBaseType Type //1 = float, 0 = time
        {
            // A time X axis gives XT_Time, and any other X axis gives XT_Float.
            get { return m_columnSignal.TypeData.X.IsTime() ? XBaseType.XT_Time : XBaseType.XT_Float; }
        }

        public int CompareTo(UncompressedSignal other)
        {
            // Sorting channels with this puts the channel whose last segment starts earliest
            // first, and equal start times compare as 0.
            return m_timeComputer.LastSegStartTime.CompareTo(other.m_timeComputer.LastSegStartTime);
            //0 = equal, 1 = greater, -1 = less
        }

        internal class TimePoint
        {
            public double m_minTime;
            public double m_maxTime;
            public double m_startTime;
            public double m_endTime;
            /// <summary>
            /// The four times are stored as given, and no order between them is checked.
            /// </summary>
            public TimePoint(double minTime, double maxTime, double startTime, double endTime)
            {
                m_minTime = minTime;
                m_maxTime = maxTime;
                m_startTime = startTime;
                m_endTime = endTime;
            }
        }

        internal class InfoValueState
        {
            public long m_startTime;
            public NequiTime m_time;
            public RLEncoder<RunString, string> m_encoder;
            public InfoValueState(long startTime)
            {
                m_startTime = startTime;
                m_time = new NequiTime(startTime);
                m_encoder = RLEncoder<RunString, string>.Create(RLEncoderOptions.Strings);
            }
        }
    }

}
