/*
 * Index-based enumeration of sub-store kinds, with TimePeriod at 0 and Unknown at -1. Casts from
 * int or byte wrap any index without checking it, and ToString maps every index other than 0 to
 * "Unknown".
 */
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    public class HdSubStoreType : Enumeration
    {
        private HdSubStoreType(int index)
            : base()
        {
            this.index = index;
        }

        /// <summary>
        /// All holds TimePeriod and Unknown, so the known range is index 0 alone. -1 and any index
        /// above 0 are not known.
        /// </summary>
        public bool IsKnown()
        {
            return (index >= 0 && index <= All.Length - 2);
        }

        public static explicit operator HdSubStoreType(int index)
        {
            return new HdSubStoreType(index);
        }

        public static explicit operator HdSubStoreType(byte index)
        {
            return new HdSubStoreType(index);
        }

        public override string ToString()
        {
            switch (index)
            {
                case 0: return "TimePeriod";
                default: return "Unknown";
            }
        }

        public static HdSubStoreType Unknown = new HdSubStoreType(-1);
        public static HdSubStoreType TimePeriod = new HdSubStoreType(0);

        public static HdSubStoreType[] All = new HdSubStoreType[] { TimePeriod, Unknown };
    }
}
