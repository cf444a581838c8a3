using System;

namespace qualelia.HD.Common
{
    /// <summary>
    /// Builds and takes apart the ids by which the clients name HD items:
    /// "hd|host|store|kind|subId" with an optional "|field" for event fields. kind is the
    /// HdChannelType number for signals, or a letter: M module, G group, F folder, P time period
    /// store, D dynamic event, * all events of a store. A signal's aggregate follows its sub id as
    /// ";A" and the aggregate number.
    /// </summary>
    public static class HdId
    {
        private const string Prefix = "hd";
        private const char Sep = '|';
        private const string AggregateTag = ";A";

        public static class ArchiveServerDataTypes
        {
            public const HdChannelType TimePeriod = HdChannelType.TimePeriodStore;
        }

        private static string Make(string host, string store, string kind, string sub, string field = null)
        {
            string id = Prefix + Sep + host + Sep + store + Sep + kind + Sep + sub;
            return field == null ? id : id + Sep + field;
        }

        private static string[] Split(string id)
        {
            if (!IsHdId(id))
                return null;
            string[] parts = id.Split(new[] { Sep }, 6);
            return parts.Length >= 5 ? parts : null;
        }

        private static string Part(string id, int index)
        {
            string[] parts = Split(id);
            return parts != null && parts.Length > index ? parts[index] : "";
        }

        public static bool IsHdId(string id) => id != null && id.StartsWith(Prefix + Sep, StringComparison.Ordinal);

        public static string GetServerHost(string id) => Part(id, 1);
        public static string GetStoreName(string id) => Part(id, 2);
        public static string GetSubId(string id) => Part(id, 4);
        public static string GetEventFieldName(string id) => Part(id, 5);

        public static HdChannelType GetType(string id)
        {
            string kind = Part(id, 3);
            switch (kind)
            {
                case "P": return HdChannelType.TimePeriodStore;
                case "D":
                case "*": return HdChannelType.Event;
            }
            return int.TryParse(kind, out int type) ? (HdChannelType)type : HdChannelType.Unknown;
        }

        public static HdChannelType GetChannelType(LogicalType type)
        {
            if (type == LogicalType.TimeAnalog) return HdChannelType.TimeAnalog;
            if (type == LogicalType.TimeDigital || type == LogicalType.TimeBitDec) return HdChannelType.TimeDigital;
            if (type == LogicalType.TimeText) return HdChannelType.TimeText;
            if (type == LogicalType.Event || type == LogicalType.DynEvent) return HdChannelType.Event;
            if (type == LogicalType.LengthAnalog) return HdChannelType.LengthAnalog;
            if (type == LogicalType.LengthDigital || type == LogicalType.LengthBitDec) return HdChannelType.LengthDigital;
            if (type == LogicalType.TimeCamera) return HdChannelType.TimeCamera;
            if (type == LogicalType.LengthCamera) return HdChannelType.LengthCamera;
            if (type == LogicalType.TimePeriod) return HdChannelType.TimePeriodStore;
            return HdChannelType.Unknown;
        }

        public static string GetId(string host, string store, HdChannelType type, string subId) =>
            Make(host, store, ((int)type).ToString(), subId);

        public static string GetId(string host, string store, HdReaderSignal signal, HdSignalAggregate aggregate)
        {
            string sub = GetSubIdWithoutAggregate(signal.Id);
            if (aggregate != HdSignalAggregate.Average)
                sub += AggregateTag + (int)aggregate;
            return GetId(host, store, signal.Type == LogicalType.DynEvent ? HdChannelType.Event : GetChannelType(signal.Type), sub);
        }

        /// <summary>
        /// The aggregate named at the end of an id or sub id; Average when none is named.
        /// </summary>
        public static HdSignalAggregate GetAggregate(string id)
        {
            int i = id?.LastIndexOf(AggregateTag, StringComparison.Ordinal) ?? -1;
            if (i >= 0 && int.TryParse(id.Substring(i + AggregateTag.Length).Split(Sep)[0], out int a))
                return (HdSignalAggregate)a;
            return HdSignalAggregate.Average;
        }

        private static string GetSubIdWithoutAggregate(string subId)
        {
            int i = subId?.LastIndexOf(AggregateTag, StringComparison.Ordinal) ?? -1;
            return i >= 0 ? subId.Substring(0, i) : subId;
        }

        /// <summary>
        /// Length signals name their location before a '/' in the sub id.
        /// </summary>
        public static string GetLocationName(string id)
        {
            string sub = GetSubId(id);
            int i = sub.IndexOf('/');
            return i > 0 ? sub.Substring(0, i) : "";
        }

        public static string GetEventId(string host, string store, string eventId) => GetId(host, store, HdChannelType.Event, eventId);
        public static string GetEventFieldId(string host, string store, string eventId, string field, bool numeric) =>
            Make(host, store, ((int)(numeric ? HdChannelType.EventNumericField : HdChannelType.EventTextField)).ToString(), eventId, field);
        public static string GetDynEventId(string host, string store, string eventId) => Make(host, store, "D", eventId);
        public static bool IsDynEvent(string id) => Part(id, 3) == "D";

        public static string GetAsteriskId(string host, string store) => Make(host, store, "*", "[*]");
        public static bool IsAsteriskId(string id) => Part(id, 3) == "*";

        public static string GetTimeModuleId(string host, string store, string module) => Make(host, store, "M", module);
        public static string GetTimeGroupId(string host, string store, string group) => Make(host, store, "G", group);

        public static string GetFolderId(string host, string store, string path) => Make(host, store, "F", path);
        public static bool IsFolderId(string id) => Part(id, 3) == "F";
        public static string GetFolder(string id) => IsFolderId(id) ? GetSubId(id) : "";

        public static string GetTimePeriodStoreId(string host, string store, string timePeriodName) => Make(host, store, "P", timePeriodName);
        public static string GetTimePeriodStoreId(HdReaderStore store, string timePeriodName) =>
            GetTimePeriodStoreId(store.Id.ServerHost, store.Id.StoreName, timePeriodName);
        public static string GetTimePeriodStoreName(string id) => Part(id, 3) == "P" ? GetSubId(id) : "";
    }
}
