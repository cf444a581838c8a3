using System;
using System.Collections;


namespace qualelia.View.GraphMan.Common
{
    /// <summary>
    /// Implements a variable-size RectList that uses an array of objects to store the
    /// elements. A RectList has a capacity, which is the allocated length
    /// of the internal array. As elements are added to a RectList, the capacity
    /// of the RectList is automatically increased as required by reallocating
    /// the internal array.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The capacity of a RectList is the number of elements the RectList can hold.
    /// As elements are added to a RectList, the capacity is automatically
    /// adjusted as required by reallocating the internal array. The capacity
    /// is always greater than or equal to <see cref="Count"/>. If <see
    /// cref="Count"/> exceeds capacity while adding elements, the capacity
    /// is increased by automatically reallocating the internal array before
    /// copying the old elements and adding the new elements.
    /// </para>
    /// </remarks>
    [Serializable]
    internal class RectList : IRECTList, IRECTCollection, IList, ICollection, IEnumerable, ICloneable
    {
        /// <summary>
        /// Only the first _count slots hold elements; slots up to _array.Length are spare capacity.
        /// </summary>
        private qualelia.View.Utility.RECT[] _array;
        private int _count;
        [NonSerialized]
        private int _version;
        private const int _defaultCapacity = 16;

        #region Constructors

        // Explicit constructor for Synchronized and ReadOnly
        private RectList(Tag tag) { }

        /// <summary>
        /// Starts with 16 slots so the first adds need no reallocation.
        /// </summary>
        public RectList()
        {
            _array = new qualelia.View.Utility.RECT[_defaultCapacity];
        }

        /// <exception cref="ArgumentOutOfRangeException">
        /// <para>
        /// <paramref name="capacity"/> is less than zero.
        /// </para>
        /// </exception>
        /// <remarks>
        /// <para>
        /// This constructor is an O(n) operation, where n is
        /// <paramref name="capacity"/>.
        /// </para>
        /// </remarks>
        public RectList(int capacity)
        {
            if (capacity < 0)
            {
                throw new ArgumentOutOfRangeException("capacity",
                    capacity, "Argument cannot be negative.");
            }
            // A capacity of zero is allowed; the first Add then grows to _defaultCapacity through
            // EnsureCapacity.
            _array = new qualelia.View.Utility.RECT[capacity];
        }

        /// <exception cref="ArgumentNullException">
        /// <para>
        /// <paramref name="collection"/> is a null reference.
        /// </para>
        /// </exception>
        /// <remarks>
        /// <para>
        /// The elements of the new RectList are copied from the specified
        /// collection, and the capacity and size of the new RectList are made
        /// equal to the size of the specified collection.
        /// </para>
        /// <para>
        /// This constructor is an O(n) operation, where n is the number of
        /// elements in <paramref name="collection"/>.
        /// </para>
        /// </remarks>
        public RectList(RectList collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            // Sizing to the source count lets AddRange copy without growing the array.
            _array = new qualelia.View.Utility.RECT[collection.Count];
            AddRange(collection);
        }

        /// <remarks>
        /// <para>
        /// The elements of the new RectList are copied from the specified
        /// array, and the capacity and size of the new RectList are made equal
        /// to the size of the specified array.
        /// </para>
        /// <para>
        /// This constructor is an O(n) operation, where n is the number of
        /// elements in <paramref name="array"/>.
        /// </para>
        /// </remarks>
        public RectList(qualelia.View.Utility.RECT[] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            _array = new qualelia.View.Utility.RECT[array.Length];
            AddRange(array);
        }


        #endregion

        #region Static Functions

        /// <exception cref="ArgumentNullException">
        /// <para>
        /// <paramref name="collection"/> is a null reference.
        /// </para>
        /// </exception>
        /// <remarks>
        /// <para>
        /// This method is an O(1) operation.
        /// </para>
        /// </remarks>
        public static RectList ReadOnly(RectList collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            return new ReadOnlyList(collection);
        }

