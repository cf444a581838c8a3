/*
 * Emits the first argument's value only on the sample where the second argument turns true, and
 * NaN on every other sample.
 */
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;


namespace qualelia.Expressions.Functions
{
    class SampleOnceFunction : ExpressionFunction
    {
        bool bTriggered;

        public SampleOnceFunction(FunctionInfo info)
            : base(info)
        { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            bool trigger = args[1].CurrentBool;

            if (trigger && !bTriggered)
                ins.Add(args[0].CurrentDouble);
            else
                ins.Add(double.NaN);

            // Stores the trigger's previous state. It starts false, so a trigger that is already
            // true on the first sample fires.
            bTriggered = trigger;
        }
    }
}
