using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace qualelia.View.HdQueries.Collections
{
    /// <summary>
    /// A set kept in the order of its comparer, with index access: the tables keep their live and
    /// query rows in it (an item the comparer finds equal to one in the set is not added twice).
    /// </summary>
    public class OrderedSet<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();

        public OrderedSet() : this(Comparer<T>.Default)
        {
        }

        public OrderedSet(IComparer<T> comparer)
        {
            Comparer = comparer ?? Comparer<T>.Default;
        }

        /// <summary>
        /// Takes the items of another sequence; the comparer of a source set is kept.
        /// </summary>
        public OrderedSet(IEnumerable<T> collection) : this(collection, (collection as OrderedSet<T>)?.Comparer)
        {
        }

        public OrderedSet(IEnumerable<T> collection, IComparer<T> comparer) : this(comparer)
        {
            foreach (T item in collection)
                TryAdd(item);
        }

        public IComparer<T> Comparer { get; }

        public int Count => items.Count;

        public T this[int index] => items[index];

        private int Find(T item) => items.BinarySearch(item, Comparer);

        public bool TryAdd(T item)
        {
            int index = Find(item);
            if (index >= 0)
                return false;
            items.Insert(~index, item);
            return true;
        }

        public void Add(T item) => TryAdd(item);

        /// <summary>
        /// The item of the set the comparer finds equal to the given one.
        /// </summary>
        public bool TryGetItem(T item, ref T found)
        {
            int index = Find(item);
            if (index < 0)
                return false;
            found = items[index];
            return true;
        }

        public bool Contains(T item) => Find(item) >= 0;

        public bool Remove(T item)
        {
            int index = Find(item);
            if (index < 0)
                return false;
            items.RemoveAt(index);
            return true;
        }

        public void RemoveMany(IEnumerable<T> collection)
        {
            foreach (T item in collection.ToList())
                Remove(item);
        }

        public T GetFirst() => items[0];

        public T GetLast() => items[items.Count - 1];

        public T RemoveFirst()
        {
            T first = items[0];
            items.RemoveAt(0);
            return first;
        }

        /// <summary>
        /// The items from the given one on (itself included or not), in order.
        /// </summary>
        public OrderedSet<T> RangeFrom(T from, bool inclusive)
        {
            return new OrderedSet<T>(items.Where(i => inclusive ? Comparer.Compare(i, from) >= 0 : Comparer.Compare(i, from) > 0), Comparer);
        }

        public List<T> FindAll(Predicate<T> match) => items.FindAll(match);

        public void Clear() => items.Clear();

        public OrderedSet<T> Clone() => new OrderedSet<T>(items, Comparer);

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}
