using System;
using qualelia.HD.Common;
using qualelia.HD.Core;
using qualelia.qualeliaFilesLiteDotNet;

namespace qualelia.HD.Client.Files
{
    /// <summary>
    /// A .dat channel (or an info field written as a text channel) on its way into an HD signal.
    /// Items order by the time of their next unread sample, then by Index.
    /// </summary>
    internal class ChannelItem : IComparable<ChannelItem>
    {
        public readonly QualeliaFileChannelReader Channel;
        public ChannelDataReader Reader;
        public BaseWriterSignal Signal;
        public DatDataFormat Format;
        public ushort Index;
        public DatFileInfoField InfoField;
        public ScalingRange Scaling;
        public TextBuffer Text;

        public ChannelItem(QualeliaFileChannelReader channel)
        {
            Channel = channel;
            Format = DatDataFormat.Undefined;
        }

        public string GetName() => Channel != null ? Channel.Name : InfoField?.ChannelName;

        public int CompareTo(ChannelItem other)
        {
            long a = Reader == null ? 0 : Reader.NextTime, b = other.Reader == null ? 0 : other.Reader.NextTime;
            int c = a.CompareTo(b);
            return c != 0 ? c : Index.CompareTo(other.Index);
        }

        /// <summary>
        /// Value ranges of 16-bit analog codes: even codes map onto [Min, Max], odd ones onto
        /// [OddMin, OddMax].
        /// </summary>
        public class ScalingRange
        {
            public double Min, Max, OddMin, OddMax;

            public ScalingRange(double min, double max, double oddMin, double oddMax)
            {
                Min = min;
                Max = max;
                OddMin = oddMin;
                OddMax = oddMax;
            }
        }

        /// <summary>
        /// Text samples collected for one block: the first at the start time.
        /// </summary>
        public class TextBuffer
        {
            public readonly NequiTime Times;
            public readonly RLEncoder<RunString, string> Values = RLEncoder<RunString, string>.Create(RLEncoderOptions.Strings);
            public long LastTime;

            public TextBuffer(long time)
            {
                Times = new NequiTime(time);
                LastTime = time;
            }
        }
    }

    /// <summary>
    /// A block of samples read from the file, queued for the writer.
    /// </summary>
    internal abstract class DataBlock
    {
        public readonly ChannelItem Item;
        public Blob Blob;

        protected DataBlock(ChannelItem item, Blob blob)
        {
            Item = item;
            Blob = blob;
        }
    }

    internal class EquiDataBlock : DataBlock
    {
        public readonly EquiTime Time;

        public EquiDataBlock(ChannelItem item, EquiTime time, Blob blob) : base(item, blob)
        {
            Time = time;
        }
    }

    internal class NequiDataBlock : DataBlock
    {
        public readonly NequiTime Times;

        public NequiDataBlock(ChannelItem item, NequiTime times, Blob blob) : base(item, blob)
        {
            Times = times;
        }

        public NequiDataBlock(ChannelItem item, long start, Blob blob) : this(item, new NequiTime(start), blob)
        {
        }
    }
}
