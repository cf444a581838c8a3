/*
 * Tracks the minimum of the first argument over a sliding window that can be resized per sample,
 * mirroring MMaxDynamic with every comparison reversed. It shares DynamicRingBuffer and
 * MMaxDynamic.MaxIntervalSize, so the maximum window is limited to 8192 samples.
 */
using System;
using System.Linq;
using qualelia.Expressions.Data;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
    class MMinDynamic : ExpressionFunction
    {
        private double curMin;
        private DynamicRingBuffer buffer;
        private double prevInterval;
        private double secToSamplesFactor;
        private int maxIntervalInSamples;

        public MMinDynamic(FunctionInfo info)
            : base(info)
        {
        }

        protected override void OnInitialize(long xBegin, IChannelDataInserter inserter, IChannelDataIterator[] arguments)
        {
            var interval = GetFirstVal(1, arguments, xBegin);
            var maxInterval = GetFirstVal(2, arguments, xBegin);
            
            if (maxInterval <= 0)
                //the max interval must be larger than zero
                throw new ExpressionArgumentException(Info.type, 2, Localizer.GetString("MDynamicMaxWindowTooSmall"));
            secToSamplesFactor = 1e7 / inserter.xBase;
            // Example: a 1 s maximum at xBase 1000 is 10000 samples, more than 8192, and is
            // rejected.
            maxIntervalInSamples = (int)Math.Ceiling(maxInterval * secToSamplesFactor);
            if (maxIntervalInSamples > MMaxDynamic.MaxIntervalSize)
                throw new ExpressionArgumentException(Info.type, 2, Localizer.Format("MDynamicMaxWindowTooLarge", maxInterval, maxIntervalInSamples, MMaxDynamic.MaxIntervalSize));
            prevInterval = interval;
            var size = (long)Math.Ceiling(interval * secToSamplesFactor);
            // The window is clamped to between 1 sample and the maximum window, so a zero or
            // negative interval still keeps the newest sample.
            size = Math.Max(1, Math.Min(size, maxIntervalInSamples));

            buffer = new DynamicRingBuffer(maxIntervalInSamples, (int)size); 
            curMin = GetFirstVal(0, arguments, xBegin);
            
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            var interval = args[1].CurrentDouble; 
            // An unchanged interval skips the resize; an interval that changes but maps to the
            // same sample count only updates prevInterval.
            if (interval != prevInterval)
            {
                //need to recalculate the array length
                prevInterval = interval;
                var size = Math.Max(1, Math.Min(maxIntervalInSamples, (long)Math.Ceiling(interval * secToSamplesFactor)));
                if (size > buffer.Size)
                {
                    //we might get new values (when the new size is bigger then the previous size)
                    var newValues = buffer.IncreaseSize((uint)size);
                    // Values re-entering a widened window can only lower the minimum, so no rescan
                    // is needed.
                    if (newValues.Any())
                    {
                        var minNewVal = newValues.Min();
                        if (minNewVal < curMin)
                            curMin = minNewVal;
                    }
                        
                }
                else if (size < buffer.Size)
                {
                    //we also need to update the min cause it can be that we removed the minimum
                        var removeVals = buffer.DecreaseSize((uint)size);
                        // A shrink rescans only when a dropped value equalled the minimum and the
                        // oldest remaining value does not still hold it.
                        if (removeVals.Any() && removeVals.Min() == curMin)
                        {
                            if (buffer.First() != curMin)
                                curMin = buffer.Min();
                        }
                }
            }
            double val = args[0].CurrentDouble;

            var add = buffer.Add(val, out double oldValue);
            // A smaller new value wins at once; otherwise a displaced value equal to the minimum
            // forces a rescan, which already includes the new sample.
            if (val < curMin)
            {
                curMin = val;
            }
            else if (add)
            {
                if (oldValue == curMin)
                {
                    if (buffer.First() != curMin)
                        curMin = buffer.Min();
                }
            }
            
            ins.Add(curMin);
        }
    }
}
