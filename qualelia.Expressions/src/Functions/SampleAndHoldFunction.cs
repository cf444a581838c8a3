/*
 * Holds the first argument's value from the last sample where the second argument was true. An
 * optional fourth-argument trigger loads the third argument instead, and it wins when both
 * triggers fire. The held value is exposed as RetentiveValue.
 */
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;


namespace qualelia.Expressions.Functions
{
    class SampleAndHoldFunction : ExpressionFunction, IRetentiveFunction
    {
        double saved;

        public SampleAndHoldFunction(FunctionInfo info)
            : base(info)
        {
            // NaN marks that nothing is held yet. OnInitialize then loads the third argument or 0,
            // but it keeps any non-NaN value set earlier through RetentiveValue.
            saved = double.NaN;
        }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            if (double.IsNaN(saved))
            {
                saved = 0.0;
                if (arguments.Length > 2)
                {
                    arguments[2].GotoX(xBegin);
                    saved = arguments[2].CurrentDouble;
                }
            }
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            if (args[1].CurrentBool == true)
                saved = args[0].CurrentDouble;
            if (args.Length > 3 && args[3].CurrentBool == true)
                saved = args[2].CurrentDouble;
            ins.Add(saved);
        }

        public double RetentiveValue { get => saved; set => saved = value; }
    }
}
