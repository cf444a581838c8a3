/*
 * Holds one preprocessing setting: a PreprocessConfiguration object (none, filter, envelope or
 * down-sample) plus identity and access flags, and moves it to and from XML. The static
 * CreateConfiguration overloads pick the configuration class for a SpecificPreprocessType and
 * reuse an existing object when its class already fits; the constructor and
 * ChangeSpecificPreprocessType both go through them. Name and Comment have no fields here and pass
 * through to the current configuration, so replacing the configuration replaces them too.
 * LoadFromXml first rebuilds the configuration and only then applies name, flags,
 * ConfigurationType and id, while SaveToXml writes the same elements, leaving the identity ones
 * out in hash mode.
 */
using cytaRio.Interfaces;
using cytaRio.Shared.Properties;
using qualeliaUtil;
using qualelia.Utility;
using System;
using System.Linq;
using System.Xml;

namespace cytaRio.Shared.Preprocessing
{
    /// <summary>
    /// Meets IProtectableElement through ProtectionType, Identifier and Unlocked; Identifier is the
    /// same internalId that is written to XML as InternalId.
    /// </summary>
    public class CPreprocessSettings : IProtectableElement
    {
        /// <summary>
        /// Set to a new Guid in the constructor, then kept or replaced by Clone, LoadFromXml and
        /// the Identifier setter.
        /// </summary>
        protected Guid internalId;
        /// <summary>
        /// Name, Comment, PreprocessType and SpecificPreprocessType read this without a null check,
        /// so a null here makes them throw.
        /// </summary>
        protected PreprocessConfiguration configuration;
        /// <summary>
        /// Written through the ConfigurationType property everywhere except Clone's read, so that
        /// assigning Simple can reduce a filter.
        /// </summary>
        protected PreprocessConfigurationType configurationType;
        protected bool bIsPublic;

        /// <summary>
        /// Starts with no preprocessing and Advanced, so nothing is simplified.
        /// </summary>
        public CPreprocessSettings() : this(new NoConfiguration(), PreprocessConfigurationType.Advanced) { }
        public CPreprocessSettings(PreprocessConfiguration configuration) : this(configuration, PreprocessConfigurationType.Advanced) { }
        /// <summary>
        /// CreateConfiguration with this single argument passes null as the existing configuration,
        /// so a fresh instance is always built.
        /// </summary>
        public CPreprocessSettings(SpecificPreprocessType specificPreprocessType) : this(CreateConfiguration(specificPreprocessType), PreprocessConfigurationType.Advanced) { }
        /// <summary>
        /// configuration is assigned before the ConfigurationType property runs, so passing Simple
        /// together with a filter reduces that filter at once; in the other order the setter would
        /// see the old configuration. Unlocked keeps its default of false.
        /// </summary>
        public CPreprocessSettings(PreprocessConfiguration configuration, PreprocessConfigurationType configurationType)
        {
            this.configuration = configuration;
            this.ConfigurationType = configurationType;
            bIsPublic = true;
            internalId = Guid.NewGuid();
            this.IsVersionCompatible = true;
            IsReadOnly = false;
        }

        /// <summary>
        /// Reuses the existing configuration when it already has the wanted class, so its settings
        /// survive the change. A filter is reused in place and only its selectivity is changed to
        /// match the new type.
        /// </summary>
        public static PreprocessConfiguration CreateConfiguration(SpecificPreprocessType specificPreprocessType, PreprocessConfiguration existingConfiguration)
        {
            PreprocessConfiguration result;
            // Only None, Envelope and DownSample are checked by name; every other
            // SpecificPreprocessType value falls through to the filter branch.
            if (specificPreprocessType == SpecificPreprocessType.None)
            {
                // The is test is false for null, so a null existing configuration always yields a
                // new instance.
                if (existingConfiguration is NoConfiguration)
                    result = existingConfiguration;
                else
                    result = new NoConfiguration();
            }
            else if (specificPreprocessType == SpecificPreprocessType.Envelope)
            {
                if (existingConfiguration is EnvelopeConfiguration)
                    result = existingConfiguration;
                else
                    result = new EnvelopeConfiguration();
            }
            else if (specificPreprocessType == SpecificPreprocessType.DownSample)
            {
                if (existingConfiguration is DownSampleConfiguration)
                    result = existingConfiguration;
                else
                    result = new DownSampleConfiguration();
            }
            else
            {
                // as gives null both for a null argument and for a configuration of another class,
                // and both build a new filter.
                FilterConfiguration existingFilter = existingConfiguration as FilterConfiguration;
                if (existingFilter != null)
                {
                    result = existingFilter;
                    // The reused filter keeps its order, window, approximation, frequencies and
                    // gains; for example, a filter switched to another filter variant stays the
                    // same object and only gets the selectivity that GetSelectivity maps from the
                    // new type.
                    FilterSelectivity selectivity = FilterConfiguration.GetSelectivity(specificPreprocessType);
                    existingFilter.Selectivity = selectivity;
                }
                else
                    result = new FilterConfiguration(specificPreprocessType);
            }
            // The result may be the very object passed in, so the caller and any other holder of
            // that object share later changes.
            return result;
        }

