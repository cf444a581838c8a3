/*
 * Pairs one analysis property, an InspectraConfigProperty value, with an Enabled flag saying
 * whether it is shown. The display name and category are looked up on each read, from the
 * calculation property grid when it supports the property and from fixed resources otherwise. The
 * pair can be written to and read back from an XML Element node, and Clone copies both values.
 */
using qualelia.View.Utility;
using cytaRio.Shared.Inspectra;
using System.Xml;
using cytaRio.QuadaRo.Inspectra.PropertyGrid;

namespace qualelia.View.FFT
{
    /// <summary>
    /// One analysis setting that can be shown or hidden, with its display name and category.
    /// </summary>
    public class ConfigDisplayElement
    {
        public ConfigDisplayElement(InspectraConfigProperty configDisplay)
        {
            ConfigDisplayType = configDisplay;
            // A new element starts hidden until the caller or LoadFromXml enables it.
            Enabled = false;
        }

        public bool Enabled { get; set; }
        /// <summary>
        /// The private setter means only the constructor and LoadFromXml can change which property
        /// this element stands for.
        /// </summary>
        public InspectraConfigProperty ConfigDisplayType { get; private set; }

        public string DisplayName
        {
            get
            {
                // Properties the calculation property grid supports take its name; four others use
                // fixed resources; any other gives an empty string.
                if (PropertyGridCalculationSettings.IsPropertySupported(ConfigDisplayType))
                    return PropertyGridCalculationSettings.GetDisplayNameOfProperty(ConfigDisplayType, false);
                else if(ConfigDisplayType == InspectraConfigProperty.PreprocessingProfile)
                    return Properties.Resources.PreprocessingProfile;
                else if (ConfigDisplayType == InspectraConfigProperty.FrequencyResolution)
                    return Properties.Resources.FrequencyResolution;
                else if (ConfigDisplayType == InspectraConfigProperty.MaxFrequencyAxis)
                    return Properties.Resources.MaxFrequency;
                else if (ConfigDisplayType == InspectraConfigProperty.AcquisitionRateIntervalFactor)
                    return Properties.Resources.VisualUpdateRate;
                else
                    return string.Empty;
            }
        }

        public string Category
        {
            get
            {
                // The four properties not in the calculation grid all fall in the Other category.
                if (PropertyGridCalculationSettings.IsPropertySupported(ConfigDisplayType))
                    return PropertyGridCalculationSettings.GetCategoryOfProperty(ConfigDisplayType, false);
                else if (ConfigDisplayType == InspectraConfigProperty.PreprocessingProfile)
                    return Properties.Resources.Other;
                else if (ConfigDisplayType == InspectraConfigProperty.FrequencyResolution)
                    return Properties.Resources.Other;
                else if (ConfigDisplayType == InspectraConfigProperty.MaxFrequencyAxis)
                    return Properties.Resources.Other;
                else if (ConfigDisplayType == InspectraConfigProperty.AcquisitionRateIntervalFactor)
                    return Properties.Resources.Other;
                else
                    return string.Empty;
            }
        }

        public void LoadFromXml(XmlNode node)
        {
            // A missing enabled element loads as false, matching the constructor's default.
            Enabled = XmlHelper.LoadElementBool(node, "enabled", false);
            // A missing type element loads as Unknown.
            ConfigDisplayType = (InspectraConfigProperty)XmlHelper.LoadElementInt(node, "type", (int)InspectraConfigProperty.Unknown);
        }

        /// <summary>
        /// Writes an Element node with enabled and type children, the layout LoadFromXml reads back
        /// when handed that node.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("Element");
            XmlHelper.AddElement(xmlOut, "enabled", Enabled);
            // The property is saved as its integer value, so changing the enum's numbering would
            // make saved files load as different properties.
            XmlHelper.AddElement(xmlOut, "type", (int)ConfigDisplayType);
            xmlOut.WriteEndElement();
        }

        public ConfigDisplayElement Clone()
        {
            // Both fields are value types, so the copy can be edited without affecting this
            // element.
            ConfigDisplayElement newElement = new ConfigDisplayElement(ConfigDisplayType);
            newElement.Enabled = Enabled;
            return newElement;
        }
    }
}
