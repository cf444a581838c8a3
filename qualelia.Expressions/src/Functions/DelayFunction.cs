/*
 * Delays the first argument by a fixed number of samples, N, taken from the second argument. A
 * ring buffer is prefilled with the input's first value, so the first N outputs repeat that value.
 */
using qualelia.Expressions.Data;

namespace qualelia.Expressions.Functions
{
    class DelayFunction : ExpressionFunction
    {
		private int index;
		private double[] buffer;

        public DelayFunction(FunctionInfo info)
            : base(info)
        {
        }

		protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
		{
			int counter = (int)GetFirstVal(1, arguments, xBegin);

			if ((counter > 10000) || (counter < 1))
				throw new ExpressionArgumentException(Info.type, 1);

			buffer = new double[counter];
			index = 0;
			arguments[0].GotoX(xBegin);
			var val = arguments[0].CurrentDouble;
			for (int i = 0; i < buffer.Length; i++ )
				buffer[i] = val;

			base.OnInitialize(xBegin, inserter, arguments);
		}

		protected override void OnSample()
		{
			// Reading before writing gives a delay of exactly N samples, so N = 1 returns the
			// previous sample.
			ins.Add(buffer[index]);
			buffer[index] = args[0].CurrentDouble;
			index = ++index % buffer.Length;
        }
    }
}
