/*
 * Index-based enumeration of store kinds: four known values at 0 to 3, plus Unknown at -1. Each
 * value has a display name and a separate SNMP label. Casts from int or byte create new instances
 * without any range check, so IsKnown is how callers test whether an index maps to a known kind.
 */
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    public class HdStoreType : Enumeration
    {
        private HdStoreType(int index) : base()
        {
            this.index = index;
        }

        /// <summary>
        /// Relies on Unknown being the last entry in All. With five entries the known range is 0 to
        /// 3, so any new kind must be inserted before Unknown.
        /// </summary>
        public bool IsKnown()
        {
            return (index >= 0 && index <= All.Length - 2);
        }

        public static explicit operator HdStoreType(int index)
        {
            return new HdStoreType(index);
        }

        public static explicit operator HdStoreType(byte index)
        {
            return new HdStoreType(index);
        }

        public override string ToString()
        {
            switch (index)
            {
                case 0: return "Time";
                case 1: return "Event";
                case 2: return "Length";
                case 3: return "DynEvent";
                default: return "Unknown";
            }
        }

        public string ToStringForSnmp()
        {
            // Only DynEvent gets a different SNMP label. Every other index, including unknown
            // ones, reuses ToString.
            if (index == 3)
                return "Alarms/Events";
            return ToString();
        }

        public static HdStoreType Unknown = new HdStoreType(-1);
        public static HdStoreType Time = new HdStoreType(0);
        public static HdStoreType Event = new HdStoreType(1);
        public static HdStoreType Length = new HdStoreType(2);
        public static HdStoreType DynEvent = new HdStoreType(3);
        public static HdStoreType[] All = new HdStoreType[] { Time, Event, Length, DynEvent, Unknown };
    }
}
