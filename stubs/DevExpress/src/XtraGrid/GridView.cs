// Stands in for DevExpress.XtraGrid.Views.Grid.GridView (DevExpress WinForms): the tabular view with its options, appearances,
// row/cell style and custom-draw events, popup menus, hit testing and (flat) grouping.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridViewAppearances : ViewAppearances
    {
        public GridViewAppearances() { foreach (var p in GetType().GetProperties()) if (p.PropertyType == typeof(AppearanceObject)) p.GetValue(this); }
        public AppearanceObject Row => Get("Row");
        public AppearanceObject FocusedRow => Get("FocusedRow");
        public AppearanceObject FocusedCell => Get("FocusedCell");
        public AppearanceObject SelectedRow => Get("SelectedRow");
        public AppearanceObject HideSelectionRow => Get("HideSelectionRow");
        public AppearanceObject HeaderPanel => Get("HeaderPanel");
        public AppearanceObject EvenRow => Get("EvenRow");
        public AppearanceObject OddRow => Get("OddRow");
        public AppearanceObject Empty => Get("Empty");
        public AppearanceObject VertLine => Get("VertLine");
        public AppearanceObject HorzLine => Get("HorzLine");
        public AppearanceObject GroupRow => Get("GroupRow");
        public AppearanceObject GroupPanel => Get("GroupPanel");
        public AppearanceObject GroupButton => Get("GroupButton");
        public AppearanceObject GroupFooter => Get("GroupFooter");
        public AppearanceObject FooterPanel => Get("FooterPanel");
        public AppearanceObject Preview => Get("Preview");
        public AppearanceObject FilterPanel => Get("FilterPanel");
        public AppearanceObject FilterCloseButton => Get("FilterCloseButton");
        public AppearanceObject TopNewRow => Get("TopNewRow");
        public AppearanceObject ViewCaption => Get("ViewCaption");
        public AppearanceObject DetailTip => Get("DetailTip");
        public AppearanceObject ColumnFilterButton => Get("ColumnFilterButton");
        public AppearanceObject ColumnFilterButtonActive => Get("ColumnFilterButtonActive");
        public AppearanceObject CustomizationFormHint => Get("CustomizationFormHint");
        public AppearanceObject RowSeparator => Get("RowSeparator");
        public AppearanceObject FixedLine => Get("FixedLine");
        public AppearanceObject BandPanel => Get("BandPanel");
        public AppearanceObject HeaderPanelBackground => Get("HeaderPanelBackground");
    }

    public class GridOptionsCustomization
    {
        public bool AllowGroup { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public bool AllowColumnMoving { get; set; } = true;
        public bool AllowColumnResizing { get; set; } = true;
        public bool ShowBandsInCustomizationForm { get; set; } = true;
    }

    public class GridOptionsMenu
    {
        public bool EnableColumnMenu { get; set; } = true;
        public bool EnableGroupPanelMenu { get; set; } = true;
        public bool EnableFooterMenu { get; set; } = true;
    }

    public class GridOptionsDetail
    {
        public bool EnableMasterViewMode { get; set; } = true;
        public bool AllowZoomDetail { get; set; } = true;
        public bool SmartDetailExpand { get; set; } = true;
        public bool ShowDetailTabs { get; set; } = true;
    }

    public class GridOptionsNavigation
    {
        public bool EnterMoveNextColumn { get; set; }
        public bool AutoMoveRowFocus { get; set; } = true;
        public bool AutoFocusNewRow { get; set; }
        public bool UseTabKey { get; set; } = true;
    }

    public class GridOptionsClipboard
    {
        public DevExpress.Export.ClipboardMode ClipboardMode { get; set; }
    }

    public class GridOptionsSelection : ColumnViewOptionsSelection
    {
        public GridMultiSelectMode MultiSelectMode { get; set; }
    }

    public class GridOptionsView : ColumnViewOptionsView { }

    /// <summary>The tabular grid view.</summary>
    public class GridView : ColumnView
    {
        public GridView() : this(null) { }
        public GridView(GridControl grid)
        {
            scrollInfo = new DevExpress.XtraGrid.Scrolling.ScrollInfo(this);
            if (grid != null) GridControl = grid;
        }

        protected override string ViewName => "GridView";
        protected override ColumnViewOptionsSelection CreateOptionsSelection() => new GridOptionsSelection();
        protected override ColumnViewOptionsView CreateOptionsView() => new GridOptionsView();
        public new GridOptionsSelection OptionsSelection => (GridOptionsSelection)base.OptionsSelection;
        public new GridOptionsView OptionsView => (GridOptionsView)base.OptionsView;
        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsMenu OptionsMenu { get; } = new GridOptionsMenu();
        public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();
        public GridOptionsNavigation OptionsNavigation { get; } = new GridOptionsNavigation();
        public GridOptionsClipboard OptionsClipboard { get; } = new GridOptionsClipboard();
        public DevExpress.XtraGrid.GridGroupSummaryItemCollection GroupSummary { get; } = new DevExpress.XtraGrid.GridGroupSummaryItemCollection();
        public DevExpress.XtraGrid.GroupSummarySortInfoCollection GroupSummarySortInfo { get; } = new DevExpress.XtraGrid.GroupSummarySortInfoCollection();
        public DrawFocusRectStyle FocusRectStyle { get; set; } = DrawFocusRectStyle.CellFocus;
        public ScrollStyleFlags ScrollStyle { get; set; } = ScrollStyleFlags.Default;
        public ScrollVisibility HorzScrollVisibility { get => horz; set { horz = value; OnOptionsChanged(); } }
        public ScrollVisibility VertScrollVisibility { get => vert; set { vert = value; OnOptionsChanged(); } }
        ScrollVisibility horz = ScrollVisibility.Auto, vert = ScrollVisibility.Auto;
        public int IndicatorWidth { get => indicatorWidth; set { indicatorWidth = value; OnOptionsChanged(); } }
        int indicatorWidth = -1;
        public int RowHeight { get => rowHeight; set { rowHeight = value; OnOptionsChanged(); } }
        int rowHeight = -1;
        public int ColumnPanelRowHeight { get; set; } = -1;
        public int LevelIndent { get; set; } = -1;
        public string GroupFormat { get; set; } = "{0}: [#image]{1} {2}";
        public string NewItemRowText { get; set; } = "";
        public object Images { get; set; }
        public GridViewInfo ViewInfo => (GridViewInfo)GetViewInfo();

        internal Func<int, GridColumn, bool> cellDisabled;
        internal AppearanceObject disabledCellAppearance;
        internal bool IsCellDisabled(int rowHandle, GridColumn column) => cellDisabled != null && cellDisabled(rowHandle, column);
        internal override bool CanEditCellCore(int rowHandle, GridColumn column) => !IsCellDisabled(rowHandle, column);

        public event RowStyleEventHandler RowStyle;
        public event RowCellStyleEventHandler RowCellStyle;
        public event RowCellCustomDrawEventHandler CustomDrawCell;
        public event RowIndicatorCustomDrawEventHandler CustomDrawRowIndicator;
        public event ColumnHeaderCustomDrawEventHandler CustomDrawColumnHeader;
        public event RowObjectCustomDrawEventHandler CustomDrawGroupRow;
        public event PopupMenuShowingEventHandler PopupMenuShowing;
        public event CustomRowCellEditEventHandler CustomRowCellEdit;
        public event CustomRowCellEditEventHandler CustomRowCellEditForEditing;
        public event RowHeightEventHandler CalcRowHeight;
        public event RowClickEventHandler RowClick;
        public event RowCellClickEventHandler RowCellClick;
        public event ClipboardRowCopyingEventHandler ClipboardRowCopying;
        public event RowAllowEventHandler GroupRowExpanding;
        public event RowEventHandler GroupRowExpanded;
        public event RowAllowEventHandler GroupRowCollapsing;
        public event RowEventHandler GroupRowCollapsed;
        public event ColumnEventHandler ColumnWidthChanged;
        public event EventHandler EndGrouping;

        internal void RaiseColumnWidthChanged(GridColumn c) => ColumnWidthChanged?.Invoke(this, new ColumnEventArgs(c));
        internal void RaiseRowClick(RowClickEventArgs e) => RowClick?.Invoke(this, e);
        internal void RaiseRowCellClick(RowCellClickEventArgs e) => RowCellClick?.Invoke(this, e);
        internal bool HasCustomDrawCell => CustomDrawCell != null;
        internal bool HasCustomDrawRowIndicator => CustomDrawRowIndicator != null;
        internal bool HasCustomDrawColumnHeader => CustomDrawColumnHeader != null;
        internal void RaiseCustomDrawCell(RowCellCustomDrawEventArgs e) => CustomDrawCell?.Invoke(this, e);
        internal void RaiseCustomDrawRowIndicator(RowIndicatorCustomDrawEventArgs e) => CustomDrawRowIndicator?.Invoke(this, e);
        internal void RaiseCustomDrawColumnHeader(ColumnHeaderCustomDrawEventArgs e) => CustomDrawColumnHeader?.Invoke(this, e);
        internal void RaiseClipboardRowCopying(ClipboardRowCopyingEventArgs e) => ClipboardRowCopying?.Invoke(this, e);
        internal int RaiseCalcRowHeight(int rowHandle, int height)
        {
            if (CalcRowHeight == null) return height;
            var e = new RowHeightEventArgs(rowHandle, height);
            CalcRowHeight(this, e);
            return e.RowHeight;
        }

        /// <summary>Appearance of a cell: column, row, even/odd, focus and selection, then RowStyle and RowCellStyle handlers.</summary>
        internal AppearanceObject GetCellAppearance(int rowHandle, GridColumn column, bool isSelected, bool isFocused)
        {
            var a = new AppearanceObject();
            a.Combine(Appearance.Row);
            if (OptionsView.EnableAppearanceEvenRow && rowHandle % 2 == 0) a.Combine(Appearance.EvenRow);
            if (OptionsView.EnableAppearanceOddRow && rowHandle % 2 == 1) a.Combine(Appearance.OddRow);
            a.Combine(column.AppearanceCell);
            var state = GridRowCellState.Default;
            if (isSelected) state |= GridRowCellState.Selected;
            if (isFocused) state |= GridRowCellState.Focused | GridRowCellState.FocusedAndGridFocused;
            if (isSelected) a.Combine(Appearance.SelectedRow);
            if (isFocused && OptionsSelection.EnableAppearanceFocusedRow) a.Combine(Appearance.FocusedRow);
            if (isFocused && OptionsSelection.EnableAppearanceFocusedCell && column == FocusedColumn) a.Combine(Appearance.FocusedCell);
            var rs = new RowStyleEventArgs(rowHandle, a, state);
            RowStyle?.Invoke(this, rs);
            if (RowCellStyle != null) RowCellStyle(this, new RowCellStyleEventArgs(rowHandle, column, state, a, GetRowCellValue(rowHandle, column)));
            if (disabledCellAppearance != null && IsCellDisabled(rowHandle, column)) a.Combine(disabledCellAppearance);
            return a;
        }

        internal override RepositoryItem GetRowCellRepositoryItem(int rowHandle, GridColumn column, bool forEditing)
        {
            var item = column.ColumnEdit;
            var e = new CustomRowCellEditEventArgs(rowHandle, column, item);
            CustomRowCellEdit?.Invoke(this, e);
            if (forEditing) CustomRowCellEditForEditing?.Invoke(this, e);
            return e.RepositoryItem;
        }
        public RepositoryItem GetRowCellRepositoryItem(int rowHandle, GridColumn column) => GetRowCellRepositoryItem(rowHandle, column, false);

        /// <summary>Builds the popup menu for a hit, lets PopupMenuShowing fill it and shows it.</summary>
        internal void ShowPopupMenu(GridHitInfo hit)
        {
            GridMenuType type = hit.InColumnPanel ? GridMenuType.Column : hit.InGroupPanel ? GridMenuType.Group : hit.RowHandle == GridControl.AutoFilterRowHandle ? GridMenuType.AutoFilter : hit.InRow ? GridMenuType.Row : GridMenuType.User;
            var menu = new DevExpress.XtraGrid.Menu.GridViewMenu(this);
            var e = new PopupMenuShowingEventArgs(type, menu, hit, true);
            PopupMenuShowing?.Invoke(this, e);
            if (e.Allow && e.Menu != null && !e.Menu.WasShown && e.Menu.Items.Count > 0 && GridControl?.Display != null) e.Menu.ShowPopup(GridControl.Display, hit.HitPoint);
        }

        public GridHitInfo CalcHitInfo(Point pt) => GridControl?.Display?.CalcHitInfo(this, pt) ?? new GridHitInfo { HitPoint = pt, View = this };
        public GridHitInfo CalcHitInfo(int x, int y) => CalcHitInfo(new Point(x, y));
        public GridViewInfo GetViewInfo() => CreateViewInfoCore();
        internal virtual GridViewInfo CreateViewInfoCore() => new GridViewInfo(this);
        public Rectangle ViewRect => GridControl?.ClientRectangle ?? Rectangle.Empty;
        public bool ValidateEditor() => PostEditor();
        #pragma warning disable 0414
        readonly DevExpress.XtraGrid.Scrolling.ScrollInfo scrollInfo;
        #pragma warning restore 0414
        internal DevExpress.XtraGrid.Scrolling.ScrollInfo ScrollInfoCore => scrollInfo;
        public void ShowPopupEditorForm() => ShowEditor();
        public void ShowFilterEditor(GridColumn column) { }
        public void ShowCustomization() { }
        public void HideCustomization() { }
        public void ShowFindPanel() { }
        public void HideFindPanel() { }
        public void FocusInvalidRow() => FocusedRowHandle = GridControl.AutoFilterRowHandle;
        public void SelectCell(int rowHandle, GridColumn column) { FocusedRowHandle = rowHandle; FocusedColumn = column; SelectRow(rowHandle); }
        public void UnselectCell(int rowHandle, GridColumn column) => UnselectRow(rowHandle);
        public GridCell[] GetSelectedCells() => GetSelectedRows().SelectMany(h => VisibleColumns.Select(c => new GridCell(h, c))).ToArray();
        public bool IsShowFilterPanel => OptionsView.ShowFilterPanelMode == ShowFilterPanelMode.ShowAlways || OptionsView.ShowFilterPanelMode == ShowFilterPanelMode.Default && !ActiveFilter.IsEmpty;
        public RowVisibleState IsRowVisible(int rowHandle) => GetVisibleIndex(rowHandle) >= 0 ? RowVisibleState.Visible : RowVisibleState.Hidden;

        #region grouping (group rows with negative handles, see Grouping.cs)
        internal override List<GridColumn> GroupingColumns => GroupedColumns.ToList();
        internal override DevExpress.XtraGrid.GroupSummarySortInfo GroupSortFor(GridColumn column) => GroupSummarySortInfo.OfType<DevExpress.XtraGrid.GroupSummarySortInfo>().FirstOrDefault(s => s.GroupColumn == column);
        internal override IEnumerable<DevExpress.XtraGrid.GridSummaryItem> GroupSummaryItems => GroupSummary;
        internal override void OnGroupsBuilt() => EndGrouping?.Invoke(this, EventArgs.Empty);
        internal bool HasCustomDrawGroupRow => CustomDrawGroupRow != null;
        internal void RaiseCustomDrawGroupRow(RowObjectCustomDrawEventArgs e) => CustomDrawGroupRow?.Invoke(this, e);

        /// <summary>Appearance of a group row: GroupRow, focus, then the RowStyle handlers.</summary>
        internal AppearanceObject GetGroupRowAppearance(int rowHandle, bool isFocused)
        {
            var a = new AppearanceObject();
            a.Combine(Appearance.GroupRow);
            if (isFocused && OptionsSelection.EnableAppearanceFocusedRow) a.Combine(Appearance.FocusedRow);
            RowStyle?.Invoke(this, new RowStyleEventArgs(rowHandle, a, isFocused ? GridRowCellState.Focused : GridRowCellState.Default));
            return a;
        }

        public override bool IsGroupRow(int rowHandle) => rowHandle < 0 && rowHandle > GridControl.AutoFilterRowHandle;
        public bool GetRowExpanded(int rowHandle) => IsGroupExpanded(rowHandle);
        public void SetRowExpanded(int rowHandle, bool expanded) => SetRowExpanded(rowHandle, expanded, false);
        public void SetRowExpanded(int rowHandle, bool expanded, bool recursive)
        {
            var g = GetGroup(rowHandle);
            if (g == null || expanded == GetRowExpanded(rowHandle) && !recursive) return;
            var a = new RowAllowEventArgs(rowHandle, true);
            (expanded ? GroupRowExpanding : GroupRowCollapsing)?.Invoke(this, a);
            if (!a.Allow) return;
            SetGroupsExpanded(g, expanded, recursive);
            (expanded ? GroupRowExpanded : GroupRowCollapsed)?.Invoke(this, new RowEventArgs(rowHandle));
        }
        public void ExpandGroupRow(int rowHandle) => SetRowExpanded(rowHandle, true);
        public void ExpandGroupRow(int rowHandle, bool recursive) => SetRowExpanded(rowHandle, true, recursive);
        public void CollapseGroupRow(int rowHandle) => SetRowExpanded(rowHandle, false);
        public void CollapseGroupRow(int rowHandle, bool recursive) => SetRowExpanded(rowHandle, false, recursive);
        public void ExpandAllGroups() => SetAllExpanded(true);
        public void CollapseAllGroups() => SetAllExpanded(false);
        void SetAllExpanded(bool expanded)
        {
            EnsureRowsBuilt();
            var a = new RowAllowEventArgs(GridControl.InvalidRowHandle, true);
            (expanded ? GroupRowExpanding : GroupRowCollapsing)?.Invoke(this, a);
            if (!a.Allow) return;
            SetGroupsExpanded(null, expanded, true);
            (expanded ? GroupRowExpanded : GroupRowCollapsed)?.Invoke(this, new RowEventArgs(GridControl.InvalidRowHandle));
        }
        public int GetParentRowHandle(int rowHandle) { EnsureRowsBuilt(); return GroupParent(rowHandle); }
        public int GetChildRowHandle(int rowHandle, int childIndex)
        {
            var g = GetGroup(rowHandle);
            return g != null && childIndex >= 0 && childIndex < (g.Groups.Count > 0 ? g.Groups.Count : g.Count) ? g.Children.ElementAt(childIndex) : GridControl.InvalidRowHandle;
        }
        public int GetChildRowCount(int rowHandle) { var g = GetGroup(rowHandle); return g == null ? 0 : g.Groups.Count > 0 ? g.Groups.Count : g.Count; }
        public int GetDataRowHandleByGroupRowHandle(int groupRowHandle) => GetGroup(groupRowHandle)?.First ?? GridControl.InvalidRowHandle;
        public object GetGroupRowValue(int rowHandle) => GetGroup(rowHandle)?.Value;
        public object GetGroupRowValue(int rowHandle, GridColumn column) { var g = GetGroup(rowHandle); return g == null ? null : g.Column == column ? g.Value : GetRowCellValue(g.First, column); }
        public string GetGroupRowDisplayText(int rowHandle) { var g = GetGroup(rowHandle); return g == null ? "" : GetGroupText(g); }
        public int GetRowLevel(int rowHandle) => GetGroup(rowHandle)?.Level ?? (groupRows.Count > 0 && IsDataRow(rowHandle) ? GroupedColumns.Count : 0);
        public bool GetMasterRowExpanded(int rowHandle) => false;
        public void SetMasterRowExpanded(int rowHandle, bool expand) { }
        public void CollapseAllDetails() { }
        #endregion

    }

    public class GridCell
    {
        public GridCell(int rowHandle, GridColumn column) { RowHandle = rowHandle; Column = column; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
    }
}
