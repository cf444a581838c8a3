/*
 * Presents a pre-welder ML as an inspection line, fixed to two-speed mode. Entry length and entry
 * id are aliases of the base L_In and CoilId signals, and the configuration is saved as its own
 * element wrapping the base's element.
 */
using qualelia.Utility;
using System.Xml;

namespace qualelia.Server.Archiver
{
    public class MLInspectionLineConfiguration : MLPreWelderConfiguration
    {
        public new const string XmlName = "MLInspectionLineConfiguration";

        public MLInspectionLineConfiguration(int index, QdrLevelConfiguration qdrLevel) 
            : base(index, qdrLevel)
        {
        }

        public SignalId EntryLength
        {
            get => L_In;
            set => L_In = value;
        }

        public SignalId EntryId
        {
            get => CoilId;
            set => CoilId = value;
        }


        public override PreWelderMode Mode => PreWelderMode.TwoSpeeds;
        public override MLType MLType => MLType.InspectionLine;

        public override void SaveToXml(XmlWriter xmlOut, bool bFull, ArchiverConfiguration config, bool bAddVersionCompat)
        {
            xmlOut.WriteStartElement(XmlName);

            if (bAddVersionCompat)
            {
                AddVersionCompatibility(xmlOut);
            }
            // Passes false so version compatibility is written only once, in this outer element.
            base.SaveToXml(xmlOut, bFull, config, false);

            xmlOut.WriteEndElement();
        }

        public override void LoadFromXml(ArchiverConfiguration archConfig, XmlNode mlNode, int version, bool bCheckVersionCompatibility)
        {
            // Only the nested MLPreWelderConfiguration element is passed on, since this level
            // stores no fields of its own.
            base.LoadFromXml(archConfig, mlNode[MLPreWelderConfiguration.XmlName], version, bCheckVersionCompatibility);
        }

    }
}
