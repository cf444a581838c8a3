/*
 * Lets the user configure the table's time-period queries, writes them to the server, runs
 * pause-mode queries, and sends row commands to other views. It also handles drag and drop of
 * time-period ids, XML save and load, the properties dialog, and applying a settings object. Most
 * paths read or replace the shared `settings` instance. `dataLock` guards the data sets, their
 * grid data sources and `dictAutoCommands`, which are also used outside these methods.
 * `ApplySettings` is the common end point: loading XML and the properties dialog both route
 * through it. It then decides whether to go live, go offline, run a pause query or refresh a
 * query.
 */
using DevExpress.Data.Extensions;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Preview;
using qualelia.CSV;
using qualelia.HD.Client;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.HD.Common.Query;
using qualelia.HD.Query;
using qualelia.Logging;
using qualelia.Utility;
using qualelia.View.HdQueries;
using qualelia.View.HdQueries.Collections;
using qualelia.View.HdQueries.Dialogs;
using qualelia.View.HdQueries.LayoutNodes;
using qualelia.View.Procedures;
using qualelia.View.TimePeriodsTable.Data;
using qualelia.View.TimePeriodsTable.Dialogs;
using qualelia.View.TimePeriodsTable.Properties;
using qualelia.View.TimePeriodsTable.Rules;
using qualelia.View.Tools;
using qualelia.View.Utility;
using qualelia.View.Utility.Enums;
using qualelia.Client.ViewAdmin;
using qualelia.Client.XAudit;
using qualelia.View.TimePeriodsTable.Utility;
using qualelia.View.TimePeriodsTable;
using qualelia.View.Utility.Helpers;
using qualelia.Client.View;

using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Security.AccessControl;
using System.Windows.Forms;
using System.Xml;

using Timer = System.Timers.Timer;
using qualelia.Client.ViewAdmin;
namespace qualelia.View.TimePeriodsTable
{
	using IHelpService = qualelia.Client.View.IHelpService;

