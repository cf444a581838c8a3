/*
 * Holds the settings for one FFT spectrum curve and moves them between the registry profile, curve
 * XML files and server-side spectrum calculations. Each loader builds an instance through the
 * constructor's defaults and then overwrites members from its source. The server path resolves a
 * calculation by id through IInspectraInfoProvider, applies its properties through
 * Curve.ApplySpectrumCalculationProperties and then syncs bands. The XML path writes either a
 * protected profile plus encrypted bands or a plain SpectrumProfile, depending on whether the host
 * offers IProtectedSaveAndLoad. The static helpers map enum values between the FFT library types
 * and the Inspectra types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.FFT.Managed;
using qualelia.Utilities.Forms;
using qualelia.Utilities.Interfaces;
using qualelia.View.Utility;
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;
using cytaRio.Shared.Inspectra.CurveData;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Extends CurveSettings with FFT calculation parameters, most of which are kept in a
    /// CalcSettings object that Clone and CopyTo replace with a copy, so two settings never share
    /// one.
    /// </summary>
    public class FFTCurveSettings : CurveSettings
    {
        /// <summary>
        /// Shared, writable default for the band curve function. The constructor, the registry
        /// reader and both XML readers fall back to it when no value is stored.
        /// </summary>
        public static InspectraAnalogSignalFunction BandFunctionFFTDefault = InspectraAnalogSignalFunction.BandPeak;

        /// <summary>
        /// Backing fields for SensorType and SpectrumType. Loaders and copy methods that assign the
        /// fields directly skip the setters' recalculation of the integration count.
        /// </summary>
        private InspectraSensorType sensorType;
        private InspectraSpectrumType spectrumType;
        /// <summary>
        /// Protected backing store exposed through the SensorUnit override. Clone gives the copy
        /// its own instance through Clone().
        /// </summary>
        protected EnumOrString<InspectraUnit> sensorUnit = new EnumOrString<InspectraUnit>();

        /// <summary>
        /// Empty by default. It is set from the server calculation info or the old XML element
        /// "preprocessingProfile", and it is written back to XML.
        /// </summary>
        public string PreprocessingProfile { get; set; } = "";

        /// <summary>
        /// Every loader in this class starts from this constructor, so these values apply to any
        /// member the loader's source does not supply.
        /// </summary>
        public FFTCurveSettings(Guid id)
            : base(FFTView.ViewMode.FFT, id)
        {
            // CalcSettings is created first, so it already exists when the next line hands this
            // instance to Curve.ApplySpectrumCalculationProperties.
            CalcSettings = new CalcSettings();
            Curve.ApplySpectrumCalculationProperties(new SpectrumCalculationProperties(this.UseAllBins), this);
            // These three assignments come after the apply call, so they override any value it set
            // for the same members.
            AdvanceUnit = InspectraUnit.Kilometre;
            UseAllBins = true;
            bandCurveFunction = BandFunctionFFTDefault;
        }

        /// <summary>
        /// The setter is private, but Clone and CopyTo can still replace the whole object with a
        /// copy because they run inside this class.
        /// </summary>
        public CalcSettings CalcSettings { get; private set; }
        
        public bool FrequencyUnitInCPM { get; set; }

        public InspectraUnit AdvanceUnit { get; set; }

        public override EnumOrString<InspectraUnit> SensorUnit
        {
            get { return this.sensorUnit; }
            set { this.sensorUnit = value; }
        }

        /// <summary>
        /// Used for TbData
        /// </summary>
        public override int TbData
        {
            // Stored in CalcSettings, so the value follows any CalcSettings replacement made by
            // Clone or CopyTo.
            get { return CalcSettings.TbData; }
            set { CalcSettings.TbData = value; }
        }

        /// <summary>
        /// Derived only from AdvanceUnit. Distance, linear speed and None units give Position, and
        /// every other unit gives RPM. For example, Kilometre (the constructor default) gives
        /// Position.
        /// </summary>
        public InspectraOrderMode OrderMode
        {
            get
            {
                if (AdvanceUnit == InspectraUnit.mm || AdvanceUnit == InspectraUnit.mm_s || AdvanceUnit == InspectraUnit.Metre || AdvanceUnit == InspectraUnit.Kilometre || AdvanceUnit == InspectraUnit.Inch || AdvanceUnit == InspectraUnit.Feet || AdvanceUnit == InspectraUnit.M_S || AdvanceUnit == InspectraUnit.Knots || AdvanceUnit == InspectraUnit.None)
                    return InspectraOrderMode.Position;
                else
                    return InspectraOrderMode.RPM;
            }
        }

        public override int ValueLength
        {
            // Number of usable spectrum values for the resolution ResData. With ResData = 1024,
            // UseAllBins gives 1024 / 2.0 = 512 values; otherwise 1024 / 2.56 = 400. The cast
            // truncates any fraction.
            get { return (int)(CalcSettings.ResData / (UseAllBins ? 2.0 : 2.56)); }
        }

        /// <summary>
        /// Converts the FFT input mode to the Inspectra input mode and lets
        /// SpectrumCalculationProperties build the frequency unit text from AdvanceUnit and the
        /// advance signal's unit.
        /// </summary>
        public string GetLengthFrequencyUnit(FFTInputMode inputMode, string advanceSignalUnit)
        {
            return SpectrumCalculationProperties.GetLengthFrequencyUnit(AdvanceUnit, advanceSignalUnit, ConvertToInspectraInputMode(inputMode));
        }

        /// <summary>
        /// Same conversion as above, but asks for the length unit text instead of the frequency
        /// unit.
        /// </summary>
        public string GetLengthUnit(FFTInputMode inputMode, string advanceSignalUnit)
        {
            return SpectrumCalculationProperties.GetLengthUnit(AdvanceUnit, advanceSignalUnit, ConvertToInspectraInputMode(inputMode));
        }

        public override void UpdateTimebases(IViewHost3 host)
        {
            base.UpdateTimebases(host);
            // The advance channel's timebase is looked up after the base update. A result of zero
            // or below is replaced by DefaultTimebase, so TbAdvance always ends up positive when
            // DefaultTimebase is positive.
            int tb = GetTimebase(AdvanceId, host);
            CalcSettings.TbAdvance = tb > 0 ? tb : DefaultTimebase;
        }

        /// <summary>
        /// TimeSignal maps to TimeSignal, and RevSyncSignal maps to OrderTracking. Every other FFT
        /// input mode falls through to Block.
        /// </summary>
        public static InspectraInputMode ConvertToInspectraInputMode(FFTInputMode fftInputMode)
        {
            if (fftInputMode == FFTInputMode.TimeSignal)
                return InspectraInputMode.TimeSignal;
            if (fftInputMode == FFTInputMode.RevSyncSignal)
                return InspectraInputMode.OrderTracking;
            return InspectraInputMode.Block;
        }

        /// <summary>
        /// Forwards to CalcSettings.IntegrationNumber. Assigning SensorType or SpectrumType later
        /// overwrites this value with a recalculated count.
        /// </summary>
        public int NbDifferentiateOrIntegrate
        {
            get { return this.CalcSettings.IntegrationNumber; }
            set { this.CalcSettings.IntegrationNumber = value; }
        }

        /// <summary>
        /// Forwards to CalcSettings.Factor. The registry and old XML readers default it to 1.0 when
        /// no value is stored.
        /// </summary>
        public double Factor
        {
            get { return this.CalcSettings.Factor; }
            set { this.CalcSettings.Factor = value; }
        }

        /// <summary>
        /// Id of the advance (order) channel. The server loader sets it to an empty string when
        /// order calculation is disabled, and SaveToXmlInternal writes it as the Channel element's
        /// Id attribute.
        /// </summary>
        public string AdvanceId { get; set; }

        public bool EnableAveraging { get; set; }

        public int AverageCount { get; set; }

        public InspectraSensorType SensorType
        {
            get { return this.sensorType; }
            // The setter keeps CalcSettings.IntegrationNumber consistent with the sensor/spectrum
            // pair by recalculating it after every assignment.
            set
            {
                this.sensorType = value;
                UpdateIntegrationNumber();
            }
        }

        public InspectraSpectrumType SpectrumType {
            get { return this.spectrumType; }
            // Like SensorType, this setter recalculates the integration count. A code path that
            // needs both values changed should assign them before reading
            // NbDifferentiateOrIntegrate.
            set
            {
                this.spectrumType = value;
                UpdateIntegrationNumber();
            }
        }

        public InspectraUnit SpectrumUnit { get; set; }

        public bool UseAllBins { get; set; }

        public InspectraEvaluationAveragingType EvaluationAveragingType { get; set; }

        public int ExpressionTimebase { get; set; }

        public bool AverageSignals { get; set; }

        public bool RemoveLinearTrend { get; set; }

        public InspectraRMSMethod RMSMethod { get; set; }

        public InspectraUnit LengthSignalUnit { get; set; }

        public InspectraUnit SpeedSignalUnit { get; set; }

        public int OrderPulsesPerRevolution { get; set; }

        /// <summary>
        /// Asks SpectrumCalculationProperties how many times to integrate or differentiate to get
        /// from the sensor quantity to the spectrum quantity, and stores the answer in
        /// CalcSettings.
        /// </summary>
        private void UpdateIntegrationNumber()
        {
            this.CalcSettings.IntegrationNumber = SpectrumCalculationProperties.GetNumberOfTimesToIntegrateOrDifferentiate(spectrumType, sensorType);
        }

        /// <summary>
        /// Builds settings from the registry profile of the FFT view mode. Every key falls back to
        /// the constructor's value or to a fixed default, so a missing profile still yields a
        /// usable instance.
        /// </summary>
        public static FFTCurveSettings LoadFromRegistry(FFTInputMode mode, int colorIndex, string dataId, string advanceId, bool hidden, Guid id)
        {
            FFTCurveSettings s = new FFTCurveSettings(id);

            // The common base values are loaded first, and the FFT-specific keys below are read
            // from the same section.
            LoadFromRegistryCommon(s, colorIndex, dataId, hidden, id);

            IProfiler profiler = ViewPlugin.GetMainProfile(FFTView.ViewMode.FFT);
            s.bandCurveFunction = (InspectraAnalogSignalFunction)profiler.ReadProfileInt(section, "BandCurveFunction", (int)BandFunctionFFTDefault);
            s.AdvanceId = advanceId;
            s.CalcSettings.InputMode = mode;
            s.CalcSettings.ResData = profiler.ReadProfileInt(section, "resData", s.CalcSettings.ResData);
            s.CalcSettings.ResLength = profiler.ReadProfileDouble(section, "resLength", s.CalcSettings.ResLength);
            s.CalcSettings.StartLength = profiler.ReadProfileDouble(section, "startLength", s.CalcSettings.StartLength);
            s.CalcSettings.Window = (FFTWindow)profiler.ReadProfileInt(section, "window", (int)s.CalcSettings.Window);
            s.CalcSettings.Component = (FFTComponent)profiler.ReadProfileInt(section, "component", (int)s.CalcSettings.Component);
            // A stored Decibel component is never kept. It is turned into Amplitude, so a curve
            // loaded this way never starts in Decibel mode.
            if (s.CalcSettings.Component == FFTComponent.Decibel)
                s.CalcSettings.Component = FFTComponent.Amplitude;
            s.CalcSettings.ValueMode = (FFTValueMode)profiler.ReadProfileInt(section, "valueMode", (int)s.CalcSettings.ValueMode);
            s.CalcSettings.SurpressDc = profiler.ReadProfileBool(section, "surpressDc", s.CalcSettings.SurpressDc);
            s.CalcSettings.Overlap = profiler.ReadProfileDouble(section, "overlap", s.CalcSettings.Overlap);
            s.CalcSettings.AveragingType = (AveragingType)profiler.ReadProfileInt(section, "averagingType", (int)s.CalcSettings.AveragingType);
            s.EnableAveraging = profiler.ReadProfileBool(section, "averaging", false);
            s.AverageCount = profiler.ReadProfileInt(section, "averageCount", 3);
            s.CalcSettings.Factor = profiler.ReadProfileDouble(section, "factor", 1.0);
            // The fields are assigned directly, not through the setters, so the integration count
            // is calculated only once, by the explicit call after all keys are read.
            s.sensorType = (InspectraSensorType)profiler.ReadProfileInt(section, "sensorType", (int)InspectraSensorType.Acceleration);
            s.spectrumType = (InspectraSpectrumType)profiler.ReadProfileInt(section, "spectrumType", (int)InspectraSpectrumType.Acceleration);
            s.SpectrumUnit = (InspectraUnit)profiler.ReadProfileInt(section, "spectrumUnit", (int)InspectraUnit.m_s2);
            s.SpeedSignalUnit = (InspectraUnit)profiler.ReadProfileInt(section, "speedSignalUnit", (int)InspectraUnit.mm_s);
            s.LengthSignalUnit = (InspectraUnit)profiler.ReadProfileInt(section, "lengthSignalUnit", (int)InspectraUnit.mm);
            s.CalcSettings.OrderType = (FFTOrderType)profiler.ReadProfileInt(section, "orderType", (int)FFTOrderType.Length);
            // The default for advanceUnit depends on values read just above, so this line must
            // stay after the orderType, lengthSignalUnit and speedSignalUnit reads. For example,
            // with no stored advanceUnit, orderType Length and the default lengthSignalUnit mm,
            // AdvanceUnit becomes mm and OrderMode returns Position.
            s.AdvanceUnit = (InspectraUnit)profiler.ReadProfileInt(section, "advanceUnit", (int)(s.CalcSettings.OrderType == FFTOrderType.Length ? s.LengthSignalUnit : s.SpeedSignalUnit));
            s.UseAllBins = profiler.ReadProfileBool(section, "useAllBins", true);
            s.RemoveLinearTrend = profiler.ReadProfileBool(section, "removeLinearTrend", false);

            // Needed because the sensor and spectrum types were written to the fields directly,
            // bypassing the setters that would otherwise recalculate the count.
            s.UpdateIntegrationNumber();

            return s;
        }

        /// <summary>
        /// Reads only the stored band curve function from the FFT profile and falls back to
        /// BandFunctionFFTDefault. The server loader uses it when no other band function can be
        /// determined.
        /// </summary>
        public static InspectraAnalogSignalFunction LoadBandCurveFunctionFromRegistry()
        {
          return  (InspectraAnalogSignalFunction)ViewPlugin.GetMainProfile(FFTView.ViewMode.FFT).ReadProfileInt(section, "BandCurveFunction", (int)BandFunctionFFTDefault);
        }
        /// <summary>
        /// Creates a fresh instance with the given band metadata and a clone of the difference
        /// config, then fills it from the server. It returns null when the bool overload rejects
        /// the calculation. The caller's DifferenceConfig is cloned, so later changes to it do not
        /// reach these settings.
        /// </summary>
        public static FFTCurveSettings LoadFromServer(IViewHost3 host, GetColorOfBand colorGetter, string dataId, string inspectraId,
            InspectraAnalogSignalFunction bandCurveFunction,
            int colorIndex, CurveStyle curveStyle, FillStyle fillStyle, bool improveVisibilityOfCurvesIfNoFill, bool hidden, Guid id,
            List<ViewBandMetadata> l, DifferenceConfig dc)
        {
            FFTCurveSettings s = new FFTCurveSettings(id);
            s.bandMetadata = l;
            s.BandFunctionDifferenceConfig = dc.Clone();
            return LoadFromServer(s, host, colorGetter, dataId, inspectraId, bandCurveFunction, colorIndex, curveStyle, fillStyle, improveVisibilityOfCurvesIfNoFill, hidden, id) ? s : null;
        }

        /// <summary>
        /// Fills the settings from the server calculation inspectraId, but only if that
        /// calculation's input channel equals dataId; otherwise it returns false and leaves the
        /// settings as they were. BandFunctionDifferenceConfig must already be set, because it is
        /// read before anything is assigned.
        /// </summary>
        public static bool LoadFromServer(FFTCurveSettings s, IViewHost3 host, GetColorOfBand colorGetter, string dataId, string inspectraId,
            InspectraAnalogSignalFunction bandCurveFunction,
            int colorIndex, CurveStyle curveStyle, FillStyle fillStyle, bool improveVisibilityOfCurvesIfNoFill, bool hidden, Guid id)
        {
            IInspectraInfoProvider infoProvider = host.GetService(typeof(IInspectraInfoProvider)) as IInspectraInfoProvider;
            SpectrumCalculationInformation info = infoProvider.GetInspectraInfo(inspectraId) as SpectrumCalculationInformation;

            if (info == null || !info.InputChannel.Equals(dataId))
                return false;

            cytaRio.Shared.Inspectra.SpectrumCalculationProperties spectrumCalculationProperties = info.CalculationProperties;

            s.FrequencyUnitInCPM = spectrumCalculationProperties.FrequencyUnitInCPM;
            // The value 10000 and an enabled band difference both trigger a search for a concrete
            // function. A teach-capable calculation supplies one from its monitoring mode and
            // profile type. If the value is still 10000 after that, the registry value is used.
            if (bandCurveFunction == (InspectraAnalogSignalFunction)10000 || s.BandFunctionDifferenceConfig.Enable)
            {
                if (spectrumCalculationProperties is cytaRio.Shared.Inspectra.ITeachProperties tp)
                {
                    bandCurveFunction = cytaRio.Shared.Inspectra.MonitoringModeToAnalogFunction.GetMonitoredAnalogFunction(tp.MonitoringMode, info.ProfileType);
                }
                if (bandCurveFunction == (InspectraAnalogSignalFunction)10000)
                {
                    bandCurveFunction = LoadBandCurveFunctionFromRegistry();
                }
            }
            s.bandCurveFunction = bandCurveFunction;
            s.dataId = dataId;
            // The advance channel is taken from the calculation only when order calculation is
            // enabled there; otherwise AdvanceId becomes empty.
            s.AdvanceId = info.CalculationProperties.OrderCalculationProperties.OrderEnable ? info.OrderChannel : string.Empty;
            s.inspectraId = inspectraId;
            s.colorIndex = colorIndex;
            // Copies the server's calculation properties onto these settings. The assignments
            // below come after it, so the caller's style, visibility and id take precedence.
            Curve.ApplySpectrumCalculationProperties(spectrumCalculationProperties, s);
            s.curveStyle = curveStyle;
            s.fillStyle = fillStyle;
            s.improveVisibilityOfCurvesIfNoFill = improveVisibilityOfCurvesIfNoFill;
            s.hidden = hidden;
            s.curveId = id;
            
            s.PreprocessingProfile = info.PreprocessingProfile;

            // Band synchronisation runs last, after the server properties and the band function
            // have been applied to the settings.
            CurveSettings.SyncBandsWithServer(s, colorGetter, info);

            return true;
        }

        /// <summary>
        /// Reads the curve's display and band-difference options from an XML node and then loads
        /// the calculation itself from the server. Because the id from the node is the only link to
        /// the server, the result is null whenever the server has no matching calculation.
        /// </summary>
        public static FFTCurveSettings LoadFromServer(IViewHost3 host, GetColorOfBand colorGetter, XmlNode node)
        {
            //grab the inspectra id for the server;
            string inspectraId = null;
            // Only the first child of the Inspectra element is used as the id. Without that
            // element, inspectraId stays null, and the bool overload returns false for a null or
            // empty id.
            if (node.SelectSingleNode("child::Inspectra") != null && node.SelectSingleNode("child::Inspectra").ChildNodes != null)
                inspectraId = node.SelectSingleNode("child::Inspectra").ChildNodes[0].InnerText;
            InspectraAnalogSignalFunction bandCurveFunction = (InspectraAnalogSignalFunction)XmlHelper.LoadElementInt(node, "bandCurveFunction", (int)BandFunctionFFTDefault);

            int colorIndex = XmlHelper.LoadElementInt(node, "colorIndex");
            CurveStyle curveStyle = (CurveStyle)XmlHelper.LoadElementInt(node, "style");
            FillStyle fillStyle = (FillStyle)XmlHelper.LoadElementInt(node, "fill");
            bool improveVisibilityOfCurvesIfNoFill = XmlHelper.LoadElementBool(node, "improveVisibilityOfCurvesIfNoFill", false);
            DifferenceConfig dc = new DifferenceConfig();
            dc.Enable = XmlHelper.LoadElementBool(node, "EnableBandDifference", false);
            dc.EnablePercentage = XmlHelper.LoadElementBool(node, "EnableBandDifferencePercentage", false);
            dc.EnableAbsoluteValues = XmlHelper.LoadElementBool(node, "EnableBandDifferenceAbsoluteValues", false);
            dc.Reference = (DifferenceReference)XmlHelper.LoadElementInt(node, "BandDifferenceReference", (int)DifferenceReference.HighestPeak);
            dc.OnlyExceededLimits = XmlHelper.LoadElementBool(node, "OnlyExceededLimits", false);
            bool hidden = XmlHelper.LoadElementBool(node, "hidden", false);
            Guid id;
            // If the stored id is missing or does not parse, TryParse leaves id as Guid.Empty.
            Guid.TryParse(XmlHelper.LoadElementString(node, "id", ""), out id);

            FFTCurveSettings s = LoadFromServer(host, colorGetter, inspectraId, bandCurveFunction, colorIndex, curveStyle, fillStyle, improveVisibilityOfCurvesIfNoFill, hidden, id, new List<ViewBandMetadata>(), dc);

            // Encrypted bands are read from the node only after a successful server load, so they
            // are applied on top of the bands synced from the server.
            if (s != null)
                CurveSettings.LoadEncryptedBands(host, s, node);
            return s;
        }

        /// <summary>
        /// Overload without a data id. The signal id is taken from the server calculation itself,
        /// so only the inspectra id is needed.
        /// </summary>
        public static FFTCurveSettings LoadFromServer(IViewHost3 host, GetColorOfBand colorGetter, string inspectraId,
            InspectraAnalogSignalFunction bandCurveFunction,
            int colorIndex, CurveStyle curveStyle, FillStyle fillStyle, bool improveVisibilityOfCurvesIfNoFill, bool hidden, Guid id,
            List<ViewBandMetadata> spectrumBandMetadataList, DifferenceConfig dc)
        {
            FFTCurveSettings s = new FFTCurveSettings(id);
            s.bandMetadata = spectrumBandMetadataList;
            s.BandFunctionDifferenceConfig = dc.Clone();
            return LoadFromServer(s, host, colorGetter, inspectraId, bandCurveFunction, colorIndex, curveStyle, fillStyle, improveVisibilityOfCurvesIfNoFill, hidden, id) ? s : null;
        }

        /// <summary>
        /// Resolves the input channel of calculation inspectraId and then delegates to the data-id
        /// overload. It returns false if the host has no info provider, if the calculation is
        /// unknown, or if either id is null or empty.
        /// </summary>
        public static bool LoadFromServer(FFTCurveSettings cs, IViewHost3 host, GetColorOfBand colorGetter, string inspectraId,
            InspectraAnalogSignalFunction bandCurveFunction,
            int colorIndex, CurveStyle curveStyle, FillStyle fillStyle, bool improveVisibilityOfCurvesIfNoFill, bool hidden, Guid id)
        {
            IInspectraInfoProvider infoProvider = host.GetService(typeof(IInspectraInfoProvider)) as IInspectraInfoProvider;

            if (infoProvider == null)
                return false;

            SpectrumCalculationInformation info = infoProvider.GetInspectraInfo(inspectraId) as SpectrumCalculationInformation;

            if (info == null)
                return false;

            string signalId = info.InputChannel;

            if (string.IsNullOrEmpty(inspectraId) || string.IsNullOrEmpty(signalId))
                return false;

            // Passing the calculation's own input channel means the channel check in the data-id
            // overload always matches on this path.
            if (LoadFromServer(cs, host, colorGetter, signalId, inspectraId, bandCurveFunction, colorIndex, curveStyle, fillStyle, improveVisibilityOfCurvesIfNoFill, hidden, id))
                return true;

            return false;
        }

        /// <summary>
        /// Writes the FFT settings under the same keys that LoadFromRegistry reads. Any key added
        /// to one method needs the matching change in the other.
        /// </summary>
        public override void SaveToRegistry()
        {
            base.SaveToRegistry();

            Profiler.WriteProfileInt(section, "BandCurveFunction", (int)bandCurveFunction);
            Profiler.WriteProfileInt(section, "resData", CalcSettings.ResData);
            Profiler.WriteProfileDouble(section, "resLength", CalcSettings.ResLength);
            Profiler.WriteProfileDouble(section, "startLength", CalcSettings.StartLength);
            Profiler.WriteProfileInt(section, "window", (int)CalcSettings.Window);
            Profiler.WriteProfileInt(section, "component", (int)CalcSettings.Component);
            Profiler.WriteProfileInt(section, "valueMode", (int)CalcSettings.ValueMode);
            Profiler.WriteProfileBool(section, "surpressDc", CalcSettings.SurpressDc);
            Profiler.WriteProfileDouble(section, "overlap", CalcSettings.Overlap);
            Profiler.WriteProfileInt(section, "averagingType", (int)CalcSettings.AveragingType);
            Profiler.WriteProfileBool(section, "averaging", EnableAveraging);
            Profiler.WriteProfileInt(section, "averageCount", AverageCount);
            Profiler.WriteProfileDouble(section, "factor", CalcSettings.Factor);
            // The backing fields are saved. LoadFromRegistry restores them the same way and then
            // recalculates the integration count, so the count itself is never stored.
            Profiler.WriteProfileInt(section, "sensorType", (int)sensorType);
            Profiler.WriteProfileInt(section, "spectrumType", (int)spectrumType);
            Profiler.WriteProfileInt(section, "spectrumUnit", (int)SpectrumUnit);
            Profiler.WriteProfileBool(section, "removeLinearTrend", RemoveLinearTrend);
            Profiler.WriteProfileBool(section, "useAllBins", UseAllBins);
            Profiler.WriteProfileInt(section, "advanceUnit", (int)AdvanceUnit);
            Profiler.WriteProfileInt(section, "speedSignalUnit", (int)SpeedSignalUnit);
            Profiler.WriteProfileInt(section, "lengthSignalUnit", (int)LengthSignalUnit);
            Profiler.WriteProfileInt(section, "orderType", (int)CalcSettings.OrderType);
        }
        /// <summary>
        /// Loads into this existing instance through the shared static reader, so members absent
        /// from the node keep their current values.
        /// </summary>
        public override void LoadFromXmlNonStatic(IViewHost3 host, XmlNode node, bool loadDataId)
        {
            LoadFromXml(host, this, node, loadDataId);
        }
        public static FFTCurveSettings LoadFromXml(IViewHost3 host, XmlNode node, bool loadDataId)
        {
            // A new random Guid is used here. Whatever the common loader reads from the node then
            // applies on top of it.
            FFTCurveSettings s = new FFTCurveSettings(Guid.NewGuid());
            LoadFromXml(host, s, node, loadDataId);
            return s;
        }

        /// <summary>
        /// Chooses the format by the node's Version element. Version 2 or higher reads a protected
        /// or plain spectrum profile, and anything else, including a missing Version element, goes
        /// through LoadFromXmlOld.
        /// </summary>
        public static FFTCurveSettings LoadFromXml(IViewHost3 host, FFTCurveSettings s, XmlNode node, bool loadDataId)
        {
            LoadFromXmlCommon(host, s, node, loadDataId);

            s.bandCurveFunction = (InspectraAnalogSignalFunction)XmlHelper.LoadElementInt(node, "bandCurveFunction", (int)BandFunctionFFTDefault);
            // Reads the Id attribute of the Channel element that SaveToXmlInternal writes.
            s.AdvanceId = node.SelectSingleNode("child::Channel").Attributes["Id"].InnerText;
            //old trend files can have the Version == 1 and all the parameters are inside the XML file
            //trend files saved with new version 2 will denote the settings as encoded strings
            if ( XmlHelper.LoadElementInt(node, "Version", 1) > 1)
            {
                // Which of the two version-2 formats is read depends only on whether the host
                // offers IProtectedSaveAndLoad now, mirroring the choice SaveToXmlInternal makes
                // when saving.
                IProtectedSaveAndLoad ps = host.GetService(typeof(IProtectedSaveAndLoad)) as IProtectedSaveAndLoad;
                if (ps != null)
                {
                    string profile = XmlHelper.LoadElementString(node, "Profile", string.Empty);
                    SpectrumCalculationProperties props = ps.LoadProtectedSpectrumCalculationProperties(profile) as SpectrumCalculationProperties;
                    if (props != null)
                    {
                        // The protected profile is applied only if it decodes to
                        // SpectrumCalculationProperties. The encrypted bands are loaded either
                        // way.
                        Curve.ApplySpectrumCalculationProperties(props, s);
                    }
                    CurveSettings.LoadEncryptedBands(host, s, node);
                }
                else
                {
                    string profile = XmlHelper.LoadElementString(node, "SpectrumProfile", string.Empty);
                    if (string.IsNullOrEmpty(profile)== false)
                    {
                        var doc = new XmlDocument();
                        // Clearing XmlResolver stops XmlDocument from resolving external resources
                        // such as DTDs while it parses the embedded profile.
                        doc.XmlResolver = null;
                        doc.LoadXml(profile);
                        XmlNodeList nl = doc.ChildNodes;
                        if (nl.Count > 0)
                        {
                            // Only the first child node of the parsed profile is passed on.
                            // SaveToXmlInternal writes this text as a single root element.
                            XmlNode n = nl[0];
                            InspectraSpectrumCalculationPropertiesBase props = new InspectraSpectrumCalculationPropertiesBase();
                            props.LoadFromXml(n);
                            Curve.ApplySpectrumCalculationProperties(props, s);
                            // The plain profile format carries no bands, so any band metadata
                            // already present is dropped.
                            s.bandMetadata.Clear();
                        }
                    }
                }
            }
            else
                LoadFromXmlOld(host, s, node, loadDataId);

            return s;
        }

        /// <summary>
        /// Reads the version-1 layout, where every calculation parameter is its own XML element.
        /// Several reads have no explicit default, so XmlHelper's defaults apply when an element is
        /// missing.
        /// </summary>
        private static FFTCurveSettings LoadFromXmlOld(IViewHost3 host, FFTCurveSettings s, XmlNode node, bool loadDataId)
        {
            s.EnableAveraging = XmlHelper.LoadElementBool(node, "averaging", s.EnableAveraging);
            s.AverageCount = XmlHelper.LoadElementInt(node, "averageCount", s.AverageCount);
            s.CalcSettings.ResData = XmlHelper.LoadElementInt(node, "resData");
            s.CalcSettings.ResLength = XmlHelper.LoadElementDouble(node, "resLength");
            s.CalcSettings.Window = (FFTWindow)XmlHelper.LoadElementInt(node, "window");
            s.CalcSettings.Component = (FFTComponent)XmlHelper.LoadElementInt(node, "component");
            // As in the registry reader, a stored Decibel component is replaced by Amplitude.
            if (s.CalcSettings.Component == FFTComponent.Decibel)
                s.CalcSettings.Component = FFTComponent.Amplitude;
            s.CalcSettings.ValueMode = (FFTValueMode)XmlHelper.LoadElementInt(node, "valueMode");
            s.CalcSettings.SurpressDc = XmlHelper.LoadElementBool(node, "surpressDc");
            s.CalcSettings.Overlap = XmlHelper.LoadElementDouble(node, "overlap");
            s.CalcSettings.AveragingType = (AveragingType)XmlHelper.LoadElementInt(node, "averagingType");
            s.Factor = XmlHelper.LoadElementDouble(node, "factor", 1.0);
            s.NbDifferentiateOrIntegrate = XmlHelper.LoadElementInt(node, "nbDiffOrInt", 0);
            // Assigning SensorType and SpectrumType through their setters recalculates
            // IntegrationNumber from the pair. The count in effect afterwards therefore comes from
            // them rather than from the nbDiffOrInt element read just before.
            s.SensorType = (InspectraSensorType)XmlHelper.LoadElementInt(node, "sensorType", (int)InspectraSensorType.Acceleration);
            s.SpectrumType = (InspectraSpectrumType)XmlHelper.LoadElementInt(node, "spectrumType", (int)InspectraSpectrumType.Acceleration);
            s.SensorUnit.EnumValue = (InspectraUnit)XmlHelper.LoadElementInt(node, "sensorUnit", (int)InspectraUnit.m_s2);
            s.SpectrumUnit = (InspectraUnit)XmlHelper.LoadElementInt(node, "spectrumUnit", (int)InspectraUnit.m_s2);
            s.PreprocessingProfile = XmlHelper.LoadElementString(node, "preprocessingProfile", "");
            s.CalcSettings.StartLength = XmlHelper.LoadElementDouble(node, "startLength",0);
            s.AdvanceUnit = (InspectraUnit)XmlHelper.LoadElementInt(node, "advanceUnit", (int)InspectraUnit.Kilometre);
            s.CalcSettings.OrderType = (FFTOrderType)XmlHelper.LoadElementInt(node, "orderType", (int)FFTOrderType.Length);
            // Bands are rebuilt from scratch, one ViewBandMetadata per SpectrumBandMetadata child,
            // in document order.
            s.BandMetadata.Clear();
            foreach (XmlNode n in node.SelectNodes("child::SpectrumBandMetadata"))
            {
                ViewBandMetadata sm = new ViewBandMetadata();
                ViewBandMetadata.LoadFromXml(sm, n);
                s.BandMetadata.Add(sm);
            }
            return s;
        }

        /// <summary>
        /// Writes the base data, then the band function, CPM flag, the advance Channel element and
        /// the preprocessing profile. It ends with the calculation in one of two formats that
        /// LoadFromXml reads back when Version is above 1.
        /// </summary>
        protected override void SaveToXmlInternal(XmlWriter xmlOut, IViewHost3 viewHost3)
        {
            base.SaveToXmlInternal(xmlOut, viewHost3);

            XmlHelper.AddElement(xmlOut, "bandCurveFunction", (int)bandCurveFunction);
            XmlHelper.AddElement(xmlOut, "FrequencyUnitInCPM", FrequencyUnitInCPM);
            xmlOut.WriteStartElement("Channel");
            xmlOut.WriteAttributeString("Id", AdvanceId);
            // Active is "0" only for TimeSignal input; every other input mode writes "1".
            xmlOut.WriteAttributeString("Active", this.CalcSettings.InputMode == FFTInputMode.TimeSignal ? "0" : "1");
            xmlOut.WriteEndElement();
            XmlHelper.AddElement(xmlOut, "preprocessingProfile", PreprocessingProfile);

            SpectrumCalculationProperties calcProperties = Curve.GetSpectrumCalculationProperties(this);
            // When Curve returns no calculation properties, neither the profile nor the bands are
            // written.
            if (calcProperties != null)
            {
                IProtectedSaveAndLoad ps = viewHost3.GetService(typeof(IProtectedSaveAndLoad)) as IProtectedSaveAndLoad;
                if (ps != null)
                {
                    // Protected format: the calculation properties become a protected string, and
                    // the bands are serialised to a separate Bands document and then protected as
                    // a whole.
                    string profile = ps.GetProtectedSpectrumCalculationProperties(calcProperties);

                    StringWriter sw = new StringWriter();
                    XmlTextWriter twriter = new XmlTextWriter(sw);
                    twriter.Formatting = System.Xml.Formatting.Indented;
                    twriter.WriteStartElement("Bands");

                    foreach (ViewBandMetadata i in bandMetadata)
                    {
                        i.SaveToXml(twriter);
                    }
                    twriter.WriteEndElement();
                    // Closing the writer before reading the StringWriter makes sure all band XML
                    // has been written out.
                    twriter.Close();
                    string bandSettings = sw.ToString();
                    string encryptedBands = ps.GetProtectedString(bandSettings);
                    
                    // The element names Profile and Bands are the ones LoadFromXml and
                    // CurveSettings.LoadEncryptedBands read back.
                    XmlHelper.AddElement(xmlOut, "Profile", profile);
                    XmlHelper.AddElement(xmlOut, "Bands", encryptedBands);
                }
                else
                {
                    // Plain format: a copy of the properties is serialised, wrapped in a root
                    // element and written as escaped text inside SpectrumProfile. No bands are
                    // stored in this format.
                    InspectraSpectrumCalculationPropertiesBase copy = new InspectraSpectrumCalculationPropertiesBase();
                    calcProperties.CopyEverythingTo(copy);

                    XmlDocument doc = new XmlDocument();
                    XmlElement profile = copy.SaveToXml(doc);
                    XmlElement root = doc.CreateElement("root");
                    root.AppendChild(profile);

                    xmlOut.WriteStartElement("SpectrumProfile");
                    xmlOut.WriteString(root.OuterXml);
                    xmlOut.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Creates a settings object with the same curve id, copies the common values, and gives
        /// the copy its own CalcSettings and sensor unit objects. Sensor and spectrum types are
        /// copied through the fields, so the cloned integration count is kept as it was.
        /// </summary>
        public override CurveSettings Clone()
        {
            FFTCurveSettings s = new FFTCurveSettings(curveId);
            CloneCommon(s);
            s.AdvanceId = this.AdvanceId;
            // Replaces the CalcSettings created by the constructor with a clone of this one, so
            // later edits to either object do not affect the other.
            s.CalcSettings = this.CalcSettings.Clone();
            s.EnableAveraging = this.EnableAveraging;
            s.AverageCount = this.AverageCount;
            s.PreprocessingProfile = this.PreprocessingProfile;
            s.AdvanceUnit = this.AdvanceUnit;
            s.sensorUnit = this.sensorUnit.Clone();
            s.sensorType = this.sensorType;
            s.spectrumType = this.spectrumType;
            s.SpectrumUnit = this.SpectrumUnit;
            s.UseAllBins = this.UseAllBins;
            s.EvaluationAveragingType = this.EvaluationAveragingType;
            s.ExpressionTimebase = this.ExpressionTimebase;
            s.AverageSignals = this.AverageSignals;
            s.RemoveLinearTrend = this.RemoveLinearTrend;
            s.RMSMethod = this.RMSMethod;
            s.LengthSignalUnit = this.LengthSignalUnit;
            s.SpeedSignalUnit = this.SpeedSignalUnit;
            s.OrderPulsesPerRevolution = this.OrderPulsesPerRevolution;
            s.FrequencyUnitInCPM = this.FrequencyUnitInCPM;
            return s;
        }

        /// <summary>
        /// Copies the FFT members only when the target is an FFTCurveSettings; for any other
        /// target, only the base members are copied.
        /// </summary>
        public override void CopyTo(CurveSettings s)
        {
            base.CopyTo(s);
            FFTCurveSettings f = s as FFTCurveSettings;
            if (f == null)
                return;
            f.AdvanceId = this.AdvanceId;
            // As in Clone, the target gets its own CalcSettings copy, and the type fields are
            // assigned directly so the copied integration count stays unchanged.
            f.CalcSettings = this.CalcSettings.Clone();
            f.EnableAveraging = this.EnableAveraging;
            f.AverageCount = this.AverageCount;
            f.PreprocessingProfile = this.PreprocessingProfile;

            f.AdvanceUnit = this.AdvanceUnit;
            f.sensorType = this.sensorType;
            f.spectrumType = this.spectrumType;
            f.SpectrumUnit = this.SpectrumUnit;
            f.UseAllBins = this.UseAllBins;
            f.EvaluationAveragingType = this.EvaluationAveragingType;
            f.ExpressionTimebase = this.ExpressionTimebase;
            f.AverageSignals = this.AverageSignals;
            f.RemoveLinearTrend = this.RemoveLinearTrend;
            f.RMSMethod = this.RMSMethod;
            f.LengthSignalUnit = this.LengthSignalUnit;
            f.SpeedSignalUnit = this.SpeedSignalUnit;
            f.OrderPulsesPerRevolution = this.OrderPulsesPerRevolution;
            f.FrequencyUnitInCPM = this.FrequencyUnitInCPM;
        }

        public override string GetDescription(IChannelIdParser idParser, bool? bandSpectrum = default(bool?))
        {
            return GetDescription(idParser, this, bandSpectrum);
        }

        /// <summary>
        /// Builds a description made of a placeholder token plus the signal text. A null
        /// bandSpectrum gives no token, true gives a band-function token, and false gives a
        /// component token.
        /// </summary>
        public static string GetDescription(IChannelIdParser idParser, FFTCurveSettings settings, bool? bandSpectrum)
        {
            string desc;
            if (bandSpectrum == null)
                desc = "";
            else if (bandSpectrum.Value)
            {
                switch (settings.bandCurveFunction)
                {
                    case InspectraAnalogSignalFunction.BandPeak: desc = "{band:peak}"; break;
                    case InspectraAnalogSignalFunction.BandPeakToPeak: desc = "{band:pf}"; break;
                    case InspectraAnalogSignalFunction.BandRMS: desc = "{band:rms}"; break;
                    case InspectraAnalogSignalFunction.BandFreqAtPeak: desc = "{band:phase}"; break;
                    case InspectraAnalogSignalFunction.BandCrestFactor: desc = "{band:crest}"; break;
                    // Any other band function puts its enum name in the token. For example,
                    // BandRMS gives "{band:rms}", while an unlisted value gives "{band:" + its
                    // name + "}".
                    default: desc = "{band:" + settings.bandCurveFunction.ToString() + "}"; break;
                }
            }
            else
            {
                if (settings.CalcSettings.Component == FFTComponent.Cepstrum)
                    desc = "{orig:" + Properties.Resources.ComponentCepstrum + "}";
                else if (settings.CalcSettings.Component == FFTComponent.PowerCepstrum)
                    desc = "{orig:" + Properties.Resources.ComponentPowerCepstrum + "}";
                else if (settings.CalcSettings.Component == FFTComponent.Amplitude)
                    desc = "{orig:" + Properties.Resources.ComponentAmplitude + "}";
                else if (settings.CalcSettings.Component == FFTComponent.Decibel)
                    desc = "{orig:" + Properties.Resources.ComponentDecibel + "}";
                else
                    desc = "{orig:" + Properties.Resources.ComponentPower + "}";
            }
            // The signal text is appended in all three cases, so a null bandSpectrum returns the
            // signal text alone.
            desc += GetSignalText(idParser, settings);
            return desc;
        }

        /// <summary>
        /// Maps Inspectra window types to FFT window types. Any window without a case here,
        /// including Rectangle, becomes FFTWindow.Rectangle.
        /// </summary>
        public static FFTWindow ConvertToFFTWindowType(InspectraWindow window)
        {
            switch(window)
            {
                case InspectraWindow.Hanning: return FFTWindow.Hanning;
                case InspectraWindow.Kayser: return FFTWindow.Kayser;
                case InspectraWindow.Cosine: return FFTWindow.Cosine;
                case InspectraWindow.Hamming: return FFTWindow.Hamming;
                case InspectraWindow.Flat: return FFTWindow.FlatTop;
                case InspectraWindow.Gauss: return FFTWindow.Gauss;
                default: return FFTWindow.Rectangle;
            }
        }

        /// <summary>
        /// Reverse of ConvertToFFTWindowType. The listed windows map back to the same window they
        /// came from, and everything else becomes Rectangle.
        /// </summary>
        public static InspectraWindow ConvertFromFFTWindowType(FFTWindow window)
        {
            switch(window)
            {
                case FFTWindow.Hanning: return InspectraWindow.Hanning;
                case FFTWindow.Kayser: return InspectraWindow.Kayser;
                case FFTWindow.Cosine: return InspectraWindow.Cosine;
                case FFTWindow.Hamming: return InspectraWindow.Hamming;
                case FFTWindow.FlatTop: return InspectraWindow.Flat;
                case FFTWindow.Gauss: return InspectraWindow.Gauss;
                default: return InspectraWindow.Rectangle;
            }
        }

        /// <summary>
        /// Any Inspectra averaging type without its own case, NoAveraging included, is mapped to
        /// AveragingType.Average.
        /// </summary>
        public static AveragingType ConvertToAveragingType(InspectraAveragingType inspectraAveragingType)
        {
            switch(inspectraAveragingType)
            {
                case InspectraAveragingType.Averaging: return AveragingType.Average;
                case InspectraAveragingType.TimeExponential: return AveragingType.ExponentialTime;
                case InspectraAveragingType.OrderExponential: return AveragingType.ExponentialOrder;
                default: return AveragingType.Average;
            }
        }

        public static InspectraAveragingType ConvertFromAveragingType(AveragingType averagingType, int numberOfAverages)
        {
            // A count of zero means no averaging, whatever type is requested. For example,
            // (Average, 0) gives NoAveraging, while (Average, 4) gives Averaging.
            if (numberOfAverages == 0)
                return InspectraAveragingType.NoAveraging;
            switch(averagingType)
            {
                
                case AveragingType.ExponentialTime: return InspectraAveragingType.TimeExponential;
                case AveragingType.Average: return InspectraAveragingType.Averaging;
                case AveragingType.ExponentialOrder: return InspectraAveragingType.OrderExponential;
                default: return InspectraAveragingType.NoAveraging;
            }
        }

        /// <summary>
        /// Only amplitude and energy spectra have an FFT component here, mapped to Amplitude and
        /// Power. Any other method throws, so callers must pass one of these two.
        /// </summary>
        public static FFTComponent ConvertToFFTComponent(InspectraSpectrumMethod inspectraSpectrumMethod)
        {
            switch(inspectraSpectrumMethod)
            {
                case InspectraSpectrumMethod.AmplitudeSpectrum: return FFTComponent.Amplitude;
                case InspectraSpectrumMethod.EnergySpectrum: return FFTComponent.Power;
                default: throw new Exception();
            }
        }

    }
}
