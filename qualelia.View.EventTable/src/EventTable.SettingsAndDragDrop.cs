/*
 * Applies an event table settings object to the grid and its controls, drives the optional signal
 * tree, handles dragging channel ids into the live subset and dragging rows out, and saves and
 * loads settings as XML. ApplySettings is the hub: LoadFromXml, SetScaleFactor and
 * ResetScaleFactor call it with force. It replaces the shared settings field, trims the data sets
 * under dataLock, rebuilds tree, columns and appearance, then starts the refresh the mode needs.
 * Drops run GridDragOver, then SetDragStrings and AddDragId, which fill dragIds; GridDragDrop then
 * calls PerformDrop, which merges dragIds into settings.LiveIds. The bIgnore flags mute tree
 * handlers while code itself changes check or expand state.
 */
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Extensions;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using qualelia.Client.View;
using qualelia.HD.Client.Forms;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.Logging;
using qualelia.View.EventTable.Data;
using qualelia.View.EventTable.Dialogs;
using qualelia.View.EventTable.Properties;
using qualelia.View.HdQueries;
using qualelia.View.HdQueries.Collections;
using qualelia.View.Utility.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace qualelia.View.EventTable
{
    public partial class EventTable : UserControl, IView3
    {
        /// <summary>
        /// Row limits and the old mode are read from the current settings before they are replaced,
        /// so changes can be detected afterwards. Unless force is set, settings equal to the
        /// current ones return early, after the query cache check. The later steps rebuild the
        /// whole display, and a refresh runs only when a limit change leaves fewer rows than
        /// allowed, or when the live subset changed.
        /// </summary>
        protected virtual void ApplySettings(EventTableSettings newSettings, bool force = false)
        {
            // The cached query is dropped when either selected query is null or the two differ, so
            // a changed selection never reuses an old result.
            if ((newSettings.SelectedQuery == null || settings.SelectedQuery == null) ||
                !newSettings.SelectedQuery.Equals(settings.SelectedQuery, true) )
            {
                cachedQuery = null;
            }

            // Captured here because the assignment to settings below overwrites them; the size
            // check further down compares these old limits with the new ones.
            int maxRows = settings.MaxRows;
            int maxQueryRows = settings.MaxQueryRows;
            bool wasQuery = settings.Mode == PlayMode.Query;
            bool wasOffline = settings.Mode == PlayMode.Offline;

            if (settings.IsSame(newSettings) && !force) return;

            // The control keeps a clone rather than the caller's object, and all later steps read
            // from this stored copy.
            settings = newSettings.Clone();

            // Removes plain ids made redundant by an asterisk id of the same store before the ids
            // reach the tree and the live subsets.
            CleanIds(settings.LiveIds);

            bool needLive = false;
            bool needQuery = false;
            bool needOfflineQuery = false;

            UpdateSelectedRowDisplayStyle(settings.SelectedRowDisplayStyle);

            comboQuery.LocalQueries = settings.Queries;
            comboQuery.SelectedQuery = settings.SelectedQuery;

            ApplyTimestampFormat();

            // The data sets are only trimmed and rebound when a row limit actually changed.
            if (maxRows != settings.MaxRows || maxQueryRows != settings.MaxQueryRows)
            {
                queryMaxCount = settings.MaxQueryRows;
                // update data sets
                // need a lock here because GetDataSource might get called from another thread.
                // -> While we are in the middle of updating the datasource set
                lock (dataLock)
                {
                    // Keeps the newest MaxRows entries by starting from the element at index Count
                    // - MaxRows; with 120 rows and a limit of 100 the range starts at index 20.
                    if (liveDataSet.Count > settings.MaxRows)
                        liveDataSet = new OrderedSet<EventReaderData>(liveDataSet.RangeFrom(liveDataSet[liveDataSet.Count - settings.MaxRows], true));
                    // A new data source is built even when nothing was trimmed, so the grid gets a
                    // fresh list over the current set.
                    liveDataList = new EventDataSource<EventReaderData>(liveDataSet);

                    if (queryDataSet.Count > settings.MaxQueryRows)
                        queryDataSet = new OrderedSet<EventReaderData>(queryDataSet.RangeFrom(queryDataSet[queryDataSet.Count - settings.MaxQueryRows], true));
                    queryDataList = new EventDataSource<EventReaderData>(queryDataSet);

                    // Pending additions and removals are dropped inside the same lock as the set
                    // swap.
                    dataToAdd = null;
                    dataToRemove = null;
                }

                // Only Live, Query and Offline are rebound here; Pause, Alarm and AlarmPareto keep
                // their current data source.
                if (settings.Mode == PlayMode.Live)
                    gridControl.DataSource = liveDataList;
                else if (settings.Mode == PlayMode.Query || settings.Mode == PlayMode.Offline)
                    gridControl.DataSource = queryDataList;
                lblStatusCount.Text = gridView.DataRowCount.ToString();
                gridView.VertScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Auto;

                // Raising the live limit leaves fewer rows than allowed, so the live data is
                // fetched again to fill the grid.
                if (liveDataList.Count < settings.MaxRows &&
                    settings.Mode == PlayMode.Live) 
                {
                    needLive = true;
                }

                // A query is rerun only if the control was already in that mode before; a switch
                // into Query or Offline does not trigger a refetch here.
                if (queryDataList.Count < settings.MaxQueryRows) 
                {
                    if (settings.Mode == PlayMode.Query && wasQuery) 
                    {
                        needQuery = true;
                    } 
                    else if (settings.Mode == PlayMode.Offline && wasOffline) 
                    {
                        needOfflineQuery = true;
                    }
                }
            }

            // there is no visible signal tree in query mode and in alarm pareto mode
            ShowSignalTree((settings.Mode != PlayMode.Query &&
                            settings.Mode != PlayMode.AlarmPareto), true);

            // Runs after ShowSignalTree so the label reflects the filters just given to the tree.
            UpdateSignalFilterLabel();

            // The idle timer exists only while a positive idle time is enabled. It is created
            // stopped with a one second tick, and it is disposed and cleared when idle time is
            // switched off.
            bool idleTime = settings.UseMaxIdleTime && settings.MaxIdleTime > 0;
            if (idleTime && idleTimer == null)
            {
                idleTimer = new Timer();
                idleTimer.Tick += OnIdleTimerTick;
                idleTimer.Interval = 1000;
                idleTimer.Enabled = false;
            }
            else if (!idleTime && idleTimer != null)
            {
                idleTimer.Stop();
                idleTimer.Dispose();
                idleTimer = null;
            }

            // Live data is also refreshed when the live subsets changed, even if no row limit
            // changed.
            if (UpdateLiveSubsets(false))
                needLive = true;
            if (needLive)
                RefreshLive();

            btnAckAll.Enabled = settings.AllowAck;
            // Acknowledging in the grid needs AllowAck and a host other than FullWriter; a
            // FullWriter host also cannot edit ack comments.
            colAck.OptionsColumn.AllowEdit = settings.AllowAck && hostType != HostType.FullWriter;

            colAckComment.OptionsColumn.AllowEdit = hostType != HostType.FullWriter;
            ackCommentEdit.TextEditStyle = settings.AllowAckTextInput ? DevExpress.XtraEditors.Controls.TextEditStyles.Standard : DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;

            UpdateToolbar();

            // The known ack comments are rebuilt from settings into both the lookup set and the
            // editor's drop-down, so neither keeps entries from older settings.
            setAckComments.Clear();
            ackCommentEdit.Items.Clear();
            foreach (string ac in settings.AckComments)
            {
                setAckComments.Add(ac);
                ackCommentEdit.Items.Add(ac);
            }

            // The comment form is replaced so it is built over the refreshed editor and set; the
            // old instance must exist here because it is disposed without a null check.
            formAckComment.Dispose();
            formAckComment = new FormAckComment(this, ackCommentEdit, setAckComments);

            // BeginUpdate and EndUpdate bracket the column and appearance changes, so the grid
            // redraws once.
            gridView.BeginUpdate();
            ResetInfoFieldNames();
            UpdateColumns();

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
            
            // Pause always reruns its query to show the new settings; other modes run at most one
            // refresh, chosen by the flags set above.
            switch (settings.Mode)
            {
                case PlayMode.Pause:
                    ExecutePauseQuery();
                    break;
                default:
                    if (needQuery)
                        RefreshQuery(false);
                    else if (needOfflineQuery)
                        ExecuteOfflineQuery();
                    break;
            }
        }

        /// <summary>
        /// Modifies the list in place. For example, with an asterisk id for store A, a plain id in
        /// store A and a plain id in store B, only the plain store A id is removed. Asterisk ids
        /// themselves always stay.
        /// </summary>
        private void CleanIds(List<string> ids)
        {
            HashSet<string> storeNamesWithAsterix = ids.Where(x => HdId.IsAsteriskId(x)).Select(y => HdId.GetStoreName(y)).ToHashSet();

            ids.RemoveAll(id => !HdId.IsAsteriskId(id) && storeNamesWithAsterix.Contains(HdId.GetStoreName(id)));
        }

        /// <summary>
        /// The display formats follow the date, short year and millisecond options, while both edit
        /// masks use fixed format strings from TimeFormatter, whatever these options are.
        /// </summary>
        private void ApplyTimestampFormat()
        {            
            TimeFormatter f = new TimeFormatter() { ShowDate = settings.ShowDate, ShowShortYear = settings.ShowShortYear, ShowMilliseconds = settings.ShowMilliseconds };
            string full = f.GetFullCustomFormatString();
            string time = f.GetTimeCustomFormatString();

            timestampEdit.DisplayFormat.FormatString = full;
            timestampEdit.DisplayFormat.FormatType = FormatType.Custom;
            timestampEdit.EditMask = TimeFormatter.FormatString;

            timestampEdit.CalendarTimeProperties.DisplayFormat.FormatString = time;
            timestampEdit.CalendarTimeProperties.DisplayFormat.FormatType = FormatType.Custom;
            timestampEdit.CalendarTimeProperties.EditMask = TimeFormatter.DefaultTimeFormatString;
        }

        /// <summary>
        /// Uses the same cache rule as ApplySettings and writes the selection straight into
        /// settings without reapplying the rest.
        /// </summary>
        private void ComboQuery_EditValueChanged(object sender, EventArgs e)
        {
            if ((settings.SelectedQuery == null || comboQuery.SelectedQuery == null) ||
                !settings.SelectedQuery.Equals(comboQuery.SelectedQuery, true) )
            {
                cachedQuery = null;
            }

            settings.SelectedQuery = comboQuery.SelectedQuery;
        }

        public event qualelia.Client.View.DynamicPropertiesEventHandler BeforePropertiesShown;
        public event qualelia.Client.View.DynamicPropertiesEventHandler PropertiesShown;
        public event qualelia.Client.View.DynamicPropertiesEventHandler PropertiesApplied;

        /// <summary>
        /// With the tree enabled, three cases only toggle the panel: hide without reload, show
        /// without reload when the tree exists, and hide with reload when no tree exists. Every
        /// other case creates or refreshes the tree, including hide with reload over an existing
        /// tree, which refreshes it while the panel collapses.
        /// </summary>
        protected virtual void ShowSignalTree(bool show, bool reload = false)
        {
            // Clears AllowDrop on the tree control and every nested child, so no part of the tree
            // accepts drops.
            void DoNotAllowDropRecursive(System.Windows.Forms.Control c)
            {
                c.AllowDrop = false;

                foreach (System.Windows.Forms.Control childControl in c.Controls)
                {
                    DoNotAllowDropRecursive(childControl);
                }
            }

            if (settings.ShowSignalTree)
            {
                if ((!show && !reload) ||
                    (show && !reload && signalTree != null) ||
                    (!show && reload && signalTree == null))
                {
                    EventTableSplitter.Panel1Collapsed = !show;

                    return;
                }

                if (signalTree == null)
                {
                    // The tree is created once, on first need, and kept until DisposeSignalTree;
                    // this branch also wires its handlers, so they are attached only once.
                    signalTree = hdReader.CreateSignalTree(true, HdTreeTypeFilter.Channel, null);
                    signalTree.Control.SuspendLayout();
                    signalTree.BeginStateChange();
                    signalTree.LogicalFilter = HdTreeLogicalFilter.User | HdTreeLogicalFilter.System | HdTreeLogicalFilter.Dynamic;    // no 'Eventlists' filter allowed!
                    signalTree.ContextOptions = HdTreeContextOptions.AllFlags & ~HdTreeContextOptions.Edit;
                    signalTree.SetComparer(new PdaSignalComparer());
                    signalTree.ShowCheckboxes = true;
                    signalTree.ShowBackupDates = false;
                    signalTreePanel.Controls.Add(signalTree.Control);
                    signalTree.Control.Dock = DockStyle.Fill;
                    signalTree.CheckedChanged += signalTree_CheckChanged;
                    signalTree.ExpandStateChanged += this.signalTree_ExpandStateChanged;
                    DoNotAllowDropRecursive(signalTree.Control);
                }
                else
                {
                    signalTree.Control.SuspendLayout();
                    signalTree.BeginStateChange();
                }

                // Both handlers are muted while the code sets filters, checks and expansion, so
                // those changes do not overwrite settings.LiveIds or settings.ExpandedNodes.
                bIgnoreCheckChanged = true;
                bIgnoreExpandStateChanged = true;

                signalTree.SignalIdFilter = null;
                signalTree.Font = settings.scaledFont.ActualFont;
                UpdateStoreNameFilter();

                if (settings.UseFilters)
                {
                    signalTree.UpdateInfoFieldFilter(settings.InfoFieldFilters);
                }
                else
                {
                    signalTree.UpdateInfoFieldFilter(new List<InfoFieldFilter>());
                }

                EventTableSplitter.Panel1Collapsed = !show;
                signalTree.UpdateSearchOptions();
                SetSplitterDistance(settings.SplitterDistance);
                // Closes the BeginStateChange opened in either branch above before nodes are
                // checked and expanded.
                signalTree.EndStateChange();

                // A full live subset checks every node; otherwise only the saved LiveIds are
                // checked.
                if (settings.FullLiveSubset)
                    signalTree.CheckAll();
                else
                {
                    signalTree.CheckSignalIds(settings.LiveIds, true);
                }

                signalTree.RefreshSearch();
                signalTree.SetExpandedNodes(settings.ExpandedNodes);
                bIgnoreCheckChanged = false;
                bIgnoreExpandStateChanged = false;
                // Called once after unmuting so settings.ExpandedNodes matches the tree's actual
                // expanded state.
                this.signalTree_ExpandStateChanged();
                signalTree.Control.ResumeLayout();
            }
            else
            {
                // Turning the tree off in settings disposes it fully instead of only collapsing
                // the panel.
                DisposeSignalTree();
                EventTableSplitter.Panel1Collapsed = true;
            }
        }

        /// <summary>
        /// Empty hook that ShowSignalTree calls while rebuilding the tree; a derived class can
        /// override it.
        /// </summary>
        protected virtual void UpdateStoreNameFilter()
        {
        }

        /// <summary>
        /// Clamps the requested distance between Panel1MinSize and the room left for panel 2. With
        /// width 500, Panel2MinSize 100 and SplitterWidth 4, a request of 450 becomes 396. A result
        /// of zero or below leaves the splitter unchanged.
        /// </summary>
        private void SetSplitterDistance(int splitterDistance)
        {
            int s = splitterDistance;
            if (s < this.EventTableSplitter.Panel1MinSize)
                s = this.EventTableSplitter.Panel1MinSize;
            if (s + this.EventTableSplitter.SplitterWidth > this.EventTableSplitter.Width - this.EventTableSplitter.Panel2MinSize)
                s = this.EventTableSplitter.Width - this.EventTableSplitter.Panel2MinSize - this.EventTableSplitter.SplitterWidth;
            if (s > 0)
                this.EventTableSplitter.SplitterDistance = s;
        }

        /// <summary>
        /// Unhooks both tree handlers and clears the field, so ShowSignalTree builds a new tree the
        /// next time it is needed.
        /// </summary>
        protected void DisposeSignalTree()
        {
            if (signalTree != null)
            {
                this.EventTableSplitter.Panel1.Controls.Remove(signalTree.Control);
                signalTree.Control.Dispose();
                signalTree.CheckedChanged -= this.signalTree_CheckChanged;
                signalTree.ExpandStateChanged -= this.signalTree_ExpandStateChanged;
                signalTree = null;
            }
        }

        /// <summary>
        /// Rebuilds LiveIds from the checked nodes and clears FullLiveSubset once not every signal
        /// is checked. It then updates the subsets and reloads data for the current mode: Pause
        /// reruns its query, Offline goes offline again, and every other mode refreshes live.
        /// </summary>
        protected virtual void signalTree_CheckChanged()
        {
            if (bIgnoreCheckChanged)
                return;

            settings.LiveIds = signalTree.GetCheckedSignalIds(string.Empty, true).ToList();
            if (settings.FullLiveSubset && !SignalTreeIsFullLiveSubset())
                settings.FullLiveSubset = false;

            UpdateLiveSubsets(false);

            switch (settings.Mode)
            {
                case PlayMode.Pause:
                    ExecutePauseQuery();
                    break;
                case PlayMode.Offline:
                    GoOffline();
                    break;
                default:
                    RefreshLive();
                    break;
            }

            UpdateColumns();
        }

        /// <summary>
        /// Records expansion only when the change came from the user, not from ShowSignalTree
        /// restoring it.
        /// </summary>
        private void signalTree_ExpandStateChanged()
        {
            if (!bIgnoreExpandStateChanged)
                settings.ExpandedNodes = signalTree.GetExpandedNodes();
        }

        /// <summary>
        /// Live updates are paused for the length of a drag; wasLive records this so HandleEndDrag
        /// and PerformDrop can return to live.
        /// </summary>
        public void HandleBeginDrag()
        {
            wasLive = false;
            if (settings.Mode == PlayMode.Live)
            {
                wasLive = true;
                GoPause();
            }
        }

        public void HandleEndDrag()
        {
            if (wasLive)
                GoLive();
        }

        /// <summary>
        /// Signal ids are always accepted. Asterisk ids are accepted only for Event or DynEvent
        /// stores and folder ids only for DynEvent stores; any other id is ignored. The store is
        /// looked up by name in hdReader.Stores.
        /// </summary>
        private void AddDragId(string id)
        {
            if (HdId.GetType(id) == HdChannelType.SignalId)
            {
                dragIds.Add(id);
            }
            else if (HdId.IsAsteriskId(id))
            {
                string store = HdId.GetStoreName(id);
                qualelia.HD.Common.HdReaderStore st = hdReader.Stores.Find(s => s.Id.StoreName == store);
                if (st.Type == HdStoreType.DynEvent ||
                    st.Type == HdStoreType.Event)
                {
                    dragIds.Add(id);
                }
            }
            else if (HdId.IsFolderId(id))
            {
                string store = HdId.GetStoreName(id);
                if (hdReader.Stores.Find(s => s.Id.StoreName == store).Type == HdStoreType.DynEvent)
                {
                    dragIds.Add(id);
                }
            }
        }

        /// <summary>
        /// Resets dragIds on every call, then takes ids from a ChannelDragObject if it carries any.
        /// Only otherwise does it ask the host for a single channel id from the data object.
        /// Nothing is collected when signal changes are not allowed.
        /// </summary>
        protected virtual void SetDragStrings(IDataObject dataObject)
        {
            if (dragIds == null)
                dragIds = new List<string>();
            else
                dragIds.Clear();

            if (!AllowChangeSignals)
                return;

            // drag & drop from channel finder in DiaDetail:
            ChannelDragObject obj = (ChannelDragObject)dataObject.GetData(typeof(ChannelDragObject));
            if (obj?.Ids?.Length > 0)
            {
                foreach (string id in obj.Ids)
                    AddDragId(id);

                return;
            }

            // drag & drop from channel finder in VD, or from copy & paste clipboard:
            string idFromClipboard = host.GetChannelIdFromClipboard(dataObject);
            if (idFromClipboard != null)
                AddDragId(idFromClipboard);
        }

        /// <summary>
        /// While a drag started from this grid is running, bExternalDrag is set and the grid
        /// ignores it as a drop target.
        /// </summary>
        private void GridDragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (bExternalDrag)
                return;

            // set the additional drag strings
            SetDragStrings(e.Data);

            if (AllowChangeSignals && dragIds.Count > 0)
            {
                e.Effect = e.AllowedEffect;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Reads dragIds as left by the last SetDragStrings call during DragOver.
        /// </summary>
        protected virtual void PerformDrop()
        {
            // get out if no drag strings
            if (dragIds.Count <= 0)
                return;

            // if in full subset mode, ignore drop of signals
            if (!settings.FullLiveSubset)
            {
                // remember if we added a new signal
                bool newsignal = false;

                foreach (string s in this.dragIds)
                {
                    if (!settings.LiveIds.Contains(s))
                    {
                        // A dropped asterisk id replaces every live id of the same store, since it
                        // covers the whole store.
                        if (HdId.IsAsteriskId(s))
                        {
                            string store = HdId.GetStoreName(s);
                            settings.LiveIds.RemoveAll(liveId => HdId.GetStoreName(liveId) == store);
                        }
                        else if (HdId.IsFolderId(s))
                        {
                            // A dropped folder id removes live ids of that store that lie under
                            // the folder. These are DynEvent signals whose parent folder path
                            // starts with the dropped path, and folder ids whose own path starts
                            // with it.
                            string store = HdId.GetStoreName(s);
                            string path = HdId.GetFolder(s);
                            settings.LiveIds.RemoveAll(liveId => HdId.GetStoreName(liveId) == store
                            && (HdId.IsDynEvent(liveId) && hdReader.GetDynEventReaderSignal(liveId)?.ParentFolder.Path.StartsWith(path) == true || HdId.IsFolderId(liveId) && HdId.GetFolder(liveId).StartsWith(path))
                            );
                        }

                        newsignal = true;
                        settings.LiveIds.Add(s);
                    }
                }

                // Checks the dropped ids in the tree with the check handler muted, so the tree
                // does not rebuild LiveIds from its own state.
                if (settings.ShowSignalTree && signalTree != null)
                {
                    bIgnoreCheckChanged = true;
                    signalTree.CheckSignalIds(dragIds, false);
                    bIgnoreCheckChanged = false;
                }

                if (newsignal)
                {
                    UpdateLiveSubsets(true);
                    RefreshLive();
                }

                // Returns to live if the drag paused live updates; a paused view instead gets its
                // pause query rerun when a signal was added.
                if (wasLive)
                    GoLive();
                else
                {
                    // if paused, we add the new info directly to the display
                    if (newsignal && settings.Mode == PlayMode.Pause)
                        ExecutePauseQuery();
                }
            }
            
            // Any other mode, such as Query, Offline or an alarm mode, switches to live after a
            // drop, even when a full live subset ignored the dropped ids.
            if (settings.Mode != PlayMode.Pause && settings.Mode != PlayMode.Live)
            {
                GoLive();
            }
        }

        private void GridDragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (bExternalDrag)
                return;

            PerformDrop();
        }

        /// <summary>
        /// Both accessors drop the handler, so subscribers to this event and to EndDrag are never
        /// called.
        /// </summary>
        public event EventHandler BeginDrag
        {
            add { /* not needed */ }
            remove { /* not needed */ }
        }


        public event EventHandler EndDrag
        {
            add { /* not needed */ }
            remove { /* not needed */ }
        }

        private void btnAutoAck_CheckedChanged(object sender, EventArgs e)
        {
            settings.AutoAck = btnAutoAck.Checked;
        }

        /// <summary>
        /// A left-button move over a row starts dragging that row out. Event rows carry their
        /// timestamp, while Pareto rows pass -1 because they have none. Nothing starts without
        /// offline settings or a row id.
        /// </summary>
        private void GridView_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                var hitInfo = gridView.CalcHitInfo(e.Location);

                if (hitInfo.InRow)
                {
                    string id = null;
                    string store = null;
                    long timestamp = -1;                    

                    object row = gridView.GetRow(hitInfo.RowHandle);
                    if (row is EventReaderData e1)
                    {
                        id = e1.Id;
                        store = e1.Store;
                        timestamp = e1.UtcTicks;
                    }
                    else if (row is ParetoReaderData p)
                    {
                        id = p.Id;
                        store = p.Store;
                        timestamp = -1;
                    }

                    if (settings.OfflineSettings != null && !string.IsNullOrEmpty(id))
                    {
                        string field = string.Empty;
                        OfflineDragAndDropMethod method = OfflineDragAndDropMethod.EventLabel;

                        // In automatic mode the column under the cursor picks the method: the ack
                        // column, the trigger column, or an info field column; any other place
                        // keeps EventLabel.
                        if (settings.OfflineSettings.OfflineDragAndDropMethod == OfflineDragAndDropMethod.Automatic)
                        {
                            if (hitInfo.Column != null)
                            {
                                if (hitInfo.Column == colAck)
                                {
                                    method = OfflineDragAndDropMethod.EventAcknowledge;
                                }
                                else if (hitInfo.Column == colTrigger)
                                {
                                    method = OfflineDragAndDropMethod.EventTrigger;
                                }
                                else if (hitInfo.Column.FieldName != null && IsInfoFieldColumn(hitInfo.Column))
                                {
                                    method = OfflineDragAndDropMethod.EventField;
                                    // The field name drops its first six characters; a field name
                                    // of length 10 yields its last 4. Names of six characters or
                                    // fewer leave the field empty.
                                    if (hitInfo.Column.FieldName.Length > 6)
                                        field = hitInfo.Column.FieldName.Substring(6);
                                }
                            }
                        }
                        else
                        {
                            method = settings.OfflineSettings.OfflineDragAndDropMethod;
                            if (method == OfflineDragAndDropMethod.EventField)
                            {
                                field = settings.OfflineSettings.OfflineDragAndDropEventField;
                            }
                        }

                        // The flag makes GridDragOver and GridDragDrop return at once while
                        // StartExternalDragDrop runs.
                        bExternalDrag = true;
                        StartExternalDragDrop(id, store, timestamp, method, field);
                        bExternalDrag = false;
                    }
                }
            }
        }

        /// <summary>
        /// Empty hook for starting the outgoing drag; the base control does nothing.
        /// </summary>
        protected virtual void StartExternalDragDrop(string id, string store, long timestamp, OfflineDragAndDropMethod method, string field)
        {
        }

        #region IViewWithLoadSave Members
        /// <summary>
        /// The interface overload forwards to the public XmlWriter version, so both write the same
        /// XML.
        /// </summary>
        void qualelia.Client.View.IView.SaveToXml(XmlTextWriter xmlOut)
        {
            SaveToXml(xmlOut);
        }

        /// <summary>
        /// Visible and sorted column state is copied into settings first, so the saved XML contains
        /// the current grid layout.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("EventTable");
            SaveVisibleColumnsToSettings();
            SaveSortedColumnsToSettings();
            settings.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Expects an EventTable child element and loads into a clone, so the current settings stay
        /// untouched until ApplySettings.
        /// </summary>
        public void LoadFromXml(XmlNode xmlIn)
        {
            xmlIn = xmlIn["EventTable"];
            EventTableSettings loadedSettings = settings.Clone();
            loadedSettings.LoadFromXml(xmlIn);
            // Force makes the loaded settings apply even when they match the current settings.
            ApplySettings(loadedSettings, true);

            // execute queries
            if (this.hostType != HostType.FullWriter)
            {
                // The stored mode is started explicitly because ApplySettings does not switch into
                // these modes. A FullWriter host starts none of them.
                if (settings.Mode == PlayMode.Query)
                    GoQuery(comboQuery.SelectedQuery, settings.Mode, false);
                else if (settings.Mode == PlayMode.Offline)
                    GoOffline();
                else if (settings.Mode == PlayMode.AlarmPareto)
                    GoPareto(false);
                else if (settings.Mode == PlayMode.Alarm)
                    GoLiveAlarm();
                else
                    UpdateToolbar();
            }
            // Sorting is applied last, after ApplySettings has rebuilt the columns.
            ApplyColumnSorting();
        }
        #endregion

        /// <summary>
        /// Reapplies the stored distance on resize, so the clamp in SetSplitterDistance fits the
        /// new width.
        /// </summary>
        private void EventTableSplitter_SizeChanged(object sender, EventArgs e)
        {
            if (settings != null)
                SetSplitterDistance(settings.SplitterDistance);
        }

        /// <summary>
        /// Stores the distance while the user drags the splitter, so it is saved and restored with
        /// the settings.
        /// </summary>
        private void EventTableSplitter_SplitterMoving(object sender, SplitterCancelEventArgs e)
        {
            if (settings != null)
                settings.SplitterDistance = e.SplitX;
        }

        /// <summary>
        /// The factor changes the current settings object in place, so the same object is passed
        /// back and force is needed; otherwise IsSame would return early.
        /// </summary>
        public void SetScaleFactor(float f)
        {
            settings.scaledFont.Factor = f;
            ApplySettings(settings, true);
        }

        public void ResetScaleFactor()
        {
            // Same pattern as SetScaleFactor: the factor is reset in place and reapplied with
            // force.
            settings.scaledFont.ResetFactor();
            ApplySettings(settings, true);
        }
    }
}
