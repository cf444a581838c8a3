/*
 * Holds the configuration of event signals and of the collection that owns them, with XML load and
 * save, deep copies and field-by-field comparison. EventSignalConfig keeps one event's trigger
 * settings, grouping, text, float and blob field lists, display style, span settings and trend
 * signals. Its constructor defaults act both as the values SaveToXml leaves out and as the
 * fallbacks ReadXml uses, so each default must match in all three places. Static LoadFromXml
 * builds an instance from the Id and Name elements, then passes the same node through an
 * XmlNodeReader to ReadXml for everything else. HdEventConfig writes each signal inside its own
 * "Signal" element, reads those elements back, and compares two collections without regard to
 * their order.
 */
using qualelia.HD.Common;
using qualelia.IoConfiguration;
using qualelia.Utilities;
using qualelia.Utilities.Interfaces;
using qualelia.Utility;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using XmlHelper = qualelia.Utility.XmlHelper;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// Fields are public and are read and written directly; most optional values are stored in XML
    /// only when they differ from the constructor defaults.
    /// </summary>
    [Serializable]
    public class EventSignalConfig : ICloneable, IXmlSerializable
    {
        public int Id;
        public string HdId;
        public string Name;

        public string Comment1;
        public string Comment2;
        public string Priority;
        public bool Active;
        public bool TempDisabled;
        public bool GeneratedEvent;

        public float Level;
        public int HoldoffMs;
        public SignalId TriggerSignalId;  // the measured data channel to which the trigger is applied

        public EventPreTriggerSettings PreTrigger;

        public TriggerSlope Slope;

        public string Format;

        public List<string> Groups;
        /// <summary>
        /// Defaults to -1, and SaveToXml omits the element while it is -1.
        /// </summary>
        public int GroupIndex;

        public List<EventSignalField> TextFields;
        public List<EventSignalField> FloatFields;
        public List<EventSignalField> BlobFields;

        public bool Stylize;
        public bool StyleBold, StyleItalic;
        public Color StyleForeColor, StyleBackColor;

        public bool UseSpanX;
        public TimeSpan PreSpanX;
        public TimeSpan PostSpanX;
        /// <summary>
        /// Kept as bytes; ReadXml reads each as an int and narrows it with a cast.
        /// </summary>
        public byte PreSpanXUnit, PostSpanXUnit;

        public bool UseTrendSignals;
        public List<TrendSignal> TrendSignals;

        /// <summary>
        /// Used by the constructor, by SaveToXml to decide whether to write the spans, and by
        /// ReadXml as the fallback, so changing it also changes how files that omit PreSpanX or
        /// PostSpanX load.
        /// </summary>
        const int defaultSpanXSeconds = 30;

        /// <summary>
        /// Every default set here is matched by a skip condition in SaveToXml and a fallback in
        /// ReadXml, for example Level 0.5, HoldoffMs 1000 and Slope RisingFalling.
        /// </summary>
        public EventSignalConfig(int id, string name)
        {
            Id = id;
            HdId = ""; // means not connected to HD
            Name = name;
            Comment1 = "";
            Comment2 = "";
            Priority = "";
            Active = true;
            GeneratedEvent = false;
            TempDisabled = false;
            Level = 0.5f;
            TriggerSignalId = SignalId.Unassigned;
            PreTrigger = new EventPreTriggerSettings();
            HoldoffMs = 1000;
            Slope = TriggerSlope.RisingFalling;
            Format = "";
            Groups = new List<string>();
            GroupIndex = -1;
            TextFields = new List<EventSignalField>();
            FloatFields = new List<EventSignalField>();
            BlobFields = new List<EventSignalField>();
            Stylize = false; StyleBold = StyleItalic = false;
            // SaveToXml compares the colours against these same system colours to decide whether
            // to write them.
            StyleBackColor = System.Drawing.SystemColors.Window; StyleForeColor = SystemColors.WindowText;
            UseSpanX = false; PostSpanXUnit = PreSpanXUnit = 0;
            PreSpanX = PostSpanX = TimeSpan.FromSeconds(defaultSpanXSeconds);

            UseTrendSignals = false;
            TrendSignals = new List<TrendSignal>();
        }

        /// <summary>
        /// Deep copy: the constructor gives the copy fresh empty lists, which are then filled with
        /// clones of each field and trend signal, so editing the copy's lists or their items leaves
        /// this instance unchanged.
        /// </summary>
        public object Clone()
        {
            var cfg = new EventSignalConfig(Id, Name);

            cfg.HdId = HdId;
            cfg.Active = Active;
            cfg.GeneratedEvent = GeneratedEvent;
            cfg.Comment1 = Comment1;
            cfg.Comment2 = Comment2;
            cfg.Format = Format;
            cfg.HoldoffMs = HoldoffMs;
            cfg.Level = Level;
            cfg.Priority = Priority;
            cfg.Slope = Slope;
            cfg.TempDisabled = TempDisabled;
            cfg.TriggerSignalId = TriggerSignalId;
            cfg.PreTrigger = PreTrigger.Clone();

            // A new list, so adding or removing groups on the copy does not affect the original.
            cfg.Groups = new List<string>(Groups);
            cfg.GroupIndex = GroupIndex;

            // Adds to the empty list the constructor created for cfg, keeping the original order,
            // which IsSame relies on.
            FloatFields.ForEach(f =>
            {
                cfg.FloatFields.Add(f.Clone());
            });

            TextFields.ForEach(f =>
            {
                cfg.TextFields.Add(f.Clone());
            });

            BlobFields.ForEach(f =>
            {
                cfg.BlobFields.Add(f.Clone());
            });

            cfg.Stylize = Stylize;
            cfg.StyleBold = StyleBold; cfg.StyleItalic = StyleItalic;
            cfg.StyleBackColor = StyleBackColor;
            cfg.StyleForeColor = StyleForeColor;

            cfg.UseSpanX = UseSpanX;
            cfg.PreSpanX = PreSpanX; cfg.PostSpanX = PostSpanX;
            cfg.PreSpanXUnit = PreSpanXUnit; cfg.PostSpanXUnit = PostSpanXUnit;

            cfg.UseTrendSignals = UseTrendSignals;

            foreach (TrendSignal sig in TrendSignals)
                cfg.TrendSignals.Add(sig.Clone());

            return cfg;
        }

        /// <summary>
        /// A pre-trigger is set either by a signal or by a number of seconds; UseSignal is never
        /// stored and is worked out on load from whether SignalId is assigned.
        /// </summary>
        [Serializable]
        public class EventPreTriggerSettings    // bundles pre-trigger related settings
        {
            public SignalId SignalId { get; set; }
            public bool UseSignal { get; set; }
            public double Seconds { get; set; }
            
            public void SaveToXml(XmlWriter xml, string section)
            {
                // Writes nothing when neither a signal nor seconds are set; LoadFromXml treats a
                // missing element as exactly that state, so the round trip holds.
                if (!UseSignal && Seconds == 0.0)
                    return;

                xml.WriteStartElement(section);

                // Only one of the two values is written, so a Seconds value held next to an active
                // signal is not saved.
                if (UseSignal)
                    XmlHelper.AddElement(xml, "SignalId", SignalId);
                else
                    XmlHelper.AddElement(xml, "Seconds", Seconds);

                xml.WriteEndElement();
            }

            public void LoadFromXml(XmlNode node, string section)
            {
                // The XmlNode indexer returns the first child element with this name, or null.
                XmlNode preTriggerNode = node[section];
                if (preTriggerNode == null)
                {
                    // No element means no pre-trigger, so all three values go back to their empty
                    // state.
                    Seconds = 0.0;
                    SignalId = qualelia.SignalId.Unassigned;
                    UseSignal = false;
                    return;
                }

                SignalId = XmlHelper.LoadElementSignalId(preTriggerNode, "SignalId", qualelia.SignalId.Unassigned);
                // A missing Seconds element leaves the current value in place, because that value
                // is passed as the fallback.
                Seconds = XmlHelper.LoadElementDouble(preTriggerNode, "Seconds", Seconds);

                // For example, a loaded SignalId gives UseSignal true, while an element holding
                // only Seconds leaves SignalId Unassigned and UseSignal false.
                UseSignal = SignalId != qualelia.SignalId.Unassigned;
            }

            /// <summary>
            /// Compares all three properties and returns false for null.
            /// </summary>
            public bool IsSame(EventPreTriggerSettings other)
            {
                if (other == null)
                    return false;

                return SignalId == other.SignalId &&
                       UseSignal == other.UseSignal &&
                       Seconds == other.Seconds;
            }

            public EventPreTriggerSettings Clone()
            {
                return new EventPreTriggerSettings
                {
                    UseSignal = UseSignal,
                    Seconds = Seconds,
                    SignalId = SignalId
                };
            }

            /// <summary>
            /// Reads the same two settings from an IProfiler section; an empty or missing
            /// PreTriggerSignalId gives Unassigned, and anything else goes through SignalId.Parse.
            /// </summary>
            public void LoadFromRegistry(IProfiler instance, string section)
            {
                string sigID = instance.ReadProfileString(section, "PreTriggerSignalId", string.Empty);

                SignalId = string.IsNullOrEmpty(sigID) 
                    ? qualelia.SignalId.Unassigned 
                    : qualelia.SignalId.Parse(sigID);

                // Seconds keeps its current value when the key is absent.
                Seconds = instance.ReadProfileDouble(section, "PreTriggerSeconds", Seconds);

                UseSignal = SignalId != qualelia.SignalId.Unassigned;
            }

            /// <summary>
            /// Same rule as SaveToXml: nothing is written for the empty state, and otherwise only
            /// one of the two keys is written.
            /// </summary>
            public void SaveToRegistry(IProfiler instance, string section)
            {
                if (!UseSignal && Seconds == 0.0)
                    return;

                if (UseSignal)
                    instance.WriteProfileString(section, "PreTriggerSignalId", SignalId.ToString());
                else
                    instance.WriteProfileDouble(section, "PreTriggerSeconds", Seconds);
            }
        }

        /// <summary>
        /// One extra channel shown with an event, placed by graph and y-axis index; entries with an
        /// empty SignalId are skipped when saved and dropped when loaded.
        /// </summary>
        [Serializable]
        public class TrendSignal
        {
            private string signalId;
            private int yAxisIndex;
            private int graphIndex;
            private string yAxisConfig;

            public TrendSignal()
            {
                signalId = "";
                graphIndex = 0;
                yAxisIndex = 0;
                yAxisConfig = "";
            }

            public string SignalId { get => signalId; set => signalId = value; }
            public int GraphIndex { get => graphIndex; set => graphIndex = value; }
            public int YAxisIndex { get => yAxisIndex; set => yAxisIndex = value; }
            public string YAxisConfig { get => yAxisConfig; set => yAxisConfig = value; }

            /// <summary>
            /// All four members are strings or ints, so copying them gives an independent copy.
            /// </summary>
            public TrendSignal Clone()
            {
                return new TrendSignal
                {
                    signalId = this.signalId,
                    graphIndex = this.graphIndex,
                    yAxisIndex = this.yAxisIndex,
                    yAxisConfig = this.yAxisConfig
                };
            }
        }

        /// <summary>
        /// With outerTag true the values are wrapped in a "Signal" element, which is what WriteXml
        /// and HdEventConfig.SaveToXml use.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
                xmlOut.WriteStartElement("Signal");

            // Id, HdId and Name are always written, even when empty.
            XmlHelper.AddElement(xmlOut, "Id", Id);
            XmlHelper.AddElement(xmlOut, "HdId", HdId);
            XmlHelper.AddElement(xmlOut, "Name", Name);
            if (!string.IsNullOrEmpty(Comment1))
                XmlHelper.AddElement(xmlOut, "Comment1", Comment1);
            if (!string.IsNullOrEmpty(Comment2))
                XmlHelper.AddElement(xmlOut, "Comment2", Comment2);
            if (!string.IsNullOrEmpty(Format))
                XmlHelper.AddElement(xmlOut, "Format", Format);
            if (!string.IsNullOrEmpty(Priority))
                XmlHelper.AddElement(xmlOut, "Priority", Priority);
            // Written only when false, because ReadXml falls back to true.
            if (!Active)
                XmlHelper.AddElement(xmlOut, "Active", Active);
            if (GeneratedEvent)
                XmlHelper.AddElement(xmlOut, "GeneratedEvent", GeneratedEvent);

            // Always written as text; ReadXml turns it back into a value with SignalId.Parse.
            XmlHelper.AddElement(xmlOut, "TriggerSignalId", TriggerSignalId.ToString());

            PreTrigger.SaveToXml(xmlOut, "PreTrigger");

            // Because 0.5f is exactly 0.5, the default level is left out; any other level is
            // written widened to double.
            if (Level != 0.5)
                XmlHelper.AddElement(xmlOut, "Level", (double)Level);
            // Stored as the enum's integer value; RisingFalling is 2, which matches ReadXml's
            // fallback of 2.
            if (!Slope.Equals(TriggerSlope.RisingFalling))
                XmlHelper.AddElement(xmlOut, "Slope", (int)Slope);
            // Written under the element name "Holdoff", which ReadXml reads back into HoldoffMs.
            if (HoldoffMs != 1000)
                XmlHelper.AddElement(xmlOut, "Holdoff", HoldoffMs);

            // Always written: the list is joined into one string by Escaper.Merge, and ReadXml
            // splits it again with Escaper.Unmerge.
            XmlHelper.AddElement(xmlOut, "Group", Escaper.Merge(Groups));
            if(GroupIndex != -1)
                XmlHelper.AddElement(xmlOut, "GroupIndex", GroupIndex);

            // Each non-empty field list gets a container element holding its fields, with each
            // field's position passed along; a null or empty list writes no container.
            if (TextFields?.Count > 0)
            {
                xmlOut.WriteStartElement("Texts");
                for (int i = 0; i < TextFields.Count; ++i)
                    TextFields[i].SaveToXml(xmlOut, true, i);
                xmlOut.WriteEndElement();
            }

            if (FloatFields?.Count > 0)
            {
                xmlOut.WriteStartElement("Floats");
                for (int i = 0; i < FloatFields.Count; ++i)
                    FloatFields[i].SaveToXml(xmlOut, true, i);
                xmlOut.WriteEndElement();
            }

            if (BlobFields?.Count > 0)
            {
                xmlOut.WriteStartElement("Blobs");
                for (int i = 0; i < BlobFields.Count; ++i)
                    BlobFields[i].SaveToXml(xmlOut, true, i);
                xmlOut.WriteEndElement();
            }

            if (Stylize)
                XmlHelper.AddElement(xmlOut, "Stylize", Stylize);
            if (StyleBold)
                XmlHelper.AddElement(xmlOut, "StyleBold", StyleBold);
            if (StyleItalic)
                XmlHelper.AddElement(xmlOut, "StyleItalic", StyleItalic);

            // Each colour is written only when it differs from the system colour the constructor
            // uses.
            if (StyleForeColor != System.Drawing.SystemColors.WindowText) 
                XmlHelper.AddElement(xmlOut, "StyleForeColor", StyleForeColor);
            if (StyleBackColor != System.Drawing.SystemColors.Window) 
                XmlHelper.AddElement(xmlOut, "StyleBackColor", StyleBackColor);

            if (UseSpanX)
                XmlHelper.AddElement(xmlOut, "UseSpanX", UseSpanX);
            // The units are widened to int, and each span is stored as total seconds; for example,
            // a PreSpanX of 45 s writes 45, while 30 s writes nothing.
            if (PreSpanXUnit != 0) XmlHelper.AddElement(xmlOut, "PreSpanXUnit", (int)PreSpanXUnit);
            if (PostSpanXUnit != 0) XmlHelper.AddElement(xmlOut, "PostSpanXUnit", (int)PostSpanXUnit);
            if (PreSpanX.TotalSeconds != defaultSpanXSeconds) XmlHelper.AddElement(xmlOut, "PreSpanX", PreSpanX.TotalSeconds);
            if (PostSpanX.TotalSeconds != defaultSpanXSeconds) XmlHelper.AddElement(xmlOut, "PostSpanX", PostSpanX.TotalSeconds);

            if (UseTrendSignals)
                XmlHelper.AddElement(xmlOut, "UseTrendSignals", UseTrendSignals);

            // Trend signals sit directly inside the signal element with no container, one
            // "TrendSignal" element each, and the id is stored under the name "ChannelId".
            foreach (TrendSignal ts in TrendSignals)
            {
                if (!string.IsNullOrEmpty(ts.SignalId))
                {
                    xmlOut.WriteStartElement("TrendSignal");

                    XmlHelper.AddElement(xmlOut, "ChannelId", ts.SignalId);
                    XmlHelper.AddElement(xmlOut, "Graph", ts.GraphIndex);
                    XmlHelper.AddElement(xmlOut, "YAxis", ts.YAxisIndex);
                    XmlHelper.AddElement(xmlOut, "YAxisConfig", ts.YAxisConfig);
                    
                    xmlOut.WriteEndElement();
                }
            }

            if (outerTag)
                xmlOut.WriteEndElement();
        }

        /// <summary>
        /// With outerTag true, node must contain the "Signal" element; with false, node is that
        /// element, which is how HdEventConfig.LoadFromXml calls it.
        /// </summary>
        public static EventSignalConfig LoadFromXml(XmlNode node, bool outerTag)
        {
            if (outerTag)
                node = node["Signal"];
            // Id and Name are read first because the constructor needs them; ReadXml reads Id
            // again but never reads Name, so Name is set only here.
            int newId = XmlHelper.LoadElementInt(node, "Id", -1);
            string newName = XmlHelper.LoadElementString(node, "Name", "");

            var sigConf = new EventSignalConfig(newId, newName);
            // ReadXml rebuilds an XmlNode from this reader, so the values are read with the same
            // element-name lookups as here.
            sigConf.ReadXml(new XmlNodeReader(node));

            return sigConf;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads one node from the reader into a new XmlDocument, then reads each value with the
        /// constructor default as its fallback; Name is left as it was.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            var node = new XmlDocument().ReadNode(reader);

            Id = XmlHelper.LoadElementInt(node, "Id", -1);
            HdId = XmlHelper.LoadElementString(node, "HdId", "");
            Comment1 = XmlHelper.LoadElementString(node, "Comment1", "");
            Comment2 = XmlHelper.LoadElementString(node, "Comment2", "");
            Active = XmlHelper.LoadElementBool(node, "Active", true);
            GeneratedEvent = XmlHelper.LoadElementBool(node, "GeneratedEvent", false);
            HoldoffMs = XmlHelper.LoadElementInt(node, "Holdoff", 1000);
            Level = (float)XmlHelper.LoadElementDouble(node, "Level", 0.5);
            // A missing element falls back to Unassigned's text, which Parse turns back into
            // Unassigned.
            TriggerSignalId = SignalId.Parse(XmlHelper.LoadElementString(node, "TriggerSignalId", SignalId.Unassigned.ToString()));

            // Loads into the existing PreTrigger object instead of replacing it.
            PreTrigger.LoadFromXml(node, "PreTrigger");

            // A fallback of 2 gives RisingFalling, the constructor default.
            Slope = (TriggerSlope)XmlHelper.LoadElementInt(node, "Slope", 2);
            Format = XmlHelper.LoadElementString(node, "Format", "");
            Priority = XmlHelper.LoadElementString(node, "Priority", "");
            // Groups is replaced, while the field and trend lists below are added to, so calling
            // this on an instance that already has entries keeps them and appends the loaded ones.
            Groups = Escaper.Unmerge(XmlHelper.LoadElementString(node, "Group", ""));
            GroupIndex = XmlHelper.LoadElementInt(node, "GroupIndex", -1);

            // Picks the "Field" children of the "Texts" container; EventSignalField.LoadFromXml
            // adds each field to the given list.
            XmlNodeList fields = node?.SelectNodes("child::Texts/child::Field");
            if (fields != null)
                foreach (var field in fields)
                    EventSignalField.LoadFromXml((XmlNode)field, false, TextFields);

            fields = node?.SelectNodes("child::Floats/child::Field");
            if (fields != null)
                foreach (var field in fields)
                    EventSignalField.LoadFromXml((XmlNode)field, false, FloatFields);

            // Blobs are read only when their container exists, which gives the same result as the
            // direct query used for texts and floats.
            var blobsNode = node?["Blobs"];
            if (blobsNode != null)
            {
                fields = node.SelectNodes("child::Blobs/child::Field");
                if (fields != null)
                    foreach (var field in fields)
                        EventSignalField.LoadFromXml((XmlNode)field, false, BlobFields);
            }

            Stylize = XmlHelper.LoadElementBool(node, "Stylize", false);
            StyleBold = XmlHelper.LoadElementBool(node, "StyleBold", false);
            StyleItalic = XmlHelper.LoadElementBool(node, "StyleItalic", false);
            StyleForeColor = XmlHelper.LoadElementColor(node, "StyleForeColor", SystemColors.WindowText);
            StyleBackColor = XmlHelper.LoadElementColor(node, "StyleBackColor", SystemColors.Window);

            UseSpanX = XmlHelper.LoadElementBool(node, "UseSpanX", false);
            PreSpanXUnit = (byte)XmlHelper.LoadElementInt(node, "PreSpanXUnit", 0);
            PostSpanXUnit = (byte)XmlHelper.LoadElementInt(node, "PostSpanXUnit", 0);
            PreSpanX = TimeSpan.FromSeconds(XmlHelper.LoadElementDouble(node, "PreSpanX", defaultSpanXSeconds));
            PostSpanX = TimeSpan.FromSeconds(XmlHelper.LoadElementDouble(node, "PostSpanX", defaultSpanXSeconds));

            UseTrendSignals = XmlHelper.LoadElementBool(node, "UseTrendSignals", false);
            // Reads the "TrendSignal" elements found directly under the signal, and entries whose
            // ChannelId is empty are not added.
            fields = node?.SelectNodes("child::TrendSignal");
            if (fields != null)
            {
                foreach (XmlNode xn in fields)
                {
                    var ts = new TrendSignal();

                    ts.SignalId = XmlHelper.LoadElementString(xn, "ChannelId", "");
                    ts.GraphIndex = XmlHelper.LoadElementInt(xn, "Graph", 0);
                    ts.YAxisIndex = XmlHelper.LoadElementInt(xn, "YAxis", 0);
                    ts.YAxisConfig = XmlHelper.LoadElementString(xn, "YAxisConfig", "");

                    if (!string.IsNullOrEmpty(ts.SignalId))
                        TrendSignals.Add(ts);
                }
            }
        }

        /// <summary>
        /// Always writes the outer "Signal" element.
        /// </summary>
        public void WriteXml(XmlWriter xmlOut)
        {
            SaveToXml(xmlOut, true);
        }

        /// <summary>
        /// Determines whether this signal configuration is exactly the same
        /// as the given one.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <returns></returns>
        public bool IsSame(EventSignalConfig config)
        {
            // Checks fields one by one and returns at the first difference; lists must match
            // position by position, so the same items in another order count as different.
            if (config == null)
                return false;

            if (Id != config.Id)
                return false;
            if (HdId != config.HdId)
                return false;
            if (Name != config.Name)
                return false;
            if (Comment1 != config.Comment1)
                return false;
            if (Comment2 != config.Comment2)
                return false;
            if (Priority != config.Priority)
                return false;
            if (Active != config.Active)
                return false;
            if (GeneratedEvent != config.GeneratedEvent)
                return false;
            // Exact float comparison, so two levels that differ only by rounding count as
            // different.
            if (Level != config.Level)
                return false;
            if (HoldoffMs != config.HoldoffMs)
                return false;
            if (TriggerSignalId != config.TriggerSignalId)
                return false;

            if (!PreTrigger.IsSame(config.PreTrigger))
                return false;

            if (Slope != config.Slope)
                return false;
            if (Format != config.Format)
                return false;
            // Groups must have the same count and match entry by entry in order.
            if (Groups.Count != config.Groups.Count)
                return false;
            for (int i = 0; i < Groups.Count; ++i)
                if (Groups[i] != config.Groups[i])
                    return false;
            if (GroupIndex != config.GroupIndex)
                return false;

            if (TextFields.Count != config.TextFields.Count)
                return false;

            for (int i = 0; i < TextFields.Count; ++i)
            {
                if (!TextFields[i].IsSame(config.TextFields[i]))
                    return false;
            }

            if (FloatFields.Count != config.FloatFields.Count)
                return false;

            for (int i = 0; i < FloatFields.Count; ++i)
            {
                if (!FloatFields[i].IsSame(config.FloatFields[i]))
                    return false;
            }

            if (BlobFields.Count != config.BlobFields.Count)
                return false;

            for (int i = 0; i < BlobFields.Count; ++i)
            {
                if (!BlobFields[i].IsSame(config.BlobFields[i]))
                    return false;
            }

            if (Stylize != config.Stylize)
                return false;
            if (StyleBold != config.StyleBold)
                return false;
            if (StyleItalic != config.StyleItalic)
                return false;
            if (StyleForeColor != config.StyleForeColor)
                return false;
            if (StyleBackColor != config.StyleBackColor)
                return false;

            if (UseSpanX != config.UseSpanX)
                return false;
            if (PreSpanX != config.PreSpanX)
                return false;
            if (PostSpanX != config.PostSpanX)
                return false;
            if (PreSpanXUnit != config.PreSpanXUnit)
                return false;
            if (PostSpanXUnit != config.PostSpanXUnit)
                return false;

            if (UseTrendSignals != config.UseTrendSignals)
                return false;
            if (TrendSignals.Count != config.TrendSignals.Count)
                return false;
            // Trend signals are compared by their four properties, because TrendSignal has no
            // IsSame of its own.
            for (int i = 0; i < TrendSignals.Count; ++i)
            {
                if (TrendSignals[i].SignalId != config.TrendSignals[i].SignalId)
                    return false;
                if (TrendSignals[i].GraphIndex != config.TrendSignals[i].GraphIndex)
                    return false;
                if (TrendSignals[i].YAxisIndex != config.TrendSignals[i].YAxisIndex)
                    return false;
                if (TrendSignals[i].YAxisConfig != config.TrendSignals[i].YAxisConfig)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Saved as integers (Rising 0, Falling 1, RisingFalling 2, FallingRising 3), so reordering
        /// these members changes the meaning of stored files.
        /// </summary>
        public enum TriggerSlope
        {
            Rising,
            Falling,
            RisingFalling,
            FallingRising
        }
    }

    /// <summary>
    /// A collection of event signals plus a set of event filters; the filters are not saved, loaded
    /// or compared by this class.
    /// </summary>
    [Serializable]
    public class HdEventConfig
    {
        /// <summary>
        /// The reference never changes, and Signals exposes this same list, so callers add and
        /// remove signals through it.
        /// </summary>
        private readonly List<EventSignalConfig> signals;

        public List<EventSignalConfig> Signals => signals;

        public HashSet<EventFilterItem> EventFilters { get; }

        public HdEventConfig()
        {
            signals = new List<EventSignalConfig>();
            EventFilters = new HashSet<EventFilterItem>();
        }

        public HdEventConfig(IEnumerable<EventSignalConfig> sigs)
        {
            // Copies the given sequence into a new list; null gives an empty list.
            signals = new List<EventSignalConfig>(sigs ?? Array.Empty<EventSignalConfig>());
            EventFilters = new HashSet<EventFilterItem>();
        }

        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
                xmlOut.WriteStartElement("EventConfig");

            foreach (var hdSignalConfig in signals)
                hdSignalConfig.SaveToXml(xmlOut, true);

            if (outerTag)
                xmlOut.WriteEndElement();
        }

        /// <summary>
        /// With outerTag true, node must contain an "EventConfig" child; each "Signal" child is
        /// loaded with outerTag false because the child is already the signal element.
        /// </summary>
        public static HdEventConfig LoadFromXml(XmlNode node, bool outerTag)
        {
            if (outerTag)
                node = node["EventConfig"];

            var config = new HdEventConfig();

            var sigs = node.SelectNodes("child::Signal");
            if (sigs != null)
                foreach (XmlNode sig in sigs)
                    config.Signals.Add(EventSignalConfig.LoadFromXml(sig, false));

            return config;
        }

        /// <summary>
        /// Determines whether this configuration is exactly the same
        /// as the given one.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <returns></returns>
        public bool IsSame(HdEventConfig config)
        {
            if (config == null)
                return false;

            if (signals.Count != config.signals.Count)
                return false;

            var lSigs = new List<EventSignalConfig>(signals);
            var rSigs = new List<EventSignalConfig>(config.Signals);
            lSigs.Sort((a, b) => string.Compare(a.HdId, b.HdId));
            rSigs.Sort((a, b) => string.Compare(a.HdId, b.HdId));


            for (int j = 0; j < signals.Count; ++j)
                if (!lSigs[j].IsSame(rSigs[j]))
                    return false;

            return true;
        }
    }
}
