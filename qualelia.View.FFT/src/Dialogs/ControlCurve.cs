/*
 * Lets the user edit one FFT curve's settings on a property page: the data and advance channels,
 * the drawing style, fill and color, and read-only figures derived from the calculation settings
 * (maximum frequency, frequency resolution, visual update rate, revolutions per FFT). The host
 * calls Selected to fill the controls from the shared FFTCurveSettings, and UnSelected or
 * SaveProperties to write them back; SavePropertiesInternal does nothing unless the page is
 * selected or in preferences mode. Choosing an Inspectra channel in the data combo switches the
 * curve to settings loaded from the server. The previous non-Inspectra settings are kept in a
 * backup and restored when a plain channel is chosen again. The profile buttons edit, import or
 * export the spectrum calculation properties, always flushing the controls into curveSettings
 * first.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using qualelia.FFT.Managed;
using qualelia.View.FFT.Dialogs;
using qualelia.View.Utility;
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;

namespace qualelia.View.FFT.Dialogs
{
    [ToolboxItem(false)]
    internal partial class ControlCurve : UserControl, IViewPropertyControl2, IViewPropertyControl, qualelia.Client.View.IApplyToPreferencesControl
    {
        /// <summary>
        /// Dialog context: the view mode checked in the constructor, the host used for services and
        /// channel units, and the Preferences flag that switches the page into preferences mode.
        /// </summary>
        private readonly ControlDialogInfo info;
        /// <summary>
        /// Shared view settings; curveSettings is taken from acSettings.curveSettingsList, so edits
        /// made here go straight into the view's live curve list.
        /// </summary>
        private readonly ManagerSettings settings;
        private readonly FFTCurveSettings curveSettings;
        /// <summary>
        /// Non-Inspectra settings kept so that switching the data channel from an Inspectra
        /// spectrum back to a plain channel can restore them. The constructor first loads it from
        /// the registry, and it is replaced each time the curve switches to Inspectra.
        /// </summary>
        private CurveSettings nonInspectraBackupCurveSettings;
        /// <summary>
        /// Created in the constructor to take the place of the designer's tbData text box; it can
        /// also list Inspectra spectra.
        /// </summary>
        private readonly ChannelTreeComboboxInspectraSupport comboData;
        private readonly ChannelTreeCombobox comboAdvance;

        /// <summary>
        /// Null unless the data channel is an Inspectra channel and the host provides an
        /// IInspectraInfoProvider; refreshed by every CalcAndUpdateControls call.
        /// </summary>
        private SpectrumCalculationInformation calcInfo;
        /// <summary>
        /// Gates LoadProperties and SavePropertiesInternal, so the controls are neither loaded nor
        /// saved while the page is not shown, except in preferences mode.
        /// </summary>
        private bool selected;

        public ControlCurve(ControlDialogInfo info, ManagerSettings settings, Int32 curveIndex)
        {
            try
            {
                InitializeComponent();
                this.info = info;

                // Only the FFT view mode is supported; any other mode fails construction.
                if (info.ViewMode != FFTView.ViewMode.FFT)
                    throw new Exception("ControlCurve should in FFT mode");

                lblSpeedRateValue.Text = lblDataRateValue.Text = "";

                //Replace Data/Advance comboboxes with spectrum aware comboboxes
                comboData = new ChannelTreeComboboxInspectraSupport(info.Host);
                // Copying bounds, anchor and tab index makes the new combo take the text box's
                // exact place in the layout and the tab order.
                comboData.Bounds = tbData.Bounds;
                comboData.Anchor = tbData.Anchor;
                comboData.TabIndex = tbData.TabIndex;

                gbSignals.Controls.Remove(tbData);
                gbSignals.Controls.Add(comboData);

                // Both combos share one selection handler, which reads both channel ids and
                // rebuilds the curve settings, so a change in either one goes through the same
                // path.
                comboData.MultiSource = true;
                comboData.Tree.AfterSelectionChanged += AdvanceOrDataChannelSelectionChanged;

                comboAdvance = new ChannelTreeCombobox(info.Host);
                comboAdvance.Tree.Filter = qualelia.Client.View.ChannelTreeFilter.BinaryFile;// filter out non time files for the advance
                comboAdvance.Bounds = tbAdvance.Bounds;
                comboAdvance.Anchor = tbAdvance.Anchor;
                comboAdvance.TabIndex = tbAdvance.TabIndex;
                comboAdvance.MultiSource = true;

                gbSignals.Controls.Remove(tbAdvance);
                gbSignals.Controls.Add(comboAdvance);
                comboAdvance.Tree.AfterSelectionChanged += AdvanceOrDataChannelSelectionChanged;

                comboColor.DrawItem += comboColor_DrawItem;
                comboColor.SelectedIndexChanged += comboColor_SelectedIndexChanged;
                // One empty item per color pool entry; the item text is never shown, because
                // comboColor is owner-drawn and comboColor_DrawItem paints colorPool[e.Index].
                // Item index therefore equals color pool index and ColorIndex.
                for (Int32 x = 0; x < settings.resourceSettings.colorPool.Length; ++x)
                    comboColor.Items.Add("");

                this.settings = settings;
                curveSettings = settings.acSettings.curveSettingsList[curveIndex] as FFTCurveSettings;

                // Preferences mode edits default settings rather than a live curve, so channel
                // selection, the current color and the derived figures are hidden and the profile
                // load/save buttons are shown.
                if (info.Preferences)
                {
                    gbSignals.Visible = false;

                    // The hidden signals group leaves a gap. Example: gbSignals at Top 10 and
                    // gbInfo at Top 120 give offset 110, so gbInfo moves to 10 and a gbVisuals at
                    // 250 moves to 140; Math.Max keeps both from going above 0.
                    Int32 offset = gbInfo.Top - gbSignals.Top;
                    gbInfo.Location = new System.Drawing.Point(gbInfo.Left, Math.Max(0, gbInfo.Top - offset));
                    gbVisuals.Location = new System.Drawing.Point(gbVisuals.Left, Math.Max(0, gbVisuals.Top - offset));

                    btnLoadProfile.Visible = true;
                    btnSaveProfile.Visible = true;

                    comboColor.Enabled = false;
                    label6.Visible = false;
                    label7.Visible = false;
                    lbRevPerFFT.Visible = false;
                    label15.Visible = false;
                    lblDeltaFreq.Visible = false;
                    lblMaxFreq.Visible = false;
                    lbRevPerFFTValue.Visible = false;
                    lblVisualUpdate.Visible = false;
                }

                //make backup copy of original non-Inspectra Id
                nonInspectraBackupCurveSettings = FFTCurveSettings.LoadFromRegistry(FFTInputMode.fftInputNormal, 0, "", "", false, curveSettings.CurveId);

                AutoSelectionHelper.Register(this.Controls);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Shows revolutions per FFT only for order-based input with fixed samples. That covers
        /// variable order types, and any case where the effective speed unit is External or
        /// ExternalDivGain. When the unit is SpeedSignal, the advance channel's own unit string is
        /// parsed first to find the effective unit. If parsing fails, SpeedSignal remains and the
        /// result is false.
        /// </summary>
        public bool DisplayRevolutionsPerFFT()
        {
            if (curveSettings.CalcSettings.InputMode == FFTInputMode.fftInputNormal)
                return false;

            if (curveSettings.OrderMode != InspectraOrderMode.FixedSamples)
                return false;

            if (curveSettings.CalcSettings.OrderType == FFTOrderType.fftOrderTypeVariableAbs
                || curveSettings.CalcSettings.OrderType == FFTOrderType.fftOrderTypeVariableRel)
                return true;

            //Scaling
            var unit = curveSettings.SpeedSignalUnit;
            if (unit == InspectraUnit.SpeedSignal)
            {
                string advUnit = Curve.GetUnit(curveSettings.AdvanceId, info.Host);
                var mode = FFTCurveSettings.ConvertToInspectraInputMode(curveSettings.CalcSettings.InputMode);
                InspectraUnit parsedUnit = default(InspectraUnit);
                if (SpectrumCalculationProperties.ParseAdvanceSignalUnit(advUnit, mode, out parsedUnit))
                    unit = parsedUnit;
            }

            if (unit == InspectraUnit.External || unit == InspectraUnit.ExternalDivGain)
                return true;

            return false;
        }

        /// <summary>
        /// Refreshes the advance-related labels. It is called both from CalcAndUpdateControls and
        /// from OnLoad, so it must not depend on the page being selected.
        /// </summary>
        private void UpdateRemainingAdvanceStuff()
        {
            bool display = DisplayRevolutionsPerFFT();
            lbRevPerFFTValue.Visible = display;

            lblAdvanceUnit.Text = GetAdvanceSignalUnit();

            // With fixed samples the advance channel is a speed; with fixed length it is a length,
            // and the caption follows.
            if (curveSettings.OrderMode == InspectraOrderMode.FixedSamples)
                lblAdvanceSource.Text = qualelia.View.FFT.Properties.Resources.SpeedSource + ":";
            else
                lblAdvanceSource.Text = qualelia.View.FFT.Properties.Resources.LengthSource + ":";
        }

        /// <summary>
        /// Folds the external gain variants into one unit: External and ExternalMulGain both become
        /// ExternalDivGain, and every other unit passes through unchanged.
        /// </summary>
        public static InspectraUnit GetUnitAfterScaling(InspectraUnit inputUnit)
        {
            if (inputUnit == InspectraUnit.External || inputUnit == InspectraUnit.ExternalMulGain)
                return InspectraUnit.ExternalDivGain;

            return inputUnit;
        }

        private string GetLengthUnit()
        {
            string advanceSignalUnit = Curve.GetUnit(curveSettings.AdvanceId, info.Host);
            return SpectrumCalculationProperties.GetLengthUnit(curveSettings.AdvanceUnit, advanceSignalUnit, FFTCurveSettings.ConvertToInspectraInputMode(curveSettings.CalcSettings.InputMode));
        }

        /// <summary>
        /// Fixed length uses the derived length unit. Otherwise a SpeedSignal unit takes the
        /// advance channel's own unit string, and any other unit is shown by its enum text.
        /// </summary>
        private string GetAdvanceSignalUnit()
        {
            if (curveSettings.OrderMode == InspectraOrderMode.FixedLength)
                return GetLengthUnit();

            var unit = curveSettings.AdvanceUnit;
            if (unit == InspectraUnit.SpeedSignal)
                return Curve.GetUnit(curveSettings.AdvanceId, info.Host);

            return EnumUtilityShared.GetStringByEnum(unit);
        }

        /// <summary>
        /// Sets selected before loading, because LoadProperties returns at once while selected is
        /// false.
        /// </summary>
        public void Selected()
        {
            selected = true;
            LoadProperties();
        }

        /// <summary>
        /// Saves before clearing selected, since SavePropertiesInternal skips the save when the
        /// page is neither selected nor in preferences mode. Nothing is written to the registry
        /// here.
        /// </summary>
        public void UnSelected()
        {
            SavePropertiesInternal(this.curveSettings, IsInspectra, false);
            selected = false;
        }

        /// <summary>
        /// Both timebase helpers return -1 when the channel's timebase is unknown, which
        /// CalcAndUpdateControls uses to hide the rate labels.
        /// </summary>
        private Int32 GetTimebaseDataId()
        {
            return CurveSettings.GetTimebase(curveSettings.DataId, info.Host);
        }

        private Int32 GetTimebaseAdvanceId()
        {
            return CurveSettings.GetTimebase(curveSettings.AdvanceId, info.Host);
        }

        private void LoadCalculationInformation()
        {
            // Cleared first so that information from a previously selected Inspectra channel does
            // not outlive a switch to a plain channel.
            this.calcInfo = null;

            if (!IsInspectra)
                return;

            var provider = info.Host.GetService(typeof(qualelia.Client.Data.IInspectraInfoProvider)) as qualelia.Client.Data.IInspectraInfoProvider;
            if (provider != null)
                calcInfo = provider.GetInspectraInfo(comboData.ChannelId) as SpectrumCalculationInformation;
        }

        /// <summary>
        /// Recomputes every derived label from the current channels and calculation settings, then
        /// enables or disables the inputs.
        /// </summary>
        private void CalcAndUpdateControls()
        {
            this.LoadCalculationInformation();

            Int32 tbData = GetTimebaseDataId();
            Int32 tbAdvance = GetTimebaseAdvanceId();

            // True whenever the input mode is anything other than fftInputNormal, meaning
            // order-based input driven by the advance channel.
            bool isPlainFFT = curveSettings.CalcSettings.InputMode != FFTInputMode.fftInputNormal;

            //Other labels
            lblDataRateValue.Visible = (tbData != -1);
            lblMaxFreq.Visible = isPlainFFT || tbData != -1;
            lblDeltaFreq.Visible = isPlainFFT || tbData != -1;
            lblVisualUpdate.Visible = isPlainFFT || tbData != -1;
            lblSpeedRateValue.Visible = (tbAdvance != -1);
            comboAdvance.Enabled = isPlainFFT;

            // Timebases count in units of 1e-7 s, so 1e7 / tb is a rate in Hz: tb = 10000 gives
            // 1000 Hz. With tb = -1 the text is nonsense, but the label has just been hidden.
            lblDataRateValue.Text = (1e7 / tbData).ToString() + " " + qualelia.View.FFT.Properties.Resources.Hz;
            lblSpeedRateValue.Text = (1e7 / tbAdvance).ToString() + " " + qualelia.View.FFT.Properties.Resources.Hz;

            // The static text helpers read TbData and TbAdvance from the settings. A clone gets
            // the fresh timebases without changing the live curve, and the cast keeps it an
            // FFTCurveSettings.
            var csClone = curveSettings.Clone() as FFTCurveSettings; //don't change type
            csClone.CalcSettings.TbData = tbData;
            csClone.CalcSettings.TbAdvance = tbAdvance;

            lblMaxFreq.Text = GetMaxFrequencyText(csClone, calcInfo, info.Host);
            lblDeltaFreq.Text = GetDeltaFrequencyText(csClone, calcInfo, info.Host);
            lblVisualUpdate.Text = GetVisualUpdateRateText(csClone, calcInfo, info.Host);
            lbRevPerFFTValue.Text = GetRevolutionPerFFTText(csClone, info.Host);

            // The later assignment to comboAdvance.Enabled replaces the isPlainFFT one, so the
            // advance combo's final state depends only on IsInspectra.
            btnSaveProfile.Enabled = !IsInspectra;
            btnLoadProfile.Enabled = !IsInspectra;
            btnConfigureProfile.Enabled = !IsInspectra;
            comboAdvance.Enabled = !IsInspectra;
            comboData.Enabled = !IsInspectra;

            UpdateRemainingAdvanceStuff();
        }

        /// <summary>
        /// Maximum frequency is the sample rate divided by 2.56, or by 2.0 when all bins are used.
        /// In order mode: ResLength 0.01 gives 1 / 0.01 / 2.56 = 39.0625 in the advance base unit.
        /// In time mode: tb 10000 gives 1e7 / 10000 / 2.56 = 390.625 Hz. The result is empty when
        /// no positive timebase is found.
        /// </summary>
        public static string GetMaxFrequencyText(FFTCurveSettings curveSettings, SpectrumCalculationInformation info, qualelia.Client.View.IViewHost3 host)
        {
            double factor = curveSettings.UseAllBins ? 2.0 : 2.56;
            if (curveSettings.CalcSettings.InputMode != qualelia.FFT.Managed.FFTInputMode.fftInputNormal)
            {
                string advanceSignalUnit = Curve.GetUnit(curveSettings.AdvanceId, host);
                string unit = GetAdvanceBaseUnit(curveSettings, advanceSignalUnit);
                return ((1 / (curveSettings.CalcSettings.ResLength) / factor).ToString("g6") + " " + unit);
            }

            Int32 tb;
            // FFT Input Timebase contains the timebase of 
            // the last calculated Spectrum, may be differ
            // from the timebase of the data
            if (info != null && info.FFTInputTimebase > 0)
                tb = (Int32)info.FFTInputTimebase;
            else
                tb = CurveSettings.GetTimebase(curveSettings.DataId, host);

            if (tb > 0)
                return (1e7 / tb / factor).ToString("g6") + " " + qualelia.View.FFT.Properties.Resources.Hz;
            else
                return string.Empty;
        }

        /// <summary>
        /// Resolution is the sample rate divided by the number of samples ResData. In order mode:
        /// ResLength 0.01 and ResData 1024 give 100 / 1024 = 0.0976563. In time mode: tb 10000
        /// gives 1000 / 1024 = 0.976563 Hz. Unlike the maximum frequency, any non-null info
        /// supplies its timebase even when it is 0, which yields an empty string.
        /// </summary>
        public static string GetDeltaFrequencyText(FFTCurveSettings curveSettings, SpectrumCalculationInformation info, qualelia.Client.View.IViewHost3 host)
        {
            if (curveSettings.CalcSettings.InputMode != qualelia.FFT.Managed.FFTInputMode.fftInputNormal)
            {
                string advanceSignalUnit = Curve.GetUnit(curveSettings.AdvanceId, host);
                string unit = GetAdvanceBaseUnit(curveSettings, advanceSignalUnit);
                return ((1 / (curveSettings.CalcSettings.ResLength) / curveSettings.CalcSettings.ResData).ToString("g6") + " " + unit);
            }

            Int32 tb;
            // FFT Input Timebase contains the timebase of 
            // the last calculated Spectrum, may be differ
            // from the timebase of the data
            if (info != null)
                tb = (Int32)info.FFTInputTimebase;
            else
                tb = CurveSettings.GetTimebase(curveSettings.DataId, host);

            if (tb > 0)
                return (1e7 / tb / curveSettings.CalcSettings.ResData).ToString("g6") + " " + qualelia.View.FFT.Properties.Resources.Hz;
            else
                return string.Empty;
        }

        /// <summary>
        /// In order mode the update rate depends on how fast the advance moves, so only a speed or
        /// length note is returned. In time mode one FFT block lasts ResData samples of tb / 10000
        /// ms each, shortened by the overlap: Overlap 0.5, tb 10000 and ResData 1024 give 0.5 * 1 *
        /// 1024 = 512 ms.
        /// </summary>
        public static string GetVisualUpdateRateText(FFTCurveSettings curveSettings, SpectrumCalculationInformation info, qualelia.Client.View.IViewHost3 host)
        {
            if (curveSettings.CalcSettings.InputMode != qualelia.FFT.Managed.FFTInputMode.fftInputNormal)
            {
                if (curveSettings.CalcSettings.InputMode == qualelia.FFT.Managed.FFTInputMode.fftInputSpeed)
                    return qualelia.View.FFT.Properties.Resources.SpeedDependant;
                else
                    return qualelia.View.FFT.Properties.Resources.LengthDependant;
            }
            else
            {
                Int32 tb;
                // FFT Input Timebase contains the timebase of 
                // the last calculated Spectrum, may be differ
                // from the timebase of the data
                if (info != null)
                    tb = (Int32)info.FFTInputTimebase;
                else
                    tb = curveSettings.CalcSettings.TbData;

                return (((1 - curveSettings.CalcSettings.Overlap) * tb / 10000.0) * curveSettings.CalcSettings.ResData).ToString("g6") + " ms";
            }
        }

        /// <summary>
        /// In order mode a block of ResData samples spaced ResLength apart covers ResData *
        /// ResLength advance units: 1024 * 0.01 = 10.24. In time mode the result is empty.
        /// </summary>
        public static string GetRevolutionPerFFTText(FFTCurveSettings curveSettings, qualelia.Client.View.IViewHost3 host)
        {
            if (curveSettings.CalcSettings.InputMode != qualelia.FFT.Managed.FFTInputMode.fftInputNormal)
                return (curveSettings.CalcSettings.ResData * curveSettings.CalcSettings.ResLength).ToString("g6");

            return string.Empty;
        }

        public void LoadProperties()
        {
            if (!selected)
                return;

            UpdateComboFilter();

            // A curve that shows an Inspectra spectrum stores its channel in InspectraId, with
            // DataId cleared, so that id takes precedence in the data combo.
            if (!string.IsNullOrEmpty(curveSettings.InspectraId))
                comboData.ChannelId = curveSettings.InspectraId;
            else
                comboData.ChannelId = curveSettings.DataId;

            comboAdvance.ChannelId = curveSettings.AdvanceId;

            LoadPropertiesHelp();
        }

        /// <summary>
        /// The flag is only OR-ed in, never cleared here, so once added it stays for the life of
        /// the combo.
        /// </summary>
        private void UpdateComboFilter()
        {
            //Filter for non spectralog if during calc INSPECTRA mode is selected
            if (curveSettings.CalcSettings.InputMode != FFTInputMode.fftInputInspectra)
                comboData.Tree.Filter |= qualelia.Client.View.ChannelTreeFilter.NoInSpectraSpectra;
        }

        //separate function needed for new upcoming Apply to preferences
        private void LoadPropertiesHelp()
        {
            // The enum values are used directly as item indices, so the designer's item order must
            // match CurveStyle and FillStyle. Setting SelectedIndex raises the change handlers,
            // which write the same values back into curveSettings.
            comboStyle.SelectedIndex = (Int32)curveSettings.CurveStyle;
            comboFill.SelectedIndex = (Int32)curveSettings.FillStyle;
            comboColor.SelectedIndex = curveSettings.ColorIndex;
            improveVisibiltyCheckbox.Checked = curveSettings.ImproveVisibilityOfCurvesIfNoFill;

            // Improving visibility only applies to unfilled Surface or Curve styles; the same rule
            // is kept in UpdateImproveVisibilityCheckboxEnabledState.
            if ((curveSettings.CurveStyle == CurveStyle.Surface || curveSettings.CurveStyle == CurveStyle.Curve) && curveSettings.FillStyle == FillStyle.NoFill)
                improveVisibiltyCheckbox.Enabled = true;
            else
                improveVisibiltyCheckbox.Enabled = false;

            LoadUnitAndScaling();
            CalcAndUpdateControls();
            UpdateComboFilter();
        }

        public void SaveProperties()
        {
            SavePropertiesInternal(this.curveSettings, this.IsInspectra, info.Preferences);
        }

        /// <summary>
        /// Writes the controls into cs, which may be the live curve, a fresh backup or a new
        /// preferences object. DataId is read first and written back unchanged, so the data channel
        /// never comes from the combo here; the selection handler sets it instead.
        /// </summary>
        private void SavePropertiesInternal(FFTCurveSettings cs, bool isInSpectra, bool saveToRegistry)
        {
            if (!selected && !info.Preferences)
                return;

            string dataId = cs.DataId;

            // A separate target gets the live curve's calculation properties, so it starts as a
            // complete copy rather than with defaults.
            if (cs != curveSettings)
            {//copy calc options because they won't be used anyway
                var calcProps = Curve.GetSpectrumCalculationProperties(curveSettings);
                Curve.ApplySpectrumCalculationProperties(calcProps, cs);
            }

            cs.InspectraId = isInSpectra ? comboData.ChannelId : string.Empty;
            cs.DataId = dataId;
            cs.AdvanceId = comboAdvance.ChannelId;
            cs.CurveStyle = (CurveStyle)comboStyle.SelectedIndex;
            cs.FillStyle = (FillStyle)comboFill.SelectedIndex;
            cs.ImproveVisibilityOfCurvesIfNoFill = improveVisibiltyCheckbox.Checked;
            cs.ColorIndex = comboColor.SelectedIndex;

            // Works on the whole view settings rather than on cs, so the axis units follow the
            // current advance signal unit of all curves.
            UpdateBaseAxisUnitInAbSettings();

            if (saveToRegistry)
                cs.SaveToRegistry();
        }

        //if unit in axis settings does not correspond to what we are plotting then update
        private void UpdateBaseAxisUnitInAbSettings()
        {
            AbManager.UpdateUnitsInAbSettings(FFTView.ViewMode.FFT, settings.generalSettings.bandSpectrum, settings.abSettings, settings.acSettings, AcManager.GetAdvanceSignalUnit(settings.acSettings, info.Host));
        }

        public static String GetAdvanceBaseUnit(FFTCurveSettings cs, string advanceSignalUnit)
        {
            return SpectrumCalculationProperties.GetLengthFrequencyUnit(cs.AdvanceUnit, advanceSignalUnit, FFTCurveSettings.ConvertToInspectraInputMode(cs.CalcSettings.InputMode));
        }

        /// <summary>
        /// calcInfo still holds the result of the previous CalcAndUpdateControls call, because
        /// LoadPropertiesHelp refreshes it only afterwards. It is non-null only if that earlier
        /// call saw an Inspectra channel, so the copy happens after switching from an Inspectra
        /// channel to a plain one.
        /// </summary>
        private void LoadUnitAndScaling()
        {
            if (!IsInspectra && calcInfo != null)
            {
                curveSettings.SensorType = calcInfo.CalculationProperties.SensorType;
                curveSettings.SpectrumType = calcInfo.CalculationProperties.SpectrumType;
                curveSettings.SensorUnit = calcInfo.CalculationProperties.SensorUnit.Clone();
                curveSettings.SensorType = calcInfo.CalculationProperties.SensorType;
                curveSettings.Factor = calcInfo.CalculationProperties.MultiplicationFactor;
            }
        }

        public void CancelProperties()
        {
            //nothing here, we don't change anything on the controls, everything is already saved
        }

        public void CloseProperties()
        {
            //nothing to do here, if something must be freed then free in Application Closing event
        }

        protected override void OnLoad(EventArgs e)
        {
        	base.OnLoad(e);
            //need to do this because two curves in one control, last curve sets the advance units for other curve as well
            UpdateRemainingAdvanceStuff();
        }

        //also call when advance has been removed, e.g. also call when just one advance signal is left
        void AdvanceOrDataChannelSelectionChanged(object sender, EventArgs e)
        {
            // The advance id is taken first because both branches below, and UpdateTimebases, work
            // from curveSettings.
            this.curveSettings.AdvanceId = this.comboAdvance.ChannelId;

            if (IsInspectra)
            {
                //load spectrum of file
                if (string.IsNullOrEmpty(curveSettings.InspectraId))
                {//set back to non Inspectra which makes it more proper

                    //backup old curve settings
                    FFTCurveSettings bak = new FFTCurveSettings(curveSettings.CurveId);
                    SavePropertiesInternal(bak, false, false);
                    nonInspectraBackupCurveSettings = bak;
                }
                //do this before we connect else inspectra thinks we have changed advance and sets all kinds of stuff as bad values
                curveSettings.InspectraId = comboData.ChannelId;
                // An Inspectra curve keeps its source only in InspectraId.
                curveSettings.DataId = string.Empty; //otherwise we create spectrum of spectrum
                LoadInspectraSettingsFromServer(curveSettings);
            }
            else
            {
                //restore with previous settings
                if (!string.IsNullOrEmpty(curveSettings.InspectraId) && nonInspectraBackupCurveSettings != null)
                {
                    //keep some settings
                    var curveStyle = curveSettings.CurveStyle;
                    var fillStyle = curveSettings.FillStyle;
                    Int32 colorIndex = curveSettings.ColorIndex;

                    System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                    StringWriter buffer = new StringWriter();
                    System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(buffer);
                    writer.WriteStartElement("Wrapper");
                    this.nonInspectraBackupCurveSettings.SaveToXml(writer, info.Host);
                    writer.WriteEndElement();
                    document.LoadXml(buffer.ToString());

                    curveSettings.LoadFromXmlNonStatic(info.Host, document.DocumentElement, false);

                    curveSettings.CurveStyle = curveStyle;
                    curveSettings.FillStyle = fillStyle;
                    curveSettings.ColorIndex = colorIndex;
                }

                curveSettings.InspectraId = string.Empty;
                curveSettings.DataId = comboData.ChannelId;
            }

            // Timebases change with the channels, so they are refreshed before the controls and
            // derived labels are reloaded.
            curveSettings.UpdateTimebases(info.Host);
            LoadPropertiesHelp();
        }

        /// <summary>
        /// Passes the curve's current display settings and id so the server-loaded settings keep
        /// the same look and identity.
        /// </summary>
        private void LoadInspectraSettingsFromServer(FFTCurveSettings cs)
        {
            FFTCurveSettings.LoadFromServer(cs, info.Host, settings.zoneSettings.GetColorOfBand,
                cs.InspectraId, cs.BandCurveFunction, cs.ColorIndex, cs.CurveStyle,
                cs.FillStyle, cs.ImproveVisibilityOfCurvesIfNoFill,
                cs.Hidden, cs.CurveId);
        }

        private void comboStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            curveSettings.CurveStyle = (CurveStyle)comboStyle.SelectedIndex;
            UpdateImproveVisibilityCheckboxEnabledState();
        }

        private void comboFill_SelectedIndexChanged(object sender, EventArgs e)
        {
            curveSettings.FillStyle = (FillStyle)comboFill.SelectedIndex;
            UpdateImproveVisibilityCheckboxEnabledState();
        }

        private void comboColor_SelectedIndexChanged(object sender, EventArgs e)
        {
            curveSettings.ColorIndex = comboColor.SelectedIndex;
        }

        private void comboColor_DrawItem(object sender, DrawItemEventArgs e)
        {
            // A negative index is raised when there is no item to draw, for example with an empty
            // selection.
            if (e.Index < 0)
                return;

            // Draw the colored rectangle.
            using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(settings.resourceSettings.colorPool[e.Index]))
                e.Graphics.FillRectangle(brush, System.Drawing.Rectangle.Inflate(e.Bounds, -2, -2));
        }

        void UpdateImproveVisibilityCheckboxEnabledState()
        {
            if (curveSettings.FillStyle == FillStyle.NoFill && (curveSettings.CurveStyle == CurveStyle.Curve || curveSettings.CurveStyle == CurveStyle.Surface))
                improveVisibiltyCheckbox.Enabled = true;
            else
                improveVisibiltyCheckbox.Enabled = false;
        }

        /// <summary>
        /// A new id keeps the live curve untouched; calculation properties are copied from it, and
        /// the result is written to the registry.
        /// </summary>
        public void ApplyToPreferences()
        {
            FFTCurveSettings cs = new FFTCurveSettings(Guid.NewGuid()); //new id, settings will later be overridden
            SavePropertiesInternal(cs, IsInspectra, true);
        }

        public bool CanApplyToPreferences()
        {
            return true;
        }

        /// <summary>
        /// Evaluated on each use from the data combo's current channel, not from curveSettings, so
        /// it reflects the selection even before it is saved.
        /// </summary>
        private bool IsInspectra
        {
            get
            {
                string channelId = comboData.ChannelId;
                return (info.Host.GetService(typeof(qualelia.Client.Data.IChannelIdParser)) as qualelia.Client.Data.IChannelIdParser).GetChannelType(channelId) == qualelia.Client.Data.ChannelType.Inspectra;
            }
        }

        private void btnConfigureProfile_Click(object sender, EventArgs e)
        {
            // Flushes the controls first so the profile dialog edits the current calculation
            // properties.
            SavePropertiesInternal(curveSettings, IsInspectra, false);

            InspectraSpectrumCalculationPropertiesBase calcProps = Curve.GetSpectrumCalculationProperties(curveSettings);
            bool isSpectrum = !string.IsNullOrEmpty(curveSettings.InspectraId);
            using (var dlg = new Forms.ProfileForm(calcProps, isSpectrum))
            {
                // Without a parent form the dialog is not shown, its DialogResult stays None and
                // nothing is applied.
                var form = FindForm();
                if (form != null)
                {
                    dlg.Icon = form.Icon;
                    dlg.ShowDialog(form);
                }

                if (dlg.DialogResult == DialogResult.OK)
                {
                    Curve.ApplySpectrumCalculationProperties(dlg.NewSpectrumCalculationProperties, curveSettings);
                    LoadProperties();
                    CalcAndUpdateControls();
                }
            }
        }

        private void btnSaveProfile_Click(object sender, EventArgs e)//EXPORT
        {
            // Export is only for calculated curves; it returns at once for an Inspectra spectrum,
            // whose button is also disabled.
            if (IsInspectra)
                return;

            string profileName;
            using (var profileNameDlg = new cytaRio.Shared.Gui.Inspectra.Controls.Forms.ProfileNameForm())
            {
                profileNameDlg.StartPosition = FormStartPosition.CenterParent;
                profileNameDlg.ShowDialog(this);
                if (profileNameDlg.DialogResult != System.Windows.Forms.DialogResult.OK)
                    return;

                profileName = profileNameDlg.ProfileName;
                // An empty name cancels the export just as the Cancel button does.
                if (string.IsNullOrEmpty(profileName))
                    return;
            }

            using (SaveFileDialog fileDialog = new SaveFileDialog())
            {
                fileDialog.DefaultExt = "inSpectraProfile";
                fileDialog.Filter = qualelia.View.FFT.Properties.Resources.InspectraExportFilter;
                fileDialog.AddExtension = true;
                fileDialog.Title = qualelia.View.FFT.Properties.Resources.ExportToInspectraProfile;
                fileDialog.OverwritePrompt = true;
                fileDialog.ValidateNames = true;
                fileDialog.FileName = profileName + ".inSpectraProfile";
                if (fileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    string pathname = fileDialog.FileName;
                    try
                    {
                        // The controls are flushed so the exported calculation properties match
                        // what the page shows. Any failure while saving is shown to the user and
                        // leaves the settings as they are.
                        SavePropertiesInternal(curveSettings, IsInspectra, false);
                        InspectraSpectrumCalculationPropertiesBase calcProps = Curve.GetSpectrumCalculationProperties(curveSettings);
                        ImportExportSpectrums.SaveToXml(pathname, calcProps, Guid.Empty);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
            }
        }

        private void btnLoadProfile_Click(object sender, EventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.DefaultExt = "*.inSpectraProfile";
            fileDialog.Filter = qualelia.View.FFT.Properties.Resources.InspectraImportFilter;
            fileDialog.AddExtension = true;
            fileDialog.Title = qualelia.View.FFT.Properties.Resources.ImportFromInspectra;
            if (fileDialog.ShowDialog(this) == DialogResult.OK)
            {
                string filename = fileDialog.FileName;
                try
                {
                    // Flushing first makes curveSettings match the controls before the imported
                    // properties are laid over it and the controls are reloaded from it. A null
                    // import changes nothing beyond that flush.
                    SavePropertiesInternal(curveSettings, IsInspectra, false);

                    var calcProps = ImportExportSpectrums.LoadFromXml(filename); //SAVED AS XML, why? backwards compatibility
                    if (calcProps != null)
                    {
                        Curve.ApplySpectrumCalculationProperties(calcProps, curveSettings);
                        LoadPropertiesHelp();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
    }
}
