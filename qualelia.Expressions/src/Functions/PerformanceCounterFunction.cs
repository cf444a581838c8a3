/*
 * Samples an operating-system performance counter. The category, counter and instance names are
 * read once from three text arguments at initialization. Every sample emits the last value read. A
 * new reading is taken only after more than a second's worth of samples and more than 1000 ms on
 * the Stopwatch. If the counter cannot be created or read, the function emits the saved value (0
 * after a failure) and retries creation after ten seconds' worth of samples. Reset disposes the
 * counter.
 */
using qualelia.Utility;
using qualelia.Expressions.Data;
using System.Diagnostics;

namespace qualelia.Expressions.Functions
{
    class PerformanceCounterFunction : ExpressionFunction
    {
        private PerformanceCounter counter;
        private int nrSamples;
        private int nrSamplesPerSec;
        private Stopwatch sw;

        private float savedValue;
        private string category;
        private string counterName;
        private string instanceName;

        public PerformanceCounterFunction(FunctionInfo info) : base(info) { }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            ITextChannelDataIterator itemsIter = arguments[0] as ITextChannelDataIterator;
            // Category and counter name must be non-empty text, or the error names that argument
            // index; the instance name only has to be a text iterator.
            if (itemsIter == null)
                throw new ExpressionArgumentException(Info.type, 0);
            itemsIter.GotoX(xBegin);
            category = itemsIter.CurrentString;
            if (string.IsNullOrEmpty(category))
                throw new ExpressionArgumentException(Info.type, 0);

            itemsIter = arguments[1] as ITextChannelDataIterator;
            if (itemsIter == null)
                throw new ExpressionArgumentException(Info.type, 1);
            itemsIter.GotoX(xBegin);
            counterName = itemsIter.CurrentString;
            if (string.IsNullOrEmpty(counterName))
                throw new ExpressionArgumentException(Info.type, 1);

            itemsIter = arguments[2] as ITextChannelDataIterator;
            if (itemsIter == null)
                throw new ExpressionArgumentException(Info.type, 2);
            itemsIter.GotoX(xBegin);
            instanceName = itemsIter.CurrentString;

            nrSamples = 0;
            // Expected samples per second plus one; for example, xBase 1000000 gives 10 + 1 = 11.
            nrSamplesPerSec = (int)(10000000 / inserter.xBase) + 1;//some margin

            try
            {
                counter = new PerformanceCounter(category, counterName, instanceName);
                // The first read primes the counter. For counters computed from two readings, this
                // first NextValue returns 0.
                savedValue = counter.NextValue();
            }
            catch
            {
                // A failure leaves counter null, which sends OnSample down the retry path.
                counter = null;
                savedValue = 0;
            }
            sw = new Stopwatch();
            sw.Start();
        }

        protected override void OnSample()
        {
            nrSamples++;
            if (counter == null)
            {
                //try again after 10s
                if (nrSamples > nrSamplesPerSec * 10)
                {
                    try
                    {
                        counter = new PerformanceCounter(category, counterName, instanceName);
                    }
                    catch
                    {
                        counter = null;
                    }
                    finally
                    {
                        sw.Restart();
                        nrSamples = 0;
                    }
                }
            }
            else
            {
                //after 1s
                if (nrSamples > nrSamplesPerSec && sw.ElapsedMilliseconds > 1000)
                {
                    try
                    {
                        savedValue = counter.NextValue();
                    }
                    catch
                    {
                        // A read failure emits 0 and disposes the counter, which switches later
                        // samples to the retry path.
                        savedValue = 0;
                        counter.Dispose();
                        counter = null;
                    }
                    finally
                    {
                        sw.Restart();
                        nrSamples = 0;
                    }
                }
            }
            ins.Add(savedValue);
        }
        /// <summary>
        /// Only disposes the counter; the names are kept, so a later OnSample can recreate it
        /// through the retry path.
        /// </summary>
        public override void Reset()
        {
            if (counter != null)
            {
                counter.Dispose();
                counter = null;
            }
        }

    }
}
