/*
 * Holds the settings used when writing a DAT file and round-trips them through XML. SaveToXml
 * writes each setting as a child element, optionally wrapped in a DatFileWriterOptions element,
 * and LoadFromXml reads the same element names back into a fresh instance. Settings whose elements
 * are missing keep the constructor values. Each DatFileInfoField in Fields is written as a Field
 * element holding Key, ChanNr and ChanName, and loaded back in document order.
 */
using System.Collections.Generic;
using System.Xml;
using qualelia.HD.Common;

namespace qualelia.HD.Client.Files
{
    public class DatFileWriterOptions
    {
        public Bitrate DataCap;
        public int ModuleOffset;
        public bool EraseOverlap;

        // module infofields options
        public bool ImportFields;
        public int FieldsModuleNumber;
        public string FieldsModuleName;

        public List<DatFileInfoField> Fields;

        public DatFileWriterOptions() 
        {
            ModuleOffset = 0;
            EraseOverlap = false;
            DataCap = Bitrate.Zero;

            ImportFields = false;
            // These defaults also apply when LoadFromXml finds no matching element for a setting.
            FieldsModuleNumber = 8190;
            FieldsModuleName = "DAT info";

            Fields = new List<DatFileInfoField>();
        }

        public void SaveToXml(System.Xml.XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
                xmlOut.WriteStartElement("DatFileWriterOptions");

            // LoadFromXml looks up these exact element names, and they differ from the member
            // names (FieldModuleName, not FieldsModuleName), so a rename here must also be made
            // there.
            XmlHelper.AddElement(xmlOut, "DataCap", DataCap.Bps);
            XmlHelper.AddElement(xmlOut, "ModuleOffset", ModuleOffset);
            XmlHelper.AddElement(xmlOut, "ImportFields", ImportFields);
            XmlHelper.AddElement(xmlOut, "EraseOverlap", EraseOverlap);
            XmlHelper.AddElement(xmlOut, "FieldModuleName", FieldsModuleName);
            XmlHelper.AddElement(xmlOut, "FieldModuleNumber", FieldsModuleNumber);

            foreach(var field in Fields)
            {
                xmlOut.WriteStartElement("Field");
                XmlHelper.AddElement(xmlOut, "Key", field.Key);
                XmlHelper.AddElement(xmlOut, "ChanNr", field.ChannelNumber);
                XmlHelper.AddElement(xmlOut, "ChanName", field.ChannelName);
                xmlOut.WriteEndElement();
            }

            if (outerTag)
                xmlOut.WriteEndElement();
        }

        public static DatFileWriterOptions LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            DatFileWriterOptions dfwo = new DatFileWriterOptions();
            if (outerTag)
                xmlIn = xmlIn["DatFileWriterOptions"];

            // DataCap is stored as its Bps value and read back through a float, so a missing
            // element gives a Bitrate built from 0.0 instead of keeping the constructor value.
            dfwo.DataCap = new Bitrate((float)XmlHelper.LoadElementDouble(xmlIn, "DataCap", 0.0));
            dfwo.ModuleOffset = XmlHelper.LoadElementInt(xmlIn, "ModuleOffset", dfwo.ModuleOffset);
            dfwo.ImportFields = XmlHelper.LoadElementBool(xmlIn, "ImportFields", dfwo.ImportFields);
            dfwo.EraseOverlap = XmlHelper.LoadElementBool(xmlIn, "EraseOverlap", dfwo.EraseOverlap);
            dfwo.FieldsModuleName = XmlHelper.LoadElementString(xmlIn, "FieldModuleName", dfwo.FieldsModuleName);
            dfwo.FieldsModuleNumber = XmlHelper.LoadElementInt(xmlIn, "FieldModuleNumber", dfwo.FieldsModuleNumber);

            // Only direct Field children are selected, and each starts from the DatFileInfoField
            // defaults (empty strings, channel 0), so a Field missing a sub-element keeps that
            // default.
            var fields = xmlIn.SelectNodes("child::Field");
            foreach (XmlNode field in fields)
            {
                var ff = new DatFileInfoField();
                ff.Key = XmlHelper.LoadElementString(field, "Key", ff.Key);
                ff.ChannelNumber = XmlHelper.LoadElementInt(field, "ChanNr", ff.ChannelNumber);
                ff.ChannelName = XmlHelper.LoadElementString(field, "ChanName", ff.ChannelName);
                dfwo.Fields.Add(ff);
            }
            return dfwo;
        }

    }

    public class DatFileInfoField
    {
        public string Key { get; set; }
        public int ChannelNumber { get; set; }
        public string ChannelName { get; set; }

        public DatFileInfoField()
        {
            Key = string.Empty;
            ChannelNumber = 0;
            ChannelName = string.Empty;
        }

        /// <summary>
        /// Copies the three values into a new instance; because strings are immutable, later
        /// changes to either object do not affect the other.
        /// </summary>
        public DatFileInfoField Clone()
        {
            return new DatFileInfoField(){Key = this.Key, ChannelNumber = this.ChannelNumber, ChannelName = this.ChannelName};
        }
    }
}
