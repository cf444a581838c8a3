/*
 * Holds the teach-mode settings of a spectrum calculation on top of the inherited spectrum
 * calculation properties: monitoring mode, learning averaging type, exponential learning
 * percentage and fixed number of averages. Comparison, cloning, copying and XML save and load each
 * first delegate to the base class and then handle these four teach values, so the inherited state
 * always travels with them. LoadFromXml expects a CalculationProperties child under the given
 * profile node and reads each teach value with a fallback for when its element is absent.
 */
using System;
using System.Xml;
using System.Reflection;
using qualelia.Utility;

namespace cytaRio.Shared.Inspectra
{
    #region InspectraSpectrumTeachCalculationProperties ***********************
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class InspectraSpectrumTeachCalculationProperties : InspectraSpectrumCalculationProperties, ITeachProperties
    {
        /// <summary>
        /// LoadFromXml falls back to these three constants when their elements are absent, and the
        /// matching public fields below start at the same values.
        /// </summary>
        public const InspectraAveragingType LearningAveragingTypeDefault = InspectraAveragingType.Linear;
        public const double ExponentialLearningPercentageDefault = 10;
        public const int FixedNrAveragesDefault = 5;
        /// <summary>
        /// Backing field of MonitoringMode. It has no initializer, so a new instance starts at the
        /// enum's default value, and LoadFromXml keeps the current value when the element is
        /// absent.
        /// </summary>
        public InspectraTeachMonitoringMode monitoringMode;
        public const InspectraTeachMonitoringMode MonitoringModeDefault = InspectraTeachMonitoringMode.PeakOrMaximum;


        public InspectraAveragingType LearningAveragingType = InspectraAveragingType.Linear;
        public double ExponentialLearningPercentage = 10;
        public int FixedNrAverages = 5;
        

        #region constructors

        public InspectraSpectrumTeachCalculationProperties() : base()
        {
        }

        #endregion

        #region public properties

        /// <summary>
        /// New teach calculation properties always begin with an equidistant band configuration.
        /// </summary>
        public override IncycleBandConfigurationType GetInitialBandConfigurationType()
        {
            return IncycleBandConfigurationType.Equidistant;
        }

        public InspectraTeachMonitoringMode MonitoringMode
        {
            get { return monitoringMode; }
            set { monitoringMode = value; }
        }

        #endregion

        #region public methods
        /// <summary>
        /// Equal only when p is this same teach type, the inherited properties match and all four
        /// teach values match. The percentage uses exact double equality, so 10 and 10.0000001
        /// differ.
        /// </summary>
        public override bool EqualsNotOverride(SpectrumCalculationProperties p)
        {
            var spectrumCalculationPropertie = p as InspectraSpectrumTeachCalculationProperties;
            if (spectrumCalculationPropertie == null)
                return false;
            if (!base.EqualsNotOverride(p))
                return false;
            if (spectrumCalculationPropertie.MonitoringMode != MonitoringMode)
                return false;
            if (spectrumCalculationPropertie.LearningAveragingType != LearningAveragingType)
                return false;
            if (spectrumCalculationPropertie.ExponentialLearningPercentage != ExponentialLearningPercentage)
                return false;
            if (spectrumCalculationPropertie.FixedNrAverages != FixedNrAverages)
                return false;

            return true;
        }

        public override SpectrumCalculationProperties Clone()
        {
            var properties = new InspectraSpectrumTeachCalculationProperties();
            CopyEverythingTo(properties);
            return properties;
        }

        /// <summary>
        /// bCreateNewId is inverted into bCopyId: asking for a new id means the id is not copied,
        /// so the clone keeps the id it was created with.
        /// </summary>
        public override SpectrumCalculationProperties Clone(bool bCreateNewId)
        {
            var properties = new InspectraSpectrumTeachCalculationProperties();
            CopyEverythingTo(properties, !bCreateNewId);
            return properties;
        }

        /// <summary>
        /// The base copy runs for any target. The teach values are copied only when the target is
        /// also teach calculation properties; otherwise the method stops after the base part.
        /// </summary>
        public override void CopyEverythingTo(SpectrumCalculationProperties scp, bool bCopyId)
        {
            base.CopyEverythingTo(scp, bCopyId);
            var properties = scp as InspectraSpectrumTeachCalculationProperties;
            if (properties == null)
                return;
            properties.MonitoringMode = MonitoringMode;
            properties.LearningAveragingType = LearningAveragingType;
            properties.ExponentialLearningPercentage = ExponentialLearningPercentage;
            properties.FixedNrAverages = FixedNrAverages;
        }

        public override XmlElement SaveToXml(XmlDocument pDoc, bool bHash)
        {
            XmlElement root;
            root = base.SaveToXml(pDoc, bHash);
            
            // Enum values are written as their integer codes, which LoadFromXml casts back.
            XmlHelper.AddElement(root, nameof(MonitoringMode), (int)MonitoringMode);
            XmlHelper.AddElement(root, nameof(LearningAveragingType), (int)LearningAveragingType);
            XmlHelper.AddElement(root, "LearningMode", 0x1);//learningmode determines the learning mode, qualelia version before cytaRio V8.11.1 only had one learningmode type, thus here you could also use a bool
            XmlHelper.AddElement(root, nameof(FixedNrAverages), FixedNrAverages);

            //don't write exponential learning percentage if its the default to avoid unnecessary profile changes
            if(ExponentialLearningPercentage != ExponentialLearningPercentageDefault)
                XmlHelper.AddElement(root, nameof(ExponentialLearningPercentage), ExponentialLearningPercentage);

            return root;
        }

        public override void LoadFromXml(XmlNode profileNode)
        {
            base.LoadFromXml(profileNode);

            // The teach values live under a CalculationProperties child of the profile node;
            // without that child the load fails with an exception.
            var node = profileNode["CalculationProperties"];
            if (node == null)
                throw new AlviTroException("InvalidIoConfigFile");

            // A missing MonitoringMode element leaves the current value unchanged, while the other
            // three fall back to the class defaults. Because SaveToXml omits a percentage of 10,
            // that value reloads as 10.
            MonitoringMode = (InspectraTeachMonitoringMode)XmlHelper.LoadElementInt(node, nameof(MonitoringMode), (int)MonitoringMode);
            LearningAveragingType = (InspectraAveragingType)XmlHelper.LoadElementInt(node, nameof(LearningAveragingType), (int)LearningAveragingTypeDefault);
            ExponentialLearningPercentage = XmlHelper.LoadElementDouble(node, nameof(ExponentialLearningPercentage), ExponentialLearningPercentageDefault);
            FixedNrAverages = XmlHelper.LoadElementInt(node, nameof(FixedNrAverages), FixedNrAveragesDefault);
        }

        #endregion
    }
    #endregion

}
