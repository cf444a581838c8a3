using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.Utilities.Forms;
using qualelia.View.Orbit.Properties;
using qualelia.View.Utility;

namespace qualelia.View.Orbit.Dialogs
{
    /// <summary>
    /// Represents a settings user control for XYPairs.
    /// See also <see cref="ItemXYPairSettings"/>.
    /// </summary>
    internal partial class ControlXYPair : UserControl, IViewPropertyControl, IControlItem
    {
        private ManagerSettings managerSettings;
        private ItemXYPairSettings settings;

        private GroupBox gbOverview;
        private GroupBox gbGeneral;
        private Label lbBaseRange;
        private ComboBox cbxAxis;
        private ComboBox cbColor;
        private Label lbBaseAxis;
        private Label lbColor;
        private TextBox tbName;
        private Label lbName;
        private Label lbDrawPosition;
        private Label lbValueAxis;
        private ComboBox cbyAxis;
        private Label lbYSignal;
        private Label lbXSignal;
        private FormattedNumericUpDown numUpDownTrackedValues;
        private Label lbTrackedValues;
        private FormattedNumericUpDown numUpDownDotSize;
        private Label lbDotSize;
        private FormattedNumericUpDown numUpDownTrackWidth;
        private Label lbTrackWidth;
        private ImmediateNumericUpDown numUpDownDrawPosition;
        private ComboBox cbEnableSignal;
        private Label lbEnableSignal;
        private ComboBox cbySignal;
        private ComboBox cbxSignal;
        private GroupBox gbData;
        private GroupBox gbAppearance;
        private Label lbMs;
        private RadioButton radioEveryPeriod;
        private RadioButton radioEverySample;
        private Label label1;
        private FormattedNumericUpDown numUpDownPeriod;
        private ComboBox cbResetSignal;
        private Label lbResetSignal;
        private CheckBox cbTrajectoryMode;

        private ChannelTreeCombobox cbTriggerTree;
        private ChannelTreeCombobox cbResetTree;
        private ChannelTreeCombobox cbXSignalTree;
        private ChannelTreeCombobox cbYSignalTree;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlXYPair"/> class and initializes all the GUI elements.
        /// </summary>
        /// <param name="managerSettings">The settings of the AnalyzerManager.</param>
        /// <param name="settings">The XYPair settings to configure.</param>
        public ControlXYPair(ControlDialogInfo info, ManagerSettings managerSettings, ItemXYPairSettings settings)
        {
            InitializeComponent();
            this.managerSettings = managerSettings;
            this.settings = settings;

            // Each plain combo box from the designer is swapped for a channel tree combo box at
            // the same place, so it must run after InitializeComponent has parented the originals.
            // The trigger box uses the "always" entry as its empty choice, and the other three use
            // "unassigned".
            cbTriggerTree = ReplaceWithChannelTreeCombobox(this.cbEnableSignal, ChannelTreeFilter.All, Resources.Always, Icons.Gui.All.Images.CheckmarkGreen(16), info.Host);
            cbResetTree = ReplaceWithChannelTreeCombobox(this.cbResetSignal, ChannelTreeFilter.All, Resources.Unassigned, Icons.Gui.Standard.Images.Warning(16), info.Host);
            cbXSignalTree = ReplaceWithChannelTreeCombobox(this.cbxSignal, ChannelTreeFilter.Numeric, Resources.Unassigned, Icons.Gui.Standard.Images.Warning(16), info.Host);
            cbYSignalTree = ReplaceWithChannelTreeCombobox(this.cbySignal, ChannelTreeFilter.Numeric, Resources.Unassigned, Icons.Gui.Standard.Images.Warning(16), info.Host);

            // Binding the axis lists here fills the combo boxes before LoadProperties runs;
            // LoadProperties binds them again so that axes added or removed since then are shown.
            cbxAxis.DataSource = managerSettings.abSettings.AxisSettingsList;
            cbyAxis.DataSource = managerSettings.acSettings.AxisSettingsList;
            cbxAxis.DropDownStyle = ComboBoxStyle.DropDownList;
            cbyAxis.DropDownStyle = ComboBoxStyle.DropDownList;
            cbColor.DrawItem += new DrawItemEventHandler(cbColor_DrawItem);
            cbColor.SelectedIndexChanged += new EventHandler(cbColor_SelectedIndexChanged);
            // One empty item per pool colour, because cbColor_DrawItem paints item i with
            // colorPool[i]. Item count and pool length must stay equal, or drawing reads past the
            // pool.
            for (int i = 0; i < managerSettings.resourceSettings.colorPool.Length; i++)
            {
                cbColor.Items.Add("");
            }
            // These limits replace the designer values, for example tracked values drop from a
            // maximum of 100000 to 10000, and draw position from ±100000 to ±4000.
            numUpDownTrackedValues.Minimum = 1;
            numUpDownTrackedValues.Maximum = 10000;
            numUpDownTrackedValues.Increment = 1;
            numUpDownDrawPosition.Maximum = 4000;
            numUpDownDrawPosition.Minimum = -4000;
            numUpDownDrawPosition.Increment = 1;
            numUpDownDotSize.Minimum = 0;
            numUpDownDotSize.Increment = 1;
            numUpDownTrackWidth.Minimum = 0;
            numUpDownTrackWidth.Increment = 1;

            AutoSelectionHelper.Register(this.Controls);
        }

