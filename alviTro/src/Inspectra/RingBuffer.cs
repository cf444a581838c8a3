using System;
using System.Diagnostics;

namespace cytaRio.Shared.Inspectra
{
    
    /// <summary>
    /// A Ring Buffer for objects of class T
    /// </summary>
    public class RingBuffer<T> 
    {
        /// <summary>
        /// values holds the data; oldestPosition is -1 until the first Add; nextToAddPosition is
        /// the slot the next Add writes; highestIndexFilled is the count of filled slots minus one,
        /// capped at Size - 1.
        /// </summary>
        protected T[] values;
        protected int oldestPosition;
        protected int nextToAddPosition;

        protected int highestIndexFilled;
        
        /// <summary>Create a new Ringbuffer</summary>
        /// <param name="size">Size of the ringbuffer</param>
        public RingBuffer(int size)
        {
            values = new T[size];
            oldestPosition = -1;
            nextToAddPosition = 0;
            highestIndexFilled = -1;
        }

        /// <summary>
        /// reset the ringbuffer to default value 
        /// </summary>
        public virtual void Reset()
        {
            oldestPosition = -1;
            nextToAddPosition = 0;
            highestIndexFilled = -1;
            // Only non-primitive element arrays are cleared, which releases references; primitive
            // data stays in place but is unreachable because the counters are reset.
            if (!typeof(T).IsPrimitive)
            {
                Array.Clear(values, 0, values.Length);
            }
        }
        
        /// <summary>
        /// Add a value at the newest position 
        /// Any old values will get overwritten
        /// </summary>
        /// <param name="value"></param>
        public void Add(T value)
        {
            if (oldestPosition == -1)
            { 
                oldestPosition = 0;
            }
            else if (nextToAddPosition == oldestPosition)
            {
                // When the buffer is full the write overwrites the oldest slot, so the oldest
                // position moves forward first; with size 3 and four adds, the oldest becomes slot
                // 1.
                oldestPosition = (oldestPosition + 1) % Size;
            }

            try
            {
                values[nextToAddPosition] = value;
            }
            catch (Exception e)
            {
                qualelia.Logging.garroVik.DebugFormat("Inspectra: Exception in ring buffer - add nextToAddPosition=" + nextToAddPosition + "  Message=" + e.Message + " stack trace " + e.StackTrace, new object[] { });
            }
            // The position advances even if the store threw, so a failed write still uses up a
            // slot.
            nextToAddPosition++;

            if (nextToAddPosition >= Size)
            { 
                nextToAddPosition = 0;
            }

            if (highestIndexFilled < Size - 1)
            {
                highestIndexFilled++;
            }
        }
        
        /// <summary>
        /// do dummy add in ringBuffer
        /// </summary>
        public void DummyAdd(int numberOfAdds)
        {
            // Advances the positions as if numberOfAdds values were written, without writing them;
            // the skipped slots keep their old contents.
            if (oldestPosition == -1 && numberOfAdds > 0)
            {
                oldestPosition = 0;
            }
            oldestPosition = (oldestPosition + Math.Max(0, numberOfAdds - (Size - SizeFilled))) % Size;
            nextToAddPosition = (nextToAddPosition + numberOfAdds) % Size;

            highestIndexFilled += numberOfAdds;
            highestIndexFilled = Math.Min(Size - 1, highestIndexFilled);
        }

        /// <summary>Gets the specified value. Lower indices contain older values.</summary>
        public T Get(int index)
        {
            if (index >= Size)
            {
                throw new Exception("Index out of bounds, index = " + index + " size = " + Size + " oldestPosition = " + oldestPosition + " highestindexfilled = " + highestIndexFilled);
            }

            if (oldestPosition == -1)
            { 
                throw new Exception("Buffer does not contain elements yet = " + index + " size = " + Size + 
                    " oldestPosition = " + oldestPosition + " highestindexfilled = " + highestIndexFilled);
            }

            // The logical index counts from the oldest entry; with size 4, oldest 2 and index 3,
            // the physical slot is (2+3)%4 = 1.
            int valueAtThisPosition = (oldestPosition + index) % Size;
            // Compares the physical slot with the fill count, so this check is only a fill check
            // while the buffer has not wrapped (oldest is 0).
            if (valueAtThisPosition > highestIndexFilled)
            {
                throw new Exception("Buffer does not contain enough elements yet = " + index + " size = " + Size + 
                    " oldestPosition = " + oldestPosition + " highestindexfilled = " + highestIndexFilled);
            }

            return values[valueAtThisPosition];
        }

