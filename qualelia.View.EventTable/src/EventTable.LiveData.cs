/*
 * Feeds the event table from an HD reader's event manager in live, alarm and query modes.
 * UpdateLiveSubsets turns the configured ids into per-store LiveStoreData entries in liveData and
 * alarmData. The advance timer then walks each entry from needing a subset, to waiting for one, to
 * sending a time-range request. Responses are merged under dataLock into event sets and staged in
 * dataToAdd and dataToRemove for the grid. Reader callbacks (advance stamps, new subset ids,
 * updated or added dynamic signals) change the same dictionaries, and live events can queue
 * per-rule auto commands that a separate timer later sends through the host's view commander.
 */
using DevExpress.Data.Extensions;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Selection;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.BarCode;
using qualelia.Client.View;
using qualelia.Data;
using qualelia.Data.Serialization;
using qualelia.HD.Client.Forms;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.HD.Common.Query;
using qualelia.HD.ReaderQuery;
using qualelia.Logging;
using qualelia.View.EventTable.Data;
using qualelia.View.EventTable.Dialogs;
using qualelia.View.HdQueries;
using qualelia.View.SignalPicker;
using qualelia.View.Utility;
using qualelia.View.Utility.Enums;
using qualelia.Utility;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Buffer = System.Buffer;

namespace qualelia.View.EventTable
{
	public partial class EventTable : UserControl, IView3, IView, IDisposable, IViewWithProperties2, IViewWithProperties, ICommandingView, IInteractiveView, IScaledView
	{
		#region Event handlers

		/// <summary>
		/// Blanks the text for null values and for DateTime values whose UTC ticks are at most
		/// DateTime.MinValue.Ticks + 1. Any other value keeps the editor's default text.
		/// </summary>
		private void timestampEdit_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
		{
			if (e.Value == null)
				e.DisplayText = string.Empty;
			else
			{
				DateTime dt = new DateTime();
				if (e.Value is DateTime)
				{
					dt = (DateTime)e.Value;
					if (dt.ToUniversalTime().Ticks <= (DateTime.MinValue.Ticks + 1))
						e.DisplayText = string.Empty;
				}
			}
		}

		/// <summary>
		/// Visible columns are reset for whichever list the grid is bound to, but the columns are
		/// rebuilt according to settings.Mode, so the two checks can disagree if the binding and
		/// the mode are out of step.
		/// </summary>
		private void OnResetColumns(object sender, EventArgs e)
		{
			if (gridView.DataSource == paretoDataList)
				settings.ResetVisibleColumnsParetoMode();
			else
				settings.ResetVisibleColumns();
			settings.ResetSortedColumns(settings.Mode);
			if (settings.Mode == PlayMode.AlarmPareto)
				AddParetoColumns();
			else
				AddLiveColumns();
			contextMenu?.Close();
		}

		/// <summary>
		/// Saved sorting is applied only when it differs from the grid's current SortInfo, which
		/// avoids a needless re-sort. If the grid still has no sort, a default is added: count
		/// descending for the pareto list, otherwise group then stamp, both descending.
		/// </summary>
		private void ApplyColumnSorting()
		{
			if (gridView.DataSource == paretoDataList)
			{
				if (settings.SortedColumnsParetoMode.IsDifferentFrom(gridView.SortInfo))
					settings.SortedColumnsParetoMode.ApplyToGridView(gridView);

				if (gridView.SortInfo.Count == 0)
					gridView.SortInfo.Add(colCount, DevExpress.Data.ColumnSortOrder.Descending);
			}
			else
			{
				if (settings.SortedColumnsLiveMode.IsDifferentFrom(gridView.SortInfo))
					settings.SortedColumnsLiveMode.ApplyToGridView(gridView);
				if (gridView.SortInfo.Count == 0)
				{
					gridView.SortInfo.Add(colGroup, DevExpress.Data.ColumnSortOrder.Descending);
					gridView.SortInfo.Add(colStamp, DevExpress.Data.ColumnSortOrder.Descending);
				}
			}
		}

		/// <summary>
		/// Stores a snapshot of the grid's SortInfo in the pareto or live slot, chosen by the bound
		/// data source, so that ApplyColumnSorting can restore it later.
		/// </summary>
		private void SaveSortedColumnsToSettings()
		{
			var sortedCols = new GridSortedColumns(gridView.SortInfo);
			if (gridView.DataSource == paretoDataList)
			{
				settings.SortedColumnsParetoMode = sortedCols;
			}
			else
			{
				settings.SortedColumnsLiveMode = sortedCols;
			}
		}

