/*
 * Edits the x-axis settings of a graph view, either on a live axis object or on the stored
 * preference defaults. The constructor picks one of three modes from hdProp (non-HD time, HD time,
 * HD length), shows the matching panels, and swaps designer placeholders for a range editor and a
 * pause-channel editor. LoadDatasource copies values from the source into the controls and records
 * the source in bPreferences, prefAxis and xAxis, which SaveDatasource later relies on, so load
 * must come before save. Zoom and pan button settings go through LoadButtonOptions and
 * SaveButtonOptions, where a relative pan is saved as a negated step.
 */
using qualelia.Client.View;
using static qualelia.HD.View.HdSignalTree;
using qualelia.View.Utility;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.View;
using qualelia.View.GraphMan.Utility;
using qualelia.View.GraphMan.Common;

namespace qualelia.View.GraphMan
{
    internal partial class XAxisPropertiesTab : UserControl, IViewPropertiesNode, IViewPreferencesNodeWithHelp, IViewPreferencesNode
    {
        /// <summary>
        /// Range editor that takes the place of tbTimeRange (time modes) or tbLengthRange (HD
        /// length mode). It is a DynamicValueEditor when hdProp is null and comes from
        /// HdDynValueEdit.CreateEditor otherwise; load and save tell the two apart with as-casts.
        /// </summary>
        private readonly Control ctrlRange;
        /// <summary>
        /// Pause-channel picker placed where cbPauseTemp was. It starts hidden and is shown only
        /// while an HD axis is loaded and plr is true.
        /// </summary>
        private readonly ChannelTreeEdit ctrlPause;
        /// <summary>
        /// A null value selects the non-HD time mode; otherwise StoreTypeFilter chooses between HD
        /// time and HD length, and every Showing* property below derives from it.
        /// </summary>
        private readonly qualelia.HD.View.HdSignalTree.Properties hdProp;
        /// <summary>
        /// Decides whether the pause checkbox and picker become visible when an HD axis is loaded.
        /// </summary>
        private readonly bool plr;
        /// <summary>
        /// Remembered from LoadDatasource so that SaveDatasource writes to prefAxis even when its
        /// own argument is false.
        /// </summary>
        private bool bPreferences = false;

        /// <summary>
        /// Set only when a non-preferences source is loaded; it stays null in preferences mode, so
        /// SaveDatasource then skips the live-axis branches.
        /// </summary>
        private XAxis xAxis;
        /// <summary>
        /// In preferences mode this is the loaded object. When an axis is loaded it points at the
        /// global Preferences.TimeAxis or Preferences.HdAxis, so a save with bApplyToPreferences
        /// updates those defaults.
        /// </summary>
        private PrefTimeAxis prefAxis;

        private bool ShowingPdaTime
        {
            get { return hdProp == null; }
        }

        private bool ShowingHd
        {
            get { return hdProp != null; }
        }

        /// <summary>
        /// True in both the non-HD and the HD time mode, so time-of-day pan steps and the time
        /// preference fields apply to both.
        /// </summary>
        private bool ShowingTime
        {
            get { return hdProp == null || hdProp.StoreTypeFilter == HdTreeTypeFilter.Time; }
        }

        private bool ShowingHdTime
        {
            get { return hdProp != null && hdProp.StoreTypeFilter == HdTreeTypeFilter.Time; }
        }

        private bool ShowingHdLength
        {
            get { return hdProp != null && hdProp.StoreTypeFilter == HdTreeTypeFilter.Length; }
        }

