/*
 * Property page for the event table's alarm options. It copies acknowledgement flags and the
 * outgoing-alarm style between a shared EventTableSettings object and check boxes and color
 * buttons. LoadProperties fills the controls. The two CheckedChanged handlers enable dependent
 * controls only while their parent box is ticked. SaveProperties writes the flags back, updates
 * the style rule through SaveAlarmOutStyle, and, in defaults mode, also saves the settings to the
 * registry.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using qualelia.View.Utility;

namespace qualelia.View.EventTable.Dialogs
{
    /// <summary>
    /// Control to set alarm acknowledgement and outgoing alarm style options
    /// </summary>
    internal class ControlAlarms : UserControl, Utility.IViewPropertyControl2
    {
        readonly private EventTableSettings settings;

        /// <summary>
        /// When true, the page edits defaults: the style details are hidden and saving also writes
        /// to the registry.
        /// </summary>
        readonly private bool showDefaults;

        private IContainer components;
        private GroupBox gbStandard;
        private CheckBox cbLocalAck;
        private CheckBox cbAutoAck;
        private GroupBox gbStyle;
        private CheckBox cbUseOutStyle;
        private CheckBox cbItalic;
        private CheckBox cbBold;
        private Label lblFore;
        private ButtonColorEdit btnFore;
        private ButtonColorEdit btnBack;
        private Label lblBack;
        private Label label1;

        public ControlAlarms(EventTableSettings settings, bool showDefaults)
        {
            InitializeComponent();

            this.showDefaults = showDefaults;
            this.settings = settings;

            if(showDefaults)
            {
                // there is no default for these things
                cbBold.Visible = false; 
                cbItalic.Visible = false;
                btnBack.Visible = false;
                btnFore.Visible = false;
                lblBack.Visible = false;
                lblFore.Visible = false;
            }

            // Replaces the white colors set in InitializeComponent, so a page with no matching
            // rule shows window colors.
            btnBack.SelectedColor = SystemColors.Window;
            btnFore.SelectedColor = SystemColors.WindowText;

            cbBold.Checked = false;
            cbItalic.Checked = false;
        }

        private void cbLocalAck_CheckedChanged(object sender, EventArgs e)
        {
            // Auto-ack can only be chosen while local-ack is ticked.
            cbAutoAck.Enabled = cbLocalAck.Checked;
        }

        private void cbUseOutStyle_CheckedChanged(object sender, EventArgs e)
        {
            cbBold.Enabled = cbUseOutStyle.Checked;
            cbItalic.Enabled = cbUseOutStyle.Checked;
            btnFore.Enabled = cbUseOutStyle.Checked;
            btnBack.Enabled = cbUseOutStyle.Checked;
            lblFore.Enabled = cbUseOutStyle.Checked;
            lblBack.Enabled = cbUseOutStyle.Checked;
        }

        #region IViewPropertyControl Members

        /// <summary>
        /// Fills the controls from the settings. Auto-ack is set before local-ack, and auto-ack
        /// is left enabled only when local-ack is on. The style
        /// controls keep their constructor values when no matching rule is found.
        /// </summary>
        public void LoadProperties()
        {
            cbAutoAck.Checked = settings.AutoAck;
            cbLocalAck.Checked = settings.LocalAck;
            // Set explicitly because CheckedChanged fires only when Checked changes. If LocalAck
            // is false, the box stays unticked, the handler never runs, and auto-ack would
            // otherwise stay enabled.
            cbAutoAck.Enabled = cbLocalAck.Checked;
            cbUseOutStyle.Checked = settings.UseAlarmOutStyle;

            foreach (ColorRule cr in settings.ColorRules)
            {
                // The first rule with this display name and exactly one expression wins, because
                // of the break.
                if (cr.DisplayName == "__ALARMOUTSTYLE__" && cr.Expressions.Count == 1)
                {
                    btnBack.SelectedColor = cr.BackColor;
                    btnFore.SelectedColor = cr.ForeColor;
                    cbBold.Checked = cr.Bold;
                    cbItalic.Checked = cr.Italic;
                    break;
                }
            }
        }

        private void SaveAlarmOutStyle()
        {
            // The style values are copied onto the returned rule only when
            // settings.UseAlarmOutStyle is set.
            ColorRule cr = settings.SetAlarmOutgoingStyle(cbUseOutStyle.Checked);
            if (settings.UseAlarmOutStyle)
            {
                cr.ForeColor = btnFore.SelectedColor;
                cr.BackColor = btnBack.SelectedColor;
                cr.Bold = cbBold.Checked;
                cr.Italic = cbItalic.Checked;
            }
        }

        public void SaveProperties()
        {
            settings.AutoAck = cbAutoAck.Checked;
            settings.LocalAck = cbLocalAck.Checked;
            settings.UseAlarmOutStyle = cbUseOutStyle.Checked;

            // Must follow the UseAlarmOutStyle assignment above, since SaveAlarmOutStyle reads
            // that setting.
            SaveAlarmOutStyle();

            if(showDefaults)
            {
                settings.SaveToRegistry();
            }
        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }

        public void Selected()
        {
        }

        public void UnSelected()
        {
            // Leaving the page pushes the current style choices into the rule.
            SaveAlarmOutStyle();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and texts from the resource file.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ControlAlarms));
            this.gbStandard = new GroupBox();
            this.cbLocalAck = new CheckBox();
            this.cbAutoAck = new CheckBox();
            this.gbStyle = new GroupBox();
            this.btnFore = new ButtonColorEdit();
            this.btnBack = new ButtonColorEdit();
            this.lblBack = new Label();
            this.cbItalic = new CheckBox();
            this.cbBold = new CheckBox();
            this.lblFore = new Label();
            this.cbUseOutStyle = new CheckBox();
            this.label1 = new Label();
            this.gbStandard.SuspendLayout();
            this.gbStyle.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbStandard
            // 
            resources.ApplyResources(this.gbStandard, "gbStandard");
            this.gbStandard.Controls.Add(this.cbLocalAck);
            this.gbStandard.Controls.Add(this.cbAutoAck);
            this.gbStandard.Name = "gbStandard";
            this.gbStandard.TabStop = false;
            // 
            // cbLocalAck
            // 
            resources.ApplyResources(this.cbLocalAck, "cbLocalAck");
            this.cbLocalAck.Name = "cbLocalAck";
            this.cbLocalAck.UseVisualStyleBackColor = true;
            this.cbLocalAck.CheckedChanged += new EventHandler(this.cbLocalAck_CheckedChanged);
            // 
            // cbAutoAck
            // 
            resources.ApplyResources(this.cbAutoAck, "cbAutoAck");
            this.cbAutoAck.Name = "cbAutoAck";
            this.cbAutoAck.UseVisualStyleBackColor = true;
            // 
            // gbStyle
            // 
            resources.ApplyResources(this.gbStyle, "gbStyle");
            this.gbStyle.Controls.Add(this.label1);
            this.gbStyle.Controls.Add(this.btnFore);
            this.gbStyle.Controls.Add(this.btnBack);
            this.gbStyle.Controls.Add(this.lblBack);
            this.gbStyle.Controls.Add(this.cbItalic);
            this.gbStyle.Controls.Add(this.cbBold);
            this.gbStyle.Controls.Add(this.lblFore);
            this.gbStyle.Controls.Add(this.cbUseOutStyle);
            this.gbStyle.Name = "gbStyle";
            this.gbStyle.TabStop = false;
            // 
            // btnFore
            // 
            this.btnFore.AllowTransparant = false;
            this.btnFore.DifferentColors = false;
            resources.ApplyResources(this.btnFore, "btnFore");
            this.btnFore.Name = "btnFore";
            this.btnFore.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btnFore.UseVisualStyleBackColor = true;
            // 
            // btnBack
            // 
            this.btnBack.AllowTransparant = false;
            this.btnBack.DifferentColors = false;
            resources.ApplyResources(this.btnBack, "btnBack");
            this.btnBack.Name = "btnBack";
            this.btnBack.SelectedColor = Color.FromArgb(255, 255, 255);
            this.btnBack.UseVisualStyleBackColor = true;
            // 
            // lblBack
            // 
            resources.ApplyResources(this.lblBack, "lblBack");
            this.lblBack.Name = "lblBack";
            // 
            // cbItalic
            // 
            resources.ApplyResources(this.cbItalic, "cbItalic");
            this.cbItalic.Name = "cbItalic";
            this.cbItalic.UseVisualStyleBackColor = true;
            // 
            // cbBold
            // 
            resources.ApplyResources(this.cbBold, "cbBold");
            this.cbBold.Name = "cbBold";
            this.cbBold.UseVisualStyleBackColor = true;
            // 
            // lblFore
            // 
            resources.ApplyResources(this.lblFore, "lblFore");
            this.lblFore.Name = "lblFore";
            // 
            // cbUseOutStyle
            // 
            resources.ApplyResources(this.cbUseOutStyle, "cbUseOutStyle");
            this.cbUseOutStyle.Name = "cbUseOutStyle";
            this.cbUseOutStyle.UseVisualStyleBackColor = true;
            this.cbUseOutStyle.CheckedChanged += new EventHandler(this.cbUseOutStyle_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ControlAlarms
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.gbStandard);
            this.Controls.Add(this.gbStyle);
            this.Name = "ControlAlarms";
            this.gbStandard.ResumeLayout(false);
            this.gbStandard.PerformLayout();
            this.gbStyle.ResumeLayout(false);
            this.gbStyle.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
