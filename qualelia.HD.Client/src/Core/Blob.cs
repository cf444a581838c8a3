using System;
using System.Collections.Generic;

namespace qualelia.HD.Core
{
    /// <summary>
    /// A piece of a pooled buffer: Count bytes from Offset.
    /// </summary>
    public class Blob
    {
        public byte[] Bytes;
        public int Offset;
        public int Count;

        public Blob(byte[] bytes, int offset, int count)
        {
            Bytes = bytes;
            Offset = offset;
            Count = count;
        }
    }

    /// <summary>
    /// Reuses the buffers of released blobs, keeping at most the pool size in bytes for reuse.
    /// </summary>
    public class BlobPool
    {
        private readonly List<byte[]> m_free = new List<byte[]>();
        private long m_freeBytes;

        public BlobPool(string name, int size, bool clear)
        {
            Name = name;
            Size = size;
            Clear = clear;
        }

        public string Name { get; }
        public int Size { get; }
        public bool Clear { get; }

        /// <summary>
        /// A blob of size bytes (Count = size, Offset 0).
        /// </summary>
        public Blob Acquire(int size, bool clear)
        {
            byte[] bytes = null;
            lock (m_free)
            {
                int i = m_free.FindIndex(b => b.Length >= size);
                if (i >= 0)
                {
                    bytes = m_free[i];
                    m_free.RemoveAt(i);
                    m_freeBytes -= bytes.Length;
                }
            }
            if (bytes == null)
                bytes = new byte[Math.Max(size, 1)];
            else if (clear || Clear)
                Array.Clear(bytes, 0, bytes.Length);
            return new Blob(bytes, 0, size);
        }

        public void Release(Blob blob)
        {
            if (blob?.Bytes == null)
                return;
            lock (m_free)
            {
                if (m_freeBytes + blob.Bytes.Length <= Size && !m_free.Contains(blob.Bytes))
                {
                    m_free.Add(blob.Bytes);
                    m_freeBytes += blob.Bytes.Length;
                }
            }
        }
    }
}
