using qualelia.Expressions.Data;

namespace cytaRio.Shared
{
    ///<summary>
    ///Doesn't have real data. Just creates a digital/analog result channel with constant value.
    ///</summary>
    public class SimpleInserter : IChannelDataInserter
    {
        public int timebase;

        public SimpleInserter(int timebase)
        {
            this.timebase = timebase;
        }
        /// <summary>
        /// X-Value (Time)
        /// </summary>
        public long NextX { get; private set; }
        /// <summary>
        /// x-Base of Expression
        /// </summary>
        public int xBase => timebase;
        /// <summary>
        /// Value to use for expression
        /// </summary>
        public double Value { get; set; }

        #region IChannelDataInserter Member
        /// <summary>
        /// Add analog sample
        /// </summary>
        /// <param name="val"></param>
        public void Add(double val)
        {
            Value = val;
            // Each sample moves the time on by one timebase step, for example a timebase of 10
            // gives 10, 20, 30.
            NextX = NextX + timebase;
        }

        /// <summary>
        /// Add digital sample
        /// </summary>
        /// <param name="val"></param>
        public void Add(bool val)
        {
            Value = val ? 1 : 0;
            NextX = NextX + timebase;
        }
        /// <summary>
        /// Add text samples
        /// </summary>
        /// <param name="val"></param>
        /// <param name="xInsert"></param>
        public void Add(string val, long xInsert)
        {
            // An xInsert of 0 means append at the next step. Any other value sets the time
            // directly, and the text itself is discarded.
            if (xInsert == 0)
                NextX = NextX + timebase;
            else
                NextX = xInsert;
        }

        /// <summary>
        /// Change X Value
        /// </summary>
        /// <param name="x"></param>
        public void ChangeX(long x)
        {
            NextX = x;
        }
        #endregion

    }
}
