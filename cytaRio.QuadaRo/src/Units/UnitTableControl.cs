/*
 * Shows a unit table as an editable banded grid, one row per unit and one band per unit system,
 * and keeps the grid and the UnitTable in step. The constructor binds a BindingList of UnitVM rows
 * to the grid, loads display settings from the registry and calls LoadUnitTable, which rebuilds
 * every band and column from the table's unit systems. Non-primary unit system cells are unbound
 * and read or written through UnitVM.GetValue/SetValue. SaveUnitTable copies the rows back into
 * UnitTable.Units. Unit IDs are snapshotted before an edit and compared afterwards to raise
 * UnitIdChanged, and ValidateUnitIds refreshes the invalid-ID list behind the error icons and
 * tooltips.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.ViewInfo;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.BandedGrid.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia;
using qualelia.Icons;
using qualelia.Logging;
using qualelia.Utility;
using cytaRio.QuadaRo.Properties;
using cytaRio.Shared.Units;
using DevExpress.Data.Extensions;
using qualelia.Utilities.Interfaces;

namespace cytaRio.QuadaRo.Units
{
    /// <summary>
    /// Contains a unit table that can be saved and loaded <see cref="UnitTable"/>
    /// </summary>
    public class UnitTableControl : UserControl
    {
        /// <summary>
        /// Appended to the default file name offered by the export save dialog. For example, a
        /// table named "Base" suggests "Base_Export", and the dialog adds the "ut" extension.
        /// </summary>
        private const string ExportSuffix = "_Export";

        /// <summary>
        /// Passed to UnitTableSettings for both the registry load in the constructor and the
        /// registry save in SaveSettings. The parameterless constructor supplies
        /// AppProfiler.Instance.
        /// </summary>
        private readonly IProfiler profiler;
        /// <summary>
        /// Grid data source holding one UnitVM wrapper per unit. Edits land here first.
        /// UnitTable.Units is only rebuilt from this list by SaveUnitTable, so between saves the
        /// table's unit list can differ from what the grid shows.
        /// </summary>
        private readonly BindingList<UnitVM> data;
        /// <summary>
        /// Holds the test-column and grouping toggles plus the saved band layout. It is loaded once
        /// in the constructor, applied by ApplySettings on every table load, and written back by
        /// SaveSettings.
        /// </summary>
        private readonly UnitTableSettings settings;
        /// <summary>
        /// Unit IDs reported invalid by UnitTable.GetInvalidUnitIds for the current rows.
        /// ValidateUnitIds replaces the whole list. GetValidationImage and the tooltip handler only
        /// read it, so they show stale results until the next validation.
        /// </summary>
        private List<string> invalidUnitIds;

        /// <summary>
        /// Created on the first right click by InitContextMenu, and its item list is rebuilt on
        /// every opening. It is not added to components, so Dispose releases it separately.
        /// </summary>
        private ContextMenuStrip contextMenu;
        /// <summary>
        /// These menu items are created once in InitContextMenu and reused. ShowContextMenu decides
        /// on each opening which of them to add and whether the delete item is enabled.
        /// </summary>
        private ToolStripMenuItem miEditUnitSystem;
        private ToolStripMenuItem miAddUnitSystem;
        private ToolStripMenuItem miDeleteUnitSystem;
        private ToolStripMenuItem miAddUnit;
        private ToolStripMenuItem miDeleteUnits;
        private ToolStripMenuItem miColumns;
        private ToolStripMenuItem miExpandAll;
        private ToolStripMenuItem miCollapseAll;
        /// <summary>
        /// Hit information captured when the context menu was opened. The unit-system menu handlers
        /// read its band, so it describes where the user right-clicked, not where the pointer is
        /// when the item is chosen.
        /// </summary>
        private BandedGridHitInfo currentHitInfo;

        /// <summary>
        /// Designer container that owns the tooltip controller. Dispose releases it.
        /// </summary>
        private IContainer components;
        private ToolStrip toolbar;
        private System.Windows.Forms.ToolStripButton tsbLoadUnitTable;
        private System.Windows.Forms.ToolStripButton tsbSaveUnitTable;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tsbAddUnitSystem;
        private DevExpress.XtraGrid.GridControl gridControl;
        /// <summary>
        /// Category editor. The constructor fills it with every UnitCategory value except
        /// Undefined, and the display-text handlers show localized names instead of enum names.
        /// </summary>
        private RepositoryItemComboBox comboBoxEditCategory;
        private RepositoryItemTextEdit textEdit;
        /// <summary>
        /// The grid's only view. AutoPopulateColumns is off and every band and column is created in
        /// code by ResetBandsAndColumns and CreateUnitSystemBand, never by the designer.
        /// </summary>
        private AdvBandedGridView gridView;
        private System.Windows.Forms.ToolStripButton tsbDeleteUnitSystem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton tsbImportUnitTable;
        private System.Windows.Forms.ToolStripButton tsbExportUnitTable;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton tsbShowTestColumns;
        private ToolTipController toolTipController;
        private System.Windows.Forms.ToolStripButton tsbGrouping;
        private RepositoryItemCheckEdit checkEdit;
        private System.Windows.Forms.ToolStripButton tsbNewUnitTable;
        private System.Windows.Forms.ToolStripButton tsbDefaultUnitTable;

        /// <summary>
        /// Raised at the end of LoadUnitTable, after rows, bands and validation have been rebuilt
        /// for the new table.
        /// </summary>
        public event EventHandler AfterLoad;
        /// <summary>
        /// Raised by SaveUnitTable after the active editor is closed but before UnitTable.Units is
        /// overwritten. Handlers therefore still see the previously saved unit list.
        /// </summary>
        public event EventHandler BeforeSave;
        /// <summary>
        /// Raised by OnUnitIdsChanged once per changed ID pair, and only when both strings of the
        /// pair are non-empty.
        /// </summary>
        public event EventHandler<UnitIdChangedEventArgs> UnitIdChanged;
        /// <summary>
        /// Raised on every grid selection change and carries the number of selected rows.
        /// </summary>
        public event EventHandler<UnitSelectionChangedEventArgs> UnitSelectionChanged;

        /// <summary>
        /// Chains to the profiler constructor with the application-wide AppProfiler.Instance.
        /// </summary>
        public UnitTableControl()
            : this(AppProfiler.Instance)
        {
        }

        /// <summary>
        ///   Constructor for UnitTableControl
        /// </summary>
        public UnitTableControl(IProfiler profiler)
        {
            this.profiler = profiler;

            // The designer components must exist before the icons, data source, editors and
            // tooltip hook below touch them.
            InitializeComponent();
            InitializeControlIcons();

            this.Dock = DockStyle.Fill;
            // Starts with an empty table so UnitTable is never null. LoadUnitTable at the end of
            // the constructor replaces it with the same instance after building the grid.
            this.UnitTable = new UnitTable();
            this.data = new BindingList<UnitVM>();
            // Routes new-item-row and AddUnit creation through DataOnAddingNew, so every new row
            // wraps a Unit that UnitTable.AddUnit has already created.
            this.data.AddingNew += DataOnAddingNew;
            this.gridControl.DataSource = this.data;
            this.gridControl.ToolTipController.GetActiveObjectInfo += toolTipController_GetActiveObjectInfo;
            this.invalidUnitIds = new List<string>();
            // Offers every UnitCategory value in the dropdown, then removes Undefined so it cannot
            // be chosen.
            this.comboBoxEditCategory.Items.AddRange(Enum.GetValues(typeof(UnitCategory)));
            this.comboBoxEditCategory.Items.Remove(UnitCategory.Undefined);
            // Settings must be loaded before LoadUnitTable runs, because ApplySettings inside it
            // applies the saved band order, test visibility and grouping.
            this.settings = new UnitTableSettings();
            this.settings.LoadFromRegistry(this.profiler);
            // Builds rows, bands, columns and validation for the empty table, so the grid is
            // consistent before any real table is loaded.
            this.LoadUnitTable(this.UnitTable);
        }

        /// <summary>
        ///  The unit table that is managed by this control
        /// </summary>
        public UnitTable UnitTable { get; private set; }

        /// <summary>
        /// Assigns 16-pixel images to the toolbar buttons in code instead of taking them from the
        /// designer resources.
        /// </summary>
        private void InitializeControlIcons()
        {
            this.tsbDefaultUnitTable.Image = Icons.Gui.All.Images.TableArrowReset(16);
            this.tsbNewUnitTable.Image = Icons.Gui.All.Images.TableNew(16);
            this.tsbLoadUnitTable.Image = Icons.Gui.All.Images.FolderOpen(16);
            this.tsbSaveUnitTable.Image = Icons.Gui.All.Images.SaveDisk(16);
            this.tsbAddUnitSystem.Image = Icons.Gui.All.Images.FileDocumentAdd(16);
            this.tsbDeleteUnitSystem.Image = Icons.Gui.All.Images.FileDocumentDelete(16);
            this.tsbImportUnitTable.Image = Icons.Gui.All.Images.Import(16);
            this.tsbExportUnitTable.Image = Icons.Gui.All.Images.Export(16);
            this.tsbShowTestColumns.Image = Icons.Gui.All.Images.Columns(16);
            this.tsbGrouping.Image = Icons.Gui.All.Images.GroupUngroup(16);
        }

        /// <summary>
        /// Also disposes contextMenu, which is created outside the components container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.components?.Dispose();
                this.contextMenu?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Asks for confirmation with No as the default button. Only on Yes does it replace the
        /// current table with the default one. LoadUnitTable then rebuilds the rows, so grid edits
        /// not yet copied by SaveUnitTable are not carried over.
        /// </summary>
        private void tsbDefaultUnitTable_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, Resources.LoadDefaultUnitTableConfirmation,
                    Resources.LoadDefaultUnitTable,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) !=
                DialogResult.Yes)
            {
                return;
            }

            LoadUnitTable(UnitTable.LoadDefaultUnitTable());
        }

        /// <summary>
        /// Same confirmation flow as the default-table button, but it loads a brand-new empty
        /// UnitTable.
        /// </summary>
        private void tsbNewUnitTable_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, Resources.LoadEmptyUnitTableConfirmation,
                    Resources.LoadEmptyUnitTable,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) !=
                DialogResult.Yes)
            {
                return;
            }

            LoadUnitTable(new UnitTable());
        }

        /// <summary>
        /// Load flow: pick a file, parse it with LoadUnitTableFromDisk, and show an error box when
        /// that returns null. Otherwise the parsed table replaces the current one.
        /// </summary>
        private void tsbLoadUnitTable_Click(object sender, EventArgs e)
        {
            string filePath = ShowBrowseUnitTableDialog(this.tsbLoadUnitTable.ToolTipText);
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            UnitTable unitTable = LoadUnitTableFromDisk(filePath);
            if (unitTable == null)
            {
                MessageBox.Show(this, Resources.InvalidUnitTableFile,
                    this.tsbLoadUnitTable.ToolTipText,
                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                return;
            }

            LoadUnitTable(unitTable);
        }

        /// <summary>
        /// SaveUnitTable runs before the file dialog opens. Even if the user cancels, the grid rows
        /// have been copied into UnitTable and the band settings written to the registry.
        /// </summary>
        private void tsbSaveUnitTable_Click(object sender, EventArgs e)
        {
            // save name automatically
            this.SaveUnitTable();

            // let user select save location
            string filePath = ShowSaveFileDialog(this.tsbSaveUnitTable.ToolTipText);
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            SaveUnitTableToDisk(this.UnitTable, filePath);
        }

        private void tsbAddUnitSystem_Click(object sender, EventArgs e)
        {
            // Appends the new unit system band after all top-level bands. For example, with 4
            // fixed bands and 2 unit systems the index is 6.
            int index = this.gridView.Bands.Count;
            this.AddUnitSystem(index);
        }

        private void tsbDeleteUnitSystem_Click(object sender, EventArgs e)
        {
            // The true flag is passed to the selection form here, whereas export and import pass
            // false.
            using (var dialog = new UnitSystemSelectionForm(this.UnitTable.UnitSystems, true))
            {
                dialog.Text = Resources.SelectUnitSystemsToDelete;

                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                List<UnitSystem> selectedUnitSystems = dialog.GetSelectedUnitSystems();
                foreach (UnitSystem unitSystem in selectedUnitSystems)
                {
                    // A primary unit system is skipped even when selected, so deleting never
                    // removes it. The context menu likewise disables its delete item for the
                    // primary band.
                    if (unitSystem.PrimaryUnitSystem)
                    {
                        continue;
                    }

                    DeleteUnitSystem(unitSystem);
                }
            }
        }

        private void tsbImportUnitTable_Click(object sender, EventArgs e)
        {
            ImportUnitTable();
        }

        /// <summary>
        /// Commits grid edits before asking which unit systems to export. The export overload saves
        /// once more just before cloning.
        /// </summary>
        private void tsbExportUnitTable_Click(object sender, EventArgs e)
        {
            // save name automatically
            SaveUnitTable();

            ExportUnitTable();
        }

        /// <summary>
        /// Shared by the toolbar button and by the Test item in the Columns submenu. It flips the
        /// stored setting instead of reading the sender's check state. UpdateToolbar then syncs the
        /// button, and the menu item's check is set here because UpdateToolbar does not cover it.
        /// </summary>
        private void tsbShowTestColumns_Click(object sender, EventArgs e)
        {
            this.settings.ShowTestColumns = !this.settings.ShowTestColumns;
            UpdateTestBandVisibility(this.settings.ShowTestColumns);
            UpdateToolbar();

            if (sender is ToolStripMenuItem menuItem)
            {
                menuItem.Checked = this.settings.ShowTestColumns;
            }
        }

        /// <summary>
        /// Flips the grouping setting, regroups rows by Category through ApplyGrouping, and syncs
        /// the button's check state.
        /// </summary>
        private void tsbGrouping_Click(object sender, EventArgs e)
        {
            this.settings.UseGrouping = !this.settings.UseGrouping;
            ApplyGrouping();
            UpdateToolbar();
        }

        /// <summary>
        /// Re-syncs both toggle buttons with the settings. It enables delete and export only when
        /// the table has more than one unit system; a table with just the primary system disables
        /// both.
        /// </summary>
        private void UpdateToolbar()
        {
            this.tsbShowTestColumns.Checked = this.settings.ShowTestColumns;
            this.tsbGrouping.Checked = this.settings.UseGrouping;
            this.tsbDeleteUnitSystem.Enabled = this.UnitTable.UnitSystems.Count > 1;
            this.tsbExportUnitTable.Enabled = this.UnitTable.UnitSystems.Count > 1;
        }

        /// <summary>
        /// Returns null for an empty path, when LoadFromStream reports failure, or when opening or
        /// reading throws; the exception is logged first. Whether the stream is treated as
        /// compressed is decided from the file path by UnitTable.IsCompressedFile. A table is
        /// returned only after a successful, complete read.
        /// </summary>
        private static UnitTable LoadUnitTableFromDisk(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }

            var unitTable = new UnitTable();

            using (new WaitCursor())
            {
                try
                {
                    using (var fs = File.OpenRead(filePath))
                    {
                        bool success = unitTable.LoadFromStream(fs, UnitTable.IsCompressedFile(filePath));
                        if (!success)
                        {
                            return null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    garroVik.Log(Level.Exception, $"Cannot load unit table from file {filePath}: {ex}");
                    return null;
                }
            }

            return unitTable;
        }

        /// <summary>
        /// Single-file open dialog filtered to unit-table files plus all files, with "ut" as the
        /// default extension. Returns the chosen path, or null when the dialog is not confirmed.
        /// </summary>
        private string ShowBrowseUnitTableDialog(string title)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Title = title;
                dialog.DefaultExt = "ut";
                dialog.AddExtension = true;
                dialog.Filter = Resources.UnitTableFileFilter + "|" + Resources.AllFilesFilter;
                dialog.Multiselect = false;
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return null;
                }

                return dialog.FileName;
            }
        }

        /// <summary>
        /// FileMode.Create truncates any existing file, and FileShare.None blocks other access
        /// while writing. Compression again follows IsCompressedFile for the target path.
        /// Exceptions from opening or writing are not caught here and reach the caller.
        /// </summary>
        private static void SaveUnitTableToDisk(UnitTable unitTable, string filePath)
        {
            using (new WaitCursor())
            {
                using (var fs = File.Open(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    unitTable.SaveToStream(fs, UnitTable.IsCompressedFile(filePath));
                }
            }
        }

        /// <summary>
        /// Order matters. Bands are rebuilt first so ApplyBandSettings can find them by name. Test
        /// visibility, toolbar state and grouping are applied to the new bands afterwards.
        /// BeginUpdate/EndUpdate keeps the view from repainting half-built layouts.
        /// </summary>
        private void ApplySettings()
        {
            gridView.BeginUpdate();
            ResetBandsAndColumns();
            ApplyBandSettings();
            UpdateTestBandVisibility(settings.ShowTestColumns);
            UpdateToolbar();
            ApplyGrouping();
            gridView.EndUpdate();
        }

        /// <summary>
        /// Captures the current band layout from the live view, then writes all settings, including
        /// the two toggles, to the registry.
        /// </summary>
        private void SaveSettings()
        {
            SaveBandSettings();
            this.settings.SaveToRegistry(this.profiler);
        }

        /// <summary>
        /// Records one entry per top-level band: its name, its width as a fraction of the band
        /// panel and its visible index. A 150-pixel band in a 600-pixel panel stores 0.25. A hidden
        /// band's negative visible index is what ApplyBandSettings later turns back into Visible =
        /// false.
        /// </summary>
        private void SaveBandSettings()
        {
            this.settings.BandSettings.Clear();

            int viewWidth = GetViewWidth();
            foreach (var entry in this.gridView.Bands)
            {
                var band = (GridBand) entry;
                var width = (float) band.VisibleWidth / viewWidth;
                var bandSettings = new BandSetting(band.Name, width, band.VisibleIndex);
                this.settings.BandSettings.Add(bandSettings);
            }
        }

        /// <summary>
        /// Shows the localized category name in the cell instead of the enum identifier.
        /// </summary>
        private void comboBoxEditCategory_CustomDisplayText(object sender,
            DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e)
        {
            if (e.Value is UnitCategory category)
            {
                e.DisplayText = category.GetLocalizableText();
            }
        }

        /// <summary>
        /// Shows the localized category name for each dropdown item as well, so list and cell texts
        /// match.
        /// </summary>
        private void comboBoxEditCategory_CustomItemDisplayText(object sender, CustomItemDisplayTextEventArgs e)
        {
            if (e.Value is UnitCategory category)
            {
                e.DisplayText = category.GetLocalizableText();
            }
        }

        /// <summary>
        /// Column headers are hidden, so any non-right click on a band header that holds exactly
        /// one column toggles sorting of that column. Unit system parent bands hold child bands
        /// rather than columns, so their count is 0 and clicking them does nothing.
        /// </summary>
        private void gridView_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                return;
            }

            BandedGridHitInfo info = this.gridView.CalcHitInfo(e.Location);
            if (info.InBandPanel && info.Band != null && info.Band.Columns.Count == 1)
            {
                ApplySorting(info.Band.Columns[0]);
            }
        }

        /// <summary>
        /// Only the right button opens the menu, on release. The menu object is created on the
        /// first such click.
        /// </summary>
        private void gridView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (this.contextMenu == null)
                {
                    this.InitContextMenu();
                }

                this.ShowContextMenu(e.Location);
            }
        }

        /// <summary>
        /// Supplies and stores values for the unbound columns: the Test column of every unit
        /// system, plus the non-primary abbreviation, scaling factor and scaling offset columns.
        /// The unit system comes from the parent band's Tag and the value kind from the column's
        /// Tag. Columns outside a unit system band return early.
        /// </summary>
        private void gridView_CustomUnboundColumnData(object sender, CustomColumnDataEventArgs e)
        {
            UnitSystem unitSystem = GetUnitSystemOfColumn(e.Column);
            if (unitSystem == null)
            {
                return;
            }

            if (!(e.Row is UnitVM unitVM))
            {
                return;
            }

            var columnType = (ColumnType) e.Column.Tag;
            if (e.IsGetData)
            {
                e.Value = unitVM.GetValue(unitSystem, columnType);
            }
            else
            {
                unitVM.SetValue(unitSystem, columnType, e.Value);
            }
        }

        private void gridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            // The auto filter row holds filter text, not unit data, so it gets no validation icon.
            if (e.RowHandle == GridControl.AutoFilterRowHandle)
            {
                return;
            }

            // Displaying validation status image in Abbreviation column cell.
            if (e.Column.IsColumnType(ColumnType.Abbreviation))
            {
                // Only text-based cells expose a view info that can take a context image; any
                // other cell is left to default drawing.
                if (!(((GridCellInfo) e.Cell)?.ViewInfo is TextEditViewInfo cellViewInfo))
                {
                    return;
                }

                if (!(this.gridView.GetRow(e.RowHandle) is UnitVM unitVM))
                {
                    return;
                }

                if (!unitVM.Unit.Active)
                {
                    return; // no color/warning image for inactive unit
                }

                string abbreviation = e.CellValue as string;
                string unitId = GetUnitId(e.Column, unitVM.Unit);
                // Places the validation icon, or no icon when GetValidationImage returns null, at
                // the far edge of the cell. CalcViewInfo is needed so the layout accounts for the
                // image before the cell is painted.
                cellViewInfo.ContextImage = GetValidationImage(abbreviation, unitId);
                cellViewInfo.ContextImageAlignment = ContextImageAlignment.Far;
                cellViewInfo.CalcViewInfo(); // recalculate edit view info
            }
        }

        /// <summary>
        /// Only while test columns are shown, selected but unfocused rows are painted with the
        /// system highlight colors. HighPriority makes this row appearance win over column
        /// appearances such as the gray Test background. The focused row keeps the default style.
        /// </summary>
        private void gridView_RowStyle(object sender, RowStyleEventArgs e)
        {
            // Disable highlighting of rows in test columns, use normal white background
            if (!this.settings.ShowTestColumns)
            {
                return;
            }

            if (this.gridView.FocusedRowHandle == e.RowHandle)
            {
                return; // use default style
            }

            if (this.gridView.IsRowSelected(e.RowHandle))
            {
                e.Appearance.BackColor = SystemColors.Highlight;
                e.Appearance.ForeColor = SystemColors.HighlightText;
                e.HighPriority = true;
            }
        }

        /// <summary>
        /// Band headers do not show the sort glyph, so when a band's first column is sorted the
        /// default header is drawn first and a 10×10 arrow is added. For a header at x 0–200 and y
        /// 0, the arrow rectangle starts at x 175, y 4. Handled = true stops a second default draw.
        /// </summary>
        private void gridView_CustomDrawBandHeader(object sender, BandHeaderCustomDrawEventArgs e)
        {
            // sorted triangles are displayed only for column headers, not for band headers
            // DevExpress workaround as in https://supportcenter.devexpress.com/ticket/details/t609524
            if (e.Band == null)
            {
                return;
            }

            if (e.Band.Columns.Count == 0)
            {
                return;
            }

            BandedGridColumn bandedColumn = e.Band.Columns[0];
            if (bandedColumn.SortOrder == ColumnSortOrder.None)
            {
                return;
            }

            e.Painter.DrawObject(e.Info);
            var painter = new WindowsXPSortedShapeObjectPainter();
            var info = new SortedShapeObjectInfoArgs();
            info.Appearance.BackColor = Color.White;
            info.Ascending = bandedColumn.SortOrder == ColumnSortOrder.Ascending;
            info.Bounds = new Rectangle(e.Info.Bounds.Right - 25, e.Info.Bounds.Y + 4, 10, 10);
            info.Graphics = e.Cache.Graphics;
            painter.DrawObject(info);
            e.Handled = true;
        }

        /// <summary>
        /// Makes the auto filter row use the column's own editor, so filtering Category offers the
        /// category dropdown.
        /// </summary>
        private void gridView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            // Special cases for the auto filter row.
            if (e.RowHandle == GridControl.AutoFilterRowHandle)
            {
                e.RepositoryItem = e.Column.ColumnEdit;
            }
        }

        /// <summary>
        /// When a row typed into the new-item row is committed, the row is looked up by object and
        /// selected. FindRow gives a negative handle when the row is not visible, for example when
        /// it is filtered out, and then nothing is selected.
        /// </summary>
        private void gridView_RowUpdated(object sender, RowObjectEventArgs e)
        {
            if (e.RowHandle == GridControl.NewItemRowHandle)
            {
                // Get the row handle and select the added row.
                int row = this.gridView.FindRow(e.Row);
                if (row >= 0)
                {
                    this.gridView.SelectRow(row);
                }
            }
        }

        private void gridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UnitSelectionChanged?.Invoke(this, new UnitSelectionChangedEventArgs(this.gridView.SelectedRowsCount));
        }

        /// <summary>
        /// Snapshots the focused unit's IDs when an editor opens, so HiddenEditor can report what
        /// the edit changed. It also puts the current validation icon on the freshly shown editor.
        /// </summary>
        private void gridView_ShownEditor(object sender, EventArgs e)
        {
            if (!(this.gridView.GetFocusedRow() is UnitVM unitVM))
            {
                return;
            }

            BeginUpdateUnitIds(unitVM);
            UpdateEditorForValidation();
        }

        /// <summary>
        /// Compares the focused unit's IDs against the snapshot taken in ShownEditor, raises
        /// UnitIdChanged for each difference and revalidates all IDs.
        /// </summary>
        private void gridView_HiddenEditor(object sender, EventArgs e)
        {
            if (!(this.gridView.GetFocusedRow() is UnitVM unitVM))
            {
                return;
            }

            EndUpdateUnitIds(unitVM);
        }

        /// <summary>
        /// Wired to the text and check editors' EditValueChanged. Each keystroke or toggle is
        /// posted immediately, so validation and the editor icon reflect the value being typed.
        /// Category and Description cells, and auto filter row edits, skip this.
        /// </summary>
        private void gridView_EditValueChanged(object sender, EventArgs e)
        {
            if (this.gridView.FocusedColumn.IsColumnType(ColumnType.Category)
                || this.gridView.FocusedColumn.IsColumnType(ColumnType.Description)) // no special action for these columns
            {
                return;
            }

            if (this.gridView.FocusedRowHandle == GridControl.AutoFilterRowHandle)
            {
                return; // no special action when editing the auto filter row
            }

            this.gridView.PostEditor();
            ValidateUnitIds();

            UpdateEditorForValidation();
        }

        /// <summary>
        /// Keeps the in-place abbreviation editor's icon in sync with validation. The value is read
        /// back from the row, which already holds the posted edit, and inactive units get no icon.
        /// </summary>
        private void UpdateEditorForValidation()
        {
            if (!this.gridView.FocusedColumn.IsColumnType(ColumnType.Abbreviation))
            {
                return;
            }

            if (!(this.gridView.FocusedRowObject is UnitVM unitVM))
            {
                return;
            }

            if (!unitVM.Unit.Active)
            {
                return; // no color/warning image for inactive unit
            }

            // update editor with context image for validation status
            if (this.gridView.ActiveEditor is TextEdit editor)
            {
                var abbreviation =
                    this.gridView.GetFocusedRowCellValue(this.gridView.FocusedColumn) as string;
                string unitId = GetUnitId(this.gridView.FocusedColumn, unitVM.Unit);
                editor.Properties.ContextImageOptions.Image = GetValidationImage(abbreviation, unitId);
                editor.Properties.ContextImageOptions.Alignment = ContextImageAlignment.Far;
            }
        }

        /// <summary>
        /// Builds the list from the grid rows rather than UnitTable.Units, because the rows hold
        /// edits that SaveUnitTable has not yet copied. The result replaces invalidUnitIds
        /// wholesale.
        /// </summary>
        private void ValidateUnitIds()
        {
            var units = new List<Unit>();
            foreach (UnitVM unitVM in this.data)
            {
                units.Add(unitVM.Unit);
            }

            this.invalidUnitIds = UnitTable.GetInvalidUnitIds(units);
        }

        /// <summary>
        /// Returns the default error icon, or null for no icon. An empty abbreviation gives the
        /// icon even when the unit ID would be valid. A missing ID, for example a unit with no
        /// scaled unit in that system, also gives the icon, as does an ID listed in invalidUnitIds.
        /// </summary>
        internal Image GetValidationImage(string abbreviation, string unitId)
        {
            // Mind the order of priority:
            // First check for empty abbreviation and return if needed
            // Then check for the uniqueness of the unit identifiers and return if they are not unique

            if (string.IsNullOrEmpty(abbreviation))
            {
                return DXErrorProvider.GetErrorIconInternal(ErrorType.Default);
            }

            if (string.IsNullOrEmpty(unitId))
            {
                return DXErrorProvider.GetErrorIconInternal(ErrorType.Default);
            }

            if (this.invalidUnitIds.Contains(unitId))
            {
                return DXErrorProvider.GetErrorIconInternal(ErrorType.Default);
            }

            return null;
        }

        /// <summary>
        /// Builds tooltips only for abbreviation cells. That is either the cell under the mouse in
        /// the grid, or the focused abbreviation cell when the pointer is over another control such
        /// as the in-place editor. Warnings take priority: empty abbreviation first, then invalid
        /// unit ID, and otherwise the unit ID is shown.
        /// </summary>
        private void toolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            if (e.Info != null)
            {
                return; // do not override custom tooltips set directly on the button
            }

            // get column and unit by mouse position or focused cell
            BandedGridHitInfo gridHitInfo = this.gridView.CalcHitInfo(e.ControlMousePosition);
            UnitVM unitVM = null;
            GridColumn column = null;
            // int.MinValue marks "no row found"; it is only used once unitVM has been set from a
            // matching cell.
            int rowHandle = int.MinValue;
            if (gridHitInfo.InRowCell && gridHitInfo.Column.IsColumnType(ColumnType.Abbreviation))
            {
                // handle tooltips on grid rows
                unitVM = this.gridView.GetRow(gridHitInfo.RowHandle) as UnitVM;
                column = gridHitInfo.Column;
                rowHandle = gridHitInfo.RowHandle;
            }
            else if (!(e.SelectedControl is GridControl) &&
                     this.gridView.FocusedColumn.IsColumnType(ColumnType.Abbreviation))
            {
                // handle tooltips when editing in a cell
                unitVM = this.gridView.FocusedRowObject as UnitVM;
                column = this.gridView.FocusedColumn;
                rowHandle = this.gridView.FocusedRowHandle;
            }

            if (unitVM == null)
            {
                return;
            }

            // The title pairs the row handle with the column's string form.
            string tooltipTitle = rowHandle + @" - " + column;

            string abbreviation = this.gridView.GetRowCellValue(rowHandle, column) as string;
            if (string.IsNullOrEmpty(abbreviation))
            {
                var emptyAbbreviationInfo = new ToolTipControlInfo(tooltipTitle, Resources.EmptyAbbreviationWarning)
                {
                    ImageOptions =
                    {
                        Image = DXErrorProvider.GetErrorIconInternal(ErrorType.Default),
                    },
                };
                e.Info = emptyAbbreviationInfo;
                return;
            }

            string unitId = GetUnitId(column, unitVM.Unit);
            if (this.invalidUnitIds.Contains(unitId))
            {
                var duplicateUnitIdInfo = new ToolTipControlInfo(tooltipTitle, Resources.DuplicateUnitIdsWarning)
                {
                    ImageOptions =
                    {
                        Image = DXErrorProvider.GetErrorIconInternal(ErrorType.Default),
                    },
                };
                e.Info = duplicateUnitIdInfo;
                return;
            }

            if (column != null)
            {
                UnitSystem unitSystem = GetUnitSystemOfColumn(column);
                if (unitSystem == null)
                {
                    return;
                }

                // The primary system shows the unit's own ID. Other systems show the ID of the
                // unit's scaled unit for that system, and the text is null when the unit has none
                // there.
                string unitIdInfo = unitSystem.PrimaryUnitSystem
                    ? unitVM.Unit.UnitId
                    : unitVM.Unit.GetScaledUnit(unitSystem)?.UnitId;

                var unitInfo = new ToolTipControlInfo(tooltipTitle, unitIdInfo);
                e.Info = unitInfo;
            }
        }

        /// <summary>
        /// CloseEditor commits a pending cell edit so the last change is included. UnitTable.Units
        /// is then replaced in binding-list order, which is not the view's sort order. Finally the
        /// band layout and toggles are persisted.
        /// </summary>
        public void SaveUnitTable()
        {
            this.gridView.CloseEditor();

            BeforeSave?.Invoke(this, EventArgs.Empty);
            this.UnitTable.Units.Clear();
            foreach (UnitVM unitVM in this.data)
            {
                this.UnitTable.Units.Add(unitVM.Unit);
            }

            SaveSettings();
        }

        /// <summary>
        /// A null table is ignored and the current one stays. Otherwise the reference is replaced,
        /// rows are rebuilt as fresh UnitVM wrappers, and bands and columns are rebuilt inside one
        /// outer BeginUpdate so the grid repaints once. Validation runs after EndUpdate, and
        /// AfterLoad is raised last.
        /// </summary>
        public void LoadUnitTable(UnitTable newUnitTable)
        {
            if (newUnitTable == null)
            {
                return;
            }

            this.UnitTable = newUnitTable;
            gridView.BeginUpdate();
            data.Clear();
            foreach (Unit unit in this.UnitTable.Units)
            {
                data.Add(new UnitVM(unit));
            }

            ApplySettings();
            gridView.EndUpdate();

            ValidateUnitIds();

            // check if actual unit system has changed
            // may be forced after loading a new unit table
            AfterLoad?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removes every band and column, then recreates the four fixed bands before the unit
        /// system bands, so unit systems always follow the fixed ones.
        /// </summary>
        private void ResetBandsAndColumns()
        {
            this.gridView.Bands.Clear();
            this.gridView.Columns.Clear();

            this.CreateDefaultBands();
            this.CreateUnitSystemBands();
        }

        /// <summary>
        /// Creates four fixed top-level bands, each holding one column bound by FieldName to the
        /// row objects. Band and column share a name, and SaveBandSettings and ApplyBandSettings
        /// use that name as the key. The Category column sorts by display text, so rows are ordered
        /// by localized name rather than enum value.
        /// </summary>
        private void CreateDefaultBands()
        {
            string name = @"Category";
            string caption = ColumnType.Category.GetLocalizableText();
            var column = new BandedGridColumn
            {
                Name = name,
                FieldName = name, // bound to data
                Caption = caption,
                Tag = ColumnType.Category,
                ColumnEdit = this.comboBoxEditCategory,
                Visible = true,
                AppearanceCell =
                {
                    Options =
                    {
                        UseTextOptions = true,
                    },
                    TextOptions =
                    {
                        HAlignment = HorzAlignment.Near,
                    },
                },
                OptionsColumn =
                {
                    AllowSort = DefaultBoolean.True,
                },
                SortMode = ColumnSortMode.DisplayText,
            };
            // Kept so the initial sort can be applied once all four bands exist. ApplySorting
            // turns the new, unsorted column to Ascending.
            BandedGridColumn categoryColumn = column;
            this.gridView.Columns.Add(column);
            var band = new GridBand
            {
                Name = name,
                Caption = caption, // needed for restoring background color and sorting icon
                Tag = ColumnType.Category,
                Columns = {column},
            };
            this.gridView.Bands.Add(band);

            name = @"Name";
            caption = ColumnType.Name.GetLocalizableText();
            column = new BandedGridColumn
            {
                Name = name,
                FieldName = name, // bound to data
                Caption = caption,
                Tag = ColumnType.Name,
                ColumnEdit = this.textEdit,
                Visible = true,
                OptionsColumn =
                {
                    AllowSort = DefaultBoolean.True,
                },
            };
            this.gridView.Columns.Add(column);
            band = new GridBand
            {
                Name = name,
                Caption = caption, // needed for restoring background color and sorting icon
                Tag = ColumnType.Name,
                Columns = {column},
            };
            this.gridView.Bands.Add(band);

            name = @"Description";
            caption = ColumnType.Description.GetLocalizableText();
            column = new BandedGridColumn
            {
                Name = name,
                FieldName = name, // bound to data
                Caption = caption,
                Tag = ColumnType.Description,
                ColumnEdit = this.textEdit,
                Visible = true,
                OptionsColumn =
                {
                    AllowSort = DefaultBoolean.True,
                },
            };
            this.gridView.Columns.Add(column);
            band = new GridBand
            {
                Name = name,
                Caption = caption, // needed for restoring background color and sorting icon
                Tag = ColumnType.Description,
                Columns = {column},
            };
            this.gridView.Bands.Add(band);

            name = @"Active";
            caption = ColumnType.Active.GetLocalizableText();
            column = new BandedGridColumn
            {
                Name = name,
                FieldName = name, // bound to data
                Caption = caption,
                Tag = ColumnType.Active,
                ColumnEdit = this.checkEdit,
                Visible = true,
                OptionsColumn =
                {
                    AllowSort = DefaultBoolean.True,
                },
            };
            this.gridView.Columns.Add(column);
            band = new GridBand
            {
                Name = name,
                Caption = caption, // needed for restoring background color and sorting icon
                Tag = ColumnType.Active,
                Columns = {column},
            };
            this.gridView.Bands.Add(band);

            this.ApplySorting(categoryColumn);
        }

        /// <summary>
        /// Appends one band per unit system in UnitTable.UnitSystems order, starting right after
        /// the existing bands.
        /// </summary>
        private void CreateUnitSystemBands()
        {
            int index = gridView.Bands.Count;
            foreach (UnitSystem unitSystem in this.UnitTable.UnitSystems)
            {
                CreateUnitSystemBand(unitSystem, index);
                ++index;
            }
        }

        /// <summary>
        /// Builds a parent band tagged with the UnitSystem object and inserts it at index. Each
        /// child band holds one column. GetUnitSystemOfColumn depends on this two-level nesting to
        /// find a column's unit system. AllowMove = false keeps children in their created order.
        /// </summary>
        private void CreateUnitSystemBand(UnitSystem unitSystem, int index)
        {
            if (unitSystem == null)
            {
                return;
            }

            var unitSystemBand = new GridBand
            {
                Name = unitSystem.Name,
                Caption = unitSystem.Name,
                ToolTip = unitSystem.Description,
                Tag = unitSystem, // assigns the unit system to our custom grid band
            };

            this.gridView.Bands.Insert(index, unitSystemBand);

            string name;
            string caption;
            // The primary system gets only a bound Abbreviation column with no name prefix. Every
            // other system gets unbound abbreviation, scaling factor and scaling offset columns.
            if (unitSystem.PrimaryUnitSystem)
            {
                name = @"Abbreviation";
                caption = ColumnType.Abbreviation.GetLocalizableText();
                var column = new BandedGridColumn
                {
                    Name = name,
                    FieldName = name,
                    Caption = caption,
                    Tag = ColumnType.Abbreviation,
                    ColumnEdit = this.textEdit,
                    Visible = true,
                    OptionsColumn =
                    {
                        AllowSort = DefaultBoolean.True,
                    },
                };
                this.gridView.Columns.Add(column);
                var band = new GridBand
                {
                    Name = name,
                    Caption = caption, // needed for restoring background color and sorting icon
                    Tag = ColumnType.Abbreviation,
                    Columns = {column},
                    OptionsBand = {AllowMove = false},
                };
                unitSystemBand.Children.Add(band);
            }
            else
            {
                // The system-name prefix keeps field names unique across systems, for example
                // "US_Abbreviation". EditUnitSystem rewrites this prefix when a system is renamed.
                name = unitSystem.Name + "_Abbreviation";
                caption = ColumnType.Abbreviation.GetLocalizableText();
                var column = new BandedGridColumn
                {
                    Name = name,
                    FieldName = name,
                    Caption = caption,
                    Tag = ColumnType.Abbreviation,
                    ColumnEdit = this.textEdit,
                    Visible = true,
                    UnboundType = DevExpress.Data.UnboundColumnType.String,
                    OptionsColumn =
                    {
                        AllowSort = DefaultBoolean.True,
                    },
                };
                this.gridView.Columns.Add(column);
                var band = new GridBand
                {
                    Name = name,
                    Caption = caption, // needed for restoring background color and sorting icon
                    Tag = ColumnType.Abbreviation,
                    Columns = {column},
                    OptionsBand = {AllowMove = false},
                };
                unitSystemBand.Children.Add(band);

                name = unitSystem.Name + "_ScalingFactor";
                caption = ColumnType.ScalingFactor.GetLocalizableText();
                column = new BandedGridColumn
                {
                    Name = name,
                    FieldName = name,
                    Caption = caption,
                    Tag = ColumnType.ScalingFactor,
                    ColumnEdit = this.textEdit,
                    Visible = true,
                    UnboundType = DevExpress.Data.UnboundColumnType.Decimal,
                    OptionsColumn =
                    {
                        AllowSort = DefaultBoolean.True,
                    },
                };
                this.gridView.Columns.Add(column);
                band = new GridBand
                {
                    Name = name,
                    Caption = caption, // needed for restoring background color and sorting icon
                    Tag = ColumnType.ScalingFactor,
                    Columns = {column},
                    OptionsBand = {AllowMove = false},
                };
                unitSystemBand.Children.Add(band);

                name = unitSystem.Name + "_ScalingOffset";
                caption = ColumnType.ScalingOffset.GetLocalizableText();
                column = new BandedGridColumn
                {
                    Name = name,
                    FieldName = name,
                    Caption = caption,
                    Tag = ColumnType.ScalingOffset,
                    ColumnEdit = this.textEdit,
                    Visible = true,
                    UnboundType = DevExpress.Data.UnboundColumnType.Decimal,
                    OptionsColumn =
                    {
                        AllowSort = DefaultBoolean.True,
                    },
                };
                this.gridView.Columns.Add(column);
                band = new GridBand
                {
                    Name = name,
                    Caption = caption, // needed for restoring background color and sorting icon
                    Tag = ColumnType.ScalingOffset,
                    Columns = {column},
                    OptionsBand = {AllowMove = false},
                };
                unitSystemBand.Children.Add(band);
            }

            // Every system, primary included, gets an unbound Test column shaded ControlLight. Its
            // real visibility is set afterwards by UpdateTestBandVisibility.
            name = unitSystem.Name + "_Test";
            caption = ColumnType.Test.GetLocalizableText();
            var columnTest = new BandedGridColumn
            {
                Name = name,
                FieldName = name,
                Caption = caption,
                Tag = ColumnType.Test,
                ColumnEdit = this.textEdit,
                Visible = true, // will be updated in UpdateTestBandVisibility()
                UnboundType = DevExpress.Data.UnboundColumnType.Decimal,
                OptionsColumn =
                {
                    AllowSort = DefaultBoolean.True,
                },
                AppearanceCell =
                {
                    Options =
                    {
                        UseBackColor = true,
                    },
                    BackColor = SystemColors.ControlLight,
                },
            };
            this.gridView.Columns.Add(columnTest);
            var bandTest = new GridBand
            {
                Name = name,
                Caption = caption, // needed for restoring background color and sorting icon
                Tag = ColumnType.Test,
                Columns = {columnTest},
                Visible = true, // will be updated in UpdateTestBandVisibility()
                OptionsBand = {AllowMove = false},
            };
            unitSystemBand.Children.Add(bandTest);
        }

        /// <summary>
        /// Searches top-level bands only, where unit system bands carry their system's name. An
        /// empty name returns null, which EditUnitSystem treats as "new unit system".
        /// </summary>
        private GridBand GetGridBand(string unitSystemName)
        {
            if (string.IsNullOrEmpty(unitSystemName))
            {
                return null;
            }

            return this.gridView.Bands.FirstOrDefault(b => b.Name == unitSystemName);
        }

        /// <summary>
        /// Returns the first top-level band tagged with the column type; only the fixed bands sit
        /// at that level.
        /// </summary>
        private GridBand GetGridBand(ColumnType columnType)
        {
            foreach (var entry in this.gridView.Bands)
            {
                var band = (GridBand) entry;
                if (band.IsColumnType(columnType))
                {
                    return band;
                }
            }

            return null;
        }

        /// <summary>
        /// Searches all view columns and returns the first one tagged with the type; ApplyGrouping
        /// uses it to find the Category column.
        /// </summary>
        private GridColumn GetGridColumn(ColumnType columnType)
        {
            foreach (var entry in this.gridView.Columns)
            {
                var column = (GridColumn) entry;
                if (column.IsColumnType(columnType))
                {
                    return column;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects a band's own columns and then, recursively, those of its child bands. A
        /// non-primary unit system band yields 4 columns and a primary one yields 2.
        /// </summary>
        private static List<BandedGridColumn> GetGridColumns(GridBand band)
        {
            var columns = new List<BandedGridColumn>();

            foreach (var child in band.Columns)
            {
                if (child is BandedGridColumn column)
                {
                    columns.Add(column);
                }
            }

            foreach (var child in band.Children)
            {
                if (child is GridBand bandChild)
                {
                    columns.AddRange(GetGridColumns(bandChild));
                }
            }

            return columns;
        }

        /// <summary>
        /// Toggles the sort of one column. If it is not already the first sorted column, all
        /// existing sorting is cleared, so only one column is sorted at a time. Ascending becomes
        /// Descending and anything else becomes Ascending: None → Ascending → Descending →
        /// Ascending.
        /// </summary>
        private void ApplySorting(BandedGridColumn column)
        {
            if (column == null)
            {
                return;
            }

            // remove sort info from previous sorted column if needed
            if (!ReferenceEquals(this.gridView.SortedColumns.FirstOrDefault(), column))
            {
                this.gridView.SortInfo.ClearSorting();
            }

            if (column.SortOrder == ColumnSortOrder.Ascending)
            {
                column.SortOrder = ColumnSortOrder.Descending;
            }
            else
            {
                column.SortOrder = ColumnSortOrder.Ascending;
            }
        }

        /// <summary>
        /// Prefers the band panel width from the banded view info and falls back to the grid
        /// control width; used as the divisor for stored band widths.
        /// </summary>
        private int GetViewWidth()
        {
            if (this.gridView.GetViewInfo() is AdvBandedGridViewInfo viewInfo)
            {
                return viewInfo.ViewRects.BandPanelWidth;
            }
            else
            {
                return this.gridControl.Width;
            }
        }

        /// <summary>
        /// Entries are applied in ascending saved VisibleIndex, so each MoveTo lands in the stored
        /// order, for example 0, 1, 2 in sequence. A negative index hides the band. Names with no
        /// matching band, such as a deleted unit system, are skipped.
        /// </summary>
        private void ApplyBandSettings()
        {
            foreach (BandSetting bandSetting in this.settings.BandSettings.OrderBy(s => s.VisibleIndex))
            {
                GridBand band = this.gridView.Bands.FirstOrDefault(b => b.Name == bandSetting.Name);
                if (band != null)
                {
                    if (bandSetting.VisibleIndex < 0)
                    {
                        band.Visible = false;
                    }
                    else
                    {
                        this.gridView.Bands.MoveTo(bandSetting.VisibleIndex, band);
                    }
                }
            }
        }

        /// <summary>
        /// Remembers the focused row handle and restores it after regrouping. GroupIndex 0 groups
        /// by Category and -1 removes grouping. Expanding all groups afterwards keeps every row
        /// visible, and nothing happens if there is no Category column.
        /// </summary>
        private void ApplyGrouping()
        {
            int rowHandle = this.gridView.FocusedRowHandle;

            GridColumn column = GetGridColumn(ColumnType.Category);
            if (column == null)
            {
                return;
            }

            if (this.settings.UseGrouping)
            {
                column.GroupIndex = 0;
            }
            else
            {
                column.GroupIndex = -1;
            }

            this.gridView.ExpandAllGroups();
            this.gridView.FocusedRowHandle = rowHandle;
        }

        /// <summary>
        /// Only changes Test child bands under bands tagged with a UnitSystem; the fixed bands and
        /// other children are untouched.
        /// </summary>
        private void UpdateTestBandVisibility(bool visible)
        {
            IEnumerable<GridBand> unitSystemBands = this.gridView.Bands.Where(b => b.Tag is UnitSystem);
            foreach (GridBand unitSystemBand in unitSystemBands)
            {
                foreach (var child in unitSystemBand.Children)
                {
                    if (child is GridBand testBand && testBand.IsColumnType(ColumnType.Test))
                    {
                        testBand.Visible = visible;
                    }
                }
            }
        }

        /// <summary>
        /// A unit system column's owner band is its child band, whose parent carries the UnitSystem
        /// tag. Fixed-band columns have no parent band, so they return null.
        /// </summary>
        private static UnitSystem GetUnitSystemOfColumn(GridColumn column)
        {
            if (column is BandedGridColumn bandedColumn)
            {
                return bandedColumn.OwnerBand?.ParentBand?.Tag as UnitSystem;
            }

            return null;
        }

        /// <summary>
        /// Expects a column inside a unit system band; callers pass abbreviation columns. If the
        /// column's system is the unit's own, the unit's ID is returned. Otherwise the scaled
        /// unit's ID for that system is returned, or null when the unit has no scaled unit there.
        /// </summary>
        private static string GetUnitId(GridColumn column, Unit unit)
        {
            UnitSystem columnUnitSystem = GetUnitSystemOfColumn(column);
            if (columnUnitSystem.Equals(unit.UnitSystem))
            {
                return unit.UnitId;
            }

            ScaledUnit scaledUnit = unit.GetScaledUnit(columnUnitSystem);
            if (scaledUnit != null)
            {
                return scaledUnit.UnitId;
            }

            return null;
        }

        /// <summary>
        /// The unit is added to UnitTable immediately through AddUnit(null), before the row is
        /// committed. With grouping on and a group row focused, GetGroupRowValue yields that
        /// group's category and the new unit gets it. On a data row it yields no UnitCategory and
        /// nothing is assigned.
        /// </summary>
        private void DataOnAddingNew(object sender, AddingNewEventArgs e)
        {
            Unit newUnit = this.UnitTable.AddUnit(null);
            if (this.gridView.GetGroupRowValue(this.gridView.FocusedRowHandle) is UnitCategory category)
            {
                // special handling of category column: assign new unit to the selected group
                newUnit.Category = category;
            }

            e.NewObject = new UnitVM(newUnit);
        }

        /// <summary>
        /// Creates the menu and its reusable items, each wired to its handler. ShowContextMenu
        /// decides which of them appear. The Columns dropdown's Closing hook keeps it open while
        /// items are toggled.
        /// </summary>
        private void InitContextMenu()
        {
            this.contextMenu = new ContextMenuStrip();

            this.miEditUnitSystem = new ToolStripMenuItem(Resources.EditUnitSystem, Icons.Gui.All.Images.Edit(16),
                OnEditUnitSystem);
            this.miAddUnitSystem = new ToolStripMenuItem(Resources.AddUnitSystem, Icons.Gui.All.Images.FileDocumentAdd(16),
                OnAddUnitSystem);
            this.miDeleteUnitSystem = new ToolStripMenuItem(Resources.DeleteUnitSystem, Icons.Gui.All.Images.FileDocumentDelete(16),
                OnDeleteUnitSystem);
            
            this.miAddUnit = new ToolStripMenuItem(Resources.AddUnit, Icons.Gui.All.Images.PlusGreen(16), OnAddUnit);
            this.miDeleteUnits =
                new ToolStripMenuItem(Resources.DeleteUnit, Icons.Gui.All.Images.CrossRed(16), OnDeleteUnits);

            this.miColumns = new ToolStripMenuItem(Resources.Columns);
            this.miColumns.DropDown.Closing += OnColumnsMenuClosing;

            this.miExpandAll =
                new ToolStripMenuItem(Resources.treeExpandAll, Icons.Gui.All.Images.ExpandAll(16), OnExpandAllGroups);
            this.miCollapseAll = new ToolStripMenuItem(Resources.treeCollapseAll, Icons.Gui.All.Images.CollapseAll(16),
                OnCollapseAllGroups);
        }

        /// <summary>
        /// Rebuilds the item list on each opening. A unit system band offers edit, add and delete,
        /// with delete disabled for the primary system. A data row offers add and, when rows are
        /// selected, delete. A band-panel hit, which includes unit system headers, adds the Columns
        /// submenu. Grouping adds expand and collapse, after a separator if anything precedes them.
        /// </summary>
        private void ShowContextMenu(Point location)
        {
            this.contextMenu.Items.Clear();

            this.currentHitInfo = this.gridView.CalcHitInfo(location);
            if (this.currentHitInfo == null)
            {
                return;
            }

            if (currentHitInfo.Band?.Tag is UnitSystem unitSystem)
            {
                this.contextMenu.Items.Add(this.miEditUnitSystem);
                this.contextMenu.Items.Add(this.miAddUnitSystem);
                this.miDeleteUnitSystem.Enabled = !unitSystem.PrimaryUnitSystem;
                this.contextMenu.Items.Add(this.miDeleteUnitSystem);
            }
            else if (this.currentHitInfo.InDataRow)
            {
                this.contextMenu.Items.Add(this.miAddUnit);
                if (this.gridView.SelectedRowsCount > 0)
                {
                    this.contextMenu.Items.Add(this.miDeleteUnits);
                }
            }

            if (this.currentHitInfo.InBandPanel)
            {
                // Clear(true) disposes the old submenu items; AddColumnMenuItems recreates them
                // with current check states.
                this.miColumns.DropDownItems.Clear(true);
                this.AddColumnMenuItems(this.miColumns);
                this.contextMenu.Items.Add(this.miColumns);
            }

            if (this.settings.UseGrouping)
            {
                if (this.contextMenu.Items.Count > 0)
                {
                    this.contextMenu.Items.Add(new ToolStripSeparator());
                }

                this.contextMenu.Items.Add(this.miExpandAll);
                this.contextMenu.Items.Add(this.miCollapseAll);
            }

            this.contextMenu.Show(this.gridControl, location);
        }

        /// <summary>
        /// Keeps the Columns submenu open after an item click, so several bands can be toggled in
        /// one go.
        /// </summary>
        private void OnColumnsMenuClosing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // cancel the 'Automatic' hiding of the menu if the user clicked on an item
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Submenu order: the four fixed bands, a separator, one item per unit system, a separator,
        /// then the Test toggle and Reset.
        /// </summary>
        private void AddColumnMenuItems(ToolStripMenuItem menuItem)
        {
            this.AddColumnContextMenuItem(menuItem, ColumnType.Category);
            this.AddColumnContextMenuItem(menuItem, ColumnType.Name);
            this.AddColumnContextMenuItem(menuItem, ColumnType.Description);
            this.AddColumnContextMenuItem(menuItem, ColumnType.Active);
            menuItem.DropDownItems.Add(new ToolStripSeparator());
            foreach (UnitSystem unitSystem in this.UnitTable.UnitSystems)
            {
                this.AddColumnContextMenuItem(menuItem, unitSystem);
            }

            menuItem.DropDownItems.Add(new ToolStripSeparator());
            string name = ColumnType.Test.GetLocalizableText();
            var miTest = new ToolStripMenuItem(name)
            {
                Name = name,
                Checked = this.settings.ShowTestColumns,
            };
            miTest.Click += tsbShowTestColumns_Click;
            menuItem.DropDownItems.Add(miTest);

            name = Resources.Reset;
            var miReset = new ToolStripMenuItem(name)
            {
                Name = name,
            };
            miReset.Click += OnResetColumns;
            menuItem.DropDownItems.Add(miReset);
        }

        /// <summary>
        /// Maps a ColumnType to its fixed band or a UnitSystem to its band by name. Any other tag,
        /// or a band that is not found, adds no item. The band is stored in the item's Tag for
        /// ChangeColumnVisibility.
        /// </summary>
        private void AddColumnContextMenuItem(ToolStripMenuItem menuItem, object bandTag)
        {
            GridBand band = null;
            string name = string.Empty;
            if (bandTag is ColumnType ct)
            {
                // handle standard bands
                band = GetGridBand(ct);
                name = ct.GetLocalizableText();
            }
            else if (bandTag is UnitSystem unitSystem)
            {
                // handle custom bands
                band = GetGridBand(unitSystem.Name);
                name = unitSystem.Name;
            }

            if (band == null)
            {
                return;
            }

            var itemMenuItem = new ToolStripMenuItem(name)
            {
                Name = name,
                Tag = band,
                Checked = band.Visible,
            };
            itemMenuItem.Click += ChangeColumnVisibility;
            menuItem.DropDownItems.Add(itemMenuItem);
        }

        /// <summary>
        /// Toggles the band's visibility. A band that becomes visible is moved to VisibleBandCount,
        /// placing it after the other visible bands. The item's check mark then follows the band.
        /// </summary>
        private void ChangeColumnVisibility(object sender, EventArgs e)
        {
            ToolStripMenuItem itemMenuItem = sender as ToolStripMenuItem;
            if (!(itemMenuItem?.Tag is GridBand band))
            {
                return;
            }

            band.Visible = !band.Visible;
            if (band.Visible)
            {
                this.gridView.Bands.MoveTo(this.gridView.Bands.VisibleBandCount, band);
            }

            itemMenuItem.Checked = band.Visible;
        }

        /// <summary>
        /// Acts on the band captured when the menu was opened, not on the current pointer position.
        /// </summary>
        private void OnEditUnitSystem(object sender, EventArgs e)
        {
            if (currentHitInfo?.Band?.Tag is UnitSystem unitSystem)
            {
                EditUnitSystem(unitSystem);
            }
        }

        /// <summary>
        /// Inserts the new system directly after the clicked unit system band. A clicked band at
        /// visible index 5 inserts at 6.
        /// </summary>
        private void OnAddUnitSystem(object sender, EventArgs e)
        {
            if (currentHitInfo?.Band?.Tag is UnitSystem)
            {
                int index = currentHitInfo.Band.VisibleIndex + 1;
                AddUnitSystem(index);
            }
        }

        private void OnDeleteUnitSystem(object sender, EventArgs e)
        {
            if (currentHitInfo?.Band?.Tag is UnitSystem unitSystem)
            {
                DeleteUnitSystem(unitSystem);
            }
        }

        private void OnAddUnit(object sender, EventArgs e)
        {
            this.AddUnit();
        }

        private void OnExpandAllGroups(object sender, EventArgs e)
        {
            this.gridView.ExpandAllGroups();
        }

        private void OnCollapseAllGroups(object sender, EventArgs e)
        {
            this.gridView.CollapseAllGroups();
        }

        private void OnDeleteUnits(object sender, EventArgs e)
        {
            this.DeleteSelectedUnits();
        }

        /// <summary>
        /// Clears the saved layout so ApplySettings rebuilds the default band order with all bands
        /// visible. The menu is closed explicitly because OnColumnsMenuClosing cancels closes
        /// caused by item clicks.
        /// </summary>
        private void OnResetColumns(object sender, EventArgs e)
        {
            this.settings.BandSettings.Clear();
            ApplySettings();
            this.contextMenu?.Close();
        }

        /// <summary>
        /// Lets the user pick which unit systems to export; cancelling stops here, and an empty
        /// selection is ignored by the overload.
        /// </summary>
        private void ExportUnitTable()
        {
            using (var dialog = new UnitSystemSelectionForm(this.UnitTable.UnitSystems, false))
            {
                dialog.Text = Resources.SelectUnitSystemsToExport;

                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                List<UnitSystem> includedUnitSystems = dialog.GetSelectedUnitSystems();
                ExportUnitTable(includedUnitSystems);
            }
        }

        /// <summary>
        /// Exports a clone filtered to the chosen systems, so the live table keeps all of them.
        /// Grid edits are committed first so the clone holds the current rows.
        /// </summary>
        private void ExportUnitTable(List<UnitSystem> includedUnitSystems)
        {
            if (includedUnitSystems.Count == 0)
            {
                return;
            }

            string filePath = ShowSaveFileDialog(this.tsbExportUnitTable.ToolTipText, ExportSuffix);
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            using (new WaitCursor())
            {
                this.SaveUnitTable();
                UnitTable exportTable = this.UnitTable.Clone();
                exportTable.FilterUnitSystems(includedUnitSystems);
                SaveUnitTableToDisk(exportTable, filePath);
            }
        }

        /// <summary>
        /// Suggests the current table's name plus the suffix as file name and prompts before
        /// overwriting. Returns the path, or null when the dialog is not confirmed.
        /// </summary>
        private string ShowSaveFileDialog(string title, string suffix = "")
        {
            using (var dialog = new SaveFileDialog())
            {
                dialog.Title = title;
                dialog.DefaultExt = "ut";
                dialog.FileName = UnitTable.UnitTableName + suffix;
                dialog.AddExtension = true;
                dialog.Filter = Resources.UnitTableFileFilter;
                dialog.OverwritePrompt = true;
                dialog.ValidateNames = true;
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return null;
                }

                return dialog.FileName;
            }
        }

        /// <summary>
        /// Import flow: pick and parse a file, choose which of its unit systems to keep, filter the
        /// loaded table to them and merge. A parse failure shows an error; a cancel or empty
        /// selection stops silently.
        /// </summary>
        private void ImportUnitTable()
        {
            string filePath = ShowBrowseUnitTableDialog(this.tsbImportUnitTable.ToolTipText);
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            UnitTable unitTableToImport = LoadUnitTableFromDisk(filePath);
            if (unitTableToImport == null)
            {
                MessageBox.Show(this, Resources.InvalidUnitTableFile,
                    this.tsbLoadUnitTable.ToolTipText,
                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                return;
            }

            using (var dialog = new UnitSystemSelectionForm(unitTableToImport.UnitSystems, false))
            {
                dialog.Text = Resources.SelectUnitSystemsToImport;

                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                List<UnitSystem> includedUnitSystems = dialog.GetSelectedUnitSystems();
                if (includedUnitSystems.Count == 0)
                {
                    return;
                }

                unitTableToImport.FilterUnitSystems(includedUnitSystems);
                ImportUnitTable(unitTableToImport);
            }
        }

        /// <summary>
        /// Merging requires both tables to share the primary unit system name, and the user must
        /// confirm with Yes, where No is the default. Grid edits are committed first so the merge
        /// starts from the current rows. LoadUnitTable then rebuilds the grid and raises AfterLoad.
        /// </summary>
        private void ImportUnitTable(UnitTable unitTableToImport)
        {
            if (unitTableToImport == null)
            {
                return;
            }

            if (this.UnitTable.PrimaryUnitSystem.Name != unitTableToImport.PrimaryUnitSystem.Name)
            {
                // we do not support different primary unit systems
                MessageBox.Show(this, Resources.ImportErrorDifferentPrimaryUnitSystems,
                    this.tsbImportUnitTable.ToolTipText,
                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                return;
            }

            if (MessageBox.Show(this, Resources.ImportUnitTableConfirmation,
                    this.tsbImportUnitTable.ToolTipText,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) !=
                DialogResult.Yes)
            {
                return;
            }

            using (new WaitCursor())
            {
                this.SaveUnitTable();
                this.UnitTable.ImportUnitTable(unitTableToImport);
                LoadUnitTable(this.UnitTable);
            }
        }

        /// <summary>
        /// Shared by add and edit: an empty old name means a new system, as passed by
        /// AddUnitSystem. For an edit, IDs are snapshotted before the dialog. After OK,
        /// UnitTable.UpdateUnitIds recomputes them and EndUpdateUnitIds reports the changes.
        /// Returns false on cancel and true otherwise.
        /// </summary>
        private bool EditUnitSystem(UnitSystem unitSystem)
        {
            string oldName = unitSystem.Name;
            bool isEditing = !string.IsNullOrEmpty(oldName);
            if (isEditing)
            {
                this.BeginUpdateUnitIds();
            }

            using (var dialog = new EditUnitSystemForm(unitSystem, this.UnitTable.GetUnitSystemNames()))
            {
                dialog.Text = isEditing ? Resources.EditUnitSystem : Resources.AddUnitSystem;

                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return false; // user cancel
                }

                if (isEditing)
                {
                    this.UnitTable.UpdateUnitIds();
                    EndUpdateUnitIds();
                }
            }

            // A new system has no band yet, so nothing needs renaming and the caller creates the
            // band.
            GridBand unitSystemBand = GetGridBand(oldName);
            if (unitSystemBand == null)
            {
                return true; // new unit system
            }

            unitSystemBand.Name = unitSystem.Name;
            unitSystemBand.Caption = unitSystem.Name;
            unitSystemBand.ToolTip = unitSystem.Description;

            // update column names and field names of unit system column bands
            // the column band .Tag already is already up to date because it is a reference
            // so when renaming a unit system we need to update the field names of all columns in this unit system
            // check for string to avoid confusion in case the unit systems get switched around
            List<BandedGridColumn> columns = GetGridColumns(unitSystemBand);
            foreach (BandedGridColumn column in columns)
            {
                var gridColumn = column as GridColumn;
                // Renames by replacing the old system name inside each column name, for example
                // "US_Test" becomes "SI_Test" when "US" is renamed to "SI". FieldName follows too,
                // since unbound columns are addressed by it.
                string newXmlTag = gridColumn.Name.Replace(oldName, unitSystem.Name);
                gridColumn.Name = newXmlTag;
                gridColumn.FieldName = newXmlTag;
            }

            return true;
        }

        /// <summary>
        /// Nothing is changed unless the edit dialog is confirmed. Then the system is added to the
        /// table, its band is created at index, test visibility is applied to the new Test band,
        /// IDs are revalidated and the toolbar is refreshed.
        /// </summary>
        private void AddUnitSystem(int index)
        {
            var unitSystem = new UnitSystem();
            if (!EditUnitSystem(unitSystem))
            {
                return;
            }

            this.UnitTable.AddUnitSystem(unitSystem);
            CreateUnitSystemBand(unitSystem, index);
            UpdateTestBandVisibility(this.settings.ShowTestColumns);
            ValidateUnitIds();
            UpdateToolbar();
        }

        /// <summary>
        /// Snapshots all IDs first so changes caused by the deletion can be reported. The system is
        /// then removed from the table, and its band and columns from the view. Finally the toolbar
        /// is refreshed, the ID changes are raised and IDs are revalidated.
        /// </summary>
        private void DeleteUnitSystem(UnitSystem unitSystem)
        {
            this.BeginUpdateUnitIds();
            this.UnitTable.DeleteUnitSystem(unitSystem);

            GridBand unitSystemBand = GetGridBand(unitSystem.Name);
            if (unitSystemBand != null)
            {
                this.gridView.Bands.Remove(unitSystemBand);
            }

            List<BandedGridColumn> columns = GetGridColumns(unitSystemBand);
            foreach (BandedGridColumn column in columns)
            {
                this.gridView.Columns.Remove(column);
            }

            UpdateToolbar();
            EndUpdateUnitIds();
        }

        /// <summary>
        ///   Add new unit entry to the list
        /// </summary>
        public void AddUnit()
        {
            // AddNew raises AddingNew, so DataOnAddingNew creates the Unit and its wrapper.
            UnitVM unitVM = this.data.AddNew();

            // Clear the selection, so it will not move when adding a new unit.
            this.gridView.ClearSelection();

            // Get the new row handle and send focus to it, and select the row.
            int rowHandle = this.gridView.GetRowHandle(this.data.FindIndex(entry => entry.Equals(unitVM)));
            this.gridView.FocusedRowHandle = rowHandle;
            this.gridView.SelectRow(this.gridView.FocusedRowHandle);
        }

        /// <summary>
        ///   Delete selected unit entries from the list
        /// </summary>
        public void DeleteSelectedUnits()
        {
            // Rows are deleted in descending handle order so each deletion does not shift the
            // handles still waiting. Selected 2, 5 and 7 are deleted as 7, 5, 2. The selection
            // then moves to one above the lowest deleted handle, but not below 0: lowest 2 selects
            // 1, lowest 0 selects 0.
            int[] selectedRows = this.gridView.GetSelectedRows();
            if (selectedRows.Length == 0)
            {
                return;
            }

            List<int> rows = selectedRows.OrderByDescending(i => i).ToList();
            foreach (int row in rows)
            {
                this.gridView.DeleteRow(row);
            }

            int next = Math.Max(rows.Last() - 1, 0);
            this.gridView.SelectRow(next);

            ValidateUnitIds();
        }

        /// <summary>
        /// Snapshots every row's IDs; paired with EndUpdateUnitIds() around operations that can
        /// change many IDs at once.
        /// </summary>
        private void BeginUpdateUnitIds()
        {
            foreach (UnitVM unitVM in this.data)
            {
                unitVM.SaveCurrentUnitIds();
            }
        }

        /// <summary>
        /// Single-row snapshot used when a cell editor opens; a null row is ignored.
        /// </summary>
        private static void BeginUpdateUnitIds(UnitVM unitVM)
        {
            if (unitVM == null)
            {
                return;
            }

            unitVM.SaveCurrentUnitIds();
        }

        /// <summary>
        /// Collects the changed ID pairs from every row, raises UnitIdChanged for each, then
        /// revalidates.
        /// </summary>
        private void EndUpdateUnitIds()
        {
            var changedUnitIds = new List<KeyValuePair<string, string>>();
            foreach (UnitVM unitVM in this.data)
            {
                changedUnitIds.AddRange(unitVM.GetChangedUnitIds());
            }

            OnUnitIdsChanged(changedUnitIds);
            ValidateUnitIds();
        }

        /// <summary>
        /// Reports changes of one row only, after its cell editor closes, then revalidates all
        /// rows.
        /// </summary>
        private void EndUpdateUnitIds(UnitVM unitVM)
        {
            if (unitVM == null)
            {
                return;
            }

            List<KeyValuePair<string, string>> changedUnitIds = unitVM.GetChangedUnitIds();
            OnUnitIdsChanged(changedUnitIds);
            ValidateUnitIds();
        }

        /// <summary>
        /// Pairs with an empty key or value are skipped. Key and Value are passed to
        /// UnitIdChangedEventArgs in that order.
        /// </summary>
        private void OnUnitIdsChanged(List<KeyValuePair<string, string>> changedUnitIds)
        {
            if (changedUnitIds == null)
            {
                return;
            }

            foreach (var entry in changedUnitIds)
            {
                if (!string.IsNullOrEmpty(entry.Key) && !string.IsNullOrEmpty(entry.Value))
                {
                    UnitIdChanged?.Invoke(this, new UnitIdChangedEventArgs(entry.Key, entry.Value));
                }
            }
        }

        /// <summary>
        /// Builds the toolbar, grid, repository editors and tooltip controller, applies the
        /// resource strings, and wires every event handler used above. The text and check editors
        /// both route EditValueChanged to gridView_EditValueChanged. The grid is configured for
        /// multi-select, an auto filter row, a bottom new-item row and hidden column headers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(UnitTableControl));
            this.toolbar = new System.Windows.Forms.ToolStrip();
            this.tsbDefaultUnitTable = new System.Windows.Forms.ToolStripButton();
            this.tsbNewUnitTable = new System.Windows.Forms.ToolStripButton();
            this.tsbLoadUnitTable = new System.Windows.Forms.ToolStripButton();
            this.tsbSaveUnitTable = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbAddUnitSystem = new System.Windows.Forms.ToolStripButton();
            this.tsbDeleteUnitSystem = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbImportUnitTable = new System.Windows.Forms.ToolStripButton();
            this.tsbExportUnitTable = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbShowTestColumns = new System.Windows.Forms.ToolStripButton();
            this.tsbGrouping = new System.Windows.Forms.ToolStripButton();
            this.gridControl = new DevExpress.XtraGrid.GridControl();
            this.gridView = new DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView();
            this.textEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.comboBoxEditCategory = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.checkEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.toolTipController = new DevExpress.Utils.ToolTipController(this.components);
            this.toolbar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.textEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.comboBoxEditCategory)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (this.checkEdit)).BeginInit();
            this.SuspendLayout();
            //
            // toolbar
            //
            this.toolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
                this.tsbDefaultUnitTable,
                this.tsbNewUnitTable,
                this.tsbLoadUnitTable,
                this.tsbSaveUnitTable,
                this.toolStripSeparator1,
                this.tsbAddUnitSystem,
                this.tsbDeleteUnitSystem,
                this.toolStripSeparator2,
                this.tsbImportUnitTable,
                this.tsbExportUnitTable,
                this.toolStripSeparator3,
                this.tsbShowTestColumns,
                this.tsbGrouping
            });
            resources.ApplyResources(this.toolbar, "toolbar");
            this.toolbar.Name = "toolbar";
            //
            // tsbDefaultUnitTable
            //
            this.tsbDefaultUnitTable.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbDefaultUnitTable, "tsbDefaultUnitTable");
            this.tsbDefaultUnitTable.Name = "tsbDefaultUnitTable";
            this.tsbDefaultUnitTable.Click += new System.EventHandler(this.tsbDefaultUnitTable_Click);
            //
            // tsbNewUnitTable
            //
            this.tsbNewUnitTable.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbNewUnitTable, "tsbNewUnitTable");
            this.tsbNewUnitTable.Name = "tsbNewUnitTable";
            this.tsbNewUnitTable.Click += new System.EventHandler(this.tsbNewUnitTable_Click);
            //
            // tsbLoadUnitTable
            //
            this.tsbLoadUnitTable.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbLoadUnitTable, "tsbLoadUnitTable");
            this.tsbLoadUnitTable.Name = "tsbLoadUnitTable";
            this.tsbLoadUnitTable.Click += new System.EventHandler(this.tsbLoadUnitTable_Click);
            //
            // tsbSaveUnitTable
            //
            this.tsbSaveUnitTable.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbSaveUnitTable, "tsbSaveUnitTable");
            this.tsbSaveUnitTable.Name = "tsbSaveUnitTable";
            this.tsbSaveUnitTable.Click += new System.EventHandler(this.tsbSaveUnitTable_Click);
            //
            // toolStripSeparator1
            //
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            //
            // tsbAddUnitSystem
            //
            this.tsbAddUnitSystem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbAddUnitSystem, "tsbAddUnitSystem");
            this.tsbAddUnitSystem.Name = "tsbAddUnitSystem";
            this.tsbAddUnitSystem.Click += new System.EventHandler(this.tsbAddUnitSystem_Click);
            //
            // tsbDeleteUnitSystem
            //
            this.tsbDeleteUnitSystem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbDeleteUnitSystem, "tsbDeleteUnitSystem");
            this.tsbDeleteUnitSystem.Name = "tsbDeleteUnitSystem";
            this.tsbDeleteUnitSystem.Click += new System.EventHandler(this.tsbDeleteUnitSystem_Click);
            //
            // toolStripSeparator2
            //
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            //
            // tsbImportUnitTable
            //
            this.tsbImportUnitTable.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbImportUnitTable, "tsbImportUnitTable");
            this.tsbImportUnitTable.Name = "tsbImportUnitTable";
            this.tsbImportUnitTable.Click += new System.EventHandler(this.tsbImportUnitTable_Click);
            //
            // tsbExportUnitTable
            //
            this.tsbExportUnitTable.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbExportUnitTable, "tsbExportUnitTable");
            this.tsbExportUnitTable.Name = "tsbExportUnitTable";
            this.tsbExportUnitTable.Click += new System.EventHandler(this.tsbExportUnitTable_Click);
            //
            // toolStripSeparator3
            //
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            //
            // tsbShowTestColumns
            //
            this.tsbShowTestColumns.CheckOnClick = true;
            this.tsbShowTestColumns.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbShowTestColumns, "tsbShowTestColumns");
            this.tsbShowTestColumns.Name = "tsbShowTestColumns";
            this.tsbShowTestColumns.Click += new System.EventHandler(this.tsbShowTestColumns_Click);
            //
            // tsbGrouping
            //
            this.tsbGrouping.CheckOnClick = true;
            this.tsbGrouping.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.tsbGrouping, "tsbGrouping");
            this.tsbGrouping.Name = "tsbGrouping";
            this.tsbGrouping.Click += new System.EventHandler(this.tsbGrouping_Click);
            //
            // gridControl
            //
            resources.ApplyResources(this.gridControl, "gridControl");
            this.gridControl.MainView = this.gridView;
            this.gridControl.Name = "gridControl";
            this.gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[]
            {
                this.textEdit,
                this.comboBoxEditCategory,
                this.checkEdit
            });
            this.gridControl.ShowOnlyPredefinedDetails = true;
            this.gridControl.ToolTipController = this.toolTipController;
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[]
            {
                this.gridView
            });
            //
            // gridView
            //
            this.gridView.GridControl = this.gridControl;
            resources.ApplyResources(this.gridView, "gridView");
            this.gridView.Name = "gridView";
            this.gridView.OptionsBehavior.AllowGroupExpandAnimation = DefaultBoolean.False;
            this.gridView.OptionsBehavior.AutoPopulateColumns = false;
            this.gridView.OptionsClipboard.ClipboardMode = DevExpress.Export.ClipboardMode.PlainText;
            this.gridView.OptionsCustomization.AllowGroup = false;
            this.gridView.OptionsDetail.AllowZoomDetail = false;
            this.gridView.OptionsDetail.EnableMasterViewMode = false;
            this.gridView.OptionsDetail.ShowDetailTabs = false;
            this.gridView.OptionsDetail.SmartDetailExpand = false;
            this.gridView.OptionsFilter.AllowFilterEditor = false;
            this.gridView.OptionsFilter.AllowMRUFilterList = false;
            this.gridView.OptionsMenu.EnableColumnMenu = false;
            this.gridView.OptionsMenu.EnableFooterMenu = false;
            this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView.OptionsSelection.MultiSelect = true;
            this.gridView.OptionsView.ColumnAutoWidth = true;
            this.gridView.OptionsView.ColumnHeaderAutoHeight = DefaultBoolean.True;
            this.gridView.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
            this.gridView.OptionsView.ShowAutoFilterRow = true;
            this.gridView.OptionsView.ShowColumnHeaders = false;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.CustomDrawBandHeader += (this.gridView_CustomDrawBandHeader);
            this.gridView.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.gridView_CustomDrawCell);
            this.gridView.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.gridView_RowStyle);
            this.gridView.CustomRowCellEdit +=
                new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.gridView_CustomRowCellEdit);
            this.gridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.gridView_SelectionChanged);
            this.gridView.HiddenEditor += new System.EventHandler(this.gridView_HiddenEditor);
            this.gridView.ShownEditor += new System.EventHandler(this.gridView_ShownEditor);
            this.gridView.RowUpdated += new DevExpress.XtraGrid.Views.Base.RowObjectEventHandler(this.gridView_RowUpdated);
            this.gridView.CustomUnboundColumnData +=
                new DevExpress.XtraGrid.Views.Base.CustomColumnDataEventHandler(this.gridView_CustomUnboundColumnData);
            this.gridView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridView_MouseDown);
            this.gridView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gridView_MouseUp);
            //
            // textEdit
            //
            resources.ApplyResources(this.textEdit, "textEdit");
            this.textEdit.Name = "textEdit";
            this.textEdit.EditValueChanged += new System.EventHandler(this.gridView_EditValueChanged);
            //
            // comboBoxEditCategory
            //
            resources.ApplyResources(this.comboBoxEditCategory, "comboBoxEditCategory");
            this.comboBoxEditCategory.Name = "comboBoxEditCategory";
            this.comboBoxEditCategory.PopupSizeable = true;
            this.comboBoxEditCategory.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.comboBoxEditCategory.CustomItemDisplayText +=
                new DevExpress.XtraEditors.CustomItemDisplayTextEventHandler(this.comboBoxEditCategory_CustomItemDisplayText);
            this.comboBoxEditCategory.CustomDisplayText +=
                new DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler(this.comboBoxEditCategory_CustomDisplayText);
            //
            // checkEdit
            //
            resources.ApplyResources(this.checkEdit, "checkEdit");
            this.checkEdit.Name = "checkEdit";
            this.checkEdit.NullStyle = DevExpress.XtraEditors.Controls.StyleIndeterminate.Inactive;
            this.checkEdit.EditValueChanged += new System.EventHandler(this.gridView_EditValueChanged);
            //
            // toolTipController
            //
            this.toolTipController.GetActiveObjectInfo +=
                new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.toolTipController_GetActiveObjectInfo);
            //
            // UnitTableControl
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gridControl);
            this.Controls.Add(this.toolbar);
            this.Name = "UnitTableControl";
            this.toolbar.ResumeLayout(false);
            this.toolbar.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.textEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.comboBoxEditCategory)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (this.checkEdit)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
