/*
 * Abstract base for ICollection<T>. Derived classes supply Clear, Remove, Count and the typed
 * enumerator, and this class builds Contains, CopyTo and non-generic enumeration on that
 * enumerator. Add throws unless a derived class overrides it, and IsReadOnly is always false.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace qualelia.HD.Common.Collections;

public abstract class CollectionBase<T> : ICollection<T>
{
    public abstract void Clear();

    public abstract bool Remove(T item);

    public abstract int Count { get; }

    public abstract IEnumerator<T> GetEnumerator();

    public virtual void Add(T item)
    {
        throw new NotImplementedException("This method must be overridden or re-implemented in the derived class.");
    }

    /// <summary>
    /// Scans the whole enumerator with the default equality comparer, so the cost grows with size;
    /// a derived class with faster lookup can override it.
    /// </summary>
    public virtual bool Contains(T item)
    {
        EqualityComparer<T> comparer = EqualityComparer<T>.Default;

        foreach (T target in this)
        {
            if (comparer.Equals(target, item))
            {
                return true;
            }
        }

        return false;
    }

    bool ICollection<T>.IsReadOnly => false;

    public void CopyTo(T[] array, int arrayIndex)
    {
        int count = Count;

        // An empty collection returns here before any argument check, so a null array or a bad
        // index is accepted in that case.
        if (count == 0)
        {
            return;
        }

        if (array == null)
        {
            throw new ArgumentNullException(nameof(array));
        }

        if (count < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(count), count, "The argument may not be less than zero.");
        }

        if (arrayIndex < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(arrayIndex), arrayIndex,
                "The argument may not be less than zero.");
        }

        // Example: Count 3 fits into a 5-slot array from index 2, since 3 is not greater than 5-2,
        // but throws from index 3.
        if (arrayIndex >= array.Length || count > array.Length - arrayIndex)
        {
            throw new ArgumentException("The array is too small to hold all of the items.", nameof(arrayIndex));
        }

        int index = arrayIndex;
        int copied = 0;

        foreach (T item in this)
        {
            // Stops after Count items even if the enumerator yields more, so writes never pass the
            // range checked above.
            if (copied >= count)
            {
                return;
            }

            array[index] = item;
            index++;
            copied++;
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        foreach (var item in this)
        {
            yield return item;
        }
    }
}