        public static PreprocessConfiguration CreateConfiguration(SpecificPreprocessType specificPreprocessType)
        {
            return CreateConfiguration(specificPreprocessType, null);
        }

        /// <summary>
        /// Name and comment are set after the choice is made, so a new instance gets the caller's
        /// values and does not keep its default name.
        /// </summary>
        public static PreprocessConfiguration CreateConfiguration(SpecificPreprocessType specificPreprocessType, PreprocessConfiguration existingConfiguration, string name, string comment)
        {
            // When the existing configuration is reused, its own name and comment are overwritten
            // here too.
            PreprocessConfiguration result = CreateConfiguration(specificPreprocessType, existingConfiguration);
            result.Name = name;
            result.Comment = comment;
            return result;
        }

        public static PreprocessConfiguration CreateConfiguration(SpecificPreprocessType specificPreprocessType, string name, string comment)
        {
            // Passing null always builds a new instance, so the given name and comment replace its
            // default ones.
            PreprocessConfiguration result = CreateConfiguration(specificPreprocessType, null);
            result.Name = name;
            result.Comment = comment;
            return result;
        }

        /// <summary>
        /// Saved as IsPublic except in hash mode and copied by Clone.
        /// </summary>
        public bool IsPublic
        {
            get { return bIsPublic; }
            set { bIsPublic = value; }
        }

        public bool IsReadOnly { get; set; }

        public bool IsVersionCompatible { get; set; }

        /// <summary>
        /// Read from the current configuration rather than stored, so it changes whenever the
        /// configuration is replaced.
        /// </summary>
        public PreprocessType PreprocessType
        {
            get { return configuration.PreprocessType; }
        }

        /// <summary>
        /// ChangeSpecificPreprocessType compares against this value to decide whether to do
        /// anything.
        /// </summary>
        public SpecificPreprocessType SpecificPreprocessType
        {
            get { return configuration.SpecificPreprocessType; }
        }

        /// <summary>
        /// Simplify runs on every assignment of Simple, including when the type is already Simple,
        /// and also from the constructor, LoadFromXml and Clone.
        /// </summary>
        public PreprocessConfigurationType ConfigurationType
        {
            get { return configurationType; }
            set
            {
                configurationType = value;
                // Switching to Simple reduces an existing filter configuration. Setting the type
                // back to Advanced does not restore the values it removed.
                if (configurationType == PreprocessConfigurationType.Simple &&
                    this.FilterConfiguration != null)
                    this.FilterConfiguration.Simplify();
            }
        }

        /// <summary>
        /// Stored on the configuration, so after a Configuration or ChangeSpecificPreprocessType
        /// replacement it shows the new object's name.
        /// </summary>
        public string Name
        {
            get { return configuration.Name; }
            set { configuration.Name = value; }
        }

        public string Comment
        {
            get { return configuration.Comment; }
            set { configuration.Comment = value; }
        }

        /// <summary>
        /// The setter assigns directly: it keeps no name or comment, does not go through
        /// CreateConfiguration and does not simplify a filter even when ConfigurationType is
        /// Simple.
        /// </summary>
        public PreprocessConfiguration Configuration
        {
            get { return configuration; }
            set { configuration = value; }
        }

        /// <summary>
        /// Null unless the current configuration is a filter; the same holds for the envelope and
        /// down-sample views below.
        /// </summary>
        public FilterConfiguration FilterConfiguration
        {
            get { return configuration as FilterConfiguration; }
        }

        public EnvelopeConfiguration EnvelopeConfiguration
        {
            get { return configuration as EnvelopeConfiguration; }
        }

