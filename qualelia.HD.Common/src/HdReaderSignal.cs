/*
 * Gives every reader signal an id, its status flags and a multimap of string info fields, with
 * helpers that parse those values as ints, longs, floats or a revision number. Subclasses supply
 * Type and Text. TimeReaderSignal stores both, together with the X and Y data types, and reads a
 * module position from the info fields. Equality uses the id, type, text and flags, and hashing
 * uses the id alone, so signals can serve as dictionary keys. The KnownType list lets the
 * data-contract serializer recognise the listed subclasses where an HdReaderSignal is declared.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    [KnownType(typeof(IEventReaderSignal))]
    [KnownType(typeof(TimeReaderSignal))]
    [KnownType(typeof(EventReaderSignal))]
    [KnownType(typeof(DynEventReaderSignal))]
    [KnownType(typeof(DynEventFolder))]
    [KnownType(typeof(LengthReaderSignal))]
    public abstract class HdReaderSignal 
    {
        protected HdReaderSignal(string id, bool active, bool lastConfigured, bool attached)
        {
            this.id = id;
            this.active = active;
            this.attached = attached;
            this.lastConfigured = lastConfigured;
            infoFields = new Dictionary<string, List<string>>();
            // -1 marks the module, signal and sub-signal numbers as not yet assigned; these
            // properties are not data members.
            IdModuleNr = -1;
            IdSignalNr = -1;
            IdSubSignalNr = -1;
        }

        public abstract LogicalType Type { get; }
        public abstract HdSegmentText Text { get; }

        [DataMember] private string id;

        public string Id => id;

        public int IdModuleNr { get; set; } 
        public int IdSignalNr { get; set; }
        public int IdSubSignalNr { get; set; }

        [DataMember] private bool active;
        public bool Active => active;

        [DataMember] private bool lastConfigured;
        public bool LastConfigured => lastConfigured;

        [DataMember] private bool attached;
        public bool Attached => attached;

        [DataMember] protected Dictionary<string, List<string>> infoFields;

        /// <summary>
        /// Values pile up under one key in the order they are added; duplicates are kept.
        /// </summary>
        public void AddInfo(string key, string value)
        {
            infoFields.TryGetValue(key, out var found);
            if (found == null)
            {
                found = new List<string>(2);
                infoFields.Add(key, found);
            }

            found.Add(value);
        }

        public string[] InfoKeys
        {
            get
            {
                // Returns a snapshot array, so later AddInfo calls do not change an array already
                // handed out.
                string[] rv = new string[infoFields.Keys.Count];
                infoFields.Keys.CopyTo(rv, 0);
                return rv;
            }
        }

        /// <summary>
        /// Returns null for a null or unknown key. Each value is parsed with the invariant culture,
        /// so int.Parse throws on a value that is not an integer.
        /// </summary>
        public virtual List<int> GetInfoInts(string key)
        {
            List<string> values = null;
            if (key != null)
                infoFields.TryGetValue(key, out values);
            if (values == null)
                return null;
            var rv = new List<int>(values.Count);
            for (int i = 0; i < values.Count; i++)
            {
                rv.Add(int.Parse(values[i], CultureInfo.InvariantCulture));
            }
            return rv;
        }

        public List<int> GetInfoIntsSafe(string key)
        {
            List<int> ret = GetInfoInts(key);
            if (ret == null)
                return new List<int>();
            return ret;
        }

        public virtual long[] GetInfoLongs(string key)
        {
            List<string> values = null;
            if (key != null)
                infoFields.TryGetValue(key, out values);
            if (values == null)
                return null;
            long[] rv = new long[values.Count];
            for (int i = 0; i < values.Count; i++)
            {
                rv[i] = long.Parse(values[i], CultureInfo.InvariantCulture);
            }
            return rv;
        }

        public virtual float[] GetInfoFloats(string key)
        {
            List<string> values = null;
            if (key != null)
                infoFields.TryGetValue(key, out values);
            if (values == null)
                return null;
            float[] rv = new float[values.Count];
            for (int i = 0; i < values.Count; i++)
            {
                rv[i] = float.Parse(values[i], CultureInfo.InvariantCulture);
            }
            return rv;
        }

        /// <summary>
        /// Returns the list stored in infoFields itself, so changing it changes the signal's info.
        /// </summary>
        public virtual List<string> GetInfoStrings(string key)
        {
            List<string> ret = null;
            if (key != null)
                infoFields.TryGetValue(key, out ret);
            return ret;
        }

        public List<string> GetInfoStringsSafe(string key)
        {
            List<string> ret = GetInfoStrings(key);
            // The empty list is new and is not stored, so adding to it does not change the signal.
            if (ret == null)
                return new List<string>();
            return ret;
        }
        public ulong GetRevisionNumber()
        {
            // Only the first REV_NR value is read; a missing key or a value that does not parse
            // gives 0.
            ulong nr = 0;
            var nrStr = GetInfoStrings("REV_NR");
            if (nrStr != null && nrStr.Count > 0)
                ulong.TryParse(nrStr[0], out nr);
            return nr;
        }

        public Dictionary<string, List<string>> InfoFields => infoFields;

        /// <summary>
        /// Depends only on id, which Equals also requires to match, so equal signals always hash
        /// alike.
        /// </summary>
        public override int GetHashCode()
        {
            return id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Any object that is not an HdReaderSignal yields null here, so the result is false.
            var sig = obj as HdReaderSignal;
            if (sig == null)
                return false;
            // lastConfigured and the info fields are not compared, so signals that differ only in
            // these count as equal.
            return id == sig.Id && Type == sig.Type
                && active == sig.active && Text == sig.Text
                && attached == sig.attached;
        }

        public static readonly string[] KnownInfoKeys = { "MOD", "GRP", "GRPOS", "VISMIN", "VISMAX", "2D", "2DPOS", "REV_NR"};
    }
    [DataContract]
    public class TimeReaderSignal : HdReaderSignal
    {
        public TimeReaderSignal(string id, LogicalType type, HdSegmentText text,
            bool active, bool lastConfigured, bool attached, DataTypeX dataTypeX, DataTypeY dataTypeY)
            : base(id,active,lastConfigured,attached)
        {
            this.DataTypeX = dataTypeX;
            this.DataTypeY = dataTypeY;
            this.type = type;
            this.text = text;
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // Data-contract deserialization does not run the constructor, so the -1 "unassigned"
            // values set there are restored here.
            IdModuleNr = -1;
            IdSignalNr = -1;
            IdSubSignalNr = -1;
        }

        [DataMember]
        public DataTypeX DataTypeX { get; set; }
        [DataMember]
        public DataTypeY DataTypeY { get; set; }
        [DataMember]
        private LogicalType type;

        [DataMember]
        private HdSegmentText text;

        public override LogicalType Type => type;

        public override HdSegmentText Text => text;

        public int ModPos
        {
            get 
            {
                // The first MODPOS value is used, and int.MinValue means the key is absent or has
                // no values.
                var vals = GetInfoInts("MODPOS");
                if (vals != null && vals.Count > 0)
                    return vals[0];
                return int.MinValue;
            }
        }
    }
}
