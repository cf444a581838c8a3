/*
 * Edits a recorder x-axis configuration in time or length mode, either for a live axis or for the
 * global defaults held in Preferences. The constructor builds the layout, swaps placeholder inputs
 * for channel tree and dynamic value editors, and binds the unit labels to the unit text box.
 * LoadDatasource has to run before SaveDatasource, because it sets xAxis and creates the prefAxis
 * clone that SaveDatasource fills from the controls. SaveDatasource then hands copies to
 * Preferences and to the axis. The node properties expose the control, its name, icon and help
 * topic through the interfaces it implements.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using qualelia.Client;
using qualelia.Client.View;
using qualelia.Utility;
using qualelia.View.Utility;
using static qualelia.HD.View.HdSignalTree;
using qualelia.Utilities.Forms;

namespace qualelia.View.GraphMan
{
    public class PlrXAxisPropertiesControl : UserControl, Common.IViewPropertiesNode, IViewPreferencesNodeWithHelp
    {
        /// <summary>
        /// Channel tree editor for the pause signal, which takes the place of cbPauseSignalTemp.
        /// Its filter also admits boolean channels, unlike the length signal editor.
        /// </summary>
        private readonly ChannelTreeEdit edPause;
        private readonly ChannelTreeEdit edLength;
        /// <summary>
        /// Holds the time range as a dynamic value. It is built from tbTimeRangeTemp and is loaded
        /// from and saved to prefAxis.TimeRange.
        /// </summary>
        private readonly DynamicValueEditor edTimeRange;
        private readonly DynamicValueEditor edLengthRange;
        /// <summary>
        /// Set on every LoadDatasource call. When true, SaveDatasource also writes the edited
        /// config to Preferences.
        /// </summary>
        private bool bPreferences;
        /// <summary>
        /// Null while the global defaults are being edited. Otherwise it is the live axis, replaced
        /// by whatever SetConfiguration returns.
        /// </summary>
        private PlrXAxis xAxis;
        /// <summary>
        /// Working copy that every control is loaded from and saved into. It is never the axis's
        /// own Config object.
        /// </summary>
        private PrefPlrXAxis prefAxis;

        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and the null-conditional in
        /// Dispose skips it.
        /// </summary>
        private IContainer components;
        private Label label2;
        private TextBox tbTimeRangeTemp;
        private Label label1;
        private RadioButton rbTimeAxis;
        private RadioButton rbLengthAxis;
        private Panel pnlTimeAxis;
        private CheckBox ckPauseSignal;
        private ComboBox cbPauseSignalTemp;
        private Panel panel1;
        private Label label3;
        private TextBox tbLengthRangeTemp;
        private Label label5;
        private TextBox tbLengthUnit;
        private Label lbLength;
        private ComboBox cbLengthSignalTemp;
        private Label label4;
        private RadioButton rbTimeFixed;
        private RadioButton rbTimeScrolling;
        private Label label6;
        private Label label7;
        private NumericUpDown spLengthDiff;
        private Label lbLength2;
        private RadioButton rbLengthFixedIncrease;
        private RadioButton rbLengthFixedClear;
        private RadioButton rbLengthScrolling;
        private Label label8;
        private RadioButton rbLengthFixedScroll;
        private FormattedNumericUpDown spLengthRes;
        private Label label9;
        private Label lbLength3;
        private NumericUpDown spIncrementLength;
        private Label lbLength4;
        private RadioButton rbLengthFixedIncrement;
        private CheckBox ckTwoDigitYears;
        private CheckBox ckDate;
        private FormattedNumericUpDown spLengthNrSegments;
        private Label label10;

        /// <summary>
        /// Starts empty, and nothing in this class adds to it.
        /// </summary>
        public List<IViewPreferencesNode> Nodes { get; } = new List<IViewPreferencesNode>();

        /// <summary>
        /// This overload always shows the length options.
        /// </summary>
        public PlrXAxisPropertiesControl(qualelia.Client.View.IViewHost host, qualelia.HD.View.HdSignalTree.Properties dummy)
            : this(host, true, dummy)
        { }
        /// <summary>
        /// With bDisplayLength false the length controls are hidden, but LoadDatasource and
        /// SaveDatasource still read and write every length setting.
        /// </summary>
        public PlrXAxisPropertiesControl(qualelia.Client.View.IViewHost host, bool bDisplayLength, qualelia.HD.View.HdSignalTree.Properties dummy)
        {
            InitializeComponent();
            // The as cast gives null when host does not implement IViewHost3, and that null is
            // passed on to both channel tree editors.
            IViewHost3 hostViewSignal = host as qualelia.Client.View.IViewHost3;
            edPause = Utility.ChannelTreeHelper.CreateChannelTreeEdit(ChannelTreeFilter.BoolAnalogAndDigitalChannels, hostViewSignal, dummy);
            // The designer places plain combo and text placeholders, and these are swapped for
            // channel tree editors at runtime, taking over their place in the layout.
            ReplaceUtil.ReplaceControl(cbPauseSignalTemp, edPause);
            edLength = Utility.ChannelTreeHelper.CreateChannelTreeEdit(ChannelTreeFilter.AnalogAndDigitalChannels, hostViewSignal, dummy);
            ReplaceUtil.ReplaceControl(cbLengthSignalTemp, edLength);
            // Both range editors are placed by the helper below rather than ReplaceUtil. The
            // placeholders are already inside panels at this point, which the helper needs for its
            // Parent lookup.
            edTimeRange = CreateDynamicValueEditor(tbTimeRangeTemp, ChannelTreeFilter.AnalogAndDigitalChannels, host);
            edLengthRange = CreateDynamicValueEditor(tbLengthRangeTemp, ChannelTreeFilter.AnalogAndDigitalChannels, host);

            //DataBinding
            lbLength.DataBindings.Add(new Binding("Text", tbLengthUnit, "Text"));
            // All four unit labels mirror tbLengthUnit. So the unit that LoadDatasource writes
            // into the box, or that the user types, appears next to every length value.
            lbLength2.DataBindings.Add(new Binding("Text", tbLengthUnit, "Text"));
            lbLength3.DataBindings.Add(new Binding("Text", tbLengthUnit, "Text"));
            lbLength4.DataBindings.Add(new Binding("Text", tbLengthUnit, "Text"));
            // The increment spinner is active only while the fixed-increment mode is selected.
            spIncrementLength.DataBindings.Add("Enabled", rbLengthFixedIncrement, "Checked");

            // If length display is off, the length mode button and its panel are hidden, leaving
            // only time mode.
            if (!bDisplayLength)
            {
                rbLengthAxis.Visible = false;
                panel1.Visible = false;
            }

            // Subscribed after InitializeComponent, so only later changes of ckDate reach the
            // handler.
            ckDate.CheckedChanged += CkDate_OnCheckedChanged;

            AutoSelectionHelper.Register(Controls);
        }

        /// <summary>
        /// Builds a positive-only editor with a minimum of 1 and the given tree filter.
        /// LoadDatasource may later narrow that filter to analog channels.
        /// </summary>
        private static DynamicValueEditor CreateDynamicValueEditor(Control ctrl, ChannelTreeFilter filter, IViewHost host)
        {
            // Range values must be positive and at least 1.
            DynamicValueEditor ctrlNew = new DynamicValueEditor(host as IViewHost2, null);
            ctrlNew.OnlyPositive = true;
            ctrlNew.Location = ctrl.Location;
            ctrlNew.Size = ctrl.Size;
            ctrlNew.Anchor = ctrl.Anchor;
            ctrlNew.TabIndex = ctrl.TabIndex;
            ctrlNew.Tree.Filter = filter;
            ctrlNew.MinValue = 1.0;

            // The placeholder must already sit in a container, otherwise parent is null here.
            Control parent = ctrl.Parent;
            parent.Controls.Remove(ctrl);
            parent.Controls.Add(ctrlNew);
            // The placeholder control is removed and disposed, so after this call only the
            // returned editor stays in the layout, at the placeholder's position, size, anchor and
            // tab order.
            ctrl.Dispose();

            return ctrlNew;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                components?.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Any datasource that is not a PlrXAxis, including null, switches the control to editing a
        /// clone of the global defaults.
        /// </summary>
        public void LoadDatasource(object datasource, bool bPreferences)
        {
            this.bPreferences = bPreferences;

            PlrXAxis axis = datasource as PlrXAxis;
            if (axis != null)
            {
                this.xAxis = axis;
                // The channel trees of all four editors must be refreshed from the axis manager
                // before their EditValue or DynamicValue is set below, so the selected channel ids
                // can be found in the tree.
                xAxis.Manager?.UpdateChannelTreeProviders((edPause.Properties as RepositoryItemChannelTreeEdit)?.ChannelTree);
                xAxis.Manager?.UpdateChannelTreeProviders((edLength.Properties as RepositoryItemChannelTreeEdit)?.ChannelTree);
                xAxis.Manager?.UpdateChannelTreeProviders(edTimeRange.Tree);
                xAxis.Manager?.UpdateChannelTreeProviders(edLengthRange.Tree);
                // This runs before the clone is taken, so prefAxis copies the config as it stands
                // after the update.
                xAxis.UpdateConfiguration();
                // Edits go to a clone, so the axis config stays untouched until SaveDatasource
                // hands the clone back through SetConfiguration.
                prefAxis = xAxis.Config.Clone();
                // An existing axis keeps its resolution, so the spinner is read-only here.
                spLengthRes.Enabled = false;
            }
            else
            {
                this.xAxis = null;
                // With no axis, the panel edits a clone of the global defaults, and resolution
                // stays editable because no running axis depends on it.
                prefAxis = Preferences.PlrXAxis.Clone();
                spLengthRes.Enabled = true;
            }

            // In preferences mode the range editors offer analog channels only, and no signal can
            // be picked, since no live axis is bound.
            if (bPreferences)
            {
                edTimeRange.Tree.Filter = ChannelTreeFilter.AnalogChannels;
                edLengthRange.Tree.Filter = ChannelTreeFilter.AnalogChannels;
            }

            // Resolution is shown only in preferences mode. An existing axis in preferences mode
            // shows it read-only. With no axis outside preferences mode it is hidden but still
            // enabled, and its loaded value is written back on save.
            spLengthRes.Visible = bPreferences;
            label9.Visible = bPreferences;
            lbLength3.Visible = bPreferences;
            // The signal pickers are disabled in preferences mode, but their ids are still loaded
            // here and saved back unchanged.
            edPause.Enabled = !bPreferences;
            edLength.Enabled = !bPreferences;

            // If Mode is neither Time nor Length, both buttons stay unchecked, and SaveDatasource
            // then stores Time.
            rbTimeAxis.Checked = prefAxis.Mode == PlrXAxisMode.Time;
            rbLengthAxis.Checked = prefAxis.Mode == PlrXAxisMode.Length;
            // Scrolling picks exactly one of the two time buttons, so time mode never loads with
            // neither checked.
            rbTimeScrolling.Checked = prefAxis.Scrolling;
            rbTimeFixed.Checked = !prefAxis.Scrolling;
            ckPauseSignal.Checked = prefAxis.UsePauseChannel;
            edPause.EditValue = prefAxis.PauseChannelId;
            edLength.EditValue = prefAxis.LengthChannelId;
            edTimeRange.DynamicValue = prefAxis.TimeRange;
            edLengthRange.DynamicValue = prefAxis.LengthRange;
            tbLengthUnit.Text = prefAxis.LengthUnit;
            // The axis config may hold values outside the spinner's range, and assigning an
            // out-of-range Value to a NumericUpDown throws, so each spinner value is clamped
            // first. For example a stored reset step of 5000 loads as 1000, and 0 loads as 1.
            spLengthDiff.Value = Math.Max(spLengthDiff.Minimum, Math.Min(spLengthDiff.Maximum, Convert.ToDecimal(prefAxis.DiffLengthReset)));
            spLengthRes.Value = Math.Max(spLengthRes.Minimum, Math.Min(spLengthRes.Maximum, Convert.ToDecimal(prefAxis.LengthResolution)));
            // A stored mode matching none of the five values leaves every length mode button
            // unchecked.
            rbLengthScrolling.Checked = prefAxis.LengthScrollMode == PlrLengthScrollMode.Scroll;
            rbLengthFixedClear.Checked = prefAxis.LengthScrollMode == PlrLengthScrollMode.FixedClear;
            rbLengthFixedIncrease.Checked = prefAxis.LengthScrollMode == PlrLengthScrollMode.FixedIncrease;
            rbLengthFixedScroll.Checked = prefAxis.LengthScrollMode == PlrLengthScrollMode.FixedScroll;
            rbLengthFixedIncrement.Checked = prefAxis.LengthScrollMode == PlrLengthScrollMode.FixedIncrement;
            // For example, a stored buffer count of 300 loads as 250, which is this spinner's
            // maximum.
            spLengthNrSegments.Value = Math.Max(spLengthNrSegments.Minimum, Math.Min(spLengthNrSegments.Maximum, Convert.ToDecimal(prefAxis.LengthNrSegmentsToBuffer)));
            spIncrementLength.Value = Math.Max(spIncrementLength.Minimum, Math.Min(spIncrementLength.Maximum, Convert.ToDecimal(prefAxis.LengthIncrement)));
            ckDate.Checked = prefAxis.ShowDate;
            ckTwoDigitYears.Checked = prefAxis.TwoDigitYears;
            // This must match the CheckedChanged handler, because assigning ckDate.Checked fires
            // the handler only when the value changes.
            ckTwoDigitYears.Enabled = prefAxis.ShowDate;
        }

        /// <summary>
        /// Every field is written into prefAxis before the copy goes to Preferences and the axis,
        /// so both receive the same values.
        /// </summary>
        public void SaveDatasource(bool bApplyToPreferences)
        {
            // Any state other than the length button being checked is saved as time mode.
            if (rbLengthAxis.Checked)
                prefAxis.Mode = PlrXAxisMode.Length;
            else
                prefAxis.Mode = PlrXAxisMode.Time;

            prefAxis.ShowDate = ckDate.Checked;
            prefAxis.TwoDigitYears = ckTwoDigitYears.Checked;
            prefAxis.Scrolling = rbTimeScrolling.Checked;
            prefAxis.UsePauseChannel = ckPauseSignal.Checked;
            // The as casts give null when an editor holds no string value.
            prefAxis.PauseChannelId = edPause.EditValue as string;
            prefAxis.LengthChannelId = edLength.EditValue as string;
            prefAxis.TimeRange = edTimeRange.DynamicValue;
            prefAxis.LengthRange = edLengthRange.DynamicValue;
            // The stored default range is clamped to between 0.001 and 86400, so a time range
            // entered as 100000 is saved as 86400.
            prefAxis.TimeRange.DefaultValue = Math.Max(0.001, Math.Min(86400, prefAxis.TimeRange.DefaultValue));
            // The length default range is clamped to between 0.001 and 100000, the same upper
            // bound as the increment and resolution spinners.
            prefAxis.LengthRange.DefaultValue = Math.Max(0.001, Math.Min(100000, prefAxis.LengthRange.DefaultValue));
            prefAxis.LengthUnit = tbLengthUnit.Text;
            // The decimal spinner values are narrowed to float for storage.
            prefAxis.DiffLengthReset = Convert.ToSingle(spLengthDiff.Value);
            // If no length mode button is checked, the previously loaded mode is kept unchanged.
            if (rbLengthScrolling.Checked)
                prefAxis.LengthScrollMode = PlrLengthScrollMode.Scroll;
            else if (rbLengthFixedClear.Checked)
                prefAxis.LengthScrollMode = PlrLengthScrollMode.FixedClear;
            else if (rbLengthFixedIncrease.Checked)
                prefAxis.LengthScrollMode = PlrLengthScrollMode.FixedIncrease;
            else if (rbLengthFixedScroll.Checked)
                prefAxis.LengthScrollMode = PlrLengthScrollMode.FixedScroll;
            else if (rbLengthFixedIncrement.Checked)
                prefAxis.LengthScrollMode = PlrLengthScrollMode.FixedIncrement;
            // The increment is saved in every length mode, even while its spinner is disabled.
            prefAxis.LengthIncrement = Convert.ToSingle(spIncrementLength.Value);

            prefAxis.LengthResolution = Convert.ToSingle(spLengthRes.Value);
            // Convert.ToInt32 on a decimal rounds half to even, so 2.5 would become 2 and 3.5
            // would become 4.
            prefAxis.LengthNrSegmentsToBuffer = Convert.ToInt32(spLengthNrSegments.Value);

            // The global defaults receive their own clone, so later edits to prefAxis or to the
            // axis do not change them.
            if (bPreferences || bApplyToPreferences)
            {
                Preferences.PlrXAxis = prefAxis.Clone();
            }

            // With no axis loaded, the edits reach only Preferences, and only when one of the two
            // flags above is set.
            if (xAxis != null)
            {
                // SetConfiguration may return a different axis instance, so the field is
                // reassigned to keep later saves on the current axis.
                xAxis = PlrXAxis.SetConfiguration(xAxis, prefAxis);
            }
        }

        /// <summary>
        /// The node label comes from a localized resource string, shared with the static
        /// DisplayName.
        /// </summary>
        public string NodeName { get { return DisplayName; } }

        public System.Drawing.Image NodeImage { get { return Image; } }

        public Control PreferencesControl
        {
            get { return this; }
        }

        internal static string DisplayName => Properties.Resources.Recorder_PlrAxis;

        /// <summary>
        /// The node icon is the image at index 2 of the shared preferences image list.
        /// </summary>
        internal static Image Image => Preferences.ImageList.Images[2];

        /// <summary>
        /// The help topic is exposed only through this explicit interface member and the internal
        /// static property.
        /// </summary>
        string IViewPreferencesNodeWithHelp.HelpTopic
        {
            get { return HelpTopic; }
            // The help topic is fixed, so assignments are ignored.
            set { }
        }

        internal static string HelpTopic => "iPDA_TrendView_X-Axis";

        /// <summary>
        /// Keeps the two-digit-year option usable only while the date is shown. LoadDatasource sets
        /// the same state directly.
        /// </summary>
        private void CkDate_OnCheckedChanged(object sender, EventArgs e)
        {
            this.ckTwoDigitYears.Enabled = this.ckDate.Checked;
        }

        /// <summary>
        /// Creates the placeholders that the constructor later replaces, and sets the spinner
        /// bounds that LoadDatasource clamps against. Text, positions and sizes come from the
        /// resource file through ApplyResources.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PlrXAxisPropertiesControl));
            label2 = new Label();
            tbTimeRangeTemp = new TextBox();
            label1 = new Label();
            rbTimeAxis = new RadioButton();
            rbLengthAxis = new RadioButton();
            pnlTimeAxis = new Panel();
            ckTwoDigitYears = new CheckBox();
            ckDate = new CheckBox();
            rbTimeFixed = new RadioButton();
            rbTimeScrolling = new RadioButton();
            cbPauseSignalTemp = new ComboBox();
            ckPauseSignal = new CheckBox();
            label6 = new Label();
            panel1 = new Panel();
            spLengthNrSegments = new FormattedNumericUpDown();
            label10 = new Label();
            spIncrementLength = new NumericUpDown();
            lbLength4 = new Label();
            rbLengthFixedIncrement = new RadioButton();
            lbLength3 = new Label();
            spLengthRes = new FormattedNumericUpDown();
            label9 = new Label();
            spLengthDiff = new NumericUpDown();
            rbLengthFixedScroll = new RadioButton();
            rbLengthFixedIncrease = new RadioButton();
            rbLengthFixedClear = new RadioButton();
            rbLengthScrolling = new RadioButton();
            label8 = new Label();
            lbLength2 = new Label();
            label7 = new Label();
            label4 = new Label();
            cbLengthSignalTemp = new ComboBox();
            label5 = new Label();
            tbLengthUnit = new TextBox();
            lbLength = new Label();
            label3 = new Label();
            tbLengthRangeTemp = new TextBox();
            pnlTimeAxis.SuspendLayout();
            panel1.SuspendLayout();
            ((ISupportInitialize)spLengthNrSegments).BeginInit();
            ((ISupportInitialize)spIncrementLength).BeginInit();
            ((ISupportInitialize)spLengthRes).BeginInit();
            ((ISupportInitialize)spLengthDiff).BeginInit();
            SuspendLayout();

            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";

            resources.ApplyResources(tbTimeRangeTemp, "tbTimeRangeTemp");
            tbTimeRangeTemp.Name = "tbTimeRangeTemp";

            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";

            resources.ApplyResources(rbTimeAxis, "rbTimeAxis");
            rbTimeAxis.Name = "rbTimeAxis";
            rbTimeAxis.TabStop = true;
            rbTimeAxis.UseVisualStyleBackColor = true;

            resources.ApplyResources(rbLengthAxis, "rbLengthAxis");
            rbLengthAxis.Name = "rbLengthAxis";
            rbLengthAxis.TabStop = true;
            rbLengthAxis.UseVisualStyleBackColor = true;

            pnlTimeAxis.Controls.Add(ckTwoDigitYears);
            pnlTimeAxis.Controls.Add(ckDate);
            pnlTimeAxis.Controls.Add(rbTimeFixed);
            pnlTimeAxis.Controls.Add(rbTimeScrolling);
            pnlTimeAxis.Controls.Add(cbPauseSignalTemp);
            pnlTimeAxis.Controls.Add(ckPauseSignal);
            pnlTimeAxis.Controls.Add(label6);
            pnlTimeAxis.Controls.Add(label1);
            pnlTimeAxis.Controls.Add(tbTimeRangeTemp);
            pnlTimeAxis.Controls.Add(label2);
            resources.ApplyResources(pnlTimeAxis, "pnlTimeAxis");
            pnlTimeAxis.Name = "pnlTimeAxis";

            resources.ApplyResources(ckTwoDigitYears, "ckTwoDigitYears");
            ckTwoDigitYears.Name = "ckTwoDigitYears";

            resources.ApplyResources(ckDate, "ckDate");
            ckDate.Name = "ckDate";

            resources.ApplyResources(rbTimeFixed, "rbTimeFixed");
            rbTimeFixed.Name = "rbTimeFixed";
            rbTimeFixed.TabStop = true;
            rbTimeFixed.UseVisualStyleBackColor = true;

            resources.ApplyResources(rbTimeScrolling, "rbTimeScrolling");
            rbTimeScrolling.Name = "rbTimeScrolling";
            rbTimeScrolling.TabStop = true;
            rbTimeScrolling.UseVisualStyleBackColor = true;

            cbPauseSignalTemp.FormattingEnabled = true;
            resources.ApplyResources(cbPauseSignalTemp, "cbPauseSignalTemp");
            cbPauseSignalTemp.Name = "cbPauseSignalTemp";

            resources.ApplyResources(ckPauseSignal, "ckPauseSignal");
            ckPauseSignal.Name = "ckPauseSignal";
            ckPauseSignal.UseVisualStyleBackColor = true;

            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";

            panel1.Controls.Add(spLengthNrSegments);
            panel1.Controls.Add(label10);
            panel1.Controls.Add(spIncrementLength);
            panel1.Controls.Add(lbLength4);
            panel1.Controls.Add(rbLengthFixedIncrement);
            panel1.Controls.Add(lbLength3);
            panel1.Controls.Add(spLengthRes);
            panel1.Controls.Add(label9);
            panel1.Controls.Add(spLengthDiff);
            panel1.Controls.Add(rbLengthFixedScroll);
            panel1.Controls.Add(rbLengthFixedIncrease);
            panel1.Controls.Add(rbLengthFixedClear);
            panel1.Controls.Add(rbLengthScrolling);
            panel1.Controls.Add(label8);
            panel1.Controls.Add(lbLength2);
            panel1.Controls.Add(label7);
            panel1.Controls.Add(label4);
            panel1.Controls.Add(cbLengthSignalTemp);
            panel1.Controls.Add(label5);
            panel1.Controls.Add(tbLengthUnit);
            panel1.Controls.Add(lbLength);
            panel1.Controls.Add(label3);
            panel1.Controls.Add(tbLengthRangeTemp);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";

            resources.ApplyResources(spLengthNrSegments, "spLengthNrSegments");
            spLengthNrSegments.Maximum = 250M;
            spLengthNrSegments.Minimum = 1M;
            spLengthNrSegments.Name = "spLengthNrSegments";
            spLengthNrSegments.Notation = NotationType.Decimal;
            spLengthNrSegments.Value = 1M;

            resources.ApplyResources(label10, "label10");
            label10.Name = "label10";

            resources.ApplyResources(spIncrementLength, "spIncrementLength");
            spIncrementLength.Maximum = 100000M;
            spIncrementLength.Minimum = 1M;
            spIncrementLength.Name = "spIncrementLength";
            spIncrementLength.Value = 10M;

            resources.ApplyResources(lbLength4, "lbLength4");
            lbLength4.Name = "lbLength4";

            resources.ApplyResources(rbLengthFixedIncrement, "rbLengthFixedIncrement");
            rbLengthFixedIncrement.Name = "rbLengthFixedIncrement";
            rbLengthFixedIncrement.TabStop = true;
            rbLengthFixedIncrement.UseVisualStyleBackColor = true;

            resources.ApplyResources(lbLength3, "lbLength3");
            lbLength3.Name = "lbLength3";

            resources.ApplyResources(spLengthRes, "spLengthRes");
            spLengthRes.Maximum = 100000M;
            spLengthRes.Minimum = 0.001M;
            spLengthRes.Name = "spLengthRes";
            spLengthRes.Notation = NotationType.Decimal;
            spLengthRes.Value = 1M;

            resources.ApplyResources(label9, "label9");
            label9.Name = "label9";

            resources.ApplyResources(spLengthDiff, "spLengthDiff");
            spLengthDiff.Maximum = 1000M;
            spLengthDiff.Minimum = 1M;
            spLengthDiff.Name = "spLengthDiff";
            spLengthDiff.Value = 10M;

            resources.ApplyResources(rbLengthFixedScroll, "rbLengthFixedScroll");
            rbLengthFixedScroll.Name = "rbLengthFixedScroll";
            rbLengthFixedScroll.TabStop = true;
            rbLengthFixedScroll.UseVisualStyleBackColor = true;

            resources.ApplyResources(rbLengthFixedIncrease, "rbLengthFixedIncrease");
            rbLengthFixedIncrease.Name = "rbLengthFixedIncrease";
            rbLengthFixedIncrease.TabStop = true;
            rbLengthFixedIncrease.UseVisualStyleBackColor = true;

            resources.ApplyResources(rbLengthFixedClear, "rbLengthFixedClear");
            rbLengthFixedClear.Name = "rbLengthFixedClear";
            rbLengthFixedClear.TabStop = true;
            rbLengthFixedClear.UseVisualStyleBackColor = true;

            resources.ApplyResources(rbLengthScrolling, "rbLengthScrolling");
            rbLengthScrolling.Name = "rbLengthScrolling";
            rbLengthScrolling.TabStop = true;
            rbLengthScrolling.UseVisualStyleBackColor = true;

            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";

            resources.ApplyResources(lbLength2, "lbLength2");
            lbLength2.Name = "lbLength2";

            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";

            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";

            cbLengthSignalTemp.FormattingEnabled = true;
            resources.ApplyResources(cbLengthSignalTemp, "cbLengthSignalTemp");
            cbLengthSignalTemp.Name = "cbLengthSignalTemp";

            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";

            resources.ApplyResources(tbLengthUnit, "tbLengthUnit");
            tbLengthUnit.Name = "tbLengthUnit";

            resources.ApplyResources(lbLength, "lbLength");
            lbLength.Name = "lbLength";

            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";

            resources.ApplyResources(tbLengthRangeTemp, "tbLengthRangeTemp");
            tbLengthRangeTemp.Name = "tbLengthRangeTemp";

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panel1);
            Controls.Add(pnlTimeAxis);
            Controls.Add(rbLengthAxis);
            Controls.Add(rbTimeAxis);
            Name = "PlrXAxisPropertiesControl";

            pnlTimeAxis.ResumeLayout(false);
            pnlTimeAxis.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((ISupportInitialize)spLengthNrSegments).EndInit();
            ((ISupportInitialize)spIncrementLength).EndInit();
            ((ISupportInitialize)spLengthRes).EndInit();
            ((ISupportInitialize)spLengthDiff).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
