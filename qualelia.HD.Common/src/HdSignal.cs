/*
 * Describes signals that a writer produces and the pieces around them. A shared base keeps two
 * keyed maps of ordered value lists: string "info fields" and integer "linked fields". Writer
 * signals add an id, logical and data types, text, and a linear gain/offset. Time and length
 * variants add a timebase or lengthbase, and bit-decoded variants point at a "[B]"-prefixed shared
 * buffer. Equality runs down the hierarchy: each override checks its own fields, then calls
 * base.Equals, ending in an order-sensitive comparison of both maps. Hash codes fold fields with
 * multiply-by-16777619 then XOR. Writer profiles, with three built-in negative-id defaults, and an
 * XML-persisted graph binding complete the set.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    /// <summary>
    /// Basic signal; same for reading and writing
    /// </summary>
    [DataContract]
    public abstract class InfoFieldMap : IEquatable<InfoFieldMap>
    {
        #region access inforfields

        /// <summary>
        /// Each key maps to an ordered list of ints. A subclass supplies the dictionary, and every
        /// accessor below reads and changes it in place, so the map owns these lists.
        /// </summary>
        protected abstract System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<int>> LinkedFields
        {
            get;
        }
        /// <summary>
        /// Each key maps to an ordered list of strings. Numbers are stored in invariant culture and
        /// booleans as "1"/"0", so the typed getters below can parse them back.
        /// </summary>
        protected abstract System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> InfoFields
        {
            get;
        }

        /// <summary>
        /// Returns a new array of the current keys, so callers can add or remove fields while
        /// walking it without disturbing dictionary enumeration.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public string[] InfoKeys
        {
            get
            {
                string[] keys = new string[InfoFields.Keys.Count];
                InfoFields.Keys.CopyTo(keys, 0);
                return keys;
            }
        }

        /// <summary>
        /// Appends to the list for the key, creating a list of capacity 2 on first use. Repeated
        /// keys accumulate: adding "GRP_T"="a" and then "b" gives ["a","b"], read back as index 0
        /// and 1. A null key makes the dictionary throw.
        /// </summary>
        public void AddInfoField(string key, string value)
        {
            System.Collections.Generic.List<string> vals;
            InfoFields.TryGetValue(key, out vals);
            if (vals == null)
            {
                vals = new System.Collections.Generic.List<string>(2);
                InfoFields.Add(key, vals);
            }
            vals.Add(value);
        }

        /// <summary>
        /// Invariant formatting stores 1.5 as "1.5" under any current culture, which is the form
        /// the double overload of TryGetInfoField parses.
        /// </summary>
        public void AddInfoField(string key, double value)
        {
            AddInfoField(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void AddInfoField(string key, int value)
        {
            AddInfoField(key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Booleans are stored as "1" or "0"; the bool getter treats only "1" as true.
        /// </summary>
        public void AddInfoField(string key, bool value)
        {
            AddInfoField(key, value ? "1" : "0");
        }

        /// <summary>
        /// Overwrites an existing entry and never appends. Returns false when the key is absent or
        /// the index is past the end: a two-value list accepts index 0 or 1, but 2 fails without
        /// growing the list.
        /// </summary>
        public bool TrySetInfoField(string key, int index, string value)
        {
            System.Collections.Generic.List<string> vals;
            InfoFields.TryGetValue(key, out vals);

            if (vals == null || index >= vals.Count)
                return false;

            vals[index] = value;
            return true;
        }

        public bool TrySetInfoField(string key, int index, bool value)
        {
            return TrySetInfoField(key, index, value ? "1" : "0");
        }

        public bool TrySetInfoField(string key, int index, double value)
        {
            return TrySetInfoField(key, index, value.ToString(CultureInfo.InvariantCulture));
        }

        public bool TrySetInfoField(string key, int index, int value)
        {
            return TrySetInfoField(key, index, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so changes the caller makes alter this map.
        /// Returns null when the key is absent; TimeWriterSignal uses that null to detect a missing
        /// key.
        /// </summary>
        public System.Collections.Generic.List<string> GetInfoFields(string key)
        {
            System.Collections.Generic.List<string> vals;
            InfoFields.TryGetValue(key, out vals);
            return vals;
        }

        /// <summary>
        /// Base string lookup; the typed overloads below call it first and then convert the text.
        /// </summary>
        public bool TryGetInfoField(string key, int index, out string value)
        {
            value = null;
            System.Collections.Generic.List<string> vals;
            if (!InfoFields.TryGetValue(key, out vals) || index >= vals.Count)
                return false;

            value = vals[index];
            return true;
        }

        /// <summary>
        /// Fails with value 0 when the entry is missing or unparsable. NumberStyles.Float allows a
        /// sign, a decimal point and an exponent but no group separators, so "1e3" parses and "1,5"
        /// fails.
        /// </summary>
        public bool TryGetInfoField(string key, int index, out double value)
        {
            value = 0;
            if (!TryGetInfoField(key, index, out string valueString))
                return false;

            if (!double.TryParse(valueString, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return false;

            return true;
        }

        /// <summary>
        /// NumberStyles.Integer allows only whitespace and a leading sign, so "42" parses while
        /// "4.0" fails and leaves value 0.
        /// </summary>
        public bool TryGetInfoField(string key, int index, out int value)
        {
            value = 0;
            if (!TryGetInfoField(key, index, out string valueString))
                return false;

            if (!int.TryParse(valueString, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                return false;

            return true;
        }

        /// <summary>
        /// Any stored text other than exactly "1" reads as false, including "true". A true return
        /// only means the entry exists, not that the value is true.
        /// </summary>
        public bool TryGetInfoField(string key, int index, out bool value)
        {
            value = false;
            if (!TryGetInfoField(key, index, out string valueString))
                return false;

            value = valueString == "1";

            return true;
        }

        /// <summary>
        /// Drops every value under the key at once; an absent key is a no-op.
        /// </summary>
        public void RemoveInfoFields(string key)
        {
            InfoFields.Remove(key);
        }

        /// <summary>
        /// Clears first, so a null source leaves the info map empty. Each list is copied, so later
        /// changes to the source's lists do not reach this object.
        /// </summary>
        public void CopyInfoFields(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> other)
        {
            InfoFields.Clear();
            if (other == null)
                return;

            foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<string>> kv in other)
                InfoFields[kv.Key] = new System.Collections.Generic.List<string>(kv.Value);
        }

        /// <summary>
        /// Snapshot of the linked keys, built the same way as InfoKeys.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public string[] LinkedKeys
        {
            get
            {
                string[] keys = new string[LinkedFields.Keys.Count];
                LinkedFields.Keys.CopyTo(keys, 0);
                return keys;
            }
        }

        /// <summary>
        /// Same accumulate-per-key behaviour as AddInfoField, for integer values.
        /// </summary>
        public void AddLinkedField(string key, int value)
        {
            System.Collections.Generic.List<int> vals;
            LinkedFields.TryGetValue(key, out vals);
            if (vals == null)
            {
                vals = new System.Collections.Generic.List<int>(2);
                LinkedFields.Add(key, vals);
            }
            vals.Add(value);
        }

        /// <summary>
        /// Live list or null, exactly like GetInfoFields.
        /// </summary>
        public System.Collections.Generic.List<int> GetLinkedField(string key)
        {
            System.Collections.Generic.List<int> vals;
            LinkedFields.TryGetValue(key, out vals);
            return vals;
        }

        public void RemoveLinkedField(string key)
        {
            LinkedFields.Remove(key);
        }

        /// <summary>
        /// Replaces all linked fields with copies of the source lists; a null source leaves the map
        /// empty.
        /// </summary>
        public void CopyLinkedFields(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<int>> other)
        {
            LinkedFields.Clear();
            if (other == null)
                return;

            foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<int>> kv in other)
                LinkedFields[kv.Key] = new System.Collections.Generic.List<int>(kv.Value);
        }

        /// <summary>
        /// Counts are compared first. Every key here must then exist in the other map, so equal
        /// counts mean identical key sets. Values must match position by position, with ordinal
        /// string equality: ["a","b"] and ["b","a"] are unequal.
        /// </summary>
        public bool Equals(InfoFieldMap other)
        {
            if (other == null)
                return false;

            // the fields are not sorted or unique...
            // this will only work when the two equal objects have been build exactly the same way

            if (InfoFields.Count != other.InfoFields.Count)
                return false;
            // Linked maps must also have the same number of keys before the per-key comparison
            // below.
            if (LinkedFields.Count != other.LinkedFields.Count)
                return false;

            foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<string>> kv in InfoFields)
            {
                if (!other.InfoFields.ContainsKey(kv.Key))
                    return false;

                System.Collections.Generic.List<string> otherVals = other.InfoFields[kv.Key];
                if (kv.Value.Count != otherVals.Count)
                    return false;

                for (int i = 0; i < kv.Value.Count; i++)
                {
                    if (kv.Value[i] != otherVals[i])
                        return false;
                }
            }
            // Same position-by-position check for the integer lists. Any difference in count, key
            // or value ends the comparison with false.
            foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.List<int>> kv in LinkedFields)
            {
                if (!other.LinkedFields.ContainsKey(kv.Key))
                    return false;

                System.Collections.Generic.List<int> otherVals = other.LinkedFields[kv.Key];
                if (kv.Value.Count != otherVals.Count)
                    return false;

                for (int i = 0; i < kv.Value.Count; i++)
                {
                    if (kv.Value[i] != otherVals[i])
                        return false;
                }
            }
            return true;
        }

        #endregion // access inforfields
    }

    /// <summary>
    /// Adds the id and owns the private serialized dictionaries that back the InfoFieldMap
    /// accessors. Equality is id first, then field contents.
    /// </summary>
    [DataContract]
    public abstract class HdWriterSignal : InfoFieldMap, IEquatable<HdWriterSignal>
    {
        /// <summary>
        /// A null id from the constructor becomes an empty string, so ToString and GetHashCode have
        /// a value, while IsValid reports such a signal as invalid.
        /// </summary>
        protected HdWriterSignal(string id)
        {
            this.id = id ?? string.Empty;

            linkedFields = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<int>>();
            infoFields = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();
        }

        #region access

        public abstract LogicalType TypeLogical
        {
            get;
        }

        public string Id
        {
            get => id;
            set => id = value;
        }

        /// <summary>
        /// Subclasses extend this with &amp;&amp;, so a signal with an empty id is invalid at every
        /// level.
        /// </summary>
        public virtual bool IsValid()
        {
            return !string.IsNullOrEmpty(id);
        }

        #endregion //access

        #region access inforfields

        /// <summary>
        /// Sealed, so no subclass can swap the storage; the serialized fields are always the
        /// dictionaries that the accessors change.
        /// </summary>
        protected sealed override System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> InfoFields => infoFields;

        protected sealed override System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<int>> LinkedFields => linkedFields;

        #endregion // access inforfields

        #region overrides

        /// <summary>
        /// Hashes only the id. Equal signals always share an id, so this stays consistent with
        /// Equals even though Equals checks more.
        /// </summary>
        public override int GetHashCode()
        {
            return id.GetHashCode();
        }

        public override string ToString()
        {
            return id;
        }

        /// <summary>
        /// Routes object equality through the virtual typed Equals, so the most-derived override
        /// decides.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as HdWriterSignal);
        }

        /// <summary>
        /// Compares the id, then hands over to InfoFieldMap.Equals for the two maps. Derived
        /// overrides reach this last, after their own fields.
        /// </summary>
        public virtual bool Equals(HdWriterSignal other)
        {
            if (other == null)
                return false;

            if (other.id != id)
                return false;

            return base.Equals(other);
        }

        #endregion // overrides

        [DataMember]
        private string id;
        [DataMember]
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<int>> linkedFields;
        [DataMember]
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> infoFields;

        /// <summary>
        /// Key names recognised for linked fields. LengthWriterSignal declares an array with the
        /// same name that hides this one when accessed through that type.
        /// </summary>
        public static readonly string[] KnownLinkedKeys =
        {
            "MOD", "GRP", "2D"
        };

        public static readonly string[] KnownInfoKeys =
        {
            "GRPOS", "VISMIN", "VISMAX",
            "MOD_T", "SUBMOD", "SUBMOD_T",
            "2DPOS", "GRP_T"
        };
    }


    /// <summary>
    /// Adds logical type, data type, text and a linear gain/offset pair to the id and field maps.
    /// </summary>
    [DataContract]
    public abstract class BaseWriterSignal : HdWriterSignal
    {
        /// <summary>
        /// Gain 1 and offset 0 make a new signal unscaled, so IsScaled returns false until one of
        /// them is changed.
        /// </summary>
        public BaseWriterSignal(string id, LogicalType logicType, DataType dataType, HdSegmentText text)
            : base(id)
        {
            this.logicType = logicType;
            this.dataType = dataType;
            this.text = text;

            gain = 1.0;
            offset = 0.0;
        }

        #region access

        /// <summary>
        /// Defaults to the signal id; bit-decoded subclasses override it to name the shared decoder
        /// buffer instead.
        /// </summary>
        public virtual string BufferId => Id;

        public override LogicalType TypeLogical => logicType;

        public DataType TypeData { get => dataType; set => dataType = value; }

        public HdSegmentText Text => text;

        public double Gain
        {
            get => gain;
            // NaN, infinity and zero are replaced by 1.0, so this setter never stores a zero gain:
            // setting 0 stores 1.0, and setting 2.5 stores 2.5.
            set => gain = double.IsNaN(value) || double.IsInfinity(value) || value == 0 ? 1.0 : value;
        }
        public double Offset
        {
            get => offset;
            // NaN and infinity become 0.0; any finite value, zero included, is kept as given.
            set => offset = double.IsNaN(value) || double.IsInfinity(value) ? 0.0 : value;
        }

        /// <summary>
        /// Scaled means gain differs from 1 or offset from 0: gain 2 with offset 0 gives true, gain
        /// 1 with offset 0 gives false. A zero gain, reachable only through the protected field,
        /// counts as unscaled.
        /// </summary>
        public bool IsScaled()
        {
            if (gain == 0)
                return false;

            return (gain != 1.0) || (offset != 0.0);
        }

        #endregion //access

        #region overrides

        /// <summary>
        /// Checks text, logical type, data type, gain and offset, with exact double comparison,
        /// then falls through to the id and field-map comparison.
        /// </summary>
        public override bool Equals(HdWriterSignal other)
        {
            if (!(other is BaseWriterSignal signal))
                return false;

            if (!signal.text.Equals(text))
                return false;

            if (signal.logicType != logicType)
                return false;

            if (!signal.dataType.Equals(dataType))
                return false;

            if (signal.gain != gain)
                return false;

            if (signal.offset != offset)
                return false;

            return base.Equals(other);
        }

        /// <summary>
        /// Starts from the id hash and folds in each field by multiplying by 16777619 and XORing.
        /// In C#'s default unchecked context the multiply wraps on overflow instead of throwing. A
        /// null text adds 0.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = base.GetHashCode();

            hash = hash * 16777619 ^ logicType.GetHashCode();
            hash = hash * 16777619 ^ dataType.GetHashCode();
            hash = hash * 16777619 ^ gain.GetHashCode();
            hash = hash * 16777619 ^ offset.GetHashCode();
            hash = hash * 16777619 ^ (text != null ? text.GetHashCode() : 0);

            return hash;
        }

        #endregion // overrides

        [DataMember]
        protected LogicalType logicType;
        [DataMember]
        protected DataType dataType;
        [DataMember]
        protected HdSegmentText text;
        [DataMember]
        protected double gain;
        [DataMember]
        protected double offset;
    }


    /// <summary>
    /// Represents a writeable signal. WriterSignal()'s own id is the writer-transient id.
    /// </summary>
    [DataContract]
    [KnownType(typeof(TimeWriterBitDecoded))]
    public class TimeWriterSignal : BaseWriterSignal
    {
        /// <summary>
        /// Stores the timebase and writer profile id on top of the base signal data.
        /// </summary>
        public TimeWriterSignal(string id, int profileId, LogicalType logicType, DataType dataType, int timebase, HdSegmentText text)
            : base(id, logicType, dataType, text)
        {
            this.timebase = timebase;
            this.profileId = profileId;
        }


        /// <summary>
        /// DataContract deserialization runs this before data members are assigned. Serialized data
        /// without a profileId therefore ends up with AutoProfile's id; a stored profileId
        /// overwrites it.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            profileId = HdWriterProfile.AutoProfile.Id;
        }

        #region access


        public int Timebase => timebase;

        /// <summary>
        /// Writable at any time because Equals and GetHashCode ignore it, so changing it does not
        /// change a signal's identity in hashed collections.
        /// </summary>
        public int ProfileId { get => profileId; set => profileId = value; }


        /// <summary>
        /// Scaling is allowed only for TimeAnalog signals whose Y data type reports itself as an
        /// integer through IsInt.
        /// </summary>
        public bool AllowScaling()
        {
            return logicType == LogicalType.TimeAnalog && dataType.Y.IsInt();
        }

        /// <summary>
        /// Virtual so bit-decoded signals can narrow the allowed set; IsValid calls it through
        /// virtual dispatch.
        /// </summary>
        public virtual bool IsLogicalTypeValid()
        {
            return logicType == LogicalType.TimeAnalog || logicType == LogicalType.TimeDigital || logicType == LogicalType.TimeText || logicType == LogicalType.TimeCamera;
        }

        /// <summary>
        /// Only camera signals need extra fields, and only the keys "Camera" and "VideoServer" must
        /// be present; a key holding an empty list still passes. Key matching is case-sensitive,
        /// using the default string comparer.
        /// </summary>
        private bool HasRequiredInfoFields()
        {
            // camera signals need to have camera and videoserver url to work
            if(logicType == LogicalType.TimeCamera)
            {
                if (GetInfoFields("Camera") == null)
                    return false;
                if (GetInfoFields("VideoServer") == null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Short-circuits in order: non-empty id, allowed logical type, a data type that
        /// CanRepresent that logical type, then the camera field check.
        /// </summary>
        public override bool IsValid()
        {
            return base.IsValid() && IsLogicalTypeValid() && dataType.CanRepresent(logicType) && HasRequiredInfoFields();
        }


        #endregion //access

        #region overrides

        /// <summary>
        /// Reference equality returns early; otherwise timebase must match before the base chain
        /// runs. The profile id is never compared.
        /// </summary>
        public override bool Equals(HdWriterSignal other)
        {
            if (this == other)
                return true;

            if (!(other is TimeWriterSignal signal))
                return false;

            if (signal.timebase != timebase)
                return false;

            return base.Equals(other);
        }

        /// <summary>
        /// Extends the base hash with the timebase only, in line with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = base.GetHashCode();

            hash = hash * 16777619 ^ timebase.GetHashCode();
            // note: NOT the profile ID

            return hash;
        }

        #endregion // overrides


        [DataMember]
        private int timebase;
        [DataMember]
        private int profileId;
    }

    /// <summary>
    /// A named aggregation setup: an id, a mode stored as an int for serialization, and an optional
    /// list of aggregation layers.
    /// </summary>
    [DataContract]
    public class HdWriterProfile
    {
        public HdWriterProfile(int id, string name, HdAggregationMode aggregationMode, System.Collections.Generic.List<AggregationLayer> layers)
        {
            this.id = id;
            this.name = name;
            // The serialized field holds the enum's integer value; the AggregationMode property
            // casts it back.
            this.aggregationMode = (int)aggregationMode;
            aggregationLayers = layers;
        }

        #region access
        public int Id { get => id; set => id = value; }
        public string Name => name;
        public HdAggregationMode AggregationMode => (HdAggregationMode)aggregationMode;
        public System.Collections.Generic.List<AggregationLayer> AggregationLayers => aggregationLayers;
        #endregion //access

        /// <summary>
        /// Compares id, mode and each layer's Tb in order, ignoring the name, since all three
        /// built-ins share the name "Auto". Two null layer lists match, but one null and one
        /// non-null list do not.
        /// </summary>
        public bool IsSame(HdWriterProfile other)
        {
            if (other.Id != id)
                return false;
            if (AggregationMode != other.AggregationMode)
                return false;
            if (aggregationLayers == null || other.aggregationLayers == null)
                return aggregationLayers == other.aggregationLayers;
            if (aggregationLayers.Count != other.aggregationLayers.Count)
                return false;
            for (int i = 0; i < aggregationLayers.Count; i++)
            {
                if (AggregationLayers[i].Tb != other.AggregationLayers[i].Tb)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Any negative id counts as a default profile. GetDefaultProfile resolves only -1, -2 and
        /// -3 and returns null for every other id, including other negatives.
        /// </summary>
        public static bool IsDefaultProfile(int profileId)
        {
            return profileId < 0;
        }

        public static HdWriterProfile GetDefaultProfile(int profileId)
        {
            if (profileId == AutoProfile.Id)
                return AutoProfile;
            if (profileId == AutoNeProfile.Id)
                return AutoNeProfile;
            if (profileId == AutoStringProfile.Id)
                return AutoStringProfile;
            return null;
        }


        [DataMember]
        private int id;
        [DataMember]
        private string name;
        [DataMember]
        private System.Collections.Generic.List<AggregationLayer> aggregationLayers;
        [DataMember]
        private int aggregationMode;


        #region default profiles
        /// <summary>
        /// The three built-ins are told apart by id: Automatic mode with no layers, then two Custom
        /// profiles. The string profile's four layers are the numeric one's five without its first
        /// layer.
        /// </summary>
        public static readonly HdWriterProfile AutoProfile = new HdWriterProfile(-1, "Auto", HdAggregationMode.Automatic, null);
        public static readonly HdWriterProfile AutoNeProfile = new HdWriterProfile(-2, "Auto", HdAggregationMode.Custom,
            new System.Collections.Generic.List<AggregationLayer>()
            {
                new AggregationLayer(2000000L), new AggregationLayer(100000000L),
                new AggregationLayer(3000000000L), new AggregationLayer(72000000000L),
                new AggregationLayer(864000000000L)
            });
        public static readonly HdWriterProfile AutoStringProfile = new HdWriterProfile(-3, "Auto", HdAggregationMode.Custom,
            new System.Collections.Generic.List<AggregationLayer>()
            {
                new AggregationLayer(100000000L),
                new AggregationLayer(3000000000L), new AggregationLayer(72000000000L),
                new AggregationLayer(864000000000L)
            });
        #endregion // default profiles
    }

    /// <summary>
    /// Describes the source buffer of bit-decoded time signals. Only Run and Rle3 integer types of
    /// 16, 32 or 64 bits are accepted; any other type throws ArgumentException before a field is
    /// set.
    /// </summary>
    public class TimeBitDecoder
    {
        public TimeBitDecoder(string id, int timebase, DataTypeY type)
        {
            if (type != DataTypeY.RunInt16 && type != DataTypeY.RunInt32 && type != DataTypeY.RunInt64 &&
                type != DataTypeY.Rle3Int16 && type != DataTypeY.Rle3Int32 && type != DataTypeY.Rle3Int64)
                throw new ArgumentException();
            Id = id;
            Type = type;
            TimeBase = timebase;
        }

        public string Id;
        public int TimeBase;
        public DataTypeY Type;
    }

    [DataContract]
    public class TimeWriterBitDecoded : TimeWriterSignal
    {
        /// <summary>
        /// The logical type is fixed to TimeBitDec, the data type combines typeX with the decoder's
        /// Y type, and the stored timebase comes from decoder.TimeBase.
        /// </summary>
        public TimeWriterBitDecoded(string id, int timebase, int profileId, DataTypeX typeX, HdSegmentText text, TimeBitDecoder decoder, byte bitIndex, bool active)
            : base(id, profileId, LogicalType.TimeBitDec, new DataType(typeX, decoder.Type), decoder.TimeBase, text)
        {
            this.bitIndex = bitIndex;
            bufferId = decoder.Id;
            // Ensures the buffer id carries the prefix exactly once: decoder id "X" becomes
            // "[B]X", while "[B]X" is kept as is.
            if (!bufferId.StartsWith("[B]"))
                bufferId = "[B]" + bufferId;
            this.active = active;
        }

        /// <summary>
        /// Runs before data members are assigned, so a serialized active value still overrides this
        /// default.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            active = true; // active is not serialized in non-writer signals, so assume true.
        }

        /// <summary>
        /// Runs after members are assigned, so the check sees the deserialized bufferId and gives
        /// it the same form the constructor does.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Serialized buffers ids might not have the prefix.
            if (!bufferId.StartsWith("[B]"))
                bufferId = "[B]" + bufferId;
        }

        #region access

        public override string BufferId => bufferId;

        public byte BitIndex { get => bitIndex; set => bitIndex = value; }

        public bool Active => active;

        #endregion //access

        #region overrides

        /// <summary>
        /// Compares buffer id, bit index and active flag, then continues through the timebase,
        /// base-signal and id/field-map checks.
        /// </summary>
        public override bool Equals(HdWriterSignal other)
        {
            if (this == other)
                return true;

            if (!(other is TimeWriterBitDecoded signal))
                return false;

            if (signal.bufferId != bufferId)
                return false;

            if (signal.bitIndex != bitIndex)
                return false;

            if (signal.active != active)
                return false;


            return base.Equals(other);
        }

        /// <summary>
        /// Adds buffer id, bit index and active flag to the TimeWriterSignal hash, mirroring the
        /// fields Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = base.GetHashCode();

            hash = hash * 16777619 ^ (bufferId != null ? bufferId.GetHashCode() : 0);
            hash = hash * 16777619 ^ bitIndex.GetHashCode();
            hash = hash * 16777619 ^ active.GetHashCode();

            return hash;
        }

        public override bool IsLogicalTypeValid()
        {
            return TypeLogical == LogicalType.TimeBitDec;
        }

        /// <summary>
        /// base.IsValid reaches TimeWriterSignal.IsValid, which calls this class's
        /// IsLogicalTypeValid, so only TimeBitDec passes. The bit index must fit the Run width:
        /// RunInt32 accepts 0 to 31 and rejects 32. Rle3 types get no range check here.
        /// </summary>
        public override bool IsValid()
        {
            if (!base.IsValid() || string.IsNullOrEmpty(bufferId))
                return false;
            if (TypeData.Y == DataTypeY.RunInt16 && bitIndex >= 16)
                return false;
            if (TypeData.Y == DataTypeY.RunInt32 && bitIndex >= 32)
                return false;
            if (TypeData.Y == DataTypeY.RunInt64 && bitIndex >= 64)
                return false;
            return true;
        }

        #endregion // overrides


        [DataMember]
        private string bufferId;
        [DataMember]
        private byte bitIndex;
        [DataMember]
        private bool active;
    }

    /// <summary>
    /// Represents a writeable signal. WriterSignal()'s own id is the writer-transient id.
    /// </summary>
    [DataContract]
    [KnownType(typeof(LengthWriterBitDecoded))]
    public class LengthWriterSignal : BaseWriterSignal
    {
        /// <summary>
        /// Same role as TimeWriterSignal, with a lengthbase instead of a timebase and no profile
        /// id.
        /// </summary>
        public LengthWriterSignal(string id, LogicalType logicType, DataType dataType, int lengthbase, HdSegmentText text)
            : base(id, logicType, dataType, text)
        {
            this.lengthbase = lengthbase;
        }

        /// <summary>
        /// Scaling is allowed only for LengthAnalog signals whose Y type is RunInt16, RunInt32 or
        /// RunInt64.
        /// </summary>
        public bool AllowScaling()
        {
            return this.logicType == LogicalType.LengthAnalog && (
                this.dataType.Y == DataTypeY.RunInt16 ||
                this.dataType.Y == DataTypeY.RunInt32 ||
                this.dataType.Y == DataTypeY.RunInt64);
        }

        #region

        public int Lengthbase => lengthbase;

        /// <summary>
        /// Virtual so LengthWriterBitDecoded can restrict validity to LengthBitDec.
        /// </summary>
        public virtual bool IsLogicalTypeValid()
        {
            return logicType == LogicalType.LengthAnalog || logicType == LogicalType.LengthDigital;
        }

        /// <summary>
        /// Unlike time signals, no info-field requirement is checked here.
        /// </summary>
        public override bool IsValid()
        {
            return base.IsValid() && IsLogicalTypeValid() && dataType.CanRepresent(logicType);
        }

        #endregion //access

        #region overrides

        /// <summary>
        /// Reference equality returns early; otherwise the lengthbase must match before the
        /// base-signal and field-map checks.
        /// </summary>
        public override bool Equals(HdWriterSignal other)
        {
            if (this == other)
                return true;

            if (!(other is LengthWriterSignal signal))
                return false;

            if (signal.lengthbase != lengthbase)
                return false;

            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            int hash = base.GetHashCode();

            hash = hash * 16777619 ^ lengthbase.GetHashCode();

            return hash;
        }

        #endregion // overrides

        /// <summary>
        /// Hides the base-class array of the same name when accessed through this type.
        /// </summary>
        public static readonly string[] KnownLinkedKeys =
        {
            "ML"
        };

        [DataMember]
        private int lengthbase;
    }

    /// <summary>
    /// Only the three Run integer types are accepted, a narrower set than TimeBitDecoder allows;
    /// anything else throws ArgumentException.
    /// </summary>
    public class LengthBitDecoder
    {
        public LengthBitDecoder(string id, int lengthbase, DataTypeY type)
        {
            if (type != DataTypeY.RunInt16 && type != DataTypeY.RunInt32 && type != DataTypeY.RunInt64)
                throw new ArgumentException();
            Id = id;
            Type = type;
            LengthBase = lengthbase;
        }

        public string Id;
        public int LengthBase;
        public DataTypeY Type;
    }


    [DataContract]
    public class LengthWriterBitDecoded : LengthWriterSignal
    {
        /// <summary>
        /// The X type is fixed to EquiLength, Y comes from the decoder, and the lengthbase is taken
        /// from decoder.LengthBase.
        /// </summary>
        public LengthWriterBitDecoded(string id, HdSegmentText text, LengthBitDecoder decoder, byte bitIndex, bool active)
            : base(id, LogicalType.LengthBitDec, new DataType(DataTypeX.EquiLength, decoder.Type), decoder.LengthBase, text)
        {
            this.bitIndex = bitIndex;
            bufferId = decoder.Id;
            // Same prefix rule as the time variant: the buffer id always starts with "[B]" after
            // construction.
            if (!bufferId.StartsWith("[B]"))
                bufferId = "[B]" + bufferId;
            this.active = active;
        }

        /// <summary>
        /// Runs before data members are assigned, so a serialized active value replaces this
        /// default.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            active = true; // active is not serialized in non-writer signals, so assume true.
        }

        /// <summary>
        /// Runs after members are assigned and normalises the deserialized bufferId to the same
        /// prefixed form the constructor produces.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Serialized buffers ids might not have the prefix.
            if (!bufferId.StartsWith("[B]"))
                bufferId = "[B]" + bufferId;
        }

        #region access

        public override string BufferId => bufferId;

        public byte BitIndex
        {
            get { return bitIndex; }
            set { bitIndex = value; }
        }

        public bool Active => active;

        #endregion //access

        #region overrides

        /// <summary>
        /// Compares buffer id, bit index and active flag, then lengthbase and the remaining base
        /// checks.
        /// </summary>
        public override bool Equals(HdWriterSignal other)
        {
            if (this == other)
                return true;

            if (!(other is LengthWriterBitDecoded signal))
                return false;

            if (signal.bufferId != bufferId)
                return false;

            if (signal.bitIndex != bitIndex)
                return false;

            if (signal.active != active)
                return false;

            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            int hash = base.GetHashCode();

            hash = hash * 16777619 ^ (bufferId != null ? bufferId.GetHashCode() : 0);
            hash = hash * 16777619 ^ bitIndex.GetHashCode();
            hash = hash * 16777619 ^ active.GetHashCode();

            return hash;
        }

        public override bool IsLogicalTypeValid()
        {
            return TypeLogical == LogicalType.LengthBitDec;
        }

        /// <summary>
        /// Same bit-range rule as the time variant: RunInt16 accepts indexes 0 to 15, so index 16
        /// is invalid.
        /// </summary>
        public override bool IsValid()
        {
            if (!base.IsValid() || string.IsNullOrEmpty(bufferId))
                return false;
            if (TypeData.Y == DataTypeY.RunInt16 && bitIndex >= 16)
                return false;
            if (TypeData.Y == DataTypeY.RunInt32 && bitIndex >= 32)
                return false;
            if (TypeData.Y == DataTypeY.RunInt64 && bitIndex >= 64)
                return false;
            return true;
        }

        #endregion // overrides


        [DataMember]
        private string bufferId;
        [DataMember]
        private byte bitIndex;
        [DataMember]
        private bool active;
    }

    /// <summary>
    /// Places a signal in a graph: which graph, which Y axis, and that axis's configuration. It can
    /// be cloned and persisted as XML elements.
    /// </summary>
    public class GraphSignal
    {
        #region access

        public string SignalId { get; set; }
        public int GraphIndex { get; set; }
        public int YAxisIndex { get; set; }
        public GraphConfig.AxisY YAxisConfig { get; set; }
        #endregion

        #region construction and destruction

        public GraphSignal()
        {
            SignalId = string.Empty;
            GraphIndex = 0;
            YAxisIndex = 0;
            YAxisConfig = new GraphConfig.AxisY();
        }
        /// <summary>
        /// Clones the axis config, null-safe, so the copy and the original never share or change
        /// the same configuration.
        /// </summary>
        public GraphSignal(GraphSignal other)
        {
            SignalId = other.SignalId;
            GraphIndex = other.GraphIndex;
            YAxisIndex = other.YAxisIndex;
            // note: graph ownership of graph config is transient, don't clone ownership
            YAxisConfig = other.YAxisConfig?.Clone();
        }

        public GraphSignal Clone()
        {
            return new GraphSignal(this);
        }
        #endregion
        /// <summary>
        /// Writes the three scalar elements, then lets the axis config append its own output with
        /// the same flag that LoadFromXml passes when reading.
        /// </summary>
        public void SaveToXml(System.Xml.XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "SignalId", SignalId);
            XmlHelper.AddElement(xmlOut, "GraphIndex", GraphIndex);
            XmlHelper.AddElement(xmlOut, "YAxisIndex", YAxisIndex);
            YAxisConfig.SaveToXml(xmlOut, true);

        }

        /// <summary>
        /// Reads elements by the names SaveToXml writes, passing an empty string and 0 as fallbacks
        /// for missing values, and rebuilds the axis config with the matching flag.
        /// </summary>
        public static GraphSignal LoadFromXml(System.Xml.XmlNode xmlIn)
        {
            return new GraphSignal
            {
                SignalId = XmlHelper.LoadElementString(xmlIn, "SignalId", string.Empty),
                GraphIndex = XmlHelper.LoadElementInt(xmlIn, "GraphIndex", 0),
                YAxisIndex = XmlHelper.LoadElementInt(xmlIn, "YAxisIndex", 0),
                YAxisConfig = GraphConfig.AxisY.LoadFromXml(xmlIn, true)
            };
        }
    }
}