		#endregion

		/// <summary>
		/// Clears the cache so that the next GetInfoFieldNames call scans the reader again, for
		/// example after dynamic signals have been added.
		/// </summary>
		private void ResetInfoFieldNames()
		{
			infoFieldNames = null;
		}
		internal IEnumerable<string> GetInfoFieldNames()
		{
			if (infoFieldNames == null)
				infoFieldNames = GetInfoFieldNames(hdReader);
			return infoFieldNames;
		}

		/// <summary>
		/// Collects the float and text field names of every event signal in the allowed Event and
		/// DynEvent stores. The HashSet removes duplicates across stores and signals, and a null
		/// reader gives an empty list.
		/// </summary>
		private static IEnumerable<string> GetInfoFieldNames(IHdReader hdReader)
		{
			HashSet<string> nameSet = new HashSet<string>();

			if (hdReader == null)
				return nameSet.ToList();

			foreach (var store in hdReader.GetAllowedStoreInfos(false, HdStoreType.Event, HdStoreType.DynEvent))
			{
				var dynStore = store as DynEventReaderStore;
				if (dynStore != null)
				{
					hdReader.GetDynEventSubFolder(dynStore.RootFolder, store.Id.StoreName, dynStore.Id.StoreName);
				}
				foreach (HdReaderSignal sig in store.GetSignals(0, -1))
				{
					IEventReaderSignal signal = sig as IEventReaderSignal;
					if (signal != null)
					{
						foreach (var fieldName in signal.FloatFields)
							nameSet.Add(fieldName);
						foreach (var fieldName in signal.TextFields)
							nameSet.Add(fieldName);
					}
				}
			}

			// Sorted with the default string comparer, so the column order is alphabetical and
			// does not depend on store order.
			return nameSet.OrderBy(n => n).ToList();
		}

		/// <summary>
		/// For example, "Temp" becomes "Field_Temp". IsInfoFieldColumn recognises columns by the
		/// same literal prefix, so the two must stay in step.
		/// </summary>
		public static string GetFieldNameWithPrefix(string fieldName)
		{
			return "Field_" + fieldName;
		}

		private static bool IsInfoFieldColumn(GridColumn column)
		{
			if (column == null)
				return false;
			if (string.IsNullOrEmpty(column.FieldName))
				return false;
			if (column.FieldName.StartsWith("Field_"))
				return true;

			return false;
		}

		/// <summary>
		/// Builds the subset for one store and adds its entry to newStoreData, reusing the old
		/// entry object when one exists so its subset and request ids carry over. Returns true if
		/// the entry is new or was reset.
		/// </summary>
		private bool CreateLiveStoreData(string storeName, List<string> ids, bool force, Dictionary<string, LiveStoreData> oldStoreData, Dictionary<string, LiveStoreData> newStoreData)
		{
			List<InfoFieldFilter> filters = null;
			LiveStoreData oldLiveData = null;
			bool bChanged = false;

			// Filters for this store are merged per InfoGroup by OR-ing their InfoValue bits. For
			// example, two filters on group 3 with values 1 and 4 become one filter on group 3
			// with value 5. When filtering is on but no filter names this store, filters is an
			// empty list rather than null.
			if (settings.UseFilters && settings.InfoFieldFilters.Count > 0)
			{
				Dictionary<int, int> infoValueCombis = new Dictionary<int, int>();
				foreach (var filter in settings.InfoFieldFilters)
				{
					if (filter.Stores.Contains(storeName))
					{
						if (infoValueCombis.ContainsKey(filter.InfoGroup))
						{
							infoValueCombis[filter.InfoGroup] |= filter.InfoValue;
						}
						else
							infoValueCombis[filter.InfoGroup] = filter.InfoValue;
					}
				}

				filters = new List<InfoFieldFilter>();
				foreach (var pair in infoValueCombis)
				{
					filters.Add(new InfoFieldFilter(new HashSet<string>{storeName}, pair.Value, pair.Key, string.Empty));
				}
			}

			var newLiveSubset = new EventStoreSubset(storeName, ids, filters);
			oldStoreData?.TryGetValue(storeName, out oldLiveData);
			// A new entry is built around the new subset itself, so the Equals check below resets
			// it only when force is set.
			if (oldLiveData == null)
			{
				bChanged = true;
				oldLiveData = new LiveStoreData(newLiveSubset);
			}

			if (force || !oldLiveData.Subset.Equals(newLiveSubset))
			{
				ResetStoreData(oldLiveData);
				oldLiveData.Subset = newLiveSubset;
				bChanged = true;
			}

			// Dictionary.Add throws on a duplicate key, so each store name may be passed only once
			// per target dictionary.
			newStoreData.Add(storeName, oldLiveData);
			return bChanged;
		}

