/*
 * Edits an IMultiHdQuery in place before it is run: the values of its variables, its time range,
 * and an optional view of its queries. The constructor sets a default range when the current one
 * is variable and builds a hidden QueryControl. OnLoad fills the range controls, name and one
 * editor row per variable, and only then hooks the change handlers. OnLayout positions the
 * variable rows, and the OK handler writes variables and range back into the input, keeping the
 * dialog open when the range is invalid.
 */
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Common;
using qualelia.HD.Common.Query;
using qualelia.Utilities.Forms;
using qualelia.View.HdQueries.Controls;
using qualelia.View.HdQueries.Properties;
using qualelia.View.Utility;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace qualelia.View.HdQueries.Dialogs
{
    public partial class QueryVariablesForm : DisablableViewForm
    {
        /// <summary>
        /// Shared with the caller and changed directly: the constructor may replace its Range, and
        /// OK writes variables and range into it.
        /// </summary>
        private readonly IMultiHdQuery input;
        private readonly QueryControl ctrlQuery;

        /// <summary>
        /// With showRange false, the range group is hidden and the form shrinks by its height. With
        /// bLimitedRange, the infinite option is relabelled and the input range's bounds are shown
        /// in lbBegin and lbEnd.
        /// </summary>
        public QueryVariablesForm(Client.View.IView v, QueryType queryType, IMultiHdQuery input, bool showRange, IHdReaderWF reader,bool bLimitedRange=false,string storeName=null)
            : base(v)
        {
            this.input = input;
            this.InitializeComponent();
            this.InitializeIcons();

            //Set initial range
            if (input.Range.IsVariable())
            {
                // The default covers today from its first tick to its last (y + 1 day − 1 tick),
                // with a 14-day span in days.
                var y = DateTime.Today.Ticks;
                var timeRange = new TimeRangeUtc(y, y + TimeSpan.FromDays(1).Ticks - 1, false);

                var range = new QueryRange(false, true, timeRange, QueryRange.RangeUnit.Days);
                range.Span = TimeSpan.FromDays(14);

                input.Range = range;
            }

            if (!showRange)
            {
                this.gbRange.Visible = false;
                this.Size = new Size(this.Width, this.Height - this.gbRange.Height);
            }

            dtFrom.CustomFormat = TimeFormatter.FormatString;
            dtTo.CustomFormat = TimeFormatter.FormatString;

            //Load query
            ctrlQuery = new QueryControl(queryType,reader,false);
            ctrlQuery.SetQueries(input.Queries);
            ctrlQuery.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ctrlQuery.AutoSize = true;
            // The query panel starts collapsed, and gbQuery is shrunk by the panel height to
            // match. btnQuery_Click later expands or collapses both.
            pnlQuery.Visible = false;
            this.pnlQuery.Controls.Add( ctrlQuery);
            this.gbQuery.Height -= pnlQuery.Height;

            AutoSelectionHelper.Register( this.Controls);
            if (bLimitedRange)
            {
                radioInfinite.Text = Resources.AvailableTimerange;
                // Reads input.Range after the default above may have replaced it.
                lbBegin.Text = TimeFormatter.FormatTime(input.Range.Range.StartTicks);
                lbEnd.Text = TimeFormatter.FormatTime(input.Range.Range.StopTicks);
            }


            label1.Visible = bLimitedRange;
            lbBegin.Visible = bLimitedRange;
            lbEnd.Visible = bLimitedRange;
            label3.Visible = bLimitedRange;
        }

        private void InitializeIcons()
        {
            this.Icon = qualelia.View.Utility.Properties.Resources.braces;
            btnQuery.Image = Icons.Gui.All.Images.SqlQuestionmark(16);
        }

        /// <summary>
        /// The count for the "last" option is the span divided by the unit's length, with a month
        /// taken as 30.5 days; e.g. 61 days in Months gives 2. Dates are clamped to each picker's
        /// MinDate/MaxDate before assignment.
        /// </summary>
        private void SetRange(QueryRange qRange)
        {
            radioFrom.Checked = qRange.FromTo;
            radioInfinite.Checked = qRange.Infinite;
            radioLast.Checked = !qRange.Infinite && !qRange.FromTo;


            if (dtFrom.IsHandleCreated)
                dtFrom.Value = new DateTime(Math.Min(dtFrom.MaxDate.Ticks, Math.Max(dtFrom.MinDate.Ticks, qRange.Range.StartTimeLocal.Ticks)), DateTimeKind.Local);

            if (dtTo.IsHandleCreated)
                dtTo.Value = new DateTime(Math.Min(dtTo.MaxDate.Ticks, Math.Max(dtTo.MinDate.Ticks, qRange.Range.StopTimeLocal.Ticks)), DateTimeKind.Local);

            double lastAmount = 14;
            if (qRange.Unit == QueryRange.RangeUnit.Minutes) lastAmount = qRange.Span.TotalMinutes;
            if (qRange.Unit == QueryRange.RangeUnit.Hours) lastAmount = qRange.Span.TotalHours;
            if (qRange.Unit == QueryRange.RangeUnit.Days) lastAmount = qRange.Span.TotalDays;
            if (qRange.Unit == QueryRange.RangeUnit.Weeks) lastAmount = qRange.Span.TotalDays / 7;
            if (qRange.Unit == QueryRange.RangeUnit.Months) lastAmount = qRange.Span.TotalDays / 30.5;

            // Relies on the combo items being in the same order as RangeUnit; GetRange casts the
            // index back the same way.
            comboUnit.SelectedIndex = (int)qRange.Unit;
            // Clamped to the 1–9999 range set in the designer, so a span of 30 minutes shown in
            // Hours (0.5) becomes 1.
            udLast.Value = Math.Max(udLast.Minimum, Math.Min(udLast.Maximum, new decimal(lastAmount)));
        }
        /// <summary>
        /// Fills every field whatever option is checked, so the dates and the count are kept even
        /// when another mode is chosen. Picker values are local time and are converted to UTC
        /// ticks.
        /// </summary>
        private QueryRange GetRange()
        {
            QueryRange range = new QueryRange();

            range.FromTo = radioFrom.Checked;
            range.Infinite = radioInfinite.Checked;
            range.Unit = (QueryRange.RangeUnit)comboUnit.SelectedIndex;

            range.Range = new TimeRangeUtc(dtFrom.Value.ToUniversalTime().Ticks, dtTo.Value.ToUniversalTime().Ticks, true);

            // Stays 14 days if the selected index matches no unit, for example −1 with nothing
            // selected. For example, 3 Weeks gives 21 days and 2 Months gives 61 days.
            TimeSpan span = TimeSpan.FromDays(14);
            double lastAmount = decimal.ToDouble(udLast.Value);
            if (range.Unit == QueryRange.RangeUnit.Minutes)
                span = TimeSpan.FromMinutes(lastAmount);
            if (range.Unit == QueryRange.RangeUnit.Hours)
                span = TimeSpan.FromHours(lastAmount);
            if (range.Unit == QueryRange.RangeUnit.Days)
                span = TimeSpan.FromDays(lastAmount);
            if (range.Unit == QueryRange.RangeUnit.Weeks)
                span = TimeSpan.FromDays(lastAmount * 7);
            if (range.Unit == QueryRange.RangeUnit.Months)
                span = TimeSpan.FromDays(lastAmount * 30.5);
            range.Span = span;

            return range;
        }

        /// <summary>
        /// Adds one label and editor pair per distinct type-plus-name key to gbParam, in that
        /// order. OnLayout pairs the nth label with the nth editor.
        /// </summary>
        private void LoadVariables(List<VariableExpression> variables)
        {
            int variablesHeight = 0;
            HashSet<string> processedVariables = new HashSet<string>();

            SuspendLayout();

            foreach (VariableExpression var in variables)
            {
                // The key includes the type, so one name used as both Text and Float gets two
                // rows.
                if (processedVariables.Contains(var.Value.Type + "_" + var.Name))
                    continue;

                processedVariables.Add(var.Value.Type + "_" + var.Name);

                Label title = new Label();
                title.AutoSize = true;
                title.Text = var.Name + " : ";
                title.TextAlign = ContentAlignment.MiddleLeft;

                Control control = null;
                if (var.Value.Type == FieldType.Float)
                {
                    FormattedNumericUpDown numeric = new FormattedNumericUpDown();
                    numeric.Minimum = -Decimal.MaxValue;
                    numeric.Maximum = Decimal.MaxValue;
                    numeric.Increment = 1;
                    numeric.DecimalPlaces = 3;
                    numeric.Value = 0;
                    // new decimal(float) throws for NaN, infinity or values beyond decimal's
                    // range; the editor then keeps 0.
                    try
                    {
                        numeric.Value = new decimal(var.Value.Float);
                    }
                    catch { }
                    control = numeric;
                }
                else if (var.Value.Type == FieldType.Text)
                {
                    TextBox textBox = new TextBox();
                    textBox.Text = var.Value.Text;
                    control = textBox;
                }

                title.Height = control.Height;


                gbParam.Controls.Add(title);

                control.Width = 150;
                // The name in Tag is how SaveVariables maps the editor back to its variables.
                control.Tag = var.Name;
                gbParam.Controls.Add(control);

                variablesHeight += control.Height;
            }
            // Grows the form by the summed editor heights.
            this.Height = this.Height + variablesHeight;
            ResumeLayout();
            PerformLayout();
        }
        /// <summary>
        /// Every variable whose name equals an editor's Tag and whose type matches that editor gets
        /// its value, including duplicates skipped in LoadVariables.
        /// </summary>
        private void SaveVariables()
        {
            List<VariableExpression> variables = input.GetVariables();

            foreach (Control c in gbParam.Controls)
            {
                TextBox tb = c as TextBox;
                if (tb != null)
                {
                    foreach (VariableExpression var in variables)
                    {
                        if (var.Value.Type == FieldType.Text && var.Name == tb.Tag as string)
                        {
                            var.Value.Text = tb.Text;
                        }
                    }
                }

                NumericUpDown nud = c as NumericUpDown;
                if (nud != null)
                {
                    foreach (VariableExpression var in variables)
                    {
                        if (var.Value.Type == FieldType.Float && var.Name == nud.Tag as string)
                        {
                            // Narrows the decimal to float, so digits beyond float precision are
                            // lost.
                            var.Value.Float = Convert.ToSingle(nud.Value);
                        }
                    }
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            //Load range
            SetRange(input.Range);

            //Load name
            tbQueryName.Text = input.FullName;


            //Load group parameters
            List<VariableExpression> variables = input.GetVariables();
            if (variables.Count > 0)
                LoadVariables(variables);
            else
            {
                // With no variables the parameter group is hidden and the form shrinks by its
                // height.
                this.gbParam.Visible = false;
                this.Size = new Size(this.Width, this.Height - this.gbParam.Height);
            }

            // Subscribed after SetRange so that filling the pickers and count does not itself
            // switch the selected range option.
            dtFrom.ValueChanged += OnDateFromToChanged;
            dtTo.ValueChanged += OnDateFromToChanged;
            udLast.ValueChanged += OnLastTimeChanged;
        }

        /// <summary>
        /// Changing the count selects the "last" option; changing either date selects the from/to
        /// option below.
        /// </summary>
        void OnLastTimeChanged(object sender, EventArgs e)
        {
            radioLast.Checked = true;
        }

        void OnDateFromToChanged(object sender, EventArgs e)
        {
            radioFrom.Checked = true;
        }

        /// <summary>
        /// Labels and editors form two columns, each stacked in the order they were added. The pair
        /// is centred with a 20 px gap; e.g. a gbParam width of 400, widest label 80 and widest
        /// editor 150 give startLeft 75 and startControl 175. Rows start at y=20 and step by the
        /// tallest editor plus 5.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            int maxLabelWidth = 0;
            int maxControlWidth = 0;
            int maxControlHeight = 0;
            foreach (Control c in gbParam.Controls)
            {
                if (c is Label)
                {
                    maxLabelWidth = Math.Max(maxLabelWidth, c.Width);
                }
                else
                {
                    maxControlWidth = Math.Max(maxControlWidth, c.Width);
                    maxControlHeight = Math.Max(maxControlHeight, c.Height);
                }
            }
            int startLeft = (gbParam.Width - (maxLabelWidth + maxControlWidth + 20)) / 2;
            int startControl = startLeft + maxLabelWidth + 20;

            int startTop = 20;
            int startTopControl = 20;
            foreach (Control c in gbParam.Controls)
            {
                if (c is Label)
                {
                    c.Location = new Point(startLeft, startTop);
                    startTop += maxControlHeight + 5;
                }
                else
                {
                    c.Location = new Point(startControl, startTopControl);
                    startTopControl += maxControlHeight + 5;

                }

            }
        }

        private void gbParam_Paint(object sender, PaintEventArgs e)
        {
            // Draws the icon 5 px left of each label, centred vertically on it.
            Image im = qualelia.View.Utility.Properties.Resources.braces_16;
            foreach (Control c in gbParam.Controls)
                if (c is Label)
                {
                    e.Graphics.DrawImage(im, c.Left - im.Width - 5, c.Top + (c.Height - im.Height) / 2);
                }
        }

        /// <summary>
        /// Variables are saved even when the range turns out invalid. The range is written into the
        /// input before it is checked, so the input then holds the invalid range too.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            SaveVariables();
            if (gbRange.Visible)
            {
                this.input.Range = this.GetRange();
                var range = this.input.Range;
                if (!range.Range.IsValid())
                {
                    // Cancels the OK result that btnOk's DialogResult would set, so the form stays
                    // open.
                    DialogResult = DialogResult.None;
                    MessageBox.Show(this, Resources.InvalidTimeRange, Resources.InvalidQueryRange, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void btnQuery_Click(object sender, EventArgs e)
        {
            this.SuspendLayout();
            // Collapsing or expanding changes both gbQuery and the form by the QueryControl
            // height, keeping them in step.
            if (pnlQuery.Visible)
            {
                pnlQuery.Visible = false;
                gbQuery.Height -= ctrlQuery.Height;
                this.Height -= ctrlQuery.Height;
            }
            else
            {
                this.Height += ctrlQuery.Height;
                gbQuery.Height += ctrlQuery.Height;
                pnlQuery.Visible = true;
            }
            this.ResumeLayout();
            this.PerformLayout();
        }

        private void pnlQuery_SizeChanged(object sender, EventArgs e)
        {
            if (ctrlQuery != null)
            {
                // Centres the QueryControl horizontally at the top of the panel; the null check
                // covers SizeChanged events raised before the constructor creates it.
                ctrlQuery.Location = new Point((pnlQuery.Width - ctrlQuery.Width) / 2, 0);
            }
        }

        private void gbRange_SizeChanged(object sender, EventArgs e)
        {
            // Centres the range panel using gbQuery's width, keeping its current top.
            pnlRange.Location = new Point((gbQuery.Width - pnlRange.Width) / 2, pnlRange.Top);
        }

        /// <summary>
        /// Only the OK button is toggled; Cancel and the editors stay usable.
        /// </summary>
        public override void EnableOrDisable(bool bEnable)
        {
            btnOk.Enabled = bEnable;
        }
    }
}
