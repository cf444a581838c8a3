/*
 * Wraps an InspectraCycleProfile so a Windows Forms PropertyGrid can edit it, passing every
 * property read and write through to the wrapped profile. Each call to GetProperties rebuilds the
 * list of visible rows from the profile's current state: AI or not, CycleMode, UseSubCycles,
 * NrCyclesPerCalculation, TriggerMode and the band settings. Editing one of these values changes
 * which other rows appear the next time the grid asks. Each row is a LocalizedPropertyDescriptor
 * around the reflected property, optionally given a converter that limits the offered values and
 * an IsBold handler that judges the current value. The other ICustomTypeDescriptor members fall
 * back to plain reflection on this wrapper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using cytaRio.Shared.Inspectra;

namespace cytaRio.QuadaRo.Inspectra.PropertyGrid
{
    /// <summary>
    /// Property-grid adapter for one cycle profile; it keeps no state of its own beyond the
    /// CycleProfile reference, so every value shown comes from, and every edit lands in, that
    /// profile.
    /// </summary>
    [Obfuscation( Exclude = true)]
    public class PropertyGridInspectraCycleProfile : ICustomTypeDescriptor, IProfile
    {
        public PropertyGridInspectraCycleProfile( InspectraCycleProfile inspectraProfile )
        {
            // GetProperties and IsBoldSensorUnit check for a null profile, while every property
            // accessor reads CycleProfile directly.
            CycleProfile = inspectraProfile;
        }

        /// <summary>
        /// Worked out from the runtime type on each read, so assigning a different CycleProfile
        /// later switches the AI-specific rows as well.
        /// </summary>
        private bool IsAIProfile => CycleProfile is InspectraCycleAIProfile;
        public InspectraCycleProfile CycleProfile { get; set; }

        /// <summary>
        /// Exposes the same wrapped object through the IProfile interface as its ProfileBase type.
        /// </summary>
        public ProfileBase Profile => CycleProfile;

        public void ProfileUpdatedOutsidePropertyGrid()
        {

        }

        /// <summary>
        /// The bold handlers ignore their argument and read the wrapper's own current values; this
        /// one marks AveragingType whenever it differs from the enum's zero value.
        /// </summary>
        private bool IsBoldAveragingType( object o )
        {
            return AveragingType != default( InspectraAveragingType );
        }

        private bool IsBoldUseSubCycles( object o )
        {
            return UseSubCycles;
        }

        /// <summary>
        /// AI profiles never bold this row; for others, e.g. 1 gives not bold, 3 gives bold.
        /// </summary>
        private bool IsBoldNrCyclesPerCalculation( object o )
        {
            return !IsAIProfile && NrCyclesPerCalculation != 1;
        }

        /// <summary>
        /// Used only when CycleMode is TSA; only Double is bold, so None and Variable look like
        /// ordinary values.
        /// </summary>
        private bool IsBoldTriggerModeTSA( object o )
        {
            return TriggerMode == InspectraTriggerMode.Double;
        }

        /// <summary>
        /// Used for every non-TSA mode; only Dependent is bold.
        /// </summary>
        private bool IsBoldTriggerModeVector( object o )
        {
            return TriggerMode == InspectraTriggerMode.Dependent;
        }

        /// <summary>
        /// Any sampling method other than Fastest is shown bold.
        /// </summary>
        private bool IsBoldSamplingMethodForVectors( object o )
        {
            return SamplingMethodForVectors != InCycleSamplingMethod.Fastest;
        }

        /// <summary>
        /// Passing null means the reflected properties are not filtered by attribute.
        /// </summary>
        public virtual PropertyDescriptorCollection GetProperties()
        {
            return GetProperties( null );
        }

        public PropertyDescriptorCollection GetProperties( Attribute[] attributes )
        {
            // The final true makes TypeDescriptor reflect over the class's real properties instead
            // of calling back into this ICustomTypeDescriptor, which would otherwise recurse into
            // this method.
            var baseProperties = TypeDescriptor.GetProperties( this, attributes, true );

            // now filter and change all that is different for TSA
            var filteredProperties = new PropertyDescriptorCollection( null );

            // Checked before any property getter runs, because those getters all dereference
            // CycleProfile; a null profile yields an empty grid.
            if ( CycleProfile is null )
                return filteredProperties;

            // CycleMode is always the first row added, and it decides the TSA/vector branches
            // below.
            PropertyDescriptor cyclemode = baseProperties["CycleMode"];
            InspectraEnumConverter cyclemodeConverter = new InspectraEnumConverter( typeof( InCycleMode ) );
            LocalizedPropertyDescriptor cyclemodeDescriptor = new LocalizedPropertyDescriptor( cyclemode, false, cyclemodeConverter );
            cyclemodeDescriptor.MoveCategoryUp( 8 );
            filteredProperties.Add( cyclemodeDescriptor );

            // SensorUnit
            PropertyDescriptor sensorUnit = baseProperties["SensorUnit"];
            EnumOrStringConverterShared<InspectraUnit> converterSensorUnit = new EnumOrStringConverterShared<InspectraUnit>();
            // Second, Hertz and Meter are offered as standard values, passed with exclusive set to
            // false; the property type EnumOrString can also hold a string.
            converterSensorUnit.ChangeStandardValueCollection( GetAllowedSensorUnitEnumValues() );
            converterSensorUnit.ChangeStandardValueCollectionExclusive( false );
            var sensorUnitDescriptor = new LocalizedPropertyDescriptor( sensorUnit, false, converterSensorUnit );
            // Bold unless the unit is the enum value Second, see IsBoldSensorUnit.
            sensorUnitDescriptor.ChangeShouldBeBoldInPropertyGridHandler( IsBoldSensorUnit );
            sensorUnitDescriptor.MoveCategoryUp( 8 );
            filteredProperties.Add( sensorUnitDescriptor );

            // Sample and subcycle rows for non-AI profiles appear only in TSA mode; other non-AI
            // modes show none of them.
            if( !IsAIProfile )
            {
                if ( CycleMode == InCycleMode.TSA )
                {
                    // Both names read and write the same stored NrSamplesPerSubCycle; UseSubCycles
                    // only decides which label the row gets.
                    PropertyDescriptor nrSamplesPerSubCycle =
                        baseProperties[UseSubCycles ? "NrSamplesPerSubcycle" : "NrSamplesPerCycle"];
                    // The bounds 2 to 20000 are handed to the converter for this row.
                    IntegerRangeConverter nrSamplesPerSubcycleConverter = new IntegerRangeConverter( 2, 20000 );
                    var nrSamplesDescriptor = new LocalizedPropertyDescriptor( nrSamplesPerSubCycle, false,
                        nrSamplesPerSubcycleConverter );
                    nrSamplesDescriptor.MoveCategoryUp( 7 );
                    filteredProperties.Add( nrSamplesDescriptor );

                    var subCyclesDescriptor = new LocalizedPropertyDescriptor( baseProperties["UseSubCycles"], false );
                    subCyclesDescriptor.ChangeShouldBeBoldInPropertyGridHandler( IsBoldUseSubCycles );
                    subCyclesDescriptor.MoveCategoryUp( 7 );
                    filteredProperties.Add( subCyclesDescriptor );

                    // The subcycle count row, bounded 2 to 100, appears only while UseSubCycles is
                    // true, so ticking that box adds it on the next refresh.
                    if( UseSubCycles )
                    {
                        PropertyDescriptor nrSubCycles = baseProperties["NrSubCycles"];
                        IntegerRangeConverter nrSubCyclesConverter = new IntegerRangeConverter( 2, 100 );
                        LocalizedPropertyDescriptor nrSubCylesDescriptor = new LocalizedPropertyDescriptor( nrSubCycles, false, nrSubCyclesConverter );
                        nrSubCylesDescriptor.MoveCategoryUp( 7 );
                        filteredProperties.Add( nrSubCylesDescriptor );
                    }
                }
            }

            // show different values depending on profile type
            if( IsAIProfile )
            {
                // AI
                PropertyDescriptor treeSamples = baseProperties["NrSamplesPerCycle"];
                // AI profiles always get the sample count row under the NrSamplesPerCycle name,
                // whatever their CycleMode or UseSubCycles value, with the same 2 to 20000 bounds.
                IntegerRangeConverter treeSamplesConverter = new IntegerRangeConverter( 2, 20000 );
                LocalizedPropertyDescriptor nrSamplesDescriptor =
                    new LocalizedPropertyDescriptor( treeSamples, false, treeSamplesConverter );
                nrSamplesDescriptor.MoveCategoryUp( 7 );
                filteredProperties.Add( nrSamplesDescriptor );

                // The ONNX input type row exists only for AI profiles; for others the property
                // getter returns a fixed value and the setter does nothing.
                PropertyDescriptor inputType = baseProperties["ONNXInputType"];
                InspectraEnumConverter inputTypeConverter = new InspectraEnumConverter( typeof( InCycleONNXInputType ) );
                LocalizedPropertyDescriptor inputTypeDescriptor =
                    new LocalizedPropertyDescriptor( inputType, false, inputTypeConverter );
                inputTypeDescriptor.MoveCategoryUp( 6 );
                filteredProperties.Add( inputTypeDescriptor );
            }

            // NrOfCyclesPerCalculation
            PropertyDescriptor nrCyclesPerCalculation = baseProperties["NrCyclesPerCalculation"];
            // Shown for every profile type, with bounds 1 to 500.
            var nrCyclesPerCalculationConverter = new IntegerRangeConverter( 1, 500 );
            var nrCyclesPerCalculationdescriptor = new LocalizedPropertyDescriptor( nrCyclesPerCalculation, false,
                nrCyclesPerCalculationConverter );
            nrCyclesPerCalculationdescriptor.ChangeShouldBeBoldInPropertyGridHandler( IsBoldNrCyclesPerCalculation );
            nrCyclesPerCalculationdescriptor.MoveCategoryUp( 5 );
            filteredProperties.Add( nrCyclesPerCalculationdescriptor );

            // Averaging only matters when several cycles are combined: with 1 the row is hidden,
            // with 2 or more it appears.
            if( NrCyclesPerCalculation > 1 )
            {
                // AveragingType
                PropertyDescriptor averagingType = baseProperties["AveragingType"];
                InspectraEnumConverter averagingTypeConverter =
                    new InspectraEnumConverter( typeof( InspectraAveragingType ) );
                // Limits the offered values to Average, Median and Trimmed.
                averagingTypeConverter.ChangeStandardValueCollection( 
                    new List<object>() { InspectraAveragingType.Average, InspectraAveragingType.Median, InspectraAveragingType.Trimmed});
                LocalizedPropertyDescriptor averagingTypeDescriptor = new LocalizedPropertyDescriptor( averagingType, false, averagingTypeConverter );
                averagingTypeDescriptor.ChangeShouldBeBoldInPropertyGridHandler( IsBoldAveragingType );
                averagingTypeDescriptor.MoveCategoryUp( 5 );
                filteredProperties.Add( averagingTypeDescriptor );
            }

            // TriggerMode
            PropertyDescriptor triggerMode = baseProperties[(CycleMode == InCycleMode.TSA) ? "TriggerMode" : "TriggerModeVector"];
            // Like the sample rows, TriggerMode and TriggerModeVector both map to
            // CycleProfile.TriggerMode; CycleMode only picks the label and the offered values.
            InspectraEnumConverter triggerModeConverter = new InspectraEnumConverter( typeof( InspectraTriggerMode ) );

            // TSA offers None, Double and Variable; every other mode offers None and Dependent.
            if( CycleMode == InCycleMode.TSA )
            {
                triggerModeConverter.ChangeStandardValueCollection( new List<object>() { InspectraTriggerMode.None, InspectraTriggerMode.Double, InspectraTriggerMode.Variable });
            }
            else
            {
                triggerModeConverter.ChangeStandardValueCollection( new List<object>() { InspectraTriggerMode.None, InspectraTriggerMode.Dependent });
            }

            LocalizedPropertyDescriptor triggerModeDescriptor = new LocalizedPropertyDescriptor( triggerMode, false, triggerModeConverter );
            // The bold handler is picked to match the value list: Double counts as non-default
            // under TSA, Dependent otherwise.
            if( CycleMode == InCycleMode.TSA )
            {
                triggerModeDescriptor.ChangeShouldBeBoldInPropertyGridHandler( IsBoldTriggerModeTSA );
            }
            else
            {
                triggerModeDescriptor.ChangeShouldBeBoldInPropertyGridHandler( IsBoldTriggerModeVector );
            }
            triggerModeDescriptor.MoveCategoryUp( 4 );
            filteredProperties.Add( triggerModeDescriptor );

            // Tests the stored trigger mode rather than the mode list, so the start and stop rows
            // appear whenever the value is Variable, in any CycleMode.
            if( TriggerMode == InspectraTriggerMode.Variable )
            {
                var startTriggerDescriptor =
                    new LocalizedPropertyDescriptor( baseProperties["VariableTriggerStartValue"], false );
                startTriggerDescriptor.MoveCategoryUp( 4 );
                filteredProperties.Add( startTriggerDescriptor );

                var stopTriggerDescriptor =
                    new LocalizedPropertyDescriptor( baseProperties["VariableTriggerStopValue"], false );
                stopTriggerDescriptor.MoveCategoryUp( 4 );
                filteredProperties.Add( stopTriggerDescriptor );
            }

            // The sampling method row appears only in Vector mode.
            if( CycleMode == InCycleMode.Vector )
            {
                // SamplingMethodForVectors
                PropertyDescriptor samplingMethodProperty = baseProperties["SamplingMethodForVectors"];
                InspectraEnumConverter samplingMethodConverter =
                    new InspectraEnumConverter( typeof( InCycleSamplingMethod ) );
                LocalizedPropertyDescriptor samplingMethodDescriptor = new LocalizedPropertyDescriptor( samplingMethodProperty, false, samplingMethodConverter );
                samplingMethodDescriptor.ChangeShouldBeBoldInPropertyGridHandler( IsBoldSamplingMethodForVectors );
                samplingMethodDescriptor.MoveCategoryUp( 4 );
                filteredProperties.Add( samplingMethodDescriptor );
            }

            // Evaluation averaging and expression timebase rows are shown for every profile, with
            // no converter passed here.
            PropertyDescriptor evaluationAveragingType = baseProperties["EvaluationAveragingType"];
            LocalizedPropertyDescriptor evaluationAveragingTypeDescriptor =
                new LocalizedPropertyDescriptor( evaluationAveragingType, false );
            evaluationAveragingTypeDescriptor.MoveCategoryUp( 3 );
            filteredProperties.Add( evaluationAveragingTypeDescriptor );


            PropertyDescriptor expressionTimebase = baseProperties["ExpressionTimebase"];
            LocalizedPropertyDescriptor expressionTimebaseDescriptor =
                new LocalizedPropertyDescriptor( expressionTimebase, false );
            expressionTimebaseDescriptor.MoveCategoryUp( 3 );
            filteredProperties.Add( expressionTimebaseDescriptor );

            // Band functions appear for non-AI profiles whose band configuration is not
            // DefaultBands, or when ONNXInputType is ShapeAreaResults; for non-AI profiles that
            // getter returns Bitmap, so the second test is decided by that value.
            if( ( !IsAIProfile && BandConfigurationType != IncycleBandConfigurationType.DefaultBands ) 
                || ONNXInputType == InCycleONNXInputType.ShapeAreaResults )
            {
                // filter bands results
                var bandfunctionsDescriptor =
                    new LocalizedPropertyDescriptor( baseProperties["BandFunctions"], false );
                bandfunctionsDescriptor.MoveCategoryUp( 2 );
                filteredProperties.Add( bandfunctionsDescriptor );
            }

            return filteredProperties;
        }

        /// <summary>
        /// Builds a new list on each call, so the converter never shares one instance between
        /// calls.
        /// </summary>
        private static List<InspectraUnit> GetAllowedSensorUnitEnumValues()
        {
            return new List<InspectraUnit>()
            {
                InspectraUnit.Second,
                InspectraUnit.Hertz, // Hz
                InspectraUnit.Meter, // m
            };
        }

        /// <summary>
        /// Public so it can be passed as a handler; returns bold for a null profile, a string unit,
        /// or any enum unit other than Second. For example, Meter gives true and Second gives
        /// false.
        /// </summary>
        public bool IsBoldSensorUnit(object obj)
        {
            if (CycleProfile is null)
                return true;

            return !SensorUnit.IsEnumValue || SensorUnit.EnumValue != InspectraUnit.Second;
        }

        // properties
        #region properties

        [LocalizedProperty( "LengthTriggerStartValue" )]
        [TypeConverter( typeof( EnumOrDoubleConverter<ConfigureFromOutsideEnum> ) )]
        public EnumOrDouble<ConfigureFromOutsideEnum> VariableTriggerStartValue
        {
            // Displayed under the VariableTrigger name but stored in the profile's
            // LengthTriggerStartValue, and the stop value works the same way.
            get { return CycleProfile.LengthTriggerStartValue; }
            set { CycleProfile.LengthTriggerStartValue = value; }
        }

        [LocalizedProperty( "LengthTriggerStopValue" )]
        [TypeConverter( typeof( EnumOrDoubleConverter<ConfigureFromOutsideEnum> ) )]
        public EnumOrDouble<ConfigureFromOutsideEnum> VariableTriggerStopValue
        {
            get { return CycleProfile.LengthTriggerStopValue; }
            set { CycleProfile.LengthTriggerStopValue = value; }
        }

        [LocalizedProperty( "ONNXInputType" )]
        public InCycleONNXInputType ONNXInputType
        {
            get
            {
                // Non-AI profiles report Bitmap, so reading this never fails on them.
                if ( CycleProfile is InspectraCycleAIProfile p)
                {
                    return p.ONNXInputType;
                }
                return InCycleONNXInputType.Bitmap;
            }
            set
            {
                // Writes to a non-AI profile are dropped silently.
                if ( CycleProfile is InspectraCycleAIProfile p)
                {
                    p.ONNXInputType = value;
                }
            }
        }

        [LocalizedProperty( "CycleMode" )]
        [TypeConverter( typeof( EnumOrStringConverterShared<InCycleMode> ) )]
        public InCycleMode CycleMode
        {
            // Changing this reshapes the grid on the next GetProperties call: the sample, trigger
            // and sampling method rows all depend on it.
            get { return CycleProfile.CycleMode; }
            set { CycleProfile.CycleMode = value; }
        }

        [LocalizedProperty( "SamplingMethodForVectors" )]
        [TypeConverter( typeof( EnumOrStringConverterShared<InCycleSamplingMethod> ) )]
        public InCycleSamplingMethod SamplingMethodForVectors
        {
            get { return CycleProfile.SamplingMethodForVectors; }
            set { CycleProfile.SamplingMethodForVectors = value; }
        }

        [LocalizedProperty("IncycleSensorUnit")]
        public EnumOrString<InspectraUnit> SensorUnit
        {
            // Goes through the InspectraProfileBase cast; if the profile is not of that type the
            // cast throws InvalidCastException.
            get { return ((InspectraProfileBase)CycleProfile).SensorUnit; }
            set { ((InspectraProfileBase)CycleProfile).SensorUnit = value; }
        }

        [LocalizedProperty( "Inspectra.NrSamplesPerCycle" )]
        public int NrSamplesPerCycle
        {
            // Same storage as NrSamplesPerSubcycle below; GetProperties shows only one of the two.
            get { return CycleProfile.NrSamplesPerSubCycle; }
            set
            {
                CycleProfile.NrSamplesPerSubCycle = value;
            }
        }

        [LocalizedProperty( "Inspectra.NrSamplesPerSubCycle" )]
        public int NrSamplesPerSubcycle
        {
            get { return CycleProfile.NrSamplesPerSubCycle; }
            set
            {
                CycleProfile.NrSamplesPerSubCycle = value;
            }
        }

        [LocalizedProperty( "Inspectra.UseSubCycles" )]
        public bool UseSubCycles
        {
            // Controls both the label of the sample count row and whether the NrSubCycles row is
            // listed.
            get { return CycleProfile.UseSubCycles; }
            set
            {
                CycleProfile.UseSubCycles = value;
            }
        }

        [LocalizedProperty( "Inspectra.NrSubCycles" )]
        public int NrSubCycles
        {
            get { return CycleProfile.NrSubCycles; }
            set
            {
                CycleProfile.NrSubCycles = value;
            }
        }

        [LocalizedProperty( "Inspectra.NrCyclesPerCalculation" )]
        public int NrCyclesPerCalculation
        {
            // Controls whether the AveragingType row is listed and whether this row is bold.
            get { return CycleProfile.NrCyclesPerCalculation; }
            set
            {
                CycleProfile.NrCyclesPerCalculation = value;
            }
        }

        [LocalizedProperty( "InspectraCycle.AveragingType" )]
        public InspectraAveragingType AveragingType
        {
            get { return CycleProfile.AveragingType; }
            set
            {
                CycleProfile.AveragingType = value;
            }
        }

        [LocalizedProperty( "Inspectra.TriggerMode" )]
        public InspectraTriggerMode TriggerMode
        {
            // TriggerMode and TriggerModeVector are two views of the single stored trigger mode.
            get { return CycleProfile.TriggerMode; }
            set { CycleProfile.TriggerMode = value; }
        }

        [LocalizedProperty( "Inspectra.TriggerModeVector" )]
        public InspectraTriggerMode TriggerModeVector
        {
            get { return CycleProfile.TriggerMode; }
            set { CycleProfile.TriggerMode = value; }
        }

        [LocalizedProperty("Incycle.BandConfigurationType")]
        public IncycleBandConfigurationType BandConfigurationType
        {
            get
            {
                // The band properties cast CalculationProperties to CycleCalculationProperties;
                // any other type throws InvalidCastException.
                return ((CycleCalculationProperties)CycleProfile.CalculationProperties).BandConfigurationType;
            }
            set
            {
                ((CycleCalculationProperties)CycleProfile.CalculationProperties).BandConfigurationType = value;
            }
        }

        [LocalizedProperty("Incycle.FixedNumberOfBands")]
        public int FixedNumberOfBands
        {
            get
            {
                return ((CycleCalculationProperties)CycleProfile.CalculationProperties).FixedNumberOfBands;
            }
            set
            {
                ((CycleCalculationProperties)CycleProfile.CalculationProperties).FixedNumberOfBands = value;
            }
        }

        [LocalizedProperty( "Incycle.AreaResults" )]
        [Editor( typeof( InspectraFunctionCheckedListboxEditor ), typeof( UITypeEditor ) )]
        public CycleBandFunctionList BandFunctions
        {
            get
            {
                // Edited with InspectraFunctionCheckedListboxEditor, and the result is written
                // back to the calculation properties as a whole list.
                return ((CycleCalculationProperties)CycleProfile.CalculationProperties).BandFunctions;
            }
            set
            {
                ((CycleCalculationProperties)CycleProfile.CalculationProperties).BandFunctions = value;
            }
        }

        /// <summary>
        /// The PropertyGrid compares the value with the DefaultValue attribute, Average here, to
        /// decide bold text and what Reset restores.
        /// </summary>
        [LocalizedProperty( "Inspectra.EvaluationAveragingType" )]
        [TypeConverter( typeof( InspectraEnumConverter ) )]
        [DefaultValue( InspectraEvaluationAveragingType.Average )]
        public InspectraEvaluationAveragingType EvaluationAveragingType
        {
            get { return CycleProfile.EvaluationAveragingType; }
            set { CycleProfile.EvaluationAveragingType = value; }
        }

        /// <summary>
        /// The DefaultValue of 1000000 serves the same bold and reset role for the timebase.
        /// </summary>
        [LocalizedProperty( "Inspectra.ExpressionTimebase" )]
        [TypeConverter( typeof( InspectraTimebaseTypeConverter ) )]
        [DefaultValue( 1000000 )]
        public int ExpressionTimebase
        {
            get { return CycleProfile.ExpressionTimebase; }
            set { CycleProfile.ExpressionTimebase = value; }
        }

        #endregion

        #region ICustomTypeDescriptor

        /// <summary>
        /// These members pass true so TypeDescriptor uses plain reflection on this object and does
        /// not come back into this descriptor.
        /// </summary>
        public virtual string GetClassName()
        {
            return TypeDescriptor.GetClassName( this, true );
        }

        public virtual AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes( this, true );
        }

        public virtual string GetComponentName()
        {
            return TypeDescriptor.GetComponentName( this, true );
        }

        public virtual TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter( this, true );
        }

        public virtual EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent( this, true );
        }

        public virtual PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty( this, true );
        }

        public virtual object GetEditor( Type editorBaseType )
        {
            return TypeDescriptor.GetEditor( this, editorBaseType, true );
        }

        public virtual EventDescriptorCollection GetEvents( Attribute[] attributes )
        {
            return TypeDescriptor.GetEvents( this, attributes, true );
        }

        public virtual EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents( this, true );
        }

        /// <summary>
        /// Every descriptor acts on this wrapper, so grid edits go through the forwarding
        /// properties above into CycleProfile.
        /// </summary>
        public virtual object GetPropertyOwner( PropertyDescriptor pd )
        {
            return this;
        }
        #endregion
    }
}
