/*
 * Settings page for the time periods table that copies values between a TimePeriodsTableSettings
 * object and the designer controls. When editing a live instance with a reader, it also hosts a
 * checkbox signal tree for choosing live ids. Selected loads from the settings, UnSelected writes
 * back without persisting, and SaveProperties writes back and persists to the registry only when
 * showDefaults is set. The select-all checkbox and the tree keep each other consistent through a
 * flag that mutes the tree's change event while CheckAll runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using qualelia.HD.Client.Forms.HdSignalTree;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.Utilities.Forms;
using qualelia.View.TimePeriodsTable.Data;
using qualelia.View.TimePeriodsTable.Properties;
using qualelia.View.Utility;

namespace qualelia.View.TimePeriodsTable.Dialogs;

internal partial class GeneralSettingsControl : UserControl, IViewPropertyControl2
{
	private readonly bool showDefaults;
	private readonly IHdReader? hdReader;
	private readonly TimePeriodsTableSettings settings;
	private readonly List<GridColumn> columns;
	private readonly IEnumerable<InfoFieldMetaData> infoFieldData;
	private readonly IHdSignalTreeWF? liveTree;
	/// <summary>
	/// Set only while cbAutoSelectAll_CheckedChanged runs CheckAll, so the tree's own
	/// CheckedChanged does not immediately clear the select-all box.
	/// </summary>
	private bool ignoreSignalTreeCheckChanged;
	private readonly bool isOnline;

	public GeneralSettingsControl(TimePeriodsTableSettings settings, IEnumerable<InfoFieldMetaData>? infoFieldData,
		IHdReaderWF? hdReader, List<GridColumn>? columns, bool showDefaults, bool isOnline)
	{
		this.settings = settings;
		this.hdReader = hdReader;
		this.showDefaults = showDefaults;
		this.isOnline = isOnline;
		if (columns == null)
			this.columns = new List<GridColumn>();
		else
			this.columns = columns;

		// OrderBy is deferred, so the sort runs again on each enumeration of the stored sequence.
		if (infoFieldData == null)
			this.infoFieldData = new List<InfoFieldMetaData>();
		else
			// ReSharper disable once PossibleMultipleEnumeration
			this.infoFieldData = infoFieldData.OrderBy(entry => entry.MetaDataKey);

		InitializeComponent();

		// Both start disabled; the checkbox handlers enable them once LoadProperties sets their
		// checkbox to true.
		cbGroupColumns.Enabled = false;
		udMaxIdleTime.Enabled = false;

		// The tree is built only for a specific instance with a reader; otherwise liveTree stays
		// null, every later use of it is skipped, and grouping cannot be turned on.
		if (!showDefaults && hdReader != null)
		{
			liveTree = hdReader.CreateSignalTree(true, HdTreeTypeFilter.Sampled);
			liveTree.BeginStateChange();
			liveTree.ShowCheckboxes = true;
			liveTree.SetComparer(new PdaSignalComparer());
			liveTree.LogicalFilter = HdTreeLogicalFilter.StoreId;
			liveTree.ContextOptions = HdTreeContextOptions.Time | HdTreeContextOptions.Signals;
			liveTree.EndStateChange();
			liveTree.ExpandAll(2);
			pnlTree.Controls.Add(liveTree.Control);
			liveTree.Control.Dock = DockStyle.Fill;
			liveTree.CheckedChanged += LiveTree_CheckedChanged;

			cbUseGrouping.Checked = false;
			cbGroupColumns.DataSource = columns;
			cbGroupColumns.DisplayMember = nameof(GridColumn.Caption);
		}
		else
		{
			cbUseGrouping.Enabled = false;
		}

		// Must run after InitializeComponent because it moves controls relative to their designer
		// positions.
		if (!isOnline) HideOnlineFields();

		AutoSelectionHelper.Register(Controls);
	}

	private void HideOnlineFields()
	{
		lblMaxLiveRowCount.Visible = false;
		udMaxLiveRows.Visible = false;
		cbAutoSelectNewRow.Visible = false;

		// Each remaining control moves up into the slot of the one above it, closing the gap left
		// by the hidden live-row fields; for example, udMaxQueryRows takes udMaxLiveRows' Y
		// position.
		cbShowSignalTree.Location = new Point(cbShowSignalTree.Location.X, cbAutoClearFilter.Location.Y);
		cbShowSignalTree.Text = Resources.SettingsOfflineHDSignalTree;

		cbAutoClearFilter.Location = new Point(cbAutoClearFilter.Location.X, lblMaxQueryRowCount.Location.Y);
		cbAutoClearFilter.Text = Resources.SettingsOfflineClearFilter;

		lblMaxQueryRowCount.Location = new Point(lblMaxQueryRowCount.Location.X, lblMaxLiveRowCount.Location.Y);
		udMaxQueryRows.Location = new Point(udMaxQueryRows.Location.X, udMaxLiveRows.Location.Y);

		// cbShowSignalTree is now the last row, so the group box ends 27 pixels below it.
		gbGeneral.Size = new Size(gbGeneral.Width, cbShowSignalTree.Location.Y + 27);

		gbLiveTimePeriods.Text = Resources.SettingsTimePeriodStores;
	}

	public void Selected()
	{
		LoadProperties();
	}

	public void UnSelected()
	{
		// when unselected, save the properties to the settings object, but do not store in registry.
		SavePropertiesInternal(false);
	}

	public void LoadProperties()
	{
		udMaxLiveRows.SetIntValue(settings.MaxLiveRows);
		udMaxQueryRows.SetIntValue(settings.MaxQueryRows);
		cbAutoClearFilter.Checked = settings.AutoClearFilter;
		cbShowSignalTree.Checked = settings.ShowSignalTree;
		cbUseMaxIdleTime.Checked = settings.UseMaxIdleTime;
		udMaxIdleTime.SetIntValue(settings.MaxIdleTime);

		cbUseGrouping.Checked = settings.UseGrouping;
		// If no column's FieldName matches GroupColumn, the combo keeps its current selection.
		foreach (GridColumn column in columns)
		{
			if (column.FieldName == settings.GroupColumn)
			{
				cbGroupColumns.SelectedItem = column;
				break;
			}
		}

		cbAutoSelectNewRow.Checked = settings.AutoSelectNewRow;
		// Checking the box fires cbAutoSelectAll_CheckedChanged, which checks the whole tree;
		// otherwise the stored ids are checked one by one.
		if (settings.AutoSelectAllLiveIds)
			cbAutoSelectAll.Checked = true;
		else if (liveTree != null)
			liveTree.CheckSignalIds(settings.LiveIds.ToArray(), true);

		if (liveTree != null)
			liveTree.StoreNameFilters = settings.StoreNameFilter;
	}

	public void SaveProperties()
	{
		// Save properties to settings, and to registry when showing defaults
		SavePropertiesInternal(showDefaults);
	}

	private void SavePropertiesInternal(bool saveToRegistry)
	{
		settings.MaxLiveRows = udMaxLiveRows.GetIntValue();
		settings.MaxQueryRows = udMaxQueryRows.GetIntValue();
		settings.AutoClearFilter = cbAutoClearFilter.Checked;
		settings.ShowSignalTree = cbShowSignalTree.Checked;
		settings.UseMaxIdleTime = cbUseMaxIdleTime.Checked;
		settings.MaxIdleTime = udMaxIdleTime.GetIntValue();

		settings.UseGrouping = cbUseGrouping.Checked;
		// With nothing selected, the previous GroupColumn is kept.
		if (cbGroupColumns.SelectedItem != null)
			settings.GroupColumn = ((GridColumn)cbGroupColumns.SelectedItem).FieldName;

		settings.AutoSelectNewRow = cbAutoSelectNewRow.Checked;
		settings.AutoSelectAllLiveIds = cbAutoSelectAll.Checked;
		// The live ids are replaced only when the tree exists and the reader is connected, so a
		// disconnected reader leaves the stored list unchanged.
		if (liveTree != null && hdReader != null && hdReader.IsConnected())
			settings.LiveIds = new List<string>(liveTree.GetCheckedSignalIds());

		if (saveToRegistry)
			settings.SaveToRegistry();
	}

	public void CancelProperties()
	{
	}

	public void CloseProperties()
	{
	}

	private void cbUseGrouping_CheckedChanged(object sender, EventArgs e)
	{
		cbGroupColumns.Enabled = cbUseGrouping.Checked;
	}

	private void LiveTree_CheckedChanged()
	{
		if (ignoreSignalTreeCheckChanged) return;
		// A manual check or uncheck in the tree means the selection is no longer "all".
		cbAutoSelectAll.Checked = false;
	}

	private void cbAutoSelectAll_CheckedChanged(object sender, EventArgs e)
	{
		if (liveTree == null) return;
		// Unchecking select-all leaves the tree's current checks in place.
		if (!cbAutoSelectAll.Checked) return;
		ignoreSignalTreeCheckChanged = true;
		liveTree.CheckAll();
		ignoreSignalTreeCheckChanged = false;
	}

	private void cbUseMaxIdleTime_CheckStateChanged(object sender, EventArgs e)
	{
		udMaxIdleTime.Enabled = cbUseMaxIdleTime.Checked;
	}
}
