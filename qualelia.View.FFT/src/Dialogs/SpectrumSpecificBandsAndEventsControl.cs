/*
 * Edits how bands, peak features, alerts and alarms are drawn in an FFT view, and edits three
 * kinds of zones. These are server bands per curve (BandNumber 0 or more), custom frequency bands
 * (negative BandNumber) and value bands (ySettings). Selected sets the selected flag and calls
 * LoadProperties. That call merges server band metadata into
 * managerSettings.zoneSettings.xSettings, shows or hides the tab pages, copies the settings into
 * the controls and fills the grids. UnSelected and SaveProperties both go through
 * SavePropertiesInternal, which writes the controls back and rebuilds xSettings from the two grid
 * lists. ApplyToPreferences instead writes into fresh settings objects and saves them to the
 * registry. In preference mode the tab control is hidden, and only the bands and events group
 * boxes are moved onto the control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

using cytaRio.Shared.Inspectra;

using qualelia.Client.View;
using qualelia.View.Utility;
using qualelia.View.FFT.Properties;

namespace qualelia.View.FFT.Dialogs
{
	[ToolboxItem(false)]
	internal class SpectrumSpecificBandsAndEventsControl : System.Windows.Forms.UserControl, IViewPropertyControl2, IApplyToPreferencesControl
	{
		/// <summary>
		/// Dialog context. Preferences switches to preference mode, ViewMode picks the Spectrum or
		/// Cycle texts, and Host supplies the channel tree and id parser.
		/// </summary>
		private readonly ControlDialogInfo info;
		/// <summary>
		/// Edited in place. zoneSettings.xSettings holds the frequency zones of both kinds and
		/// zoneSettings.ySettings the value zones.
		/// </summary>
		private ManagerSettings managerSettings;
		/// <summary>
		/// Alias of managerSettings.acSettings.bandsAndEventsSettings, set by InitSettings.
		/// LoadProperties reads this field, while UnSelected passes the managerSettings path
		/// directly.
		/// </summary>
		private BandsAndEventsSettings bandsAndEventsSettings;
		/// <summary>
		/// Alias of the curve list. Entries may be null, and every loop over it checks for that.
		/// </summary>
		private List<CurveSettings> curveSettingsList;
		/// <summary>
		/// May be null. Server band syncing in OnBeforeLoadingProperties and
		/// UpdateInspectraDeltaZones is then skipped.
		/// </summary>
		private readonly FFTView view;
		/// <summary>
		/// Rows of the editable custom band grid. It is not readonly because SortDeltaCenter
		/// replaces it. SavePropertiesInternal reads this field, not the grid's DataSource.
		/// </summary>
		private BindingList<DeltaZoneSettingsForGridView> xNonInspectraDataSource;
		/// <summary>
		/// Rows of the server band grid. The same instance stays bound and is cleared and refilled
		/// by UpdateGrids.
		/// </summary>
		private readonly List<DeltaZoneSettingsForGridView> xInspectraDataSource;
		/// <summary>
		/// Set only by OnBeforeLoadingProperties. It is true when any curve has an InspectraId.
		/// </summary>
		private bool bInSpectraPresent;
		/// <summary>
		/// Shared editor for the custom center column and for the value column, which gets it
		/// through gridViewValue_CustomRowCellEdit.
		/// </summary>
		private readonly RepositoryItemDynValueEdit dynValueEdit;
		private readonly RepositoryItemButtonColorPickEdit repositoryItemButtonColorPickEditInspectra;
		private readonly RepositoryItemButtonColorPickEdit repositoryItemButtonColorPickEditNonInspectra;
		/// <summary>
		/// Built once and reused. The popup handler decides which items are visible and stores the
		/// row handle or column in the item's Tag for the click handler.
		/// </summary>
		private readonly GridViewMenu menuNonInspectra;
		private readonly DevExpress.Utils.Menu.DXMenuItem itemRemoveNonInspectra;
		private readonly DevExpress.Utils.Menu.DXMenuItem itemSortNonInspectra;
		private readonly GridViewMenu menuValue;
		private readonly DevExpress.Utils.Menu.DXMenuItem itemRemoveValue;
		private readonly DevExpress.Utils.Menu.DXMenuItem itemSortValue;
		private readonly RepositoryItemButtonColorPickEdit repositoryItemButtonColorPickEditValueBands;
		/// <summary>
		/// One ControlCurveBands per non-null curve, built by InitTabControl. Selected, UnSelected,
		/// LoadProperties and SavePropertiesInternal forward to each of them.
		/// </summary>
		private readonly List<UserControl> controlCurves;
		/// <summary>
		/// True between Selected and UnSelected. Outside preference mode, loading and saving do
		/// nothing while it is false.
		/// </summary>
		private bool selected;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox gbZoneInspectraBands;
		private DevExpress.XtraGrid.GridControl gridControlInspectra;
		private DevExpress.XtraGrid.Views.Grid.GridView gridViewInspectra;
		private DevExpress.XtraGrid.Columns.GridColumn colCenterInspectra;
		private DevExpress.XtraGrid.Columns.GridColumn colDeltaInspectra;
		private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit spinEditBase;
		private DevExpress.XtraGrid.Columns.GridColumn colColorInspectra;
		private DevExpress.XtraGrid.Columns.GridColumn colComparisonInspectra;
		private DevExpress.XtraGrid.Columns.GridColumn colEnabledInspectra;
		private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit textEdit;
		private DevExpress.XtraEditors.Repository.RepositoryItemComboBox comboBoxEdit;
		private DevExpress.XtraGrid.GridControl gridControlNonInspectra;
		private DevExpress.XtraGrid.Views.Grid.GridView gridViewNonInspectra;
		private DevExpress.XtraGrid.Columns.GridColumn colCenterNonInspectra;
		private DevExpress.XtraGrid.Columns.GridColumn colDeltaNonInspectra;
		private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit1;
		private DevExpress.XtraGrid.Columns.GridColumn colColorNonInspectra;
		private DevExpress.XtraGrid.Columns.GridColumn colEnabledNonInspectra;
		private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
		private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
		private System.Windows.Forms.GroupBox gbEvents;
		private System.Windows.Forms.CheckBox cbHighlightEventsOnHover;
		private System.Windows.Forms.TextBox tbEventLabel;
		private System.Windows.Forms.CheckBox showAlarms;
		private System.Windows.Forms.CheckBox showAlarmColorZones;
		private System.Windows.Forms.CheckBox showAlertColorZones;
		private System.Windows.Forms.CheckBox showAlerts;
		private System.Windows.Forms.GroupBox gbBands;
		private System.Windows.Forms.Label lbBandType;
		private System.Windows.Forms.Label lbBandLabelSetting;
		private System.Windows.Forms.TextBox tbBandLabel;
		private System.Windows.Forms.CheckBox showRMS;
		private System.Windows.Forms.CheckBox showPeakFreqs;
		private System.Windows.Forms.CheckBox cbHighlightBandOnHover;
		private System.Windows.Forms.CheckBox cbEnableCollapseBands;
		private System.Windows.Forms.CheckBox showBands;
		private DevExpress.XtraGrid.Columns.GridColumn colBandNumberInspectra;
		private DevExpress.XtraGrid.Columns.GridColumn colBandNameInspectra;
		private DevExpress.XtraGrid.Columns.GridColumn colCollapsedInspectra;
		private System.Windows.Forms.ToolTip ttFormatHelp;
		private System.Windows.Forms.CheckBox cbApplyBandColorToSpectrumSlave;
		private System.Windows.Forms.Label lbBandsNotVisualized;
		private System.Windows.Forms.ComboBox cbAlarmLabels;
		private System.Windows.Forms.ComboBox cbAlertLabels;
		private System.Windows.Forms.Label lbAlarmLabels;
		private System.Windows.Forms.Label lbAlertLabels;
		private System.Windows.Forms.ComboBox cbBandLabels;
		private System.Windows.Forms.ComboBox comboLabelOnFeatureHover;
		private System.Windows.Forms.Label lbBandLabel;
		private System.Windows.Forms.CheckBox cbHighlightFeatures;
		private Crownwood.DotNetMagic.Controls.TabControl tabcontrol;
		private Crownwood.DotNetMagic.Controls.TabPage tabpageCustomBands;
		private Crownwood.DotNetMagic.Controls.TabPage tabpageInspectra;
		private System.Windows.Forms.CheckBox cbShowPeak;
		private System.Windows.Forms.CheckBox cbBandStartsAtBottom;
		private System.Windows.Forms.CheckBox cbApplyBandColorToMainWindow;
		private System.Windows.Forms.Panel panelWideBands;
		private System.Windows.Forms.Label lbFeatures;
		private System.Windows.Forms.ComboBox comboBandType;
		private System.Windows.Forms.CheckBox cbLabelsOnFeatureHover;
		private System.Windows.Forms.ComboBox comboBandsEndAt;
		private System.Windows.Forms.Label lbBandsEndAt;
		private DevExpress.XtraGrid.Columns.GridColumn colGrouping;
		private DevExpress.XtraGrid.Columns.GridColumn colCurve;
		private System.Windows.Forms.GroupBox gbCustomFreqBands;
		private System.Windows.Forms.GroupBox gbValueBands;
		private DevExpress.XtraGrid.GridControl gridControlValue;
		private DevExpress.XtraGrid.Views.Grid.GridView gridViewValue;
		private DevExpress.XtraGrid.Columns.GridColumn colValue;
		private DevExpress.XtraGrid.Columns.GridColumn colColorValue;
		private Crownwood.DotNetMagic.Controls.TabPage tabPageBandCurve;
		private System.Windows.Forms.GroupBox gbCurves;
		private Crownwood.DotNetMagic.Controls.TabControl tabControl1;
		private System.Windows.Forms.CheckBox cbDisplayLimitCurves;
		private System.Windows.Forms.GroupBox gbDisplayLimitCurves;

		/// <summary>
		/// The order matters. The designer controls must exist before any field setup,
		/// managerSettings must be cached before the curve tabs are built, and the dropdowns must
		/// be filled before LoadProperties selects items in them.
		/// </summary>
		public SpectrumSpecificBandsAndEventsControl(ControlDialogInfo info, ManagerSettings managerSettings, FFTView view)
		{
			InitializeComponent();

			this.view = view;
			this.info = info;

			// Must run before InitTabControl, which reads
			// managerSettings.acSettings.curveSettingsList.
			InitSettings(managerSettings);

			dynValueEdit = new RepositoryItemDynValueEdit();
			dynValueEdit.DefaultValue = 0d;		// Default value for both grids is Delta Default Value
			// The host must implement IViewHost2, because the explicit cast throws otherwise.
			dynValueEdit.ChannelTree = ((IViewHost2)info.Host).CreateChannelTree();
			dynValueEdit.MultiSource = true;
			dynValueEdit.IdParser = (qualelia.Client.Data.IChannelIdParser)info.Host.GetService(typeof(qualelia.Client.Data.IChannelIdParser));

			// The menu wraps the custom band grid. Remove deletes the row stored in its Tag, and
			// Sort reorders by center value.
			menuNonInspectra = new GridViewMenu(gridViewNonInspectra);
			itemRemoveNonInspectra = new DevExpress.Utils.Menu.DXMenuItem(Resources.RemoveBand, OnRemoveClickNonInspectra, Icons.Gui.Standard.Images.Delete(16));
			itemSortNonInspectra = new DevExpress.Utils.Menu.DXMenuItem(Resources.Sort, OnSortClickNonInspectra, qualelia.View.Utility.Properties.Resources.sort_16);
			menuNonInspectra.Items.Add(itemRemoveNonInspectra);
			menuNonInspectra.Items.Add(itemSortNonInspectra);

			// Each grid gets its own colour picker item, registered in that grid's RepositoryItems
			// so that the grid can use it as a column editor.
			repositoryItemButtonColorPickEditInspectra = new RepositoryItemButtonColorPickEdit();
			gridControlInspectra.RepositoryItems.Add(repositoryItemButtonColorPickEditInspectra);

			repositoryItemButtonColorPickEditNonInspectra = new RepositoryItemButtonColorPickEdit();
			gridControlNonInspectra.RepositoryItems.Add(repositoryItemButtonColorPickEditNonInspectra);

			// A BindingList lets the grid's new-item row and DeleteRow change this list directly.
			xNonInspectraDataSource = new BindingList<DeltaZoneSettingsForGridView>();

			colColorNonInspectra.ColumnEdit = repositoryItemButtonColorPickEditNonInspectra;
			// Replaces repositoryItemSpinEdit1, which the designer assigned to this column.
			colDeltaNonInspectra.ColumnEdit = spinEditBase;
			colCenterNonInspectra.ColumnEdit = dynValueEdit;

			// MouseDown commits an open editor on a click below the rows, InitNewRow fills in
			// defaults, MouseUp handles header clicks, and ValidatingEditor rejects negative fixed
			// centers.
			gridViewNonInspectra.MouseDown += gridViewNonInspectra_MouseDown;
			gridViewNonInspectra.InitNewRow += gridViewNonInspectra_InitNewRow;
			gridViewNonInspectra.MouseUp += View_MouseUp;
			gridViewNonInspectra.ValidatingEditor += gridViewNonInspectra_ValidatingEditor;

			gridViewNonInspectra.PopupMenuShowing += gridViewNonInspectra_ShowGridMenu;


			// A plain List, because the server grid has no new-item row. Its rows come only from
			// UpdateGrids.
			xInspectraDataSource = new List<DeltaZoneSettingsForGridView>();

			colColorInspectra.ColumnEdit = repositoryItemButtonColorPickEditInspectra;
			// Server center and delta are shown as text. gridViewInspectra_ShowingEditor cancels
			// editing of these columns anyway.
			colCenterInspectra.ColumnEdit = textEdit;
			colDeltaInspectra.ColumnEdit = textEdit;

			gridViewInspectra.ShowingEditor += gridViewInspectra_ShowingEditor;
			gridViewInspectra.MouseUp += View_MouseUp;

			// The location is in the coordinates of gbZoneInspectraBands, the label's parent.
			// OnBeforeLoadingProperties shows the label when a curve has no server metadata.
			lbBandsNotVisualized.Visible = false;
			lbBandsNotVisualized.Location = new Point(20, 20);

			// Same Remove and Sort pattern as the custom band grid, with
			// gridViewValue_ShowGridMenu filling the Tags.
			menuValue = new GridViewMenu(gridViewValue);
			itemRemoveValue = new DevExpress.Utils.Menu.DXMenuItem(Resources.RemoveZone, OnRemoveClickValue, Icons.Gui.Standard.Images.Delete(16));
			itemSortValue = new DevExpress.Utils.Menu.DXMenuItem(Resources.Sort, OnSortClickValue, qualelia.View.Utility.Properties.Resources.sort_16);
			menuValue.Items.Add(itemRemoveValue);
			menuValue.Items.Add(itemSortValue);

			repositoryItemButtonColorPickEditValueBands = new RepositoryItemButtonColorPickEdit();
			colColorValue.ColumnEdit = repositoryItemButtonColorPickEditValueBands;
			gridControlValue.RepositoryItems.Add(repositoryItemButtonColorPickEditValueBands);

			// The value grid's PopupMenuShowing, InitNewRow and MouseDown handlers are wired in
			// InitializeComponent. Here only the editor and the header click handler are added.
			gridViewValue.CustomRowCellEdit += gridViewValue_CustomRowCellEdit;
			gridViewValue.MouseUp += View_MouseUp;

			// Must exist before InitTabControl adds the curve controls to it.
			controlCurves = new List<UserControl>();

			// Index 0 selects the first curve tab, if any tab was created.
			InitTabControl(0);

			InitDropDowns();

			if (info.Preferences)
			{
				// Hiding the tab control hides the server grid, the custom and value grids and the
				// curve tabs. Only gbBands and gbEvents remain visible.
				tabcontrol.Visible = false;

				// The position of the bands box is captured before reparenting, so that it keeps
				// the same location in its new parent.
				Point gbBandsLocation = gbBands.Location;
				// In preference mode the two group boxes move onto this control. Events is aligned
				// with the left of the limit curves box, at its own height.
				Point gbEventsLocation = new Point(gbDisplayLimitCurves.Location.X, gbEvents.Location.Y);

				tabpageInspectra.Controls.Remove(gbBands);
				tabpageInspectra.Controls.Remove(gbEvents);

				Controls.Add(gbBands);
				gbBands.Location = gbBandsLocation;
				Controls.Add(gbEvents);
				gbEvents.Location = gbEventsLocation;
				gbEvents.Width = gbBands.Width;

				// The minimum size is enough for the bands box above the events box, plus their
				// margins.
				int minWidth = gbBands.Width - gbBands.Margin.Right - gbBands.Margin.Left - gbBands.Padding.Right - gbBands.Padding.Left;
				int minHeight = gbBands.Height + gbEvents.Height + gbEvents.Margin.Bottom + gbBands.Margin.Bottom + gbEvents.Margin.Top + gbBands.Margin.Bottom;
				MinimumSize = new Size(minWidth, minHeight);
			}

			// Registered after the preference-mode moves, so in that mode Controls already holds
			// gbBands and gbEvents directly.
			AutoSelectionHelper.Register(Controls);
		}

		/// <summary>
		/// Called from Dispose. The GridViewMenu objects are created in the constructor and not in
		/// the designer container, so they are disposed here.
		/// </summary>
		private void CustomDispose()
		{
			menuValue.Dispose();
			menuNonInspectra.Dispose();

			// The tab pages are detached first and then each page is disposed if it is not
			// already. This covers pages that OnBeforeLoadingProperties removed, which the normal
			// control tree would not dispose.
			tabcontrol.TabPages.Clear();

			if (!tabpageInspectra.IsDisposed)
			{
				tabpageInspectra.Dispose();
			}
			if (!tabpageCustomBands.IsDisposed)
			{
				tabpageCustomBands.Dispose();
			}
			if (!tabPageBandCurve.IsDisposed)
			{
				tabPageBandCurve.Dispose();
			}
		}

		/// <summary>
		/// Called from the constructor with 0. Each curve control gets the curve's index in
		/// curveSettingsList, not its tab index.
		/// </summary>
		private void InitTabControl(int curveIndexToSelect)
		{
			controlCurves.Clear();
			// In Cycle mode the tabs are titled with the data cycle text instead of the spectrum
			// text.
			var text = info.ViewMode == FFTView.ViewMode.Spectrum ? Resources.Spectrum : Resources.DataCycle;
			// Null curve entries get no tab, so tab indexes can differ from curve indexes.
			for (int i = 0; i < managerSettings.acSettings.curveSettingsList.Count; i++)
			{
				if (managerSettings.acSettings.curveSettingsList[i] != null)
				{
					var tabpage = new Crownwood.DotNetMagic.Controls.TabPage();
					// Titles count curve indexes from 1. With a null entry at index 1, the tabs
					// read 1 and 3.
					tabpage.Title = text + " " + (i + 1);
					var control = new ControlCurveBands(info, managerSettings, i);
					control.Dock = System.Windows.Forms.DockStyle.Fill;
					controlCurves.Add(control);
					tabpage.Controls.Add(control);
					tabControl1.TabPages.Add(tabpage);
				}
			}

			// An index outside the created tabs leaves the default selection.
			if (curveIndexToSelect >= 0 && curveIndexToSelect < tabControl1.TabPages.Count)
			{
				tabControl1.SelectedIndex = curveIndexToSelect;
			}
		}

		/// <summary>
		/// Both items are reset first, so a Tag from an earlier popup cannot reach a click handler.
		/// </summary>
		private void gridViewNonInspectra_ShowGridMenu(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
		{
			itemRemoveNonInspectra.Tag = null;
			itemRemoveNonInspectra.Visible = false;
			itemSortNonInspectra.Tag = null;
			itemSortNonInspectra.Visible = false;
			// Sort is offered only on a center header clicked with the default cursor. Remove is
			// offered only on a data row.
			if (e.HitInfo.InColumn && Cursor.Current == Cursors.Default)
			{
				if (e.HitInfo.Column == colCenterNonInspectra)
				{
					itemSortNonInspectra.Tag = e.HitInfo.Column;
					itemSortNonInspectra.Visible = true;
				}
			}
			else if (e.HitInfo.InRow && gridViewNonInspectra.GetRow(e.HitInfo.RowHandle) != null)
			{
				itemRemoveNonInspectra.Tag = e.HitInfo.RowHandle;
				itemRemoveNonInspectra.Visible = true;
			}
			if (itemRemoveNonInspectra.Visible || itemSortNonInspectra.Visible)
			{
				// When no item applies, e.Menu is left unchanged.
				e.Menu = menuNonInspectra;
			}
		}

		/// <summary>
		/// The two cached fields are references into managerSettings. If acSettings later got a new
		/// bandsAndEventsSettings object, these fields would still point at the old one.
		/// </summary>
		private void InitSettings(ManagerSettings managerSettings)
		{
			this.managerSettings = managerSettings;
			bandsAndEventsSettings = managerSettings.acSettings.bandsAndEventsSettings;
			curveSettingsList = managerSettings.acSettings.curveSettingsList;
		}

		/// <summary>
		/// Linear search that skips null entries and returns the first curve with a matching
		/// CurveId, or null. UpdateGrids uses the null result to leave out zones of missing curves.
		/// </summary>
		public CurveSettings GetCurveSettings(Guid curveId)
		{
			for (int i = 0; i < managerSettings.acSettings.curveSettingsList.Count; i++)
			{
				if (managerSettings.acSettings.curveSettingsList[i] != null && managerSettings.acSettings.curveSettingsList[i].CurveId == curveId)
				{
					return managerSettings.acSettings.curveSettingsList[i];
				}
			}
			return null;
		}

		/// <summary>
		/// The items must be present before LoadProperties sets SelectedItem. DropDownList allows
		/// only list items, and each Format event turns the boxed enum into its resource text.
		/// </summary>
		private void InitDropDowns()
		{
			FillLabelDropDown(cbAlarmLabels);
			FillLabelDropDown(cbAlertLabels);
			FillLabelDropDown(cbBandLabels);
			FillFeatureLabelDropDown(comboLabelOnFeatureHover);

			FillBandTypes(comboBandType);
			FillBandsEndAt(comboBandsEndAt);

			cbAlarmLabels.DropDownStyle = ComboBoxStyle.DropDownList;
			cbAlertLabels.DropDownStyle = ComboBoxStyle.DropDownList;
			cbBandLabels.DropDownStyle = ComboBoxStyle.DropDownList;
			comboLabelOnFeatureHover.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBandType.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBandsEndAt.DropDownStyle = ComboBoxStyle.DropDownList;

			cbAlarmLabels.FormattingEnabled = true;
			cbAlertLabels.FormattingEnabled = true;
			cbBandLabels.FormattingEnabled = true;
			comboLabelOnFeatureHover.FormattingEnabled = true;
			comboBandsEndAt.FormattingEnabled = true;

			cbAlarmLabels.Format += cb_Format;
			cbAlertLabels.Format += cb_Format;
			cbBandLabels.Format += cb_Format;
			comboLabelOnFeatureHover.Format += cb_Format;
			comboBandType.Format += cb_Format;
			comboBandsEndAt.Format += cb_Format;
		}

		/// <summary>
		/// Shared Format handler for all six combos. Each list item is a boxed enum value.
		/// </summary>
		void cb_Format(object sender, ListControlConvertEventArgs e)
		{
			// The type is compared exactly, so each enum is matched to its own resource strings.
			if (e.ListItem.GetType() == typeof(LabelSetting))
			{
				// Enum.CompareTo throws for an argument of another enum type. Each comparison
				// therefore runs only after the exact-type check above it.
				if (LabelSetting.Always.CompareTo(e.ListItem) == 0)
				{
					e.Value = Resources.ShowAlways;
				}
				else if (LabelSetting.OnHover.CompareTo(e.ListItem) == 0)
				{
					e.Value = Resources.ShowOnHover;
				}
				if (LabelSetting.Never.CompareTo(e.ListItem) == 0)
				{
					e.Value = Resources.ShowNever;
				}
			}
			else if (e.ListItem.GetType() == typeof(FeatureLabelSetting))
			{
				if (FeatureLabelSetting.BandLabel.CompareTo(e.ListItem) == 0)
				{
					e.Value = Resources.ShowBandLabel;
				}
				else if (FeatureLabelSetting.FeatureLabel.CompareTo(e.ListItem) == 0)
				{
					e.Value = Resources.ShowFeatureLabel;
				}
			}
			else if (e.ListItem.GetType() == typeof(BandTypeSetting))
			{
				if (BandTypeSetting.WideBandsWithShading.CompareTo(e.ListItem) == 0)
				{
					e.Value = Resources.WideBandsWithShading;
				}
				else if (BandTypeSetting.WideBandsWithoutShading.CompareTo(e.ListItem) == 0)
				{
					e.Value = Resources.WideBandsWithoutShading;
				}
				else if (BandTypeSetting.LineBands.CompareTo(e.ListItem) == 0)
				{
					e.Value = Resources.LineBands;
				}
				else if (BandTypeSetting.WideBandsHidden.CompareTo(e.ListItem) == 0)
				{
					e.Value = Resources.InvisibleBand;
				}
			}
			else if (e.ListItem.GetType() == typeof(BandEndsAt))
			{
				if (BandEndsAt.TopOfGraph.CompareTo(e.ListItem) == 0)
				{
					e.Value = Resources.EndOfGraph;
				}
				else if (BandEndsAt.Peak.CompareTo(e.ListItem) == 0)
				{
					e.Value = Resources.Peak;
				}
				else if (BandEndsAt.RMS.CompareTo(e.ListItem) == 0)
				{
					e.Value = Resources.RMS;
				}
			}
			else
			{
				// Any other item type is shown as empty text.
				e.Value = string.Empty;
			}
		}

		/// <summary>
		/// The order added here is the order shown in the dropdown: Always, Never, OnHover.
		/// </summary>
		private static void FillLabelDropDown(ComboBox cb)
		{
			cb.Items.Add(LabelSetting.Always);
			cb.Items.Add(LabelSetting.Never);
			cb.Items.Add(LabelSetting.OnHover);
		}

		private static void FillFeatureLabelDropDown(ComboBox cb)
		{
			cb.Items.Add(FeatureLabelSetting.FeatureLabel);
			cb.Items.Add(FeatureLabelSetting.BandLabel);
		}

		private static void FillBandTypes(ComboBox cb)
		{
			cb.Items.Add(BandTypeSetting.WideBandsWithShading);
			cb.Items.Add(BandTypeSetting.WideBandsWithoutShading);
			cb.Items.Add(BandTypeSetting.WideBandsHidden);
			cb.Items.Add(BandTypeSetting.LineBands);
		}

		private static void FillBandsEndAt(ComboBox cb)
		{
			cb.Items.Add(BandEndsAt.TopOfGraph);
			cb.Items.Add(BandEndsAt.Peak);
			cb.Items.Add(BandEndsAt.RMS);
		}

		/// <summary>
		/// The curve controls are told first. LoadProperties then loads this page and finally calls
		/// each curve control's LoadProperties.
		/// </summary>
		public void Selected()
		{
			selected = true;
			foreach (var c in controlCurves)
			{
				((IViewPropertyControl2)c).Selected();
			}
			LoadProperties();
		}

		/// <summary>
		/// Saves while selected is still true. SavePropertiesInternal returns at once outside
		/// preference mode when the flag is false.
		/// </summary>
		public void UnSelected()
		{
			foreach (var c in controlCurves)
			{
				((IViewPropertyControl2)c).UnSelected();
			}
			// Passes false, so the view's zone lists are rebuilt and nothing goes to the registry.
			SavePropertiesInternal(managerSettings.zoneSettings, managerSettings.acSettings.bandsAndEventsSettings, false);
			selected = false;
		}

		/// <summary>
		/// Removes only this curve's server bands from xSettings. Custom bands and other curves'
		/// bands stay.
		/// </summary>
		private void ClearInspectraDeltaZones(Guid curveId)
		{
			// The loop runs backwards so that RemoveAt does not shift the indices that are still
			// to be visited.
			for (int i = managerSettings.zoneSettings.xSettings.Count - 1; i >= 0; i--)
			{
				var zs = managerSettings.zoneSettings.xSettings[i];
				// A BandNumber of 0 or more marks a band that comes from Inspectra. Negative band
				// numbers are custom bands and are left alone.
				if ((zs.BandNumber >= 0) && (zs.CurveChannelId == curveId))
				{
					managerSettings.zoneSettings.xSettings.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Merges the server band list of one curve into xSettings. For example, existing bands 1,
		/// 2 and 3 with server bands 2, 3 and 4 give this result: 2 and 3 reuse their entries and
		/// keep their colour, 4 is created with a colour from its band number, and 1 is dropped.
		/// </summary>
		private void UpdateInspectraDeltaZones(CurveSettings cs, IBandMetadata calcInfo)
		{
			// Without metadata there is nothing to merge, and the curve's existing zones stay.
			if (calcInfo == null) return;

			string inspectraId = cs.InspectraId;
			// A curve without an InspectraId loses all its server bands.
			if (string.IsNullOrEmpty(inspectraId))
			{
				ClearInspectraDeltaZones(cs.CurveId);
				return;
			}

			if (view == null) return;

			// Captures the existing Inspectra bands of this curve before ClearInspectraDeltaZones
			// removes them. A band that still exists on the server therefore keeps its colour and
			// its user settings, such as Enabled and Collapsed.
			List<DeltaZoneSettings> found = managerSettings.zoneSettings.xSettings.FindAll(x => x.CurveChannelId.Equals(cs.CurveId) && (x.BandNumber >= 0));
			List<DeltaZoneSettings> created = new List<DeltaZoneSettings>();
			Color[] colors = managerSettings.resourceSettings.colorPoolBands;

			// Every Inspectra entry for this curve is removed here. The matched entries are added
			// back, sorted, at the end of the method, so xSettings never holds two entries for the
			// same band.
			ClearInspectraDeltaZones(cs.CurveId);

			for (int i = 0; i < calcInfo.BandMetadata.Count; i++)
			{
				cytaRio.Shared.Inspectra.BandMetadata metaData = calcInfo.BandMetadata[i];

				// is already there?
				DeltaZoneSettings dzs = found.Find(x => x.BandNumber == metaData.BandNumber);
				if (dzs == null)
				{
					dzs = new DeltaZoneSettings();
					// Only bands that are new to this curve get a colour derived from their band
					// number. Bands that already exist keep the colour they had.
					dzs.Color = ZoneManager.GetColorOfNewBand(metaData.BandNumber, colors);
					found.Add(dzs);
				}

				// Reused entries are refreshed here too. Band number, curve, descriptions and both
				// dynamic settings always come from the server data.
				dzs.BandNumber = metaData.BandNumber;
				dzs.CurveChannelId = cs.CurveId;
				dzs.CenterDescription = metaData.Center;
				dzs.DeltaDescription = metaData.Delta;
				// Center and delta each get their own dynamic setting. The two differ only in
				// Feature and point at the same band number and channel id.
				InspectraDynValueSettings idvsCenter = new InspectraDynValueSettings();
				idvsCenter.BandNumber = metaData.BandNumber;
				idvsCenter.Feature = InspectraDynValueFeature.Center;
				idvsCenter.ChannelId = inspectraId;
				dzs.DynSettings = idvsCenter;
				InspectraDynValueSettings idvsDelta = new InspectraDynValueSettings();
				idvsDelta.BandNumber = metaData.BandNumber;
				idvsDelta.Feature = InspectraDynValueFeature.Delta;
				idvsDelta.ChannelId = inspectraId;
				dzs.DynSettingsDelta = idvsDelta;

				created.Add(dzs);
			}

			// remove unused ones
			for (int i = found.Count - 1; i >= 0; i--)
			{
				// An entry in found that is not in created is a captured band the server no longer
				// lists. It has already been cleared from xSettings, so removing it here drops it
				// for good.
				if (!created.Contains(found[i]))
				{
					found.RemoveAt(i);
				}
			}

			// OnBeforeLoadingProperties sets both visibilities again after its loop, so there the
			// final state follows its outDated flag.
			gridControlInspectra.Visible = true;
			lbBandsNotVisualized.Visible = false;

			// The list is re-sorted after the append, because the appended bands would otherwise
			// sit after all other zones.
			managerSettings.zoneSettings.xSettings.AddRange(found);
			managerSettings.zoneSettings.xSettings.Sort();
		}

		/// <summary>
		/// Runs at the start of each LoadProperties. It syncs server bands for every curve, then
		/// adds or removes tab pages to suit the mode.
		/// </summary>
		private void OnBeforeLoadingProperties()
		{
			if (info.Preferences) return;

			if (view == null)
			{
				return;
			}

			// The flag is recomputed on every load. CanApplyToPreferences reads it, so a view with
			// no Inspectra curve cannot push its settings to the preferences.
			bInSpectraPresent = false;
			bool outDated = false;
			for (int i = 0; i < curveSettingsList.Count; i++)
			{
				CurveSettings cs = curveSettingsList[i];
				// Null curve entries give a null id and are skipped.
				string id = cs?.InspectraId;
				if (!string.IsNullOrEmpty(id))
				{
					bInSpectraPresent = true;

					// When the server has no metadata for a curve, that curve's bands are kept as
					// they are. Instead, the grid is hidden and the "not visualized" label is
					// shown.
					IBandMetadata calcInfo = view.GetCalculationInformation(id) as IBandMetadata;
					if (calcInfo != null)
					{
						UpdateInspectraDeltaZones(cs, calcInfo);
						// Runs after the merge, so the zoneSettings whose GetColorOfBand is passed
						// already holds this curve's updated bands.
						CurveSettings.SyncBandsWithServer(cs, new GetColorOfBand(managerSettings.zoneSettings.GetColorOfBand), calcInfo);
					}
					else
					{
						// A single curve without metadata is enough to hide the whole server grid,
						// including the rows of curves that did have metadata.
						outDated = true;
					}
				}
			}

			// The Inspectra tab is shown only if at least one curve has an InspectraId and the
			// view is not in band-spectrum mode. Band-spectrum mode shows the per-curve band tab
			// instead.
			if (!bInSpectraPresent || managerSettings.generalSettings.bandSpectrum)
			{
				if (tabcontrol.TabPages.Contains(tabpageInspectra))
				{
					tabcontrol.TabPages.Remove(tabpageInspectra);
				}
			}
			else if (!tabcontrol.TabPages.Contains(tabpageInspectra))
			{
				// A tab that is added back goes to the front and is selected, so the page that
				// applies is the one visible.
				tabcontrol.TabPages.Insert(0, tabpageInspectra);
				tabcontrol.SelectedIndex = 0;
			}

			// Both branches cannot insert at index 0 on the same call, because band-spectrum mode
			// removes tabpageInspectra above.
			if (!managerSettings.generalSettings.bandSpectrum)
			{
				if (tabcontrol.TabPages.Contains(tabPageBandCurve))
				{
					tabcontrol.TabPages.Remove(tabPageBandCurve);
				}
			}
			else if (!tabcontrol.TabPages.Contains(tabPageBandCurve))
			{
				tabcontrol.TabPages.Insert(0, tabPageBandCurve);
				tabcontrol.SelectedIndex = 0;
			}

			// Visibility follows the outDated flag set in the loop above.
			gridControlInspectra.Visible = !outDated;
			lbBandsNotVisualized.Visible = outDated;

			// Only Cycle mode changes these texts. Spectrum mode keeps the designer texts.
			if (info.ViewMode == FFTView.ViewMode.Cycle)
			{
				gbCustomFreqBands.Text = Resources.Bands;
				showPeakFreqs.Text = Resources.DrawPeakPositionLine;
				colCurve.Caption = Resources.Curve;
			}

			if (tabcontrol.TabPages.Contains(tabpageInspectra))
			{
				tabpageInspectra.Title = info.ViewMode == FFTView.ViewMode.Spectrum ? Resources.InspectraBands : Resources.IncycleBands;
			}
			if (tabcontrol.TabPages.Contains(tabPageBandCurve))
			{
				tabPageBandCurve.Title = info.ViewMode == FFTView.ViewMode.Spectrum ? Resources.BandSpectrum : Resources.BandCurve;
			}
		}

		/// <summary>
		/// Always takes precedence. For example, showLabel true with showLabelOnHover true selects
		/// Always, and both false selects Never.
		/// </summary>
		private static void SetLabelComboBox(ComboBox cb, bool showLabel, bool showLabelOnHover)
		{
			if (showLabel)
			{
				cb.SelectedItem = LabelSetting.Always;
			}
			else if (showLabelOnHover)
			{
				cb.SelectedItem = LabelSetting.OnHover;
			}
			else // show label never
			{
				cb.SelectedItem = LabelSetting.Never;
			}
		}

		/// <summary>
		/// Only featureLabelIsBandLabel decides the selection. The show flag is applied to the
		/// checkbox by SetFeatureLabelCheckBox.
		/// </summary>
		private static void SetFeatureLabelComboBox(ComboBox cb, bool showLabel, bool featureLabelIsBandLabel)
		{
			if (featureLabelIsBandLabel)
			{
				cb.SelectedItem = FeatureLabelSetting.BandLabel;
			}
			else if (!featureLabelIsBandLabel)
			{
				cb.SelectedItem = FeatureLabelSetting.FeatureLabel;
			}
		}

		private static void SetFeatureLabelCheckBox(CheckBox cbLabelsOnFeatureHover, bool showFeatureLabels)
		{
			cbLabelsOnFeatureHover.Checked = showFeatureLabels;
		}

		/// <summary>
		/// The order is: sync server bands and tabs, copy settings into the controls, recompute
		/// enabled states, fill the grids, then load the curve controls.
		/// </summary>
		public void LoadProperties()
		{
			// Loading does nothing until the page has been selected. Selected() sets the flag and
			// then calls this method.
			if (!selected) return;

			OnBeforeLoadingProperties();

			// The check order sets a precedence. HideBands beats LineBandMode, which beats
			// ShowBandShading, so HideBands and LineBandMode both true shows WideBandsHidden.
			if (bandsAndEventsSettings.HideBands)
			{
				comboBandType.SelectedItem = BandTypeSetting.WideBandsHidden;
			}
			else if (bandsAndEventsSettings.LineBandMode)
			{
				comboBandType.SelectedItem = BandTypeSetting.LineBands;
			}
			else if (bandsAndEventsSettings.ShowBandShading)
			{
				comboBandType.SelectedItem = BandTypeSetting.WideBandsWithShading;
			}
			else
			{
				comboBandType.SelectedItem = BandTypeSetting.WideBandsWithoutShading;
			}

			showBands.Checked = bandsAndEventsSettings.ShowBands;
			// The boxed value matches one of the items added by FillBandsEndAt.
			comboBandsEndAt.SelectedItem = bandsAndEventsSettings.BandEndsAt;
			cbBandStartsAtBottom.Checked = bandsAndEventsSettings.BandStartsAtBottom;

			cbShowPeak.Checked = bandsAndEventsSettings.ShowPeak;
			showPeakFreqs.Checked = bandsAndEventsSettings.ShowPeakFreq;
			showRMS.Checked = bandsAndEventsSettings.ShowRMS;

			SetLabelComboBox(cbBandLabels, bandsAndEventsSettings.ShowBandLabels, bandsAndEventsSettings.ShowBandLabelsOnHover);

			showAlerts.Checked = bandsAndEventsSettings.ShowAlertsOrLower;
			SetLabelComboBox(cbAlertLabels, bandsAndEventsSettings.ShowAlertsOrLowerLabels, bandsAndEventsSettings.ShowAlertsOrLowerOnHover);

			showAlarms.Checked = bandsAndEventsSettings.ShowAlarmsOrUpper;
			SetLabelComboBox(cbAlarmLabels, bandsAndEventsSettings.ShowAlarmsOrUpperLabels, bandsAndEventsSettings.ShowAlarmsOrUpperOnHover);

			// When alert or alarm labels are shown only on hover, event highlighting is tied to
			// hover, so the checkbox is locked.
			if (((LabelSetting.OnHover.CompareTo(cbAlertLabels.SelectedItem) == 0) || (LabelSetting.OnHover.CompareTo(cbAlarmLabels.SelectedItem) == 0)))
			{
				// UpdateEnabled below sets this Enabled state again, unless it returns early.
				cbHighlightEventsOnHover.Enabled = false;
			}

			// Setting Checked can raise generic_CheckedChanged, which runs UpdateEnabled on partly
			// loaded values. The final UpdateEnabled call settles the states.
			showAlarmColorZones.Checked = bandsAndEventsSettings.ShowAdditionalPeakAlarmZones;
			showAlertColorZones.Checked = bandsAndEventsSettings.ShowAdditionalPeakAlertZones;

			tbEventLabel.Text = bandsAndEventsSettings.EventLabel;
			tbBandLabel.Text = bandsAndEventsSettings.BandLabel;

			cbEnableCollapseBands.Checked = bandsAndEventsSettings.EnableCollapsedBands;
			cbHighlightFeatures.Checked = bandsAndEventsSettings.HighlightFeatureOnHover;
			cbHighlightBandOnHover.Checked = bandsAndEventsSettings.HighlightBandOnHover;
			cbHighlightEventsOnHover.Checked = bandsAndEventsSettings.HighlightEventOnHover;

			SetFeatureLabelComboBox(comboLabelOnFeatureHover, bandsAndEventsSettings.ShowFeatureLabels, bandsAndEventsSettings.FeatureLabelIsBandLabel);
			// Checking this box runs cbLabelsOnFeatureHover_CheckedChanged, which also checks
			// cbHighlightFeatures. So ShowFeatureLabels true loads with highlighting checked,
			// whatever HighlightFeatureOnHover held.
			SetFeatureLabelCheckBox(cbLabelsOnFeatureHover, bandsAndEventsSettings.ShowFeatureLabels);

			cbApplyBandColorToSpectrumSlave.Checked = bandsAndEventsSettings.ApplyBandColorToSpectrum;
			cbApplyBandColorToMainWindow.Checked = bandsAndEventsSettings.ApplyBandColorToMainWindow;

			cbDisplayLimitCurves.Checked = bandsAndEventsSettings.DisplayLimitCurves;

			// UpdateEnabled has to run after all the values are set, because the enabled states
			// depend on the checked and selected values.
			UpdateEnabled();

			// Preference mode has no view-specific zones, so the frequency band grids are not
			// filled.
			if (!info.Preferences)
			{
				UpdateGrids();
			}

			// The grid edits a BindingList that wraps ySettings. SavePropertiesInternal copies the
			// grid's rows back into a new list.
			gridControlValue.DataSource = new BindingList<VerticalZoneSettings>(managerSettings.zoneSettings.ySettings);

			// Depends on layout and colour settings, so it is re-evaluated on each load.
			UpdateLabelForValueBands();

			// The casts assume every entry is a ControlCurveBands, which InitTabControl is the
			// only place to add.
			foreach (var c in controlCurves)
			{
				((ControlCurveBands)c).LoadProperties();
			}
		}

		/// <summary>
		/// The warning label shows only when automatic colour bands are on and the layout is not
		/// contour. The grid is then moved below the label and shortened.
		/// </summary>
		private void UpdateLabelForValueBands()
		{
			if (managerSettings.layoutSettings.LayoutMode != LayoutMode.Contour && managerSettings.colorSettings.EnableAutomaticColorBands)
			{
				bool labelAllreadyPresent = false;
				// The warning label is added at most once. Any Label found in the group box is
				// taken to be that warning.
				for (int i = gbValueBands.Controls.Count - 1; i >= 0; i--)
				{
					if (gbValueBands.Controls[i] is Label)
					{
						labelAllreadyPresent = true;
						break;
					}
				}
				if (!labelAllreadyPresent)
				{
					Label label = new Label();
					label.AutoSize = true;
					// Height 0 in MaximumSize means no height limit. The width cap makes the
					// auto-sized label wrap inside the box.
					label.MaximumSize = new Size(gbValueBands.DisplayRectangle.Width - 30, 0);
					label.Text = Resources.ValueBandsWarning;
					gbValueBands.Controls.Add(label);
					label.Location = new Point(10, 25);

					// For example, a label ending at 65 gives y = 70. A display height of 200 then
					// leaves a grid 130 pixels high.
					int y = label.Bottom + 5;
					gridControlValue.Location = new Point(gridControlValue.Left, y);
					// The height is clamped to at least 1 pixel so that a tall warning label
					// cannot leave the grid with zero or negative height.
					gridControlValue.Height = Math.Max(1, gbValueBands.DisplayRectangle.Height - y);
				}
			}
			else
			{
				// Without automatic colour bands, or in contour layout, the warning is removed and
				// the grid gets the whole group box back.
				for (int i = gbValueBands.Controls.Count - 1; i >= 0; i--)
				{
					if (gbValueBands.Controls[i] is Label)
					{
						gbValueBands.Controls.RemoveAt(i);
					}
				}
				gridControlValue.Location = new Point(gridControlValue.Left, gbValueBands.DisplayRectangle.Y);
				gridControlValue.Height = gbValueBands.DisplayRectangle.Height;
			}
		}

		/// <summary>
		/// Rebuilds both frequency grids from xSettings. Called only outside preference mode.
		/// </summary>
		private void UpdateGrids()
		{
			UpdateRepositoryItems();

			// data for inspectra is recalculated/refilled in OnBeforeLoadingProperties
			xInspectraDataSource.Clear();
			xNonInspectraDataSource.Clear();

			var parser = (qualelia.Client.Data.IChannelIdParser)info.Host.GetService(typeof(qualelia.Client.Data.IChannelIdParser));
			// Without a parser, both lists stay empty and the DataSource properties are not set
			// again.
			if (parser == null)
			{
				return;
			}

			// Sorts a copy so that the order of the shared xSettings list is not changed while the
			// grids are being filled.
			List<DeltaZoneSettings> xSettingsSorted = new List<DeltaZoneSettings>(managerSettings.zoneSettings.xSettings);
			xSettingsSorted.Sort();

			foreach (DeltaZoneSettings dzs in xSettingsSorted)
			{
				Guid curveId = dzs.CurveChannelId;
				// Negative band numbers go to the editable custom grid. All others go to the
				// read-only Inspectra grid.
				if (dzs.BandNumber < 0)
				{
					xNonInspectraDataSource.Add(new DeltaZoneSettingsForGridView(managerSettings.acSettings, curveId, dzs, parser));
				}
				else
				{
					CurveSettings cs = GetCurveSettings(curveId);
					// Inspectra zones whose curve is no longer present in curveSettingsList are
					// left out of the grid. Because saving clears xSettings, they are not written
					// back.
					if (cs != null)
					{
						// vbd is null when the curve has no metadata for this band number, and it
						// is passed on as is.
						ViewBandMetadata vbd = cs.BandMetadata.Find(x => (x.BandNumber == dzs.BandNumber));
						xInspectraDataSource.Add(new DeltaZoneSettingsForGridView(managerSettings.acSettings, curveId, dzs, parser, vbd));
					}
				}
			}

			// Groups Inspectra rows by the InspectraId of their curve, then orders by band number
			// within each id. With comparer results of -1, 0 or 1, the id term is scaled by 10 so
			// it outweighs the band term. For example, ids ordered -1 and bands ordered +1 give
			// -10 + 1 = -9, so the id order wins.
			xInspectraDataSource.Sort((x, y) => 10 * x.CurveSettings.InspectraId.CompareTo(y.CurveSettings.InspectraId) + x.BandNumber.CompareTo(y.BandNumber));

			// The same list instances are assigned again so that the grids bind to their current
			// contents.
			gridControlNonInspectra.DataSource = xNonInspectraDataSource;
			gridControlInspectra.DataSource = xInspectraDataSource;

			// The grouping column, and grouping by curve, are used only when more than one curve
			// has an InspectraId.
			colGrouping.Visible = curveSettingsList.Count((CurveSettings x) => (x != null && !string.IsNullOrEmpty(x.InspectraId))) > 1;
			// GroupIndex -1 ungroups the column. The designer starts the view with GroupCount 1.
			colGrouping.GroupIndex = colGrouping.Visible ? 0 : -1;

			gridViewInspectra.ExpandAllGroups();
		}

		/// <summary>
		/// Fills the curve column's combo. The first item has Guid.Empty, matching the
		/// CurveChannelId that gridViewNonInspectra_InitNewRow gives to new custom bands.
		/// </summary>
		private void UpdateRepositoryItems()
		{
			repositoryItemComboBox1.Items.Clear();

			// item for "All"
			repositoryItemComboBox1.Items.Add(new CurveForCombo(Guid.Empty, Resources.All));

			var parser = (qualelia.Client.Data.IChannelIdParser)info.Host.GetService(typeof(qualelia.Client.Data.IChannelIdParser));

			// items for the Inspectra curves
			foreach (CurveSettings cs in curveSettingsList.Where(x => x != null))
			{
				// This local hides the info field inside the loop.
				string info;
				if (parser != null)
				{
					info = cs.GetDescription(parser);
				}
				else
				{
					// With no parser available, a curve is labelled by its InspectraId if it has
					// one, otherwise by its DataId.
					info = string.IsNullOrEmpty(cs.InspectraId) ? cs.DataId : cs.InspectraId;
				}

				repositoryItemComboBox1.Items.Add(new CurveForCombo(cs.CurveId, info));
			}
		}

		/// <summary>
		/// In preference mode the settings go to the registry. Otherwise they go into the view's
		/// managerSettings.
		/// </summary>
		public void SaveProperties()
		{
			SavePropertiesInternal(managerSettings.zoneSettings, managerSettings.acSettings.bandsAndEventsSettings, info.Preferences);
		}

		/// <summary>
		/// Copies the controls into the given settings objects. Outside preference mode and
		/// registry saves, it rebuilds xSettings from the two grid lists, and the value grid is
		/// always copied into ySettings.
		/// </summary>
		private void SavePropertiesInternal(ZoneManagerSettings zoneManagerSettings, BandsAndEventsSettings bandsAndEventsSettings, bool saveToRegistry)
		{
			// Saving is skipped if the page was never selected, because its controls then hold no
			// loaded values. Preference mode always saves.
			if (!(selected || info.Preferences))
			{
				return;
			}

			if (!info.Preferences)
			{
				// xSettings is rebuilt entirely from the two grids. A zone that is not in either
				// grid is lost on save.
				zoneManagerSettings.xSettings.Clear();
			}

			bandsAndEventsSettings.ShowBands = showBands.Checked;
			// A selection is required here, because unboxing a null SelectedItem throws.
			bandsAndEventsSettings.BandEndsAt = (BandEndsAt)comboBandsEndAt.SelectedItem;
			bandsAndEventsSettings.BandStartsAtBottom = cbBandStartsAtBottom.Checked;
			bandsAndEventsSettings.ShowPeak = cbShowPeak.Checked;
			bandsAndEventsSettings.ShowPeakFreq = showPeakFreqs.Checked;
			bandsAndEventsSettings.ShowRMS = showRMS.Checked;

			// Each label combo becomes two flags. Always gives true and false, OnHover gives false
			// and true, and Never gives both false, which SetLabelComboBox reads back the same
			// way.
			bandsAndEventsSettings.ShowBandLabels = LabelSetting.Always.CompareTo(cbBandLabels.SelectedItem) == 0;
			bandsAndEventsSettings.ShowBandLabelsOnHover = LabelSetting.OnHover.CompareTo(cbBandLabels.SelectedItem) == 0;

			bandsAndEventsSettings.ShowAlertsOrLower = showAlerts.Checked;
			bandsAndEventsSettings.ShowAlertsOrLowerLabels = LabelSetting.Always.CompareTo(cbAlertLabels.SelectedItem) == 0;
			bandsAndEventsSettings.ShowAlertsOrLowerOnHover = LabelSetting.OnHover.CompareTo(cbAlertLabels.SelectedItem) == 0;

			bandsAndEventsSettings.ShowAlarmsOrUpper = showAlarms.Checked;
			bandsAndEventsSettings.ShowAlarmsOrUpperLabels = LabelSetting.Always.CompareTo(cbAlarmLabels.SelectedItem) == 0;
			bandsAndEventsSettings.ShowAlarmsOrUpperOnHover = LabelSetting.OnHover.CompareTo(cbAlarmLabels.SelectedItem) == 0;

			bandsAndEventsSettings.HighlightEventOnHover = cbHighlightEventsOnHover.Checked;

			// Only the combo decides this flag. The checkbox feeds ShowFeatureLabels.
			bandsAndEventsSettings.FeatureLabelIsBandLabel = FeatureLabelSetting.BandLabel.CompareTo(comboLabelOnFeatureHover.SelectedItem) == 0;
			bandsAndEventsSettings.ShowFeatureLabels = cbLabelsOnFeatureHover.Checked;

			bandsAndEventsSettings.ShowAdditionalPeakAlarmZones = showAlarmColorZones.Checked;
			bandsAndEventsSettings.ShowAdditionalPeakAlertZones = showAlertColorZones.Checked;

			bandsAndEventsSettings.EventLabel = tbEventLabel.Text;
			bandsAndEventsSettings.BandLabel = tbBandLabel.Text;

			bandsAndEventsSettings.EnableCollapsedBands = cbEnableCollapseBands.Checked;
			bandsAndEventsSettings.HighlightFeatureOnHover = cbHighlightFeatures.Checked;
			bandsAndEventsSettings.HighlightBandOnHover = cbHighlightBandOnHover.Checked;

			// The band type becomes three flags. For example, WideBandsWithShading gives
			// LineBandMode false, ShowBandShading true and HideBands false, which LoadProperties
			// maps back to the same item.
			bandsAndEventsSettings.LineBandMode = LineBandsSelected();
			bandsAndEventsSettings.ShowBandShading = ShadedBandSelected();
			bandsAndEventsSettings.HideBands = WideBandsHiddenSelected();
			bandsAndEventsSettings.BandEndsAt = (BandEndsAt)comboBandsEndAt.SelectedItem;

			bandsAndEventsSettings.ApplyBandColorToSpectrum = cbApplyBandColorToSpectrumSlave.Checked;
			bandsAndEventsSettings.ApplyBandColorToMainWindow = cbApplyBandColorToMainWindow.Checked;

			bandsAndEventsSettings.DisplayLimitCurves = cbDisplayLimitCurves.Checked;

			// ApplyToPreferences and preference-mode saves go to the registry only. The zone lists
			// of the view are not touched in that case.
			if (saveToRegistry)
			{
				bandsAndEventsSettings.SaveToRegistry();
			}
			else if (!info.Preferences)
			{
				// PostEditor commits a cell that is still being edited, so that its value is
				// included in the rows read below.
				gridViewInspectra.PostEditor();
				List<DeltaZoneSettings> inspectraDZS = new List<DeltaZoneSettings>();

				// The rows hold the DeltaZoneSettings objects themselves, so edits to colour,
				// enabled and collapsed are already in them.
				foreach (DeltaZoneSettingsForGridView dzsForView in xInspectraDataSource)
				{
					inspectraDZS.Add(dzsForView.Settings);

					if (dzsForView.SpectrumBandMetadata != null)
					{
						// In line band mode, Inspectra bands are always saved as disabled.
						// Otherwise Enabled follows the server's ShowBand flag.
						dzsForView.Settings.Enabled = dzsForView.SpectrumBandMetadata.ShowBand && !bandsAndEventsSettings.LineBandMode;
					}
				}
				zoneManagerSettings.xSettings.AddRange(inspectraDZS);

				gridViewNonInspectra.PostEditor();
				List<DeltaZoneSettings> nonInspectraDZS = new List<DeltaZoneSettings>();
				foreach (DeltaZoneSettingsForGridView dzsForView in xNonInspectraDataSource)
				{
					nonInspectraDZS.Add(dzsForView.Settings);
				}
				zoneManagerSettings.xSettings.AddRange(nonInspectraDZS);

				// The sort keeps the combined list in the same order that
				// UpdateInspectraDeltaZones produces.
				zoneManagerSettings.xSettings.Sort();
			}

			// Runs in every mode. In ApplyToPreferences the copy lands in the fresh
			// ZoneManagerSettings passed in.
			gridViewValue.PostEditor();
			if (gridControlValue.DataSource != null)
			{
				// The grid's rows are copied into a new list, so later grid edits do not change
				// the saved settings.
				zoneManagerSettings.ySettings = new List<VerticalZoneSettings>(gridControlValue.DataSource as IEnumerable<VerticalZoneSettings>);
			}

			// The curve controls are saved last, after this page's settings.
			foreach (var c in controlCurves)
			{
				// Per-curve band controls are saved only in band-spectrum mode, the only mode in
				// which their tab is shown.
				if (c is ControlCurveBands && managerSettings.generalSettings.bandSpectrum)
				{
					((IViewPropertyControl)c).SaveProperties();
				}
			}
		}

		public void CancelProperties() { }

		public void CloseProperties() { }

		/// <summary>
		/// Three of the four band types count as wide, and LineBands does not. With no selection,
		/// this and the three predicates below return false.
		/// </summary>
		public bool WideBandsSelected()
		{
			if (comboBandType.SelectedItem == null) return false;

			return (BandTypeSetting)comboBandType.SelectedItem == BandTypeSetting.WideBandsWithoutShading
				|| (BandTypeSetting)comboBandType.SelectedItem == BandTypeSetting.WideBandsWithShading
				|| (BandTypeSetting)comboBandType.SelectedItem == BandTypeSetting.WideBandsHidden;
		}

		public bool LineBandsSelected()
		{
			if (comboBandType.SelectedItem == null) return false;

			return (BandTypeSetting)comboBandType.SelectedItem == BandTypeSetting.LineBands;
		}

		public bool ShadedBandSelected()
		{
			if (comboBandType.SelectedItem == null) return false;

			return (BandTypeSetting)comboBandType.SelectedItem == BandTypeSetting.WideBandsWithShading;
		}

		public bool WideBandsHiddenSelected()
		{
			if (comboBandType.SelectedItem == null) return false;

			return (BandTypeSetting)comboBandType.SelectedItem == BandTypeSetting.WideBandsHidden;
		}


		/// <summary>
		/// Recomputes every Enabled state from the current checked and selected values. The order
		/// matters because later lines read Enabled values set earlier.
		/// </summary>
		private void UpdateEnabled()
		{
			// this might happen when settings are not loaded yet (e.g. on exception when loading them)
			if (bandsAndEventsSettings == null) return;

			// if no bands are shown a lot of entries are disabled
			if (comboBandType.SelectedItem == null) return;

			// The end position and start-at-bottom settings have no effect on hidden wide bands,
			// so they are disabled for that type.
			comboBandsEndAt.Enabled = showBands.Checked && !WideBandsHiddenSelected();
			lbBandsEndAt.Enabled = showBands.Checked && !WideBandsHiddenSelected();
			cbBandStartsAtBottom.Enabled = showBands.Checked && !WideBandsHiddenSelected();

			cbBandLabels.Enabled = showBands.Checked;
			tbBandLabel.Enabled = showBands.Checked;

			cbEnableCollapseBands.Enabled = showBands.Checked;
			cbHighlightBandOnHover.Enabled = showBands.Checked;

			comboBandType.Enabled = showBands.Checked;
			// Reads comboBandType.Enabled, so it must come after the line that sets it.
			showPeakFreqs.Enabled = WideBandsSelected() && comboBandType.Enabled;
			cbLabelsOnFeatureHover.Enabled = WideBandsSelected() && comboBandType.Enabled;
			// Feature highlighting is locked while labels on feature hover is checked, because
			// checking that box forces highlighting on.
			cbHighlightFeatures.Enabled = WideBandsSelected() && comboBandType.Enabled && !cbLabelsOnFeatureHover.Checked;

			showRMS.Enabled = WideBandsSelected() && comboBandType.Enabled;
			cbShowPeak.Enabled = WideBandsSelected() && comboBandType.Enabled;
			panelWideBands.Enabled = WideBandsSelected() && comboBandType.Enabled;

			comboLabelOnFeatureHover.Enabled = showBands.Checked && WideBandsSelected();

			// The event label applies when alarms or alerts are shown and bands are shown.
			tbEventLabel.Enabled = (showAlarms.Checked || showAlerts.Checked) && showBands.Checked;

			// The apply-colour options depend only on a wide band type, not on showBands.
			cbApplyBandColorToSpectrumSlave.Enabled = WideBandsSelected();
			cbApplyBandColorToMainWindow.Enabled = WideBandsSelected();
			
			// The alert options need both alerts and bands shown. The alarm block below follows
			// the same rule.
			if (showAlerts.Checked)
			{
				showAlertColorZones.Enabled = showBands.Checked;
				cbAlertLabels.Enabled = showBands.Checked;
			}
			else
			{
				showAlertColorZones.Enabled = false;
				cbAlertLabels.Enabled = false;
			}


			if (showAlarms.Checked)
			{
				showAlarmColorZones.Enabled = showBands.Checked;
				cbAlarmLabels.Enabled = showBands.Checked;
			}
			else
			{
				showAlarmColorZones.Enabled = false;
				cbAlarmLabels.Enabled = false;
			}

			// Must run after the alert and alarm combos get their Enabled state, which it reads.
			UpdateHighlightEventsOnHover();

			// The collapsed column appears only when collapsing is allowed.
			colCollapsedInspectra.Visible = cbEnableCollapseBands.Checked;
			
			gridControlInspectra.Enabled = true;

			showAlarms.Enabled = showBands.Checked;
			showAlerts.Enabled = showBands.Checked;
			lbBandType.Enabled = showBands.Checked;
			lbBandLabel.Enabled = showBands.Checked;
			lbBandLabelSetting.Enabled = showBands.Checked;
			lbFeatures.Enabled = showBands.Checked && WideBandsSelected();
			// The labels follow the Enabled state of their combos, computed above.
			lbAlarmLabels.Enabled = cbAlarmLabels.Enabled;
			lbAlertLabels.Enabled = cbAlertLabels.Enabled;
		}

		void UpdateHighlightEventsOnHover()
		{
			// When an on-hover label setting is active on an enabled combo, highlighting is forced
			// on and the checkbox is locked. This is checked for alerts and for alarms, so either
			// one locks it.
			cbHighlightEventsOnHover.Enabled = (cbAlertLabels.Enabled || cbAlarmLabels.Enabled) && showBands.Checked;

			// For example, alerts on OnHover with alarms on Always checks the box and disables it.
			// Checking it can raise CheckedChanged and re-enter UpdateEnabled once, but on that
			// pass the box is already checked, so there is no further event.
			var checkHighLightEventsAlert = LabelSetting.OnHover.CompareTo(cbAlertLabels.SelectedItem) == 0 && cbAlertLabels.Enabled;
			if (checkHighLightEventsAlert)
			{
				cbHighlightEventsOnHover.Checked = true;
			}

			if (checkHighLightEventsAlert || LabelSetting.OnHover.CompareTo(cbAlarmLabels.SelectedItem) == 0 && cbAlarmLabels.Enabled)
				cbHighlightEventsOnHover.Enabled = false;

			var checkHighLightEventsAlarm = LabelSetting.OnHover.CompareTo(cbAlarmLabels.SelectedItem) == 0 && cbAlarmLabels.Enabled;
			if (checkHighLightEventsAlarm)
			{
				cbHighlightEventsOnHover.Checked = true;
			}

			if (checkHighLightEventsAlarm || LabelSetting.OnHover.CompareTo(cbAlertLabels.SelectedItem) == 0 && cbAlertLabels.Enabled)
				cbHighlightEventsOnHover.Enabled = false;
		}

		/// <summary>
		/// Shared CheckedChanged handler. Any of these checkboxes can change which other controls
		/// are enabled.
		/// </summary>
		private void generic_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateEnabled();
		}

		private void cbAlertLabels_SelectedValueChanged(object sender, EventArgs e)
		{
			// Ignores changes that leave no selection.
			if (cbAlertLabels.SelectedItem == null) return;
			UpdateEnabled();
		}

		private void cbAlarmLabels_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cbAlarmLabels.SelectedItem == null) return;
			UpdateEnabled();
		}

		private void comboBandType_SelectedValueChanged(object sender, EventArgs e)
		{
			UpdateEnabled();
		}

		/// <summary>
		/// Checks highlighting before UpdateEnabled, which then disables cbHighlightFeatures while
		/// this box is checked.
		/// </summary>
		private void cbLabelsOnFeatureHover_CheckedChanged(object sender, EventArgs e)
		{
			if (cbLabelsOnFeatureHover.Checked)
			{
				// Labels on feature hover need highlighting, so checking it also checks
				// highlighting.
				cbHighlightFeatures.Checked = true;
			}
			UpdateEnabled();
		}

		private void BandLabelTextBoxEnter(object sender, System.EventArgs e)
		{
			Control c = sender as Control;
			if (c != null)
			{
				// The tooltip is placed 10 pixels to the right of the text box, in this control's
				// coordinates.
				Point p = this.PointToClient(c.Parent.PointToScreen(c.Location));
				Point p2 = new Point(p.X + c.Width + 10, p.Y);
				// The band resource name is passed in as the placeholder in the format help text.
				ttFormatHelp.Show(string.Format(info.ViewMode == FFTView.ViewMode.Spectrum ? Resources.BandLabelTextBoxTooltip : Resources.BandLabelTextBoxTooltip_Cycle, Resources.Bands), this, p2);
			}
		}

		private void EventLabelTextBoxEnter(object sender, System.EventArgs e)
		{
			Control c = sender as Control;
			if (c != null)
			{
				Point p = this.PointToClient(c.Parent.PointToScreen(c.Location));
				Point p2 = new Point(p.X + c.Width + 10, p.Y);
				// Same placement as the band label tooltip, with the event format help text.
				ttFormatHelp.Show(string.Format(info.ViewMode == FFTView.ViewMode.Spectrum ? Resources.EventLabelTextBoxTooltip : Resources.EventLabelTextBoxTooltip_Cycle, Resources.Bands), this, p2);
			}
		}

		private void TextBoxLeave(object sender, System.EventArgs e)
		{
			// Hides the tooltip for either label box when the box loses focus.
			ttFormatHelp.Hide(this);
		}

		/// <summary>
		/// Occurs when mouse is released
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void View_MouseUp(object sender, MouseEventArgs e)
		{
			GridView view = sender as GridView;
			// Only left clicks with the default cursor count, so that resizing a column by
			// dragging its edge does not count as a header click.
			if (view == null || e.Button != MouseButtons.Left || Cursor.Current != Cursors.Default)
			{
				return;
			}

			// This local hides the info field for the rest of the method.
			GridHitInfo info = view.CalcHitInfo(new Point(e.X, e.Y));
			if (info.InColumn)
			{
				// only the Column should be handled,
				DevExpress.XtraGrid.Columns.GridColumn column = info.Column;
				// get the row to refer to - check if row is NewRow too
				int row = view.FocusedRowHandle;
				// Values are copied only from a real data row. Group rows, the new-item row and
				// invalid handles are ignored.
				if (row == DevExpress.XtraGrid.GridControl.InvalidRowHandle || view.IsNewItemRow(row) || view.IsGroupRow(row))
				{
					return;
				}
				HandleHeaderClicking(view, column, row);
			}
		}

		/// <summary>
		/// Sorts the custom bands by their center's DynSettings comparison. Nothing happens unless
		/// the grid is bound to the expected BindingList type.
		/// </summary>
		private void SortDeltaCenter(GridView view)
		{
			BindingList<DeltaZoneSettingsForGridView> settings;
			settings = view.GridControl.DataSource as BindingList<DeltaZoneSettingsForGridView>;
			if (settings != null)
			{
				// The data source is set to null before rebinding, so that the grid rebuilds its
				// rows from the sorted list.
				view.GridControl.DataSource = null;

				List<DeltaZoneSettingsForGridView> sortedList = new List<DeltaZoneSettingsForGridView>(settings);
				sortedList.Sort(delegate (DeltaZoneSettingsForGridView x, DeltaZoneSettingsForGridView y)
				{
					return (x.Settings.DynSettings).CompareTo(y.Settings.DynSettings);
				});

				// The field is replaced because saving reads xNonInspectraDataSource, not the
				// grid's data source.
				xNonInspectraDataSource = new BindingList<DeltaZoneSettingsForGridView>(sortedList);
				view.GridControl.DataSource = xNonInspectraDataSource;
			}
		}

		/// <summary>
		/// After sorting, the value grid is bound to a new BindingList over the sorted copy and no
		/// longer wraps ySettings. SavePropertiesInternal reads the DataSource, so the sorted order
		/// is what gets saved.
		/// </summary>
		private void SortVerticalCenter(GridView view)
		{
			BindingList<VerticalZoneSettings> settings;
			settings = view.GridControl.DataSource as BindingList<VerticalZoneSettings>;
			if (settings != null)
			{
				view.GridControl.DataSource = null;

				List<VerticalZoneSettings> sortedList = new List<VerticalZoneSettings>(settings);
				sortedList.Sort(delegate (VerticalZoneSettings x, VerticalZoneSettings y)
				{
					return (x.DynSettings).CompareTo(y.DynSettings);
				});

				view.GridControl.DataSource = new BindingList<VerticalZoneSettings>(sortedList);
			}
		}

		/// <summary>
		/// Handles clicking at the header of the rows of the Color, Enabled, Delta, or Center column.
		/// </summary>
		/// <param name="view"></param>
		/// <param name="column"></param>
		/// <param name="refRow"></param>
		protected void HandleHeaderClicking(GridView view, DevExpress.XtraGrid.Columns.GridColumn column, int refRow)
		{
			object selectedValue = null;

			DeltaZoneSettingsForGridView rowView = view.GetRow(refRow) as DeltaZoneSettingsForGridView;
			if (rowView != null)
			{
				if (column == colEnabledInspectra || column == colEnabledNonInspectra)
				{
					selectedValue = rowView.Enabled;
				}
				else if (column == colCollapsedInspectra)
				{
					selectedValue = rowView.Collapsed;
				}
				else if (column == colDeltaNonInspectra)
				{
					selectedValue = rowView.DeltaString;
				}
				else if (column == colColorInspectra || column == colColorNonInspectra)
				{
					selectedValue = rowView.Color;
				}
				else if (column == colCenterNonInspectra)
				{
					// The dynamic value is cloned so that the rows below do not share one settings
					// object.
					selectedValue = rowView.Settings.DynSettings.Clone();
				}
			}
			else
			{
				VerticalZoneSettings vView = view.GetRow(refRow) as VerticalZoneSettings;
				if (vView != null)
				{
					if (column == colColorValue)
					{
						selectedValue = vView.Color;
					}
					else if (column == colValue)
					{
						selectedValue = vView.DynSettings.Clone();
					}
				}
			}

			if (selectedValue != null)
			{
				// The try wraps the whole loop, so an exception ends it, and the rows after the
				// failing one keep their values. For example, focused row 2 of 5 rows copies into
				// rows 3 and 4.
				try
				{
					// Header click copies the focused row's value into every row below it, not
					// into the rows above. Errors from single cells are ignored.
					for (int i = refRow + 1; i < view.DataRowCount; i++)
					{
						view.SetRowCellValue(i, column, selectedValue);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// When the focused row maps to no list index, the editor is not cancelled.
		/// </summary>
		void gridViewInspectra_ShowingEditor(object sender, CancelEventArgs e)
		{
			List<DeltaZoneSettingsForGridView> sourceList = gridViewInspectra.DataSource as List<DeltaZoneSettingsForGridView>;
			int sourceRow = gridViewInspectra.GetDataSourceRowIndex(gridViewInspectra.FocusedRowHandle);
			// The Inspectra grid is read-only apart from colour, enabled and collapsed. Those
			// values come from the server.
			if ((sourceRow >= 0) && (sourceRow < sourceList.Count))
			{
				if (gridViewInspectra.FocusedColumn != colColorInspectra &&
					gridViewInspectra.FocusedColumn != colEnabledInspectra &&
					gridViewInspectra.FocusedColumn != colCollapsedInspectra)
				{
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Only the custom center column is validated here.
		/// </summary>
		private void gridViewNonInspectra_ValidatingEditor(object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e)
		{
			if (gridViewNonInspectra.FocusedColumn == colCenterNonInspectra)
			{
				DynValueSettings settings = e.Value as DynValueSettings;
				// A fixed center value below zero is rejected. Dynamic (channel-based) values are
				// not checked here.
				if (settings != null && settings.IsStatic() && settings.DefaultValue < 0)
				{
					e.Valid = false;
					e.ErrorText = Resources.FrequencyPositive;
				}
			}
		}

		/// <summary>
		/// The Tag is a boxed row handle set by the popup handler. A null Tag does nothing.
		/// </summary>
		private void OnRemoveClickNonInspectra(object sender, EventArgs e)
		{
			object o = itemRemoveNonInspectra.Tag;
			if (o is int)
			{
				int row = (int)(o);
				gridViewNonInspectra.DeleteRow(row);
				gridViewNonInspectra.RefreshData();
			}
		}

		/// <summary>
		/// Sorting applies only to the center column, whose header is the only one that gets the
		/// Sort item.
		/// </summary>
		private void OnSortClickNonInspectra(object sender, EventArgs e)
		{
			object o = itemSortNonInspectra.Tag;
			if (o is DevExpress.XtraGrid.Columns.GridColumn column)
			{
				if (column == colCenterNonInspectra)
				{
					SortDeltaCenter(gridViewNonInspectra);
				}
			}
		}

		private void gridViewNonInspectra_InitNewRow(object sender, DevExpress.XtraGrid.Views.Grid.InitNewRowEventArgs e)
		{
			int listIndex = gridViewNonInspectra.GetDataSourceRowIndex(e.RowHandle);
			// The new row must already be in the bound list. Otherwise there is nothing to
			// initialise.
			if (listIndex < 0 || listIndex >= xNonInspectraDataSource.Count)
			{
				return;
			}

			var parser = (qualelia.Client.Data.IChannelIdParser)info.Host.GetService(typeof(qualelia.Client.Data.IChannelIdParser));
			if (parser == null)
			{
				return;
			}

			// Each new row gets its own DeltaZoneSettings, parser and acSettings before any cell
			// value is written into it.
			xNonInspectraDataSource[listIndex].Parser = parser;
			xNonInspectraDataSource[listIndex].Settings = new DeltaZoneSettings();
			// New custom bands start out applying to all curves.
			xNonInspectraDataSource[listIndex].Settings.CurveChannelId = Guid.Empty;
			xNonInspectraDataSource[listIndex].AcSettings = managerSettings.acSettings;

			// A value the user has just typed or pasted into the focused column is not
			// overwritten.
			if (gridViewNonInspectra.FocusedColumn != colDeltaNonInspectra)
			{
				// Sets delta 0 through the DeltaString column.
				gridViewNonInspectra.SetRowCellValue(e.RowHandle, colDeltaNonInspectra, 0);
			}
			if (gridViewNonInspectra.FocusedColumn != colColorNonInspectra)
			{
				Color[] colors = managerSettings.resourceSettings.colorPoolBands;
				int numOfColorsInPool = colors.Length;
				// Colours cycle through the pool by row count, with the new row included. For
				// example, 5 rows and a pool of 4 gives index 1.
				Color color = colors[xNonInspectraDataSource.Count % numOfColorsInPool];
				gridViewNonInspectra.SetRowCellValue(e.RowHandle, colColorNonInspectra, color);
			}
		}

		/// <summary>
		/// Has to be done manually because if this is done automatically the active cell is left in edit mode
		/// </summary>
		/// <param name="sender">necessary</param>
		/// <param name="e"></param>
		void gridViewNonInspectra_MouseDown(object sender, MouseEventArgs e)
		{
			GridView view = sender as GridView;
			// A click on the empty area below the rows commits the open editor and the current
			// row.
			if (view.CalcHitInfo(e.X, e.Y).HitTest == GridHitTest.EmptyRow)
			{
				view.CloseEditor();
				view.UpdateCurrentRow();
			}
		}

		/* ----------------------- Value Grid -----------------------*/

		private void OnRemoveClickValue(object sender, EventArgs e)
		{
			gridViewValue.DeleteRow((int)itemRemoveValue.Tag);
			gridViewValue.RefreshData();
		}

		private void OnSortClickValue(object sender, EventArgs e)
		{
			if (itemSortValue.Tag is DevExpress.XtraGrid.Columns.GridColumn column)
			{
				if (column == colValue)
				{
					SortVerticalCenter(gridViewValue);
				}
			}
		}

		/// <summary>
		/// Gives the value column the dynamic value editor that is shared with the custom center
		/// column.
		/// </summary>
		void gridViewValue_CustomRowCellEdit(object sender, DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventArgs e)
		{
			if (e.Column == colValue)
			{
				e.RepositoryItem = dynValueEdit;
			}
		}

		void gridViewValue_InitNewRow(object sender, DevExpress.XtraGrid.Views.Grid.InitNewRowEventArgs e)
		{
			// don't overwrite a pasted value
			if (gridViewValue.FocusedColumn != colValue)
			{
				// New value bands start with a fixed value of 0.
				gridViewValue.SetRowCellValue(e.RowHandle, colValue, new DynValueSettings(0d));	// Default value for both grids is Delta Default Value
			}
			// don't overwrite a pasted color
			if (gridViewValue.FocusedColumn != colColorValue)
			{
				BindingList<VerticalZoneSettings> source;
				source = gridControlValue.DataSource as BindingList<VerticalZoneSettings>;

				Color[] pool = managerSettings.resourceSettings.colorPoolBands;
				int colorCount = pool.Length;
				// Same cycling as for frequency bands. For example, 3 rows and a pool of 4 gives
				// the colour at index 3.
				Color newColor = pool[source.Count % colorCount];
				gridViewValue.SetRowCellValue(e.RowHandle, colColorValue, newColor);
			}
		}

		/// <summary>
		/// Has to be done manually because if this is done automatically the active cell is left in edit mode
		/// </summary>
		/// <param name="sender">necessary</param>
		/// <param name="e"></param>
		void gridViewValue_MouseDown(object sender, MouseEventArgs e)
		{
			GridView view = sender as GridView;
			if (view.CalcHitInfo(e.X, e.Y).HitTest == GridHitTest.EmptyRow)
			{
				view.CloseEditor();
				view.UpdateCurrentRow();
			}
		}

		/// <summary>
		/// Offers Sort on the value column header and Remove on a data row. The Tags carry the
		/// column or row handle to the click handlers.
		/// </summary>
		void gridViewValue_ShowGridMenu(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
		{
			itemRemoveValue.Visible = false;
			itemRemoveValue.Tag = null;
			itemSortValue.Visible = false;
			itemSortValue.Tag = null;
			if (e.HitInfo.InColumn && Cursor.Current == Cursors.Default)
			{
				if (e.HitInfo.Column == colValue)
				{
					itemSortValue.Tag = e.HitInfo.Column;
					itemSortValue.Visible = true;
				}
			}

			// Unlike the frequency grid, this check is not an else branch.
			if (e.HitInfo.InRow && gridViewValue.GetRow(e.HitInfo.RowHandle) != null)
			{
				itemRemoveValue.Tag = e.HitInfo.RowHandle;
				itemRemoveValue.Visible = true;
			}
			if (itemRemoveValue.Visible || itemSortValue.Visible)
			{
				e.Menu = menuValue;
			}
		}

		/* ------------------- general stuff ---------------------*/

		/// <summary>
		/// Occurs when mouse is released
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void gridViewValue_MouseUp(object sender, MouseEventArgs e)
		{
			GridView view = sender as GridView;
			if (view == null || e.Button != MouseButtons.Left || Cursor.Current != Cursors.Default)
			{
				return;
			}

			GridHitInfo info = view.CalcHitInfo(new Point(e.X, e.Y));
			if (info.InColumn)
			{
				// only the Column should be handled,
				DevExpress.XtraGrid.Columns.GridColumn column = info.Column;
				// get the row to refer to - check if row is NewRow too
				int row = view.FocusedRowHandle;
				if (row == DevExpress.XtraGrid.GridControl.InvalidRowHandle || view.IsNewItemRow(row) || view.IsGroupRow(row))
				{
					return;
				}
				HandleHeaderClicking(view, column, row);
			}
		}

		/// <summary>
		/// apply preferences
		/// </summary>
		public void ApplyToPreferences()
		{
			// Writes to new, empty settings objects. This persists the current UI state as
			// preferences without changing the open view's zones.
			SavePropertiesInternal(new ZoneManagerSettings(), new BandsAndEventsSettings(info.ViewMode), true);
		}

		/// <summary>
		/// Must return whether the control has valid values set to write to the preferences or not
		/// </summary>
		/// <returns></returns>
		public bool CanApplyToPreferences()
		{
			// Outside preference mode, applying to preferences is allowed only when an Inspectra
			// curve was found during the last load.
			return info.Preferences || bInSpectraPresent;
		}

		/// <summary>
		/// Tab pages removed by OnBeforeLoadingProperties are no longer in the control tree, which
		/// is why CustomDispose handles them.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
				// Runs only when disposing with a designer container. Tab pages that were taken
				// out of the tab control are no longer children of this control, so CustomDispose
				// releases them by hand.
				CustomDispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The server grid starts grouped by colGrouping and sorted by colGrouping
		/// and then colComparisonInspectra. The tab control holds the server, band curve and custom
		/// band pages in that order, with index 1 selected.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpectrumSpecificBandsAndEventsControl));
			this.gbZoneInspectraBands = new System.Windows.Forms.GroupBox();
			this.lbBandsNotVisualized = new System.Windows.Forms.Label();
			this.gridControlInspectra = new DevExpress.XtraGrid.GridControl();
			this.gridViewInspectra = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colBandNumberInspectra = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colBandNameInspectra = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colCenterInspectra = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colDeltaInspectra = new DevExpress.XtraGrid.Columns.GridColumn();
			this.spinEditBase = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
			this.colColorInspectra = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colComparisonInspectra = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colEnabledInspectra = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colCollapsedInspectra = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colGrouping = new DevExpress.XtraGrid.Columns.GridColumn();
			this.textEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.comboBoxEdit = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			this.gridControlNonInspectra = new DevExpress.XtraGrid.GridControl();
			this.gridViewNonInspectra = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colCenterNonInspectra = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colDeltaNonInspectra = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryItemSpinEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
			this.colColorNonInspectra = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colCurve = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			this.colEnabledNonInspectra = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.gbEvents = new System.Windows.Forms.GroupBox();
			this.cbAlarmLabels = new System.Windows.Forms.ComboBox();
			this.cbAlertLabels = new System.Windows.Forms.ComboBox();
			this.cbHighlightEventsOnHover = new System.Windows.Forms.CheckBox();
			this.lbAlarmLabels = new System.Windows.Forms.Label();
			this.lbAlertLabels = new System.Windows.Forms.Label();
			this.tbEventLabel = new System.Windows.Forms.TextBox();
			this.showAlarms = new System.Windows.Forms.CheckBox();
			this.showAlarmColorZones = new System.Windows.Forms.CheckBox();
			this.showAlertColorZones = new System.Windows.Forms.CheckBox();
			this.showAlerts = new System.Windows.Forms.CheckBox();
			this.cbDisplayLimitCurves = new System.Windows.Forms.CheckBox();
			this.gbBands = new System.Windows.Forms.GroupBox();
			this.panelWideBands = new System.Windows.Forms.Panel();
			this.cbLabelsOnFeatureHover = new System.Windows.Forms.CheckBox();
			this.lbFeatures = new System.Windows.Forms.Label();
			this.cbShowPeak = new System.Windows.Forms.CheckBox();
			this.comboLabelOnFeatureHover = new System.Windows.Forms.ComboBox();
			this.cbHighlightFeatures = new System.Windows.Forms.CheckBox();
			this.showRMS = new System.Windows.Forms.CheckBox();
			this.showPeakFreqs = new System.Windows.Forms.CheckBox();
			this.comboBandsEndAt = new System.Windows.Forms.ComboBox();
			this.comboBandType = new System.Windows.Forms.ComboBox();
			this.cbBandLabels = new System.Windows.Forms.ComboBox();
			this.lbBandsEndAt = new System.Windows.Forms.Label();
			this.lbBandType = new System.Windows.Forms.Label();
			this.lbBandLabel = new System.Windows.Forms.Label();
			this.cbApplyBandColorToSpectrumSlave = new System.Windows.Forms.CheckBox();
			this.lbBandLabelSetting = new System.Windows.Forms.Label();
			this.cbApplyBandColorToMainWindow = new System.Windows.Forms.CheckBox();
			this.tbBandLabel = new System.Windows.Forms.TextBox();
			this.cbHighlightBandOnHover = new System.Windows.Forms.CheckBox();
			this.cbEnableCollapseBands = new System.Windows.Forms.CheckBox();
			this.cbBandStartsAtBottom = new System.Windows.Forms.CheckBox();
			this.showBands = new System.Windows.Forms.CheckBox();
			this.ttFormatHelp = new System.Windows.Forms.ToolTip(this.components);
			this.tabcontrol = new Crownwood.DotNetMagic.Controls.TabControl();
			this.tabpageInspectra = new Crownwood.DotNetMagic.Controls.TabPage();
			this.gbDisplayLimitCurves = new System.Windows.Forms.GroupBox();
			this.tabPageBandCurve = new Crownwood.DotNetMagic.Controls.TabPage();
			this.gbCurves = new System.Windows.Forms.GroupBox();
			this.tabControl1 = new Crownwood.DotNetMagic.Controls.TabControl();
			this.tabpageCustomBands = new Crownwood.DotNetMagic.Controls.TabPage();
			this.gbValueBands = new System.Windows.Forms.GroupBox();
			this.gridControlValue = new DevExpress.XtraGrid.GridControl();
			this.gridViewValue = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colValue = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colColorValue = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gbCustomFreqBands = new System.Windows.Forms.GroupBox();
			this.gbZoneInspectraBands.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControlInspectra)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewInspectra)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spinEditBase)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.textEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridControlNonInspectra)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewNonInspectra)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
			this.gbEvents.SuspendLayout();
			this.gbBands.SuspendLayout();
			this.panelWideBands.SuspendLayout();
			this.tabcontrol.SuspendLayout();
			this.tabpageInspectra.SuspendLayout();
			this.gbDisplayLimitCurves.SuspendLayout();
			this.tabPageBandCurve.SuspendLayout();
			this.gbCurves.SuspendLayout();
			this.tabpageCustomBands.SuspendLayout();
			this.gbValueBands.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControlValue)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewValue)).BeginInit();
			this.gbCustomFreqBands.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbZoneInspectraBands
			// 
			resources.ApplyResources(this.gbZoneInspectraBands, "gbZoneInspectraBands");
			this.gbZoneInspectraBands.Controls.Add(this.lbBandsNotVisualized);
			this.gbZoneInspectraBands.Controls.Add(this.gridControlInspectra);
			this.gbZoneInspectraBands.Name = "gbZoneInspectraBands";
			this.gbZoneInspectraBands.TabStop = false;
			// 
			// lbBandsNotVisualized
			// 
			resources.ApplyResources(this.lbBandsNotVisualized, "lbBandsNotVisualized");
			this.lbBandsNotVisualized.Name = "lbBandsNotVisualized";
			// 
			// gridControlInspectra
			// 
			resources.ApplyResources(this.gridControlInspectra, "gridControlInspectra");
			this.gridControlInspectra.MainView = this.gridViewInspectra;
			this.gridControlInspectra.Name = "gridControlInspectra";
			this.gridControlInspectra.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
				this.spinEditBase,
				this.textEdit,
				this.comboBoxEdit});
			this.gridControlInspectra.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
				this.gridViewInspectra});
			// 
			// gridViewInspectra
			// 
			this.gridViewInspectra.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
				this.colBandNumberInspectra,
				this.colBandNameInspectra,
				this.colCenterInspectra,
				this.colDeltaInspectra,
				this.colColorInspectra,
				this.colComparisonInspectra,
				this.colEnabledInspectra,
				this.colCollapsedInspectra,
				this.colGrouping});
			this.gridViewInspectra.GridControl = this.gridControlInspectra;
			this.gridViewInspectra.GroupCount = 1;
			this.gridViewInspectra.Name = "gridViewInspectra";
			this.gridViewInspectra.OptionsBehavior.AutoPopulateColumns = false;
			this.gridViewInspectra.OptionsCustomization.AllowColumnMoving = false;
			this.gridViewInspectra.OptionsCustomization.AllowFilter = false;
			this.gridViewInspectra.OptionsCustomization.AllowGroup = false;
			this.gridViewInspectra.OptionsCustomization.AllowSort = false;
			this.gridViewInspectra.OptionsDetail.AllowZoomDetail = false;
			this.gridViewInspectra.OptionsDetail.EnableMasterViewMode = false;
			this.gridViewInspectra.OptionsDetail.ShowDetailTabs = false;
			this.gridViewInspectra.OptionsDetail.SmartDetailExpand = false;
			this.gridViewInspectra.OptionsFilter.AllowColumnMRUFilterList = false;
			this.gridViewInspectra.OptionsFilter.AllowFilterEditor = false;
			this.gridViewInspectra.OptionsFilter.AllowMRUFilterList = false;
			this.gridViewInspectra.OptionsHint.ShowCellHints = false;
			this.gridViewInspectra.OptionsHint.ShowColumnHeaderHints = false;
			this.gridViewInspectra.OptionsMenu.EnableColumnMenu = false;
			this.gridViewInspectra.OptionsMenu.EnableFooterMenu = false;
			this.gridViewInspectra.OptionsMenu.EnableGroupPanelMenu = false;
			this.gridViewInspectra.OptionsView.ShowGroupPanel = false;
			this.gridViewInspectra.OptionsView.ShowIndicator = false;
			this.gridViewInspectra.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
				new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colGrouping, DevExpress.Data.ColumnSortOrder.Ascending),
				new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colComparisonInspectra, DevExpress.Data.ColumnSortOrder.Ascending)});
			// 
			// colBandNumberInspectra
			// 
			this.colBandNumberInspectra.AppearanceCell.Options.UseTextOptions = true;
			this.colBandNumberInspectra.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			resources.ApplyResources(this.colBandNumberInspectra, "colBandNumberInspectra");
			this.colBandNumberInspectra.FieldName = "BandNumber";
			this.colBandNumberInspectra.Name = "colBandNumberInspectra";
			// 
			// colBandNameInspectra
			// 
			resources.ApplyResources(this.colBandNameInspectra, "colBandNameInspectra");
			this.colBandNameInspectra.FieldName = "BandName";
			this.colBandNameInspectra.Name = "colBandNameInspectra";
			// 
			// colCenterInspectra
			// 
			resources.ApplyResources(this.colCenterInspectra, "colCenterInspectra");
			this.colCenterInspectra.FieldName = "CenterProperty";
			this.colCenterInspectra.Name = "colCenterInspectra";
			// 
			// colDeltaInspectra
			// 
			this.colDeltaInspectra.AppearanceCell.Options.UseTextOptions = true;
			this.colDeltaInspectra.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			resources.ApplyResources(this.colDeltaInspectra, "colDeltaInspectra");
			this.colDeltaInspectra.ColumnEdit = this.spinEditBase;
			this.colDeltaInspectra.FieldName = "DeltaString";
			this.colDeltaInspectra.Name = "colDeltaInspectra";
			// 
			// spinEditBase
			// 
			resources.ApplyResources(this.spinEditBase, "spinEditBase");
			this.spinEditBase.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton()});
			this.spinEditBase.Name = "spinEditBase";
			// 
			// colColorInspectra
			// 
			resources.ApplyResources(this.colColorInspectra, "colColorInspectra");
			this.colColorInspectra.FieldName = "Color";
			this.colColorInspectra.Name = "colColorInspectra";
			// 
			// colComparisonInspectra
			// 
			resources.ApplyResources(this.colComparisonInspectra, "colComparisonInspectra");
			this.colComparisonInspectra.FieldName = "ComparisonObjectForSorting";
			this.colComparisonInspectra.Name = "colComparisonInspectra";
			this.colComparisonInspectra.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
			this.colComparisonInspectra.SortMode = DevExpress.XtraGrid.ColumnSortMode.Value;
			// 
			// colEnabledInspectra
			// 
			resources.ApplyResources(this.colEnabledInspectra, "colEnabledInspectra");
			this.colEnabledInspectra.FieldName = "Enabled";
			this.colEnabledInspectra.Name = "colEnabledInspectra";
			// 
			// colCollapsedInspectra
			// 
			resources.ApplyResources(this.colCollapsedInspectra, "colCollapsedInspectra");
			this.colCollapsedInspectra.FieldName = "Collapsed";
			this.colCollapsedInspectra.Name = "colCollapsedInspectra";
			// 
			// colGrouping
			// 
			resources.ApplyResources(this.colGrouping, "colGrouping");
			this.colGrouping.FieldName = "GroupString";
			this.colGrouping.Name = "colGrouping";
			// 
			// textEdit
			// 
			resources.ApplyResources(this.textEdit, "textEdit");
			this.textEdit.Name = "textEdit";
			// 
			// comboBoxEdit
			// 
			resources.ApplyResources(this.comboBoxEdit, "comboBoxEdit");
			this.comboBoxEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboBoxEdit.Buttons"))))});
			this.comboBoxEdit.Name = "comboBoxEdit";
			// 
			// gridControlNonInspectra
			// 
			resources.ApplyResources(this.gridControlNonInspectra, "gridControlNonInspectra");
			this.gridControlNonInspectra.MainView = this.gridViewNonInspectra;
			this.gridControlNonInspectra.Name = "gridControlNonInspectra";
			this.gridControlNonInspectra.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
				this.repositoryItemSpinEdit1,
				this.repositoryItemTextEdit1,
				this.repositoryItemComboBox1});
			this.gridControlNonInspectra.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
				this.gridViewNonInspectra});
			// 
			// gridViewNonInspectra
			// 
			this.gridViewNonInspectra.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
				this.colCenterNonInspectra,
				this.colDeltaNonInspectra,
				this.colColorNonInspectra,
				this.colCurve,
				this.colEnabledNonInspectra});
			this.gridViewNonInspectra.GridControl = this.gridControlNonInspectra;
			this.gridViewNonInspectra.Name = "gridViewNonInspectra";
			this.gridViewNonInspectra.OptionsBehavior.AutoPopulateColumns = false;
			this.gridViewNonInspectra.OptionsCustomization.AllowColumnMoving = false;
			this.gridViewNonInspectra.OptionsCustomization.AllowFilter = false;
			this.gridViewNonInspectra.OptionsCustomization.AllowGroup = false;
			this.gridViewNonInspectra.OptionsCustomization.AllowSort = false;
			this.gridViewNonInspectra.OptionsDetail.AllowZoomDetail = false;
			this.gridViewNonInspectra.OptionsDetail.EnableMasterViewMode = false;
			this.gridViewNonInspectra.OptionsDetail.ShowDetailTabs = false;
			this.gridViewNonInspectra.OptionsDetail.SmartDetailExpand = false;
			this.gridViewNonInspectra.OptionsFilter.AllowColumnMRUFilterList = false;
			this.gridViewNonInspectra.OptionsFilter.AllowFilterEditor = false;
			this.gridViewNonInspectra.OptionsFilter.AllowMRUFilterList = false;
			this.gridViewNonInspectra.OptionsHint.ShowCellHints = false;
			this.gridViewNonInspectra.OptionsHint.ShowColumnHeaderHints = false;
			this.gridViewNonInspectra.OptionsMenu.EnableColumnMenu = false;
			this.gridViewNonInspectra.OptionsMenu.EnableFooterMenu = false;
			this.gridViewNonInspectra.OptionsMenu.EnableGroupPanelMenu = false;
			this.gridViewNonInspectra.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
			this.gridViewNonInspectra.OptionsView.ShowGroupPanel = false;
			this.gridViewNonInspectra.OptionsView.ShowIndicator = false;
			// 
			// colCenterNonInspectra
			// 
			resources.ApplyResources(this.colCenterNonInspectra, "colCenterNonInspectra");
			this.colCenterNonInspectra.FieldName = "CenterProperty";
			this.colCenterNonInspectra.Name = "colCenterNonInspectra";
			this.colCenterNonInspectra.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
			// 
			// colDeltaNonInspectra
			// 
			this.colDeltaNonInspectra.AppearanceCell.Options.UseTextOptions = true;
			this.colDeltaNonInspectra.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			resources.ApplyResources(this.colDeltaNonInspectra, "colDeltaNonInspectra");
			this.colDeltaNonInspectra.ColumnEdit = this.repositoryItemSpinEdit1;
			this.colDeltaNonInspectra.FieldName = "DeltaString";
			this.colDeltaNonInspectra.Name = "colDeltaNonInspectra";
			// 
			// repositoryItemSpinEdit1
			// 
			resources.ApplyResources(this.repositoryItemSpinEdit1, "repositoryItemSpinEdit1");
			this.repositoryItemSpinEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton()});
			this.repositoryItemSpinEdit1.Name = "repositoryItemSpinEdit1";
			// 
			// colColorNonInspectra
			// 
			resources.ApplyResources(this.colColorNonInspectra, "colColorNonInspectra");
			this.colColorNonInspectra.FieldName = "Color";
			this.colColorNonInspectra.Name = "colColorNonInspectra";
			// 
			// colCurve
			// 
			resources.ApplyResources(this.colCurve, "colCurve");
			this.colCurve.ColumnEdit = this.repositoryItemComboBox1;
			this.colCurve.FieldName = "CurveForCombo";
			this.colCurve.Name = "colCurve";
			this.colCurve.OptionsColumn.AllowMove = false;
			// 
			// repositoryItemComboBox1
			// 
			resources.ApplyResources(this.repositoryItemComboBox1, "repositoryItemComboBox1");
			this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemComboBox1.Buttons"))))});
			this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
			this.repositoryItemComboBox1.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			// 
			// colEnabledNonInspectra
			// 
			resources.ApplyResources(this.colEnabledNonInspectra, "colEnabledNonInspectra");
			this.colEnabledNonInspectra.FieldName = "Enabled";
			this.colEnabledNonInspectra.Name = "colEnabledNonInspectra";
			// 
			// repositoryItemTextEdit1
			// 
			resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
			this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
			// 
			// gbEvents
			// 
			resources.ApplyResources(this.gbEvents, "gbEvents");
			this.gbEvents.Controls.Add(this.cbAlarmLabels);
			this.gbEvents.Controls.Add(this.cbAlertLabels);
			this.gbEvents.Controls.Add(this.cbHighlightEventsOnHover);
			this.gbEvents.Controls.Add(this.lbAlarmLabels);
			this.gbEvents.Controls.Add(this.lbAlertLabels);
			this.gbEvents.Controls.Add(this.tbEventLabel);
			this.gbEvents.Controls.Add(this.showAlarms);
			this.gbEvents.Controls.Add(this.showAlarmColorZones);
			this.gbEvents.Controls.Add(this.showAlertColorZones);
			this.gbEvents.Controls.Add(this.showAlerts);
			this.gbEvents.Name = "gbEvents";
			this.gbEvents.TabStop = false;
			// 
			// cbAlarmLabels
			// 
			this.cbAlarmLabels.FormattingEnabled = true;
			resources.ApplyResources(this.cbAlarmLabels, "cbAlarmLabels");
			this.cbAlarmLabels.Name = "cbAlarmLabels";
			this.cbAlarmLabels.SelectedIndexChanged += new System.EventHandler(this.cbAlarmLabels_SelectedIndexChanged);
			// 
			// cbAlertLabels
			// 
			this.cbAlertLabels.FormattingEnabled = true;
			resources.ApplyResources(this.cbAlertLabels, "cbAlertLabels");
			this.cbAlertLabels.Name = "cbAlertLabels";
			this.cbAlertLabels.SelectedValueChanged += new System.EventHandler(this.cbAlertLabels_SelectedValueChanged);
			// 
			// cbHighlightEventsOnHover
			// 
			resources.ApplyResources(this.cbHighlightEventsOnHover, "cbHighlightEventsOnHover");
			this.cbHighlightEventsOnHover.Name = "cbHighlightEventsOnHover";
			this.cbHighlightEventsOnHover.UseVisualStyleBackColor = true;
			this.cbHighlightEventsOnHover.CheckedChanged += new System.EventHandler(this.generic_CheckedChanged);
			// 
			// lbAlarmLabels
			// 
			resources.ApplyResources(this.lbAlarmLabels, "lbAlarmLabels");
			this.lbAlarmLabels.Name = "lbAlarmLabels";
			// 
			// lbAlertLabels
			// 
			resources.ApplyResources(this.lbAlertLabels, "lbAlertLabels");
			this.lbAlertLabels.Name = "lbAlertLabels";
			// 
			// tbEventLabel
			// 
			resources.ApplyResources(this.tbEventLabel, "tbEventLabel");
			this.tbEventLabel.Name = "tbEventLabel";
			this.tbEventLabel.Enter += new System.EventHandler(this.EventLabelTextBoxEnter);
			this.tbEventLabel.Leave += new System.EventHandler(this.TextBoxLeave);
			// 
			// showAlarms
			// 
			resources.ApplyResources(this.showAlarms, "showAlarms");
			this.showAlarms.Name = "showAlarms";
			this.showAlarms.UseVisualStyleBackColor = true;
			this.showAlarms.CheckedChanged += new System.EventHandler(this.generic_CheckedChanged);
			// 
			// showAlarmColorZones
			// 
			resources.ApplyResources(this.showAlarmColorZones, "showAlarmColorZones");
			this.showAlarmColorZones.Name = "showAlarmColorZones";
			this.showAlarmColorZones.UseVisualStyleBackColor = true;
			this.showAlarmColorZones.CheckedChanged += new System.EventHandler(this.generic_CheckedChanged);
			// 
			// showAlertColorZones
			// 
			resources.ApplyResources(this.showAlertColorZones, "showAlertColorZones");
			this.showAlertColorZones.Name = "showAlertColorZones";
			this.showAlertColorZones.UseVisualStyleBackColor = true;
			this.showAlertColorZones.CheckedChanged += new System.EventHandler(this.generic_CheckedChanged);
			// 
			// showAlerts
			// 
			resources.ApplyResources(this.showAlerts, "showAlerts");
			this.showAlerts.Name = "showAlerts";
			this.showAlerts.UseVisualStyleBackColor = true;
			this.showAlerts.CheckedChanged += new System.EventHandler(this.generic_CheckedChanged);
			// 
			// cbDisplayLimitCurves
			// 
			resources.ApplyResources(this.cbDisplayLimitCurves, "cbDisplayLimitCurves");
			this.cbDisplayLimitCurves.Name = "cbDisplayLimitCurves";
			this.cbDisplayLimitCurves.UseVisualStyleBackColor = true;
			this.cbDisplayLimitCurves.CheckedChanged += new System.EventHandler(this.generic_CheckedChanged);
			// 
			// gbBands
			// 
			resources.ApplyResources(this.gbBands, "gbBands");
			this.gbBands.Controls.Add(this.panelWideBands);
			this.gbBands.Controls.Add(this.comboBandsEndAt);
			this.gbBands.Controls.Add(this.comboBandType);
			this.gbBands.Controls.Add(this.cbBandLabels);
			this.gbBands.Controls.Add(this.lbBandsEndAt);
			this.gbBands.Controls.Add(this.lbBandType);
			this.gbBands.Controls.Add(this.lbBandLabel);
			this.gbBands.Controls.Add(this.cbApplyBandColorToSpectrumSlave);
			this.gbBands.Controls.Add(this.lbBandLabelSetting);
			this.gbBands.Controls.Add(this.cbApplyBandColorToMainWindow);
			this.gbBands.Controls.Add(this.tbBandLabel);
			this.gbBands.Controls.Add(this.cbHighlightBandOnHover);
			this.gbBands.Controls.Add(this.cbEnableCollapseBands);
			this.gbBands.Controls.Add(this.cbBandStartsAtBottom);
			this.gbBands.Controls.Add(this.showBands);
			this.gbBands.Name = "gbBands";
			this.gbBands.TabStop = false;
			// 
			// panelWideBands
			// 
			resources.ApplyResources(this.panelWideBands, "panelWideBands");
			this.panelWideBands.Controls.Add(this.cbLabelsOnFeatureHover);
			this.panelWideBands.Controls.Add(this.lbFeatures);
			this.panelWideBands.Controls.Add(this.cbShowPeak);
			this.panelWideBands.Controls.Add(this.comboLabelOnFeatureHover);
			this.panelWideBands.Controls.Add(this.cbHighlightFeatures);
			this.panelWideBands.Controls.Add(this.showRMS);
			this.panelWideBands.Controls.Add(this.showPeakFreqs);
			this.panelWideBands.Name = "panelWideBands";
			// 
			// cbLabelsOnFeatureHover
			// 
			resources.ApplyResources(this.cbLabelsOnFeatureHover, "cbLabelsOnFeatureHover");
			this.cbLabelsOnFeatureHover.Name = "cbLabelsOnFeatureHover";
			this.cbLabelsOnFeatureHover.UseVisualStyleBackColor = true;
			this.cbLabelsOnFeatureHover.CheckedChanged += new System.EventHandler(this.cbLabelsOnFeatureHover_CheckedChanged);
			// 
			// lbFeatures
			// 
			resources.ApplyResources(this.lbFeatures, "lbFeatures");
			this.lbFeatures.Name = "lbFeatures";
			// 
			// cbShowPeak
			// 
			resources.ApplyResources(this.cbShowPeak, "cbShowPeak");
			this.cbShowPeak.Name = "cbShowPeak";
			this.cbShowPeak.UseVisualStyleBackColor = true;
			this.cbShowPeak.CheckedChanged += new System.EventHandler(this.generic_CheckedChanged);
			// 
			// comboLabelOnFeatureHover
			// 
			this.comboLabelOnFeatureHover.FormattingEnabled = true;
			resources.ApplyResources(this.comboLabelOnFeatureHover, "comboLabelOnFeatureHover");
			this.comboLabelOnFeatureHover.Name = "comboLabelOnFeatureHover";
			// 
			// cbHighlightFeatures
			// 
			resources.ApplyResources(this.cbHighlightFeatures, "cbHighlightFeatures");
			this.cbHighlightFeatures.Name = "cbHighlightFeatures";
			this.cbHighlightFeatures.UseVisualStyleBackColor = true;
			this.cbHighlightFeatures.CheckedChanged += new System.EventHandler(this.generic_CheckedChanged);
			// 
			// showRMS
			// 
			resources.ApplyResources(this.showRMS, "showRMS");
			this.showRMS.Name = "showRMS";
			this.showRMS.UseVisualStyleBackColor = true;
			this.showRMS.CheckedChanged += new System.EventHandler(this.generic_CheckedChanged);
			// 
			// showPeakFreqs
			// 
			resources.ApplyResources(this.showPeakFreqs, "showPeakFreqs");
			this.showPeakFreqs.Name = "showPeakFreqs";
			this.showPeakFreqs.UseVisualStyleBackColor = true;
			this.showPeakFreqs.CheckedChanged += new System.EventHandler(this.generic_CheckedChanged);
			// 
			// comboBandsEndAt
			// 
			this.comboBandsEndAt.FormattingEnabled = true;
			resources.ApplyResources(this.comboBandsEndAt, "comboBandsEndAt");
			this.comboBandsEndAt.Name = "comboBandsEndAt";
			this.comboBandsEndAt.SelectedValueChanged += new System.EventHandler(this.comboBandType_SelectedValueChanged);
			// 
			// comboBandType
			// 
			this.comboBandType.FormattingEnabled = true;
			resources.ApplyResources(this.comboBandType, "comboBandType");
			this.comboBandType.Name = "comboBandType";
			this.comboBandType.SelectedValueChanged += new System.EventHandler(this.comboBandType_SelectedValueChanged);
			// 
			// cbBandLabels
			// 
			resources.ApplyResources(this.cbBandLabels, "cbBandLabels");
			this.cbBandLabels.FormattingEnabled = true;
			this.cbBandLabels.Name = "cbBandLabels";
			// 
			// lbBandsEndAt
			// 
			resources.ApplyResources(this.lbBandsEndAt, "lbBandsEndAt");
			this.lbBandsEndAt.Name = "lbBandsEndAt";
			// 
			// lbBandType
			// 
			resources.ApplyResources(this.lbBandType, "lbBandType");
			this.lbBandType.Name = "lbBandType";
			// 
			// lbBandLabel
			// 
			resources.ApplyResources(this.lbBandLabel, "lbBandLabel");
			this.lbBandLabel.Name = "lbBandLabel";
			// 
			// cbApplyBandColorToSpectrumSlave
			// 
			resources.ApplyResources(this.cbApplyBandColorToSpectrumSlave, "cbApplyBandColorToSpectrumSlave");
			this.cbApplyBandColorToSpectrumSlave.Name = "cbApplyBandColorToSpectrumSlave";
			this.cbApplyBandColorToSpectrumSlave.UseVisualStyleBackColor = true;
			this.cbApplyBandColorToSpectrumSlave.CheckedChanged += new System.EventHandler(this.generic_CheckedChanged);
			// 
			// lbBandLabelSetting
			// 
			resources.ApplyResources(this.lbBandLabelSetting, "lbBandLabelSetting");
			this.lbBandLabelSetting.Name = "lbBandLabelSetting";
			// 
			// cbApplyBandColorToMainWindow
			// 
			resources.ApplyResources(this.cbApplyBandColorToMainWindow, "cbApplyBandColorToMainWindow");
			this.cbApplyBandColorToMainWindow.Name = "cbApplyBandColorToMainWindow";
			this.cbApplyBandColorToMainWindow.UseVisualStyleBackColor = true;
			this.cbApplyBandColorToMainWindow.CheckedChanged += new System.EventHandler(this.generic_CheckedChanged);
			// 
			// tbBandLabel
			// 
			resources.ApplyResources(this.tbBandLabel, "tbBandLabel");
			this.tbBandLabel.Name = "tbBandLabel";
			this.tbBandLabel.Enter += new System.EventHandler(this.BandLabelTextBoxEnter);
			this.tbBandLabel.Leave += new System.EventHandler(this.TextBoxLeave);
			// 
			// cbHighlightBandOnHover
			// 
			resources.ApplyResources(this.cbHighlightBandOnHover, "cbHighlightBandOnHover");
			this.cbHighlightBandOnHover.Name = "cbHighlightBandOnHover";
			this.cbHighlightBandOnHover.UseVisualStyleBackColor = true;
			this.cbHighlightBandOnHover.CheckedChanged += new System.EventHandler(this.generic_CheckedChanged);
			// 
			// cbEnableCollapseBands
			// 
			resources.ApplyResources(this.cbEnableCollapseBands, "cbEnableCollapseBands");
			this.cbEnableCollapseBands.Name = "cbEnableCollapseBands";
			this.cbEnableCollapseBands.UseVisualStyleBackColor = true;
			this.cbEnableCollapseBands.CheckedChanged += new System.EventHandler(this.generic_CheckedChanged);
			// 
			// cbBandStartsAtBottom
			// 
			resources.ApplyResources(this.cbBandStartsAtBottom, "cbBandStartsAtBottom");
			this.cbBandStartsAtBottom.Name = "cbBandStartsAtBottom";
			this.cbBandStartsAtBottom.UseVisualStyleBackColor = true;
			this.cbBandStartsAtBottom.CheckedChanged += new System.EventHandler(this.generic_CheckedChanged);
			// 
			// showBands
			// 
			resources.ApplyResources(this.showBands, "showBands");
			this.showBands.Name = "showBands";
			this.showBands.UseVisualStyleBackColor = true;
			this.showBands.CheckedChanged += new System.EventHandler(this.generic_CheckedChanged);
			// 
			// ttFormatHelp
			// 
			this.ttFormatHelp.AutomaticDelay = 0;
			this.ttFormatHelp.AutoPopDelay = 5000;
			this.ttFormatHelp.InitialDelay = 0;
			this.ttFormatHelp.ReshowDelay = 100;
			// 
			// tabcontrol
			// 
			this.tabcontrol.AllowCtrlTab = false;
			this.tabcontrol.AllowDragReorder = false;
			this.tabcontrol.AllowDrop = false;
			this.tabcontrol.Appearance = Crownwood.DotNetMagic.Controls.VisualAppearance.MultiDocument;
			resources.ApplyResources(this.tabcontrol, "tabcontrol");
			this.tabcontrol.MediaPlayerDockSides = false;
			this.tabcontrol.Name = "tabcontrol";
			this.tabcontrol.OfficeDockSides = false;
			this.tabcontrol.SelectedIndex = 1;
			this.tabcontrol.ShowArrows = false;
			this.tabcontrol.ShowClose = false;
			this.tabcontrol.ShowDropSelect = false;
			this.tabcontrol.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2003;
			this.tabcontrol.TabPages.AddRange(new Crownwood.DotNetMagic.Controls.TabPage[] {
				this.tabpageInspectra,
				this.tabPageBandCurve,
				this.tabpageCustomBands});
			this.tabcontrol.TextInactiveColor = System.Drawing.Color.Empty;
			this.tabcontrol.TextTips = true;
			// 
			// tabpageInspectra
			// 
			this.tabpageInspectra.BackColor = System.Drawing.SystemColors.Control;
			this.tabpageInspectra.Controls.Add(this.gbDisplayLimitCurves);
			this.tabpageInspectra.Controls.Add(this.gbZoneInspectraBands);
			this.tabpageInspectra.Controls.Add(this.gbEvents);
			this.tabpageInspectra.Controls.Add(this.gbBands);
			this.tabpageInspectra.InactiveBackColor = System.Drawing.Color.Empty;
			this.tabpageInspectra.InactiveTextBackColor = System.Drawing.Color.Empty;
			this.tabpageInspectra.InactiveTextColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.tabpageInspectra, "tabpageInspectra");
			this.tabpageInspectra.Name = "tabpageInspectra";
			this.tabpageInspectra.SelectBackColor = System.Drawing.Color.Empty;
			this.tabpageInspectra.Selected = false;
			this.tabpageInspectra.SelectTextBackColor = System.Drawing.Color.Empty;
			this.tabpageInspectra.SelectTextColor = System.Drawing.Color.Empty;
			// 
			// gbDisplayLimitCurves
			// 
			this.gbDisplayLimitCurves.Controls.Add(this.cbDisplayLimitCurves);
			resources.ApplyResources(this.gbDisplayLimitCurves, "gbDisplayLimitCurves");
			this.gbDisplayLimitCurves.Name = "gbDisplayLimitCurves";
			this.gbDisplayLimitCurves.TabStop = false;
			// 
			// tabPageBandCurve
			// 
			this.tabPageBandCurve.BackColor = System.Drawing.SystemColors.Control;
			this.tabPageBandCurve.Controls.Add(this.gbCurves);
			this.tabPageBandCurve.InactiveBackColor = System.Drawing.Color.Empty;
			this.tabPageBandCurve.InactiveTextBackColor = System.Drawing.Color.Empty;
			this.tabPageBandCurve.InactiveTextColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.tabPageBandCurve, "tabPageBandCurve");
			this.tabPageBandCurve.Name = "tabPageBandCurve";
			this.tabPageBandCurve.SelectBackColor = System.Drawing.Color.Empty;
			this.tabPageBandCurve.SelectTextBackColor = System.Drawing.Color.Empty;
			this.tabPageBandCurve.SelectTextColor = System.Drawing.Color.Empty;
			// 
			// gbCurves
			// 
			resources.ApplyResources(this.gbCurves, "gbCurves");
			this.gbCurves.BackColor = System.Drawing.SystemColors.Control;
			this.gbCurves.Controls.Add(this.tabControl1);
			this.gbCurves.Name = "gbCurves";
			this.gbCurves.TabStop = false;
			// 
			// tabControl1
			// 
			this.tabControl1.AllowCtrlTab = false;
			this.tabControl1.AllowDragReorder = false;
			this.tabControl1.AllowDrop = false;
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Appearance = Crownwood.DotNetMagic.Controls.VisualAppearance.MultiDocument;
			this.tabControl1.MediaPlayerDockSides = false;
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.OfficeDockSides = false;
			this.tabControl1.ShowArrows = false;
			this.tabControl1.ShowClose = false;
			this.tabControl1.ShowDropSelect = false;
			this.tabControl1.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2003;
			this.tabControl1.TextTips = true;
			// 
			// tabpageCustomBands
			// 
			this.tabpageCustomBands.BackColor = System.Drawing.SystemColors.Control;
			this.tabpageCustomBands.Controls.Add(this.gbValueBands);
			this.tabpageCustomBands.Controls.Add(this.gbCustomFreqBands);
			this.tabpageCustomBands.InactiveBackColor = System.Drawing.Color.Empty;
			this.tabpageCustomBands.InactiveTextBackColor = System.Drawing.Color.Empty;
			this.tabpageCustomBands.InactiveTextColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.tabpageCustomBands, "tabpageCustomBands");
			this.tabpageCustomBands.Name = "tabpageCustomBands";
			this.tabpageCustomBands.SelectBackColor = System.Drawing.Color.Empty;
			this.tabpageCustomBands.Selected = false;
			this.tabpageCustomBands.SelectTextBackColor = System.Drawing.Color.Empty;
			this.tabpageCustomBands.SelectTextColor = System.Drawing.Color.Empty;
			// 
			// gbValueBands
			// 
			this.gbValueBands.Controls.Add(this.gridControlValue);
			resources.ApplyResources(this.gbValueBands, "gbValueBands");
			this.gbValueBands.Name = "gbValueBands";
			this.gbValueBands.TabStop = false;
			// 
			// gridControlValue
			// 
			resources.ApplyResources(this.gridControlValue, "gridControlValue");
			this.gridControlValue.MainView = this.gridViewValue;
			this.gridControlValue.Name = "gridControlValue";
			this.gridControlValue.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
				this.gridViewValue});
			// 
			// gridViewValue
			// 
			this.gridViewValue.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
				this.colValue,
				this.colColorValue});
			this.gridViewValue.GridControl = this.gridControlValue;
			this.gridViewValue.Name = "gridViewValue";
			this.gridViewValue.OptionsBehavior.AutoPopulateColumns = false;
			this.gridViewValue.OptionsCustomization.AllowColumnMoving = false;
			this.gridViewValue.OptionsCustomization.AllowFilter = false;
			this.gridViewValue.OptionsCustomization.AllowGroup = false;
			this.gridViewValue.OptionsCustomization.AllowSort = false;
			this.gridViewValue.OptionsDetail.AllowZoomDetail = false;
			this.gridViewValue.OptionsDetail.EnableMasterViewMode = false;
			this.gridViewValue.OptionsDetail.ShowDetailTabs = false;
			this.gridViewValue.OptionsDetail.SmartDetailExpand = false;
			this.gridViewValue.OptionsFilter.AllowColumnMRUFilterList = false;
			this.gridViewValue.OptionsFilter.AllowFilterEditor = false;
			this.gridViewValue.OptionsFilter.AllowMRUFilterList = false;
			this.gridViewValue.OptionsHint.ShowCellHints = false;
			this.gridViewValue.OptionsHint.ShowColumnHeaderHints = false;
			this.gridViewValue.OptionsMenu.EnableColumnMenu = false;
			this.gridViewValue.OptionsMenu.EnableFooterMenu = false;
			this.gridViewValue.OptionsMenu.EnableGroupPanelMenu = false;
			this.gridViewValue.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
			this.gridViewValue.OptionsView.ShowGroupPanel = false;
			this.gridViewValue.OptionsView.ShowIndicator = false;
			this.gridViewValue.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.gridViewValue_ShowGridMenu);
			this.gridViewValue.InitNewRow += new DevExpress.XtraGrid.Views.Grid.InitNewRowEventHandler(this.gridViewValue_InitNewRow);
			this.gridViewValue.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridViewValue_MouseDown);
			// 
			// colValue
			// 
			resources.ApplyResources(this.colValue, "colValue");
			this.colValue.FieldName = "DynSettings";
			this.colValue.Name = "colValue";
			// 
			// colColorValue
			// 
			resources.ApplyResources(this.colColorValue, "colColorValue");
			this.colColorValue.FieldName = "Color";
			this.colColorValue.Name = "colColorValue";
			// 
			// gbCustomFreqBands
			// 
			this.gbCustomFreqBands.Controls.Add(this.gridControlNonInspectra);
			resources.ApplyResources(this.gbCustomFreqBands, "gbCustomFreqBands");
			this.gbCustomFreqBands.Name = "gbCustomFreqBands";
			this.gbCustomFreqBands.TabStop = false;
			// 
			// SpectrumSpecificBandsAndEventsControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tabcontrol);
			this.Name = "SpectrumSpecificBandsAndEventsControl";
			this.gbZoneInspectraBands.ResumeLayout(false);
			this.gbZoneInspectraBands.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControlInspectra)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewInspectra)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spinEditBase)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridControlNonInspectra)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewNonInspectra)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
			this.gbEvents.ResumeLayout(false);
			this.gbEvents.PerformLayout();
			this.gbBands.ResumeLayout(false);
			this.gbBands.PerformLayout();
			this.panelWideBands.ResumeLayout(false);
			this.panelWideBands.PerformLayout();
			this.tabcontrol.ResumeLayout(false);
			this.tabpageInspectra.ResumeLayout(false);
			this.gbDisplayLimitCurves.ResumeLayout(false);
			this.gbDisplayLimitCurves.PerformLayout();
			this.tabPageBandCurve.ResumeLayout(false);
			this.gbCurves.ResumeLayout(false);
			this.tabpageCustomBands.ResumeLayout(false);
			this.gbValueBands.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridControlValue)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewValue)).EndInit();
			this.gbCustomFreqBands.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
