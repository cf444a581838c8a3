// Stands in for DevExpress.XtraGrid.Views.Base.BaseView and ColumnView (DevExpress WinForms): the data side of a grid view —
// rows from the DataSource, sorting, filtering, grouping order, focus, selection, cell values and display text, editing and events.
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
    public class ViewAppearances : IEnumerable<AppearanceObject>
    {
        public IEnumerator<AppearanceObject> GetEnumerator() => items.Values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        internal readonly Dictionary<string, AppearanceObject> items = new Dictionary<string, AppearanceObject>();
        protected AppearanceObject Get(string name) { if (!items.TryGetValue(name, out var a)) items[name] = a = new AppearanceObject(); return a; }
        public void Assign(ViewAppearances source) { foreach (var kv in source.items) Get(kv.Key).Assign(kv.Value); }
        public void Reset() { foreach (var a in items.Values) a.Reset(); }
    }

    public class ViewBaseOptions
    {
        internal Action changed;
        protected void Changed() => changed?.Invoke();
    }

    public class ColumnViewOptionsBehavior : ViewBaseOptions
    {
        bool editable = true, readOnly;
        public bool Editable { get => editable; set { editable = value; Changed(); } }
        public bool ReadOnly { get => readOnly; set { readOnly = value; Changed(); } }
        public bool AutoPopulateColumns { get; set; } = true;
        public bool AutoSelectAllInEditor { get; set; } = true;
        public bool AutoUpdateTotalSummary { get; set; } = true;
        public bool KeepGroupExpandedOnSorting { get; set; } = true;
        public bool KeepFocusedRowOnUpdate { get; set; } = true;
        public DefaultBoolean AllowGroupExpandAnimation { get; set; }
        public bool AllowIncrementalSearch { get; set; }
        public bool ImmediateUpdateRowPosition { get; set; } = true;
        public bool CopyToClipboardWithColumnHeaders { get; set; } = true;
        public DevExpress.Utils.EditorShowMode EditorShowMode { get; set; }
    }

    public class ColumnViewOptionsSelection : ViewBaseOptions
    {
        bool multiSelect;
        public bool MultiSelect { get => multiSelect; set { multiSelect = value; Changed(); } }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool EnableAppearanceFocusedRow { get; set; } = true;
        public bool EnableAppearanceHideSelection { get; set; } = true;
        public bool UseIndicatorForSelection { get; set; } = true;
    }

    public class ColumnViewOptionsView : ViewBaseOptions
    {
        bool showIndicator = true, showColumnHeaders = true, showAutoFilterRow;
        public bool ShowIndicator { get => showIndicator; set { showIndicator = value; Changed(); } }
        public bool ShowColumnHeaders { get => showColumnHeaders; set { showColumnHeaders = value; Changed(); } }
        public bool ShowAutoFilterRow { get => showAutoFilterRow; set { showAutoFilterRow = value; Changed(); } }
        public ShowFilterPanelMode ShowFilterPanelMode { get; set; }
        public ShowButtonModeEnum ShowButtonMode { get; set; }
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowDetailButtons { get; set; } = true;
        public DefaultBoolean ShowPreviewRowLines { get; set; }
        public DefaultBoolean ShowVerticalLines { get; set; }
        public DefaultBoolean ShowHorizontalLines { get; set; }
        public bool ShowGroupExpandCollapseButtons { get; set; } = true;
        public DefaultBoolean ShowErrorPanel { get; set; }
        public bool EnableAppearanceOddRow { get; set; }
        public bool EnableAppearanceEvenRow { get; set; }
        public bool ColumnAutoWidth { get; set; } = true;
        public DefaultBoolean ColumnHeaderAutoHeight { get; set; }
        public bool RowAutoHeight { get; set; }
        public DevExpress.XtraGrid.Views.Grid.NewItemRowPosition NewItemRowPosition { get; set; }
        public DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode GroupFooterShowMode { get; set; }
        public DefaultBoolean ShowBands { get; set; }
        public string NewItemRowText { get; set; }
    }

    public class ColumnViewOptionsFilter : ViewBaseOptions
    {
        public bool AllowFilterEditor { get; set; } = true;
        public bool AllowMRUFilterList { get; set; } = true;
        public bool AllowColumnMRUFilterList { get; set; } = true;
        public DefaultBoolean ShowCustomFunctions { get; set; }
    }

    public class ColumnViewOptionsPrint
    {
        public bool PrintVertLines { get; set; } = true;
        public bool PrintHorzLines { get; set; } = true;
        public bool PrintHeader { get; set; } = true;
        public bool PrintGroupFooter { get; set; } = true;
        public bool PrintFooter { get; set; } = true;
        public bool ExpandAllGroups { get; set; } = true;
        public bool AutoWidth { get; set; } = true;
        public bool PrintSelectedRowsOnly { get; set; }
        public bool EnableAppearanceEvenRow { get; set; }
        public bool EnableAppearanceOddRow { get; set; }
    }

    public class ColumnViewOptionsHint
    {
        public bool ShowCellHints { get; set; } = true;
        public bool ShowColumnHeaderHints { get; set; } = true;
        public bool ShowBandHeaderHints { get; set; } = true;
    }

    /// <summary>Base of all grid views: an owner GridControl, appearances, update counting and the mouse/keyboard events.</summary>
    public abstract class BaseView : Component, ISupportInitialize
    {
        internal int lockUpdate;
        GridControl gridControl;

        protected BaseView() { }

        [Browsable(false)]
        public GridControl GridControl
        {
            get => gridControl;
            set { if (gridControl == value) return; var old = gridControl; gridControl = value; OnGridControlChanged(old); }
        }
        public string Name { get; set; } = "";
        public string ViewCaption { get; set; } = "";
        public object Tag { get; set; }
        public bool IsDisposing { get; private set; }
        public bool IsLoading => false;
        public object DataSource => GridControl?.ResolvedDataSource;
        public bool IsVisible => GridControl != null && GridControl.Visible;
        public bool Editable => IsEditableView;
        internal virtual bool IsEditableView => true;
        public virtual bool IsEditing => false;
        public virtual DevExpress.XtraEditors.BaseEdit ActiveEditor => null;
        public virtual void ShowEditor() { }
        public virtual bool CloseEditor() => true;
        public bool Printable => true;
        public BorderStyles BorderStyle { get; set; }
        public bool Visible => IsVisible;
        public object PaintStyle { get; set; }
        public ToolTipController ToolTipController => GridControl?.ToolTipController;
        public virtual bool IsDefaultState => true;
        public bool IsSizingState => false;
        public bool IsDraggingState => false;
        protected virtual string ViewName => "BaseView";
        public string GetViewName() => ViewName;

        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseWheel;
        public event EventHandler MouseEnter;
        public event EventHandler MouseLeave;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event KeyPressEventHandler KeyPress;
        public event EventHandler GotFocus;
        public event EventHandler LostFocus;
        public event EventHandler DataSourceChanged;
        public event EventHandler Layout;
        public event EventHandler Invalidated;
        public event EventHandler TopRowChanged;
        public event DevExpress.XtraGrid.Views.Base.CustomDrawEventHandler CustomDrawEmptyForeground;

        internal void RaiseClick(EventArgs e) => Click?.Invoke(this, e);
        internal void RaiseDoubleClick(EventArgs e) => DoubleClick?.Invoke(this, e);
        internal void RaiseMouseDown(MouseEventArgs e) => MouseDown?.Invoke(this, e);
        internal void RaiseMouseUp(MouseEventArgs e) => MouseUp?.Invoke(this, e);
        internal void RaiseMouseMove(MouseEventArgs e) => MouseMove?.Invoke(this, e);
        internal void RaiseMouseWheel(MouseEventArgs e) => MouseWheel?.Invoke(this, e);
        internal void RaiseMouseEnter(EventArgs e) => MouseEnter?.Invoke(this, e);
        internal void RaiseMouseLeave(EventArgs e) => MouseLeave?.Invoke(this, e);
        internal void RaiseKeyDown(KeyEventArgs e) => KeyDown?.Invoke(this, e);
        internal void RaiseKeyUp(KeyEventArgs e) => KeyUp?.Invoke(this, e);
        internal void RaiseKeyPress(KeyPressEventArgs e) => KeyPress?.Invoke(this, e);
        internal void RaiseGotFocus(EventArgs e) => GotFocus?.Invoke(this, e);
        internal void RaiseLostFocus(EventArgs e) => LostFocus?.Invoke(this, e);
        internal void RaiseTopRowChanged() => TopRowChanged?.Invoke(this, EventArgs.Empty);
        internal bool RaiseCustomDrawEmptyForeground(CustomDrawEventArgs e) { CustomDrawEmptyForeground?.Invoke(this, e); return CustomDrawEmptyForeground != null; }
        protected void RaiseDataSourceChanged() => DataSourceChanged?.Invoke(this, EventArgs.Empty);
        protected void RaiseLayout() => Layout?.Invoke(this, EventArgs.Empty);

        protected virtual void OnGridControlChanged(GridControl old) { }

        public virtual void BeginUpdate() => lockUpdate++;
        public virtual void EndUpdate() { if (lockUpdate > 0 && --lockUpdate == 0) OnEndUpdate(); }
        public virtual void CancelUpdate() { if (lockUpdate > 0) lockUpdate--; }
        public void BeginDataUpdate() => BeginUpdate();
        public void EndDataUpdate() => EndUpdate();
        public void BeginInit() => lockUpdate++;
        public void EndInit() => EndUpdate();
        public bool IsLockUpdate => lockUpdate > 0;
        protected virtual void OnEndUpdate() { }

        public virtual void LayoutChanged() { GridControl?.Display?.SyncColumns(); RaiseLayout(); }
        public virtual void RefreshData() { }
        public virtual void Invalidate() { GridControl?.Display?.Invalidate(); Invalidated?.Invoke(this, EventArgs.Empty); }
        public virtual void Focus() => GridControl?.Display?.Focus();
        public void SynchronizeVisual(BaseView view) { }
        public void SynchronizeData(BaseView view) { }
        public virtual void Assign(BaseView v, bool copyEvents) { Name = v.Name; ViewCaption = v.ViewCaption; }
        public virtual void PopulateColumns() { }
        public Graphics CreateGraphics() => GridControl?.CreateGraphics();
        public virtual void Print() => GridControl?.Print();
        public virtual void ShowPrintPreview() => GridControl?.ShowPrintPreview();
        public virtual void ShowRibbonPrintPreview() => GridControl?.ShowPrintPreview();
        public void ExportToXlsx(string file) => GridControl?.ExportToXlsx(file);
        public void ExportToXlsx(string file, DevExpress.XtraPrinting.XlsxExportOptions options) => GridControl?.ExportToXlsx(file, options);
        public void ExportToXls(string file) => GridControl?.ExportToXls(file);
        public void ExportToXls(string file, DevExpress.XtraPrinting.XlsExportOptions options) => GridControl?.ExportToXls(file, options);
        public void ExportToText(string file) => GridControl?.ExportToText(file);
        public void ExportToText(string file, DevExpress.XtraPrinting.TextExportOptions options) => GridControl?.ExportToText(file, options);
        public void ExportToCsv(string file) => GridControl?.ExportToCsv(file);
        public void ExportToCsv(string file, DevExpress.XtraPrinting.CsvExportOptions options) => GridControl?.ExportToCsv(file, options);
        public void ExportToHtml(string file) => GridControl?.ExportToHtml(file);

        protected override void Dispose(bool disposing) { IsDisposing = true; base.Dispose(disposing); }
    }
}
