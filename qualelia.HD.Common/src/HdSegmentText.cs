using System;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    /// <summary>
    /// The texts of a signal in a segment: name, two comments and unit.
    /// </summary>
    [Serializable]
    [DataContract]
    public class HdSegmentText : IEquatable<HdSegmentText>, IComparable<HdSegmentText>
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Comment1 { get; set; }
        [DataMember]
        public string Comment2 { get; set; }
        [DataMember]
        public string Unit { get; set; }

        public HdSegmentText() : this("", "", "", "") { }

        public HdSegmentText(string name) : this(name, "", "", "") { }

        public HdSegmentText(string name, string comment1, string comment2, string unit)
        {
            Name = name;
            Comment1 = comment1;
            Comment2 = comment2;
            Unit = unit;
        }

        public HdSegmentText(HdSegmentText other)
            : this(other?.Name, other?.Comment1, other?.Comment2, other?.Unit)
        {
        }

        public bool Equals(HdSegmentText other) =>
            other != null && Name == other.Name && Comment1 == other.Comment1 && Comment2 == other.Comment2 && Unit == other.Unit;

        public override bool Equals(object obj) => Equals(obj as HdSegmentText);

        public static bool operator ==(HdSegmentText a, HdSegmentText b) => Equals(a, b);

        public static bool operator !=(HdSegmentText a, HdSegmentText b) => !Equals(a, b);

        public override int GetHashCode() => (Name ?? "").GetHashCode() ^ (Unit ?? "").GetHashCode();

        public int CompareTo(HdSegmentText other)
        {
            if (other == null)
                return 1;
            int c = string.Compare(Name, other.Name, StringComparison.Ordinal);
            if (c == 0) c = string.Compare(Comment1, other.Comment1, StringComparison.Ordinal);
            if (c == 0) c = string.Compare(Comment2, other.Comment2, StringComparison.Ordinal);
            if (c == 0) c = string.Compare(Unit, other.Unit, StringComparison.Ordinal);
            return c;
        }

        public override string ToString() => Name;
    }
}
