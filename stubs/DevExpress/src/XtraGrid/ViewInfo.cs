// Stands in for DevExpress.XtraGrid.Views.Grid.ViewInfo, .Views.Base.ViewInfo, .Drawing and .Menu (DevExpress WinForms):
// hit information, the layout of rows and cells as shown, header info args, painters and the grid's popup menu.
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Views.Base.ViewInfo
{
    public class BaseViewInfo
    {
        public BaseViewInfo(BaseView view) { View = view; }
        public BaseView View { get; }
        public Rectangle Bounds => View?.GridControl?.ClientRectangle ?? Rectangle.Empty;
        public virtual void Calc(Graphics g, Rectangle bounds) { }
    }

    public class BaseHitInfo
    {
        public Point HitPoint { get; set; }
        public BaseView View { get; set; }
        public bool IsValid => View != null;
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public enum GridHitTest
    {
        None, Column, ColumnEdge, ColumnButton, ColumnPanel, ColumnFilterButton, RowIndicator, RowCell, Row, RowEdge, RowDetail, RowDetailIndicator,
        RowGroupButton, RowGroupCheckSelector, RowPreview, RowFooter, EditorButton, GroupPanel, GroupPanelColumn, GroupPanelColumnFilterButton, Footer, FooterPanel,
        FilterPanel, FilterPanelCloseButton, FilterPanelActiveButton, FilterPanelText, FilterPanelMRUButton, FilterPanelCustomizeButton, EmptyRow,
        VScrollBar, HScrollBar, FixedLeftDiv, FixedRightDiv, MasterTabPageHeader, CustomizationForm, ViewCaption, CellButton, Band, BandEdge, BandPanel, BandButton
    }

    [Flags]
    public enum GridRowCellState { Default = 0, Focused = 1, Selected = 2, GridFocused = 4, FocusedAndGridFocused = 8, Dirty = 16, Even = 32, Odd = 64, FocusedCell = 128 }

    /// <summary>What lies under a point of the grid.</summary>
    public class GridHitInfo : DevExpress.XtraGrid.Views.Base.ViewInfo.BaseHitInfo
    {
        public GridHitTest HitTest { get; set; }
        public int RowHandle { get; set; } = GridControl.InvalidRowHandle;
        public GridColumn Column { get; set; }
        public new GridView View { get => base.View as GridView; set => base.View = value; }
        public bool InRow => HitTest == GridHitTest.Row || HitTest == GridHitTest.RowCell || HitTest == GridHitTest.RowIndicator || HitTest == GridHitTest.RowGroupButton || HitTest == GridHitTest.RowPreview || HitTest == GridHitTest.RowDetail || HitTest == GridHitTest.CellButton;
        public bool InRowCell => HitTest == GridHitTest.RowCell || HitTest == GridHitTest.CellButton;
        public bool InDataRow => InRow && RowHandle >= 0;
        public bool InGroupRow => InRow && RowHandle < 0 && RowHandle > GridControl.AutoFilterRowHandle;
        public bool InColumn => HitTest == GridHitTest.Column || HitTest == GridHitTest.ColumnEdge || HitTest == GridHitTest.ColumnFilterButton || HitTest == GridHitTest.ColumnButton;
        public bool InColumnPanel => InColumn || HitTest == GridHitTest.ColumnPanel;
        public bool InGroupPanel => HitTest == GridHitTest.GroupPanel || HitTest == GridHitTest.GroupPanelColumn;
        public bool InRowIndicator => HitTest == GridHitTest.RowIndicator;
        public bool InBandPanel => HitTest == GridHitTest.Band || HitTest == GridHitTest.BandPanel || HitTest == GridHitTest.BandEdge;
        public bool IsRowIndicator => InRowIndicator;
        public DevExpress.XtraGrid.Views.BandedGrid.GridBand Band { get; set; }
    }

    public class GridRowInfo : ObjectInfoArgs
    {
        public int RowHandle { get; set; }
        public int VisibleIndex { get; set; }
        public Rectangle DataBounds { get; set; }
        public Rectangle IndentRect { get; set; }
        public Rectangle IndicatorRect { get; set; }
        public Rectangle ButtonBounds { get; set; }
        public int Level { get; set; }
        public bool IsGroupRow { get; set; }
        public AppearanceObject Appearance { get; set; } = new AppearanceObject();
        public object Tag { get; set; }
        public bool IsDataRow => RowHandle >= 0;
    }

    public class GridDataRowInfo : GridRowInfo
    {
        public List<GridCellInfo> Cells { get; } = new List<GridCellInfo>();
    }

    public class GridGroupRowInfo : GridRowInfo
    {
        public GridGroupRowInfo() { IsGroupRow = true; }
        public string GroupText { get; set; }
        public object EditValue { get; set; }
        public GridColumn Column { get; set; }
        public bool GroupExpanded { get; set; } = true;
        public AppearanceObject AppearanceGroupButton { get; set; } = new AppearanceObject();
    }

    public class GridCellInfo
    {
        public GridCellInfo(GridColumn column, int rowHandle, Rectangle bounds) { Column = column; RowHandle = rowHandle; Bounds = bounds; CellValueRect = bounds; }
        public GridColumn Column { get; }
        public int RowHandle { get; }
        public Rectangle Bounds { get; set; }
        public Rectangle CellValueRect { get; set; }
        public object CellValue { get; set; }
        public string DisplayText { get; set; }
        public GridRowCellState State { get; set; }
        public AppearanceObject Appearance { get; set; } = new AppearanceObject();
        public GridRowInfo RowInfo { get; set; }
        public DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo ViewInfo { get; set; }
        public DevExpress.XtraEditors.Repository.RepositoryItem Editor { get; set; }
    }

    public class GridViewRects
    {
        public Rectangle Bounds { get; set; }
        public Rectangle Client { get; set; }
        public Rectangle Rows { get; set; }
        public Rectangle ColumnPanel { get; set; }
        public Rectangle IndicatorBounds { get; set; }
        public Rectangle Scroll { get; set; }
        public int ColumnTotalWidth { get; set; }
        public int ColumnPanelWidth { get; set; }
        public int BandPanelWidth { get; set; }
        public Rectangle EmptyRows { get; set; }
        public Rectangle BandPanel { get; set; }
        public Rectangle FilterPanel { get; set; }
        public Rectangle GroupPanel { get; set; }
        public Rectangle Footer { get; set; }
        public Rectangle ViewCaption { get; set; }
        public int IndicatorWidth => IndicatorBounds.Width;
    }

    public class GridColumnInfoCollection : List<DevExpress.XtraGrid.Drawing.GridColumnInfoArgs>
    {
        public DevExpress.XtraGrid.Drawing.GridColumnInfoArgs this[GridColumn column] => Find(c => c.Column == column);
    }

    /// <summary>The layout of a grid view as the display shows it now.</summary>
    public class GridViewInfo : DevExpress.XtraGrid.Views.Base.ViewInfo.BaseViewInfo
    {
        public GridViewInfo(GridView view) : base(view)
        {
            var d = view.GridControl?.Display;
            d?.FillViewInfo(this);
        }
        public new GridView View => (GridView)base.View;
        public List<GridRowInfo> RowsInfo { get; } = new List<GridRowInfo>();
        public GridColumnInfoCollection ColumnsInfo { get; } = new GridColumnInfoCollection();
        public GridViewRects ViewRects { get; } = new GridViewRects();
        public int ColumnRowHeight { get; set; }
        public int MinRowHeight { get; set; } = 20;
        public DevExpress.XtraGrid.Drawing.GridObjectPainter Painter { get; } = new DevExpress.XtraGrid.Drawing.GridObjectPainter();
        public GridCellInfo GetGridCellInfo(int rowHandle, GridColumn column)
        {
            foreach (var r in RowsInfo)
                if (r.RowHandle == rowHandle && r is GridDataRowInfo dr)
                    foreach (var c in dr.Cells) if (c.Column == column) return c;
            return null;
        }
        public GridCellInfo GetGridCellInfo(GridHitInfo hit) => hit == null ? null : GetGridCellInfo(hit.RowHandle, hit.Column);
        public GridRowInfo GetGridRowInfo(int rowHandle) => RowsInfo.Find(r => r.RowHandle == rowHandle);
        public void Clear() { RowsInfo.Clear(); ColumnsInfo.Clear(); }
        /// <summary>Height all rows and headers need (no scrolling) within <paramref name="bounds"/>.</summary>
        public int CalcRealViewHeight(Rectangle bounds, bool allowScroll)
        {
            int rowH = Math.Max(MinRowHeight, 1);
            int h = ColumnRowHeight + rowH * Math.Max(View?.RowCount ?? 0, 0) + 2;
            return Math.Min(h, bounds.Height);
        }
        public int GetNearestRowHandle(Point pt)
        {
            GridRowInfo best = null;
            foreach (var r in RowsInfo) if (best == null || Math.Abs(r.Bounds.Y + r.Bounds.Height / 2 - pt.Y) < Math.Abs(best.Bounds.Y + best.Bounds.Height / 2 - pt.Y)) best = r;
            return best?.RowHandle ?? GridControl.InvalidRowHandle;
        }
        public GridHitInfo CalcHitInfo(Point pt) => View.CalcHitInfo(pt);
        public Rectangle GetRowIndicatorBounds(int rowHandle) => GetGridRowInfo(rowHandle)?.IndicatorRect ?? Rectangle.Empty;
        public int CalcRowHeight(Graphics g, int rowHandle, int level) => MinRowHeight;
    }
}

namespace DevExpress.XtraGrid
{
    public class CellToolTipInfo
    {
        public CellToolTipInfo(int rowHandle, GridColumn column, string type) { RowHandle = rowHandle; Column = column; Type = type; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public string Type { get; }
        public override bool Equals(object obj) => obj is CellToolTipInfo c && c.RowHandle == RowHandle && c.Column == Column && c.Type == Type;
        public override int GetHashCode() => RowHandle ^ (Column?.GetHashCode() ?? 0);
    }

    public class GridToolTipInfo
    {
        public GridToolTipInfo(BaseView view, object info) { View = view; Info = info; }
        public BaseView View { get; }
        public object Info { get; }
        public override bool Equals(object obj) => obj is GridToolTipInfo g && g.View == View && Equals(g.Info, Info);
        public override int GetHashCode() => Info?.GetHashCode() ?? 0;
    }
}

namespace DevExpress.XtraGrid.Drawing
{
    public class GridColumnInfoArgs : HeaderObjectInfoArgs
    {
        public GridColumnInfoArgs(GridColumn column) { Column = column; Caption = column?.Caption; }
        public GridColumnInfoArgs(GraphicsCache cache, GridColumn column) : this(column) { Cache = cache; }
        public GridColumn Column { get; }
        public GridColumnInfoType Type { get; set; } = GridColumnInfoType.Column;
        public DevExpress.XtraGrid.Views.BandedGrid.GridBand Band { get; set; }
    }

    public enum GridColumnInfoType { Column, Indicator, EmptyColumn, BehindColumn }

    public class GridBandInfoArgs : HeaderObjectInfoArgs
    {
        public GridBandInfoArgs(DevExpress.XtraGrid.Views.BandedGrid.GridBand band) { Band = band; Caption = band?.Caption; }
        public DevExpress.XtraGrid.Views.BandedGrid.GridBand Band { get; }
    }

    public class GridElementsPainter
    {
        public ObjectPainter OpenCloseButton { get; } = new OpenCloseButtonObjectPainter();
        public ObjectPainter Indicator { get; } = new IndicatorObjectPainter();
        public ObjectPainter Column { get; } = new HeaderObjectPainter();
        public ObjectPainter Band { get; } = new HeaderObjectPainter();
        public ObjectPainter GroupRow { get; } = new StyleObjectPainter();
        public ObjectPainter CheckBox { get; } = new CheckObjectPainter();
    }

    /// <summary>Paints the elements of a grid view.</summary>
    public class GridObjectPainter : ObjectPainter
    {
        public GridObjectPainter() { }
        public GridObjectPainter(BaseView view) { View = view; }
        public BaseView View { get; }
        public GridElementsPainter ElementsPainter { get; } = new GridElementsPainter();
    }
}

namespace DevExpress.XtraGrid.Scrolling
{
    /// <summary>The scroll bar state of a grid view.</summary>
    public class ScrollInfo
    {
        readonly GridView view;
        internal ScrollInfo(GridView view) { this.view = view; }
        System.Windows.Forms.ScrollBar Bar(bool horz) => view.GridControl?.Display?.GetScrollBar(horz);
        public bool HScrollVisible => Bar(true)?.Visible ?? false;
        public Rectangle HScrollRect => Bar(true)?.Bounds ?? Rectangle.Empty;
    }
}

namespace DevExpress.XtraGrid.Menu
{
    /// <summary>The popup menu a grid view shows; PopupMenuShowing fills it.</summary>
    public class GridViewMenu : DXPopupMenu, IDisposable
    {
        public GridViewMenu(GridView view) { View = view; }
        public GridView View { get; }
        
        public void Show(Point pt) { if (View?.GridControl?.Display != null) ShowPopup(View.GridControl.Display, pt); }
        protected virtual void CreateItems() { }
        public void Dispose() => Items.Clear();
    }
}
