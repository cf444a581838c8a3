/*
 * Index-based set of the four units used to show retention time: Days 0, Weeks 1, Months 2 and
 * Years 3. The explicit int cast wraps any index in a new instance.
 */
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    public class TimeSpanUnit : Enumeration
    {
        private TimeSpanUnit(int index) : base() { this.index = index; }
        public static explicit operator TimeSpanUnit(int index) { return new TimeSpanUnit(index); }
        public static TimeSpanUnit Days = new TimeSpanUnit(0);
        public static TimeSpanUnit Weeks = new TimeSpanUnit(1);
        public static TimeSpanUnit Months = new TimeSpanUnit(2);
        public static TimeSpanUnit Years = new TimeSpanUnit(3);
    };
}
