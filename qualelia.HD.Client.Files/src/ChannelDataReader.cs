using System;
using qualelia.HD.Common;
using qualelia.HD.Core;
using qualelia.qualeliaFilesLiteDotNet;

namespace qualelia.HD.Client.Files
{
    /// <summary>
    /// Reads a channel's samples block by block through the file reader's blob read. Equidistant
    /// blocks hold the plain values; non-equidistant ones records of a time word (bit 31: valid,
    /// low bits: microseconds after the block's first sample; NeBool packs value and valid flag in
    /// bits 31 and 30) and the value; text blocks one UTF-8 sample with its 0.
    /// Times are ticks from the file start.
    /// </summary>
    internal class ChannelDataReader
    {
        private readonly QualeliaFileChannelReader m_channel;
        private DatIncrementalBlobReader m_blobs;
        private long m_remaining;
        private long m_index;
        private long m_offset;
        private double m_unit;
        private double[] m_textTimes;

        public ChannelDataReader(QualeliaFileChannelReader channel)
        {
            m_channel = channel;
        }

        public long Period { get; private set; }

        /// <summary>
        /// Time of the next equidistant sample.
        /// </summary>
        public long Offset => m_offset + m_index * Period;

        /// <summary>
        /// Time of the first sample of the last non-equidistant or text block.
        /// </summary>
        public long TimeOffset { get; private set; }

        public long NextTime => m_textTimes != null && m_index < m_textTimes.Length ? Ticks(m_textTimes[m_index]) : IsNonEquidistant() ? TimeOffset : Offset;

        public long FilePosition => m_index * Math.Max(1, ElementSize);

        private static long Ticks(double seconds) => (long)Math.Round(seconds * TimeSpan.TicksPerSecond);

        private int ElementSize
        {
            get
            {
                switch (m_channel.ChannelType)
                {
                    case ChannelTypeEnum.Digital:
                    case ChannelTypeEnum.NE_Digital: return 1;
                    case ChannelTypeEnum.Int16:
                    case ChannelTypeEnum.NE_Int16: return 2;
                    case ChannelTypeEnum.Int64:
                    case ChannelTypeEnum.Double:
                    case ChannelTypeEnum.NE_Double: return 8;
                    case ChannelTypeEnum.Text: return 0;
                }
                return 4;
            }
        }

        public void Init(DataTypeX type)
        {
            float xBase, xOffset;
            m_channel.InitIncrementalRead(XBaseType.Time, out xBase, out xOffset);
            m_channel.StopIncrementalRead();
            Period = Ticks(xBase);
            m_offset = Ticks(xOffset);
            m_unit = xBase > 0 ? xBase : 0.001;
            if (m_channel.Text)
            {
                string[] texts;
                m_channel.QueryNEData(XBaseType.Time, out m_textTimes, out texts);
            }
            m_blobs = new DatIncrementalBlobReader(m_channel);
            m_blobs.Set(type);
            m_remaining = m_blobs.HasClockCount() ? (long)m_blobs.Clock : 0;
            m_index = 0;
        }

        public bool HasData() => m_remaining > 0;

        public bool IsNonEquidistant() => m_channel.NonEquidistant || m_channel.Text;

        public unsafe Blob ReadBlob(BlobPool pool)
        {
            Blob bl = pool.Acquire(DatFileWriter.BlobSize, false);
            int n;
            long first;
            fixed (byte* pb = bl.Bytes)
                n = m_blobs.Read(pb, DatFileWriter.BlobSize, out first);
            if (n <= 0)
            {
                m_remaining = 0;
                bl.Count = 0;
                return bl;
            }
            m_index = first + n;
            m_remaining -= n;
            if (m_textTimes != null)
            {
                TimeOffset = Ticks(m_textTimes[first]);
                bl.Count = Array.IndexOf(bl.Bytes, (byte)0, 0, DatFileWriter.BlobSize) + 1;
                if (bl.Count == 0)
                    bl.Count = DatFileWriter.BlobSize;
            }
            else if (IsNonEquidistant())
                bl.Count = ToNeRecords(bl.Bytes, n);
            else
                bl.Count = n * ElementSize;
            return bl;
        }

        // Rewrites the file's records (time word, value at 4 or 8 bytes) into NeData records.
        private unsafe int ToNeRecords(byte[] bytes, int n)
        {
            int size = ElementSize, rec = 2 * Math.Max(4, size);
            fixed (byte* pb = bytes)
            {
                double t0 = 0;
                for (int i = 0; i < n; i++)
                {
                    uint word = *(uint*)(pb + i * rec);
                    double t = (word & 0x7FFFFFFFu) * ((word & 0x80000000u) != 0 ? m_unit : 0.001);
                    if (i == 0)
                    {
                        t0 = t;
                        TimeOffset = Ticks(t);
                    }
                    uint us = (uint)Math.Round((t - t0) * 1e6);
                    if (size == 1)
                        *(uint*)(pb + i * 4) = (pb[i * rec + 4] != 0 ? 0x80000000u : 0) | 0x40000000u | (us & 0x3FFFFFFFu);
                    else
                        *(uint*)(pb + i * rec) = 0x80000000u | (us & 0x7FFFFFFFu);
                }
            }
            return size == 1 ? n * 4 : n * rec;
        }

        public void Close()
        {
            m_blobs?.Stop();
        }
    }
}
