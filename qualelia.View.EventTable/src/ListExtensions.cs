using System.Collections.Generic;

namespace qualelia.View.EventTable
{
    internal static class ListExtensions
    {
        /// <summary>
        /// The item at the index, when the index is in the list (command rules are kept by their index).
        /// </summary>
        public static bool TryGetValue<T>(this IList<T> list, int index, out T value)
        {
            bool found = index >= 0 && index < list.Count;
            value = found ? list[index] : default(T);
            return found;
        }
    }
}