        /// <exception cref="ArgumentNullException">
        /// <para>
        /// <paramref name="collection"/> is a null reference.
        /// </para>
        /// </exception>
        /// <remarks>
        /// <para>
        /// This method is an O(1) operation.
        /// </para>
        /// </remarks>
        public static RectList Synchronized(RectList collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            return new SyncList(collection);
        }

        #endregion

        #region [Module IRECTList] Implementation

        object IList.this[int index]
        {
            get { return this[index]; }
            // A cast failure on the untyped interface throws InvalidCastException rather than
            // ArgumentException.
            set { this[index] = (qualelia.View.Utility.RECT)value; }
        }

        int IList.Add(object value)
        {
            return Add((qualelia.View.Utility.RECT)value);
        }


        /// <remarks>
        /// <para>
        /// If <see cref="Count"/> already equals capacity, the capacity of the
        /// RectList is increased by automatically reallocating the internal
        /// array.
        /// </para>
        /// </remarks>
        public virtual int Add(qualelia.View.Utility.RECT value)
        {
            // Grows only when full; growth doubles the array, so n adds cost amortised O(1) each.
            if (_count == _array.Length)
            {
                EnsureCapacity(_count + 1);
            }
            _version++;
            _array[_count] = value;            
            // Returns the index of the new element and then advances the count.
            return _count++;
        }



        /// <exception cref="ArgumentNullException">
        /// <para>
        /// <paramref name="collection"/> is a null reference.
        /// </para>
        /// </exception>
        /// <remarks>
        /// <para>
        /// This method is an O(n) operation, where n is the number of elements
        /// in <paramref name="collection"/>.
        /// </para>
        /// </remarks>
        public virtual void AddRange(RectList collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            // An empty source returns early, so _version is not bumped and live enumerators stay
            // valid.
            if (collection.Count == 0)
            {
                return;
            }

            if (_count + collection.Count > _array.Length)
            {
                EnsureCapacity(_count + collection.Count);
            }

            _version++;
            // Copies straight from the source backing array, limited to its Count, so spare slots
            // are never copied.
            Array.Copy(collection._array, 0, _array, _count,
                collection.Count);
            _count += collection.Count;
        }

        /// <exception cref="ArgumentNullException">
        /// <para>
        /// <paramref name="array"/> is a null reference.
        /// </para>
        /// </exception>
        /// <remarks>
        /// <para>
        /// This method is an O(n) operation, where n is the number of elements
        /// in <paramref name="array"/>.
        /// </para>
        /// </remarks>
        public virtual void AddRange(qualelia.View.Utility.RECT[] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (array.Length == 0)
            {
                return;
            }

            if (_count + array.Length > _array.Length)
            {
                EnsureCapacity(_count + array.Length);
            }

            _version++;
            Array.Copy(array, 0, _array, _count, array.Length);
            _count += array.Length;
        }


        private void CheckTargetArray(Array array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (array.Rank > 1)
            {
                throw new ArgumentException(
                    "Argument cannot be multidimensional.", "array");
            }

            if (arrayIndex < 0)
            {
                throw new ArgumentOutOfRangeException("arrayIndex",
                    arrayIndex, "Argument cannot be negative.");
            }

            // Rejects arrayIndex equal to the length even when the list is empty, so copying an
            // empty list into an empty array throws.
            if (arrayIndex >= array.Length)
            {
                throw new ArgumentException(
                    "Argument must be less than array length.", "arrayIndex");
            }

            // Checks that the free space after arrayIndex can hold all _count elements.
            if (_count > array.Length - arrayIndex)
            {
                throw new ArgumentException(
                    "Argument section must be large enough for collection.", "array");
            }
        }


        /// <remarks>
        /// <para>
        /// If the <see cref="IComparable.CompareTo"/> method of the elements in
        /// the RectList is not consistent with Equals, the return value is
        /// unspecified.
        /// </para>
        /// <para>
        /// This method is an O(log n) operation, where n is <see
        /// cref="Count"/>.
        /// </para>
        /// </remarks>
        public virtual int BinarySearch(qualelia.View.Utility.RECT value)
        {
            // Results are only meaningful if the first _count elements are sorted by the RECT
            // comparison.
            return Array.BinarySearch(_array, 0, _count, value);
        }

