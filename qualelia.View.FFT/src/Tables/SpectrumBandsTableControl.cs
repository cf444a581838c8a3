/*
 * Shows spectrum band values in a DevExpress banded grid, grouped by the curve Description, with
 * Enabled and Collapsed checkbox columns and alert or alarm cells coloured by event status.
 * UpdateDataSource either copies incoming values into the existing row objects or rebuilds the
 * binding list, and then re-sorts and restores which groups are expanded. Mouse input, together
 * with the Z and Space state held by the spectrum manager and the C state held by a key filter,
 * highlights bands in the companion chart, toggles cells and decides which editors may open. Group
 * headers are custom-drawn with two checkboxes. Their hit rectangles are recorded while painting
 * and then read by the click handlers. The drawing and styling helpers take explicit graphics,
 * bounds and a printing flag, so code other than the grid events can call them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using cytaRio.Shared.Inspectra;
using qualelia.View.FFT.Tables;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.BandedGrid.ViewInfo;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Base;

namespace qualelia.View.FFT.Tables
{
    /// <summary>
    /// Hosts one banded grid whose rows are SpectrumBandValuesForTableExtended objects from a
    /// BindingList. Most handlers resolve the row's curve through spectrumManager.AcManager and
    /// quietly do nothing when the row or the curve cannot be found.
    /// </summary>
    public class SpectrumBandsTableControl : Utility.CustomPrintUserControlChild
    {
		/// <summary>
		/// Holds the two clickable areas drawn in one group header, each covering a checkbox plus
		/// its label. When the checkboxes are not drawn, both stay empty rectangles, so Contains
		/// never matches.
		/// </summary>
		private class TwoRectangles
		{
			/// <summary>
			/// Covers the show-bands checkbox and its label, from the checkbox's left edge to the
			/// label's right edge.
			/// </summary>
			public Rectangle RShowBands;
			/// <summary>
			/// Covers the collapsed-bands checkbox and its label, measured the same way as
			/// RShowBands.
			/// </summary>
			public Rectangle RShowCollapsed;
		}

		/// <summary>
		/// Back colour for ActiveLow status in any of the four event columns.
		/// </summary>
		private readonly Color colorActiveLow = Color.Green;
		/// <summary>
		/// Back colour for ActiveHigh status in the alarm columns, which are the odd status indexes
		/// 1 and 3.
		/// </summary>
		private readonly Color colorActiveHighAlarm = Color.Red;
		/// <summary>
		/// Back colour for ActiveHigh status in the alert columns, which are the even status
		/// indexes 0 and 2.
		/// </summary>
		private readonly Color colorActiveHighAlert = Color.Yellow;
        /// <summary>
        /// Created on the first right click and reused afterwards. Its items are cleared and
        /// rebuilt on every right click.
        /// </summary>
        private ContextMenuStrip menu = null;
        private readonly SpectrumManager spectrumManager;
        private DevExpress.Utils.ToolTipController tooltipController;
        /// <summary>
        /// Band highlighted in the chart by the current mouse press. The value -1 means no
        /// highlight is pending, and mouse-up undoes the highlight only when this is 0 or more.
        /// </summary>
        private int bandNumberSelected = -1;
        /// <summary>
        /// Curve of the pending highlight. Guid.Empty means none, and both this and
        /// bandNumberSelected must be set for mouse-up to act.
        /// </summary>
        private Guid curveSelected = Guid.Empty;
        /// <summary>
        /// Band parameter passed to the chart with the pending highlight, so the un-highlight call
        /// on mouse-up names the same parameter.
        /// </summary>
        private SpectrumSlaveChart.BandPar bandParSelected = SpectrumSlaveChart.BandPar.None;

		/// <summary>
		/// Maps each curve to the header rectangles drawn for its group. Entries are replaced on
		/// each group-row paint and cleared in OnInvalidated, so the click handlers only see
		/// rectangles from the latest paint.
		/// </summary>
		private Dictionary<SpectrumSlaveCurve, TwoRectangles> checkboxRectangles = new Dictionary<SpectrumSlaveCurve, TwoRectangles>();

		/// <summary>
		/// Set on mouse-down when Z is held and a checkbox cell on another row is clicked. The next
		/// FocusedRowChanged then clears it instead of re-sending the Z action for the newly
		/// focused row.
		/// </summary>
		private bool focusChangeWhileZPressedAndCollOrEnabledColClicked = false;
		/// <summary>
		/// Same role as the Z flag for the Space key. FocusedRowChanged clears both flags together.
		/// </summary>
		private bool focusChangeWhileSpacePressedAndCollOrEnabledColClicked = false;
        /// <summary>
        /// Editor currently open on the Enabled or Collapsed column. Its EditValueChanged handler
        /// is attached in ShownEditor and detached in HiddenEditor.
        /// </summary>
        private BaseEdit editTemp;
		/// <summary>
		/// Set by a double-click on a group button that falls inside a header checkbox area. The
		/// next expand or collapse request is refused, then the flag resets.
		/// </summary>
		private bool lockExpandingOrCollapsing = false;
		/// <summary>
		/// Reports whether the C key is held. In DoubleClick it chooses between toggling Collapsed
		/// and toggling Enabled. It is created in the public constructor and disposed in Dispose.
		/// </summary>
		private CKeyFilter cKeyFilter = null;

		/// <summary>
		/// Columns submenu of the most recently built context menu. The hover handlers and
		/// ChangeColumnVisibilityClick use it to keep the menu open.
		/// </summary>
		ToolStripMenuItem columnsToolstripMenuItem;

		/// <summary>
		/// When true, RefreshVariableData returns without doing anything.
		/// </summary>
		private readonly bool disableRefreshVariableData = false;
        /// <summary>
        /// Set by EnableBandHighlighting. While true, data rows take their back colour from band
        /// metadata whenever GetBackColor reports a highlight.
        /// </summary>
        private bool highlightingEnabled = false;
        
        #region Ctor-Init-Dispose

		/// <summary>
		/// Builds only the designer components. spectrumManager stays null and no grid events are
		/// subscribed, which is why OnVisibleChanged checks for a null manager.
		/// </summary>
		protected SpectrumBandsTableControl()
		{
            InitializeComponent();
        }

        /// <summary>
        /// Builds the grid and subscribes every grid, control and tooltip handler. It is called
        /// from the public constructor after spectrumManager and cKeyFilter are assigned.
        /// </summary>
        protected void Init()
        {
            InitializeComponent();
            this.gridView1.MouseUp += new MouseEventHandler(this.gridView1_MouseUp);
            // Turns off the built-in column header menu. The right-click handler shows its own
            // context menu instead.
            gridView1.OptionsMenu.EnableColumnMenu = false;
            gridView1.RowCellStyle += new RowCellStyleEventHandler(this.gridView1_RowCellStyle);
            gridView1.CustomDrawCell += new RowCellCustomDrawEventHandler(this.gridView1_CustomDrawCell);
            gridView1.ShowingEditor += new System.ComponentModel.CancelEventHandler(gridView1_ShowingEditor);
            gridView1.CustomDrawGroupRow += new RowObjectCustomDrawEventHandler(this.gridView1_CustomDrawGroupRow);
            gridView1.MouseUp += new MouseEventHandler(gridView1_MouseUp);
            gridView1.MouseUp += new MouseEventHandler(this.View_MouseUpHeaderClicking);
            gridView1.DoubleClick += new EventHandler(this.gridView1_DoubleClick);
            gridView1.GroupRowExpanding += new DevExpress.XtraGrid.Views.Base.RowAllowEventHandler(this.gridView1_GroupRowExpanding);
            gridView1.GroupRowCollapsing += new RowAllowEventHandler(this.gridView1_GroupRowCollapsing);
            this.gridControl1.MouseClick += new MouseEventHandler(this.gridControl1_MouseClick);
            this.gridView1.ShownEditor += new EventHandler(this.gridView1_ShownEditor);
            this.gridView1.HiddenEditor += new EventHandler(this.gridView1_HiddenEditor);
            gridView1.MouseDown += new MouseEventHandler(this.gridView1_MouseDown_Selection);
            gridView1.MouseUp += new MouseEventHandler(this.gridView1_MouseUp_Selection);
            gridView1.FocusedRowChanged += new FocusedRowChangedEventHandler(this.gridView1_FocusedRowChanged);
            gridView1.CustomDrawRowIndicator += new RowIndicatorCustomDrawEventHandler(this.gridView1_CustomDrawRowIndicator);
			// The tooltip controller is attached to the grid so that
			// tooltipController_GetActiveObjectInfo can supply alert and alarm details for each
			// hovered cell.
			tooltipController = new ToolTipController();
			gridControl1.ToolTipController = tooltipController;
			tooltipController.GetActiveObjectInfo += new ToolTipControllerGetActiveObjectInfoEventHandler(tooltipController_GetActiveObjectInfo);

			// The designer's sort list already holds the Description column, which is also the
			// single group column (GroupCount 1). This adds band number as the second entry, which
			// Sort later reads as SortInfo[1].
			gridView1.SortInfo.Add(new GridColumnSortInfo(bandNumberCol, DevExpress.Data.ColumnSortOrder.Ascending));
			// The checkbox columns cannot be sorted. A left click on their headers instead copies
			// the focused row's value to the rows below it (see HandleHeaderClicking).
			collapsedCol.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
			enabledCol.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
        }

		/// <summary>
		/// Disposes the designer container and the C-key filter. The filter is set to null so a
		/// second Dispose call does not dispose it again.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			if (disposing && cKeyFilter != null)
			{
				cKeyFilter.Dispose();
				cKeyFilter = null;
			}

			base.Dispose(disposing);
		}

		#endregion

		#region grid events
		/// <summary>
		/// Shows indicator image 0 only beside the focused data row. Group rows have negative
		/// handles and get no image.
		/// </summary>
		private void gridView1_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
		{
			DevExpress.Utils.Drawing.IndicatorObjectInfoArgs info = e.Info;
			if (info == null) return;
			if (e.RowHandle >= 0 && gridView1.FocusedRowHandle == e.RowHandle)
			{
				info.ImageIndex = 0;
			}
		}

		/// <summary>
		/// While Z or Space is held, moving focus re-applies that key action to the newly focused
		/// band. When focus moved because a checkbox cell was clicked with a key held, the flags
		/// set in mouse-down are consumed instead and the manager is not notified.
		/// </summary>
		private void gridView1_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			if (focusChangeWhileSpacePressedAndCollOrEnabledColClicked || 
                focusChangeWhileZPressedAndCollOrEnabledColClicked)
			{
				focusChangeWhileSpacePressedAndCollOrEnabledColClicked = false;
				focusChangeWhileZPressedAndCollOrEnabledColClicked = false;
			}
			else if (spectrumManager.ZIsDown || spectrumManager.SpaceIsDown)
			{
				// Without a band table manager, neither key action is forwarded.
				if (spectrumManager.BandTableManager == null)
					return;

				int bandNumber;
				Guid curveGuid;
                // Z needs a data row with a known curve and a band number of 0 or more. The plain
                // lookup returns null for group rows, so focusing a group header does not re-send
                // Z.
                if (spectrumManager.ZIsDown
                   && GetFocusedSpectrumBandMetadata(out bandNumber, out curveGuid) !=  null
                   && bandNumber >= 0 && curveGuid != Guid.Empty)
                {
                    spectrumManager.LetterZDown(true);
				}

				if (spectrumManager.SpaceIsDown)
				{
					int bandNumberInclCMD;
					// Only the curve is tested for Space. The group-aware lookup returns the curve
					// of a focused group row, so Space is re-sent for group headers as well.
					GetFocusedSpectrumBandMetadataSupportingGroupFocus(out bandNumberInclCMD, out curveGuid);
					if (curveGuid != Guid.Empty)
						spectrumManager.SpaceDown(true);
				}
			}
		}
		/// <summary>
		/// Highlights the pressed band in the chart first. When a key is held and the press lands
		/// on a row other than the focused one, it records whether a checkbox column was hit.
		/// Example: Space held, row 2 focused, Enabled cell of row 5 clicked, so the Space flag
		/// becomes true and the coming focus change only clears it.
		/// </summary>
		private void gridView1_MouseDown_Selection(object sender, MouseEventArgs e)
		{
			SelectBandInChart(e);
			if (spectrumManager.SpaceIsDown || spectrumManager.ZIsDown)
			{
				BandedGridHitInfo hitInfo = gridView1.CalcHitInfo(e.Location);
				if (hitInfo.RowHandle != gridView1.FocusedRowHandle)
				{
					bool tripleClickColumns = (hitInfo.Column == collapsedCol || hitInfo.Column == enabledCol);
					if (spectrumManager.ZIsDown)
						focusChangeWhileZPressedAndCollOrEnabledColClicked = tripleClickColumns;
					if (spectrumManager.SpaceIsDown)
						focusChangeWhileSpacePressedAndCollOrEnabledColClicked = tripleClickColumns;
				}
			}
		}
		/// <summary>
		/// Maps the clicked column to the chart band parameter and highlights it. The name, number,
		/// centre and delta columns pass None. Clicks on checkbox columns or outside rows highlight
		/// nothing. The selection is kept so that mouse-up can switch the highlight off.
		/// </summary>
		private void SelectBandInChart(MouseEventArgs e)
		{
			BandedGridHitInfo hitInfo = gridView1.CalcHitInfo(e.Location);
			if (hitInfo.InRow && hitInfo.Column != collapsedCol && hitInfo.Column != enabledCol)
			{
				SpectrumBandValuesForTableExtended spectrumBandValues =
					gridView1.GetRow(hitInfo.RowHandle) as SpectrumBandValuesForTableExtended;

				if (spectrumBandValues == null)
					return;

				SpectrumSlaveChart chart = spectrumManager.Chart as SpectrumSlaveChart;
                SpectrumSlaveChart.BandPar bandPar = SpectrumSlaveChart.BandPar.None;
                if (hitInfo.Column == lowerCol)
                {
                    bandPar = SpectrumSlaveChart.BandPar.Lower;
                }
                else if (hitInfo.Column == upperFreqCol)
                {
                    bandPar = SpectrumSlaveChart.BandPar.Upper;
                }
                else if (hitInfo.Column == fft_peakCol)
                {
                    bandPar = SpectrumSlaveChart.BandPar.Peak;
                }
                else if (hitInfo.Column == fft_rmsCol)
                {
                    bandPar = SpectrumSlaveChart.BandPar.RMS;
                }
                else if (hitInfo.Column == fft_peakFreqCol)
                {
                    bandPar = SpectrumSlaveChart.BandPar.PeakFreq;
                }
                else if (hitInfo.Column == fft_alarmPeakCol)
                {
                    bandPar = SpectrumSlaveChart.BandPar.PeakAlarm;
                }
                else if (hitInfo.Column == fft_alertPeakCol)
                {
                    bandPar = SpectrumSlaveChart.BandPar.PeakAlert;
                }
                else if (hitInfo.Column == fft_alarmRMSCol)
                {
                    bandPar = SpectrumSlaveChart.BandPar.RMSAlarm;
                }
                else if (hitInfo.Column == fft_alertRMSCol)
                {
                    bandPar = SpectrumSlaveChart.BandPar.RMSAlert;
                }

                // Switches the highlight on. The matching call with false is in
                // gridView1_MouseUp_Selection, so a band stays highlighted only while the button
                // is held.
                chart.HighlightBand(spectrumBandValues.CurveGuid, spectrumBandValues.BandNumber, true, bandPar);
				bandNumberSelected = spectrumBandValues.BandNumber;
				curveSelected = spectrumBandValues.CurveGuid;
                bandParSelected = bandPar;
			}
		}

		/// <summary>
		/// Undoes the highlight from mouse-down with the same curve, band and parameter, then
		/// resets the selection to its empty values.
		/// </summary>
		protected void gridView1_MouseUp_Selection(object sender, MouseEventArgs e)
		{
			if (bandNumberSelected >= 0 && curveSelected != Guid.Empty)
			{
				SpectrumSlaveChart chart = spectrumManager.Chart as SpectrumSlaveChart;
				chart.HighlightBand(curveSelected, bandNumberSelected, false, this.bandParSelected);
				bandNumberSelected = -1;
				curveSelected = Guid.Empty;
				bandParSelected = SpectrumSlaveChart.BandPar.None;
			}

		}
		/// <summary>
		/// Resolves the focused row to a band, accepting group rows. For a group row it reads the
		/// first child row to find the curve and reports band -1. The outputs stay -1 and
		/// Guid.Empty when the handle is invalid, the row is not a band row, or AcManager does not
		/// know the curve.
		/// </summary>
		public void GetFocusedSpectrumBandMetadataSupportingGroupFocus(out int bandNumber, out Guid curveGuid)
		{
			bandNumber = -1;
			curveGuid = Guid.Empty;
			int viewRow = gridView1.FocusedRowHandle;
			bool groupRow = false;
			if (gridView1.IsGroupRow(viewRow))
			{
				groupRow = true;
				// Child index 0 is the first row inside the group. All rows in a group share one
				// Description, and this row is used as the group's curve.
				int firstRow = gridView1.GetChildRowHandle(viewRow, 0);
				if (gridView1.IsValidRowHandle(firstRow))
					viewRow = firstRow;
			}
			if (!gridView1.IsValidRowHandle(viewRow))
				return;

			SpectrumBandValuesForTableExtended spectrumBandValues =
				gridView1.GetRow(viewRow) as SpectrumBandValuesForTableExtended;

			if (spectrumBandValues == null)
				return;

			SpectrumSlaveCurve curve = spectrumManager.AcManager.GetCurveWithId(spectrumBandValues.CurveGuid) as SpectrumSlaveCurve;
			if (curve == null)
				return;

			bandNumber = groupRow ? -1 : spectrumBandValues.BandNumber;
			curveGuid = spectrumBandValues.CurveGuid;

		}
		/// <summary>
		/// Strict variant for data rows only. It returns null for group rows, non-band rows and
		/// unknown curves. Otherwise it fills both outputs before asking the view for the band's
		/// metadata.
		/// </summary>
		public ViewBandMetadata GetFocusedSpectrumBandMetadata(out int bandNumber, out Guid curveGuid)
        {
			bandNumber = -1;
			curveGuid = Guid.Empty;
			int viewRow = gridView1.FocusedRowHandle;
			if (gridView1.IsGroupRow(viewRow))
				return null;

			SpectrumBandValuesForTableExtended spectrumBandValues =
				gridView1.GetRow(viewRow) as SpectrumBandValuesForTableExtended;

			if (spectrumBandValues == null)
				return null;

			SpectrumSlaveCurve curve = spectrumManager.AcManager.GetCurveWithId(spectrumBandValues.CurveGuid) as SpectrumSlaveCurve;
			if (curve == null)
				return null;

			bandNumber = spectrumBandValues.BandNumber;
			curveGuid = spectrumBandValues.CurveGuid;
			return spectrumManager.View.GetSpectrumBandMetadata(curveGuid, spectrumBandValues.BandNumber);
		}

		/// <summary>
		/// Moves focus to the row matching the curve and band. The list index is converted with
		/// GetRowHandle because grouping and sorting make row handles differ from list positions.
		/// If there is no list or no match, focus is left unchanged.
		/// </summary>
		public void SetFocusedSpectrumBandMetadata(Guid curveGuid, int bandNumber)
		{
			BindingList<SpectrumBandValuesForTableExtended> list =
				gridView1.DataSource as BindingList<SpectrumBandValuesForTableExtended>;

			if (list == null)
				return;

			for (int i = 0; i < list.Count; i++)
			{
				SpectrumBandValuesForTableExtended spectrumBandValues = list[i];
				if (spectrumBandValues.BandNumber == bandNumber && spectrumBandValues.CurveGuid == curveGuid)
				{
					gridView1.FocusedRowHandle = gridView1.GetRowHandle(i);
					return;
				}
			}
		}

		/// <summary>
		/// Detaches the editor captured in ShownEditor, but only while a checkbox column is still
		/// focused.
		/// </summary>
		private void gridView1_HiddenEditor(object sender, EventArgs e)
		{
			if (editTemp != null)
			{
				if (gridView1.FocusedColumn == collapsedCol || gridView1.FocusedColumn == enabledCol)
				{
					editTemp.EditValueChanged -= editTemp_EditValueChanged;
					editTemp = null;
				}
			}
		}

		/// <summary>
		/// Captures the editor opened on a checkbox column so that each check change is written to
		/// the row at once through editTemp_EditValueChanged.
		/// </summary>
		private void gridView1_ShownEditor(object sender, EventArgs e)
		{
			if (gridView1.ActiveEditor != null)
			{
				if (gridView1.FocusedColumn == collapsedCol || gridView1.FocusedColumn == enabledCol)
				{
					editTemp = gridView1.ActiveEditor;
					editTemp.EditValueChanged += editTemp_EditValueChanged;
				}
			}
		}

		/// <summary>
		/// Writes the editor's boolean value directly into the focused row's Collapsed or Enabled
		/// property. The cast expects the edit value to be a bool.
		/// </summary>
		private void editTemp_EditValueChanged(object sender, EventArgs e)
		{
			if (editTemp == null)
				return;

			SpectrumBandValuesForTableExtended spectrumBandValues =
				gridView1.GetRow(gridView1.FocusedRowHandle) as SpectrumBandValuesForTableExtended;

			if (spectrumBandValues == null)
				return;

			if (gridView1.FocusedColumn == collapsedCol)
				spectrumBandValues.Collapsed = (bool)editTemp.EditValue;
			else if (gridView1.FocusedColumn == enabledCol)
				spectrumBandValues.Enabled = (bool)editTemp.EditValue;
		}

        /// <summary>
        /// Passes the group row's button and data bounds to the helper. The helper reports handled
        /// only when it drew the row itself, so the default group painting is skipped only then.
        /// </summary>
        internal void gridView1_CustomDrawGroupRow(object sender, RowObjectCustomDrawEventArgs e)
        {
            bool handled = e.Handled;
            GridGroupRowInfo viewInfo = e.Info as GridGroupRowInfo;
            CustomDrawGroupRowHelp(e.Graphics, viewInfo, e.Appearance, e.RowHandle,
                e.Bounds, viewInfo.ButtonBounds, viewInfo.DataBounds, e.Painter as DevExpress.XtraGrid.Drawing.GridObjectPainter,
                false, ref handled);
            e.Handled = handled;
        }	

        /// <summary>
        /// Paints a group header from left to right. It draws the expand button, then, only when
        /// DisplayShowBands is true, the show-bands checkbox and label and the collapsed-bands
        /// checkbox and label. The description follows, prefixed with a colon when the checkboxes
        /// are present. The checkbox areas are recorded per curve. The printing path draws only the
        /// description. If the row or curve cannot be resolved, the method returns without setting
        /// handled.
        /// </summary>
        internal void CustomDrawGroupRowHelp(Graphics gfx, GridGroupRowInfo info, DevExpress.Utils.AppearanceObject appearenceObject, int rowHandle, Rectangle bounds, Rectangle buttonBounds,
            Rectangle dataBounds, DevExpress.XtraGrid.Drawing.GridObjectPainter gridObjectPainter, bool printing, ref bool handled)
        {
            // The check glyph is 13 by 13 pixels and centred vertically. For a 21-pixel row,
            // out_top = (21 - 13) / 2 = 4.
            Size check = new Size(13, 13);

            SpectrumBandValuesForTableExtended group = gridView1.GetRow(rowHandle) as SpectrumBandValuesForTableExtended;

            if (group == null)
                return;

            SpectrumSlaveCurve curve = spectrumManager.AcManager.GetCurveWithId(group.CurveGuid) as SpectrumSlaveCurve;
            if (curve == null)
                return;


            int out_top = (bounds.Height - check.Height) / 2;
            int out_space = 3;
            if (info == null)
                return;
            // Empties the grid's own group caption, because the description is drawn by hand
            // below.
            info.GroupText = "";
            string text = group.Description;
            if (DisplayShowBands)
                text = ":" + text;

            SizeF collapsedSize = TextRenderer.MeasureText(qualelia.View.FFT.Properties.Resources.EnableCollapsedBands, appearenceObject.Font);
            SizeF bandsShowSize = TextRenderer.MeasureText(qualelia.View.FFT.Properties.Resources.ShowBands, appearenceObject.Font);
            SizeF descriptionSize = TextRenderer.MeasureText(text, appearenceObject.Font);
            DevExpress.Utils.Drawing.CheckObjectPainter checkObjectPainter = DevExpress.Utils.Drawing.CheckPainterHelper.GetPainter(gridControl1.LookAndFeel);
            DevExpress.Utils.Drawing.CheckObjectInfoArgs checkObjectInfo = new DevExpress.Utils.Drawing.CheckObjectInfoArgs(collapsedCol.AppearanceCell) { Graphics = gfx, GlyphAlignment = HorzAlignment.Center, LookAndFeel = gridControl1.LookAndFeel};

            int colorIndex = curve.ColorIndex;
            // The chained assignment also sets the appearance's ForeColor to the curve's pool
            // colour, which is the same colour used for the drawn text.
            Color foreColorTemp = appearenceObject.ForeColor = spectrumManager.ResourceSettings.colorPool[colorIndex];
            TwoRectangles twoRectangles = new TwoRectangles();

            if (!printing)
            {
                // Layout example with buttonBounds.Right = 20 and out_space = 3. The checkbox
                // spans x 23 to 36, then r.X += 3 moves r so that r.Right = 39, where the label
                // starts. RShowBands then spans from 23 to the label's right edge.
                Point cur = new Point(buttonBounds.Right + out_space, bounds.Top + out_top);
                Rectangle r = new Rectangle(cur, check);
                if (DisplayShowBands)
                {
                    DrawCheckBox(r, curve.ShowBands ? CheckState.Checked : CheckState.Unchecked, checkObjectPainter, checkObjectInfo);
                    int left = r.Left;
                    r.X += out_space;

                    r = new Rectangle(new Point(r.Right, r.Top), Size.Ceiling(bandsShowSize));
                    TextRenderer.DrawText(gfx, qualelia.View.FFT.Properties.Resources.ShowBands, appearenceObject.Font, r, foreColorTemp);
                    twoRectangles.RShowBands = new Rectangle(left, r.Top, r.Right - left, r.Height);

                    // The second checkbox starts 3 pixels after the first label ends and follows
                    // the same checkbox, gap and label pattern.
                    cur = new Point(r.Right + out_space, bounds.Top + out_top);
                    r = new Rectangle(cur, check);
                    DrawCheckBox(r, curve.CollapsedBandSupported ? CheckState.Checked : CheckState.Unchecked, checkObjectPainter, checkObjectInfo);
                    left = r.Left;
                    r.X += out_space;
                    r = new Rectangle(new Point(r.Right, r.Top), Size.Ceiling(collapsedSize));
                    TextRenderer.DrawText(gfx, qualelia.View.FFT.Properties.Resources.EnableCollapsedBands, appearenceObject.Font, r, foreColorTemp);
                    twoRectangles.RShowCollapsed = new Rectangle(left, r.Top, r.Right - left, r.Height);
                }
                // Without the checkboxes, r is still the undrawn check rectangle, so the
                // description starts at buttonBounds.Right + 3 + 13. With buttonBounds.Right = 20
                // that is x 36.
                r = new Rectangle(new Point(r.Right, r.Top), Size.Ceiling(descriptionSize));
                TextRenderer.DrawText(gfx, text, appearenceObject.Font, r, foreColorTemp);

                // Remove before Add replaces the curve's entry. Dictionary.Add throws on a
                // duplicate key, and each repaint of the same group would otherwise add it again.
                checkboxRectangles.Remove(curve);
                checkboxRectangles.Add(curve, twoRectangles);

                // The expand button is drawn by hand because the whole row is reported as handled.
                if (gridObjectPainter != null)
                {
                    DevExpress.Utils.Drawing.OpenCloseButtonInfoArgs args =
                        new DevExpress.Utils.Drawing.OpenCloseButtonInfoArgs(info.Cache, buttonBounds, info.GroupExpanded, info.AppearanceGroupButton, DevExpress.Utils.Drawing.ObjectState.Normal);
                    gridObjectPainter.ElementsPainter.OpenCloseButton.DrawObject(args);
                }
            }
            else
            {
                // When printing, no checkboxes are drawn and no rectangles are recorded. The
                // description is drawn left-aligned and vertically centred within the data bounds.
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Near;
                format.LineAlignment = StringAlignment.Center;
                gfx.DrawString(group.Description, appearenceObject.Font,
                        spectrumManager.ResourceManager.ManagedBrush(foreColorTemp, false),
                        dataBounds, format);
            }

            // Both the screen path and the print path report the row as drawn.
            handled = true;

        }
        /// <summary>
        /// Draws one checkbox with an args object that the header helper shares between both boxes.
        /// The bounds and the state are therefore overwritten on every call before the painter
        /// computes the inner bounds and draws.
        /// </summary>
        private static void DrawCheckBox(Rectangle rectangle, CheckState state,
            DevExpress.Utils.Drawing.CheckObjectPainter painter, DevExpress.Utils.Drawing.CheckObjectInfoArgs args)
        {
            args.Bounds = rectangle;
            painter.CalcObjectBounds(args);
            args.CheckState = state;
            args.CheckStyle = unchecked((DevExpress.XtraEditors.Controls.CheckStyles)(-2));
            painter.DrawObject(args);
        }
		/// <summary>
		/// True when the view manager is not in band-spectrum mode. Only then are the header
		/// checkboxes drawn and their clicks handled.
		/// </summary>
		private bool DisplayShowBands
        {
            get
            {
                return !spectrumManager.View.Manager.BandSpectrum;
            }
        }
        /// <summary>
        /// A left click inside a recorded header area toggles the view-wide show-bands or
        /// enable-collapsed-bands setting. Clicks whose nearest row is not a group row are skipped.
        /// Only the first matching area is acted on, after which the handler returns.
        /// </summary>
        private void gridControl1_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && DisplayShowBands)
            {
                foreach (var rectangles in checkboxRectangles)
                {
                    bool rShowBandsContains = rectangles.Value.RShowBands.Contains(e.Location);
                    bool rShowCollapsedContains = rectangles.Value.RShowCollapsed.Contains(e.Location);

                    // When the view info is not a GridViewInfo, the group-row check is skipped and
                    // the rectangle test alone decides.
                    DevExpress.XtraGrid.Views.Grid.ViewInfo.GridViewInfo viewInfo =
                        this.gridView1.GetViewInfo() as DevExpress.XtraGrid.Views.Grid.ViewInfo.GridViewInfo;
					if (viewInfo != null)
					{
						int rowHandle = viewInfo.GetNearestRowHandle(e.Location);
						if (!gridView1.IsGroupRow(rowHandle))
							continue;
					}

                    if (rShowBandsContains || rShowCollapsedContains)
                    {
                        if (rShowBandsContains)
                        {
                            bool showBands = spectrumManager.View.IsShowBands();
                            spectrumManager.View.UpdateShowBands(!showBands);
                        }
                        else
                        {
							bool collapsedBand = spectrumManager.View.IsEnableCollapsedBands();
                            spectrumManager.View.UpdateEnableCollapsedBands(!collapsedBand);
                        }
                        return;
                    }
                }
            }
        }
		/// <summary>
		/// Has two jobs. On a group button inside a header checkbox area, it locks the next expand
		/// or collapse so the double-click does not also fold the group. On data-row cells outside
		/// the checkbox columns, it toggles Enabled without C or Collapsed with C, subject to the
		/// curve's abilities and the Z and Space bands.
		/// </summary>
		private void gridView1_DoubleClick(object sender, EventArgs e)
		{
            var view = sender as GridView;
			// EventArgs carries no location, so the current mouse position is converted to grid
			// coordinates.
			Point pt = gridControl1.PointToClient(Control.MousePosition);
            GridHitInfo info = view.CalcHitInfo(pt);
			if (info.HitTest == GridHitTest.RowGroupButton && view.IsGroupRow(info.RowHandle))
			{
				foreach (var rectangles in checkboxRectangles)
				{
					bool rShowBandsContains = rectangles.Value.RShowBands.Contains(pt);
					bool rShowCollapsedContains = rectangles.Value.RShowCollapsed.Contains(pt);

					if (rShowBandsContains || rShowCollapsedContains)
					{
						lockExpandingOrCollapsing = true;
						break;
					}
				}
			}

			if (!view.IsGroupRow(info.RowHandle))
			{
				if (info.HitTest == GridHitTest.Row || info.HitTest == GridHitTest.RowGroupButton)
				{
					if (info.Column != collapsedCol && info.Column != enabledCol)
					{
						SpectrumBandValuesForTableExtended spectrumBandValues =
							gridView1.GetRow(info.RowHandle) as SpectrumBandValuesForTableExtended;

						if (spectrumBandValues != null)
						{
							SpectrumSlaveCurve curve = spectrumManager.AcManager.GetCurveWithId(spectrumBandValues.CurveGuid) as SpectrumSlaveCurve;
							if (curve != null && cKeyFilter != null)
							{
								// Enabled is toggled only when C is up, the curve shows bands, and
								// the band is neither the current Z band nor the current Space
								// band.
								if (!cKeyFilter.LetterCIsDown && curve.ShowBands)
								{
									if (!spectrumManager.IsZLetterBand(spectrumBandValues) && !spectrumManager.IsSpaceBand(spectrumBandValues))
									{
										spectrumBandValues.Enabled = !spectrumBandValues.Enabled;
										gridView1.RefreshRow(info.RowHandle);
									}
								}
								else if (cKeyFilter.LetterCIsDown && curve.CollapsedBandSupported)
								{
									spectrumBandValues.Collapsed = !spectrumBandValues.Collapsed;
									gridView1.RefreshRow(info.RowHandle);
								}
							}
						}

					}
				}
			}
		}

		/// <summary>
		/// Refuses one collapse while the lock is set and always clears the lock, so only a single
		/// request is blocked.
		/// </summary>
		private void gridView1_GroupRowCollapsing(object sender, RowAllowEventArgs e)
		{
			e.Allow = !lockExpandingOrCollapsing;
			lockExpandingOrCollapsing = false;
		}

		/// <summary>
		/// Same one-shot lock as collapsing, applied to expanding.
		/// </summary>
		private void gridView1_GroupRowExpanding(object sender, RowAllowEventArgs e)
		{
			e.Allow = !lockExpandingOrCollapsing;
			lockExpandingOrCollapsing = false;
		}
		/// <summary>
		/// Invalidation drops all recorded header areas. They come back when group rows are next
		/// painted.
		/// </summary>
		protected override void OnInvalidated(InvalidateEventArgs e)
		{
			base.OnInvalidated(e);
			checkboxRectangles.Clear();
		}

        /// <summary>
        /// Editors may open only on the Enabled and Collapsed columns. Enabled is refused when the
        /// curve hides bands, and Collapsed when the curve lacks collapsed-band support. Enabled is
        /// also refused for the band currently bound to a held Z or Space. If the row or curve
        /// cannot be resolved, the editor is allowed.
        /// </summary>
        private void gridView1_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (gridView1.FocusedColumn != enabledCol && gridView1.FocusedColumn != collapsedCol)
            {
                e.Cancel = true;
                return;
            }

            SpectrumBandValuesForTableExtended si = gridView1.GetRow(gridView1.FocusedRowHandle) as SpectrumBandValuesForTableExtended;
            if (si == null)
                return;

			SpectrumSlaveCurve curve = spectrumManager.AcManager.GetCurveWithId(si.CurveGuid) as SpectrumSlaveCurve;
			if (curve == null)
				return;
			if ((!curve.ShowBands && gridView1.FocusedColumn == enabledCol) ||
				(!curve.CollapsedBandSupported && gridView1.FocusedColumn == collapsedCol))
			{
				e.Cancel = true;
			}

            if (gridView1.FocusedColumn == enabledCol)
            {
                if ((spectrumManager.ZIsDown && spectrumManager.IsZLetterBand(si))
                    || (spectrumManager.SpaceIsDown && spectrumManager.IsSpaceBand(si)))
                {
                    e.Cancel = true;
                }
            }
        }

		private void gridView1_RowCellStyle(object sender, RowCellStyleEventArgs e)
		{
            RowCellStyleHelp(e.Appearance, e.RowHandle, e.Column);
        }

        /// <summary>
        /// Sets group rows to the curve's pool colour. Data rows get the band's highlight back
        /// colour while highlighting is enabled. The four event columns then override the back
        /// colour from StatusBandEvents and restore the fore colour captured on entry. Status
        /// indexes: peak alert 0, peak alarm 1, RMS alert 2, RMS alarm 3.
        /// </summary>
        internal void RowCellStyleHelp(DevExpress.Utils.AppearanceObject appearanceObject, int rowHandle, GridColumn col)
        {
            if (gridView1.DataSource == null)
                return;

            SpectrumBandValuesForTableExtended group = gridView1.GetRow(rowHandle) as SpectrumBandValuesForTableExtended;
            if (group == null)
                return;

            SpectrumSlaveCurve curve = spectrumManager.AcManager.GetCurveWithId(group.CurveGuid) as SpectrumSlaveCurve;
            if (curve == null)
                return;

            // Captured before group colouring so that the status colouring below can put the
            // original text colour back.
            Color oldForeColor = appearanceObject.ForeColor;
            
            if (gridView1.IsGroupRow(rowHandle))
            {
                int colorIndex = curve.ColorIndex;
                appearanceObject.ForeColor = spectrumManager.ResourceSettings.colorPool[colorIndex];
         
            }
            else if (highlightingEnabled)
            {
                Color color = Color.Empty;
                if (GetBackColor(col, curve, group, ref color))
                {
                    appearanceObject.BackColor = color;
                }
            }

            // Rows without a status list keep the colours chosen above.
            if (group.StatusBandEvents == null)
                return;

            // Columns other than the four event columns leave index at -1 and return below.
            int index = -1;
            if (col == fft_alertPeakCol)
            {
                index = 0;
            }
            else if (col == fft_alertRMSCol)
            {
                index = 2;
            }
            else if (col == fft_alarmPeakCol)
            {
                index = 1;
            }
            else if (col == fft_alarmRMSCol)
            {
                index = 3;
            }
            if (index < 0)
                return;

            switch (group.StatusBandEvents[index])
            {
                case BandEventStatus.ActiveLow:
                    appearanceObject.BackColor = colorActiveLow;
                    appearanceObject.ForeColor = oldForeColor;
                    break;
                case BandEventStatus.ActiveHigh:
                    // Even indexes are alert columns and odd indexes are alarm columns. Example:
                    // RMS alarm, index 3, ActiveHigh gives 3 % 2 = 1, so the cell is red.
                    appearanceObject.BackColor = index % 2 == 0 ? colorActiveHighAlert : colorActiveHighAlarm;
                    appearanceObject.ForeColor = oldForeColor;
                    break;
                case BandEventStatus.Nothing:
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns true with the band's view colour only when the view's ShowBands setting is on,
        /// both the chart metadata and the view metadata exist, and the chart reports the band as
        /// highlighted. Otherwise it returns false and leaves color unchanged, so a caller's
        /// starting value survives.
        /// </summary>
        public bool GetBackColor(GridColumn col, SpectrumSlaveCurve spectrumSlaveCurve, SpectrumBandValuesForTableExtended bandValues, ref Color color)
        {
            SpectrumSlaveChart chart = spectrumManager.Chart as SpectrumSlaveChart;
            Guid curveId = spectrumSlaveCurve.GetCurveId();

            // bands button enabled
            if (spectrumManager.View.GetBandsAndEventsSettings().ShowBands)
            {
                SpectrumSlaveChart.ChartBandMetadata meta = chart.GetChartBandMetadata(curveId, bandValues.BandNumber);
                ViewBandMetadata metaview = spectrumManager.View.GetSpectrumBandMetadata(curveId, bandValues.BandNumber);

                // are there highlited parameters
                if (meta != null && metaview != null)
                {
                    Color backcolor = metaview.Color;

                    // color band from settings - it must be highlighted and color highlighted otherwise standard color
                    if (meta.HighlightAnything)
                    {
                        color = backcolor;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Walks the Columns collection, which follows the designer's AddRange order and not the
        /// on-screen order.
        /// </summary>
        private GridColumn GetFirstVisibleColumn()
        {
            foreach (GridColumn column in this.gridView1.Columns)
                if (column.Visible) return column;
            return null;
        }
		/// <summary>
		/// Passes the row's indent rectangle, the area left of the first cell, so the helper can
		/// paint the band colour there. The helper's handled flag and display text are then copied
		/// back.
		/// </summary>
		private void gridView1_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
		{
			bool handled = false;
            var text = e.DisplayText;
			GridRowInfo grid_row_info = (e.Cell as GridCellInfo).RowInfo;

            CustomDrawCellHelp(e.Graphics, e.Cache, e.RowHandle, e.Column, e.Bounds, grid_row_info.IndentRect, e.Appearance, grid_row_info, ref text, ref handled);

			e.Handled = handled;
            e.DisplayText = text;
        }

        /// <summary>
        /// Value columns draw nothing when the row is invalid, and the peak, RMS or peak-frequency
        /// text is blanked when that measurement is inactive. The Enabled cell of the current Z or
        /// Space band is filled and drawn with mark images instead of a checkbox. In the first
        /// visible column the band colour fills the indent area.
        /// </summary>
        internal void CustomDrawCellHelp(Graphics gfx, DevExpress.Utils.Drawing.GraphicsCache cache, int rowHandle, GridColumn col, Rectangle bounds, Rectangle indent_rect, 
            DevExpress.Utils.AppearanceObject appearence, GridRowInfo row_info, ref string displayText, ref bool handled)
        {
			SpectrumBandValuesForTableExtended si = gridView1.GetRow(rowHandle) as SpectrumBandValuesForTableExtended;
            if (si == null)
                return;

            if (col != fft_alertPeakCol && col != fft_alertRMSCol && col != fft_alarmPeakCol && col != fft_alarmRMSCol && 
                col != enabledCol && col != collapsedCol)
            {
                if (!si.Valid)
                {
                    // Marking the cell handled without drawing leaves the value cell blank for
                    // rows that are not Valid.
                    handled = true;
                }
                else if (col == fft_peakCol || col == fft_peakFreqCol || col == fft_rmsCol)
                {
                    if (col == fft_peakCol && !si.PeakActive)
                    {
                        displayText = string.Empty;
                    }
                    else if (col == fft_rmsCol && !si.RMSActive)
                    {
                        displayText = string.Empty;
                    }
                    else if (col == fft_peakFreqCol && !si.PeakFreqActive)
                    {
                        displayText = string.Empty;
                    }
                }
            }
            else if (col == enabledCol)
            {
                // A band counts as marked only while its key is actually held.
                bool zBand = spectrumManager.ZIsDown && spectrumManager.IsZLetterBand(si);
                bool spaceBand = spectrumManager.SpaceIsDown && spectrumManager.IsSpaceBand(si);

                if (zBand || spaceBand)
                {
					SpectrumSlaveCurve curve = spectrumManager.AcManager.GetCurveWithId(si.CurveGuid) as SpectrumSlaveCurve;
					if (curve != null)
					{
						Color color = appearence.BackColor;
						if (highlightingEnabled)
						{
							GetBackColor(col, curve, si, ref color);
						}
						// Growing the bounds by one pixel on each side lets the fill cover the
						// cell's edges.
						bounds.Inflate(1, 1);
						gfx.FillRectangle(cache.GetSolidBrush(color), bounds);
						// True when exactly one key applies, which draws a single mark. When both
						// apply, two marks are drawn side by side. The single mark is green
						// whenever Z is held and red otherwise.
						bool space = spaceBand ^ zBand;

						Image greenMark = ResourceSettings.ToolbarImages.Images[4];
						Image redMark = ResourceSettings.ToolbarImages.Images[18];
						// Example: bounds after inflating are Left 10, Right 50, Top 5, Bottom 25.
						// Then height = 17, r1.X = (60 - 17) / 2 = 21 and r1.Y = (30 - 17) / 2 + 1
						// = 7. For two marks, r2.X = (60 - 34) / 2 = 13 and r3.X = 30, so the
						// marks meet at the centre.
						int height = bounds.Height - 3;
						Rectangle r1 = new Rectangle((bounds.Left + bounds.Right - height) / 2, (bounds.Bottom + bounds.Top - height) / 2 + 1, height, height);
						if (space)
						{
							Image img = spectrumManager.ZIsDown ? greenMark : redMark;
							gfx.DrawImage(img, r1);
						}
						else
						{
							Rectangle r2 = r1;
							r2.X = (bounds.Left + bounds.Right - 2 * height) / 2;
							gfx.DrawImage(greenMark, r2);

							Rectangle r3 = r1;
							r3.X = (bounds.Left + bounds.Right) / 2;
							gfx.DrawImage(redMark, r3);
						}
						handled = true;
					}
                }
            }
            // GetFirstVisibleColumn is evaluated for every cell drawn, so the indent is painted
            // only beside the first visible column in collection order.
            if (col == GetFirstVisibleColumn())
            {
                if (row_info != null)
                {
                    ViewBandMetadata meta = spectrumManager.View.GetSpectrumBandMetadata(si.CurveGuid, si.BandNumber);
                    if (meta != null)
                    {
                        var brush = new SolidBrush(meta.Color);
                        gfx.FillRectangle(brush, indent_rect);
                    }
                }
            }
        }

        /// <summary>
        /// Assigns the manager and creates the C-key filter before Init, because the handlers that
        /// Init subscribes use both.
        /// </summary>
        public SpectrumBandsTableControl(SpectrumManager spectrumManager, SpectrumBandTableControlWrapper wrapper)
            : base(wrapper)
        {
            this.spectrumManager = spectrumManager;
          cKeyFilter = new CKeyFilter(spectrumManager.AllSlavesManager);
          Init();
        }
        /// <summary>
        /// On a right click, rebuilds and shows the context menu. When table managers exist, it
        /// offers graph and table visibility, fixed height, equal spacing, a Columns submenu, and
        /// the manager's property items for the curve under the cursor. Without table managers, the
        /// menu is shown empty.
        /// </summary>
        protected void gridView1_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (this.menu == null)
                    this.menu = new ContextMenuStrip();
                this.menu.Items.Clear();
                this.menu.Cursor = Cursors.Arrow;
				if (spectrumManager.HasTableManagers)
				{
					ToolStripMenuItem item = new ToolStripMenuItem(
						qualelia.View.FFT.Properties.Resources.VisualizeGraph, null, VisualizeGraphClick) { Checked = spectrumManager.GraphVisible };
					this.menu.Items.Add(item);
					// The table item is offered only while the graph is visible.
					if (spectrumManager.GraphVisible)
					{
						item = new ToolStripMenuItem(qualelia.View.FFT.Properties.Resources.VisualizeTable,
							null, VisualizeTableClick)
												   {
													   Checked = spectrumManager.TableVisible
												   };
						this.menu.Items.Add(item);
					}
					this.menu.Items.Add(new ToolStripSeparator());

					item = new ToolStripMenuItem(
						qualelia.View.FFT.Properties.Resources.FixedSlaveHeight, null, spectrumManager.FixedSlaveHeightClick)
					{ Checked = spectrumManager.ForcedHeight > 0 };
					this.menu.Items.Add(item);

					item = new ToolStripMenuItem(
						qualelia.View.FFT.Properties.Resources.SpaceSlavesEqually, null, spectrumManager.SpaceSlavesEquallyClick);
					this.menu.Items.Add(item);

					this.menu.Items.Add(new ToolStripSeparator());

					SpectrumBandTableManager sp = spectrumManager.BandTableManager;
					if (sp != null)
					{
						columnsToolstripMenuItem = new ToolStripMenuItem(qualelia.View.FFT.Properties.Resources.Columns);

						// The hover handlers keep the menu open while the pointer is in the
						// Columns submenu, so several columns can be toggled in one visit.
						columnsToolstripMenuItem.DropDown.MouseEnter += DropDown_MouseEnter;
						columnsToolstripMenuItem.DropDown.MouseLeave += DropDown_MouseLeave;
						this.menu.Items.Add(columnsToolstripMenuItem);

						// Each Columns item's check mark and Tag come from this settings object.
						// ChangeColumnVisibilityClick uses the Tag to find the column.
						SpectrumBandTableSettings tableSettings = sp.CreateSettings() as SpectrumBandTableSettings;

						if (tableSettings != null)
						{
							ToolStripMenuItem colItem = new ToolStripMenuItem(qualelia.View.FFT.Properties.Resources.BandNumber, null, ChangeColumnVisibilityClick) { Checked = tableSettings.ShowBandNumber, Tag = this.bandNumberCol };
							columnsToolstripMenuItem.DropDownItems.Add(colItem);
						}

						if (tableSettings != null)
						{
							ToolStripMenuItem colItem = new ToolStripMenuItem(this.bandNameCol.Caption, null, ChangeColumnVisibilityClick) { Checked = tableSettings.ShowBandNameCol, Tag = this.bandNameCol };
							columnsToolstripMenuItem.DropDownItems.Add(colItem);
						}

						if (tableSettings != null)
						{
							ToolStripMenuItem colItem = new ToolStripMenuItem(this.centerCol.Caption, null, ChangeColumnVisibilityClick) { Checked = tableSettings.ShowCenterCol, Tag = this.centerCol };
							columnsToolstripMenuItem.DropDownItems.Add(colItem);
						}

						if (tableSettings != null)
						{
							ToolStripMenuItem colItem = new ToolStripMenuItem(this.deltaCol.Caption, null, ChangeColumnVisibilityClick) { Checked = tableSettings.ShowDeltaCol, Tag = this.deltaCol };
							columnsToolstripMenuItem.DropDownItems.Add(colItem);
						}

						if (tableSettings != null)
						{
							ToolStripMenuItem colItem = new ToolStripMenuItem(this.lowerCol.Caption, null, ChangeColumnVisibilityClick) { Checked = tableSettings.ShowLowCol, Tag = this.lowerCol };
							columnsToolstripMenuItem.DropDownItems.Add(colItem);
						}

						if (tableSettings != null)
						{
							ToolStripMenuItem colItem = new ToolStripMenuItem(this.upperFreqCol.Caption, null, ChangeColumnVisibilityClick) { Checked = tableSettings.ShowUppCol, Tag = this.upperFreqCol };
							columnsToolstripMenuItem.DropDownItems.Add(colItem);
						}

						if (tableSettings != null)
						{
							ToolStripMenuItem colItem = new ToolStripMenuItem(this.fft_peakCol.Caption, null, ChangeColumnVisibilityClick) { Checked = tableSettings.ShowPeakCol, Tag = this.fft_peakCol };
							columnsToolstripMenuItem.DropDownItems.Add(colItem);
						}

						if (tableSettings != null)
						{
							ToolStripMenuItem colItem = new ToolStripMenuItem(this.fft_peakFreqCol.Caption, null, ChangeColumnVisibilityClick) { Checked = tableSettings.ShowPeakFreqCol, Tag = this.fft_peakFreqCol };
							columnsToolstripMenuItem.DropDownItems.Add(colItem);
						}

						if (tableSettings != null)
						{
							ToolStripMenuItem colItem = new ToolStripMenuItem(this.fft_rmsCol.Caption, null, ChangeColumnVisibilityClick) { Checked = tableSettings.ShowRMSCol, Tag = this.fft_rmsCol };
							columnsToolstripMenuItem.DropDownItems.Add(colItem);
						}

						if (tableSettings != null)
						{
							// The alert and alarm items are prefixed with the caption of their
							// band, gridBand1 for the peak columns and gridBand2 for the RMS
							// columns.
							ToolStripMenuItem colItem = new ToolStripMenuItem(this.gridBand1.Caption + " " + this.fft_alertPeakCol.Caption, null, ChangeColumnVisibilityClick) { Checked = tableSettings.ShowPeakAlertCol, Tag = this.fft_alertPeakCol };
							columnsToolstripMenuItem.DropDownItems.Add(colItem);
						}

						if (tableSettings != null)
						{
							ToolStripMenuItem colItem = new ToolStripMenuItem(this.gridBand1.Caption + " " + this.fft_alarmPeakCol.Caption, null, ChangeColumnVisibilityClick) { Checked = tableSettings.ShowPeakAlarmCol, Tag = this.fft_alarmPeakCol };
							columnsToolstripMenuItem.DropDownItems.Add(colItem);
						}

						if (tableSettings != null)
						{
							ToolStripMenuItem colItem = new ToolStripMenuItem(this.gridBand2.Caption + " " + this.fft_alertRMSCol.Caption, null, ChangeColumnVisibilityClick) { Checked = tableSettings.ShowRMSAlertCol, Tag = this.fft_alertRMSCol };
							columnsToolstripMenuItem.DropDownItems.Add(colItem);
						}

						if (tableSettings != null)
						{
							ToolStripMenuItem colItem = new ToolStripMenuItem(this.gridBand2.Caption + " " + this.fft_alarmRMSCol.Caption, null, ChangeColumnVisibilityClick) { Checked = tableSettings.ShowRMSAlarmCol, Tag = this.fft_alarmRMSCol };
							columnsToolstripMenuItem.DropDownItems.Add(colItem);
						}

						if (tableSettings != null)
						{
							ToolStripMenuItem colItem = new ToolStripMenuItem(this.enabledCol.Caption, null, ChangeColumnVisibilityClick) { Checked = tableSettings.ShowEnabledCol, Tag = this.enabledCol };
							columnsToolstripMenuItem.DropDownItems.Add(colItem);
						}

						if (tableSettings != null)
						{
							ToolStripMenuItem colItem = new ToolStripMenuItem(this.collapsedCol.Caption, null, ChangeColumnVisibilityClick) { Checked = tableSettings.ShowCollapsedCol, Tag = this.collapsedCol };
							columnsToolstripMenuItem.DropDownItems.Add(colItem);
						}

						// properties of graph - that appear in table as well
						this.menu.Items.Add(new ToolStripSeparator());

						// Stays Guid.Empty when the right click is not on a row, and is passed to
						// the manager that way.
						Guid mouseOnCurveId = Guid.Empty;
						BandedGridHitInfo hitInfo = gridView1.CalcHitInfo(e.Location);
						if (hitInfo != null)
						{
							if (hitInfo.InRow || hitInfo.InRowCell)
							{
								SpectrumBandValuesForTableExtended spectrumBandValues =
									gridView1.GetRow(hitInfo.RowHandle) as SpectrumBandValuesForTableExtended;

								if (spectrumBandValues != null)
								{
									mouseOnCurveId = spectrumBandValues.CurveGuid;
								}
							}
						}
						// The manager adds its own items for the curve under the cursor, or for
						// Guid.Empty.
						spectrumManager.AddOnShowPropertiesFromTableToContextMenu(this.menu, mouseOnCurveId);
					}
				}
                this.menu.Show(this.PointToScreen(e.Location));
            }
        }

		/// <summary>
		/// Forwards to the chart's table visibility handler with null sender and null arguments.
		/// </summary>
		private void VisualizeTableClick(object sender, EventArgs e)
		{
			spectrumManager.Chart.VisualizeTableClick(null, null);
		}
		/// <summary>
		/// Forwards to the chart's graph visibility handler with null sender and null arguments.
		/// </summary>
		private void VisualizeGraphClick(object sender, EventArgs e)
		{
			spectrumManager.Chart.VisualizeGraphClick(null, null);
		}

		/// <summary>
		/// Restores automatic closing once the pointer leaves the Columns submenu.
		/// </summary>
		void DropDown_MouseLeave(object sender, EventArgs e)
		{
			columnsToolstripMenuItem.DropDown.AutoClose = true;
			this.menu.AutoClose = true;
		}

		/// <summary>
		/// Suspends automatic closing of both menus while the pointer is inside the Columns
		/// submenu.
		/// </summary>
		void DropDown_MouseEnter(object sender, EventArgs e)
		{
			columnsToolstripMenuItem.DropDown.AutoClose = false;
			this.menu.AutoClose = false;
		}

		/// <summary>
		/// Called when an item in the columns context menu is clicked. Toggles the
		/// visibility setting of the related column.
		/// </summary>
		private void ChangeColumnVisibilityClick(object sender, EventArgs e)
		{
			ToolStripMenuItem si = sender as ToolStripMenuItem;
			if (si == null) return;
			// Keeps both menus open after the click so further columns can be toggled.
			columnsToolstripMenuItem.DropDown.AutoClose = false;
			this.menu.AutoClose = false;

			// Flips the item's own check mark straight away. The setting itself is flipped
			// separately on a fresh settings object below.
			si.Checked = !si.Checked;
			si.Invalidate();

			SpectrumBandTableManager spectrumBandTableManager = spectrumManager.BandTableManager;
			if (spectrumBandTableManager == null) return;

			// Gets fresh settings from the manager, flips the flag matching the tagged column, and
			// hands the settings back through ApplySettings.
			SpectrumBandTableSettings tableSettings = spectrumBandTableManager.CreateSettings() as SpectrumBandTableSettings;
			GridColumn col = (si.Tag as GridColumn);
			if (col == null) return;

			if (col == bandNumberCol)
			{
				tableSettings.ShowBandNumber = !tableSettings.ShowBandNumber;
			}
			// The band number test stands apart from the chain. bandNumberCol matches no branch of
			// the chain, so exactly one flag changes per click.
			if (col == bandNameCol)
			{
				tableSettings.ShowBandNameCol = !tableSettings.ShowBandNameCol;
			}
			else if (col == centerCol)
			{
				tableSettings.ShowCenterCol = !tableSettings.ShowCenterCol;
			}
			else if (col == deltaCol)
			{
				tableSettings.ShowDeltaCol = !tableSettings.ShowDeltaCol;
			}
			else if (col == lowerCol)
			{
				tableSettings.ShowLowCol = !tableSettings.ShowLowCol;
			}
			else if (col == upperFreqCol)
			{
				tableSettings.ShowUppCol = !tableSettings.ShowUppCol;
			}
			else if (col == fft_peakCol)
			{
				tableSettings.ShowPeakCol = !tableSettings.ShowPeakCol;
			}
			else if (col == fft_peakFreqCol)
			{
				tableSettings.ShowPeakFreqCol = !tableSettings.ShowPeakFreqCol;
			}
			else if (col == fft_rmsCol)
			{
				tableSettings.ShowRMSCol = !tableSettings.ShowRMSCol;
			}
            else if (col == fft_alarmPeakCol)
            {
                tableSettings.ShowPeakAlarmCol = !tableSettings.ShowPeakAlarmCol;
            }
            else if (col == fft_alertPeakCol)
            {
                tableSettings.ShowPeakAlertCol = !tableSettings.ShowPeakAlertCol;
            }
            else if (col == fft_alarmRMSCol)
            {
                tableSettings.ShowRMSAlarmCol = !tableSettings.ShowRMSAlarmCol;
            }
            else if (col == fft_alertRMSCol)
            {
                tableSettings.ShowRMSAlertCol = !tableSettings.ShowRMSAlertCol;
            }
            else if (col == enabledCol)
            {
                tableSettings.ShowEnabledCol = !tableSettings.ShowEnabledCol;
            }
            else if (col == collapsedCol)
            {
                tableSettings.ShowCollapsedCol = !tableSettings.ShowCollapsedCol;
            }
			spectrumBandTableManager.ApplySettings(tableSettings);
		}

        #endregion

        #region Refresh-Sort-Settings

        /// <summary>
        /// Takes the fast path when the existing list holds only wanted curves, every incoming row
        /// matches an existing (curve, band) row, and the counts are equal. The values are then
        /// copied in place and the grid is refreshed with its expansion kept. Any other case
        /// rebuilds the list. Example: rows A1 to A3 with incoming A1 to A3 update in place, while
        /// incoming A1 to A4 rebuilds because A4 has no match.
        /// </summary>
        public void UpdateDataSource(List<SpectrumBandValuesForTableExtended> inspectraSpectrumValues, List<Guid> curveIds)
        {
            // Reads the settings from BandTableManager, which must be non-null here.
            SpectrumBandTableSettings tableSettings = spectrumManager.BandTableManager.Settings;

            BindingList<SpectrumBandValuesForTableExtended> dataSource = gridControl1.DataSource as BindingList<SpectrumBandValuesForTableExtended>;
            bool needToResetBindings = dataSource == null;
            if (!needToResetBindings)
            {
                // Any existing row whose curve is not in curveIds forces a rebuild.
                for (int i = 0; i < dataSource.Count; i++)
                {
                    SpectrumBandValuesForTableExtended row = dataSource[i];
                    if (!curveIds.Contains(row.CurveGuid))
                    {
                        needToResetBindings = true;
                        break;
                    }
                }

                // Indexes the existing rows by curve and then by band number. If a key appears
                // twice, the last row wins.
                Dictionary<Guid, Dictionary<int, SpectrumBandValuesForTableExtended>> dict = new Dictionary<Guid, Dictionary<int, SpectrumBandValuesForTableExtended>>();
                foreach (SpectrumBandValuesForTableExtended row in dataSource)
                {
                    Dictionary<int, SpectrumBandValuesForTableExtended> innerDict;
                    if (!dict.TryGetValue(row.CurveGuid, out innerDict))
                    {
                        innerDict = new Dictionary<int, SpectrumBandValuesForTableExtended>();
                        dict[row.CurveGuid] = innerDict;
                    }
                    innerDict[row.BandNumber] = row;
                }

                // Copies each incoming row into its existing counterpart so the grid keeps the
                // same objects. The loop stops at the first unmatched row. Rows copied before that
                // stay copied, but the rebuild replaces them anyway.
                for (int i = 0; i < inspectraSpectrumValues.Count; i++)
                {
                    SpectrumBandValuesForTableExtended newRow = inspectraSpectrumValues[i];

                    bool newRowWasAdded = false;

                    Dictionary<int, SpectrumBandValuesForTableExtended> innerDict;
                    SpectrumBandValuesForTableExtended justUpdated;
                    if (dict.TryGetValue(newRow.CurveGuid, out innerDict))
                    {
                        if (innerDict.TryGetValue(newRow.BandNumber, out justUpdated))
                        {
                            Copy(newRow, justUpdated);
                            newRowWasAdded = true;
                        }
                    }
                    if (!newRowWasAdded)
                    {
                        needToResetBindings = true;
                        break;
                    }
                }
                // Fewer incoming values than rows means some rows must be removed, which only the
                // rebuild path does.
                if (inspectraSpectrumValues.Count != dataSource.Count)
                    needToResetBindings = true;
            }

            if (needToResetBindings)
            {
                if (dataSource == null)
                {
                    BindingList<SpectrumBandValuesForTableExtended> list
                        = new BindingList<SpectrumBandValuesForTableExtended>();
                    gridControl1.DataSource = list;
                    dataSource = list;
                }
                else
                {
                    dataSource.Clear();
                }

                // Adding with notifications off and then calling ResetBindings once replaces a
                // change event per row with a single list reset.
                dataSource.RaiseListChangedEvents = false;
                foreach (SpectrumBandValuesForTableExtended row in inspectraSpectrumValues)
                {
                    dataSource.Add(row);
                }
                dataSource.RaiseListChangedEvents = true;
                dataSource.ResetBindings();
                // After a rebuild the sort is forced and every group is expanded, then the
                // manager's Z and Space states are released.
                Sort(tableSettings, true);
                gridView1.ExpandAllGroups();
                spectrumManager.LetterZUp();
                spectrumManager.SpaceUp();
            }
            else
            {
                // Expanded groups are saved by curve id and restored after the refresh. The
                // designer sets KeepGroupExpandedOnSorting to false, so re-sorting could otherwise
                // change which groups are open.
                List<Guid> expandedGroups = GetExpandedGroups();
                gridView1.RefreshData();
                Sort(tableSettings, false);
                gridView1.Invalidate();
                SetExpandedGroups(expandedGroups);
            }
        }

        /// <summary>
        /// SortInfo[0] is the Description group column and SortInfo[1] is the secondary column.
        /// With no secondary entry, nothing happens. With no configured column, a forced sort falls
        /// back to band number and an unforced one keeps the current sort. The sort is rewritten
        /// only if the column or order changed. Example: AutoSort on with RMS descending gives
        /// Description descending, then RMS descending.
        /// </summary>
        public void Sort(SpectrumBandTableSettings tableSettings, bool bForceSorting)
        {
            GridColumn configuredColumn = gridView1.SortInfo.Count > 1 ? gridView1.SortInfo[1].Column : null;
            if (configuredColumn == null)
            {
                return;
            }

            DevExpress.Data.ColumnSortOrder newOrder = GetSortOrder(tableSettings);
            GridColumn newColumn = GetSortColumn(tableSettings);
            if (newColumn == null)
            {
                if (bForceSorting)
                    newColumn = bandNumberCol;
                else
                    return;
            }

            if (configuredColumn != newColumn ||
               gridView1.SortInfo[1].SortOrder != newOrder)
            {
                // Both entries take the new order, so the groups are reordered too. The final
                // argument 1 keeps Description as the only group column.
                gridView1.SortInfo.ClearAndAddRange(new GridColumnSortInfo[] { new GridColumnSortInfo(inspectraModuleCol, newOrder),
                        new GridColumnSortInfo(newColumn, newOrder) }, 1);
            }
        }

        /// <summary>
        /// Ascending unless AutoSort is on with an order other than Ascending.
        /// </summary>
        private static DevExpress.Data.ColumnSortOrder GetSortOrder(SpectrumBandTableSettings tableSettings)
        {
            if (tableSettings.AutoSort)
            {
                if (tableSettings.AutoSortOrder == SortOrder.Ascending)
                    return DevExpress.Data.ColumnSortOrder.Ascending;
                else
                    return DevExpress.Data.ColumnSortOrder.Descending;
            }

            return DevExpress.Data.ColumnSortOrder.Ascending;
        }

        /// <summary>
        /// Returns null when AutoSort is off or the configured column matches none of the cases.
        /// </summary>
        private GridColumn GetSortColumn(SpectrumBandTableSettings tableSettings)
        {
            if (tableSettings.AutoSort)
            {
                if (tableSettings.AutoSortColumn == SpectrumBandTableColumn.BandName)
                    return bandNameCol;
                else if (tableSettings.AutoSortColumn == SpectrumBandTableColumn.Center)
                    return centerCol;
                else if (tableSettings.AutoSortColumn == SpectrumBandTableColumn.Delta)
                    return deltaCol;
                else if (tableSettings.AutoSortColumn == SpectrumBandTableColumn.Upper)
                    return upperFreqCol;
                else if (tableSettings.AutoSortColumn == SpectrumBandTableColumn.Lower)
                    return lowerCol;
                else if (tableSettings.AutoSortColumn == SpectrumBandTableColumn.Peak)
                    return fft_peakCol;
                else if (tableSettings.AutoSortColumn == SpectrumBandTableColumn.RMS)
                    return fft_rmsCol;
                else if (tableSettings.AutoSortColumn == SpectrumBandTableColumn.PeakFreq)
                    return fft_peakFreqCol;
                else if (tableSettings.AutoSortColumn == SpectrumBandTableColumn.PeakAlarm)
                    return fft_alarmPeakCol;
                else if (tableSettings.AutoSortColumn == SpectrumBandTableColumn.PeakAlert)
                    return fft_alertPeakCol;
                else if (tableSettings.AutoSortColumn == SpectrumBandTableColumn.RMSAlarm)
                    return fft_alarmRMSCol;
                else if (tableSettings.AutoSortColumn == SpectrumBandTableColumn.RMSAlert)
                    return fft_alertRMSCol;
                else if (tableSettings.AutoSortColumn == SpectrumBandTableColumn.BandNumber)
                    return bandNumberCol;
            }
            return null;
        }

        /// <summary>
        /// Public entry that always forces a sort, falling back to band number when the settings
        /// name no column.
        /// </summary>
        public void ApplySorting(SpectrumBandTableSettings tableSettings)
        {
            Sort(tableSettings, true);
        }

		/// <summary>
		/// For each visible group row, reads its first child's curve. Listed curves are expanded
		/// and the others collapsed. Groups without a valid first child are left as they are.
		/// Layout is suspended around the loop.
		/// </summary>
		private void SetExpandedGroups(List<Guid> expandedGroups)
		{
			this.gridControl1.SuspendLayout();
			for (int i = 0; i < gridView1.RowCount; i++)
			{
				int h = gridView1.GetVisibleRowHandle(i);
				if (gridView1.IsGroupRow(h))
				{
					int child = gridView1.GetChildRowHandle(h, 0);
					if (gridView1.IsValidRowHandle(child))
					{
						SpectrumBandValuesForTableExtended row =
							gridView1.GetRow(child) as SpectrumBandValuesForTableExtended;
						if (row != null && expandedGroups.Contains(row.CurveGuid))
						{
							if (!gridView1.GetRowExpanded(h))
								gridView1.ExpandGroupRow(h);
						}
						else
						{
							if (gridView1.GetRowExpanded(h))
								gridView1.CollapseGroupRow(h);
						}
					}
				}
			}
			this.gridControl1.ResumeLayout();
		}
		/// <summary>
		/// Collects the curve of each expanded group through its first child row. Collapsed groups
		/// are left out, so SetExpandedGroups collapses them again.
		/// </summary>
		private List<Guid> GetExpandedGroups()
		{
			List<Guid> expandedGroups = new List<Guid>();
			for (int i = 0; i < gridView1.RowCount; i++)
			{
				int h = gridView1.GetVisibleRowHandle(i);
				if (gridView1.IsGroupRow(h) && gridView1.GetRowExpanded(h))
				{
					int child = gridView1.GetChildRowHandle(h, 0);
					if (gridView1.IsValidRowHandle(child))
					{
						SpectrumBandValuesForTableExtended row =
							gridView1.GetRow(child) as SpectrumBandValuesForTableExtended;
						if (row != null)
							expandedGroups.Add(row.CurveGuid);
					}
				}
			}
			return expandedGroups;
		}
        /// <summary>
        /// Empties the list only when it has rows. The same BindingList stays bound, so the next
        /// UpdateDataSource sees a count mismatch and refills it through the rebuild path.
        /// </summary>
        public void ClearTable()
        {
            BindingList<SpectrumBandValuesForTableExtended> dataSource = gridControl1.DataSource as BindingList<SpectrumBandValuesForTableExtended>;
            if (dataSource != null && dataSource.Count > 0)
            {
                dataSource.Clear();
                gridView1.RefreshData();
                gridView1.Invalidate();
            }
        }
        /// <summary>
        /// Removes every row of one curve. It walks backwards so RemoveAt does not shift rows not
        /// yet checked. The grid is refreshed only if something was removed.
        /// </summary>
        public void ClearTable(Guid curveId)
        {
            bool removed = false;
            if (gridControl1.DataSource != null)
            {
                BindingList<SpectrumBandValuesForTableExtended> dataSource
                    = gridControl1.DataSource as BindingList<SpectrumBandValuesForTableExtended>;
                for (int i = dataSource.Count - 1; i >= 0; i--)
                {
                    if (dataSource[i].CurveGuid == curveId)
                    {
                        dataSource.RemoveAt(i);
                        removed = true;
                    }
                }
            }
            if (removed)
            {
                gridView1.RefreshData();
                gridView1.Invalidate();
            }
        }
        /// <summary>
        /// Copies the listed values into an existing row. Enabled, Collapsed and Description are
        /// not assigned here, so the existing row keeps its own values for them.
        /// </summary>
        private static void Copy(SpectrumBandValuesForTableExtended from, SpectrumBandValuesForTableExtended to)
        {
            to.BandName = from.BandName;
            to.BandNumber = from.BandNumber;
            to.ValidEventMetadata = from.ValidEventMetadata;
            to.EventsDeadbands = from.EventsDeadbands;
            to.EventsLimits = from.EventsLimits;
            to.EventsTimes = from.EventsTimes;
            to.FirstCalculationReady = from.FirstCalculationReady;
            to.LowerFreq = from.LowerFreq;
            to.UpperFreq = from.UpperFreq;
            to.Valid = from.Valid;
            to.StatusBandEvents = from.StatusBandEvents;
			to.RMSValue = from.RMSValue;
			to.PeakValue = from.PeakValue;
			to.PeakFreqValue = from.PeakFreqValue;
			to.RMSActive = from.RMSActive;
			to.PeakActive = from.PeakActive;
			to.PeakFreqActive = from.PeakFreqActive;
            to.CurveGuid = from.CurveGuid;
        }

        #endregion

        #region Other-Functions

        /// <summary>
        /// Measures the full view height against an unbounded rectangle and adds the horizontal
        /// scrollbar height when that bar shows. It reads GridView's non-public instance field
        /// scrollInfo by reflection and clears the view info afterwards.
        /// </summary>
        public int GetRequiredHeight()
        {
            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridViewInfo viewInfo
                    = this.gridView1.GetViewInfo() as DevExpress.XtraGrid.Views.Grid.ViewInfo.GridViewInfo;

            DevExpress.XtraGrid.Scrolling.ScrollInfo scrollInfo = (
            typeof(DevExpress.XtraGrid.Views.Grid.GridView).GetField("scrollInfo",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .GetValue(gridView1)) as DevExpress.XtraGrid.Scrolling.ScrollInfo;

            // Without a data source the required height is 10.
            int res = gridControl1.DataSource != null ? viewInfo.CalcRealViewHeight(new Rectangle(0, 0, Int32.MaxValue, Int32.MaxValue), true) : 10;
            if (scrollInfo.HScrollVisible)
            {
                res += scrollInfo.HScrollRect.Height;
            }
            viewInfo.Clear();
            return res;
		}

		/// <summary>
		/// Recalculates the layout, re-reads the data source and repaints, unless
		/// disableRefreshVariableData is set.
		/// </summary>
		public void RefreshVariableData()
		{
			if (disableRefreshVariableData) return;
			gridView1.LayoutChanged();
			this.gridControl1.RefreshDataSource();
			gridView1.Invalidate();
        }

        #endregion

        #region View-events

        /// <summary>
        /// Drops on this control go to the manager's legend drop handling, with null as the second
        /// argument.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            spectrumManager.OnDragDropFromLegend(drgevent, null);
        }

        /// <summary>
        /// Drag entry is reported to the manager's legend handling after the base processing.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            spectrumManager.OnDragEnterFromLegend(drgevent);
        }

        /// <summary>
        /// Drag leave is reported to the manager's legend handling after the base processing.
        /// </summary>
        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
            spectrumManager.OnDragLeaveFromLegend();
        }

        /// <summary>
        /// Drag-over movement is reported to the manager's legend handling after the base
        /// processing.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            spectrumManager.OnDragOverFromLegend(drgevent);
        }

        /// <summary>
        /// Acts only on left clicks on a column header while the current cursor is the default one.
        /// It is skipped when the focused row is invalid, the new-item row or a group row.
        /// </summary>
        protected void View_MouseUpHeaderClicking(object sender, MouseEventArgs e)
        {
            GridView view = sender as GridView;
            if (view == null || e.Button != MouseButtons.Left || Cursor.Current != Cursors.Default)
                return;

            GridHitInfo hitInfo = view.CalcHitInfo(new Point(e.X, e.Y));
            if (hitInfo.InColumn)
            {
                GridColumn column = hitInfo.Column;
                int focusedRowHandle = view.FocusedRowHandle;
                if (focusedRowHandle == GridControl.InvalidRowHandle || view.IsNewItemRow(focusedRowHandle) || view.IsGroupRow(focusedRowHandle))
                    return;

                HandleHeaderClicking(view, column, focusedRowHandle);
            }
        }

        /// <summary>
        /// Copies the focused row's Collapsed or Enabled value to each following row in visible
        /// order. It stops when GetRow no longer yields a band row, and any exception also ends the
        /// walk. Example: focused visible index 2 means indexes 3, 4 and so on are set. For other
        /// columns, value stays null and the rows are only walked.
        /// </summary>
        protected void HandleHeaderClicking(GridView view, GridColumn column, int refRow)
        {
            SpectrumBandValuesForTableExtended refValues = view.GetRow(refRow) as SpectrumBandValuesForTableExtended;
            if (refValues == null)
                return;

            object value = null;
            if (column == collapsedCol)
                value = refValues.Collapsed;
            else if (column == enabledCol)
                value = refValues.Enabled;

            try
            {
                int visibleIndex = gridView1.GetVisibleIndex(refRow) + 1;
                while (true)
                {
                    int rowHandle = view.GetVisibleRowHandle(visibleIndex);
                    SpectrumBandValuesForTableExtended row = view.GetRow(rowHandle) as SpectrumBandValuesForTableExtended;
                    if (row == null)
                        break;

                    if (column == collapsedCol || column == enabledCol)
                    {
                        if (column == collapsedCol)
                            row.Collapsed = (bool)value;
                        else
                            row.Enabled = (bool)value;
                        gridView1.RefreshRowCell(rowHandle, column);
                    }
                    visibleIndex++;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stores the flag. When enabling, it finds the table rows matching the chart's highlighted
        /// bands, and if some are off screen it scrolls so that as many as fit appear centred. It
        /// repaints in both cases.
        /// </summary>
        public void EnableBandHighlighting(bool enable)
        {
            highlightingEnabled = enable;
            if (highlightingEnabled)
            {
                SpectrumSlaveChart chart = spectrumManager.Chart as SpectrumSlaveChart;
                List<SpectrumSlaveChart.BandAndGuid> highlightedBands = chart.GetHighlightedBands();
                // A copy of the bound list is used, so each row's list index can be turned into a
                // row handle with GetRowHandle.
                List<SpectrumBandValuesForTableExtended> allRows = new List<SpectrumBandValuesForTableExtended>(
                    gridControl1.DataSource as BindingList<SpectrumBandValuesForTableExtended>);
                List<SpectrumBandValuesForTableExtended> highlightedRows = new List<SpectrumBandValuesForTableExtended>();
                List<SpectrumBandValuesForTableExtended> visibleHighlightedRows = new List<SpectrumBandValuesForTableExtended>();

                foreach (SpectrumSlaveChart.BandAndGuid bandAndGuid in highlightedBands)
                {
                    SpectrumBandValuesForTableExtended row = allRows.Find(
                        x => x.BandNumber == bandAndGuid.BandNumber && x.CurveGuid == bandAndGuid.Guid);
                    if (row != null)
                    {
                        highlightedRows.Add(row);
                        int rowHandle = gridView1.GetRowHandle(allRows.IndexOf(row));
                        if (gridView1.IsRowVisible(rowHandle) == RowVisibleState.Visible)
                            visibleHighlightedRows.Add(row);
                    }
                }

                // Scrolls only when at least one highlighted row is not fully visible.
                if (highlightedRows.Count != visibleHighlightedRows.Count)
                {
                    // Sorted by lower frequency, highest first, so the window below is seeded with
                    // the highest-frequency band.
                    highlightedRows.Sort((x, y) => y.LowerFreq.CompareTo(x.LowerFreq));

                    BandedGridViewInfo viewInfo = gridView1.GetViewInfo() as BandedGridViewInfo;
                    // One row is subtracted when the last row on screen is only partly shown.
                    int rowsOnScreen = viewInfo.RowsInfo.Count;
                    int lastRowHandle = gridView1.GetVisibleRowHandle(gridView1.TopRowIndex + rowsOnScreen - 1);
                    if (gridView1.IsRowVisible(lastRowHandle) != RowVisibleState.Visible)
                        rowsOnScreen--;

                    if (rowsOnScreen >= 1)
                    {
                        int firstIndex = -1;
                        int lastIndex = -1;
                        List<SpectrumBandValuesForTableExtended> fittingRows = new List<SpectrumBandValuesForTableExtended>();
                        // Grows a window greedily while its span stays within rowsOnScreen, and
                        // rows inside the window are not added again. Example with 10 rows on
                        // screen and indexes 30, 12, 25: 30 opens the window. 12 would span 19
                        // rows and is skipped. 25 moves the start, giving a span of 6, a margin of
                        // 2 and TopRowIndex 23.
                        for (int i = 0; i < highlightedRows.Count; i++)
                        {
                            SpectrumBandValuesForTableExtended row = highlightedRows[i];
                            int rowHandle = gridView1.GetRowHandle(allRows.IndexOf(row));
                            int visibleIndex = gridView1.GetVisibleIndex(rowHandle);
                            if (visibleIndex > lastIndex || visibleIndex < firstIndex)
                            {
                                if (firstIndex < 0 && lastIndex < 0)
                                {
                                    firstIndex = visibleIndex;
                                    lastIndex = visibleIndex;
                                    fittingRows.Add(row);
                                }
                                else if (visibleIndex > lastIndex)
                                {
                                    if (visibleIndex - firstIndex + 1 <= rowsOnScreen)
                                    {
                                        lastIndex = visibleIndex;
                                        fittingRows.Add(row);
                                    }
                                }
                                else if (lastIndex - visibleIndex + 1 <= rowsOnScreen)
                                {
                                    firstIndex = visibleIndex;
                                    fittingRows.Add(row);
                                }
                            }
                        }

                        // Scrolls only when the highlighted rows already visible differ from the
                        // rows that fit the window.
                        if (visibleHighlightedRows.Count != fittingRows.Count || visibleHighlightedRows.Except(fittingRows).Any())
                        {
                            int span = lastIndex - firstIndex + 1;
                            int margin = (rowsOnScreen - span) / 2;
                            gridView1.TopRowIndex = Math.Max(0, firstIndex - margin);
                        }
                    }
                }
            }
            gridView1.LayoutChanged();
            gridView1.Invalidate();
        }

        /// <summary>
        /// Applies each column's visibility flag, then shows each band only when at least one of
        /// the columns tested for it is visible. The Description group column is not touched.
        /// </summary>
        public void ApplyColumnVisibilitySettings(SpectrumBandTableSettings tableSettings)
        {
            lowerCol.Visible = tableSettings.ShowLowCol;
            upperFreqCol.Visible = tableSettings.ShowUppCol;
            centerCol.Visible = tableSettings.ShowCenterCol;
            deltaCol.Visible = tableSettings.ShowDeltaCol;
            bandNameCol.Visible = tableSettings.ShowBandNameCol;
            bandNumberCol.Visible = tableSettings.ShowBandNumber;
            fft_peakCol.Visible = tableSettings.ShowPeakCol;
            fft_peakFreqCol.Visible = tableSettings.ShowPeakFreqCol;
            fft_rmsCol.Visible = tableSettings.ShowRMSCol;
            enabledCol.Visible = tableSettings.ShowEnabledCol;
            collapsedCol.Visible = tableSettings.ShowCollapsedCol;
            fft_alarmPeakCol.Visible = tableSettings.ShowPeakAlarmCol;
            fft_alertPeakCol.Visible = tableSettings.ShowPeakAlertCol;
            fft_alarmRMSCol.Visible = tableSettings.ShowRMSAlarmCol;
            fft_alertRMSCol.Visible = tableSettings.ShowRMSAlertCol;

            gridBand1.Visible = fft_alarmPeakCol.Visible || fft_alertPeakCol.Visible;
            gridBand2.Visible = fft_alarmRMSCol.Visible || fft_alertRMSCol.Visible;
            gridBand17.Visible = lowerCol.Visible || upperFreqCol.Visible || centerCol.Visible || deltaCol.Visible
                || bandNameCol.Visible || fft_peakCol.Visible || fft_peakFreqCol.Visible || fft_rmsCol.Visible;
            gridBand3.Visible = enabledCol.Visible || collapsedCol.Visible;
            this.Invalidate();
        }
        #endregion

		/// <summary>
		/// Shows a tooltip only on the four event columns. The event lists must all have at least
		/// four entries, the status must not be Nothing, and ValidEventMetadata must be true. The
		/// tooltip id joins band number and index, for example "7_3", so each band and column pair
		/// counts as a distinct object.
		/// </summary>
		private void tooltipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
		{
			GridHitInfo hitInfo = gridView1.CalcHitInfo(e.ControlMousePosition);
			if (!hitInfo.InRow && !hitInfo.InRowCell)
				return;

			SpectrumBandValuesForTableExtended spectrumBandValues =
					gridView1.GetRow(hitInfo.RowHandle) as SpectrumBandValuesForTableExtended;

			if (spectrumBandValues == null)
				return;

			int index = -1;
			if (hitInfo.Column == fft_alertPeakCol)
			{
				index = 0;
			}
			else if (hitInfo.Column == fft_alertRMSCol)
			{
				index = 2;
			}
			else if (hitInfo.Column == fft_alarmPeakCol)
			{
				index = 1;
			}
			else if (hitInfo.Column == fft_alarmRMSCol)
			{
				index = 3;
			}
			if (index < 0)
				return;

            if (spectrumBandValues.EventsDeadbands.Count < 4 || 
                spectrumBandValues.EventsLimits.Count < 4 || 
                spectrumBandValues.EventsTimes.Count < 4 ||
                spectrumBandValues.StatusBandEvents.Count < 4)
			{
				return;
			}

			if (spectrumBandValues.StatusBandEvents[index] == BandEventStatus.Nothing || 
				!spectrumBandValues.ValidEventMetadata)
				return;

			string composedTooltip = GetComposedTooltip(spectrumBandValues, index);
			if (!string.IsNullOrEmpty(composedTooltip))
			{
				ToolTipControlInfo info = new ToolTipControlInfo(spectrumBandValues.BandNumber + "_" + index, composedTooltip);
				e.Info = info;
			}
		}

		/// <summary>
		/// Builds the title from the index, with 0 and 1 for Peak, 2 and 3 for RMS, 0 and 2 for
		/// Alert, and 1 and 3 for Alarm. The limit line is always added, while the dead-band and
		/// time lines appear only when non-zero. Missing curve metadata returns an empty string,
		/// which suppresses the tooltip.
		/// </summary>
		private string GetComposedTooltip(SpectrumBandValuesForTableExtended element, int index)
		{
			string peakRMS;
			if (index == 0 || index == 1)
			{
				peakRMS = qualelia.View.FFT.Properties.Resources.Peak;
			}
			else
			{
				peakRMS = qualelia.View.FFT.Properties.Resources.RMS;
			}

			string alarmAlert;
			if (index == 0 || index == 2)
			{
				alarmAlert = qualelia.View.FFT.Properties.Resources.Alert;
			}
			else
			{
				alarmAlert = qualelia.View.FFT.Properties.Resources.Alarm;
			}
			string composedTooltip = peakRMS + " " + alarmAlert + ":" + "\n";

			double limit = element.EventsLimits[index];
			double deadBand = element.EventsDeadbands[index];
			double time = element.EventsTimes[index];

			// The unit comes from the view's metadata for this row's curve.
			List<CurveMetadata> curvesMetadata = spectrumManager.View.GetCurvesMetadata();
            if (curvesMetadata == null)
                return string.Empty;
			CurveMetadata curve = curvesMetadata.Find(x => x.CurveId == element.CurveGuid);
			if (curve == null)
				return string.Empty;
			string unit = curve.SpectrumUnit;

			string limitText = "  " + qualelia.View.FFT.Properties.Resources.Limit + ": " +
							   cytaRio.Shared.Inspectra.SpectrumBandValuesForTable.Format(limit) + " " + unit;
            string deadBandText = string.Empty; 
			string timeText = string.Empty;
			if (deadBand != 0)
			{
				deadBandText = "\n" + "  " + qualelia.View.FFT.Properties.Resources.DeadBand + ": " +
							   cytaRio.Shared.Inspectra.SpectrumBandValuesForTable.Format(deadBand) + " " + unit;
			}
			if (time != 0)
			{
				string timeUnit = qualelia.View.FFT.Properties.Resources.MillisecondAbbrevation;
				timeText = "\n" + "  " + qualelia.View.FFT.Properties.Resources.Time + ": " +
						   cytaRio.Shared.Inspectra.SpectrumBandValuesForTable.Format(time) + " " + timeUnit;
			}

			return composedTooltip + limitText + deadBandText + timeText;
		}

		/// <summary>
		/// Returns the control's client size.
		/// </summary>
		public Size PixelSize
		{
			get { return ClientSize; }
        }
        /// <summary>
        /// Runs the base printing first, then prints the grid through GridPrinter with this control
        /// and the manager.
        /// </summary>
        protected override void PrintTo(Graphics printGfx, Rectangle printRect)
        {
            base.PrintTo(printGfx, printRect);

            GridPrinter gp = new GridPrinter(gridView1, this);
            gp.PrintHelp(printGfx, printRect, spectrumManager);
        }

        /// <summary>
        /// When visibility changes, asks the view to select a graph. The null checks cover the
        /// parameterless constructor, which never assigns spectrumManager.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (spectrumManager != null && spectrumManager.View != null)
                spectrumManager.View.TryToSelectOneGraph();
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpectrumBandsTableControl));
		this.gridControl1 = new DevExpress.XtraGrid.GridControl();
		this.gridView1 = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridView();
		this.gridBand17 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
		this.inspectraModuleCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.bandNumberCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.bandNameCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.centerCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.deltaCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.lowerCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.upperFreqCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.fft_peakCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.fft_peakFreqCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.fft_rmsCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.gridBand1 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
		this.fft_alertPeakCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.fft_alarmPeakCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.gridBand2 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
		this.fft_alertRMSCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.fft_alarmRMSCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.gridBand3 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
		this.enabledCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.collapsedCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.cycle_minimumCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.cycle_stdCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.cycle_maximumCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.cycle_rmsCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.cycle_maximumPositionCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.cycle_minimumPositionCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
		this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
		this.repositoryItemTextEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
		this.repositoryItemTextEdit3 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
		this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
		((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit3)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
		this.SuspendLayout();
		// 
		// gridControl1
		// 
		resources.ApplyResources(this.gridControl1, "gridControl1");
		this.gridControl1.MainView = this.gridView1;
		this.gridControl1.Name = "gridControl1";
		this.gridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit1,
            this.repositoryItemTextEdit2,
            this.repositoryItemTextEdit3,
            this.repositoryItemCheckEdit1});
		this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
		// 
		// gridView1
		// 
		this.gridView1.Appearance.Row.Options.UseTextOptions = true;
		this.gridView1.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
		this.gridView1.Bands.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.GridBand[] {
            this.gridBand17,
            this.gridBand1,
            this.gridBand2,
            this.gridBand3});
		this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn[] {
            this.inspectraModuleCol,
            this.bandNameCol,
            this.lowerCol,
            this.upperFreqCol,
            this.fft_peakCol,
            this.fft_peakFreqCol,
            this.fft_rmsCol,
            this.fft_alertPeakCol,
            this.fft_alertRMSCol,
            this.fft_alarmPeakCol,
            this.fft_alarmRMSCol,
            this.cycle_minimumCol,
            this.cycle_stdCol,
            this.cycle_maximumCol,
            this.cycle_rmsCol,
            this.cycle_maximumPositionCol,
            this.cycle_minimumPositionCol,
            this.centerCol,
            this.deltaCol,
            this.enabledCol,
            this.collapsedCol,
            this.bandNumberCol});
		this.gridView1.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
		this.gridView1.GridControl = this.gridControl1;
		this.gridView1.GroupCount = 1;
		this.gridView1.IndicatorWidth = 24;
		this.gridView1.Name = "gridView1";
		this.gridView1.OptionsBehavior.AutoSelectAllInEditor = false;
		this.gridView1.OptionsBehavior.AutoUpdateTotalSummary = false;
		this.gridView1.OptionsBehavior.KeepGroupExpandedOnSorting = false;
		this.gridView1.OptionsCustomization.AllowColumnMoving = false;
		this.gridView1.OptionsCustomization.AllowFilter = false;
		this.gridView1.OptionsCustomization.AllowGroup = false;
		this.gridView1.OptionsCustomization.ShowBandsInCustomizationForm = false;
		this.gridView1.OptionsDetail.AllowZoomDetail = false;
		this.gridView1.OptionsDetail.EnableMasterViewMode = false;
		this.gridView1.OptionsFilter.AllowFilterEditor = false;
		this.gridView1.OptionsNavigation.AutoMoveRowFocus = false;
		this.gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
		this.gridView1.OptionsSelection.EnableAppearanceFocusedRow = false;
		this.gridView1.OptionsSelection.EnableAppearanceHideSelection = false;
		this.gridView1.OptionsView.RowAutoHeight = true;
		this.gridView1.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
		this.gridView1.OptionsView.ShowGroupPanel = false;
		this.gridView1.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.inspectraModuleCol, DevExpress.Data.ColumnSortOrder.Ascending)});
		// 
		// gridBand17
		// 
		this.gridBand17.Columns.Add(this.inspectraModuleCol);
		this.gridBand17.Columns.Add(this.bandNumberCol);
		this.gridBand17.Columns.Add(this.bandNameCol);
		this.gridBand17.Columns.Add(this.centerCol);
		this.gridBand17.Columns.Add(this.deltaCol);
		this.gridBand17.Columns.Add(this.lowerCol);
		this.gridBand17.Columns.Add(this.upperFreqCol);
		this.gridBand17.Columns.Add(this.fft_peakCol);
		this.gridBand17.Columns.Add(this.fft_peakFreqCol);
		this.gridBand17.Columns.Add(this.fft_rmsCol);
		resources.ApplyResources(this.gridBand17, "gridBand17");
		this.gridBand17.OptionsBand.AllowMove = false;
		this.gridBand17.VisibleIndex = 0;
		// 
		// inspectraModuleCol
		// 
		resources.ApplyResources(this.inspectraModuleCol, "inspectraModuleCol");
		this.inspectraModuleCol.FieldName = "Description";
		this.inspectraModuleCol.Name = "inspectraModuleCol";
		this.inspectraModuleCol.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
		// 
		// bandNumberCol
		// 
		resources.ApplyResources(this.bandNumberCol, "bandNumberCol");
		this.bandNumberCol.FieldName = "BandNumber";
		this.bandNumberCol.Name = "bandNumberCol";
		// 
		// bandNameCol
		// 
		resources.ApplyResources(this.bandNameCol, "bandNameCol");
		this.bandNameCol.FieldName = "BandName";
		this.bandNameCol.Name = "bandNameCol";
		// 
		// centerCol
		// 
		resources.ApplyResources(this.centerCol, "centerCol");
		this.centerCol.FieldName = "CenterFreqString";
		this.centerCol.FieldNameSortGroup = "Freq";
		this.centerCol.Name = "centerCol";
		// 
		// deltaCol
		// 
		resources.ApplyResources(this.deltaCol, "deltaCol");
		this.deltaCol.FieldName = "DeltaFreqString";
		this.deltaCol.FieldNameSortGroup = "Delta";
		this.deltaCol.Name = "deltaCol";
		// 
		// lowerCol
		// 
		resources.ApplyResources(this.lowerCol, "lowerCol");
		this.lowerCol.FieldName = "LowerFreqString";
		this.lowerCol.FieldNameSortGroup = "LowerFreq";
		this.lowerCol.Name = "lowerCol";
		// 
		// upperFreqCol
		// 
		resources.ApplyResources(this.upperFreqCol, "upperFreqCol");
		this.upperFreqCol.FieldName = "UpperFreqString";
		this.upperFreqCol.FieldNameSortGroup = "UpperFreq";
		this.upperFreqCol.Name = "upperFreqCol";
		// 
		// fft_peakCol
		// 
		resources.ApplyResources(this.fft_peakCol, "fft_peakCol");
		this.fft_peakCol.FieldName = "PeakValueString";
		this.fft_peakCol.FieldNameSortGroup = "PeakValue";
		this.fft_peakCol.Name = "fft_peakCol";
		// 
		// fft_peakFreqCol
		// 
		resources.ApplyResources(this.fft_peakFreqCol, "fft_peakFreqCol");
		this.fft_peakFreqCol.FieldName = "PeakFreqValueString";
		this.fft_peakFreqCol.FieldNameSortGroup = "PeakFreqValue";
		this.fft_peakFreqCol.Name = "fft_peakFreqCol";
		// 
		// fft_rmsCol
		// 
		resources.ApplyResources(this.fft_rmsCol, "fft_rmsCol");
		this.fft_rmsCol.FieldName = "RMSValueString";
		this.fft_rmsCol.FieldNameSortGroup = "RMSValue";
		this.fft_rmsCol.Name = "fft_rmsCol";
		// 
		// gridBand1
		// 
		resources.ApplyResources(this.gridBand1, "gridBand1");
		this.gridBand1.Columns.Add(this.fft_alertPeakCol);
		this.gridBand1.Columns.Add(this.fft_alarmPeakCol);
		this.gridBand1.OptionsBand.AllowMove = false;
		this.gridBand1.VisibleIndex = 1;
		// 
		// fft_alertPeakCol
		// 
		resources.ApplyResources(this.fft_alertPeakCol, "fft_alertPeakCol");
		this.fft_alertPeakCol.FieldName = "PeakAlertEventString";
		this.fft_alertPeakCol.FieldNameSortGroup = "PeakAlertStatus";
		this.fft_alertPeakCol.Name = "fft_alertPeakCol";
		// 
		// fft_alarmPeakCol
		// 
		resources.ApplyResources(this.fft_alarmPeakCol, "fft_alarmPeakCol");
		this.fft_alarmPeakCol.FieldName = "PeakAlarmEventString";
		this.fft_alarmPeakCol.FieldNameSortGroup = "PeakAlarmStatus";
		this.fft_alarmPeakCol.Name = "fft_alarmPeakCol";
		// 
		// gridBand2
		// 
		resources.ApplyResources(this.gridBand2, "gridBand2");
		this.gridBand2.Columns.Add(this.fft_alertRMSCol);
		this.gridBand2.Columns.Add(this.fft_alarmRMSCol);
		this.gridBand2.OptionsBand.AllowMove = false;
		this.gridBand2.VisibleIndex = 2;
		// 
		// fft_alertRMSCol
		// 
		resources.ApplyResources(this.fft_alertRMSCol, "fft_alertRMSCol");
		this.fft_alertRMSCol.FieldName = "RMSAlertEventString";
		this.fft_alertRMSCol.FieldNameSortGroup = "RMSAlertStatus";
		this.fft_alertRMSCol.Name = "fft_alertRMSCol";
		// 
		// fft_alarmRMSCol
		// 
		resources.ApplyResources(this.fft_alarmRMSCol, "fft_alarmRMSCol");
		this.fft_alarmRMSCol.FieldName = "RMSAlarmEventString";
		this.fft_alarmRMSCol.FieldNameSortGroup = "RMSAlarmStatus";
		this.fft_alarmRMSCol.Name = "fft_alarmRMSCol";
		// 
		// gridBand3
		// 
		this.gridBand3.Columns.Add(this.enabledCol);
		this.gridBand3.Columns.Add(this.collapsedCol);
		resources.ApplyResources(this.gridBand3, "gridBand3");
		this.gridBand3.VisibleIndex = 3;
		// 
		// enabledCol
		// 
		resources.ApplyResources(this.enabledCol, "enabledCol");
		this.enabledCol.FieldName = "Enabled";
		this.enabledCol.Name = "enabledCol";
		// 
		// collapsedCol
		// 
		resources.ApplyResources(this.collapsedCol, "collapsedCol");
		this.collapsedCol.FieldName = "Collapsed";
		this.collapsedCol.Name = "collapsedCol";
		// 
		// cycle_minimumCol
		// 
		resources.ApplyResources(this.cycle_minimumCol, "cycle_minimumCol");
		this.cycle_minimumCol.Name = "cycle_minimumCol";
		// 
		// cycle_stdCol
		// 
		resources.ApplyResources(this.cycle_stdCol, "cycle_stdCol");
		this.cycle_stdCol.Name = "cycle_stdCol";
		// 
		// cycle_maximumCol
		// 
		resources.ApplyResources(this.cycle_maximumCol, "cycle_maximumCol");
		this.cycle_maximumCol.Name = "cycle_maximumCol";
		// 
		// cycle_rmsCol
		// 
		resources.ApplyResources(this.cycle_rmsCol, "cycle_rmsCol");
		this.cycle_rmsCol.Name = "cycle_rmsCol";
		// 
		// cycle_maximumPositionCol
		// 
		resources.ApplyResources(this.cycle_maximumPositionCol, "cycle_maximumPositionCol");
		this.cycle_maximumPositionCol.Name = "cycle_maximumPositionCol";
		// 
		// cycle_minimumPositionCol
		// 
		resources.ApplyResources(this.cycle_minimumPositionCol, "cycle_minimumPositionCol");
		this.cycle_minimumPositionCol.Name = "cycle_minimumPositionCol";
		// 
		// repositoryItemTextEdit1
		// 
		resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
		this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
		// 
		// repositoryItemTextEdit2
		// 
		this.repositoryItemTextEdit2.Appearance.Options.UseTextOptions = true;
		this.repositoryItemTextEdit2.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
		resources.ApplyResources(this.repositoryItemTextEdit2, "repositoryItemTextEdit2");
		this.repositoryItemTextEdit2.Name = "repositoryItemTextEdit2";
		// 
		// repositoryItemTextEdit3
		// 
		resources.ApplyResources(this.repositoryItemTextEdit3, "repositoryItemTextEdit3");
		this.repositoryItemTextEdit3.Name = "repositoryItemTextEdit3";
		// 
		// repositoryItemCheckEdit1
		// 
		resources.ApplyResources(this.repositoryItemCheckEdit1, "repositoryItemCheckEdit1");
		this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
		// 
		// SpectrumBandsTableControl
		// 
		this.Controls.Add(this.gridControl1);
		this.Name = "SpectrumBandsTableControl";
		resources.ApplyResources(this, "$this");
		((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit3)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
		this.ResumeLayout(false);

        }
        #endregion
        #region Controls
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Hosts gridView1 as its main view. Its DataSource is the BindingList that
        /// UpdateDataSource creates or reuses.
        /// </summary>
        private DevExpress.XtraGrid.GridControl gridControl1;
        /// <summary>
        /// Contains the Description, band and value columns. gridBand1 holds the peak event
        /// columns, gridBand2 the RMS event columns and gridBand3 the checkboxes.
        /// </summary>
        private DevExpress.XtraGrid.Views.BandedGrid.GridBand gridBand17;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit2;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit3;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        /// <summary>
        /// Bound to Description and used as the single group column, so groups are keyed by
        /// description text. Code finds a group's curve through its first child row.
        /// </summary>
        private BandedGridColumn inspectraModuleCol;
        private BandedGridColumn bandNameCol;
        private BandedGridColumn lowerCol;
        private BandedGridColumn upperFreqCol;
        private BandedGridColumn fft_peakCol;
        private BandedGridColumn fft_peakFreqCol;
        private BandedGridColumn fft_rmsCol;
        private GridBand gridBand1;
        private BandedGridColumn fft_alertPeakCol;
        private BandedGridColumn fft_alertRMSCol;
        private GridBand gridBand2;
        private BandedGridColumn fft_alarmPeakCol;
        private BandedGridColumn fft_alarmRMSCol;
        /// <summary>
        /// Protected, unlike the other designer fields.
        /// </summary>
        protected BandedGridView gridView1;
        private BandedGridColumn centerCol;
        private BandedGridColumn deltaCol;
        private GridBand gridBand3;
        /// <summary>
        /// Bound to Enabled. This is one of only two columns whose editors may open.
        /// </summary>
        private BandedGridColumn enabledCol;
        /// <summary>
        /// Bound to Collapsed. It is the other editable column and is toggled with C on
        /// double-click.
        /// </summary>
        private BandedGridColumn collapsedCol;
        /// <summary>
        /// Bound to BandNumber. It is the default secondary sort added in Init and the fallback of
        /// a forced Sort.
        /// </summary>
        private BandedGridColumn bandNumberCol;
        private BandedGridColumn cycle_minimumCol;
        private BandedGridColumn cycle_stdCol;
        private BandedGridColumn cycle_maximumCol;
        private BandedGridColumn cycle_rmsCol;
        private BandedGridColumn cycle_maximumPositionCol;
        private BandedGridColumn cycle_minimumPositionCol;
		#endregion
	}
}
