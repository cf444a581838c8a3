/*
 * Defines the configuration types for event notes and events, plus the event filter entries.
 * EventNoteConfig groups EventNoteSignal entries for a store. Each signal keeps most of its
 * settings as string lists in an info-field map, with typed properties that read and write fixed
 * slots and fall back to defaults. Graph signals are rebuilt lazily from four parallel info-field
 * lists and written back into them just before serialization. EventConfig holds EventWriterSignal
 * entries and round-trips through XML and JSON, and both config classes record a format version in
 * their signals' info fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    public class EventNoteConfig : IEquatable<EventNoteConfig>
    {
        public const int NoteConfigVersion = 0;

        /// <summary>
        /// Set from NoteConfigVersion on construction and serialized, so a deserialized object
        /// reports the value of the writer that produced it.
        /// </summary>
        [DataMember]
        private int version;

        /// <summary>
        /// The version of the server that wrote this EventNoteConfig.
        /// </summary>
        public int KnownConfigVersion => version;

        [DataMember]
        public string StoreName;
        [DataMember]
        public List<EventNoteSignal> Signals;

        public EventNoteConfig(string storeName)
        {
            version = NoteConfigVersion;
            StoreName = storeName;
            Signals = new List<EventNoteSignal>();
        }

        #region IEquatable<EventNoteConfig> Members

        public bool Equals(EventNoteConfig other)
        {
            // Signals are compared in order, and version is not part of equality.
            if (other == null || StoreName != other.StoreName || Signals.Count != other.Signals.Count)
                return false;
            for (int i = 0; i < Signals.Count; i++)
                if (!Signals[i].Equals(other.Signals[i]))
                    return false;
            return true;
        }

        #endregion

        #region Serialisation version logic

        /// <summary>
        /// For a server below version 1, every signal gets slot 0 of NoteConfigVersion set to "0";
        /// for version 1 and up, the signals are left untouched.
        /// </summary>
        public static void SetConfigVersions(EventNoteConfig config, int serverVersion)
        {
            if (config?.Signals == null)
                return;

            foreach (var signal in config.Signals)
                if (serverVersion < 1)
                    signal.TrySetInfoField("NoteConfigVersion", 0, "0");
        }

        /// <summary>
        /// Returns the highest parseable NoteConfigVersion over all signals; a null config, signals
        /// without the field and non-numeric values add nothing, so the result is never below 0.
        /// </summary>
        public static int GetConfigVersion(EventNoteConfig config)
        {
            if (config?.Signals == null)
                return 0;

            int version = 0;
            foreach (var signal in config.Signals)
                if (signal.TryGetInfoField("NoteConfigVersion", 0, out string versionStr))
                    if (int.TryParse(versionStr, out int signalVersion))
                        if (signalVersion > version)
                            version = signalVersion;
            return version;
        }

        #endregion
    }

    [DataContract]
    public class EventNoteSignal : InfoFieldMap, IEquatable<EventNoteSignal>
    {
        [DataMember]
        public string Id;
        [DataMember]
        public string Name;
        /// <summary>
        /// -1 when no folder position is set, as the constructor initializes it.
        /// </summary>
        [DataMember]
        public int FolderPos; //pos of specific Name in Folders
        [DataMember]
        public List<string> Folders;

        //copy must NOT copy references to these!
        [DataMember]
        private Dictionary<string, List<int>> linkedFields;
        [DataMember]
        private Dictionary<string, List<string>> infoFields;

        /// <summary>
        /// Cache of the graph signals; it is not a data member, so it is null after deserialization
        /// and is rebuilt on first access.
        /// </summary>
        private List<GraphSignal> graphSignals = null;
        /// <summary>
        /// Because GraphSignals can contain a reference to HdWriterSignal they can't be saved as such.
        /// The method 'OnSerializing()', will move these GraphSignals to be contained in the infoFields.
        /// The property 'GraphSignals' recreates them from the infoFields if they are available.
        /// </summary>

        public EventNoteSignal(string id, string name)
        {
            // The dictionaries are created before SetDefaultFields runs, which fills them with the
            // default slots.
            Id = id;
            Name = name;
            FolderPos = -1;
            Folders = new List<string>();
            linkedFields = new Dictionary<string, List<int>>();
            infoFields = new Dictionary<string, List<string>>();
            SetDefaultFields();
        }

        /// <summary>
        /// The comments are set after the chained constructor has created the Comment slots.
        /// </summary>
        public EventNoteSignal(string id, HdSegmentText text) : this(id, text.Name)
        {
            Comment1 = text.Comment1;
            Comment2 = text.Comment2;
        }

        public EventNoteSignal(EventNoteSignal other)
        {
            Id = other.Id;
            Name = other.Name;
            FolderPos = other.FolderPos;
            Folders = new List<string>(other.Folders);
            // New dictionaries are filled by the base copy helpers instead of taking over the
            // other signal's maps.
            linkedFields = new Dictionary<string, List<int>>();
            infoFields = new Dictionary<string, List<string>>();

            // The graph cache is copied item by item only when the other signal has already built
            // it; otherwise this copy rebuilds it from the copied info fields.
            if (other.graphSignals != null)
            {
                graphSignals = new List<GraphSignal>();
                other.graphSignals.ForEach(s => graphSignals.Add(new GraphSignal(s)));
            }
            CopyInfoFields(other.infoFields);
            CopyLinkedFields(other.linkedFields);
            // Runs after copying, so any slot the source lacked gets its default.
            SetDefaultFields();
        }

        [OnSerializing]
        void OnSerializing(StreamingContext context)
        {
            // The list is fetched before the Trend fields are removed, because the getter may
            // still need to build it from those fields.
            List<GraphSignal> tempSignals = GraphSignals;
            RemoveInfoFields("TrendSignal");
            RemoveInfoFields("TrendGraph");
            RemoveInfoFields("TrendYAxis");
            RemoveInfoFields("TrendYConfig");

            // One entry per graph signal goes into each of the four lists, so index i in all of
            // them describes the same signal; a null axis config is stored as an empty string,
            // which the getter reads back as null.
            foreach (var trendSignal in tempSignals)
            {
                AddInfoField("TrendSignal", trendSignal.SignalId);
                AddInfoField("TrendGraph", trendSignal.GraphIndex.ToString());
                AddInfoField("TrendYAxis", trendSignal.YAxisIndex.ToString());
                AddInfoField("TrendYConfig", trendSignal.YAxisConfig?.SaveToString() ?? "");
            }
        }

        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            // Fills slots that data from older writers may lack.
            SetDefaultFields();
        }

        private void SetDefaultFields()
        {
            // The colors come from the current system colors at the moment the defaults are
            // applied.
            int white = SystemColors.Window.ToArgb();
            int black = SystemColors.WindowText.ToArgb();
            // One second in milliseconds, formatted with invariant culture, which gives "1000".
            string one = TimeSpan.FromSeconds(1).TotalMilliseconds.ToString(CultureInfo.InvariantCulture);
            List<string> defDefs = new List<string> { "" };

            // defDefs is reused for several keys; this is harmless because only its strings are
            // copied into each key's own list.
            SetDefaultFields("Priority", defDefs);
            defDefs = new List<string> { "0" };
            SetDefaultFields("ForceNote", defDefs);
            SetDefaultFields("ForceAttach", defDefs);
            SetDefaultFields("UseStyle", defDefs);
            SetDefaultFields("UseTimeSpanX", defDefs);
            SetDefaultFields("UseTrendSignals", defDefs);
            //the rest of the keys/fields has array values, so use special settings
            SetDefaultFields("Comment", new List<string> { "", "" });
            //bold, italic, fg_color, bg_color
            SetDefaultFields("Style", new List<string> { "0", "0", black.ToString(), white.ToString() });
            SetDefaultFields("TimeSpanX", new List<string> { one, one });
            SetDefaultFields("TimeSpanXUnit", new List<string> { "0", "0" });
        }

        /// <summary>
        /// Pads the key's list up to the length of defaults, using the defaults at the missing
        /// positions. Values already present are kept, and longer lists are left alone. For
        /// example, a Style list of ["1","0"] gains the black and white color values, giving four
        /// entries.
        /// </summary>
        private void SetDefaultFields(string key, List<string> defaults)
        {
            bool keyIsNew = false;
            List<string> curFields;
            infoFields.TryGetValue(key, out curFields);
            if (curFields == null)
            {
                keyIsNew = true;
                curFields = new List<string>();
            }

            for (int i = curFields.Count; i < defaults.Count; ++i)
                curFields.Add(defaults[i]);

            // An existing list was extended in place, so only a new list needs to be stored.
            if (keyIsNew)
            {
                infoFields.Remove(key);
                infoFields[key] = curFields;
            }
        }

        #region InfoFields and LinkedFields Access

        protected sealed override Dictionary<string, List<string>> InfoFields => infoFields;

        protected sealed override Dictionary<string, List<int>> LinkedFields => linkedFields;

        #endregion

        #region IEquatable<EventNoteSignal> Members

        /// <summary>
        /// Compares the named fields and Folders in order before deferring to the base map
        /// comparison.
        /// </summary>
        public bool Equals(EventNoteSignal other)
        {
            if (other == null)
                return false; //can't equal null!
            if (Id != other.Id || Name != other.Name || Comment1 != other.Comment1 || Comment2 != other.Comment2 ||
                FolderPos != other.FolderPos || Folders.Count != other.Folders.Count)
                return false;

            for (int i = 0; i < Folders.Count; i++)
                if (Folders[i] != other.Folders[i])
                    return false;

            return base.Equals(other);
        }

        #endregion

        #region Common Properties (Convenience access to info fields)

        public HdSegmentText Text => new HdSegmentText(Name, Comment1, Comment2, "");

        /// <summary>
        /// Returns whatever TryGetInfoField leaves in its out value; the properties below treat
        /// null as missing.
        /// </summary>
        private string GetInfoField(string name, int index)
        {
            TryGetInfoField(name, index, out string val);
            return val;
        }

        public string Comment1
        {
            get => GetInfoField("Comment", 0) ?? "";
            set => TrySetInfoField("Comment", 0, value);
        }

        public string Comment2
        {
            get => GetInfoField("Comment", 1) ?? "";
            set => TrySetInfoField("Comment", 1, value);
        }

        public string Priority
        {
            get => GetInfoField("Priority", 0) ?? "";
            set => TrySetInfoField("Priority", 0, value);
        }

        /// <summary>
        /// Flags are stored as "1" or "0", and any other stored text reads as false.
        /// </summary>
        public bool ForceNote
        {
            get => (GetInfoField("ForceNote", 0) ?? "0") == "1";
            set => TrySetInfoField("ForceNote", 0, value ? "1" : "0");
        }

        public bool ForceAttach
        {
            get => (GetInfoField("ForceAttach", 0) ?? "0") == "1";
            set => TrySetInfoField("ForceAttach", 0, value ? "1" : "0");
        }

        public bool UseStyle
        {
            get => (GetInfoField("UseStyle", 0) ?? "0") == "1";
            set => TrySetInfoField("UseStyle", 0, value ? "1" : "0");
        }

        public bool StyleBold
        {
            get => (GetInfoField("Style", 0) ?? "0") == "1";
            set => TrySetInfoField("Style", 0, value ? "1" : "0");
        }

        public bool StyleItalic
        {
            get => (GetInfoField("Style", 1) ?? "0") == "1";
            set => TrySetInfoField("Style", 1, value ? "1" : "0");
        }

        /// <summary>
        /// A missing slot falls back to the current window text color; stored text that is not an
        /// integer makes int.Parse throw.
        /// </summary>
        public int StyleForeColor
        {
            get
            {
                string ret = GetInfoField("Style", 2);
                if (ret == null)
                    ret = SystemColors.WindowText.ToArgb().ToString();
                return int.Parse(ret);
            }
            set => TrySetInfoField("Style", 2, value.ToString());
        }

        public int StyleBackColor
        {
            get
            {
                string ret = GetInfoField("Style", 3);
                if (ret == null)
                    ret = SystemColors.Window.ToArgb().ToString();
                return int.Parse(ret);
            }
            set => TrySetInfoField("Style", 3, value.ToString());
        }

        public bool UseSpanX
        {
            get => (GetInfoField("UseTimeSpanX", 0) ?? "0") == "1";
            set => TrySetInfoField("UseTimeSpanX", 0, value ? "1" : "0");
        }

        /// <summary>
        /// Stored as milliseconds with invariant culture, so 1.5 s becomes "1500"; a missing slot
        /// reads as -1 ms.
        /// </summary>
        public TimeSpan PreSpanX
        {
            get => TimeSpan.FromMilliseconds(double.Parse(GetInfoField("TimeSpanX", 0) ?? "-1.0", CultureInfo.InvariantCulture));
            set => TrySetInfoField("TimeSpanX", 0, value.TotalMilliseconds.ToString(CultureInfo.InvariantCulture));
        }

        public TimeSpan PostSpanX
        {
            get => TimeSpan.FromMilliseconds(double.Parse(GetInfoField("TimeSpanX", 1) ?? "-1.0", CultureInfo.InvariantCulture));
            set => TrySetInfoField("TimeSpanX", 1, value.TotalMilliseconds.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A missing slot reads as 0, and non-numeric text makes int.Parse throw.
        /// </summary>
        public int PreSpanXUnit
        {
            get => int.Parse(GetInfoField("TimeSpanXUnit", 0) ?? "0");
            set => TrySetInfoField("TimeSpanXUnit", 0, value.ToString());
        }

        public int PostSpanXUnit
        {
            get => int.Parse(GetInfoField("TimeSpanXUnit", 1) ?? "0");
            set => TrySetInfoField("TimeSpanXUnit", 1, value.ToString());
        }

        public bool UseGraphSignals
        {
            get => (GetInfoField("UseTrendSignals", 0) ?? "0") == "1";
            set => TrySetInfoField("UseTrendSignals", 0, value ? "1" : "0");
        }

        /// <summary>
        /// Built once from the Trend lists, then the same list instance is returned, so changes
        /// made by callers are what OnSerializing writes back.
        /// </summary>
        public List<GraphSignal> GraphSignals
        {
            get
            {
                if (graphSignals == null)
                {
                    graphSignals = new List<GraphSignal>();
                    List<string> trendSignals = GetInfoFields("TrendSignal");
                    List<string>trendGraphs = GetInfoFields("TrendGraph");
                    List<string>trendYAxes = GetInfoFields("TrendYAxis");
                    List<string> trendYConfigs = GetInfoFields("TrendYConfig");

                    // The signal, graph and axis lists are all required, and only their common
                    // length is used; for example, 3, 2 and 3 entries give 2 graph signals. The
                    // axis config list is optional per index, and an empty entry means no config.
                    if (trendSignals != null && trendGraphs != null && trendYAxes != null)
                    {
                        int size = Math.Min(Math.Min(trendSignals.Count, trendGraphs.Count), trendYAxes.Count);
                        for (int i = 0; i < size; ++i)
                        {
                            GraphSignal trendSignal = new GraphSignal();
                            trendSignal.SignalId = trendSignals[i];
                            // int.Parse throws when a stored index is not numeric.
                            trendSignal.GraphIndex = int.Parse(trendGraphs[i]);
                            trendSignal.YAxisIndex = int.Parse(trendYAxes[i]);
                            trendSignal.YAxisConfig = trendYConfigs != null && i < trendYConfigs.Count && !string.IsNullOrEmpty(trendYConfigs[i]) ?
                                GraphConfig.AxisY.LoadFromString(trendYConfigs[i])
                                : null;
                            graphSignals.Add(trendSignal);
                        }
                    }
                }

                return graphSignals;
            }
        }

        #endregion
    }

    [DataContract]
    public class EventConfig : IEquatable<EventConfig>
    {
        public const int EventConfigVersion = 0;

        /// <summary>
        /// This property represents the iDP storename that is linked to this configuration. 
        /// </summary>
        [DataMember]
        public string StoreName { get; set; }

        /// <summary>
        /// This property contains all configured eventsignals.
        /// </summary>
        [DataMember]
        public List<EventWriterSignal> Signals { get; set; }

        /// <summary>
        /// As a public property it is also written and read by the JSON methods below.
        /// </summary>
        [DataMember]
        public int version { get; set; } // Keep public for 'deep' editing

        public int KnownConfigVersion => version;

        public EventConfig(string storeName)
        {
            version = EventConfigVersion;
            StoreName = storeName;
            Signals = new List<EventWriterSignal>();
        }

        /// <summary>
        /// Serializers that create the object before filling it, such as System.Text.Json here,
        /// need this parameterless constructor.
        /// </summary>
        public EventConfig() // For Serialization
        {
            version = EventConfigVersion;
            StoreName = "";
            Signals = new List<EventWriterSignal>();
        }

        /// <summary>
        /// Sorts both Signals lists in place by Id before comparing, so both objects keep that
        /// order after the call; version is not compared.
        /// </summary>
        public bool Equals(EventConfig other)
        {
            if (other == null || StoreName != other.StoreName || Signals.Count != other.Signals.Count)
                return false;

            Signals.Sort((x, y) => { return x.Id.CompareTo(y.Id); });
            other.Signals.Sort((x, y) => { return x.Id.CompareTo(y.Id); });

            // The cast selects the HdWriterSignal overload of Equals.
            for (int i = 0; i < Signals.Count; ++i)
                if (!Signals[i].Equals((HdWriterSignal)other.Signals[i]))
                    return false;

            return true;
        }

        /// <summary>
        /// The caller supplies the enclosing element; this writes StoreName and an EventSignals
        /// wrapper with one EventSignal element per signal.
        /// </summary>
        public void SaveToXml(System.Xml.XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "StoreName", StoreName);

            xmlOut.WriteStartElement("EventSignals");
            foreach (EventWriterSignal signal in Signals)
            {
                xmlOut.WriteStartElement("EventSignal");
                signal.SaveToXml(xmlOut);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
        }

        public static EventConfig LoadFromXml(System.Xml.XmlNode xmlIn)
        {
            string storeName = XmlHelper.LoadElementString(xmlIn, "StoreName", "");
            EventConfig ec = new EventConfig(storeName);
            
            // Without an EventSignals element, the constructor's empty list is kept.
            var signalNode = xmlIn["EventSignals"];
            if (signalNode != null)
            {
                List<EventWriterSignal> signals = new List<EventWriterSignal>();
                foreach (System.Xml.XmlNode sigNode in signalNode.SelectNodes("EventSignal"))
                    signals.Add(EventWriterSignal.LoadFromXml(sigNode));
                ec.Signals = signals;
            }

            return ec;
        }

        #region JSON support

        /// <summary>
        /// Serialize the given EventConfig and return as a byte[]
        /// </summary>
        public static byte[] SerializeJson(EventConfig input)
        {
            // Default options write the public properties StoreName, Signals and version under
            // their declared names; passing the runtime type keeps the properties of a derived
            // type.
            System.Text.Json.JsonSerializerOptions options = new System.Text.Json.JsonSerializerOptions();

            return System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(input, input.GetType(), options);
        }

        /// <summary>
        /// Deserialize the given JSON byte[] and return as an EventConfig
        /// </summary>
        public static EventConfig DeserializeJson(byte[] json)
        {
            System.Text.Json.JsonSerializerOptions options = new System.Text.Json.JsonSerializerOptions();

            // JSON that is the literal null gives a null result rather than an empty config.
            return System.Text.Json.JsonSerializer.Deserialize<EventConfig>(json, options);
        }

        #endregion

        #region Serialisation version logic

        /// <summary>
        /// Same scheme as the note config, but under the EventConfigVersion key.
        /// </summary>
        public static void SetConfigVersions(EventConfig config, int serverVersion)
        {
            if (config?.Signals == null)
                return;

            foreach (var signal in config.Signals)
                if (serverVersion < 1)
                    signal.TrySetInfoField("EventConfigVersion", 0, "0");
        }

        public static int GetConfigVersion(EventConfig config)
        {
            if (config?.Signals == null)
                return 0;

            int version = 0;            
            foreach (var signal in config.Signals)
                if (signal.TryGetInfoField("EventConfigVersion", 0, out string versionStr))
                    if (int.TryParse(versionStr, out int signalVersion))
                        if (signalVersion > version)
                            version = signalVersion;
            return version;
        }

        #endregion
    } // class EventConfig

    /// <summary>
    /// This class is used for serialisation of the enter/leave event filters.
    /// It is serialized and stored in the database.
    /// </summary>
    public class EventFilterItem
    {
        public EventFilterItem(string name, int groupMask, int filterMask)
        {
            Name = name;
            FilterMask = filterMask;
            GroupMask = groupMask;
        }

        /// <summary>Name of the filter</summary>
        public string Name { get; set; }
        /// <summary>The integer value of the masked group bits e.g. MaskThreshold.ValueUnequal</summary>
        public int GroupMask { get; set; }
        /// <summary>The integer value of the masked bit set to ... e.g. MaskFunction.Set</summary>
        public int FilterMask { get; set; }

        /// <summary>
        /// Consistent with Equals, which also ignores Name; for example, GroupMask 2 and FilterMask
        /// 5 give 2005.
        /// </summary>
        public override int GetHashCode()
        {
            return GroupMask * 1000 + FilterMask;
        }

        public override bool Equals(object obj)
        {
            EventFilterItem other = obj as EventFilterItem;
            if (other == null)
                return false;

            // Name is not part of equality, so two filters with different names but the same masks
            // are equal.
            return FilterMask == other.FilterMask && GroupMask == other.GroupMask;
        }

        /// <summary>Convenience property to serialize a list of EventFilterItems to bytes</summary>
        public static byte[] ToBytes(ICollection<EventFilterItem> eventFilterItems)
        {
            // Written as a JSON array of objects with Name, GroupMask and FilterMask, then encoded
            // as UTF-8.
            string json = System.Text.Json.JsonSerializer.Serialize<ICollection<EventFilterItem>>(eventFilterItems);
            return System.Text.Encoding.UTF8.GetBytes(json);
        }

        /// <summary>Convenience property to deserialize a list of EventFilterItems from bytes</summary>
        public static ICollection<EventFilterItem> FromBytes(byte[] bytes)
        {
            // With no parameterless constructor, System.Text.Json builds each item through the
            // constructor, matching its parameters to the JSON properties by name.
            return System.Text.Json.JsonSerializer.Deserialize<List<EventFilterItem>>(bytes);
        }
    }
}
