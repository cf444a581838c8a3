using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using cytaRio.QuadaRo.Properties;
using cytaRio.Shared.Preprocessing;
using qualelia.Utilities;

namespace cytaRio.QuadaRo.Filters.PropertyGrid
{
	/// <summary>
	/// Wrapper class for preprocessing configurations in the PropertyGrid
	/// </summary>
	[Obfuscation(Exclude=true)]
	public class PreprocessingViewObject : ICustomTypeDescriptor
	{
		#region Fields

		private CPreprocessSettings settings;
	    /// <summary>
	    /// Owner window for the warning box shown when a user-defined filter would be reset to the
	    /// standard one.
	    /// </summary>
	    private readonly Form parent;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PreprocessingViewObject"/> class.
		/// </summary>
		/// <param name="parent">The parent.</param>
		/// <param name="settings">The preprocessing.</param>
		public PreprocessingViewObject(Form parent, CPreprocessSettings settings)
		{
			this.settings = settings;
		    this.parent = parent;
		}

		/// <summary>
		/// Gets the name of the preprocess settings.
		/// </summary>
		public string Name
		{
			get
			{
				if (settings == null) return String.Empty;
				return settings.Name;
			}
		}

		/// <summary>
		/// Gets or sets the type of the preprocess.
		/// </summary>
		[LocalizedProperty("SpecificPreprocessType")]
		public SpecificPreprocessType SpecificPreprocessType
		{
			get
			{
				// RawData is the fallback here, but GetSpecificPreprocessOptions never offers it
				// as a choice.
				if (settings == null) return SpecificPreprocessType.RawData;
				return settings.SpecificPreprocessType;
			}
			set
			{
				if (settings == null) return;
				if (settings.SpecificPreprocessType == value) return;

				// The settings object performs the type change first. The mode check below then
				// reads the new state.
				settings.ChangeSpecificPreprocessType(value);

                // Envelope and Downsample only allow the standard mode. Switching goes through the
                // PreprocessConfigurationType setter, so the reset warning can appear here too. If
                // the user cancels it, the mode stays UserDefined.
                if (value == SpecificPreprocessType.Envelope || value == SpecificPreprocessType.Downsample)
                {
                    if (PreprocessConfigurationType != PreprocessConfigurationType.Standard)
                    {
                        PreprocessConfigurationType = PreprocessConfigurationType.Standard;
                    }
                }
			}
		}

