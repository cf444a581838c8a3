/*
 * Text form of the one-shot sampler: the first argument's text is emitted on the sample where the
 * second argument turns true, and an empty string otherwise.
 */
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;


namespace qualelia.Expressions.Functions
{
    class SampleOnceTextFunction : ExpressionFunction
    {
        bool bTriggered;

        public SampleOnceTextFunction(FunctionInfo info)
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
                ins.Add((args[0] as ITextChannelDataIterator).CurrentString, -1);
            else
                ins.Add(string.Empty, -1);

            // Edge detection relies on this previous state, which starts false.
            bTriggered = trigger;
        }
    }
}
