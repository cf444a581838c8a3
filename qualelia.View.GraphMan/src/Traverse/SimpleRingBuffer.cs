/*
 * Keeps the last N items of type T in a fixed array, overwriting the oldest once full, and reads
 * them back oldest-first through enumeration or newest-first through Reverse. Add moves writeIndex
 * and count together, and both readers find the oldest slot from them: before the first wrap,
 * items sit at 0..count-1; after it, the oldest sits at writeIndex. Clone copies the array, so the
 * copy and the source change independently afterwards.
 */
using System;
using System.Collections.Generic;

namespace qualelia.View.GraphMan.Traverse
{
    /// <summary>
    /// Fixed-size buffer that overwrites the oldest item once full.
    /// </summary>
    partial class SimpleRingBuffer<T> : IEnumerable<T>
    {
        /// <summary>
        /// Backing array whose length is the capacity; it never changes after construction.
        /// </summary>
        protected T[] buffer;
        /// <summary>
        /// Slot the next Add writes to; it equals count until the buffer first wraps.
        /// </summary>
        protected int writeIndex;
        protected int count;

        public SimpleRingBuffer(int size)
        {
            this.buffer = new T[size];
            this.writeIndex = 0;
            this.count = 0;
        }

        public virtual int Count { get { return this.count; } }

        /// <summary>
        /// With size 3, adding a, b, c, d leaves buffer [d, b, c] with writeIndex 1 and count 3; a
        /// size of 0 makes the first write throw IndexOutOfRangeException.
        /// </summary>
        public virtual void Add(T item)
        {
            this.buffer[this.writeIndex++] = item;
            if (this.writeIndex >= this.buffer.Length)
                this.writeIndex = 0;
            if (this.count < this.buffer.Length)
                this.count++;
        }

        /// <summary>
        /// Only the indexes are cleared, so old items stay referenced in the array until they are
        /// overwritten.
        /// </summary>
        public virtual void Reset()
        {
            this.writeIndex = 0;
            this.count = 0;
        }

        public virtual T this[int index]
        {
            get
            {
                if (index < 0 || index >= count)
                    throw new ArgumentOutOfRangeException("index");
                // Only correct when full; before wrapping writeIndex equals count, so index 0 maps
                // to the newest slot order incorrectly shifted.
                int i = (writeIndex + index) % count;


                return buffer[i];

            }
        }

        public virtual IEnumerator<T> GetEnumerator()
        {
            if (count == 0)
                yield break;

            int readIndex = 0;
            // When full, the oldest item sits at writeIndex.
            if (count == buffer.Length)
                readIndex = writeIndex;

            // The loop ends on reaching writeIndex again, so [d, b, c] with writeIndex 1 yields b,
            // c, d.
            do
            {
                yield return this.buffer[readIndex];
                if (++readIndex >= this.buffer.Length)
                    readIndex = 0;
            }
            while (readIndex != writeIndex);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public virtual IEnumerable<T> Reverse
        {
            get
            {
                if (count == 0)
                    yield break;

                int readIndex = count - 1;
                // When full, the newest item sits just before writeIndex, wrapping to the last
                // slot when writeIndex is 0; [d, b, c] with writeIndex 1 starts at d, then yields
                // c and b.
                if (count == buffer.Length)
                    readIndex = writeIndex == 0 ? count - 1 : writeIndex - 1;

                int endIndex = readIndex;
                do
                {
                    yield return this.buffer[readIndex];
                    if (--readIndex < 0)
                        readIndex = count - 1;
                }
                while (readIndex != endIndex);
            }
        }

        public virtual SimpleRingBuffer<T> Clone()
        {
            return new SimpleRingBuffer<T>(this);
        }

        protected SimpleRingBuffer(SimpleRingBuffer<T> org)
        {
            // A partly filled source is copied into a buffer of the same size, keeping its content
            // and free slots.
            if (org.count < org.buffer.Length)
            {
                this.buffer = new T[org.buffer.Length];
                Array.Copy(org.buffer, this.buffer, org.count);
                this.writeIndex = org.writeIndex;
                this.count = org.count;
            }
            else
            {
                // A full source is copied in every slot, so the copy keeps its wrap position and
                // its oldest-first order.
                this.buffer = new T[org.buffer.Length];
                Array.Copy(org.buffer, this.buffer, this.buffer.Length);
                this.writeIndex = org.writeIndex;
                this.count = org.count;
            }
        }
    }
}