		/// <summary>
		/// A null signal tree counts as fully checked.
		/// </summary>
		private bool SignalTreeIsFullLiveSubset()
		{
			//needs to be relatively fast since it is called from another method which potentially is called for every signal from the reader store
			return (signalTree == null || signalTree.IsAllChecked());
		}

		/// <summary>
		/// Releases the entry's server-side request and subset and sets both ids to -1.
		/// AdvanceTimerTick treats a SubsetId of -1 as needing a new subset, so the entry is
		/// rebuilt on a later tick.
		/// </summary>
		private void ResetStoreData(LiveStoreData oldLiveData)
		{
			//remove old request
			hdReader.EventManager.CancelRequest(oldLiveData.RequestId);
			oldLiveData.RequestId = -1;
			//remove old subset
			hdReader.EventManager.RemoveSubset(oldLiveData.SubsetId);
			oldLiveData.Subset = null;
			oldLiveData.SubsetId = -1;
		}

		/// <summary>
		/// Maps each store name to its list of ids, where a null list means the whole store.
		/// Returns true when the store count changed or any entry was new or reset.
		/// </summary>
		private bool UpdateLiveSubsets(bool force)
		{
			Dictionary<string, List<string>> tempSubsets = new Dictionary<string,List<string>>();

			//add all checked and available signals
			if (settings.FullLiveSubset)
			{
				foreach (var storeName in hdReader.EventManager.GetStoreNames())
					tempSubsets.Add(storeName, null);
			}
			else
			{
				foreach (var id in settings.LiveIds)
				{
					if (!hdReader.EventManager.SignalExists(id))
						continue;
					string StoreName = HdId.GetStoreName(id);
					string SubId = HdId.GetSubId(id);

					if (!tempSubsets.TryGetValue(StoreName, out var ltemp))
					{
						ltemp = new List<string>();
						tempSubsets.Add(StoreName, ltemp);
					}

					// An asterisk id replaces the store's list with null. Ids seen before it are
					// dropped, and ltemp?.Add makes later ids for that store no-ops, because
					// TryGetValue now yields null. Folder ids are kept whole, and plain ids are
					// reduced to their sub id.
					if (HdId.IsAsteriskId(id))
						tempSubsets[StoreName] = null;
					else if (HdId.IsFolderId(id))
						ltemp?.Add(id);
					else
						ltemp?.Add(SubId);
				}
			}

			//create new subset
			var liveData = new Dictionary<string, LiveStoreData>();
			var alarmData = new Dictionary<string, LiveStoreData>();

			bool bChanged = this.liveData.Count != tempSubsets.Count;

			foreach (var pair in tempSubsets)
			{
				bChanged |= CreateLiveStoreData(pair.Key, pair.Value, force, this.liveData, liveData);
			}

			// Alarm entries exist only for stores that GetDynEventStoreNames lists, and they use
			// the same id list as the live entries.
			foreach (var pair in tempSubsets)
			{
				if (hdReader.EventManager.GetDynEventStoreNames().Contains(pair.Key))
					bChanged |= CreateLiveStoreData(pair.Key, pair.Value, force, this.alarmData, alarmData);
			}

			//remove old live store data
			foreach (var kvp in this.liveData)
			{
				if (!liveData.ContainsKey(kvp.Key))
					ResetStoreData(kvp.Value);
			}
			foreach (var kvp in this.alarmData)
			{
				if (!liveData.ContainsKey(kvp.Key))
					ResetStoreData(kvp.Value);
			}

			// The fields are swapped only after dropped entries have released their requests.
			// Carried-over entries are the same objects, so their pending request state survives.
			this.liveData = liveData;
			this.alarmData = alarmData;

			return bChanged;
		}

