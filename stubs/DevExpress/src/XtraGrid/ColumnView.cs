// Stands in for DevExpress.XtraGrid.Views.Base.ColumnView (DevExpress WinForms): rows from the DataSource, sorting, filtering,
// grouping order, focus, selection, cell values and display text, in-place editing through repository items, and the events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract partial class ColumnView : BaseView
    {
        IList list;
        PropertyDescriptorCollection props;
        List<int> rows = new List<int>();            // row handle -> list index
        readonly HashSet<int> selected = new HashSet<int>(); // list indexes
        readonly Dictionary<(int, GridColumn), object> unbound = new Dictionary<(int, GridColumn), object>();
        int focusedRowHandle = GridControl.InvalidRowHandle;
        GridColumn focusedColumn;
        CriteriaOperator activeFilter;
        bool activeFilterEnabled = true, dirtyRows;
        BaseEdit activeEditor;
        int editingRow;
        GridColumn editingColumn;

        protected ColumnView()
        {
            Columns = CreateColumnCollection();
            SortInfo = new GridColumnSortInfoCollection(this);
            optionsSelection = CreateOptionsSelection();
            optionsView = CreateOptionsView();
            OptionsBehavior.changed = OnOptionsChanged;
            OptionsSelection.changed = OnOptionsChanged;
            OptionsView.changed = OnOptionsChanged;
        }

        public GridColumnCollection Columns { get; }
        public GridColumnSortInfoCollection SortInfo { get; }
        public ColumnViewOptionsBehavior OptionsBehavior { get; } = new ColumnViewOptionsBehavior();
        readonly ColumnViewOptionsSelection optionsSelection;
        readonly ColumnViewOptionsView optionsView;
        protected virtual ColumnViewOptionsSelection CreateOptionsSelection() => new ColumnViewOptionsSelection();
        protected virtual ColumnViewOptionsView CreateOptionsView() => new ColumnViewOptionsView();
        public ColumnViewOptionsSelection OptionsSelection => optionsSelection;
        public ColumnViewOptionsView OptionsView => optionsView;
        public ColumnViewOptionsFilter OptionsFilter { get; } = new ColumnViewOptionsFilter();
        public ColumnViewOptionsPrint OptionsPrint { get; } = new ColumnViewOptionsPrint();
        public ColumnViewOptionsHint OptionsHint { get; } = new ColumnViewOptionsHint();

        #region events
        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event FocusedRowObjectChangedEventHandler FocusedRowObjectChanged;
        public event FocusedColumnChangedEventHandler FocusedColumnChanged;
        public event SelectionChangedEventHandler SelectionChanged;
        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event CustomColumnDataEventHandler CustomUnboundColumnData;
        public event CustomColumnSortEventHandler CustomColumnSort;
        public event DevExpress.XtraGrid.Views.Grid.InitNewRowEventHandler InitNewRow;
        public event ValidateRowEventHandler ValidateRow;
        public event RowObjectEventHandler RowUpdated;
        public event CancelEventHandler ShowingEditor;
        public event EventHandler ShownEditor;
        public event EventHandler HiddenEditor;
        public event BaseContainerValidateEditorEventHandler ValidatingEditor;
        public event InvalidValueExceptionEventHandler InvalidValueException;
        public event EventHandler ColumnFilterChanged;
        public event EventHandler StartSorting;
        public event EventHandler EndSorting;
        public event EventHandler RowCountChanged;
        public event RowAllowEventHandler BeforeLeaveRow;
        public event ColumnEventHandler ColumnChanged;
        public event EventHandler ColumnPositionChanged;
        public event DragObjectDropEventHandler DragObjectDrop;
        public event DevExpress.XtraGrid.Views.Printing.CancelPrintRowEventHandler BeforePrintRow;
        #endregion

        #region data
        internal IList List => EnsureRows();
        internal PropertyDescriptorCollection Properties { get { EnsureRows(); return props; } }

        protected override void OnGridControlChanged(GridControl old) => OnDataSourceChanged();

        internal void OnDataSourceChanged()
        {
            if (list is IBindingList obl) obl.ListChanged -= OnListChanged;
            list = null; props = null; dirtyRows = true;
            object ds = GridControl?.ResolvedDataSource;
            if (ds != null)
            {
                list = ds as IList;
                props = ListBindingHelper.GetListItemProperties(ds);
                if (list is IBindingList bl) bl.ListChanged += OnListChanged;
            }
            if (list != null && Columns.Count == 0 && OptionsBehavior.AutoPopulateColumns) PopulateColumns();
            unbound.Clear();
            selected.Clear();
            RebuildRows(false);
            RaiseDataSourceChanged();
            if (rows.Count > 0 && focusedRowHandle < 0) SetFocusedRowHandleCore(0, true);
            else if (rows.Count == 0) SetFocusedRowHandleCore(GridControl.InvalidRowHandle, true);
        }

        void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged && e.PropertyDescriptor != null) { GridControl?.Display?.Invalidate(); return; }
            if (e.ListChangedType == ListChangedType.PropertyDescriptorAdded || e.ListChangedType == ListChangedType.PropertyDescriptorDeleted) props = ListBindingHelper.GetListItemProperties(list);
            if (e.ListChangedType == ListChangedType.Reset || e.ListChangedType == ListChangedType.ItemDeleted) unbound.Clear();
            if (lockUpdate > 0) { dirtyRows = true; return; }
            RebuildRows(true);
        }

        IList EnsureRows() { if (dirtyRows && lockUpdate == 0) RebuildRows(true); return list; }

        protected override void OnEndUpdate() { RebuildRows(true); GridControl?.Display?.SyncColumns(); }

        /// <summary>Filters and sorts the list rows into row handles; keeps the focused row where it can.</summary>
        internal void RebuildRows(bool keepFocus)
        {
            dirtyRows = false;
            object focusedItem = keepFocus && focusedRowHandle >= 0 && focusedRowHandle < rows.Count && list != null && rows[focusedRowHandle] < list.Count ? list[rows[focusedRowHandle]] : null;
            int oldCount = rows.Count;
            var result = new List<int>();
            if (list != null)
            {
                var filters = Columns.Cast<GridColumn>().Select(c => c.FilterInfo.FilterCriteria).Where(f => !ReferenceEquals(f, null)).ToList();
                if (activeFilterEnabled && !ReferenceEquals(activeFilter, null)) filters.Add(activeFilter);
                for (int i = 0; i < list.Count; i++)
                {
                    int li = i;
                    if (filters.Count == 0 || filters.All(f => f.Fit(name => GetListValue(li, name))))
                        result.Add(i);
                }
                var sorted = SortInfo.ToList();
                if (sorted.Count > 0)
                {
                    var cmp = Comparer<int>.Create((a, b) =>
                    {
                        foreach (var si in sorted)
                        {
                            int c = CompareRows(si.Column, a, b, si.SortOrder);
                            if (c != 0) return si.SortOrder == ColumnSortOrder.Descending ? -c : c;
                        }
                        return a.CompareTo(b);
                    });
                    StartSorting?.Invoke(this, EventArgs.Empty);
                    result.Sort(cmp);
                    EndSorting?.Invoke(this, EventArgs.Empty);
                }
            }
            rows = BuildGroups(result);
            BuildShown();
            selected.RemoveWhere(i => list == null || i >= list.Count);
            GridControl?.Display?.SyncRows();
            if (oldCount != rows.Count) RowCountChanged?.Invoke(this, EventArgs.Empty);
            if (groupRows.Count > 0) OnGroupsBuilt();
            if (focusedItem != null && OptionsBehavior.KeepFocusedRowOnUpdate)
            {
                int idx = -1;
                for (int h = 0; h < rows.Count; h++) if (Equals(list[rows[h]], focusedItem)) { idx = h; break; }
                SetFocusedRowHandleCore(idx >= 0 ? idx : Math.Min(focusedRowHandle, rows.Count - 1), true);
            }
            else if (focusedRowHandle >= rows.Count || (focusedRowHandle < 0 && rows.Count > 0 && GetGroup(focusedRowHandle) == null && focusedRowHandle != GridControl.NewItemRowHandle && focusedRowHandle != GridControl.AutoFilterRowHandle))
                SetFocusedRowHandleCore(rows.Count > 0 ? Math.Max(0, Math.Min(focusedRowHandle, rows.Count - 1)) : GridControl.InvalidRowHandle, true);
            else GridControl?.Display?.SyncFocus();
        }

        int CompareRows(GridColumn column, int a, int b, ColumnSortOrder order)
        {
            var sortColumn = string.IsNullOrEmpty(column.FieldNameSortGroup) ? null : Columns.ColumnByFieldName(column.FieldNameSortGroup);
            object va = sortColumn != null ? GetListValue(a, sortColumn) : !string.IsNullOrEmpty(column.FieldNameSortGroup) ? GetListValue(a, column.FieldNameSortGroup) : GetListValue(a, column);
            object vb = sortColumn != null ? GetListValue(b, sortColumn) : !string.IsNullOrEmpty(column.FieldNameSortGroup) ? GetListValue(b, column.FieldNameSortGroup) : GetListValue(b, column);
            if (column.SortMode == ColumnSortMode.Custom && CustomColumnSort != null)
            {
                var e = new CustomColumnSortEventArgs(column, va, vb, a, b, list[a], list[b], order);
                CustomColumnSort(this, e);
                if (e.Handled) return e.Result;
            }
            if (column.SortMode == ColumnSortMode.DisplayText)
                return string.Compare(GetListDisplayText(a, column, va), GetListDisplayText(b, column, vb), StringComparison.CurrentCulture);
            return CriteriaOperator.Compare(va, vb);
        }

        internal Type GetColumnType(GridColumn column)
        {
            var p = FindProperty(column);
            if (p != null) return p.PropertyType;
            switch (column.UnboundType)
            {
                case UnboundColumnType.Integer: return typeof(int);
                case UnboundColumnType.Decimal: return typeof(decimal);
                case UnboundColumnType.DateTime: return typeof(DateTime);
                case UnboundColumnType.String: return typeof(string);
                case UnboundColumnType.Boolean: return typeof(bool);
                default: return typeof(object);
            }
        }

        PropertyDescriptor FindProperty(GridColumn column)
        {
            // An unbound column whose FieldName names a field of the data source shows and edits that field.
            if (column == null || props == null || string.IsNullOrEmpty(column.FieldName)) return null;
            return props.Find(column.FieldName, false) ?? (column.UnboundType == UnboundColumnType.Bound ? props.Find(column.FieldName, true) : null);
        }

        object GetListValue(int listIndex, string fieldName)
        {
            var col = Columns.ColumnByFieldName(fieldName);
            if (col != null) return GetListValue(listIndex, col);
            var p = props?.Find(fieldName, true);
            return p == null || list == null ? null : p.GetValue(list[listIndex]);
        }

        internal object GetListValue(int listIndex, GridColumn column)
        {
            if (list == null || listIndex < 0 || listIndex >= list.Count || column == null) return null;
            var p = FindProperty(column);
            if (p != null) return p.GetValue(list[listIndex]);
            unbound.TryGetValue((listIndex, column), out object stored);
            if (CustomUnboundColumnData == null) return stored;
            var e = new CustomColumnDataEventArgs(column, listIndex, list[listIndex], stored, true);
            CustomUnboundColumnData(this, e);
            return e.Value;
        }

        internal string GetListDisplayText(int listIndex, GridColumn column, object value, int rowHandle = GridControl.InvalidRowHandle)
        {
            string text;
            var item = column.ColumnEdit;
            if (column.DisplayFormat.FormatType != FormatType.None && !string.IsNullOrEmpty(column.DisplayFormat.FormatString)) text = column.DisplayFormat.GetDisplayText(value);
            else if (item != null) text = item.GetDisplayText(value);
            else if (value is bool b) text = b ? "Checked" : "Unchecked";
            else text = column.DisplayFormat.GetDisplayText(value);
            if (CustomColumnDisplayText != null)
            {
                var e = new CustomColumnDisplayTextEventArgs(listIndex, column, value, text, rowHandle);
                CustomColumnDisplayText(this, e);
                text = e.DisplayText;
            }
            return text ?? "";
        }

        public virtual void PopulateColumns(object dataSource) => PopulateColumns();
        public override void PopulateColumns()
        {
            if (props == null) return;
            BeginUpdate();
            Columns.Clear();
            int i = 0;
            foreach (PropertyDescriptor p in props)
            {
                if (!p.IsBrowsable) continue;
                var c = CreateColumnInternal();
                c.FieldName = p.Name; c.Name = "col" + p.Name; c.Caption = p.DisplayName;
                Columns.Add(c);
                c.VisibleIndex = i++;
            }
            lockUpdate--;
            GridControl?.Display?.SyncColumns();
        }

        internal virtual GridColumnCollection CreateColumnCollection() => new GridColumnCollection(this);
        internal GridColumn CreateColumnInternal() => CreateColumn();
        protected virtual GridColumn CreateColumn() => new GridColumn();

        internal void OnColumnsChanged() { if (lockUpdate == 0) { dirtyRows = true; GridControl?.Display?.SyncColumns(); } }
        internal void OnColumnChanged(GridColumn c) { if (lockUpdate == 0) GridControl?.Display?.SyncColumns(); ColumnChanged?.Invoke(this, new ColumnEventArgs(c)); }
        internal void OnSortChanged() { if (lockUpdate == 0) RebuildRows(true); else dirtyRows = true; }
        internal void OnFilterChanged() { if (lockUpdate == 0) RebuildRows(true); else dirtyRows = true; GridControl?.UpdateFilterPanel(this as DevExpress.XtraGrid.Views.Grid.GridView); ColumnFilterChanged?.Invoke(this, EventArgs.Empty); }
        protected virtual void OnOptionsChanged() => GridControl?.Display?.SyncColumns();
        internal void RaiseColumnPositionChanged(GridColumn c) => ColumnPositionChanged?.Invoke(c, EventArgs.Empty);

        internal void NormalizeVisibleIndexes(GridColumn moved)
        {
            var vis = Columns.Cast<GridColumn>().Where(c => c.Visible && c != moved).OrderBy(c => c.RawVisibleIndex).ToList();
            if (moved != null && moved.Visible) vis.Insert(Math.Max(0, Math.Min(moved.RawVisibleIndex, vis.Count)), moved);
            for (int i = 0; i < vis.Count; i++) vis[i].RawVisibleIndex = i;
        }

        public GridColumnReadOnlyCollection VisibleColumns => new GridColumnReadOnlyCollection(OrderedVisibleColumns().ToList());
        internal virtual IEnumerable<GridColumn> OrderedVisibleColumns() => Columns.Cast<GridColumn>().Where(c => c.Visible).OrderBy(c => c.VisibleIndex);
        public GridColumnReadOnlyCollection SortedColumns => new GridColumnReadOnlyCollection(SortInfo.Select(s => s.Column).ToList());
        public GridColumnReadOnlyCollection GroupedColumns => new GridColumnReadOnlyCollection(Columns.Cast<GridColumn>().Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).ToList());
        int groupCountRequest;
        /// <summary>The number of grouped columns; setting it groups by the first sorted columns (as the designer writes it before SortInfo).</summary>
        public int GroupCount { get => Columns.Cast<GridColumn>().Count(c => c.GroupIndex >= 0); set { groupCountRequest = value; ApplyGroupCount(); } }
        internal void ApplyGroupCount()
        {
            var sorted = Columns.Cast<GridColumn>().Where(c => c.SortOrder != ColumnSortOrder.None).OrderBy(c => c.SortIndex).ToList();
            for (int i = 0; i < sorted.Count; i++) sorted[i].SetGroupQuiet(i < groupCountRequest ? i : -1);
            OnSortChanged();
        }
        public const int InvalidRowHandle = GridControl.InvalidRowHandle;
        public GridColumn GetVisibleColumn(int visibleIndex) { var v = VisibleColumns; return visibleIndex >= 0 && visibleIndex < v.Count ? v[visibleIndex] : null; }
        #endregion

        #region rows
        /// <summary>The rows shown: group rows and the data rows of expanded groups (all data rows when not grouped).</summary>
        public int RowCount { get { EnsureRows(); return shown?.Count ?? rows.Count; } }
        public int DataRowCount { get { EnsureRows(); return rows.Count; } }
        public bool IsEmpty => RowCount == 0;
        public object GetRow(int rowHandle) { EnsureRows(); return rowHandle >= 0 && rowHandle < rows.Count ? list[rows[rowHandle]] : null; }
        public DataRow GetDataRow(int rowHandle) => (GetRow(rowHandle) as DataRowView)?.Row;
        public object GetFocusedRow() => GetRow(FocusedRowHandle);
        public DataRow GetFocusedDataRow() => GetDataRow(FocusedRowHandle);
        public int GetDataSourceRowIndex(int rowHandle) { EnsureRows(); return rowHandle >= 0 && rowHandle < rows.Count ? rows[rowHandle] : -1; }
        public int GetRowHandle(int dataSourceIndex) { EnsureRows(); int h = rows.IndexOf(dataSourceIndex); return h >= 0 ? h : GridControl.InvalidRowHandle; }
        public int GetVisibleIndex(int rowHandle) { EnsureRows(); return shown != null ? shown.IndexOf(rowHandle) : IsValidRowHandle(rowHandle) ? rowHandle : -1; }
        public int GetVisibleRowHandle(int visibleIndex) => visibleIndex >= 0 && visibleIndex < RowCount ? (shown != null ? shown[visibleIndex] : visibleIndex) : GridControl.InvalidRowHandle;
        public int GetNextVisibleRow(int visibleIndex) => visibleIndex + 1 < RowCount ? visibleIndex + 1 : GridControl.InvalidRowHandle;
        public int GetPrevVisibleRow(int visibleIndex) => visibleIndex - 1 >= 0 && visibleIndex - 1 < RowCount ? visibleIndex - 1 : GridControl.InvalidRowHandle;
        public bool IsValidRowHandle(int rowHandle) => rowHandle >= 0 && rowHandle < rows.Count || GetGroup(rowHandle) != null || rowHandle == GridControl.NewItemRowHandle && IsNewRowPending;
        public bool IsDataRow(int rowHandle) => rowHandle >= 0 && rowHandle < DataRowCount;
        public virtual bool IsGroupRow(int rowHandle) => false;
        public bool IsNewItemRow(int rowHandle) => rowHandle == GridControl.NewItemRowHandle;
        public bool IsFilterRow(int rowHandle) => rowHandle == GridControl.AutoFilterRowHandle;
        public bool IsLastRow => GetVisibleIndex(FocusedRowHandle) == RowCount - 1;
        internal bool IsNewRowPending { get; set; }
        public int LocateByValue(string fieldName, object value) => LocateByValue(0, Columns.ColumnByFieldName(fieldName), value);
        public int LocateByValue(int startRowHandle, GridColumn column, object value)
        {
            if (column == null) return GridControl.InvalidRowHandle;
            for (int h = Math.Max(0, startRowHandle); h < DataRowCount; h++) if (Equals(GetRowCellValue(h, column), value)) return h;
            return GridControl.InvalidRowHandle;
        }
        public int LocateByDisplayText(int startRowHandle, GridColumn column, string text)
        {
            for (int h = Math.Max(0, startRowHandle); h < DataRowCount; h++) if (GetRowCellDisplayText(h, column) == text) return h;
            return GridControl.InvalidRowHandle;
        }
        public int FindRow(object row) { EnsureRows(); for (int h = 0; h < rows.Count; h++) if (Equals(list[rows[h]], row)) return h; return GridControl.InvalidRowHandle; }
        #endregion

        #region cell values
        public object GetRowCellValue(int rowHandle, GridColumn column) => rowHandle == GridControl.AutoFilterRowHandle ? column?.FilterInfo.Value : GetListValue(GetDataSourceRowIndex(rowHandle), column);
        public object GetRowCellValue(int rowHandle, string fieldName) { var c = Columns.ColumnByFieldName(fieldName); return c != null ? GetRowCellValue(rowHandle, c) : GetListValue(GetDataSourceRowIndex(rowHandle), fieldName); }
        public object GetListSourceRowCellValue(int listSourceRowIndex, GridColumn column) => GetListValue(listSourceRowIndex, column);
        public object GetListSourceRowCellValue(int listSourceRowIndex, string fieldName) => GetListValue(listSourceRowIndex, fieldName);
        public object GetFocusedRowCellValue(GridColumn column) => GetRowCellValue(FocusedRowHandle, column);
        public object GetFocusedRowCellValue(string fieldName) => GetRowCellValue(FocusedRowHandle, fieldName);
        public object GetFocusedValue() => GetFocusedRowCellValue(FocusedColumn);
        public object FocusedValue => GetFocusedValue();
        public string GetRowCellDisplayText(int rowHandle, GridColumn column) => column == null ? "" : GetListDisplayText(GetDataSourceRowIndex(rowHandle), column, GetRowCellValue(rowHandle, column), rowHandle);
        public string GetRowCellDisplayText(int rowHandle, string fieldName) => GetRowCellDisplayText(rowHandle, Columns.ColumnByFieldName(fieldName));
        public string GetRowCellDisplayText(int rowHandle, GridColumn column, object value) => column == null ? "" : GetListDisplayText(GetDataSourceRowIndex(rowHandle), column, value, rowHandle);
        public string GetFocusedDisplayText() => GetRowCellDisplayText(FocusedRowHandle, FocusedColumn);
        public string GetFocusedRowCellDisplayText(GridColumn column) => GetRowCellDisplayText(FocusedRowHandle, column);
        public string GetFocusedRowCellDisplayText(string fieldName) => GetRowCellDisplayText(FocusedRowHandle, fieldName);

        public void SetRowCellValue(int rowHandle, string fieldName, object value) => SetRowCellValue(rowHandle, Columns.ColumnByFieldName(fieldName), value);
        public void SetFocusedRowCellValue(GridColumn column, object value) => SetRowCellValue(FocusedRowHandle, column, value);
        public void SetFocusedRowCellValue(string fieldName, object value) => SetRowCellValue(FocusedRowHandle, fieldName, value);
        public void SetFocusedValue(object value) => SetRowCellValue(FocusedRowHandle, FocusedColumn, value);

        /// <summary>Writes a cell (bound property or unbound store) and raises CellValueChanged.</summary>
        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            if (column == null) return;
            if (rowHandle == GridControl.AutoFilterRowHandle) { SetAutoFilterValue(column, value, column.OptionsFilter.AutoFilterCondition); return; }
            int li = GetDataSourceRowIndex(rowHandle);
            if (li < 0) return;
            CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
            var p = FindProperty(column);
            if (p != null)
            {
                object v = value;
                Type t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                if (v == null && list[li] is DataRowView) v = DBNull.Value;
                else if (v != null && v != DBNull.Value && !t.IsInstanceOfType(v))
                {
                    // Edited text goes through the type's converter (a colour name to a Color); a value it can't convert keeps the cell's old value.
                    try { v = t.IsEnum ? Enum.Parse(t, v.ToString()) : v is string s ? TypeDescriptor.GetConverter(t).ConvertFromString(null, System.Globalization.CultureInfo.CurrentCulture, s) : Convert.ChangeType(v, t); } catch (Exception) { v = p.GetValue(list[li]); }
                }
                p.SetValue(list[li], v);
                if (list[li] is DataRowView drv && drv.IsEdit) drv.EndEdit();
            }
            else
            {
                unbound[(li, column)] = value;
                CustomUnboundColumnData?.Invoke(this, new CustomColumnDataEventArgs(column, li, list[li], value, false));
            }
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
            RowUpdated?.Invoke(this, new RowObjectEventArgs(rowHandle, list[li]));
            GridControl?.Display?.Invalidate();
        }
        #endregion

        #region focus and selection
        public virtual int FocusedRowHandle
        {
            get { EnsureRows(); return focusedRowHandle; }
            set { EnsureRows(); SetFocusedRowHandleCore(value, false); }
        }
        public object FocusedRowObject => GetFocusedRow();

        internal void SetFocusedRowHandleCore(int value, bool force)
        {
            if (!IsValidRowHandle(value) && value != GridControl.AutoFilterRowHandle && value != GridControl.NewItemRowHandle) value = rows.Count > 0 && value >= rows.Count ? rows.Count - 1 : (rows.Count == 0 ? GridControl.InvalidRowHandle : focusedRowHandle);
            if (value == focusedRowHandle && !force) return;
            if (activeEditor != null) CloseEditor();
            if (BeforeLeaveRow != null && focusedRowHandle != value && IsValidRowHandle(focusedRowHandle))
            {
                var a = new RowAllowEventArgs(focusedRowHandle, true);
                BeforeLeaveRow(this, a);
                if (!a.Allow) return;
            }
            int prev = focusedRowHandle;
            focusedRowHandle = value;
            if (!OptionsSelection.MultiSelect)
            {
                selected.Clear();
                int li = GetDataSourceRowIndex(value);
                if (li >= 0) selected.Add(li);
            }
            GridControl?.Display?.SyncFocus();
            if (prev != value)
            {
                FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, value));
                FocusedRowObjectChanged?.Invoke(this, new FocusedRowObjectChangedEventArgs(value, GetRow(value)));
            }
        }

        public virtual GridColumn FocusedColumn
        {
            get => focusedColumn != null && Columns.Contains(focusedColumn) ? focusedColumn : (VisibleColumns.Count > 0 ? VisibleColumns[0] : null);
            set
            {
                if (focusedColumn == value) return;
                var prev = focusedColumn;
                focusedColumn = value;
                GridControl?.Display?.SyncFocus();
                FocusedColumnChanged?.Invoke(this, new FocusedColumnChangedEventArgs(prev, value));
            }
        }
        internal void SetFocusedColumnFromDisplay(GridColumn c) { if (c != null && c != focusedColumn) { var p = focusedColumn; focusedColumn = c; FocusedColumnChanged?.Invoke(this, new FocusedColumnChangedEventArgs(p, c)); } }

        public int TopRowIndex { get => GridControl?.Display?.TopRow ?? 0; set { if (GridControl?.Display != null) GridControl.Display.TopRow = value; } }
        public void MakeRowVisible(int rowHandle) => GridControl?.Display?.MakeRowVisible(rowHandle);
        public void MakeRowVisible(int rowHandle, bool invalidate) => MakeRowVisible(rowHandle);
        public void MakeColumnVisible(GridColumn column) { }
        public void MoveFirst() => FocusedRowHandle = GetVisibleRowHandle(0);
        public void MoveLast() => FocusedRowHandle = GetVisibleRowHandle(RowCount - 1);
        public void MoveNext() => MoveBy(1);
        public void MovePrev() => MoveBy(-1);
        public void MoveBy(int delta) { if (RowCount > 0) FocusedRowHandle = GetVisibleRowHandle(Math.Max(0, Math.Min(RowCount - 1, GetVisibleIndex(FocusedRowHandle) + delta))); }
        public void MoveNextPage() => MoveBy(10);
        public void MovePrevPage() => MoveBy(-10);

        public int SelectedRowsCount => GetSelectedRows().Length;
        public int[] GetSelectedRows()
        {
            EnsureRows();
            if (!OptionsSelection.MultiSelect) return IsValidRowHandle(focusedRowHandle) ? new[] { focusedRowHandle } : new int[0];
            var r = new List<int>();
            for (int h = 0; h < rows.Count; h++) if (selected.Contains(rows[h])) r.Add(h);
            return r.ToArray();
        }
        public bool IsRowSelected(int rowHandle) => OptionsSelection.MultiSelect ? selected.Contains(GetDataSourceRowIndex(rowHandle)) : rowHandle == FocusedRowHandle;
        public void SelectRow(int rowHandle) => SetSelected(new[] { rowHandle }, true, false);
        public void UnselectRow(int rowHandle) => SetSelected(new[] { rowHandle }, false, false);
        public void SelectRows(int startRowHandle, int endRowHandle)
        {
            int a = Math.Min(startRowHandle, endRowHandle), b = Math.Max(startRowHandle, endRowHandle);
            SetSelected(Enumerable.Range(a, b - a + 1), true, false);
        }
        public void SelectRange(int startRowHandle, int endRowHandle) => SelectRows(startRowHandle, endRowHandle);
        public virtual void SelectAll() => SetSelected(Enumerable.Range(0, DataRowCount), true, false);
        public void ClearSelection() => SetSelected(new int[0], false, true);
        public void InvertRowSelection(int rowHandle) { if (IsRowSelected(rowHandle)) UnselectRow(rowHandle); else SelectRow(rowHandle); }
        public virtual void BeginSelection() => BeginUpdate();
        public virtual void EndSelection() { if (lockUpdate > 0) lockUpdate--; GridControl?.Display?.SyncFocus(); }
        public void CancelSelection() => EndSelection();

        void SetSelected(IEnumerable<int> handles, bool select, bool clear)
        {
            EnsureRows();
            bool changed = clear && selected.Count > 0;
            if (clear) selected.Clear();
            foreach (int h in handles)
            {
                int li = GetDataSourceRowIndex(h);
                if (li < 0) continue;
                changed |= select ? selected.Add(li) : selected.Remove(li);
            }
            if (!changed) return;
            GridControl?.Display?.SyncFocus();
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(CollectionChangeAction.Refresh, GridControl.InvalidRowHandle));
        }

        /// <summary>Takes over the selection the user made in the display.</summary>
        internal void SetSelectionFromDisplay(IEnumerable<int> handles)
        {
            var now = new HashSet<int>(handles.Select(GetDataSourceRowIndex).Where(i => i >= 0));
            if (now.SetEquals(selected)) return;
            selected.Clear();
            selected.UnionWith(now);
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(CollectionChangeAction.Refresh, GridControl.InvalidRowHandle));
        }
        #endregion

        #region sorting and filtering
        public void ClearSorting() => SortInfo.Clear();
        public void ClearGrouping() { BeginUpdate(); foreach (GridColumn c in Columns) c.SetGroupQuiet(-1); EndUpdate(); }
        /// <summary>The filter as text: the column filters and the view's own criteria; set, it is parsed into the view's criteria.</summary>
        public string ActiveFilterString
        {
            get
            {
                var all = Columns.Cast<GridColumn>().Select(c => c.FilterInfo.FilterCriteria).Where(f => !ReferenceEquals(f, null)).ToList();
                if (!ReferenceEquals(activeFilter, null)) all.Add(activeFilter);
                return all.Count == 0 ? "" : all.Count == 1 ? all[0].ToString() : CriteriaOperator.And(all.ToArray()).ToString();
            }
            set => ActiveFilterCriteria = string.IsNullOrEmpty(value) ? null : CriteriaOperator.Parse(value);
        }
        public ViewFilter ActiveFilter => new ViewFilter(this);
        public CriteriaOperator ActiveFilterCriteria { get => activeFilter; set { activeFilter = value; OnFilterChanged(); } }
        public void ClearColumnsFilter()
        {
            BeginUpdate();
            foreach (GridColumn c in Columns) c.FilterInfo = ColumnFilterInfo.Empty;
            activeFilter = null;
            lockUpdate--;
            OnFilterChanged();
        }
        public void ApplyColumnsFilter() => OnFilterChanged();

        public object GetAutoFilterValue(GridColumn column) => column?.FilterInfo.Value;
        public void SetAutoFilterValue(GridColumn column, object value, AutoFilterCondition condition)
        {
            if (column == null) return;
            string s = Convert.ToString(value);
            var crit = value == null || value == DBNull.Value || (value is string && s.Length == 0) ? null : CreateAutoFilterCriterion(column, condition, value, s);
            column.FilterInfo = new ColumnFilterInfo(crit, value);
        }

        /// <summary>The condition the auto filter row puts on a column for a typed value.</summary>
        protected virtual CriteriaOperator CreateAutoFilterCriterion(GridColumn column, AutoFilterCondition condition, object value, string strVal)
        {
            if (condition == AutoFilterCondition.Default) condition = value is string ? AutoFilterCondition.BeginsWith : AutoFilterCondition.Equals;
            switch (condition)
            {
                case AutoFilterCondition.Like: return new BinaryOperator(column.FieldName, strVal.Contains("%") ? strVal : strVal + "%", BinaryOperatorType.Like);
                case AutoFilterCondition.BeginsWith: return new FunctionOperator(FunctionOperatorType.StartsWith, new OperandProperty(column.FieldName), new OperandValue(strVal));
                case AutoFilterCondition.EndsWith: return new FunctionOperator(FunctionOperatorType.EndsWith, new OperandProperty(column.FieldName), new OperandValue(strVal));
                case AutoFilterCondition.Contains: return new FunctionOperator(FunctionOperatorType.Contains, new OperandProperty(column.FieldName), new OperandValue(strVal));
                case AutoFilterCondition.DoesNotContain: return new NotOperator(new FunctionOperator(FunctionOperatorType.Contains, new OperandProperty(column.FieldName), new OperandValue(strVal)));
                case AutoFilterCondition.DoesNotEqual: return new BinaryOperator(column.FieldName, value, BinaryOperatorType.NotEqual);
                case AutoFilterCondition.Greater: return new BinaryOperator(column.FieldName, value, BinaryOperatorType.Greater);
                case AutoFilterCondition.GreaterOrEqual: return new BinaryOperator(column.FieldName, value, BinaryOperatorType.GreaterOrEqual);
                case AutoFilterCondition.Less: return new BinaryOperator(column.FieldName, value, BinaryOperatorType.Less);
                case AutoFilterCondition.LessOrEqual: return new BinaryOperator(column.FieldName, value, BinaryOperatorType.LessOrEqual);
                default: return new BinaryOperator(column.FieldName, value, BinaryOperatorType.Equal);
            }
        }
        #endregion

        #region editing
        internal override bool IsEditableView => OptionsBehavior.Editable && !OptionsBehavior.ReadOnly;
        public override BaseEdit ActiveEditor => activeEditor;
        public override bool IsEditing => activeEditor != null;

        internal virtual bool CanEditCellCore(int rowHandle, GridColumn column) => true;
        internal bool CanEditCell(int rowHandle, GridColumn column) =>
            column != null && (rowHandle == GridControl.AutoFilterRowHandle ? column.OptionsFilter.AllowAutoFilter && column.OptionsFilter.AllowFilter
                : CanEditCellCore(rowHandle, column) && IsEditableView && column.OptionsColumn.AllowEdit && !column.OptionsColumn.ReadOnly && (IsDataRow(rowHandle) || rowHandle == GridControl.NewItemRowHandle && IsNewRowPending));

        internal virtual RepositoryItem GetRowCellRepositoryItem(int rowHandle, GridColumn column, bool forEditing) => column.ColumnEdit;

        /// <summary>Opens the column's repository editor over the focused cell.</summary>
        public override void ShowEditor()
        {
            int row = FocusedRowHandle;
            var column = FocusedColumn;
            if (activeEditor != null || !CanEditCell(row, column) || GridControl?.Display == null) return;
            var ce = new CancelEventArgs();
            ShowingEditor?.Invoke(this, ce);
            if (ce.Cancel) return;
            var item = GetRowCellRepositoryItem(row, column, true) ?? new RepositoryItemTextEdit();
            if (item.ReadOnly && row != GridControl.AutoFilterRowHandle) return;
            var editor = item.CreateEditor();
            editor.Properties.Assign(item);
            editor.SetEditValueQuiet(GetRowCellValue(row, column)); // opening the editor is no user change
            editor.IsModified = false;
            editingRow = row; editingColumn = column;
            activeEditor = editor;
            GridControl.Display.PlaceEditor(editor, row, column);
            ShownEditor?.Invoke(this, EventArgs.Empty);
        }
        public void ShowEditorByMouse() => ShowEditor();
        public void ShowEditorByKey(KeyEventArgs e) => ShowEditor();

        /// <summary>Validates the editor value and writes it to the cell.</summary>
        public virtual bool PostEditor()
        {
            if (activeEditor == null) return true;
            if (!activeEditor.IsModified) return true;
            if (!activeEditor.DoValidate()) return false;
            var e = new BaseContainerValidateEditorEventArgs(activeEditor.EditValue);
            ValidatingEditor?.Invoke(this, e);
            if (!e.Valid)
            {
                var ie = new InvalidValueExceptionEventArgs(e.ErrorText, new Exception(e.ErrorText), e.Value);
                InvalidValueException?.Invoke(this, ie);
                if (ie.ExceptionMode == ExceptionMode.DisplayError) MessageBox.Show(GridControl, ie.ErrorText, ie.WindowCaption);
                if (ie.ExceptionMode == ExceptionMode.Ignore) { HideEditor(); return true; }
                return false;
            }
            activeEditor.IsModified = false;
            SetRowCellValue(editingRow, editingColumn, e.Value);
            return true;
        }

        public override bool CloseEditor() { if (!PostEditor()) return false; HideEditor(); return true; }

        public virtual void HideEditor()
        {
            if (activeEditor == null) return;
            var ed = activeEditor;
            activeEditor = null;
            GridControl?.Display?.RemoveEditor(ed);
            ed.Dispose();
            HiddenEditor?.Invoke(this, EventArgs.Empty);
        }

        public bool UpdateCurrentRow()
        {
            if (!CloseEditor()) return false;
            if (ValidateRow != null && IsValidRowHandle(FocusedRowHandle))
            {
                var e = new ValidateRowEventArgs(FocusedRowHandle, GetFocusedRow());
                ValidateRow(this, e);
                if (!e.Valid) return false;
            }
            if (IsNewRowPending) { IsNewRowPending = false; if (list is ICancelAddNew can) can.EndNew(list.Count - 1); RebuildRows(true); }
            return true;
        }
        public void CancelUpdateCurrentRow()
        {
            HideEditor();
            if (IsNewRowPending && list is ICancelAddNew can) { IsNewRowPending = false; can.CancelNew(list.Count - 1); RebuildRows(false); }
        }

        /// <summary>Adds a row to the data source, raises InitNewRow and focuses it.</summary>
        public virtual void AddNewRow()
        {
            EnsureRows();
            if (list == null) return;
            int li;
            if (list is IBindingList bl && bl.AllowNew) { bl.AddNew(); li = list.Count - 1; }
            else if (list is DataView dv) { dv.AddNew(); li = list.Count - 1; }
            else return;
            RebuildRows(false);
            int h = rows.IndexOf(li);
            IsNewRowPending = false;
            InitNewRow?.Invoke(this, new DevExpress.XtraGrid.Views.Grid.InitNewRowEventArgs(h));
            if (list is ICancelAddNew can) can.EndNew(li);
            SetFocusedRowHandleCore(h, true);
        }

        public virtual void DeleteRow(int rowHandle)
        {
            int li = GetDataSourceRowIndex(rowHandle);
            if (li < 0 || list == null) return;
            HideEditor();
            if (list[li] is DataRowView drv) drv.Delete(); else list.RemoveAt(li);
            if (!(list is IBindingList)) RebuildRows(true);
        }
        public void DeleteSelectedRows()
        {
            var items = GetSelectedRows().Select(GetRow).Where(r => r != null).ToList();
            BeginUpdate();
            foreach (var r in items) { int i = list.IndexOf(r); if (i >= 0) { if (r is DataRowView drv) drv.Delete(); else list.RemoveAt(i); } }
            selected.Clear();
            EndUpdate();
        }
        #endregion

        #region refresh
        public override void RefreshData() { unbound.Clear(); RebuildRows(true); }
        public void RefreshRow(int rowHandle) => GridControl?.Display?.InvalidateRow(rowHandle);
        public void RefreshRowCell(int rowHandle, GridColumn column) => GridControl?.Display?.InvalidateRow(rowHandle);
        public void InvalidateRow(int rowHandle) => GridControl?.Display?.InvalidateRow(rowHandle);
        public void InvalidateRowCell(int rowHandle, GridColumn column) => GridControl?.Display?.InvalidateRow(rowHandle);
        public void InvalidateRows() => GridControl?.Display?.Invalidate();
        public void InvalidateColumnHeader(GridColumn column) => GridControl?.Display?.Invalidate();
        public void InvalidateFooter() { }
        public void UpdateTotalSummary() { }
        public void RefreshEditor(bool updateEditorValue) { if (updateEditorValue && activeEditor != null) activeEditor.EditValue = GetRowCellValue(editingRow, editingColumn); }
        public void BestFitColumns() { foreach (var c in VisibleColumns) BestFitColumn(c); }
        public void BestFitColumns(bool applyAutoWidth) => BestFitColumns();
        internal void BestFitColumn(GridColumn c) => GridControl?.Display?.BestFit(c);
        public int CalcColumnBestWidth(GridColumn column) => GridControl?.Display?.BestWidth(column) ?? column.Width;
        public void CopyToClipboard() => GridControl?.Display?.CopyToClipboard();
        #endregion

        internal void RaiseDragObjectDrop(object dragObject, object dropInfo) => DragObjectDrop?.Invoke(this, new DragObjectDropEventArgs(dragObject, dropInfo));
        internal bool HasBeforePrintRow => BeforePrintRow != null;

        public override void Assign(BaseView v, bool copyEvents)
        {
            base.Assign(v, copyEvents);
            if (v is ColumnView cv)
            {
                BeginUpdate();
                Columns.Clear();
                foreach (GridColumn c in cv.Columns) { var n = CreateColumn(); Columns.Add(n); n.Assign(c); n.VisibleIndex = c.VisibleIndex; }
                EndUpdate();
            }
        }
    }

    public class ViewFilter
    {
        readonly ColumnView view;
        internal ViewFilter(ColumnView view) { this.view = view; }
        public bool IsEmpty => ReferenceEquals(view.ActiveFilterCriteria, null) && view.Columns.Cast<GridColumn>().All(c => c.FilterInfo.Type == ColumnFilterType.None);
        public void Clear() => view.ClearColumnsFilter();
        public string Expression => view.ActiveFilterString;
        public void Add(GridColumn column, ColumnFilterInfo info) => column.FilterInfo = info;
        public void Remove(GridColumn column) => column.FilterInfo = ColumnFilterInfo.Empty;
    }
}
