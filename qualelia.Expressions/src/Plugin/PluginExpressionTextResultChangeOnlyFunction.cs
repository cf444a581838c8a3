/*
 * Evaluates a plugin function that returns text, but only at x positions where one of its
 * arguments changes. Initialization wraps every argument as a text iterator, so each one exposes
 * where its current value started and where the next begins. Text arguments are used directly and
 * numeric ones go through FloatToTextDataIterator. Evaluate finds the earliest pending change,
 * then repeatedly steps to each change before the range end, gathers argument values, calls
 * Calculate and inserts any non-null result at that x. prevX keeps each iterator's last handled
 * change between calls, so a change is not evaluated twice. Any iterator reaching end of buffer
 * aborts the call with false.
 */
using qualelia.Expressions.Data;
using qualelia.Utility;
using System;

namespace qualelia.Expressions.Plugin
{
    public class PluginExpressionTextResultChangeOnlyFunction : PluginExpressionTextResultFunction
    {
        protected ITextChannelDataIterator[] changeIters;
        protected long[] prevX;
        protected long[] nextX;

        internal PluginExpressionTextResultChangeOnlyFunction(PluginFunctionInfo info, IPluginFunction function) : base(info, function)
        {
        }

        protected override void InitializeArguments(long x, IChannelDataIterator[] arguments)
        {
            base.InitializeArguments(x, arguments);
            // Slot order is text arguments first, then numeric ones in argIndexes order. The
            // argument-collection loop in Evaluate depends on text values occupying the first
            // slots.
            changeIters = new ITextChannelDataIterator[arguments.Length];
            for (int i = 0; i < textArgs.Length; i++)
            {
                changeIters[i] = arguments[textArgIndexes[i]] as ITextChannelDataIterator;
            }

            for (int i = 0; i < argIndexes.Length; i++)
            {
                changeIters[textArgIndexes.Length + i] = FloatToTextDataIterator.CreateIterator(arguments[argIndexes[i]]);

            }
        }

        public override bool Evaluate(TimeRange timeRange, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            // One-time setup. prevX of -1 means no change has been handled yet, so the first pass
            // treats every current value as pending.
            if (!bInitialized)
            {
                InitializeArguments(timeRange.Begin, arguments);
                textFunction.Initialize(timeRange.Begin, (long)inserter.xBase, args, textArgs);

                bInitialized = true;
                prevX = new long[changeIters.Length];
                nextX = new long[changeIters.Length];
                for (int i = 0; i < prevX.Length; i++)
                {
                    prevX[i] = -1;
                    nextX[i] = long.MaxValue;
                }
            }

            long x = timeRange.Begin;
            long nextx = long.MaxValue;

            //walk to begin of the archange
            for (int i = 0; i < changeIters.Length; i++)
            {
                changeIters[i].GotoX(x);
                if (changeIters[i].IsEob())
                {
                    return false;
                }
                // did the data actually change
                // in case of floattotext, it's always set to the starttime
                if (prevX[i] != changeIters[i].CurrentStringX)
                {
                    nextX[i] = Math.Max(timeRange.Begin, changeIters[i].CurrentStringX);
                }
                else
                {
                    nextX[i] = changeIters[i].NextStringX;
                }
                if (nextX[i] < nextx)
                {
                    nextx = nextX[i];
                }
            }

            // prevx is the change being processed. Every iterator advances to it, and nextx
            // becomes the earliest following change, which bounds the loop.
            while (nextx < timeRange.End)
            {
                long prevx = nextx;
                //get next values and determine lowest one
                nextx = long.MaxValue;
                for (int i = 0; i < changeIters.Length; i++)
                {
                    changeIters[i].NextX(prevx);
                    if (changeIters[i].IsEob())
                    {
                        return false;
                    }
                    // Records handled positions so the next call does not re-evaluate them.
                    prevX[i] = changeIters[i].CurrentStringX;
                    nextX[i] = changeIters[i].NextStringX;
                    if (nextX[i] < nextx)
                    {
                        nextx = nextX[i];
                    }
                }

                //collect arguments
                for (int i = 0; i < textArgs.Length; i++)
                {
                    textArgs[i] = changeIters[i].CurrentString;
                }
                for (int i = 0; i < args.Length; i++)
                {
                    // Numeric values are read as doubles from the original iterators at prevx.
                    arguments[argIndexes[i]].GotoX(prevx);
                    args[i] = arguments[argIndexes[i]].CurrentDouble;
                }

                //calculate
                var res = textFunction.Calculate(prevx, args, textArgs);

                //insert result
                if (res != null)
                    inserter.Add(res, prevx);
            }
            // True once every change before End has been processed.
            return true;


        }
    }
}
