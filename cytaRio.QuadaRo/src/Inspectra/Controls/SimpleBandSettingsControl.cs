/*
 * Edits the band settings of an Inspectra profile through a configuration-type combo, a band-count
 * panel and a maximum-frequency panel. The combo is filled once at construction with the allowed
 * types. LoadBands copies the profile's values into the widgets while bIgnoreChanges is set, then
 * stores the profile. After that, each widget handler writes its value straight back into the
 * profile and raises Changed. UpdateVisibility decides which panels are shown and which inputs are
 * enabled from the stored profile and the selected type; it runs after loading and after a type
 * change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Utilities.Forms;
using System.Diagnostics;
using cytaRio.Shared.Inspectra;
using qualelia.View.Utility;
using cytaRio.QuadaRo.Properties;

namespace cytaRio.QuadaRo.Inspectra.Controls
{
    public class SimpleBandSettingsControl : UserControl
    {
        /// <summary>
        /// Null until LoadBands runs; handlers pattern-match on it, so with no profile an edit
        /// changes only the widgets and raises Changed.
        /// </summary>
        private InspectraProfileBase profile = null;
        /// <summary>
        /// Shows the max-frequency panel only when the selected type is not CustomStart.
        /// </summary>
        private readonly bool bShowMax;
        /// <summary>
        /// Set while code changes widgets itself, so handlers neither write into the profile nor
        /// raise Changed.
        /// </summary>
        private bool bIgnoreChanges;

        private IContainer components;
        private Label lbNumberOfBands;
        private Label label1;
        private ComboBox comboConfigurationType;
        private ExtendedNumericUpDown nudNumberOfBands;
        private Label lbMaxFreq;
        private ExtendedNumericUpDown nudMaxFreq;
        private RadioButton radioCustom;
        private RadioButton radioComplete;
        private RadioButton radioNumberOfBandsCustom;
        private RadioButton radioNumberOfBandsVectorSize;
        private Panel pnlBandCount;
        private Panel pnlMaxFreq;
        private Panel pnlCfgType;

        public SimpleBandSettingsControl(bool bShowMax, IncycleBandConfigurationType[] allowedTypes, ProfileBaseType pt)
        {
            InitializeComponent();

            this.bShowMax = bShowMax;
            pnlBandCount.Visible = false;
            pnlMaxFreq.Visible = false;
            // Replaces the designer maximum of 1000000000 with the limit for this profile type.
            nudNumberOfBands.Maximum = InspectraProfileWithMarkersAndBands.GetGlobalMaximumNumberOfBands(pt);

            FillCombobox(allowedTypes);
        }

        /// <summary>
        /// With bAllowNoBands true the combo offers None and Fixed; with false it offers only
        /// Fixed.
        /// </summary>
        public SimpleBandSettingsControl(bool bShowMax, bool bAllowNoBands, ProfileBaseType pt)
            : this(bShowMax, bAllowNoBands ? 
                new[] { IncycleBandConfigurationType.None, IncycleBandConfigurationType.Fixed } 
                : new [] { IncycleBandConfigurationType.Fixed }, pt)
        { }

        /// <summary>
        /// Falls back to Fixed when nothing is selected. This happens, for example, when LoadBands
        /// asks for None on a combo that only holds Fixed.
        /// </summary>
        internal IncycleBandConfigurationType BandConfigurationType
        {
            get
            {
                var en = comboConfigurationType.SelectedItem as EnumWithName<IncycleBandConfigurationType>;
                if (en != null)
                    return en.Value;

                Debug.Assert(false);
                return IncycleBandConfigurationType.Fixed;
            }
        }

        public event EventHandler Changed;

        private void FillCombobox(IncycleBandConfigurationType[] allowedTypes)
        {
            bIgnoreChanges = true;
            foreach (var v in allowedTypes)
            {
                comboConfigurationType.Items.Add(new EnumWithName<IncycleBandConfigurationType>(v, EnumUtilityShared.GetStringByEnum(v)));
            }
            bIgnoreChanges = false;
        }

        /// <summary>
        /// Leaves the selection unchanged when t is not among the items.
        /// </summary>
        private void SelectConfigurationType(IncycleBandConfigurationType t)
        {
            foreach (EnumWithName<IncycleBandConfigurationType> v in comboConfigurationType.Items)
            {
                if (v.Value == t)
                {
                    comboConfigurationType.SelectedItem = v;
                    break;
                }
            }
        }

        public void UpdateVisibility()
        {
            // False for a null profile or one that is not a cycle profile, which hides both
            // band-count radios.
            bool bCycle = (profile as InspectraCycleProfile)?.CycleMode == InCycleMode.Cycle;
            radioNumberOfBandsCustom.Visible = bCycle;
            // Shrinks the panel to half height when the two radio buttons are hidden.
            pnlBandCount.Height = bCycle ? 52 : 26;
            radioNumberOfBandsVectorSize.Visible = bCycle;

            nudMaxFreq.Enabled = profile != null;

            // A single allowed type leaves nothing to choose, so the combo stays disabled.
            comboConfigurationType.Enabled = profile != null && comboConfigurationType.Items.Count > 1;
            // With type None there is no band count to edit.
            nudNumberOfBands.Enabled = profile != null && BandConfigurationType != IncycleBandConfigurationType.None;
            radioNumberOfBandsCustom.Enabled = profile != null && BandConfigurationType != IncycleBandConfigurationType.None;
            radioNumberOfBandsVectorSize.Enabled = profile != null && BandConfigurationType != IncycleBandConfigurationType.None;

            // In cycle mode the numeric box takes nudMaxFreq's coordinates. Otherwise it takes the
            // spot of the hidden vector-size radio.
            if (bCycle)
                nudNumberOfBands.Location = nudMaxFreq.Location;
            else
                nudNumberOfBands.Location = radioNumberOfBandsVectorSize.Location;

            // CustomStart hides both panels; any other type shows the band count, and shows max
            // frequency only if bShowMax.
            if (BandConfigurationType == IncycleBandConfigurationType.CustomStart)
            {
                pnlBandCount.Visible = false;
                pnlMaxFreq.Visible = false;
            }
            else
            {
                pnlBandCount.Visible = true;
                pnlMaxFreq.Visible = bShowMax;
            }
        }

        /// <summary>
        /// Widgets are filled before this.profile is replaced, and UpdateVisibility runs afterwards
        /// so it sees the new profile. With a null profile the widgets keep their old values but
        /// are disabled.
        /// </summary>
        public void LoadBands(InspectraProfileBase profile)
        {
            bIgnoreChanges = true;
            if (profile != null)
            {
                //band configuration
                if (profile is InspectraProfileWithMarkersAndBands ip)
                {
                    nudNumberOfBands.SetValue(ip.FixedNumberOfBands);
                    SelectConfigurationType(ip.BandConfigurationType);
                }

                if (profile is InspectraCycleProfile ipc && ipc.CycleMode == InCycleMode.Cycle)
                {
                    radioNumberOfBandsCustom.Checked = !ipc.UseVectorSizeForNumberOfBands;
                    radioNumberOfBandsVectorSize.Checked = ipc.UseVectorSizeForNumberOfBands;
                }

                //spectrum teach
                if (profile is InspectraSpectrumTeachProfile tp)
                {
                    // Assumes the teach calculation properties are SpectrumCalculationProperties;
                    // the cast throws otherwise.
                    nudMaxFreq.SetValue(((SpectrumCalculationProperties)tp.TeachCalculationProperties).CustomMaxFrequency);
                    radioComplete.Checked = ((SpectrumCalculationProperties)tp.TeachCalculationProperties).UseAllTeachFrequencies;
                    // Both radios are set explicitly so the pair matches the profile flag.
                    radioCustom.Checked = !radioComplete.Checked;
                }
                else //spectrum ai
                    if (profile is InspectraSpectrumAIProfile ap)
                {
                    nudMaxFreq.SetValue(((SpectrumCalculationProperties)ap.CalculationProperties).CustomMaxFrequency);
                    radioComplete.Checked = ((SpectrumCalculationProperties)ap.CalculationProperties).UseAllTeachFrequencies;
                    radioCustom.Checked = !radioComplete.Checked;
                }

            }
            this.profile = profile;
            // A profile without band settings, or with a type missing from the combo, leaves no
            // selection, so None is tried instead.
            if (comboConfigurationType.SelectedItem == null)
            {
                SelectConfigurationType(IncycleBandConfigurationType.None);
            }

            UpdateVisibility();
            bIgnoreChanges = false;
        }

        /// <summary>
        /// Moving away from CustomStart asks for confirmation. If the user answers No, the old item
        /// is restored under the guard and the method returns without touching the profile or
        /// raising Changed.
        /// </summary>
        private void OnConfigTypeChanged(object sender, EventArgs e)
        {
            if (bIgnoreChanges) return;
            if (profile is InspectraProfileWithMarkersAndBands ip)
            {
                var t = comboConfigurationType.SelectedItem as EnumWithName<IncycleBandConfigurationType>;
                if (t != null && t.Value != IncycleBandConfigurationType.CustomStart &&
                    ip.BandConfigurationType == IncycleBandConfigurationType.CustomStart)
                {
                    if (MessageBox.Show(this,
                            Resources.CustomBandsOverwriteWarning,
                            "", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                    {
                        //reset to custom
                        EnumWithName<IncycleBandConfigurationType> e2 = null;
                        foreach (EnumWithName<IncycleBandConfigurationType> x in comboConfigurationType.Items)
                        {
                            if (x.Value == ip.BandConfigurationType)
                            {
                                e2 = x;
                                break;
                            }
                        }
                        bIgnoreChanges = true;
                        comboConfigurationType.SelectedItem = e2;
                        bIgnoreChanges = false;
                        return;
                    }
                }

                // Reads the value through BandConfigurationType, so an empty selection is written
                // as Fixed.
                ip.BandConfigurationType = BandConfigurationType;
            }
            UpdateVisibility();
            FireChanged();
        }

        private void OnBandCountChanged(object sender, EventArgs e)
        {
            if (bIgnoreChanges) return;
            // Checking this radio unchecks its vector-size sibling in the same panel, and that
            // sibling's handler runs as well.
            radioNumberOfBandsCustom.Checked = true; //set also profile.UseVectorSizeForNumberOfBands = false
            if (profile is InspectraProfileWithMarkersAndBands ip)
            {
                ip.FixedNumberOfBands = (int)nudNumberOfBands.Value;
            }
            // For cycle-mode profiles the flag is also cleared on the calculation properties
            // themselves.
            if (profile is InspectraCycleProfile ipc && ipc.CycleMode == InCycleMode.Cycle)
            {
                ((CycleCalculationProperties)ipc.CalculationProperties).UseVectorSizeForNumberOfBands = false;
            }

            FireChanged();
        }

        /// <summary>
        /// Editing the value switches to custom mode. Checking radioCustom unchecks radioComplete,
        /// whose handler writes UseAllTeachFrequencies = false and rebuilds the bands before the
        /// new frequency is stored.
        /// </summary>
        private void OnMaxFreqChanged(object sender, EventArgs e)
        {
            if (bIgnoreChanges) return;
            radioCustom.Checked = true;
            if (profile is InspectraSpectrumTeachProfile tp)
            {
                ((SpectrumCalculationProperties)tp.TeachCalculationProperties).CustomMaxFrequency = (double)nudMaxFreq.Value;
                tp.UpdateBands();
            }
            else if (profile is InspectraSpectrumAIProfile ap)
            {
                ((SpectrumCalculationProperties)ap.CalculationProperties).CustomMaxFrequency = (double)nudMaxFreq.Value;
                ap.UpdateBands();
            }


            FireChanged();
        }

        /// <summary>
        /// Runs on both check and uncheck, so it also covers radioCustom, which has no handler of
        /// its own.
        /// </summary>
        private void radioComplete_CheckedChanged(object sender, EventArgs e)
        {
            if (bIgnoreChanges) return;
            if (profile is InspectraSpectrumTeachProfile tp)
            {
                ((SpectrumCalculationProperties)tp.TeachCalculationProperties).UseAllTeachFrequencies = radioComplete.Checked;
                tp.UpdateBands();
            }
            else if (profile is InspectraSpectrumAIProfile ap)
            {
                ((SpectrumCalculationProperties)ap.CalculationProperties).UseAllTeachFrequencies = radioComplete.Checked;
                ap.UpdateBands();
            }

            FireChanged();
        }

        /// <summary>
        /// Runs for both checking and unchecking, so the profile flag follows the radio's current
        /// state.
        /// </summary>
        private void radioNumberOfBandsVectorSize_CheckedChanged(object sender, EventArgs e)
        {
            if (bIgnoreChanges) return;
            if (profile is InspectraCycleProfile ip)
            {
                ip.UseVectorSizeForNumberOfBands = radioNumberOfBandsVectorSize.Checked;
            }

            FireChanged();
        }

        private void FireChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// to be called before save
        /// </summary>
        public void CommitChanges()
        {
            // Taking focus lets a numeric box that is still being typed into validate its text, so
            // its ValueChanged handler stores the value before saving.
            Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only the combo, radioComplete, radioNumberOfBandsVectorSize and the two numeric boxes
        /// get handlers here; the other controls are layout only.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SimpleBandSettingsControl));
            this.lbNumberOfBands = new Label();
            this.label1 = new Label();
            this.comboConfigurationType = new ComboBox();
            this.lbMaxFreq = new Label();
            this.radioCustom = new RadioButton();
            this.radioComplete = new RadioButton();
            this.radioNumberOfBandsCustom = new RadioButton();
            this.radioNumberOfBandsVectorSize = new RadioButton();
            this.pnlBandCount = new Panel();
            this.nudNumberOfBands = new ExtendedNumericUpDown();
            this.pnlMaxFreq = new Panel();
            this.nudMaxFreq = new ExtendedNumericUpDown();
            this.pnlCfgType = new Panel();
            this.pnlBandCount.SuspendLayout();
            ((ISupportInitialize)(this.nudNumberOfBands)).BeginInit();
            this.pnlMaxFreq.SuspendLayout();
            ((ISupportInitialize)(this.nudMaxFreq)).BeginInit();
            this.pnlCfgType.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbNumberOfBands
            // 
            resources.ApplyResources(this.lbNumberOfBands, "lbNumberOfBands");
            this.lbNumberOfBands.Name = "lbNumberOfBands";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboConfigurationType
            // 
            this.comboConfigurationType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboConfigurationType.FormattingEnabled = true;
            resources.ApplyResources(this.comboConfigurationType, "comboConfigurationType");
            this.comboConfigurationType.Name = "comboConfigurationType";
            this.comboConfigurationType.SelectedIndexChanged += new EventHandler(this.OnConfigTypeChanged);
            // 
            // lbMaxFreq
            // 
            resources.ApplyResources(this.lbMaxFreq, "lbMaxFreq");
            this.lbMaxFreq.Name = "lbMaxFreq";
            // 
            // radioCustom
            // 
            resources.ApplyResources(this.radioCustom, "radioCustom");
            this.radioCustom.Name = "radioCustom";
            this.radioCustom.TabStop = true;
            this.radioCustom.UseVisualStyleBackColor = true;
            // 
            // radioComplete
            // 
            resources.ApplyResources(this.radioComplete, "radioComplete");
            this.radioComplete.Name = "radioComplete";
            this.radioComplete.TabStop = true;
            this.radioComplete.UseVisualStyleBackColor = true;
            this.radioComplete.CheckedChanged += new EventHandler(this.radioComplete_CheckedChanged);
            // 
            // radioNumberOfBandsCustom
            // 
            resources.ApplyResources(this.radioNumberOfBandsCustom, "radioNumberOfBandsCustom");
            this.radioNumberOfBandsCustom.Name = "radioNumberOfBandsCustom";
            this.radioNumberOfBandsCustom.TabStop = true;
            this.radioNumberOfBandsCustom.UseVisualStyleBackColor = true;
            // 
            // radioNumberOfBandsVectorSize
            // 
            resources.ApplyResources(this.radioNumberOfBandsVectorSize, "radioNumberOfBandsVectorSize");
            this.radioNumberOfBandsVectorSize.Name = "radioNumberOfBandsVectorSize";
            this.radioNumberOfBandsVectorSize.TabStop = true;
            this.radioNumberOfBandsVectorSize.UseVisualStyleBackColor = true;
            this.radioNumberOfBandsVectorSize.CheckedChanged += new EventHandler(this.radioNumberOfBandsVectorSize_CheckedChanged);
            // 
            // pnlBandCount
            // 
            resources.ApplyResources(this.pnlBandCount, "pnlBandCount");
            this.pnlBandCount.Controls.Add(this.lbNumberOfBands);
            this.pnlBandCount.Controls.Add(this.radioNumberOfBandsVectorSize);
            this.pnlBandCount.Controls.Add(this.nudNumberOfBands);
            this.pnlBandCount.Controls.Add(this.radioNumberOfBandsCustom);
            this.pnlBandCount.Name = "pnlBandCount";
            // 
            // nudNumberOfBands
            // 
            resources.ApplyResources(this.nudNumberOfBands, "nudNumberOfBands");
            this.nudNumberOfBands.Maximum = new decimal(new int[] { 1000000000, 0, 0, 0 });
            this.nudNumberOfBands.Name = "nudNumberOfBands";
            this.nudNumberOfBands.ValueChanged += new EventHandler(this.OnBandCountChanged);
            // 
            // pnlMaxFreq
            // 
            resources.ApplyResources(this.pnlMaxFreq, "pnlMaxFreq");
            this.pnlMaxFreq.Controls.Add(this.nudMaxFreq);
            this.pnlMaxFreq.Controls.Add(this.lbMaxFreq);
            this.pnlMaxFreq.Controls.Add(this.radioComplete);
            this.pnlMaxFreq.Controls.Add(this.radioCustom);
            this.pnlMaxFreq.Name = "pnlMaxFreq";
            // 
            // nudMaxFreq
            // 
            this.nudMaxFreq.DecimalPlaces = 4;
            resources.ApplyResources(this.nudMaxFreq, "nudMaxFreq");
            this.nudMaxFreq.Maximum = new decimal(new int[] { 1000000000, 0, 0, 0 });
            this.nudMaxFreq.Name = "nudMaxFreq";
            this.nudMaxFreq.ValueChanged += new EventHandler(this.OnMaxFreqChanged);
            // 
            // pnlCfgType
            // 
            resources.ApplyResources(this.pnlCfgType, "pnlCfgType");
            this.pnlCfgType.Controls.Add(this.label1);
            this.pnlCfgType.Controls.Add(this.comboConfigurationType);
            this.pnlCfgType.Name = "pnlCfgType";
            // 
            // SimpleBandSettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pnlMaxFreq);
            this.Controls.Add(this.pnlBandCount);
            this.Controls.Add(this.pnlCfgType);
            this.Name = "SimpleBandSettingsControl";
            this.pnlBandCount.ResumeLayout(false);
            this.pnlBandCount.PerformLayout();
            ((ISupportInitialize)(this.nudNumberOfBands)).EndInit();
            this.pnlMaxFreq.ResumeLayout(false);
            this.pnlMaxFreq.PerformLayout();
            ((ISupportInitialize)(this.nudMaxFreq)).EndInit();
            this.pnlCfgType.ResumeLayout(false);
            this.pnlCfgType.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
