/*
 * A WinForms property page that edits one ItemTextSettings object for a text item. The constructor
 * swaps three designer placeholder text boxes for richer editors (font, alignment and a channel
 * picker) and turns the static text box into a user-string control. LoadProperties copies the
 * settings into the controls and then runs both enable-state handlers; SaveProperties copies them
 * back, and also runs whenever the control loses focus. Edits to name and draw position are
 * written to the settings at once, and the hosting properties form is asked to refresh the node
 * name. A second control, ControlValueAxes, only applies its resources.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using qualelia.Client.View;
using qualelia.View.Orbit.Properties;
using qualelia.View.Utility;
using qualelia.View.Utility.UserStrings.UI;
using qualelia.View.Utility.UserStrings;
using qualelia.Utility;
using qualelia.Utilities.Forms;

namespace qualelia.View.Orbit.Dialogs
{
    /// <summary>
    /// The settings and info passed in are kept for the control's lifetime; every load, save and
    /// live edit works on that same settings instance.
    /// </summary>
    class ControlText : UserControl, IViewPropertyControl, IControlItem
    {
        readonly GenericValueEditor edFont;
        readonly GenericValueEditor edPosition;
        readonly ChannelTreeCombobox cbDynamic;
        readonly IUserStringControl staticTextEditor;
        readonly ItemTextSettings settings;
        readonly ControlDialogInfo info;

        private IContainer components;
        private GroupBox gbTextItem;
        private GroupBox gbAppearance;
        private GroupBox gbGeneral;
        private GroupBox gbData;
        private Label lbFont;
        private Label lbForeColor;
        private Label lbDrawPosition;
        private Label lbName;
        private Label lbY;
        private Label lbX;
        private RadioButton rbDynamic;
        private RadioButton rbStatic;
        private FormattedNumericUpDown numPosition;
        private TextBox tbName;
        private FormattedNumericUpDown numY;
        private FormattedNumericUpDown numX;
        private RadioButton rbPosCustom;
        private RadioButton rbPosCorner;
        private TextBox tbDynamic;
        private TextBox tbStatic;
        private TextBox tbPosition;
        private ButtonColorEdit btForeground;
        private TextBox tbFont;
        private NumberFormatterControl numFormat;
        private CheckBox ckDisplayUnit;

        public ControlText(ControlDialogInfo info, ItemTextSettings settings)
        {
            InitializeComponent();

            this.settings = settings;
            this.info = info;

            // Each placeholder's location, size, anchor and tab index are copied, the editor is
            // added to the placeholder's parent, and only then is the placeholder detached;
            // reversing the last two steps would leave no parent to add to.
            edFont = new GenericValueEditor(typeof(Font));
            edFont.Location = tbFont.Location;
            edFont.Size = tbFont.Size;
            edFont.Anchor = tbFont.Anchor;
            edFont.TabIndex = tbFont.TabIndex;
            tbFont.Parent.Controls.Add(edFont);
            tbFont.Parent = null;

            edPosition = new GenericValueEditor(typeof(ContentAlignment));
            edPosition.Location = tbPosition.Location;
            edPosition.Size = tbPosition.Size;
            edPosition.Anchor = tbPosition.Anchor;
            edPosition.TabIndex = tbPosition.TabIndex;
            tbPosition.Parent.Controls.Add(edPosition);
            tbPosition.Parent = null;

            cbDynamic = new ChannelTreeCombobox(info.Host);
            // The |= keeps whatever filter the tree already has and adds IOChannels to it.
            cbDynamic.Tree.Filter |= ChannelTreeFilter.IOChannels;
            cbDynamic.Location = tbDynamic.Location;
            cbDynamic.Size = tbDynamic.Size;
            cbDynamic.Anchor = tbDynamic.Anchor;
            tbDynamic.Parent.Controls.Add(cbDynamic);
            tbDynamic.Parent = null;

            // The editor's second argument is true only when the dialog is not offline.
            staticTextEditor = tbStatic.ReplaceToUserStringControl(info.Host, !info.Offline);

            AutoSelectionHelper.Register(Controls);
        }

        public void LoadProperties()
        {
            staticTextEditor.UserString = new UserString(settings.StaticValue);
            cbDynamic.ChannelId = settings.DynamicValue;
            rbDynamic.Checked = settings.IsDynamic;
            rbStatic.Checked = !settings.IsDynamic;

            // The control gets a new NumberFormatter built from the stored one, and SaveProperties
            // builds another from the control's, so the control and the settings never share one
            // formatter object.
            numFormat.Formatter = new NumberFormatter(settings.NumberFormatter);
            ckDisplayUnit.Checked = settings.DisplayUnit;

            tbName.Text = settings.Name;
            // Setting these values raises tbName_TextChanged and numPosition_ValueChanged, which
            // write the same values straight back to the settings.
            numPosition.Value = settings.DrawPosition;
            edFont.Value = settings.Font;
            btForeground.SelectedColor = settings.ForeColor;

            edPosition.Value = settings.Corner;
            numX.Value = settings.X;
            numY.Value = settings.Y;
            rbPosCorner.Checked = settings.IsCornered;
            rbPosCustom.Checked = !settings.IsCornered;

            //call event since the CheckChanged on time the event is hooked up is not called for start value
            SignalType_CheckedChanged(null, EventArgs.Empty);
            Position_CheckedChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// Only IsCornered and IsDynamic are stored for the radio pairs, since the other button in
        /// each pair is their inverse.
        /// </summary>
        public void SaveProperties()
        {
            settings.StaticValue = staticTextEditor.UserString;
            settings.DynamicValue = cbDynamic.ChannelId;
            settings.IsDynamic = rbDynamic.Checked;

            settings.NumberFormatter = new NumberFormatter(numFormat.Formatter);
            settings.DisplayUnit = ckDisplayUnit.Checked;

            settings.Name = tbName.Text;
            // The designer limits numPosition to -100000..100000 and numX/numY to a maximum of
            // 5000, so these int casts cannot overflow.
            settings.DrawPosition = (int)numPosition.Value;
            settings.Font = (Font)edFont.Value;
            settings.ForeColor = btForeground.SelectedColor;

            settings.Corner = (ContentAlignment)edPosition.Value;
            settings.X = (int)numX.Value;
            settings.Y = (int)numY.Value;
            settings.IsCornered = rbPosCorner.Checked;
        }

        /// <summary>
        /// Nothing is reverted here, so name and draw position changes already written by their
        /// handlers stay in the settings after a cancel.
        /// </summary>
        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }

        /// <summary>
        /// Both position radios share this handler, so one switch calls it twice; it reads the
        /// current checked state each time, so the result is the same.
        /// </summary>
        void Position_CheckedChanged(object sender, EventArgs e)
        {
            bool cor = rbPosCorner.Checked;
            edPosition.Enabled = cor;
            lbX.Enabled = !cor;
            numX.Enabled = !cor;
            lbY.Enabled = !cor;
            numY.Enabled = !cor;
        }

        /// <summary>
        /// Dynamic mode enables the channel picker, number format and unit checkbox; static mode
        /// enables only the static text box.
        /// </summary>
        private void SignalType_CheckedChanged(object sender, EventArgs e)
        {
            bool dyn = rbDynamic.Checked;
            cbDynamic.Enabled = dyn;
            numFormat.Enabled = dyn;
            ckDisplayUnit.Enabled = dyn;

            tbStatic.Enabled = !dyn;
        }

        /// <summary>
        /// Saving on Leave stores the edits when focus moves elsewhere in the dialog, without
        /// waiting for an explicit save.
        /// </summary>
        private void ControlText_Leave(object sender, EventArgs e)
        {
            SaveProperties();
        }

        private void tbName_TextChanged(object sender, EventArgs e)
        {
            settings.Name = tbName.Text;
            // Ampersands are doubled because a GroupBox caption treats a single & as a mnemonic
            // marker; for example, the name "A&B" becomes "A&&B" and is shown as A&B.
            gbTextItem.Text = Resources.Text + " '" + settings.Name.Replace("&", "&&") + "'";
            var paramform = ParentForm as FDPropertiesForm;
            // The null-conditional call skips the refresh when the parent form is not an
            // FDPropertiesForm.
            paramform?.UpdateItemNameOfSelectedNode();
        }

        private void numPosition_ValueChanged(object sender, EventArgs e)
        {
            settings.DrawPosition = (int)numPosition.Value;
            ((FDPropertiesForm)this.ParentForm)?.UpdateItemNameOfSelectedNode();
        }

        /// <summary>
        /// Returns the live settings instance, not a copy.
        /// </summary>
        public IItemSettings ItemSettings { get { return settings; } }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ControlText));
            this.gbTextItem = new GroupBox();
            this.gbAppearance = new GroupBox();
            this.tbPosition = new TextBox();
            this.tbFont = new TextBox();
            this.numY = new FormattedNumericUpDown();
            this.numX = new FormattedNumericUpDown();
            this.rbPosCustom = new RadioButton();
            this.rbPosCorner = new RadioButton();
            this.lbFont = new Label();
            this.lbY = new Label();
            this.lbX = new Label();
            this.gbData = new GroupBox();
            this.ckDisplayUnit = new CheckBox();
            this.numFormat = new NumberFormatterControl();
            this.tbDynamic = new TextBox();
            this.tbStatic = new TextBox();
            this.rbDynamic = new RadioButton();
            this.rbStatic = new RadioButton();
            this.gbGeneral = new GroupBox();
            this.btForeground = new ButtonColorEdit();
            this.numPosition = new FormattedNumericUpDown();
            this.tbName = new TextBox();
            this.lbName = new Label();
            this.lbDrawPosition = new Label();
            this.lbForeColor = new Label();
            this.gbTextItem.SuspendLayout();
            this.gbAppearance.SuspendLayout();
            ((ISupportInitialize)(this.numY)).BeginInit();
            ((ISupportInitialize)(this.numX)).BeginInit();
            this.gbData.SuspendLayout();
            this.gbGeneral.SuspendLayout();
            ((ISupportInitialize)(this.numPosition)).BeginInit();
            this.SuspendLayout();
            // 
            // gbTextItem
            // 
            resources.ApplyResources(this.gbTextItem, "gbTextItem");
            this.gbTextItem.Controls.Add(this.gbAppearance);
            this.gbTextItem.Controls.Add(this.gbData);
            this.gbTextItem.Controls.Add(this.gbGeneral);
            this.gbTextItem.Name = "gbTextItem";
            this.gbTextItem.TabStop = false;
            // 
            // gbAppearance
            // 
            this.gbAppearance.Controls.Add(this.tbPosition);
            this.gbAppearance.Controls.Add(this.tbFont);
            this.gbAppearance.Controls.Add(this.numY);
            this.gbAppearance.Controls.Add(this.numX);
            this.gbAppearance.Controls.Add(this.rbPosCustom);
            this.gbAppearance.Controls.Add(this.rbPosCorner);
            this.gbAppearance.Controls.Add(this.lbFont);
            this.gbAppearance.Controls.Add(this.lbY);
            this.gbAppearance.Controls.Add(this.lbX);
            resources.ApplyResources(this.gbAppearance, "gbAppearance");
            this.gbAppearance.Name = "gbAppearance";
            this.gbAppearance.TabStop = false;
            // 
            // tbPosition
            // 
            resources.ApplyResources(this.tbPosition, "tbPosition");
            this.tbPosition.Name = "tbPosition";
            // 
            // tbFont
            // 
            resources.ApplyResources(this.tbFont, "tbFont");
            this.tbFont.Name = "tbFont";
            // 
            // numY
            // 
            resources.ApplyResources(this.numY, "numY");
            this.numY.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
            this.numY.Name = "numY";
            this.numY.Notation = NotationType.Fixed;
            // 
            // numX
            // 
            resources.ApplyResources(this.numX, "numX");
            this.numX.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
            this.numX.Name = "numX";
            this.numX.Notation = NotationType.Fixed;
            // 
            // rbPosCustom
            // 
            resources.ApplyResources(this.rbPosCustom, "rbPosCustom");
            this.rbPosCustom.Name = "rbPosCustom";
            this.rbPosCustom.TabStop = true;
            this.rbPosCustom.UseVisualStyleBackColor = true;
            this.rbPosCustom.CheckedChanged += new EventHandler(this.Position_CheckedChanged);
            // 
            // rbPosCorner
            // 
            resources.ApplyResources(this.rbPosCorner, "rbPosCorner");
            this.rbPosCorner.Name = "rbPosCorner";
            this.rbPosCorner.TabStop = true;
            this.rbPosCorner.UseVisualStyleBackColor = true;
            this.rbPosCorner.CheckedChanged += new EventHandler(this.Position_CheckedChanged);
            // 
            // lbFont
            // 
            resources.ApplyResources(this.lbFont, "lbFont");
            this.lbFont.Name = "lbFont";
            // 
            // lbY
            // 
            resources.ApplyResources(this.lbY, "lbY");
            this.lbY.Name = "lbY";
            // 
            // lbX
            // 
            resources.ApplyResources(this.lbX, "lbX");
            this.lbX.Name = "lbX";
            // 
            // gbData
            // 
            this.gbData.Controls.Add(this.ckDisplayUnit);
            this.gbData.Controls.Add(this.numFormat);
            this.gbData.Controls.Add(this.tbDynamic);
            this.gbData.Controls.Add(this.tbStatic);
            this.gbData.Controls.Add(this.rbDynamic);
            this.gbData.Controls.Add(this.rbStatic);
            resources.ApplyResources(this.gbData, "gbData");
            this.gbData.Name = "gbData";
            this.gbData.TabStop = false;
            // 
            // ckDisplayUnit
            // 
            resources.ApplyResources(this.ckDisplayUnit, "ckDisplayUnit");
            this.ckDisplayUnit.Name = "ckDisplayUnit";
            this.ckDisplayUnit.UseVisualStyleBackColor = true;
            // 
            // numFormat
            // 
            resources.ApplyResources(this.numFormat, "numFormat");
            this.numFormat.Formatter = null;
            this.numFormat.Name = "numFormat";
            // 
            // tbDynamic
            // 
            resources.ApplyResources(this.tbDynamic, "tbDynamic");
            this.tbDynamic.Name = "tbDynamic";
            // 
            // tbStatic
            // 
            resources.ApplyResources(this.tbStatic, "tbStatic");
            this.tbStatic.Name = "tbStatic";
            // 
            // rbDynamic
            // 
            resources.ApplyResources(this.rbDynamic, "rbDynamic");
            this.rbDynamic.Name = "rbDynamic";
            this.rbDynamic.TabStop = true;
            this.rbDynamic.UseVisualStyleBackColor = true;
            this.rbDynamic.CheckedChanged += new EventHandler(this.SignalType_CheckedChanged);
            // 
            // rbStatic
            // 
            resources.ApplyResources(this.rbStatic, "rbStatic");
            this.rbStatic.Name = "rbStatic";
            this.rbStatic.TabStop = true;
            this.rbStatic.UseVisualStyleBackColor = true;
            this.rbStatic.CheckedChanged += new EventHandler(this.SignalType_CheckedChanged);
            // 
            // gbGeneral
            // 
            this.gbGeneral.Controls.Add(this.btForeground);
            this.gbGeneral.Controls.Add(this.numPosition);
            this.gbGeneral.Controls.Add(this.tbName);
            this.gbGeneral.Controls.Add(this.lbName);
            this.gbGeneral.Controls.Add(this.lbDrawPosition);
            this.gbGeneral.Controls.Add(this.lbForeColor);
            resources.ApplyResources(this.gbGeneral, "gbGeneral");
            this.gbGeneral.Name = "gbGeneral";
            this.gbGeneral.TabStop = false;
            // 
            // btForeground
            // 
            this.btForeground.AllowTransparant = false;
            this.btForeground.DifferentColors = false;
            resources.ApplyResources(this.btForeground, "btForeground");
            this.btForeground.Name = "btForeground";
            this.btForeground.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btForeground.UseVisualStyleBackColor = true;
            // 
            // numPosition
            // 
            resources.ApplyResources(this.numPosition, "numPosition");
            this.numPosition.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            this.numPosition.Minimum = new decimal(new int[] { 100000, 0, 0, -2147483648 });
            this.numPosition.Name = "numPosition";
            this.numPosition.Notation = NotationType.Fixed;
            this.numPosition.ValueChanged += new EventHandler(this.numPosition_ValueChanged);
            // 
            // tbName
            // 
            resources.ApplyResources(this.tbName, "tbName");
            this.tbName.Name = "tbName";
            this.tbName.TextChanged += new EventHandler(this.tbName_TextChanged);
            // 
            // lbName
            // 
            resources.ApplyResources(this.lbName, "lbName");
            this.lbName.Name = "lbName";
            // 
            // lbDrawPosition
            // 
            resources.ApplyResources(this.lbDrawPosition, "lbDrawPosition");
            this.lbDrawPosition.Name = "lbDrawPosition";
            // 
            // lbForeColor
            // 
            resources.ApplyResources(this.lbForeColor, "lbForeColor");
            this.lbForeColor.Name = "lbForeColor";
            // 
            // ControlText
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.gbTextItem);
            this.Name = "ControlText";
            this.Leave += new EventHandler(this.ControlText_Leave);
            this.gbTextItem.ResumeLayout(false);
            this.gbAppearance.ResumeLayout(false);
            this.gbAppearance.PerformLayout();
            ((ISupportInitialize)(this.numY)).EndInit();
            ((ISupportInitialize)(this.numX)).EndInit();
            this.gbData.ResumeLayout(false);
            this.gbData.PerformLayout();
            this.gbGeneral.ResumeLayout(false);
            this.gbGeneral.PerformLayout();
            ((ISupportInitialize)(this.numPosition)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// Keeps a ManagerSettings reference but creates no child controls, and reads its resources
    /// under typeof(ControlAxisValue).
    /// </summary>
    class ControlValueAxes : UserControl
    {
        readonly ManagerSettings settings;

        private IContainer components;

        public ControlValueAxes(ManagerSettings settings)
        {
            InitializeComponent();
            this.settings = settings;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ControlAxisValue));
            this.SuspendLayout();
            // 
            // ControlAxisValue
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "ControlAxisValue";
            this.ResumeLayout(false);
        }
    }
}
