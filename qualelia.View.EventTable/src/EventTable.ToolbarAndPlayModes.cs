/*
 * Implements the toolbar buttons, play-mode switching and status-bar handling for the event grid.
 * Button handlers and DoRefresh route into the Go* methods. These change settings.Mode, point
 * gridControl.DataSource at the live, alarm or pause list, and cancel or reset outstanding reader
 * requests. The data collections are shared with other parts of the control, so they are cleared
 * or replaced under dataLock. The status helpers first hand themselves to MarshalAction and return
 * if it re-dispatched the call, then show or hide the labels, progress bar and links. linkMore
 * pages further query results by narrowing the range before the first row already held.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.Data;
using qualelia.Client.View;
using qualelia.HD.Common;
using qualelia.HD.Common.Query;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Client.Forms.Reader;
using qualelia.View.HdQueries;
using qualelia.View.HdQueries.Collections;
using qualelia.View.EventTable.Data;
using qualelia.View.Utility.Enums;

namespace qualelia.View.EventTable
{
    public partial class EventTable : UserControl, IView3
    {
        #region Events

        private void btnAlarm_Click(object sender, EventArgs e)
        {
            GoLiveAlarm();
        }

        private void btnPareto_Click(object sender, EventArgs e)
        {
            GoPareto(true);
        }

        private void btnPause_Click(object sender, EventArgs e)
        {
            GoPause();
        }

        private void btnOfflineMode_Click(object sender, EventArgs e)
        {
            GoOffline();
        }

        protected virtual void btnRefresh_Click(object sender, EventArgs e)
        {
            DoRefresh(true);
        }

        /// <summary>
        /// Live and Alarm share RefreshLive, and Pause re-runs its snapshot query. Pareto and
        /// Offline simply re-enter their mode. Only Query uses bQueryFormAllowed, and any mode not
        /// listed does nothing.
        /// </summary>
        protected void DoRefresh(bool bQueryFormAllowed)
        {
            // refresh current view
            switch (settings.Mode)
            {
                case PlayMode.Live:
                case PlayMode.Alarm:
                    RefreshLive();
                    break;

                case PlayMode.Pause:
                    ExecutePauseQuery();
                    break;

                case PlayMode.Query:
                    RefreshQuery(bQueryFormAllowed);
                    break;
                
                case PlayMode.AlarmPareto:
                    // The refresh path passes false, whereas the Pareto toolbar button passes
                    // true.
                    GoPareto(false);
                    break;

                case PlayMode.Offline:
                    GoOffline();
                    break;
            }
        }

        /// <summary>
        /// The flag is flipped on the button, stored in settings, and then the current mode's data
        /// is fetched again so it reflects the new setting. Live, Alarm and Pause only store the
        /// flag.
        /// </summary>
        protected virtual void btnX1X2Mode_Click(object sender, EventArgs e)
        {
            btnX1X2Mode.Checked = !btnX1X2Mode.Checked;
            settings.X1X2Mode = btnX1X2Mode.Checked;

            if (settings.Mode == PlayMode.Query)
            {
                // Re-runs cachedQuery, not the combo selection, so the last executed query is
                // repeated.
                GoQuery(cachedQuery, PlayMode.Query, true);
                return;
            }

            if (settings.Mode == PlayMode.Offline)
            {
                GoOffline();
                return;
            }

            if (settings.Mode == PlayMode.AlarmPareto)
            {
                GoPareto(false);
            }
        }

        /// <summary>
        /// Copies the event manager's queries into a new list. ComboQuery_OnMouseDown calls it on
        /// every mouse press so the dropdown matches the server.
        /// </summary>
        private List<IMultiHdQuery> GetServerQueries()
        {
            return hdReader.EventManager.GetQueries().ToList<IMultiHdQuery>();
        }

        /// <summary>
        /// set the new queries on the server
        /// you don't have to handle recursion.
        /// </summary>
        /// <param name="oldQueries">the queries to be replaced</param>
        /// <param name="newQueries">the new queries</param>
        /// <param name="force">a flag to override problems on the server</param>
        private bool SetServerQueries(List<IMultiHdQuery> oldQueries, List<IMultiHdQuery> newQueries, bool force = false)
        {
            // Cast throws if any element is not a MultiEventQuery, so callers must pass event
            // queries only.
            List<MultiEventQuery> oldQ = oldQueries.Cast<MultiEventQuery>().ToList();
            List<MultiEventQuery> newQ = newQueries.Cast<MultiEventQuery>().ToList();

            PdaClientUser user = hdReader.UserManager.GetCurrentUser() as PdaClientUser;
            // The rights check applies only when user management is active and the reader has the
            // HdQueryUM feature. In that case a missing user or a missing SetEventQueries right
            // refuses without contacting the server.
            if (hdReader.UserManager.IsActive() && hdReader.CheckReaderFeature(ReaderFeature.HdQueryUM) &&
                (user == null || !user.HasRight(PdaClientUser.ServerFlags.SetEventQueries)))
            {
                return false;
            }
            // res stays 0 when the reader is disconnected, so that case shows the same error
            // prompt as a server-side failure.
            int res = 0;
            if (hdReader.IsConnected())
            {
                res = hdReader.EventManager.SetQueries(oldQ, newQ, force);
            }
            
            // Code 0 shows the error prompt and returns true only if the user answers Yes. Code 1
            // offers a forced retry. Any other code, and a No to the retry prompt, reaches the
            // final return false.
            if (res == 0)
            {
                return (MessageBox.Show(this, Properties.Resources.ErrorQueriesSet, Properties.Resources.ErrorCaptionConnect,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes);
            }
            else if (res == 1)
            {              
                if (MessageBox.Show(this, Properties.Resources.ErrorQueriesOutdated, Properties.Resources.ErrorCaptionOutdate, 
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    // The retry passes the original interface lists with force set to true. It
                    // repeats the rights check and the server call, and its result becomes this
                    // call's result.
                    return SetServerQueries(oldQueries, newQueries, true);
                }
            }

            return false;
            
        }

        private void EditQueries_OnClick(object sender, EventArgs e)
        {
            OpenQueryConfigDialog();
        }        

        private void btnQuery_Click(object sender, EventArgs e)
        {
            IMultiHdQuery query = comboQuery.SelectedQuery;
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
            // The icon must be updated after the flag flips, because UpdateAutoSelectNewRowButton
            // reads the setting to choose the image.
            settings.AutoSelectNewRow = !settings.AutoSelectNewRow;
            UpdateAutoSelectNewRowButton();
        }        

        private void UpdateAutoSelectNewRowButton()
        {
            if (settings.AutoSelectNewRow)
            {
                this.btnAutoSelectNewRow.Image = qualelia.Icons.Gui.All.Images.TableAutoselectEnable(16);
            }
            else
            {
                this.btnAutoSelectNewRow.Image = qualelia.Icons.Gui.All.Images.TableAutoselectDisable(16);
            }
        }        

        private void ComboQuery_OnMouseDown(object sender, MouseEventArgs e)
        {
            // Reloaded on each mouse press, just before the dropdown opens.
            comboQuery.ServerQueries = GetServerQueries();
        }

        private void tsbShowSignalTree_Click(object sender, EventArgs e)
        {
            // The stored setting and the visible tree are switched together; the second argument
            // to ShowSignalTree is false in both branches.
            if (settings.ShowSignalTree)
            {
                settings.ShowSignalTree = false;
                ShowSignalTree(false, false);
            }
            else
            {
                settings.ShowSignalTree = true;
                ShowSignalTree(true, false);
            }
        }

        /// <summary>
        /// The flag is stored before UpdateToolbar runs so the toolbar can read the new running
        /// state.
        /// </summary>
        private void UpdateQueryState(bool queryRunning)
        {
            isQueryRunning = queryRunning;
            UpdateToolbar();
        }

        /// <summary>
        /// Returns true with the connect error caption when there is no reader or it is not
        /// connected. Otherwise it returns false with an empty message.
        /// </summary>
        private bool IsHdReaderError(out string errorMessage)
        {
            errorMessage = string.Empty;
            if (hdReader == null || !hdReader.IsConnected())
            {
                errorMessage = Properties.Resources.ErrorCaptionConnect; //"Is historian server running?"
                return true;
            }
            
            return false;
        }

        private void InitStatus()
        {
            // redirect to main thread
            if (MarshalAction(InitStatus))
                return;

            // Skips the update while the status strip has no window handle yet or is already
            // disposed.
            if (!statusbar.IsHandleCreated || statusbar.IsDisposed)
                return;

            string strError;
            if (IsHdReaderError(out strError))
            {
                SetErrorStatus(strError);
                return;
            }

            lblStatus.Text = string.Empty;
            statusbar.SuspendLayout();

            lblStatusCount.Text = gridView.DataRowCount.ToString();
            lblStatusCount.Visible = true;
            linkMore.Visible = false;

            lblStatus.DisplayStyle = ToolStripItemDisplayStyle.Text;
            // Query, AlarmPareto and Offline show the progress bar, abort link and an "executing"
            // text. Only Query uses a marquee bar, and only AlarmPareto gets the Pareto text.
            // Every other mode hides all three and shows only the row count.
            if (settings.Mode == PlayMode.Query || settings.Mode == PlayMode.AlarmPareto || settings.Mode == PlayMode.Offline)
            {
                pbStatus.Style = (settings.Mode == PlayMode.Query) ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous;
                pbStatus.Value = 0;
                pbStatus.Visible = true;

                linkAbort.Visible = true;

                lblStatus.Text = (settings.Mode == PlayMode.AlarmPareto) ? Properties.Resources.ParetoExecuting : Properties.Resources.QueryExecuting;
                lblStatus.Visible = true;
            }
            else
            {
                pbStatus.Value = 0;
                pbStatus.Visible = false;

                linkAbort.Visible = false;

                lblStatus.Text = string.Empty;
                lblStatus.Visible = false;
            }

            statusbar.ResumeLayout();            
        }

        /// <summary>
        /// An empty message is ignored before marshaling. The message is cut to three lines, and an
        /// identical text already shown returns early so repeated errors do not clear data again.
        /// Otherwise the error is shown with an icon, and ClearData then discards all cached rows
        /// and the pending query request id.
        /// </summary>
        private void SetErrorStatus(string errorMessage)
        {
            if (string.IsNullOrEmpty(errorMessage)) return;

            // redirect to main thread
            if (MarshalAction(() => SetErrorStatus(errorMessage)))
                return;

            if (!statusbar.IsHandleCreated || statusbar.IsDisposed)
                return;

            // Blank lines are dropped. For example, "a\n\nb\nc\nd" splits into four parts, which
            // is more than three, so it becomes "a\r\nb\r\nc ...".
            string[] errorSplit = errorMessage.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            const int maxErrorLines = 3;
            if (errorSplit.Length > maxErrorLines)
            {
                errorMessage = string.Join("\r\n", errorSplit.Take(maxErrorLines)) + " ...";
            }
            // Compared after truncation, so the cut form of a long message also matches its
            // earlier display.
            if (lblStatus.Text == errorMessage)
                return;

            lblStatus.Text = string.Empty;
            statusbar.SuspendLayout();

            lblStatus.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            lblStatus.Image = qualelia.Icons.Gui.Standard.Images.Error(16);
            lblStatus.Text = errorMessage;
            lblStatus.Visible = true;

            pbStatus.Visible = false;

            linkAbort.Visible = false;

            lblStatusCount.Visible = false;
            linkMore.Visible = false;

            statusbar.ResumeLayout();

            ClearData();
        }

        /// <summary>
        /// A non-empty argument goes straight to the error display. When the argument is empty,
        /// IsHdReaderError runs and may overwrite it with the connect message. Otherwise only the
        /// row count is shown.
        /// </summary>
        protected void SetStatus(string errorMessage = "")
        {
            // redirect to main thread
            if (MarshalAction(() => this.SetStatus(errorMessage)))
                return;

            if (!statusbar.IsHandleCreated || statusbar.IsDisposed)
                return;

            if (!string.IsNullOrEmpty(errorMessage) || IsHdReaderError(out errorMessage))
            {
                SetErrorStatus(errorMessage);
                return;
            }

            lblStatus.Text = string.Empty;
            statusbar.SuspendLayout();

            lblStatus.DisplayStyle = ToolStripItemDisplayStyle.Text;
            lblStatus.Visible = false;

            pbStatus.Visible = false;

            linkAbort.Visible = false;

            lblStatusCount.Visible = true;
            lblStatusCount.Text = gridView.DataRowCount.ToString();
            linkMore.Visible = false;

            statusbar.ResumeLayout();
        }

        /// <summary>
        /// When final is false, the running indicators are shown; final hides them. The "more" link
        /// appears only on the final update when the grid row count equals queryMaxCount and the
        /// mode is not Pause. For example, with queryMaxCount 1000 the link shows for 1000 rows and
        /// stays hidden for 999.
        /// </summary>
        private void SetQueryStatus(string errorMessage, bool final)
        {
            // redirect to main thread
            if (MarshalAction(() => SetQueryStatus(errorMessage, final)))
                return;

            if (!statusbar.IsHandleCreated || statusbar.IsDisposed)
                return;

            if (!string.IsNullOrEmpty(errorMessage) || IsHdReaderError(out errorMessage))
            {
                SetErrorStatus(errorMessage);
                return;
            }

            lblStatus.Text = Properties.Resources.QueryExecuting;  //"query execution ..."
            statusbar.SuspendLayout();

            lblStatus.DisplayStyle = ToolStripItemDisplayStyle.Text;
            lblStatus.Visible = !final;

            pbStatus.Visible = !final;

            linkAbort.Visible = !final;

            lblStatusCount.Visible = true;
            var rowCount = gridView.DataRowCount;
            this.lblStatusCount.Text = rowCount.ToString();

            this.linkMore.Visible = final && rowCount == this.queryMaxCount && !(this.settings.Mode == PlayMode.Pause);

            statusbar.ResumeLayout();
        }

        /// <summary>
        /// Works like SetQueryStatus but without an error check or a Pause exclusion, and it also
        /// shows the status separator.
        /// </summary>
        private void SetParetoStatus(bool final)
        {
            // redirect to main thread
            if (MarshalAction(() => SetParetoStatus(final)))
                return;

            if (!statusbar.IsHandleCreated || statusbar.IsDisposed)
                return;

            lblStatus.Text = string.Empty;
            statusbar.SuspendLayout();

            lblStatus.DisplayStyle = ToolStripItemDisplayStyle.Text;
            lblStatus.Text = Properties.Resources.ParetoExecuting;
            lblStatus.Visible = !final;

            pbStatus.Visible = !final;

            linkAbort.Visible = !final;

            lblStatusCount.Visible = true;
            var rowCount = gridView.DataRowCount;
            lblStatusCount.Text = rowCount.ToString();
            linkMore.Visible = final && rowCount == queryMaxCount;

            lblStatusSep.Visible = true; 
            statusbar.ResumeLayout();
        }

        /// <summary>
        /// queryRequestId -1 marks that no query request is pending, which linkMore_Click tests.
        /// The collections are null-checked because the pause list is set to null when returning to
        /// live mode. Pending add/remove buffers are dropped so no later update re-inserts old
        /// rows.
        /// </summary>
        private void ClearData()
        {
            queryRequestId = -1;

            lock (dataLock)
            {
                // live data only
                liveDataSet?.Clear();
                liveDataList?.Clear();

                // pause data
                pauseDataList?.Clear();

                // query data
                queryDataList?.Clear();
                queryDataSet?.Clear();

                // alarm data
                alarmDataDict?.Clear();
                alarmDataList?.Clear();

                // pareto data
                paretoDataSet?.Clear();
                paretoDataList?.Clear();

                dataToAdd = null;
                dataToRemove = null;

                alarmDataToAdd = null;
                alarmDataToRemove = null;
            }
        }

        /// <summary>
        /// Proceeds only when no request is pending, a query has been executed, and the held rows
        /// exactly fill queryMaxCount. A short result means nothing more can be fetched.
        /// </summary>
        private void linkMore_Click(object sender, EventArgs e)
        {
            if (queryRequestId >= 0) return;
            if (queryExecuted == null) return;
            if (queryDataSet.Count != queryMaxCount) return; // do not repeat query, if not all requested rows are present

            isNewQuery = false;

            long start, end;
            QueryRange queryRange = queryExecuted.Range;

            lock (dataLock)
            {
                // An infinite range keeps an infinite start and a from-to range keeps its original
                // start. A span range restarts one span before the last row. End is one tick
                // before the first row so that row is not fetched again. For example, last 10000,
                // first 4000 and span 8000 give start 2000 and end 3999.
                start = queryRange.Infinite ? TimeRangeUtc.Infinite.StartTicks : 
                    queryRange.FromTo ? queryRange.Range.StartTicks : 
                    queryDataSet.GetLast().UtcTicks - queryRange.Span.Ticks;
                end = queryDataSet.GetFirst().UtcTicks - 1;
            }

            var newRange = new QueryRange(true, false, new TimeRangeUtc(start, end, true), queryRange.Unit);

            // If the new range is not valid, nothing is sent, but the link is still hidden below.
            if (newRange.Range.IsValid())
            {
                // queryExecuted is changed in place, so a further click pages on from this range.
                queryExecuted.Range = newRange;
                // The limit grows by one page, from 1000 to 2000 for example, so both the
                // full-page test above and SetQueryStatus compare against the running total.
                this.queryMaxCount += settings.MaxQueryRows;

                // Storing the request id makes a second click return early until the response path
                // resets it.
                queryRequestId = hdReader.EventManager.AddQueryRequest((MultiEventQuery)queryExecuted, settings.MaxQueryRows, false, false);
                hdReader.EventManager.SendRequest(queryRequestId, QueryResponse);

                UpdateQueryState(true);
            }

            this.statusbar.Cursor = System.Windows.Forms.Cursors.Default;
            this.linkMore.Visible = false;
        }

        private void linkAbort_Click(object sender, EventArgs e)
        {
            // The abort call depends on the mode, and modes without a running query return with
            // the status unchanged.
            if (settings.Mode == PlayMode.Query || settings.Mode == PlayMode.Offline)
            {
                AbortQuery();
            }
            else if (settings.Mode == PlayMode.AlarmPareto)
            {
                AbortParetoQuery();
            }
            else
            {
                return;
            }

            // SetErrorStatus also calls ClearData, so rows fetched before the abort are discarded.
            SetErrorStatus(Properties.Resources.QueryAborted);
            UpdateQueryState(false);
        }

        protected virtual void UpdataExtraFooterLabels()
        {
            //nothing here, override in derived classes
        }

        private void UpdateSignalFilterLabel()
        {
            // Shown only when filters are enabled and at least one exists. The text is formatted
            // with the filter count either way.
            lblSigFilter.Visible = settings.UseFilters && settings.InfoFieldFilters.Count > 0;
            lblSigFilter.Text = string.Format(Properties.Resources.SignalFilterActive, settings.InfoFieldFilters.Count);
        }

        /// <summary>
        /// Returns the grid to live event rows. A Pareto query is aborted, and after Query or
        /// Pareto the expanded groups and outstanding requests are reset. The pause snapshot is
        /// dropped under the lock before the grid switches to liveDataList.
        /// </summary>
        private void GoLiveEvent()
        {
            idleTimer?.Stop();
            advanceTimer.Enabled = true;

            // abort query
            if (settings.Mode == PlayMode.AlarmPareto)
            {
                AbortParetoQuery();
            }

            if (settings.Mode == PlayMode.Query || settings.Mode == PlayMode.AlarmPareto)
            {
                expandedGroupValues.Clear();
                ResetRequests();
                UpdateQueryState(false);
            }

            // clear column filter
            if (settings.AutoClearFilter || settings.Mode == PlayMode.AlarmPareto)
            {
                gridView.ClearColumnsFilter();
            }
                        
            lock (dataLock)
            {
                this.pauseDataSet = null;
                this.pauseDataList = null;
            }

            gridControl.DataSource = this.liveDataList;

            AddLiveColumns();

            // Must be tested before settings.Mode is set to Live below, otherwise the columns
            // would never be rebuilt when leaving another mode.
            if (settings.Mode != PlayMode.Live && settings.Mode != PlayMode.Alarm)
            {
                UpdateColumns();
            }

            settings.Mode = PlayMode.Live;

            // Runs after the mode change so the status bar takes its live branch with the row
            // count only.
            InitStatus();
            gridView.ClearSelection();
            gridView.FocusedColumn = null;
            gridView.FocusedRowHandle = 0;

            // Live view allows single selection only; GoPause turns multi-select back on.
            gridView.OptionsSelection.MultiSelect = false;

            UpdateToolbar();
            ShowSignalTree(true, false);

            ApplyGrouping();
        }

        /// <summary>
        /// Same sequence as GoLiveEvent but binds alarmDataList, sets Alarm mode and does not call
        /// ApplyGrouping.
        /// </summary>
        private void GoLiveAlarm()
        {
            idleTimer?.Stop();
            advanceTimer.Enabled = true;

            // abort query
            if (settings.Mode == PlayMode.AlarmPareto)
            {
                AbortParetoQuery();
            }

            if (settings.Mode == PlayMode.Query || settings.Mode == PlayMode.AlarmPareto)
            {
                expandedGroupValues.Clear();
                ResetRequests();
                UpdateQueryState(false);
            }

            // clear column filter
            if (settings.AutoClearFilter || settings.Mode == PlayMode.AlarmPareto)
            {
                gridView.ClearColumnsFilter();
            }
            
            lock (dataLock)
            {
                this.pauseDataSet = null;
                this.pauseDataList = null;
            }

            gridControl.DataSource = this.alarmDataList;

            AddLiveColumns();

            if (settings.Mode != PlayMode.Live && settings.Mode != PlayMode.Alarm)
            {
                UpdateColumns();
            }

            settings.Mode = PlayMode.Alarm;

            InitStatus();
            gridView.ClearSelection();
            gridView.FocusedColumn = null;
            gridView.FocusedRowHandle = 0;

            gridView.OptionsSelection.MultiSelect = false;

            UpdateToolbar();
            ShowSignalTree(true, false);
        }

        /// <summary>
        /// Offline mode ignores this call. Leaving Pause keeps the accumulated data, while every
        /// other mode clears it first. Only Alarm leads to GoLiveAlarm; Pause, Query, Live and
        /// AlarmPareto lead to GoLiveEvent.
        /// </summary>
        private void GoLive()
        {
            // ignore if in offline mode
            if (settings.Mode == PlayMode.Offline)
                return;

            // coming from pause the data are kept
            if (settings.Mode != PlayMode.Pause)
            {
                ClearData();
            }
            if (settings.Mode == PlayMode.Pause || settings.Mode == PlayMode.Query || settings.Mode == PlayMode.Live ||
                settings.Mode == PlayMode.AlarmPareto)
            {
                GoLiveEvent();
            }
            else
            {
                GoLiveAlarm();
            }
        }

        /// <summary>
        /// Empties the live and alarm collections and their pending buffers under the lock; these
        /// collections are not null-checked, so they must exist. It then cancels requests and runs
        /// one advance tick at once rather than waiting for the timer.
        /// </summary>
        private void RefreshLive()
        {
            lock (dataLock)
            {
                this.liveDataList.Clear();
                this.liveDataSet.Clear();

                this.alarmDataList.Clear();
                this.alarmDataDict.Clear();

                SetStatus();

                this.dataToAdd = null;
                this.dataToRemove = null;
                this.alarmDataToAdd = null;
                this.alarmDataToRemove = null;
            }
            
            ResetRequests();
            OnAdvanceTimerTick(this, EventArgs.Empty);
        }

        /// <summary>
        /// A RequestId of -1 means nothing is outstanding, so only non-negative ids are cancelled.
        /// Each request's ReceiveTime is set back to DateTime.MinValue.Ticks, for both live and
        /// alarm requests.
        /// </summary>
        private void ResetRequests()
        {
            foreach (var request in liveData.Values)
            {
                if (request.RequestId >= 0)
                {
                    hdReader.EventManager.CancelRequest(request.RequestId);
                    request.RequestId = -1;
                }
                request.ReceiveTime = DateTime.MinValue.Ticks;
            }

            foreach (var request in alarmData.Values)
            {
                if (request.RequestId >= 0)
                {
                    hdReader.EventManager.CancelRequest(request.RequestId);
                    request.RequestId = -1;
                }
                request.ReceiveTime = DateTime.MinValue.Ticks;
            }
        }

        /// <summary>
        /// Freezes the current rows. An EventMonitor host never pauses. The timers are switched
        /// before the mode check, so that part also runs outside Live and Alarm.
        /// </summary>
        private void GoPause()
        {
            // no pause in EventMonitor mode
            if (hostType == HostType.EventMonitor)
                return;

            idleTimer?.Start();
            advanceTimer.Enabled = false;

            if (settings.Mode != PlayMode.Live && settings.Mode != PlayMode.Alarm)
                return;

            isNewQuery = true;

            settings.Mode = PlayMode.Pause;

            SetStatus();

            // Recorded as the end of the range that ExecutePauseQuery uses.
            pauseTime = DateTime.UtcNow;

            // deep copy
            pauseDataSet = liveDataSet.Clone();
            pauseDataList = liveDataList.Clone();

            // Captured before the DataSource swap so the same row handle can be focused and
            // selected again afterwards.
            int currentFocusedRowHandle = gridView.FocusedRowHandle;
            this.gridControl.DataSource = this.pauseDataList;

            this.gridView.OptionsSelection.MultiSelect = true;
            
            //restore focused row
            this.gridView.FocusedRowHandle = currentFocusedRowHandle;
            this.gridView.SelectRow(currentFocusedRowHandle);

            if (settings.UseGrouping)
                RestoreGrouping();

            UpdateToolbar();
            ShowSignalTree(true, false);
        }

        protected void ExecuteQuery(IEnumerable<string> hdIds, string queryName, DateTime endTime)
        {
            // Converts the end time to ticks and queries from tick 0.
            ExecuteQuery(hdIds, queryName, 0L, endTime.Ticks);
        }

        /// <summary>
        /// Only acts in Pause. It queries the live ids from tick 0 up to pauseTime in record units.
        /// isPauseQueryRunning is set before GoQuery, and the mode stays Pause.
        /// </summary>
        private void ExecutePauseQuery()
        {
            if (settings.Mode != PlayMode.Pause)
                return;
            
            MultiEventQuery query = new MultiEventQuery("updateQuery", string.Empty);

            query.Range = new QueryRange(true, false, new TimeRangeUtc(0, pauseTime.Ticks, true), QueryRange.RangeUnit.Records);
            
            var eventQuery = new EventQuery();
            eventQuery.Events = new MultiExpression();
            eventQuery.Events.SetHdIds(settings.LiveIds.ToList());

            query.Queries.Add(eventQuery);
            
            isPauseQueryRunning = true;
            GoQuery(query, settings.Mode, true);
        }

        protected void ExecuteQuery(IEnumerable<string> hdIds, string queryName, long startTime, long endTime)
        {
            // A null id list returns without running a query or changing the status.
            if (hdIds == null) 
                return;

            MultiEventQuery query = new MultiEventQuery(queryName, string.Empty);

            query.Range = new QueryRange(true, false, new TimeRangeUtc(startTime, endTime, true), QueryRange.RangeUnit.Records);

            EventQuery eventQuery = new EventQuery();
            eventQuery.Events = new MultiExpression();
            eventQuery.Events.SetHdIds(hdIds);

            query.Queries.Add(eventQuery);


            // Passes the current mode, not Query, so the caller's play mode is kept.
            GoQuery(query, settings.Mode, true);
        }

        /// <summary>
        /// Prefers cachedQuery. Without one, it falls back to the combo selection, which clears the
        /// data first and does nothing when no query is selected.
        /// </summary>
        private void RefreshQuery(bool bFormAllowed)
        {
            if (cachedQuery != null)
                GoQuery(cachedQuery, PlayMode.Query, bFormAllowed);
            else
                GoQuery(bFormAllowed);
        }

        private void GoQuery(bool bFormAllowed)
        {
            if (comboQuery.SelectedQuery == null)
                return;

            //clear data and views
            ClearData();

            //execute query
            IMultiHdQuery baseQuery = comboQuery.SelectedQuery;
            GoQuery(baseQuery, PlayMode.Query, bFormAllowed);
        }

        #endregion
    }
}
