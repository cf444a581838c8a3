using System;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.Orbit.Dialogs {
    internal class ControlAxisValue : UserControl, Utility.IViewPropertyControl2, Utility.IViewPropertyControl, Client.View.IApplyToPreferencesControl {
        /// <summary>
        /// Gets the value axis index
        /// </summary>
        public int ValueAxisIndex { get { return index; } }

        /// <summary>
        /// Gets the name of the axis
        /// </summary>
        public string AxisName {
            get { return settings.acSettings.AxisSettingsList[index].name; }
        }

        /// <summary>
        /// Gets a value indicating whether this is the main axis
        /// </summary>
        public bool MainAxis {
            get { return settings.acSettings.AxisSettingsList[index].MainAxis; }
        }

        /// <summary>
        /// Gets the axis value settings
        /// </summary>
        public AxisValueSettings AxisValueSettings {
            get {
                return settings.acSettings.AxisSettingsList[index];
            }
        }

        private readonly int index = -1;

        public ControlAxisValue(ControlDialogInfo info, ManagerSettings settings, int index) {
            InitializeComponent();
            this.info = info;
            if ((index < 0) || (index >= settings.acSettings.AxisSettingsList.Count))
                throw new System.Exception("Index is not correct");
            this.settings = settings;
            this.resSettings = settings.resourceSettings;
            this.index = index;
            this.dynZeroLabelEditor = ReplaceWithDynamicValueEditor(this.tbLabelZero, info.Host);
            this.dynMinEditor = ReplaceWithDynamicValueEditor(this.udManualMin, info.Host);
            this.dynMaxEditor = ReplaceWithDynamicValueEditor(this.udManualMax, info.Host);
            this.customLabelEditor = Utility.ReplaceUtil.ReplaceToUserStringControl(this.tbLabelCustom, info.Host, !info.Offline);
            
            if (info.Preferences) {
                this.tbNewAxisName.Enabled = false;
                this.dynZeroLabelEditor.Enabled = false;
                this.cbLabelZero.Enabled = false;
                this.dynZeroLabelEditor.Tree.Filter = Client.View.ChannelTreeFilter.Visible;
                this.dynMinEditor.Tree.Filter = Client.View.ChannelTreeFilter.Visible;
                this.dynMaxEditor.Tree.Filter = Client.View.ChannelTreeFilter.Visible;
            }

            // draw the colors in the colorcombo
            this.cbCustomColor.DrawItem += new DrawItemEventHandler(this.cbCustomColor_DrawItem);
            for (int i = 0; i < resSettings.colorPool.Length; i++)
                this.cbCustomColor.Items.Add("");

            this.comboBaseAxisUpdate.Items.Add(Properties.Resources.KeepRatio);
            this.comboBaseAxisUpdate.Items.Add(Properties.Resources.AutoScale);

            this.cbLabelZero.Checked = false;
            this.dynZeroLabelEditor.Enabled = false;
            Adjust();
            this.ckFlip.Enabled = false;
            Utility.AutoSelectionHelper.Register(this.Controls);
            this.errorProvider1.Icon = Icons.Gui.All.Ico.CircleCrossFilledRed();
        }

        private void Adjust() {
            int selIndex = this.comboPosition.SelectedIndex;
            this.comboPosition.Items.Clear();
            if (settings.layoutSettings.baseAlign == Orientation.Horizontal) {
                this.comboPosition.Items.Add(Properties.Resources.Left);
                this.comboPosition.Items.Add(Properties.Resources.Right);
            } else {
                this.comboPosition.Items.Add(Properties.Resources.Top);
                this.comboPosition.Items.Add(Properties.Resources.Bottom);
            }
            this.comboPosition.SelectedIndex = selIndex;
        }

        private Utility.DynValueEditor ReplaceWithDynamicValueEditor(Control ctrl, Client.View.IViewHost host) {
            Utility.DynValueEditor ret = new Utility.DynValueEditor(host as Client.View.IViewHost2);
            ret.Tree.Filter = Client.View.ChannelTreeFilter.Axis;
            ret.Location = ctrl.Location;
            ret.Size = ctrl.Size;
            ret.TabIndex = ctrl.TabIndex;
            Control parent = ctrl.Parent;
            parent.Controls.Remove(ctrl);
            parent.Controls.Add(ret);
            ctrl.Dispose();
            ret.Validating += new System.ComponentModel.CancelEventHandler(dynEditor_Validating);

            errorProvider1.SetIconAlignment(ret, ErrorIconAlignment.MiddleRight);
            return ret;
        }

        private void dynEditor_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
            if (this.dynZeroLabelEditor == null)
                return;

            double temp;
            //tbManualMin and tbManualMax are not checked here as their values are set programatically
            //only check if value is parsable when a value is really typed in, not the current value is undefined,or disabled
            if (this.dynZeroLabelEditor.Enabled && this.dynZeroLabelEditor.DynamicValue.IsStatic() && !Double.TryParse(this.dynZeroLabelEditor.Value, out temp)) {
                e.Cancel = true;
                errorProvider1.SetError(this.dynZeroLabelEditor, Properties.Resources.OnlyDecimalValuesSupported);
                return;
            }
            errorProvider1.Clear();
        }

        ///////////////////////////////////////////////////
        // implementation of IViewPropertyControl2
        //
        public void Selected() {
            LoadProperties();
        }

        public void UnSelected() {
            SavePropertiesInternal(this.AxisValueSettings, false);
        }

        public void LoadProperties() {
            propertiesLoading = true;
            this.tbNewAxisName.Text = settings.acSettings.AxisSettingsList[index].name;

            if (this.MainAxis) {
                if (info.ViewMode == OrbitView.ViewMode.Orbit)
                    this.gbOverview.Text = Properties.Resources.OrbitAxis;
                else
                    this.gbOverview.Text = Properties.Resources.CircleAxis;
            }
            else
                this.gbOverview.Text = Properties.Resources.Axis + " '" + settings.acSettings.AxisSettingsList[index].name + "'";

            this.comboNotation.SelectedIndex = (int)this.AxisValueSettings.notation;
            this.comboPosition.SelectedIndex = (int)this.AxisValueSettings.prefPosition;
            this.cbLabelZero.Checked = this.AxisValueSettings.bLabelZero;
            this.dynZeroLabelEditor.DynamicValue = this.AxisValueSettings.dynamicZeroLabel;
            this.dynMinEditor.DynamicValue = this.AxisValueSettings.dynamicMin;
            this.dynMaxEditor.DynamicValue = this.AxisValueSettings.dynamicMax;
            this.cbForcePrecision.Checked = (this.AxisValueSettings.decimalPlaces != -1);
            this.numDecimalPlaces.SetValue(Convert.ToDecimal(this.AxisValueSettings.decimalPlaces));
            this.nudPercentage.SetValue(this.AxisValueSettings.minCirclePercentage);
            this.cbShowMinMax.Checked = this.AxisValueSettings.bShowMinMax;
            this.ckFlip.Checked = this.AxisValueSettings.Flipped;
            this.radioMan.Checked = (this.AxisValueSettings.mode == ScalingMode.Manual);
            this.radioDynAuto.Checked = (this.AxisValueSettings.mode == ScalingMode.DynAuto);
            this.radioDynAutoInc.Checked = (this.AxisValueSettings.mode == ScalingMode.DynAutoInc);
            this.rbForegroundColor.Checked = (this.AxisValueSettings.ColorStyle == AxisValueColorStyle.Foreground);
            this.rbItemColor.Checked = (this.AxisValueSettings.ColorStyle == AxisValueColorStyle.Item);
            this.rbCustomColor.Checked = (this.AxisValueSettings.ColorStyle == AxisValueColorStyle.Custom);
            this.cbCustomColor.SelectedIndex = this.AxisValueSettings.CustomColorIndex;
            LoadLabelType(this.AxisValueSettings.LabelType, this.AxisValueSettings.CustomLabel);

            this.ckShowAxis.Checked = this.AxisValueSettings.ShowAxis;
            this.comboBaseAxisUpdate.SelectedIndex = (int)this.AxisValueSettings.BaseAxisAutoscaleType;
            this.ckDisplayFullCircle.Checked = this.AxisValueSettings.ShowFullCircle;
            UpdateDisplayFullCircle();
            propertiesLoading = false;
        }

        public void SaveProperties() {
            SavePropertiesInternal(this.AxisValueSettings, info.Preferences);
        }

        private void SavePropertiesInternal(AxisValueSettings s, bool saveToRegistry) {
            // General properties
            s.notation = (Notation)this.comboNotation.SelectedIndex;
            s.prefPosition = (Position)this.comboPosition.SelectedIndex;
            s.LabelType = GetLabelType();
            s.CustomLabel = this.customLabelEditor.UserString;
            s.dynamicZeroLabel = this.dynZeroLabelEditor.DynamicValue;
            s.dynamicMin = this.dynMinEditor.DynamicValue;
            s.dynamicMax = this.dynMaxEditor.DynamicValue;
            s.decimalPlaces = this.cbForcePrecision.Checked ? (int)this.numDecimalPlaces.Value : -1;
            s.minCirclePercentage = (double)this.nudPercentage.Value;
            s.bShowMinMax = this.cbShowMinMax.Checked;
            s.Flipped = this.ckFlip.Checked;

            if (this.radioMan.Checked)
                s.mode = ScalingMode.Manual;
            else if (this.radioDynAuto.Checked)
                s.mode = ScalingMode.DynAuto;
            else
                s.mode = ScalingMode.DynAutoInc;


            if (this.rbForegroundColor.Checked)
                s.ColorStyle = AxisValueColorStyle.Foreground;
            else if (this.rbItemColor.Checked)
                s.ColorStyle = AxisValueColorStyle.Item;
            else
                s.ColorStyle = AxisValueColorStyle.Custom;
            s.CustomColorIndex = this.cbCustomColor.SelectedIndex;

            s.ShowAxis = this.ckShowAxis.Checked;
            s.ShowFullCircle = this.ckDisplayFullCircle.Checked;
            s.BaseAxisAutoscaleType =(BaseAxisAutoscaleType)this.comboBaseAxisUpdate.SelectedIndex;

            if (saveToRegistry)
                s.SaveToRegistry();
        }

        private AxisValueLabelType GetLabelType() {
            if (radioLabelNone.Checked)
                return AxisValueLabelType.None;
            if (radioLabelUnit.Checked)
                return AxisValueLabelType.Unit;
            return  AxisValueLabelType.Custom;
        }

        private void LoadLabelType(AxisValueLabelType labelType, qualelia.View.Utility.UserStrings.UI.UserString customLabel) {
            switch (labelType) {
                case AxisValueLabelType.None:
                    this.radioLabelNone.Checked = true;
                    break;
                case AxisValueLabelType.Unit:
                    this.radioLabelUnit.Checked = true;
                    break;
                case AxisValueLabelType.Custom:
                    this.radioLabelCustom.Checked = true;
                    break;
            }
            this.customLabelEditor.UserString = new Utility.UserStrings.UI.UserString(customLabel);
        }

        public void CancelProperties() {
        }

        public void CloseProperties() {
        }


        bool propertiesLoading = false;

        private void radioScale_CheckedChanged(object sender, EventArgs e) {
        }

        private void tbNewAxisName_TextChanged(object sender, EventArgs e) {
            settings.acSettings.AxisSettingsList[index].name = this.tbNewAxisName.Text;
            this.gbOverview.Text = Properties.Resources.Axis + " '" + settings.acSettings.AxisSettingsList[index].name + "'";
            (this.ParentForm as FDPropertiesForm)?.UpdateAxisNameOfSelectedNode();
        }

        private void cbLabelZero_CheckedChanged(object sender, EventArgs e) {
            settings.acSettings.AxisSettingsList[index].bLabelZero = this.cbLabelZero.Checked;
            this.dynZeroLabelEditor.Enabled = this.cbLabelZero.Checked;
        }

        private void cbCustomColor_DrawItem(object sender, DrawItemEventArgs e) {
            if (e.Index < 0 || e.Index >= resSettings.colorPool.Length)
                return;
            using (Brush b = new System.Drawing.SolidBrush(resSettings.colorPool[e.Index])) {
                e.Graphics.FillRectangle(b, System.Drawing.Rectangle.Inflate(e.Bounds, -2, -2));
            }
        }

      
        private void rbCustomColor_CheckedChanged(object sender, EventArgs e) {
        }

        private void cbForcePrecision_CheckedChanged(object sender, EventArgs e) {
        }

        private void radioLabelCustom_CheckedChanged(object sender, EventArgs e) {
        }

        private void udManualMin_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
            if (this.udManualMax.Value - this.udManualMin.Value < new decimal(0.000001)) {
                this.udManualMax.SetValue(this.udManualMin.Value + new decimal(0.000001));
                if (this.udManualMax.Value == this.udManualMax.Maximum) {
                    this.udManualMin.SetValue(this.udManualMax.Value - new decimal(0.000001));
                }
            }   

        }

        private void udManualMax_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
            if (this.udManualMax.Value - this.udManualMin.Value < new decimal(0.000001)) {
                this.udManualMin.SetValue(this.udManualMax.Value - new decimal(0.000001));
                if (this.udManualMin.Value == this.udManualMin.Minimum) {
                    this.udManualMax.SetValue(0.000001);
                }
            }   
        }

        private void cbCustomColor_DropDown(object sender, EventArgs e) {
            this.rbCustomColor.Checked = true;
        }

        private void udManualMin_ValueChanged(object sender, EventArgs e)
        {
            if (!propertiesLoading) ChooseRadioMan();
        }

        private void udManualMax_ValueChanged(object sender, EventArgs e)
        {
            if (!propertiesLoading) ChooseRadioMan();
        }

        private void ChooseRadioMan()
        {
            this.radioMan.Checked = true;
        }

        private void tbLabelCustom_TextChanged(object sender, EventArgs e)
        {
            if (!propertiesLoading) ChooseRadioLabelCustom();
        }

        private void ChooseRadioLabelCustom()
        {
            this.radioLabelCustom.Checked = true;
        }

        private void tbLabelZero_TextChanged(object sender, EventArgs e)
        {
            if (!propertiesLoading) this.cbLabelZero.Checked = true;
        }

        private void numDecimalPlaces_ValueChanged(object sender, EventArgs e)
        {
            if (!propertiesLoading) this.cbForcePrecision.Checked = true;
        }

        private qualelia.View.Utility.IUserStringControl customLabelEditor;
        private qualelia.View.Utility.DynValueEditor dynZeroLabelEditor;
        private qualelia.View.Utility.DynValueEditor dynMinEditor;
        private qualelia.View.Utility.DynValueEditor dynMaxEditor;
        private readonly ManagerSettings settings;
        private readonly ResourceSettings resSettings;
        private ControlDialogInfo info;

        private void comboBaseAxisUpdate_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateDisplayFullCircle();
        }

        private void UpdateDisplayFullCircle()
        {
            this.ckDisplayFullCircle.Enabled = this.comboBaseAxisUpdate.SelectedIndex == 0;
        }

        /// <summary>
        /// Saves settings back to Preferences Dialog.
        /// This does not set the save flag
        /// </summary>
        public void ApplyToPreferences() {
            SavePropertiesInternal(
                new AxisValueSettings(0, MainAxis, AxisValueSettings.Mode), true);
        }

        /// <summary>
        /// return whether or not the active pane can be applied and saved. Such a check is needed if some
        /// errors are present
        /// </summary>
        /// <returns></returns>
        public bool CanApplyToPreferences() {
            return true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlAxisValue));
            this.gbOverview = new System.Windows.Forms.GroupBox();
            this.gbColor = new System.Windows.Forms.GroupBox();
            this.cbCustomColor = new System.Windows.Forms.ComboBox();
            this.rbCustomColor = new System.Windows.Forms.RadioButton();
            this.rbItemColor = new System.Windows.Forms.RadioButton();
            this.rbForegroundColor = new System.Windows.Forms.RadioButton();
            this.gbScalemode = new System.Windows.Forms.GroupBox();
            this.ckDisplayFullCircle = new System.Windows.Forms.CheckBox();
            this.comboBaseAxisUpdate = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cbShowMinMax = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lbMin = new System.Windows.Forms.Label();
            this.lbMax = new System.Windows.Forms.Label();
            this.radioDynAuto = new System.Windows.Forms.RadioButton();
            this.radioDynAutoInc = new System.Windows.Forms.RadioButton();
            this.radioMan = new System.Windows.Forms.RadioButton();
            this.gbType = new System.Windows.Forms.GroupBox();
            this.cbForcePrecision = new System.Windows.Forms.CheckBox();
            this.lbDecimalPlaces = new System.Windows.Forms.Label();
            this.lbNotation = new System.Windows.Forms.Label();
            this.comboNotation = new System.Windows.Forms.ComboBox();
            this.gbMisc = new System.Windows.Forms.GroupBox();
            this.radioLabelCustom = new System.Windows.Forms.RadioButton();
            this.radioLabelUnit = new System.Windows.Forms.RadioButton();
            this.radioLabelNone = new System.Windows.Forms.RadioButton();
            this.ckFlip = new System.Windows.Forms.CheckBox();
            this.comboPosition = new System.Windows.Forms.ComboBox();
            this.lbPosition = new System.Windows.Forms.Label();
            this.ckShowAxis = new System.Windows.Forms.CheckBox();
            this.lbLabel = new System.Windows.Forms.Label();
            this.cbLabelZero = new System.Windows.Forms.CheckBox();
            this.tbNewAxisName = new System.Windows.Forms.TextBox();
            this.lbName = new System.Windows.Forms.Label();
            this.tbLabelCustom = new System.Windows.Forms.TextBox();
            this.tbLabelZero = new System.Windows.Forms.TextBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.udManualMax = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.nudPercentage = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.udManualMin = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.numDecimalPlaces = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.gbOverview.SuspendLayout();
            this.gbColor.SuspendLayout();
            this.gbScalemode.SuspendLayout();
            this.gbType.SuspendLayout();
            this.gbMisc.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udManualMax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPercentage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udManualMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDecimalPlaces)).BeginInit();
            this.SuspendLayout();
            // 
            // gbOverview
            // 
            resources.ApplyResources(this.gbOverview, "gbOverview");
            this.gbOverview.Controls.Add(this.gbColor);
            this.gbOverview.Controls.Add(this.gbScalemode);
            this.gbOverview.Controls.Add(this.gbType);
            this.gbOverview.Controls.Add(this.gbMisc);
            this.gbOverview.Name = "gbOverview";
            this.gbOverview.TabStop = false;
            // 
            // gbColor
            // 
            this.gbColor.Controls.Add(this.cbCustomColor);
            this.gbColor.Controls.Add(this.rbCustomColor);
            this.gbColor.Controls.Add(this.rbItemColor);
            this.gbColor.Controls.Add(this.rbForegroundColor);
            resources.ApplyResources(this.gbColor, "gbColor");
            this.gbColor.Name = "gbColor";
            this.gbColor.TabStop = false;
            // 
            // cbCustomColor
            // 
            this.cbCustomColor.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbCustomColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCustomColor.FormattingEnabled = true;
            resources.ApplyResources(this.cbCustomColor, "cbCustomColor");
            this.cbCustomColor.Name = "cbCustomColor";
            this.cbCustomColor.DropDown += new System.EventHandler(this.cbCustomColor_DropDown);
            // 
            // rbCustomColor
            // 
            resources.ApplyResources(this.rbCustomColor, "rbCustomColor");
            this.rbCustomColor.Name = "rbCustomColor";
            this.rbCustomColor.TabStop = true;
            this.rbCustomColor.UseVisualStyleBackColor = true;
            this.rbCustomColor.CheckedChanged += new System.EventHandler(this.rbCustomColor_CheckedChanged);
            // 
            // rbItemColor
            // 
            resources.ApplyResources(this.rbItemColor, "rbItemColor");
            this.rbItemColor.Name = "rbItemColor";
            this.rbItemColor.TabStop = true;
            this.rbItemColor.UseVisualStyleBackColor = true;
            // 
            // rbForegroundColor
            // 
            resources.ApplyResources(this.rbForegroundColor, "rbForegroundColor");
            this.rbForegroundColor.Name = "rbForegroundColor";
            this.rbForegroundColor.TabStop = true;
            this.rbForegroundColor.UseVisualStyleBackColor = true;
            // 
            // gbScalemode
            // 
            this.gbScalemode.Controls.Add(this.ckDisplayFullCircle);
            this.gbScalemode.Controls.Add(this.comboBaseAxisUpdate);
            this.gbScalemode.Controls.Add(this.label3);
            this.gbScalemode.Controls.Add(this.cbShowMinMax);
            this.gbScalemode.Controls.Add(this.label2);
            this.gbScalemode.Controls.Add(this.label1);
            this.gbScalemode.Controls.Add(this.udManualMax);
            this.gbScalemode.Controls.Add(this.lbMin);
            this.gbScalemode.Controls.Add(this.lbMax);
            this.gbScalemode.Controls.Add(this.radioDynAuto);
            this.gbScalemode.Controls.Add(this.radioDynAutoInc);
            this.gbScalemode.Controls.Add(this.nudPercentage);
            this.gbScalemode.Controls.Add(this.udManualMin);
            this.gbScalemode.Controls.Add(this.radioMan);
            resources.ApplyResources(this.gbScalemode, "gbScalemode");
            this.gbScalemode.Name = "gbScalemode";
            this.gbScalemode.TabStop = false;
            // 
            // ckDisplayFullCircle
            // 
            resources.ApplyResources(this.ckDisplayFullCircle, "ckDisplayFullCircle");
            this.ckDisplayFullCircle.Name = "ckDisplayFullCircle";
            this.ckDisplayFullCircle.UseVisualStyleBackColor = true;
            // 
            // comboBaseAxisUpdate
            // 
            this.comboBaseAxisUpdate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBaseAxisUpdate.FormattingEnabled = true;
            resources.ApplyResources(this.comboBaseAxisUpdate, "comboBaseAxisUpdate");
            this.comboBaseAxisUpdate.Name = "comboBaseAxisUpdate";
            this.comboBaseAxisUpdate.SelectedIndexChanged += new System.EventHandler(this.comboBaseAxisUpdate_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cbShowMinMax
            // 
            resources.ApplyResources(this.cbShowMinMax, "cbShowMinMax");
            this.cbShowMinMax.Name = "cbShowMinMax";
            this.cbShowMinMax.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lbMin
            // 
            resources.ApplyResources(this.lbMin, "lbMin");
            this.lbMin.Name = "lbMin";
            // 
            // lbMax
            // 
            resources.ApplyResources(this.lbMax, "lbMax");
            this.lbMax.Name = "lbMax";
            // 
            // radioDynAuto
            // 
            resources.ApplyResources(this.radioDynAuto, "radioDynAuto");
            this.radioDynAuto.Name = "radioDynAuto";
            this.radioDynAuto.CheckedChanged += new System.EventHandler(this.radioScale_CheckedChanged);
            // 
            // radioDynAutoInc
            // 
            resources.ApplyResources(this.radioDynAutoInc, "radioDynAutoInc");
            this.radioDynAutoInc.Name = "radioDynAutoInc";
            this.radioDynAutoInc.CheckedChanged += new System.EventHandler(this.radioScale_CheckedChanged);
            // 
            // radioMan
            // 
            resources.ApplyResources(this.radioMan, "radioMan");
            this.radioMan.Name = "radioMan";
            this.radioMan.CheckedChanged += new System.EventHandler(this.radioScale_CheckedChanged);
            // 
            // gbType
            // 
            this.gbType.Controls.Add(this.cbForcePrecision);
            this.gbType.Controls.Add(this.numDecimalPlaces);
            this.gbType.Controls.Add(this.lbDecimalPlaces);
            this.gbType.Controls.Add(this.lbNotation);
            this.gbType.Controls.Add(this.comboNotation);
            resources.ApplyResources(this.gbType, "gbType");
            this.gbType.Name = "gbType";
            this.gbType.TabStop = false;
            // 
            // cbForcePrecision
            // 
            resources.ApplyResources(this.cbForcePrecision, "cbForcePrecision");
            this.cbForcePrecision.Name = "cbForcePrecision";
            this.cbForcePrecision.UseVisualStyleBackColor = true;
            this.cbForcePrecision.CheckedChanged += new System.EventHandler(this.cbForcePrecision_CheckedChanged);
            // 
            // lbDecimalPlaces
            // 
            resources.ApplyResources(this.lbDecimalPlaces, "lbDecimalPlaces");
            this.lbDecimalPlaces.Name = "lbDecimalPlaces";
            // 
            // lbNotation
            // 
            resources.ApplyResources(this.lbNotation, "lbNotation");
            this.lbNotation.Name = "lbNotation";
            // 
            // comboNotation
            // 
            this.comboNotation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboNotation, "comboNotation");
            this.comboNotation.Items.AddRange(new object[] {
            resources.GetString("comboNotation.Items"),
            resources.GetString("comboNotation.Items1"),
            resources.GetString("comboNotation.Items2")});
            this.comboNotation.Name = "comboNotation";
            // 
            // gbMisc
            // 
            this.gbMisc.Controls.Add(this.radioLabelCustom);
            this.gbMisc.Controls.Add(this.radioLabelUnit);
            this.gbMisc.Controls.Add(this.radioLabelNone);
            this.gbMisc.Controls.Add(this.ckFlip);
            this.gbMisc.Controls.Add(this.comboPosition);
            this.gbMisc.Controls.Add(this.lbPosition);
            this.gbMisc.Controls.Add(this.ckShowAxis);
            this.gbMisc.Controls.Add(this.lbLabel);
            this.gbMisc.Controls.Add(this.cbLabelZero);
            this.gbMisc.Controls.Add(this.tbNewAxisName);
            this.gbMisc.Controls.Add(this.lbName);
            this.gbMisc.Controls.Add(this.tbLabelCustom);
            this.gbMisc.Controls.Add(this.tbLabelZero);
            resources.ApplyResources(this.gbMisc, "gbMisc");
            this.gbMisc.Name = "gbMisc";
            this.gbMisc.TabStop = false;
            // 
            // radioLabelCustom
            // 
            resources.ApplyResources(this.radioLabelCustom, "radioLabelCustom");
            this.radioLabelCustom.Name = "radioLabelCustom";
            this.radioLabelCustom.CheckedChanged += new System.EventHandler(this.radioLabelCustom_CheckedChanged);
            // 
            // radioLabelUnit
            // 
            resources.ApplyResources(this.radioLabelUnit, "radioLabelUnit");
            this.radioLabelUnit.Name = "radioLabelUnit";
            // 
            // radioLabelNone
            // 
            resources.ApplyResources(this.radioLabelNone, "radioLabelNone");
            this.radioLabelNone.Name = "radioLabelNone";
            // 
            // ckFlip
            // 
            resources.ApplyResources(this.ckFlip, "ckFlip");
            this.ckFlip.Name = "ckFlip";
            this.ckFlip.UseVisualStyleBackColor = true;
            // 
            // comboPosition
            // 
            this.comboPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboPosition.FormattingEnabled = true;
            resources.ApplyResources(this.comboPosition, "comboPosition");
            this.comboPosition.Name = "comboPosition";
            // 
            // lbPosition
            // 
            resources.ApplyResources(this.lbPosition, "lbPosition");
            this.lbPosition.Name = "lbPosition";
            // 
            // ckShowAxis
            // 
            resources.ApplyResources(this.ckShowAxis, "ckShowAxis");
            this.ckShowAxis.Name = "ckShowAxis";
            this.ckShowAxis.UseVisualStyleBackColor = true;
            // 
            // lbLabel
            // 
            resources.ApplyResources(this.lbLabel, "lbLabel");
            this.lbLabel.Name = "lbLabel";
            // 
            // cbLabelZero
            // 
            resources.ApplyResources(this.cbLabelZero, "cbLabelZero");
            this.cbLabelZero.Name = "cbLabelZero";
            this.cbLabelZero.UseVisualStyleBackColor = true;
            this.cbLabelZero.CheckedChanged += new System.EventHandler(this.cbLabelZero_CheckedChanged);
            // 
            // tbNewAxisName
            // 
            resources.ApplyResources(this.tbNewAxisName, "tbNewAxisName");
            this.tbNewAxisName.Name = "tbNewAxisName";
            this.tbNewAxisName.TextChanged += new System.EventHandler(this.tbNewAxisName_TextChanged);
            // 
            // lbName
            // 
            resources.ApplyResources(this.lbName, "lbName");
            this.lbName.Name = "lbName";
            // 
            // tbLabelCustom
            // 
            resources.ApplyResources(this.tbLabelCustom, "tbLabelCustom");
            this.tbLabelCustom.Name = "tbLabelCustom";
            this.tbLabelCustom.TextChanged += new System.EventHandler(this.tbLabelCustom_TextChanged);
            // 
            // tbLabelZero
            // 
            resources.ApplyResources(this.tbLabelZero, "tbLabelZero");
            this.tbLabelZero.Name = "tbLabelZero";
            this.tbLabelZero.TextChanged += new System.EventHandler(this.tbLabelZero_TextChanged);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // udManualMax
            // 
            resources.ApplyResources(this.udManualMax, "udManualMax");
            this.udManualMax.Name = "udManualMax";
            this.udManualMax.Notation = qualelia.Utilities.Forms.NotationType.Standard;
            this.udManualMax.Validating += new System.ComponentModel.CancelEventHandler(this.udManualMax_Validating);
            // 
            // nudPercentage
            // 
            resources.ApplyResources(this.nudPercentage, "nudPercentage");
            this.nudPercentage.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.nudPercentage.Name = "nudPercentage";
            this.nudPercentage.Notation = qualelia.Utilities.Forms.NotationType.Standard;
            // 
            // udManualMin
            // 
            resources.ApplyResources(this.udManualMin, "udManualMin");
            this.udManualMin.Name = "udManualMin";
            this.udManualMin.Notation = qualelia.Utilities.Forms.NotationType.Standard;
            this.udManualMin.ValueChanged += new System.EventHandler(this.udManualMin_ValueChanged);
            this.udManualMin.Validating += new System.ComponentModel.CancelEventHandler(this.udManualMin_Validating);
            // 
            // numDecimalPlaces
            // 
            resources.ApplyResources(this.numDecimalPlaces, "numDecimalPlaces");
            this.numDecimalPlaces.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numDecimalPlaces.Name = "numDecimalPlaces";
            this.numDecimalPlaces.Notation = qualelia.Utilities.Forms.NotationType.Standard;
            this.numDecimalPlaces.ValueChanged += new System.EventHandler(this.numDecimalPlaces_ValueChanged);
            // 
            // ControlAxisValue
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbOverview);
            this.Name = "ControlAxisValue";
            this.gbOverview.ResumeLayout(false);
            this.gbColor.ResumeLayout(false);
            this.gbColor.PerformLayout();
            this.gbScalemode.ResumeLayout(false);
            this.gbScalemode.PerformLayout();
            this.gbType.ResumeLayout(false);
            this.gbType.PerformLayout();
            this.gbMisc.ResumeLayout(false);
            this.gbMisc.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udManualMax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPercentage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udManualMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDecimalPlaces)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox gbOverview;
        private System.Windows.Forms.GroupBox gbMisc;
        private System.Windows.Forms.TextBox tbNewAxisName;
        private System.Windows.Forms.Label lbName;
        private System.Windows.Forms.GroupBox gbType;
        private System.Windows.Forms.ComboBox comboPosition;
        private System.Windows.Forms.Label lbPosition;
        private System.Windows.Forms.Label lbNotation;
        private System.Windows.Forms.ComboBox comboNotation;
        private System.Windows.Forms.GroupBox gbScalemode;
        private Utilities.Forms.FormattedNumericUpDown udManualMax;
        private Utilities.Forms.FormattedNumericUpDown udManualMin;
        private System.Windows.Forms.RadioButton radioDynAuto;
        private System.Windows.Forms.RadioButton radioDynAutoInc;
        private System.Windows.Forms.RadioButton radioMan;
        private System.Windows.Forms.Label lbMin;
        private System.Windows.Forms.Label lbMax;
        private System.Windows.Forms.Label lbLabel;
        private System.Windows.Forms.TextBox tbLabelZero;
        private System.Windows.Forms.CheckBox cbLabelZero;
        private Utilities.Forms.FormattedNumericUpDown numDecimalPlaces;
        private System.Windows.Forms.Label lbDecimalPlaces;
        private System.Windows.Forms.GroupBox gbColor;
        private System.Windows.Forms.RadioButton rbItemColor;
        private System.Windows.Forms.RadioButton rbForegroundColor;
        private System.Windows.Forms.RadioButton rbCustomColor;
        private System.Windows.Forms.ComboBox cbCustomColor;
        private System.Windows.Forms.CheckBox cbForcePrecision;
        private System.Windows.Forms.CheckBox ckFlip;
        private System.Windows.Forms.CheckBox ckShowAxis;
        private ErrorProvider errorProvider1;
        private RadioButton radioLabelNone;
        private TextBox tbLabelCustom;
        private RadioButton radioLabelCustom;
        private RadioButton radioLabelUnit;
        private Label label2;
        private Label label1;
        private Utilities.Forms.FormattedNumericUpDown nudPercentage;
        private CheckBox cbShowMinMax;
        private CheckBox ckDisplayFullCircle;
        private ComboBox comboBaseAxisUpdate;
        private Label label3;
    }
}
