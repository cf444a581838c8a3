/*
 * Extends the cycle profile with teach settings and learning data.
 * InspectraCycleTeachCalculationProperties adds a monitoring mode and learning-averaging settings
 * to the cycle calculation properties and includes them in equality checks, copying and XML.
 * InspectraCycleTeachProfile installs such an object as its calculationProperties and exposes the
 * teach settings through TeachCalculationProperties. It saves and loads its LearningInfo after the
 * base cycle profile content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.Utility;
using System.Xml;
using System.Reflection;


namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    [Obfuscation(ApplyToMembers=true, Exclude = true)]
    public class InspectraCycleTeachCalculationProperties : InspectraCycleCalculationProperties, ITeachProperties
    {
        /// <summary>
        /// These defaults serve the field initializers and LoadFromXml when an element is missing.
        /// </summary>
        public const InspectraAveragingType LearningAveragingTypeDefault = InspectraAveragingType.Linear;
        public const int FixedNrAveragesDefault = 5;
        public const InspectraTeachMonitoringMode MonitoringModeDefault = InspectraTeachMonitoringMode.PeakOrMaximum;

        /// <summary>
        /// Public field initialized to MonitoringModeDefault.
        /// </summary>
        public InspectraTeachMonitoringMode monitoringMode = MonitoringModeDefault;

        public InspectraAveragingType LearningAveragingType = InspectraAveragingType.Linear;

        /// <summary>
        /// Defaults to 10.0; SaveToXml omits the element at that value and LoadFromXml restores
        /// 10.0 when it is absent.
        /// </summary>
        public double ExponentialLearningPercentage = 10.0;

        public int FixedNrAverages = FixedNrAveragesDefault;

        public InspectraCycleTeachCalculationProperties()
        {
        }

        public InspectraTeachMonitoringMode MonitoringMode
        {
            get
            {
                return monitoringMode;
            }
            set
            {
                monitoringMode = value;
            }
        }

        #region xml-methods

        public override bool EqualsNotOverride(CycleCalculationProperties p)
        {
            // The type check comes first, so a plain cycle properties object always compares
            // unequal even when the shared fields match.
            InspectraCycleTeachCalculationProperties tch = p as InspectraCycleTeachCalculationProperties;

            if (tch == null) return false;

            if (!base.EqualsNotOverride(p)) return false;

            if (tch.MonitoringMode != this.MonitoringMode) return false;
            if (tch.LearningAveragingType != this.LearningAveragingType) return false;
            // Exact double comparison: 10.0 and 10.000001 count as different.
            if (tch.ExponentialLearningPercentage != this.ExponentialLearningPercentage) return false;
            if (tch.FixedNrAverages != this.FixedNrAverages) return false;

            return true;
        }

        public override CycleCalculationProperties Clone()
        {
            // Creating a teach instance lets CopyEverythingTo copy the teach fields as well.
            InspectraCycleTeachCalculationProperties cp = new InspectraCycleTeachCalculationProperties();
            this.CopyEverythingTo(cp);
            return cp;
        }

        public override CycleCalculationProperties Clone(bool bCreateNewId)
        {
            InspectraCycleTeachCalculationProperties cp = new InspectraCycleTeachCalculationProperties();
            // With bCreateNewId true the id is not copied to the clone.
            this.CopyEverythingTo(cp, !bCreateNewId);
            return cp;
        }

        public override void CopyEverythingTo(CycleCalculationProperties scp, bool bCopyId)
        {
            base.CopyEverythingTo(scp, bCopyId);
            // Base fields are copied to any target; the teach fields are copied only when the
            // target is itself a teach object.
            if (scp as InspectraCycleTeachCalculationProperties == null) return;

            InspectraCycleTeachCalculationProperties cp = (InspectraCycleTeachCalculationProperties)scp;

            cp.MonitoringMode = this.MonitoringMode;
            cp.LearningAveragingType = this.LearningAveragingType;
            cp.FixedNrAverages = this.FixedNrAverages;
            cp.ExponentialLearningPercentage = this.ExponentialLearningPercentage;
        }

        public override XmlElement SaveToXml(XmlDocument pDoc, bool bHash)
        {
            XmlElement de = base.SaveToXml(pDoc, bHash);

            XmlHelper.AddElement(de, "MonitoringMode", (int)MonitoringMode);
            XmlHelper.AddElement(de, "LearningAveragingType", (int)LearningAveragingType);
            // LearningMode is always written as continuous learning. This class holds no learning
            // mode, and LoadFromXml does not read it back.
            XmlHelper.AddElement(de, "LearningMode", (int)TeachLearningMode.ContinuousLearning); //only continuous learning is supported
            XmlHelper.AddElement(de, "FixedNrAverages", FixedNrAverages);
            // Written only when it differs from 10.0, the same value LoadFromXml uses for a
            // missing element, so the value round-trips either way.
            if (ExponentialLearningPercentage != 10.0)
                XmlHelper.AddElement(de, "ExponentialLearningPercentage", ExponentialLearningPercentage);

            return de;
        }

        public override void LoadFromXml(XmlNode profileNode)
        {
            base.LoadFromXml(profileNode);

            // The teach values come from the CalculationProperties child of the passed node. If
            // that child is absent, an exception is thrown after the base load has already run.
            XmlNode cnd = profileNode["CalculationProperties"];
            if (cnd == null)
            {
                throw new AlviTroException("InvalidIoConfigFile");
            }

            // A missing MonitoringMode keeps the current value; the other three fall back to their
            // defaults.
            MonitoringMode = (InspectraTeachMonitoringMode)XmlHelper.LoadElementInt(cnd, "MonitoringMode", (int)MonitoringMode);
            LearningAveragingType = (InspectraAveragingType)XmlHelper.LoadElementInt(cnd, "LearningAveragingType", (int)InspectraAveragingType.Linear);
            FixedNrAverages = XmlHelper.LoadElementInt(cnd, "FixedNrAverages", FixedNrAveragesDefault);
            ExponentialLearningPercentage = XmlHelper.LoadElementDouble(cnd, "ExponentialLearningPercentage", 10.0);
        }

        #endregion
    }





    /// <summary>
    /// Teach variant of the cycle profile; its Source is always Cycle.
    /// </summary>
    public class InspectraCycleTeachProfile : InspectraCycleProfile, ITeachProfile
    {

        /// <summary>
        /// The protected base constructor creates no settings and builds no bands. The teach
        /// settings object is therefore created here and stamped with the Identifier before
        /// LearningInfo is attached to this profile.
        /// </summary>
        public InspectraCycleTeachProfile()
            : base(ProfileBaseType.CycleTeach)
        {
            calculationProperties = new InspectraCycleTeachCalculationProperties();
            calculationProperties.Identifier = Identifier;
            LearningInfo = new LearningInfo(this);
        }

        /// <summary>
        /// Null when calculationProperties holds a non-teach object, for example after
        /// CalculationProperties or OverruleCalculationProperties received one; the teach accessors
        /// below then throw NullReferenceException.
        /// </summary>
        public InspectraCycleTeachCalculationProperties TeachCalculationProperties
        {
            get
            {
                return calculationProperties as InspectraCycleTeachCalculationProperties;
            }
        }


        protected override ProfileBase CreateNewProfile()
        {
            return new InspectraCycleTeachProfile();
        }

        #region xml-methods

        internal override int GetPDAVersionCompatibilityNumber(bool bLoading)
        {
            // The base result already contains the cycle profile's adjustment. Loading always
            // applies 8,1,0 on top of it, while saving does so only when LearningInfo holds signal
            // names.
            int iOldVersion = base.GetPDAVersionCompatibilityNumber(bLoading);

            if (bLoading)
            {
                //always compatible with version 8.1.0
                //otherwise "Data area cannot be parsed" message
                return VersionCompatibility.UpdateNumber(iOldVersion,8,1,0);
            }
            else
            {
                if (LearningInfo.SignalNames.Count > 0)
                {
                    return VersionCompatibility.UpdateNumber(iOldVersion,8,1,0);
                }
            }
            
            return iOldVersion;
        }

        internal override XmlElement SaveToXml(XmlDocument doc, bool bHash, bool bFull)
        {
            XmlElement cycleTeach = base.SaveToXml(doc, bHash, bFull);

            // The learning info element follows the settings element the base appended; a null
            // element is skipped.
            XmlElement learningInfoElement = LearningInfo.SaveToXml(doc);

            if (learningInfoElement != null)
                cycleTeach.AppendChild(learningInfoElement);
            return cycleTeach;
        }

        internal override void LoadFromXml(XmlNode profileNode, bool bCreateNewInternalId, bool bCheckVersionCompatibility)
        {
            // The base load (settings, base content, band rebuild) finishes before LearningInfo
            // reads the same profile node.
            base.LoadFromXml(profileNode, bCreateNewInternalId, bCheckVersionCompatibility);

            LearningInfo.LoadFromXml(profileNode);
        }

        #endregion



        

        public LearningInfo LearningInfo { get; private set; }

        #region Teach properties

        public InspectraAveragingType LearningAveragingType
        {
            get
            {
                return this.TeachCalculationProperties.LearningAveragingType;
            }
            set
            {
                this.TeachCalculationProperties.LearningAveragingType = value;
            }
        }

        public double ExponentialLearningPercentage
        {
            get
            {
                return this.TeachCalculationProperties.ExponentialLearningPercentage;
            }
            set
            {
                this.TeachCalculationProperties.ExponentialLearningPercentage = value;
            }
        }

        public int FixedNrAverages
        {
            get
            {
                return this.TeachCalculationProperties.FixedNrAverages;
            }
            set
            {
                this.TeachCalculationProperties.FixedNrAverages = value;
            }
        }

        public InspectraTeachMonitoringMode MonitoringMode
        {
            get
            {
                return this.TeachCalculationProperties.MonitoringMode;
            }
            set
            {
                this.TeachCalculationProperties.MonitoringMode = value;
            }
        }

        public EnvelopeSource Source
        {
            get
            {
                return EnvelopeSource.Cycle;
            }
        }

        #endregion

        /// <summary>
        /// Builds a new list on each call, with seven modes in a fixed order, each paired with its
        /// display string from EnumUtilityShared.
        /// </summary>
        public IEnumerable<KeyValuePair<InspectraTeachMonitoringMode, string>> GetMonitoringModes()
        {
            var cycleModes = new List<KeyValuePair<InspectraTeachMonitoringMode, string>>();

            cycleModes.Add(new KeyValuePair<InspectraTeachMonitoringMode, string>(InspectraTeachMonitoringMode.Minimum, EnumUtilityShared.GetStringByEnum(InspectraTeachMonitoringMode.Minimum)));
            cycleModes.Add(new KeyValuePair<InspectraTeachMonitoringMode, string>(InspectraTeachMonitoringMode.PeakOrMaximum, EnumUtilityShared.GetStringByEnum(InspectraTeachMonitoringMode.PeakOrMaximum)));
            cycleModes.Add(new KeyValuePair<InspectraTeachMonitoringMode, string>(InspectraTeachMonitoringMode.RMS, EnumUtilityShared.GetStringByEnum(InspectraTeachMonitoringMode.RMS)));
            cycleModes.Add(new KeyValuePair<InspectraTeachMonitoringMode, string>(InspectraTeachMonitoringMode.Average, EnumUtilityShared.GetStringByEnum(InspectraTeachMonitoringMode.Average)));
            cycleModes.Add(new KeyValuePair<InspectraTeachMonitoringMode, string>(InspectraTeachMonitoringMode.StandardDeviation, EnumUtilityShared.GetStringByEnum(InspectraTeachMonitoringMode.StandardDeviation)));
            cycleModes.Add(new KeyValuePair<InspectraTeachMonitoringMode, string>(InspectraTeachMonitoringMode.MinMaxRange, EnumUtilityShared.GetStringByEnum(InspectraTeachMonitoringMode.MinMaxRange)));
            cycleModes.Add(new KeyValuePair<InspectraTeachMonitoringMode, string>(InspectraTeachMonitoringMode.Change, EnumUtilityShared.GetStringByEnum(InspectraTeachMonitoringMode.Change)));
            

            return cycleModes;
        }

    }
}
