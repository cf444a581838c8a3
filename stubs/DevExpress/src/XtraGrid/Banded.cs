// Stands in for DevExpress.XtraGrid.Views.BandedGrid (DevExpress WinForms): bands over grid columns; the display shows the
// band's columns as ordinary grid columns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Drawing;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.BandedGrid.ViewInfo;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public class OptionsBand
    {
        public bool AllowMove { get; set; } = true;
        public bool AllowSize { get; set; } = true;
        public bool ShowCaption { get; set; } = true;
        public bool ShowInCustomizationForm { get; set; } = true;
        public bool FixedWidth { get; set; }
    }

    public class GridBand : Component
    {
        bool visible = true;
        public GridBand() { Columns = new GridBandColumnCollection(this); Children = new GridBandCollection(null, this); }
        public string Caption { get; set; } = "";
        public string Name { get; set; } = "";
        public string ToolTip { get; set; }
        public object Tag { get; set; }
        public int Width { get; set; } = 75;
        public int MinWidth { get; set; } = 20;
        public int RowCount { get; set; } = 1;
        public int VisibleIndex { get => Collection == null || !visible ? -1 : Collection.Cast<GridBand>().Where(b => b.Visible).ToList().IndexOf(this); set { } }
        public bool Visible { get => visible; set { visible = value; View?.LayoutChanged(); } }
        public int Index => Collection?.IndexOf(this) ?? -1;
        public FixedStyle Fixed { get; set; }
        public int ImageIndex { get; set; } = -1;
        public System.Drawing.Image Image { get; set; }
        public bool AutoFillDown { get; set; }
        public GridBandColumnCollection Columns { get; }
        public GridBandCollection Children { get; }
        public GridBandCollection Collection { get; internal set; }
        public GridBand ParentBand { get; internal set; }
        public bool HasChildren => Children.Count > 0;
        public BandedGridView View { get; internal set; }
        public OptionsBand OptionsBand { get; } = new OptionsBand();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public int VisibleWidth => Visible ? (Columns.Count > 0 ? Columns.Cast<BandedGridColumn>().Where(c => c.Visible).Sum(c => c.Width) : Width) : 0;
        public GridBand RootBand => ParentBand == null ? this : ParentBand.RootBand;
        public string GetCaption() => Caption;
        public override string ToString() => Caption;
    }

    public class GridBandCollection : CollectionBase, IEnumerable<GridBand>
    {
        readonly BandedGridView view;
        readonly GridBand parent;
        internal GridBandCollection(BandedGridView view, GridBand parent) { this.view = view; this.parent = parent; }
        public GridBand this[int index] => (GridBand)List[index];
        public GridBand this[string name] { get { foreach (GridBand b in List) if (b.Name == name) return b; return null; } }
        public GridBand Add() => AddBand("");
        public GridBand AddBand(string caption) { var b = new GridBand { Caption = caption }; Add(b); return b; }
        public void Add(GridBand band) { if (!List.Contains(band)) List.Add(band); }
        public void AddRange(GridBand[] bands) { foreach (var b in bands) Add(b); }
        public void Insert(int index, GridBand band) => List.Insert(index, band);
        public void Remove(GridBand band) => List.Remove(band);
        public bool Contains(GridBand band) => List.Contains(band);
        public int IndexOf(GridBand band) => List.IndexOf(band);
        /// <summary>Moves a band to a position among the visible bands.</summary>
        public void MoveTo(int newIndex, GridBand band)
        {
            if (!List.Contains(band)) return;
            InnerList.Remove(band);
            InnerList.Insert(Math.Max(0, Math.Min(newIndex, InnerList.Count)), band);
            (view ?? parent?.View)?.LayoutChanged();
        }
        public int VisibleBandCount => this.Count(b => b.Visible);
        protected override void OnInsertComplete(int index, object value)
        {
            var b = (GridBand)value;
            b.Collection = this; b.ParentBand = parent; b.View = view ?? parent?.View;
            (view ?? parent?.View)?.LayoutChanged();
        }
        IEnumerator<GridBand> IEnumerable<GridBand>.GetEnumerator() { foreach (GridBand b in List) yield return b; }
    }

    public class GridBandColumnCollection : CollectionBase, IEnumerable<BandedGridColumn>
    {
        readonly GridBand band;
        internal GridBandColumnCollection(GridBand band) { this.band = band; }
        public BandedGridColumn this[int index] => (BandedGridColumn)List[index];
        public void Add(BandedGridColumn column) { column.OwnerBand?.Columns.Remove(column); if (!List.Contains(column)) List.Add(column); }
        public void AddRange(BandedGridColumn[] columns) { foreach (var c in columns) Add(c); }
        public void Insert(int index, BandedGridColumn column) => List.Insert(index, column);
        public void Remove(BandedGridColumn column) { if (List.Contains(column)) List.Remove(column); }
        public bool Contains(BandedGridColumn column) => List.Contains(column);
        public int IndexOf(BandedGridColumn column) => List.IndexOf(column);
        protected override void OnInsertComplete(int index, object value) { ((BandedGridColumn)value).ownerBand = band; band.View?.LayoutChanged(); }
        protected override void OnRemoveComplete(int index, object value) { var c = (BandedGridColumn)value; if (c.ownerBand == band) c.ownerBand = null; }
        IEnumerator<BandedGridColumn> IEnumerable<BandedGridColumn>.GetEnumerator() { foreach (BandedGridColumn c in List) yield return c; }
    }

    public class BandedGridColumn : GridColumn
    {
        internal GridBand ownerBand;
        public GridBand OwnerBand { get => ownerBand; set { if (value == ownerBand) return; ownerBand?.Columns.Remove(this); value?.Columns.Add(this); } }
        public int RowIndex { get; set; }
        public int RowCount { get; set; } = 1;
        public bool AutoFillDown { get; set; }
        public new BandedGridView View => base.View as BandedGridView;
    }

    public class BandedGridColumnCollection : GridColumnCollection
    {
        public BandedGridColumnCollection(ColumnView view) : base(view) { }
        public new BandedGridColumn this[int index] => (BandedGridColumn)base[index];
        public new BandedGridColumn this[string fieldName] => (BandedGridColumn)base[fieldName];
        public new BandedGridColumn Add() => (BandedGridColumn)base.Add();
        public new BandedGridColumn AddField(string fieldName) => (BandedGridColumn)base.AddField(fieldName);
        public new BandedGridColumn AddVisible(string fieldName) => (BandedGridColumn)base.AddVisible(fieldName);
        public new BandedGridColumn AddVisible(string fieldName, string caption) => (BandedGridColumn)base.AddVisible(fieldName, caption);
        public new BandedGridColumn ColumnByFieldName(string fieldName) => (BandedGridColumn)base.ColumnByFieldName(fieldName);
        public new BandedGridColumn ColumnByName(string name) => (BandedGridColumn)base.ColumnByName(name);
        public void AddRange(BandedGridColumn[] columns) => base.AddRange(columns);
    }

    public class BandHeaderCustomDrawEventArgs : CustomDrawObjectEventArgs
    {
        public BandHeaderCustomDrawEventArgs(GraphicsCache cache, ObjectPainter painter, GridBandInfoArgs info) : base(cache, painter, info, info.Appearance) { }
        public GridBand Band => Info.Band;
        public new GridBandInfoArgs Info => (GridBandInfoArgs)base.Info;
    }
    public delegate void BandHeaderCustomDrawEventHandler(object sender, BandHeaderCustomDrawEventArgs e);

    public class BandedGridView : GridView
    {
        public BandedGridView() : this(null) { }
        public BandedGridView(GridControl grid) : base(grid) { Bands = new GridBandCollection(this, null); }
        protected override string ViewName => "BandedGridView";
        internal override GridViewInfo CreateViewInfoCore() => new BandedGridViewInfo(this);
        public GridBandCollection Bands { get; }
        public new BandedGridColumnCollection Columns => (BandedGridColumnCollection)base.Columns;
        public bool IsShowBands => OptionsView.ShowBands != DefaultBoolean.False;
        public event BandHeaderCustomDrawEventHandler CustomDrawBandHeader;
        protected override GridColumn CreateColumn() => new BandedGridColumn();
        /// <summary>Visible columns in band order (then by their place in the band); columns outside bands are not shown.</summary>
        internal override IEnumerable<GridColumn> OrderedVisibleColumns()
        {
            if (Bands.Count == 0) return base.OrderedVisibleColumns();
            return LeafBands(Bands).SelectMany(b => b.Columns.Cast<BandedGridColumn>().Where(c => c.Visible).OrderBy(c => c.RowIndex).ThenBy(c => c.VisibleIndex));
        }
        static IEnumerable<GridBand> LeafBands(GridBandCollection bands)
        {
            foreach (GridBand b in bands)
            {
                if (!b.Visible) continue;
                if (b.Columns.Count > 0) yield return b;
                foreach (var c in LeafBands(b.Children)) yield return c;
            }
        }
        internal override GridColumnCollection CreateColumnCollection() => new BandedGridColumnCollection(this);
        public new BandedGridHitInfo CalcHitInfo(Point pt)
        {
            var h = base.CalcHitInfo(pt);
            var bh = new BandedGridHitInfo { HitPoint = h.HitPoint, View = this, HitTest = h.HitTest, RowHandle = h.RowHandle, Column = h.Column as BandedGridColumn };
            bh.Band = (h.Column as BandedGridColumn)?.OwnerBand;
            return bh;
        }
        public new BandedGridHitInfo CalcHitInfo(int x, int y) => CalcHitInfo(new Point(x, y));
    }

    public class AdvBandedGridView : BandedGridView
    {
        public AdvBandedGridView() : this(null) { }
        public AdvBandedGridView(GridControl grid) : base(grid) { }
        protected override string ViewName => "AdvBandedGridView";
        internal override GridViewInfo CreateViewInfoCore() => new AdvBandedGridViewInfo(this);
        public void SetColumnPosition(BandedGridColumn column, int rowIndex, int colIndex) { column.RowIndex = rowIndex; }
    }
}

