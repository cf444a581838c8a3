/*
 * Carries the spectrum calculation settings handed from the GUI to the calculation, and writes
 * them to or reads them from one CalculationProperties XML element. SaveToXml builds that element,
 * storing enums as integers and writing several settings only when they differ from a baseline.
 * LoadFromXml reads the same element names back, falling back to fixed defaults or to the
 * instance's current value where an element may be missing. The constructor rewraps both unit
 * properties that the base class set up, and Clone builds a fresh instance that CopyEverythingTo
 * fills.
 */
using cytaRio.Interfaces;
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;
using qualelia.Utility;
using System;
using System.Xml;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Contains the set of properties passed from the gui to the calculation 
    /// </summary>
    [Serializable]
    public class InspectraSpectrumCalculationPropertiesBase : SpectrumCalculationProperties
    {
        public InspectraSpectrumCalculationPropertiesBase(bool bUseAllBins) : base(bUseAllBins)
        {
            // IsEnumValue is read without a null check, so the base constructor must leave
            // SensorUnit and SpectrumUnit set; each is replaced by a new
            // EnumOrString<InspectraUnit> built from whichever of its enum or string value is
            // held.
            if (SensorUnit.IsEnumValue)
                SensorUnit = new EnumOrString<InspectraUnit>(SensorUnit.EnumValue);
            else
                SensorUnit = new EnumOrString<InspectraUnit>(SensorUnit.StringValue);

            if (SpectrumUnit.IsEnumValue)
                SpectrumUnit = new EnumOrString<InspectraUnit>(SpectrumUnit.EnumValue);
            else
                SpectrumUnit = new EnumOrString<InspectraUnit>(SpectrumUnit.StringValue);
        }

        /// <summary>
        /// Passes false for bUseAllBins; Clone uses this form and then lets CopyEverythingTo
        /// overwrite the settings.
        /// </summary>
        public InspectraSpectrumCalculationPropertiesBase() : this(false)
        {
        }

        public virtual System.Xml.XmlElement SaveToXml(System.Xml.XmlDocument pDoc)
        {
            // Produces the same element as the two-argument overload called with bHash false.
            return SaveToXml(pDoc, false);
        }

        /// <summary>
        /// Builds a new CalculationProperties element owned by pDoc but does not append it, so the
        /// caller must attach it. Every element name written here must match the name LoadFromXml
        /// reads, including the lower-case ones such as factor and rmsMethod.
        /// </summary>
        public virtual System.Xml.XmlElement SaveToXml(System.Xml.XmlDocument pDoc, bool bHash)
        {
            // create root Element 
            System.Xml.XmlElement elCalculationProperties = pDoc.CreateElement("CalculationProperties");

            // Enum settings are stored as their integer values, so renumbering an enum changes the
            // meaning of saved files.
            XmlHelper.AddElement(elCalculationProperties, "SensorType", (int)SensorType);
            // A null unit writes no element; LoadFromXml likewise only reads a unit into a wrapper
            // the instance already holds.
            if (SensorUnit != null)
            {
                var element = SensorUnit.SaveToXml(pDoc, "SensorUnit");
                elCalculationProperties.AppendChild(element);
            }

            XmlHelper.AddElement(elCalculationProperties, "SpectrumType", (int)SpectrumType);
            
            if (SpectrumUnit != null)
            {
                var element = SpectrumUnit.SaveToXml(pDoc, "SpectrumUnit");
                elCalculationProperties.AppendChild(element);
            }

            XmlHelper.AddElement(elCalculationProperties, "NumberOfLines", NumberOfLines);
            XmlHelper.AddElement(elCalculationProperties, "OverlapPercentage", OverlapPercentage);
            XmlHelper.AddElement(elCalculationProperties, "SkipCalculationCount", SkipCalculationCount);
            XmlHelper.AddElement(elCalculationProperties, "RemoveLinearTrend", RemoveLinearTrend);
            XmlHelper.AddElement(elCalculationProperties, "SuppressDC", SuppressDC);
            XmlHelper.AddElement(elCalculationProperties, "WindowType", (int)WindowType);
            XmlHelper.AddElement(elCalculationProperties, "SpectrumMethod", (int)SpectrumMethod);
            XmlHelper.AddElement(elCalculationProperties, "Normalized", Normalized);
            XmlHelper.AddElement(elCalculationProperties, "AveragingType", (int)AveragingType);
            XmlHelper.AddElement(elCalculationProperties, "NumberOfAverages", NumberOfAverages);
            XmlHelper.AddElement(elCalculationProperties, "factor", MultiplicationFactor);
            XmlHelper.AddElement(elCalculationProperties, "rmsMethod", (int)RMSMethod);
            XmlHelper.AddElement(elCalculationProperties, "evaluationAveragingType", (int)EvaluationAveragingType);
            XmlHelper.AddElement(elCalculationProperties, "expressionTimebase", ExpressionTimebase);
            XmlHelper.AddElement(elCalculationProperties, "averageSignals", AverageSignals);
            XmlHelper.AddElement(elCalculationProperties, "SpeedType", (int)SpeedType);
            XmlHelper.AddElement(elCalculationProperties, "SpeedSignalUnit", (int)SpeedSignalUnit);
            XmlHelper.AddElement(elCalculationProperties, "LengthSignalUnit", (int)LengthSignalUnit);
            XmlHelper.AddElement(elCalculationProperties, "UseAllBins", UseAllBins);
            // BandConfigType is written only when it differs from
            // GetInitialBandConfigurationType(). On load a missing element leaves
            // BandConfigurationType at the loading instance's current value, so the initial type
            // comes back only if that instance still holds it.
            if (BandConfigurationType != GetInitialBandConfigurationType())
                XmlHelper.AddElement(elCalculationProperties, "BandConfigType", (int)BandConfigurationType);

            // bandFunctions writes its own ChosenFunctions child, which bandFunctions.LoadFromXml
            // reads back.
            bandFunctions.SaveToXml(elCalculationProperties, "ChosenFunctions");
                        
            // Written only when true; LoadFromXml treats a missing element as false, so the flag
            // still round-trips.
            if (FrequencyUnitInCPM)
                XmlHelper.AddElement(elCalculationProperties, "FrequencyUnitInCPM", FrequencyUnitInCPM);
            XmlHelper.AddElement(elCalculationProperties, "SpeedAvgWindow", SpeedAvgWindow);
            // The order settings add their own children to this same element.
            OrderCalculationProperties.SaveToXml(elCalculationProperties);

            // NrBands is skipped when it equals 16, except on
            // InspectraSpectrumTeachCalculationProperties instances, which always write it.
            // CustomMaxFrequency is handled the same way against 32.
            if (NumberOfBands != 16 || this is InspectraSpectrumTeachCalculationProperties)
                XmlHelper.AddElement(elCalculationProperties, "NrBands", NumberOfBands);
            if (CustomMaxFrequency != 32 || this is InspectraSpectrumTeachCalculationProperties)
                XmlHelper.AddElement(elCalculationProperties, "CustomMaxFrequency", CustomMaxFrequency);
            if (UseAllTeachFrequencies)
                XmlHelper.AddElement(elCalculationProperties, "UseAllTeachFrequencies", UseAllTeachFrequencies);

            // Written by enum name only when it is not the enum's default; LoadFromXml falls back
            // to InspectraSpectrumWeighting.None when the element is absent.
            if (SpectrumWeighting != default(InspectraSpectrumWeighting))
                XmlHelper.AddElementEnum(elCalculationProperties, "SpectrumWeighting", SpectrumWeighting);

            return elCalculationProperties;
        }

        /// <summary>
        /// Expects profileNode to contain a CalculationProperties child, which is the element
        /// SaveToXml returns, and throws an Exception with message InvalidIoConfigFile if it does
        /// not. Reads that pass a third argument use that value when the element is missing.
        /// </summary>
        public virtual void LoadFromXml(System.Xml.XmlNode profileNode)
        {
            // get the "CalculationProperties" Node
            XmlNode elCalculationProperties = profileNode["CalculationProperties"];
            if (elCalculationProperties == null)
                throw new Exception("InvalidIoConfigFile");

            // Integer-to-enum casts are not range-checked, so an unknown stored number becomes an
            // undefined enum value.
            SensorType = (InspectraSensorType)XmlHelper.LoadElementInt(elCalculationProperties, "SensorType");
            if (SensorUnit != null)
                SensorUnit.LoadFromXml(elCalculationProperties, "SensorUnit");

            SpectrumType = (InspectraSpectrumType)XmlHelper.LoadElementInt(elCalculationProperties, "SpectrumType");
            if (SpectrumUnit != null)
                SpectrumUnit.LoadFromXml(elCalculationProperties, "SpectrumUnit");

            NumberOfLines = XmlHelper.LoadElementInt(elCalculationProperties, "NumberOfLines");
            OverlapPercentage = XmlHelper.LoadElementDouble(elCalculationProperties, "OverlapPercentage");
            SkipCalculationCount = XmlHelper.LoadElementInt(elCalculationProperties, "SkipCalculationCount", 0);
            RemoveLinearTrend = XmlHelper.LoadElementBool(elCalculationProperties, "RemoveLinearTrend");
            SuppressDC = XmlHelper.LoadElementBool(elCalculationProperties, "SuppressDC");
            WindowType = (InspectraWindow)XmlHelper.LoadElementInt(elCalculationProperties, "WindowType");
            SpectrumMethod = (InspectraSpectrumMethod)XmlHelper.LoadElementInt(elCalculationProperties, "SpectrumMethod");
            Normalized = XmlHelper.LoadElementBool(elCalculationProperties, "Normalized");
            AveragingType = (InspectraAveragingType)XmlHelper.LoadElementInt(elCalculationProperties, "AveragingType");
            NumberOfAverages = XmlHelper.LoadElementInt(elCalculationProperties, "NumberOfAverages");
            // From here on, a file that lacks an element gets the fixed fallback given in the
            // call, for example 1.0 for factor.
            MultiplicationFactor = XmlHelper.LoadElementDouble(elCalculationProperties, "factor", 1.0);
            RMSMethod = (InspectraRMSMethod)XmlHelper.LoadElementInt(elCalculationProperties, "rmsMethod", 0);
            EvaluationAveragingType = (InspectraEvaluationAveragingType)XmlHelper.LoadElementInt(elCalculationProperties, "evaluationAveragingType", 0);
            ExpressionTimebase = XmlHelper.LoadElementInt(elCalculationProperties, "expressionTimebase", 1000000);
            AverageSignals = XmlHelper.LoadElementBool(elCalculationProperties, "averageSignals", false);
            SpeedType = (InspectraSpeedType)XmlHelper.LoadElementInt(elCalculationProperties, "SpeedType", 0);
            SpeedSignalUnit = (InspectraUnit)XmlHelper.LoadElementInt(elCalculationProperties, "SpeedSignalUnit", 12);
            LengthSignalUnit = (InspectraUnit)XmlHelper.LoadElementInt(elCalculationProperties, "LengthSignalUnit", 48);
            // Assigns the bUseAllBins field directly, while SaveToXml writes the UseAllBins
            // property.
            bUseAllBins = XmlHelper.LoadElementBool(elCalculationProperties, "UseAllBins", false);
            BandConfigurationType = XmlHelper.LoadElementEnum<IncycleBandConfigurationType>(elCalculationProperties, "BandConfigType", BandConfigurationType);

            bandFunctions.LoadFromXml(elCalculationProperties, "ChosenFunctions");

            FrequencyUnitInCPM = XmlHelper.LoadElementBool(elCalculationProperties, "FrequencyUnitInCPM", false);
            SpeedAvgWindow = XmlHelper.LoadElementInt(elCalculationProperties, "SpeedAvgWindow", 0);
            // Must come after SpeedSignalUnit is loaded, because the order settings are read
            // knowing whether the speed unit is rpm.
            OrderCalculationProperties.LoadFromXml(elCalculationProperties, this.SpeedSignalUnit == InspectraUnit.rpm);
            // The fallbacks here are the current values, so when SaveToXml omitted NrBands or
            // CustomMaxFrequency, NumberOfBands and CustomMaxFrequency stay as they are.
            NumberOfBands = XmlHelper.LoadElementInt(elCalculationProperties, "NrBands", NumberOfBands);
            CustomMaxFrequency = XmlHelper.LoadElementDouble(elCalculationProperties, "CustomMaxFrequency", CustomMaxFrequency);
            UseAllTeachFrequencies = XmlHelper.LoadElementBool(elCalculationProperties, "UseAllTeachFrequencies", false);

            SpectrumWeighting = XmlHelper.LoadElementEnum<InspectraSpectrumWeighting>(elCalculationProperties, "SpectrumWeighting", InspectraSpectrumWeighting.None);
        }

        /// <summary>
        /// Creates an InspectraSpectrumCalculationPropertiesBase through the parameterless
        /// constructor and copies this instance's settings into it. A subclass that does not
        /// override Clone therefore gets a copy of the base type back.
        /// </summary>
        public override SpectrumCalculationProperties Clone()
        {
            var instance = new InspectraSpectrumCalculationPropertiesBase();
            CopyEverythingTo(instance);
            return instance;
        }
    }
}
