/*
 * Delays a numeric signal by a time read on every sample from the second argument. The maximum
 * delay comes from the third argument (default 30) and is fixed at initialization. A ring buffer
 * one sample longer than the maximum delay holds the history and is pre-filled with the first
 * input.
 */
using System;
using System.Linq;
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;


namespace qualelia.Expressions.Functions
{
  class VarDelayFunction : ExpressionFunction
  {
    double[] buffer;
    int index = 0;

    public VarDelayFunction(FunctionInfo info)
      : base(info)
    {}

    protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
    {
      double maxT = 30;
      if (arguments.Length >= 3)
        maxT = Math.Max(0.0, GetFirstVal(2, arguments, xBegin));
      //convert to amount of samples
      int nSamples = (int)Math.Round(maxT / (inserter.xBase / 10000000.0));
      if (nSamples > 1000000)//we don't want to allocate overly large buffer or delay obscenely long here
        throw new ExpressionArgumentException(Info.type, 2);

      buffer = new double[nSamples + 1];
      index = 0;

      arguments[0].GotoX(xBegin);
      double first = arguments[0].CurrentDouble;
      for (int i = 0; i < buffer.Length; ++i)
        buffer[i] = first;

      base.OnInitialize(xBegin, inserter, arguments);
    }

    protected override void OnSample()
    {
      buffer[index] = args[0].CurrentDouble;

      var delay = args[1].CurrentDouble;
      if (double.IsNaN(delay))
      {
        ins.Add(double.NaN);
      }
      else
      {
        // The current input is written before this read, so a delay of 0 returns it. The delay is
        // rounded to samples and clamped to 0..buffer.Length-1. For example, with xBase /
        // 10000000.0 equal to 0.1, a delay of 0.25 rounds to 2 (halves go to even), so at index 1
        // readIndex wraps from -1 to the last slot.
        int numSamples = Math.Min((int)Math.Round(delay / (ins.xBase / 10000000.0)), buffer.Length - 1);
        if (numSamples < 0)
          numSamples = 0;

        int readIndex = index - numSamples;
        if (readIndex < 0)
          readIndex += buffer.Length;
        ins.Add(buffer[readIndex]);
      }
      index = (index + 1) % buffer.Length;
    }
  }
}