        /// <summary> Get highest index that is filled. This index corresponds to the most recently added item. May be (much) smaller than size of array. </summary>
        public int GetMostRecentIndex()
        {
            return Math.Min(highestIndexFilled, values.Length - 1);
        }

        /// <summary>Gets the most recent one (i.e. the last value you added) </summary>
        public T GetMostRecent()
        {
            return values[GetMostRecentIndexInternal()];
        }
        
        /// <summary> Gets the size of this ringbuffer. This equals the max number of elements that can maximally be placed in the ringbuffer. </summary>
        public int Size => values.Length;

        /// <summary> Gets the the size that is filled already. </summary>
        public int SizeFilled => (highestIndexFilled >= 0) ? (highestIndexFilled + 1) : 0;
        
        /// <summary> Returns true if this ringbuffer is still empty, i.e. no elements at all in it. </summary>
        public bool IsEmpty() => GetMostRecentIndexInternal() < 0;

        /// <summary> Returns true if this ringbuffer is full, i.e. all elements in the ringbuffer are filled. </summary>
        public bool IsFull() => GetMostRecentIndex() == values.Length - 1;

        /// <summary>
        /// Compress the ringbuffer by compressing each group of
        /// "factor" points down to a single point.
        /// </summary>
        /// <param name="factor"></param>
        public void Compress(int factor)
        {
            if (factor <= 1)
                return;

            if (SizeFilled == 0)
                return;

            // Ceiling division keeps a partial last group: 10 filled with factor 3 gives 4 points,
            // taken from logical indices 0, 3, 6 and 9.
            int newSize = (SizeFilled + factor - 1)/factor;

            // The array keeps its capacity; the compressed data starts at slot 0, so the buffer is
            // unwrapped afterwards.
            T[] compressedPoints = new T[values.Length];

            for (int i = 0; i < newSize; i++)
            {
                compressedPoints[i] = Get(i*factor);
            }

            values = compressedPoints;
            oldestPosition = 0;
            highestIndexFilled = newSize - 1;
            nextToAddPosition = (highestIndexFilled + 1)%values.Length;
        }

        /// <summary>
        /// Decompress the ringbuffer by expanding each point by "factor".
        /// The ringbuffer will be expanded as much as possible, mostly
        /// factor times the initial size.
        /// </summary>
        /// <param name="factor"></param>
        public void Decompress(int factor)
        {
            if (factor <= 1)
                return;

            // if nothing is filled, then do nothing and return
            if (SizeFilled == 0)
                return;

            // Capped at capacity: 4 filled with factor 3 in a 10-slot buffer gives 10 points, so
            // the last source value is repeated only once.
            int newSize = Math.Min(values.Length, factor*SizeFilled);
            T[] decompressedPoints = new T[values.Length];
            int indexCount = 0;
            T nextValue = Get(indexCount);
            int factorCount = 0;
            for (int i = 0; i < newSize; i++)
            {
                decompressedPoints[i] = nextValue;
                factorCount++;

                // The i < newSize - 1 check stops Get from being called past the last source value
                // once the output is full.
                if (factorCount == factor && i < newSize - 1)
                {
                    factorCount = 0;
                    indexCount++;
                    nextValue = Get(indexCount);
                }
            }

            values = decompressedPoints;
            oldestPosition = 0;
            highestIndexFilled = newSize - 1;
            nextToAddPosition = (highestIndexFilled + 1)%values.Length;
        }

        private int GetMostRecentIndexInternal()
        {
            if (highestIndexFilled < 0)
            {
                return -1;
            }

            // The most recent item sits just before the next write position, wrapping to the last
            // slot when that position is 0.
            int index = nextToAddPosition - 1;
            if (index < 0)
            { 
                index = values.Length - 1;
            }

            return index;
        }

    }