        /// <summary>
        /// Copies location, size, tab order and anchor from ctrl, puts the new control in ctrl's
        /// parent, then disposes ctrl. The special node's key is the empty string, so an empty
        /// channel id selects that node. ctrl must already have a parent.
        /// </summary>
        private static ChannelTreeCombobox ReplaceWithChannelTreeCombobox(Control ctrl, ChannelTreeFilter filter, string specialNodeString, Image image, Client.View.IViewHost host)
        {
            var result = new ChannelTreeCombobox( host as IViewHost2);
            result.AddSpecialNode(string.Empty, specialNodeString, image);
            result.Location = ctrl.Location;
            result.Size = ctrl.Size;
            result.TabIndex = ctrl.TabIndex;
            result.Anchor = ctrl.Anchor;
            result.Tree.Filter = filter;
            var parent = ctrl.Parent;
            parent.Controls.Remove(ctrl);
            parent.Controls.Add(result);
            ctrl.Dispose();

            return result;
        }

        /// <summary>
        /// Loads the goal values from the XY pair settings.
        /// </summary>
        public void LoadProperties()
        {
            numUpDownDrawPosition.SetValue(settings.DrawPosition);
            numUpDownTrackedValues.SetValue(settings.TrackedPairs);
            numUpDownDotSize.SetValue(settings.DotSize);
            numUpDownTrackWidth.SetValue(settings.TrackWidth);
            cbColor.SelectedIndex = settings.ColorIndex;

            // Setting DataSource to null first forces the combo box to rebind when the list object
            // itself has not changed.
            cbxAxis.DataSource = null;
            cbxAxis.DataSource = managerSettings.abSettings.AxisSettingsList;
            cbyAxis.DataSource = null;
            cbyAxis.DataSource = managerSettings.acSettings.AxisSettingsList;
            // An axis index past the end of the list is pulled down to the last axis and written
            // back into the settings. With an empty list this gives -1, which clears the
            // selection.
            if (settings.XAxis > cbxAxis.Items.Count - 1) settings.XAxis = cbxAxis.Items.Count - 1;
            cbxAxis.SelectedIndex = settings.XAxis;
            if (settings.YAxis > cbyAxis.Items.Count - 1) settings.YAxis = cbyAxis.Items.Count - 1;
            cbyAxis.SelectedIndex = settings.YAxis;
            cbTriggerTree.ChannelId = settings.EnableID;
            cbResetTree.ChannelId = settings.ResetId;
            cbXSignalTree.ChannelId = settings.XSignalID;
            cbYSignalTree.ChannelId = settings.YSignalID;

            tbName.Text = settings.Name;
            // Any method other than EverySample selects the period option.
            if (settings.SamplingMethod == XYSamplingMethod.EverySample)
                radioEverySample.Checked = true;
            else
                radioEveryPeriod.Checked = true;
            numUpDownPeriod.SetValue(settings.SamplingPeriod);
            cbTrajectoryMode.Checked = settings.TrajectoryMode;
        }

        /// <summary>
        /// Saves the users selection from the GUI to the XY pair settings.
        /// </summary>
        public void SaveProperties()
        {
            settings.XAxis = cbxAxis.SelectedIndex;
            settings.YAxis = cbyAxis.SelectedIndex;
            settings.ColorIndex = cbColor.SelectedIndex;
            settings.EnableID = cbTriggerTree.ChannelId;
            settings.ResetId = cbResetTree.ChannelId;
            settings.XSignalID = cbXSignalTree.ChannelId;
            settings.YSignalID = cbYSignalTree.ChannelId;
            // Ceiling rounds fractional values up, for example 2.1 becomes 3 and -2.9 becomes -2.
            settings.DrawPosition = (int)Math.Ceiling(numUpDownDrawPosition.Value);
            settings.TrackedPairs = (int)Math.Ceiling(numUpDownTrackedValues.Value);
            settings.DotSize = (int)Math.Ceiling(numUpDownDotSize.Value);
            settings.TrackWidth = (int)Math.Ceiling(numUpDownTrackWidth.Value);
            if (radioEveryPeriod.Checked)
                settings.SamplingMethod = XYSamplingMethod.EveryPeriod;
            else
                settings.SamplingMethod = XYSamplingMethod.EverySample;
            // decimal.ToInt32 truncates toward zero instead of rounding up, unlike the fields
            // above.
            settings.SamplingPeriod = decimal.ToInt32(numUpDownPeriod.Value);
            settings.TrajectoryMode = cbTrajectoryMode.Checked;
        }

