/*
 * Abstract data-contract base for the information needed to reactivate a segment; its three
 * subtypes are registered so the serializer can round-trip them through the base type. It stores
 * three tick values, a segment id and a temporary flag that subclasses set, and only T_unknown and
 * Reactivated can be set from outside. Filename renders the segment id as eight uppercase hex
 * digits, so 255 gives 000000FF, and each subtype supplies its own CSV form.
 */
using System.Globalization;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    [KnownType(typeof(TimeSegmentReactivationInfo))]
    [KnownType(typeof(LengthSegmentReactivationInfo))]
    [KnownType(typeof(EventSegmentReactivationInfo))]
    public abstract class SegmentReactivationInfo
    {
        [DataMember]
        protected long t_unknown;
        [DataMember]
        protected long t_from;
        [DataMember]
        protected long t_to;
        [DataMember]
        protected int segment_id;
        [DataMember]
        protected bool temp;

        public abstract string ToCsv();

        public static char DefaultSeparator => ',';

        public long T_unknown
        {
            get => t_unknown;
            set => t_unknown = value;
        }

        public int Segment_id => segment_id;
        public long T_from => t_from;
        public long T_to => t_to;
        public bool Temp => temp;

        [DataMember]
        public bool Reactivated
        {
            get;
            set;
        }

        public string Filename => segment_id.ToString("X8", CultureInfo.InvariantCulture.NumberFormat);
    }
}
