/*
 * Declares an event trigger that is enabled by a selected-event count, switched active or
 * inactive, loaded with one or many local event items, and stores one back under a property name.
 */
using qualelia.HD.Common;
using System.Collections.Generic;


namespace qualelia.HD.Client.Interfaces
{
    public interface IEventTrigger
    {
        void SetEnabled(int selectedEventCount);

        void SetActive(bool active);

        void LoadSignal(LocalEventData localEventData);

        void LoadSignals(IEnumerable<LocalEventData> localEventsignals);

        LocalEventData StoreSignal(LocalEventData localEventData, string propertyName);
    }
}