        /// <summary>
        /// Cancels the changes made.
        /// </summary>
        public void CancelProperties()
        { 
            // Nothing has to be cancelled.
        }

        /// <summary>
        /// Closes the analyzer properties.
        /// </summary>
        public void CloseProperties()
        { 
            // Nothing has to be closed.
        }

        /// <summary>
        /// Draws the single items of the color combo box.
        /// </summary>
        /// <param name="sender">The combo box.</param>
        /// <param name="e">The settings for the item drawing.</param>
        private void cbColor_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index -1 is drawn when no item is selected and has no pool colour.
            if (e.Index < 0) return;
            using (Brush brush = new SolidBrush(managerSettings.resourceSettings.colorPool[e.Index]))
            {
                // Shrinking by 2 pixels on each side leaves a border around the swatch, so a
                // 100×18 cell gives a 96×14 fill.
                e.Graphics.FillRectangle(brush, Rectangle.Inflate(e.Bounds,-2,-2));
            }
        }

        /// <summary>
        /// Callback when the selection of the color combo box has changed,
        /// saves the users selection.
        /// </summary>
        /// <param name="sender">The combo box.</param>
        /// <param name="e">The event arguments.</param>
        private void cbColor_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The colour is written to the settings as soon as the selection changes, and
            // SaveProperties writes it again.
            settings.ColorIndex = cbColor.SelectedIndex;
        }

        /// <summary>
        /// Updates the XY pair name depending on the edit box and call
        /// a callback to redraw the list box.
        /// </summary>
        /// <param name="sender">The tb name.</param>
        /// <param name="e">The event arguments.</param>
        private void tbName_TextChanged(object sender, EventArgs e)
        {
            settings.Name = tbName.Text;
            // A single '&' in a GroupBox caption would be taken as a mnemonic marker, so it is
            // doubled to show literally, for example "A&B" becomes "A&&B".
            gbOverview.Text = Resources.XYPairString + " '" + settings.Name.Replace("&", "&&") + "'";
            var form = this.ParentForm as FDPropertiesForm;
            // The parent form can list items by name, so it is told to refresh the selected node.
            // This is skipped when the control is not hosted in that form.
            if (form != null) form.UpdateItemNameOfSelectedNode();
        }

        /// <summary>
        /// Callback when the selection of the x base axis has changed
        /// to update the range label.
        /// </summary>
        /// <param name="sender">The combo box of the x base axis.</param>
        /// <param name="e">The event arguments.</param>
        private void cbxAxis_SelectedIndexChanged(object sender, EventArgs e)
        {
            int i = cbxAxis.SelectedIndex;
            // When the data source is rebound, SelectedIndex can be -1, and indexing the list with
            // it would throw.
            if (i < 0) return;
            AxisBaseSettings setting = managerSettings.abSettings.AxisSettingsList[i];
            lbBaseRange.Text = String.Format(Resources.Range, setting.ManualMin, setting.ManualMax);
        }

        /// <summary>
        /// Updates the draw position of the XY pair and updates
        /// the item name of the selected node.
        /// </summary>
        /// <param name="sender">The GUI element.</param>
        /// <param name="e">The event arguments.</param>
        private void numDrawPosition_ValueChanged(object sender, EventArgs e)
        {
            // This cast truncates toward zero, while SaveProperties rounds up with Math.Ceiling,
            // so a fractional value can be stored two different ways.
            settings.DrawPosition = (int)numUpDownDrawPosition.Value;
            var form = this.ParentForm as FDPropertiesForm;
            if (form != null) form.UpdateItemNameOfSelectedNode();
        }

        /// <summary>
        /// Gets the xy-pair settings.
        /// <see cref="IViewPropertyControl.ItemSettings"/>.
        /// </summary>
        /// <value>The xy-pair settings.</value>
        public IItemSettings ItemSettings => settings;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }

}
