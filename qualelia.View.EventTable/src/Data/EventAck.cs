using qualelia.HD.Common;

namespace qualelia.View.EventTable
{
    /// <summary>
    /// The acknowledge states as the ack column's check box shows them: checked, grayed (sent,
    /// waiting for the server) and unchecked.
    /// </summary>
    internal static class EventAck
    {
        public const EventState Acknowledged = EventState.Acknowledged;
        public const EventState NoEvent = EventState.Pending;
        public const EventState None = EventState.NotAcknowledged;
    }
}
