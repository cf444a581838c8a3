/*
 * Exposes a single settable double as channel data that is available from time 0 to
 * Int64.MaxValue, with one timebase shared by every instance through the static Timebase field.
 * CreateIterator copies the current Value into a DynamicConstantIterator, which returns that copy
 * at every position and never reports end of buffer. A later change to Value does not reach
 * iterators that already exist.
 */
using qualelia;
using qualelia.Expressions.Data;
using System;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// An analog signal containing a single value.
    /// Used for frequencies, gains, etc.
    /// </summary>
    public class CDynamicConstant : IChannelData
    {
        /// <summary>
        /// Read by every instance and by DynamicConstantIterator.xBase, so changing it changes the
        /// step size of all constant iterators, including existing ones.
        /// </summary>
        public static int Timebase = 10000000;

        public CDynamicConstant(string id, DynamicConstantType type, object source)
        {
            Id = id;
            Type = type;
            Source = source;
        }

        public double Value { get; set; }

        public string Id { get; set; }

        public int xBase
        {
            get
            {
                return Timebase;
            }
            // Assignments are discarded, so xBase always reports the static Timebase.
            set { }
        }

        public DynamicConstantType Type { get; }
        public object Source { get; }

        public bool Digital => false;

        public bool IsText => false;

        public TimeRange AvailableTime
        {
            get
            {
                return new TimeRange(0, Int64.MaxValue);
            }
        }

        public IChannelDataIterator CreateIterator(TimeRange range)
        {
            // The range is ignored, and Value is copied into the iterator when it is created.
            return new DynamicConstantIterator(Value);
        }

        public IChannelDataInserter CreateInserter()
        {
            return null;
        }
    }

    /// <summary>
    /// Channel data iterator, used for static constants.
    /// </summary>
    public class DynamicConstantIterator : IChannelDataIterator, IConstantChannelDataIterator
    {
        protected double v;
        protected long currentX;

        public DynamicConstantIterator(double value)
        {
            v = value;
        }

        /// <summary>
        /// This iterator steps in the same base as CDynamicConstant.Timebase.
        /// </summary>
        public int xBase { get { return CDynamicConstant.Timebase; } }
        public long CurrentX { get { return currentX; } }
        public double CurrentDouble { get { return v; } }
        /// <summary>
        /// A value of 0.5 or more counts as true, so 0.7 gives true and 0.3 gives false.
        /// </summary>
        public bool CurrentBool { get { return v >= 0.5; } }

        public void GotoX(long x)
        {
            currentX = x;
        }
        public void NextX(long x)
        {
            currentX = x;
        }
        public void Next()
        {
            // Moves forward one timebase step. With Timebase 10000000 and currentX 0, one call
            // gives 10000000.
            currentX += xBase;
        }

        public qualelia.Expressions.DataType NativeDataType => qualelia.Expressions.DataType.Float;

        /// <summary>
        /// Never at end of buffer, so a loop over this iterator must be bounded by a count or time
        /// limit, not by IsEob.
        /// </summary>
        public bool IsEob() { return false; }

        public bool IsConstant { get { return true; } }
    }
}
