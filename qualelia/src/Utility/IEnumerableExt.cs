/*
 * Extension helpers that wrap a single item as a one-element lazy sequence and remove a list's
 * last element, doing nothing on an empty list.
 */
using System.Collections.Generic;

namespace qualelia.Utility
{
    public static class IEnumerableExt
    {
        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            yield return item;
        }

        public static void RemoveLastIfAny<T>(this List<T> items)
        {
            if (items.Count != 0)
            {
                items.RemoveAt(items.Count - 1);
            }
        }

    }
}
