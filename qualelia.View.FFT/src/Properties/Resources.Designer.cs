namespace qualelia.View.FFT.Properties {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("qualelia.View.FFT.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AdaptPlanesString {
            get {
                return ResourceManager.GetString("AdaptPlanesString", resourceCulture);
            }
        }

        internal static string AdditionalLegendTooltipMainWindow1 {
            get {
                return ResourceManager.GetString("AdditionalLegendTooltipMainWindow1", resourceCulture);
            }
        }

        internal static string AdditionalLegendTooltipMainWindow1_Cycle {
            get {
                return ResourceManager.GetString("AdditionalLegendTooltipMainWindow1_Cycle", resourceCulture);
            }
        }

        internal static string AdditionalLegendTooltipMainWindow2 {
            get {
                return ResourceManager.GetString("AdditionalLegendTooltipMainWindow2", resourceCulture);
            }
        }

        internal static string AdditionalLegendTooltipMainWindow2_Cycle {
            get {
                return ResourceManager.GetString("AdditionalLegendTooltipMainWindow2_Cycle", resourceCulture);
            }
        }

        internal static string AdditionalLegendTooltipMainWindow3 {
            get {
                return ResourceManager.GetString("AdditionalLegendTooltipMainWindow3", resourceCulture);
            }
        }

        internal static string AdditionalLegendTooltipMainWindow3_Cycle {
            get {
                return ResourceManager.GetString("AdditionalLegendTooltipMainWindow3_Cycle", resourceCulture);
            }
        }

        internal static string AdditionalLegendTooltipSpectrumManager1 {
            get {
                return ResourceManager.GetString("AdditionalLegendTooltipSpectrumManager1", resourceCulture);
            }
        }

        internal static string AdditionalLegendTooltipSpectrumManager1_Cycle {
            get {
                return ResourceManager.GetString("AdditionalLegendTooltipSpectrumManager1_Cycle", resourceCulture);
            }
        }

        internal static string AdditionalLegendTooltipSpectrumManager2 {
            get {
                return ResourceManager.GetString("AdditionalLegendTooltipSpectrumManager2", resourceCulture);
            }
        }

        internal static string AdditionalLegendTooltipSpectrumManager2_Cycle {
            get {
                return ResourceManager.GetString("AdditionalLegendTooltipSpectrumManager2_Cycle", resourceCulture);
            }
        }

        internal static string AdditionalLegendTooltipSpectrumManager3 {
            get {
                return ResourceManager.GetString("AdditionalLegendTooltipSpectrumManager3", resourceCulture);
            }
        }

        internal static string AdditionalLegendTooltipSpectrumManager3_Cycle {
            get {
                return ResourceManager.GetString("AdditionalLegendTooltipSpectrumManager3_Cycle", resourceCulture);
            }
        }

        internal static string AdditionalLegendTooltipSpectrumManager4 {
            get {
                return ResourceManager.GetString("AdditionalLegendTooltipSpectrumManager4", resourceCulture);
            }
        }

        internal static string AdditionalLegendTooltipSpectrumManager4_Cycle {
            get {
                return ResourceManager.GetString("AdditionalLegendTooltipSpectrumManager4_Cycle", resourceCulture);
            }
        }

        internal static string AdditionalLegendTooltipSpectrumManager5 {
            get {
                return ResourceManager.GetString("AdditionalLegendTooltipSpectrumManager5", resourceCulture);
            }
        }

        internal static string AdditionalLegendTooltipSpectrumManager6 {
            get {
                return ResourceManager.GetString("AdditionalLegendTooltipSpectrumManager6", resourceCulture);
            }
        }

        internal static string AddMarkerSpectrumSlave {
            get {
                return ResourceManager.GetString("AddMarkerSpectrumSlave", resourceCulture);
            }
        }
        
        internal static string AddNewMarker {
            get {
                return ResourceManager.GetString("AddNewMarker", resourceCulture);
            }
        }
        
        internal static string AddSliceSlave {
            get {
                return ResourceManager.GetString("AddSliceSlave", resourceCulture);
            }
        }
        
        internal static string AddSpeedMarker {
            get {
                return ResourceManager.GetString("AddSpeedMarker", resourceCulture);
            }
        }
        
        internal static string AddTrackingPoint {
            get {
                return ResourceManager.GetString("AddTrackingPoint", resourceCulture);
            }
        }

        internal static string AddTrackingPointShortcut {
            get {
                return ResourceManager.GetString("AddTrackingPointShortcut", resourceCulture);
            }
        }
        
        internal static string Alarm {
            get {
                return ResourceManager.GetString("Alarm", resourceCulture);
            }
        }
        
        internal static string AlarmAbbrev {
            get {
                return ResourceManager.GetString("AlarmAbbrev", resourceCulture);
            }
        }
        
        internal static string AlarmsOk {
            get {
                return ResourceManager.GetString("AlarmsOk", resourceCulture);
            }
        }

        internal static string AlarmStatusStringComment {
            get {
                return ResourceManager.GetString("AlarmStatusStringComment", resourceCulture);
            }
        }
        
        internal static string Alert {
            get {
                return ResourceManager.GetString("Alert", resourceCulture);
            }
        }
        
        internal static string AlertAbbrev {
            get {
                return ResourceManager.GetString("AlertAbbrev", resourceCulture);
            }
        }
        
        internal static string AlertAndAlarmStatusStringComment {
            get {
                return ResourceManager.GetString("AlertAndAlarmStatusStringComment", resourceCulture);
            }
        }
        
        internal static string AlertsAndAlarmsOk {
            get {
                return ResourceManager.GetString("AlertsAndAlarmsOk", resourceCulture);
            }
        }
        
        internal static string AlertsOk {
            get {
                return ResourceManager.GetString("AlertsOk", resourceCulture);
            }
        }
        
        internal static string AlertStatusStringComment {
            get {
                return ResourceManager.GetString("AlertStatusStringComment", resourceCulture);
            }
        }
        
        internal static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }
        
        internal static string AllHarmonics {
            get {
                return ResourceManager.GetString("AllHarmonics", resourceCulture);
            }
        }
        
        internal static string Angular360 {
            get {
                return ResourceManager.GetString("Angular360", resourceCulture);
            }
        }
        
        internal static string Angular720 {
            get {
                return ResourceManager.GetString("Angular720", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap arrowDown {
            get {
                object obj = ResourceManager.GetObject("arrowDown", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap arrowLeft {
            get {
                object obj = ResourceManager.GetObject("arrowLeft", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string AutoColor {
            get {
                return ResourceManager.GetString("AutoColor", resourceCulture);
            }
        }
        
        internal static string Automatic {
            get {
                return ResourceManager.GetString("Automatic", resourceCulture);
            }
        }
        
        internal static string AutoScale {
            get {
                return ResourceManager.GetString("AutoScale", resourceCulture);
            }
        }
        
        internal static string AutoScaleAllYAxes {
            get {
                return ResourceManager.GetString("AutoScaleAllYAxes", resourceCulture);
            }
        }
        
        internal static string AutoscaleZAxis {
            get {
                return ResourceManager.GetString("AutoscaleZAxis", resourceCulture);
            }
        }
        
        internal static string Average {
            get {
                return ResourceManager.GetString("Average", resourceCulture);
            }
        }
        
        internal static string AverageComment {
            get {
                return ResourceManager.GetString("AverageComment", resourceCulture);
            }
        }
        
        internal static string AxisBase {
            get {
                return ResourceManager.GetString("AxisBase", resourceCulture);
            }
        }
        
        internal static string AxisLabel {
            get {
                return ResourceManager.GetString("AxisLabel", resourceCulture);
            }
        }
        
        internal static string AxisValue {
            get {
                return ResourceManager.GetString("AxisValue", resourceCulture);
            }
        }
        
        internal static string Background {
            get {
                return ResourceManager.GetString("Background", resourceCulture);
            }
        }
        
        internal static string BackToDefaultPerspective {
            get {
                return ResourceManager.GetString("BackToDefaultPerspective", resourceCulture);
            }
        }
        
        internal static string BandCurve {
            get {
                return ResourceManager.GetString("BandCurve", resourceCulture);
            }
        }
        
        internal static string BandLabelTextBoxTooltip {
            get {
                return ResourceManager.GetString("BandLabelTextBoxTooltip", resourceCulture);
            }
        }

        internal static string BandLabelTextBoxTooltip_Cycle {
            get {
                return ResourceManager.GetString("BandLabelTextBoxTooltip_Cycle", resourceCulture);
            }
        }

        internal static string BandName {
            get {
                return ResourceManager.GetString("BandName", resourceCulture);
            }
        }
        
        internal static string BandNameComment {
            get {
                return ResourceManager.GetString("BandNameComment", resourceCulture);
            }
        }
        
        internal static string BandNumber {
            get {
                return ResourceManager.GetString("BandNumber", resourceCulture);
            }
        }
        
        internal static string BandNumberComment {
            get {
                return ResourceManager.GetString("BandNumberComment", resourceCulture);
            }
        }
        
        internal static string Bands {
            get {
                return ResourceManager.GetString("Bands", resourceCulture);
            }
        }
        
        internal static string BandSpectrum {
            get {
                return ResourceManager.GetString("BandSpectrum", resourceCulture);
            }
        }
        
        internal static string BaseAxes {
            get {
                return ResourceManager.GetString("BaseAxes", resourceCulture);
            }
        }
        
        internal static string BaseAxis {
            get {
                return ResourceManager.GetString("BaseAxis", resourceCulture);
            }
        }
        
        internal static string Bottom {
            get {
                return ResourceManager.GetString("Bottom", resourceCulture);
            }
        }
        
        internal static string Calculating {
            get {
                return ResourceManager.GetString("Calculating", resourceCulture);
            }
        }
        
        internal static string CalculatingFinishing {
            get {
                return ResourceManager.GetString("CalculatingFinishing", resourceCulture);
            }
        }
        
        internal static string Center {
            get {
                return ResourceManager.GetString("Center", resourceCulture);
            }
        }
        
        internal static string CenterCurrentOnView {
            get {
                return ResourceManager.GetString("CenterCurrentOnView", resourceCulture);
            }
        }
        
        internal static string CenterFrequencyComment {
            get {
                return ResourceManager.GetString("CenterFrequencyComment", resourceCulture);
            }
        }
        
        internal static string ChangeMainCurve {
            get {
                return ResourceManager.GetString("ChangeMainCurve", resourceCulture);
            }
        }
        
        internal static string ChangeMainSpectrum {
            get {
                return ResourceManager.GetString("ChangeMainSpectrum", resourceCulture);
            }
        }
        
        internal static string Chart {
            get {
                return ResourceManager.GetString("Chart", resourceCulture);
            }
        }
        
        internal static string CloneColorScheme {
            get {
                return ResourceManager.GetString("CloneColorScheme", resourceCulture);
            }
        }
        
        internal static string Columns {
            get {
                return ResourceManager.GetString("Columns", resourceCulture);
            }
        }
        
        internal static string CombinationNumber {
            get {
                return ResourceManager.GetString("CombinationNumber", resourceCulture);
            }
        }
        
        internal static string ComponentAmplitude {
            get {
                return ResourceManager.GetString("ComponentAmplitude", resourceCulture);
            }
        }
        
        internal static string ComponentCepstrum {
            get {
                return ResourceManager.GetString("ComponentCepstrum", resourceCulture);
            }
        }
        
        internal static string ComponentDecibel {
            get {
                return ResourceManager.GetString("ComponentDecibel", resourceCulture);
            }
        }
        
        internal static string ComponentPower {
            get {
                return ResourceManager.GetString("ComponentPower", resourceCulture);
            }
        }
        
        internal static string ComponentPowerCepstrum {
            get {
                return ResourceManager.GetString("ComponentPowerCepstrum", resourceCulture);
            }
        }
        
        internal static string ConfigCategoryAcquistion {
            get {
                return ResourceManager.GetString("ConfigCategoryAcquistion", resourceCulture);
            }
        }
        
        internal static string ConfigCategorySensorUnits {
            get {
                return ResourceManager.GetString("ConfigCategorySensorUnits", resourceCulture);
            }
        }
        
        internal static string ConfigDisplaySlave {
            get {
                return ResourceManager.GetString("ConfigDisplaySlave", resourceCulture);
            }
        }
        
        internal static string ConfigNumberOfLines {
            get {
                return ResourceManager.GetString("ConfigNumberOfLines", resourceCulture);
            }
        }
        
        internal static string ConfigNumberOfSamples {
            get {
                return ResourceManager.GetString("ConfigNumberOfSamples", resourceCulture);
            }
        }
        
        internal static string ConfigOverlapPercentage {
            get {
                return ResourceManager.GetString("ConfigOverlapPercentage", resourceCulture);
            }
        }
        
        internal static string ConfigSensorType {
            get {
                return ResourceManager.GetString("ConfigSensorType", resourceCulture);
            }
        }
        
        internal static string ConfigSensorUnit {
            get {
                return ResourceManager.GetString("ConfigSensorUnit", resourceCulture);
            }
        }
        
        internal static string ConfiguredMarkers {
            get {
                return ResourceManager.GetString("ConfiguredMarkers", resourceCulture);
            }
        }
        
        internal static string ConfigureMarkers {
            get {
                return ResourceManager.GetString("ConfigureMarkers", resourceCulture);
            }
        }
        
        internal static string Contour {
            get {
                return ResourceManager.GetString("Contour", resourceCulture);
            }
        }
        
        internal static string CopyAllColorSchemes {
            get {
                return ResourceManager.GetString("CopyAllColorSchemes", resourceCulture);
            }
        }
        
        internal static string CopyAllMarkers {
            get {
                return ResourceManager.GetString("CopyAllMarkers", resourceCulture);
            }
        }
        
        internal static string CopyAllPerspectives {
            get {
                return ResourceManager.GetString("CopyAllPerspectives", resourceCulture);
            }
        }
        
        internal static string CopyMarker {
            get {
                return ResourceManager.GetString("CopyMarker", resourceCulture);
            }
        }
        
        internal static string CPM {
            get {
                return ResourceManager.GetString("CPM", resourceCulture);
            }
        }
        
        internal static string Crest {
            get {
                return ResourceManager.GetString("Crest", resourceCulture);
            }
        }
        
        internal static string CrestComment {
            get {
                return ResourceManager.GetString("CrestComment", resourceCulture);
            }
        }
        
        internal static string CurrentPerspective {
            get {
                return ResourceManager.GetString("CurrentPerspective", resourceCulture);
            }
        }
        
        internal static string Curve {
            get {
                return ResourceManager.GetString("Curve", resourceCulture);
            }
        }
        
        internal static string CurveSlave {
            get {
                return ResourceManager.GetString("CurveSlave", resourceCulture);
            }
        }
        
        internal static string Custom {
            get {
                return ResourceManager.GetString("Custom", resourceCulture);
            }
        }
        
        internal static string CustomPerspective {
            get {
                return ResourceManager.GetString("CustomPerspective", resourceCulture);
            }
        }
        
        internal static string CycleView {
            get {
                return ResourceManager.GetString("CycleView", resourceCulture);
            }
        }
        
        internal static string DataCycle {
            get {
                return ResourceManager.GetString("DataCycle", resourceCulture);
            }
        }
        
        internal static string DeadBand {
            get {
                return ResourceManager.GetString("DeadBand", resourceCulture);
            }
        }
        
        internal static string Decibel {
            get {
                return ResourceManager.GetString("Decibel", resourceCulture);
            }
        }
        
        internal static string DefaultPerspective {
            get {
                return ResourceManager.GetString("DefaultPerspective", resourceCulture);
            }
        }
        
        internal static string DeleteColorScheme {
            get {
                return ResourceManager.GetString("DeleteColorScheme", resourceCulture);
            }
        }
        
        internal static string Delta {
            get {
                return ResourceManager.GetString("Delta", resourceCulture);
            }
        }
        
        internal static string DeltaFrequencyComment {
            get {
                return ResourceManager.GetString("DeltaFrequencyComment", resourceCulture);
            }
        }
        
        internal static string DrawPeakPositionLine {
            get {
                return ResourceManager.GetString("DrawPeakPositionLine", resourceCulture);
            }
        }
        
        internal static string EnableCollapsedBands {
            get {
                return ResourceManager.GetString("EnableCollapsedBands", resourceCulture);
            }
        }
        
        internal static string EndOfGraph {
            get {
                return ResourceManager.GetString("EndOfGraph", resourceCulture);
            }
        }
        
        internal static string EnterCorrectDeltaDecimal {
            get {
                return ResourceManager.GetString("EnterCorrectDeltaDecimal", resourceCulture);
            }
        }
        
        internal static string EstimatedMemory {
            get {
                return ResourceManager.GetString("EstimatedMemory", resourceCulture);
            }
        }
        
        internal static string EvenHarmonics {
            get {
                return ResourceManager.GetString("EvenHarmonics", resourceCulture);
            }
        }
        
        internal static string EventLabelTextBoxTooltip {
            get {
                return ResourceManager.GetString("EventLabelTextBoxTooltip", resourceCulture);
            }
        }

        internal static string EventLabelTextBoxTooltip_Cycle {
            get {
                return ResourceManager.GetString("EventLabelTextBoxTooltip_Cycle", resourceCulture);
            }
        }

        internal static string EventLimitComment {
            get {
                return ResourceManager.GetString("EventLimitComment", resourceCulture);
            }
        }

        internal static string EventStatusComment {
            get {
                return ResourceManager.GetString("EventStatusComment", resourceCulture);
            }
        }

        internal static string EventTypeComment {
            get {
                return ResourceManager.GetString("EventTypeComment", resourceCulture);
            }
        }

        internal static string ExportToInspectraProfile {
            get {
                return ResourceManager.GetString("ExportToInspectraProfile", resourceCulture);
            }
        }
        
        internal static string FFTview {
            get {
                return ResourceManager.GetString("FFTview", resourceCulture);
            }
        }
        
        internal static string FirstComment {
            get {
                return ResourceManager.GetString("FirstComment", resourceCulture);
            }
        }
        
        internal static string FixedSlaveHeight {
            get {
                return ResourceManager.GetString("FixedSlaveHeight", resourceCulture);
            }
        }
        
        internal static string FlipBaseAxis {
            get {
                return ResourceManager.GetString("FlipBaseAxis", resourceCulture);
            }
        }
        
        internal static string Foreground {
            get {
                return ResourceManager.GetString("Foreground", resourceCulture);
            }
        }
        
        internal static string FrequencyBands {
            get {
                return ResourceManager.GetString("FrequencyBands", resourceCulture);
            }
        }
        
        internal static string FrequencyPositive {
            get {
                return ResourceManager.GetString("FrequencyPositive", resourceCulture);
            }
        }
        
        internal static string FrequencyResolution {
            get {
                return ResourceManager.GetString("FrequencyResolution", resourceCulture);
            }
        }
        
        internal static string FrontPerspective {
            get {
                return ResourceManager.GetString("FrontPerspective", resourceCulture);
            }
        }
        
        internal static string Fundamental {
            get {
                return ResourceManager.GetString("Fundamental", resourceCulture);
            }
        }
        
        internal static string Grid {
            get {
                return ResourceManager.GetString("Grid", resourceCulture);
            }
        }
        
        internal static string Harmonic {
            get {
                return ResourceManager.GetString("Harmonic", resourceCulture);
            }
        }
        
        internal static string HideSignal {
            get {
                return ResourceManager.GetString("HideSignal", resourceCulture);
            }
        }
        
        internal static string Hz {
            get {
                return ResourceManager.GetString("Hz", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap img_zones {
            get {
                object obj = ResourceManager.GetObject("img_zones", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string ImportFromInspectra {
            get {
                return ResourceManager.GetString("ImportFromInspectra", resourceCulture);
            }
        }
        
        internal static string IncycleBands {
            get {
                return ResourceManager.GetString("IncycleBands", resourceCulture);
            }
        }
        
        internal static string IncycleMarkers {
            get {
                return ResourceManager.GetString("IncycleMarkers", resourceCulture);
            }
        }
        
        internal static string InputUnitComment {
            get {
                return ResourceManager.GetString("InputUnitComment", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap inspectra {
            get {
                object obj = ResourceManager.GetObject("inspectra", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string InspectraBands {
            get {
                return ResourceManager.GetString("InspectraBands", resourceCulture);
            }
        }
        
        internal static string InspectraExpertModule {
            get {
                return ResourceManager.GetString("InspectraExpertModule", resourceCulture);
            }
        }
        
        internal static string InspectraExportFilter {
            get {
                return ResourceManager.GetString("InspectraExportFilter", resourceCulture);
            }
        }
        
        internal static string InspectraImportFilter {
            get {
                return ResourceManager.GetString("InspectraImportFilter", resourceCulture);
            }
        }
        
        internal static string InspectraMarkers {
            get {
                return ResourceManager.GetString("InspectraMarkers", resourceCulture);
            }
        }
        
        internal static string InSpectraModuleNameComment {
            get {
                return ResourceManager.GetString("InSpectraModuleNameComment", resourceCulture);
            }
        }
        
        internal static string InspectraSpeed {
            get {
                return ResourceManager.GetString("InspectraSpeed", resourceCulture);
            }
        }
        
        internal static string Interactive {
            get {
                return ResourceManager.GetString("Interactive", resourceCulture);
            }
        }
        
        internal static string InteractiveMarker {
            get {
                return ResourceManager.GetString("InteractiveMarker", resourceCulture);
            }
        }
        
        internal static string Invalid {
            get {
                return ResourceManager.GetString("Invalid", resourceCulture);
            }
        }
        
        internal static string InvalidMarkerOffset {
            get {
                return ResourceManager.GetString("InvalidMarkerOffset", resourceCulture);
            }
        }
        
        internal static string InvalidMarkerParameterText1 {
            get {
                return ResourceManager.GetString("InvalidMarkerParameterText1", resourceCulture);
            }
        }
        
        internal static string InvisibleBand {
            get {
                return ResourceManager.GetString("InvisibleBand", resourceCulture);
            }
        }
        
        internal static string Label {
            get {
                return ResourceManager.GetString("Label", resourceCulture);
            }
        }
        
        internal static string Left {
            get {
                return ResourceManager.GetString("Left", resourceCulture);
            }
        }
        
        internal static string Length {
            get {
                return ResourceManager.GetString("Length", resourceCulture);
            }
        }
        
        internal static string LengthDependant {
            get {
                return ResourceManager.GetString("LengthDependant", resourceCulture);
            }
        }
        
        internal static string LengthSource {
            get {
                return ResourceManager.GetString("LengthSource", resourceCulture);
            }
        }
        
        internal static string Limit {
            get {
                return ResourceManager.GetString("Limit", resourceCulture);
            }
        }
        
        internal static string LimitPeakAlarmComment {
            get {
                return ResourceManager.GetString("LimitPeakAlarmComment", resourceCulture);
            }
        }
        
        internal static string LimitPeakAlertComment {
            get {
                return ResourceManager.GetString("LimitPeakAlertComment", resourceCulture);
            }
        }
        
        internal static string LimitRMSAlarmComment {
            get {
                return ResourceManager.GetString("LimitRMSAlarmComment", resourceCulture);
            }
        }
        
        internal static string LimitRMSAlertComment {
            get {
                return ResourceManager.GetString("LimitRMSAlertComment", resourceCulture);
            }
        }
        
        internal static string LineBands {
            get {
                return ResourceManager.GetString("LineBands", resourceCulture);
            }
        }
        
        internal static string Linked {
            get {
                return ResourceManager.GetString("Linked", resourceCulture);
            }
        }
        
        internal static string LinkedInspectraMarkers {
            get {
                return ResourceManager.GetString("LinkedInspectraMarkers", resourceCulture);
            }
        }
        
        internal static string LinkMarkerWithWaterfall {
            get {
                return ResourceManager.GetString("LinkMarkerWithWaterfall", resourceCulture);
            }
        }
        
        internal static string LocalMarkers {
            get {
                return ResourceManager.GetString("LocalMarkers", resourceCulture);
            }
        }
        
        internal static string Lower {
            get {
                return ResourceManager.GetString("Lower", resourceCulture);
            }
        }
        
        internal static string LowerAbbrev {
            get {
                return ResourceManager.GetString("LowerAbbrev", resourceCulture);
            }
        }
        
        internal static string LowerFrequencyComment {
            get {
                return ResourceManager.GetString("LowerFrequencyComment", resourceCulture);
            }
        }
        
        internal static string Main {
            get {
                return ResourceManager.GetString("Main", resourceCulture);
            }
        }
        
        internal static string MainCurve {
            get {
                return ResourceManager.GetString("MainCurve", resourceCulture);
            }
        }
        
        internal static string MainWindow {
            get {
                return ResourceManager.GetString("MainWindow", resourceCulture);
            }
        }
        
        internal static string MainWindowSetting {
            get {
                return ResourceManager.GetString("MainWindowSetting", resourceCulture);
            }
        }
        
        internal static string ManagePerspectives {
            get {
                return ResourceManager.GetString("ManagePerspectives", resourceCulture);
            }
        }
        
        internal static string Marker {
            get {
                return ResourceManager.GetString("Marker", resourceCulture);
            }
        }
        
        internal static string MarkerAbbreviation {
            get {
                return ResourceManager.GetString("MarkerAbbreviation", resourceCulture);
            }
        }
        
        internal static string MarkerAfterLabelExplanation1 {
            get {
                return ResourceManager.GetString("MarkerAfterLabelExplanation1", resourceCulture);
            }
        }
        
        internal static string MarkerAfterLabelExplanation2 {
            get {
                return ResourceManager.GetString("MarkerAfterLabelExplanation2", resourceCulture);
            }
        }
        
        internal static string MarkerDots {
            get {
                return ResourceManager.GetString("MarkerDots", resourceCulture);
            }
        }
        
        internal static string MarkerHarmonicsModeEnumSplitString {
            get {
                return ResourceManager.GetString("MarkerHarmonicsModeEnumSplitString", resourceCulture);
            }
        }
        
        internal static string MarkerNotShown {
            get {
                return ResourceManager.GetString("MarkerNotShown", resourceCulture);
            }
        }
        
        internal static string MarkerNotShownExplanation {
            get {
                return ResourceManager.GetString("MarkerNotShownExplanation", resourceCulture);
            }
        }
        
        internal static string Markers {
            get {
                return ResourceManager.GetString("Markers", resourceCulture);
            }
        }
        
        internal static string MarkersBetween {
            get {
                return ResourceManager.GetString("MarkersBetween", resourceCulture);
            }
        }
        
        internal static string MarkersInSidebands {
            get {
                return ResourceManager.GetString("MarkersInSidebands", resourceCulture);
            }
        }
        
        internal static string MarkerSpectrum {
            get {
                return ResourceManager.GetString("MarkerSpectrum", resourceCulture);
            }
        }
        
        internal static string MarkerSpectrumSlave {
            get {
                return ResourceManager.GetString("MarkerSpectrumSlave", resourceCulture);
            }
        }
        
        internal static string Max {
            get {
                return ResourceManager.GetString("Max", resourceCulture);
            }
        }
        
        internal static string MaxFrequency {
            get {
                return ResourceManager.GetString("MaxFrequency", resourceCulture);
            }
        }
        
        internal static string MaximumComment {
            get {
                return ResourceManager.GetString("MaximumComment", resourceCulture);
            }
        }
        
        internal static string MillisecondAbbrevation {
            get {
                return ResourceManager.GetString("MillisecondAbbrevation", resourceCulture);
            }
        }
        
        internal static string Min {
            get {
                return ResourceManager.GetString("Min", resourceCulture);
            }
        }
        
        internal static string MinimumComment {
            get {
                return ResourceManager.GetString("MinimumComment", resourceCulture);
            }
        }
        
        internal static string MonitoredTypeComment {
            get {
                return ResourceManager.GetString("MonitoredTypeComment", resourceCulture);
            }
        }
        
        internal static string MonitoredValueComment {
            get {
                return ResourceManager.GetString("MonitoredValueComment", resourceCulture);
            }
        }
        
        internal static string MultiplicationFactorValidationError {
            get {
                return ResourceManager.GetString("MultiplicationFactorValidationError", resourceCulture);
            }
        }
        
        internal static string NamelessMarker {
            get {
                return ResourceManager.GetString("NamelessMarker", resourceCulture);
            }
        }
        
        internal static string NavigatorZooming {
            get {
                return ResourceManager.GetString("NavigatorZooming", resourceCulture);
            }
        }
        
        internal static string NewColorScheme {
            get {
                return ResourceManager.GetString("NewColorScheme", resourceCulture);
            }
        }
        
        internal static string NewName {
            get {
                return ResourceManager.GetString("NewName", resourceCulture);
            }
        }
        
        internal static string NewRow {
            get {
                return ResourceManager.GetString("NewRow", resourceCulture);
            }
        }
        
        internal static string NMarkerValueComment {
            get {
                return ResourceManager.GetString("NMarkerValueComment", resourceCulture);
            }
        }
        
        internal static string NoLicense {
            get {
                return ResourceManager.GetString("NoLicense", resourceCulture);
            }
        }
        
        internal static string NoMarker {
            get {
                return ResourceManager.GetString("NoMarker", resourceCulture);
            }
        }
        
        internal static string NoMarkerOnView {
            get {
                return ResourceManager.GetString("NoMarkerOnView", resourceCulture);
            }
        }
        
        internal static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        internal static string Normal {
            get {
                return ResourceManager.GetString("Normal", resourceCulture);
            }
        }
        
        internal static string NotationAuto {
            get {
                return ResourceManager.GetString("NotationAuto", resourceCulture);
            }
        }
        
        internal static string NotationScientific {
            get {
                return ResourceManager.GetString("NotationScientific", resourceCulture);
            }
        }
        
        internal static string NotationStandard {
            get {
                return ResourceManager.GetString("NotationStandard", resourceCulture);
            }
        }
        
        internal static string NumberAbbreviation {
            get {
                return ResourceManager.GetString("NumberAbbreviation", resourceCulture);
            }
        }
        
        internal static string NumberFreqResults {
            get {
                return ResourceManager.GetString("NumberFreqResults", resourceCulture);
            }
        }
        
        internal static string NumberOfLines {
            get {
                return ResourceManager.GetString("NumberOfLines", resourceCulture);
            }
        }
        
        internal static string OddHarmonics {
            get {
                return ResourceManager.GetString("OddHarmonics", resourceCulture);
            }
        }
        
        internal static string Offset {
            get {
                return ResourceManager.GetString("Offset", resourceCulture);
            }
        }
        
        internal static string Order {
            get {
                return ResourceManager.GetString("Order", resourceCulture);
            }
        }
        
        internal static string OrderUnitEnumSplitString1 {
            get {
                return ResourceManager.GetString("OrderUnitEnumSplitString1", resourceCulture);
            }
        }
        
        internal static string OrderUnitEnumSplitString2 {
            get {
                return ResourceManager.GetString("OrderUnitEnumSplitString2", resourceCulture);
            }
        }
        
        internal static string OrderUnitEnumSplitStringLength {
            get {
                return ResourceManager.GetString("OrderUnitEnumSplitStringLength", resourceCulture);
            }
        }
        
        internal static string OriginalCurve {
            get {
                return ResourceManager.GetString("OriginalCurve", resourceCulture);
            }
        }
        
        internal static string Other {
            get {
                return ResourceManager.GetString("Other", resourceCulture);
            }
        }
        
        internal static string Paste {
            get {
                return ResourceManager.GetString("Paste", resourceCulture);
            }
        }
        
        internal static string PasteColorSchemeHeaderOverwriteProblemCaption {
            get {
                return ResourceManager.GetString("PasteColorSchemeHeaderOverwriteProblemCaption", resourceCulture);
            }
        }
        
        internal static string PasteColorSchemeHeaderOverwriteProblemText {
            get {
                return ResourceManager.GetString("PasteColorSchemeHeaderOverwriteProblemText", resourceCulture);
            }
        }
        
        internal static string PasteColorSchemeHeaderProblemCaption {
            get {
                return ResourceManager.GetString("PasteColorSchemeHeaderProblemCaption", resourceCulture);
            }
        }
        
        internal static string PasteColorSchemeHeaderProblemText {
            get {
                return ResourceManager.GetString("PasteColorSchemeHeaderProblemText", resourceCulture);
            }
        }
        
        internal static string PasteColorSchemesDataProblemCaption {
            get {
                return ResourceManager.GetString("PasteColorSchemesDataProblemCaption", resourceCulture);
            }
        }
        
        internal static string PasteColorSchemesDataProblemText {
            get {
                return ResourceManager.GetString("PasteColorSchemesDataProblemText", resourceCulture);
            }
        }
        
        internal static string PasteMarkers {
            get {
                return ResourceManager.GetString("PasteMarkers", resourceCulture);
            }
        }
        
        internal static string PastePerspectivesDataProblemCaption {
            get {
                return ResourceManager.GetString("PastePerspectivesDataProblemCaption", resourceCulture);
            }
        }
        
        internal static string PastePerspectivesDataProblemText {
            get {
                return ResourceManager.GetString("PastePerspectivesDataProblemText", resourceCulture);
            }
        }
        
        internal static string PastePerspectivesHeaderOverwriteProblemCaption {
            get {
                return ResourceManager.GetString("PastePerspectivesHeaderOverwriteProblemCaption", resourceCulture);
            }
        }
        
        internal static string PastePerspectivesHeaderOverwriteProblemText {
            get {
                return ResourceManager.GetString("PastePerspectivesHeaderOverwriteProblemText", resourceCulture);
            }
        }
        
        internal static string PastePerspectivesHeaderProblemCaption {
            get {
                return ResourceManager.GetString("PastePerspectivesHeaderProblemCaption", resourceCulture);
            }
        }
        
        internal static string PastePerspectivesHeaderProblemText {
            get {
                return ResourceManager.GetString("PastePerspectivesHeaderProblemText", resourceCulture);
            }
        }
        
        internal static string Pause {
            get {
                return ResourceManager.GetString("Pause", resourceCulture);
            }
        }
        
        internal static string Peak {
            get {
                return ResourceManager.GetString("Peak", resourceCulture);
            }
        }
        
        internal static string PeakAbbrev {
            get {
                return ResourceManager.GetString("PeakAbbrev", resourceCulture);
            }
        }
        
        internal static string PeakAlarm {
            get {
                return ResourceManager.GetString("PeakAlarm", resourceCulture);
            }
        }
        
        internal static string PeakAlarmOk {
            get {
                return ResourceManager.GetString("PeakAlarmOk", resourceCulture);
            }
        }
        
        internal static string PeakAlert {
            get {
                return ResourceManager.GetString("PeakAlert", resourceCulture);
            }
        }
        
        internal static string PeakAlertOk {
            get {
                return ResourceManager.GetString("PeakAlertOk", resourceCulture);
            }
        }
        
        internal static string PeakComment {
            get {
                return ResourceManager.GetString("PeakComment", resourceCulture);
            }
        }
        
        internal static string PeakFreq {
            get {
                return ResourceManager.GetString("PeakFreq", resourceCulture);
            }
        }
        
        internal static string PeakFreqAbbrev {
            get {
                return ResourceManager.GetString("PeakFreqAbbrev", resourceCulture);
            }
        }
        
        internal static string PeakFreqComment {
            get {
                return ResourceManager.GetString("PeakFreqComment", resourceCulture);
            }
        }
        
        internal static string Percentage {
            get {
                return ResourceManager.GetString("Percentage", resourceCulture);
            }
        }
        
        internal static string PercentageLimitComment {
            get {
                return ResourceManager.GetString("PercentageLimitComment", resourceCulture);
            }
        }
        
        internal static string PercentagePeakAlarmComment {
            get {
                return ResourceManager.GetString("PercentagePeakAlarmComment", resourceCulture);
            }
        }
        
        internal static string PercentagePeakAlertComment {
            get {
                return ResourceManager.GetString("PercentagePeakAlertComment", resourceCulture);
            }
        }
        
        internal static string PercentageRMSAlarmComment {
            get {
                return ResourceManager.GetString("PercentageRMSAlarmComment", resourceCulture);
            }
        }
        
        internal static string PercentageRMSAlertComment {
            get {
                return ResourceManager.GetString("PercentageRMSAlertComment", resourceCulture);
            }
        }
        
        internal static string Perspective {
            get {
                return ResourceManager.GetString("Perspective", resourceCulture);
            }
        }
        
        internal static string PerspectiveNameDuplicate {
            get {
                return ResourceManager.GetString("PerspectiveNameDuplicate", resourceCulture);
            }
        }
        
        internal static string PerspectiveNameEmpty {
            get {
                return ResourceManager.GetString("PerspectiveNameEmpty", resourceCulture);
            }
        }
        
        internal static string Perspectives {
            get {
                return ResourceManager.GetString("Perspectives", resourceCulture);
            }
        }
        
        internal static string PlaneAbbreviation {
            get {
                return ResourceManager.GetString("PlaneAbbreviation", resourceCulture);
            }
        }
        
        internal static string Planecount {
            get {
                return ResourceManager.GetString("Planecount", resourceCulture);
            }
        }
        
        internal static string PlanecountLimitedAnalyzer {
            get {
                return ResourceManager.GetString("PlanecountLimitedAnalyzer", resourceCulture);
            }
        }
        
        internal static string PlanecountLimitedPda {
            get {
                return ResourceManager.GetString("PlanecountLimitedPda", resourceCulture);
            }
        }
        
        internal static string PlaneNumber {
            get {
                return ResourceManager.GetString("PlaneNumber", resourceCulture);
            }
        }
        
        internal static string Play {
            get {
                return ResourceManager.GetString("Play", resourceCulture);
            }
        }
        
        internal static string PreprocessingProfile {
            get {
                return ResourceManager.GetString("PreprocessingProfile", resourceCulture);
            }
        }
        
        internal static string ProfileSignal {
            get {
                return ResourceManager.GetString("ProfileSignal", resourceCulture);
            }
        }
        
        internal static string Properties {
            get {
                return ResourceManager.GetString("Properties", resourceCulture);
            }
        }
        
        internal static string RemoveAxis {
            get {
                return ResourceManager.GetString("RemoveAxis", resourceCulture);
            }
        }
        
        internal static string RemoveBand {
            get {
                return ResourceManager.GetString("RemoveBand", resourceCulture);
            }
        }
        
        internal static string RemoveLabel {
            get {
                return ResourceManager.GetString("RemoveLabel", resourceCulture);
            }
        }
        
        internal static string RemoveMarker {
            get {
                return ResourceManager.GetString("RemoveMarker", resourceCulture);
            }
        }
        
        internal static string RemoveSignal {
            get {
                return ResourceManager.GetString("RemoveSignal", resourceCulture);
            }
        }
        
        internal static string RemoveSpeedMarker {
            get {
                return ResourceManager.GetString("RemoveSpeedMarker", resourceCulture);
            }
        }
        
        internal static string RemoveZone {
            get {
                return ResourceManager.GetString("RemoveZone", resourceCulture);
            }
        }
        
        internal static string ResetPaintData {
            get {
                return ResourceManager.GetString("ResetPaintData", resourceCulture);
            }
        }
        
        internal static string ResetTracking {
            get {
                return ResourceManager.GetString("ResetTracking", resourceCulture);
            }
        }
        
        internal static string RestoreManualScale {
            get {
                return ResourceManager.GetString("RestoreManualScale", resourceCulture);
            }
        }
        
        internal static string RestoreManualXYScale {
            get {
                return ResourceManager.GetString("RestoreManualXYScale", resourceCulture);
            }
        }
        
        internal static string RestoreManualZScale {
            get {
                return ResourceManager.GetString("RestoreManualZScale", resourceCulture);
            }
        }
        
        internal static string Right {
            get {
                return ResourceManager.GetString("Right", resourceCulture);
            }
        }
        
        internal static string RMS {
            get {
                return ResourceManager.GetString("RMS", resourceCulture);
            }
        }
        
        internal static string RMSAlarm {
            get {
                return ResourceManager.GetString("RMSAlarm", resourceCulture);
            }
        }
        
        internal static string RMSAlarmOk {
            get {
                return ResourceManager.GetString("RMSAlarmOk", resourceCulture);
            }
        }
        
        internal static string RMSAlert {
            get {
                return ResourceManager.GetString("RMSAlert", resourceCulture);
            }
        }
        
        internal static string RMSAlertOk {
            get {
                return ResourceManager.GetString("RMSAlertOk", resourceCulture);
            }
        }
        
        internal static string RMSComment {
            get {
                return ResourceManager.GetString("RMSComment", resourceCulture);
            }
        }
        
        internal static string RMSTimeComment {
            get {
                return ResourceManager.GetString("RMSTimeComment", resourceCulture);
            }
        }
        
        internal static string RPM {
            get {
                return ResourceManager.GetString("RPM", resourceCulture);
            }
        }
        
        internal static string RPMOrder {
            get {
                return ResourceManager.GetString("RPMOrder", resourceCulture);
            }
        }
        
        internal static string SamplingPeriodComment {
            get {
                return ResourceManager.GetString("SamplingPeriodComment", resourceCulture);
            }
        }
        
        internal static string SavePerspective {
            get {
                return ResourceManager.GetString("SavePerspective", resourceCulture);
            }
        }
        
        internal static string SaveTracking {
            get {
                return ResourceManager.GetString("SaveTracking", resourceCulture);
            }
        }
        
        internal static string Scheme {
            get {
                return ResourceManager.GetString("Scheme", resourceCulture);
            }
        }
        
        internal static string SecondComment {
            get {
                return ResourceManager.GetString("SecondComment", resourceCulture);
            }
        }
        
        internal static string SecondsAbbreviation {
            get {
                return ResourceManager.GetString("SecondsAbbreviation", resourceCulture);
            }
        }
        
        internal static string SelectMarkersInSidebands {
            get {
                return ResourceManager.GetString("SelectMarkersInSidebands", resourceCulture);
            }
        }
        
        internal static string ShowAlways {
            get {
                return ResourceManager.GetString("ShowAlways", resourceCulture);
            }
        }
        
        internal static string ShowBandLabel {
            get {
                return ResourceManager.GetString("ShowBandLabel", resourceCulture);
            }
        }
        
        internal static string ShowBands {
            get {
                return ResourceManager.GetString("ShowBands", resourceCulture);
            }
        }
        
        internal static string ShowConfigDisplay {
            get {
                return ResourceManager.GetString("ShowConfigDisplay", resourceCulture);
            }
        }
        
        internal static string ShowCycleSlaveGraph {
            get {
                return ResourceManager.GetString("ShowCycleSlaveGraph", resourceCulture);
            }
        }
        
        internal static string ShowCycleSlaveTable {
            get {
                return ResourceManager.GetString("ShowCycleSlaveTable", resourceCulture);
            }
        }
        
        internal static string ShowFeatureLabel {
            get {
                return ResourceManager.GetString("ShowFeatureLabel", resourceCulture);
            }
        }
        
        internal static string ShowLegend {
            get {
                return ResourceManager.GetString("ShowLegend", resourceCulture);
            }
        }
        
        internal static string ShowLengthAxis {
            get {
                return ResourceManager.GetString("ShowLengthAxis", resourceCulture);
            }
        }
        
        internal static string ShowMainWindow {
            get {
                return ResourceManager.GetString("ShowMainWindow", resourceCulture);
            }
        }
        
        internal static string ShowMarker {
            get {
                return ResourceManager.GetString("ShowMarker", resourceCulture);
            }
        }
        
        internal static string ShowMarkers {
            get {
                return ResourceManager.GetString("ShowMarkers", resourceCulture);
            }
        }
        
        internal static string ShowMarkerSpectrumSlaveGraph {
            get {
                return ResourceManager.GetString("ShowMarkerSpectrumSlaveGraph", resourceCulture);
            }
        }
        
        internal static string ShowMillstrum {
            get {
                return ResourceManager.GetString("ShowMillstrum", resourceCulture);
            }
        }
        
        internal static string ShowNever {
            get {
                return ResourceManager.GetString("ShowNever", resourceCulture);
            }
        }
        
        internal static string ShowNoLabel {
            get {
                return ResourceManager.GetString("ShowNoLabel", resourceCulture);
            }
        }
        
        internal static string ShowOnHover {
            get {
                return ResourceManager.GetString("ShowOnHover", resourceCulture);
            }
        }
        
        internal static string ShowSliceSlaveGraph {
            get {
                return ResourceManager.GetString("ShowSliceSlaveGraph", resourceCulture);
            }
        }
        
        internal static string ShowSpectrumSlaveGraph {
            get {
                return ResourceManager.GetString("ShowSpectrumSlaveGraph", resourceCulture);
            }
        }
        
        internal static string ShowSpectrumSlaveTable {
            get {
                return ResourceManager.GetString("ShowSpectrumSlaveTable", resourceCulture);
            }
        }
        
        internal static string ShowTimeAxis {
            get {
                return ResourceManager.GetString("ShowTimeAxis", resourceCulture);
            }
        }
        
        internal static string ShowTimeSlaveGraph {
            get {
                return ResourceManager.GetString("ShowTimeSlaveGraph", resourceCulture);
            }
        }
        
        internal static string ShowTimeSlaveTable {
            get {
                return ResourceManager.GetString("ShowTimeSlaveTable", resourceCulture);
            }
        }
        
        internal static string ShowToolbar {
            get {
                return ResourceManager.GetString("ShowToolbar", resourceCulture);
            }
        }
        
        internal static string SignalGridPasteError {
            get {
                return ResourceManager.GetString("SignalGridPasteError", resourceCulture);
            }
        }
        
        internal static string SignalNameComment {
            get {
                return ResourceManager.GetString("SignalNameComment", resourceCulture);
            }
        }
        
        internal static string Signals {
            get {
                return ResourceManager.GetString("Signals", resourceCulture);
            }
        }
        
        internal static string SingleCurve {
            get {
                return ResourceManager.GetString("SingleCurve", resourceCulture);
            }
        }
        
        internal static string SingleSpectrum {
            get {
                return ResourceManager.GetString("SingleSpectrum", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap singlespectrum1 {
            get {
                object obj = ResourceManager.GetObject("singlespectrum1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string SlavesAndMainWindow {
            get {
                return ResourceManager.GetString("SlavesAndMainWindow", resourceCulture);
            }
        }
        
        internal static string Slice {
            get {
                return ResourceManager.GetString("Slice", resourceCulture);
            }
        }
        
        internal static string SliceHarmonic {
            get {
                return ResourceManager.GetString("SliceHarmonic", resourceCulture);
            }
        }
        
        internal static string SliceMarker {
            get {
                return ResourceManager.GetString("SliceMarker", resourceCulture);
            }
        }
        
        internal static string SliceMode {
            get {
                return ResourceManager.GetString("SliceMode", resourceCulture);
            }
        }
        
        internal static string SliceSlave {
            get {
                return ResourceManager.GetString("SliceSlave", resourceCulture);
            }
        }
        
        internal static string Sort {
            get {
                return ResourceManager.GetString("Sort", resourceCulture);
            }
        }
        
        internal static string SpaceSlavesEqually {
            get {
                return ResourceManager.GetString("SpaceSlavesEqually", resourceCulture);
            }
        }
        
        internal static string Spectra {
            get {
                return ResourceManager.GetString("Spectra", resourceCulture);
            }
        }
        
        internal static string Spectrum {
            get {
                return ResourceManager.GetString("Spectrum", resourceCulture);
            }
        }
        
        internal static string SpectrumAbbreviation {
            get {
                return ResourceManager.GetString("SpectrumAbbreviation", resourceCulture);
            }
        }
        
        internal static string SpectrumSlave {
            get {
                return ResourceManager.GetString("SpectrumSlave", resourceCulture);
            }
        }
        
        internal static string SpectrumUnitComment {
            get {
                return ResourceManager.GetString("SpectrumUnitComment", resourceCulture);
            }
        }
        
        internal static string Speed {
            get {
                return ResourceManager.GetString("Speed", resourceCulture);
            }
        }
        
        internal static string SpeedDependant {
            get {
                return ResourceManager.GetString("SpeedDependant", resourceCulture);
            }
        }
        
        internal static string SpeedSource {
            get {
                return ResourceManager.GetString("SpeedSource", resourceCulture);
            }
        }
        
        internal static string SpeedUnit {
            get {
                return ResourceManager.GetString("SpeedUnit", resourceCulture);
            }
        }
        
        internal static string StartTracking {
            get {
                return ResourceManager.GetString("StartTracking", resourceCulture);
            }
        }
        
        internal static string StaticValue {
            get {
                return ResourceManager.GetString("StaticValue", resourceCulture);
            }
        }
        
        internal static string StopTracking {
            get {
                return ResourceManager.GetString("StopTracking", resourceCulture);
            }
        }
        
        internal static string TakeOverZoomLevel {
            get {
                return ResourceManager.GetString("TakeOverZoomLevel", resourceCulture);
            }
        }
        
        internal static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        internal static string TimeParameters {
            get {
                return ResourceManager.GetString("TimeParameters", resourceCulture);
            }
        }
        
        internal static string TimeSlave {
            get {
                return ResourceManager.GetString("TimeSlave", resourceCulture);
            }
        }
        
        internal static string TimeUnit {
            get {
                return ResourceManager.GetString("TimeUnit", resourceCulture);
            }
        }
        
        internal static string TMarkerValueComment {
            get {
                return ResourceManager.GetString("TMarkerValueComment", resourceCulture);
            }
        }
        
        internal static string TMouseComment {
            get {
                return ResourceManager.GetString("TMouseComment", resourceCulture);
            }
        }
        
        internal static string ToggleIsometry {
            get {
                return ResourceManager.GetString("ToggleIsometry", resourceCulture);
            }
        }
        
        internal static string ToggleMainWindow {
            get {
                return ResourceManager.GetString("ToggleMainWindow", resourceCulture);
            }
        }
        
        internal static string ToggleMarkers {
            get {
                return ResourceManager.GetString("ToggleMarkers", resourceCulture);
            }
        }
        
        internal static string ToggleOrder {
            get {
                return ResourceManager.GetString("ToggleOrder", resourceCulture);
            }
        }
        
        internal static string Top {
            get {
                return ResourceManager.GetString("Top", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap tp {
            get {
                object obj = ResourceManager.GetObject("tp", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string TrackingFundamental {
            get {
                return ResourceManager.GetString("TrackingFundamental", resourceCulture);
            }
        }
        
        internal static string TrackingFundamentalSignalNameEmpty {
            get {
                return ResourceManager.GetString("TrackingFundamentalSignalNameEmpty", resourceCulture);
            }
        }
        
        internal static string TrackingMarker {
            get {
                return ResourceManager.GetString("TrackingMarker", resourceCulture);
            }
        }
        
        internal static string TrackWidth {
            get {
                return ResourceManager.GetString("TrackWidth", resourceCulture);
            }
        }
        
        internal static string Unassigned {
            get {
                return ResourceManager.GetString("Unassigned", resourceCulture);
            }
        }
        
        internal static string Unit {
            get {
                return ResourceManager.GetString("Unit", resourceCulture);
            }
        }
        
        internal static string UnitAfterScaling {
            get {
                return ResourceManager.GetString("UnitAfterScaling", resourceCulture);
            }
        }
        
        internal static string Upper {
            get {
                return ResourceManager.GetString("Upper", resourceCulture);
            }
        }
        
        internal static string UpperAbbrev {
            get {
                return ResourceManager.GetString("UpperAbbrev", resourceCulture);
            }
        }
        
        internal static string UpperFrequencyComment {
            get {
                return ResourceManager.GetString("UpperFrequencyComment", resourceCulture);
            }
        }
        
        internal static string ValueAxes {
            get {
                return ResourceManager.GetString("ValueAxes", resourceCulture);
            }
        }
        
        internal static string ValueBands {
            get {
                return ResourceManager.GetString("ValueBands", resourceCulture);
            }
        }
        
        internal static string ValueBandsWarning {
            get {
                return ResourceManager.GetString("ValueBandsWarning", resourceCulture);
            }
        }
        
        internal static string Visualization {
            get {
                return ResourceManager.GetString("Visualization", resourceCulture);
            }
        }
        
        internal static string VisualizeGraph {
            get {
                return ResourceManager.GetString("VisualizeGraph", resourceCulture);
            }
        }
        
        internal static string VisualizeOnly {
            get {
                return ResourceManager.GetString("VisualizeOnly", resourceCulture);
            }
        }
        
        internal static string VisualizeSignal {
            get {
                return ResourceManager.GetString("VisualizeSignal", resourceCulture);
            }
        }
        
        internal static string VisualizeTable {
            get {
                return ResourceManager.GetString("VisualizeTable", resourceCulture);
            }
        }
        
        internal static string Visuals {
            get {
                return ResourceManager.GetString("Visuals", resourceCulture);
            }
        }
        
        internal static string VisualUpdateRate {
            get {
                return ResourceManager.GetString("VisualUpdateRate", resourceCulture);
            }
        }
        
        internal static string Waterfall {
            get {
                return ResourceManager.GetString("Waterfall", resourceCulture);
            }
        }
        
        internal static string WideBandsWithoutShading {
            get {
                return ResourceManager.GetString("WideBandsWithoutShading", resourceCulture);
            }
        }
        
        internal static string WideBandsWithShading {
            get {
                return ResourceManager.GetString("WideBandsWithShading", resourceCulture);
            }
        }
        
        internal static string XInteractiveMarkerComment {
            get {
                return ResourceManager.GetString("XInteractiveMarkerComment", resourceCulture);
            }
        }
        
        internal static string XMarkerValueComment {
            get {
                return ResourceManager.GetString("XMarkerValueComment", resourceCulture);
            }
        }
        
        internal static string XMouseComment {
            get {
                return ResourceManager.GetString("XMouseComment", resourceCulture);
            }
        }
        
        internal static string YInteractiveMarkerComment {
            get {
                return ResourceManager.GetString("YInteractiveMarkerComment", resourceCulture);
            }
        }
        
        internal static string YMarkerValueComment {
            get {
                return ResourceManager.GetString("YMarkerValueComment", resourceCulture);
            }
        }
        
        internal static string YMouseComment {
            get {
                return ResourceManager.GetString("YMouseComment", resourceCulture);
            }
        }
        
        internal static string ZAxis {
            get {
                return ResourceManager.GetString("ZAxis", resourceCulture);
            }
        }
        
        internal static string ZoomClear {
            get {
                return ResourceManager.GetString("ZoomClear", resourceCulture);
            }
        }
        
        internal static string ZoomClearPopup {
            get {
                return ResourceManager.GetString("ZoomClearPopup", resourceCulture);
            }
        }
        
        internal static string ZoomUndo {
            get {
                return ResourceManager.GetString("ZoomUndo", resourceCulture);
            }
        }
        
        internal static string ZoomUndoPopup {
            get {
                return ResourceManager.GetString("ZoomUndoPopup", resourceCulture);
            }
        }
    }
}
