/*
 * Tracks the maximum of the first argument over a sliding window. The window length in seconds
 * comes from the second argument and may change per sample, bounded by a maximum window set once
 * from the third argument. DynamicRingBuffer stores a power-of-two number of past samples and
 * exposes a resizable window over the newest of them: growing the window returns stored samples
 * that re-enter it, and shrinking returns those that leave. MMaxDynamic updates its running
 * maximum from these returned values and from the value displaced by each Add, and rescans only
 * when the maximum itself may have left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.Expressions.Data;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
    /// <summary>
    /// Holds a window of the last Size samples inside an array of Capacity entries. Samples older
    /// than the window stay stored until they are overwritten, so a later IncreaseSize can return
    /// them.
    /// </summary>
    internal class DynamicRingBuffer : IEnumerable<double>
    {
        readonly double[] buffer;
        private uint beginIndex;
        private uint endIndex;
        readonly uint indexMask;
        /// <summary>
        /// Number of samples added so far, capped at the array length; it can exceed Size.
        /// </summary>
        private uint count;

        /// <summary>
        /// Capacity is rounded up to a power of two so indices wrap with indexMask instead of a
        /// modulo: 5 becomes 8, 8 stays 8, and 1 stays 1.
        /// </summary>
        public DynamicRingBuffer(int capacity, int size, double initialValue = 0.0)
        {
            uint tempSize = 1;
            capacity--;
            while (capacity > 0)
            {
                capacity = capacity >> 1;
                tempSize = tempSize << 1;
            }
            buffer = new double[tempSize];
            indexMask = tempSize - 1;
            if (size <= 0 || size > Capacity)
                throw new ArgumentOutOfRangeException("size", $"Size must be larger than 0 and smaller or equal to the capacity {Capacity}. Size is {size}.");
            Size = (uint)size;
            if (initialValue != 0.0)
            {
                for (var i = 0; i < buffer.Length; i++)
                    buffer[i] = initialValue;
            }
            beginIndex = 0;
            endIndex = 0;
        }

        public uint Size { get; private set; }
        public uint Capacity => (uint)buffer.Length;

        public double First()
        {
            return buffer[beginIndex];
        }

        public IEnumerator<double> GetEnumerator()
        {
            // Yields the window from oldest to newest; until Size samples have been added, it
            // yields only the samples added so far.
            var nrElements = Math.Min(count, Size);
            for (uint i = 0; i < nrElements; ++i)
                yield return buffer[(beginIndex + i) & indexMask];
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Appends a sample and returns true, with the sample that left the window in oldValue;
        /// while the window is still filling it returns false and sets oldValue to 0.
        /// </summary>
        public bool Add(double newValue, out double oldValue)
        {
            // When the array is full, the newest sample overwrites the oldest stored one and count
            // stays at the array length.
            if (count == buffer.Length)
            {
                oldValue = buffer[beginIndex];
                beginIndex = (beginIndex + 1) & indexMask;
                buffer[endIndex] = newValue;
                endIndex = (endIndex + 1) & indexMask;
                return true;
            }
            else if (count >= Size)
            {
                // When the window is full but the array is not, the window's oldest sample drops
                // out but stays stored for IncreaseSize.
                oldValue = buffer[beginIndex];
                beginIndex = (beginIndex + 1) & indexMask;
                buffer[endIndex] = newValue;
                endIndex = (endIndex + 1) & indexMask;
                count++;
                return true;
            }
            else
            {
                oldValue = 0.0;
                buffer[endIndex] = newValue;
                endIndex = (endIndex + 1) & indexMask;
                count++;
                return false;
            }
        }

        /// <summary>
        /// Widens the window to newSize by moving beginIndex back over stored older samples, and
        /// returns those samples oldest first as a lazy sequence read from the array when
        /// enumerated.
        /// </summary>
        public IEnumerable<double> IncreaseSize(uint newSize)
        {
            if (newSize <= Size || newSize > Capacity )
                throw new ArgumentOutOfRangeException("newSize", $"New size should be more than {Size} and less than {Capacity+1} but it is {newSize}");
            uint nrElements = newSize - Size;
            // Example: Size 4, count 6 and newSize 8 give 6 - 4 = 2 samples re-entering, not 4.
            if (count < newSize)
            {
                //we only have a part of the values we need
                if (count <= Size)
                {
                    //we had already all the possible values
                    nrElements = 0;
                }
                else
                {
                    nrElements = count - Size;
                }
            }
            
            // Unsigned subtraction wraps and the mask folds the result back, so beginIndex 0 minus
            // 2 with mask 7 gives 6.
            beginIndex = (beginIndex - nrElements) & indexMask;
            Size = newSize;
            return Iterate(beginIndex, nrElements);
        }

        /// <summary>
        /// Narrows the window by dropping its oldest samples and returns them lazily; example: Size
        /// 8, count 5 and newSize 3 drop 5 - 3 = 2 samples.
        /// </summary>
        public IEnumerable<double> DecreaseSize(uint newSize)
        {
            if (newSize >=Size || newSize <= 0)
                throw new ArgumentOutOfRangeException("newSize", $"New size should be less than {Size} and more than 0 but it is {newSize}");
            uint nrElements = Size - newSize;
            
            if (count < Size)
            {
                //we do not have all the possible values
                if (count <=  newSize)
                    nrElements = 0;
                else
                    nrElements = count - newSize;
            }
            beginIndex = (beginIndex + nrElements) & indexMask;
            Size = newSize;
            return Iterate(beginIndex - nrElements, nrElements);
        }

        private IEnumerable<double> Iterate(uint index, uint count)
        {
            for (var i = 0U; i < count; ++i)
                yield return buffer[(index + i) & indexMask];
        }
    }

    class MMaxDynamic : ExpressionFunction
    {
        private double curMax;
        private DynamicRingBuffer buffer;
        private double prevInterval;
        private double secToSamplesFactor;
        private int maxIntervalInSamples;
        public const int MaxIntervalSize = 8192; // 2^13

        public MMaxDynamic(FunctionInfo info)
            : base(info)
        {
        }

        protected override void OnInitialize(long xBegin, Data.IChannelDataInserter inserter, Data.IChannelDataIterator[] arguments)
        {  
            var interval = GetFirstVal(1, arguments, xBegin);
            var maxInterval = GetFirstVal(2, arguments, xBegin);
            
            if (maxInterval <= 0)
                //the max interval must be larger than zero
                throw new ExpressionArgumentException(Info.type, 2, Localizer.GetString("MDynamicMaxWindowTooSmall"));
            // Example: xBase 10000 gives 1000 samples per second, so a 0.5 s interval is 500
            // samples and a 2 s maximum is 2000 samples, held in a 2048-entry array.
            secToSamplesFactor = 1e7 / inserter.xBase;
            maxIntervalInSamples = (int)Math.Ceiling(maxInterval * secToSamplesFactor);
            if (maxIntervalInSamples > MaxIntervalSize)
                throw new ExpressionArgumentException(Info.type, 2, Localizer.Format("MDynamicMaxWindowTooLarge", maxInterval, maxIntervalInSamples, MaxIntervalSize));
            prevInterval = interval;
            var size = (long)Math.Ceiling(interval * secToSamplesFactor);
            size = Math.Max(1, Math.Min(size, maxIntervalInSamples));

            buffer = new DynamicRingBuffer(maxIntervalInSamples, (int)size);
            
            curMax = GetFirstVal(0, arguments, xBegin);
            base.OnInitialize(xBegin, inserter, arguments);
        }

        protected override void OnSample()
        {
            var interval = args[1].CurrentDouble;
            if (interval != prevInterval)
            {
                //need to recalculate the array length
                prevInterval = interval;
                var size = Math.Max(1, Math.Min(maxIntervalInSamples, (long)Math.Ceiling(interval * secToSamplesFactor)));
                
                if (size > buffer.Size)
                {
                    //we might get new values (when the new size is bigger then the previous size)
                    var newValues = buffer.IncreaseSize((uint)size);
                    if (newValues.Any())
                    {
                        var maxNewVal = newValues.Max();
                        if (maxNewVal > curMax)
                            curMax = maxNewVal;
                    }
                        
                }
                else if (size < buffer.Size)
                {
                    //we also need to update the max cause it can be that we removed the maximum
                        var removeVals = buffer.DecreaseSize((uint)size);
                        if (removeVals.Any() && removeVals.Max() == curMax)
                        {
                            // If the oldest remaining sample still equals the maximum, the maximum
                            // is still in the window and the full rescan is skipped.
                            if (buffer.First() != curMax)
                                curMax = buffer.Max();
                        }
                }
            }
            double val = args[0].CurrentDouble;

            var add = buffer.Add(val, out double oldValue);

            if (val > curMax)
            {
                curMax = val;
            }
            else if (add)
            {
                if (oldValue == curMax)
                {
                    if (buffer.First() != curMax)
                        curMax = buffer.Max();
                }
            }

            ins.Add(curMax);
        }
    }
}
