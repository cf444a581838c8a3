/*
 * Edits one cursor item's settings in a panel made of a top cap, a bottom cap, a connection line
 * and general options. LoadProperties copies values from the settings object into the controls,
 * and SaveProperties writes them back. The constructor must run first: it swaps the two position
 * text boxes for DynValueEditor controls and fills the style combo boxes whose indexes Load and
 * Save rely on. The name and draw-position handlers write into the settings at once, before any
 * save, and ask the hosting FDPropertiesForm to refresh its tree node.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Utility;
using qualelia.View.Utility;
using qualelia.Utilities.Forms;
using qualelia.View.Orbit.Properties;
using qualelia.Client.View;

namespace qualelia.View.Orbit.Dialogs
{
    internal partial class ControlCursor : UserControl, IViewPropertyControl, IControlItem
    {
        /// <summary>
        /// These editors take the place of tbPositionTop and tbPositionBot, which the constructor
        /// disposes, so position values must be read and written here and not through those fields.
        /// </summary>
        private readonly DynValueEditor positionTop;
        private readonly DynValueEditor positionBot;
        #region Fields

        /// <summary>
        /// managerSettings provides the axis list bound to cbxAxis; settings is the object this
        /// panel edits and returns through ItemSettings.
        /// </summary>
        private readonly ManagerSettings managerSettings;
        private readonly ItemCursorSettings settings;

        #endregion // Fields

        public ControlCursor(ManagerSettings managerSettings, ItemCursorSettings settings, IViewHost host)
        {
            // Must run before ReplaceWithDynamicValueEditor, which reads the designer text boxes'
            // location, size and parent.
            InitializeComponent();
            this.managerSettings = managerSettings;
            this.settings = settings;

            // If host does not implement IViewHost2, the cast yields null and the editor is built
            // with null.
            positionTop = ReplaceWithDynamicValueEditor(tbPositionTop, host as IViewHost2);
            positionBot = ReplaceWithDynamicValueEditor(tbPositionBot, host as IViewHost2);

            // initialize the xAxis-Combobox
            cbxAxis.DataSource = managerSettings.abSettings.AxisSettingsList;
            cbxAxis.DropDownStyle = ComboBoxStyle.DropDownList;

            // Keeps the owner-drawn style previews painted in the chosen cursor color.
            btnColor.ColorChanged += btnColor_SelectedIndexChanged;

            // standard all cappings not enabled;
            checkEnableTop.Checked = false;
            checkEnableBot.Checked = false;
            checkConnectionLine.Checked = false;
            // Setting Checked to false raises no CheckedChanged when it is already false, so the
            // panels are disabled directly rather than through the handlers.
            panelTopCap.Enabled = false;
            panelBotCap.Enabled = false;
            panelConnection.Enabled = false;

            //add imagelist
            Image img = Icons.Gui.Standard.Images.Picture(16);
            // The Bitmap combo items below refer to image index 0 of this list.
            imageList.Images.AddStrip(img);

            cbStyleBot.ImageList = imageList;
            // Item order matters: Load and Save cast SelectedIndex to and from CursorStyle, and
            // index 2 (Bitmap) is the case the SelectedIndexChanged handlers test. The bottom cap
            // uses TriangleUp, the top cap TriangleDown.
            cbStyleBot.Items.Add(new CursorComboItem(CursorDrawingType.Rectangle));
            cbStyleBot.Items.Add(new CursorComboItem(CursorDrawingType.TriangleUp));
            cbStyleBot.Items.Add(new CursorComboItem(0, CursorDrawingType.Bitmap));

            cbStyleTop.ImageList = imageList;
            cbStyleTop.Items.Add(new CursorComboItem(CursorDrawingType.Rectangle));
            cbStyleTop.Items.Add(new CursorComboItem(CursorDrawingType.TriangleDown));
            cbStyleTop.Items.Add(new CursorComboItem(0, CursorDrawingType.Bitmap));

            //add the list of all dashstyles available
            cbConnectionStyle.Items.Add(new CursorComboItem(DashStyleExtended.Solid));
            // Each item's position must equal its DashStyleExtended value minus one, because Load
            // subtracts one and Save adds one.
            cbConnectionStyle.Items.Add(new CursorComboItem(DashStyleExtended.Dash));
            cbConnectionStyle.Items.Add(new CursorComboItem(DashStyleExtended.DashDot));
            cbConnectionStyle.Items.Add(new CursorComboItem(DashStyleExtended.DashDotDot));
            cbConnectionStyle.Items.Add(new CursorComboItem(DashStyleExtended.Dot));

            // Setting the index raises SelectedIndexChanged, so index 0 enables the size controls
            // and disables the image controls from the start.
            cbStyleTop.SelectedIndex = 0;
            cbStyleBot.SelectedIndex = 0;

            positionBot.Visible = true;
            positionTop.Visible = true;
            lbPositionBot.Visible = true;
            lbPositionTop.Visible = true;

            lbOffsetBot.Visible = true;
            lbOffsetTop.Visible = true;
            numUpDownOffsetBot.Visible = true;
            numUpDownOffsetTop.Visible = true;

            AutoSelectionHelper.Register(Controls);
        }

        /// <summary>
        /// Copies layout and tab order from ctrl onto a new DynValueEditor, puts it in ctrl's
        /// parent, and disposes ctrl. ctrl must already have a parent.
        /// </summary>
        private static DynValueEditor ReplaceWithDynamicValueEditor(Control ctrl, IViewHost host)
        {
            var newCtrl = new DynValueEditor(host as IViewHost2);

            newCtrl.Location = ctrl.Location;
            newCtrl.Size = ctrl.Size;
            newCtrl.TabIndex = ctrl.TabIndex;
            newCtrl.Anchor = ctrl.Anchor;
            newCtrl.Visible = true;

            var parent = ctrl.Parent;
            // The new control is appended to the parent's collection; the copied TabIndex keeps
            // its place in the tab order.
            parent.Controls.Remove(ctrl);
            parent.Controls.Add(newCtrl);
            ctrl.Dispose();
            return newCtrl;
        }

        #region IViewPropertyControl Members

        /// <summary>
        ///     This method is called when the item's basic properties are being set or changed.
        /// </summary>
        public void LoadProperties()
        {
            // Assigning the text raises tbName_TextChanged, which writes the name back and updates
            // the group title and tree node.
            tbName.Text = settings.Name;
            numDrawPosition.SetValue(settings.DrawPosition);

            //topcap
            checkEnableTop.Checked = settings.EnableTopCursor;
            // Assigning Checked raises CheckedChanged when the value changes, and the index
            // assignment raises SelectedIndexChanged, so the panel and image/size controls follow
            // the loaded values.
            cbStyleTop.SelectedIndex = (int)settings.TopCursorStyle;
            numUpDownOffsetTop.SetValue(settings.ScaledTopCursorOffset.ActualValue);
            positionTop.DynamicValue = settings.TopCursorPosition;
            numUpDownSizeTop.SetValue(settings.ScaledTopCursorSize.ActualValue);
            tbImageTop.Text = settings.TopCursorBitmapPath;

            //bottomcap
            checkEnableBot.Checked = settings.EnableBotCursor;
            cbStyleBot.SelectedIndex = (int)settings.BotCursorStyle;
            numUpDownOffsetBot.SetValue(settings.ScaledBotCursorOffset.ActualValue);
            positionBot.DynamicValue = settings.BotCursorPosition;
            numUpDownSizeBot.SetValue(settings.ScaledBotCursorSize.ActualValue);
            tbImageBot.Text = settings.BotCursorBitmapPath;

            //connectionline
            checkConnectionLine.Checked = settings.ConnectCursor;
            numUpDownPenWidth.SetValue(settings.PenWidth);
            // Example: a stored style of 3 selects index 2, the third item (DashDot).
            cbConnectionStyle.SelectedIndex = ((int)settings.ConnectionlineStyle) - 1;

            btnColor.SelectedColor = settings.Color;
            // Recolors the previews to the color just loaded, because assigning SelectedColor here
            // is not relied on to raise ColorChanged.
            ConfigureForeColorOfComboboxes();

            // Clearing the source first makes the combo rebuild its items from the axis list as it
            // is now.
            cbxAxis.DataSource = null;
            cbxAxis.DataSource = managerSettings.abSettings.AxisSettingsList;
            // Clamps to the last axis: with 3 axes a stored 5 becomes 2. With an empty list it
            // becomes -1, which clears the selection.
            if (settings.XAxis > cbxAxis.Items.Count - 1)
                settings.XAxis = cbxAxis.Items.Count - 1;
            cbxAxis.SelectedIndex = settings.XAxis;
            cbxAxis.Enabled = true;
        }

        /// <summary>
        ///     This method is called when the item's properties are confirmed.
        ///     The override method should put all settings on the dialog in the item's properties structure.
        /// </summary>
        public void SaveProperties()
        {
            // decimal.ToInt32 drops the fraction toward zero; the designer limits the value to
            // ±100000.
            settings.DrawPosition = decimal.ToInt32(numDrawPosition.Value);

            //topcap
            settings.EnableTopCursor = checkEnableTop.Checked;
            settings.TopCursorStyle = (CursorStyle)cbStyleTop.SelectedIndex;
            // Math.Ceiling rounds a fractional entry up, so 2.1 is stored as 3.
            settings.ScaledTopCursorOffset.ActualValue = (int) Math.Ceiling(numUpDownOffsetTop.Value);
            // Stores a clone, so the editor and the settings do not hold the same DynamicValue
            // instance.
            settings.TopCursorPosition = positionTop.DynamicValue.Clone();
            settings.ScaledTopCursorSize.ActualValue = (int) Math.Ceiling(numUpDownSizeTop.Value);
            settings.TopCursorBitmapPath = tbImageTop.Text;

            //botcap
            settings.EnableBotCursor = checkEnableBot.Checked;
            settings.BotCursorStyle = (CursorStyle)cbStyleBot.SelectedIndex;
            settings.ScaledBotCursorOffset.ActualValue = (int) Math.Ceiling(numUpDownOffsetBot.Value);
            settings.BotCursorPosition = positionBot.DynamicValue.Clone();
            settings.ScaledBotCursorSize.ActualValue = (int) Math.Ceiling(numUpDownSizeBot.Value);
            settings.BotCursorBitmapPath = tbImageBot.Text;

            //connetionline: add + 1 to the saved connectionline style because the enums starts at one and not at 0
            settings.ConnectCursor = checkConnectionLine.Checked;
            settings.PenWidth = (int) Math.Ceiling(numUpDownPenWidth.Value);
            // Example: index 2 is saved as 3, the reverse of the offset in LoadProperties.
            settings.ConnectionlineStyle = (DashStyleExtended)cbConnectionStyle.SelectedIndex + 1;

            settings.Color = btnColor.SelectedColor;
            // Saves -1 when no axis is selected.
            settings.XAxis = cbxAxis.SelectedIndex;
        }

        /// <summary>
        ///     The override method should revert to this configuration
        /// </summary>
        public void CancelProperties()
        {
        }

        /// <summary>
        ///     This method is called when the property dialog is closed.
        /// </summary>
        public void CloseProperties()
        {
        }

        #endregion

        /// <summary>
        /// Runs on btnColor's ColorChanged, wired in the constructor.
        /// </summary>
        private void btnColor_SelectedIndexChanged(object sender, EventArgs e)
        {
            ConfigureForeColorOfComboboxes();
        }


        /// <summary>
        /// The three combo boxes are owner-drawn; Invalidate makes them repaint with the new
        /// CursorColor right away instead of at their next repaint.
        /// </summary>
        private void ConfigureForeColorOfComboboxes()
        {
            cbStyleTop.CursorColor = btnColor.SelectedColor;
            cbConnectionStyle.CursorColor = btnColor.SelectedColor;
            cbStyleBot.CursorColor = btnColor.SelectedColor;

            cbStyleBot.Invalidate();
            cbStyleTop.Invalidate();
            cbConnectionStyle.Invalidate();
        }


        private void checkEnableTop_CheckedChanged(object sender, EventArgs e)
        {
            panelTopCap.Enabled = checkEnableTop.Checked;
        }

        private void checkEnableBot_CheckedChanged(object sender, EventArgs e)
        {
            panelBotCap.Enabled = checkEnableBot.Checked;
        }

        private void cbStyleTop_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 2 is the Bitmap item; a bitmap cap takes an image path instead of a size, so
            // the image controls are enabled and the size controls disabled.
            if (cbStyleTop.SelectedIndex == 2)
            {
                tbImageTop.Enabled = true;
                btnImageTop.Enabled = true;
                lbBitmapTop.Enabled = true;

                numUpDownSizeTop.Enabled = false;
                lbSizeTop.Enabled = false;
            }
            else
            {
                tbImageTop.Enabled = false;
                btnImageTop.Enabled = false;
                lbBitmapTop.Enabled = false;

                numUpDownSizeTop.Enabled = true;
                lbSizeTop.Enabled = true;
            }
        }

        private void cbStyleBot_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same rule as the top cap: index 2 (Bitmap) enables the image controls and disables
            // the size controls.
            if (cbStyleBot.SelectedIndex == 2)
            {
                lbBitmapBot.Enabled = true;
                tbImageBot.Enabled = true;
                btnImageBot.Enabled = true;

                lbSizeBot.Enabled = false;
                numUpDownSizeBot.Enabled = false;
            }
            else
            {
                lbBitmapBot.Enabled = false;
                tbImageBot.Enabled = false;
                btnImageBot.Enabled = false;

                lbSizeBot.Enabled = true;
                numUpDownSizeBot.Enabled = true;
            }
        }


        private void btnImageTop_Click(object sender, EventArgs e)
        {
            // The dialog starts at the current path, changes the text box only on OK, and is
            // disposed after closing.
            OpenFileDialog fd = new OpenFileDialog();
            AddImageFilter(fd);
            fd.Multiselect = false;
            fd.FileName = tbImageTop.Text;
            if (fd.ShowDialog(this) == DialogResult.OK)
            {
                tbImageTop.Text = fd.FileName;
            }
            fd.Dispose();
        }

        private void btnImageBot_Click(object sender, EventArgs e)
        {
            // Same flow as btnImageTop_Click, for the bottom cap's image path.
            OpenFileDialog fd = new OpenFileDialog();
            AddImageFilter(fd);
            fd.Multiselect = false;
            fd.FileName = tbImageBot.Text;
            if (fd.ShowDialog(this) == DialogResult.OK)
            {
                tbImageBot.Text = fd.FileName;
            }
            fd.Dispose();
        }

        /// <summary>
        /// Each pair is "description|pattern"; the dialog opens on the first one (EMF) unless
        /// FilterIndex is changed.
        /// </summary>
        private static void AddImageFilter(OpenFileDialog fd)
        {
            fd.Filter =
                "Emf Format (*.emf)|*.emf|" +
                "PNG Format (*.png)|*.png|" +
                "Gif Format (*.gif)|*.gif|" +
                "Jpeg Format (*.jpg)|*.jpg|" +
                "Tiff Format (*.tif)|*.tif|" +
                "Bmp Format (*.bmp)|*.bmp";
        }

        private void checkConnectionLine_CheckedChanged(object sender, EventArgs e)
        {
            panelConnection.Enabled = checkConnectionLine.Checked;
        }

        private void tbName_TextChanged(object sender, EventArgs e)
        {
            // Writes the name at once, without waiting for SaveProperties. Ampersands are doubled
            // so the group title shows them literally instead of as mnemonics: "A&B" is shown as
            // "A&&B".
            settings.Name = tbName.Text;
            gbOverview.Text = Resources.Marker + " '" + settings.Name.Replace("&", "&&") + "'";

            // ParentForm is null or of another type when the panel is not hosted in an
            // FDPropertiesForm; the tree refresh is then skipped.
            var parent = ParentForm as FDPropertiesForm;
            if (parent != null)
                parent.UpdateItemNameOfSelectedNode();
        }

        private void cbxAxis_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = cbxAxis.SelectedIndex;
            // SelectedIndex is -1 while the data source is cleared in LoadProperties or the list
            // is empty; without the guard the list lookup would throw.
            if (index < 0)
                return;

            var axisSetting = managerSettings.abSettings.AxisSettingsList[index];

            // Shows the selected axis's manual minimum and maximum through the Resources.Range
            // format string.
            lbRange.Text = string.Format(Resources.Range, axisSetting.ManualMin, axisSetting.ManualMax);
        }

        private void numDrawPosition_ValueChanged(object sender, EventArgs e)
        {
            // The cast truncates toward zero and is written immediately, before SaveProperties,
            // and the parent's tree node is then refreshed.
            settings.DrawPosition = (int) numDrawPosition.Value;
            var parent = ParentForm as FDPropertiesForm;
            if (parent != null)
                parent.UpdateItemNameOfSelectedNode();
        }

        /// <summary>
        /// Returns the same settings object that the handlers and SaveProperties modify.
        /// </summary>
        public IItemSettings ItemSettings { get { return settings; } }
    }
}
