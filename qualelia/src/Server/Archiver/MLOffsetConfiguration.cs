/*
 * Measuring-stand variant that adds an offset of at least 1 to the base settings. Saving writes
 * the Offset element and then the base MLConfiguration element nested inside the
 * MLOffsetConfiguration element, so loading reads Offset first and hands the nested child node to
 * the base.
 */
using qualelia.Utility;
using qualelia.Utility.Interfaces;
using System;
using System.Linq;
using System.Xml;

namespace qualelia.Server.Archiver
{
    [Serializable]
    public class MLOffsetConfiguration : MLConfiguration
    {
        public const string XmlName = "MLOffsetConfiguration";

        public MLOffsetConfiguration(int index, QdrLevelConfiguration qdrLevel) : base(index, qdrLevel)
        {
            offset = 1;     // never zero
        }

        protected float offset;
        public float Offset
        {
            get { return offset; }
            // Values below 1 are raised to 1, so 0.25 or -3 both become 1.
            set { offset = Math.Max(1, value); }
        }

        /// <summary>
        /// Ignores the NeverEnable check of the base; the inherited TempDisabled still reads false
        /// while Enable is AlwaysEnable.
        /// </summary>
        public override bool IsDisabled { get { return TempDisabled; } }

        public override MLType MLType => MLType.Offset;

        public override void SaveToXml(XmlWriter xmlOut, bool bFull, ArchiverConfiguration config, bool bAddVersionCompat)
        {
            xmlOut.WriteStartElement(XmlName);

            if (bAddVersionCompat)
                AddVersionCompatibility(xmlOut);

            xmlOut.WriteElementString("Offset", offset.ToString(XmlHelper.numberFormat));
            base.SaveToXml(xmlOut, bFull, config, false);
            xmlOut.WriteEndElement();
        }

        public override void LoadFromXml(ArchiverConfiguration archConfig, XmlNode mlNode, int version, bool bCheckVersionCompatibility)
        {
            Offset = (float)XmlHelper.LoadElementDouble(mlNode, "Offset");
            // Base data sits in its own nested element, written by base.SaveToXml inside this
            // element.
            base.LoadFromXml(archConfig, mlNode[MLConfiguration.XmlName], version, bCheckVersionCompatibility);
        }

        public override bool IsSame(ArchiverLevelConfiguration level)
        {
            MLOffsetConfiguration ml = level as MLOffsetConfiguration;
            if (ml == null)
                return false;
            if (Offset != ml.Offset)
                return false;
            return base.IsSame(level);
        }
    }
}
