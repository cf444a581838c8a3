/*
 * Measures an average rate over a sliding time window. Add records a byte count with a timestamp,
 * and reading Bitrate sums the counts still inside the window and divides by the window length.
 * Timestamps come from one static Stopwatch shared by all instances, and each instance guards its
 * two parallel queues with a SpinLock. Add and Clear only discard expired entries and set the
 * added or removed flags. The rate is recomputed when Bitrate is read and a flag is set; otherwise
 * the cached value is returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace qualelia.HD.Common
{
    public class BitrateCalculator
    {
        static BitrateCalculator()
        {
            Watch = Stopwatch.StartNew();
        }

        public BitrateCalculator(TimeSpan span)
        {
            added = false;
            removed = false;
            // The window is held in TimeSpan ticks, the same unit as the Stopwatch.Elapsed.Ticks
            // stamps.
            this.span = span.Ticks;
            spinLock = new SpinLock();
            bytes = new Queue<float>();
            stamps = new Queue<long>();
        }

        /// <summary>
        /// Adds a specific number of bytes to the calculator.
        /// </summary>
        /// <param name="byteSize">The size in bytes</param>
        public void Add(float byteSize)
        {
            bool lockTaken = false;
            try
            {
                spinLock.Enter(ref lockTaken);
                // stamps and bytes are enqueued, dequeued and cleared together, so the two queues
                // keep equal length and matching order.
                stamps.Enqueue(Watch.Elapsed.Ticks);
                bytes.Enqueue(byteSize);
                added = true;
                // Passing false only prunes expired entries; the sum is computed in the Bitrate
                // getter.
                Update(false);
            }
            finally
            {
                if (lockTaken)
                    spinLock.Exit();
            }
        }

        /// <summary>
        /// Removes all registered bytes from this class
        /// </summary>
        public void Clear()
        {
            bool lockTaken = false;
            try
            {
                spinLock.Enter(ref lockTaken);
                stamps.Clear();
                bytes.Clear();
                removed = true;
                Update(false);
            }
            finally
            {
                if (lockTaken)
                    spinLock.Exit();
            }
        }

        /// <summary>
        /// The calculated bitrate according to the timespan at calculation time.
        /// </summary>
        public Bitrate Bitrate
        {
            get
            {
                bool lockTaken = false;
                try
                {
                    spinLock.Enter(ref lockTaken);
                    Update(true);
                }
                finally
                {
                    if (lockTaken)
                        spinLock.Exit();
                }

                return bitRate;
            }
        }

        private void Update(bool calc)
        {
            //first remove all out-of-timespan items
            long minTimestamp = Watch.Elapsed.Ticks - span;

            // Entries exactly span old are dropped too (<=). With a zero span, every entry is
            // pruned in the same Add that created it, so the rate reads 0.
            while (stamps.Count > 0 &&
                stamps.Peek() <= minTimestamp)
            {
                stamps.Dequeue();
                bytes.Dequeue();
                removed = true;
            }

            if (!calc)
                return;

            if (!added && !removed)           //no need for recalc
                return;
            added = false;
            removed = false;

            if (stamps.Count == 0)
            {
                bitRate.Bps = 0f;
                return;
            }

            if (stamps.Count > 1)       //use first item timestamp if we have more than 1
                minTimestamp = stamps.Peek();

            float sum = 0;
            foreach (float f in bytes)
                sum += f;

            // Divides by the full window, not by the time the entries cover. For example, 1000
            // bytes in a 2-second window (20,000,000 ticks) give 1000 * 10,000,000 / 20,000,000 =
            // 500 B/s.
            bitRate.Bps = sum * TimeSpan.TicksPerSecond / span;
        }

        public override string ToString()
        {
            StringBuilder b = new StringBuilder();

            b.AppendLine(Bitrate.ToString());

            foreach (long l in stamps)
                b.AppendLine(new DateTime(l, DateTimeKind.Utc).ToString("HH:mm:ss.fff"));

            foreach (float f in bytes)
                b.AppendLine(f.ToString());

            return b.ToString();
        }

        private static readonly Stopwatch Watch;
        private readonly long span;

        private Bitrate bitRate;
        /// <summary>
        /// Not readonly because SpinLock is a struct, and Enter on a readonly field would act on a
        /// copy.
        /// </summary>
        private SpinLock spinLock;
        private bool added;
        private bool removed;
        private readonly Queue<long> stamps;
        private readonly Queue<float> bytes;
    }
}
