/*
 * Outputs the time since the last rising edge of the first (start) argument and freezes it at a
 * rising edge of the second (stop) argument. While counting, each sample adds one sample period,
 * and the previous boolean values are kept to detect edges.
 */
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;


namespace qualelia.Expressions.Functions
{
    class ElapsedTimeFunction : ExpressionFunction
    {
        double time;
        double xBase;

        bool prevStart;
        bool prevStop;

        bool bCounting;

        public ElapsedTimeFunction(FunctionInfo info)
            : base(info)
        { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            xBase = inserter.xBase / 10000000.0;
            time = 0.0;
            bCounting = false;

            arguments[0].GotoX(xBegin);
            prevStart = arguments[0].CurrentBool;
            arguments[1].GotoX(xBegin);
            prevStop = arguments[1].CurrentBool;

            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            if (bCounting)
                time += xBase;

            // Stop is checked before start, so when both rise on the same sample the timer
            // restarts from zero and keeps counting.
            if (!prevStop && args[1].CurrentBool == true)
                bCounting = false;

            prevStop = args[1].CurrentBool;

            // The increment above runs before this reset, so the sample where start rises outputs
            // 0 and the next one outputs one step.
            if (!prevStart && args[0].CurrentBool == true)
            {
                time = 0.0;
                bCounting = true;
            }

            prevStart = args[0].CurrentBool;
            ins.Add(time);
        }
    }
}
