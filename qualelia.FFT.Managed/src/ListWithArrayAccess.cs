/*
 * Growable list whose backing array is exposed, with Count-checked indexing and a range copy into
 * another array.
 */
using System;

namespace qualelia.FFT.Managed
{
    internal class ListWithArrayAccess<T>
    {
        T[] items;
        Int32 count;

        public ListWithArrayAccess(Int32 capacity)
        {
            items = new T[capacity];
            count = 0;
        }

        /// <summary>
        /// Returns the backing array itself; its length is the capacity, and slots at or past Count
        /// hold no added values.
        /// </summary>
        public T[] InternalArray
        {
            get { return items; }
        }

        public T this[Int32 index]
        {
            get
            {
                // Indices at or past Count throw even if they fit in the backing array.
                if (index >= count)
                    throw new System.ArgumentOutOfRangeException();
                return items[index];
            }
            set
            {
                if(index >= count)
                    throw new System.ArgumentOutOfRangeException();
                items[index] = value;
            }
        }

        public Int32 Count
        {
            get { return count; }
        }

        public void Add(T value)
        {
            // A full array doubles in size.
            if (count >= items.Length)
                Array.Resize<T>(ref items, count * 2);
            if (items.Length != 0)
                items[count++] = value;
        }

        public void CopyTo(Int32 index, T[] array, Int32 arrayIndex, Int32 count)
        {
            // Ranges are checked against the backing array length, not Count; any copy failure is
            // rethrown as ArgumentException.
            if(index + count > items.GetLength(0))
                throw new System.ArgumentException();
            if(arrayIndex + count > array.GetLength(0))
                throw new System.ArgumentException();
            try
            {
                Array.Copy(items, index, array, arrayIndex, count);
            }
            catch(Exception)
            {
                throw new System.ArgumentException();
            }
        }
    }
}
