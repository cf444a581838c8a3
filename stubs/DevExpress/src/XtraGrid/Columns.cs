// Stands in for DevExpress.XtraGrid.Columns (DevExpress WinForms): grid columns, their options, sort info and filter info.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Columns
{
    public enum AutoFilterCondition { Default, Like, Equals, Contains, BeginsWith, EndsWith, DoesNotContain, DoesNotEqual, Greater, GreaterOrEqual, Less, LessOrEqual }
    public enum FixedStyle { None, Left, Right }

    public class OptionsColumn
    {
        internal Action changed;
        bool allowEdit = true, readOnly;
        public bool AllowEdit { get => allowEdit; set { allowEdit = value; changed?.Invoke(); } }
        public bool ReadOnly { get => readOnly; set { readOnly = value; changed?.Invoke(); } }
        public bool AllowFocus { get; set; } = true;
        public DefaultBoolean AllowSort { get; set; }
        public bool AllowMove { get; set; } = true;
        public bool AllowSize { get; set; } = true;
        public bool AllowGroup { get; set; } = true;
        public DefaultBoolean AllowMerge { get; set; }
        public bool ShowCaption { get; set; } = true;
        public bool ShowInCustomizationForm { get; set; } = true;
        public bool FixedWidth { get; set; }
        public bool TabStop { get; set; } = true;
        public DefaultBoolean ImmediateUpdateRowPosition { get; set; }
        public bool Printable { get; set; } = true;
        public bool AllowIncrementalSearch { get; set; } = true;
    }

    public class OptionsColumnFilter
    {
        public bool AllowFilter { get; set; } = true;
        public bool AllowAutoFilter { get; set; } = true;
        public bool ImmediateUpdateAutoFilter { get; set; } = true;
        public AutoFilterCondition AutoFilterCondition { get; set; }
    }

    /// <summary>The filter set on one column (by the auto filter row or by code).</summary>
    public class ColumnFilterInfo
    {
        public static readonly ColumnFilterInfo Empty = new ColumnFilterInfo();
        public ColumnFilterInfo() { }
        public ColumnFilterInfo(CriteriaOperator criteria) { FilterCriteria = criteria; }
        public ColumnFilterInfo(string filterString) { FilterString = filterString; }
        public ColumnFilterInfo(CriteriaOperator criteria, object value) : this(criteria) { Value = value; }
        public CriteriaOperator FilterCriteria { get; }
        public string FilterString { get; } = "";
        public object Value { get; set; }
        public ColumnFilterType Type => ReferenceEquals(FilterCriteria, null) ? ColumnFilterType.None : ColumnFilterType.Custom;
        public override string ToString() => FilterCriteria?.ToString() ?? FilterString;
    }
    public enum ColumnFilterType { None, Value, Custom, AutoFilter }

    /// <summary>One column of a grid view: the field it shows, caption, visibility, width, sort/group/filter state and editor.</summary>
    public class GridColumn : Component
    {
        string fieldName = "", caption;
        bool visible = true;
        int visibleIndex = -1, width = 75, sortIndex = -1, groupIndex = -1;
        ColumnSortOrder sortOrder;
        ColumnFilterInfo filterInfo = ColumnFilterInfo.Empty;

        public GridColumn()
        {
            OptionsColumn.changed = Changed;
            AppearanceCell.Changed += (s, e) => Changed();
        }

        [Browsable(false)] public ColumnView View { get; internal set; }
        public string FieldName { get => fieldName; set { fieldName = value ?? ""; Changed(); } }
        public string Name { get; set; } = "";
        public string Caption { get => caption ?? fieldName; set { caption = value; Changed(); } }
        public string ToolTip { get; set; }
        public object Tag { get; set; }
        public bool Visible
        {
            get => visible && visibleIndex >= 0;
            set
            {
                if (value == Visible) { visible = value; return; }
                visible = value;
                if (value && visibleIndex < 0) visibleIndex = View == null ? 0 : View.VisibleColumns.Count;
                if (!value) visibleIndex = -1;
                View?.NormalizeVisibleIndexes(this);
                Changed();
            }
        }
        public int VisibleIndex
        {
            get => visible ? visibleIndex : -1;
            set { visibleIndex = value; visible = value >= 0; View?.NormalizeVisibleIndexes(this); Changed(); }
        }
        internal int RawVisibleIndex { get => visibleIndex; set => visibleIndex = value; }
        public int Width { get => width; set { width = Math.Max(value, MinWidth); Changed(); } }
        public int MinWidth { get; set; } = 20;
        public int MaxWidth { get; set; }
        public int VisibleWidth => Width;
        public bool ReadOnly => OptionsColumn.ReadOnly;
        public FixedStyle Fixed { get; set; }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo GroupFormat { get; } = new FormatInfo();
        public RepositoryItem ColumnEdit { get; set; }
        public UnboundColumnType UnboundType { get; set; }
        public Type ColumnType => View?.GetColumnType(this) ?? typeof(object);
        public ColumnSortMode SortMode { get; set; }
        public ColumnFilterMode FilterMode { get; set; }
        public DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum ShowButtonMode { get; set; }
        public string FieldNameSortGroup { get; set; } = "";
        public int ImageIndex { get; set; } = -1;
        public System.Drawing.Image Image { get; set; }
        public DevExpress.XtraGrid.GridColumnSummaryItemCollection Summary { get; } = new DevExpress.XtraGrid.GridColumnSummaryItemCollection();

        public ColumnSortOrder SortOrder
        {
            get => sortOrder;
            set
            {
                if (sortOrder == value) return;
                sortOrder = value;
                if (value == ColumnSortOrder.None) sortIndex = -1;
                else if (sortIndex < 0) sortIndex = View == null ? 0 : View.Columns.Count(c => c != this && c.sortIndex >= 0);
                View?.OnSortChanged();
            }
        }
        public int SortIndex
        {
            get => sortIndex;
            set
            {
                sortIndex = value;
                if (value < 0) sortOrder = ColumnSortOrder.None;
                else if (sortOrder == ColumnSortOrder.None) sortOrder = ColumnSortOrder.Ascending;
                View?.OnSortChanged();
            }
        }
        public int GroupIndex
        {
            get => groupIndex;
            set
            {
                groupIndex = value;
                if (value >= 0 && sortOrder == ColumnSortOrder.None) sortOrder = ColumnSortOrder.Ascending;
                View?.OnSortChanged();
            }
        }
        public ColumnFilterInfo FilterInfo
        {
            get => filterInfo;
            set { filterInfo = value ?? ColumnFilterInfo.Empty; View?.OnFilterChanged(); }
        }

        internal void SetSortQuiet(ColumnSortOrder order, int index) { sortOrder = order; sortIndex = order == ColumnSortOrder.None ? -1 : index; }
        internal void SetGroupQuiet(int index) { groupIndex = index; }

        public void ClearFilter() => FilterInfo = ColumnFilterInfo.Empty;
        public void BestFit() => View?.BestFitColumn(this);
        public string GetCaption() => Caption;
        public string GetTextCaption() => Caption;
        public override string ToString() => Caption;

        void Changed() => View?.OnColumnChanged(this);

        public virtual void Assign(GridColumn column)
        {
            FieldName = column.FieldName; Caption = column.caption; Width = column.Width; visible = column.visible;
            ColumnEdit = column.ColumnEdit; UnboundType = column.UnboundType; Tag = column.Tag;
            AppearanceCell.Assign(column.AppearanceCell); AppearanceHeader.Assign(column.AppearanceHeader);
            DisplayFormat.FormatType = column.DisplayFormat.FormatType; DisplayFormat.FormatString = column.DisplayFormat.FormatString;
            OptionsColumn.AllowEdit = column.OptionsColumn.AllowEdit; OptionsColumn.ReadOnly = column.OptionsColumn.ReadOnly;
        }
    }

    /// <summary>The columns of a view, by index or field name.</summary>
    public class GridColumnCollection : CollectionBase, IEnumerable<GridColumn>
    {
        readonly ColumnView view;
        public GridColumnCollection(ColumnView view) { this.view = view; }
        public GridColumn this[int index] => (GridColumn)List[index];
        public GridColumn this[string fieldName] => ColumnByFieldName(fieldName);
        public ColumnView View => view;

        public virtual GridColumn Add() { var c = view.CreateColumnInternal(); Add(c); return c; }
        public void Add(GridColumn column) { if (column != null && !List.Contains(column)) List.Add(column); }
        public GridColumn AddField(string fieldName) { var c = Add(); c.FieldName = fieldName; c.Name = "col" + fieldName; return c; }
        public GridColumn AddVisible(string fieldName) { var c = AddField(fieldName); c.Visible = true; return c; }
        public GridColumn AddVisible(string fieldName, string caption) { var c = AddVisible(fieldName); c.Caption = caption; return c; }
        public void AddRange(GridColumn[] columns) { view?.BeginUpdate(); foreach (var c in columns) Add(c); view?.EndUpdate(); }
        public void Insert(int index, GridColumn column) { List.Insert(index, column); }
        public void Remove(GridColumn column) { if (List.Contains(column)) List.Remove(column); }
        public bool Contains(GridColumn column) => List.Contains(column);
        public int IndexOf(GridColumn column) => List.IndexOf(column);
        public GridColumn ColumnByFieldName(string fieldName) { foreach (GridColumn c in List) if (c.FieldName == fieldName) return c; return null; }
        public GridColumn ColumnByName(string name) { foreach (GridColumn c in List) if (c.Name == name) return c; return null; }
        public void AddRange(IEnumerable<GridColumn> columns) => AddRange(columns.ToArray());
        public void CopyTo(GridColumn[] array, int index) => List.CopyTo(array, index);
        public void RemoveAt2(int index) => RemoveAt(index);

        protected override void OnInsertComplete(int index, object value)
        {
            var c = (GridColumn)value;
            c.View = view;
            if (c.Visible && c.RawVisibleIndex < 0) c.RawVisibleIndex = int.MaxValue;
            view?.NormalizeVisibleIndexes(c);
            view?.OnColumnsChanged();
        }
        protected override void OnRemoveComplete(int index, object value) { ((GridColumn)value).View = null; view?.NormalizeVisibleIndexes(null); view?.OnColumnsChanged(); }
        protected override void OnClearComplete() { view?.OnColumnsChanged(); }
        IEnumerator<GridColumn> IEnumerable<GridColumn>.GetEnumerator() { foreach (GridColumn c in List) yield return c; }
    }

    public class GridColumnReadOnlyCollection : ReadOnlyCollection<GridColumn>
    {
        public GridColumnReadOnlyCollection(IList<GridColumn> list) : base(list) { }
        public GridColumn ColumnByFieldName(string fieldName) => this.FirstOrDefault(c => c.FieldName == fieldName);
    }

    public class GridColumnSortInfo
    {
        public GridColumnSortInfo() { }
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
        public GridColumn Column { get; set; }
        public ColumnSortOrder SortOrder { get; set; }
    }

    /// <summary>The sorted and grouped columns of a view, in order.</summary>
    public class GridColumnSortInfoCollection : IEnumerable<GridColumnSortInfo>
    {
        readonly ColumnView view;
        internal GridColumnSortInfoCollection(ColumnView view) { this.view = view; }
        List<GridColumnSortInfo> Items => view.Columns.Cast<GridColumn>().Where(c => c.SortOrder != ColumnSortOrder.None)
            .OrderBy(c => c.GroupIndex < 0 ? 1 : 0).ThenBy(c => c.GroupIndex).ThenBy(c => c.SortIndex).Select(c => new GridColumnSortInfo(c, c.SortOrder)).ToList();
        public int Count => Items.Count;
        public int GroupCount => view.Columns.Cast<GridColumn>().Count(c => c.GroupIndex >= 0);
        public GridColumnSortInfo this[int index] => Items[index];
        public GridColumnSortInfo this[GridColumn column] => Items.FirstOrDefault(i => i.Column == column);

        public void Clear()
        {
            view.BeginUpdate();
            foreach (GridColumn c in view.Columns) { c.SetSortQuiet(ColumnSortOrder.None, -1); c.SetGroupQuiet(-1); }
            view.EndUpdate();
            view.OnSortChanged();
        }
        public void ClearSorting() => Clear();
        public void Add(GridColumnSortInfo info) { info.Column.SetSortQuiet(info.SortOrder, Count); view.OnSortChanged(); }
        public void Add(GridColumn column, ColumnSortOrder order) => Add(new GridColumnSortInfo(column, order));
        public void AddRange(GridColumnSortInfo[] infos) { foreach (var i in infos) i.Column.SetSortQuiet(i.SortOrder, Count); view.ApplyGroupCount(); }
        public void ClearAndAddRange(GridColumnSortInfo[] infos) => ClearAndAddRange(infos, 0);
        public void ClearAndAddRange(GridColumnSortInfo[] infos, int groupCount)
        {
            foreach (GridColumn c in view.Columns) { c.SetSortQuiet(ColumnSortOrder.None, -1); c.SetGroupQuiet(-1); }
            for (int i = 0; i < infos.Length; i++)
            {
                infos[i].Column.SetSortQuiet(infos[i].SortOrder, i);
                if (i < groupCount) infos[i].Column.SetGroupQuiet(i);
            }
            view.OnSortChanged();
        }
        public void Remove(GridColumn column) { column.SetSortQuiet(ColumnSortOrder.None, -1); view.OnSortChanged(); }
        public int IndexOf(GridColumn column) => Items.FindIndex(i => i.Column == column);
        public IEnumerator<GridColumnSortInfo> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace DevExpress.XtraGrid
{
    public class GridSummaryItem
    {
        public GridSummaryItem() { }
        public GridSummaryItem(SummaryItemType type, string fieldName, string displayFormat) { SummaryType = type; FieldName = fieldName; DisplayFormat = displayFormat; }
        public SummaryItemType SummaryType { get; set; } = SummaryItemType.None;
        public string FieldName { get; set; }
        public string DisplayFormat { get; set; }
        public object Tag { get; set; }
        public void Assign(GridSummaryItem item) { SummaryType = item.SummaryType; FieldName = item.FieldName; DisplayFormat = item.DisplayFormat; }
    }

    public class GridColumnSummaryItem : GridSummaryItem
    {
        public GridColumnSummaryItem() { }
        public GridColumnSummaryItem(SummaryItemType type) { SummaryType = type; }
        public GridColumnSummaryItem(SummaryItemType type, string fieldName, string displayFormat) : base(type, fieldName, displayFormat) { }
    }

    public class GridColumnSummaryItemCollection : List<GridColumnSummaryItem>
    {
        public GridColumnSummaryItem Add(SummaryItemType type, string fieldName, string displayFormat) { var i = new GridColumnSummaryItem(type, fieldName, displayFormat); Add(i); return i; }
        public GridColumnSummaryItem Add(SummaryItemType type) { var i = new GridColumnSummaryItem(type); Add(i); return i; }
    }

    public class GridGroupSummaryItem : GridSummaryItem { public Columns.GridColumn ShowInGroupColumnFooter { get; set; } }
    public class GridGroupSummaryItemCollection : List<GridGroupSummaryItem>
    {
        public GridGroupSummaryItem Add(SummaryItemType type, string fieldName, Columns.GridColumn showInColumn, string displayFormat)
        { var i = new GridGroupSummaryItem { SummaryType = type, FieldName = fieldName, DisplayFormat = displayFormat, ShowInGroupColumnFooter = showInColumn }; Add(i); return i; }
    }
    /// <summary>Sorts groups by a group summary value.</summary>
    public class GroupSummarySortInfo
    {
        public GroupSummarySortInfo(GridSummaryItem item, ColumnSortOrder order, Columns.GridColumn groupColumn) { SummaryItem = item; SortOrder = order; GroupColumn = groupColumn; }
        public GridSummaryItem SummaryItem { get; }
        public ColumnSortOrder SortOrder { get; }
        public Columns.GridColumn GroupColumn { get; }
    }
    public class GroupSummarySortInfoCollection : List<object>
    {
        public GroupSummarySortInfo Add(GridSummaryItem item, ColumnSortOrder order, Columns.GridColumn groupColumn)
        { var i = new GroupSummarySortInfo(item, order, groupColumn); Add(i); return i; }
    }
}
