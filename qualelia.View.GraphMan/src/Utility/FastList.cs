/*
 * Growable array-backed list that appends one to four items per call and doubles its array when it
 * would overflow. Clear only resets Count, keeping the array, and ToArray copies exactly Count
 * items.
 */
namespace qualelia.View.GraphMan.Utility
{
    internal class FastList<T>
    {
        /// <summary>
        /// After Clear, the slots from Count upward still hold earlier values until they are
        /// overwritten.
        /// </summary>
        private T[] data;

        public FastList(int initialCapacity)
        {
            this.Count = 0;
            this.data = new T[initialCapacity];
        }

        public int Count { get; private set; }

        private void DoubleCapacity()
        {
            var newData = new T[this.data.Length * 2];
            this.data.CopyTo(newData, 0);
            this.data = newData;
        }

        public void Add(T p)
        {
            if (this.Count + 1 > this.data.Length)
                DoubleCapacity();
            this.data[this.Count++] = p;
        }

        /// <summary>
        /// Example: with capacity 4 and Count 3, adding two items doubles the array to 8 before
        /// writing.
        /// </summary>
        public void Add(T p1, T p2)
        {
            while (this.Count + 2 > this.data.Length && this.data.Length > 0)
                DoubleCapacity();
            this.data[this.Count++] = p1;
            this.data[this.Count++] = p2;
        }

        public void Add(T p1, T p2, T p3)
        {
            while (this.Count + 3 > this.data.Length && this.data.Length > 0)
                DoubleCapacity();
            this.data[this.Count++] = p1;
            this.data[this.Count++] = p2;
            this.data[this.Count++] = p3;
        }

        public void Add(T p1, T p2, T p3, T p4)
        {
            while (this.Count + 4 > this.data.Length && this.data.Length > 0)
                DoubleCapacity();
            this.data[this.Count++] = p1;
            this.data[this.Count++] = p2;
            this.data[this.Count++] = p3;
            this.data[this.Count++] = p4;
        }

        public void Clear()
        {
            this.Count = 0;
        }

        public T[] ToArray()
        {
            var result = new T[this.Count];
            System.Array.Copy(this.data, 0, result, 0, this.Count);
            return result;
        }

        /// <summary>
        /// The index is checked only against the array length, not against Count, so reads past
        /// Count return leftover or default values.
        /// </summary>
        public T this[int i]
        {
            get { return this.data[i]; }
        }
    }
}
