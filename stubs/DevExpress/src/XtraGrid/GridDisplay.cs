// Stands in for the drawing and input handling of DevExpress.XtraGrid.GridControl (DevExpress WinForms): a virtual-mode
// DataGridView that shows a ColumnView's rows and hands clicks, keys, focus, selection and painting back to the view's events.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Drawing;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid
{
    internal class GridDisplay : DataGridView
    {
        readonly GridControl grid;
        ColumnView view;
        bool syncing;
        BaseEdit editor;

        public GridDisplay(GridControl grid)
        {
            this.grid = grid;
            VirtualMode = true;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            ReadOnly = true;
            AutoGenerateColumns = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            MultiSelect = false;
            BackgroundColor = SystemColors.Window;
            BorderStyle = BorderStyle.None;
            RowHeadersWidth = 24;
            StandardTab = true;
            EditMode = DataGridViewEditMode.EditProgrammatically;
            DoubleBuffered = true;
        }

        GridView GridView => view as GridView;

        internal void SetView(ColumnView v) { view = v; SyncColumns(); }

        /// <summary>The view's visible index of the top row.</summary>
        internal int TopRow
        {
            get => Math.Max(0, FirstDisplayedScrollingRowIndex - FilterRows);
            set { if (value >= 0 && value + FilterRows < RowCount) try { FirstDisplayedScrollingRowIndex = value + FilterRows; } catch (InvalidOperationException) { } }
        }

        /// <summary>Display rows: the auto filter row on top when shown, then the view's visible rows (group rows and data rows).</summary>
        int FilterRows => view != null && view.OptionsView.ShowAutoFilterRow && Columns.Count > 0 ? 1 : 0;
        internal int HandleAt(int index) => view == null || index < 0 || index >= RowCount ? GridControl.InvalidRowHandle : index < FilterRows ? GridControl.AutoFilterRowHandle : view.GetVisibleRowHandle(index - FilterRows);
        internal int RowIndexOf(int handle)
        {
            if (view == null) return -1;
            int i = handle == GridControl.AutoFilterRowHandle ? (FilterRows > 0 ? 0 : -1) : view.GetVisibleIndex(handle);
            if (i >= 0 && handle != GridControl.AutoFilterRowHandle) i += FilterRows;
            return i < RowCount ? i : -1;
        }
        bool ShowsCells(int handle) => view.IsDataRow(handle) || handle == GridControl.AutoFilterRowHandle;

        /// <summary>The expand button of a group row, indented by its level.</summary>
        Rectangle GroupButton(int rowIndex, int level)
        {
            var r = GetRowDisplayRectangle(rowIndex, false);
            return new Rectangle((RowHeadersVisible ? RowHeadersWidth : 0) + level * 16 + 4, r.Y + (r.Height - 9) / 2, 9, 9);
        }

        GridColumn ColumnAt(int index) => index >= 0 && index < Columns.Count ? Columns[index].Tag as GridColumn : null;
        int IndexOf(GridColumn c) { for (int i = 0; i < Columns.Count; i++) if (Columns[i].Tag == c) return i; return -1; }

        /// <summary>Rebuilds the display columns from the view's visible columns and options.</summary>
        internal void SyncColumns()
        {
            if (syncing) return;
            syncing = true;
            try
            {
                var ed = editor; // an open in-place editor stays open over its cell, as the grid lays out again
                Columns.Clear();
                if (view == null || view.lockUpdate > 0) { RemoveEditor(ed); RowCount = 0; return; }
                var gv = GridView;
                RowHeadersVisible = view.OptionsView.ShowIndicator;
                if (gv != null && gv.IndicatorWidth > 0) RowHeadersWidth = Math.Max(4, gv.IndicatorWidth);
                ColumnHeadersVisible = view.OptionsView.ShowColumnHeaders;
                MultiSelect = view.OptionsSelection.MultiSelect;
                SelectionMode = gv != null && gv.OptionsSelection.MultiSelectMode == GridMultiSelectMode.CellSelect ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.FullRowSelect;
                if (gv != null)
                {
                    ScrollBars = (gv.HorzScrollVisibility == ScrollVisibility.Never || view.OptionsView.ColumnAutoWidth ? 0 : ScrollBars.Horizontal) | (gv.VertScrollVisibility == ScrollVisibility.Never ? 0 : ScrollBars.Vertical);
                    if (gv.Appearance.Empty.Options.UseBackColor) BackgroundColor = gv.Appearance.Empty.BackColor;
                    if (gv.RowHeight > 0) RowTemplate.Height = gv.RowHeight;
                }
                AutoSizeColumnsMode = view.OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
                foreach (var c in view.VisibleColumns)
                {
                    DataGridViewColumn dc = c.ColumnEdit is RepositoryItemCheckEdit ? new DataGridViewCheckBoxColumn { ThreeState = false } : (DataGridViewColumn)new DataGridViewTextBoxColumn();
                    dc.Tag = c;
                    dc.Name = c.Name;
                    dc.HeaderText = c.OptionsColumn.ShowCaption ? c.Caption : "";
                    dc.Width = Math.Max(c.Width, 5);
                    dc.MinimumWidth = Math.Max(2, Math.Min(c.MinWidth, c.Width));
                    dc.FillWeight = Math.Max(1, c.Width);
                    if (c.OptionsColumn.FixedWidth || c.MaxWidth > 0) dc.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                    if (c.MaxWidth > 0) dc.Width = Math.Min(dc.Width, c.MaxWidth);
                    dc.SortMode = DataGridViewColumnSortMode.Programmatic;
                    dc.HeaderCell.SortGlyphDirection = c.SortOrder == DevExpress.Data.ColumnSortOrder.Ascending ? SortOrder.Ascending : c.SortOrder == DevExpress.Data.ColumnSortOrder.Descending ? SortOrder.Descending : SortOrder.None;
                    dc.ToolTipText = c.ToolTip ?? "";
                    if (c.AppearanceHeader.Options.UseFont) dc.HeaderCell.Style.Font = c.AppearanceHeader.Font;
                    dc.HeaderCell.Style.Alignment = Align(c.AppearanceHeader.TextOptions.HAlignment);
                    Columns.Add(dc);
                }
                var bv = view as DevExpress.XtraGrid.Views.BandedGrid.BandedGridView;
                bandRow = bv != null && bv.Bands.Count > 0 && bv.OptionsView.ShowBands != DefaultBoolean.False && ColumnHeadersVisible ? Font.Height + 8 : 0;
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                ColumnHeadersHeight = Font.Height + 9 + bandRow;
                SetRowCount(view.RowCount + FilterRows);
                int ci = IndexOf(view.FocusedColumn), ri = RowIndexOf(view.FocusedRowHandle);
                if (ed != null && (ci < 0 || ri < 0)) RemoveEditor(ed);
                else if (ed != null) ed.Bounds = GetCellDisplayRectangle(ci, ri, false);
            }
            finally { syncing = false; }
            SyncFocus();
        }
        int bandRow;
        internal int BandRowHeight => bandRow;

        /// <summary>Draws the part of a band caption that lies over one column header (banded views).</summary>
        void PaintBandPart(DataGridViewCellPaintingEventArgs e, GridColumn c)
        {
            var band = (c as DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn)?.OwnerBand;
            var top = new Rectangle(e.CellBounds.X, e.CellBounds.Y, e.CellBounds.Width, bandRow);
            var span = top;
            for (int i = 0; i < Columns.Count; i++)
                if ((ColumnAt(i) as DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn)?.OwnerBand == band)
                {
                    var r = GetColumnDisplayRectangle(i, false);
                    if (r.Width > 0) span = Rectangle.Union(span, new Rectangle(r.X, top.Y, r.Width, bandRow));
                }
            e.Graphics.SetClip(top);
            e.Graphics.FillRectangle(SystemBrushes.Control, span);
            ControlPaint.DrawBorder3D(e.Graphics, span, Border3DStyle.Etched, Border3DSide.Right | Border3DSide.Bottom);
            TextRenderer.DrawText(e.Graphics, band?.Caption ?? "", band != null && band.AppearanceHeader.Options.UseFont ? band.AppearanceHeader.Font : Font, span, SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            e.Graphics.ResetClip();
        }

        static DataGridViewContentAlignment Align(HorzAlignment a) =>
            a == HorzAlignment.Center ? DataGridViewContentAlignment.MiddleCenter : a == HorzAlignment.Far ? DataGridViewContentAlignment.MiddleRight : DataGridViewContentAlignment.MiddleLeft;

        /// <summary>
        /// Mono's RowCount setter can throw in UpdateRowHeightInfo while rows are added; adding them
        /// through the row collection does the same without it.
        /// </summary>
        private void SetRowCount(int count)
        {
            Rows.Clear();
            if (count > 0 && Columns.Count > 0) Rows.Add(count);
        }

        internal void SyncRows()
        {
            if (syncing || view == null) return;
            syncing = true;
            try
            {
                if (Columns.Count == 0 && view.VisibleColumns.Count > 0) { syncing = false; SyncColumns(); return; }
                if (RowCount != view.RowCount + FilterRows) SetRowCount(view.RowCount + FilterRows);
                Invalidate();
            }
            finally { syncing = false; }
        }

        /// <summary>Puts the view's focused row and selection into the display.</summary>
        internal void SyncFocus()
        {
            if (syncing || view == null || view.lockUpdate > 0) return;
            syncing = true;
            try
            {
                int h = RowIndexOf(view.FocusedRowHandle);
                if (h >= 0 && Columns.Count > 0 && IsHandleCreated && ClientSize.Height > ColumnHeadersHeight + RowTemplate.Height)
                {
                    int ci = Math.Max(0, IndexOf(view.FocusedColumn));
                    int top = FirstDisplayedScrollingRowIndex, shown = DisplayedRowCount(false);
                    if (CurrentCell == null || CurrentCell.RowIndex != h || CurrentCell.ColumnIndex != ci)
                        try { CurrentCell = this[ci, h]; } catch (InvalidOperationException) { }
                    if (top >= 0 && h >= top && h < top + shown && FirstDisplayedScrollingRowIndex != top) try { FirstDisplayedScrollingRowIndex = top; } catch (InvalidOperationException) { }
                }
                ClearSelection();
                foreach (int r in view.GetSelectedRows())
                    if (RowIndexOf(r) >= 0) Rows[RowIndexOf(r)].Selected = true;
                Invalidate();
            }
            finally { syncing = false; }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // keep the rows from staying scrolled away when the grid grows (it may have scrolled while it was tiny)
            if (RowCount > 0 && VerticalScrollingOffset > 0 && DisplayedRowCount(false) >= RowCount)
                try { FirstDisplayedScrollingRowIndex = 0; } catch (InvalidOperationException) { }
            SyncFocus();
        }
        protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); SyncFocus(); }

        internal ScrollBar GetScrollBar(bool horz) => horz ? HorizontalScrollBar : (ScrollBar)VerticalScrollBar;
        internal void InvalidateRow(int h) { h = RowIndexOf(h); if (h >= 0) base.InvalidateRow(h); }
        internal void MakeRowVisible(int h)
        {
            h = RowIndexOf(h);
            if (h < 0) return;
            int shown = DisplayedRowCount(false), top = Math.Max(0, FirstDisplayedScrollingRowIndex);
            if (h < top || h >= top + shown) try { FirstDisplayedScrollingRowIndex = Math.Max(0, h - shown / 2); } catch (InvalidOperationException) { }
        }

        #region values and painting
        protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
        {
            base.OnCellValueNeeded(e);
            var c = ColumnAt(e.ColumnIndex);
            int h = HandleAt(e.RowIndex);
            if (view == null || c == null) return;
            if (!ShowsCells(h)) { if (Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn) e.Value = false; return; }
            if (Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn)
            {
                object v = view.GetRowCellValue(h, c);
                e.Value = c.ColumnEdit is RepositoryItemCheckEdit ce ? ce.IsChecked(v) : v is bool b && b;
            }
            else e.Value = view.GetRowCellDisplayText(h, c);
        }

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            var c = ColumnAt(e.ColumnIndex);
            int h = HandleAt(e.RowIndex);
            if (GridView == null || c == null || !ShowsCells(h)) return;
            var a = GridView.GetCellAppearance(h, c, view.IsRowSelected(h), h == view.FocusedRowHandle);
            Apply(a, e.CellStyle);
        }

        static void Apply(AppearanceObject a, DataGridViewCellStyle style)
        {
            if (a.Options.UseBackColor && !a.BackColor.IsEmpty) { style.BackColor = a.BackColor; style.SelectionBackColor = a.BackColor; }
            if (a.Options.UseForeColor && !a.ForeColor.IsEmpty) { style.ForeColor = a.ForeColor; style.SelectionForeColor = a.ForeColor; }
            if (a.Options.UseFont) style.Font = a.Font;
            if (a.TextOptions.HAlignment != HorzAlignment.Default) style.Alignment = Align(a.TextOptions.HAlignment);
            if (a.TextOptions.WordWrap == WordWrap.Wrap) style.WrapMode = DataGridViewTriState.True;
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            var gv = GridView;
            if (gv == null || e.Handled) return;
            if (bandRow > 0 && e.RowIndex < 0 && e.ColumnIndex >= 0 && !gv.HasCustomDrawColumnHeader)
            {
                var lower = new Rectangle(e.CellBounds.X, e.CellBounds.Y + bandRow, e.CellBounds.Width, e.CellBounds.Height - bandRow);
                e.Graphics.SetClip(lower);
                e.PaintBackground(e.CellBounds, false);
                TextRenderer.DrawText(e.Graphics, Columns[e.ColumnIndex].HeaderText, e.CellStyle.Font ?? Font, lower, SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.LeftAndRightPadding);
                e.Graphics.ResetClip();
                PaintBandPart(e, ColumnAt(e.ColumnIndex));
                e.Handled = true;
                return;
            }
            using (var cache = new GraphicsCache(e.Graphics))
            {
                int h = HandleAt(e.RowIndex);
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && gv.HasCustomDrawCell && ShowsCells(h))
                {
                    var c = ColumnAt(e.ColumnIndex);
                    bool sel = (e.State & DataGridViewElementStates.Selected) != 0;
                    var a = gv.GetCellAppearance(h, c, sel, h == view.FocusedRowHandle);
                    if (sel && !a.Options.UseBackColor) { a.BackColor = e.CellStyle.SelectionBackColor; a.ForeColor = e.CellStyle.SelectionForeColor; }
                    if (!a.Options.UseBackColor) a.BackColor = e.CellStyle.BackColor;
                    if (!a.Options.UseForeColor) a.ForeColor = e.CellStyle.ForeColor;
                    if (a.TextOptions.HAlignment == HorzAlignment.Default) a.TextOptions.HAlignment = e.CellStyle.Alignment == DataGridViewContentAlignment.MiddleRight ? HorzAlignment.Far : e.CellStyle.Alignment == DataGridViewContentAlignment.MiddleCenter ? HorzAlignment.Center : HorzAlignment.Near;
                    string text = view.GetRowCellDisplayText(h, c);
                    var args = new RowCellCustomDrawEventArgs(cache, e.CellBounds, a, h, c, view.GetRowCellValue(h, c), text);
                    var rowRect = new Rectangle(0, e.CellBounds.Y, ClientSize.Width, e.CellBounds.Height);
                    var info = new GridCellInfo(c, h, e.CellBounds) { CellValue = args.CellValue, DisplayText = text, Appearance = a,
                        RowInfo = new GridDataRowInfo { RowHandle = h, VisibleIndex = e.RowIndex - FilterRows, Bounds = rowRect, DataBounds = rowRect, Cache = cache } };
                    args.Cell = info;
                    bool drawn = false;
                    args.defaultDraw = () => { e.Paint(e.ClipBounds, DataGridViewPaintParts.All); drawn = true; };
                    gv.RaiseCustomDrawCell(args);
                    if (args.Handled) { e.Handled = true; return; }
                    if (drawn) { e.Handled = true; return; }
                    if (args.DisplayText != text || a.Options.UseBackColor || a.Options.UseForeColor)
                    {
                        using (var b = new SolidBrush(a.GetBackColor())) e.Graphics.FillRectangle(b, e.CellBounds);
                        e.Paint(e.ClipBounds, DataGridViewPaintParts.Border | DataGridViewPaintParts.Focus);
                        if (Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn) e.Paint(e.ClipBounds, DataGridViewPaintParts.ContentForeground);
                        else a.DrawString(cache, args.DisplayText, Rectangle.Inflate(e.CellBounds, -2, 0));
                        e.Handled = true;
                    }
                }
                else if (e.RowIndex >= 0 && e.ColumnIndex < 0 && gv.HasCustomDrawRowIndicator)
                {
                    var info = new IndicatorObjectInfoArgs(e.CellBounds, new AppearanceObject()) { Cache = cache, Kind = IndicatorKind.Row, ImageIndex = h == view.FocusedRowHandle ? 0 : -1 };
                    var args = new RowIndicatorCustomDrawEventArgs(cache, h, new IndicatorObjectPainter(), info);
                    gv.RaiseCustomDrawRowIndicator(args);
                    if (args.Handled) { e.Handled = true; return; }
                    if (!string.IsNullOrEmpty(info.DisplayText)) { args.Painter.DrawObject(info); e.Handled = true; }
                }
                else if (e.RowIndex < 0 && e.ColumnIndex >= 0 && gv.HasCustomDrawColumnHeader)
                {
                    var c = ColumnAt(e.ColumnIndex);
                    var info = new GridColumnInfoArgs(cache, c) { Bounds = e.CellBounds };
                    info.SetAppearance(new AppearanceObject(c.AppearanceHeader));
                    var args = new ColumnHeaderCustomDrawEventArgs(cache, new HeaderObjectPainter(), info);
                    gv.RaiseCustomDrawColumnHeader(args);
                    if (args.Handled) e.Handled = true;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (view != null && view.RowCount == 0)
                using (var cache = new GraphicsCache(e.Graphics))
                {
                    var r = ClientRectangle;
                    int top = (ColumnHeadersVisible ? ColumnHeadersHeight : 0) + (FilterRows > 0 ? Rows[0].Height : 0);
                    r = new Rectangle(r.X, r.Y + top, r.Width, Math.Max(0, r.Height - top));
                    view.RaiseCustomDrawEmptyForeground(new CustomDrawEventArgs(cache, r, new AppearanceObject()));
                }
        }

        protected override void OnRowPrePaint(DataGridViewRowPrePaintEventArgs e)
        {
            base.OnRowPrePaint(e);
            if (view?.OptionsSelection.EnableAppearanceFocusedCell == true) return;
            e.PaintParts &= ~DataGridViewPaintParts.Focus;
        }

        /// <summary>Draws a group row over its (empty) cells: CustomDrawGroupRow first, else the button and the group text.</summary>
        protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e)
        {
            base.OnRowPostPaint(e);
            int h = HandleAt(e.RowIndex);
            var g = view?.GetGroup(h);
            if (g == null || GridView == null) return;
            int x = RowHeadersVisible ? RowHeadersWidth : 0;
            var bounds = new Rectangle(x, e.RowBounds.Y, Math.Max(0, e.RowBounds.Right - x), e.RowBounds.Height - 1);
            var button = GroupButton(e.RowIndex, g.Level);
            bool focused = h == view.FocusedRowHandle, expanded = view.IsGroupExpanded(h);
            var a = GridView.GetGroupRowAppearance(h, focused);
            var info = new GridGroupRowInfo { RowHandle = h, VisibleIndex = e.RowIndex - FilterRows, Bounds = bounds, ButtonBounds = button, Level = g.Level, Appearance = a,
                DataBounds = new Rectangle(button.Right + 4, bounds.Y, Math.Max(0, bounds.Right - button.Right - 4), bounds.Height), GroupText = view.GetGroupText(g), EditValue = g.Value, Column = g.Column, GroupExpanded = expanded };
            using (var cache = new GraphicsCache(e.Graphics))
            {
                var args = new RowObjectCustomDrawEventArgs(cache, h, new GridObjectPainter(GridView), info, a);
                GridView.RaiseCustomDrawGroupRow(args);
                if (args.Handled) return;
                Color back = a.Options.UseBackColor ? a.BackColor : focused ? SystemColors.Highlight : SystemColors.Control;
                Color fore = a.Options.UseForeColor ? a.ForeColor : focused ? SystemColors.HighlightText : SystemColors.ControlText;
                using (var b = new SolidBrush(back)) e.Graphics.FillRectangle(b, bounds);
                e.Graphics.FillRectangle(Brushes.White, button);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, button);
                e.Graphics.DrawLine(SystemPens.ControlText, button.X + 2, button.Y + 4, button.Right - 2, button.Y + 4);
                if (!expanded) e.Graphics.DrawLine(SystemPens.ControlText, button.X + 4, button.Y + 2, button.X + 4, button.Bottom - 2);
                TextRenderer.DrawText(e.Graphics, info.GroupText, a.Options.UseFont ? a.Font : Font, info.DataBounds, fore, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            }
        }
        #endregion

        #region focus, selection, sorting, sizes
        protected override void OnCurrentCellChanged(EventArgs e)
        {
            base.OnCurrentCellChanged(e);
            if (syncing || view == null || CurrentCell == null) return;
            syncing = true;
            try
            {
                view.SetFocusedColumnFromDisplay(ColumnAt(CurrentCell.ColumnIndex));
                int h = HandleAt(CurrentCell.RowIndex);
                // The auto filter row takes the focus only from the user (the display puts its current cell on row 0 by itself).
                if (h == GridControl.AutoFilterRowHandle && userInput == 0 && view.FocusedRowHandle != h) { if (IsHandleCreated) BeginInvoke((Action)SyncFocus); return; }
                if (view.FocusedRowHandle != h) view.SetFocusedRowHandleCore(h, false);
            }
            finally { syncing = false; }
        }

        protected override void OnSelectionChanged(EventArgs e)
        {
            base.OnSelectionChanged(e);
            if (syncing || view == null || !view.OptionsSelection.MultiSelect) return;
            var handles = SelectionMode == DataGridViewSelectionMode.FullRowSelect
                ? SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index)
                : SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Distinct();
            view.SetSelectionFromDisplay(handles.Select(HandleAt).Where(view.IsDataRow).ToList());
        }

        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnColumnHeaderMouseClick(e);
            var c = ColumnAt(e.ColumnIndex);
            if (e.Button != MouseButtons.Left || c == null || c.OptionsColumn.AllowSort == DefaultBoolean.False) return;
            if (GridView != null && !GridView.OptionsCustomization.AllowSort) return;
            var order = c.SortOrder == DevExpress.Data.ColumnSortOrder.Ascending ? DevExpress.Data.ColumnSortOrder.Descending : DevExpress.Data.ColumnSortOrder.Ascending;
            if ((ModifierKeys & Keys.Control) != 0) order = DevExpress.Data.ColumnSortOrder.None;
            if ((ModifierKeys & Keys.Shift) == 0)
                foreach (GridColumn o in view.Columns) if (o != c && o.GroupIndex < 0) o.SetSortQuiet(DevExpress.Data.ColumnSortOrder.None, -1);
            c.SortOrder = order;
            view.OnSortChanged();
            SyncColumns();
        }

        protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            var c = e.Column.Tag as GridColumn;
            if (syncing || c == null || AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill) return;
            syncing = true;
            try { c.Width = e.Column.Width; GridView?.RaiseColumnWidthChanged(c); } finally { syncing = false; }
        }

        internal void BestFit(GridColumn c)
        {
            int i = IndexOf(c);
            if (i < 0) return;
            c.Width = BestWidth(c);
        }
        internal int BestWidth(GridColumn c)
        {
            int i = IndexOf(c);
            return i < 0 ? c.Width : Columns[i].GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, true);
        }

        protected override void OnScroll(ScrollEventArgs e)
        {
            base.OnScroll(e);
            if (e.ScrollOrientation == ScrollOrientation.VerticalScroll) view?.RaiseTopRowChanged();
            if (editor != null && !syncing) view?.CloseEditor(); // a layout rebuild places the editor again itself
        }
        #endregion

        #region mouse and keys
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (editor != null && !editor.Bounds.Contains(e.Location)) view?.CloseEditor();
            var hit = GridView != null && e.Button == MouseButtons.Left ? CalcHitInfo(GridView, e.Location) : null;
            userInput++;
            try { base.OnMouseDown(e); } finally { userInput--; }
            view?.RaiseMouseDown(new DXMouseEventArgs(e));
            if (hit != null && hit.HitTest == GridHitTest.RowGroupButton) GridView.SetRowExpanded(hit.RowHandle, !view.IsGroupExpanded(hit.RowHandle));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (view == null) return;
            var dx = new DXMouseEventArgs(e);
            view.RaiseMouseUp(dx);
            var gv = GridView;
            if (gv == null) return;
            var hit = CalcHitInfo(gv, e.Location);
            if (e.Button == MouseButtons.Left && hit.InRow)
            {
                gv.RaiseRowClick(new RowClickEventArgs(dx, hit.RowHandle, hit));
                if (hit.InRowCell) gv.RaiseRowCellClick(new RowCellClickEventArgs(e, hit.RowHandle, hit.Column, view.GetRowCellValue(hit.RowHandle, hit.Column)));
            }
            if (e.Button == MouseButtons.Right && !dx.Handled) gv.ShowPopupMenu(hit);
        }

        protected override void OnMouseMove(MouseEventArgs e) { base.OnMouseMove(e); view?.RaiseMouseMove(new DXMouseEventArgs(e)); }
        protected override void OnMouseWheel(MouseEventArgs e) { base.OnMouseWheel(e); view?.RaiseMouseWheel(new DXMouseEventArgs(e)); }
        protected override void OnMouseEnter(EventArgs e) { base.OnMouseEnter(e); view?.RaiseMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); view?.RaiseMouseLeave(e); }
        protected override void OnClick(EventArgs e) { base.OnClick(e); view?.RaiseClick(DXMouseEventArgs.GetMouseArgs(this, e)); }
        protected override void OnDoubleClick(EventArgs e) { base.OnDoubleClick(e); view?.RaiseDoubleClick(DXMouseEventArgs.GetMouseArgs(this, e)); }
        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); view?.RaiseGotFocus(e); }
        protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); view?.RaiseLostFocus(e); }

        protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseClick(e);
            if (view == null || e.Button != MouseButtons.Left || e.RowIndex < 0 || e.ColumnIndex < 0) return;
            var c = ColumnAt(e.ColumnIndex);
            int h = HandleAt(e.RowIndex);
            // A column that can't take the focus gets no in-place editor from a click (the view's own MouseDown handler may open one).
            if (!view.CanEditCell(h, c) || !c.OptionsColumn.AllowFocus) return;
            if (c.ColumnEdit is RepositoryItemCheckEdit ce)
            {
                if (ce.ReadOnly) return;
                object v = view.GetRowCellValue(h, c);
                view.SetRowCellValue(h, c, ce.GetNextValue(v));
                return;
            }
            var mode = view.OptionsBehavior.EditorShowMode;
            if (mode == EditorShowMode.MouseDown || mode == EditorShowMode.MouseUp || mode == EditorShowMode.Click || (mode == EditorShowMode.Default || mode == EditorShowMode.MouseDownFocused) && e.Clicks == 1 && view.FocusedRowHandle == h && (!view.OptionsSelection.MultiSelect || h == GridControl.AutoFilterRowHandle))
                view.ShowEditor();
        }

        protected override void OnCellMouseDoubleClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseDoubleClick(e);
            int h = HandleAt(e.RowIndex);
            if (GridView != null && view.GetGroup(h) != null && e.Button == MouseButtons.Left) GridView.SetRowExpanded(h, !view.IsGroupExpanded(h));
            else if (view != null && e.RowIndex >= 0 && e.ColumnIndex >= 0 && !(ColumnAt(e.ColumnIndex)?.ColumnEdit is RepositoryItemCheckEdit)) view.ShowEditor();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            view?.RaiseKeyDown(e);
            if (e.Handled || grid.RaiseProcessGridKey(e)) return;
            if (view != null && e.KeyCode == Keys.F2) { view.ShowEditor(); e.Handled = true; return; }
            if (GridView != null && view.GetGroup(view.FocusedRowHandle) != null && (e.KeyCode == Keys.Right || e.KeyCode == Keys.Add || e.KeyCode == Keys.Left || e.KeyCode == Keys.Subtract))
            { GridView.SetRowExpanded(view.FocusedRowHandle, e.KeyCode == Keys.Right || e.KeyCode == Keys.Add); e.Handled = true; return; }
            if (e.Control && e.KeyCode == Keys.C) { CopyToClipboard(); e.Handled = true; return; }
            userInput++;
            try { base.OnKeyDown(e); } finally { userInput--; }
        }
        int userInput;
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Return and Escape in an open in-place editor reach its KeyDown (EditorKeyDown), not the row navigation.
            if (editor != null && editor.ContainsFocus && ((keyData & Keys.KeyCode) == Keys.Enter || (keyData & Keys.KeyCode) == Keys.Escape)) return false;
            userInput++; try { return base.ProcessDialogKey(keyData); } finally { userInput--; }
        }
        protected override void OnKeyUp(KeyEventArgs e) { view?.RaiseKeyUp(e); if (!e.Handled) base.OnKeyUp(e); }
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            view?.RaiseKeyPress(e);
            if (e.Handled) return;
            base.OnKeyPress(e);
            if (view != null && editor == null && !char.IsControl(e.KeyChar) && view.CanEditCell(view.FocusedRowHandle, view.FocusedColumn) && !(view.FocusedColumn.ColumnEdit is RepositoryItemCheckEdit))
            {
                view.ShowEditor();
                if (editor is TextEdit te) { te.Text = e.KeyChar.ToString(); te.SelectionStart = 1; te.IsModified = true; }
                e.Handled = true;
            }
        }
        #endregion

        #region editor
        internal void PlaceEditor(BaseEdit ed, int row, GridColumn column)
        {
            int ci = IndexOf(column), ri = RowIndexOf(row);
            if (ci < 0 || ri < 0) return;
            MakeRowVisible(row);
            editor = ed;
            var r = GetCellDisplayRectangle(ci, ri, false);
            ed.Bounds = r;
            ed.InGrid = true;
            Controls.Add(ed);
            ed.Properties.KeyDown += EditorKeyDown; // after the editor's own KeyDown handlers, which may take the key
            ed.Leave += EditorLeave;
            ed.Focus();
            ed.SelectAllOnFocus();
        }

        void EditorKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Handled) return;
            if (e.KeyCode == Keys.Enter && !(sender is BaseEdit b && b.IsPopupOpen)) { e.Handled = true; if (view.CloseEditor()) Focus(); }
            else if (e.KeyCode == Keys.Escape) { e.Handled = true; view.HideEditor(); Focus(); }
        }
        void EditorLeave(object sender, EventArgs e) { if (sender == editor && !((BaseEdit)sender).IsPopupOpen) BeginInvoke((Action)(() => { if (sender == editor) view?.CloseEditor(); })); }

        internal void RemoveEditor(BaseEdit ed)
        {
            if (ed == null) return;
            ed.Properties.KeyDown -= EditorKeyDown;
            ed.Leave -= EditorLeave;
            if (editor == ed) editor = null;
            Controls.Remove(ed);
            Invalidate();
        }
        #endregion

        #region hit info, view info, clipboard
        internal GridHitInfo CalcHitInfo(GridView gv, Point pt)
        {
            var hi = new GridHitInfo { HitPoint = pt, View = gv };
            var ht = HitTest(pt.X, pt.Y);
            switch (ht.Type)
            {
                case DataGridViewHitTestType.Cell:
                    hi.RowHandle = HandleAt(ht.RowIndex);
                    var g = view?.GetGroup(hi.RowHandle);
                    if (g != null) { hi.HitTest = GroupButton(ht.RowIndex, g.Level).Contains(pt) ? GridHitTest.RowGroupButton : GridHitTest.Row; break; }
                    hi.HitTest = GridHitTest.RowCell; hi.Column = ColumnAt(ht.ColumnIndex); break;
                case DataGridViewHitTestType.RowHeader:
                    hi.HitTest = GridHitTest.RowIndicator; hi.RowHandle = HandleAt(ht.RowIndex); break;
                case DataGridViewHitTestType.ColumnHeader:
                    hi.HitTest = GridHitTest.Column; hi.Column = ColumnAt(ht.ColumnIndex); break;
                case DataGridViewHitTestType.TopLeftHeader:
                    hi.HitTest = GridHitTest.ColumnButton; break;
                case DataGridViewHitTestType.HorizontalScrollBar:
                    hi.HitTest = GridHitTest.HScrollBar; break;
                case DataGridViewHitTestType.VerticalScrollBar:
                    hi.HitTest = GridHitTest.VScrollBar; break;
                default:
                    if (ColumnHeadersVisible && pt.Y < ColumnHeadersHeight) hi.HitTest = GridHitTest.ColumnPanel;
                    else if (ClientRectangle.Contains(pt)) hi.HitTest = GridHitTest.EmptyRow;
                    break;
            }
            return hi;
        }

        internal void FillViewInfo(GridViewInfo vi)
        {
            vi.ViewRects.Bounds = ClientRectangle;
            vi.ViewRects.Client = ClientRectangle;
            int top = ColumnHeadersVisible ? ColumnHeadersHeight : 0;
            vi.ViewRects.ColumnPanel = new Rectangle(0, 0, ClientSize.Width, top);
            vi.ViewRects.Rows = new Rectangle(0, top, ClientSize.Width, Math.Max(0, ClientSize.Height - top));
            vi.ViewRects.IndicatorBounds = RowHeadersVisible ? new Rectangle(0, top, RowHeadersWidth, Math.Max(0, ClientSize.Height - top)) : Rectangle.Empty;
            vi.ColumnRowHeight = top;
            vi.MinRowHeight = RowTemplate.Height;
            for (int i = 0; i < Columns.Count; i++)
            {
                var c = ColumnAt(i);
                var ci = new GridColumnInfoArgs(c) { Bounds = GetCellDisplayRectangle(i, -1, false) };
                ci.SetAppearance(c.AppearanceHeader);
                vi.ColumnsInfo.Add(ci);
            }
            if (view == null || RowCount == 0) return;
            int first = Math.Max(0, FirstDisplayedScrollingRowIndex), count = DisplayedRowCount(true);
            for (int r = first; r < Math.Min(RowCount, first + count); r++)
            {
                var rowRect = GetRowDisplayRectangle(r, false);
                int h = HandleAt(r);
                var g = view.GetGroup(h);
                if (g != null)
                {
                    vi.RowsInfo.Add(new GridGroupRowInfo { RowHandle = h, VisibleIndex = r - FilterRows, Bounds = rowRect, DataBounds = rowRect, ButtonBounds = GroupButton(r, g.Level), Level = g.Level,
                        GroupText = view.GetGroupText(g), EditValue = g.Value, Column = g.Column, GroupExpanded = view.IsGroupExpanded(h) });
                    continue;
                }
                var ri = new GridDataRowInfo { RowHandle = h, VisibleIndex = r - FilterRows, Bounds = rowRect, DataBounds = rowRect };
                if (RowHeadersVisible) ri.IndicatorRect = new Rectangle(rowRect.X, rowRect.Y, RowHeadersWidth, rowRect.Height);
                for (int i = 0; i < Columns.Count; i++)
                {
                    var c = ColumnAt(i);
                    var cell = new GridCellInfo(c, h, GetCellDisplayRectangle(i, r, false)) { RowInfo = ri, CellValue = view.GetRowCellValue(h, c), DisplayText = view.GetRowCellDisplayText(h, c) };
                    ri.Cells.Add(cell);
                }
                vi.RowsInfo.Add(ri);
            }
        }

        /// <summary>Copies the selected rows as tab-separated text (ClipboardRowCopying may change the values).</summary>
        internal void CopyToClipboard()
        {
            if (view == null) return;
            var cols = view.VisibleColumns;
            var sb = new StringBuilder();
            if (view.OptionsBehavior.CopyToClipboardWithColumnHeaders) sb.AppendLine(string.Join("\t", cols.Select(c => c.Caption)));
            foreach (int h in view.GetSelectedRows().Where(view.IsDataRow))
            {
                var texts = cols.Select(c => view.GetRowCellDisplayText(h, c)).ToList();
                if (GridView != null)
                {
                    var e = new ClipboardRowCopyingEventArgs(h, DevExpress.XtraExport.Helpers.ClipboardInfoType.Row);
                    for (int i = 0; i < cols.Count; i++) e.Values.Add(new DevExpress.XtraExport.Helpers.ClipboardValueInfo { Column = cols[i], Value = texts[i], DisplayText = texts[i] });
                    GridView.RaiseClipboardRowCopying(e);
                    if (e.Cancel) continue;
                    for (int i = 0; i < cols.Count; i++) texts[i] = Convert.ToString(e.Values[i].Value);
                }
                sb.AppendLine(string.Join("\t", texts));
            }
            if (sb.Length > 0) try { Clipboard.SetText(sb.ToString()); } catch (Exception) { }
        }
        #endregion
    }
}
