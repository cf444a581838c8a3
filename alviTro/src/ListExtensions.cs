/*
 * Adds a binary search over any IList by a key taken from each item, with default or
 * caller-supplied ordering.
 */
using System;
using System.Collections.Generic;

namespace cytaRio.Shared
{
    public static class ListExtensions
    {
        public static int BinarySearch<T, TKey>(this IList<T> list, TKey key, Func<T, TKey> keySelector)
            where TKey : IComparable<TKey>
        {
            return list.BinarySearch(key, keySelector, (k1, k2) => k1.CompareTo(k2));
        }

        /// <summary>
        /// The list must be sorted ascending by the comparer. Returns a matching index, or the
        /// bitwise complement of the insertion point. Example: keys [1, 3, 5] and key 4 end with
        /// minIndex 2, giving ~2 = -3; an empty list gives -1.
        /// </summary>
        public static int BinarySearch<T, TKey>(this IList<T> list, TKey key, Func<T, TKey> keySelector, Comparison<TKey> comparer)
        {
            int minIndex = 0;
            int maxIndex = list.Count - 1;

            while (minIndex <= maxIndex)
            {
                int middleIndex = minIndex + (maxIndex - minIndex) / 2;
                TKey middleKey = keySelector(list[middleIndex]);

                int comparisonResult = comparer(middleKey, key);

                if (comparisonResult > 0)
                {
                    maxIndex = middleIndex - 1;
                }
                else if (comparisonResult < 0)
                {
                    minIndex = middleIndex + 1;
                }
                else
                {
                    return middleIndex;
                }
            }

            return ~minIndex;
        }
    }
}