namespace DevExpress.XtraGrid.Views.BandedGrid.ViewInfo
{
    public class BandedGridHitInfo : DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo
    {
        public new BandedGridColumn Column { get => base.Column as BandedGridColumn; set => base.Column = value; }
        public new BandedGridView View { get => base.View as BandedGridView; set => base.View = value; }
    }

    public class BandedGridViewInfo : DevExpress.XtraGrid.Views.Grid.ViewInfo.GridViewInfo
    {
        public BandedGridViewInfo(BandedGridView view) : base(view)
        {
            foreach (GridBand b in view.Bands)
            {
                if (!b.Visible) continue;
                var r = Rectangle.Empty;
                foreach (var ci in ColumnsInfo) if ((ci.Column as BandedGridColumn)?.OwnerBand == b) r = r.IsEmpty ? ci.Bounds : Rectangle.Union(r, ci.Bounds);
                BandRowHeight = view.GridControl?.Display?.BandRowHeight ?? 0;
                var bi = new GridBandInfoArgs(b) { Bounds = new Rectangle(r.X, r.Y, r.Width, BandRowHeight) };
                bi.SetAppearance(b.AppearanceHeader);
                BandsInfo.Add(bi);
            }
        }
        public GridBandInfoCollection BandsInfo { get; } = new GridBandInfoCollection();
        public int BandRowHeight { get; set; }
    }

    public class GridBandInfoCollection : List<GridBandInfoArgs>
    {
        public GridBandInfoArgs this[GridBand band] => Find(b => b.Band == band);
    }

    public class AdvBandedGridViewInfo : BandedGridViewInfo
    {
        public AdvBandedGridViewInfo(AdvBandedGridView view) : base(view) { }
    }
}