        public DownSampleConfiguration DownSampleConfiguration
        {
            get { return configuration as DownSampleConfiguration; }
        }

        /// <summary>
        /// Example: a filter moved to another filter variant keeps its object with a new
        /// selectivity, while a filter moved to Envelope gets a fresh EnvelopeConfiguration
        /// carrying the old name and comment.
        /// </summary>
        public void ChangeSpecificPreprocessType(SpecificPreprocessType specificPreprocessType)
        {
            // Skipping an unchanged type keeps the filter's current selectivity and all its
            // settings.
            if (this.SpecificPreprocessType == specificPreprocessType)
                return;
            // Name and comment are read before replacement because a new configuration would
            // otherwise start with its default name.
            string name = this.configuration.Name;
            string comment = this.configuration.Comment;
            this.configuration = CreateConfiguration(specificPreprocessType, this.configuration, name, comment);
        }

        #region Implementation of IProtectableElement

        /// <summary>
        /// Always the preprocessor kind, whatever configuration is held.
        /// </summary>
        public ProtectionElementType ProtectionType { get { return ProtectionElementType._Preprocessor; } }
        public Guid Identifier
        {
            get { return internalId; }
            set { internalId = value; }
        }
        /// <summary>
        /// Not written to XML and not copied by Clone, so it is false after a load into a new
        /// instance or after cloning.
        /// </summary>
        public bool Unlocked { get; set; }
        #endregion

        /// <summary>
        /// Writes the full element, identity fields included.
        /// </summary>
        public XmlElement SaveToXml(XmlDocument doc)
        {
            return SaveToXml(doc, false);
        }

        /// <summary>
        /// With bHash set, the identity fields (name, public flag, id, read-only) are left out, so
        /// two settings with equal processing parameters give the same element.
        /// </summary>
        public virtual XmlElement SaveToXml(XmlDocument doc, bool bHash)
        {
            // Every value is a child element of Preprocessor; enums are written as their int
            // values so LoadFromXml can cast them back.
            XmlElement elementPreprocessSettings = doc.CreateElement("Preprocessor");
            if (!bHash)
            {
                XmlHelper.AddElement(elementPreprocessSettings, "Name", configuration.Name);
                XmlHelper.AddElement(elementPreprocessSettings, "IsPublic", bIsPublic);
                XmlHelper.AddElement(elementPreprocessSettings, "InternalId", internalId.ToString());
                XmlHelper.AddElement(elementPreprocessSettings, "IsReadOnly", IsReadOnly);
            }
            XmlHelper.AddElement(elementPreprocessSettings, "Comment", configuration.Comment);
            // Only the general PreprocessType is written. For filters the specific variant comes
            // back through the Selectivity element.
            XmlHelper.AddElement(elementPreprocessSettings, "PreprocessType", (int)configuration.PreprocessType);
            // Written in hash mode too, so settings that differ only in Simple or Advanced give
            // different elements.
            XmlHelper.AddElement(elementPreprocessSettings, "ConfigurationType", (int)configurationType);
            // At most one of the three type blocks below matches; a NoConfiguration writes only
            // the common elements.
            FilterConfiguration filterConfig = configuration as FilterConfiguration;
            if (filterConfig != null)
            {
                XmlHelper.AddElement(elementPreprocessSettings, "Order", filterConfig.Order);
                XmlHelper.AddElement(elementPreprocessSettings, "Approximation", (int)filterConfig.Approximation);
                XmlHelper.AddElement(elementPreprocessSettings, "Implementation", (int)filterConfig.Implementation);
                XmlHelper.AddElement(elementPreprocessSettings, "Selectivity", (int)filterConfig.Selectivity);
                XmlHelper.AddElement(elementPreprocessSettings, "Window", (int)filterConfig.Window);
                XmlHelper.AddElement(elementPreprocessSettings, "Pass1Freq", filterConfig.Pass1.Freq);
                XmlHelper.AddElement(elementPreprocessSettings, "Pass1Gain", filterConfig.Pass1.Gain);
                XmlHelper.AddElement(elementPreprocessSettings, "Pass2Freq", filterConfig.Pass2.Freq);
                XmlHelper.AddElement(elementPreprocessSettings, "Pass2Gain", filterConfig.Pass2.Gain);
                XmlHelper.AddElement(elementPreprocessSettings, "Stop1Freq", filterConfig.Stop1.Freq);
                XmlHelper.AddElement(elementPreprocessSettings, "Stop1Gain", filterConfig.Stop1.Gain);
                XmlHelper.AddElement(elementPreprocessSettings, "Stop2Freq", filterConfig.Stop2.Freq);
                XmlHelper.AddElement(elementPreprocessSettings, "Stop2Gain", filterConfig.Stop2.Gain);
            }
            EnvelopeConfiguration envelopeConfig = configuration as EnvelopeConfiguration;
            if (envelopeConfig != null)
            {
                XmlHelper.AddElement(elementPreprocessSettings, "BandLowFreq", envelopeConfig.HilbertLowFreq);
                XmlHelper.AddElement(elementPreprocessSettings, "BandHighFreq", envelopeConfig.HilbertUppFreq);
                XmlHelper.AddElement(elementPreprocessSettings, "FinalCutFreq", envelopeConfig.FinalCutFreq);
            }
            DownSampleConfiguration dsConfig = configuration as DownSampleConfiguration;
            if (dsConfig != null)
            {
                XmlHelper.AddElement(elementPreprocessSettings, "TargetSamplingFrequency", dsConfig.TargetSamplingFrequency);
            }

            return elementPreprocessSettings;
        }

