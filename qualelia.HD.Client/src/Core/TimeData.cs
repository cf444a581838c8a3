using System;
using System.Collections.Generic;
using qualelia.HD.Common;

namespace qualelia.HD.Core
{
    /// <summary>
    /// Times of equidistant samples: the first at Offset (UTC ticks), then one every Period ticks.
    /// Encoded as two int64.
    /// </summary>
    public class EquiTime
    {
        public long Offset;
        public long Period;

        public EquiTime(long offset, long period)
        {
            Offset = offset;
            Period = period;
        }

        public byte[] ToBytes()
        {
            byte[] x = new byte[16];
            BitConverter.GetBytes(Offset).CopyTo(x, 0);
            BitConverter.GetBytes(Period).CopyTo(x, 8);
            return x;
        }
    }

    /// <summary>
    /// Times of non-equidistant samples: the first at Start (UTC ticks), each next one Offsets[i]
    /// ticks after the one before. Encoded as int64 Start and the offsets as int64.
    /// </summary>
    public class NequiTime
    {
        public long Start;
        public readonly List<long> Offsets = new List<long>();

        public NequiTime(long start)
        {
            Start = start;
        }

        public int ByteSize => Offsets.Count * 8;

        public byte[] ToBytes()
        {
            byte[] x = new byte[8 + ByteSize];
            BitConverter.GetBytes(Start).CopyTo(x, 0);
            for (int i = 0; i < Offsets.Count; i++)
                BitConverter.GetBytes(Offsets[i]).CopyTo(x, 8 + 8 * i);
            return x;
        }
    }

    /// <summary>
    /// Collects the data blocks of a time store's signals into slices of TimeWriterData for a writer.
    /// The bytes are copied, so the blocks can go back to their pool at once.
    /// </summary>
    public class TimeDataFactory
    {
        public enum EquiAddMode { Append, Merge }

        private List<TimeWriterSlice> m_slices = new List<TimeWriterSlice>();
        private int m_size;

        public TimeDataFactory(BlobPool pool)
        {
            Pool = pool;
        }

        public BlobPool Pool { get; }
        public EquiAddMode EquiMode { get; set; }
        public int Version { get; set; }

        private void Add(DataType type, ushort index, byte[] x, ArraySegment<byte> data)
        {
            byte[] y = new byte[data.Count];
            Buffer.BlockCopy(data.Array, data.Offset, y, 0, data.Count);
            lock (m_slices)
            {
                // Merge: a block that goes on where the last block of the signal stopped joins it.
                if (EquiMode == EquiAddMode.Merge && type.X.IsEquidistant && m_slices.Count > 0 && !type.Y.IsRun() && !type.Y.IsRle3())
                {
                    TimeWriterSlice last = m_slices[m_slices.Count - 1];
                    if (last.IndexConfig == index && last.IntType == type.ToShort() && last.DataX.Length == 16)
                    {
                        long offset = BitConverter.ToInt64(last.DataX, 0), period = BitConverter.ToInt64(last.DataX, 8);
                        int size = y.Length == 0 ? 0 : ValueSize(type.Y);
                        if (size > 0 && period == BitConverter.ToInt64(x, 8) && offset + last.DataY.Length / size * period == BitConverter.ToInt64(x, 0))
                        {
                            byte[] joined = new byte[last.DataY.Length + y.Length];
                            last.DataY.CopyTo(joined, 0);
                            y.CopyTo(joined, last.DataY.Length);
                            last.DataY = joined;
                            m_size += y.Length;
                            return;
                        }
                    }
                }
                m_slices.Add(new TimeWriterSlice(type, index, x, y));
                m_size += x.Length + y.Length;
            }
        }

        private static int ValueSize(DataTypeY y)
        {
            if (y.IsBool()) return 1;
            if (y.IsInt16()) return 2;
            if (y.IsInt32() || y.IsFloat()) return 4;
            return y.IsString() ? 0 : 8;
        }

        public void Add(DataType type, ushort index, EquiTime time, ArraySegment<byte> data) => Add(type, index, time.ToBytes(), data);

        public void Add(DataType type, ushort index, NequiTime time, ArraySegment<byte> data) => Add(type, index, time.ToBytes(), data);

        public int CurDataSize() => m_size;

        public bool HasData() => m_slices.Count > 0;

        /// <summary>
        /// The collected slices; the factory starts anew.
        /// </summary>
        public TimeWriterData GetData(bool final)
        {
            lock (m_slices)
            {
                var data = new TimeWriterData(m_slices, new List<HdWriterBlob>());
                m_slices = new List<TimeWriterSlice>();
                m_size = 0;
                return data;
            }
        }

        public void Release(TimeWriterData data)
        {
        }

        public void Clear()
        {
            lock (m_slices)
            {
                m_slices.Clear();
                m_size = 0;
            }
        }
    }

    /// <summary>
    /// The factory of length stores; qualelia.HD.Client.Files imports time stores only.
    /// </summary>
    public class LengthDataFactory
    {
        public LengthDataFactory(BlobPool pool)
        {
            Pool = pool;
        }

        public BlobPool Pool { get; }
        public int Version { get; set; }

        public void Clear()
        {
        }
    }
}
