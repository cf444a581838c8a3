/*
 * A modal dialog for choosing a time range, an alarms-only flag and a set of checked signals. The
 * constructor reads the settings' Pareto fields and the live signal ids, builds a checkbox signal
 * tree from the reader, and pre-checks signals. OnLoad pushes the stored range into the pickers
 * through SetRange, clamped to limitedRange when that range is non-empty. The OK handler keeps the
 * dialog open while the entered range is invalid. Callers read the result back through GetRange,
 * AlarmsOnly and GetSelectedSignalIds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using qualelia.Client.View;
using qualelia.HD.Client.Forms.HdSignalTree;
using qualelia.HD.Common;
using qualelia.Utilities.Interfaces;
using qualelia.View.HdQueries;
using qualelia.View.Utility;
using qualelia.View.Utility.Enums;
using System.Windows.Forms;
using qualelia.Utility;
using qualelia.View.EventTable.Properties;
using Icons.Gui.All;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Interfaces;
using qualelia.Utilities.Forms;
using DevExpress.Data.Extensions;

namespace qualelia.View.EventTable.Dialogs
{
    public class FormPareto : DisablableViewForm
    {
        private readonly HostType hostType;
        /// <summary>
        /// Created by the reader in the constructor and docked into pnlTree; GetSelectedSignalIds
        /// reads its check state.
        /// </summary>
        private readonly IHdSignalTreeWF signalTree;

        /// <summary>
        /// Working range taken from settings and possibly replaced in the constructor; SetRange
        /// copies it into the controls when the form loads.
        /// </summary>
        private readonly QueryRange range;
        /// <summary>
        /// Bounds for the selectable time; a value whose StartTicks is not below StopTicks means no
        /// bound, both here and in ApplyLimitedRange.
        /// </summary>
        private readonly TimeRangeUtc limitedRange;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox gbTimeRange;
        private System.Windows.Forms.RadioButton radioInfinite;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton radioLast;
        private System.Windows.Forms.DateTimePicker dtFrom;
        private System.Windows.Forms.NumericUpDown udLast;
        private System.Windows.Forms.ComboBox comboUnit;
        private System.Windows.Forms.DateTimePicker dtTo;
        private System.Windows.Forms.RadioButton radioFrom;
        private System.Windows.Forms.GroupBox gbSettings;
        private System.Windows.Forms.CheckBox cbAlarmsOnly;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Panel pnlTree;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lbEnd;
        private System.Windows.Forms.Label lbBegin;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;

        /// <summary>
        /// Configures the tree's mode and filters before checking signals, so checks apply to the
        /// tree in its final filtered state.
        /// </summary>
        internal FormPareto(IView v, HostType hostType, TimeRangeUtc limitedRange, EventTableSettings settings, IHdReaderWF reader)
            : base(v)
        {
            InitializeComponent();
            this.Icon = Ico.ParetoDiagram();

            this.hostType = hostType;
            this.limitedRange = limitedRange;

            this.range = settings.ParetoRange;
            // Outside From/To mode the stored Range is replaced by the last 14 days ending now, so
            // the date pickers start on a recent window.
            if (!this.range.FromTo)
            {
                long stop = DateTime.UtcNow.Ticks;
                this.range.Range = new TimeRangeUtc(stop - TimeSpan.FromDays(14).Ticks, stop, true);
            }

            if (this.range.IsVariable())
            {
                long start = DateTime.Today.Ticks;
                this.range = new QueryRange(false, true,
                    new TimeRangeUtc(start, start + TimeSpan.FromDays(1).Ticks - 1, false),
                    QueryRange.RangeUnit.Days);
                this.range.Span = TimeSpan.FromDays(14);
            }

            this.dtFrom.CustomFormat = TimeFormatter.FormatString;
            this.dtTo.CustomFormat = TimeFormatter.FormatString;

            IProfiler m_profiler = AppProfiler.CreateProfiler("");

            signalTree = reader.CreateSignalTree(false, HdTreeTypeFilter.Single, null, false);

            signalTree.BeginStateChange();
            signalTree.ShowCheckboxes = true;
            signalTree.SetComparer(new PdaSignalComparer());
            signalTree.LogicalFilter = HdTreeLogicalFilter.EventTable;
            signalTree.ContextOptions = HdTreeContextOptions.EventTable;
            // Mode and write filter come from the "Client" profile section, falling back to the
            // tree's current values when no entry exists.
            signalTree.Mode = (HdTreeMode)m_profiler.ReadProfileInt("Client", "HdTreeMode", (int)signalTree.Mode);
            signalTree.WriteStatusFilter = (HdTreeWriteFilter)m_profiler.ReadProfileInt("Client", "HdTreeWriteFilter", (int)signalTree.WriteStatusFilter);
            signalTree.EndStateChange();

            signalTree.ExpandAll(3);

            pnlTree.Controls.Add(signalTree.Control);
            signalTree.Control.Dock = DockStyle.Fill;

            // Only live ids that the event manager still knows are kept, so stale ids cannot reach
            // the tree's filter.
            var liveIds = new List<string>(settings.LiveIds.Count);
            foreach (var signalId in settings.LiveIds)
            {
                if (reader.EventManager.SignalExists(signalId))
                {
                    liveIds.Add(signalId);
                }
            }

            // The tree is restricted to the surviving ids unless the full live subset was
            // requested or none survived.
            if (settings.FullLiveSubset || liveIds.Count == 0 )
            {
                signalTree.SignalIdFilter = null;
            }
            else
            {
                signalTree.SignalIdFilter = new HashSet<string>(liveIds);
            }

            if (settings.UseFilters)
            {
                signalTree.UpdateInfoFieldFilter(settings.InfoFieldFilters);
            }

            // Checks every signal when live signals are wanted and some exist; otherwise it
            // restores the previously saved signal selection.
            if (settings.ParetoUseLiveSignals && liveIds.Count > 0)
            {
                signalTree.CheckAll();
            }
            else
            {
                signalTree.CheckSignalIds(settings.ParetoSignals, true);
            }

            this.cbAlarmsOnly.Checked = settings.ParetoAlarmsOnly;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            QueryRange range = GetRange();
            if (!range.Range.IsValid())
            {
                this.DialogResult = DialogResult.None;
                MessageBox.Show(this, Resources.InvalidTimeRange, Resources.InvalidParetoRange, MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Handlers are attached after SetRange so that filling in the pickers and udLast does
            // not switch the radio buttons.
            SetRange(range);

            this.dtFrom.ValueChanged += OnDateFromToChanged;
            this.dtTo.ValueChanged += OnDateFromToChanged;
            this.udLast.ValueChanged += OnLastTimeChanged;
        }

        /// <summary>
        /// Editing the count selects "last" mode, and editing either date selects From/To mode.
        /// </summary>
        private void OnLastTimeChanged(object sender, EventArgs e)
        {
            this.radioLast.Checked = true;
        }

        private void OnDateFromToChanged(object sender, EventArgs e)
        {
            this.radioFrom.Checked = true;
        }

        /// <summary>
        /// Pulls qRange inside lr while keeping its length where possible. With lr [100,200]:
        /// [50,80] becomes [100,130]; [250,300] becomes [150,200]; [180,260] becomes [120,200];
        /// [90,300] becomes [100,200]. A range already inside is rewritten unchanged, and an empty
        /// lr leaves qRange untouched.
        /// </summary>
        public static void ApplyLimitedRange(QueryRange qRange, TimeRangeUtc lr)
        {
            if (lr.StartTicks < lr.StopTicks)
            {
                long newStart = qRange.Range.StartTicks;
                long newStop = qRange.Range.StopTicks;

                long span = newStop - newStart;

                if (newStart < lr.StartTicks)
                {
                    newStart = lr.StartTicks;
                    // The length is capped at lr's width, so the stop never passes lr.StopTicks.
                    newStop = newStart + Math.Min(span, lr.StopTicks - lr.StartTicks);
                }
                else if (newStart > lr.StopTicks)
                {
                    newStop = lr.StopTicks;
                    // Both this branch and the next pin the stop to the bound and move the start
                    // back by the span, never before lr.StartTicks.
                    newStart = Math.Max(lr.StartTicks, newStop - span);
                }
                else if (newStop > lr.StopTicks)
                {
                    newStop = lr.StopTicks;
                    newStart = Math.Max(lr.StartTicks, newStop - span);
                }

                qRange.Range = new TimeRangeUtc(newStart, newStop, true);
            }
        }

        private void SetRange(QueryRange qRange)
        {
            // With a bound, the pickers are limited to it and its ends are shown as labels;
            // without one, those four labels are hidden.
            if (limitedRange.StartTicks < limitedRange.StopTicks)
            {
                ApplyLimitedRange(qRange, limitedRange);

                // new DateTime(ticks) has Kind Unspecified, which ToLocalTime treats as UTC, so
                // UTC ticks become local picker limits.
                this.dtFrom.MinDate = new DateTime(limitedRange.StartTicks).ToLocalTime();
                this.dtTo.MinDate = new DateTime(limitedRange.StartTicks).ToLocalTime();
                this.dtFrom.MaxDate = new DateTime(limitedRange.StopTicks).ToLocalTime();
                this.dtTo.MaxDate = new DateTime(limitedRange.StopTicks).ToLocalTime();
                this.radioInfinite.Text = qualelia.View.EventTable.Properties.Resources.AvailableTimeRange;
                this.lbBegin.Text = TimeFormatter.FormatTime(limitedRange.StartTicks);
                this.lbEnd.Text = TimeFormatter.FormatTime(limitedRange.StopTicks);
            }
            else
            {
                this.lbBegin.Visible = false;
                this.lbEnd.Visible = false;
                this.label1.Visible = false;
                this.label3.Visible = false;
            }

            this.radioFrom.Checked = qRange.FromTo;
            this.radioInfinite.Checked = qRange.Infinite;
            this.radioLast.Checked = !qRange.Infinite && !qRange.FromTo;

            // Values are clamped into the picker's MinDate..MaxDate, because assigning a value
            // outside that range throws. They are set only once the handle exists.
            if (dtFrom.IsHandleCreated)
                this.dtFrom.Value = new DateTime(Math.Min(this.dtFrom.MaxDate.Ticks, Math.Max(this.dtFrom.MinDate.Ticks, qRange.Range.StartTimeLocal.Ticks)), DateTimeKind.Local);
            if (dtTo.IsHandleCreated)
                this.dtTo.Value = new DateTime(Math.Min(this.dtTo.MaxDate.Ticks, Math.Max(this.dtTo.MinDate.Ticks, qRange.Range.StopTimeLocal.Ticks)), DateTimeKind.Local);

            // Converts the span into the selected unit, using 7 days per week and 30.5 per month:
            // a 61-day span in Months gives 2. 14 remains if the unit matches no case.
            double thespan = 14.0;
            switch (qRange.Unit)
            {
                case QueryRange.RangeUnit.Minutes:
                    thespan = qRange.Span.TotalMinutes;
                    break;
                case QueryRange.RangeUnit.Hours:
                    thespan = qRange.Span.TotalHours;
                    break;
                case QueryRange.RangeUnit.Days:
                    thespan = qRange.Span.TotalDays;
                    break;
                case QueryRange.RangeUnit.Weeks:
                    thespan = qRange.Span.TotalDays / 7.0;
                    break;
                case QueryRange.RangeUnit.Months:
                    thespan = qRange.Span.TotalDays / 30.5;
                    break;
            }

            // This relies on the combo's item order matching the RangeUnit values.
            this.comboUnit.SelectedIndex = (int)qRange.Unit;
            // Clamped to udLast's 1..9999 range, since NumericUpDown rejects values outside
            // Minimum..Maximum.
            this.udLast.Value = Math.Max(udLast.Minimum, Math.Min(udLast.Maximum, new decimal(thespan)));
        }

        /// <summary>
        /// Builds a new range from the controls, the reverse of SetRange. Local picker values
        /// become UTC ticks, and the count times the unit gives Span: 3 Weeks becomes 21 days and 2
        /// Months becomes 61 days.
        /// </summary>
        internal QueryRange GetRange()
        {
            QueryRange qRange = new QueryRange();
            qRange.FromTo = radioFrom.Checked;
            qRange.Infinite = radioInfinite.Checked;
            qRange.Unit = (QueryRange.RangeUnit)comboUnit.SelectedIndex;
            qRange.Range = new TimeRangeUtc(dtFrom.Value.ToUniversalTime().Ticks, dtTo.Value.ToUniversalTime().Ticks, true);
            TimeSpan lspan = TimeSpan.FromDays(14.0);
            double thespan = decimal.ToDouble(this.udLast.Value);
            switch (qRange.Unit)
            {
                case QueryRange.RangeUnit.Minutes:
                    lspan = TimeSpan.FromMinutes(thespan);
                    break;
                case QueryRange.RangeUnit.Hours:
                    lspan = TimeSpan.FromHours(thespan);
                    break;
                case QueryRange.RangeUnit.Days:
                    lspan = TimeSpan.FromDays(thespan);
                    break;
                case QueryRange.RangeUnit.Weeks:
                    lspan = TimeSpan.FromDays(thespan*7);
                    break;
                case QueryRange.RangeUnit.Months:
                    lspan = TimeSpan.FromDays(thespan * 30.5);
                    break;
            }
            qRange.Span = lspan;
            return qRange;
        }

        internal bool AlarmsOnly
        {
            get { return cbAlarmsOnly.Checked; }
        }

        /// <summary>
        /// Returns null when every signal is checked, otherwise the checked ids as a new list.
        /// </summary>
        internal List<string> GetSelectedSignalIds()
        {
            if (signalTree.IsAllChecked())
            {
                return null;
            }
            else
            {
                return signalTree.GetCheckedSignalIds("", true).ToList();
            }
        }

        /// <summary>
        /// Only the OK button follows the enable state; Cancel stays usable.
        /// </summary>
        public override void EnableOrDisable(bool bEnable)
        {
            this.btnOk.Enabled = bEnable;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: udLast allows 1..9999 and starts at 1, the combo gets five unit items,
        /// and OK and Cancel act as the form's Accept and Cancel buttons.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormPareto));
            this.gbTimeRange = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.lbEnd = new System.Windows.Forms.Label();
            this.lbBegin = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.radioFrom = new System.Windows.Forms.RadioButton();
            this.dtTo = new System.Windows.Forms.DateTimePicker();
            this.comboUnit = new System.Windows.Forms.ComboBox();
            this.udLast = new System.Windows.Forms.NumericUpDown();
            this.dtFrom = new System.Windows.Forms.DateTimePicker();
            this.radioLast = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.radioInfinite = new System.Windows.Forms.RadioButton();
            this.gbSettings = new System.Windows.Forms.GroupBox();
            this.cbAlarmsOnly = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pnlTree = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.gbTimeRange.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udLast)).BeginInit();
            this.gbSettings.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbTimeRange
            // 
            this.gbTimeRange.Controls.Add(this.label3);
            this.gbTimeRange.Controls.Add(this.lbEnd);
            this.gbTimeRange.Controls.Add(this.lbBegin);
            this.gbTimeRange.Controls.Add(this.label1);
            this.gbTimeRange.Controls.Add(this.radioFrom);
            this.gbTimeRange.Controls.Add(this.dtTo);
            this.gbTimeRange.Controls.Add(this.comboUnit);
            this.gbTimeRange.Controls.Add(this.udLast);
            this.gbTimeRange.Controls.Add(this.dtFrom);
            this.gbTimeRange.Controls.Add(this.radioLast);
            this.gbTimeRange.Controls.Add(this.label2);
            this.gbTimeRange.Controls.Add(this.radioInfinite);
            resources.ApplyResources(this.gbTimeRange, "gbTimeRange");
            this.gbTimeRange.Name = "gbTimeRange";
            this.gbTimeRange.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // lbEnd
            // 
            resources.ApplyResources(this.lbEnd, "lbEnd");
            this.lbEnd.Name = "lbEnd";
            // 
            // lbBegin
            // 
            resources.ApplyResources(this.lbBegin, "lbBegin");
            this.lbBegin.Name = "lbBegin";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // radioFrom
            // 
            resources.ApplyResources(this.radioFrom, "radioFrom");
            this.radioFrom.Name = "radioFrom";
            this.radioFrom.TabStop = true;
            this.radioFrom.UseVisualStyleBackColor = true;
            // 
            // dtTo
            // 
            this.dtTo.Checked = false;
            this.dtTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            resources.ApplyResources(this.dtTo, "dtTo");
            this.dtTo.Name = "dtTo";
            // 
            // comboUnit
            // 
            this.comboUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboUnit.FormattingEnabled = true;
            this.comboUnit.Items.AddRange(new object[] {
            resources.GetString("comboUnit.Items"),
            resources.GetString("comboUnit.Items1"),
            resources.GetString("comboUnit.Items2"),
            resources.GetString("comboUnit.Items3"),
            resources.GetString("comboUnit.Items4")});
            resources.ApplyResources(this.comboUnit, "comboUnit");
            this.comboUnit.Name = "comboUnit";
            // 
            // udLast
            // 
            resources.ApplyResources(this.udLast, "udLast");
            this.udLast.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.udLast.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.udLast.Name = "udLast";
            this.udLast.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // dtFrom
            // 
            this.dtFrom.Checked = false;
            this.dtFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            resources.ApplyResources(this.dtFrom, "dtFrom");
            this.dtFrom.Name = "dtFrom";
            // 
            // radioLast
            // 
            resources.ApplyResources(this.radioLast, "radioLast");
            this.radioLast.Name = "radioLast";
            this.radioLast.TabStop = true;
            this.radioLast.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // radioInfinite
            // 
            resources.ApplyResources(this.radioInfinite, "radioInfinite");
            this.radioInfinite.Name = "radioInfinite";
            this.radioInfinite.TabStop = true;
            this.radioInfinite.UseVisualStyleBackColor = true;
            // 
            // gbSettings
            // 
            this.gbSettings.Controls.Add(this.cbAlarmsOnly);
            resources.ApplyResources(this.gbSettings, "gbSettings");
            this.gbSettings.Name = "gbSettings";
            this.gbSettings.TabStop = false;
            // 
            // cbAlarmsOnly
            // 
            resources.ApplyResources(this.cbAlarmsOnly, "cbAlarmsOnly");
            this.cbAlarmsOnly.Name = "cbAlarmsOnly";
            this.cbAlarmsOnly.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.pnlTree);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // pnlTree
            // 
            resources.ApplyResources(this.pnlTree, "pnlTree");
            this.pnlTree.Name = "pnlTree";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnOk);
            this.panel1.Controls.Add(this.btnCancel);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // FormPareto
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.gbSettings);
            this.Controls.Add(this.gbTimeRange);
            this.Name = "FormPareto";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.gbTimeRange.ResumeLayout(false);
            this.gbTimeRange.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udLast)).EndInit();
            this.gbSettings.ResumeLayout(false);
            this.gbSettings.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
