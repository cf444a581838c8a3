using System;
using System.Linq;
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
  /// <summary>
  /// Moving minimum or maximum over `interval`, refreshed every `updateInterval`, built from one
  /// extremum per update block in a ring buffer.
  /// </summary>
  class MMinOrMaxFunction : ExpressionFunction
  {
    protected bool minTrueMaxFalse;

    double initialCompareValue;
    int inserterXBase;

    double prevRes;
    long nextX;

    int prevReset;
    bool bResetAvailable;

    //max & min related
    long interval;
    long updateInterval;
    int ratio;
    int nbElementsUsed;
    double[] miniBlocks;
    double totalExtremum;
    int blockNextAddIndex;
    int samplesPerMini;
    int count;

    double currentExtremum;

    protected double prevInput;
    protected bool firstRunDone = false;

    bool forceOutput = false;
    double forcedOutput;

    public MMinOrMaxFunction(FunctionInfo info)
      : base(info)
    { }

    protected override void OnInitialize(long xBegin, qualelia.Expressions.Data.IChannelDataInserter inserter, qualelia.Expressions.Data.IChannelDataIterator[] arguments)
    {
      //first signal evaluated is signal to take into account, second arg is the time to take into account.
      //If fourth signal is available, it is used to reset the function

      //first get processing information needed to correctly evaluate signals
      arguments[0].GotoX(xBegin);
      inserterXBase = inserter.xBase;

      //read the inputs
      interval = TimeSpanEx.FromSeconds(Math.Abs(GetFirstVal(1, arguments, xBegin))).Ticks;
      // The window is at least one sample long.
      interval = Math.Max(interval, inserterXBase);

      nextX = xBegin;

      if (arguments.Length > 2)
        updateInterval = TimeSpanEx.FromSeconds(Math.Abs(GetFirstVal(2, arguments, xBegin))).Ticks;
      else
        updateInterval = inserterXBase;

      prevReset = 0;
      bResetAvailable = false;
      if (arguments.Length > 3)
      {
        bResetAvailable = true;
        // Argument 3 is a reset state: 0 running, 1 new data, other values freeze the output.
        prevReset = (int)GetFirstVal(3, arguments, xBegin);
      }

      double firstValue = arguments[0].CurrentDouble;
      if (double.IsNaN(firstValue))
        firstValue = 0.0;

      //do the necessary initializations for mMax and mMin.
      InitializeParameters(firstValue);

      base.OnInitialize(xBegin, inserter, arguments);
    }

    /// <summary>
    /// Rounds both intervals down to whole samples, then makes interval a whole multiple of
    /// updateInterval so that a window is exactly ratio blocks; 2.5 s with 1 s updates becomes 3 s.
    /// </summary>
    protected void ModifyInterval(int insertTimebase)
    {
      //min and max interval needs to be a multiple of target timebase

      //firstly ensure that insertTimebase gets multiples of target timebase
      if (interval % insertTimebase != 0)
      {
        interval = (interval / insertTimebase) * insertTimebase;
      }
      if (updateInterval % insertTimebase != 0)
      {
        updateInterval = (updateInterval / insertTimebase) * insertTimebase;
      }

      //make sure interval and updateInterval are at least target or multiple of target
      interval = Math.Max(insertTimebase, interval);
      updateInterval = Math.Max(insertTimebase, updateInterval);

      if (interval == updateInterval)
        return;

      if (updateInterval > interval)
        interval = updateInterval;       //just because this is needed so actual interval can be found in array

      if (updateInterval < interval && interval % updateInterval != 0)
      {
        long intervalFilled = (interval / updateInterval) + 1;
        interval = updateInterval * intervalFilled;    //adjust the interval so it is "simpler" for the algorithm
      }
    }

    protected void InitializeParameters(double firstValue)
    {
      //this function will initialize our parameters
      ModifyInterval(inserterXBase);

      // Number of blocks per window; 10 s with 1 s updates gives 10.
      ratio = (int)(interval / updateInterval);
      if (ratio >= 100000)
      {
        throw new Exception(
          Localizer.Format("ErrIntervalTooLarge", "MAvg"));
      }
      miniBlocks = new double[ratio];
      blockNextAddIndex = 0;
      // Samples per block; 1 s at a 10 ms base gives 100.
      samplesPerMini = (int)(updateInterval / inserterXBase);
      count = 0;

      currentExtremum = firstValue;

      totalExtremum = firstValue;

      // Sentinel that any real value replaces, so blocks not yet filled never win.
      initialCompareValue = (minTrueMaxFalse ? Double.MaxValue : Double.MinValue);

      nbElementsUsed = 0;
      for (int i = 0; i < ratio; ++i)
      {
        miniBlocks[i] = initialCompareValue;
      }

      // Until the ring is full the first value is output, so a partial window is not reported.
      forcedOutput = firstValue;
      forceOutput = true;
    }

    protected override void OnSample()
    {
      double input = args[0].CurrentDouble;
      bool isNan = double.IsNaN(input);

      if (bResetAvailable)
      {
        int newReset = (int)args[3].CurrentDouble;
        if (newReset != prevReset)
        {
          if (newReset == 0)//starting a new snapshot
          {
            this.nextX = args[0].CurrentX;
            this.interval = Math.Max(TimeSpanEx.FromSeconds(Math.Abs(args[1].CurrentDouble)).Ticks, ins.xBase);
            this.updateInterval = Math.Max(TimeSpanEx.FromSeconds(Math.Abs(args[2].CurrentDouble)).Ticks, ins.xBase);

            // A plain restart carries on from the last result; after a new-data state it starts at
            // 0.
            InitializeParameters(prevReset == 1 ? 0.0 : prevRes);
          }
          else if (newReset == 1)//new data
          {
            InitializeParameters(0.0);
            prevRes = 0.0;
          }

          prevReset = newReset;
        }
      }

      if (prevReset == 0)
      {
        // firstRunDone stops the block from being closed before any sample has been counted.
        if (count > 0 && count % samplesPerMini == 0 && firstRunDone == true)  //time to compute new mini extrema
        {
          miniBlocks[blockNextAddIndex] = currentExtremum;
          blockNextAddIndex = ((blockNextAddIndex + 1) % ratio);
          count = 0;
          currentExtremum = initialCompareValue;

          totalExtremum = initialCompareValue;

          // The window extremum is computed only once the ring holds a full window of blocks.
          if (nbElementsUsed >= ratio - 1)
          {
            if (minTrueMaxFalse)
            {
              foreach (double e in miniBlocks)
              {
                if (e < totalExtremum)
                  totalExtremum = e;
              }
            }
            else
            {
              foreach (double e in miniBlocks)
              {
                if (e > totalExtremum)
                  totalExtremum = e;
              }
            }
            forceOutput = false;
          }
          if (nbElementsUsed < ratio)
            ++nbElementsUsed;
        }

        //handle nans by using the previous input
        double val = isNan ? prevInput : input;

        //check if we are still in current interval or not
        if (args[0].CurrentX < nextX)
        {
          //in current interval, compute the extremum
          if (minTrueMaxFalse)
          {
            if (val < currentExtremum)
              currentExtremum = val;
          }
          else
          {
            if (val > currentExtremum)
              currentExtremum = val;
          }
          ++count;
        }
        else
        {
          //record result
          prevRes = forceOutput ? forcedOutput : totalExtremum;

          //prepare for next run
          currentExtremum = val;
          count = 1;
          nextX += updateInterval;
        }
      }

      //process NaN
      if (!isNan)
        prevInput = input;

      ins.Add(prevRes);
      firstRunDone = true;
    }
  }

  class MMinFunction : MMinOrMaxFunction
  {
    public MMinFunction(FunctionInfo info)
      : base(info)
    {
      minTrueMaxFalse = true;
    }
  }

  class MMaxFunction : MMinOrMaxFunction
  {
    public MMaxFunction(FunctionInfo info)
      : base(info)
    {
      minTrueMaxFalse = false;
    }
  }

}
