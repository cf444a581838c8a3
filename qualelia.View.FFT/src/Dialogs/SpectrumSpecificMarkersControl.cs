/*
 * Shows one curve's markers in two grids on tabs, one for non-linked markers and one for linked
 * ones. The rows come from markerSettings.StaticMarkerDefinitions, filtered by the curve's Guid.
 * Selected loads them, and UnSelected writes the grid lists back by replacing that curve's linked
 * and non-linked markers. Load and save both do nothing unless the selected flag is set, so the
 * host must call Selected before any load or save takes effect. Users can only edit the color,
 * enabled and collapsed cells. A left click on one of those column headers copies the focused
 * row's value to the rows after it.
 */
using System;
using qualelia.Client.View;
using qualelia.Client.Data;
using qualelia.View.FFT.Properties;
using qualelia.View.Utility;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Crownwood.DotNetMagic.Controls;

namespace qualelia.View.FFT.Dialogs
{
    [ToolboxItem(false)]
    // ReSharper disable once InconsistentNaming
    internal partial class SpectrumSpecificMarkersControl : UserControl, IViewPropertyControl2
    {
        #region Fields

        /// <summary>
        /// The dialog context; its Host supplies the IChannelIdParser service and the channel tree.
        /// </summary>
        private readonly ControlDialogInfo info;
        private readonly ManagerSettings managerSettings;
        private readonly MarkerSettings markerSettings;
        /// <summary>
        /// Index into acSettings.curveSettingsList; the curve's CurveId and InspectraId are read at
        /// this index.
        /// </summary>
        private readonly int curveIndex;
        private readonly FFTView view;

        private readonly RepositoryItemDynValueEdit dynValueEdit;
        /// <summary>
        /// One color picker per grid; the constructor assigns them to the two color columns.
        /// </summary>
        private readonly RepositoryItemButtonColorPickEdit repositoryItemButtonColorPickEditLinked;
        private readonly RepositoryItemButtonColorPickEdit repositoryItemButtonColorPickEditNonLinked;

        /// <summary>
        /// Gate for LoadProperties and SaveProperties; only Selected sets it, and UnSelected clears
        /// it after saving.
        /// </summary>
        private bool selected;

        /// <summary>
        /// Becomes true after the first full load, so the server sync in OnBeforeLoadingProperties
        /// runs only from the second load on.
        /// </summary>
        private bool loadedAlready;

        #endregion Fields

