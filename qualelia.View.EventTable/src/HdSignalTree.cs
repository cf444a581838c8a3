using System.Collections.Generic;
using qualelia.HD.Common;

namespace qualelia.View.EventTable
{
    /// <summary>
    /// The signal tree's info field filter test for signals that are not in a tree.
    /// </summary>
    internal static class HdSignalTree
    {
        internal static class HdTreeNodes
        {
            /// <summary>
            /// True when the signal passes every filtered info group of its store: its info value of
            /// the group (info ints "InfoField" + group) shares a bit with the group's mask.
            /// </summary>
            public static bool TestInfoFieldFilters(HdReaderSignal signal, HdReaderStore store, Dictionary<(string, int), int> masks)
            {
                if (masks == null)
                    return true;
                foreach (var pair in masks)
                {
                    if (pair.Key.Item1 != store.Id.StoreName)
                        continue;
                    List<int> values = signal.GetInfoInts("InfoField" + pair.Key.Item2);
                    if (values == null || !values.Exists(v => (v & pair.Value) != 0))
                        return false;
                }
                return true;
            }
        }
    }
}
