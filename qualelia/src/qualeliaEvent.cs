/*
 * Represents one logged message with a source, a description, a type and a timestamp. An event can
 * be built from explicit values, from a Windows EventLogEntry, or by copying another event. Only
 * Description can change after construction.
 */
using System;
using System.Diagnostics;

namespace qualelia
{

    [Serializable]
    public class qualeliaEvent
    {
        qualeliaMessageType _type;
        string _source;
        string _description;
        DateTime _datetime;

        public qualeliaEvent(string src, string description, qualeliaMessageType type)
        {
            _source = src;
            _description = description;
            _type = type;
            // Stamps the local time of construction, not the time the message arose.
            _datetime = DateTime.Now;
        }

        public qualeliaEvent(string src, string description, qualeliaMessageType type, DateTime datetime)
        {
            _source = src;
            _description = description;
            _type = type;
            _datetime = datetime;
        }

        public qualeliaEvent(string source, EventLogEntry entry)
        {
            _source = source;
            _description = entry.Message;
            _datetime = entry.TimeGenerated;
            // Entry types other than Error, Information and Warning, such as the audit types,
            // become Info.
            switch (entry.EntryType)
            {
                case EventLogEntryType.Error:
                    _type = qualeliaMessageType.Error;
                    break;
                case EventLogEntryType.Information:
                    _type = qualeliaMessageType.Info;
                    break;
                case EventLogEntryType.Warning:
                    _type = qualeliaMessageType.Warning;
                    break;
                default:
                    _type = qualeliaMessageType.Info;
                    break;
            }
        }

        /// <summary>
        /// Copies through the public properties; Time returns the full timestamp, so nothing is
        /// lost in the copy.
        /// </summary>
        public qualeliaEvent(qualeliaEvent srcEvent)
        {
            _source = srcEvent.Source;
            _description = srcEvent.Description;
            _type = srcEvent.Type;
            _datetime = srcEvent.Time;
        }

        public System.DateTime Date
        {
            // Strips the time of day: an event at 14:30 returns the same day at midnight, with the
            // same DateTimeKind.
            get { return _datetime.Date; }
        }

        public System.DateTime Time
        {
            get { return _datetime; }
        }

        public qualeliaMessageType Type
        {
            get { return _type; }
        }
        
        public string Source
        {
            get { return _source; }
        }

        public String Description
        {
            get { return _description; }
            set { _description = value; }
        }
    }
}
