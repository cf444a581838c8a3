/*
 * Configures an HD length archiver level: it adds a maximum speed, held between 1 and 1000, and a
 * list of measuring locations to the base level settings. It saves them as XML after the base
 * values and loads them back the same way. It also compares them, and passes processing statistics
 * and technostring conversion on to each location.
 */
using qualelia.IoConfiguration;
using qualelia.Utility;
using System.Collections.Generic;
using System.Xml;


namespace qualelia.Server.Archiver
{
    [System.Serializable]
    public class HDLengthArchiverLevelConfiguration : HDArchiverLevelConfiguration
    {
        protected float maxSpeed;

        public List<HDMeasuringLocation> MLs;

        public HDLengthArchiverLevelConfiguration()
        {
            MaxSpeed = 100;
            MLs = new List<HDMeasuringLocation>();
        }

        public override DataStoreType StoreType
        {
            get { return DataStoreType.HdLength; }
        }

        public float MaxSpeed
        {
            get { return maxSpeed; }
            set {
                // Clamps the value, for example 0 becomes 1 and 5000 becomes 1000; the
                // constructor's 100 lies inside the range.
                maxSpeed = System.Math.Max(1, System.Math.Min(1000, value));
            }
        }

        public override void SaveToXml(XmlWriter xmlOut, bool bFull)
        {
            base.SaveToXml(xmlOut, bFull);
            XmlHelper.AddElement(xmlOut, "MaxSpeed", (double)MaxSpeed);
            xmlOut.WriteStartElement("MLs");
            // The Count attribute is written for information only; LoadFromXml ignores it and
            // loads every child node of "MLs".
            xmlOut.WriteAttributeString("Count", MLs.Count.ToString());
            foreach (var ml in MLs)
            {
                xmlOut.WriteStartElement("ML");
                ml.SaveToXml(xmlOut);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
        }

        public override void LoadFromXml(ArchiverConfiguration archConfig, XmlNode levelNode, int version = 21)
        {
            base.LoadFromXml(archConfig, levelNode, version);
            // A missing MaxSpeed keeps the current value, and the setter clamps whatever is
            // loaded.
            MaxSpeed = (float)qualelia.Utility.XmlHelper.LoadElementDouble(levelNode, "MaxSpeed", MaxSpeed);
            XmlNode mlsNode = levelNode["MLs"];
            if (mlsNode == null)
                return;

            foreach (XmlNode node in mlsNode.ChildNodes)
            {
                HDMeasuringLocation hDml = new HDMeasuringLocation();
                hDml.LoadFromXml(archConfig, node);
                MLs.Add(hDml);
            }
        }

        public override bool IsSame(HDArchiverLevelConfiguration level)
        {
            if (!base.IsSame(level))
                return false;

            // Runs after the base comparison; measuring locations must match in count and in
            // order.
            HDLengthArchiverLevelConfiguration other = level as HDLengthArchiverLevelConfiguration;
            if (other == null)
                return false;

            if (MaxSpeed != other.MaxSpeed)
                return false;

            if (MLs.Count != other.MLs.Count)
                return false;

            for (int j = 0; j < MLs.Count; ++j)
                if (!MLs[j].IsSame(other.MLs[j]))
                    return false;

            return true;
        }

        public override void UpdateProcessingStats(ArchiverProcessingStats stats, CIoConfig ioconfig)
        {
            // An inactive level adds nothing to the statistics.
            if (!Active)
                return;
            foreach (HDMeasuringLocation hdMl in MLs)
                hdMl.UpdateProcessingStats(stats, ioconfig);
        }

        public override void ConvertTechnostrings(ConvertTechnostringFunc convert)
        {
            foreach (var ml in MLs)
                ml.ConvertTechnostrings(convert);
        }
    }
}