        /// <summary>
        /// Maps the five length radio buttons to the enum. The getter returns Scroll when none of
        /// the four fixed buttons is checked, which includes the case where rbLengthScrolling is
        /// checked.
        /// </summary>
        private PlrLengthScrollMode ScrollMode
        {
            get
            {
                var scrollMode = PlrLengthScrollMode.Scroll;
                if (rbLengthFixedClear.Checked)
                    scrollMode = PlrLengthScrollMode.FixedClear;
                else if (rbLengthFixedIncrease.Checked)
                    scrollMode = PlrLengthScrollMode.FixedIncrease;
                else if (rbLengthFixedScroll.Checked)
                    scrollMode = PlrLengthScrollMode.FixedScroll;
                else if (rbLengthFixedIncrement.Checked)
                    scrollMode = PlrLengthScrollMode.FixedIncrement;
                return scrollMode;
            }
            set
            {
                // Checking one radio button clears its siblings in pnlLength, so only one
                // assignment per case is needed. Any enum value not listed, FixedScroll included,
                // selects rbLengthFixedScroll.
                switch (value)
                {
                    case PlrLengthScrollMode.Scroll:
                        rbLengthScrolling.Checked = true;
                        break;
                    case PlrLengthScrollMode.FixedClear:
                        rbLengthFixedClear.Checked = true;
                        break;
                    case PlrLengthScrollMode.FixedIncrease:
                        rbLengthFixedIncrease.Checked = true;
                        break;
                    case PlrLengthScrollMode.FixedIncrement:
                        rbLengthFixedIncrement.Checked = true;
                        break;
                    default:
                        rbLengthFixedScroll.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Starts empty and nothing shown here adds to it, so this node has no child nodes.
        /// </summary>
        public List<IViewPreferencesNode> Nodes { get; } = new List<IViewPreferencesNode>();

        public XAxisPropertiesTab(IViewHost host, bool plr, qualelia.HD.View.HdSignalTree.Properties hdProp)
        {
            InitializeComponent();
            InitializeControlIcons();
            this.plr = plr;
            this.hdProp = hdProp;

            // Time pickers and the seconds label are for time modes. The length mode instead shows
            // numeric pan steps labelled with the length unit.
            if (ShowingPdaTime)
            {
                lblSeconds.Visible = true;
                cbTimeUnit.Visible = false;
                // Widens the minimum width so that the seconds label, which sits right of the
                // range field, is not clipped.
                MinimumSize = new System.Drawing.Size(lblSeconds.Right + 2, MinimumSize.Height);
            }
            else if (ShowingHdTime)
            {
                lblSeconds.Visible = false;
                cbTimeUnit.Visible = true;

                pnlLength.Visible = false;
            }
            else if (ShowingHdLength)
            {
                pnlTime.Visible = false;
                pnlLength.Visible = true;
                dtAbsLarge.Visible = dtAbsSmall.Visible = false;
                lblAbsLarge.Visible = lblAbsSmall.Visible = true;
                spAbsLarge.Visible = spAbsSmall.Visible = true;
            }

            ctrlPause = ChannelTreeHelper.CreateChannelTreeEdit(ChannelTreeFilter.Signal, host as IViewHost3, hdProp);

            // Puts the picker in the placeholder's position inside pnlCommon. Code from here on
            // uses ctrlPause, not cbPauseTemp.
            ReplaceUtil.ReplaceControl(cbPauseTemp, ctrlPause);
            ckPause.Visible = false;
            ctrlPause.Visible = false;

            if (ShowingPdaTime)
            {
                // Range editor for the non-HD time mode: it accepts only positive values of at
                // least 1 and lists trend channels until LoadDatasource switches the tree to
                // preferences.
                var ctrl = new DynamicValueEditor(host as IViewHost2, null)
                {
                    Tree = {Filter = ChannelTreeFilter.Trend},
                    OnlyPositive = true,
                    MinValue = 1
                };
                ReplaceUtil.ReplaceControl(tbTimeRange, ctrl);
                ctrlRange = ctrl;
            }
            else if (ShowingHd)
            {
                var ctrl = HdDynValueEdit.CreateEditor(host as IViewHost3, hdProp);
                ctrl.MinValue = 1;

                // The same editor type serves both HD modes; only the placeholder it replaces
                // differs.
                if (ShowingHdTime)
                    ReplaceUtil.ReplaceControl(tbTimeRange, ctrl);
                else if (ShowingHdLength)
                    ReplaceUtil.ReplaceControl(tbLengthRange, ctrl);

                ctrlRange = ctrl;
            }

            // These bindings and tbLengthUnit_TextChanged both copy the unit text into the labels,
            // so each label follows the unit box as it is typed.
            lblLengthUnit.DataBindings.Add(new Binding("Text", tbLengthUnit, "Text"));
            lbLength4.DataBindings.Add(new Binding("Text", tbLengthUnit, "Text"));

            // The increment spinner is enabled only while the fixed-increment mode is checked.
            spIncrementLength.DataBindings.Add("Enabled", rbLengthFixedIncrement, "Checked");

            ckDate.CheckedChanged += CkDate_OnCheckedChanged;

            AutoSelectionHelper.Register(Controls);
        }

        private void InitializeControlIcons()
        {
            pictureBox1.Image = Icons.Gui.All.Images.ControlPlayBackward(16);
            pbSmall.Image = Icons.Gui.All.Images.ControlPlayForward(16);
            pictureBox2.Image = Icons.Gui.All.Images.ControlSkipBackward(16);
            pbLarge.Image = Icons.Gui.All.Images.ControlSkipForward(16);
            pictureBox3.Image = Icons.Gui.All.Images.ZoomOut(16);
            pbZoom.Image = Icons.Gui.All.Images.ZoomIn(16);
        }

        /// <summary>
        /// Caps the range value by the selected unit index, which is the cast TimeAxis.RangeUnit:
        /// index 0 allows 999999, 1 allows 99999, 2 allows 9999 and any other index 999. The cap is
        /// applied only when ctrlRange is a DynValueEdit.
        /// </summary>
        private void cbUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            double maxValue;
            switch (cbTimeUnit.SelectedIndex)
            {
                case 0: maxValue = 999999; break;
                case 1: maxValue = 99999; break;
                case 2: maxValue = 9999; break;
                default: maxValue = 999; break;
            }

            if (ctrlRange is DynValueEdit edit)
                edit.MaxValue = maxValue;
        }

        private void tbLengthUnit_TextChanged(object sender, EventArgs e)
        {
            lblLengthUnit.Text = tbLengthUnit.Text;
            lblAbsLarge.Text = tbLengthUnit.Text;
            lblAbsSmall.Text = tbLengthUnit.Text;
        }

        private void CkDate_OnCheckedChanged(object sender, EventArgs e)
        {
            ckTwoDigitYears.Enabled = ckDate.Checked;
        }

        /// <summary>
        /// Numeric values are clamped into each spinner's range before assignment, because
        /// NumericUpDown.Value throws on out-of-range values. For example, a ZoomFactor of 1.0 is
        /// shown as the designer minimum of 1.01.
        /// </summary>
        private void LoadButtonOptions(AxisZoomButtonOptions options)
        {
            ckButtons.Checked = options.Enabled;
            rbRelSmall.Checked = !options.PanAbsolute;
            rbAbsSmall.Checked = options.PanAbsolute;
            rbRelLarge.Checked = !options.PanLargeAbsolute;
            rbAbsLarge.Checked = options.PanLargeAbsolute;
            spZoomFactor.Value = Math.Max(spZoomFactor.Minimum, Math.Min(spZoomFactor.Maximum, new decimal(options.ZoomFactor)));

            spFactorSmall.Value = Math.Max(spFactorSmall.Minimum, Math.Min(spFactorSmall.Maximum, new decimal(options.PanFactor)));
            spFactorLarge.Value = Math.Max(spFactorLarge.Minimum, Math.Min(spFactorLarge.Maximum, new decimal(options.PanLargeFactor)));

            if (ShowingTime)
            {
                // Stored step seconds are shown as a time of day on today's date, with the sign
                // dropped. For example, a PanStep of -90 shows as 00:01:30, and rbRelSmall carries
                // the direction.
                dtAbsSmall.Value = new DateTime(DateTime.Today.Ticks) + TimeSpan.FromSeconds(Math.Abs(options.PanStep));
                dtAbsLarge.Value = new DateTime(DateTime.Today.Ticks) + TimeSpan.FromSeconds(Math.Abs(options.PanLargeStep));
            }
            else if (ShowingHdLength)
            {
                // Length steps are stored in thousandths of the unit. For example, a PanStep of
                // 2500 shows as 2.5, within the 0.001 to 50 range of spAbsSmall.
                spAbsSmall.Value = Math.Max(spAbsSmall.Minimum, Math.Min(spAbsSmall.Maximum, new decimal(Math.Abs(options.PanStep)) / 1000));
                spAbsLarge.Value = Math.Max(spAbsLarge.Minimum, Math.Min(spAbsLarge.Maximum, new decimal(Math.Abs(options.PanLargeStep)) / 1000));
            }
        }

        /// <summary>
        /// Fills the controls from a preference object when bPreferences is true, or from a live
        /// axis otherwise. A source of the wrong type makes it return early with the controls left
        /// as they were.
        /// </summary>
        public void LoadDatasource(object datasource, bool bPreferences)
        {
            this.bPreferences = bPreferences;
            var dynCtrl = ctrlRange as DynamicValueEditor;
            var hdCtrl = ctrlRange as DynValueEdit;

            if (bPreferences)
            {
                prefAxis = datasource as PrefTimeAxis;

                if (prefAxis == null)
                    return;

                // In preferences mode the range editor lists preference values instead of
                // channels.
                if (dynCtrl != null)
                    dynCtrl.Tree.Filter = ChannelTreeFilter.Preferences;
                else if (hdCtrl != null)
                    hdCtrl.TreeFilter = ChannelTreeFilter.Preferences;

                if (ShowingTime)
                {
                    ckDate.Checked = prefAxis.ShowDate;
                    rbTimeScrolling.Checked = prefAxis.Scrolling;
                    rbTimeFixed.Checked = !rbTimeScrolling.Checked;
                    ckTwoDigitYears.Checked = prefAxis.TwoDigitYears;
                    cbTimeUnit.SelectedIndex = (int)prefAxis.Unit;
                    ckTwoDigitYears.Enabled = prefAxis.ShowDate;

                    LoadButtonOptions(prefAxis.xAxisZoomButtonOptions);

                    // Preferences keep the time range in seconds. The HD editor gets it converted
                    // into the selected unit through TimeAxis.FromSeconds, while the non-HD editor
                    // gets the raw seconds.
                    if (ShowingPdaTime && dynCtrl != null)
                        dynCtrl.DynamicValue = new PrefDynamicValue(prefAxis.Seconds);
                    else if (ShowingHdTime && hdCtrl != null)
                        hdCtrl.EditValue = new DynValueSettings(TimeAxis.FromSeconds(prefAxis.Seconds, prefAxis.Unit));
                }
                else if (ShowingHdLength)
                {
                    var hdPref = prefAxis as PrefHdAxis;
                    // A length-mode preference must be a PrefHdAxis; otherwise nothing in the
                    // length panel is filled.
                    if (hdPref == null) return;
                    ScrollMode = hdPref.ScrollMode;
                    spIncrementLength.Value = Math.Max(spIncrementLength.Minimum, Math.Min(spIncrementLength.Maximum, Convert.ToDecimal(hdPref.LengthIncrement)));
                    tbLengthUnit.Text = hdPref.LengthUnit;
                    // The spinner shows one less than the stored pixel gap, so a LengthGapPx of 9
                    // shows as 8; saving adds the 1 back. The result is clamped to the designer
                    // range of 3 to 50.
                    udLengthGap.Value = Math.Max(udLengthGap.Minimum, Math.Min(udLengthGap.Maximum, hdPref.LengthGapPx - 1));
                    LoadButtonOptions(hdPref.LengthButtonOptions);

                    if (hdCtrl != null)
                        hdCtrl.EditValue = new DynValueSettings(hdPref.LengthSpan / 1000d);
                }
            }
            else
            {
                xAxis = datasource as XAxis;
                if (xAxis == null)
                    return;

                if (ShowingPdaTime)
                {
                    // Registers the pause picker's and the range editor's channel trees with the
                    // axis manager; the null-conditional calls skip this when there is no manager
                    // or no tree.
                    xAxis.Manager?.UpdateChannelTreeProviders((ctrlPause.Properties as RepositoryItemChannelTreeEdit)?.ChannelTree);
                    xAxis.Manager?.UpdateChannelTreeProviders(dynCtrl?.Tree);

                    // Points the preference target at the global defaults for the current mode,
                    // for a later SaveDatasource(true).
                    prefAxis = Preferences.TimeAxis;
                }
                else if (ShowingHd)
                {
                    prefAxis = Preferences.HdAxis;
                }

                if (xAxis is TimeAxis timeAxis)
                {

                    if (ShowingPdaTime && dynCtrl != null)
                    {
                        dynCtrl.DynamicValue = timeAxis.RangeConfig.Clone();
                    }
                    else if (ShowingHdTime)
                    {
                        // In the non-HD time mode the pause controls stay hidden, though their
                        // values are still loaded below.
                        ckPause.Visible = plr;
                        ctrlPause.Visible = plr;
                        if (hdCtrl != null)
                            hdCtrl.DynValue = timeAxis.RangeConfig.ToDynValueSettings();
                    }

                    // Fixed versus scrolling is taken from the axis's runtime type, not from a
                    // stored flag.
                    rbTimeFixed.Checked = timeAxis is FixedTimeAxis;
                    rbTimeScrolling.Checked = !rbTimeFixed.Checked;
                    ckDate.Checked = timeAxis.ShowDate;
                    ckTwoDigitYears.Checked = timeAxis.TwoDigitYears;
                    ckTwoDigitYears.Enabled = timeAxis.ShowDate;

                    LoadButtonOptions(timeAxis.ZoomButtonOptions);

                    ckPause.Checked = timeAxis.UsePauseChannel;
                    ctrlPause.EditValue = timeAxis.PauseChannelId;

                    cbTimeUnit.SelectedIndex = (int) timeAxis.DynamicScaleUnit;
                }
                else if (xAxis is HdLengthAxis lengthAxis)
                {
                    ScrollMode = lengthAxis.ScrollMode;
                    spIncrementLength.Value = Math.Max(spIncrementLength.Minimum, Math.Min(spIncrementLength.Maximum, Convert.ToDecimal(lengthAxis.LengthIncrement)));
                    tbLengthUnit.Text = lengthAxis.Unit;
                    LoadButtonOptions(lengthAxis.ZoomButtonOptions);

                    if (hdCtrl != null)
                        hdCtrl.DynValue = lengthAxis.SpanConfig.ToDynValueSettings();

                    // Same minus-one mapping and clamping as the preference gap above.
                    udLengthGap.Value = Math.Max(udLengthGap.Minimum, Math.Min(udLengthGap.Maximum, lengthAxis.GapWidthPx - 1));

                    ckPause.Visible = plr;
                    ctrlPause.Visible = plr;
                    ckPause.Checked = lengthAxis.UsePauseChannel;
                    ctrlPause.EditValue = lengthAxis.PauseChannelId;
                }
            }
        }

        /// <summary>
        /// Builds options from the controls, reversing LoadButtonOptions. A time step of 00:01:30
        /// becomes 90 and a length step of 2.5 becomes 2500. When the relative button is checked
        /// the step is negated, so 90 is stored as -90.
        /// </summary>
        private AxisZoomButtonOptions SaveButtonOptions()
        {
            AxisZoomButtonOptions options = new AxisZoomButtonOptions();
            options.Enabled = ckButtons.Checked;
            options.ZoomFactor = Convert.ToDouble(spZoomFactor.Value);
            options.PanFactor = Convert.ToDouble(spFactorSmall.Value);
            options.PanLargeFactor = Convert.ToDouble(spFactorLarge.Value);
            if (ShowingTime)
            {
                options.PanStep = (long)dtAbsSmall.Value.TimeOfDay.TotalSeconds;
                options.PanLargeStep = (long)dtAbsLarge.Value.TimeOfDay.TotalSeconds;
            }
            else if (ShowingHdLength)
            {
                options.PanStep = decimal.ToInt64(spAbsSmall.Value * 1000);
                options.PanLargeStep = decimal.ToInt64(spAbsLarge.Value * 1000);
            }
            if (rbRelSmall.Checked)
                options.PanStep = -options.PanStep;
            if (rbRelLarge.Checked)
                options.PanLargeStep = -options.PanLargeStep;
            return options;
        }

        /// <summary>
        /// Writes to the preference object first, when either the remembered or the passed flag is
        /// set, and then to the live axis, if one was loaded and has a manager.
        /// </summary>
        public void SaveDatasource(bool bApplyToPreferences)
        {
            var scrolling = rbTimeScrolling.Checked;
            var options = SaveButtonOptions();

            var dynCtrl = ctrlRange as DynamicValueEditor;
            var hdCtrl = ctrlRange as DynValueEdit;

            if (bPreferences | bApplyToPreferences)
            {
                //default seconds is 40 seconds
                if (ShowingTime)
                {
                    // Fallback of 40 seconds when neither range editor matches the mode.
                    var seconds = 40.0;
                    prefAxis.Unit = (TimeAxis.RangeUnit) cbTimeUnit.SelectedIndex;

                    if (ShowingPdaTime && dynCtrl != null)
                    {
                        seconds = dynCtrl.DynamicValue.DefaultValue;
                        // Clamps to between 0.001 seconds and one day; for example, 100000 is
                        // stored as 86400.
                        seconds = Math.Max(1 / 1000.0, Math.Min(60 * 60 * 24, seconds));
                    }
                    else if (ShowingHdTime && hdCtrl != null)
                    {
                        // The HD editor's value is in the selected unit and is converted back to
                        // seconds before it is stored.
                        seconds = TimeAxis.ToSeconds(hdCtrl.DynValue.DefaultValue, prefAxis.Unit);
                    }

                    prefAxis.Seconds = seconds;
                    prefAxis.Scrolling = scrolling;
                    prefAxis.ShowDate = ckDate.Checked;
                    prefAxis.TwoDigitYears = ckTwoDigitYears.Checked;
                    prefAxis.xAxisZoomButtonOptions = options.Clone();
                }
                else if (ShowingHdLength)
                {
                    if (prefAxis is PrefHdAxis hdPref)
                    {
                        hdPref.ScrollMode = ScrollMode;
                        hdPref.LengthIncrement = Convert.ToDouble(spIncrementLength.Value);
                        hdPref.LengthUnit = tbLengthUnit.Text;
                        // Reverses the minus-one display mapping, so a spinner value of 8 stores a
                        // gap of 9 px.
                        hdPref.LengthGapPx = (int)udLengthGap.Value + 1;

                        if (hdCtrl != null)
                            hdPref.LengthSpan = hdCtrl.DynValue.DefaultValue * 1000;

                        hdPref.LengthButtonOptions = options.Clone();
                    }
                }
            }

            if (xAxis is TimeAxis axis && axis.Manager != null)
            {
                // Real-time updates are suspended while the axis is changed and resumed at the end
                // of this branch.
                axis.Manager.SuspendRealTime();

                axis.UsePauseChannel = ckPause.Checked;
                axis.PauseChannelId = ctrlPause.EditValue as string;

                axis.DynamicScaleUnit = (TimeAxis.RangeUnit) cbTimeUnit.SelectedIndex;

                if (ShowingPdaTime && dynCtrl != null)
                {
                    axis.RangeConfig = dynCtrl.DynamicValue;
                }
                else if (ShowingHdTime && hdCtrl != null)
                {
                    axis.RangeConfig = new PrefDynamicValue(hdCtrl.DynValue);
                }

                //Replan layout if any button is added/removed or the format settings are changed
                bool layoutChanged = axis.ZoomButtonOptions.Enabled != options.Enabled 
                    || axis.ShowDate != ckDate.Checked
                    || axis.TwoDigitYears != ckTwoDigitYears.Checked;
                // layoutChanged is computed above, before these assignments overwrite the values
                // it compares. SetScrollingMode returns the axis to use for the given mode, and
                // the settings after it are applied to that returned instance.
                axis = TimeAxis.SetScrollingMode(axis, scrolling);
                axis.ZoomButtonOptions = options.Clone();
                axis.ShowDate = ckDate.Checked;
                axis.TwoDigitYears = ckTwoDigitYears.Checked;
                // A new layout is needed only when zoom buttons appear or disappear or when the
                // date format changes; other edits do not trigger one.
                if (layoutChanged)
                    axis.Manager.DoLayout();

                axis.Manager.ResumeRealTime();
            }
            else if (xAxis is HdLengthAxis hdAxis && hdAxis.Manager != null)
            {
                hdAxis.Manager.SuspendRealTime();

                //Replan layout if gap changed
                bool layoutChanged = hdAxis.GapWidthPx != (int)udLengthGap.Value + 1;
                // The gap comparison above uses the old value and must stay before this
                // assignment.
                hdAxis.GapWidthPx = (int)udLengthGap.Value + 1;

                hdAxis.ScrollMode = ScrollMode;
                
                hdAxis.LengthIncrement = Convert.ToDouble(spIncrementLength.Value);
                hdAxis.Unit = tbLengthUnit.Text;
                hdAxis.UsePauseChannel = ckPause.Checked;
                hdAxis.PauseChannelId = ctrlPause.EditValue as string;

                if (hdCtrl != null)
                    hdAxis.SpanConfig = new PrefDynamicValue(hdCtrl.DynValue);

                //Replan layout if any button is added/removed
                layoutChanged = layoutChanged || hdAxis.ZoomButtonOptions.Enabled != options.Enabled;
                // The button-enabled comparison above is made before the new options replace the
                // old ones.
                hdAxis.ZoomButtonOptions = options.Clone();
                if (layoutChanged)
                    hdAxis.Manager.DoLayout();

                hdAxis.Manager.ResumeRealTime();
            }
        }

        #region IViewPropertiesNode Members

        public string NodeName => DisplayName;

        public System.Drawing.Image NodeImage => Image;

        public System.Windows.Forms.Control PreferencesControl => this;

        #endregion

        /// <summary>
        /// Static so that callers can read the node's name, image and help topic without creating
        /// the control.
        /// </summary>
        internal static string DisplayName => qualelia.View.Properties.Resources.Recorder_XAxis;
        internal static System.Drawing.Image Image => Preferences.ImageList.Images[2];

        internal static string HelpTopic => "iPDA_TrendView_X-Axis";

        /// <summary>
        /// The explicit interface getter returns the static topic, and the setter ignores any
        /// assignment.
        /// </summary>
        string IViewPreferencesNodeWithHelp.HelpTopic
        {
            get => HelpTopic;
            set
            { }
        }
    }
}
