/*
 * Shows a read-only grid with one row per enabled configuration display element and one column per
 * curve that has FFT settings and either has Info "order" or is not an Inspectra curve.
 * UpdateDataSourceAndColumns builds one CurvePropertiesWrapper per such curve. It then syncs the
 * columns, which carry the curve's Guid in Tag, and updates the rows in place in the List that
 * serves as the data source. When a curve cell is drawn, its text and fore color are found by
 * matching the column's Guid against the row's shared wrapper list. Rows are grouped by category
 * when the settings ask for it, and group rows cannot be collapsed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using qualelia.View.FFT.Dialogs;
using qualelia.View.FFT.Properties;
using qualelia.View.Utility;
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;
using cytaRio.QuadaRo.Inspectra.PropertyGrid;

namespace qualelia.View.FFT.Tables
{
    /// <summary>
    /// The parameterless constructor only builds the designer components. Grid event handlers and
    /// the data source are set up only by the constructor that takes a manager.
    /// </summary>
    public class ConfigDisplayTableControl : CustomPrintUserControlChild
    {
        /// <summary>
        /// Supplies the curves, the display settings, the color pool, the forced height and the
        /// context menu click handlers.
        /// </summary>
        private readonly ConfigDisplayManager configDisplayManager;
        /// <summary>
        /// Created on the first right-click and then reused, with its items cleared and rebuilt
        /// each time it opens.
        /// </summary>
        private ContextMenuStrip menu;
        private IContainer components;
        protected GridControl gridControl1;
        protected GridView gridView1;
        private GridColumn colParameterName;
        private GridColumn colCategory;


        public ConfigDisplayTableControl()
        {
            InitializeComponent();
        }

        public ConfigDisplayTableControl(ConfigDisplayManager configDisplayManager, 
            ConfigDisplayControlWrapper wrapper)  : base(wrapper)
        {
            this.configDisplayManager = configDisplayManager;
            InitializeComponent();

            // These handlers are attached after InitializeComponent because gridView1 is created
            // there.
            gridView1.MouseUp += gridview1_MouseUp;
            gridView1.OptionsMenu.EnableColumnMenu = false;
            gridView1.RowCellStyle += gridview1_RowCellStyle;
            gridView1.GroupRowCollapsing += GridView1_GroupRowCollapsing;
            gridView1.CustomDrawGroupRow += GridView1_CustomDrawGroupRow;
            gridView1.EndGrouping += GridView1_EndGrouping;
            gridView1.CustomColumnDisplayText += GridView1_CustomColumnDisplayText;

            // UpdateDataSourceAndColumns and ClearTable cast the data source back to
            // List<ConfigDisplayViewElement> and change it in place, so it has to start as that
            // type.
            gridControl1.DataSource = new List<ConfigDisplayViewElement>();
        }

        /// <summary>
        /// Maps the list source index to a row handle to reach the row object. The parameter column
        /// shows the element's display name, and a curve column (Tag holds a Guid) shows that
        /// curve's value text. Any other column, such as the category column, keeps its default
        /// text.
        /// </summary>
        private void GridView1_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            int rowHandle = gridView1.GetRowHandle(e.ListSourceRowIndex);
            if (!(gridView1.GetRow(rowHandle) is ConfigDisplayViewElement row))
                return;

            if (e.Column == colParameterName)
            {
                e.DisplayText = row.DisplayName;
                return;
            }

            if (e.Column.Tag is Guid curveId)
            {
                e.DisplayText = row.GetStringOfValue(curveId);
            }
        }

        /// <summary>
        /// Reopens every group after regrouping, for example after GroupIndex changes in
        /// UpdateDataSourceAndColumns.
        /// </summary>
        private void GridView1_EndGrouping(object sender, EventArgs e)
        {
            gridView1.ExpandAllGroups();
        }

        /// <summary>
        /// Replaces the default group row with just the group value, vertically centred and shifted
        /// right by the indicator width. Values that are not strings fall back to default drawing.
        /// </summary>
        private void GridView1_CustomDrawGroupRow(object sender, RowObjectCustomDrawEventArgs e)
        {
            if (gridView1.GetGroupRowValue(e.RowHandle) is string groupText)
            {
                Rectangle r = e.Bounds;
                r.Offset(gridView1.IndicatorWidth, 0);
                e.Graphics.DrawString(groupText, e.Appearance.Font, e.Appearance.GetForeBrush(e.Cache), r,
                    new StringFormat { LineAlignment = StringAlignment.Center, Alignment = StringAlignment.Near });
                e.Handled = true;
            }
        }

        /// <summary>
        /// Refusing every collapse keeps every parameter row visible under its category.
        /// </summary>
        private void GridView1_GroupRowCollapsing(object sender, RowAllowEventArgs e)
        {
            e.Allow = false;
        }

        /// <summary>
        /// Colors a curve cell with the curve's palette color. The column's Guid is turned into a
        /// position in row.Properties, and that position gives the color index. Example: if the
        /// Guid belongs to the third wrapper, the position is 2 and that wrapper's ColorIndex is
        /// used. If the Guid is not found, the position is -1, GetColorIndex returns 0 and the
        /// first pool color applies.
        /// </summary>
        private void gridview1_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            if (gridView1.DataSource == null)
            {
                return;
            }

            GridColumn col = e.Column;
            if (!(gridView1.GetRow(e.RowHandle) is ConfigDisplayViewElement row))
            {
                return;
            }

            // Despite its name, this holds a list position, not a Guid.
            int curveId;
            if (col.Tag is Guid guid)
            {
                curveId = row.Properties.FindIndex(x => x.CurveId == guid);
            }
            else
            {
                return;
            }

            int colorIndex = row.GetColorIndex(curveId);
            // The bounds check means a color index beyond the pool leaves the default fore color.
            if (colorIndex >= 0 && colorIndex < configDisplayManager.ResourceSettings.colorPool.Length)
                e.Appearance.ForeColor = configDisplayManager.ResourceSettings.colorPool[colorIndex];
        }

        /// <summary>
        /// Rebuilds the menu on every right-click. The fixed height item is checked while
        /// ForcedHeight is positive. The manager then appends its own property items, passing
        /// Guid.Empty because no curve is selected.
        /// </summary>
        protected void gridview1_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (menu == null)
                    menu = new ContextMenuStrip();
                menu.Items.Clear();
                menu.Cursor = Cursors.Arrow;

                ToolStripMenuItem item = new ToolStripMenuItem(Resources.FixedSlaveHeight, null,
                    configDisplayManager.FixedSlaveHeightClick);
                item.Checked = configDisplayManager.ForcedHeight > 0;
                menu.Items.Add(item);

                item = new ToolStripMenuItem(Resources.SpaceSlavesEqually, null,
                    configDisplayManager.SpaceSlavesEquallyClick);
                menu.Items.Add(item);

                menu.Items.Add(new ToolStripSeparator());
                configDisplayManager.AddOnShowPropertiesFromTableToContextMenu(menu, Guid.Empty);

                menu.Show(PointToScreen(e.Location));
            }
        }

        /// <summary>
        /// Updates the datasource and columns of the table, with respect to the present Curves in the view
        /// </summary>
        public void UpdateDataSourceAndColumns()
        {
            // This filter decides which curves get a column, and the column and wrapper loops
            // below both depend on it.
            List<Curve> curves = configDisplayManager.AllSlavesManager.View.Manager.AcManager.Curves.FindAll(x =>
                x.FFTSettings != null
                && (x.Info == "order" || !x.IsInspectraCurve)
            );

            var viewHost = configDisplayManager.AllSlavesManager.View.ViewHost3;
            // Builds one wrapper per filtered curve, in the same order. The frequency and update
            // rate texts are computed once here against the view host, so later cell drawing does
            // no computation.
            var curvePropertiesWrappers = new List<CurvePropertiesWrapper>(curves.Select(x => new CurvePropertiesWrapper(
                    new PropertyGridCalculationSettings(Curve.GetSpectrumCalculationProperties(x.FFTSettings), false), x.GetCurveId(),
                    x.ColorIndex)
                {
                    PreprocessingProfile = x.FFTSettings.PreprocessingProfile,
                    DeltaFrequency = ControlCurve.GetDeltaFrequencyText(x.FFTSettings, x.SpectrumCalculationInfo, viewHost),
                    MaxFrequency = ControlCurve.GetMaxFrequencyText(x.FFTSettings, x.SpectrumCalculationInfo, viewHost),
                    VisualUpdateRate = ControlCurve.GetVisualUpdateRateText(x.FFTSettings, x.SpectrumCalculationInfo, viewHost),
                }));

            // Reuses the column whose Tag matches the curve's Guid, or else adds one.
            // DefaultIfEmpty(null) makes the search return null when there are no columns at all.
            // VisibleIndex i + 1 puts curves after the parameter name column. Example: with curves
            // A and B, A sits at 1 and B at 2.
            for (int i = 0; i < curves.Count; i++)
            {
                Curve curve = curves[i];
                Guid id = curve.GetCurveId();
                GridColumn column = gridView1.Columns.DefaultIfEmpty(null).FirstOrDefault(x =>
                {
                    if (x.Tag is Guid curveId)
                    {
                        return curveId == id;
                    }

                    return false;
                });

                if (column == null)
                {
                    column = new GridColumn();
                    // Every curve column shares this field name, and the text shown comes from
                    // GridView1_CustomColumnDisplayText.
                    column.FieldName = "Value";
                    gridView1.Columns.Add(column);
                }

                column.Name = "Curve " + i;
                column.Tag = id;
                column.Caption = configDisplayManager.AllSlavesManager.View.Manager.AcManager.GetCurveWithCurveId(id).GetDescription();
                column.VisibleIndex = i + 1;
                column.Visible = true;
            }// for

            // Walks backwards so that RemoveAt does not shift columns still to be checked. It
            // removes curve columns whose curve no longer passes the filter and keeps columns
            // without a Guid tag.
            for (int i = gridView1.Columns.Count - 1; i >= 0; i--)
            {
                GridColumn col = gridView1.Columns[i];
                if (!(col.Tag is Guid))
                {
                    continue;
                }

                if (curves.Find(x => x.GetCurveId() == (Guid)col.Tag) == null)
                {
                    gridView1.Columns.RemoveAt(i);
                    col.Dispose();
                }
            }// for

            // Adds a row for each enabled element whose ConfigDisplayType has no row yet, so an
            // element type is never added twice.
            var list = configDisplayManager.ConfigDisplaysettings.DisplayElements;
            List<ConfigDisplayViewElement> datasource = gridControl1.DataSource as List<ConfigDisplayViewElement>;

            for (int i = 0; i < list.Count; i++)
            {
                if (!list[i].Enabled)
                {
                    continue;
                }

                if (datasource.Find(x => list[i].ConfigDisplayType == x.ConfigDisplayType) == null)
                {
                    datasource.Add(new ConfigDisplayViewElement(list[i], curvePropertiesWrappers));
                }
            }

            // Walks backwards for safe removal and drops rows whose element is missing or
            // disabled. Remaining rows get the current element and the new wrapper list, so their
            // values follow the new curves.
            for (int i = datasource.Count - 1; i >= 0; i--)
            {
                ConfigDisplayViewElement datasourceElement = datasource[i];
                var element = list.Find(x => datasourceElement.ConfigDisplayType == x.ConfigDisplayType);
                if (element == null || !element.Enabled)
                {
                    datasource.RemoveAt(i);
                }

                datasourceElement.Element = element;
                datasourceElement.Properties = curvePropertiesWrappers;
            }

            // A GroupIndex of -1 ungroups the category column, and 0 groups by it.
            colCategory.GroupIndex = configDisplayManager.ConfigDisplaysettings.GroupParameters ? 0 : -1;
            gridView1.RefreshData();
            gridView1.Invalidate();
            gridControl1.PerformLayout();
            // Groups are expanded again after the refresh so that category groups created or
            // rebuilt by the GroupIndex change are shown open.
            gridView1.ExpandAllGroups();
        }


        /// <summary>
        /// Empties the shared row list in place but leaves the curve columns as they are. The grid
        /// is refreshed only when rows were actually removed.
        /// </summary>
        public void ClearTable()
        {
            if (gridControl1.DataSource != null)
            {
                List<ConfigDisplayViewElement> list = gridControl1.DataSource as List<ConfigDisplayViewElement>;
                if (list != null && list.Count > 0)
                {
                    list.Clear();

                    gridView1.RefreshData();
                    gridView1.Invalidate();
                }
            }
        }

        /// <summary>
        /// Acts only when the data source is a BindingList&lt;TimeValuesForTable&gt;. Otherwise the
        /// loop starts at -1 and does nothing. Rows for the given curve are removed from the end
        /// backwards, and the grid refreshes only if at least one row was removed.
        /// </summary>
        public void ClearTable(Guid curveId)
        {
            bool refresh = false;
            if (gridControl1.DataSource != null)
            {
                BindingList<TimeValuesForTable> list = gridControl1.DataSource as BindingList<TimeValuesForTable>;
                for (int i = (list != null ? list.Count : 0) - 1; i >= 0; i--)
                {
                    if (list[i].CurveGuid == curveId)
                    {
                        list.RemoveAt(i);
                        refresh = true;
                    }
                }
            }

            if (refresh)
            {
                gridView1.RefreshData();
                gridView1.Invalidate();
            }
        }

        public Size PixelSize => ClientSize;

        /// <summary>
        /// Lets the base class print first, then draws the grid into the same rectangle through
        /// GridPrinter.
        /// </summary>
        protected override void PrintTo(Graphics printGfx, Rectangle printRect)
        {
            base.PrintTo(printGfx, printRect);
            GridPrinter printer = new GridPrinter(gridView1, this);
            printer.PrintHelp(printGfx, printRect, configDisplayManager);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up a non-editable grid that the user cannot sort, filter, group or move. With
        /// AutoPopulateColumns off, curve columns come only from UpdateDataSourceAndColumns.
        /// IndicatorWidth is also the offset used when drawing group rows.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ConfigDisplayTableControl));
            gridControl1 = new GridControl();
            gridView1 = new GridView();
            colParameterName = new GridColumn();
            colCategory = new GridColumn();
            ((ISupportInitialize)gridControl1).BeginInit();
            ((ISupportInitialize)gridView1).BeginInit();
            SuspendLayout();
            // 
            // gridControl1
            // 
            resources.ApplyResources(gridControl1, "gridControl1");
            gridControl1.MainView = gridView1;
            gridControl1.Name = "gridControl1";
            gridControl1.ViewCollection.AddRange(new BaseView[] { gridView1 });
            // 
            // gridView1
            // 
            gridView1.Appearance.Row.BackColor = (Color)resources.GetObject("gridView1.Appearance.Row.BackColor");
            gridView1.Appearance.Row.Options.UseBackColor = true;
            gridView1.Appearance.Row.Options.UseTextOptions = true;
            gridView1.Appearance.Row.TextOptions.HAlignment = HorzAlignment.Center;
            gridView1.Columns.AddRange(new GridColumn[] { colParameterName, colCategory });
            gridView1.FocusRectStyle = DrawFocusRectStyle.CellFocus;
            gridView1.GridControl = gridControl1;
            gridView1.GroupCount = 1;
            gridView1.HorzScrollVisibility = ScrollVisibility.Never;
            gridView1.IndicatorWidth = 24;
            gridView1.Name = "gridView1";
            gridView1.OptionsBehavior.AutoPopulateColumns = false;
            gridView1.OptionsBehavior.AutoSelectAllInEditor = false;
            gridView1.OptionsBehavior.AutoUpdateTotalSummary = false;
            gridView1.OptionsBehavior.Editable = false;
            gridView1.OptionsBehavior.KeepGroupExpandedOnSorting = false;
            gridView1.OptionsCustomization.AllowColumnMoving = false;
            gridView1.OptionsCustomization.AllowFilter = false;
            gridView1.OptionsCustomization.AllowGroup = false;
            gridView1.OptionsCustomization.AllowSort = false;
            gridView1.OptionsDetail.AllowZoomDetail = false;
            gridView1.OptionsDetail.EnableMasterViewMode = false;
            gridView1.OptionsMenu.EnableColumnMenu = false;
            gridView1.OptionsMenu.EnableFooterMenu = false;
            gridView1.OptionsMenu.EnableGroupPanelMenu = false;
            gridView1.OptionsNavigation.AutoMoveRowFocus = false;
            gridView1.OptionsNavigation.UseTabKey = false;
            gridView1.OptionsPrint.AutoWidth = false;
            gridView1.OptionsPrint.ExpandAllGroups = false;
            gridView1.OptionsPrint.PrintFooter = false;
            gridView1.OptionsPrint.PrintGroupFooter = false;
            gridView1.OptionsPrint.PrintHeader = false;
            gridView1.OptionsPrint.PrintHorzLines = false;
            gridView1.OptionsPrint.PrintVertLines = false;
            gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            gridView1.OptionsSelection.EnableAppearanceFocusedRow = false;
            gridView1.OptionsSelection.EnableAppearanceHideSelection = false;
            gridView1.OptionsView.ShowButtonMode = ShowButtonModeEnum.ShowAlways;
            gridView1.OptionsView.ShowDetailButtons = false;
            gridView1.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
            gridView1.OptionsView.ShowGroupPanel = false;
            gridView1.ScrollStyle = ScrollStyleFlags.LiveVertScroll;
            gridView1.SortInfo.AddRange(new GridColumnSortInfo[] {
                new GridColumnSortInfo(colCategory, ColumnSortOrder.Ascending)});
            // 
            // colParameterName
            // 
            resources.ApplyResources(colParameterName, "colParameterName");
            colParameterName.FieldName = "DisplayName";
            colParameterName.Name = "colParameterName";
            // 
            // colCategory
            // 
            colCategory.FieldName = "Category";
            colCategory.Name = "colCategory";
            // 
            // ConfigDisplayTableControl
            // 
            Controls.Add(gridControl1);
            Name = "ConfigDisplayTableControl";
            resources.ApplyResources(this, "$this");
            ((ISupportInitialize)gridControl1).EndInit();
            ((ISupportInitialize)gridView1).EndInit();
            ResumeLayout(false);
        }

    }// class



    /// <summary>
    /// Each grid row wraps one element together with the wrapper list it shares with the other
    /// rows. The forwarding properties read through Element, so assigning a new Element changes
    /// what the row shows.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class ConfigDisplayViewElement
    {
        private const string NotAvailableString = "-";

        public ConfigDisplayViewElement(ConfigDisplayElement element, List<CurvePropertiesWrapper> properties)
        {
            Element = element;
            Properties = properties;
        }

        public ConfigDisplayElement Element { get; set; }
        public List<CurvePropertiesWrapper> Properties { get; set; }

        public InspectraConfigProperty ConfigDisplayType => Element.ConfigDisplayType;
        public string Category => Element.Category;
        public bool Enabled => Element.Enabled;
        public string DisplayName => Element.DisplayName;

        /// <summary>
        /// Finds the wrapper for the curve and returns an empty string when the curve has no
        /// wrapper.
        /// </summary>
        public string GetStringOfValue(Guid curveId)
        {
            int index = Properties.FindIndex(x => x.CurveId == curveId);
            if (index >= 0)
            {
                return GetStringOfValue(Properties[index]);
            }

            return string.Empty;
        }

        /// <summary>
        /// An out-of-range position, including the -1 from a failed search, yields color index 0.
        /// </summary>
        public int GetColorIndex(int index)
        {
            if (index < 0 || index >= Properties.Count)
            {
                return 0;
            }

            return Properties[index].ColorIndex;
        }

        /// <summary>
        /// Settings that PropertyGridCalculationSettings supports are read through a property
        /// descriptor, looked up by a name that depends on InspectraUse, and converted with its
        /// type converter. Otherwise four types use the precomputed wrapper texts. Any other type,
        /// or a missing descriptor, yields the dash.
        /// </summary>
        public string GetStringOfValue(CurvePropertiesWrapper wrapper)
        {
            PropertyGridCalculationSettings props = wrapper.Settings;
            if (PropertyGridCalculationSettings.IsPropertySupported(ConfigDisplayType))
            {
                string propName = PropertyGridCalculationSettings.GetNameOfProperty(ConfigDisplayType, props.InspectraUse);

                if (props.GetProperties()[propName] is LocalizedPropertyDescriptorBase desc)
                {
                    object val = desc.GetValue(props);
                    return ApplyNotAvailableString(desc.Converter.ConvertTo(val, typeof(string)) as string);
                }
            }
            else
            {
                switch (ConfigDisplayType)
                {
                    case InspectraConfigProperty.PreprocessingProfile:
                        if (string.IsNullOrEmpty(wrapper.PreprocessingProfile))
                        {
                            return ApplyNotAvailableString(string.Empty);
                        }

                        return ApplyNotAvailableString(wrapper.PreprocessingProfile);
                    case InspectraConfigProperty.DeltaFrequency:
                        return ApplyNotAvailableString(wrapper.DeltaFrequency);
                    case InspectraConfigProperty.MaxFrequency:
                        return ApplyNotAvailableString(wrapper.MaxFrequency);
                    case InspectraConfigProperty.VisualUpdateRate:
                        return ApplyNotAvailableString(wrapper.VisualUpdateRate);
                }
            }

            return NotAvailableString;
        }

        /// <summary>
        /// Turns null or empty text into the dash so cells are never blank.
        /// </summary>
        public static string ApplyNotAvailableString(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return NotAvailableString;
            }

            return str;
        }

        /// <summary>
        /// Zero gives "0", and magnitudes below 0.01 or at least 1000 use scientific format with 5.
        /// Otherwise the count passed shrinks with magnitude. Example: 123.4 has log10 of about
        /// 2.09, which rounds up to 3, so 6 - 3 = 3 is passed. For 0.5 the ceiling is 0, so 6 is
        /// passed.
        /// </summary>
        public string FormatDouble(double d)
        {
            if (d == 0.0)
            {
                return "0";
            }
            if (Math.Abs(d) < 0.01)
            {
                return ScaleDouble.FormatScientific(d, 5);
            }
            if (Math.Abs(d) >= 1000)
            {
                return ScaleDouble.FormatScientific(d, 5);
            }

            int exp = Math.Max(0, (int)Math.Ceiling(Math.Log10(Math.Abs(d))));
            return ScaleDouble.FormatStandard(d, 6 - exp);
        }
    }

    /// <summary>
    /// Holds one curve's settings, identity, color and text values. The text fields default to
    /// empty so that unset values show as the dash.
    /// </summary>
    public class CurvePropertiesWrapper
    {
        public PropertyGridCalculationSettings Settings;
        public Guid CurveId;
        public int ColorIndex;

        public string PreprocessingProfile = string.Empty;
        public string DeltaFrequency = string.Empty;
        public string MaxFrequency = string.Empty;
        public string VisualUpdateRate = string.Empty;

        public CurvePropertiesWrapper(PropertyGridCalculationSettings prop, Guid curveId, int colorIndex)
        {
            this.Settings = prop;
            this.CurveId = curveId;
            this.ColorIndex = colorIndex;
        }

    }


}