	public partial class TimePeriodsTable : UserControl, IView3, IView, IDisposable, IViewWithProperties2, IViewWithProperties, ICommandingView, IInteractiveView, IScaledView, IViewWithUnits
	{
		/// <summary>
		/// The dialog opens only while the reader is connected; otherwise an error box names the
		/// server.
		/// </summary>
		private void OpenQueryConfigDialog()
		{
			if (hdReader.IsConnected())
			{
				var serverQueries = GetServerQueries();
				var localQueries = settings.Queries;

				using (var dialog = new QueryConfigForm(this, QueryType.TimePeriod,
					serverQueries, localQueries, hdReader, ViewName))
				{
					// The previous selection is cloned so it can be restored if the dialog leaves
					// nothing selected, and compared afterwards to decide whether the cached query
					// is still valid.
					var previousQuery = comboQuery.SelectedQuery?.Clone();

					// register help
					host.GetService<IHelpService>()?.RegisterHelp(dialog, "HdSv_TimePeriod_table_query_configuration");

					dialog.SelectedQuery = comboQuery.SelectedQuery;
					if (dialog.ShowDialog(this) == DialogResult.OK)
					{
						// Server queries are written back only when the dialog reports edit
						// rights; local queries are always taken over.
						if (dialog.HasHdEditRight)
						{
							var dialogServerQueries = dialog.GetServerQueries();
							bool ok = true;
							// Each pass repeats the write while SetServerQueries returns true,
							// which happens when the user answers Yes to retry after a failure.
							while (ok)
							{
								ok = SetServerQueries(serverQueries, dialogServerQueries);
							}
							comboQuery.ServerQueries = dialogServerQueries;
						}

						var dialogLocalQueries = dialog.GetLocalQueries();
						settings.Queries = dialogLocalQueries;
						comboQuery.LocalQueries = dialogLocalQueries;
						comboQuery.SelectedQuery = dialog.SelectedQuery;
						// If the dialog cleared the selection but the old query still exists in
						// the combo, the old selection is kept.
						if (comboQuery.SelectedQuery == null && comboQuery.ContainsQuery(previousQuery))
						{
							comboQuery.SelectedQuery = previousQuery;
						}
						// Any change of selection, or a null on either side, drops `cachedQuery`
						// so the next query run starts fresh.
						if (previousQuery == null
							|| comboQuery.SelectedQuery == null
							|| !previousQuery.Equals(comboQuery.SelectedQuery))
						{
							cachedQuery = null;
						}
					}
				}
			}
			else
			{
				string errorMsg = Resources.ErrorQueriesGet;

				// Host and port are appended only for a non-empty host, for example "
				// (host:port)".
				if (!String.IsNullOrEmpty(hdReader.ServerHost))
				{
					errorMsg += " (" + hdReader.ServerHost + ":" + hdReader.ServerPort.ToString() + ")";
				}

				MessageBox.Show(this, errorMsg, Resources.ErrorCaptionConnect,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private List<IMultiHdQuery> GetServerQueries()
		{
			return hdReader.GetQueries(HdQueryType.TimePeriodsTable).ToList<IMultiHdQuery>();
		}

		/// <summary>
		/// Give new list, to replace existing queries.
		/// </summary>
		/// <param name="oldQueries">Old set of queries.</param>
		/// <param name="newQueries">New set of queries.</param>
		/// <param name="force">True to do this even if the query list appears to have changed.</param>
		/// <returns>True if the update should be retried immediately, false otherwise.</returns>
		private bool SetServerQueries(List<IMultiHdQuery> oldQueries, List<IMultiHdQuery> newQueries, bool force = false)
		{
			// Cast requires every element to be a MultiHdQuery; any other implementation throws
			// InvalidCastException here.
			var oldMultis = oldQueries.Cast<MultiHdQuery>().ToList();
			var newMultis = newQueries.Cast<MultiHdQuery>().ToList();

			PdaClientUser pcu = hdReader.UserManager.GetCurrentUser() as PdaClientUser;

			// Writing is allowed when user management is inactive, when the reader lacks the
			// HdQueryUM feature, or when the current user has the TrendEditServerQueries right;
			// otherwise the method returns false without a message.
			if (!hdReader.UserManager.IsActive()
				|| !hdReader.CheckReaderFeature(ReaderFeature.HdQueryUM)
				|| (pcu != null && pcu.HasRight(PdaClientUser.ServerFlags.TrendEditServerQueries)))
			{
				int result = 0;

				// When disconnected, `result` stays 0 and is handled like a failed write.
				if (hdReader.IsConnected())
				{
					result = hdReader.SetQueries(HdQueryType.TimePeriodsTable, oldMultis, newMultis, force);
				}

				// Result 0 asks whether to retry, and Yes returns true so OpenQueryConfigDialog
				// loops. Result 1 means the server list changed; Yes repeats the call with force
				// set and returns its outcome. Any other result returns false.
				if (result == 0)
				{
					return MessageBox.Show(this, Resources.ErrorQueriesSet, Resources.ErrorCaptionConnect,
						MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes;
				}
				else if (result == 1)
				{
					return MessageBox.Show(this, Resources.ErrorQueriesOutdated, Resources.ErrorCaptionOutdate,
						MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes
						&& SetServerQueries(oldQueries, newQueries, true);
				}
			}

			return false;
		}

		private void ExecutePauseQuery()
		{
			// Only Pause and Offline modes run this query; other modes return at once.
			if (settings.Mode != PlayMode.Pause && settings.Mode != PlayMode.Offline)
			{
				return;
			}

			// One query covers every live id, ending at `pauseTimestamp` and counted in samples,
			// so the table shows periods up to the pause point.
			var query = new MultiHdQuery("updateQuery", string.Empty, HdQueryType.TimePeriodsTable)
			{
				Range = new QueryRange(true, false, new TimeRangeUtc(0, pauseTimestamp.Ticks, true), QueryRange.RangeUnit.Samples)
			};
			var subQuery = new HdQuery();
			subQuery.HdSignals = new MultiExpression();
			subQuery.HdSignals.SetHdIds(settings.LiveIds.ToList());
			query.Queries.Add(subQuery);

			// The flag is set before GoQuery so the query's handling can tell a pause query from a
			// user query.
			isPauseQueryRunning = true;
			GoQuery(query, settings.Mode, true);
		}

		private void UpdateQueryState(bool queryRunning)
		{
			// The toolbar is refreshed right after the flag changes so its buttons match the
			// running state.
			isQueryRunning = queryRunning;
			UpdateToolbar();
		}

		private void SendAutoCommands()
		{
			// The timer is switched off on entry and is not re-enabled here, so each batch of
			// pending commands is handled once.
			autoCommandTimer.Enabled = false;

			if (dictAutoCommands.Count == 0)
			{
				return;
			}

			if (ParentForm == null)
			{
				return;
			}

			if (!settings.AutoTriggerInvisibleTable && !Visible)
			{
				return;
			}

			var commander = host.GetService(typeof(IViewCommander)) as IViewCommander;
			// Without a commander service the pending commands are discarded rather than kept for
			// later.
			if (commander == null)
			{
				lock (dataLock)
				{
					dictAutoCommands.Clear();
				}
				return;
			}

			List<KeyValuePair<int, TimePeriodRowCommand>> pendingCommands;
			// Pending commands are copied and cleared under the lock, so SendCommand runs outside
			// it.
			lock (dataLock)
			{
				pendingCommands = new List<KeyValuePair<int, TimePeriodRowCommand>>(dictAutoCommands.Count);
				foreach (var kvp in dictAutoCommands)
				{
					pendingCommands.Add(kvp);
				}

				dictAutoCommands.Clear();
			}
			// Sorting by StartTime sends the oldest period first.
			pendingCommands.Sort((x, y) => x.Value.StartTime.CompareTo(y.Value.StartTime));

			foreach (var kvp in pendingCommands)
			{
				// Keys without a matching entry in CommandRules are skipped; view ids and the
				// focus id get ParentGUIDPrefix so they address views in the same parent.
				if (settings.CommandRules.TryGetValue(kvp.Key, out var rule))
				{
					var ids = new List<string>(rule.ViewIds);
					for (int i = 0; i < ids.Count; i++)
					{
						ids[i] = ParentGUIDPrefix + ids[i];
					}

					commander.SendCommand(kvp.Value, ids, ParentGUIDPrefix + rule.FocusViewId, null);
				}
			}
		}

		private void TryRowCommand(int rowHandle)
		{
			TimePeriodData data = null;
			// Negative row handles are ignored; others are mapped to a data-source index and read
			// under `dataLock`, checked against the list bounds.
			if (gridView.DataSource is IList<TimePeriodData> list && rowHandle >= 0)
			{
				var index = gridView.GetDataSourceRowIndex(rowHandle);

				lock (dataLock)
				{
					if (index >= 0 && index < list.Count)
					{
						data = list[index];
					}
				}

			}

			if (data == null)
			{
				return;
			}

			var commander = host.GetService(typeof(IViewCommander)) as IViewCommander;
			if (commander == null)
			{
				return;
			}

			// Each rule's view id list is rewritten from what the view tree keeps checked before
			// any command goes out.
			UpdateCommandRuleViewIds(commander);

			// With CommandAll set, one command goes to the whole parent container and the rules
			// are not consulted.
			if (settings.CommandAll)
			{
				var command = CreateCommand(data);
				var container = commander.GetParentContainer(null);
				commander.SendCommand(command, container);
				return;
			}

			var guids = new List<string>();
			// `usedIds` lives across all rules, so a view named by two applying rules receives
			// only the first rule's command.
			var usedIds = new HashSet<string>();
			// Each rule that applies to the row sends a command to its views not used by an earlier rule.
			// If every view of a rule was already used, that rule sends nothing.
			foreach (var rule in settings.CommandRules)
			{
				if (!rule.AppliesTo(data))
				{
					continue;
				}

				guids.Clear(); // Clear list of target guids for next command
				foreach (var id in rule.ViewIds)
				{
					var viewGuid = $"{ParentGUIDPrefix}{id}";

					// Only add ids that have not been used before,
					// to prevent duplicate commands when rules point at the same view
					if (usedIds.Add(viewGuid))
					{
						guids.Add(viewGuid);
					}
				}

				if (guids.Count <= 0)
				{
					continue;
				}

				var command = CreateCommand(data);
				commander.SendCommand(command, guids, ParentGUIDPrefix + rule.FocusViewId, null);
			}
		}

		/// <summary>
		/// An open period (null EndTimeUtc) uses the current UTC time as its end, so offsets below
		/// are based on the elapsed duration.
		/// </summary>
		private TimePeriodRowCommand CreateCommand(TimePeriodData data)
		{
			var command = new TimePeriodRowCommand
			{
				Server = hdReader.ServerHost,
				StoreName = data.StoreName,
				TimePeriodConfigName = data.TimePeriodConfigName,
				Id = data.Id,
				Name = data.Name,
				StartTime = data.StartTimeUtc,
				EndTime = data.EndTimeUtc ?? DateTime.UtcNow,
				StartTrigger = data.StartTrigger,
				StopTrigger = data.StopTrigger
			};

			foreach (var field in data.InfoFields)
			{
				command.AddInfoField(field.Name, field.Value);
			}

			// Before and after spans are computed separately from the same duration, each with its
			// own mode and value.
			if (settings.UseTimePeriodOffset)
			{
				var duration = command.EndTime.Value - command.StartTime;
				command.PreSpanX = CalculateCommandOffset(duration, settings.OffsetModeBeforeTimePeriod, settings.OffsetValueBeforeTimePeriod);
				command.PostSpanX = CalculateCommandOffset(duration, settings.OffsetModeAfterTimePeriod, settings.OffsetValueAfterTimePeriod);
			}

			return command;
		}

		/// <summary>
		/// Turns an offset setting into a span. Seconds 30 gives 30 s and Hours 2 gives 2 h.
		/// Percentage 10 on a 2 h duration gives 12 min. A mode not listed gives TimeSpan.Zero.
		/// </summary>
		private static TimeSpan CalculateCommandOffset(TimeSpan duration, OffsetMode mode, int offsetValue)
		{
			var offset = TimeSpan.Zero;

			switch (mode)
			{
				case OffsetMode.Seconds:
					offset = TimeSpan.FromSeconds(Convert.ToDouble(offsetValue, CultureInfo.InvariantCulture));
					break;

				case OffsetMode.Minutes:
					offset = TimeSpan.FromMinutes(Convert.ToDouble(offsetValue, CultureInfo.InvariantCulture));
					break;

				case OffsetMode.Hours:
					offset = TimeSpan.FromHours(Convert.ToDouble(offsetValue, CultureInfo.InvariantCulture));
					break;

				case OffsetMode.Percentage:
					// The product is done in double, so a large tick count times the value does
					// not overflow long; the cast truncates any fraction of a tick.
					var ticks = (double)duration.Ticks * offsetValue / 100.0;
					offset = new TimeSpan((long)ticks);
					break;
			}

			return offset;
		}

		/// <summary>
		/// The tree is set to single selection with checkboxes and filtered to views that accept
		/// Focus or Selection commands. Rules are left unchanged when no tree is available.
		/// </summary>
		private void UpdateCommandRuleViewIds(IViewCommander commander)
		{
			var tree = commander.CreateViewTree();
			if (tree == null)
			{
				return;
			}

			tree.MultiSelect = false;
			tree.ShowCheckboxes = true;
			tree.UseCommandTypeFilter = true;
			tree.CommandTypeFilter = ViewCommandType.Focus | ViewCommandType.Selection;

			foreach (var rule in settings.CommandRules)
			{
				// Assigning ids and reading them back keeps only the ids the tree accepted as
				// checked.
				tree.CheckedViewIds = rule.ViewIds;
				rule.ViewIds = tree.CheckedViewIds.ToList();
			}
		}

		/// <summary>
		/// These accessors discard any handler, so subscribing to BeginDrag or EndDrag has no
		/// effect.
		/// </summary>
		public event EventHandler BeginDrag
		{
			add { }
			remove { }
		}

		public event EventHandler EndDrag
		{
			add { }
			remove { }
		}

		/// <summary>
		/// A drag that starts in Live mode pauses the table and sets `dragWasLive`, so the end of
		/// the drag or the drop can resume live updates.
		/// </summary>
		public void HandleBeginDrag()
		{
			dragWasLive = false;
			if (settings.Mode != PlayMode.Live)
			{
				return;
			}

			dragWasLive = true;
			GoPause();
		}

		public void HandleEndDrag()
		{
			if (dragWasLive)
			{
				GoLive();
			}
		}

		/// <summary>
		/// Query mode refuses drops. Otherwise a drop is accepted only when signals may change and
		/// at least one time-period id was found.
		/// </summary>
		private void GridDragOver(object sender, DragEventArgs e)
		{
			SetDragStrings(e.Data);

			if (settings.Mode == PlayMode.Query)
			{
				e.Effect = DragDropEffects.None;
			}
			else if (AllowChangeSignals && dragIds.Count > 0)
			{
				e.Effect = e.AllowedEffect;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		/// <summary>
		/// `dragIds` is rebuilt on every drag-over event. Ids from a ChannelDragObject take
		/// precedence; the host clipboard channel is used only when that object has no ids.
		/// </summary>
		private void SetDragStrings(IDataObject dataObject)
		{
			if (dragIds == null)
			{
				dragIds = new List<String>();
			}
			else
			{
				dragIds.Clear();
			}

			if (!AllowChangeSignals)
			{
				return;
			}

			var data = (ChannelDragObject)dataObject.GetData(typeof(ChannelDragObject));

			if (data != null && data.Ids?.Length > 0)
			{
				foreach (var id in data.Ids)
				{
					AddDragId(id);
				}
				return;
			}

			// Drag pictograms from the symbol tree.
			var channel = host.GetChannelIdFromClipboard(dataObject);
			if (channel != null)
			{
				AddDragId(channel);
			}
		}

		private void AddDragId(string id)
		{
			// Only ids whose type is TimePeriod are collected; other channels are dropped
			// silently.
			if (HdId.GetType(id) == HdId.ArchiveServerDataTypes.TimePeriod)
			{
				dragIds.Add(id);
			}
		}

		private void GridDragDrop(object sender, DragEventArgs e)
		{
			PerformDrop();
		}

		private void PerformDrop()
		{
			if (dragIds.Count <= 0)
			{
				return;
			}

			// With AutoSelectAllLiveIds set, drops are ignored.
			if (settings.AutoSelectAllLiveIds)
			{
				return;
			}

			var newIds = false;
			foreach (string id in dragIds)
			{
				// Ids already present are not added again, and only a real addition counts as new.
				if (!settings.LiveIds.Contains(id))
				{
					newIds = true;
					settings.LiveIds.Add(id);
				}
			}

			if (settings.ShowSignalTree && signalTree != null)
			{
				// The flag suppresses the tree's check-changed handler while the dropped ids are
				// checked from code.
				ignoreSignalTreeCheckChanged = true;
				signalTree.CheckSignalIds(dragIds, false);
				ignoreSignalTreeCheckChanged = false;
			}

			UpdateColumns();
			if (newIds)
			{
				RefreshLive();
			}

			// A drag that began live goes back to live. Otherwise new ids in Pause or Offline mode
			// trigger a fresh pause query.
			if (dragWasLive)
			{
				GoLive();
			}
			else if (newIds)
			{
				if (settings.Mode == PlayMode.Pause || settings.Mode == PlayMode.Offline)
				{
					ExecutePauseQuery();
				}
			}
		}

		public void SaveToXml(XmlTextWriter xmlOut)
		{
			SaveToXml((XmlWriter)xmlOut);
		}

		public void SaveToXml(XmlWriter xmlOut)
		{
			xmlOut.WriteStartElement("TimePeriodsTable");
			// Column layout and sort order are copied into `settings` first, so the XML reflects
			// the grid as currently shown.
			UpdateColumnSettings();
			SaveSortedColumnsToSettings();
			settings.SaveToXml(xmlOut);
			xmlOut.WriteEndElement();
		}

		public void LoadFromXml(XmlNode xmlIn)
		{
			// Expects a TimePeriodsTable child element; the XmlNode indexer yields null when it is
			// missing.
			xmlIn = xmlIn["TimePeriodsTable"];

			settings.LoadFromXml(xmlIn);
			// `force` makes ApplySettings run even when the loaded settings equal the current
			// ones.
			ApplySettings(settings, true);

			if (settings.Mode == PlayMode.Live)
			{
				GoLive();
			}
			else
			{
				UpdateToolbar();
			}
		}

		#region IViewWithProperties Members

		public event DynamicPropertiesEventHandler BeforePropertiesShown;
		public event DynamicPropertiesEventHandler PropertiesShown;
		public event DynamicPropertiesEventHandler PropertiesApplied;

		private void OnShowProperties(object sender, EventArgs e)
		{
			UpdateColumnSettings();
			ShowProperties(this);
		}

		public void ShowProperties(IWin32Window parent)
		{
			BeforePropertiesShown?.Invoke(null, this);

			// The dialog edits a clone, so changes reach the table only through OnApplyProperties.
			// Nodes are built lazily by the factory lambdas, and `propSettings` is reset to null
			// once the dialog closes.
			propSettings = settings.Clone();
			var properties = new GenericViewProperties();
			properties.DefaultHelpTopic = "iPDA_HDTimePeriodTable";
			// Basic node
			var basicNode = properties.AddNode(Resources.TimePeriodsTable, Icons.Gui.All.Images.TableClock(16), null,
				() => new GeneralSettingsControl(propSettings, infoFieldData, hdReader, GetGroupableColumns(), false, bOnlineMode));

			(basicNode as IViewPreferencesNodeWithHelp).HelpTopic = "HdSv_TimePeriod_table_basic_settings";

			PropertiesShown?.Invoke(basicNode, this);

			(properties.AddNode(Resources.Columns, Icons.Gui.All.Images.Columns(16), basicNode, () => new ColumnsSettingsControl(propSettings, infoFieldData, false)) as IViewPreferencesNodeWithHelp).HelpTopic = "HdSv_TimePeriod_table_columns";

			// Command and user-interaction pages are offered only in ICONS and ICONSLIGHT hosts.
			if (hostType == HostType.ICONS || hostType == HostType.ICONSLIGHT)
			{
				(properties.AddNode(Resources.Commands, Icons.Gui.All.Images.Command(16), basicNode, () => new CommandsSettingsControl(propSettings, host, false, ParentGUIDPrefix)) as IViewPreferencesNodeWithHelp).HelpTopic = "HdSv_TimePeriod_table_commands";
			}

			(properties.AddNode(Resources.Visuals, Icons.Gui.All.Images.ColorScheme(16), basicNode, () => new VisualsSettingsControl(propSettings, hdReader, false)) as IViewPreferencesNodeWithHelp).HelpTopic = "HdSv_TimePeriod_table_visuals";

			if (hostType == HostType.ICONS || hostType == HostType.ICONSLIGHT)
			{
				properties.AddUserInteractionNode(propSettings.UserInteractionSettings, basicNode);
			}

			properties.Save += OnApplyProperties;
			var dialog = new ViewPropertiesForm(this, properties, host) { Height = 640 };
			dialog.ShowDialog(parent);
			dialog.Dispose();

			properties.Save -= OnApplyProperties;
			propSettings = null;
		}

		private void OnApplyProperties(object sender, EventArgs e)
		{
			ApplySettings(propSettings);
			PropertiesApplied?.Invoke(null, this);
		}

		#endregion

		/// <summary>
		/// Column and combo state are synced into `settings`, and the live instance is returned,
		/// not a copy.
		/// </summary>
		public TimePeriodsTableSettings GetSettings()
		{
			UpdateColumnSettings();
			settings.Queries = comboQuery.LocalQueries;
			settings.SelectedQuery = comboQuery.SelectedQuery;
			return settings;
		}

		/// <summary>
		/// The query cache is dropped before the equality check, so even an unchanged call with a
		/// null query clears it.
		/// </summary>
		public void ApplySettings(TimePeriodsTableSettings newSettings, bool force = false)
		{
			// Determine if the HdQuery has changed
			if (newSettings.SelectedQuery == null
				|| settings.SelectedQuery == null
				|| !newSettings.SelectedQuery.Equals(settings.SelectedQuery, true))
			{
				cachedQuery = null;
			}

			// Row limits are read before `settings` is replaced, so ApplyMaxRowSettings runs only
			// when a limit actually changed.
			var prevLiveMaxRows = settings.MaxLiveRows;
			var prevQueryMaxRows = settings.MaxQueryRows;

			if (settings.IsSame(newSettings) && !force)
			{
				return;
			}

			// A clone is stored, so later edits to the caller's object do not leak into the table.
			settings = newSettings.Clone();

			UpdateSelectedRowDisplayStyle(settings.SelectedRowDisplayStyle);

			if (settings.AutoSelectAllLiveIds)
			{
				AutoSelectAllLiveIds();
			}

			if (settings.ShowSignalTree)
			{
				ShowSignalTree();
			}
			else
			{
				HideSignalTree();
			}

			// Idle timer:
			bool idleTimerNeeded = settings.UseMaxIdleTime && settings.MaxIdleTime > 0;
			// The idle timer ticks every second and is created disabled. It is stopped and
			// disposed when idle checking is turned off or MaxIdleTime is zero.
			if (idleTimerNeeded && idleTimer == null)
			{
				idleTimer = new System.Windows.Forms.Timer();
				idleTimer.Tick += OnIdleTimerTick;
				idleTimer.Interval = 1000;
				idleTimer.Enabled = false;
			}
			else if (!idleTimerNeeded && idleTimer != null)
			{
				idleTimer.Stop();
				idleTimer.Dispose();
				idleTimer = null;
			}

			comboQuery.LocalQueries = settings.Queries;
			comboQuery.SelectedQuery = settings.SelectedQuery;

			ApplyTimestampFormat();

			if (prevLiveMaxRows != settings.MaxLiveRows ||
				prevQueryMaxRows != settings.MaxQueryRows)
			{
				ApplyMaxRowSettings();
			}

			UpdateColumns();

			gridView.BeginUpdate();
			gridView.Appearance.HeaderPanel.Font = settings.scaledFont.ActualFont;
			gridView.Appearance.HeaderPanel.BackColor = settings.BackColor;
			gridView.Appearance.HeaderPanel.ForeColor = settings.ForeColor;
			gridView.Appearance.Row.Font = settings.scaledFont.ActualFont;
			gridView.Appearance.Row.BackColor = settings.BackColor;
			gridView.Appearance.Row.ForeColor = settings.ForeColor;
			gridView.Appearance.Empty.Font = settings.scaledFont.ActualFont;
			gridView.Appearance.Empty.BackColor = settings.BackColor;
			gridView.Appearance.Empty.ForeColor = settings.ForeColor;
			gridView.Appearance.VertLine.BackColor = settings.GridColor;
			gridView.Appearance.HorzLine.BackColor = settings.GridColor;
			gridView.EndUpdate();

			UpdateAutoSelectNewRowButton();

			RefreshLive();

			// Offline mode with a connection switches to live. Any mode other than Offline and
			// Query switches to offline when there is no connection.
			if (settings.Mode == PlayMode.Offline && bOnlineMode)
			{
				GoLive();
			}
			else if (settings.Mode != PlayMode.Offline
				&& settings.Mode != PlayMode.Query && !bOnlineMode)
			{
				GoOffline();
			}

			if (settings.Mode == PlayMode.Pause || settings.Mode == PlayMode.Offline)
			{
				ExecutePauseQuery();
			}

			if (settings.Mode == PlayMode.Query)
			{
				RefreshQuery(false);
			}

			// When hiding is not allowed, ShowTable is forced to true, so saved settings never
			// hide the table.
			if (allowHideTable)
			{
				ShowTable(settings.ShowTable);
			}
			else
			{
				settings.ShowTable = true;
			}
		}

		private void ApplyTimestampFormat()
		{
			var timeFormat = new qualelia.View.HdQueries.TimeFormatter
			{
				ShowDate = settings.ShowDate,
				ShowShortYear = settings.ShowShortYear,
				ShowMilliseconds = settings.ShowMilliseconds
			};

			// The full format sets the cell display, and the time-only format sets the calendar's
			// time part; the edit masks use fixed formatter strings.
			string fullFormat = timeFormat.GetFullCustomFormatString();
			string timeFormatString = timeFormat.GetTimeCustomFormatString();
			timestampEdit.DisplayFormat.FormatString = fullFormat;
			timestampEdit.DisplayFormat.FormatType = FormatType.Custom;
			timestampEdit.EditMask = TimeFormatter.FormatString;
			timestampEdit.CalendarTimeProperties.DisplayFormat.FormatString = timeFormatString;
			timestampEdit.CalendarTimeProperties.DisplayFormat.FormatType = FormatType.Custom;
			timestampEdit.CalendarTimeProperties.EditMask = TimeFormatter.DefaultTimeFormatString;
		}

		private void ApplyMaxRowSettings()
		{
			// Both sets are trimmed to their limit from the newest end. For example, 120 live rows
			// with a limit of 100 start the kept range at position 19.
			queryMaxCount = settings.MaxQueryRows;

			lock (dataLock)
			{
				// Update live lists
				if (liveDataSet.Count > settings.MaxLiveRows)
				{
					liveDataSet = new OrderedSet<TimePeriodData>(
						liveDataSet.RangeFrom(liveDataSet[liveDataSet.Count - settings.MaxLiveRows - 1], true),
						new LiveTimePeriodDataComparer());
				}
				liveDataList = new TimePeriodDataSource(liveDataSet);

				if (queryDataSet.Count > settings.MaxQueryRows)
				{
					// The query set is rebuilt without the live comparer, unlike the live set
					// above.
					queryDataSet = new OrderedSet<TimePeriodData>(
						queryDataSet.RangeFrom(queryDataSet[queryDataSet.Count - settings.MaxQueryRows - 1], true));
				}
				queryDataList = new TimePeriodDataSource(queryDataSet);

				// Pending add and remove batches refer to the replaced sets and are discarded.
				dataToAdd = null;
				dataToRemove = null;
			}

			if (settings.Mode == PlayMode.Live)
			{
				// Only Live and Query modes rebind the grid; other modes keep their current
				// source.
				gridControl.DataSource = liveDataList;
			}
			else if (settings.Mode == PlayMode.Query)
			{
				gridControl.DataSource = queryDataList;
			}

			gridView.VertScrollVisibility = ScrollVisibility.Auto;
			// A live list below its limit is refilled through RefreshLive.
			if (liveDataList.Count < settings.MaxLiveRows)
			{
				RefreshLive();
			}
		}
	}
}
