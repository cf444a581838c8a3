using System;
using System.Collections.Generic;
using qualelia.HD.Common;

namespace qualelia.View.EventTable.Data
{
    /// <summary>
    /// The live (or alarm, or pareto) request state of one event store: its subset, the server's
    /// subset and request ids and how far events were received.
    /// </summary>
    public class LiveStoreData
    {
        public LiveStoreData(EventStoreSubset subset)
        {
            Subset = subset;
        }

        public EventStoreSubset Subset { get; set; }

        /// <summary>
        /// -1: none yet, -2: asked for, else the server's subset id.
        /// </summary>
        public int SubsetId { get; set; } = -1;

        /// <summary>
        /// The running periodic request, -1 for none.
        /// </summary>
        public int RequestId { get; set; } = -1;

        /// <summary>
        /// Extra requests of the store (signal updates) whose responses belong to it too.
        /// </summary>
        public List<int> RequestIds { get; } = new List<int>();

        /// <summary>
        /// The time of the newest event received.
        /// </summary>
        public long ReceiveTime { get; set; } = DateTime.MinValue.Ticks;

        /// <summary>
        /// The store's last advance stamp; DateTime.MaxValue.Ticks until one arrived.
        /// </summary>
        public long AdvanceTime { get; set; } = DateTime.MaxValue.Ticks;

        public bool AllowAutoCommands { get; set; }
    }
}