        #region Constructors
        public SpectrumSpecificMarkersControl(ControlDialogInfo info, ManagerSettings settings, int curveIndex, FFTView view, bool selectInspectraTab)
        {
            // Must run first, because the grids, columns and tab controls used below are created
            // here.
            InitializeComponent();

            this.view = view;
            this.info = info;
            managerSettings = settings;
            markerSettings = settings.markerSettings;
            this.curveIndex = curveIndex;

            dynValueEdit = new RepositoryItemDynValueEdit();
            dynValueEdit.DefaultValue = 0d;
            // The direct cast throws InvalidCastException if the host does not implement
            // IViewHost2.
            dynValueEdit.ChannelTree = ((IViewHost2)info.Host).CreateChannelTree();
            dynValueEdit.IdParser = (IChannelIdParser)info.Host.GetService(typeof(IChannelIdParser));

            repositoryItemButtonColorPickEditLinked = new RepositoryItemButtonColorPickEdit();
            repositoryItemButtonColorPickEditNonLinked = new RepositoryItemButtonColorPickEdit();

            colColorNonLinked.ColumnEdit = repositoryItemButtonColorPickEditNonLinked;
            colColorLinked.ColumnEdit = repositoryItemButtonColorPickEditLinked;

            // The linked grid is grouped by its sorted InspectraModuleId column, and this handler
            // sets the text of each group row.
            gridViewLinked.CustomDrawGroupRow += gridViewLinked_CustomDrawGroupRow;

            // prevent editing
            gridViewLinked.ShowingEditor += gridViewLinked_ShowingEditor;
            gridViewNonLinked.ShowingEditor += gridViewNonLinked_ShowingEditor;

            // handle headers
            gridViewLinked.MouseUp += View_MouseUp;
            gridViewNonLinked.MouseUp += View_MouseUp;

            // Groups are expanded again on every visibility change, so the grouped rows are not
            // collapsed when the tab is shown.
            gridControlLinked.VisibleChanged += gridControlLinked_VisibleChanged;
            AutoSelectionHelper.Register(this.Controls);
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Selection of this control in main dialog
        /// </summary>
        public void Selected()
        {
            // The flag is set before loading, because LoadProperties returns at once while it is
            // false.
            selected = true;
            LoadProperties();
        }
        /// <summary>
        /// Deselection of this control in main dialog
        /// </summary>
        public void UnSelected()
        {
            // Saves before the flag is cleared, because SaveProperties returns at once when it is
            // false.
            SaveProperties();
            selected = false;
        }

        private void OnBeforeLoadingProperties()
        {
            if (!loadedAlready) //loadproperties is called every time the control is selected, independently of whether the properties were already saved or not.
                return;

            // The sync only runs for a curve whose InspectraId is non-empty.
            if (!string.IsNullOrEmpty(managerSettings.acSettings.curveSettingsList[curveIndex].InspectraId))
            {
                //Sync markers with latest info on the server
                MarkerManager.SyncMarkersWithServer(markerSettings, view, info.Host, managerSettings.acSettings.curveSettingsList, managerSettings.resourceSettings);
            }
        }

        public void LoadProperties()
        {
            if (!selected)
                return;

            OnBeforeLoadingProperties();

            // With no InspectraId the tabs are hidden and the label is shown, but the grids below
            // are still filled.
            var inspectra = !string.IsNullOrEmpty(managerSettings.acSettings.curveSettingsList[curveIndex].InspectraId);

            Guid curveGuid = GetCurveIndexCurveGuid();

            lbNoInspectra.Visible = !inspectra;
            tabcontrol.Visible = inspectra;

            // The collapsed columns in both grids follow EnableCollapsedMarkers.
            var isVisible = managerSettings.markerSettings.EnableCollapsedMarkers;
            colCollapsedLinked.Visible = isVisible;
            colCollapsedNonLinked.Visible = isVisible;

            IChannelIdParser idParser = (IChannelIdParser)info.Host.GetService(typeof(IChannelIdParser));
            // Without a parser service the grids keep their previous DataSource; on a first load
            // that is none, so a later save leaves the stored markers unchanged.
            if (idParser == null)
                return;

            var nonLinkedMarkers = new BindingList<MarkerDefinition>();

            // FindAll returns a new list, so Sort reorders only this copy by MarkerDefinition's
            // default ordering, not StaticMarkerDefinitions.
            var markersNonLinked = markerSettings.StaticMarkerDefinitions.FindAll(x => x.IsNonLinkedInspectraMarker() && x.CurveGuid == curveGuid);
            markersNonLinked.Sort();

            foreach (MarkerDefinition marker in markersNonLinked)
            {
                nonLinkedMarkers.Add(marker);
            }

            var linkedMarkers = new BindingList<MarkerDefinition>();

            var markersLinked = markerSettings.StaticMarkerDefinitions.FindAll(x => x.IsLinkedInspectraMarker() && x.CurveGuid == curveGuid);
            markersLinked.Sort();

            foreach (MarkerDefinition marker in markersLinked)
            {
                linkedMarkers.Add(marker);
            }

            // New BindingLists are bound on every load, replacing any unsaved grid contents.
            gridControlNonLinked.DataSource = nonLinkedMarkers;
            gridControlLinked.DataSource = linkedMarkers;

            loadedAlready = true;
        }

        public void SaveProperties()
        {
            if (!selected)
                return;

            // Markers belong to this curve when their CurveGuid equals the CurveId at curveIndex.
            var currentCurveGuid = GetCurveIndexCurveGuid();

            // Nothing was loaded into the grids, so the stored markers stay as they are.
            if (!(gridControlNonLinked.DataSource is BindingList<MarkerDefinition>) || !(gridControlLinked.DataSource is BindingList<MarkerDefinition>))
                return;

            //Remove all linkedMarkers of this curve index from managerSettings
            for (int i = markerSettings.StaticMarkerDefinitions.Count - 1; i >= 0; i--)
            {
                // The loop runs backwards so RemoveAt does not shift entries not yet visited; with
                // matches at indexes 1 and 2, removing 2 and then 1 leaves both removed, while a
                // forward loop would skip one.
                MarkerDefinition currMarker = markerSettings.StaticMarkerDefinitions[i];
                if (currMarker.CurveGuid == currentCurveGuid)
                {
                    // This curve's markers of any other kind, and all other curves' markers, stay
                    // where they are.
                    if (currMarker.IsLinkedInspectraMarker() || currMarker.IsNonLinkedInspectraMarker())
                    {
                        markerSettings.StaticMarkerDefinitions.RemoveAt(i);
                    }
                }
            }

            var nonLinkedMarkers = gridControlNonLinked.DataSource as BindingList<MarkerDefinition>;
            var linkedMarkers = gridControlLinked.DataSource as BindingList<MarkerDefinition>;

            //Add everything to managerSettings
            markerSettings.StaticMarkerDefinitions.AddRange(nonLinkedMarkers);
            // The curve's markers are appended at the end of the list, non-linked first, then
            // linked, each in grid order.
            markerSettings.StaticMarkerDefinitions.AddRange(linkedMarkers);
        }

        public void CancelProperties()
        {
            // noting to do
        }

        public void CloseProperties()
        {
            // nothing to do
        }

        private Guid GetCurveIndexCurveGuid()
        {
            // An out-of-range curveIndex throws here, and so does any load or save that calls
            // this.
            return managerSettings.acSettings.curveSettingsList[curveIndex].CurveId;
        }

        private void gridViewLinked_CustomDrawGroupRow(object sender, RowObjectCustomDrawEventArgs e)
        {
            // Only group rows are handled; data rows keep their default drawing.
            if (!(e.Info is GridGroupRowInfo info))
                return;

            // The group value is the row's InspectraModuleId: null keeps the default text, an
            // empty string shows the local-markers label, and any other value shows the parser's
            // display name.
            var channelId = info.EditValue as string;

            if (channelId == null)
                return;

            if (string.IsNullOrEmpty(channelId))
            {
                info.GroupText = Resources.LocalMarkers;
                return;
            }

            if (this.info.Host.GetService(typeof(IChannelIdParser)) is IChannelIdParser parser)
            {
                string name = parser.GetDisplayName(channelId);
                info.GroupText = name;
            }
        }

        /// <summary>
        /// Mouse up on header -> all values equal to current value
        /// </summary>
        protected void View_MouseUp(object sender, MouseEventArgs e)
        {
            if (!(sender is GridView view))
                return;
            // A cursor other than the default (for example while resizing a column) means the
            // click was not a plain header click.
            if (e.Button != MouseButtons.Left || Cursor.Current != Cursors.Default)
                return;
            // Get the view at the current mouse position.
            GridHitInfo hitInfo = view.CalcHitInfo(new System.Drawing.Point(e.X, e.Y));

            // InColumn is true for clicks on a column header, not on cells.
            if (hitInfo.InColumn)
            {
                GridColumn column = hitInfo.Column;
                int refRow = view.FocusedRowHandle;
                // A real data row must be focused, because its values are the ones copied.
                if (refRow == GridControl.InvalidRowHandle || view.IsNewItemRow(refRow) || view.IsGroupRow(refRow)) return;
                HandleHeaderClicking(view, column, refRow);
            }
        }

        protected void HandleHeaderClicking(GridView view, GridColumn column, int refRow)
        {
            // Only the enabled, collapsed and color columns are copied; a click on the number,
            // name, frequency or comparison header does nothing.
            if (!(view.GetRow(refRow) is MarkerDefinition refMarker))
                return;

            object value;
            // unchanged properties
            if ((column == colEnabledLinked) || (column == colEnabledNonLinked))
            {
                value = refMarker.Active;
            }
            else if ((column == colCollapsedLinked) || (column == colCollapsedNonLinked))
            {
                value = refMarker.Collapsed;
            }
            else if ((column == colColorLinked) || (column == colColorNonLinked))
            {
                value = refMarker.Color;
            }
            else
            {
                return;
            }

            // If one row fails, the exception is swallowed and the rows already set keep their new
            // value.
            try
            {
                // change each item one by one
                for (int i = refRow + 1; i < view.DataRowCount; ++i)
                {
                    // Only rows after the focused one change: with five data rows and row 2
                    // focused, rows 3 and 4 get the value, and rows 0 and 1 keep theirs.
                    view.SetRowCellValue(i, column, value);
                }
            }

            catch (Exception)
            {
                // some hex convert stuff -> normal exception is handled in the autovalidation
            }
        }

        private void gridViewNonLinked_ShowingEditor(object sender, CancelEventArgs e)
        {
            var itemSource = gridViewNonLinked.DataSource as BindingList<MarkerDefinition>;
            // ReSharper disable once PossibleNullReferenceException
            int row = gridViewNonLinked.GetDataSourceRowIndex(gridViewNonLinked.FocusedRowHandle);
            // Inside the data range, editors open only for the color, enabled and collapsed cells;
            // every other cell is read-only.
            if ((row >= 0) && (row < itemSource.Count))
            {
                if ((gridViewNonLinked.FocusedColumn != colColorNonLinked) &&
                    (gridViewNonLinked.FocusedColumn != colEnabledNonLinked) &&
                    (gridViewNonLinked.FocusedColumn != colCollapsedNonLinked))
                {
                    e.Cancel = true;
                }
            }
        }

        private void gridViewLinked_ShowingEditor(object sender, CancelEventArgs e)
        {
            var itemSource = gridViewLinked.DataSource as BindingList<MarkerDefinition>;
            // ReSharper disable once PossibleNullReferenceException
            int row = gridViewLinked.GetDataSourceRowIndex(gridViewLinked.FocusedRowHandle);
            // The same rule as for the non-linked grid, applied to the linked grid's columns.
            if ((row >= 0) && (row < itemSource.Count))
            {
                if ((gridViewLinked.FocusedColumn != colColorLinked) &&
                    (gridViewLinked.FocusedColumn != colEnabledLinked) &&
                    (gridViewLinked.FocusedColumn != colCollapsedLinked))
                {
                    e.Cancel = true;
                }
            }
        }

        private void gridControlLinked_VisibleChanged(object sender, EventArgs e)
        {
            gridViewLinked.ExpandAllGroups();
        }

        
        #endregion Methods
    }
}