    /// <summary>
    /// A Rinbuffer that can be resized.
    /// </summary>
    public class ResizableRingBuffer<T>  : RingBuffer<T>
    {
        protected int initialSize;

        /// <summary>Create an expandable ringbuffer </summary>
        /// <param name="initialSize"></param>
        public ResizableRingBuffer(int initialSize)
            : base(initialSize)
        {
            this.initialSize = initialSize;
        }

        /// <summary>
        /// reset the resizable ringbuffer 
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            // A reset also returns the buffer to its construction size, undoing any resizes.
            if (values.Length != initialSize)
            {
                values = new T[initialSize];
            }
        }

        /// <summary>
        /// Increase ring buffer size 
        /// </summary>
        /// <param name="amount"></param>
        public void IncreaseSize(int amount)
        {
            if (amount <= 0)
            {
                return;
            }

            T[] oldValues = values;
            values = new T[values.Length + amount];

            // The data is unwrapped so that the oldest value is at slot 0 and the new free space
            // follows the filled part.
            if (oldestPosition >= 0)
            {
                int lengthOldPart2 = oldestPosition;
                int lengthOldPart1 = oldValues.Length - oldestPosition;
                Array.Copy(oldValues, oldestPosition, values, 0, lengthOldPart1);
                Array.Copy(oldValues, 0, values, lengthOldPart1, lengthOldPart2);
                nextToAddPosition = highestIndexFilled + 1;
                oldestPosition = 0;
            }
        }

        /// <summary>
        /// Decrease ring buffer size 
        /// </summary>
        /// <param name="amount"></param>
        public void DecreaseSize(int amount)
        {
            if (amount <= 0)
            {
                return;
            }

            // The buffer never shrinks below one slot.
            int size = Math.Max(1, values.Length - amount);
            if (size == values.Length)
            {
                return;
            }

            T[] oldValues = values;
            values = new T[size];

            if (oldestPosition >= 0)
            {
                // old part 1 = from oldestPosition --> start of old - busy
                int lengthOldPart2 = oldestPosition;
                // old part 2 = 0 --> oldestPosition --> probably busy
                int lengthOldPart1 = Math.Min(oldValues.Length - oldestPosition, SizeFilled);

                // start used
                int lengthNewPart2 = Math.Min(lengthOldPart2, size);
                // oldestpostion up till end used
                int lengthNewPart1 = Math.Min(Math.Max(0, size - lengthNewPart2), lengthOldPart1);

                // When data must be dropped, the oldest values go first, from the front of each
                // part, so the newest values remain; the newer part (old slots 0..oldest-1) is
                // kept before the older part.
                int newOldestPositionOnOldPart1 = lengthOldPart1 - lengthNewPart1;
                int newOldestPositionOnOldPart2 = lengthOldPart2 - lengthNewPart2;

                if (lengthNewPart1 > 0)
                {
                    Array.Copy(oldValues, oldestPosition + newOldestPositionOnOldPart1, values, 0, lengthNewPart1);
                }
                if (lengthNewPart2 > 0)
                {
                    Array.Copy(oldValues, newOldestPositionOnOldPart2, values, lengthNewPart1, lengthNewPart2);
                }


                highestIndexFilled = Math.Min(highestIndexFilled, values.Length - 1);
                // A full result wraps the next write to slot 0, which holds the oldest value.
                nextToAddPosition = (highestIndexFilled < values.Length - 1) ? highestIndexFilled + 1 : 0;
                oldestPosition = 0;
            }
        }

        /// <summary>
        /// Change size based on a factor.
        /// </summary>
        /// <param name="factor"></param>
        public void ChangeSizeWithFactor(double factor)
        {
            if (factor <= 0)
            {
                return;
            }

            // Rounded to the nearest size, with a minimum of 1: a 10-slot buffer with factor 1.26
            // becomes 13 slots.
            int newSize = Math.Max(1, (int)Math.Round(values.Length*factor));
            if (newSize > values.Length)
            {
                IncreaseSize(newSize - values.Length);
            }
            else if (newSize < values.Length)
            {
                DecreaseSize(values.Length - newSize);
            }
        }
    }
}
