using System;
using System.Collections;
using System.Collections.Generic;

namespace qualelia.View.HdQueries.Collections
{
    /// <summary>
    /// A set kept in the order of its comparer (default: the items' own comparison); an item that
    /// compares equal to one already held is not added again.
    /// </summary>
    public class OrderedSet<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();

        public OrderedSet() : this(Comparer<T>.Default) { }

        public OrderedSet(IComparer<T> comparer)
        {
            Comparer = comparer ?? Comparer<T>.Default;
        }

        /// <summary>
        /// Takes the items of another sequence; the comparer of a source set is kept.
        /// </summary>
        public OrderedSet(IEnumerable<T> source) : this((source as OrderedSet<T>)?.Comparer)
        {
            foreach (T item in source)
                TryAdd(item);
        }

        public IComparer<T> Comparer { get; }

        public int Count => items.Count;

        public T this[int index] => items[index];

        public bool TryAdd(T item)
        {
            int index = items.BinarySearch(item, Comparer);
            if (index >= 0)
                return false;
            items.Insert(~index, item);
            return true;
        }

        public T GetFirst() => items[0];

        public T GetLast() => items[items.Count - 1];

        public T RemoveFirst()
        {
            T item = items[0];
            items.RemoveAt(0);
            return item;
        }

        /// <summary>
        /// The items from the given one on (with or without it), in order.
        /// </summary>
        public OrderedSet<T> RangeFrom(T from, bool inclusive)
        {
            var result = new OrderedSet<T>(Comparer);
            foreach (T item in items)
            {
                int c = Comparer.Compare(item, from);
                if (c > 0 || (inclusive && c == 0))
                    result.items.Add(item);
            }
            return result;
        }

        public List<T> FindAll(Predicate<T> match) => items.FindAll(match);

        public void Clear() => items.Clear();

        public OrderedSet<T> Clone() => new OrderedSet<T>(this);

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}