		/// <summary>
		/// Time progress per store is recorded by hdReader_Advance; AdvanceTime itself does
		/// nothing.
		/// </summary>
		public TimeSpan UpdateTime { get { return TimeSpan.FromMinutes(1); } }

		public void AdvanceTime(long timeRef, bool bTimeResync)
		{
		}

		/// <summary>
		/// Names and stamps are paired by index, stopping at the shorter list. A store present in
		/// both dictionaries gets the stamp in both, and that stamp becomes the upper bound of its
		/// next request.
		/// </summary>
		private void hdReader_Advance(IList<string> storeNames, IList<long> stamps)
		{
			for (int i = 0 ; i < storeNames.Count && i < stamps.Count ; i++)
			{
				if (liveData.TryGetValue(storeNames[i], out LiveStoreData storeData))
				{
					storeData.AdvanceTime = stamps[i];
				}
				if (alarmData.TryGetValue(storeNames[i], out storeData))
				{
					storeData.AdvanceTime = stamps[i];
				}
			}
		}

		/// <summary>
		/// Callback from AddSubset. The id is written to the live entry and to the alarm entry of
		/// the store, whichever exist. If neither exists, the store was dropped while the subset
		/// was pending, so the subset is removed again.
		/// </summary>
		private void OnNewSubsetId(string storeName, int newSubsetId)
		{
			bool liveFound = liveData.TryGetValue(storeName, out var storeData);
			if (liveFound)
				storeData.SubsetId = newSubsetId;

			if (alarmData.TryGetValue(storeName, out storeData))
			{
				storeData.SubsetId = newSubsetId;
				return;
			}
			else if (!liveFound) //no store modes but signals for store are removed
			{
				// subset changed and store not found -> remove subset
				hdReader.EventManager.RemoveSubset(newSubsetId);
			}
		}

		/// <summary>
		/// Pareto entries send their request as soon as the subset id arrives, rather than waiting
		/// for the timer.
		/// </summary>
		private void OnNewParetoSubsetId(string storeName, int newSubsetId)
		{
			if (paretoData.TryGetValue(storeName, out LiveStoreData storeData))
				storeData.SubsetId = newSubsetId;
			SendParetoRequest(newSubsetId);
		}

		/// <summary>
		/// SubsetId -1 means a subset is needed, -2 means an AddSubset call is pending, and values
		/// of 0 or more are valid ids. A subset with a non-null but empty id list never gets a
		/// subset, while a null list asks for the whole store.
		/// </summary>
		private void AdvanceTimerTick(bool isAlarm, Dictionary<string, LiveStoreData> storeDataDict)
		{
			if (isAlarm && !SupportsAlarms())
				return;

			foreach (var liveData in storeDataDict.Values)
			{
				//we need subset before the request
				if (liveData.SubsetId == -1) //need new subset
				{
					if (liveData.Subset.EventIds == null || liveData.Subset.EventIds.Count > 0)
					{
						liveData.SubsetId = -2;
						hdReader.EventManager.AddSubset(liveData.Subset, OnNewSubsetId);
					}
				}
				else if (liveData.SubsetId >= 0 && liveData.RequestId == -1) //new request if valid (>=0) subset and no current request
				{
					// The range covers everything after the last received event up to the advance
					// stamp. For example, ReceiveTime 1000 and AdvanceTime 5000 give 1001..5000.
					// Equal times, or an AdvanceTime still at DateTime.MaxValue.Ticks, leave the
					// range invalid, so no request is sent this tick.
					TimeRangeUtc range = TimeRangeUtc.Invalid;
					if (liveData.AdvanceTime != DateTime.MaxValue.Ticks)
					{
						if (liveData.ReceiveTime < liveData.AdvanceTime)
						{
							range = new TimeRangeUtc(liveData.ReceiveTime + 1, liveData.AdvanceTime, true);
						}
						else if (liveData.ReceiveTime > liveData.AdvanceTime)
						{
							//reset receive time back to advance time for proper range detection upon next request after a time jump (e.g. during playback)
							liveData.ReceiveTime = liveData.AdvanceTime;
						}
					}

					if (range.IsValid())
					{
						if (isAlarm)
						{
							// The last argument is true only when the range starts above
							// DateTime.MinValue.Ticks + 1, which is 1. With ReceiveTime 0 the
							// range starts at tick 1, so the first alarm request passes false, and
							// ReceiveTime then jumps to AdvanceTime.
							liveData.RequestId = hdReader.EventManager.AddAlarmLiveRequest(liveData.SubsetId, range, range.StartTicks > (DateTime.MinValue.Ticks + 1));
							if (liveData.ReceiveTime == 0)
								liveData.ReceiveTime = liveData.AdvanceTime;
						}
						else
						{
							liveData.RequestId = hdReader.EventManager.AddLiveRequest(liveData.SubsetId, range, settings.MaxRows);
						}
						// LiveResponse creates auto commands only for entries whose range did not
						// start at TimeRangeUtc.Infinite.StartTicks.
						liveData.AllowAutoCommands = range.StartTicks != TimeRangeUtc.Infinite.StartTicks;
						// RequestId stays set after sending, so this entry gets no new request
						// while it is not -1.
						hdReader.EventManager.SendRequest(liveData.RequestId, Response);
					}
				}
			}
		}

