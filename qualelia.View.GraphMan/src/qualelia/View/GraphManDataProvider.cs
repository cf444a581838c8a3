/*
 * Passes channel reference requests on to the host's data providers and can hold back removals.
 * Removals made between BeginRemoveReferences and EndRemoveReferences are queued and sent in a
 * single call once the outermost End is reached. Nested Begin and End pairs are counted, so only
 * the last End flushes the queue.
 */
using System;
using System.Collections.Generic;
using qualelia.Client.Data;
using qualelia.Client.View;

namespace qualelia.View
{
    internal class GraphManDataProvider : IDelayedDataProvider3
    {
        private readonly IViewHost3 host;
        /// <summary>
        /// The depth of nested Begin calls. While it is above zero, removals are queued.
        /// </summary>
        private int removeRefCounter;
        private readonly List<string> removeIds;

        public GraphManDataProvider(IViewHost3 host)
        {
            this.host = host;
            removeRefCounter = 0;
            removeIds = new List<string>();
        }

        public IChannelInfo[] AddReferences(string[] ids)
        {
            // Goes through the IChannelInfo2 overload and returns its array unchanged.
            AddReferencesEx(ids, out IChannelInfo2[] infos);
            return infos;
        }

        public void RemoveReferences(string[] ids)
        {
            if (removeRefCounter == 0)
            {
                host.DataProvider.RemoveReferences(ids);
                return;
            }
            // Queued ids are kept in order, duplicates included, and sent in one call.
            removeIds.AddRange(ids);
        }

        public bool IsDigital(string id)
        {
            return host.DataProvider.IsDigital(id);
        }

        public void AddReferencesEx(string[] ids, out IChannelInfo2[] infos)
        {
            // If the host offers no such provider, the result is an empty array rather than null.
            if (!(host.GetService(typeof (IDataProvider2)) is IDataProvider2 dp))
            {
                infos = Array.Empty<IChannelInfo2>();
                return;
            }
            dp.AddReferencesEx(ids, out infos);
        }

        public void AddReferencesEx(string[] ids, out IChannelInfo3[] infos)
        {
            if (!(host.GetService(typeof (IDataProvider3)) is IDataProvider3 dp))
            {
                infos = Array.Empty<IChannelInfo3>();
                return;
            }
            dp.AddReferencesEx(ids, out infos);
        }

        public void BeginRemoveReferences()
        {
            removeRefCounter++;
        }

        public void EndRemoveReferences()
        {
            removeRefCounter--;
            // Example: Begin, Begin, Remove(a), End leaves a queued at depth 1. The next End drops
            // the depth to 0 and removes a, then clears the queue.
            if (removeRefCounter == 0 && removeIds.Count > 0)
            {
                host.DataProvider.RemoveReferences(removeIds.ToArray());
                removeIds.Clear();
            }
        }
    }
}