        public virtual void LoadFromXml(XmlNode node)
        {
            LoadFromXml(node, false, false);
        }

        public virtual void LoadFromXml(XmlNode node, bool bCreateNewInternalId, bool bCheckVersionCompatibility)
        {
            // The one-argument overload passes false, so IsVersionCompatible then keeps whatever
            // value it had before.
            if (bCheckVersionCompatibility)
            {
                // A stored compatibility number higher than this code supports marks the settings
                // as incompatible, but they are still loaded.
                if (XmlHelper.LoadAttributeInt(node, "PdaVersionCompat", 0) > GetPDAVersionCompatibilityNumber(true))
                    this.IsVersionCompatible = false;
            }

            PreprocessType loadedPreprocessType;
            // An element "Preprocessing" with value 0 forces None. If it is missing,
            // PreprocessType is read, and when that is also absent the default 2 is used.
            if (XmlHelper.LoadElementInt(node, "Preprocessing", -1) == 0)
                loadedPreprocessType = PreprocessType.None;
            else
                loadedPreprocessType = (PreprocessType)XmlHelper.LoadElementInt(node, "PreprocessType", 2);

            // Any value other than Filter, Envelope or DownSample, including None and unknown
            // ints, ends in a NoConfiguration.
            if (loadedPreprocessType == PreprocessType.Filter)
            {
                // A new object is always built, so the previous configuration is dropped even when
                // it is already a filter; missing elements fall back to the class defaults.
                FilterConfiguration filterConfiguration = new FilterConfiguration();
                filterConfiguration.Order = XmlHelper.LoadElementInt(node, "Order", FilterConfiguration.DefaultOrder);
                filterConfiguration.Approximation = (FilterApproximation)XmlHelper.LoadElementInt(node, "Approximation", (int)FilterConfiguration.DefaultApproximation);
                filterConfiguration.Implementation = (FilterImplementation)XmlHelper.LoadElementInt(node, "Implementation", (int)FilterConfiguration.DefaultImplementation);
                filterConfiguration.Selectivity = (FilterSelectivity)XmlHelper.LoadElementInt(node, "Selectivity", (int)FilterConfiguration.DefaultSelectivity);
                filterConfiguration.Window = (FilterWindow)XmlHelper.LoadElementInt(node, "Window", (int)FilterConfiguration.DefaultFilterWindow);
                // The frequency and gain fallbacks are fixed literals, 100.0 and 1.0, rather than
                // class constants.
                filterConfiguration.Pass1Freq = XmlHelper.LoadElementDouble(node, "Pass1Freq", 100.0);
                filterConfiguration.Pass1Gain = XmlHelper.LoadElementDouble(node, "Pass1Gain", 1.0);
                filterConfiguration.Pass2Freq = XmlHelper.LoadElementDouble(node, "Pass2Freq", 100.0);
                filterConfiguration.Pass2Gain = XmlHelper.LoadElementDouble(node, "Pass2Gain", 1.0);
                filterConfiguration.Stop1Freq = XmlHelper.LoadElementDouble(node, "Stop1Freq", 100.0);
                filterConfiguration.Stop1Gain = XmlHelper.LoadElementDouble(node, "Stop1Gain", 1.0);
                filterConfiguration.Stop2Freq = XmlHelper.LoadElementDouble(node, "Stop2Freq", 100.0);
                filterConfiguration.Stop2Gain = XmlHelper.LoadElementDouble(node, "Stop2Gain", 1.0);
                configuration = filterConfiguration;
            }
            else if (loadedPreprocessType == PreprocessType.Envelope)
            {
                EnvelopeConfiguration envelopeConfiguration = new EnvelopeConfiguration();
                envelopeConfiguration.HilbertLowFreq = XmlHelper.LoadElementDouble(node, "BandLowFreq", EnvelopeConfiguration.DefaultHilbertLowFreq);
                envelopeConfiguration.HilbertUppFreq = XmlHelper.LoadElementDouble(node, "BandHighFreq", EnvelopeConfiguration.DefaultHilbertUppFreq);
                envelopeConfiguration.FinalCutFreq = XmlHelper.LoadElementDouble(node, "FinalCutFreq", EnvelopeConfiguration.DefaultFinalCutFreq);
                configuration = envelopeConfiguration;
            }
            else if (loadedPreprocessType == PreprocessType.DownSample)
            {
                DownSampleConfiguration dsConfig = new DownSampleConfiguration();
                dsConfig.TargetSamplingFrequency = XmlHelper.LoadElementDouble(node, "TargetSamplingFrequency", DownSampleConfiguration.DefaultTargetSamplingFrequency);
                configuration = dsConfig;
            }
            else
                configuration = new NoConfiguration();

            // These setters go through the configuration, so they must run after it has been
            // replaced above, or the values would go to the discarded one.
            Name = XmlHelper.LoadElementString(node, "Name", string.Empty);
            // A missing IsPublic loads as true, whatever the current value.
            IsPublic = XmlHelper.LoadElementBool(node, "IsPublic", true);
            Comment = XmlHelper.LoadElementString(node, "Comment", string.Empty);
            // A missing IsReadOnly keeps the current value, unlike IsPublic.
            IsReadOnly = XmlHelper.LoadElementBool(node, "IsReadOnly", IsReadOnly);
            // A missing ConfigurationType loads as Simple, which reduces a loaded filter through
            // the ConfigurationType setter.
            ConfigurationType = (PreprocessConfigurationType)XmlHelper.LoadElementInt(node, "ConfigurationType", (int)PreprocessConfigurationType.Simple);
            // Read after the other fields; with bCreateNewInternalId the stored id is ignored even
            // when it is valid.
            string strId = XmlHelper.LoadElementString(node, "InternalId", String.Empty);
            // A missing or unparsable id also gets a new Guid, so every loaded setting ends up
            // with a valid identifier.
            if (bCreateNewInternalId || !Guid.TryParse(strId, out internalId))
                internalId = Guid.NewGuid();
        }