		/// <summary>
		/// Nothing is requested while the reader is disconnected. Live stores are served before
		/// alarm stores on each tick.
		/// </summary>
		private void OnAdvanceTimerTick(object sender, EventArgs e)
		{
			if (!hdReader.IsConnected())
				return;

			AdvanceTimerTick(false, liveData);
			AdvanceTimerTick(true, alarmData);
		}

		/// <summary>
		/// Builds a single-store query covering startTicks..endTicks and returns the event
		/// manager's request id, limited to settings.MaxRows. One id is set directly as its sub id;
		/// any other count, including zero, goes through SetHdIds.
		/// </summary>
		private int CreateQueryEvent(string storeName, List<String> ids, long startTicks, long endTicks)
		{
			MultiEventQuery events = new MultiEventQuery(string.Empty, string.Empty);
			var range = new TimeRangeUtc(startTicks, endTicks, true);
			events.Range = new QueryRange(true, false, range, QueryRange.RangeUnit.Week);
			EventQuery evQuery = new EventQuery();
			evQuery.Events = new qualelia.HD.Common.Query.MultiExpression();

			evQuery.Event.StoreName = storeName;
			if (ids.Count == 1)
				evQuery.Event.Id = HdId.GetSubId(ids[0]);
			else
				evQuery.Events.SetHdIds(ids);

			events.Queries.Add(evQuery);

			return hdReader.EventManager.AddQueryRequest(events, settings.MaxRows, false, false);
		}


		/// <summary>
		/// When MarshalAction reports that it has handled the call, this invocation stops.
		/// Otherwise only stores in liveData whose subset includes the signal continue, where a
		/// null EventIds list counts as including every signal.
		/// </summary>
		private void hdReader_SignalDataUpdated(string id)
		{
			if (MarshalAction(() => hdReader_SignalDataUpdated(id)))
				return;

			var storeName = HdId.GetStoreName(id);
			if (liveData.TryGetValue(storeName, out var data))
			{
				//check if signalid is in subset or empty subset implicates full store subset
				if ((data.Subset.EventIds?.Contains(HdId.GetSubId(id)) ?? true) == false)
					return;

				if (data.AdvanceTime != DateTime.MaxValue.Ticks)
				{
					// Re-reads the signal's history up to the advance stamp. The request id goes
					// into RequestIds under dataLock so that LiveResponse can match the reply to
					// this store.
					var requestId = CreateQueryEvent(storeName, new List<string> { id }, 0, data.AdvanceTime);
					lock (dataLock)
					{
						data.RequestIds.Add(requestId);
					}
					hdReader.EventManager.SendRequest(requestId, Response);
				}
			}
		}

