/*
 * Holds a lighter event signal with only an id, a name and the text, float and blob field names,
 * and compares and hashes them by value. Equals checks the name, then lengths, then contents, and
 * finally defers to the base class. GetHashCode folds the same parts with the FNV prime so that
 * equal signals hash alike.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    using Escaping = Utilities.Escaper;

    [DataContract]
    public class SlimEventWriterSignal : HdWriterSignal
    {
        /// <summary>
        /// These are public fields that callers can set to null; the length properties count a null
        /// array as 0.
        /// </summary>
        [DataMember]
        public string Name;
        [DataMember]
        public string[] TextFields;
        [DataMember]
        public string[] FloatFields;
        [DataMember]
        public string[] BlobFields;


        /// <summary>
        /// The arrays start empty rather than null.
        /// </summary>
        public SlimEventWriterSignal(string id, string name) : base(id)
        {
            Name = name;
            TextFields = Array.Empty<string>();
            FloatFields = Array.Empty<string>();
            BlobFields = Array.Empty<string>();
        }


        //RWStudio compatibility
        public override LogicalType TypeLogical { get { return LogicalType.Event; } }
        public int TextFieldLength => TextFields?.Length ?? 0;
        public int FloatFieldLength => FloatFields?.Length ?? 0;
        public int BlobFieldLength => BlobFields?.Length ?? 0;

        /// <summary>
        /// Beyond the base checks, requires only a non-null Name.
        /// </summary>
        public override bool IsValid()
        {
            if (!base.IsValid() || Name == null)
                return false;
            return true;
        }
        /// <summary>
        /// Expects equal lengths, which Equals checks first. A null on either side counts as a
        /// match.
        /// </summary>
        private static bool Equals(string[] a, string[] b)
        {
            if (a == null || b == null)
                return true;
            for (int i = 0; i < a.Length; ++i)
            {
                if (a[i] != b[i])
                    return false;
            }
            return true;
        }
        public override bool Equals(HdWriterSignal other)
        {
            if (ReferenceEquals(this, other))
                return true;
            var o = other as SlimEventWriterSignal;
            if (o == null)
                return false;
            // Names compare by ordinal string equality.
            if (!Name.Equals(o.Name))
                return false;
            if (TextFieldLength != o.TextFieldLength)
                return false;
            if (FloatFieldLength != o.FloatFieldLength)
                return false;
            if (BlobFieldLength != o.BlobFieldLength)
                return false;
            if (!Equals(TextFields, o.TextFields))
                return false;
            if (!Equals(FloatFields, o.FloatFields))
                return false;
            if (!Equals(BlobFields, o.BlobFields))
                return false;
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            // Uses the same multiply-then-XOR fold with the FNV prime, over the parts Equals
            // compares. A null Name contributes 0.
            return ((((((
                base.GetHashCode() * 16777619 ^
                (Name?.GetHashCode() ?? 0)) * 16777619 ^
                TextFieldLength.GetHashCode()) * 16777619 ^
                FloatFieldLength.GetHashCode()) * 16777619 ^
                BlobFieldLength.GetHashCode()) * 16777619 ^
                GetHashCode(TextFields)) * 16777619 ^
                GetHashCode(FloatFields)) * 16777619 ^
                GetHashCode(BlobFields);
        }
        /// <summary>
        /// Starts from the FNV offset basis. Null elements add 0 and a null array hashes to 0.
        /// </summary>
        private static int GetHashCode(IEnumerable<string> values)
        {
            if (values == null)
                return 0;
            int h = unchecked((int)2166136261);
            foreach (string value in values)
                h = unchecked((h * 16777619) ^ (value != null ? value.GetHashCode() : 0));
            return h;
        }
    }
}