		/// <summary>
		/// Gets or sets the type of the preprocess configuration.
		/// </summary>
		[LocalizedProperty("PreprocessConfigurationType")]
		[Editor(typeof(PreprocessConfigurationTypeEditor), typeof(UITypeEditor))]
		public PreprocessConfigurationType PreprocessConfigurationType
		{
			get { return settings == null ? PreprocessConfigurationType.Standard : settings.ConfigurationType; }
			set
			{
				if (settings == null) return;
				// Setting the current mode again is a no-op, so no warning appears.
				if (settings.ConfigurationType == value) return;

				// Switching to Standard shows a warning only when it would lose data. A simplified
				// copy of the filter is compared with the current filter at its own Selectivity.
				// If the points differ, the user-defined points would be discarded, so the user is
				// asked first.
				if (value == PreprocessConfigurationType.Standard)
				{
					var pointsDiffer = false;
					if (settings.FilterConfiguration != null)
					{
						// The check runs on a clone, so the live configuration is not simplified
						// when the user cancels.
						var clone = settings.FilterConfiguration.Clone() as FilterConfiguration;
						if (clone != null)
						{
							clone.Simplify();
							if (!clone.EqualFilterPoints(settings.FilterConfiguration,
								settings.FilterConfiguration.Selectivity))
							{
								pointsDiffer = true;
							}
						}
					}

					if (pointsDiffer)
					{
						// OK keeps Standard. Cancel turns the request into UserDefined, which
						// still differs from the current mode and is written below.
						if (MessageBox.Show(parent, Resources.FiltersConfigurationChangeWarning, Resources.Warning, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
							value = PreprocessConfigurationType.Standard;
						else
							value = PreprocessConfigurationType.UserDefined;
					}
				}
				else
				{
					// Every value other than Standard is stored as UserDefined, so only these two
					// modes ever reach the settings.
					value = PreprocessConfigurationType.UserDefined;
				}

				// The mode alone is stored here. The filter points are not changed by this setter.
				settings.ConfigurationType = value;

			}
		}

		/// <summary>
		/// Gets or sets the preprocess settings.
		/// </summary>
		public virtual CPreprocessSettings Settings
		{
			get { return settings; }
			set
			{
				// A reference-equal value is ignored. A different object is swapped in without
				// refreshing the grid.
				if (ReferenceEquals(value, settings)) return;
				settings = value;
			}
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return settings == null ? String.Empty : settings.ToString();
		}


		#region Properties

		/// <summary>
		/// Gets or sets the cut freq. - same as Pass1Freq
		/// </summary>
		[LocalizedProperty("Filters.CutFreq")]
		public double CutFreq
		{
			// CutFreq, LowerPassFreq and Pass1Freq all share the same stored value. They differ
			// only in label, so each filter type can show a fitting name.
			get { return Pass1Freq; }
			set { Pass1Freq = value; }
		}

		/// <summary>
		/// Gets or sets the lower pass freq. - same as Pass1Freq
		/// </summary>
		[LocalizedProperty("Filters.LowFreq")]
		public double LowerPassFreq
		{
			get { return Pass1Freq; }
			set { Pass1Freq = value; }
		}

		/// <summary>
		/// Gets or sets the upper pass freq. - same as Pass2Freq
		/// </summary>
		[LocalizedProperty("Filters.UppFreq")]
		public double UpperPassFreq
		{
			get { return Pass2Freq; }
			set { Pass2Freq = value; }
		}

		/// <summary>
		/// Gets or sets the lower stop freq. - same as Stop1Freq
		/// </summary>
		[LocalizedProperty("Filters.LowFreq")]
		public double LowerStopFreq
		{
			// LowerStopFreq and UpperStopFreq share storage with Stop1Freq and Stop2Freq in the
			// same way.
			get { return Stop1Freq; }
			set { Stop1Freq = value; }
		}

		/// <summary>
		/// Gets or sets the upper stop freq. - same as Stop2Freq
		/// </summary>
		[LocalizedProperty("Filters.UppFreq")]
		public double UpperStopFreq
		{
			get { return Stop2Freq; }
			set { Stop2Freq = value; }
		}

		/// <summary>
		/// Gets or sets the pass frequency 1.
		/// </summary>
		[LocalizedProperty("Filters.PassFreq1")]
		public double Pass1Freq
		{
			get
			{
				if (settings == null) return Double.NaN;
				return settings.FilterConfiguration.Pass1Freq;
			}
			set
			{
			    if (settings == null) return;

                // In Standard mode the filter is simplified right after each frequency edit. The
                // stored points therefore stay in standard form. This is the same form the mode
                // setter compares against before warning.
                settings.FilterConfiguration.Pass1Freq = value;
				if (settings.ConfigurationType == PreprocessConfigurationType.Standard)
					settings.FilterConfiguration.Simplify();
			}
		}

		/// <summary>
		/// Gets or sets the pass frequency 2.
		/// </summary>
		[LocalizedProperty("Filters.PassFreq2")]
		public double Pass2Freq
		{
			get
			{
				if (settings == null) return Double.NaN;
				return settings.FilterConfiguration.Pass2Freq;
			}
			set
			{
				if (settings == null) return;

			    settings.FilterConfiguration.Pass2Freq = value;

				if (settings.ConfigurationType == PreprocessConfigurationType.Standard)
					settings.FilterConfiguration.Simplify();
			}
		}

		/// <summary>
		/// Gets or sets the stop frequency 1.
		/// </summary>
		[LocalizedProperty("Filters.StopFreq1")]
		public double Stop1Freq
		{
			get
			{
				if (settings == null) return Double.NaN;
				return settings.FilterConfiguration.Stop1Freq;
			}
			set
			{
			    if (settings == null) return;

                settings.FilterConfiguration.Stop1Freq = value;

                if (settings.ConfigurationType == PreprocessConfigurationType.Standard)
					settings.FilterConfiguration.Simplify();
			}
		}

		/// <summary>
		/// Gets or sets the stop frequency 2.
		/// </summary>
		[LocalizedProperty("Filters.StopFreq2")]
		public double Stop2Freq
		{
			get
			{
				if (settings == null) return Double.NaN;
				return settings.FilterConfiguration.Stop2Freq;
			}
			set
			{
			    if (settings == null) return;

                settings.FilterConfiguration.Stop2Freq = value;

				if (settings.ConfigurationType == PreprocessConfigurationType.Standard)
					settings.FilterConfiguration.Simplify();
			}
		}

		/// <summary>
		/// Gets or sets the pass gain 1.
		/// </summary>
		[LocalizedProperty("Filters.PassGain1")]
		public double Pass1Gain
		{
			get
			{
				if (settings == null) return Double.NaN;
				return settings.FilterConfiguration.Pass1Gain;
			}
			set
			{
			    if (settings == null) return;

                // Gain edits never trigger Simplify. Only the frequency setters do.
                settings.FilterConfiguration.Pass1Gain = value;
			}
		}

		/// <summary>
		/// Gets or sets the pass gain 2.
		/// </summary>
		[LocalizedProperty("Filters.PassGain2")]
		public double Pass2Gain
		{
			get
			{
				if (settings == null) return Double.NaN;
				return settings.FilterConfiguration.Pass2Gain;
			}
			set
			{
			    if (settings == null) return;

                settings.FilterConfiguration.Pass2Gain = value;
			}
		}

		/// <summary>
		/// Gets or sets the stop gain 1.
		/// </summary>
		[LocalizedProperty("Filters.StopGain1")]
		public double Stop1Gain
		{
			get
			{
				if (settings == null) return Double.NaN;
				return settings.FilterConfiguration.Stop1Gain;
			}
			set
			{
			    if (settings == null) return;

                settings.FilterConfiguration.Stop1Gain = value;
			}
		}

		/// <summary>
		/// Gets or sets the stop gain 2.
		/// </summary>
		[LocalizedProperty("Filters.StopGain2")]
		public double Stop2Gain
		{
			get
			{
				if (settings == null) return Double.NaN;
				return settings.FilterConfiguration.Stop2Gain;
			}
			set
			{
			    if (settings == null) return;

                settings.FilterConfiguration.Stop2Gain = value;
			}
		}

		/// <summary>
		/// Gets or sets the final cut frequency.
		/// </summary>
		[LocalizedProperty("CInspectraExpertModule.FinalCutFreq")]
		[TypeConverter(typeof(InspectraEnumConverter))]
		public double FinalCutFreq
		{
			get
			{
				if (settings == null) return Double.NaN;
				// Envelope-only value. For any other configuration type the getter returns NaN and
				// the setter ignores the input.
				var c = settings.Configuration as EnvelopeConfiguration;
				return c == null ? Double.NaN : c.FinalCutFreq;
			}
			set
			{
				if (settings == null) return;
				var c = settings.Configuration as EnvelopeConfiguration;
				if (c == null) return;

                c.FinalCutFreq = value;
			}
		}

		/// <summary>
		/// Gets or sets the hilbert low frequency.
		/// </summary>
		[LocalizedProperty("CInspectraExpertModule.HilbertLowFreq")]
		public double HilbertLowFreq
		{
			get
			{
				if (settings == null) return Double.NaN;
				var c = settings.Configuration as EnvelopeConfiguration;
				return c == null ? Double.NaN : c.HilbertLowFreq;
			}
			set
			{
				if (settings == null) return;
				var c = settings.Configuration as EnvelopeConfiguration;
				if (c == null) return;

                c.HilbertLowFreq = value;
			}
		}

		/// <summary>
		/// Gets or sets the hilbert upp frequency.
		/// </summary>
		[LocalizedProperty("CInspectraExpertModule.HilbertUppFreq")]
		public double HilbertUppFreq
		{
			get
			{
				if (settings == null) return Double.NaN;
				var c = settings.Configuration as EnvelopeConfiguration;
				return c == null ? Double.NaN : c.HilbertUppFreq;
			}
			set
			{
				if (settings == null) return;
				var c = settings.Configuration as EnvelopeConfiguration;
				if (c == null) return;

                c.HilbertUppFreq = value;
			}
		}

        /// <summary>
		/// Gets or sets the target sampling frequency.
		/// </summary>
		[LocalizedProperty("TargetSamplingFrequency")]
		public double TargetSamplingFrequency
        {
            get
            {
                if (settings == null) return Double.NaN;
                // Downsample-only value. It gives NaN or is ignored when the configuration is of
                // another type.
                var c = settings.Configuration as DownSampleConfiguration;
                return c == null ? Double.NaN : c.TargetSamplingFrequency;
            }
            set
            {
                if (settings == null) return;
                var c = settings.Configuration as DownSampleConfiguration;
                if (c == null) return;
                c.TargetSamplingFrequency = value;
            }
        }


		/// <summary>
		/// Gets or sets the implementation.
		/// </summary>
		[LocalizedProperty("Filters.Implementation")]
		public FilterImplementation Implementation
		{
			get
			{
				// IIR is the fallback both when settings is null and when the configuration is not
				// a FilterConfiguration.
				if (settings == null) return FilterImplementation.IIR;
				var c = settings.Configuration as FilterConfiguration;
				return c == null ? FilterImplementation.IIR : c.Implementation;
			}
			set
			{
				if (settings == null) return;
				var c = settings.Configuration as FilterConfiguration;
				if (c == null) return;

                c.Implementation = value;
			}
		}

		/// <summary>
		/// Gets or sets the window.
		/// </summary>
		[LocalizedProperty("Filters.Window")]
		public FilterWindow Window
		{
			get
			{
				if (settings == null) return FilterWindow.Hamming;
				var c = settings.Configuration as FilterConfiguration;
				return c == null ? FilterWindow.Hamming : c.Window;
			}
			set
			{
				if (settings == null) return;
				var c = settings.Configuration as FilterConfiguration;
				if (c == null) return;

                c.Window = value;
			}
		}

		/// <summary>
		/// Gets or sets the approximation.
		/// </summary>
		[LocalizedProperty("Filters.Approximation")]
		public FilterApproximation Approximation
		{
			get
			{
				if (settings == null) return FilterApproximation.Butterworth;
				var c = settings.Configuration as FilterConfiguration;
				return c == null ? FilterApproximation.Butterworth : c.Approximation;
			}
			set
			{
				if (settings == null) return;
				var c = settings.Configuration as FilterConfiguration;
				if (c == null) return;

                c.Approximation = value;
			}
		}

		#endregion

        #region ICustomTypeDescriptor Members

        /// <summary>
        /// Returns the properties for this instance of a component.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.ComponentModel.PropertyDescriptorCollection"/> that represents the properties for this component instance.
        /// </returns>
        public virtual PropertyDescriptorCollection GetProperties()
		{
			return GetProperties(null);
		}

		/// <summary>
		/// Returns the properties for this instance of a component using the specified attribute array as a filter.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.ComponentModel.PropertyDescriptorCollection" /> that represents the filtered properties for this component instance.
		/// </returns>
		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			// The third argument, noCustomTypeDesc = true, reads the reflected properties of this
			// class. Without it this call would go back into this method.
			var pdc = TypeDescriptor.GetProperties(this, attributes, true);
			var pdcNew = new PropertyDescriptorCollection(null);

			// Frequencies must be strictly positive. Stop and pass gains must not be positive.
			// FinalCutFreq and similar values take zero but not negatives.
			var doubleConverterPass = new CustomDoubleConverter { ForbidNegative = true, ForbidZero = true };
			var doubleConverterStop = new CustomDoubleConverter { ForbidPositive = true };
			var doubleConverterPos = new CustomDoubleConverter { ForbidNegative = true };
			var converterImp = new InspectraEnumConverter(typeof(FilterImplementation));
			var converterWindow = new InspectraEnumConverter(typeof(FilterWindow));
			var converterApprox = new InspectraEnumConverter(typeof(FilterApproximation));

		    // The mode row gets isEnvelope as its flag, which ties that row to whether the
		    // Envelope type is chosen.
		    var isEnvelope = SpecificPreprocessType == SpecificPreprocessType.Envelope;

            var mySpecificPreprocessType = pdc["PreprocessConfigurationType"];
			var myConverter = new InspectraEnumConverter(typeof(PreprocessConfigurationType));
			var pd = new LocalizedPropertyDescriptor(mySpecificPreprocessType, isEnvelope, myConverter);
            // The category shift differs by group: 8 for the two type rows, 7 for frequencies, 6
            // for implementation choices, 5 for the detailed filter points.
            pd.MoveCategoryUp(8);
			pdcNew.Add(pd);

            var pc = pdc["SpecificPreprocessType"];
			var sppConverter = new InspectraEnumConverter(typeof(SpecificPreprocessType));
			// RawData is dropped from the drop-down choices. See GetSpecificPreprocessOptions.
			sppConverter.ChangeStandardValueCollection(GetSpecificPreprocessOptions());
            pd = new LocalizedPropertyDescriptor(pc, false, sppConverter);
            pd.MoveCategoryUp(8);
			pdcNew.Add(pd);

		    // filterEdit is passed as is to the frequency rows. The implementation, window and
		    // approximation rows get its inverse.
		    var filterEdit = PreprocessConfigurationType == PreprocessConfigurationType.UserDefined;

            // Only one frequency group is added. Lowpass and Highpass show a single cut frequency.
            // Band types show two pass edges. Envelope shows the Hilbert band plus a final cut.
            // Downsample shows a target rate.
            if (SpecificPreprocessType == SpecificPreprocessType.Lowpass || SpecificPreprocessType == SpecificPreprocessType.Highpass)
            {
                pd = new LocalizedPropertyDescriptor(pdc["CutFreq"], filterEdit, doubleConverterPass);
                pd.MoveCategoryUp(7);
                pdcNew.Add(pd);
            }
            else if (SpecificPreprocessType == SpecificPreprocessType.Bandpass || SpecificPreprocessType == SpecificPreprocessType.Bandstop)
            {
                pd = new LocalizedPropertyDescriptor(pdc["LowerPassFreq"], filterEdit, doubleConverterPass);
                pd.MoveCategoryUp(7);
                pdcNew.Add(pd);
                pd = new LocalizedPropertyDescriptor(pdc["UpperPassFreq"], filterEdit, doubleConverterPass);
                pd.MoveCategoryUp(7);
                pdcNew.Add(pd);
            }

            else if (SpecificPreprocessType == SpecificPreprocessType.Envelope)
            {
                pd = new LocalizedPropertyDescriptor(pdc["HilbertLowFreq"], filterEdit, doubleConverterPass);
                pd.MoveCategoryUp(7);
                pdcNew.Add(pd);


                pd = new LocalizedPropertyDescriptor(pdc["HilbertUppFreq"], filterEdit, doubleConverterPass);
                pd.MoveCategoryUp(7);
                pdcNew.Add(pd);

                // FinalCutFreq uses the converter that allows zero, unlike the Hilbert edges.
                pd = new LocalizedPropertyDescriptor(pdc["FinalCutFreq"], filterEdit, doubleConverterPos);
                pd.MoveCategoryUp(7);
                pdcNew.Add(pd);
            }
            else if(SpecificPreprocessType == SpecificPreprocessType.Downsample)
            {
                // This row gets false for the flag, whatever the mode.
                pd = new LocalizedPropertyDescriptor(pdc["TargetSamplingFrequency"], false, doubleConverterPass);
                pd.MoveCategoryUp(7);
                pdcNew.Add(pd);
            }

            // Envelope and Downsample have no FilterConfiguration choices, so the implementation
            // rows are skipped for them.
            if (SpecificPreprocessType != SpecificPreprocessType.Envelope
                    && SpecificPreprocessType != SpecificPreprocessType.Downsample)
            {
                pd = new LocalizedPropertyDescriptor(pdc["Implementation"], !filterEdit, converterImp);
                pd.MoveCategoryUp(6);
                pdcNew.Add(pd);

                // FIR shows the window choice. Any other implementation shows the approximation
                // choice instead. The two are never shown together.
                if (Implementation == FilterImplementation.FIR)
                {
                    pd = new LocalizedPropertyDescriptor(pdc["Window"], !filterEdit, converterWindow);
                    pd.MoveCategoryUp(6);
                    pdcNew.Add(pd);
                }
                else
                {
                    pd = new LocalizedPropertyDescriptor(pdc["Approximation"], !filterEdit, converterApprox);
                    pd.MoveCategoryUp(6);
                    pdcNew.Add(pd);
                }
            }


			// The raw pass and stop points are exposed only in UserDefined mode and only for the
			// four classic filter types.
			if (SpecificPreprocessType != SpecificPreprocessType.Envelope
				&& SpecificPreprocessType != SpecificPreprocessType.Downsample
				&& PreprocessConfigurationType == PreprocessConfigurationType.UserDefined)
			{
				// Rows are added in a type-specific order. Lowpass and Bandpass list pass1 before
				// stop1. Highpass and Bandstop list stop1 before pass1.
				if (SpecificPreprocessType == SpecificPreprocessType.Lowpass || SpecificPreprocessType == SpecificPreprocessType.Bandpass)
				{
					pd = new LocalizedPropertyDescriptor(pdc["Pass1Freq"], false, doubleConverterPass);
					pd.MoveCategoryUp(5);
					pdcNew.Add(pd);
					pd = new LocalizedPropertyDescriptor(pdc["Pass1Gain"], false, doubleConverterStop);
					pd.MoveCategoryUp(5);
					pdcNew.Add(pd);
					pd = new LocalizedPropertyDescriptor(pdc["Stop1Freq"], false, doubleConverterPass);
					pd.MoveCategoryUp(5);
					pdcNew.Add(pd);
					pd = new LocalizedPropertyDescriptor(pdc["Stop1Gain"], false, doubleConverterStop);
					pd.MoveCategoryUp(5);
					pdcNew.Add(pd);
				}
				else if (SpecificPreprocessType == SpecificPreprocessType.Highpass || SpecificPreprocessType == SpecificPreprocessType.Bandstop)
				{
					pd = new LocalizedPropertyDescriptor(pdc["Stop1Freq"], false, doubleConverterPass);
					pd.MoveCategoryUp(5);
					pdcNew.Add(pd);
					pd = new LocalizedPropertyDescriptor(pdc["Stop1Gain"], false, doubleConverterStop);
					pd.MoveCategoryUp(5);
					pdcNew.Add(pd);
					pd = new LocalizedPropertyDescriptor(pdc["Pass1Freq"], false, doubleConverterPass);
					pd.MoveCategoryUp(5);
					pdcNew.Add(pd);
					pd = new LocalizedPropertyDescriptor(pdc["Pass1Gain"], false, doubleConverterStop);
					pd.MoveCategoryUp(5);
					pdcNew.Add(pd);
				}
				// The second edge pair exists only for band types. Bandpass lists stop2 before
				// pass2, and Bandstop lists pass2 before stop2, the reverse of their first pair.
				if (SpecificPreprocessType == SpecificPreprocessType.Bandpass)
				{
					pd = new LocalizedPropertyDescriptor(pdc["Stop2Freq"], false, doubleConverterPass);
					pd.MoveCategoryUp(5);
					pdcNew.Add(pd);
					pd = new LocalizedPropertyDescriptor(pdc["Stop2Gain"], false, doubleConverterStop);
					pd.MoveCategoryUp(5);
					pdcNew.Add(pd);
					pd = new LocalizedPropertyDescriptor(pdc["Pass2Freq"], false, doubleConverterPass);
					pd.MoveCategoryUp(5);
					pdcNew.Add(pd);
					pd = new LocalizedPropertyDescriptor(pdc["Pass2Gain"], false, doubleConverterStop);
					pd.MoveCategoryUp(5);
					pdcNew.Add(pd);
				}
				else if (SpecificPreprocessType == SpecificPreprocessType.Bandstop)
				{
					pd = new LocalizedPropertyDescriptor(pdc["Pass2Freq"], false, doubleConverterPass);
					pd.MoveCategoryUp(5);
					pdcNew.Add(pd);
					pd = new LocalizedPropertyDescriptor(pdc["Pass2Gain"], false, doubleConverterStop);
					pd.MoveCategoryUp(5);
					pdcNew.Add(pd);
					pd = new LocalizedPropertyDescriptor(pdc["Stop2Freq"], false, doubleConverterPass);
					pd.MoveCategoryUp(5);
					pdcNew.Add(pd);
					pd = new LocalizedPropertyDescriptor(pdc["Stop2Gain"], false, doubleConverterStop);
					pd.MoveCategoryUp(5);
					pdcNew.Add(pd);
				}
			}
			
			return pdcNew;
		}

		/// <summary>
		/// Gets the specific preprocess options.
		/// </summary>
		/// <returns></returns>
		protected List<object> GetSpecificPreprocessOptions()
		{
			// Lists every enum value except RawData, in declaration order, boxed for the
			// converter's standard-value collection.
			var list = new List<object>();
			var options = Enum.GetValues(typeof(SpecificPreprocessType));
			foreach (SpecificPreprocessType spt in options)
			{
				if (spt != SpecificPreprocessType.RawData)
					list.Add(spt);
			}
			return list;
		}

		/// <summary>
		/// Returns the class name of this instance of a component.
		/// </summary>
		/// <returns>
		/// The class name of the object, or null if the class does not have a name.
		/// </returns>
		public virtual string GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		/// <summary>
		/// Returns a collection of custom attributes for this instance of a component.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.ComponentModel.AttributeCollection" /> containing the attributes for this object.
		/// </returns>
		public virtual AttributeCollection GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}

