/*
 * Wraps a preprocessing step that is stored by name in a PreprocessManager, so that a property
 * grid can show, validate and persist it and estimate its delay. Each frequency property looks the
 * step up by name on every read and returns NaN when the step, or the matching configuration type,
 * is missing. Validate checks the step against the input timebase, GetTotalDelayInSamples
 * estimates the delay, and the XML methods store only the name. The class supplies its own type
 * descriptor so the grid lists only the properties of the current step type, while the converter
 * and the drop-down editor control how the grid shows and edits the step.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml;
using cytaRio.Shared.Preprocessing;
using qualelia.Utility;
using qualelia.Logging;
using cytaRio.Shared.Properties;

namespace cytaRio.Shared.Preprocessing
{
    public class InspectraPreprocessingUITypeEditor : UITypeEditor
    {
        // This must be set at runtime
        public static IInspectraPreprocessingEditor Editor;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return Editor == null ? value : Editor.EditValue(context, provider, value);
        }
    }

    public class FilledInspectraPreprocessing : ICustomTypeDescriptor
    {
        /// <summary>
        /// Set by the constructors and carried over by Clone.
        /// </summary>
        public bool IsPublic;
        private readonly PreprocessManager preprocessManager;
        /// <summary>
        /// Either a private one-element array or an array shared with the caller. Name reads and
        /// writes the slot at namesIndex, so in the shared form a name change also appears in the
        /// caller's array.
        /// </summary>
        private readonly string[] names;
        private readonly int namesIndex;

        public FilledInspectraPreprocessing(PreprocessManager preprocessManager, string name, bool bPublic)
        {
            IsPublic = bPublic;
            this.preprocessManager = preprocessManager;
            names = new string[1]; //guaranteed to be at least as big as index of the valid element
            namesIndex = 0;
            names[0] = name;
        }

        public FilledInspectraPreprocessing(PreprocessManager preprocessManager, string[] names, int namesIndex, bool bPublic)
        {
            IsPublic = bPublic;
            this.preprocessManager = preprocessManager;
            // The array is stored, not copied, so the caller and this instance share the name
            // slot. namesIndex must lie within the array, or Name throws.
            this.names = names;
            this.namesIndex = namesIndex;
        }

        public string Name
        {
            get => names[namesIndex];
            set => names[namesIndex] = value;
        }

        /// <summary>
        /// A null or empty name means no step and is reported as None without asking the manager.
        /// </summary>
        public PreprocessType PreprocessType =>
            string.IsNullOrEmpty(Name) ? PreprocessType.None : preprocessManager.GetPreprocessType(Name);

        public SpecificPreprocessType SpecificPreprocessType =>
            string.IsNullOrEmpty(Name) ?
                SpecificPreprocessType.None :
                preprocessManager.GetSpecificPreprocessType(Name);

        [LocalizedProperty("HilbertLowFreq")]
        public double HilbertLowFreq
        {
            get
            {
                // Looked up fresh on each read, so the grid shows the manager's current settings.
                // A name the manager does not know gives NaN.
                var preprocessSettings = preprocessManager.GetPreprocessor(Name);
                if (preprocessSettings == null)
                    return double.NaN;

                var env = preprocessSettings.Configuration as EnvelopeConfiguration;
                // Also NaN when the step exists but is not an envelope.
                return env?.HilbertLowFreq ?? double.NaN;
            }
        }

        [LocalizedProperty("HilbertUppFreq")]
        public double HilbertUppFreq
        {
            get
            {
                var preprocessSettings = preprocessManager.GetPreprocessor(Name);
                if (preprocessSettings == null)
                    return double.NaN;

                var env = preprocessSettings.Configuration as EnvelopeConfiguration;
                return env?.HilbertUppFreq ?? double.NaN;
            }
        }

        [LocalizedProperty("FinalCutFreq")]
        public double FinalCutFreq
        {
            get
            {
                var preprocessSettings = preprocessManager.GetPreprocessor(Name);
                if (preprocessSettings == null)
                    return double.NaN;

                var env = preprocessSettings.Configuration as EnvelopeConfiguration;
                return env?.FinalCutFreq ?? double.NaN;
            }
        }

        [LocalizedProperty("CutFreq")]
        public double CutFreq
        {
            get
            {
                var preprocessSettings = preprocessManager.GetPreprocessor(Name);
                if (preprocessSettings == null)
                    return double.NaN;

                var filter = preprocessSettings.Configuration as FilterConfiguration;
                // Reads the first pass-band frequency. LowerFreq below returns this same value for
                // band filters.
                return filter?.Pass1.Freq ?? double.NaN;
            }
        }

        [LocalizedProperty("LowerFreq")]
        public double LowerFreq => CutFreq;

        [LocalizedProperty("UpperFreq")]
        public double UpperFreq
        {
            get
            {
                var preprocessSettings = preprocessManager.GetPreprocessor(Name);
                if (preprocessSettings == null)
                    return double.NaN;

                var filter = preprocessSettings.Configuration as FilterConfiguration;
                // Reads the second pass-band frequency, which is the upper edge of a band filter.
                return filter?.Pass2.Freq ?? double.NaN;
            }
        }

        public double TargetSamplingFrequency
        {
            get
            {
                var preprocessSettings = preprocessManager.GetPreprocessor(Name);
                if (preprocessSettings == null)
                    return double.NaN;

                var downsample = preprocessSettings.Configuration as DownSampleConfiguration;
                return downsample?.TargetSamplingFrequency ?? double.NaN;
            }
        }

        [LocalizedProperty("TargetSamplingFrequencyString")]
        public string TargetSamplingFrequencyString => $"{TargetSamplingFrequency} Hz";

        public int TargetTimebase
        {
            get
            {
                var freq = TargetSamplingFrequency;
                // -1 marks a step with no target rate. Otherwise this is the same 1e7 / frequency
                // period as DownSampleConfiguration.TargetTimebase; for example, 1000 Hz gives
                // 10000.
                return double.IsNaN(freq) ? -1 : (int)(1e7 / freq);
            }
        }

        public int GetDownSamplingFactor(int inputTimebase)
        {
            // Example: a target of 1000 Hz gives 10000, and an input timebase of 500 gives 10000 /
            // 500 = 20. A step without a target rate gives a factor of 1. Math.Round rounds halves
            // to even, so a ratio of 2.5 gives 2.
            var outTimebase = TargetTimebase;
            if (outTimebase <= 0)
                return 1;

            return (int)Math.Round(outTimebase / (double)inputTimebase);
        }

        public bool Validate(ISimpleValidationReporter vr, int timebase, int index)
        {
            // Messages number steps from 1, so index 0 is reported as step 1.
            if (string.IsNullOrEmpty(Name))
            {
                vr.AddErrorMessage(string.Format(Resources.PreprocessorNotConfigured, (index + 1).ToString()));
                return false;
            }

            CPreprocessSettings settings = preprocessManager.GetPreprocessor(Name);
            if (settings == null)
            {
                vr.AddErrorMessage(string.Format(Resources.PreprocessorDoesNotExist, Name));
                return false;
            }

            // This prefix is used for the envelope and down-sampling messages. The filter messages
            // are added without it.
            string preprocessor = Resources.PreprocessorStep + " " + (index + 1).ToString() + ": ";
            FilterConfiguration filterSettings = settings.FilterConfiguration;
            EnvelopeConfiguration envSettings = settings.EnvelopeConfiguration;
            DownSampleConfiguration downsampleSettings = settings.DownSampleConfiguration;

            // Only one configuration is checked. A filter takes precedence over an envelope, which
            // takes precedence over down-sampling, and each branch returns; a step with none of
            // them passes.
            if (filterSettings != null)
            {
                bool success = true;
                // This is half the input sampling rate. Example: timebase 500 gives 1e7 / 500 / 2
                // = 10000 as the highest allowed edge.
                double maxFreq = (1e7 / timebase) / 2;
                // The edges must be ascending and lie below maxFreq, and only the first violation
                // is reported: low-pass needs Pass1 < Stop1 ≤ max, high-pass Stop1 ≤ Pass1 ≤ max,
                // band-pass Stop1 < Pass1 < Pass2 < Stop2 ≤ max, and band-stop Pass1 < Stop1 <
                // Stop2 < Pass2 ≤ max. Any other selectivity skips these checks.
                if (filterSettings.Selectivity == FilterSelectivity.LowPass)
                {
                    if (filterSettings.Pass1Freq >= filterSettings.Stop1Freq)
                    {
                        vr.AddErrorMessage(Resources.FilterFrequenciesNotAscendingOrderInspectra);
                        success = false;
                    }
                    else if (filterSettings.Stop1Freq > maxFreq)
                    {
                        vr.AddErrorMessage(Resources.FilterFrequencyTooHighInspectra);
                        success = false;
                    }

                }
                else if (filterSettings.Selectivity == FilterSelectivity.HighPass)
                {
                    if (filterSettings.Stop1Freq > filterSettings.Pass1Freq)
                    {
                        vr.AddErrorMessage(Resources.FilterFrequenciesNotAscendingOrderInspectra);
                        success = false;
                    }
                    else if (filterSettings.Pass1Freq > maxFreq)
                    {
                        vr.AddErrorMessage(Resources.FilterFrequencyTooHighInspectra);
                        success = false;
                    }
                }
                else if (filterSettings.Selectivity == FilterSelectivity.BandPass)
                {
                    if (filterSettings.Stop1Freq >= filterSettings.Pass1Freq)
                    {
                        vr.AddErrorMessage(Resources.FilterFrequenciesNotAscendingOrderInspectra);
                        success = false;
                    }
                    else if (filterSettings.Pass1Freq >= filterSettings.Pass2Freq)
                    {
                        vr.AddErrorMessage(Resources.FilterFrequenciesNotAscendingOrderInspectra);
                        success = false;
                    }
                    else if (filterSettings.Pass2Freq >= filterSettings.Stop2Freq)
                    {
                        vr.AddErrorMessage(Resources.FilterFrequenciesNotAscendingOrderInspectra);
                        success = false;
                    }
                    else if (filterSettings.Stop2Freq > maxFreq)
                    {
                        vr.AddErrorMessage(Resources.FilterFrequencyTooHighInspectra);
                        success = false;
                    }
                }
                else if (filterSettings.Selectivity == FilterSelectivity.BandStop)
                {
                    if (filterSettings.Pass1Freq >= filterSettings.Stop1Freq)
                    {
                        vr.AddErrorMessage(Resources.FilterFrequenciesNotAscendingOrderInspectra);
                        success = false;
                    }
                    else if (filterSettings.Stop1Freq >= filterSettings.Stop2Freq)
                    {
                        vr.AddErrorMessage(Resources.FilterFrequenciesNotAscendingOrderInspectra);
                        success = false;
                    }
                    else if (filterSettings.Stop2Freq >= filterSettings.Pass2Freq)
                    {
                        vr.AddErrorMessage(Resources.FilterFrequenciesNotAscendingOrderInspectra);
                        success = false;
                    }
                    else if (filterSettings.Pass2Freq > maxFreq)
                    {
                        vr.AddErrorMessage(Resources.FilterFrequencyTooHighInspectra);
                        success = false;
                    }
                }

                
                // Only a filter whose edges passed is built. Building it for this timebase catches
                // settings that are correctly ordered but cannot be realised. An invalid order and
                // any exception both end in the single FilterCantBeRealized message.
                if (success)
                {
                    try
                    {
                        var filter = new Filter(filterSettings);
                        filter.Initialize(timebase);
                        if (!filter.ValidOrder)
                            success = false;
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged at debug level and handled the same way as an
                        // invalid order.
                        garroVik.DebugFormat("Exception when initializing filter", ex);
                        success = false;
                    }

                    if (!success)
                        vr.AddErrorMessage(Resources.FilterCantBeRealizedInspectra);
                }

                return success;
            }

            if (envSettings != null)
            {
                bool success = true;

                // This holds the full input rate, 1e7 / timebase, and the Hilbert limits below are
                // fractions of it.
                double nyquist = 1e7 / timebase;
                double hilbFraction = EnvelopeConfiguration.MinimumHilbertFraction;
                double maxHilbertPercentage = (0.5 - hilbFraction);
                double minHilbertFreq = nyquist * hilbFraction;
                // Example: timebase 500 gives 20000, so the Hilbert band must lie within 500 to
                // 9500 and be at least 500 wide, and the defaults 500, 3000 and 1000 pass. With
                // timebase 100 the floor rises to 2500, and the default lower edge of 500 fails.
                double maxHilbertFreq = nyquist * maxHilbertPercentage;
                double minHilbertRange = nyquist * hilbFraction;
                double range = envSettings.HilbertUppFreq - envSettings.HilbertLowFreq;

                // Unlike the filter checks, these three are independent, so one call can add
                // several envelope messages.
                if (envSettings.HilbertLowFreq < minHilbertFreq || envSettings.HilbertUppFreq > maxHilbertFreq)
                {
                    success = false;
                    vr.AddErrorMessage(preprocessor + string.Format(Resources.EnvelopingError1, Math.Round(minHilbertFreq, 3), Math.Round(maxHilbertFreq, 3)));
                }

                if (range < minHilbertRange)
                {
                    success = false;
                    vr.AddErrorMessage(preprocessor + string.Format(Resources.EnvelopingError2, Math.Round(minHilbertRange, 3)));
                }

                // The final cut frequency shares the upper Hilbert bound, and zero passes this
                // check.
                if (envSettings.FinalCutFreq > maxHilbertFreq)
                {
                    success = false;
                    vr.AddErrorMessage(preprocessor + string.Format(Resources.EnvelopingError3, Math.Round(maxHilbertFreq, 3)));
                }

                return success;
            }

            if (downsampleSettings != null)
            {
                // Starts as false, so only the branch with an integer, allowed factor reports
                // success.
                bool success = false;

                double nyquist = 1e7 / timebase;
                double outputSamplingFrequency = downsampleSettings.TargetSamplingFrequency;
                // The ratio of the two rates is rounded to 5 decimals before the integer test.
                // With timebase 500 (20000): a target of 1000 gives 20 and passes; 3000 gives
                // 6.66667 and fails as non-integer; 400 gives 50, an integer above the maximum of
                // 40.
                double factor = Math.Round(nyquist / outputSamplingFrequency, 5);
                if (factor - (int)factor != 0.0)
                {
                    vr.AddErrorMessage(preprocessor + string.Format(Resources.SubSamplingError1, Math.Round(outputSamplingFrequency, 3), Math.Round(nyquist, 3), Math.Round(factor, 5)));
                }
                else if (!DownSampleConfiguration.IsAllowedDownSamplingFactor((int)factor))
                {
                    vr.AddErrorMessage(preprocessor + string.Format(Resources.SubSamplingError2, (int)factor, DownSampleConfiguration.DownSamplingFactorMin, DownSampleConfiguration.DownSamplingFactorMax));
                }
                else
                {
                    success = true;
                }

                return success;
            }

            // empty filter
            return true;
        }

        public XmlElement SaveToXml(XmlDocument doc, XmlNode node, int index)
        {
            // Example: index 0 gives Preprocessing, and index 2 gives Preprocessing2.
            string preprocessName = index == 0 ? "Preprocessing" : "Preprocessing" + index; // for compatibility with existing files
            XmlElement preprocess = doc.CreateElement(preprocessName);
            // Only the name is written. The step's parameters are looked up in the manager under
            // that name.
            XmlHelper.AddElement(preprocess, "Name", Name);
            return preprocess;
        }

        public void LoadFromXml(XmlNode node, int index)
        {
            string preprocessName = index == 0 ? "Preprocessing" : "Preprocessing" + index; // for compatibility with existing files
            // The element name must follow the same scheme as SaveToXml for the same index.
            var preprNode = node[preprocessName];
            if (preprNode != null)
            {
                Name = XmlHelper.LoadElementString(preprNode, "Name", string.Empty);
            }
            else
            {
                // If the indexed element is missing, an Enveloping element with full settings is
                // used instead. It is loaded, registered in the manager without a name, and the
                // name the manager returns becomes this step's name. If neither element exists,
                // Name keeps its current value.
                var oldEnvelopeNode = node["Enveloping"];
                if (oldEnvelopeNode != null)
                {
                    CPreprocessSettings settings = new CPreprocessSettings();
                    settings.LoadFromXml(oldEnvelopeNode, true, false);
                    // A loaded type of None leaves the step empty instead of registering it.
                    if (settings.PreprocessType != PreprocessType.None)
                        Name = preprocessManager.RegisterNamelessPreprocessor(settings);
                    else
                        Name = string.Empty;
                }
            }
        }

        public override string ToString()
        {
            // An empty step is shown with the display text for None; the converter uses this text
            // for the collapsed grid row.
            return string.IsNullOrEmpty(Name) ? EnumUtilityShared.GetStringByEnum(SpecificPreprocessType.None) : Name;
        }

        public FilledInspectraPreprocessing Clone()
        {
            // Always uses the single-name constructor, so the copy owns a new one-element array
            // and no longer shares a names array with the original.
            return new FilledInspectraPreprocessing(preprocessManager, Name, IsPublic);
        }

        public int GetTotalDelayInSamples(int timebase)
        {
            // The delay is counted in input samples and uses the same precedence of filter,
            // envelope and down-sampling as Validate.
            if (PreprocessType == PreprocessType.None)
                return 0;
            var preprocessSettings = preprocessManager.GetPreprocessor(Name);
            if (preprocessSettings == null)
                return 0;
            

            var filterSettings = preprocessSettings.FilterConfiguration;
            var envSettings = preprocessSettings.EnvelopeConfiguration;
            var downsampleSettings = preprocessSettings.DownSampleConfiguration;
            if (filterSettings != null)
            {
                // Filter: Filter order if FIR, 0 otherwise
                try
                {
                    var filter = new Filter(filterSettings);
                    filter.Initialize(timebase);
                    // A FIR filter reports its order as the delay, while IIR and unrealisable
                    // filters count as 0. An exception is swallowed, and execution falls through
                    // to the final return of 0.
                    if (filter.ValidOrder)
                    {
                        if (filterSettings.Implementation == FilterImplementation.FIR)
                            return filter.order;// order of FIR
                        // IIR
                        return 0;
                    }
                    // invalid filter
                    return 0;
                }
                catch
                { }
            }
            else if (envSettings != null)
            {
                // Example: with a FinalCutFreq of 1000 the delay is 65 + 40 = 105 samples, and
                // with 0 it is 65.
                int order = 1+64;
                // 64 Hilbert + 1 original signal - WE DON'T CONSIDER creation of virtual input via EnvelopingInput here!!!
                // +40 for it there being a FinalCutFreq
                if (envSettings.FinalCutFreq > 0.0)
                    order += 40;

                return order;
            }
            else if (downsampleSettings != null)
            {
                // A fixed value that does not depend on the reduction factor.
                return 32;
            }

            return 0;
        }

        #region Custom type descriptor
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Passing true bypasses this class's own descriptor, so the reflection lookup does not
            // recurse back into GetProperties.
            var props = TypeDescriptor.GetProperties(this, attributes, true);
            var colFiltered = new PropertyDescriptorCollection(Array.Empty<PropertyDescriptor>());

            var specificType = SpecificPreprocessType;
            // A step with no type exposes no properties, and neither does any type not handled
            // below.
            if (specificType == SpecificPreprocessType.None)
                return colFiltered;

            // Every exposed property is wrapped as read-only, so the grid shows these parameters
            // but cannot change them here.
            bool bReadOnly = true;
            var noNegativeConverter = new CustomDoubleConverter { ForbidNegative = true };
            // Frequencies must be positive. FinalCutFreq below uses the converter that only
            // rejects negatives, so 0 is accepted for it.
            var noZeroConverter = new CustomDoubleConverter { ForbidNegative = true, ForbidZero = true };

            if (specificType == SpecificPreprocessType.LowPass || specificType == SpecificPreprocessType.HighPass)
            {
                // Low-pass and high-pass filters expose one edge, CutFreq, which reads Pass1.
                var pd = props["CutFreq"];
                colFiltered.Add(new LocalizedPropertyDescriptor(pd, bReadOnly, noZeroConverter));
            }
            else if (specificType == SpecificPreprocessType.BandPass || specificType == SpecificPreprocessType.BandStop)
            {
                // Band filters expose LowerFreq and UpperFreq, which read Pass1 and Pass2.
                var pdL = props["LowerFreq"];
                colFiltered.Add(new LocalizedPropertyDescriptor(pdL, bReadOnly, noZeroConverter));
                var pdH = props["UpperFreq"];
                colFiltered.Add(new LocalizedPropertyDescriptor(pdH, bReadOnly, noZeroConverter));
            }
            else if (specificType == SpecificPreprocessType.Envelope)
            {
                var pdL = props["HilbertLowFreq"];
                colFiltered.Add(new LocalizedPropertyDescriptor(pdL, bReadOnly, noZeroConverter));
                var pdH = props["HilbertUppFreq"];
                colFiltered.Add(new LocalizedPropertyDescriptor(pdH, bReadOnly, noZeroConverter));
                var pdC = props["FinalCutFreq"];
                colFiltered.Add(new LocalizedPropertyDescriptor(pdC, bReadOnly, noNegativeConverter));
            }
            else if (specificType == SpecificPreprocessType.DownSample)
            {
                // The string form is shown so that the value carries its Hz unit.
                var pdS = props["TargetSamplingFrequencyString"];
                colFiltered.Add(new LocalizedPropertyDescriptor(pdS, bReadOnly, noZeroConverter));
            }

            return colFiltered;
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        public string GetClassName()
        {
            // Like the other ICustomTypeDescriptor members below, this delegates to TypeDescriptor
            // with the custom descriptor bypassed. Only the property list is filtered.
            return TypeDescriptor.GetClassName(this, true);
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // The grid reads property values from this instance.
            return this;
        }
        #endregion
    }

    // For grid view type converting
    public class InspectraFilledPreprocessorConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
        {
            if (value is FilledInspectraPreprocessing)
            {
                // The collapsed grid row shows the step name, or the None text for an empty step.
                return value.ToString();
            }
            return base.ConvertTo(context, culture, value, destType);
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            // Outside a property grid there is no GridItem, so expansion is refused.
            var item = context as GridItem;

            if (item == null)
                return false;

            var fpr = item.Value as FilledInspectraPreprocessing;
            
            if (fpr == null)
                return false;

            // A row can only be expanded when it names a configured step, since an empty step has
            // nothing to show.
            return fpr.PreprocessType != PreprocessType.None;
        }
    }
}
