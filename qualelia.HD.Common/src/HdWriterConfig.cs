/*
 * Holds the settings shared by every kind of writer configuration: target store, writer origin,
 * offline flag, origin stamp, credentials and two sets of info fields. Subclasses supply the store
 * type, their signal list and the conversion to a reader store. Keyed info fields are kept as key
 * → (id → text) maps, which can be flattened into an XML string of triples. Global info fields are
 * a separate list of key/byte-data entries. Equals compares store, origin, credentials, signals
 * and both info-field sets, and CopyInfo uses the keyed map to turn a signal's linked ids into
 * readable text on a reader signal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using qualelia.HD.Core;
using qualelia.Utilities;

namespace qualelia.HD.Common
{
    /// <summary>
    /// The KnownType list lets the data contract serializer accept these six subclasses wherever an
    /// HdWriterConfig is declared.
    /// </summary>
    [DataContract]
    [KnownType(typeof(TimeWriterConfig))]
    [KnownType(typeof(EventWriterConfig))]
    [KnownType(typeof(SlimEventWriterConfig))]
    [KnownType(typeof(DynEventWriterConfig))]
    [KnownType(typeof(SourceDynEventWriterConfig))]
    [KnownType(typeof(LengthWriterConfig))]
    public abstract class HdWriterConfig : IEquatable<HdWriterConfig>
    {
        /// <summary>
        /// The constructor sets this to a fresh Guid, so each new config gets its own map id unless
        /// one is assigned afterwards.
        /// </summary>
        [DataMember]
        private Guid configMapId;
        [DataMember]
        private HdStoreId storeId;
        [DataMember]
        private HdWriterOrigin origin;
        [DataMember]
        private bool offline;
        [DataMember]
        private Dictionary<string, Dictionary<int, string>> infoFields;
        [DataMember]
        private List<GlobalInfoField> globalInfoFields;
        [DataMember]
        private long originStamp;

        [DataMember]
        private string username;
        [DataMember]
        private string encodedPassword;

        public static readonly string[] KnownInfoKeys = new[] { "MOD", "GRP", "2D" };

        public abstract HdStoreType Type { get; }

        /// <summary>
        /// Equals compares these signals position by position, so a subclass must return them in a
        /// stable order.
        /// </summary>
        protected abstract HdWriterSignal[] GetSignals();

        protected HdWriterConfig(HdWriterOrigin origin, HdStoreId storeId, long originStamp, bool offline = false)
        {
            this.origin = origin;
            this.storeId = storeId;
            this.offline = offline;
            this.originStamp = originStamp;

            configMapId = Guid.NewGuid();

            infoFields = new Dictionary<string, Dictionary<int, string>>(2);
            globalInfoFields = new List<GlobalInfoField>();
            username = string.Empty;
            encodedPassword = string.Empty;
        }

        public HdStoreId StoreId
        {
            get { return storeId; }
            set { storeId = value; }
        }

        public HdWriterOrigin Origin
        {
            get { return origin; }
            set { origin = value; }
        }

        public long OriginStamp
        {
            get { return originStamp; }
            set { originStamp = value; }
        }

        [System.Text.Json.Serialization.JsonIgnore]
        public Guid ConfigMapId
        {
            get { return configMapId; }
            set { configMapId = value; }
        }
        /// <summary>
        /// String form of ConfigMapId for JSON, which ignores the Guid property. Text that does not
        /// parse sets the id to Guid.Empty, the same value as ReconnectMapId, because Guid.TryParse
        /// writes the default on failure.
        /// </summary>
        public string ConfigMapIdJson
        {
            get { return configMapId.ToString(); }
            set { Guid.TryParse(value, out configMapId); }
        }

        public static Guid ReconnectMapId
        {
            get { return Guid.Empty; }
        }

        public bool Offline
        {
            get { return offline; }
        }

        public string Username
        {
            get { return username ?? string.Empty; }
            set { username = value ?? string.Empty; }
        }

        [System.Text.Json.Serialization.JsonIgnore]
        public string Password
        {
            // The field holds the encoded text: reads decode it and writes encode it through the
            // Base64 helpers. A null result becomes an empty string, so Equals never meets a null
            // Password.
            get { return NonObfuscatedSecurity.Base64Decode(encodedPassword) ?? string.Empty; }
            set { encodedPassword = NonObfuscatedSecurity.Base64Encode(value) ?? string.Empty; }
        }

        public string EncodedPassword
        {
            get { return encodedPassword; }
            set { encodedPassword = value ?? string.Empty; }
        }


        #region information fields

        /// <summary>
        /// Returns a copy of the keys, so callers can remove keys while looping over the result.
        /// </summary>
        public string[] InfoKeys
        {
            get
            {
                string[] returnValue = new string[infoFields.Keys.Count];
                infoFields.Keys.CopyTo(returnValue, 0);
                return returnValue;
            }
        }

        // represented as a list of list (3 strings per entry): key, id, field for serialization 
        public string InfoFields
        {
            get
            {
                // Each key/id/value becomes one three-string list, so {"MOD": {1: "A", 2: "B"}}
                // serializes as [["MOD","1","A"],["MOD","2","B"]], and an empty map gives an empty
                // list.
                List<List<string>> inner = new List<List<string>>();
                foreach (string key in infoFields.Keys)
                {
                    inner.AddRange(infoFields[key].Select(x => new List<string>
                    {
                        key,
                        x.Key.ToString(),
                        x.Value
                    }));
                }

                XmlSerializer ser = new XmlSerializer(typeof(List<List<string>>));
                StringWriter wr = new StringWriter(new StringBuilder());
                ser.Serialize(wr, inner);
                return wr.GetStringBuilder().ToString();
            }
            set
            {
                XmlSerializer ser = new XmlSerializer(typeof(List<List<string>>));
                List<List<string>> inner =
                    ser.Deserialize(new StringReader(value)) as List<List<string>>;

                // The map is cleared before parsing, so an exception thrown later keeps only the
                // triples read so far. Exceptions come from a list without exactly three strings,
                // an id that is not an integer, or a repeated key/id pair rejected by
                // Dictionary.Add.
                infoFields.Clear();
                foreach (List<string> triple in inner)
                {
                    if (triple.Count != 3)
                    {
                        throw new Exception("Invalid infofield format");
                    }

                    Dictionary<int, string> prevDict;
                    if (!infoFields.TryGetValue(triple[0], out prevDict))
                    {
                        prevDict = new Dictionary<int, string>();
                        infoFields.Add(triple[0], prevDict);
                    }

                    prevDict.Add(int.Parse(triple[1]), triple[2]);
                }
            }
        }

        /// <summary>
        /// Creates the inner map on the first use of a key and overwrites any text already stored
        /// for the same id, so repeated calls with one key/id keep the last value.
        /// </summary>
        public void AddInfoField(string key, int id, string value)
        {
            Dictionary<int, string> prevDict;
            infoFields.TryGetValue(key, out prevDict);
            if (prevDict == null)
            {
                prevDict = new Dictionary<int, string>(2);
                infoFields.Add(key, prevDict);
            }

            prevDict[id] = value;
        }

        /// <summary>
        /// Returns the live inner map, not a copy, so changes to it alter this config; an unknown
        /// key gives null.
        /// </summary>
        public Dictionary<int, string> GetInfoFields(string key)
        {
            Dictionary<int, string> dict;
            infoFields.TryGetValue(key, out dict);
            return dict;
        }

        /// <summary>
        /// The names are similar but the targets differ: this method drops one key from the keyed
        /// map, while RemoveInfoField below removes every global info field with the given key.
        /// </summary>
        public void RemoveInfoFields(string key)
        {
            infoFields.Remove(key);
        }
        #endregion

        #region Global Info fields
        /// <summary>
        /// The parameter shadows the infoFields field. The items are appended to globalInfoFields,
        /// and entries with an existing key are neither merged nor replaced.
        /// </summary>
        public void AddInfoFields(IEnumerable<GlobalInfoField> infoFields)
        {
            globalInfoFields.AddRange(infoFields);
        }

        public void RemoveInfoField(string key)
        {
            globalInfoFields.RemoveAll(info => info.Key == key);
        }

        public List<GlobalInfoField> GlobalInfoFields
        {
            get { return globalInfoFields; }
        }
        #endregion
       
        public override bool Equals(object obj)
        {
            return Equals(obj as HdWriterConfig);
        }

        public bool Equals(HdWriterConfig other)
        {
            return Equals(other, false);
        }

        public bool Equals(HdWriterConfig other, bool ignoreUserCredentials)
        {
            return Equals(other, ignoreUserCredentials, false);
        }

        /// <summary>
        /// Checks run in order of cost: type, store, origin, info-key count, credentials, signals,
        /// keyed info maps, then global fields. OriginStamp, Offline and ConfigMapId are not
        /// compared, so two configs that differ only in those are equal.
        /// </summary>
        public virtual bool Equals(HdWriterConfig other, bool ignoreUserCredentials, bool ignoreClientId)
        {
            if (other == null)
                return false;
            if (other.GetType() != GetType())
                return false;

            if (!storeId.Equals(other.storeId))
                return false;

            if (!origin.Equals(other.origin, ignoreClientId))
                return false;

            if (infoFields.Count != other.infoFields.Count)
                return false;

            if (!ignoreUserCredentials)
            {
                // User names match regardless of case under the current culture, while passwords
                // must match exactly.
                if (!Username.Equals(other.Username, StringComparison.CurrentCultureIgnoreCase))
                    return false;
                if (!Password.Equals(other.Password))
                    return false;
            }

            HdWriterSignal[] signals = GetSignals();
            HdWriterSignal[] signals2 = other.GetSignals();

            if (signals.Length != signals2.Length)
                return false;

            for (int i = 0; i < signals.Length; i++)
            {
                // A null signal on either side makes the configs unequal, even when both hold null
                // at the same position.
                if (signals[i] == null || signals2[i] == null || !signals[i].Equals(signals2[i]))
                    return false;
            }

            // The key counts already matched, so checking that each of this config's keys exists
            // in the other with the same id → text pairs proves that both maps hold the same
            // entries.
            foreach (string key in infoFields.Keys)
            {
                if (!other.infoFields.ContainsKey(key))
                    return false;
                Dictionary<int, string> dict = infoFields[key];
                Dictionary<int, string> dict2 = other.infoFields[key];
                if (dict.Count != dict2.Count)
                    return false;

                foreach (var kv in dict)
                {
                    if (!dict2.ContainsKey(kv.Key) || kv.Value != dict2[kv.Key])
                        return false;
                }
            }

            if (other.globalInfoFields != null && globalInfoFields != null)
            {
                if (other.globalInfoFields.Count != globalInfoFields.Count)
                    return false;

                //sort for comparison
                globalInfoFields.Sort((bf1, bf2) => bf1.Key.CompareTo(bf2.Key));
                other.globalInfoFields.Sort((bf1, bf2) => bf1.Key.CompareTo(bf2.Key));

                // The two sorts above reorder the lists themselves, so calling Equals changes the
                // order of both configs' global info fields.
                for (int i = 0; i < globalInfoFields.Count; i++)
                {
                    //perform the equals
                    if (globalInfoFields[i].Key != other.globalInfoFields[i].Key)
                        return false;
                    // Data is compared byte by byte through a span, so equal contents match even
                    // when they sit in different arrays.
                    if (!((ReadOnlySpan<byte>)globalInfoFields[i].Data).SequenceEqual(other.globalInfoFields[i].Data))
                        return false;
                }
            }
            else
            {
                if (other.globalInfoFields != null && globalInfoFields == null)
                    return false;
                if (other.globalInfoFields == null && globalInfoFields != null)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Uses only the origin, whose hash is its originId. Equals requires matching origin ids,
        /// so configs that Equals reports equal always share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return origin.GetHashCode();
        }

        /// <summary>
        /// First copies the signal's own info texts under their keys. Then each linked id is
        /// resolved through this config's keyed map: key "GRP" with id 3 and infoFields["GRP"][3] =
        /// "Pumps" adds "3. Pumps" to the reader signal. Ids with no entry are skipped.
        /// </summary>
        protected void CopyInfo(HdWriterSignal wSig, HdReaderSignal rSig)
        {
            //copy user defined info fields from signals
            foreach (string key in wSig.InfoKeys)
            {
                foreach (string val in wSig.GetInfoFields(key))
                {
                    rSig.AddInfo(key, val);
                }
            }
            //copy global info fields from signals
            foreach (string key in wSig.LinkedKeys)
            {
                foreach (int id in wSig.GetLinkedField(key))
                {
                    Dictionary<int, string> dict;
                    string val;
                    if (infoFields.TryGetValue(key, out dict) && dict != null && dict.TryGetValue(id, out val))
                        rSig.AddInfo(key, id + ". " + val);
                }
            }
        }

        // abstract could not be combined with data contract
        public virtual HdReaderStore ToReaderStore()
        {
            return null;
        }
    }
}