		/// <summary>
		/// Returns the name of this instance of a component.
		/// </summary>
		/// <returns>
		/// The name of the object, or null if the object does not have a name.
		/// </returns>
		public virtual string GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		/// <summary>
		/// Returns a type converter for this instance of a component.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.ComponentModel.TypeConverter" /> that is the converter for this object, or null if there is no <see cref="T:System.ComponentModel.TypeConverter" /> for this object.
		/// </returns>
		public virtual TypeConverter GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}

		/// <summary>
		/// Returns the default event for this instance of a component.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.ComponentModel.EventDescriptor" /> that represents the default event for this object, or null if this object does not have events.
		/// </returns>
		public virtual EventDescriptor GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		/// <summary>
		/// Returns the default property for this instance of a component.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.ComponentModel.PropertyDescriptor" /> that represents the default property for this object, or null if this object does not have properties.
		/// </returns>
		public virtual PropertyDescriptor GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		/// <summary>
		/// Returns an editor of the specified type for this instance of a component.
		/// </summary>
		/// <param name="editorBaseType">A <see cref="T:System.Type" /> that represents the editor for this object.</param>
		/// <returns>
		/// An <see cref="T:System.Object" /> of the specified type that is the editor for this object, or null if the editor cannot be found.
		/// </returns>
		public virtual object GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		/// <summary>
		/// Returns the events for this instance of a component using the specified attribute array as a filter.
		/// </summary>
		/// <param name="attributes">An array of type <see cref="T:System.Attribute" /> that is used as a filter.</param>
		/// <returns>
		/// An <see cref="T:System.ComponentModel.EventDescriptorCollection" /> that represents the filtered events for this component instance.
		/// </returns>
		public virtual EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		/// <summary>
		/// Returns the events for this instance of a component.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.ComponentModel.EventDescriptorCollection" /> that represents the events for this component instance.
		/// </returns>
		public virtual EventDescriptorCollection GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		/// <summary>
		/// Returns an object that contains the property described by the specified property descriptor.
		/// </summary>
		/// <param name="pd">A <see cref="T:System.ComponentModel.PropertyDescriptor" /> that represents the property whose owner is to be found.</param>
		/// <returns>
		/// An <see cref="T:System.Object" /> that represents the owner of the specified property.
		/// </returns>
		public virtual object GetPropertyOwner(PropertyDescriptor pd)
		{
			// Each descriptor is bound to this wrapper, so grid edits go through the setters above
			// rather than straight to the settings.
			return this;
		}

        #endregion
    }
}