        /// <remarks>
        /// <para>
        /// The capacity of the RectList is not changed.
        /// </para>
        /// <para>
        /// This method is an O(n) operation, where n is <see cref="Count"/>.
        /// </para>
        /// </remarks>
        public virtual void Clear()
        {
            // An empty list returns early, so _version is not bumped.
            if (_count == 0)
            {
                return;
            }

            _version++;
            // Only used slots are reset; capacity stays the same.
            Array.Clear(_array, 0, _count);
            _count = 0;
        }

        /// <remarks>
        /// <para>
        /// This method is an O(n) operation, where n is the number of elements in
        /// the RectList.
        /// </para>
        /// </remarks>
        public virtual object Clone()
        {
            // The clone is sized to Count, so it has no spare capacity.
            RectList clone = new RectList(_count);

            Array.Copy(_array, 0, clone._array, 0, _count);
            clone._count = _count;
            // The clone keeps the source version; enumerators created on each list still check
            // only their own list.
            clone._version = _version;

            return clone;
        }

        /// <remarks>
        /// <para>
        /// This method determines equality using the type-specific Equals
        /// method.
        /// </para>
        /// <para>
        /// This method performs a linear search; therefore, this method is an
        /// O(n) operation, where n is <see cref="Count"/>.
        /// </para>
        /// </remarks>
        public virtual bool Contains(qualelia.View.Utility.RECT value)
        {
            return IndexOf(value) >= 0;
        }

        bool IList.Contains(object value)
        {
            return Contains((qualelia.View.Utility.RECT)value);
        }

        /// <exception cref="ArgumentNullException">
        /// <para>
        /// <paramref name="array"/> is a null reference.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// <see cref="Count"/> is greater than the number of elements
        /// that can be stored in
        /// <paramref name="array"/>.
        /// </para>
        /// </exception>
        public virtual void CopyTo(qualelia.View.Utility.RECT[] array)
        {
            CheckTargetArray(array, 0);
            Array.Copy(_array, array, _count);
        }

        /// <exception cref="ArgumentNullException">
        /// <para>
        /// <paramref name="array"/> is a null reference.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// <see cref="Count"/> is greater than the number of elements
        /// that can be stored in
        /// <paramref name="array"/> from <paramref name="arrayIndex"/> on.
        /// </para>
        /// </exception>
        public virtual void CopyTo(qualelia.View.Utility.RECT[] array,
            int arrayIndex)
        {
            CheckTargetArray(array, arrayIndex);
            Array.Copy(_array, 0, array, arrayIndex, _count);
        }

        void ICollection.CopyTo(Array array, int arrayIndex)
        {
            CheckTargetArray(array, arrayIndex);
            // The cast throws InvalidCastException when the target is not a RECT array, after the
            // size checks have passed.
            CopyTo((qualelia.View.Utility.RECT[])array, arrayIndex);
        }

        public virtual IRECTEnumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return (IEnumerator)GetEnumerator();
        }

        /// <remarks>
        /// <para>
        /// This method determines equality using the type-specific Equals
        /// method.
        /// </para>
        /// <para>
        /// This method performs a linear search; therefore, this method is an
        /// O(n) operation, where n is <see cref="Count"/>.
        /// </para>
        /// </remarks>
        public virtual int IndexOf(qualelia.View.Utility.RECT value)
        {
            return Array.IndexOf(_array, value, 0, _count);
        }

        int IList.IndexOf(object value)
        {
            return IndexOf((qualelia.View.Utility.RECT)value);
        }

