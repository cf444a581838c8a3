/*
 * Describes a parameter set profile: analog and digital signal definitions, a default set, a list
 * of selectable sets whose values line up by index with those signals, and a flag saying whether
 * the selector is text. Saving writes the base profile, then the selector flag, the signals, the
 * default set and the sets as nested elements. Loading reads the signals before any set, because
 * the signal counts decide how many value slots each set gets before its own values are read.
 */
using System.Collections.Generic;
using System.Xml;
using qualelia.Utility;
using cytaRio.Shared.Properties;

namespace cytaRio.Shared
{
    public class ParameterSetProfile : ProfileBase
    {

        public bool SelectorIsText;
        public List<ParameterAnalogSignal> AnalogSignals;
        public List<ParameterSignal> DigitalSignals;
        /// <summary>
        /// Fallback set made in the constructor, with a text condition of * and the full double
        /// range as its numeric condition.
        /// </summary>
        public ParameterSet DefaultSet;
        public List<ParameterSet> Sets;

        public ParameterSetProfile() : base(ProfileBaseType.ParameterSet)
        {
            SelectorIsText = false;

            AnalogSignals = new List<ParameterAnalogSignal>();
            DigitalSignals = new List<ParameterSignal>();
            Sets = new List<ParameterSet>();

            // The default set starts with no values. When a DefaultSet element is loaded, it is
            // first resized to the loaded signal counts.
            DefaultSet = new ParameterSet(0,0);
            // The name comes from the project's resources.
            DefaultSet.Name = Resources.DefaultSet;
            DefaultSet.TextCondition = "*";
            DefaultSet.NumericMinCondition = double.MinValue;
            DefaultSet.NumericMaxCondition = double.MaxValue;
        }

        protected override ProfileBase CreateNewProfile()
        {
            return new ParameterSetProfile();
        }

        #region Load/Save xml

        internal override XmlElement SaveToXml(XmlDocument doc, bool bHash, bool bFull)
        {
            var profNode = base.SaveToXml(doc, bHash, bFull);

            XmlHelper.AddElement(profNode, nameof(SelectorIsText), SelectorIsText);

            XmlNode anaNode = doc.CreateElement("AnalogSignals");
            profNode.AppendChild(anaNode);
            // The Count attributes drive loading: the loader creates exactly that many entries.
            XmlHelper.WriteAttribute(anaNode, "Count", AnalogSignals.Count);
            foreach (ParameterAnalogSignal sig in AnalogSignals)
            {
                XmlNode node = doc.CreateElement("Signal");
                anaNode.AppendChild(node);
                sig.SaveToXml(node);
            }

            XmlNode digNode = doc.CreateElement("DigitalSignals");
            profNode.AppendChild(digNode);
            XmlHelper.WriteAttribute(digNode, "Count", DigitalSignals.Count);
            foreach (ParameterSignal sig in DigitalSignals)
            {
                XmlNode node = doc.CreateElement("Signal");
                digNode.AppendChild(node);
                sig.SaveToXml(node);
            }

            // The default set has no Count and is written on every save.
            XmlNode defNode = doc.CreateElement("DefaultSet");
            profNode.AppendChild(defNode);
            DefaultSet.SaveToXml(defNode);

            XmlNode setsNode = doc.CreateElement("Sets");
            profNode.AppendChild(setsNode);
            XmlHelper.WriteAttribute(setsNode, "Count", Sets.Count);
            foreach (ParameterSet setprof in Sets)
            {
                XmlNode node = doc.CreateElement("Set");
                setsNode.AppendChild(node);
                setprof.SaveToXml(node);
            }
            return profNode;
        }

        internal override void LoadFromXml(XmlNode profileNode, bool bCreateNewInternalId, bool bCheckVersionCompatibility)
        {
            base.LoadFromXml(profileNode, bCreateNewInternalId, bCheckVersionCompatibility);

            SelectorIsText = XmlHelper.LoadElementBool(profileNode, nameof(SelectorIsText), SelectorIsText);

            // A missing AnalogSignals element keeps the current list; otherwise the list is
            // replaced by Count new signals.
            XmlNode anaNode = profileNode["AnalogSignals"];
            if (anaNode != null)
            {
                // A negative Count is clamped to 0. Signal i loads from child node i by position,
                // without checking the child's name. If Count exceeds the number of children, the
                // extra signals keep their constructor defaults; for example, Count 3 with 2
                // children gives two loaded signals and one default.
                int nrAna = System.Math.Max(0, XmlHelper.LoadAttributeInt(anaNode, "Count", 0));
                AnalogSignals = new List<ParameterAnalogSignal>(nrAna);
                for (int i = 0; i < nrAna; ++i)
                {
                    // 7.1.1: refactoring: Use separate Signal types for int/digital and text/analog parameter sets.
                    var sig = new ParameterAnalogSignal();
                    AnalogSignals.Add(sig);
                    if (i < anaNode.ChildNodes.Count)
                        sig.LoadFromXml(anaNode.ChildNodes[i]);
                }
            }
            
            XmlNode digNode = profileNode["DigitalSignals"];
            if (digNode != null)
            {
                // Digital signals are rebuilt the same way, but as plain ParameterSignal objects,
                // so no unit or type is read for them.
                int nrDig = System.Math.Max(0, XmlHelper.LoadAttributeInt(digNode, "Count", 0));
                DigitalSignals = new List<ParameterSignal>(nrDig);
                for (int i = 0; i < nrDig; ++i)
                {
                    // 7.1.1: refactoring: Use separate Signal types for int/digital and text/analog parameter sets.
                    var sig = new ParameterSignal();
                    DigitalSignals.Add(sig);
                    if (i < digNode.ChildNodes.Count)
                        sig.LoadFromXml(digNode.ChildNodes[i]);
                }
            }

            XmlNode defNode = profileNode["DefaultSet"];
            if (defNode!= null)
            {
                // The default set must be sized to the signal counts first, because
                // ParameterSet.LoadFromXml only fills slots that already exist. Without this step
                // its values would stay empty.
                DefaultSet.UpdateValues(AnalogSignals.Count, DigitalSignals.Count);
                DefaultSet.LoadFromXml(defNode);
            }
            
            XmlNode setsNode = profileNode["Sets"];
            if (setsNode != null)
            {
                int nrSets = System.Math.Max(0, XmlHelper.LoadAttributeInt(setsNode, "Count", 0));
                Sets = new List<ParameterSet>(nrSets);
                for (int i = 0; i < nrSets; ++i)
                {
                    // Each set is created already sized to the current signal counts, then filled
                    // by position from child node i. Sets beyond the number of children keep
                    // zero/false values, empty names and empty conditions.
                    ParameterSet setProf = new ParameterSet(AnalogSignals.Count, DigitalSignals.Count);
                    Sets.Add(setProf);
                    if (i < setsNode.ChildNodes.Count)
                        setProf.LoadFromXml(setsNode.ChildNodes[i]);
                }
            }
        }
        #endregion
    }
}
