/*
 * Describes an event signal for the HD writer: its text, priority, format, named text, float and
 * blob fields, folders, and display and time-window settings. Most settings have no field of their
 * own. Their properties read and write positional entries in the base class's info-field lists,
 * and fall back to defaults when an entry is missing. Graph signals are parsed lazily from four
 * parallel "Trend*" info-field lists and written back to them just before data-contract
 * serialization. SaveToXml and LoadFromXml give a separate XML form. Equals and GetHashCode
 * compare folders while ignoring a leading numbered prefix such as "3. ".
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Xml;
using qualelia.Logging;
using qualelia.Processing;
using qualelia.Utility;

namespace qualelia.HD.Common
{
    using Escaping = Utilities.Escaper;

    [DataContract]
    public class EventWriterSignal : HdWriterSignal, IComparableEventSignal
    {
        /// <summary>
        /// Cache of the parsed graph signals. It stays null until GraphSignals is first read or
        /// set; after that the "Trend*" info fields are no longer read for it.
        /// </summary>
        private List<GraphSignal> graphSignals;

        [DataMember]
        public HdSegmentText Text { get; set; }
        [DataMember]
        public string Priority { get; set; }
        [DataMember]
        public string Format { get; set; }
        [DataMember]
        public string[] TextFields { get; set; }
        [DataMember]
        public string[] FloatFields { get; set; }
        [DataMember]
        public string[] FloatFormats { get; set; }
        [DataMember]
        public string[] BlobFields { get; set; }
        [DataMember]
        public List<string> Folders { get; set; }

        /// <summary>
        /// Main constructor. A null priority becomes empty, and the four field-name arrays start
        /// empty rather than null.
        /// </summary>
        public EventWriterSignal(string id, HdSegmentText text, string priority, string format) : base(id)
        {
            Text = text;
            Format = format;
            Priority = priority ?? string.Empty;
            Folders = new List<string>();

            TextFields = Array.Empty<string>();
            FloatFields = Array.Empty<string>();
            FloatFormats = Array.Empty<string>();
            BlobFields = Array.Empty<string>();
            // These setters write "TimeSpanX" entries into the info fields. PreSpanX adds index 0
            // (30000 ms); PostSpanX then finds no index 1 and rebuilds the list as [30000, 30000].
            PreSpanX = TimeSpan.FromSeconds(30);
            PostSpanX = TimeSpan.FromSeconds(30);
            // Must come after the span setters. UseSpanX's getter falls back to whether
            // "TimeSpanX" exists, which it now does, so without an explicit false "UseTimeSpanX"
            // entry a new signal would read as span-enabled.
            UseSpanX = false;
        }

        /// <summary>
        /// Copies the other signal under its own id.
        /// </summary>
        public EventWriterSignal(EventWriterSignal other) : this(other, other.Id) { }
        /// <summary>
        /// Leaves Text null, so IsValid reports false until a text is assigned.
        /// </summary>
        public EventWriterSignal() : this(string.Empty, null, string.Empty, string.Empty) { }
        //deep copy
        public EventWriterSignal(EventWriterSignal other, string id) : base(id)
        {
            Text = new HdSegmentText(other.Text);
            Priority = other.Priority;
            Folders = new List<string>(other.Folders);
            Format = other.Format;
            // Empty and null text and blob names are dropped; FloatFields and FloatFormats are
            // copied whole so they stay paired by index.
            FloatFields = (string[])other.FloatFields.Clone();
            FloatFormats = (string[])other.FloatFormats.Clone();
            TextFields = Array.FindAll(other.TextFields, s => !string.IsNullOrEmpty(s));
            BlobFields = Array.FindAll(other.BlobFields, s => !string.IsNullOrEmpty(s)); ;
            // The graph-signal cache is copied only when the source has already built one.
            // Otherwise the copy rebuilds it lazily from the info fields copied below.
            if (other.graphSignals != null)
            {
                graphSignals = new List<GraphSignal>();
                other.graphSignals.ForEach(s => graphSignals.Add(new GraphSignal(s)));
            }
            // The style, span, URI, folder position and trend settings live in the info fields, so
            // they reach the copy only through this call.
            CopyInfoFields(other.InfoFields);
            CopyLinkedFields(other.LinkedFields);
        }

        /// <summary>
        /// Runs before data-contract serialization so that the trend info fields match the current
        /// GraphSignals list.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            OnSerializing();
        }

        private void OnSerializing()
        {
            // Must be read before the removals. If the cache is still null, this parses the
            // existing "Trend*" entries; reading it after them would find nothing and drop every
            // signal.
            var graphSignals = GraphSignals;
            // All four lists are cleared first so repeated serializations do not pile up entries.
            // Each signal then appends one entry per list, so index i in every list belongs to the
            // same signal.
            RemoveInfoFields("TrendSignal");
            RemoveInfoFields("TrendGraph");
            RemoveInfoFields("TrendYAxis");
            RemoveInfoFields("TrendYConfig");
            foreach(var signal in graphSignals)
            {
                AddInfoField("TrendSignal", signal.SignalId);
                AddInfoField("TrendGraph", signal.GraphIndex.ToString());
                AddInfoField("TrendYAxis", signal.YAxisIndex.ToString());
                // Signals with no axis configuration add an empty "TrendYConfig" entry, so that
                // list keeps its index matching the other three.
                if (signal.YAxisConfig != null)
                {
                    AddInfoField("TrendYConfig", signal.YAxisConfig.SaveToString());
                }
                else
                {
                    AddInfoField("TrendYConfig", string.Empty);
                }
            }
        }


        /// <summary>
        /// Data-contract deserialization does not run the constructors, so Folders is null when the
        /// data lacks it. The graph-signal cache is also null here and is rebuilt lazily from the
        /// deserialized info fields.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            if (Folders == null)
            {
                Folders = new List<string>();
            }
        }

        /// <summary>
        /// Merges the given map into LinkedFields key by key: existing keys are overwritten and
        /// keys not in value are kept. Any exception, including one from a null value, is logged
        /// and swallowed, and keys already copied stay in place.
        /// </summary>
        public Dictionary<string, List<int>> Linked
        {
            get => LinkedFields;
            set
            {
                try
                {
                    foreach (string t in value.Keys)
                    {
                        LinkedFields[t] = value[t];
                    }
                }
                catch (Exception e)
                {
                    garroVik.Log(e);
                }
            }
        }

        //RWStudio compatibility
        [JsonIgnore]
        public override LogicalType TypeLogical { get { return LogicalType.Event; } }
        /// <summary>
        /// The length properties treat a null array as 0, which Equals, GetHashCode and SaveToXml
        /// rely on.
        /// </summary>
        [JsonIgnore]
        public int TextFieldLength => TextFields?.Length ?? 0; 
        [JsonIgnore]
        public int FloatFieldLength => FloatFields?.Length ?? 0;
        [JsonIgnore]
        public int FloatFormatLength => FloatFormats?.Length ?? 0;
        [JsonIgnore]
        public int BlobFieldLength => BlobFields?.Length ?? 0;

        //for rwstudio
        public int FolderPos //saved in InfoFields["MODPOS"]
        {
            // Parses the first "MODPOS" entry, or returns -1 when the list is missing or empty. A
            // non-numeric entry makes int.Parse throw.
            get
            {
                var values = GetInfoFields("MODPOS");
                if (values != null && values.Count != 0)
                    return int.Parse(values[0]);
                else
                    return -1;
            }
            // Overwrites index 0 when TrySetInfoField succeeds and otherwise appends it. The other
            // single-value setters below follow the same pattern.
            set
            {
                if (!this.TrySetInfoField("MODPOS", 0, value.ToString()))
                    AddInfoField("MODPOS", value.ToString());
            }
        }

        [JsonIgnore]
        public string Name { get { return Text.Name; } set { Text.Name = value; } }
        [JsonIgnore]
        public string Comment1 { get { return Text.Comment1; } set { Text.Comment1 = value; } }
        [JsonIgnore]
        public string Comment2 { get { return Text.Comment2; } set { Text.Comment2 = value; } }
        public string Uri //saved in "URI"
        {
            // Returns an empty string when no "URI" entry exists.
            get => this.TryGetInfoField("URI", 0, out string uri) ? uri : string.Empty;
            set
            {
                if (!this.TrySetInfoField("URI", 0, value))
                    AddInfoField("URI", value);
            }
        }

        [JsonIgnore]
        public bool UseStyle //saved in infofield "UseStyle" (first number), but read from infofield "Style" if available
        {
            // An explicit "UseStyle" entry wins. Without one, style counts as enabled whenever any
            // "Style" entry exists.
            get => this.TryGetInfoField("UseStyle", 0, out bool useStyle) 
                ? useStyle
                : this.TryGetInfoField("Style", 0, out string _);
            set
            {
                if (!this.TrySetInfoField("UseStyle", 0, value))
                    AddInfoField("UseStyle", value);
            }
        }

        [JsonIgnore]
        public bool StyleBold //saved in infofield "Style", index 0
        {
            // Defaults to false when index 0 is absent.
            get => this.TryGetInfoField("Style", 0, out bool enabled) ? enabled : false;
            set
            {
                if (!this.TrySetInfoField("Style", 0, value))
                    AddInfoField("Style", value);
            }
        }

        [JsonIgnore]
        public bool StyleItalic //saved in infofield "Style", index 1
        {
            get => this.TryGetInfoField("Style", 1, out bool enabled) ? enabled : false;
            set
            {
                // When index 1 cannot be set, the list is rebuilt as [bold, italic], with bold
                // kept or defaulted to false, so italic lands at index 1 instead of wherever an
                // append would put it.
                if (this.TrySetInfoField("Style", 1, value))
                    return;

                var oldValue = this.TryGetInfoField("Style", 0, out bool otherValue) ? otherValue : false;
                this.RemoveInfoFields("Style");
                this.AddInfoField("Style", oldValue);
                this.AddInfoField("Style", value);
            }
        }

        [JsonIgnore]
        public int StyleForeColor //saved in infofield "Style", index 2
        {
            // Defaults to SystemColors.WindowText as an ARGB int when index 2 is absent.
            get => this.TryGetInfoField("Style", 2, out int color) ? color : SystemColors.WindowText.ToArgb();
            set
            {
                // Same rebuild as StyleItalic, one index further. Bold and italic keep their
                // values or become false, and the colour lands at index 2.
                if (this.TrySetInfoField("Style", 2, value))
                    return;

                var oldValue0 = this.TryGetInfoField("Style", 0, out bool otherValue) ? otherValue : false;
                var oldValue1 = this.TryGetInfoField("Style", 1, out bool otherValue1) ? otherValue1 : false;

                this.RemoveInfoFields("Style");
                this.AddInfoField("Style", oldValue0);
                this.AddInfoField("Style", oldValue1);
                this.AddInfoField("Style", value);
            }
        }

        [JsonIgnore]
        public int StyleBackColor //saved in infofield "Style", index 3
        {
            // Defaults to SystemColors.Window as an ARGB int when index 3 is absent.
            get => this.TryGetInfoField("Style", 3, out int color) ? color : SystemColors.Window.ToArgb();
            set
            {
                // The rebuild writes four entries. A missing fore colour is filled with
                // SystemColors.WindowText, the same default the StyleForeColor getter returns, so
                // the fore colour the getter reports is unchanged.
                if (this.TrySetInfoField("Style", 3, value))
                    return;

                var oldValue0 = this.TryGetInfoField("Style", 0, out bool otherValue) ? otherValue : false;
                var oldValue1 = this.TryGetInfoField("Style", 1, out bool otherValue1) ? otherValue1 : false;
                var oldValue2 = this.TryGetInfoField("Style", 2, out int otherValue2) ? otherValue2 : SystemColors.WindowText.ToArgb();

                this.RemoveInfoFields("Style");
                this.AddInfoField("Style", oldValue0);
                this.AddInfoField("Style", oldValue1);
                this.AddInfoField("Style", oldValue2);
                this.AddInfoField("Style", value);
            }
        }

        #region Style Parameters
        [JsonIgnore]
        public bool UseSpanX
        {
            // Falls back to whether a "TimeSpanX" entry exists when no "UseTimeSpanX" entry is
            // present.
            get => this.TryGetInfoField("UseTimeSpanX", 0, out bool enabled)
                ? enabled
                : this.TryGetInfoField("TimeSpanX", 0, out string _);
            set
            {
                if (!this.TrySetInfoField("UseTimeSpanX", 0, value))
                    AddInfoField("UseTimeSpanX", value);
            }
        }

        [JsonIgnore]
        public TimeSpan PreSpanX
        {
            // "TimeSpanX" holds milliseconds as doubles: index 0 for the pre span and index 1 for
            // the post span. Each defaults to 30 s when absent.
            get => this.TryGetInfoField("TimeSpanX", 0, out double millis) ? TimeSpan.FromMilliseconds(millis) : TimeSpan.FromSeconds(30d);
            set
            {
                if (!this.TrySetInfoField("TimeSpanX", 0, value.TotalMilliseconds))
                    AddInfoField("TimeSpanX", value.TotalMilliseconds);
            }
        }

        [JsonIgnore]
        public TimeSpan PostSpanX
        {
            get => this.TryGetInfoField("TimeSpanX", 1, out double millis) ? TimeSpan.FromMilliseconds(millis) : TimeSpan.FromSeconds(30d);
            set
            {
                // When index 1 cannot be set, the list is rebuilt as [pre, post], keeping the pre
                // value or defaulting it to 30000 ms.
                if (this.TrySetInfoField("TimeSpanX", 1, value.TotalMilliseconds))
                    return;

                var oldValue = this.TryGetInfoField("TimeSpanX", 0, out double otherValue) ? otherValue : TimeSpan.FromSeconds(30d).TotalMilliseconds;

                this.RemoveInfoFields("TimeSpanX");
                this.AddInfoField("TimeSpanX", oldValue);
                this.AddInfoField("TimeSpanX", value.TotalMilliseconds);
            }
        }

        [JsonIgnore]
        public int PreSpanXUnit
        {
            // "TimeSpanXUnit" holds plain integers: index 0 pre and index 1 post. Each defaults to
            // 0 when absent.
            get => this.TryGetInfoField("TimeSpanXUnit", 0, out int unit) ? unit : 0;
            set
            {
                if (!this.TrySetInfoField("TimeSpanXUnit", 0, value))
                    AddInfoField("TimeSpanXUnit", value);
            }
        }

        [JsonIgnore]
        public int PostSpanXUnit
        {
            get => this.TryGetInfoField("TimeSpanXUnit", 1, out int unit) ? unit : 0;
            set
            {
                // Same two-entry rebuild as PostSpanX, with a pre unit of 0 when none is stored.
                if (this.TrySetInfoField("TimeSpanXUnit", 1, value))
                    return;

                var oldValue = this.TryGetInfoField("TimeSpanXUnit", 0, out int otherValue) ? otherValue : 0;

                this.RemoveInfoFields("TimeSpanXUnit");
                this.AddInfoField("TimeSpanXUnit", oldValue);
                this.AddInfoField("TimeSpanXUnit", value);
            }
        }

        public bool UseGraphSignals //saved as UseTrendSignals
        {
            // Falls back to whether any "TrendSignal" entry exists when "UseTrendSignals" is
            // absent.
            get => this.TryGetInfoField("UseTrendSignals", 0, out bool useSignals)
                ? useSignals
                : this.TryGetInfoField("TrendSignal", 0, out string _);
            set
            {
                if (!this.TrySetInfoField("UseTrendSignals", 0, value))
                    AddInfoField("UseTrendSignals", value);
            }
        }

        public string Style
        {
            // Packs five values into one comma-separated string, with booleans as 0 or 1. For
            // example, style on, fore 255, back 16777215, bold and not italic gives
            // "1,255,16777215,1,0". This order differs from the "Style" info-field layout.
            get => $"{(UseStyle ? 1 : 0)},{StyleForeColor},{StyleBackColor},{(StyleBold ? 1 : 0)},{(StyleItalic ? 1 : 0)}";
            set
            {
                // A string without exactly five parts is ignored and nothing changes. A
                // non-integer part makes int.Parse throw partway through, after the earlier parts
                // are already applied. Any non-zero number counts as true.
                var splits = value.Split(',');
                if (splits.Length != 5)
                    return;
                UseStyle = Convert.ToBoolean(int.Parse(splits[0]));
                StyleForeColor = int.Parse(splits[1]);
                StyleBackColor = int.Parse(splits[2]);
                StyleBold = Convert.ToBoolean(int.Parse(splits[3]));
                StyleItalic = Convert.ToBoolean(int.Parse(splits[4]));
            }
        }

        public string SpanX
        {
            // Formats as use, pre ms and post ms; a new signal gives "0,30000,30000".
            get => $"{(UseSpanX ? 1 : 0)},{PreSpanX.TotalMilliseconds},{PostSpanX.TotalMilliseconds}";
            set
            {
                // Exactly three parts are required, otherwise the value is ignored. Only the
                // literal "0" disables the span, so a first part such as "false" enables it. The
                // millisecond parts go through double.Parse with the current culture.
                var splits = value.Split(',');
                if (splits.Length != 3)
                    return;

                UseSpanX = splits[0] != "0";
                PreSpanX = TimeSpan.FromMilliseconds(double.Parse(splits[1]));
                PostSpanX = TimeSpan.FromMilliseconds(double.Parse(splits[2]));
            }
        }

        public string SpanXUnit
        {
            // Formats as pre unit and post unit; a new signal gives "0,0".
            get => $"{PreSpanXUnit},{PostSpanXUnit}";
            set
            {
                // Exactly two integer parts are required, otherwise the value is ignored.
                var splits = value.Split(',');
                if (splits.Length != 2)
                    return;

                PreSpanXUnit = int.Parse(splits[0]);
                PostSpanXUnit = int.Parse(splits[1]);
            }
        }
        #endregion
        #region TrendSignals
        public List<GraphSignal> GraphSignals
        {
            get
            {
                // Once built, the cache is returned as is, so later changes to the "Trend*" info
                // fields are not seen here. Only OnSerializing writes the list back into them.
                if (graphSignals != null)
                    return graphSignals;

                graphSignals = new List<GraphSignal>();

                var signals = GetInfoFields("TrendSignal");
                var graphIndices = GetInfoFields("TrendGraph");
                var axisIndices = GetInfoFields("TrendYAxis");
                var axisConfigs = GetInfoFields("TrendYConfig");

                // If any of the three required lists is missing, the result is an empty list, and
                // that empty list is cached too.
                if (signals == null || graphIndices == null || axisIndices == null)
                    return graphSignals;

                // Builds only as many signals as the shortest of the three lists. For example, 3
                // ids, 2 graph indices and 3 axis indices give 2 signals.
                var numberOfSignals = Math.Min(Math.Min(signals.Count, graphIndices.Count), axisIndices.Count);
                for (int i = 0; i < numberOfSignals; i++)
                {
                    GraphSignal signal = new GraphSignal();
                    signal.SignalId = signals[i];
                    signal.GraphIndex = int.Parse(graphIndices[i]);
                    signal.YAxisIndex = int.Parse(axisIndices[i]);
                    // A missing or short "TrendYConfig" list, or an empty entry, gives a null
                    // config for those signals.
                    signal.YAxisConfig = axisConfigs != null && (i < axisConfigs.Count) && !string.IsNullOrEmpty(axisConfigs[i]) ? GraphConfig.AxisY.LoadFromString(axisConfigs[i]) : null;
                    graphSignals.Add(signal);
                }
                return graphSignals;
            }
            set
            {
                // Null is stored as an empty list, so the getter never re-parses the info fields
                // after an explicit set.
                graphSignals = value ?? new List<GraphSignal>();
            }
        }

        #endregion


        /// <summary>
        /// Beyond the base checks, requires a Text with a non-null Name and a non-null Format.
        /// Priority, the field arrays and the folders are not checked.
        /// </summary>
        public override bool IsValid()
        {
            if (!base.IsValid() || Text == null || Text.Name == null)
                return false;
            if (Format == null)
                return false;
            return true;
        }

        /// <summary>
        /// Compares element by element after the caller has found the lengths equal, so b can be
        /// indexed with a's length. A null on either side counts as a match, which agrees with the
        /// length properties treating null as 0.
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

        //this function finds the position where the real folder name starts
        //usually this is after the path
        //this can however be bypassed by having a path in the folder name
        private static int FindFolderNameStartIndex(string fullFolderName)
        {
            // Skips leading digits, then accepts ". " after them. "12. Alarms" gives 4, so the
            // name starts at "Alarms", while "Alarms" or "12-Alarms" give 0 and the whole string
            // counts. The bound needs a character after ". ", so "3. " alone gives 0, and ". X"
            // with no digits gives 2.
            int index = 0;
            while (index < fullFolderName.Length && char.IsDigit(fullFolderName[index]))
            {
                index++;
            }

            if (index < fullFolderName.Length - 2 && fullFolderName[index] == '.' && fullFolderName[index + 1] == ' ')
                return index + 2;
            return 0;
        }

        public override bool Equals(HdWriterSignal other)
        {
            if (ReferenceEquals(this, other))
                return true;
            EventWriterSignal o = other as EventWriterSignal;
            if (o == null)
                return false;
            if (!Text.Equals(o.Text))
                return false;
            if (Priority != o.Priority)
                return false;
            if (Format != o.Format)
                return false;
            // Lengths are compared before contents so the element-wise helper can index both
            // arrays with one length.
            if (TextFieldLength != o.TextFieldLength)
                return false;
            if (FloatFieldLength != o.FloatFieldLength)
                return false;
            if (FloatFormatLength != o.FloatFormatLength)
                return false;
            if (BlobFieldLength != o.BlobFieldLength)
                return false;
            if (Folders.Count != o.Folders.Count)
                return false;
            if (!Equals(TextFields, o.TextFields))
                return false;
            if (!Equals(FloatFields, o.FloatFields))
                return false;
            if (!Equals(FloatFormats, o.FloatFormats))
                return false;
            if (!Equals(BlobFields, o.BlobFields))
                return false;
            // Folders are matched by position. Differing strings still count as equal when their
            // parts after any numbered prefix match: "1. Alarms" equals "7. Alarms", and "Alarms"
            // equals "1. Alarms".
            for (int i = 0; i < Folders.Count; ++i)
            {
                string fulln = Folders[i];
                string fno = o.Folders[i];
                if (fulln != fno)
                {
                    int startn = FindFolderNameStartIndex(fulln);
                    int start0 = FindFolderNameStartIndex(fno);

                    int lenn = fulln.Length - startn;
                    int len0 = fno.Length - start0;

                    if (lenn != len0)
                        return false;

                    if (string.CompareOrdinal(fulln, startn, fno, start0, lenn) != 0) //only compare the real folder names, not the path in front
                        return false;
                }
            }
            // Every field of this class matched, so the rest of the comparison is left to the base
            // class.
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            // Uses the FNV prime. Folders are hashed without their numeric prefixes, matching
            // Equals.
            return ((((((((((((
                base.GetHashCode() * 16777619 ^ 
                (Text?.GetHashCode() ?? 0)) * 16777619 ^
                Priority.GetHashCode()) * 16777619 ^
                Format.GetHashCode())  * 16777619 ^
                TextFieldLength.GetHashCode()) * 16777619 ^
                FloatFieldLength.GetHashCode()) * 16777619 ^
                FloatFormatLength.GetHashCode()) * 16777619 ^
                BlobFieldLength.GetHashCode()) * 16777619 ^
                Folders.Count.GetHashCode()) * 16777619 ^
                GetHashCode(TextFields)) * 16777619 ^
                GetHashCode(FloatFields)) * 16777619 ^
                GetHashCode(FloatFormats)) * 16777619 ^
                GetHashCode(BlobFields)) * 16777619 ^
                GetHashCode(Folders.Select(f => f == null ? null : f.Substring(FindFolderNameStartIndex(f))));
        }
        /// <summary>
        /// Folds the strings FNV-1 style, starting from the offset basis and XORing each hash in
        /// after the multiply. Null elements contribute 0 and a null sequence hashes to 0.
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

        /// <summary>
        /// Writes the settings as sibling elements inside whatever element the caller has open; the
        /// caller opens and closes it.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "Id", Id);
            XmlHelper.AddElement(xmlOut, "Name", Name);
            // The folder list is merged into one string, which LoadFromXml splits back with
            // Unmerge.
            XmlHelper.AddElement(xmlOut, "Folders", Escaping.Merge(Folders));
            XmlHelper.AddElement(xmlOut, "FolderPos", FolderPos);
            XmlHelper.AddElement(xmlOut, "Priority", Priority);
            XmlHelper.AddElement(xmlOut, "Comment1", Comment1);
            XmlHelper.AddElement(xmlOut, "Comment2", Comment2);
            XmlHelper.AddElement(xmlOut, "Format", Format);
            xmlOut.WriteStartElement("FloatFields");
            // Float fields are written as name and format pairs, only as many as the shorter array
            // holds, so an unpaired name or format is left out.
            for (int i = 0; i < Math.Min(FloatFieldLength, FloatFormatLength); ++i)
            {
                xmlOut.WriteStartElement("FloatField");
                XmlHelper.AddElement(xmlOut, "Name", FloatFields[i]);
                XmlHelper.AddElement(xmlOut, "Format", FloatFormats[i]);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
            xmlOut.WriteStartElement("TextFields");
            for (int i = 0; i < TextFieldLength; ++i)
            {
                xmlOut.WriteStartElement("TextField");
                XmlHelper.AddElement(xmlOut, "Name", TextFields[i]);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
            xmlOut.WriteStartElement("BlobFields");
            for (int i = 0; i < BlobFieldLength; ++i)
            {
                xmlOut.WriteStartElement("BlobField");
                XmlHelper.AddElement(xmlOut, "Name", BlobFields[i]);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
            XmlHelper.AddElement(xmlOut, "UseStyle", UseStyle);
            XmlHelper.AddElement(xmlOut, "StyleBold", StyleBold);
            XmlHelper.AddElement(xmlOut, "StyleItalic", StyleItalic);
            // Colours are written as the hex of the ARGB int, so 255 becomes "FF" and -1 becomes
            // "FFFFFFFF". LoadFromXml parses them back with AllowHexSpecifier, which turns
            // "FFFFFFFF" into -1.
            XmlHelper.AddElement(xmlOut, "StyleForeColor", StyleForeColor.ToString("X"));
            XmlHelper.AddElement(xmlOut, "StyleBackColor", StyleBackColor.ToString("X"));
            XmlHelper.AddElement(xmlOut, "UseSpanX", UseSpanX);
            XmlHelper.AddElement(xmlOut, "PreSpanXUnit", PreSpanXUnit);
            XmlHelper.AddElement(xmlOut, "PreSpanX", PreSpanX.TotalMilliseconds);
            XmlHelper.AddElement(xmlOut, "PostSpanXUnit", PostSpanXUnit);
            XmlHelper.AddElement(xmlOut, "PostSpanX", PostSpanX.TotalMilliseconds);
            XmlHelper.AddElement(xmlOut, "UseGraphSignals", UseGraphSignals);

            xmlOut.WriteStartElement("GraphSignals");
            // Reading GraphSignals may first build it from the info fields, so the XML holds the
            // signals even if the cache was never touched.
            foreach(var signal in GraphSignals)
            {
                xmlOut.WriteStartElement("GraphSignal");
                signal.SaveToXml(xmlOut);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
        }
        /// <summary>
        /// Rebuilds a signal from the elements SaveToXml writes. Any missing element takes the
        /// default passed to its load call.
        /// </summary>
        public static EventWriterSignal LoadFromXml(XmlNode xmlIn)
        {
            string id = XmlHelper.LoadElementString(xmlIn, "Id", string.Empty);
            string name = XmlHelper.LoadElementString(xmlIn, "Name", string.Empty);
            string priority = XmlHelper.LoadElementString(xmlIn, "Priority", string.Empty);
            string comment1 = XmlHelper.LoadElementString(xmlIn, "Comment1", string.Empty);
            string comment2 = XmlHelper.LoadElementString(xmlIn, "Comment2", string.Empty);
            string format = XmlHelper.LoadElementString(xmlIn, "Format", string.Empty);

            // The constructor runs first, so the span entries already exist when the setters below
            // overwrite them in place.
            var s = new EventWriterSignal(id, new HdSegmentText(name, comment1, comment2, ""), priority, format);

            string fString = XmlHelper.LoadElementString(xmlIn, "Folders", string.Empty);
            s.Folders = Escaping.Unmerge(fString);
            s.FolderPos = XmlHelper.LoadElementInt(xmlIn, "FolderPos", -1);

            XmlNode node;
            node = xmlIn["FloatFields"];
            if (node != null)
            {
                List<string> fieldName = new List<string>();
                List<string> fieldValue = new List<string>();
                foreach (XmlNode n in node.SelectNodes("FloatField"))
                {
                    fieldName.Add(XmlHelper.LoadElementString(n, "Name", string.Empty));
                    // A float field without a Format element gets "1.00"; names and formats stay
                    // paired by index.
                    fieldValue.Add(XmlHelper.LoadElementString(n, "Format", "1.00"));
                }
                s.FloatFields = fieldName.ToArray();
                s.FloatFormats = fieldValue.ToArray();
            }
            node = xmlIn["TextFields"];
            if (node != null)
            {
                List<string> fieldName = new List<string>();
                foreach (XmlNode n in node.SelectNodes("TextField"))
                {
                    fieldName.Add(XmlHelper.LoadElementString(n, "Name", string.Empty));
                }
                s.TextFields = fieldName.ToArray();
            }
            node = xmlIn["BlobFields"];
            if (node != null)
            {
                List<string> fieldName = new List<string>();
                foreach (XmlNode n in node.SelectNodes("BlobField"))
                {
                    fieldName.Add(XmlHelper.LoadElementString(n, "Name", string.Empty));
                }
                s.BlobFields = fieldName.ToArray();
            }

            s.UseStyle = XmlHelper.LoadElementBool(xmlIn, "UseStyle", false);
            s.StyleBold = XmlHelper.LoadElementBool(xmlIn, "StyleBold", false);
            s.StyleItalic = XmlHelper.LoadElementBool(xmlIn, "StyleItalic", false);

            // Back colour is set before fore colour. Its setter rebuilds "Style" to four entries
            // with a WindowText placeholder at index 2, which the next setter overwrites in place.
            // Missing elements default to SystemColors.Control and ControlText, not the Window
            // colours the getters use.
            s.StyleBackColor = int.Parse(
                XmlHelper.LoadElementString(xmlIn, "StyleBackColor", SystemColors.Control.ToArgb().ToString("X")),
                System.Globalization.NumberStyles.AllowHexSpecifier);
            s.StyleForeColor = int.Parse(
                XmlHelper.LoadElementString(xmlIn, "StyleForeColor", SystemColors.ControlText.ToArgb().ToString("X")),
                System.Globalization.NumberStyles.AllowHexSpecifier);

            s.UseSpanX = XmlHelper.LoadElementBool(xmlIn, "UseSpanX", false);

            s.PreSpanXUnit = XmlHelper.LoadElementInt(xmlIn, "PreSpanXUnit", 0);
            // A missing PreSpanX or PostSpanX element gives a span of -1 ms, replacing the 30 s
            // the constructor set.
            s.PreSpanX = TimeSpan.FromMilliseconds(XmlHelper.LoadElementDouble(xmlIn, "PreSpanX", -1));

            s.PostSpanXUnit = XmlHelper.LoadElementInt(xmlIn, "PostSpanXUnit", 0);
            s.PostSpanX = TimeSpan.FromMilliseconds(XmlHelper.LoadElementDouble(xmlIn, "PostSpanX", -1));

            s.UseGraphSignals = XmlHelper.LoadElementBool(xmlIn, "UseGraphSignals", false);

            // Without a GraphSignals element the cache stays null, and the getter later parses
            // whatever "Trend*" info fields exist, which is none for a freshly built signal.
            node = xmlIn["GraphSignals"];
            if (node != null)
            {
                var signals = new List<GraphSignal>();
                foreach(XmlNode n in node.SelectNodes("GraphSignal"))
                {
                    signals.Add(GraphSignal.LoadFromXml(n));
                }
                s.GraphSignals = signals;
            }

            return s;
        }

        /// <summary>
        /// Strips a leading "[digit:" and every remaining bracket, then parses the rest. "[1:42]"
        /// and "[42]" both give 42. Only a one-digit prefix is removed, so "[12:5]" becomes "12:5"
        /// and gives -1, as does any other text that is not an integer.
        /// </summary>
        public static int ConvertIdStringToNumber(string idStr)
        {
            string pattern = @"\[[0-9]:|[\[\]]";
            string result = System.Text.RegularExpressions.Regex.Replace(idStr, pattern, String.Empty);
            return (int.TryParse(result, out int number) ? number : -1);
        }

        /// <summary>
        /// Inverse of ConvertIdStringToNumber for the "[1:" prefix: 42 gives "[1:42]", which parses
        /// back to 42.
        /// </summary>
        public static string ConvertIdNumberToString(int id)
        {
            return "[1:" + id.ToString() + "]"; 
        }
    }
}
