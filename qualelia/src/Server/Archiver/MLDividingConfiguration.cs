/*
 * Adds an output coil signal to an ML configuration and stores it by wrapping the base element:
 * save writes its own element holding CoilIdOut and then the base's nested element. Load reads
 * CoilIdOut from the given node, then hands the nested MLConfiguration element to the base.
 */
using qualelia.Utility;
using System;
using System.Xml;

namespace qualelia.Server.Archiver
{
    [Serializable]
    public class MLDividingConfiguration : MLConfiguration
    {
        protected SignalId coilIdOut;

        public MLDividingConfiguration(int index, QdrLevelConfiguration qdrLevel) : base(index, qdrLevel)
        {
            // Stays unassigned until a signal is set or loaded; loading keeps this value when the
            // element is absent.
            coilIdOut = SignalId.Unassigned;
        }

        public new const string XmlName = "MLDividingConfiguration";

        public SignalId CoilIdOut
        {
            get => coilIdOut;
            set => coilIdOut = value;
        }

        public override MLType MLType => MLType.Dividing;

        public override void SaveToXml(XmlWriter xmlOut, bool bFull, ArchiverConfiguration config, bool bAddVersionCompat)
        {
            xmlOut.WriteStartElement(XmlName);

            if (bAddVersionCompat)
            {
                AddVersionCompatibility(xmlOut);
            }
            XmlHelper.AddElement(xmlOut, "CoilIdOut", CoilIdOut);

            // Passes false so version compatibility is written only once, in the outer element.
            base.SaveToXml(xmlOut, bFull, config, false);

            xmlOut.WriteEndElement();
        }

        public override void LoadFromXml(ArchiverConfiguration archConfig, XmlNode mlNode, int version, bool bCheckVersionCompatibility)
        {
            CoilIdOut = XmlHelper.LoadElementSignalId(mlNode, "CoilIdOut", CoilIdOut);

            base.LoadFromXml(archConfig, mlNode[MLConfiguration.XmlName], version, bCheckVersionCompatibility);
        }

        public override bool IsSame(ArchiverLevelConfiguration level)
        {
            MLDividingConfiguration config = level as MLDividingConfiguration;
            if (config == null)
                return false;
            // Checked after the type test, so a level of another type never reaches the base
            // comparison.
            if (CoilIdOut != config.CoilIdOut) return false;

            return base.IsSame(level);
        }
    }
}
