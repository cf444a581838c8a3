using System.Linq;

namespace qualelia.View.GraphMan.Traverse
{
    /// <summary>Emptying and resizing of the ring buffer.</summary>
    partial class SimpleRingBuffer<T>
    {
        /// <summary>The number of items the buffer holds when full.</summary>
        public int Size => buffer.Length;

        public void Clear() => Reset();

        /// <summary>
        /// A buffer of the new size holding the newest items of this one, oldest first.
        /// </summary>
        public SimpleRingBuffer<T> CloneWithNewSize(int size)
        {
            var clone = new SimpleRingBuffer<T>(size);
            foreach (T item in this.Skip(System.Math.Max(0, count - size)))
                clone.Add(item);
            return clone;
        }
    }
}
