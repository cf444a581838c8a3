/*
 * Carries the settings of one band event as four strings, an event number and two typed values,
 * and supports copying, field-by-field comparison and XML save and load. SaveToXml wraps the
 * fields in a SpectrumBandEventMetadata element. The band loader selects elements by that name and
 * passes each one to LoadFromXml here.
 */
using cytaRio.Shared.Inspectra;
using System;
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    public class ViewBandEventMetadata
    {
        public string Time;
        public string Limit;
        public string DeadBand;
        public int EventNumber;
        public string Name;
        public InspectraToMonitor ToMonitor;
        public BandEventType Type;

        #region cloning

        /// <summary>
        /// Copies all seven fields by assignment. Strings are immutable, so reassigning a string
        /// field on one object does not affect the other.
        /// </summary>
        public ViewBandEventMetadata Clone()
        {
            ViewBandEventMetadata metadata = new ViewBandEventMetadata();
            metadata.Time = this.Time;
            metadata.Limit = this.Limit;
            metadata.DeadBand = this.DeadBand;
            metadata.Name = this.Name;
            metadata.EventNumber = this.EventNumber;
            metadata.ToMonitor = this.ToMonitor;
            metadata.Type = this.Type;

            return metadata;
        }

        #endregion

        #region comparing

        /// <summary>
        /// other must not be null, because its fields are read directly. Strings compare by value,
        /// so two objects loaded from the same XML compare equal.
        /// </summary>
        public bool EqualsSpecial(ViewBandEventMetadata other)
        {
            return other.Time == Time &&
                   other.Limit == Limit &&
                   other.DeadBand == DeadBand &&
                   other.Name == Name &&
                   other.EventNumber == EventNumber &&
                   other.ToMonitor == ToMonitor &&
                   other.Type == Type;
        }

        #endregion

        #region saving/loading xml

        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("SpectrumBandEventMetadata");
            XmlHelper.AddElement(xmlOut, "Time", Time);
            XmlHelper.AddElement(xmlOut, "Limit", Limit);
            XmlHelper.AddElement(xmlOut, "DeadBand", DeadBand);
            XmlHelper.AddElement(xmlOut, "EventNumber", EventNumber);
            XmlHelper.AddElement(xmlOut, "Name", Name);
            XmlHelper.AddElement(xmlOut, "ToMonitor", (int)ToMonitor);
            XmlHelper.AddElement(xmlOut, "Type", (int)Type);

            xmlOut.WriteEndElement();   
        }

        /// <summary>
        /// Fills the passed instance in place, and the node must be the SpectrumBandEventMetadata
        /// element itself. Missing values become empty strings, -1 for the event number, and 2 and
        /// 1 cast to the types of ToMonitor and Type.
        /// </summary>
        public static void LoadFromXml(ViewBandEventMetadata spectrumBandEventMetadata, XmlNode spectrumBandEventMetadataNode)
        {
            spectrumBandEventMetadata.Time = XmlHelper.LoadElementString(spectrumBandEventMetadataNode, "Time", string.Empty);
            spectrumBandEventMetadata.Limit = XmlHelper.LoadElementString(spectrumBandEventMetadataNode, "Limit", string.Empty);
            spectrumBandEventMetadata.DeadBand = XmlHelper.LoadElementString(spectrumBandEventMetadataNode, "DeadBand", string.Empty);
            spectrumBandEventMetadata.EventNumber = XmlHelper.LoadElementInt(spectrumBandEventMetadataNode, "EventNumber", -1);
            spectrumBandEventMetadata.Name = XmlHelper.LoadElementString(spectrumBandEventMetadataNode, "Name", string.Empty);
            spectrumBandEventMetadata.ToMonitor = (InspectraToMonitor)XmlHelper.LoadElementInt(spectrumBandEventMetadataNode, "ToMonitor", 2);
            spectrumBandEventMetadata.Type = (BandEventType)XmlHelper.LoadElementInt(spectrumBandEventMetadataNode, "Type", 1);
        }

        #endregion
    }
}
