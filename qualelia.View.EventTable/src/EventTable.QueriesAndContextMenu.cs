/*
 * Handles the event table's query, Pareto and offline modes, plus its grid mouse actions and
 * right-click menu. GoQuery and GoPareto both cancel what is outstanding and empty the buffers
 * they own under dataLock. They then point the grid at those buffers, check the input, and
 * register requests with hdReader.EventManager, whose callbacks (QueryResponse,
 * OnNewParetoSubsetId, ResponsePareto) deliver the results. Request ids are kept in queryRequestId
 * and paretoRequestIds, and subset ids in the store data entries, so the abort methods and the
 * connection handler can cancel them later. Virtual members such as LimitedRange,
 * AllStoresAvailable and ExecuteOfflineQuery let a derived host limit or replace this behaviour.
 */
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia.Client.Command;
using qualelia.Client.View;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.Logging;
using qualelia.Utility;
using qualelia.View.EventTable.Data;
using qualelia.View.EventTable.Dialogs;
using qualelia.View.EventTable.Properties;
using qualelia.View.HdQueries;
using qualelia.View.HdQueries.Dialogs;
using qualelia.View.Utility;
using qualelia.View.Utility.Enums;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace qualelia.View.EventTable
{
    public partial class EventTable : UserControl, IView3, IViewWithProperties2
    {
        /// <summary>
        /// Runs a one-shot or paused query. Validation failures stop before any request is sent,
        /// but the grid, toolbar and columns are still reset below, so the view shows the emptied
        /// state with the error text. bFormAllowed false turns a query needing user input into an
        /// error instead of a dialog.
        /// </summary>
        private void GoQuery(IMultiHdQuery? query, PlayMode mode, bool bFormAllowed = true)
        {
            idleTimer?.Start();
            advanceTimer.Enabled = false;
            cachedQuery = null;//force initial query
            PlayMode modeOld = mode;
            settings.Mode = mode;
            // Cancels the earlier request before the shared buffers are emptied, so that request
            // is not left running for buffers that are now cleared.
            AbortQuery();
            lock (dataLock)
            {
                queryDataList.Clear();
                queryDataSet.Clear();
                dataToAdd = null;
                dataToRemove = null;
            }
            gridControl.DataSource = queryDataList;
            InitStatus();
            pauseDataSet = null;
            pauseDataList = null;

            // A null query falls through to the current time. Only a FromTo range supplies its own
            // stop time as the pause point.
            if (query?.Range.FromTo ?? false)
            {
                pauseTime = query.Range.Range.StopTimeUtc;
            }
            else
            {
                pauseTime = DateTime.UtcNow;
            }

            // Pause mode is bounded by MaxRows; every other mode passed in uses MaxQueryRows.
            queryMaxCount = mode == PlayMode.Pause
                ? settings.MaxRows
                : settings.MaxQueryRows;

            if (settings.AutoClearFilter || modeOld == PlayMode.AlarmPareto)
                ((ColumnView)gridView).ClearColumnsFilter();
            bool bValid = true;
            IMultiHdQuery? useQuery = null;

            // The checks run in order and only the first failing one sets the status. Each branch
            // that leaves bValid true assigns useQuery, so later code can use it without a null
            // check.
            if (query is null)
            {
                bValid = false;
                SetErrorStatus(Properties.Resources.NoQuerySelection);
            }
            else if (query.Queries == null || query.Queries.Count == 0)
            {
                bValid = false;
                SetErrorStatus(Properties.Resources.EmptyQuerySelection);
            }
            else if (!AllStoresAvailable(query))
            {
                bValid = false;
                SetErrorStatus(Properties.Resources.QueryUsesUnavailableStore);
            }
            else if (query.Range.IsVariable()
                || (query.ContainsVariables()))
            {
                if (bFormAllowed)
                {
                    var autoTime = query.Range.IsVariable();
                    if (autoTime)
                    {
                        //there is another selected query causing a dialog that we can reuse
                        var other = lastVariableMeqs.FirstOrDefault(q => q.Equals(query, false));
                        // If a remembered query compares equal under Equals(query, false), it
                        // replaces the selected one. The clone handed to the dialog is then taken
                        // from that remembered entry.
                        if (other != null)
                            query = other;
                    }
                    // The dialog and ResolveVariables work on a clone, so the query object passed
                    // in is not changed by them.
                    useQuery = query.Clone();
                    bool limitTimeRange = false;
                    if (hostType == HostType.ClientTrend)
                    {
                        // The base LimitedRange is (1, 0), so this test passes only when a derived
                        // host supplies a range whose start lies before its stop.
                        if (LimitedRange.StartTicks < LimitedRange.StopTicks)
                        {
                            var range = useQuery.Range;
                            range.Range = LimitedRange;
                            useQuery.Range = range;
                            limitTimeRange = true;
                        }
                    }
                    //ask for variables
                    using (QueryVariablesForm f = new QueryVariablesForm(this, QueryType.Value, useQuery, autoTime, hdReader, limitTimeRange, null))
                    {
                        f.StartPosition = FormStartPosition.CenterScreen;
                        if (f.ShowDialog(this) != DialogResult.OK)
                        {
                            bValid = false;
                            SetErrorStatus(Properties.Resources.NoQueryInput);
                        }
                        else
                        {
                            //remember it
                            lastVariableMeqs.AddFirst(useQuery);
                            // lastVariableMeqs holds the newest entry first and at most 10
                            // entries; adding an eleventh drops the oldest.
                            if (lastVariableMeqs.Count > 10)
                                lastVariableMeqs.RemoveLast();
                            useQuery.ResolveVariables();
                        }
                    }
                }
                else
                {
                    bValid = false;
                    SetErrorStatus(Properties.Resources.QueryRequiresInputFromUserMessage);
                }
            }
            else
            {
                useQuery = query.Clone();
            }

            // useQuery is non-null here whenever bValid is still true, as noted above.
            if (bValid && useQuery.Range.FromTo)
            {
                if (!useQuery.Range.Range.IsValid())
                {
                    bValid = false;
                    SetErrorStatus(Properties.Resources.InvalidQueryRange);
                }
            }

            if (bValid)
            {
                // The cached copy is taken before the trend-host clipping below, so it keeps the
                // range as entered rather than the clipped one.
                cachedQuery = useQuery.Clone();
            }

            // For the trend host the request is clipped to LimitedRange. For example, with a limit
            // of 100..200, an infinite range becomes 100..200 and a FromTo range of 150..300
            // becomes 150..200. A span of 50 becomes 150..200, and a span of 150 gives a start of
            // 50 that is clamped to 100.
            if (bValid && hostType == HostType.ClientTrend)
            {
                if (LimitedRange.StartTicks < LimitedRange.StopTicks)
                {
                    var range = useQuery.Range;
                    if (useQuery.Range.Infinite)
                    {
                        range.Infinite = false;
                        range.FromTo = true;
                        range.Range = LimitedRange;
                        useQuery.Range = range;
                    }
                    else if (useQuery.Range.FromTo)
                    {
                        long start = Math.Max(LimitedRange.StartTicks, range.Range.StartTicks);
                        long end = Math.Min(LimitedRange.StopTicks, range.Range.StopTicks);
                        // Ranges that do not overlap give end <= start. For example, 300..400
                        // against a limit of 100..200 gives a start of 300 and an end of 200,
                        // which is reported as an empty time range.
                        if (end - start > 0)
                        {
                            range.Range = new TimeRangeUtc(start, end);
                            useQuery.Range = range;
                        }
                        else
                        {
                            bValid = false;
                            SetErrorStatus(Properties.Resources.EmptyQueryTimeRange);
                        }
                    }
                    else //FromSpan
                    {
                        // The span is anchored at the limit's stop rather than at the current
                        // time, and it is converted to FromTo so the event manager receives a
                        // fixed window.
                        long end = LimitedRange.StopTicks;
                        long start = end - range.Span.Ticks;
                        start = Math.Max(start, LimitedRange.StartTicks);
                        if (end - start > 0)
                        {
                            range.FromTo = true;
                            range.Range = new TimeRangeUtc(start, end);
                            useQuery.Range = range;
                        }
                        else
                        {
                            bValid = false;
                            SetErrorStatus(Properties.Resources.EmptyQueryTimeRange);
                        }
                    }
                }
            }
            gridView.ClearSelection();
            gridView.OptionsSelection.MultiSelect = true;
            // With grouping the focus goes to -1, which in DevExpress grids is the first group row
            // rather than the first data row.
            gridView.FocusedRowHandle = (settings.UseGrouping) ? -1 : 0;
            UpdateToolbar();
            AddLiveColumns();
            UpdateColumnAutoWidth();
            ShowSignalTree(mode != PlayMode.Query);

            // Everything after this point needs a valid, fully resolved query.
            if (!bValid)
                return;

            // The query is cast to MultiEventQuery; an object of any other IMultiHdQuery type
            // would throw an InvalidCastException here.
            queryRequestId = hdReader.EventManager.AddQueryRequest((MultiEventQuery)useQuery, queryMaxCount);

            // The buffers are emptied again right before SendRequest, once the new request id is
            // stored.
            lock (dataLock)
            {
                queryDataList.Clear();
                queryDataSet.Clear();
                dataToAdd = null;
                dataToRemove = null;
            }

            UpdateQueryState(true);
            // QueryResponse receives the results for queryRequestId. queryExecuted keeps its own
            // clone of the query that was actually sent, clipping included.
            hdReader.EventManager.SendRequest(queryRequestId, QueryResponse);
            queryExecuted = useQuery.Clone();
            UpdataExtraFooterLabels();
        }

        /// <summary>
        /// -1 is the marker for no outstanding request. Resetting it makes a second call do
        /// nothing.
        /// </summary>
        private void AbortQuery()
        {
            if (queryRequestId < 0)
                return;
            hdReader.EventManager.CancelRequest(queryRequestId);
            queryRequestId = -1;
        }

        /// <summary>
        /// The base accepts every query; a derived host can override this to report stores it
        /// cannot reach.
        /// </summary>
        protected virtual bool AllStoresAvailable(IMultiHdQuery mq)
        {
            return true;
        }

        /// <summary>
        /// Builds the alarm Pareto view. With bShowForm the dialog first stores range, alarm filter
        /// and signal choice in settings; otherwise the stored settings are reused. One subset is
        /// built per store and one Pareto request per subset.
        /// </summary>
        private void GoPareto(bool bShowForm)
        {
            // When MarshalAction takes the call it re-invokes this method itself, so the current
            // invocation stops here.
            if (MarshalAction(() => { GoPareto(bShowForm); }))
                return;

            idleTimer?.Start();
            try
            {
                if (bShowForm)
                {
                    if (hostType == HostType.ClientTrend)
                    {
                        // The trend host seeds the dialog with its own limited range.
                        settings.ParetoRange.Range = LimitedRange;
                    }
                    using (FormPareto f = new FormPareto(this, hostType, LimitedRange, settings, hdReader))
                    {
                        if (f.ShowDialog(this) != DialogResult.OK)
                            return;
                        settings.ParetoRange = f.GetRange();
                        settings.ParetoAlarmsOnly = f.AlarmsOnly;
                        var signalIds = f.GetSelectedSignalIds();
                        // A null list from the dialog means that the live signals are used;
                        // ParetoSignals is then emptied so it holds no stale ids.
                        if (signalIds == null)
                        {
                            //use the Live signals
                            settings.ParetoUseLiveSignals = true;
                            settings.ParetoSignals.Clear();
                        }
                        else
                        {
                            settings.ParetoUseLiveSignals = false;
                            settings.ParetoSignals = signalIds;
                        }
                    }
                }

                PlayMode oldMode = settings.Mode;
                settings.Mode = PlayMode.AlarmPareto;
                lock (dataLock)
                {
                    paretoDataList.Clear();
                    paretoDataSet.Clear();
                }

                // The condition is the reverse of GoQuery's: the filter is always cleared when
                // coming from another mode, and within Pareto mode only with AutoClearFilter.
                if (settings.AutoClearFilter || oldMode != PlayMode.AlarmPareto)
                    ((ColumnView)gridView).ClearColumnsFilter();
                gridControl.DataSource = paretoDataList;
                AbortParetoQuery();
                InitStatus();
                gridView.ClearSelection();
                gridView.OptionsSelection.MultiSelect = true;
                gridView.FocusedRowHandle = (settings.UseGrouping) ? -1 : 0;
                UpdateToolbar();
                gridView.ClearGrouping();
                AddParetoColumns();
                ShowSignalTree(false);

                // This is the same dictionary as paretoData, emptied by AbortParetoQuery above.
                // CreateLiveStoreData receives it as its last argument, and its entry count
                // afterwards shows whether any store data was created.
                var paretoDataOld = paretoData;
                // setup the data subsets
                if (settings.ParetoUseLiveSignals)
                {
                    if (hostType != HostType.ClientTrend)
                    {
                        foreach (var kvp in liveData)
                        {
                            //copy the subsets in case the user changes the live signals during the Pareto request
                            CreateLiveStoreData(kvp.Key, kvp.Value.Subset.EventIds, false, null, paretoDataOld);
                        }
                    }
                    else if (hdReader.StoreFilter != null && hdReader.StoreFilter.Count == 1)
                    {
                        // The trend host takes the live-signal path only when exactly one store is
                        // filtered, and then requests the whole store. With any other filter count
                        // nothing is created, and the empty check below reports a status.
                        var storename = hdReader.StoreFilter.First();
                        //copy the subsets in case the user changes the live signals during the Pareto request
                        CreateLiveStoreData(storename, null, false, null, paretoDataOld);
                    }
                }
                else {
                    //settings.ParetoUseLiveSignals == false
                    Dictionary<string, List<string>?> subsetsByStore = new Dictionary<string, List<string>?>();
                    // Groups the chosen ids per store. Folder ids keep the full id, single ids
                    // keep only the sub-id, and an asterisk id sets the store's list to null,
                    // meaning the whole store. After that, subIds for the store is null, so later
                    // ids of the same store are dropped by the ?. calls and the store stays whole.
                    foreach (string signalId in settings.ParetoSignals)
                    {
                        var store = HdId.GetStoreName(signalId);
                        var subId = HdId.GetSubId(signalId);
                        if (!subsetsByStore.TryGetValue(store, out var subIds))
                        {
                            subIds = new List<string>();
                            subsetsByStore.Add(store, subIds);
                        }
                        if (HdId.IsFolderId(signalId))
                        {
                            subIds?.Add(signalId);
                        }
                        else if (HdId.IsAsteriskId(signalId))
                        {
                            //all signals in store, signal list not necessary
                            subsetsByStore[store] = null;
                        }
                        else //single ids
                        {
                            subIds?.Add(subId);
                        }
                    }

                    foreach (var kvp in subsetsByStore)
                    {
                        CreateLiveStoreData(kvp.Key, kvp.Value, false, null, paretoDataOld);
                    }
                }

                // Nothing was added for any store, so no request can be sent. A null dictionary
                // makes this comparison false and skips the check.
                if (paretoDataOld?.Count == 0)
                {
                    //error creating store data
                    SetParetoStatus(true);
                    return;
                }

                UpdateQueryState(true);

                // send the request(s)
                if (paretoDataOld != null)
                {
                    foreach (var v in paretoDataOld.Values)
                    {
                        // -1 marks a subset not yet registered. It is set to -2 before AddSubset,
                        // so it is neither resubmitted nor sent by the >= 0 branch, and the
                        // request is sent once OnNewParetoSubsetId gets the id. A null EventIds
                        // list means the whole store; an empty list has nothing to count and is
                        // skipped.
                        if (v.SubsetId == -1)
                        {
                            if (v.Subset.EventIds == null || v.Subset.EventIds.Count > 0)
                            {
                                v.SubsetId = -2;
                                hdReader.EventManager.AddSubset(v.Subset, OnNewParetoSubsetId);
                            }
                            //else: this is an empty subset -> skip
                        }
                        else if (v.SubsetId >= 0)
                            SendParetoRequest(v.SubsetId);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and the footer labels are still refreshed afterwards.
                garroVik.Log(Level.Exception, ex);
            }
            UpdataExtraFooterLabels();
        }

        /// <summary>
        /// Cancels every outstanding Pareto request and removes every registered subset from the
        /// event manager. It then empties both collections, so a repeated call finds nothing left
        /// to cancel.
        /// </summary>
        private void AbortParetoQuery()
        {
            foreach (int paretoId in paretoRequestIds)
            {
                hdReader.EventManager.CancelRequest(paretoId);
            }
            paretoRequestIds.Clear();

            foreach (var kvp in paretoData)
            {
                hdReader.EventManager.RemoveSubset(kvp.Value.SubsetId);
            }
            paretoData.Clear();
        }

        /// <summary>
        /// The base range starts after it stops, so the StartTicks &lt; StopTicks checks fail and
        /// Pareto requests report an invalid range unless a derived host overrides this.
        /// </summary>
        protected virtual TimeRangeUtc LimitedRange
        {
            get { return new TimeRangeUtc(1, 0); /*invalid*/ }
        }

        /// <summary>
        /// The base imposes no list; the value is handed unchanged to the query configuration
        /// dialog.
        /// </summary>
        protected virtual List<string>? LimitedStoreNames
        {
            get { return null; }
        }


        /// <summary>
        /// Called once a subset id is known. The mode check drops requests whose subset id arrives
        /// after the view has already left Pareto mode.
        /// </summary>
        private void SendParetoRequest(int subsetId)
        {
            if (settings.Mode != PlayMode.AlarmPareto)
                return;

            TimeRangeUtc range;
            if (hostType != HostType.ClientTrend)
            {
                range = (TimeRangeUtc)settings.ParetoRange;
            }
            else
            {
                if (!LimitedRange.IsValid())
                {
                    SetErrorStatus(Properties.Resources.InvalidParetoRange);
                    return;
                }
                if (settings.ParetoRange.Infinite)
                {
                    range = LimitedRange;
                }
                else if (settings.ParetoRange.FromTo)
                {
                    // The stored FromTo range is intersected with the host limit, and the validity
                    // check below rejects the result.
                    range = TimeRangeUtc.Intersect(settings.ParetoRange.Range, LimitedRange);
                }
                else //from span
                {
                    // Works like GoQuery's span case: a limit of 100..200 and a span of 30 give
                    // 170..200. A span longer than the limit is clamped to the limit's start.
                    long end = LimitedRange.StopTicks;
                    long start = end - settings.ParetoRange.Span.Ticks;
                    start = Math.Max(LimitedRange.StartTicks, start);
                    range = new TimeRangeUtc(start, end);
                }
            }

            if (range.IsValid())
            {
                SetParetoStatus(false);
                int queryId = hdReader.EventManager.AddParetoRequest(subsetId, range, settings.ParetoAlarmsOnly);
                // Each request id is recorded so AbortParetoQuery can cancel it; ResponsePareto
                // receives the result.
                paretoRequestIds.Add(queryId);
                hdReader.EventManager.SendParetoRequest(queryId, ResponsePareto);
            }
            else
            {
                SetErrorStatus(Properties.Resources.InvalidParetoRange);
            }
        }

        /// <summary>
        /// Stops the idle timer so OnIdleTimerTick does not switch back to realtime while offline.
        /// The mode is set again after ExecuteOfflineQuery, so it is Offline afterwards whatever
        /// that call set.
        /// </summary>
        protected void GoOffline()
        {
            idleTimer?.Stop();
            settings.Mode = PlayMode.Offline;

            ExecuteOfflineQuery();
            settings.Mode = PlayMode.Offline;

            gridView.OptionsSelection.MultiSelect = true;

            UpdateToolbar();

            AddLiveColumns();
            SetStatus("");

            ShowSignalTree(true);
        }

        /// <summary>
        /// The base performs no offline query and reports false.
        /// </summary>
        protected virtual bool ExecuteOfflineQuery()
        {
            return false;
        }

        /// <summary>
        /// After a connection change every live and alarm subset is marked unregistered (-1), and
        /// any running request is cancelled and its id reset. The column and toolbar refresh then
        /// reflects the new server.
        /// </summary>
        private void hdReader_ConnectionChanged()
        {
            //clear live data

            foreach (var v in liveData.Values)
            {
                v.SubsetId = -1;
                if (v.RequestId >= 0)
                {
                    hdReader.EventManager.CancelRequest(v.RequestId);
                    v.RequestId = -1;
                }
            }

            foreach (var v in alarmData.Values)
            {
                v.SubsetId = -1;
                if (v.RequestId >= 0)
                {
                    hdReader.EventManager.CancelRequest(v.RequestId);
                    v.RequestId = -1;
                }
            }

            if (comboQuery is not null)
                comboQuery.ServerSourceName = hdReader.ServerHost;

            ResetInfoFieldNames();
            UpdateColumns();
            UpdateToolbar();
        }

        private bool SupportsAlarms()
        {
            // Alarm support is judged solely by the reader's DynEvent feature.
            return hdReader.Supports(new List<ReaderFeature>() { ReaderFeature.DynEvent });
        }

        private void hdReader_SignalsUpdated()
        {
            if (MarshalAction(() => { hdReader_SignalsUpdated(); }))
                return;
            // The flag is raised only while CheckSignalIds marks the live ids in the tree, so code
            // reading it can tell these checks from user clicks.
            bIgnoreCheckChanged = true;
            signalTree?.CheckSignalIds(settings.LiveIds);
            bIgnoreCheckChanged = false;
            ResetInfoFieldNames();
            UpdateColumns();
        }

        private void OnIdleTimerTick(object? sender, EventArgs e)
        {
            if (this.IsDisposed)
                return;

            // Once the user has been idle for at least MaxIdleTime seconds, the view returns to
            // realtime.
            if (IdleTimer.GetIdleSeconds() >= settings.MaxIdleTime)
            {
                Realtime = true;
            }
        }

        /// <summary>
        /// Server query changes are written only when the dialog reports edit rights; local queries
        /// are always taken from the dialog. The previous selection is restored if it still exists.
        /// </summary>
        private void OpenQueryConfigDialog()
        {
            if (hdReader.IsConnected())
            {
                var av = GetServerQueries();
                List<IMultiHdQuery> lv = settings.Queries;

                using (QueryConfigForm f = new QueryConfigForm(this, QueryType.Value, av, lv, LimitedRange, LimitedStoreNames, hdReader, ViewName))
                {
                    var oldQuery = comboQuery.SelectedQuery?.Clone();
                    f.SelectedQuery = comboQuery.SelectedQuery;

                    if (f.ShowDialog(this) != DialogResult.OK)
                        return;

                    if (f.HasHdEditRight) //server queries
                    {
                        List<IMultiHdQuery> lvn = f.GetServerQueries();

                        bool bAgain = true;
                        // SetServerQueries is repeated for as long as it returns true.
                        while (bAgain)
                        {
                            bAgain = SetServerQueries(av, lvn);
                        }
                        comboQuery.ServerQueries = lvn;
                    }

                    // local queries
                    List<IMultiHdQuery> lvx = f.GetLocalQueries();
                    settings.Queries = lvx;
                    comboQuery.LocalQueries = lvx;

                    comboQuery.SelectedQuery = f.SelectedQuery;
                    // If the dialog leaves nothing selected but the old query is still offered,
                    // the old one is selected again.
                    if (comboQuery.SelectedQuery is null
                        && comboQuery.ContainsQuery(oldQuery))
                    {
                        comboQuery.SelectedQuery = oldQuery;
                    }
                    // Any change of selection, including to or from none, drops cachedQuery so the
                    // next run builds it afresh.
                    if (oldQuery == null
                        || comboQuery.SelectedQuery is null
                        || !oldQuery.Equals(comboQuery.SelectedQuery))
                    {
                        cachedQuery = null;
                    }
                }
            }
            else
            {
                string error = Properties.Resources.ErrorQueriesGet;
                // The host and port are appended only when a host name is set.
                if (!string.IsNullOrEmpty(hdReader.ServerHost))
                    error += " (" + hdReader.ServerHost + ":" + hdReader.ServerPort.ToString() + ")";
                MessageBox.Show(this, error, Properties.Resources.ErrorCaptionConnect, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void gridView_MouseDown(object? sender, MouseEventArgs e)
        {
            GridHitInfo ghi = gridView.CalcHitInfo(e.Location);
            // Handles clicks on the acknowledge column's check box directly, instead of leaving
            // them to the grid's normal click handling.
            if (ghi.InRowCell && ghi.Column == colAck)
            {
                // In the filter row, or on a row that is already selected, the click is marked
                // handled so the grid's default processing does not change the existing multi-row
                // selection.
                if (ghi.RowHandle == GridControl.AutoFilterRowHandle
                    || Array.IndexOf(((ColumnView)gridView).GetSelectedRows(), ghi.RowHandle) >= 0)
                {
                    var mouseArgs = DXMouseEventArgs.GetMouseArgs(e);
                    mouseArgs.Handled = true;
                }

                ((ColumnView)gridView).FocusedRowHandle = ghi.RowHandle;
                ((ColumnView)gridView).FocusedColumn = ghi.Column;

                ((BaseView)gridView).ShowEditor();
                if (((BaseView)gridView).ActiveEditor is not CheckEdit cb)
                    return;
                if (ghi.RowHandle == GridControl.AutoFilterRowHandle)
                {
                    // The filter row cycles Unchecked (0) to Checked (1) to Indeterminate (2) and
                    // back to Unchecked.
                    cb.CheckState = (CheckState)(((int)(cb.CheckState) + 1) % 3);
                }
                else if (cb.GetViewInfo() is CheckEditViewInfo info)
                {
                    // In data rows only a click inside the glyph checks the box, and it is never
                    // unchecked here. The glyph rectangle is relative to the editor, so it is
                    // shifted by the editor's location before testing the grid-space hit point.
                    var rect = info.CheckInfo.GlyphRect;
                    rect.Offset(cb.Bounds.Location);
                    if (rect.Contains(ghi.HitPoint))
                        cb.CheckState = CheckState.Checked;
                }
                // The acknowledge may have opened the inline comment editor in its place; that one stays open.
                if (((BaseView)gridView).ActiveEditor == cb)
                    ((BaseView)gridView).CloseEditor();
            }


            if (ghi.HitTest == GridHitTest.FilterPanel)
                return;

            // A flag set by a double-click swallows exactly one following mouse-down.
            if (rowDoubleClicked)
            {
                rowDoubleClicked = false;
                return;
            }
            if (!settings.CommandOnSelect)
                return;

            // Row commands run only when CommandOnSelect is set and the click lands in a row.
            if (!ghi.InRow)
                return;
            TryRowCommand(ghi.RowHandle);
        }

        /// <summary>
        /// Alt+left click opens the row's URI. Negative row handles, such as group rows, are
        /// ignored.
        /// </summary>
        private void gridView_MouseUp(object? sender, MouseEventArgs e)
        {
            lastButtonUp = e.Button;
            if (e.Button == MouseButtons.Left && (ModifierKeys & Keys.Alt) != 0)
            {
                GridHitInfo ghi = gridView.CalcHitInfo(gridControl.PointToClient(Cursor.Position));
                if (ghi.InRow && ghi.RowHandle >= 0)
                {
                    if (gridView.DataSource is IList<EventReaderData?> ds)
                    {
                        EventReaderData? dr;
                        lock (dataLock)
                        {
                            // The grid handle is mapped to a data-source index, and the shared
                            // list is read under dataLock.
                            dr = ds[gridView.GetDataSourceRowIndex(ghi.RowHandle)];
                        }
                        string error = string.Empty;
                        if (dr is not null && !string.IsNullOrEmpty(dr.Uri))
                        {
                            try
                            {
                                // UriBuilder accepts a value without a scheme and assumes http.
                                // Only http and https are started, and a parse or start failure is
                                // shown to the user.
                                Uri url = new UriBuilder(dr.Uri).Uri;
                                if ((url.Scheme == Uri.UriSchemeHttp)
                                    || (url.Scheme == Uri.UriSchemeHttps))
                                    Process.Start(url.ToString());
                            }
                            catch (Exception ex)
                            {
                                garroVik.Log(Level.Exception, $"Failed to open URI: {ex}");
                                error = ex.Message;
                            }
                        }
                        if (!string.IsNullOrEmpty(error))
                        {
                            MessageBox.Show(string.Format(Properties.Resources.UriOpenFailed, error), Properties.Resources.UriOpenFailedCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }

            // Records whether this left click landed in the column header panel.
            columnSortedByMouse = false;
            if (e.Button == MouseButtons.Left && gridView.CalcHitInfo(e.Location).InColumnPanel)
            {
                columnSortedByMouse = true;
            }
            if (e.Button == MouseButtons.Right)
            {
                InitContextMenu(e.Location);
            }
        }

        /// <summary>
        /// Builds a new menu on every right click, so item states follow the current locked,
        /// grouping and copy/export settings.
        /// </summary>
        private void InitContextMenu(Point location)
        {
            bool isPrintExportAllowed = IsCopyExportAllowed();

            // The old menu's items are removed before the field is replaced by a new menu.
            contextMenu?.Items.Clear();

            // create context menu
            contextMenu = new ContextMenuStrip();

            //Copy Menu
            var mi = new ToolStripMenuItem(Properties.Resources.CopySelectedRows, Icons.Gui.All.Images.Copy(16),
                (obj, arg) => CopySelectedData());
            mi.Enabled = isPrintExportAllowed;
            contextMenu.Items.Add(mi);

            //Export Menu
            mi = new ToolStripMenuItem(Properties.Resources.ExportSelectedRows, Icons.Gui.All.Images.Export(16),
                (obj, arg) => ExportSelectedData());
            mi.Enabled = isPrintExportAllowed;
            contextMenu.Items.Add(mi);
            contextMenu.Items.Add(new ToolStripSeparator());

            // columns menu
            mi = new ToolStripMenuItem(Properties.Resources.Columns);
            mi.Enabled = !locked;
            mi.DropDown.Closing += this.OnColumnsMenuClosing;
            contextMenu.Items.Add(mi);

            // Info-field columns are collected and listed after a separator, below the other
            // columns; the group column is never offered.
            List<GridColumn> infoFieldCols = new List<GridColumn>();
            foreach (GridColumn c in ((ColumnView)gridView).Columns)
            {
                if (c == colGroup)
                    continue;
                if (IsInfoFieldColumn(c)) //infofields last
                {
                    infoFieldCols.Add(c);
                    continue;
                }
                AddColumnContextMenuItem(mi, c);
            }
            if (infoFieldCols.Any())
            {
                mi.DropDownItems.Add(new ToolStripSeparator());
            }
            foreach (GridColumn c in infoFieldCols)
            {
                AddColumnContextMenuItem(mi, c);
            }
            mi.DropDownItems.Add(new ToolStripSeparator());
            var ri = new ToolStripMenuItem(Properties.Resources.Reset);
            ri.Click += OnResetColumns;
            mi.DropDownItems.Add(ri);

            if (settings.UseGrouping)
            {
                contextMenu.Items.Add(new ToolStripSeparator());
                mi = new ToolStripMenuItem(Properties.Resources.ExpandAll, Icons.Gui.All.Images.ExpandAll(16),//expand menu
                    (obj, arg) => gridView.ExpandAllGroups());
                mi.Enabled = AllowInteraction;
                contextMenu.Items.Add(mi);

                mi = new ToolStripMenuItem(Properties.Resources.CollapseAll, Icons.Gui.All.Images.CollapseAll(16),//collapse menu
                    (obj, arg) => gridView.CollapseAllGroups());
                mi.Enabled = AllowInteraction;
                contextMenu.Items.Add(mi);
                contextMenu.Items.Add(new ToolStripSeparator());
            }

            mi = new ToolStripMenuItem(Properties.Resources.Properties + "...", Icons.Gui.Standard.Images.Settings(16),//properties menu
                this.OnShowProperties);
            mi.Enabled = !locked;
            contextMenu.Items.Add(mi);

            contextMenu.Show(gridControl, location);
        }

        /// <summary>
        /// Menu items are named by caption, so a second column with the same caption gets no item.
        /// The column is kept in Tag for the visibility handler.
        /// </summary>
        private void AddColumnContextMenuItem(ToolStripMenuItem mi, GridColumn column)
        {
            if (mi.DropDownItems.ContainsKey(column.Caption))
                return;
            ToolStripMenuItem cmi = new ToolStripMenuItem(column.Caption);
            cmi.Tag = column;
            cmi.Name = column.Caption;
            cmi.Checked = column.Visible;
            cmi.Click += this.gridView_ColumnVisibilityChanged;
            mi.DropDownItems.Add(cmi);
        }

        private void OnColumnsMenuClosing(object? sender, ToolStripDropDownClosingEventArgs e)
        {
            // Other close reasons, such as clicking outside the menu, still close it, so several
            // columns can be toggled in one opening.
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
                e.Cancel = true;//avoid closing with click on sub-item
        }
    }
}
