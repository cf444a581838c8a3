using System;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// The window of a time scale as its two edges (server ticks): End is the reference (right
    /// edge), Begin lies one span before it. Setting an edge keeps the other one in place.
    /// </summary>
    public partial class ScaleTime
    {
        public long Begin
        {
            get { return reference - spanSoll.Ticks; }
            set { SetSpan(reference - value); }
        }

        public long End
        {
            get { return reference; }
            set
            {
                long begin = Begin;
                reference = lastPos = value;
                SetSpan(value - begin);
            }
        }

        /// <summary>The exact reference time, before it is rounded to whole pixels.</summary>
        public long ReferenceTime => lastPos;

        private void SetSpan(long ticks)
        {
            spanSoll = spanIst = TimeSpan.FromTicks(Math.Max(ticks, MinimumRange.Ticks));
        }
    }
}