        /// <exception cref="ArgumentOutOfRangeException">
        /// <para>
        /// <paramref name="index"/> is less than zero.
        /// </para>
        /// <para>- or -</para>
        /// <para>
        /// <paramref name="index"/> is greater than <see cref="Count"/>.
        /// </para>
        /// </exception>
        /// <remarks>
        /// <para>
        /// If <see cref="Count"/> already equals capacity, the capacity of the
        /// RectList is increased by automatically reallocating the internal
        /// array.
        /// </para>
        /// <para>
        /// If <paramref name="index"/> equals <see cref="Count"/>,
        /// <paramref name="value"/> is added to the end of the RectList.
        /// </para>
        /// <para>
        /// Inserting a value into the RectList using this method invalidates
        /// the enumerator.
        /// </para>
        /// <para>
        /// This method is an O(n) operation, where n is <see
        /// cref="Count"/> - <paramref name="index"/>.
        /// </para>
        /// </remarks>
        public virtual void Insert(int index, qualelia.View.Utility.RECT value)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "index", index, "Argument cannot be negative.");
            }

            if (index > _count)
            {
                throw new ArgumentOutOfRangeException(
                    "index", index, "Argument cannot exceed Count.");
            }

            if (_count == _array.Length)
            {
                EnsureCapacity(_count + 1);
            }

            _version++;
            if (index < _count)
            {
                // Shifts the tail right by one; Array.Copy handles the overlapping ranges
                // correctly.
                Array.Copy(_array, index, _array, index + 1,
                    _count - index);
            }

            _array[index] = value;
            _count++;
        }

        void IList.Insert(int index, object value)
        {
            Insert(index, (qualelia.View.Utility.RECT)value);
        }




        /// <remarks>
        /// <para>
        /// This method determines equality using the type-specific Equals
        /// method, and searches only for the first match.
        /// </para>
        /// <para>
        /// Removing a value from the RectList collection using this method
        /// invalidates the enumerator.
        /// </para>
        /// <para>
        /// This method is an O(n) operation, where n is <see cref="Count"/>.
        /// </para>
        /// </remarks>
        public virtual void Remove(qualelia.View.Utility.RECT value)
        {
            int index = IndexOf(value);
            if (index >= 0)
            {
                RemoveAt(index);
            }
        }

        void IList.Remove(object value)
        {
            Remove((qualelia.View.Utility.RECT)value);
        }

        /// <exception cref="ArgumentOutOfRangeException">
        /// <para>
        /// <paramref name="index"/> is less than zero.
        /// </para>
        /// <para>- or -</para>
        /// <para>
        /// <paramref name="index"/> is equal to or greater than <see cref="Count"/>.
        /// </para>
        /// </exception>
        /// <remarks>
        /// <para>
        /// The capacity of the RectList remains unchanged. To reset the
        /// capacity of the RectList, call <see cref="TrimToSize"/>.
        /// </para>
        /// <para>
        /// This method is an O(n) operation, where n is
        /// <see cref="Count"/> - <paramref name="index"/>.
        /// </para>
        /// </remarks>
        public virtual void RemoveAt(int index)
        {
            ValidateIndex(index);

            _version++;
            // _count is decremented first, so it then indexes the now-unused last slot.
            if (index < --_count)
            {
                Array.Copy(_array, index + 1, _array, index,
                    _count - index);
            }
            // The freed slot is reset to a default RECT.
            _array[_count] = new qualelia.View.Utility.RECT();
        }

        /// <exception cref="ArgumentOutOfRangeException">
        /// <para>
        /// <paramref name="index"/> is less than zero.
        /// </para>
        /// <para>- or -</para>
        /// <para>
        /// <paramref name="count"/> is less than zero.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="index"/> and <paramref name="count"/> do not denote
        /// a valid range of elements in the RectList.
        /// </exception>
        /// <remarks>
        /// <para>
        /// The capacity of the RectList remains unchanged. To reset the
        /// capacity of the RectList, call <see cref="TrimToSize"/>.
        /// </para>
        /// <para>
        /// This method is an O(n) operation, where n is
        /// <see cref="Count"/> - <paramref name="index"/>.
        /// </para>
        /// </remarks>
        public virtual void RemoveRange(int index, int count)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index",
                    index, "Argument cannot be negative.");
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count",
                    count, "Argument cannot be negative.");
            }

            // Example: with Count 5, index 3 and count 2 is accepted; index 3 and count 3 throws.
            if (index + count > _count)
            {
                throw new ArgumentException(
                    "Arguments denote invalid range of elements.");
            }

            if (count == 0)
            {
                return;
            }

            _version++;
            _count -= count;

            // Moves the tail left over the removed block, then clears the vacated slots at the
            // end.
            if (index < _count)
            {
                Array.Copy(_array, index + count, _array,
                    index, _count - index);
            }
            Array.Clear(_array, _count, count);
        }

        /// <remarks>
        /// <para>
        /// All the elements in the RectList must implement the
        /// <see cref="IComparable"/> interface.
        /// </para>
        /// <para>
        /// If the <see cref="IComparable.CompareTo"/> method of the elements in
        /// the RectList is not consistent with Equals, the sorting algorithm may
        /// be unstable.
        /// </para>
        /// <para>
        /// This method uses the Array.Sort method, which uses the QuickSort
        /// algorithm. This algorithm is an O(n log n) operation, where n is
        /// <see cref="Count"/>; and is generally more efficient for large
        /// collections. However, the algorithm is unstable. 
        /// </para>
        /// </remarks>
        /// <seealso cref="System.Array.Sort"/>
        public virtual void Sort()
        {
            // Zero or one element returns early, so _version is not bumped.
            if (_count <= 1) return;
            _version++;
            Array.Sort(_array, 0, _count);
        }

        /// <remarks>
        /// <para>
        /// This method is an O(n) operation, where n is the number of elements
        /// in the RectList.
        /// </para>
        /// </remarks>
        public virtual qualelia.View.Utility.RECT[] ToArray()
        {
            qualelia.View.Utility.RECT[] copy = new qualelia.View.Utility.RECT[_count];
            Array.Copy(_array, copy, _count);
            return copy;
        }

        /// <summary>
        /// Trims the excess capacity from the internal array.
        /// </summary>
        public virtual void TrimToSize()
        {
            // Trimming an empty list resets it to _defaultCapacity, not zero, through the Capacity
            // setter.
            Capacity = _count;
        }

        private void CheckEnumIndex(int index)
        {
            if ((index < 0) || (index >= _count))
            {
                throw new InvalidOperationException(
                    "Enumerator is not on a collection element.");
            }
        }

        private void CheckEnumVersion(int version)
        {
            if (version != _version)
            {
                throw new InvalidOperationException(
                    "Enumerator invalidated by modification to collection.");
            }
        }

        private void EnsureCapacity(int minimum)
        {
            // Doubling; an empty array jumps to 16. Example: length 16, minimum 17 gives 32;
            // minimum 40 gives 40.
            int newCapacity = (_array.Length == 0 ? _defaultCapacity : _array.Length * 2);
            if (newCapacity < minimum) newCapacity = minimum;
            Capacity = newCapacity;
        }

        private void ValidateIndex(int index)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index",
                    index, "Argument cannot be negative.");
            }

            if (index >= _count)
            {
                throw new ArgumentOutOfRangeException("index",
                    index, "Argument must be less than Count.");
            }
        }

        #endregion

        #region Properties

        /// <remarks>
        /// <para>
        /// This method is an O(n) operation, where n is the number of elements
        /// in the RectList.
        /// </para>
        /// </remarks>
        /// <value>
        /// <para>The capacity of the RectList.</para>
        /// </value>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para>
        /// <see cref="Capacity"/> is set to a value that is less than <see cref="Count"/>.
        /// </para>
        /// </exception>
        public virtual int Capacity
        {
            get
            {
                return _array.Length;
            }

            // Any real resize copies only the used slots into a new array of exactly the requested
            // length.
            set
            {
                if (value == _array.Length)
                {
                    return;
                }

                if (value < _count)
                {
                    throw new ArgumentOutOfRangeException("Capacity", value,
                        "Value cannot be less than Count.");
                }

                // A requested capacity of 0 (only possible when Count is 0) gives a 16-slot array,
                // so Capacity then reads 16.
                if (value == 0)
                {
                    _array = new qualelia.View.Utility.RECT[_defaultCapacity];
                    return;
                }

                qualelia.View.Utility.RECT[] newarr = new qualelia.View.Utility.RECT[value];
                Array.Copy(_array, newarr, _count);
                _array = newarr;
            }
        }

        /// <value>
        /// <para>
        /// The number of elements contained in the RectList.
        /// </para>
        /// </value>
        public virtual int Count
        {
            get
            {
                return _count;
            }
        }

        /// <value>
        /// <para><c>true</c> if the RectList has a fixed size; otherwise, <c>false</c>.</para>
        /// </value>
        public virtual bool IsFixedSize
        {
            get
            {
                return false;
            }
        }

        /// <remarks>
        /// <para>
        /// This method is an O(1) operation.
        /// </para>
        /// </remarks>
        /// <value>
        /// <para><c>true</c> if the RectList is read-only; otherwise, <c>false</c>.</para>
        /// </value>
        public virtual bool IsReadOnly
        {
            get { return false; }
        }

        /// <remarks>
        /// <para>
        /// To guarantee the synchronization of a RectList, all operations
        /// should be done through the wrapper returned by the
        /// <see cref="RectList.Synchronized"/> method,
        /// and the original RectList should not be accessed after construction
        /// of the synchronized wrapper.
        /// </para>
        /// <para>
        /// Any instance member that is not declared <c>static</c> (<c>Shared</c>
        /// in Visual Basic) is not guaranteed to be thread safe.
        /// </para>
        /// </remarks>
        /// <value>
        /// <para>
        /// <c>true</c> if access to the RectList is synchronized (thread safe); otherwise, <c>false</c>.
        /// </para>
        /// </value>
        public virtual bool IsSynchronized
        {
            get { return false; }
        }

        /// <value>
        ///	An object that can be used to synchronize access to the RectList.
        /// </value>
        public virtual object SyncRoot
        {
            get { return this; }
        }

        /// <exception cref="ArgumentOutOfRangeException">
        /// <para>
        /// <paramref name="index"/> is less than zero.
        /// </para>
        /// <para>- or -</para>
        /// <para>
        /// <paramref name="index"/> is equal to or greater than <see cref="Count"/>.
        /// </para>
        /// </exception>
        /// <value>
        /// The element at the specified index.
        /// </value>
        /// <remarks>
        /// <para>
        /// This method is an O(1) operation.
        /// </para>
        /// </remarks>
        public virtual qualelia.View.Utility.RECT this[int index]
        {
            get
            {
                ValidateIndex(index);
                return _array[index];
            }

            set
            {
                ValidateIndex(index);
                _version++;
                _array[index] = value;
            }
        }

        #endregion

        [Serializable]
        private sealed class Enumerator : IRECTEnumerator, IEnumerator
        {
            private readonly RectList _collection;
            private readonly int _version;
            private int _index;

            /// <summary>
            /// The version is captured here; any later change to the list makes MoveNext and Reset
            /// throw.
            /// </summary>
            internal Enumerator(RectList collection)
            {
                _collection = collection;
                _version = collection._version;
                // Starts before the first element; Current throws until MoveNext has been called.
                _index = -1;
            }

            public qualelia.View.Utility.RECT Current
            {
                get
                {
                    // The index is checked here, so Current throws once enumeration has moved past
                    // the end.
                    _collection.CheckEnumIndex(_index);
                    return _collection[_index];
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }

            public bool MoveNext()
            {
                _collection.CheckEnumVersion(_version);
                // The index keeps growing past Count; later Current calls throw instead of
                // returning stale data.
                return ++_index < _collection.Count;
            }

            public void Reset()
            {
                _collection.CheckEnumVersion(_version);
                _index = -1;
            }
        } // class Enumerator

        #region ReadOnly List Class

        [Serializable]
        private sealed class ReadOnlyList : RectList
        {
            private readonly RectList _collection;

            /// <summary>
            /// Built through the private Tag constructor so the base list gets no array; every
            /// member used must be overridden to forward to _collection.
            /// </summary>
            internal ReadOnlyList(RectList collection)
                : base(Tag.Default)
            {
                _collection = collection;
            }

            public override int Capacity
            {
                get
                {
                    return _collection.Capacity;
                }

                set
                {
                    throw new NotSupportedException(
                        "Read-only collections cannot be modified.");
                }
            }

            public override int Count
            {
                get
                {
                    return _collection.Count;
                }
            }

            public override bool IsFixedSize
            {
                get
                {
                    return true;
                }
            }

            public override bool IsReadOnly
            {
                get
                {
                    return true;
                }
            }

            public override bool IsSynchronized
            {
                get
                {
                    return _collection.IsSynchronized;
                }
            }

            public override qualelia.View.Utility.RECT this[int index]
            {
                get
                {
                    return _collection[index];
                }
                set
                {
                    throw new NotSupportedException(
                        "Read-only collections cannot be modified.");
                }
            }

            public override object SyncRoot
            {
                get
                {
                    return _collection.SyncRoot;
                }
            }

            public override int Add(qualelia.View.Utility.RECT value)
            {
                throw new NotSupportedException(
                    "Read-only collections cannot be modified.");
            }

            public override void AddRange(RectList collection)
            {
                throw new NotSupportedException(
                    "Read-only collections cannot be modified.");
            }

            public override void AddRange(qualelia.View.Utility.RECT[] array)
            {
                throw new NotSupportedException(
                    "Read-only collections cannot be modified.");
            }

            public override int BinarySearch(qualelia.View.Utility.RECT value)
            {
                return _collection.BinarySearch(value);
            }

            public override void Clear()
            {
                throw new NotSupportedException(
                    "Read-only collections cannot be modified.");
            }

            /// <summary>
            /// Wraps a clone of the inner list, so the copy is read-only too and no longer tracks
            /// the source.
            /// </summary>
            public override object Clone()
            {
                return new ReadOnlyList((RectList)_collection.Clone());
            }

            public override bool Contains(qualelia.View.Utility.RECT value)
            {
                return _collection.Contains(value);
            }

            public override void CopyTo(qualelia.View.Utility.RECT[] array)
            {
                _collection.CopyTo(array);
            }

            public override void CopyTo(qualelia.View.Utility.RECT[] array,
                int arrayIndex)
            {
                _collection.CopyTo(array, arrayIndex);
            }

            /// <summary>
            /// The enumerator belongs to the inner list, so changes made through the original list
            /// invalidate it.
            /// </summary>
            public override IRECTEnumerator GetEnumerator()
            {
                return _collection.GetEnumerator();
            }

            public override int IndexOf(qualelia.View.Utility.RECT value)
            {
                return _collection.IndexOf(value);
            }

            public override void Insert(int index, qualelia.View.Utility.RECT value)
            {
                throw new NotSupportedException(
                    "Read-only collections cannot be modified.");
            }

            public override void Remove(qualelia.View.Utility.RECT value)
            {
                throw new NotSupportedException(
                    "Read-only collections cannot be modified.");
            }

            public override void RemoveAt(int index)
            {
                throw new NotSupportedException(
                    "Read-only collections cannot be modified.");
            }

            public override void RemoveRange(int index, int count)
            {
                throw new NotSupportedException(
                    "Read-only collections cannot be modified.");
            }

            public override void Sort()
            {
                throw new NotSupportedException(
                    "Read-only collections cannot be modified.");
            }

            public override qualelia.View.Utility.RECT[] ToArray()
            {
                return _collection.ToArray();
            }

            public override void TrimToSize()
            {
                throw new NotSupportedException(
                    "Read-only collections cannot be modified.");
            }
        } // class ReadOnlyList

        #endregion

        #region Synchronized RectList Class

        [Serializable]
        private sealed class SyncList : RectList
        {
            // Need this for locking
            private readonly object _root;
            private readonly RectList _collection;

            /// <summary>
            /// Locks on the inner list's SyncRoot, so a second wrapper around the same list shares
            /// the lock.
            /// </summary>
            internal SyncList(RectList collection)
                : base(Tag.Default)
            {
                _root = collection.SyncRoot;
                _collection = collection;
            }

            public override int Capacity
            {
                get
                {
                    lock (_root)
                    {
                        return _collection.Capacity;
                    }
                }

                set
                {
                    lock (_root)
                    {
                        _collection.Capacity = value;
                    }
                }
            }

            public override int Count
            {
                get
                {
                    lock (_root)
                    {
                        return _collection.Count;
                    }
                }
            }

            public override bool IsFixedSize
            {
                get
                {
                    // Reads these flags without the lock, because the inner values never change.
                    return _collection.IsFixedSize;
                }
            }

            public override bool IsReadOnly
            {
                get
                {
                    return _collection.IsReadOnly;
                }
            }

            public override bool IsSynchronized
            {
                get
                {
                    return true;
                }
            }

            public override qualelia.View.Utility.RECT this[int index]
            {
                get
                {
                    lock (_root)
                    {
                        return _collection[index];
                    }
                }
                set
                {
                    lock (_root)
                    {
                        _collection[index] = value;
                    }
                }
            }

            public override object SyncRoot
            {
                get
                {
                    return _root;
                }
            }

            public override int Add(qualelia.View.Utility.RECT value)
            {
                lock (_root)
                {
                    return _collection.Add(value);
                }
            }

            public override void AddRange(RectList collection)
            {
                lock (_root)
                {
                    _collection.AddRange(collection);
                }
            }

            public override void AddRange(qualelia.View.Utility.RECT[] array)
            {
                lock (_root)
                {
                    _collection.AddRange(array);
                }
            }

            public override int BinarySearch(qualelia.View.Utility.RECT value)
            {
                lock (_root)
                {
                    return _collection.BinarySearch(value);
                }
            }

            public override void Clear()
            {
                lock (_root)
                {
                    _collection.Clear();
                }
            }

            public override object Clone()
            {
                lock (_root)
                {
                    return new SyncList((RectList)_collection.Clone());
                }
            }

            public override bool Contains(qualelia.View.Utility.RECT value)
            {
                lock (_root)
                {
                    return _collection.Contains(value);
                }
            }

            public override void CopyTo(qualelia.View.Utility.RECT[] array)
            {
                lock (_root)
                {
                    _collection.CopyTo(array);
                }
            }

            public override void CopyTo(qualelia.View.Utility.RECT[] array, int arrayIndex)
            {
                lock (_root)
                {
                    _collection.CopyTo(array, arrayIndex);
                }
            }

            /// <summary>
            /// Only the creation of the enumerator is locked; enumerating afterwards is not
            /// protected.
            /// </summary>
            public override IRECTEnumerator GetEnumerator()
            {
                lock (_root)
                {
                    return _collection.GetEnumerator();
                }
            }

            public override int IndexOf(qualelia.View.Utility.RECT value)
            {
                lock (_root)
                {
                    return _collection.IndexOf(value);
                }
            }

            public override void Insert(int index, qualelia.View.Utility.RECT value)
            {
                lock (_root)
                {
                    _collection.Insert(index, value);
                }
            }

            public override void Remove(qualelia.View.Utility.RECT value)
            {
                lock (_root)
                {
                    _collection.Remove(value);
                }
            }

            public override void RemoveAt(int index)
            {
                lock (_root)
                {
                    _collection.RemoveAt(index);
                }
            }

            public override void RemoveRange(int index, int count)
            {
                lock (_root)
                {
                    _collection.RemoveRange(index, count);
                }
            }

            public override void Sort()
            {
                lock (_root)
                {
                    _collection.Sort();
                }
            }

            public override qualelia.View.Utility.RECT[] ToArray()
            {
                lock (_root)
                {
                    return _collection.ToArray();
                }
            }

            public override void TrimToSize()
            {
                lock (_root)
                {
                    _collection.TrimToSize();
                }
            }
        } // class SyncList

        #endregion

        // Explicit definition to allow for Synchronized/ReadOnly
        private enum Tag
        {
            /// <summary>
            /// Only picks the private constructor that the wrapper classes use.
            /// </summary>
            Default
        }
    } // RectList
}
