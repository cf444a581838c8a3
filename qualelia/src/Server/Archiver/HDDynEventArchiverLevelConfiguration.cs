/*
 * Holds two event recording level configurations for the HD archiver and the text field
 * description used by event signals. Both level classes write their HdEventConfig into the level's
 * XML node and rewrite text field channel references through a supplied conversion function. They
 * compare by base settings plus event config and add the sample rate of each active event signal's
 * trigger signal to the processing stats. The dynamic variant also stores linked module numbers as
 * repeated "mod" elements. The other variant stores an optional server event config string and a
 * computed-values flag. EventSignalField keeps the name, channel and number format of one text
 * field, with XML save/load and comparison by value.
 */
using qualelia.HD.Client;
using qualelia.IoConfiguration;
using qualelia.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace qualelia.Server.Archiver
{
    [Serializable]
    public class HDDynEventArchiverLevelConfiguration : HDArchiverLevelConfiguration
    {
        public HdEventConfig EventConfig;
        public HashSet<int> LinkedModules;

        public HDDynEventArchiverLevelConfiguration()
        {
            EventConfig = new HdEventConfig();
            LinkedModules = new HashSet<int>();
        }

        public override DataStoreType StoreType => DataStoreType.HdDynEvent;

        public override void SaveToXml(XmlWriter xmlOut, bool bFull)
        {
            base.SaveToXml(xmlOut, bFull);

            EventConfig.SaveToXml(xmlOut, true);

            // Each module number becomes its own <mod><nr>…</nr></mod> element, which LoadFromXml
            // reads back through child::mod.
            foreach (var pos in LinkedModules)
            {
                xmlOut.WriteStartElement("mod");
                XmlHelper.AddElement(xmlOut, "nr", pos);
                xmlOut.WriteEndElement();
            }
        }

        public override void LoadFromXml(ArchiverConfiguration archConfig, XmlNode levelNode, int version = 21)
        {
            base.LoadFromXml(archConfig, levelNode, version);

            XmlNodeList nodes = levelNode.SelectNodes("child::mod");
            if (nodes != null)
            {
                foreach (XmlNode node in nodes)
                {
                    // Adds to the existing set without clearing it first. A mod element without nr
                    // adds -1.
                    LinkedModules.Add(XmlHelper.LoadElementInt(node, "nr", -1));
                }
            }

            EventConfig = HdEventConfig.LoadFromXml(levelNode, true);
        }

        public override void ConvertTechnostrings(ConvertTechnostringFunc convert)
        {
            foreach (var esig in EventConfig.Signals)
            {
                // The converter gets all text field channels of one event signal at once. Its
                // results are written back by position, so it must return them in the order they
                // were passed.
                var signals = convert(esig.TextFields.Select(t => t.Channel), false);
                for (int i = 0; i < signals.Count; i++)
                {
                    esig.TextFields[i].Channel = signals[i].ToString();
                }
            }
        }

        public override bool IsSame(HDArchiverLevelConfiguration level)
        {
            if (!base.IsSame(level))
                return false;

            var other = level as HDDynEventArchiverLevelConfiguration;

            if (other == null)
                return false;

            // LinkedModules take no part in this comparison.
            if (!EventConfig.IsSame(other.EventConfig))
                return false;

            return true;
        }

        public override void UpdateProcessingStats(ArchiverProcessingStats stats, CIoConfig ioconfig)
        {
            if (!Active) return;
            // here we only care about trigger signals
            foreach (var evSignal in EventConfig.Signals)
            {
                if (evSignal.Active)
                {
                    // Only trigger signals are counted. A trigger used by several active event
                    // signals is counted once per event signal, and a trigger missing from
                    // ioconfig is skipped.
                    CSignal s = ioconfig.Search(evSignal.TriggerSignalId);
                    if (s == null) continue;
                    TimeSpan ts = TimeSpan.FromTicks(s.Timebase);
                    // Uses integer division. A 10 ms timebase (100,000 ticks) gives 10,000,000 /
                    // 100,000 = 100 samples/s, while a 3 s timebase gives 0.
                    long rate = TimeSpan.TicksPerSecond / ts.Ticks;
                    if (s.Digital)
                    {
                        stats.DigitalSamplesPerSec += rate;
                        ++stats.NrDigitalSignals;
                    }
                    else
                    { 
                        stats.AnalogSamplesPerSec += rate;
                        ++stats.NrAnalogSignals;
                    }
                }
            }
        }
    }

    [Serializable]
    public class HDEventArchiverLevelConfiguration : HDArchiverLevelConfiguration
    {
        public HdEventConfig EventConfig;

        public string FullEventConfig;
        public bool bSupportComputedValues;

        public HDEventArchiverLevelConfiguration()
        {
            EventConfig = new HdEventConfig();
        }

        public override DataStoreType StoreType => DataStoreType.HdEvent;

        public override void SaveToXml(XmlWriter xmlOut, bool bFull)
        {
            base.SaveToXml(xmlOut, bFull);

            // Written only in full saves and only when the string is non-empty. When loading, a
            // missing flag defaults to true, so a non-full save reads back with an empty
            // FullEventConfig and bSupportComputedValues true.
            if (bFull && !string.IsNullOrEmpty(FullEventConfig))
            {
                XmlHelper.AddElement(xmlOut, "ServerEventConfig", FullEventConfig);
                XmlHelper.AddElement(xmlOut, "bSupportComputedValues", bSupportComputedValues);
            }

            EventConfig.SaveToXml(xmlOut, true);
        }

        public override void LoadFromXml(ArchiverConfiguration archConfig, XmlNode levelNode, int version = 21)
        {
            base.LoadFromXml(archConfig, levelNode, version);

            FullEventConfig = XmlHelper.LoadElementString(levelNode, "ServerEventConfig", "");
            bSupportComputedValues = XmlHelper.LoadElementBool(levelNode, "bSupportComputedValues", true);

            EventConfig = HdEventConfig.LoadFromXml(levelNode, true);
        }

        public override void ConvertTechnostrings(ConvertTechnostringFunc convert)
        {
            foreach (var esig in EventConfig.Signals)
            {
                var signals = convert(esig.TextFields.Select(t => t.Channel), false);
                for (int i = 0; i < signals.Count; i++)
                {
                    esig.TextFields[i].Channel = signals[i].ToString();
                }
            }
        }

        public override bool IsSame(HDArchiverLevelConfiguration level)
        {
            if (!base.IsSame(level))
                return false;

            var other = level as HDEventArchiverLevelConfiguration;

            if (other == null)
                return false;

            // bSupportComputedValues takes no part in this comparison.
            if (other.FullEventConfig != FullEventConfig)
                return false;
            if (!EventConfig.IsSame(other.EventConfig))
                return false;

            return true;
        }

        public override void UpdateProcessingStats(ArchiverProcessingStats stats, CIoConfig ioconfig)
        {
            if (!Active) return;
            // here we only care about trigger signals
            foreach (var evSignal in EventConfig.Signals)
            {
                if (evSignal.Active)
                {
                    CSignal s = ioconfig.Search(evSignal.TriggerSignalId);
                    if (s == null) continue;
                    TimeSpan ts = TimeSpan.FromTicks(s.Timebase);
                    // Same rate calculation as in the dynamic variant: ticks per second divided by
                    // the trigger's timebase ticks, using integer division.
                    long rate = TimeSpan.TicksPerSecond / ts.Ticks;
                    if (s.Digital)
                    {
                        stats.DigitalSamplesPerSec += rate;
                        ++stats.NrDigitalSignals;
                    }
                    else
                    { 
                        stats.AnalogSamplesPerSec += rate;
                        ++stats.NrAnalogSignals;
                    }
                }
            }
        }
    }

    [Serializable]
    public class EventSignalField
    {
        public static string InvalidChannelId = SignalId.Unassigned.ToString();
        /// <summary>
        /// The text channel form wraps the plain id in "{t:…}"; the client id constants below
        /// follow the same pattern.
        /// </summary>
        public static string InvalidTextChannelId = "{t:" + SignalId.Unassigned.ToString() + "}";
        private string name;
        private string channel;
        private EventFloatFormat format;
        
        public const string ClientIdChannelId = "*CLIENT_ID*";
        public const string ClientIdTextChannelId = "{t:*CLIENT_ID*}";

        public EventSignalField()
        {
            name = "";
            channel = InvalidChannelId;
            format = new EventFloatFormat();
        }

        public EventSignalField(string name, string channel, string format)
        {
            this.name = name ?? "";
            // A null or empty channel becomes InvalidChannelId, so this constructor never stores
            // an empty channel.
            this.channel = string.IsNullOrEmpty(channel) ? InvalidChannelId : channel;
            this.format = new EventFloatFormat(format);
        }

        public EventSignalField Clone()
        {
            // The clone keeps the fresh format object made by the default constructor and copies
            // values into it, so clone and original do not share a format instance.
            var clone = new EventSignalField() { name = this.name, channel = this.channel };
            clone.format.CopyFormat(this.format);
            return clone;
        }

        public string Name { get => name; set => name = value; }

        public string Channel { get => channel; set => channel = value; }

        public EventFloatFormat Format { get => format; set => format = value; }

        /// <summary>
        /// A field counts as empty when its name is null or empty, whatever its channel is.
        /// </summary>
        public bool IsEmty()
        {
            return string.IsNullOrEmpty(name);
        }

        public void SaveToXml(XmlWriter xmlOut, bool outerTag, int pos)
        {
            // An empty field writes nothing, not even the outer Field tag. The pos attribute "i"
            // records the field's position.
            if (!IsEmty())
            {
                if (outerTag)
                    xmlOut.WriteStartElement("Field");

                xmlOut.WriteStartAttribute("i");
                xmlOut.WriteString(pos.ToString());
                xmlOut.WriteEndAttribute();

                if (!string.IsNullOrEmpty(name))
                    XmlHelper.AddElement(xmlOut, "Name", name);
                if (!string.IsNullOrEmpty(channel))
                    XmlHelper.AddElement(xmlOut, "Channel", channel);
                XmlHelper.AddElement(xmlOut, "Format", format.ToString());

                if (outerTag)
                    xmlOut.WriteEndElement();
            }
        }

        public static void LoadFromXml(XmlNode node, bool outerTag, List<EventSignalField> fields)
        {
            // With outerTag, reading continues in the first child element named Field.
            if (outerTag)
                node = node["Field"];

            var name = XmlHelper.LoadElementString(node, "Name", "");
            var channel = XmlHelper.LoadElementString(node, "Channel", InvalidChannelId);
            var format = XmlHelper.LoadElementString(node, "Format", "");
            // The "i" attribute is not read; each field is appended to the list, so the order of
            // calls sets its position. A missing or empty Channel ends up as InvalidChannelId.
            fields.Add(new EventSignalField(name, channel, format));
        }

        public bool IsSame(EventSignalField config)
        {
            if (config == null)
                return false;

            if (Name != config.Name)
                return false;
            if (Channel != config.Channel)
                return false;
            // Formats are compared by their string form, so two format objects with the same text
            // count as equal.
            if (this.Format.ToString() != config.Format.ToString())
                return false;

            return true;
        }
    }
}
