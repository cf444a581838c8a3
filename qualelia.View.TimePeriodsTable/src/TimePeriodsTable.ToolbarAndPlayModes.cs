/*
 * Drives the toolbar, status strip and signal-tree side panel of the time-periods table, and
 * switches the table between its play modes: live, pause, offline and query. Toolbar clicks route
 * to GoLive, GoPause, GoOffline, GoQuery or DoRefresh. Each of these sets settings.Mode, starts or
 * stops requestTimer and idleTimer, binds gridControl to one of liveDataList, pauseDataList or
 * queryDataList, then calls UpdateToolbar and shows or hides the signal tree. The data lists and
 * sets are shared across threads under dataLock, and the status helpers re-post themselves to the
 * UI thread with BeginInvoke. Queries run through QueryRequest, tracked by queryRequestId (-1 when
 * none), and cachedQuery keeps the last query that passed validation so Refresh can run it again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;

using qualelia.Client.View;
using qualelia.HD.Client;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.Logging;
using qualelia.Utility;
using qualelia.View.HdCommon;
using qualelia.View.HdQueries;
using qualelia.View.HdQueries.Dialogs;
using qualelia.View.TimePeriodsTable.Data;
using qualelia.View.TimePeriodsTable.Properties;
using qualelia.View.TimePeriodsTable.Serialization;
using qualelia.View.Utility.Enums;

namespace qualelia.View.TimePeriodsTable
{
    public partial class TimePeriodsTable : UserControl, IView3, IViewWithUnits
    {
        /// <summary>
        /// Replaces settings.LiveIds with the id of every time period in every allowed Time store,
        /// so every period is selected. With no reader, or a disconnected one, it returns before
        /// touching LiveIds and the previous selection stays.
        /// </summary>
        private void AutoSelectAllLiveIds()
        {
            if (hdReader == null)
            {
                return;
            }

            if (!hdReader.IsConnected())
            {
                return;
            }
            // Cleared only after both connection checks pass, so a failed check never leaves
            // LiveIds empty.
            settings.LiveIds.Clear();

            foreach (HdReaderStore storeInfo in hdReader.GetAllowedStoreInfos(false, new[] { HdStoreType.Time }))
            {
                // Entries that are not TimeReaderStore are skipped because only that type exposes
                // TimePeriods to enumerate.
                if (!(storeInfo is TimeReaderStore timeReaderStore))
                {
                    continue;
                }
                foreach (TimeReaderPeriod timePeriod in timeReaderStore.TimePeriods)
                {
                    // These ids are later passed to signalTree.CheckSignalIds in ShowSignalTree,
                    // which sets the tree's check marks.
                    string removalKey = HdId.GetTimePeriodStoreId(timeReaderStore, timePeriod.Name);
                    settings.LiveIds.Add(removalKey);
                }
            }
        }

        private void ComboQuery_EditValueChanged(object sender, EventArgs e)
        {
            // The cache survives only when the new selection equals the stored one (Equals with
            // true). Any other change, including either side being null, drops cachedQuery so the
            // next Refresh goes through GoQuery(bool) again.
            if (settings.SelectedQuery == null ||
                comboQuery.SelectedQuery == null ||
                !settings.SelectedQuery.Equals(comboQuery.SelectedQuery, true))
            {
                // only reset cache if query is different
                cachedQuery = null;
            }

            // Assigned after the comparison, because the comparison needs the previous value.
            settings.SelectedQuery = comboQuery.SelectedQuery;
        }

        /// <summary>
        /// Makes the tree panel visible, creates the tree on first use, then restores check marks
        /// from LiveIds and expansion from ExpandedNodes. HideSignalTree disposes the tree, so
        /// every show after a hide rebuilds it here.
        /// </summary>
        public void ShowSignalTree()
        {
            TimePeriodsTableSplitter.Panel1Collapsed = false;
            TimePeriodsTableSplitter.Panel1.HorizontalScroll.Value = 0; // guarantee tree root node visibility (peculiar layout restore scenario)

            if (signalTree == null)
            {
                InitSignalTree();
                signalTree.StoreNameFilters = settings.StoreNameFilter;
                signalTree.Mode = HdTreeMode.Select;
                signalTree.ShowBackupDates = false;
            }

            // The expand handler is detached while checks and expansion are restored, so restoring
            // does not overwrite settings.ExpandedNodes. It is attached again after
            // SetExpandedNodes.
            signalTree.ExpandStateChanged -= signalTree_ExpandStateChanged;
            signalTree.Font = settings.scaledFont.ActualFont;
            signalTree.SignalIdFilter = null;  // could be set by ProcessQueryData() if Query-sync has changed the range period from point to interval
            // While true, signalTree_CheckChanged returns at once, so checking LiveIds here
            // neither rewrites LiveIds nor starts a reload.
            ignoreSignalTreeCheckChanged = true;
            signalTree.CheckSignalIds(settings.LiveIds, true);
            signalTree.RefreshSearch();     //updates the stations and data items as well, otherwise checkings could be gone if a reveal node (= not "active") would be clicked
            ignoreSignalTreeCheckChanged = false;

            signalTree.SetExpandedNodes(settings.ExpandedNodes);
            signalTree.ExpandStateChanged += signalTree_ExpandStateChanged;
            // Applied last, after the panel is uncollapsed, because SetSplitterDistance clamps
            // against the splitter's current width.
            SetSplitterDistance(settings.SplitterDistance);
        }

        /// <summary>
        /// Clamps the requested distance between Panel1MinSize and the largest distance that still
        /// leaves Panel2MinSize plus the splitter bar. Example: Width 500, Panel2MinSize 100,
        /// SplitterWidth 4, request 450 gives 450+4 &gt; 400, so 396 is used. The upper clamp runs
        /// second and wins on a narrow control, and a result of 0 or less leaves the distance
        /// unchanged.
        /// </summary>
        private void SetSplitterDistance(int splitterDistance)
        {
            int desiredDistance = splitterDistance;
            if (desiredDistance < TimePeriodsTableSplitter.Panel1MinSize)
            {
                desiredDistance = TimePeriodsTableSplitter.Panel1MinSize;
            }
            if (desiredDistance + TimePeriodsTableSplitter.SplitterWidth >
                TimePeriodsTableSplitter.Width - TimePeriodsTableSplitter.Panel2MinSize)
            {
                desiredDistance = TimePeriodsTableSplitter.Width - TimePeriodsTableSplitter.Panel2MinSize -
                                  TimePeriodsTableSplitter.SplitterWidth;
            }
            if (desiredDistance > 0)
            {
                TimePeriodsTableSplitter.SplitterDistance = desiredDistance;
            }
        }

        private void InitSignalTree()
        {
            // note: use custom filter in future if required
            signalTree = hdReader.CreateSignalTree(true, HdTreeTypeFilter.Time, null, false);
            signalTree.BeginStateChange();

            signalTree.LogicalFilter = HdTreeLogicalFilter.Time | HdTreeLogicalFilter.Mixed;
            signalTree.ContextOptions = HdTreeContextOptions.AllowAdd | HdTreeContextOptions.AllowRemove | HdTreeContextOptions.AllowRemoveAll;
            signalTree.SetComparer(new PdaSignalComparer());
            signalTree.ShowCheckboxes = true;

            signalTreePanel.Controls.Add(signalTree.Control);
            signalTree.Control.Dock = DockStyle.Fill;
            signalTree.EndStateChange();

            signalTree.CheckedChanged += signalTree_CheckChanged;
            signalTree.OnTreeUpdated += SignalTree_OnTreeUpdated;
        }

        /// <summary>
        /// Reached only for user-driven check changes; programmatic checks in ShowSignalTree are
        /// filtered out by ignoreSignalTreeCheckChanged.
        /// </summary>
        private void signalTree_CheckChanged()
        {
            if (ignoreSignalTreeCheckChanged)
            {
                return;
            }
            UpdateSignalTreeSelection();
            UpdateColumns();
        }

        /// <summary>
        /// Copies the tree's checked ids into LiveIds, then reloads data in a way that fits the
        /// current mode. With no tree, or while the tree reports an empty node, it returns without
        /// changing LiveIds or reloading.
        /// </summary>
        private void UpdateSignalTreeSelection()
        {
            if (signalTree == null)
            {
                return;
            }
            if (signalTree.ContainsEmptyNode())
            {
                return;
            }
            string[] checkedIds = signalTree.GetCheckedSignalIds();

            settings.LiveIds.Clear();
            settings.LiveIds.AddRange(checkedIds);

            // Automatic select-all is switched off as soon as any node is unchecked. A fully
            // checked tree leaves the flag as it was, so this path only ever clears it.
            if (settings.AutoSelectAllLiveIds)
            {
                bool allChecked = signalTree.IsAllChecked();
                if (!allChecked)
                {
                    settings.AutoSelectAllLiveIds = false;
                }
            }

            // Pause and offline reload through ExecutePauseQuery, and live clears its buffers
            // through RefreshLive. Query mode changes only LiveIds here.
            if (settings.Mode == PlayMode.Pause ||
                settings.Mode == PlayMode.Offline)
            {
                ExecutePauseQuery();
            }
            else if (settings.Mode == PlayMode.Live)
            {
                RefreshLive();
            }
        }

        private void signalTree_ExpandStateChanged()
        {
            settings.ExpandedNodes = signalTree.GetExpandedNodes();
        }

        /// <summary>
        /// The tree is disposed rather than hidden. ShowSignalTree recreates it through
        /// InitSignalTree and restores its state from settings.
        /// </summary>
        private void HideSignalTree()
        {
            DisposeSignalTree();
            TimePeriodsTableSplitter.Panel1Collapsed = true;
        }

        /// <summary>
        /// Removes the control, detaches all three handlers and nulls the field, so the next
        /// ShowSignalTree builds a new tree.
        /// </summary>
        private void DisposeSignalTree()
        {
            if (signalTree == null)
            {
                return;
            }

            TimePeriodsTableSplitter.Panel1.Controls.Remove(signalTree.Control);
            signalTree.Control.Dispose();
            signalTree.CheckedChanged -= signalTree_CheckChanged;
            signalTree.OnTreeUpdated -= SignalTree_OnTreeUpdated;
            signalTree.ExpandStateChanged -= signalTree_ExpandStateChanged;
            signalTree = null;
        }

        private void toolbar_Resize(object sender, EventArgs e)
        {
            if (comboQuery == null)
            {
                return;
            }
            // Keeps the query combo between 75 and 300 pixels, leaving about 175 for the other
            // buttons. Example: a toolbar of 400 gives 225, 200 gives 75 (25 raised to the
            // minimum), and 600 gives 300.
            comboQuery.Width = Math.Max(75, Math.Min(300, toolbar.Width - 175));
            toolbar.PerformLayout();
        }

        private void UpdateToolbar()
        {
            // Re-posts itself to the UI thread, because query callbacks may call it from a worker.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(UpdateToolbar));
                return;
            }

            toolbar.SuspendLayout();

            // bOnlineMode decides between Play/Pause and Offline; only one of the two sets is
            // visible at a time.
            tsbPlay.Visible = bOnlineMode;
            // Play is available only when not already live and no query is running. Pause is the
            // reverse, and is available only while live.
            tsbPlay.Enabled = (settings.Mode != PlayMode.Live) && !isQueryRunning;
            tsbPlay.Checked = settings.Mode == PlayMode.Live;

            tsbPause.Visible = bOnlineMode;
            tsbPause.Enabled = (settings.Mode == PlayMode.Live) && !isQueryRunning;
            tsbPause.Checked = settings.Mode == PlayMode.Pause;

            tsbOffline.Visible = !bOnlineMode;
            tsbOffline.Enabled = (settings.Mode != PlayMode.Offline) && !isQueryRunning;
            tsbOffline.Checked = settings.Mode == PlayMode.Offline;

            UpdateButtons();

            // Query selection, Query and Refresh are all disabled while a query runs or while the
            // table is hidden.
            bool bAllowRunQuery = !isQueryRunning && settings.ShowTable;
            comboQuery.Enabled = bAllowRunQuery;
            btnQuery.Enabled = bAllowRunQuery;
            btnQuery.Checked = settings.Mode == PlayMode.Query;
            btnRefresh.Enabled = bAllowRunQuery;

            tsbShowSignalTree.Visible = bOnlineMode;
            tsbShowSignalTree.Checked = settings.ShowSignalTree;
            tsbShowSignalTree.Enabled = ((settings.Mode == PlayMode.Live
                                          || settings.Mode == PlayMode.Pause
                                          || settings.Mode == PlayMode.Offline)
                                         && settings.ShowTable
                                        );   //don't set to false or aborting queries will not be possible

            btnShowTable.Visible = AllowHideTable;
            // Hiding the table is not allowed in query mode.
            btnShowTable.Enabled = ((settings.Mode == PlayMode.Live
                                     || settings.Mode == PlayMode.Pause
                                     || settings.Mode == PlayMode.Offline)
                                   );
            btnShowTable.Checked = settings.ShowTable;

            btnAutoSelectNewRow.Visible = bOnlineMode;
            btnAutoSelectNewRow.Enabled = settings.Mode != PlayMode.Query; // always deactivate in query mode

            toolbar.ResumeLayout();
        }

        private void UpdateButtons()
        {
            // Copy and export share one predicate, so they are always enabled together.
            bool allowCopy = IsCopyExportAllowed();
            btnCopy.Enabled = allowCopy;
            btnExport.Enabled = allowCopy;
        }

        private void tsbPlay_Click(object sender, EventArgs e)
        {
            GoLive();
        }

        private void tsbPause_Click(object sender, EventArgs e)
        {
            GoPause();
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            DoRefresh(true);
        }

        /// <summary>
        /// Public refresh that repeats the current mode's data load. bQueryFormAllowed is passed
        /// through only in query mode; when it is false, a query that needs variable input ends
        /// with an error status instead of a dialog.
        /// </summary>
        public void DoRefresh(bool bQueryFormAllowed)
        {
            switch (settings.Mode)
            {
                case PlayMode.Pause:
                    ExecutePauseQuery();
                    break;
                case PlayMode.Query:
                    RefreshQuery(bQueryFormAllowed);
                    break;
                case PlayMode.Offline:
                    // Calling GoOffline while already offline takes its refresh branch: it resets
                    // pauseTimestamp and runs the pause query again.
                    GoOffline();
                    break;
                case PlayMode.Live:
                    RefreshLive();
                    break;
            }
        }

        private void tsbOffline_Click(object sender, EventArgs e)
        {
            GoOffline();
        }

        private void EditQueries_OnClick(object sender, EventArgs e)
        {
            OpenQueryConfigDialog();
        }

        private void btnQuery_Click(object sender, EventArgs e)
        {
            IMultiHdQuery query = comboQuery.SelectedQuery;
            // The toolbar button always allows the variables dialog.
            GoQuery(query, PlayMode.Query, true);
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            CopySelectedData();
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            ExportSelectedData();
        }

        private void btnAutoSelectNewRow_Click(object sender, EventArgs e)
        {
            // Flips the setting and keeps the button icon in step with it.
            settings.AutoSelectNewRow = !settings.AutoSelectNewRow;
            UpdateAutoSelectNewRowButton();
        }

        private void UpdateAutoSelectNewRowButton()
        {
            if (settings.AutoSelectNewRow)
            {
                btnAutoSelectNewRow.Image = Icons.Gui.All.Images.TableAutoselectEnable(16);
            }
            else
            {
                btnAutoSelectNewRow.Image = Icons.Gui.All.Images.TableAutoselectDisable(16);
            }
        }

        private void ComboQuery_OnMouseDown(object sender, MouseEventArgs e)
        {
            // Reloads the server query list each time the combo is pressed, so it shows the
            // current server state.
            comboQuery.ServerQueries = GetServerQueries();
        }

        private void tsbShowSignalTree_Click(object sender, EventArgs e)
        {
            if (settings.ShowSignalTree)
            {
                settings.ShowSignalTree = false;
                HideSignalTree();
            }
            else
            {
                settings.ShowSignalTree = true;
                ShowSignalTree();
            }
        }

        private void ShowTable(bool visible)
        {
            // Table visibility is the collapse state of Panel2.
            TimePeriodsTableSplitter.Panel2Collapsed = !visible;
            btnShowTable.ToolTipText = visible ? Resources.HideTable : Resources.ShowTable;

            // When the table is hidden the signal tree is forced visible, so the tree panel stays
            // shown while Panel2 is collapsed.
            if (!visible)
            {
                if (!settings.ShowSignalTree)
                {
                    settings.ShowSignalTree = true;
                    ShowSignalTree();
                }
            }

            UpdateToolbar();
        }

        private void btnShowTable_Click(object sender, EventArgs e)
        {
            // The setting is flipped before ShowTable, because UpdateToolbar inside it reads
            // settings.ShowTable.
            settings.ShowTable = !settings.ShowTable;
            ShowTable(settings.ShowTable);
        }

        /// <summary>
        /// Switches to live mode. Coming from Pause keeps the live rows, so live resumes with what
        /// had been collected. From any other mode it clears all data, resets requestManager and
        /// forgets expanded group values.
        /// </summary>
        private void GoLive()
        {
            if (settings.Mode != PlayMode.Pause)
            {
                ClearData();
                requestManager.Reset();
                expandedGroupValues.Clear();
            }

            // A running query is aborted and its running state cleared before live polling
            // resumes.
            if (settings.Mode == PlayMode.Query)
            {
                AbortQuery();
                UpdateQueryState(false);
            }

            if (idleTimer != null)
            {
                idleTimer.Stop();
            }

            // requestTimer is enabled only here; every other mode switch in this file disables it.
            requestTimer.Enabled = true;

            if (settings.AutoClearFilter)
            {
                gridView.ClearColumnsFilter();
            }

            // pauseDataList is dropped under dataLock because other threads access the data lists
            // under the same lock.
            lock (dataLock)
            {
                pauseDataList = null;
            }
            gridControl.DataSource = liveDataList;

            settings.Mode = PlayMode.Live;
            InitStatus();
            // Live mode uses single selection with the first row focused. Pause, offline and query
            // all turn multi-select on.
            gridView.ClearSelection();
            gridView.FocusedColumn = null;
            gridView.FocusedRowHandle = 0;
            gridView.OptionsSelection.MultiSelect = false;
            if (settings.UseGrouping)
            {
                RestoreGrouping();
            }
            UpdateToolbar();
            if (settings.ShowSignalTree)
            {
                ShowSignalTree();
            }
            else
            {
                HideSignalTree();
            }
        }

        /// <summary>
        /// Freezes the live view. idleTimer starts and requestTimer stops even when the current
        /// mode is not Live, but only a switch from Live changes the mode and the data.
        /// </summary>
        private void GoPause()
        {
            if (idleTimer != null)
            {
                idleTimer.Start(); //wait for user to come back...
            }

            requestTimer.Enabled = false;
            if (settings.Mode != PlayMode.Live)
            {
                return;
            }

            settings.Mode = PlayMode.Pause;
            SetStatus();
            // Records the moment of pausing.
            pauseTimestamp = DateTime.UtcNow;
            // The grid is bound to pauseDataList, built by liveDataList.Clone(). GoLive binds
            // liveDataList again and sets pauseDataList to null.
            pauseDataList = liveDataList.Clone();

            // The focused row handle is read before rebinding and reapplied after it, then
            // selected, so the user's row stays focused in the paused view.
            int focusedRowHandle = gridView.FocusedRowHandle;
            gridControl.DataSource = pauseDataList;
            gridView.OptionsSelection.MultiSelect = true;
            gridView.FocusedRowHandle = focusedRowHandle;
            gridView.SelectRow(focusedRowHandle);

            if (settings.UseGrouping)
            {
                RestoreGrouping();
            }
            UpdateToolbar();
            if (settings.ShowSignalTree)
            {
                ShowSignalTree();
            }
            else
            {
                HideSignalTree();
            }
        }

        /// <summary>
        /// Switches to offline mode, or refreshes it when already offline. Either way requestTimer
        /// stops and ExecutePauseQuery loads data as of a new pauseTimestamp.
        /// </summary>
        private void GoOffline()
        {
            if (idleTimer != null)
            {
                idleTimer.Stop();
            }

            requestTimer.Enabled = false;
            if (settings.Mode == PlayMode.Offline)
            {
                pauseTimestamp = DateTime.UtcNow;
                ExecutePauseQuery();
                return;
            }

            settings.Mode = PlayMode.Offline;
            SetStatus();
            pauseTimestamp = DateTime.UtcNow;
            gridView.OptionsSelection.MultiSelect = true;
            if (settings.UseGrouping)
            {
                RestoreGrouping();
            }
            UpdateToolbar();
            if (settings.ShowSignalTree)
            {
                ShowSignalTree();
            }
            else
            {
                HideSignalTree();
            }

            // Runs after the mode, status and toolbar are set, so the query starts against the
            // offline state.
            ExecutePauseQuery();
        }

        /// <summary>
        /// Clears live rows, the live set and the pending add and remove buffers, then resets
        /// requestManager, all under dataLock. SetStatus is called inside the lock but re-posts
        /// itself when off the UI thread.
        /// </summary>
        private void RefreshLive()
        {
            lock (dataLock)
            {
                liveDataList.Clear();
                liveDataSet.Clear();
                SetStatus();
                dataToAdd = null;
                dataToRemove = null;
                requestManager.Reset();
            }
        }

        /// <summary>
        /// Repeats cachedQuery when set, with no new selection from the combo. Otherwise it falls
        /// back to the combo selection.
        /// </summary>
        private void RefreshQuery(bool bFormAllowed)
        {
            if (cachedQuery != null)
            {
                GoQuery(cachedQuery, PlayMode.Query, bFormAllowed);
            }
            else
            {
                GoQuery(bFormAllowed);
            }
        }
        
        private void GoQuery(bool bFormAllowed)
        {
            // With nothing selected it returns before any mode or data change.
            if (comboQuery.SelectedQuery == null)
            {
                return;
            }

            // make sure that existing data are removed so no wrong header data since variable query might not be resolved now
            ClearData();

            IMultiHdQuery query = comboQuery.SelectedQuery;
            GoQuery(query, PlayMode.Query, bFormAllowed);
        }

        /// <summary>
        /// Central query entry point: stops live polling, resets data and status, validates the
        /// query, asks for variable values if needed, then runs the query on a worker task. Every
        /// validation failure shows an error status, but the grid and toolbar reset further down
        /// still happens.
        /// </summary>
        public void GoQuery(IMultiHdQuery query, PlayMode mode, bool bFormAllowed = true)
        {
            if (idleTimer != null)
            {
                idleTimer.Start(); //wait for user to come back...
            }

            requestTimer.Enabled = false;
            // Cleared up front and set again only when the query passes every check, so a failed
            // run leaves nothing to repeat.
            cachedQuery = null;

            settings.Mode = mode;
            isNewQuery = true;
            InitStatus();

            ClearData();
            requestManager.Reset();

            // For a fixed from–to range, pauseTimestamp becomes the range end; otherwise it is the
            // current time. The null-conditional also covers a null query, which is rejected
            // below.
            if (query?.Range.FromTo == true)
            {
                //for GoPause
                pauseTimestamp = query.Range.Range.StopTimeUtc;
            }
            else
            {
                pauseTimestamp = DateTime.UtcNow;
            }

            // Pause-mode callers are capped at MaxLiveRows and everything else at MaxQueryRows.
            // linkMore_Click raises this cap by MaxQueryRows for each further page.
            queryMaxCount = mode == PlayMode.Pause ? settings.MaxLiveRows : settings.MaxQueryRows; //max.

            gridControl.DataSource = queryDataList;
            if (settings.AutoClearFilter)
            {
                gridView.ClearColumnsFilter();
            }

            bool bExecuteQuery = true;
            IMultiHdQuery executeQuery = null;
            if (query == null)
            {
                bExecuteQuery = false;
                SetErrorStatus(Resources.NoQuerySelection);
            }
            else if (query.Queries == null || query.Queries.Count == 0)
            {
                bExecuteQuery = false;
                SetErrorStatus(Resources.EmptyQuerySelection);
            }
            else if (query.Range.IsVariable() || query.ContainsVariables())
            {
                // Without permission to show the dialog, a query with variables cannot run and
                // ends with an error status.
                if (bFormAllowed)
                {
                    // cache the query variables the user has overridden in the query page for this session
                    bool bIsOriginalQueryVariable = query.Range.IsVariable();
                    if (bIsOriginalQueryVariable)
                    {
                        // lastVariableQueries holds up to 10 earlier dialog inputs, newest first.
                        // If one equals the selected query under Equals(..., false), the dialog
                        // starts from that stored copy instead of the selected query.
                        IMultiHdQuery lastVariableQuery =
                            lastVariableQueries.FirstOrDefault(q => q.Equals(query, false));
                        if (lastVariableQuery != null)
                        {
                            query = lastVariableQuery;
                        }
                    }
                    // The dialog edits a clone, so the query held by the combo is not changed.
                    executeQuery = query.Clone();

                    using (QueryVariablesForm form = new QueryVariablesForm(this, QueryType.TimePeriod,
                                                                            executeQuery, bIsOriginalQueryVariable,
                                                                            hdReader))
                    {
                        form.StartPosition = FormStartPosition.CenterScreen;
                        if (form.ShowDialog(this) == DialogResult.OK)
                        {
                            // Stored at the front before ResolveVariables runs. When the list
                            // grows past 10, the oldest entry is dropped.
                            lastVariableQueries.AddFirst(executeQuery);
                            if (lastVariableQueries.Count > 10)
                            {
                                lastVariableQueries.RemoveLast();
                            }
                            executeQuery.ResolveVariables();
                        }
                        else
                        {
                            bExecuteQuery = false;
                            SetErrorStatus(Resources.NoQueryInput);
                        }
                    }
                }
                else
                {
                    bExecuteQuery = false;
                    SetErrorStatus(Resources.QueryRequiresInputFromUserMessage);
                }
            }
            else
            {
                executeQuery = query.Clone();
            }

            // Only from–to ranges are range-checked here; any other range kind passes unchecked.
            if (bExecuteQuery && executeQuery.Range.FromTo)
            {
                if (!executeQuery.Range.Range.IsValid())
                {
                    bExecuteQuery = false;
                    SetErrorStatus(Resources.InvalidQueryRange);
                }
            }

            if (bExecuteQuery)
            {
                cachedQuery = executeQuery.Clone();     // used for a repeated query in run time
            }

            gridView.ClearSelection();
            gridView.OptionsSelection.MultiSelect = true;
            // With grouping the first grid row is a group row, whose handle is negative (-1);
            // without grouping it is data row 0.
            gridView.FocusedRowHandle = settings.UseGrouping ? -1 : 0;
            UpdateToolbar();
            // Query mode hides the tree. A Pause-mode call through this method keeps it as it is.
            if (settings.Mode == PlayMode.Query)
            {
                HideSignalTree();
            }
            if (bExecuteQuery)
            {
                // Runs the query on the thread pool, so GoQuery returns right away and the UI
                // stays responsive.
                Task.Run(() => QueryRequest(executeQuery));
            }
        }

        /// <summary>
        /// Two modes. With a store name it removes only that store's rows from every list, set and
        /// pending buffer. With no name it clears everything and sets queryRequestId to -1, without
        /// removing the request from requestManager; that removal is done by AbortQuery.
        /// </summary>
        private void ClearData(string timePeriodStoreName = "")
        {
            if (!string.IsNullOrEmpty(timePeriodStoreName))
            {
                lock (dataLock)
                {
                    List<TimePeriodData> tpdToRemove = liveDataSet
                        .FindAll(tpd => tpd.TimePeriodConfigName == timePeriodStoreName).ToList();
                    // If no live rows belong to the store, nothing is removed from any collection.
                    if (tpdToRemove.Count == 0)
                    {
                        return;
                    }
                    liveDataSet?.RemoveMany(tpdToRemove);
                    liveDataList?.RemoveRange(tpdToRemove);
                    pauseDataList?.RemoveRange(tpdToRemove);
                    queryDataList?.RemoveRange(tpdToRemove);
                    queryDataSet?.RemoveMany(tpdToRemove);

                    // The removed rows are also taken out of the pending dataToAdd and
                    // dataToRemove buffers, where present.
                    foreach (TimePeriodData tpd in tpdToRemove)
                    {
                        dataToAdd?.Remove(tpd);
                        dataToRemove?.Remove(tpd);
                    }
                }
            }
            else
            {
                queryRequestId = -1;
                lock (dataLock)
                {
                    liveDataSet?.Clear();
                    liveDataList?.Clear();
                    pauseDataList?.Clear();
                    queryDataList?.Clear();
                    queryDataSet?.Clear();
                    dataToAdd = null;
                    dataToRemove = null;
                }
            }
        }

        /// <summary>
        /// Returns an empty string when connected and time periods are supported. A missing or lost
        /// connection takes precedence over the not-supported message.
        /// </summary>
        private string GetHdReaderError()
        {
            string errorMessage = string.Empty;
            if (hdReader == null || !hdReader.IsConnected())
            {
                errorMessage = Resources.ErrorCaptionConnect;
            }
            else if (!SupportsTimePeriods())
            {
                errorMessage = string.Format(Resources.ErrorNotSupported, hdReader.ServerHost);
            }
            return errorMessage;
        }

        /// <summary>
        /// Resets the status strip at the start of a mode. Any reader error replaces everything
        /// else. Live hides progress and text; query and offline show progress, the abort link and
        /// the executing text. Pause only resets the count.
        /// </summary>
        private void InitStatus()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(InitStatus));
                return;
            }
            // Skips the update when the strip has no handle yet or is disposed, such as during
            // construction or teardown.
            if (!statusStrip.IsHandleCreated || statusStrip.IsDisposed)
            {
                return;
            }

            // if the HD connection has been lost show it in the status line
            string hdReaderError = GetHdReaderError();
            if (!string.IsNullOrEmpty(hdReaderError))
            {
                SetErrorStatus(hdReaderError);
                return;
            }

            lblStatus.Text = string.Empty;
            statusStrip.SuspendLayout();
            lblStatusCount.Text = "0";
            lblStatusCount.Visible = true;
            linkMore.Visible = false;
            lblStatus.DisplayStyle = ToolStripItemDisplayStyle.Text;

            if (settings.Mode == PlayMode.Live)
            {
                pbStatus.Value = 0;
                pbStatus.Visible = false;
                linkAbort.Visible = false;
                lblStatus.Text = string.Empty;
                lblStatus.Visible = false;
            }
            else if (settings.Mode == PlayMode.Query ||
                     settings.Mode == PlayMode.Offline)
            {
                pbStatus.Value = 0;
                pbStatus.Visible = true;
                linkAbort.Visible = true;
                lblStatus.Text = Resources.QueryExecuting;
                lblStatus.Visible = true;
            }
            statusStrip.ResumeLayout();
        }

        /// <summary>
        /// Shows the final status for non-query modes, with the row count taken from
        /// gridView.DataRowCount. An error given here or found by GetHdReaderError goes to
        /// SetErrorStatus together with the store name, which clears that store's rows.
        /// </summary>
        private void SetStatus(string errorMessage = "", string timePeriodStoreName = "")
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string, string>(SetStatus), errorMessage, timePeriodStoreName);
                return;
            }
            if (!statusStrip.IsHandleCreated || statusStrip.IsDisposed)
            {
                return;
            }

            if (string.IsNullOrEmpty(errorMessage))
            {
                errorMessage = GetHdReaderError();
            }

            // in case of an error show the error and do not show the other status items
            if (!string.IsNullOrEmpty(errorMessage))
            {
                SetErrorStatus(errorMessage, timePeriodStoreName);
                return;
            }

            lblStatus.Text = string.Empty;
            statusStrip.SuspendLayout();
            lblStatus.DisplayStyle = ToolStripItemDisplayStyle.Text;
            lblStatus.Visible = false;
            pbStatus.Value = pbStatus.Minimum;
            pbStatus.Visible = false;
            linkAbort.Visible = false;
            lblStatusCount.Visible = true;

            lblStatusCount.Text = gridView.DataRowCount.ToString();
            linkMore.Visible = false;
            statusStrip.ResumeLayout();
        }

        /// <summary>
        /// Status while a query runs (final false) and after it ends (final true). The More link
        /// appears only on a final update when the row count equals queryMaxCount exactly and the
        /// mode is not Pause. Example: a cap of 1000 with 1000 rows shows it, while 999 rows do
        /// not.
        /// </summary>
        private void SetQueryStatus(string errorMessage, bool final = false)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string, bool>(SetQueryStatus), errorMessage, final);
                return;
            }
            if (!statusStrip.IsHandleCreated || statusStrip.IsDisposed)
            {
                return;
            }

            if (string.IsNullOrEmpty(errorMessage))
            {
                errorMessage = GetHdReaderError();
            }

            // in case of an error show the error and do not show the other status items
            if (!string.IsNullOrEmpty(errorMessage))
            {
                SetErrorStatus(errorMessage);
                return;
            }

            // no error: show the other items in the status line
            lblStatus.Text = Resources.QueryExecuting;
            statusStrip.SuspendLayout();
            lblStatus.DisplayStyle = ToolStripItemDisplayStyle.Text;
            lblStatus.Visible = !final;
            pbStatus.Visible = !final;
            linkAbort.Visible = !final;
            lblStatusCount.Visible = true;
            int rowCount = gridView.DataRowCount;
            lblStatusCount.Text = rowCount.ToString();
            // Reaching the cap exactly means more rows may exist; linkMore_Click fetches the next
            // page.
            linkMore.Visible = final && rowCount == queryMaxCount && settings.Mode != PlayMode.Pause;
            statusStrip.ResumeLayout();
        }

        /// <summary>
        /// Shows an error with an icon and hides progress, abort, count and the More link. An empty
        /// message is ignored before any thread marshalling.
        /// </summary>
        private void SetErrorStatus(string errorMessage, string timePeriodStoreName = "")
        {
            if (string.IsNullOrEmpty(errorMessage))
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string, string>(SetErrorStatus), errorMessage, timePeriodStoreName);
                return;
            }
            if (!statusStrip.IsHandleCreated || statusStrip.IsDisposed)
            {
                return;
            }

            // suppress multiline messages with more than 3 lines
            string[] parts = errorMessage.Split(new[]
            {
                "\n", "\r\n"
            }, StringSplitOptions.RemoveEmptyEntries);
            // Example: a five-line message becomes its first three lines joined with CRLF plus "
            // ...". Empty lines are dropped before counting.
            if (parts.Length > 3)
            {
                errorMessage = string.Join("\r\n", parts.Take(3)) + " ...";
            }

            // if the error message has not changed do not show it again
            if (lblStatus.Text == errorMessage)
            {
                return;
            }

            // show the message
            lblStatus.Text = string.Empty;
            statusStrip.SuspendLayout();
            lblStatus.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            lblStatus.Image = Icons.Gui.Standard.Images.Error(16);
            lblStatus.Text = errorMessage;
            lblStatus.Visible = true;
            pbStatus.Visible = false;
            linkAbort.Visible = false;
            lblStatusCount.Visible = false;
            linkMore.Visible = false;
            statusStrip.ResumeLayout();

            // the time period store has a configuration error, so no data be requested: clear data
            ClearData(timePeriodStoreName);
        }

        /// <summary>
        /// Loads the next page of the executed query. It runs only when no request is active, a
        /// query has executed, and the result filled the cap exactly. It reuses queryExecuted with
        /// a new from–to range that ends one tick before the first row's start time, so rows
        /// already shown are not fetched again.
        /// </summary>
        private void linkMore_Click(object sender, EventArgs e)
        {
            if (queryRequestId >= 0)
            {
                return;
            }

            if (queryExecuted == null)
            {
                return;
            }

            if (queryDataSet.Count != queryMaxCount)
            {
                return;
            }

            isNewQuery = false;

            long startTicks;
            long stopTicks;
            QueryRange oldRange = queryExecuted.Range;

            // take over begin time of old query
            lock (dataLock)
            {
                // Start of the new range: infinite stays infinite, from–to keeps its old start,
                // and a span-based range reaches one span back from the last row. Example: a 1 h
                // span with the last row at 10:00 gives a start of 09:00.
                if (oldRange.Infinite)
                {
                    startTicks = TimeRangeUtc.Infinite.StartTicks;
                }
                else if (oldRange.FromTo)
                {
                    // changing only the min count param, so no time range change needed
                    startTicks = oldRange.Range.StartTicks;
                }
                else
                {
                    startTicks = queryDataSet.GetLast().StartTime.ToUniversalTime().Ticks - oldRange.Span.Ticks;
                }
                stopTicks = queryDataSet.GetFirst().StartTime.ToUniversalTime().Ticks - 1;
            }
            // The new range keeps the old unit.
            QueryRange newRange = new QueryRange(true, false, new TimeRangeUtc(startTicks, stopTicks, true), oldRange.Unit);

            // An invalid new range runs nothing, but the More link is still hidden below.
            if (newRange.Range.IsValid())
            {
                // Changes queryExecuted in place and raises the cap. Example: MaxQueryRows 1000
                // lifts queryMaxCount from 1000 to 2000.
                queryExecuted.Range = newRange;
                queryMaxCount += settings.MaxQueryRows;
                QueryRequest(queryExecuted);
            }
            linkMore.Visible = false;
        }

        /// <summary>
        /// Abort applies only in query and offline modes; elsewhere the click does nothing. The
        /// aborted status then goes through SetErrorStatus, whose full ClearData also clears the
        /// rows received so far.
        /// </summary>
        private void linkAbort_Click(object sender, EventArgs e)
        {
            if (settings.Mode == PlayMode.Query ||
                settings.Mode == PlayMode.Offline)
            {
                AbortQuery();
            }
            else
            {
                return;
            }

            SetErrorStatus(Resources.QueryAborted);
            UpdateQueryState(false);
        }

        /// <summary>
        /// No-op when no request is tracked. Otherwise it removes the request from requestManager
        /// and marks none as active.
        /// </summary>
        private void AbortQuery()
        {
            if (queryRequestId < 0)
            {
                return;
            }

            requestManager.RemoveQueryRequest(queryRequestId);
            queryRequestId = -1;
        }
    }
}
