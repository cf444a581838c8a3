/*
 * Provides the General page of the event table settings dialog: it fills its controls from a
 * shared EventTableSettings object and writes them back into that same object. The constructor
 * adapts the layout to the host type. The Analyzer host gets drag-and-drop options in place of the
 * events group; other hosts get the reverse. When current settings are edited and a reader is
 * available, the constructor also builds a checkable live signal tree, a single-select grouping
 * tree in a popup, and a filter combo filled from the stores' saved event filters. Selected loads
 * the controls, UnSelected copies them back without persisting, and SaveProperties persists to the
 * registry only on the defaults page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using qualelia.Logging;
using qualelia.View.Utility;
using qualelia.View.Utility.Enums;
using qualelia.Utilities.Forms;

namespace qualelia.View.EventTable.Dialogs
{
	// ReSharper disable once InconsistentNaming
	internal class ControlGeneral : UserControl, IViewPropertyControl2
	{
		/// <summary>
		/// True when the page edits defaults; then no signal trees are built, the drag field combo
		/// is fixed, and SaveProperties persists through SaveToRegistry.
		/// </summary>
		private readonly bool showDefaults;
		private readonly HostType hostType;
		private readonly EventTableSettings settings;
		/// <summary>
		/// Null when eventTable is null; every tree and filter feature is built only when this is
		/// set.
		/// </summary>
		private readonly HD.Client.Forms.Reader.IHdReaderWF reader;

		/// <summary>
		/// These three stay null unless the constructor's reader branch runs, so each use checks
		/// them for null first.
		/// </summary>
		private readonly HD.Client.Forms.HdSignalTree.IHdSignalTreeWF treeLive;
		private readonly HD.Client.Forms.HdSignalTree.IHdSignalTreeWF treeGroup;
		private readonly PopupContainerEdit editGroup;
		/// <summary>
		/// Set only on the Analyzer host when not showing defaults; LoadInfoFields copes with it
		/// being null.
		/// </summary>
		private readonly IEnumerable<string> infoFieldNames;

		public ControlGeneral(EventTableSettings settings, HostType hostType, EventTable eventTable, bool showDefaults)
		{
			InitializeComponent();
			this.hostType = hostType;
			reader = eventTable?.HdReader;
			this.settings = settings;
			this.showDefaults = showDefaults;
			// Starts disabled; cbUseMaxIdleTime_CheckedChanged enables it when LoadProperties
			// checks the box.
			udMaxIdleTime.Enabled = false;
			if (hostType == HostType.Analyzer)
			{
				cbAutoSelectNewRow.Visible = false;
				cbClearFilter.Text = Properties.Resources.ClearFilterRowTextShort;
				cbShowSignalTree.Text = Properties.Resources.DisplaySignalTreeTextShort;
				udMaxRows.Visible = false;
				label1.Visible = false;
				// deltaY is the gap between the first and second rows; e.g. label1 at Y=20 and
				// label3 at Y=46 move every visible control up 26 pixels to close the hidden max
				// rows row.
				int deltaY = label3.Location.Y - label1.Location.Y;
				foreach (Control ctrl in gbGeneral.Controls)
				{
					if (ctrl.Visible)
						ctrl.Location = new System.Drawing.Point(ctrl.Location.X, ctrl.Location.Y - deltaY);
				}

				// The group shrinks by two row gaps, as more than one row of gbGeneral is hidden
				// on this host.
				gbGeneral.Height -= 2 * deltaY;
				cbUseMaxIdleTime.Visible = false;
				udMaxIdleTime.Visible = false;
				lblMaxIdleTime.Visible = false;
				gbEvents.Visible = false;
				// The drag group takes the space left by the hidden events group; the else branch
				// swaps these roles.
				gbAnalyzerDragging.Dock = DockStyle.Fill;

				// Info field names come from the live galnetro only when editing current settings.
				// The defaults page instead fills the drag combo with a fixed "Comment" entry in
				// LoadProperties.
				if (!showDefaults)
				{
					infoFieldNames = eventTable?.GetInfoFieldNames();
				}
			}
			else
			{
				gbAnalyzerDragging.Visible = false;
				gbEvents.Dock = DockStyle.Fill;
			}

			// Both trees, the popup group editor and the filter combo exist only on this path;
			// without it the filter controls are disabled below.
			if (!showDefaults && reader != null)
			{
				cbGroup.Enabled = true;
				treeLive = reader.CreateSignalTree(true, HD.Client.Interfaces.HdTreeTypeFilter.VisibleStores | HD.Client.Interfaces.HdTreeTypeFilter.AllowedStores);
				treeLive.BeginStateChange();
				treeLive.ShowCheckboxes = true;
				treeLive.SetComparer(new HD.Common.PdaSignalComparer());
				treeLive.LogicalFilter =
					HD.Client.Interfaces.HdTreeLogicalFilter.ReaderSigned |
					HD.Client.Interfaces.HdTreeLogicalFilter.DynamicSampleRateSigned |
					HD.Client.Interfaces.HdTreeLogicalFilter.CalculatedSignals;
				treeLive.ContextOptions = HD.Client.Interfaces.HdTreeContextOptions.ForcedSampleRate | HD.Client.Interfaces.HdTreeContextOptions.ForcedTime;
				treeLive.EndStateChange();
				treeLive.ExpandAll(2);
				pnlTree.Controls.Add(treeLive.Control);
				treeLive.Control.Dock = DockStyle.Fill;
				// Any manual check change in the live tree turns auto-select off.
				treeLive.CheckedChanged += treeLive_CheckedChanged;

				treeGroup = reader.CreateSignalTree(false, HD.Client.Interfaces.HdTreeTypeFilter.VisibleStores | HD.Client.Interfaces.HdTreeTypeFilter.AllowedStores);
				treeGroup.BeginStateChange();
				treeGroup.SetComparer(new HD.Common.PdaSignalComparer());
				treeGroup.LogicalFilter = HD.Client.Interfaces.HdTreeLogicalFilter.ReaderSigned | HD.Client.Interfaces.HdTreeLogicalFilter.DynamicSampleRateSigned |
					HD.Client.Interfaces.HdTreeLogicalFilter.CalculatedSignals | HD.Client.Interfaces.HdTreeLogicalFilter.EventCategorySigned;
				treeGroup.ContextOptions = HD.Client.Interfaces.HdTreeContextOptions.OnlyOwnContext;
				treeGroup.AggregateOptions = HD.Client.Interfaces.HdTreeAggregateOptions.Count;
				treeGroup.MultiSelect = false;
				treeGroup.EndStateChange();
				treeGroup.ExpandAll(2);
				treeGroup.Control.Dock = DockStyle.Fill;
				// Double-click and SignalSelected share one handler, which maps the signal id to
				// an event field name.
				treeGroup.DoubleClick += treeGroup_SignalSelected;
				treeGroup.SignalSelected += treeGroup_SignalSelected;

				// The popup edit copies the text box's tab index, bounds, enabled state and
				// anchor, then replaces it, so the group field is picked from treeGroup instead of
				// typed.
				editGroup = new PopupContainerEdit();
				editGroup.Properties.ShowPopupCloseButton = false;
				editGroup.TabIndex = tbGroup.TabIndex;
				editGroup.Bounds = tbGroup.Bounds;
				editGroup.Enabled = tbGroup.Enabled;
				editGroup.Anchor = tbGroup.Anchor;
				gbGrouping.Controls.Add(editGroup);
				gbGrouping.Controls.Remove(tbGroup);

				PopupContainerControl containerControl = new PopupContainerControl();
				// The popup is one and a half times the edit's width, e.g. a 200-pixel edit gives
				// a 300 by 300 popup.
				containerControl.Width = editGroup.Width + editGroup.Width / 2;
				containerControl.Controls.Add(treeGroup.Control);
				containerControl.Height = 300;
				editGroup.Properties.PopupControl = containerControl;

				// Filters are loaded once here; ConnectionChanged reloads them whenever the
				// reader's connection changes.
				LoadFilterItems();
				cbFilters.Closed += CbFiltersOnClosed;

				reader.ConnectionChanged += ConnectionChanged;
			}
			else
			{
				cbFilters.Enabled = false;
				cbUseFilters.Enabled = false;
			}

			AutoSelectionHelper.Register(Controls);
		}

		protected override void Dispose(bool disposing)
		{
			// Detaching first stops a later connection change from calling LoadFilterItems on a
			// disposed control.
			if (reader != null)
			{
				reader.ConnectionChanged -= ConnectionChanged;
			}

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// If the id cannot be parsed or yields an empty name, the text and the open popup are left
		/// unchanged.
		/// </summary>
		private void treeGroup_SignalSelected(string id)
		{
			string signalName = null;
			try
			{
				signalName = HD.Common.HdId.GetEventFieldName(id);
			}
			catch
			{
				// ignore
			}

			if (string.IsNullOrEmpty(signalName))
				return;
			editGroup.Text = signalName;
			editGroup.ClosePopup();
		}

		/// <summary>
		/// Unchecking cbAutoSelect raises checkAutoSelect_CheckedChanged, which does nothing for
		/// the unchecked state.
		/// </summary>
		private void treeLive_CheckedChanged()
		{
			cbAutoSelect.Checked = false;
			treeLive.AutoCheck = false;
		}

		private void checkAutoSelect_CheckedChanged(object sender, EventArgs e)
		{
			if (treeLive == null)
			{
				return;
			}

			// The handler is detached around CheckAll so checking every signal does not raise
			// treeLive_CheckedChanged and at once clear auto-select again; unchecking leaves the
			// current checks as they are.
			if (cbAutoSelect.Checked)
			{
				treeLive.CheckedChanged -= treeLive_CheckedChanged;
				treeLive.CheckAll();
				treeLive.CheckedChanged += treeLive_CheckedChanged;
				treeLive.AutoCheck = true;
			}
		}

		private void checkGroup_CheckedChanged(object sender, EventArgs e)
		{
			if (editGroup != null)
				editGroup.Enabled = cbGroup.Checked;
		}

		/// <summary>
		/// Returns the checked filters, or an empty list if reading them throws. The lock on
		/// cbFilters is shared with LoadFilterItems and LoadProperties.
		/// </summary>
		private List<HD.Common.InfoFieldFilter> GetSelectedInfoFieldFilters()
		{
			List<HD.Common.InfoFieldFilter> filters = new List<HD.Common.InfoFieldFilter>();
			lock (cbFilters)
			{
				try
				{
					filters = cbFilters.CheckedItems.OfType<HD.Common.InfoFieldFilter>().ToList();
				}
				catch (Exception exc)
				{
					garroVik.Log(Level.Exception, exc);
				}
			}

			return filters;
		}

		/// <summary>
		/// Called from ConnectionChanged possibly off the UI thread; BeginInvoke queues the reload
		/// on the UI thread and returns at once.
		/// </summary>
		private void LoadFilterItems()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action(LoadFilterItems));
				return;
			}
			lock (cbFilters)
			{
				// Clearing drops earlier checks; they are restored only when LoadProperties runs
				// again.
				cbFilters.Clear();
				var storeNames = reader.GetAllowedStoreInfos(false, HD.Common.HdStoreType.DynEvent);
				foreach (var t in storeNames)
				{
					// Only DynEventReaderStore stores are read, and only when the reader supports
					// GlobalInfoField.
					if (t is HD.Common.DynEventReaderStore && reader.CheckReaderFeature(HD.Common.ReaderFeature.GlobalInfoField))
					{
						// Only the first returned entry's Data is decoded into event filter items.
						var s = reader.GetGlobalInfoField(t.Id.StoreName, new[] { "eventFilter" });
						if (s != null && s.Any())
						{
							// at least one global filter is saved for this store:
							// load all event filter items into the checked combo box

							var eventFilters = HD.Common.EventFilterItem.FromBytes(s.First().Data);
							foreach (var item in eventFilters)
							{
								var newFilter = new HD.Common.InfoFieldFilter(
									new HashSet<string> { t.Id.StoreName },
									// ReSharper disable once PossibleInvalidOperationException
									item.FilterMask,
									item.GroupMask,
									item.Name);

								// When an equal item is already listed, its Stores set gains this
								// store name instead of a duplicate being added; e.g. one filter
								// saved in stores A and B gives one item with Stores {A, B}.
								var idx = cbFilters.IndexOf(newFilter);
								if (idx < 0)
								{
									cbFilters.Add(newFilter, false);
								}
								else
								{
									((HD.Common.InfoFieldFilter)cbFilters[idx]).Stores.Add(t.Id.StoreName);
								}

							}
						}
					}
				}
			}
		}

		public void Selected()
		{
			LoadProperties();
		}

		/// <summary>
		/// Keeps edits in settings when the user switches pages, without writing to the registry.
		/// </summary>
		public void UnSelected()
		{
		    SavePropertiesInternal(false);
		}

		public void LoadProperties()
		{
			udMaxRows.SetIntValue(settings.MaxRows);
			udMaxQueryRows.SetIntValue(settings.MaxQueryRows);
			cbClearFilter.Checked = settings.AutoClearFilter;
			cbShowSignalTree.Checked = settings.ShowSignalTree;

			cbUseMaxIdleTime.Checked = settings.UseMaxIdleTime;
			udMaxIdleTime.SetIntValue(settings.MaxIdleTime);

			cbGroup.Checked = settings.UseGrouping;
			if (editGroup != null)
			{
				editGroup.Text = settings.GroupField;
			}

			if (treeGroup != null)
			{
				treeGroup.SelectedSignalId = settings.GroupSignalId;
			}

			// Checking cbAutoSelect runs CheckAll through its handler; otherwise only the saved
			// live ids are checked.
			if (settings.FullLiveSubset)
				cbAutoSelect.Checked = true;
			else if (treeLive != null)
				treeLive.CheckSignalIds(settings.LiveIds.ToArray(), true);

			lock (cbFilters)
			{
				foreach (var filter in settings.InfoFieldFilters)
				{
					// A saved filter that is not offered by any connected store is still added,
					// checked, so the next save keeps it.
					int index = cbFilters.IndexOf(filter);
					if (index >= 0)
					{
						cbFilters.SetItemChecked(index, true);
					}
					else
					{
						cbFilters.Add(filter, true);
					}
				}
			}

			cbUseFilters.Checked = settings.UseFilters;
			cbAutoSelectNewRow.Checked = settings.AutoSelectNewRow;

			// Drag options are touched only when OfflineSettings exists; an unrecognised method
			// selects the field radio.
			if (settings.OfflineSettings != null)
			{
				switch (settings.OfflineSettings.OfflineDragAndDropMethod)
				{
					case OfflineDragAndDropMethod.EventLabel:
						radioDragLabel.Checked = true;
						break;
					case OfflineDragAndDropMethod.EventTrigger:
						radioDragTrigger.Checked = true;
						break;
					case OfflineDragAndDropMethod.EventAcknowledge:
						radioDragAcknowledge.Checked = true;
						break;
					case OfflineDragAndDropMethod.Automatic:
						radioDragAutomatic.Checked = true;
						break;
					default:
						radioDragField.Checked = true;
						break;
				}
				comboInfoFields.Enabled = radioDragField.Checked;

				if (showDefaults)
				{
					comboInfoFields.Items.Clear();
					comboInfoFields.Items.Add("Comment");
					comboInfoFields.SelectedIndex = 0;
					comboInfoFields.Enabled = false;
				}
				else
				{
					LoadInfoFields();
				}
			}
		}

		/// <summary>
		/// On the defaults page this persists to the registry; otherwise it only updates the shared
		/// settings object.
		/// </summary>
		public void SaveProperties()
		{
			SavePropertiesInternal(showDefaults);
		}

		private void SavePropertiesInternal(bool saveToRegistry)
		{
			// Decimal.ToInt32 truncates toward zero; the spinners only hold whole values.
			settings.MaxRows = Decimal.ToInt32(udMaxRows.Value);
			settings.MaxQueryRows = Decimal.ToInt32(udMaxQueryRows.Value);
			settings.FullLiveSubset = cbAutoSelect.Checked;
			settings.AutoClearFilter = cbClearFilter.Checked;
			settings.ShowSignalTree = cbShowSignalTree.Checked;

			settings.UseMaxIdleTime = cbUseMaxIdleTime.Checked;
			settings.MaxIdleTime = udMaxIdleTime.GetIntValue();

			settings.UseGrouping = cbGroup.Checked;
			settings.UseFilters = cbUseFilters.Checked;

			if (editGroup != null)
			{
				settings.GroupField = editGroup.Text;
			}

			if (treeGroup != null)
			{
				// An empty selection is stored as an empty string rather than null.
				settings.GroupSignalId = treeGroup.SelectedSignalId ?? string.Empty;
			}

			// While disconnected, the saved live ids and filters are left as they were instead of
			// being taken from the tree and combo.
			if (treeLive != null && reader != null && reader.IsConnected())
			{
				settings.LiveIds = new List<string>(treeLive.GetCheckedSignalIds("", true));
				settings.InfoFieldFilters = GetSelectedInfoFieldFilters();
			}

		    settings.AutoSelectNewRow = cbAutoSelectNewRow.Checked;

			if (settings.OfflineSettings != null)
			{
				if (radioDragLabel.Checked)
				{
					settings.OfflineSettings.OfflineDragAndDropMethod = OfflineDragAndDropMethod.EventLabel;
				}
				else if (radioDragTrigger.Checked)
				{
					settings.OfflineSettings.OfflineDragAndDropMethod = OfflineDragAndDropMethod.EventTrigger;
				}
				else if (radioDragAcknowledge.Checked)
				{
					settings.OfflineSettings.OfflineDragAndDropMethod = OfflineDragAndDropMethod.EventAcknowledge;
				}
				else if (radioDragAutomatic.Checked)
				{
					settings.OfflineSettings.OfflineDragAndDropMethod = OfflineDragAndDropMethod.Automatic;
				}
				else
				{
					settings.OfflineSettings.OfflineDragAndDropMethod = OfflineDragAndDropMethod.EventField;
				}
				// On the defaults page the field is not written, since the combo only holds the
				// fixed Comment entry there.
				if (!showDefaults)
				{
					settings.OfflineSettings.OfflineDragAndDropEventField = comboInfoFields.SelectedItem as string;
				}
			}

		    if (saveToRegistry)
				settings.SaveToRegistry();
		}

		public void CancelProperties()
		{
		}

		public void CloseProperties()
		{
		}

		private void ConnectionChanged()
		{
			LoadFilterItems();
		}

		private void cbUseFilters_CheckedChanged(object sender, EventArgs e)
		{
			ApplyFilters();
		}

		private void CbFiltersOnClosed(object sender, ClosedEventArgs e)
		{
			ApplyFilters();
		}

		/// <summary>
		/// Pushes the checked filters to the live tree, or an empty list when filtering is off.
		/// With auto-select on, the handler is detached during the update and CheckAll runs
		/// afterwards, so the filtered tree stays fully checked without clearing auto-select.
		/// </summary>
		private void ApplyFilters()
		{
			if (treeLive == null)
			{
				return;
			}

			if (cbAutoSelect.Checked)
			{
				treeLive.CheckedChanged -= treeLive_CheckedChanged;
			}

			if (cbUseFilters.Checked)
			{
				List<HD.Common.InfoFieldFilter> filters = GetSelectedInfoFieldFilters();
				treeLive.UpdateInfoFieldFilter(filters);
			}
			else
			{
				treeLive.UpdateInfoFieldFilter(new List<HD.Common.InfoFieldFilter>());
			}

			if (cbAutoSelect.Checked)
			{
				treeLive.CheckAll();
				treeLive.CheckedChanged += treeLive_CheckedChanged;
			}
		}

		private void cbUseMaxIdleTime_CheckedChanged(object sender, EventArgs e)
		{
			udMaxIdleTime.Enabled = cbUseMaxIdleTime.Checked;
		}

		/// <summary>
		/// A SortedSet sorts the names and drops duplicates; e.g. names {B, A} plus saved field A
		/// give items A, B with A selected.
		/// </summary>
		private void LoadInfoFields()
		{
			SortedSet<string> infoFields = new SortedSet<string>();
			if (infoFieldNames != null)
			{
				foreach (var infoFieldName in infoFieldNames)
				{
					infoFields.Add(infoFieldName);
				}
			}

			if (settings.OfflineSettings != null)
			{
				infoFields.Add(settings.OfflineSettings.OfflineDragAndDropEventField);
			}

			comboInfoFields.Items.Clear();
			foreach (var field in infoFields)
			{
				comboInfoFields.Items.Add(field);
			}

			if (settings.OfflineSettings != null)
			{
				comboInfoFields.SelectedItem = settings.OfflineSettings.OfflineDragAndDropEventField;
			}
		}

		private void radioDragField_CheckedChanged(object sender, EventArgs e)
		{
			// On the defaults page the combo stays disabled whatever radio is chosen.
			comboInfoFields.Enabled = !showDefaults && radioDragField.Checked;
		}

		private IContainer components;
		private GroupBox gbEvents;
		private GroupBox gbGeneral;
		private Label label1;
		private NumericUpDown udMaxRows;
		private Panel pnlTree;
		private CheckBox cbAutoSelect;
		private Label label3;
		private NumericUpDown udMaxQueryRows;
		private GroupBox gbGrouping;
		private CheckBox cbGroup;
		private TextBox tbGroup;
		private CheckBox cbClearFilter;
		private CheckBox cbUseFilters;
		private CheckedCombobox cbFilters;
		private CheckBox cbShowSignalTree;
		private CheckBox cbAutoSelectNewRow;
		private Label lblMaxIdleTime;
		private NumericUpDown udMaxIdleTime;
		private CheckBox cbUseMaxIdleTime;
		private GroupBox gbAnalyzerDragging;
		private Label label2;
		private RadioButton radioDragField;
		private RadioButton radioDragAcknowledge;
		private RadioButton radioDragTrigger;
		private RadioButton radioDragLabel;
		private ComboBox comboInfoFields;
		private RadioButton radioDragAutomatic;

		/// <summary>
		/// Builds the controls and applies text and layout from resources. It sets the spinner
		/// ranges: idle time 1 to 6000, default 100; query rows 10 to 100000 in steps of 10; rows
		/// 10 to 1000 in steps of 10. tbGroup is created here but replaced by the popup edit in the
		/// reader branch.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ControlGeneral));
			gbEvents = new GroupBox();
			cbFilters = new CheckedCombobox();
			cbAutoSelect = new CheckBox();
			cbUseFilters = new CheckBox();
			pnlTree = new Panel();
			cbAutoSelectNewRow = new CheckBox();
			gbGeneral = new GroupBox();
			lblMaxIdleTime = new Label();
			udMaxIdleTime = new NumericUpDown();
			cbUseMaxIdleTime = new CheckBox();
			cbShowSignalTree = new CheckBox();
			cbClearFilter = new CheckBox();
			label3 = new Label();
			udMaxQueryRows = new NumericUpDown();
			label1 = new Label();
			udMaxRows = new NumericUpDown();
			gbGrouping = new GroupBox();
			cbGroup = new CheckBox();
			tbGroup = new TextBox();
			gbAnalyzerDragging = new GroupBox();
			radioDragAutomatic = new RadioButton();
			comboInfoFields = new ComboBox();
			radioDragField = new RadioButton();
			radioDragAcknowledge = new RadioButton();
			radioDragTrigger = new RadioButton();
			radioDragLabel = new RadioButton();
			label2 = new Label();
			gbEvents.SuspendLayout();
			((ISupportInitialize)cbFilters.Properties).BeginInit();
			gbGeneral.SuspendLayout();
			((ISupportInitialize)udMaxIdleTime).BeginInit();
			((ISupportInitialize)udMaxQueryRows).BeginInit();
			((ISupportInitialize)udMaxRows).BeginInit();
			gbGrouping.SuspendLayout();
			gbAnalyzerDragging.SuspendLayout();
			SuspendLayout();
			// 
			// gbEvents
			// 
			resources.ApplyResources(gbEvents, "gbEvents");
			gbEvents.Controls.Add(cbFilters);
			gbEvents.Controls.Add(cbAutoSelect);
			gbEvents.Controls.Add(cbUseFilters);
			gbEvents.Controls.Add(pnlTree);
			gbEvents.Name = "gbEvents";
			gbEvents.TabStop = false;
			// 
			// cbFilters
			// 
			resources.ApplyResources(cbFilters, "cbFilters");
			cbFilters.Name = "cbFilters";
			cbFilters.Properties.Buttons.AddRange(new EditorButton[] {
				new EditorButton((ButtonPredefines)resources.GetObject("cbFilters.Properties.Buttons"))});
			cbFilters.ShowContextMenu = true;
			cbFilters.Sorting = SortOrder.Ascending;
			// 
			// cbAutoSelect
			// 
			resources.ApplyResources(cbAutoSelect, "cbAutoSelect");
			cbAutoSelect.Name = "cbAutoSelect";
			cbAutoSelect.UseVisualStyleBackColor = true;
			cbAutoSelect.CheckedChanged += checkAutoSelect_CheckedChanged;
			// 
			// cbUseFilters
			// 
			resources.ApplyResources(cbUseFilters, "cbUseFilters");
			cbUseFilters.Name = "cbUseFilters";
			cbUseFilters.UseVisualStyleBackColor = true;
			cbUseFilters.CheckedChanged += cbUseFilters_CheckedChanged;
			// 
			// pnlTree
			// 
			resources.ApplyResources(pnlTree, "pnlTree");
			pnlTree.BorderStyle = BorderStyle.FixedSingle;
			pnlTree.Name = "pnlTree";
			// 
			// cbAutoSelectNewRow
			// 
			resources.ApplyResources(cbAutoSelectNewRow, "cbAutoSelectNewRow");
			cbAutoSelectNewRow.Name = "cbAutoSelectNewRow";
			cbAutoSelectNewRow.UseVisualStyleBackColor = true;
			// 
			// gbGeneral
			// 
			gbGeneral.Controls.Add(lblMaxIdleTime);
			gbGeneral.Controls.Add(udMaxIdleTime);
			gbGeneral.Controls.Add(cbUseMaxIdleTime);
			gbGeneral.Controls.Add(cbAutoSelectNewRow);
			gbGeneral.Controls.Add(cbShowSignalTree);
			gbGeneral.Controls.Add(cbClearFilter);
			gbGeneral.Controls.Add(label3);
			gbGeneral.Controls.Add(udMaxQueryRows);
			gbGeneral.Controls.Add(label1);
			gbGeneral.Controls.Add(udMaxRows);
			resources.ApplyResources(gbGeneral, "gbGeneral");
			gbGeneral.Name = "gbGeneral";
			gbGeneral.TabStop = false;
			// 
			// lblMaxIdleTime
			// 
			resources.ApplyResources(lblMaxIdleTime, "lblMaxIdleTime");
			lblMaxIdleTime.Name = "lblMaxIdleTime";
			// 
			// udMaxIdleTime
			// 
			resources.ApplyResources(udMaxIdleTime, "udMaxIdleTime");
			udMaxIdleTime.Maximum = new decimal(new int[] { 6000, 0, 0, 0 });
			udMaxIdleTime.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			udMaxIdleTime.Name = "udMaxIdleTime";
			udMaxIdleTime.Value = new decimal(new int[] { 100, 0, 0, 0 });
			// 
			// cbUseMaxIdleTime
			// 
			resources.ApplyResources(cbUseMaxIdleTime, "cbUseMaxIdleTime");
			cbUseMaxIdleTime.Name = "cbUseMaxIdleTime";
			cbUseMaxIdleTime.UseVisualStyleBackColor = true;
			cbUseMaxIdleTime.CheckedChanged += cbUseMaxIdleTime_CheckedChanged;
			// 
			// cbShowSignalTree
			// 
			resources.ApplyResources(cbShowSignalTree, "cbShowSignalTree");
			cbShowSignalTree.Name = "cbShowSignalTree";
			cbShowSignalTree.UseVisualStyleBackColor = true;
			// 
			// cbClearFilter
			// 
			resources.ApplyResources(cbClearFilter, "cbClearFilter");
			cbClearFilter.Name = "cbClearFilter";
			cbClearFilter.UseVisualStyleBackColor = true;
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			// 
			// udMaxQueryRows
			// 
			udMaxQueryRows.Increment = new decimal(new int[] { 10, 0, 0, 0 });
			resources.ApplyResources(udMaxQueryRows, "udMaxQueryRows");
			udMaxQueryRows.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
			udMaxQueryRows.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
			udMaxQueryRows.Name = "udMaxQueryRows";
			udMaxQueryRows.Value = new decimal(new int[] { 100, 0, 0, 0 });
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// udMaxRows
			// 
			udMaxRows.Increment = new decimal(new int[] { 10, 0, 0, 0 });
			resources.ApplyResources(udMaxRows, "udMaxRows");
			udMaxRows.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
			udMaxRows.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
			udMaxRows.Name = "udMaxRows";
			udMaxRows.Value = new decimal(new int[] { 100, 0, 0, 0 });
			// 
			// gbGrouping
			// 
			gbGrouping.Controls.Add(cbGroup);
			gbGrouping.Controls.Add(tbGroup);
			resources.ApplyResources(gbGrouping, "gbGrouping");
			gbGrouping.Name = "gbGrouping";
			gbGrouping.TabStop = false;
			// 
			// cbGroup
			// 
			resources.ApplyResources(cbGroup, "cbGroup");
			cbGroup.Name = "cbGroup";
			cbGroup.UseVisualStyleBackColor = true;
			cbGroup.CheckedChanged += checkGroup_CheckedChanged;
			// 
			// tbGroup
			// 
			resources.ApplyResources(tbGroup, "tbGroup");
			tbGroup.Name = "tbGroup";
			// 
			// gbAnalyzerDragging
			// 
			resources.ApplyResources(gbAnalyzerDragging, "gbAnalyzerDragging");
			gbAnalyzerDragging.Controls.Add(radioDragAutomatic);
			gbAnalyzerDragging.Controls.Add(comboInfoFields);
			gbAnalyzerDragging.Controls.Add(radioDragField);
			gbAnalyzerDragging.Controls.Add(radioDragAcknowledge);
			gbAnalyzerDragging.Controls.Add(radioDragTrigger);
			gbAnalyzerDragging.Controls.Add(radioDragLabel);
			gbAnalyzerDragging.Controls.Add(label2);
			gbAnalyzerDragging.Name = "gbAnalyzerDragging";
			gbAnalyzerDragging.TabStop = false;
			// 
			// radioDragAutomatic
			// 
			resources.ApplyResources(radioDragAutomatic, "radioDragAutomatic");
			radioDragAutomatic.Name = "radioDragAutomatic";
			radioDragAutomatic.TabStop = true;
			radioDragAutomatic.UseVisualStyleBackColor = true;
			// 
			// comboInfoFields
			// 
			comboInfoFields.DropDownStyle = ComboBoxStyle.DropDownList;
			comboInfoFields.FormattingEnabled = true;
			resources.ApplyResources(comboInfoFields, "comboInfoFields");
			comboInfoFields.Name = "comboInfoFields";
			// 
			// radioDragField
			// 
			resources.ApplyResources(radioDragField, "radioDragField");
			radioDragField.Name = "radioDragField";
			radioDragField.TabStop = true;
			radioDragField.UseVisualStyleBackColor = true;
			radioDragField.CheckedChanged += radioDragField_CheckedChanged;
			// 
			// radioDragAcknowledge
			// 
			resources.ApplyResources(radioDragAcknowledge, "radioDragAcknowledge");
			radioDragAcknowledge.Name = "radioDragAcknowledge";
			radioDragAcknowledge.TabStop = true;
			radioDragAcknowledge.UseVisualStyleBackColor = true;
			// 
			// radioDragTrigger
			// 
			resources.ApplyResources(radioDragTrigger, "radioDragTrigger");
			radioDragTrigger.Name = "radioDragTrigger";
			radioDragTrigger.TabStop = true;
			radioDragTrigger.UseVisualStyleBackColor = true;
			// 
			// radioDragLabel
			// 
			resources.ApplyResources(radioDragLabel, "radioDragLabel");
			radioDragLabel.Name = "radioDragLabel";
			radioDragLabel.TabStop = true;
			radioDragLabel.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// ControlGeneral
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(gbAnalyzerDragging);
			Controls.Add(gbEvents);
			Controls.Add(gbGrouping);
			Controls.Add(gbGeneral);
			Name = "ControlGeneral";
			gbEvents.ResumeLayout(false);
			gbEvents.PerformLayout();
			((ISupportInitialize)cbFilters.Properties).EndInit();
			gbGeneral.ResumeLayout(false);
			gbGeneral.PerformLayout();
			((ISupportInitialize)udMaxIdleTime).EndInit();
			((ISupportInitialize)udMaxQueryRows).EndInit();
			((ISupportInitialize)udMaxRows).EndInit();
			gbGrouping.ResumeLayout(false);
			gbGrouping.PerformLayout();
			gbAnalyzerDragging.ResumeLayout(false);
			gbAnalyzerDragging.PerformLayout();
			ResumeLayout(false);
		}
	}
}