        /// <summary>
        /// None shows the enum's display text rather than the configuration's name; any other type
        /// shows Name, which is empty after loading an element without one.
        /// </summary>
        public override string ToString()
        {
            if (SpecificPreprocessType == SpecificPreprocessType.None) return
                    EnumUtilityShared.GetStringByEnum(SpecificPreprocessType.None);
            return Name;
        }

        /// <summary>
        /// The configuration is cloned deeply through its Clone. IsReadOnly and Unlocked are not
        /// copied, and they start as false.
        /// </summary>
        public virtual CPreprocessSettings Clone(bool bCreateNewId)
        {
            // Passing configurationType into the constructor runs the setter, so a Simple filter
            // is simplified once more on the cloned copy.
            CPreprocessSettings newPreprocessSettings = new CPreprocessSettings(this.configuration.Clone(), this.configurationType);
            newPreprocessSettings.IsPublic = this.bIsPublic;
            // With bCreateNewId the new Guid made by the constructor stays.
            if (!bCreateNewId)
                newPreprocessSettings.internalId = this.internalId;
            return newPreprocessSettings;
        }

        /// <summary>
        /// Encoded as version 8.7.0.
        /// </summary>
        internal virtual int GetPDAVersionCompatibilityNumber(bool bLoading)
        {
            // LoadFromXml compares the stored PdaVersionCompat attribute against this value; this
            // version returns the same number whatever bLoading is.
            return VersionCompatibility.CreateNumber(8, 7, 0);
        }
    }
}
