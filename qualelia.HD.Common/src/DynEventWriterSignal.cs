/*
 * Describes one dynamic event signal: its text (name and comments), priority, format, optional
 * SourceId and the parallel lists of text field, float field and float format names. Most display
 * settings are not stored in fields of their own; they live as keyed string lists in the base
 * class's info fields, read through TryGetInfoField or GetInfoFields and written through
 * TrySetInfoField, AddInfoField and RemoveInfoFields. Settings that share one key ("Style",
 * "TimeSpanX", "TimeSpanXUnit") depend on fixed slot positions. Graph signals are cached in a list
 * that is built lazily from the Trend* info fields and written back to them just before data
 * contract serialization. XML save and load, equality, hashing and event id string conversion
 * complete the type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Xml;
using System.Text.RegularExpressions;
using System.Globalization;

namespace qualelia.HD.Common
{
    [DataContract]
    public class DynEventWriterSignal : HdWriterSignal
    {
        /// <summary>
        /// Cache behind GraphSignals. Null means it has not yet been built from the Trend* info
        /// fields. Once built, edits go to this list, and the info fields only catch up in
        /// OnSerializing.
        /// </summary>
        List<GraphSignal> graphSignals;

        #region properties for DataContract

        [DataMember]
        public string SourceId { get; set; }
        [DataMember]
        public DynEventType Type { get; set; }
        [DataMember]
        public HdSegmentText Text { get; set; }
        [DataMember]
        public string Priority { get; set; }
        [DataMember]
        public string Format { get; set; }
        /// <summary> text field names </summary>
        [DataMember]
        public string[] TextFields { get; set; }
        /// <summary> float field names </summary>
        [DataMember]
        public string[] FloatFields { get; set; }
        /// <summary> float field formats </summary>
        [DataMember]
        public string[] FloatFormats { get; set; }
        [DataMember]
        public string[] Path { get; set; }
        #endregion

        #region ctor
        /// <summary>
        /// A null priority becomes empty, and the three name arrays start empty rather than null.
        /// The span setters below write TimeSpanX as ["30000", "30000"] (milliseconds) and
        /// UseTimeSpanX as "0", so a new signal has spans stored but switched off.
        /// </summary>
        public DynEventWriterSignal(string id, HdSegmentText text, string priority, string format)
            : base(id)
        {
            Text = text;
            Format = format;
            Priority = priority ?? string.Empty;

            TextFields = new string[0];
            FloatFields = new string[0];
            FloatFormats = new string[0];

            PreSpanX = TimeSpan.FromSeconds(30);
            PostSpanX = TimeSpan.FromSeconds(30);
            UseSpanX = false;
        }
        /// <summary>
        /// The copy keeps the same id as the source.
        /// </summary>
        public DynEventWriterSignal(DynEventWriterSignal other)
            : this(other, other.Id) { }
        public DynEventWriterSignal()
            : this(string.Empty, null, string.Empty, string.Empty) { }
        /// <summary>
        /// The copy keeps the given id. Empty and null text field names are dropped, so the copy
        /// can be shorter than the source and then compare unequal to it.
        /// </summary>
        public DynEventWriterSignal(DynEventWriterSignal other, string id)
            : base(id)
        {
            // Text gets its own HdSegmentText, so editing the copy's name or comments leaves the
            // source unchanged.
            Text = new HdSegmentText(other.Text);
            SourceId = other.SourceId;
            Priority = other.Priority;
            Format = other.Format;

            // FloatFields and FloatFormats are copied whole so they stay paired by index.
            FloatFields = (string[])other.FloatFields.Clone();
            FloatFormats = (string[])other.FloatFormats.Clone();
            TextFields = Array.FindAll(other.TextFields, s => !string.IsNullOrEmpty(s));
            // The graph cache is deep-copied only if the source had already built it. Otherwise
            // the copy builds its own later from the Trend* info fields copied below.
            if (other.graphSignals != null)
            {
                graphSignals = new List<GraphSignal>();
                other.graphSignals.ForEach(s => graphSignals.Add(new GraphSignal(s)));
            }
            // The info fields carry style, spans, sound, URI, filter and folder position, so
            // copying them makes all those property getters return the source's values.
            CopyInfoFields(other.InfoFields);
            CopyLinkedFields(other.LinkedFields);
        }
        #endregion

        #region Json Serialization convert
        /// <summary>
        /// Data contract serialization calls this before it writes members, so the Trend* info
        /// fields match the current GraphSignals.
        /// </summary>
        [System.Runtime.Serialization.OnSerializing]
        private void OnSerializing(StreamingContext context) => OnSerializing();

        /// <summary>
        /// GraphSignals is read before the Trend* entries are removed. If the cache was not built
        /// yet, it is built from those entries first; removing them first would lose every stored
        /// signal. With two signals, each of the four keys ends up with two entries in signal
        /// order.
        /// </summary>
        private void OnSerializing()
        {
            //serialize trend data into infofields
            List<GraphSignal> signals = this.GraphSignals;
            RemoveInfoFields("TrendSignal");
            RemoveInfoFields("TrendGraph");
            RemoveInfoFields("TrendYAxis");
            RemoveInfoFields("TrendYConfig");

            foreach (var s in signals)
            {
                AddInfoField("TrendSignal", s.SignalId);
                AddInfoField("TrendGraph", s.GraphIndex.ToString());
                AddInfoField("TrendYAxis", s.YAxisIndex.ToString());
                // A missing axis config adds an empty TrendYConfig entry, so later configs keep
                // their indices and attach to the right signal when read back.
                AddInfoField("TrendYConfig", s.YAxisConfig != null ? s.YAxisConfig.SaveToString() : string.Empty);
            }
        }

        #endregion
        #region old implementation
        /// <summary>
        /// The getter returns the base LinkedFields dictionary itself, not a copy. The setter
        /// merges: keys in the new value are added or overwritten, and keys missing from it stay. A
        /// null value throws.
        /// </summary>
        public Dictionary<string, List<int>> Linked
        {
            get => LinkedFields;   
            set
            {
                foreach (string key in value.Keys)
                {
                    if (!LinkedFields.ContainsKey(key))
                        LinkedFields.Add(key, value[key]);
                    else
                        LinkedFields[key] = value[key];
                }
            }
        }

        #endregion
        #region properties
        [JsonIgnore]
        public override LogicalType TypeLogical
        { get { return LogicalType.DynEvent; } }
        /// <summary>
        /// These lengths read 0 for a null array, so Equals and GetHashCode can use them without
        /// null checks.
        /// </summary>
        [JsonIgnore]
        public int TextFieldLength => TextFields?.Length ?? 0;
        [JsonIgnore]
        public int FloatFieldLength => FloatFields?.Length ?? 0;
        [JsonIgnore]
        public int FloatFormatLength => FloatFormats?.Length ?? 0;
        /// <summary>
        /// Uses the first MODPOS entry and returns -1 when there is none. A non-numeric entry makes
        /// int.Parse throw. The setter replaces slot 0, or appends when the key is empty.
        /// </summary>
        public int FolderPos
        {
            get
            {
                var vals = GetInfoFields("MODPOS");
                if (vals != null && vals.Count > 0)
                    return int.Parse(vals[0]);
                return -1;
            }
            set
            {
                if (!TrySetInfoField("MODPOS", 0, value.ToString()))
                    AddInfoField("MODPOS", value.ToString());
            }
        }
        [JsonIgnore]
        public string Name { get { return Text.Name; } set { Text.Name = value; } }
        [JsonIgnore]
        public string Comment1 { get { return Text.Comment1; } set { Text.Comment1 = value; } }
        [JsonIgnore]
        public string Comment2 { get { return Text.Comment2; } set { Text.Comment2 = value; } }
        [JsonIgnore]
        public bool UseStyle
        {
            // An explicit UseStyle entry decides. Without one, any Style entry counts as enabled.
            // For example, data holding only Style ["1"] reads as true.
            get
            {
                if (TryGetInfoField("UseStyle", 0, out string useStyle))
                    return useStyle == "1";
                else //compability with project files written with older versions
                    if (TryGetInfoField("Style", 0, out string style))
                    return true; //default true if style is set
                return false;
            }
            set
            {
                string s = value ? "1" : "0";
                if (!TrySetInfoField("UseStyle", 0, s))
                    AddInfoField("UseStyle", s);
            }
        }
        [JsonIgnore]
        public bool StyleBold
        {
            // Bold is slot 0 of the "Style" list and reads false when missing. When the list is
            // empty, the setter's AddInfoField makes the value slot 0.
            get
            {
                string v = (TryGetInfoField("Style", 0, out string boldStr) ? boldStr : null)
                    ?? "0"; //default
                return v == "1";
            }
            set
            {
                string s = value ? "1" : "0";
                if (!TrySetInfoField("Style", 0, s))
                    AddInfoField("Style", s);
            }
        }
        [JsonIgnore]
        public bool StyleItalic
        {
            // Italic is slot 1 of "Style".
            get
            {
                string v = (TryGetInfoField("Style", 1, out string italicStr) ? italicStr : null)
                    ?? "0"; //default
                return v == "1";
            }
            set //remove old style fields (backwards compatibility) because order has changed
            {
                // When slot 1 is missing, the list is rebuilt as [bold, italic], with bold
                // defaulting to "0", so italic cannot land at slot 0. For example, Style ["1"]
                // becomes ["1", s], and no Style becomes ["0", s].
                string s = value ? "1" : "0";
                if (TrySetInfoField("Style", 1, s))
                    return;
                string boldStr = (TryGetInfoField("Style", 0, out string oldBoldStr) ? oldBoldStr : null)
                    ?? "0"; //default
                RemoveInfoFields("Style");
                AddInfoField("Style", boldStr);
                AddInfoField("Style", s);
            }
        }
        /// <summary>
        /// Foreground color is slot 2 of "Style", an ARGB int stored as decimal text. It defaults
        /// to SystemColors.WindowText.
        /// </summary>
        [JsonIgnore]
        public int StyleForeColor
        {
            get
            {
                string v = (TryGetInfoField("Style", 2, out string foreStr) ? foreStr : null)
                    ?? SystemColors.WindowText.ToArgb().ToString(); //default
                return int.Parse(v);
            }
            // When slot 2 is missing, slots 0 and 1 are rebuilt with their current values or "0",
            // so the color lands at index 2.
            set
            {
                string s = value.ToString();
                if (TrySetInfoField("Style", 2, s))
                    return;
                string boldStr = (TryGetInfoField("Style", 0, out string oldBoldStr) ? oldBoldStr : null)
                    ?? "0"; //default
                string italicStr = (TryGetInfoField("Style", 1, out string oldItalicStr) ? oldItalicStr : null)
                    ?? "0"; //default
                RemoveInfoFields("Style");
                AddInfoField("Style", boldStr);
                AddInfoField("Style", italicStr);
                AddInfoField("Style", s);
            }
        }
        /// <summary>
        /// Background color is slot 3 of "Style" and defaults to SystemColors.Window.
        /// </summary>
        [JsonIgnore]
        public int StyleBackColor
        {
            get
            {
                string v = (TryGetInfoField("Style", 3, out string backStr) ? backStr : null)
                    ?? SystemColors.Window.ToArgb().ToString(); //default
                return int.Parse(v);
            }
            // When slot 3 is missing, every lower slot is refilled first. For example, Style ["1"]
            // set to 255 becomes ["1", "0", WindowText ARGB, "255"].
            set
            {
                string s = value.ToString();
                if (TrySetInfoField("Style", 3, s))
                    return;
                string boldStr = (TryGetInfoField("Style", 0, out string oldBoldStr) ? oldBoldStr : null)
                    ?? "0"; //default
                string italicStr = (TryGetInfoField("Style", 1, out string oldItalicStr) ? oldItalicStr : null)
                    ?? "0"; //default
                string foreStr = (TryGetInfoField("Style", 2, out string oldForeStr) ? oldForeStr : null)
                    ?? SystemColors.WindowText.ToArgb().ToString(); //default
                RemoveInfoFields("Style");
                AddInfoField("Style", boldStr);
                AddInfoField("Style", italicStr);
                AddInfoField("Style", foreStr);
                AddInfoField("Style", s);
            }
        }
        [JsonIgnore]
        public bool UseSpanX
        {
            // An explicit UseTimeSpanX entry decides. Without one, the presence of any TimeSpanX
            // entry means enabled.
            get
            {
                if (TryGetInfoField("UseTimeSpanX", 0, out string useSpan))
                    return useSpan == "1";
                else //compability with project files written with older versions
                if (TryGetInfoField("TimeSpanX", 0, out string preSpan))
                    return true; //default true if time span is set
                return false;
            }
            set
            {
                string s = value ? "1" : "0";
                if (!TrySetInfoField("UseTimeSpanX", 0, s))
                    AddInfoField("UseTimeSpanX", s);
            }
        }
        [JsonIgnore]
        public TimeSpan PreSpanX
        {
            // Pre-span is slot 0 of "TimeSpanX", in milliseconds. It reads -1 ms when missing.
            get
            {
                string v = (TryGetInfoField("TimeSpanX", 0, out string preVar) ? preVar : null)
                    ?? "-1.0"; //default
                return TimeSpan.FromMilliseconds(double.Parse(v));
            }
            // Written with the invariant culture, so 30 s is stored as "30000".
            set
            {
                string s = value.TotalMilliseconds.ToString(System.Globalization.CultureInfo.InvariantCulture);
                if (!TrySetInfoField("TimeSpanX", 0, s))
                    AddInfoField("TimeSpanX", s);
            }
        }
        [JsonIgnore]
        public TimeSpan PostSpanX
        {
            // Post-span is slot 1 of "TimeSpanX" and defaults to -1 ms.
            get
            {
                string v = (TryGetInfoField("TimeSpanX", 1, out string postVar) ? postVar : null)
                    ?? "-1.0"; //default
                return TimeSpan.FromMilliseconds(double.Parse(v));
            }
            // When slot 1 is missing, the list is rebuilt as [pre, post], with pre defaulting to
            // "-1.0", so post sits at index 1.
            set
            {
                string s = value.TotalMilliseconds.ToString(System.Globalization.CultureInfo.InvariantCulture);
                if (TrySetInfoField("TimeSpanX", 1, s))
                    return;
                string preStr = (TryGetInfoField("TimeSpanX", 0, out string oldPreStr) ? oldPreStr : null)
                    ?? "-1.0"; //default
                RemoveInfoFields("TimeSpanX");
                AddInfoField("TimeSpanX", preStr);
                AddInfoField("TimeSpanX", s);
            }
        }
        [JsonIgnore]
        public int PreSpanXUnit
        {
            // Slot 0 of "TimeSpanXUnit", default 0.
            get
            {
                string v = (TryGetInfoField("TimeSpanXUnit", 0, out string preVar) ? preVar : null)
                    ?? "0"; //default
                return int.Parse(v);
            }
            set
            {
                string s = value.ToString();
                if (!TrySetInfoField("TimeSpanXUnit", 0, s))
                    AddInfoField("TimeSpanXUnit", s);
            }
        }
        [JsonIgnore]
        public int PostSpanXUnit
        {
            // Slot 1 of "TimeSpanXUnit", default 0. When slot 1 is missing, the setter rebuilds
            // the list as [pre, post].
            get
            {
                string v = (TryGetInfoField("TimeSpanXUnit", 1, out string postVar) ? postVar : null)
                    ?? "0"; //default
                return int.Parse(v);
            }
            set
            {
                string s = value.ToString();
                if (TrySetInfoField("TimeSpanXUnit", 1, s))
                    return;
                string preStr = (TryGetInfoField("TimeSpanXUnit", 0, out string oldPreStr) ? oldPreStr : null)
                    ?? "0"; //default
                RemoveInfoFields("TimeSpanXUnit");
                AddInfoField("TimeSpanXUnit", preStr);
                AddInfoField("TimeSpanXUnit", s);
            }
        }
        public bool UseGraphSignals
        {
            // An explicit UseTrendSignals entry decides. Without one, any TrendSignal entry means
            // enabled.
            get
            {
                if (TryGetInfoField("UseTrendSignals", 0, out string useSpan))
                    return useSpan == "1";
                else //compability with project files written with older versions
                if (TryGetInfoField("TrendSignal", 0, out string preSpan))
                    return true; //default true if trend signals are set
                return false;
            }
            set
            {
                string s = value ? "1" : "0";
                if (!TrySetInfoField("UseTrendSignals", 0, s))
                    AddInfoField("UseTrendSignals", s);
            }
        }
        /// <summary>
        /// The text order is use, fore, back, bold, italic, which differs from the slot order of
        /// the "Style" info list. The ctor's defaults with style off give, for example,
        /// "0,&lt;WindowText ARGB&gt;,&lt;Window ARGB&gt;,0,0".
        /// </summary>
        public string Style
        {
            get
            {
                return $"{(UseStyle ? 1 : 0)},{StyleForeColor},{StyleBackColor},{(StyleBold ? 1 : 0)},{(StyleItalic ? 1 : 0)}";
            }
            set
            {
                // A string with other than five parts is ignored. The setting order works on an
                // empty list: the fore color setter rebuilds slots 0 to 2, the back color setter
                // adds slot 3, and bold and italic then replace slots 0 and 1. Any non-zero number
                // counts as true.
                string[] fields = value.Split(',');
                if (fields.Length != 5)
                    return;
                UseStyle = Convert.ToBoolean(int.Parse(fields[0]));
                StyleForeColor = int.Parse(fields[1]);
                StyleBackColor = int.Parse(fields[2]);
                StyleBold = Convert.ToBoolean(int.Parse(fields[3]));
                StyleItalic = Convert.ToBoolean(int.Parse(fields[4]));
            }
        }
        public string SpanX
        {
            // Reports the stored millisecond values rather than TimeSpan text. For the ctor's
            // defaults this gives "0,30000,30000".
            get
            {
                double useTimeSpan = UseSpanX ? 1 : 0;
                double preVariance = double.Parse((TryGetInfoField("TimeSpanX", 0, out string preVar) ? preVar : null)
                    ?? "-1.0");
                double postVariance = double.Parse((TryGetInfoField("TimeSpanX", 1, out string postVar) ? postVar : null)
                    ?? "-1.0");
                return $"{useTimeSpan},{preVariance},{postVariance}";
            }
            set
            {
                // A string with other than three parts is ignored. Any first part other than "0"
                // enables the span.
                string[] fields = value.Split(',');
                if (fields.Length != 3)
                    return;
                UseSpanX = fields[0] != "0";

                PreSpanX = TimeSpan.FromMilliseconds(double.Parse(fields[1]));
                PostSpanX = TimeSpan.FromMilliseconds(double.Parse(fields[2]));
            }
        }
        public string SpanXUnit
        {
            // Format "pre,post", for example "0,0" by default.
            get
            {
                return $"{PreSpanXUnit},{PostSpanXUnit}";
            }
            // A string with other than two parts is ignored.
            set
            {
                string[] fields = value.Split(',');
                if (fields.Length != 2)
                    return;

                PreSpanXUnit = int.Parse(fields[0]);
                PostSpanXUnit = int.Parse(fields[1]);
            }
        }
        public string TriggerSound
        {
            // Single-slot "Sound" entry. It reads empty when missing.
            get
            {
                return TryGetInfoField("Sound", 0, out string snd)
                   ? snd : string.Empty;
            }
            set
            {
                if (!TrySetInfoField("Sound", 0, value))
                    AddInfoField("Sound", value);
            }
        }
        public string Uri
        {
            // Single-slot "URI" entry with an empty default. The setter replaces slot 0 or
            // appends.
            get
            {
                return TryGetInfoField("URI", 0, out string url)
                   ? url : string.Empty;
            }
            set
            {
                if (!TrySetInfoField("URI", 0, value))
                    AddInfoField("URI", value);
            }
        }
        public string UriArgs
        {
            // Single-slot "uArg" entry with an empty default.
            get
            {
                return TryGetInfoField("uArg", 0, out string uriArg)
                   ? uriArg : string.Empty;
            }
            set
            {
                if (!TrySetInfoField("uArg", 0, value))
                    AddInfoField("uArg", value);
            }
        }
        public string FilterItem
        {
            // Single-slot "FI" entry with an empty default.
            get
            {
                return TryGetInfoField("FI", 0, out string filterItem)
                   ? filterItem : string.Empty;
            }
            set
            {
                if (!TrySetInfoField("FI", 0, value))
                    AddInfoField("FI", value);
            }
        }

        public List<GraphSignal> GraphSignals
        {
            get
            {
                // The cached list is returned by reference, so callers' edits change it directly
                // and are persisted at the next serialization.
                if (graphSignals != null)
                    return graphSignals;

                graphSignals = new List<GraphSignal>();

                var signals = GetInfoFields("TrendSignal");
                var graphIdxs = GetInfoFields("TrendGraph");
                var yAxisIdxs = GetInfoFields("TrendYAxis");
                var yAxisCfgs = GetInfoFields("TrendYConfig");

                // If TrendSignal, TrendGraph or TrendYAxis is missing, an empty list is cached and
                // returned.
                if (signals == null)
                    return graphSignals;
                if (graphIdxs == null)
                    return graphSignals;
                if (yAxisIdxs == null)
                    return graphSignals;

                // Only complete rows are built. With 3 signals, 2 graph indices and 3 axis
                // indices, 2 signals result. A non-numeric index makes int.Parse throw.
                int count = Math.Min(Math.Min(signals.Count, graphIdxs.Count), yAxisIdxs.Count);
                for (int i = 0; i < count; ++i)
                {
                    GraphSignal s = new GraphSignal();
                    s.SignalId = signals[i];
                    s.GraphIndex = int.Parse(graphIdxs[i]);
                    s.YAxisIndex = int.Parse(yAxisIdxs[i]);
                    // A signal without a matching or with an empty TrendYConfig entry gets a null axis config.
                    s.YAxisConfig = (yAxisCfgs != null && i < yAxisCfgs.Count && !string.IsNullOrEmpty(yAxisCfgs[i])) ? GraphConfig.AxisY.LoadFromString(yAxisCfgs[i]) : null;

                    graphSignals.Add(s);
                }
                return graphSignals;
            }
            set
            {
                // Null is stored as an empty list, so the getter never rebuilds from the info
                // fields after a set.
                graphSignals = value ?? new List<GraphSignal>();
            }
        }

        #endregion
        #region function
        public override bool IsValid()
        {
            // A signal made by the parameterless ctor has a null Text and so is not valid.
            if (!base.IsValid() || Text == null || Text.Name == null || Format == null)
                return false;

            return true;
        }
        /// <summary>
        /// Either array being null counts as equal. Equals compares lengths first, so b is at least
        /// as long as a whenever both are set.
        /// </summary>
        private static bool Equals(string[] a, string[] b)
        {
            if (a == null || b == null)
                return true;

            for (int i = 0; i < a.Length; i++)
                if (a[i] != b[i])
                    return false;

            return true;
        }
        /// <summary>
        /// SourceId and the graph signal cache are not compared here. Only text, priority, format,
        /// the name arrays and whatever base.Equals checks are compared.
        /// </summary>
        public override bool Equals(HdWriterSignal other)
        {
            if (this == other)
                return true;

            if (!(other is DynEventWriterSignal o))
                return false;

            if (!Text.Equals(o.Text) || Priority != o.Priority || Format != o.Format)
                return false;

            // Lengths are checked before the element comparison, which indexes b by a's length.
            if (TextFieldLength != o.TextFieldLength ||
                FloatFieldLength != o.FloatFieldLength ||
                FloatFormatLength != o.FloatFormatLength)
                return false;

            if (!Equals(TextFields, o.TextFields))
                return false;
            if (!Equals(FloatFields, o.FloatFields))
                return false;
            if (!Equals(FloatFormats, o.FloatFormats))
                return false;

            return base.Equals(other);
        }

        /// <summary>
        /// Combines the same members that Equals compares, using FNV-style multiply-xor steps with
        /// the prime 16777619.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = base.GetHashCode();
            hash = hash * 16777619 ^ (Text?.GetHashCode() ?? 0);
            hash = hash * 16777619 ^ Priority.GetHashCode();
            hash = hash * 16777619 ^ Format.GetHashCode();
            hash = hash * 16777619 ^ TextFieldLength.GetHashCode();
            hash = hash * 16777619 ^ FloatFieldLength.GetHashCode();
            hash = hash * 16777619 ^ FloatFormatLength.GetHashCode();
            hash = hash * 16777619 ^ GetHashCode(TextFields);
            hash = hash * 16777619 ^ GetHashCode(FloatFields);
            hash = hash * 16777619 ^ GetHashCode(FloatFormats);

            return hash;
        }
        /// <summary>
        /// FNV-style hash of the sequence starting from offset basis 2166136261. Null elements add
        /// 0, and a null sequence hashes to 0.
        /// </summary>
        static private int GetHashCode(IEnumerable<string> e)
        {
            if (e == null)
                return 0;
            int hash = unchecked((int)2166136261);
            foreach (string o in e)
            {
                hash = hash * 16777619 ^ (o != null ? o.GetHashCode() : 0);
            }
            return hash;
        }
        /// <summary>
        /// Writes child elements into whatever element the caller has opened. Reading Name needs a
        /// non-null Text. Reading GraphSignals may build the cache from the info fields.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "Id", Id);
            XmlHelper.AddElement(xmlOut, "Name", Name);
            XmlHelper.AddElement(xmlOut, "SourceID", SourceId);
            XmlHelper.AddElement(xmlOut, "FolderPos", FolderPos);
            XmlHelper.AddElement(xmlOut, "Priority", Priority);
            XmlHelper.AddElement(xmlOut, "Comment1", Comment1);
            XmlHelper.AddElement(xmlOut, "Comment2", Comment2);
            XmlHelper.AddElement(xmlOut, "Format", Format);
            xmlOut.WriteStartElement("FloatFields");
            // Names and formats are written as pairs up to the shorter array. For example, 3 names
            // and 2 formats give 2 FloatField elements.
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
            XmlHelper.AddElement(xmlOut, "UseStyle", UseStyle);
            XmlHelper.AddElement(xmlOut, "StyleBold", StyleBold);
            XmlHelper.AddElement(xmlOut, "StyleItalic", StyleItalic);
            // Colors are written as hex ARGB, for example -16777216 as "FF000000". LoadFromXml
            // parses them back as hex.
            XmlHelper.AddElement(xmlOut, "StyleForeColor", StyleForeColor.ToString("X"));
            XmlHelper.AddElement(xmlOut, "StyleBackColor", StyleBackColor.ToString("X"));
            XmlHelper.AddElement(xmlOut, "UseSpanX", UseSpanX);
            XmlHelper.AddElement(xmlOut, "PreSpanXUnit", PreSpanXUnit);
            // Spans are written as raw milliseconds. Their units are written as separate elements.
            XmlHelper.AddElement(xmlOut, "PreSpanX", PreSpanX.TotalMilliseconds);
            XmlHelper.AddElement(xmlOut, "PostSpanXUnit", PostSpanXUnit);
            XmlHelper.AddElement(xmlOut, "PostSpanX", PostSpanX.TotalMilliseconds);
            XmlHelper.AddElement(xmlOut, "UseGraphSignals", UseGraphSignals);
            xmlOut.WriteStartElement("GraphSignals");
            foreach (var s in GraphSignals)
            {
                xmlOut.WriteStartElement("GraphSignal");
                s.SaveToXml(xmlOut);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// The ctor first stores 30 s spans, which the XML values or the -1 ms defaults then
        /// overwrite. Missing FloatFields or TextFields elements leave the empty arrays from the
        /// ctor.
        /// </summary>
        public static DynEventWriterSignal LoadFromXml(XmlNode xmlIn)
        {
            string id = XmlHelper.LoadElementString(xmlIn, "Id", string.Empty);
            string name = XmlHelper.LoadElementString(xmlIn, "Name", string.Empty);
            string priority = XmlHelper.LoadElementString(xmlIn, "Priority", string.Empty);
            string comment1 = XmlHelper.LoadElementString(xmlIn, "Comment1", string.Empty);
            string comment2 = XmlHelper.LoadElementString(xmlIn, "Comment2", string.Empty);
            string format = XmlHelper.LoadElementString(xmlIn, "Format", string.Empty);

            DynEventWriterSignal newDynEventSignal = new DynEventWriterSignal(id, new HdSegmentText(name, comment1, comment2, ""), priority, format);
            newDynEventSignal.SourceId = XmlHelper.LoadElementString(xmlIn, "SourceID", string.Empty);
            newDynEventSignal.FolderPos = XmlHelper.LoadElementInt(xmlIn, "FolderPos", -1);
            var float_Fields = xmlIn["FloatFields"];
            if (float_Fields != null)
            {
                List<string> fieldNames = new List<string>();
                List<string> fieldFormat = new List<string>();
                foreach (XmlNode node in float_Fields.SelectNodes("FloatField"))
                {
                    fieldNames.Add(XmlHelper.LoadElementString(node, "Name", string.Empty));
                    // Each float field without a Format element gets "1.00".
                    fieldFormat.Add(XmlHelper.LoadElementString(node, "Format", "1.00"));
                }
                newDynEventSignal.FloatFields = fieldNames.ToArray();
                newDynEventSignal.FloatFormats = fieldFormat.ToArray();
            }
            float_Fields = xmlIn["TextFields"];
            if (float_Fields != null)
            {
                List<string> fieldNames = new List<string>();
                foreach (XmlNode node in float_Fields.SelectNodes("TextField"))
                    fieldNames.Add(XmlHelper.LoadElementString(node, "Name", string.Empty));
                newDynEventSignal.TextFields = fieldNames.ToArray();
            }
            // Setting bold, italic, back and fore in this order builds "Style" as ["b"], then
            // ["b","i"], then ["b","i",WindowText,back], after which the fore color replaces slot
            // 2.
            newDynEventSignal.UseStyle = XmlHelper.LoadElementBool(xmlIn, "UseStyle", false);
            newDynEventSignal.StyleBold = XmlHelper.LoadElementBool(xmlIn, "StyleBold", false);
            newDynEventSignal.StyleItalic = XmlHelper.LoadElementBool(xmlIn, "StyleItalic", false);
            // Hex parsing into int keeps the sign: "FF000000" becomes -16777216. A missing element
            // falls back to SystemColors.Control, and ControlText for the fore color below.
            newDynEventSignal.StyleBackColor = int.Parse(XmlHelper.LoadElementString(xmlIn, "StyleBackColor",
                SystemColors.Control.ToArgb().ToString("X")), NumberStyles.AllowHexSpecifier); //Integer string Format is "X"; default is Form.backcolor
            newDynEventSignal.StyleForeColor = int.Parse(XmlHelper.LoadElementString(xmlIn, "StyleForeColor",
                SystemColors.ControlText.ToArgb().ToString("X")), NumberStyles.AllowHexSpecifier); //Integer string Format is "X"; default is Form.forecolor
            newDynEventSignal.UseSpanX = XmlHelper.LoadElementBool(xmlIn, "UseSpanX", false);
            newDynEventSignal.PreSpanXUnit = XmlHelper.LoadElementInt(xmlIn, "PreSpanXUnit", 0);
            newDynEventSignal.PreSpanX = TimeSpan.FromMilliseconds(XmlHelper.LoadElementDouble(xmlIn, "PreSpanX", -1));
            newDynEventSignal.PostSpanXUnit = XmlHelper.LoadElementInt(xmlIn, "PostSpanXUnit", 0);
            newDynEventSignal.PostSpanX = TimeSpan.FromMilliseconds(XmlHelper.LoadElementDouble(xmlIn, "PostSpanX", -1));
            newDynEventSignal.UseGraphSignals = XmlHelper.LoadElementBool(xmlIn, "UseGraphSignals", false);
            var graph_Signals = xmlIn["GraphSignals"];
            if (graph_Signals != null)
            {
                List<GraphSignal> graphSignals = new List<GraphSignal>();
                foreach (XmlNode node in graph_Signals.SelectNodes("GraphSignal"))
                    graphSignals.Add(GraphSignal.LoadFromXml(node));
                // Replaces the cache directly. The Trend* info fields are rewritten only when the
                // signal is next serialized.
                newDynEventSignal.GraphSignals = graphSignals;
            }
            return newDynEventSignal;
        }

        /// <summary>
        /// Extracts the ID, which was used to name the dynevent signal, from the signal string.
        /// </summary>
        /// <param name="idStr">Name of the dynevent signal</param>
        /// <returns>ID of the event, or -1 if id is invalid/has no number</returns>
        public static int ConvertIdStringToNumber(string idStr)
        {
            // Removes a leading "[" plus one digit plus ":" and any remaining brackets, then
            // parses what is left. "[2:15]" gives 15. "[12:5]" leaves "12:5" and gives -1, as does
            // "abc". A null idStr makes Regex.Replace throw.
            const string filterString = "\\[[0-9]:|[\\[\\]]";
            if (int.TryParse(Regex.Replace(idStr, filterString, string.Empty), out int no))
            {
                return no;
            }
            else
            {
                return -1;
            }
        }
        /// <summary>
        /// Gets the signal string for an event ID
        /// </summary>
        /// <param name="id">ID of the event</param>
        /// <returns>Event string based on the ID</returns>        
        public static string ConvertIdNumberToString(int id)
        {
            // Inverse of ConvertIdStringToNumber: 7 becomes "[2:7]", which converts back to 7. An
            // id of -1 round-trips to the same -1 that signals an invalid string.
            return "[2:"+ id.ToString()+ "]";
        }
        #endregion
    }
}
