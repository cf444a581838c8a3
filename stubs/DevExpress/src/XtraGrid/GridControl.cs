// Stands in for DevExpress.XtraGrid.GridControl, GridLevelNode and the view registrators (DevExpress WinForms):
// a control that holds a DataSource and views, and shows its main view in a DataGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public enum ColumnSortMode { Default, Value, DisplayText, Custom }
    public enum ColumnFilterMode { Value, DisplayText }

    public class GridLevelNode
    {
        public GridLevelNode() { Nodes = new GridLevelNodeCollection(); }
        public string RelationName { get; set; }
        public BaseView LevelTemplate { get; set; }
        public GridLevelNodeCollection Nodes { get; }
        public bool HasChildren => Nodes.Count > 0;
    }

    public class GridLevelNodeCollection : List<GridLevelNode>
    {
        public GridLevelNode Add(string relationName, BaseView template) { var n = new GridLevelNode { RelationName = relationName, LevelTemplate = template }; Add(n); return n; }
        public void AddRange(GridLevelNode[] nodes) => base.AddRange(nodes);
    }

    public class ControlNavigator
    {
        public string Name { get; set; } = "";
        public bool Visible { get; set; }
        public object Buttons { get; } = new object();
    }

    public class ViewRepositoryCollection : CollectionBase, IEnumerable<BaseView>
    {
        readonly GridControl grid;
        internal ViewRepositoryCollection(GridControl grid) { this.grid = grid; }
        public BaseView this[int index] => (BaseView)List[index];
        public void Add(BaseView view) { if (!List.Contains(view)) List.Add(view); if (view.GridControl == null) view.GridControl = grid; }
        public void AddRange(BaseView[] views) { foreach (var v in views) Add(v); }
        public void Remove(BaseView view) => List.Remove(view);
        public bool Contains(BaseView view) => List.Contains(view);
        IEnumerator<BaseView> IEnumerable<BaseView>.GetEnumerator() { foreach (BaseView v in List) yield return v; }
    }

    /// <summary>The grid: holds the data source, the views and repository items; shows the main view.</summary>
    [ToolboxItem(true)]
    public class GridControl : UserControl, ISupportInitialize
    {
        public const int InvalidRowHandle = int.MinValue;
        public const int NewItemRowHandle = int.MinValue + 1;
        public const int AutoFilterRowHandle = int.MinValue + 2;
        public const int FilterRowHandle = AutoFilterRowHandle;

        object dataSource;
        string dataMember = "";
        BaseView mainView;
        int initCount;
        ToolTipController toolTipController;
        InfoCollection availableViews;

        public GridControl()
        {
            ViewCollection = new ViewRepositoryCollection(this);
            Display = new GridDisplay(this) { Dock = DockStyle.Fill };
            Controls.Add(Display);
            // The filter panel: the active filter's text below the rows; a click on it clears the filter.
            FilterPanel = new Label { Dock = DockStyle.Bottom, Visible = false, AutoEllipsis = true, BorderStyle = BorderStyle.FixedSingle, Height = Font.Height + 8, TextAlign = ContentAlignment.MiddleLeft, Cursor = Cursors.Hand };
            FilterPanel.Click += (s, e) => (MainView as ColumnView)?.ClearColumnsFilter();
            Controls.Add(FilterPanel);
            LevelTree = new GridLevelNode();
        }

        internal GridDisplay Display { get; }
        readonly Label FilterPanel;
        internal void UpdateFilterPanel(DevExpress.XtraGrid.Views.Grid.GridView view)
        {
            if (view == null || view != MainView) return;
            FilterPanel.Text = "[x]  " + view.ActiveFilterString;
            FilterPanel.Visible = view.IsShowFilterPanel;
        }

        public object DataSource
        {
            get => dataSource;
            set
            {
                if (dataSource == value) return;
                if (dataSource is BindingSource old) old.ListChanged -= OnBindingSourceListChanged;
                dataSource = value;
                if (dataSource is BindingSource bs) bs.ListChanged += OnBindingSourceListChanged;
                OnDataSourceChanged();
            }
        }
        void OnBindingSourceListChanged(object sender, ListChangedEventArgs e) { if (e.ListChangedType == ListChangedType.Reset) RefreshDataSource(); }

        public string DataMember { get => dataMember; set { dataMember = value ?? ""; OnDataSourceChanged(); } }

        /// <summary>The IList the views read rows from.</summary>
        internal object ResolvedDataSource
        {
            get
            {
                if (dataSource == null) return null;
                object ds = dataSource;
                if (ds is DataTable t && string.IsNullOrEmpty(dataMember)) return t.DefaultView;
                if (ds is DataSet set && !string.IsNullOrEmpty(dataMember) && set.Tables.Contains(dataMember)) return set.Tables[dataMember].DefaultView;
                if (ds is BindingSource) return ds;
                if (ds is IListSource ls) return ls.GetList();
                return ListBindingHelper.GetList(ds, dataMember);
            }
        }

        void OnDataSourceChanged()
        {
            if (initCount > 0) return;
            foreach (BaseView v in ViewCollection) (v as ColumnView)?.OnDataSourceChanged();
            if (MainView is ColumnView cv && !ViewCollection.Contains(cv)) cv.OnDataSourceChanged();
            Display.SetView(MainView as ColumnView);
        }

        public BaseView MainView
        {
            get
            {
                if (mainView == null && initCount == 0 && !DesignMode) MainView = CreateDefaultView();
                return mainView;
            }
            set
            {
                if (mainView == value) return;
                mainView = value;
                if (value != null)
                {
                    if (!ViewCollection.Contains(value)) ViewCollection.Add(value);
                    if (value.GridControl != this) value.GridControl = this;
                    else if (initCount == 0) (value as ColumnView)?.OnDataSourceChanged();
                }
                if (initCount == 0) Display.SetView(value as ColumnView);
            }
        }
        public BaseView DefaultView => MainView;
        public ViewRepositoryCollection ViewCollection { get; }
        public ViewRepositoryCollection Views => ViewCollection;
        public GridLevelNode LevelTree { get; }
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public ControlNavigator EmbeddedNavigator { get; } = new ControlNavigator();
        public event KeyEventHandler ProcessGridKey;
        internal bool RaiseProcessGridKey(KeyEventArgs e) { ProcessGridKey?.Invoke(this, e); return e.Handled; }
        public bool ShowOnlyPredefinedDetails { get; set; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public ToolTipController ToolTipController
        {
            get => toolTipController;
            set
            {
                toolTipController = value;
                if (value != null) value.Attach(Display, this);
            }
        }

        public InfoCollection AvailableViews
        {
            get
            {
                if (availableViews == null) { availableViews = new InfoCollection(); RegisterAvailableViewsCore(availableViews); }
                return availableViews;
            }
        }
        protected virtual void RegisterAvailableViewsCore(InfoCollection collection)
        {
            collection.Add(new GridInfoRegistrator());
            collection.Add(new BandedGridInfoRegistrator());
            collection.Add(new AdvBandedGridInfoRegistrator());
        }
        protected virtual BaseView CreateDefaultView() => CreateView("GridView");
        public BaseView CreateView(string name)
        {
            var reg = AvailableViews[name];
            var view = reg != null ? reg.CreateView(this) : new GridView(this);
            return view;
        }

        public BaseView GetViewAt(Point pt) => MainView;
        public void RefreshDataSource() { foreach (BaseView v in ViewCollection) v.RefreshData(); }
        public void ForceInitialize() { var v = MainView; }
        public void BeginUpdate() => MainView?.BeginUpdate();
        public void EndUpdate() => MainView?.EndUpdate();
        public void BeginInit() => initCount++;
        public void EndInit()
        {
            if (initCount > 0 && --initCount == 0) OnDataSourceChanged();
        }

        internal RepositoryItem DefaultRepositoryItemFor(GridColumn column) => null;

        #region export and printing
        public void ExportToText(string path) => ExportToText(path, new DevExpress.XtraPrinting.TextExportOptions());
        public void ExportToText(string path, DevExpress.XtraPrinting.TextExportOptions options) => DevExpress.XtraPrinting.GridExporter.ExportText(MainView as ColumnView, path, options);
        public void ExportToCsv(string path) => ExportToCsv(path, new DevExpress.XtraPrinting.CsvExportOptions());
        public void ExportToCsv(string path, DevExpress.XtraPrinting.CsvExportOptions options) => DevExpress.XtraPrinting.GridExporter.ExportText(MainView as ColumnView, path, options);
        public void ExportToXlsx(string path) => ExportToXlsx(path, new DevExpress.XtraPrinting.XlsxExportOptions());
        public void ExportToXlsx(string path, DevExpress.XtraPrinting.XlsxExportOptions options) => DevExpress.XtraPrinting.GridExporter.ExportExcel(MainView as ColumnView, path, options, true);
        public void ExportToXls(string path) => ExportToXls(path, new DevExpress.XtraPrinting.XlsExportOptions());
        public void ExportToXls(string path, DevExpress.XtraPrinting.XlsExportOptions options) => DevExpress.XtraPrinting.GridExporter.ExportExcel(MainView as ColumnView, path, options, false);
        public void ExportToHtml(string path) => DevExpress.XtraPrinting.GridExporter.ExportHtml(MainView as ColumnView, path);
        public void Print() => DevExpress.XtraPrinting.GridExporter.Print(MainView as ColumnView, false);
        public void ShowPrintPreview() => DevExpress.XtraPrinting.GridExporter.Print(MainView as ColumnView, true);
        public void ShowRibbonPrintPreview() => ShowPrintPreview();
        #endregion
    }
}

