/*
 * Builds an evenly spaced set of axis ticks from a count, a min-max range and a labelling choice,
 * and previews them in a read-only grid. The constructor clones the incoming settings twice,
 * bounds the range spinners by the axis's manual min and max, empties the working tick list and
 * binds the grid to it. Each input handler then calls GenerateTicks, which rebuilds that list in
 * place and refreshes the grid. On OK the generated ticks are appended after the ticks of the
 * untouched clone, and that combined list becomes newSettings' tick list, which callers read
 * through the public field.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using qualelia.View.Utility;

namespace qualelia.View.Orbit.Dialogs
{
    //**********************************************************************
    /// <summary>
    /// Widget to generate ticks on an axis
    /// </summary>
    internal partial class FormGenerateTicks : DisablableForm
    {
        /// <summary>
        /// Copy of the settings as passed in; on OK its tick list receives the generated ticks, so
        /// the ticks that existed before come first.
        /// </summary>
        private readonly AxisBaseSettings oldSettings;
        /// <summary>
        /// Working copy whose tick list backs the grid while the dialog is open and holds the final
        /// result after OK.
        /// </summary>
        public AxisBaseSettings newSettings;

        /// <summary>
        /// Scratch values that GenerateTicks reads back from the controls on each call.
        /// </summary>
        private double rangeMin;
        private double rangeMax;
        private double range;
        private string iterationLabel;
        private double interval;
        private int amountTicks;

        /// <summary>
        /// Stays false while the constructor assigns control values, because each assignment fires
        /// a handler that calls GenerateTicks.
        /// </summary>
        private readonly bool bConstructionDone = false;

        private readonly GridView tickView;

        //------------------------------------------------------------
        public FormGenerateTicks(AxisBaseSettings settings)
        {
            InitializeComponent();
            InitializeFormIcon();
            tickView = gridControlTicks.MainView as GridView;
            repositoryItemSpinEdit1.DisplayFormat.FormatType = FormatType.Numeric;
            // Important to set this, because if default value of 0 lies outside the min-max of AbscissAxis, no position will
            // be displayed, even if it falls within the set min-max!
            oldSettings = settings.Clone();
            newSettings = settings.Clone();
            // Bounds are set before the values below so that ManualMin and ManualMax fall inside
            // each spinner's range when assigned.
            numUpDownMaxGen.Maximum = (decimal)settings.ManualMax;
            numUpDownMaxGen.Minimum = (decimal)settings.ManualMin;
            numUpDownMinGen.Maximum = (decimal)settings.ManualMax;
            numUpDownMinGen.Minimum = (decimal)settings.ManualMin;

            numericUpDownMaxPos.Maximum = (decimal)settings.ManualMax;
            numericUpDownMaxPos.Minimum = (decimal)settings.ManualMin;
            numericUpDownMinPos.Maximum = (decimal)settings.ManualMax;
            numericUpDownMinPos.Minimum = (decimal)settings.ManualMin;

            // These assignments fire their handlers, which still update the grid spin editor's
            // bounds, but GenerateTicks returns at once until the flag is set.
            numUpDownAmount.Value = 5;
            numUpDownMinGen.Value = (decimal)settings.ManualMin;
            numUpDownMaxGen.Value = (decimal)settings.ManualMax;
            numericUpDownMinPos.Value = (decimal)settings.ManualMin;
            numericUpDownMaxPos.Value = (decimal)settings.ManualMax;
            rbBaseName.Checked = false;
            rbUsePosition.Checked = true;

            // The BindingList wraps this same list, so the in-place changes made by GenerateTicks
            // appear after RefreshDataSource.
            newSettings.TickList.ticks.Clear();
            gridControlTicks.DataSource = new BindingList<DoubleTick>(newSettings.TickList.ticks);
            bConstructionDone = true;
            GenerateTicks();

            AutoSelectionHelper.Register(Controls);
        }

        //------------------------------------------------------------
        private void InitializeFormIcon()
        {
            Icon = Icons.Gui.All.Ico.ChartGraph();
        }

        //------------------------------------------------------------
        private void rbBaseName_CheckedChanged(object sender, EventArgs e)
        {
            GenerateTicks();
        }

        //------------------------------------------------------------
        private void GenerateTicks()
        {
            // Example: 5 ticks from 0 to 10 give range 10 and interval 10 / 4 = 2.5, so ticks sit
            // at 0, 2.5, 5, 7.5 and 10; with the base-name option, label "tick" and start value 1,
            // they are named "tick 1" to "tick 5".
            if (!bConstructionDone) return;
            amountTicks = (int)numUpDownAmount.Value;
            rangeMin = (double)numUpDownMinGen.Value;
            rangeMax = (double)numUpDownMaxGen.Value;
            if (!string.IsNullOrEmpty(tbTickLabel.Text))
                iterationLabel = tbTickLabel.Text;
            else
                iterationLabel = "tick";
            if (rangeMax > rangeMin)
            {
                range = (rangeMax - rangeMin);
            }
            else
            {
                // Pulling the max spinner down to the min fires numUpDownMax_ValueChanged if the
                // value changes, which re-enters this method once with equal bounds.
                range = 0;
                numUpDownMaxGen.Value = numUpDownMinGen.Value;
            }
            // Both branches divide by amountTicks - 1 so the first tick lands on rangeMin and the
            // last on rangeMax; with one tick the interval is zero, and with zero ticks the loop
            // adds nothing.
            if (amountTicks > 1)
            {
                if (amountTicks % 2 == 0)
                {
                    interval = (double)(range / (amountTicks - 1));
                }
                else
                {
                    interval = (double)(range / (amountTicks - 1));
                }
            }
            else
                interval = 0;

            newSettings.TickList.ticks.Clear();
            for (int i = 0; i < amountTicks; ++i)
            {
                // The label is either the position formatted with the chosen number of decimals
                // ("f2" for 2) or the base label followed by the index offset by the start value.
                if (rbUsePosition.Checked)
                    newSettings.TickList.ticks.Add(new DoubleTick(0, (rangeMin + (i * interval)), (rangeMin + (i * interval)).ToString("f" + numDecimalPlaces.Value.ToString())));
                else
                    newSettings.TickList.ticks.Add(new DoubleTick(0, (rangeMin + (i * interval)), iterationLabel + " " + (i + (int)numUpDownStartValue.Value).ToString()));
            }
            tickView.LayoutChanged();
            gridControlTicks.RefreshDataSource();
        }

        //------------------------------------------------------------
        private void btnOkay_Click(object sender, EventArgs e)
        {
            // The grid's bound tick list is copied into a new List before it is appended to the
            // original ticks; newSettings then shares that combined list object.
            oldSettings.TickList.ticks.AddRange(new System.Collections.Generic.List<DoubleTick>(gridControlTicks.DataSource as System.Collections.Generic.IEnumerable<DoubleTick>));
            newSettings.TickList.ticks = oldSettings.TickList.ticks;
            this.DialogResult = DialogResult.OK;
        }

        //------------------------------------------------------------
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        //------------------------------------------------------------
        private void numUpDownMin_ValueChanged(object sender, EventArgs e)
        {
            // Keeps the grid spin editor's bounds in step with the generation range.
            repositoryItemSpinEdit1.MinValue = numUpDownMinGen.Value;
            GenerateTicks();
        }

        //------------------------------------------------------------
        private void numUpDownMax_ValueChanged(object sender, EventArgs e)
        {
            repositoryItemSpinEdit1.MaxValue = numUpDownMaxGen.Value;
            GenerateTicks();
        }

        //------------------------------------------------------------
        private void tbTickLabel_TextChanged(object sender, EventArgs e)
        {
            GenerateTicks();
        }

        //------------------------------------------------------------
        private void numUpDownStartValue_ValueChanged(object sender, EventArgs e)
        {
            GenerateTicks();
        }

        //------------------------------------------------------------
        private void numUpDownAmount_ValueChanged(object sender, EventArgs e)
        {
            GenerateTicks();
        }

        //------------------------------------------------------------
        private void numUpDownMinGen_Validated(object sender, EventArgs e)
        {
            // Runs only when focus leaves the spinner; raising the max fires its ValueChanged
            // handler, which regenerates the ticks.
            if (numUpDownMaxGen.Value < numUpDownMinGen.Value)
                numUpDownMaxGen.Value = numUpDownMinGen.Value;
        }

        //------------------------------------------------------------
        private void numUpDownMaxGen_Validated(object sender, EventArgs e)
        {
            if (numUpDownMinGen.Value > numUpDownMaxGen.Value)
                numUpDownMinGen.Value = numUpDownMaxGen.Value;
        }

        //------------------------------------------------------------
        private void numDecimalPlaces_ValueChanged(object sender, EventArgs e)
        {
            GenerateTicks();
        }

        //------------------------------------------------------------
        public override void EnableOrDisable(bool bEnable)
        {
            // Only the OK button follows the enable state; Cancel stays usable.
            btnOkay.Enabled = bEnable;
        }
    }
}