		/// <summary>
		/// Dynamic folders are expanded to their child ids. Returns true as soon as any row in the
		/// live or alarm list has the same store and one of those ids.
		/// </summary>
		private bool CheckRefreshLiveRequired(IEnumerable<HdReaderSignal> updatedSignals, HdReaderStore store)
		{
			HashSet<string> ids = new HashSet<string>(); // all signal ids from the given HdReaderSignal list
			foreach (var sig in updatedSignals)
			{
				if (sig is DynEventFolder dynFolder)
				{
					foreach (var childSig in dynFolder.GetChildSignals())
						ids.Add(childSig.Id);
				}
				else
					ids.Add(sig.Id);
			}

			//check live data
			foreach (var ev in liveDataList)
			{
				if (ev.Store == store.Id.StoreName && ids.Contains(ev.Id))
					return true;
			}

			//check alarm data
			foreach (var ev in alarmDataList)
			{
				if (ev.Store == store.Id.StoreName && ids.Contains(ev.Id))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Decides whether any added signal belongs to this store's live subset. If it does, the
		/// subsets are rebuilt and, when needed, the table is refreshed.
		/// </summary>
		private void hdReader_DynSignalsAdded(HdReaderStore store, IEnumerable<HdReaderSignal> signals)
		{
			if (MarshalAction(() => hdReader_DynSignalsAdded(store, signals)))
				return;

			if (!signals.Any())
				return;

			if (liveData.TryGetValue(store.Id.StoreName, out var data))
			{
				Dictionary<(string, int), int> filterDict = null;
				if (data.Subset.Filters != null)
					filterDict = InfoFieldFilter.CalcMasksFromFilters(data.Subset.Filters);
				var filteredIds = new List<string>();
				foreach (var sig in signals)
				{
					// An entry with neither EventIds nor Filters takes every signal. Otherwise a
					// non-folder signal counts only if its id is listed explicitly.
					if (data.Subset.EventIds != null || data.Subset.Filters != null) // otherwise no need to filter
					{
						const char PathSeparator = '\\';
						if (sig is DynEventFolder folder)
						{
							// Walks the folder path one prefix at a time; for example, "A\B"
							// checks the folder ids for "A" and then "A\B". A matching prefix, or
							// a null EventIds list, takes every folder signal that passes the info
							// filters. Signals can be added once per matching prefix, which is
							// harmless because filteredIds is only tested for emptiness.
							string[] pathInY = folder.Path?.Split(PathSeparator);
							if (pathInY != null)
							{
								// go from root folder to specified folder
								string relativePathInY = string.Empty;
								bool bFoundFolderId = false;
								foreach (string pathElement in pathInY)
								{
									relativePathInY += string.IsNullOrEmpty(relativePathInY) ? pathElement : PathSeparator + pathElement;
									var folderId = HdId.GetFolderId(store.Id.ServerHost, store.Id.StoreName, relativePathInY);

									if (data?.Subset.EventIds?.Contains(folderId) ?? true)
									{
										// take all signals within this folder (or subfolder)
										foreach (var subSig in folder.Signals)
										{
											// A signal's ParentFolder is filled in only when it is
											// null, before it is tested against the filters.
											subSig.ParentFolder ??= folder;
											if (data.Subset.Filters == null || HdSignalTree.HdTreeNodes.TestInfoFieldFilters(subSig, store, filterDict))
												filteredIds.Add(subSig.Id);
										}

										bFoundFolderId = true;
									}
								}

								// if no folderId was found within signals EventIds, then take signals themselves
								if (!bFoundFolderId)
								{
									foreach (var subSig in folder.Signals)
									{
										if (!bFoundFolderId && data?.Subset?.EventIds?.Contains(subSig.Id) == true)
											filteredIds.Add(subSig.Id);
									}
								}
							}
						}
						else if (data?.Subset?.EventIds?.Contains(sig.Id) == true)
							filteredIds.Add(sig.Id);
					}
					else
						filteredIds.Add(sig.Id);
				}
				// No added signal matches this store's subset, so nothing is rebuilt.
				if (filteredIds.Count == 0)
					return;

				//trigger new request for updated subsets                   
				UpdateLiveSubsets(true);

				//check if new signal is part of current table
				if (CheckRefreshLiveRequired(signals, store))
				{
					//recreate subset -> no need to remove subset since stores are removed upon disconnect
					RefreshLive();
				}
				// The cached field names are cleared so that fields of the new signals appear when
				// the columns are rebuilt.
				ResetInfoFieldNames();
				UpdateColumns();
			}
		}

		/// <summary>
		/// The timer disables itself on each tick. Early returns before the commander lookup leave
		/// the queued commands in place, while a missing commander discards them.
		/// </summary>
		private void OnAutoCommandTimerTick(object sender, EventArgs e)
		{
			autoCommandTimer.Enabled = false;

			if (dictAutoCommands.Count == 0)
				return;

			//bail if we don't even have a parent
			if (ParentForm == null)
				return;

			//Don't fire if we are not even visible
			if (!settings.AutoTriggerInvisibleTable && !Visible)
				return;

			//Try host
			var viewCommander = host.GetService(typeof(IViewCommander)) as IViewCommander;
			if (viewCommander == null)
			{
				lock (dataLock)
				{
					//clear to prevent mem leak
					dictAutoCommands.Clear();
				}
				return;
			}

			// The queue is copied and cleared under dataLock, and the commands are sent outside
			// the lock in ascending stamp order. Both the view ids and the focus id get
			// ParentGUIDPrefix, and a command whose rule index has no rule is dropped.
			List<KeyValuePair<int, Client.View.EventRowCommand>> cmdList;
			lock (dataLock)
			{
				cmdList = new List<KeyValuePair<int, Client.View.EventRowCommand>>(dictAutoCommands.Count);
				foreach (var pair in dictAutoCommands)
				{
					cmdList.Add(pair);
				}
				dictAutoCommands.Clear();
			}
			//create commands
			cmdList.Sort((x, y) => (x.Value.Stamp.CompareTo(y.Value.Stamp)));
			foreach (var cmd in cmdList)
			{
				if (settings.CommandRules.TryGetValue(cmd.Key, out var commandRule))
				{
					// Prefix the rule's view ids with the parent's GUID prefix
					var viewIdList = new List<string>(commandRule.ViewIds);
					for (int i = 0; i < viewIdList.Count; i++)
					{
						viewIdList[i] = ParentGUIDPrefix + viewIdList[i];
					}
					
					viewCommander.SendCommand(cmd.Value, viewIdList, ParentGUIDPrefix + commandRule.FocusViewId, null);
				}
			}
		}

		/// <summary>
		/// Only responses for the current queryRequestId are used. A final response with no events
		/// finalises at once, while an error sets the status and stops without finalising.
		/// </summary>
		private void QueryResponse(EventResponse response)
		{
			if (response == null)
				return;

			if (IsDisposed)
				return;

			if (!(queryRequestId == response.RequestId))
				return;

			// handle null response
			if (response.Events == null && response.Final)
			{
				FinalizeQuery(response.RequestId);
				return;
			}

			if (!string.IsNullOrEmpty(response.Error))
			{
				SetErrorStatus(response.Error);
				UpdateQueryState(false);
				return;
			}

			lock (dataLock)
			{
				//set up lists
				if (dataToAdd == null)
					dataToAdd = new List<EventReaderData>();
				if (dataToRemove == null)
					dataToRemove = new List<EventReaderData>();

				//process response
				if (response.Events != null)
				{
					foreach (var data in response.Events)
					{
						// Keeps at most queryMaxCount events. With a full set, an event is taken
						// only if it compares greater than GetFirst, so the smallest events are
						// the ones dropped. dataToAdd and dataToRemove may still hold earlier
						// changes the grid has not yet taken; they are set back to null when
						// empty.
						if (queryDataSet.Count < queryMaxCount ||
							queryDataSet.GetFirst().CompareTo(data) < 0)
						{
							if (queryDataSet.TryAdd(data))
								dataToAdd.Add(data);
						}
					}
				}

				// remove old events
				while (queryDataSet.Count > queryMaxCount)
				{
					var ev = queryDataSet.RemoveFirst();
					dataToRemove.Add(ev);
				}

				//clean up
				if (dataToAdd.Count == 0)
					dataToAdd = null;
				if (dataToRemove.Count == 0)
					dataToRemove = null;
			} //lock (dataLock)

			//act on response
			if (response.Final)
				FinalizeQuery(response.RequestId);
		}

		/// <summary>
		/// Records the finished request id on the UI side before the grid is refreshed.
		/// </summary>
		private void FinalizeQuery(int requestId)
		{
			if (MarshalAction(() => FinalizeQuery(requestId)))
				return;

			lastFinalizedQueryRequestId = requestId;
			RefreshGrid(true);
		}

		/// <summary>
		/// The owning live entry is found by its main request or by the extra RequestIds added in
		/// hdReader_SignalDataUpdated. Unknown ids return before the lists are touched. Exceptions
		/// are logged and not rethrown.
		/// </summary>
		private void LiveResponse(EventResponse response)
		{
			if (response.Events == null)
				return;

			try
			{
				bool bAutoCommands = false;
				lock (dataLock)
				{
					var storeData = liveData.Values.FirstOrDefault(
						l => (l.RequestId == response.RequestId || l.RequestIds.Contains(response.RequestId)));

					if (storeData == null)
						return;

					var allLiveCommands = new List<EventReaderData>();

					//set up lists
					dataToAdd ??= new List<EventReaderData>();
					dataToRemove ??= new List<EventReaderData>();

					//calculate receive time
					var lastEventReceived = storeData.ReceiveTime;

					//process response
					foreach (var data in response.Events)
					{
						// TryAdd skips events already held. ReceiveTime moves to the largest
						// UtcTicks among newly added events, so the next range starts after it,
						// and the set is then trimmed to settings.MaxRows.
						if (liveDataSet.TryAdd(data))
						{
							allLiveCommands.Add(data);
							dataToAdd.Add(data);
							lastEventReceived = Math.Max(lastEventReceived, data.UtcTicks);
						}
					}

					// remove old events
					while (liveDataSet.Count > settings.MaxRows)
					{
						var ev = liveDataSet.RemoveFirst();
						dataToRemove.Add(ev);
					}

					//clean up
					if (dataToAdd.Count == 0)
						dataToAdd = null;
					if (dataToRemove.Count == 0)
						dataToRemove = null;

					storeData.ReceiveTime = lastEventReceived;

					// Auto commands come only from new events in Live mode, for entries that allow
					// them, and only when CommandAll is off.
					if (!settings.CommandAll && storeData.AllowAutoCommands && settings.Mode == PlayMode.Live && allLiveCommands.Count > 0)
						bAutoCommands = CreateAutoCommands(allLiveCommands);
				} //lock (dataLock)

				//act on response				
				if ((settings.Mode == PlayMode.Live) || (settings.Mode == PlayMode.Alarm))
					SetStatus(response.Error);

				if (bAutoCommands)
					RestartAutoCommandTimer();
			}
			catch (Exception ex)
			{
				qualelia.Logging.garroVik.DebugFormat("Unexpected error in LiveResponse: {0}", ex);
			}
		}

		/// <summary>
		/// Events are sorted in reverse of EventReaderData.CompareTo order, so each auto-trigger
		/// rule takes the first match in that order. It is queued under the rule's index only if it
		/// is newer than the command already queued. For example, a queued stamp of 500 blocks a
		/// match at 400. Returns true if anything was queued.
		/// </summary>
		private bool CreateAutoCommands(List<EventReaderData> liveCmdList)
		{
			var bRet = false;

			List<CommandRule> rules = settings.CommandRules;
			liveCmdList.Sort((x, y) => (x.CompareTo(y) * -1));
			for (int ruleId = 0; ruleId < rules.Count; ruleId++)
			{
				var rule = rules[ruleId];
				if (rule.AutoTrigger)
				{
					foreach (var data in liveCmdList)
					{
						if (rule.AppliesTo(data))
						{
							dictAutoCommands.TryGetValue(ruleId, out var existingCmd);
							if ((existingCmd != null) && (existingCmd.Stamp.Ticks >= data.UtcTicks))
								break;
							dictAutoCommands[ruleId] = CreateCommand(data);
							bRet = true;

							//Now move to next command
							break;
						}
					}
				}
			}

			return bRet;
		}

		/// <summary>
		/// Snapshots the alarm dictionary under dataLock and sorts it outside the lock. The grid is
		/// rebound only if it was already showing the previous alarm list.
		/// </summary>
		private void RefreshAlarms()
		{
			if (MarshalAction(RefreshAlarms))
				return;
			EventDataSource<EventReaderData> alarmDataList;
			lock (dataLock)
			{
				alarmDataList = new EventDataSource<EventReaderData>(alarmDataDict.Values);
			}
			alarmDataList.Sort();

			bool oldListIsAlarmList = ReferenceEquals(gridControl.DataSource, this.alarmDataList);
			this.alarmDataList = alarmDataList;
			if (oldListIsAlarmList)
				gridControl.DataSource = this.alarmDataList;
		}
		/// <summary>
		/// For example, store "S1" and id "A" give "S1/A".
		/// </summary>
		private static string GetAlarmKey(string store, string id) { return store + "/" + id; }
	}
}