namespace DevExpress.XtraGrid.Registrator
{
    /// <summary>Creates one kind of view by name.</summary>
    public class BaseInfoRegistrator
    {
        public virtual string ViewName => "BaseView";
        public virtual BaseView CreateView(GridControl grid) => new GridView(grid);
    }

    public class GridInfoRegistrator : BaseInfoRegistrator
    {
        public override string ViewName => "GridView";
        public override BaseView CreateView(GridControl grid) => new GridView(grid);
    }

    public class BandedGridInfoRegistrator : GridInfoRegistrator
    {
        public override string ViewName => "BandedGridView";
        public override BaseView CreateView(GridControl grid) => new DevExpress.XtraGrid.Views.BandedGrid.BandedGridView(grid);
    }

    public class AdvBandedGridInfoRegistrator : BandedGridInfoRegistrator
    {
        public override string ViewName => "AdvBandedGridView";
        public override BaseView CreateView(GridControl grid) => new DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView(grid);
    }

    public class InfoCollection : CollectionBase
    {
        public void Add(BaseInfoRegistrator info) { var old = this[info.ViewName]; if (old != null) List.Remove(old); List.Add(info); }
        public BaseInfoRegistrator this[int index] => (BaseInfoRegistrator)List[index];
        public BaseInfoRegistrator this[string viewName] { get { foreach (BaseInfoRegistrator i in List) if (i.ViewName == viewName) return i; return null; } }
    }
}

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin }

    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();
        public LookAndFeelStyle Style { get; set; } = LookAndFeelStyle.Skin;
        public string SkinName { get; set; } = "";
        public void SetSkinStyle(string skinName) => SkinName = skinName;
        public void SetDefaultStyle() => Style = LookAndFeelStyle.Skin;
    }

    public static class LookAndFeelHelper
    {
        public static System.Drawing.Color GetSystemColor(object lookAndFeel, System.Drawing.Color color) => color;
        public static void ForceDefaultLookAndFeelChanged() { }
    }
}
