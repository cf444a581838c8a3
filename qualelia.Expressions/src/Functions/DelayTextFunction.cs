/*
 * Delays a text signal by a fixed number of samples, given as the second argument. The history is
 * a list of text runs with repeat counts, oldest first, so a long stretch of unchanged text takes
 * one entry. Initialization seeds the list with the starting text repeated for the whole delay;
 * each sample then extends the newest run and consumes one sample from the oldest.
 */
using System.Collections.Generic;
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;


namespace qualelia.Expressions.Functions
{
    class DelayTextFunction : ExpressionFunction
    {
        class TextAndCount
        {
            internal string Text;
            internal int Count;
        }

        private readonly List<TextAndCount> buffer = new List<TextAndCount>();

        public DelayTextFunction(FunctionInfo info)
            : base(info)
        { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            // A delay outside 1..10000000 samples is reported as an error on argument 1.
            int numSamples = (int)GetFirstVal(1, arguments, xBegin);
            if (numSamples < 1 || numSamples > 10000000)
                throw new ExpressionArgumentException(Info.type, 1);

            arguments[0].GotoX(xBegin);
            var textIt = arguments[0] as ITextChannelDataIterator;
            string inputText = textIt.CurrentString;

            var tc = new TextAndCount();
            tc.Count = numSamples;
            tc.Text = inputText;
            buffer.Add(tc);

            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            var textIt = args[0] as ITextChannelDataIterator;
            string val = textIt.CurrentString;
            // Adding one sample and then consuming one keeps the total count at numSamples between
            // samples. For example, with a delay of 3, sample k outputs the text read at sample
            // k-3, and the starting text before that.
            var last = buffer[buffer.Count - 1];
            if (last.Text == val)
            {
                last.Count += 1;
            }
            else
            {
                var tc = new TextAndCount();
                tc.Count = 1;
                tc.Text = val;
                buffer.Add(tc);
            }
            ins.Add(buffer[0].Text, -1);
            if (buffer[0].Count > 1)
                buffer[0].Count -= 1;
            else
                buffer.RemoveAt(0);
        }
    }
}
