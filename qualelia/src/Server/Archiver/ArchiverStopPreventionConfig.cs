/*
 * Holds an optional stop-prevention setting made of a lock signal and a warning text, and saves
 * and loads it as a StopPreventionConfig XML element. The feature counts as enabled only while
 * LockSignal holds something other than SignalId.Unassigned. Comparison ignores the other fields
 * when both sides are disabled.
 */
using System.Xml;
using qualelia.Data;
using qualelia.Utility;

namespace qualelia.Server.Archiver
{
    public class ArchiverStopPreventionConfig
    {
        public SignalId LockSignal;
        public string WarningText;

        /// <summary>
        /// These defaults leave the feature disabled, because Enabled compares LockSignal against
        /// Unassigned.
        /// </summary>
        public ArchiverStopPreventionConfig()
        {
            LockSignal = SignalId.Unassigned;
            WarningText = "";
        }

        public bool Enabled
        {
            get
            {
                return (LockSignal != SignalId.Unassigned);
            }
        }

        public void LoadFromXml(XmlNode parentNode)
        {
            // When the StopPreventionConfig element is absent, nothing changes and the constructor
            // defaults or earlier values stay. Each read also passes the current value as its
            // fallback.
            XmlNode stopConfig=parentNode.SelectSingleNode("StopPreventionConfig");
            if (stopConfig != null)
            {
                LockSignal = stopConfig.LoadElementSignalId("LockSignal", LockSignal);
                WarningText = stopConfig.LoadElementString("WarningText", WarningText);
            }
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("StopPreventionConfig");
            xmlOut.AddElement("LockSignal", LockSignal);
            xmlOut.AddElement("WarningText", WarningText);
            xmlOut.WriteEndElement();
        }

        public bool IsSame(ArchiverStopPreventionConfig other)
        {
            if (this.Enabled != other.Enabled)
                return false;
            // Two disabled configs count as the same even when their warning texts differ, because
            // the field checks run only when Enabled is true.
            if (Enabled)
            {
                if (this.LockSignal != other.LockSignal)
                    return false;
                if (this.WarningText != other.WarningText)
                    return false;
            }      
            return true;
        }

    }
}
