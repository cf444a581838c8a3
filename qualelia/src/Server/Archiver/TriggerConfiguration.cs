/*
 * Holds an archiver's trigger settings, compares two sets of them, and moves them to and from XML.
 * TriggerConfiguration keeps the single-signal trigger fields and the flags for the techno,
 * periodic and pool modes. It also owns one PeriodicTriggerConfig and one
 * TriggerPoolConfiguration, both created in its constructor and exposed through read-only
 * properties. Its IsSame, SaveToXml and LoadFromXml each handle its own fields first and then hand
 * off to the pool and periodic objects. As a result, the pool's element and the periodic settings
 * are written into and read from the same parent node.
 */
using qualelia.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// A pool of trigger sources: a list of signal ids and a list of external triggers, plus two
    /// options. A new instance has both options off and both lists empty.
    /// </summary>
    public class TriggerPoolConfiguration
    {
        public bool LevelTrigger;
        public bool AutoSelectNewGlobalTriggers;
        public List<SignalId> Signals;
        public List<ExternalTrigger> ExternalTriggers;

        public TriggerPoolConfiguration()
        {
            LevelTrigger = false;
            AutoSelectNewGlobalTriggers = false;
            Signals = new List<SignalId>();
            ExternalTriggers = new List<ExternalTrigger>();
        }

        /// <summary>
        /// Returns false at the first difference. Signals are compared position by position, so the
        /// same ids in another order count as different. External triggers are compared after
        /// sorting, so their order does not matter.
        /// </summary>
        public bool IsSame(TriggerPoolConfiguration config)
        {
            if (LevelTrigger != config.LevelTrigger)
                return false;
            if (AutoSelectNewGlobalTriggers != config.AutoSelectNewGlobalTriggers)
                return false;

            // The count check comes first so that the indexed loop below never reads past the end
            // of config.Signals.
            if (Signals.Count != config.Signals.Count)
                return false;
            for (int i = 0; i < Signals.Count; i++)
                if (Signals[i] != config.Signals[i])
                    return false;

            if (ExternalTriggers.Count != config.ExternalTriggers.Count)
                return false;


            // Both lists are sorted with ExternalTrigger's default ordering and walked in step.
            // Because the counts are already known to be equal, each MoveNext pair advances both
            // sequences together.
            if (ExternalTriggers.Count > 0)
            {
                //sort both lists
                IEnumerator<ExternalTrigger> me = ExternalTriggers.OrderBy(t => t).GetEnumerator();
                IEnumerator<ExternalTrigger> other = config.ExternalTriggers.OrderBy(t => t).GetEnumerator();
                //loop over values and compare
                for (int i = 0; i < ExternalTriggers.Count; i++)
                {
                    me.MoveNext();
                    other.MoveNext();
                    if (me.Current != null && !me.Current.IsSame(other.Current))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes one TriggerPool element holding both options, a Signals element with one Id child
        /// per signal in list order, and an ExternalTriggers element filled by each trigger's own
        /// SaveToXml.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("TriggerPool");
            XmlHelper.AddElement(xmlOut, "LevelTrigger", LevelTrigger);
            XmlHelper.AddElement(xmlOut, "AutoSelectNewGlobalTriggers", AutoSelectNewGlobalTriggers);
            xmlOut.WriteStartElement("Signals");
            foreach (SignalId id in Signals)
                XmlHelper.AddElement(xmlOut, "Id", id.ToString());
            xmlOut.WriteEndElement();

            xmlOut.WriteStartElement("ExternalTriggers");
            foreach (ExternalTrigger id in ExternalTriggers)
                id.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// If there is no TriggerPool child, nothing is changed, including both lists. A missing
        /// option element keeps that option's current value. A signal id that fails to parse is
        /// dropped without notice.
        /// </summary>
        public void LoadFromXml(XmlNode parentNode)
        {
            XmlNode triggerPoolNode = parentNode["TriggerPool"];
            if (triggerPoolNode == null)
                return;
            LevelTrigger = XmlHelper.LoadElementBool(triggerPoolNode, "LevelTrigger", LevelTrigger);
            AutoSelectNewGlobalTriggers = XmlHelper.LoadElementBool(triggerPoolNode, "AutoSelectNewGlobalTriggers", AutoSelectNewGlobalTriggers);

            Signals.Clear();
            XmlElement signalsNode = triggerPoolNode["Signals"];
            if (signalsNode != null)
            {
                // GetElementsByTagName matches Id elements at any depth below Signals, not only
                // direct children.
                foreach (var child in signalsNode.GetElementsByTagName("Id"))
                {
                    var sigId = SignalId.Parse(((XmlElement)child).InnerText, out bool bValid);
                    if (bValid)
                        Signals.Add(sigId);
                }
            }
            // Sorting gives a fixed order for loaded signals. This matters because IsSame compares
            // signals by position.
            Signals.Sort();

            // ExternalTriggers is cleared before reading, as Signals is, so loading replaces the
            // existing entries rather than adding to them.
            ExternalTriggers.Clear();
            XmlElement trigNode = triggerPoolNode["ExternalTriggers"];
            if (trigNode != null)
            {
                // Every child of ExternalTriggers must be an element. The foreach casts each child
                // node to XmlElement, so a comment or text node there throws an
                // InvalidCastException.
                foreach (XmlElement up in trigNode.ChildNodes)
                    ExternalTriggers.Add(ExternalTrigger.LoadFromXml(up));
            }
            ExternalTriggers.Sort();
        }
    }

    /// <summary>
    /// A trigger's settings: the trigger signal, edge type and level, the techno signal, and which
    /// of the periodic and pool modes are turned on. A new instance has unassigned signals, a
    /// rising edge, a level of 0.0 and every mode off.
    /// </summary>
    public class TriggerConfiguration
    {
        protected SignalId triggerSignal;
        protected TriggerType type;
        protected double level;
        protected string oldTechnostring;
        protected SignalId technoId;
        protected bool useTechno;
        protected PeriodicTriggerConfig periodic;
        protected bool usePeriodic;
        protected bool useTriggerPool;
        protected TriggerPoolConfiguration triggerPool;

        public TriggerConfiguration()
        {
            triggerSignal = SignalId.Unassigned;
            type = TriggerType.RisingEdge;
            level = 0.0;
            technoId = SignalId.Unassigned;
            oldTechnostring = null;
            useTechno = false;
            periodic = new PeriodicTriggerConfig();
            usePeriodic = false;
            useTriggerPool = false;
            triggerPool = new TriggerPoolConfiguration();
        }

        //TriggerSignal
        public SignalId TriggerSignal
        {
            get { return triggerSignal; }
            set
            {
                triggerSignal = value;
            }
        }

        //TriggerType
        public TriggerType Type
        {
            get { return type; }
            set
            {
                type = value;
            }
        }

        //Level
        public double Level
        {
            get { return level; }
            set
            {
                level = value;
            }
        }

        //TechnoSignal
        public SignalId TechnoId
        {
            get { return technoId; }
            set
            {
                technoId = value;
            }
        }

        //OldTechnostring
        public string OldTechnostring
        {
            get { return oldTechnostring; }
            set
            {
                // Empty strings are stored as null, so code reading this value needs to test only
                // for null.
                oldTechnostring = ((string.IsNullOrEmpty(value)) ? null : value);
            }
        }

        public bool UseTechno
        {
            get
            {
                return useTechno;
            }
            set
            {
                useTechno = value;
            }
        }

        public PeriodicTriggerConfig PeriodicTrigger
        {
            get { return periodic; }
        }

        public bool UsePeriodicTrigger
        {
            get { return usePeriodic; }
            set { usePeriodic = value; }
        }

        public bool UseTriggerPool
        {
            get { return useTriggerPool; }
            set { useTriggerPool = value; }
        }

        public TriggerPoolConfiguration TriggerPool
        { get { return triggerPool; } }


        /// <summary>
        /// Compares fields in a fixed order and stops at the first mismatch. The periodic and pool
        /// settings are compared even when their use flags are off, so inactive sub-settings still
        /// make two configurations differ.
        /// </summary>
        public bool IsSame(TriggerConfiguration config)
        {
            if (TriggerSignal != config.TriggerSignal)
                return false;
            if (Type != config.Type)
                return false;
            // Level is an exact double comparison, so two values that differ only by rounding
            // count as different.
            if (Level != config.Level)
                return false;
            if (TechnoId != config.TechnoId)
                return false;
            if (UseTechno != config.UseTechno)
                return false;
            if (usePeriodic != config.usePeriodic)
                return false;
            if (!periodic.IsSame(config.periodic))
                return false;
            if (useTriggerPool != config.useTriggerPool)
                return false;
            if (!triggerPool.IsSame(config.triggerPool))
                return false;
            return true;
        }

        /// <summary>
        /// Each scalar is written only when it differs from its default. For signal ids, that
        /// default is Unassigned, passed explicitly. LoadFromXml keeps the current value when an
        /// element is missing, so loading into a fresh instance restores the skipped defaults. The
        /// pool and periodic settings are always written, after the scalars.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.IfNotDefault(TriggerSignal, () =>
                XmlHelper.AddElement(xmlOut, "TriggerSignal", TriggerSignal), SignalId.Unassigned);
            XmlHelper.IfNotDefault(Type, () =>
                XmlHelper.AddElementEnum(xmlOut, "Type", Type));
            XmlHelper.IfNotDefault(Level, () =>
                XmlHelper.AddElement(xmlOut, "Level", Level));
            XmlHelper.IfNotDefault(TechnoId, () =>
                XmlHelper.AddElement(xmlOut, "TechnoId", TechnoId), SignalId.Unassigned);
            XmlHelper.IfNotDefault(UseTechno, () =>
                XmlHelper.AddElement(xmlOut, "UseTechno", UseTechno));
            XmlHelper.IfNotDefault(UsePeriodicTrigger, () =>
                XmlHelper.AddElement(xmlOut, "UsePeriodicTrigger", UsePeriodicTrigger));
            XmlHelper.IfNotDefault(UseTriggerPool, () =>
                XmlHelper.AddElement(xmlOut, "UseTriggerPool", UseTriggerPool));

            TriggerPool.SaveToXml(xmlOut);
            PeriodicTrigger.SaveToXml(xmlOut);
        }

        /// <summary>
        /// A null node returns at once and leaves every field unchanged. Each element that is
        /// present replaces the current value, and each missing one keeps it.
        /// </summary>
        public void LoadFromXml(ArchiverConfiguration archConfig, XmlNode triggerNode)
        {
            if (triggerNode == null) return;
            TriggerSignal = XmlHelper.LoadElementSignalId(triggerNode, "TriggerSignal", TriggerSignal);
            Type = XmlHelper.LoadElementEnum(triggerNode, "Type", Type);
            Level = XmlHelper.LoadElementDouble(triggerNode, "Level", Level);
            TechnoId = XmlHelper.LoadElementSignalId(triggerNode, "TechnoId", TechnoId);
            UseTechno = XmlHelper.LoadElementBool(triggerNode, "UseTechno", UseTechno);
            UsePeriodicTrigger = XmlHelper.LoadElementBool(triggerNode, "UsePeriodicTrigger", UsePeriodicTrigger);
            UseTriggerPool = XmlHelper.LoadElementBool(triggerNode, "UseTriggerPool", UseTriggerPool);

            // The pool looks for its TriggerPool element directly under triggerNode, the same
            // parent that SaveToXml writes it into.
            TriggerPool.LoadFromXml(triggerNode);
            PeriodicTrigger.LoadFromXml(triggerNode);
        }

        /// <summary>
        /// Raises nr through VersionCompatibility.UpdateNumber with 8, 6, 0 in two cases: always
        /// when loading, and when saving only if the pool's AutoSelectNewGlobalTriggers is on. For
        /// example, saving with that option off returns nr unchanged.
        /// </summary>
        internal int UpdateVersionCompatibilityNumber(bool bLoading, int nr)
        {
            if (bLoading)
            {
                return VersionCompatibility.UpdateNumber(nr, 8, 6, 0);
            }
            if (TriggerPool.AutoSelectNewGlobalTriggers)
                return VersionCompatibility.UpdateNumber(nr, 8, 6, 0);
            return nr;
            }
        }
}
