/*
 * Text form of sample-and-hold: the first argument's text is latched while the second argument is
 * true. An optional fourth-argument trigger loads the third argument's text instead and takes
 * precedence when both are true. The held text is exposed as RetentiveState.
 */
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;


namespace qualelia.Expressions.Functions
{
    class SampleAndHoldTextFunction : ExpressionFunction, IRetentiveStateFunction
    {
        string saved;

        public SampleAndHoldTextFunction(FunctionInfo info)
            : base(info)
        {
            // null means nothing is held yet, so OnInitialize fills it from the third argument or
            // "" unless RetentiveState was set first.
            saved = null;
        }

        public string RetentiveState
        {
            // Reports "" rather than null before anything is held.
            get { return saved == null ? string.Empty : saved; }
            set { saved = value; }
        }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            if (arguments.Length > 2 && !(arguments[2] is ITextChannelDataIterator))
                throw new ExpressionArgumentException(Info.type, 2);
            if (saved == null)
            {
                saved = "";
                if (arguments.Length > 2)
                {
                    arguments[2].GotoX(xBegin);
                    saved = (arguments[2] as ITextChannelDataIterator).CurrentString;
                } 
            }
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            if (args[1].CurrentBool == true)
                saved = (args[0] as ITextChannelDataIterator).CurrentString;
            if (args.Length > 3 && args[3].CurrentBool == true)
                saved = (args[2] as ITextChannelDataIterator).CurrentString;
            ins.Add(saved, -1);
        }
    }
}
