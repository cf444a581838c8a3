/*
 * Serializable, index-based set of three memory profiles: Low 0, Medium 1 and High 2. The explicit
 * int cast wraps any index in a new instance without checking it.
 */
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    public class HdMemoryProfile : Enumeration
    {
        private HdMemoryProfile(int index) : base() { this.index = index; }
        public static explicit operator HdMemoryProfile(int index) { return new HdMemoryProfile(index); }
        public static HdMemoryProfile Low = new HdMemoryProfile(0);
        public static HdMemoryProfile Medium = new HdMemoryProfile(1);
        public static HdMemoryProfile High = new HdMemoryProfile(2);
    }
}
