/*
 * Turns grid rows of events into commands for other views and acknowledges events, either through
 * the HD reader's event manager or, for local acknowledgment in alarm mode, directly in
 * alarmDataDict. A double click collects the clicked row, or every child row of a clicked group,
 * and TryRowCommand builds EventRowCommand objects with CreateCommand and sends them through the
 * host's IViewCommander; rowCommandTimer keeps the collected rows only until it fires.
 * Acknowledging starts from the Ack All button, the ack check box or the ack comment editor, each
 * building an EventAckRequest with CreateAckRequest and setting the affected rows to Pending after
 * a successful server request. Server responses reach hdReader_Acknowledged, which copies the ack
 * details into the live, alarm, query or pause data and refreshes the grid on the control's
 * thread. Index lookups into the shared list are made under dataLock and checked against the list
 * count there.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Linq;
using System.Globalization;


using qualelia.Client.View;
using qualelia.Controls;
using qualelia.Controls.Dialogs;
using qualelia.Data;
using qualelia.HD.Client;
using qualelia.HD.Client.Forms;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Forms.Controls;
using qualelia.HD.Common;
using qualelia.Utility;
using qualelia.View.EventTable.Dialogs;
using qualelia.Data.Options;
using qualelia.View.EventTable.Properties;
using qualelia.View.HdQueries;
using qualelia.View.HdQueries.Collections;
using qualelia.View.Utility.Dialogs;
using qualelia.View.Utility.Enums;

using DevExpress.Data;
using DevExpress.Printing;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace qualelia.View.EventTable
{
    public partial class EventTable : UserControl, IView3
    {
        #region Row command

        /// <summary>
        /// Copies the event's identity, texts and flags into a new command and then refines its
        /// time window and trend signals from the signal's info strings. Stamp is built from
        /// UtcTicks as a UTC time, and StampDurationStart starts equal to it, moving back only when
        /// an event duration is applied below.
        /// </summary>
        static EventRowCommand CreateCommand(EventReaderData data)
        {
            EventRowCommand command = new EventRowCommand();
            command.Server = data.Server;
            command.Store = data.Store;
            command.Id = data.Id;
            command.Folder = data.Folder;
            command.Name = data.Text.Name;
            command.Comment1 = data.Text.Comment1;
            command.Comment2 = data.Text.Comment2;
            command.Stamp = new DateTime(data.UtcTicks, DateTimeKind.Utc);
            command.StampDurationStart = command.Stamp;
            command.Message = data.Message;
            command.Ack = data.Ack;
            command.TriggerIn = data.TriggerIn;
            command.TriggerOut = data.TriggerOut;
            command.Priority = data.Priority;
            command.Texts = data.GetTexts();
            command.Floats = data.GetFloats();

            //parse trend signals and time spans
            HdReaderSignal signal = data.Signal as HdReaderSignal;
            // Without an HdReaderSignal the command carries only the copied fields, with no time
            // spans and no trend signals.
            if (signal == null)
                return command;

            List<string> flags = signal.GetInfoStrings("UseTimeSpanX");
            // A missing UseTimeSpanX entry counts as enabled, so spans are read unless the first
            // flag is set to something other than "1".
            if (flags == null || flags[0] == "1")
            {
                var prePost = signal.GetInfoStrings("TimeSpanX");
                if (prePost != null)
                {
                    // TimeSpanX holds pre and post spans in milliseconds as invariant-culture
                    // strings, so "1500" gives 1.5 s whatever the user's locale.
                    command.PreSpanX = TimeSpan.FromMilliseconds(double.Parse(prePost[0], CultureInfo.InvariantCulture));
                    command.PostSpanX = TimeSpan.FromMilliseconds(double.Parse(prePost[1], CultureInfo.InvariantCulture));
                    var units = signal.GetInfoStrings("TimeSpanXUnit");
                    if(units != null)
                    {
                        // Event/Triggerwindow
                        if (units[0] == "3" || units[0] == "4")
                        {
                            // Unit "4" replaces the configured post span with a fifth of the
                            // duration, which is in ticks. Example: Duration 50,000,000 (5 s)
                            // gives PostSpanX 1 s, then PreSpanX 6 s and StampDurationStart 5 s
                            // before Stamp. Unit "3" keeps the configured post span.
                            if (units[0] == "4" && data.Duration != 0)
                            {
                                // 20 % extra duration
                                command.PostSpanX = new TimeSpan(data.Duration / 5);
                            }

                            if (data.Duration == 0)
                            {
                                // A zero duration has no start to reach back to, so the window is
                                // made symmetric around the stamp.
                                command.PreSpanX = command.PostSpanX;
                            }
                            else
                            {
                                // Post duration
                                var durationTimeSpan = new TimeSpan(data.Duration);
                                // The pre span covers the whole duration plus the post span, so
                                // the window opens a post span before the event's start.
                                command.PreSpanX = command.PostSpanX + durationTimeSpan;
                                // StampDurationStart
                                command.StampDurationStart = command.Stamp - durationTimeSpan;
                            }
                        }
                    }
                }
            }

            flags = signal.GetInfoStrings("UseTrendSignals");
            // As with time spans, a missing UseTrendSignals entry counts as enabled.
            if (flags == null || flags[0] == "1")
            {
                var trendSignal = signal.GetInfoStrings("TrendSignal");
                var trendGraph = signal.GetInfoInts("TrendGraph");
                var trendYAxis = signal.GetInfoInts("TrendYAxis");
                var trendYConfig = signal.GetInfoStrings("TrendYConfig");
                if (trendSignal != null && trendGraph != null && trendYAxis != null)
                {
                    // Only as many trend signals are built as all three required lists can supply.
                    // Example: 3 signal ids, 2 graph indexes and 3 axis indexes give 2 entries.
                    int count = Math.Min(Math.Min(trendSignal.Count, trendGraph.Count), trendYAxis.Count);
                    command.TrendSignals = new List<EventRowCommand.TrendSignal>(count);
                    for (int i = 0; i < count; ++i)
                    {
                        EventRowCommand.TrendSignal ts = new EventRowCommand.TrendSignal();
                        ts.SignalId = trendSignal[i];
                        ts.GraphIndex = trendGraph[i];
                        ts.YAxisIndex = trendYAxis[i];
                        // Y axis configuration is optional per entry and is null when its list is
                        // missing or shorter than the others.
                        ts.YAxisConfig = trendYConfig != null && i < trendYConfig.Count ? trendYConfig[i] : null;
                        command.TrendSignals.Add(ts);
                    }
                }
            }

            return command;
        }

        /// <summary>
        /// Drops the rows and group text collected by the last row command, so they stay available
        /// only for one timer interval after TryRowCommand started the timer.
        /// </summary>
        void OnRowCommandTimerTick(object sender, EventArgs e)
        {
            rowCommandData.Clear();
            doubleClickGroup = null;
            rowCommandTimer.Stop();
        }

        /// <summary>
        /// Collects the events behind a row handle and sends commands for them. A handle of 0 or
        /// more is a data row; a negative handle that is a group row contributes all of its child
        /// rows and its display text.
        /// </summary>
        void TryRowCommand(int rowHandle)
        {
            rowCommandData.Clear();
            doubleClickGroup = null;
            var list = gridView.DataSource as IList<EventReaderData>;

            if (list != null)
            {
                if (rowHandle >= 0)
                {
                    int index = gridView.GetDataSourceRowIndex(rowHandle);

                    // The data-source index is checked inside dataLock because the list can change
                    // between the grid's lookup and the read.
                    lock (dataLock)
                    {
                        if (index >= 0 && index < list.Count)
                            rowCommandData.Add(list[index]);
                    }
                }
                else if (gridView.IsGroupRow(rowHandle))
                {
                    doubleClickGroup = gridView.GetGroupRowDisplayText(rowHandle);

                    int count = gridView.GetChildRowCount(rowHandle);
                    for (int i = 0; i < count; ++i)
                    {
                        int childRowHandle = gridView.GetChildRowHandle(rowHandle, i);
                        int index = gridView.GetDataSourceRowIndex(childRowHandle);

                        lock (dataLock)
                        {
                            if (index >= 0 && index < list.Count)
                                rowCommandData.Add(list[index]);
                        }
                    }
                }
            }

            IViewCommander commander = host.GetService(typeof(IViewCommander)) as IViewCommander;
            // With no commander service or no collected events nothing is sent and the timer is
            // not started.
            if (commander == null || rowCommandData.Count <= 0)
                return;

            rowCommandTimer.Start();
            // Rule view ids are brought in line with the current view tree before any rule is
            // used.
            UpdateCommandRuleViewIds(commander);
            if (settings.CommandAll)
            {
                // In CommandAll mode only the first collected event is sent, to the parent
                // container.
                EventRowCommand command = CreateCommand(rowCommandData[0]);
                IViewContainer parent = commander.GetParentContainer(null);
                commander.SendCommand(command, parent);
            }
            else
            {
                List<string> targetViewIds = new List<string>();
                HashSet<string> addedViewIds = new HashSet<string>();
                foreach (EventReaderData data in rowCommandData)
                {
                    // Each event uses only the first rule that applies to it; the break statements
                    // below end the rule search whether or not anything was sent.
                    foreach (CommandRule rule in settings.CommandRules)
                    {
                        if (rule.AppliesTo(data))
                        {
                            targetViewIds.Clear();
                            foreach (string viewId in rule.ViewIds)
                            {
                                string viewIdParent = ParentGUIDPrefix + viewId;
                                // addedViewIds spans all events of this call, so each target view
                                // gets at most one command, from the first event whose rule names
                                // it.
                                if (addedViewIds.Add(viewIdParent))
                                    targetViewIds.Add(viewIdParent);
                            }
                            // When every view of the matching rule has already been served, this
                            // event sends nothing and no later rule is tried for it.
                            if (targetViewIds.Count <= 0)
                                break;

                            EventRowCommand command = CreateCommand(data);
                            string focusViewIdParent = ParentGUIDPrefix + rule.FocusViewId;
                            commander.SendCommand(command, targetViewIds, focusViewIdParent, null);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes each rule's view ids through a view tree limited to command-capable views and
        /// stores back the ids the tree reports as checked. When the commander creates no tree, the
        /// rules keep their ids.
        /// </summary>
        void UpdateCommandRuleViewIds(IViewCommander commander)
        {
            IViewTree tree = commander.CreateViewTree();
            // View 3 not implemented? don't store view ids
            if (tree == null)
                return;

            tree.MultiSelect = false;
            tree.ShowCheckboxes = true;
            tree.UseCommandTypeFilter = true;
            tree.CommandTypeFilter = ViewCommandType.Command;

            foreach (CommandRule rule in settings.CommandRules)
            {
                tree.CheckedViewIds = rule.ViewIds;
                rule.ViewIds = tree.CheckedViewIds.ToList();
            }
        }

        #endregion

        #region Row double-clicke

        /// <summary>
        /// rowDoubleClicked is set before any check, so it records the double click even when the
        /// right button or a non-row area was hit.
        /// </summary>
        void gridView_DoubleClick(object sender, EventArgs e)
        {
            rowDoubleClicked = true;
            if (lastButtonUp != MouseButtons.Left)
                return;

            // The hit is computed from the current cursor position, converted to grid coordinates.
            GridHitInfo hitInfo = gridView.CalcHitInfo(gridControl.PointToClient(Cursor.Position));
            if (!hitInfo.InRow)
                return;

            // In an Analyst host a double click moves marker 1 to the event's time instead of
            // sending commands.
            if (hostType == HostType.Analyst)
            {
                // synchronize marker
                IMarkerSynchronization markSync = host.GetService(typeof(IMarkerSynchronization)) as IMarkerSynchronization;
                if (markSync != null)
                {
                    EventReaderData data = gridView.GetRow(hitInfo.RowHandle) as EventReaderData;
                    if (data != null)
                    {
                        var eventTime = new DateTime(data.UtcTicks, DateTimeKind.Utc);
                        // The UTC event time is converted to local ticks before the time
                        // synchronizer maps it to a sample.
                        long sample = host.TimeSynchronizer.SystemToSample(eventTime.ToLocalTime().Ticks);

                        // force the move event always, even if the left view is selected, because maybe the markers of the view weren't synchronized anymore
                        markSync.ChangeMarkerTime1(sample, this, true);
                    }
                }
            }
            else if (!settings.CommandOnSelect)
                TryRowCommand(hitInfo.RowHandle);
        }

        #endregion

        #region Acknowledge

        /// <summary>
        /// Fills the operating-system user as "machine/user". Without an IUserInfoProvider the HD
        /// and client user fields are not set, and the request is returned that way.
        /// </summary>
        EventAckRequest CreateAckRequest()
        {
            EventAckRequest request = new EventAckRequest();

            string osName = Environment.MachineName;
            request.UserOs = osName + "/" + Environment.UserName;

            IUserInfoProvider provider = host.GetService(typeof(IUserInfoProvider)) as IUserInfoProvider;
            if (provider == null)
                return request;

            request.UserHd = provider.CurrentServerHd + "/" + provider.CurrentUserHd.Name;
            request.UserClient = provider.CurrentServerPda + "/" + provider.CurrentUserPda.Name;

            return request;
        }

        /// <summary>
        /// Clears the dialog so no earlier comment is reused, and places it by offsetting by half
        /// the size difference. Example: control 800x600 and dialog 400x300 give an offset of
        /// 200,150.
        /// </summary>
        DialogResult ShowFormAckComment()
        {
            formAckComment.Clear();
            Point pt = PointToScreen(Location);
            Size size = Size - formAckComment.Size;
            size = new Size(size.Width / 2, size.Height / 2);
            formAckComment.Location = pt + size;
            return formAckComment.ShowDialog(this);
        }

        /// <summary>
        /// Acknowledges every visible row that is not yet acknowledged, or with LocalAck in alarm
        /// mode every entry of alarmDataDict.
        /// </summary>
        private void btnAckAll_Click(object sender, EventArgs args)
        {
            if (gridView.DataRowCount == 0)
                return;

            var ackRequest = CreateAckRequest();
            List<EventReaderData> ackList = new List<EventReaderData>();

            // With ForceAckComment, cancelling the comment dialog cancels the whole
            // acknowledgment.
            if (settings.ForceAckComment)
            {
                if (ShowFormAckComment() == DialogResult.OK)
                    ackRequest.RawComment = formAckComment.RawComment;
                else
                    return;
            }

            // Local acknowledgment in alarm mode changes alarmDataDict directly and sends nothing
            // to the server.
            if (settings.LocalAck && settings.Mode == PlayMode.Alarm)
            {
                bool removedAlarms = false;
                lock(dataLock)
                {
                    List<string> triggerOutAlarms = new List<string>();
                    foreach (KeyValuePair<string, EventReaderData> pair in alarmDataDict)
                    {
                        EventReaderData data = pair.Value;
                        if (data.TriggerOut)
                        {
                            // Alarms whose trigger has gone out are removed, the others marked
                            // acknowledged. Keys are collected first because a Dictionary cannot
                            // be changed while it is being enumerated.
                            triggerOutAlarms.Add(pair.Key);
                        }
                        else
                        {
                            data.Ack = true;
                            data.AckComment = ackRequest.RawComment;
                            data.AckUtcTicks = ackRequest.AckStamp;
                            data.UserClient = ackRequest.UserClient;
                            data.UserHd = ackRequest.UserHd;
                            data.UserOs = ackRequest.UserOs;
                        }
                    }
                    if(triggerOutAlarms.Count > 0)
                    {
                        removedAlarms = true;
                        foreach(string key in triggerOutAlarms)
                        {
                            alarmDataDict.Remove(key);
                        }
                    }
                }

                // Removing alarms needs a full alarm refresh; otherwise a layout change redraws
                // the changed ack fields.
                if(removedAlarms)
                {
                    RefreshAlarms();
                }
                else
                {
                    gridView.LayoutChanged();
                }
            }
            else
            {
                // Loops over visible data row handles 0 to DataRowCount - 1, so rows hidden by a
                // filter are not acknowledged.
                for (int i = 0; i < gridView.DataRowCount; i++)
                {
                    var data = (EventReaderData)gridView.GetRow(i);
                    // For a null row the lifted comparison is false, so such rows are skipped;
                    // states up to Pending are included.
                    if (data?.AckState <= EventState.Pending)
                    {
                        ackRequest.Add(data);
                        ackList.Add(data);
                    }
                }
                
                if (ackRequest.ItemCount == 0)
                    return;

                // When the request fails, no row state changes.
                if (!hdReader.EventManager.Acknowledge(ackRequest))
                    return;

                foreach (var data in ackList)
                {
                    // Pending rows keep their state; only NotAcknowledged ones move to Pending.
                    if (data.AckState == EventState.NotAcknowledged)
                        data.AckState = EventState.Pending;
                }
            }
        }

        /// <summary>
        /// Replaces the ack check box's own toggle with an acknowledgment request for the focused
        /// row and all selected rows. Only the auto filter row keeps the normal editor behaviour.
        /// </summary>
        private void checkEdit_EditValueChanging(object sender, ChangingEventArgs e)
        {
            if (gridView.FocusedRowHandle == GridControl.AutoFilterRowHandle)
                return;

            // The value change is cancelled so the check box shows the row's ack state, not the
            // click.
            e.Cancel = true;
            gridView.CloseEditor();

            if (gridView.FocusedRowHandle < 0)
                return;

            var list = gridView.DataSource as IList<EventReaderData>;
            if (list == null)
                return;

            // Rows already past Pending cannot be acknowledged again or unacknowledged from the
            // check box.
            if ((int)e.OldValue > (int)EventState.Pending)
                return;

            var ackRequest = CreateAckRequest();
            
            List<EventReaderData> ackList = new List<EventReaderData>();
            // The HashSet merges the selection with the focused row, so a focused row that is also
            // selected is added once.
            var rows = new HashSet<int>(gridView.GetSelectedRows());
            rows.Add(gridView.FocusedRowHandle);
            foreach(int row in rows)
            {
                int index = gridView.GetDataSourceRowIndex(row);
                lock(dataLock)
                {
                    if (index >= 0 && index < list.Count && list[index].AckState <= EventState.Pending)
                    {
                        ackRequest.Add(list[index]);
                        ackList.Add(list[index]);
                    }
                }
            }

            if (settings.ForceAckComment)
            {
                // For a single row with the comment column showing, in Pause, Offline or idle
                // Query mode, the inline comment editor is opened in Tomato instead of the dialog.
                // The acknowledgment is then sent by the comment editor handlers, not here.
                if (rows.Count == 1 && colAckComment.Visible)
                {
                    if (settings.Mode == PlayMode.Pause || settings.Mode == PlayMode.Offline || (settings.Mode == PlayMode.Query && queryRequestId < 0)) // no check for query, client can do other request that replaces result
                    {
                        ackCommentEdit.Appearance.BackColor = Color.Tomato;
                        gridView.FocusedColumn = colAckComment;
                        gridView.ShowEditor();
                        return;
                    }
                }

                if (ShowFormAckComment() == DialogResult.OK)
                    ackRequest.RawComment = formAckComment.RawComment;
                else
                    return;
            }

            // Local alarm acknowledgment looks up each requested event by store and id. Alarms
            // whose trigger has gone out are removed, and every found alarm gets the request's ack
            // fields.
            if(settings.LocalAck && settings.Mode == PlayMode.Alarm)
            {
                bool removedAlarms = false;
                lock(dataLock)
                {
                    foreach(string storeName in ackRequest.StoreNames)
                    {
                        foreach(EventAckItem item in ackRequest.GetItems(storeName))
                        {
                            EventReaderData data;
                            if (alarmDataDict.TryGetValue(GetAlarmKey(storeName, item.EventId), out data))
                            {
                                if(data.TriggerOut)
                                {
                                    alarmDataDict.Remove(GetAlarmKey(storeName, item.EventId));
                                    removedAlarms = true;
                                }

                                data.Ack = true;
                                data.AckComment = ackRequest.RawComment;
                                data.AckUtcTicks = ackRequest.AckStamp;
                                data.UserClient = ackRequest.UserClient;
                                data.UserHd = ackRequest.UserHd;
                                data.UserOs = ackRequest.UserOs;
                            }
                        }
                    }
                }
                if(removedAlarms)
                {
                    RefreshAlarms();
                }

            }
            else if (!hdReader.EventManager.Acknowledge(ackRequest))
            {
                return;
            }

            foreach (var data in ackList)
            {
                if (data.AckState == EventState.NotAcknowledged)
                    data.AckState = EventState.Pending;

                // Each row is refreshed through its current list position and row handle; rows no
                // longer in the list or not shown are skipped.
                int row = list.IndexOf(data);
                if (row >= 0)
                {
                    int rowHandle = gridView.GetRowHandle(row);
                    if (rowHandle >= 0)
                        gridView.RefreshRow(rowHandle);
                }
            }
        }

        /// <summary>
        /// Saves the focused row's comment at edit start in resetAckComment, with an empty string
        /// for none, so a cancelled or failed edit can restore it. A null value tells the Leave
        /// handler that no row was captured.
        /// </summary>
        private void ackCommentEdit_Enter(object sender, EventArgs e)
        {
            // The comment dialog's editor shares these handlers (FormAckComment assigns this
            // repository item); it edits no row.
            if (hostType == HostType.Analyst || formAckComment.Contains(sender as Control))
                return;

            resetAckComment = null;
            if (gridView.FocusedRowHandle < 0)
                return;

            var list = gridView.DataSource as IList<EventReaderData>;
            if (list == null)
                return;

            int index = gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle);
            lock (dataLock)
            {
                if (index >= 0 && index < list.Count)
                    resetAckComment = list[index].AckComment ?? string.Empty;
            }
        }

        private void ackCommentEdit_Leave(object sender, EventArgs e)
        {
            if (hostType == HostType.Analyst || formAckComment.Contains(sender as Control))
                return;

            // Clears the Tomato highlight set by the check box handler.
            ackCommentEdit.Appearance.BackColor = SystemColors.Window;
            if (gridView.FocusedRowHandle < 0)
                return;

            // A null value means the edit was never captured or was already committed by the
            // KeyDown or SelectedValueChanged handler.
            if (resetAckComment == null)
                return;

            var list = gridView.DataSource as IList<EventReaderData>;
            if (list == null)
                return;

            ComboBoxEdit acommentEdit = sender as ComboBoxEdit;
            if (acommentEdit == null)
                return;

            int index = gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle);
            bool commitChanged = false;
            EventReaderData data = null;

            lock (dataLock)
            {
                if (index >= 0 && index < list.Count)
                    data = list[index];
            }

            if (data != null)
            {
                string comment = acommentEdit.EditValue as string;
                // The order of conditions matters: the confirmation is shown only for a changed
                // comment, and the request is sent only after Yes.
                if (comment != null && comment != resetAckComment &&
                    MessageBox.Show(this, Resources.AcknowledgeEventMessage,
                                            Resources.AcknowledgeCaption,
                                            MessageBoxButtons.YesNo) == DialogResult.Yes &&
                     UpdateAckComment(data, comment))
                {
                    lock (dataLock)
                        data.AckState = EventState.Pending;
                    commitChanged = true;
                }

                // A committed change closes the editor and keeps its value; anything else restores
                // the saved comment and hides the editor so the edit is dropped.
                if (commitChanged)
                    gridView.CloseEditor();
                else
                {
                    lock (dataLock)
                        data.AckComment = resetAckComment;
                    gridView.HideEditor();
                }
                resetAckComment = null;

                gridView.RefreshRow(gridView.FocusedRowHandle);
            }
        }

        /// <summary>
        /// Sends a one-event acknowledgment that carries a comment and returns whether the event
        /// manager accepted it.
        /// </summary>
        bool UpdateAckComment(EventReaderData data, string text)
        {
            EventAckRequest request = CreateAckRequest();
            request.Add(data);
            // For an already acknowledged event the original ack time and users are kept, so only
            // the comment is replaced.
            if (data.AckState == EventState.Acknowledged)
            {
                request.AckStamp = data.AckUtcTicks;
                request.UserOs = data.UserOs;
                request.UserHd = data.UserHd;
                request.UserClient = data.UserClient;
            }
            request.RawComment = string.Empty;
            // Texts from setAckComments get the prefix "\ ", and every backslash in the text is
            // doubled. Example: a\b not in the set becomes a\\b; in the set it becomes \ a\\b.
            if (setAckComments.Contains(text))
                request.RawComment = @"\ ";
            request.RawComment += text.Replace(@"\", @"\\");
            return hdReader.EventManager.Acknowledge(request);
        }

        /// <summary>
        /// Return commits the typed comment while the dropdown is closed and the comment dialog is
        /// hidden.
        /// </summary>
        private void ackCommentEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (hostType == HostType.Analyst)
                return;

            if (formAckComment.Visible)
                return;

            ComboBoxEdit cb = sender as ComboBoxEdit;
            if (cb == null)
                return;

            if (cb.IsPopupOpen)
                return;

            if (e.KeyCode != Keys.Return)
                return;

            if (gridView.FocusedRowHandle < 0)
                return;

            var list = gridView.DataSource as IList<EventReaderData>;
            if (list == null)
                return;

            int index = gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle);
            lock (dataLock)
            {
                if (index >= 0 && index < list.Count)
                {
                    // On success the row becomes Pending; on failure the saved comment is put
                    // back.
                    if (UpdateAckComment(list[index], cb.Text))
                        list[index].AckState = EventState.Pending;
                    else
                        list[index].AckComment = resetAckComment;
                }
            }

            // The key is marked handled so the grid does not also act on Return, and clearing
            // resetAckComment makes the Leave handler skip its own commit.
            e.Handled = true;
            resetAckComment = null;
            gridView.CloseEditor();
            gridView.RefreshRow(gridView.FocusedRowHandle);
        }

        /// <summary>
        /// Picking an entry from the dropdown commits it at once, like Return in the KeyDown
        /// handler.
        /// </summary>
        private void ackCommentEdit_SelectedValueChanged(object sender, EventArgs e)
        {
            if (hostType == HostType.Analyst)
                return;

            // The comment dialog's editor shares these handlers; its Clear runs before it is shown.
            if (formAckComment.Visible || formAckComment.Contains(sender as Control))
                return;

            if (gridView.FocusedRowHandle < 0)
                return;

            var list = gridView.DataSource as IList<EventReaderData>;
            if (list == null)
                return;

            lock (dataLock)
            {
                // Like the other ack handlers, only an index inside the list is used.
                int index = gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle);
                ComboBoxEdit ackCommentEdit = sender as ComboBoxEdit;
                if (index >= 0 && index < list.Count)
                {
                    // When the request fails or the sender is no ComboBoxEdit, the saved comment,
                    // or an empty one, is restored.
                    if (ackCommentEdit != null && UpdateAckComment(list[index], ackCommentEdit.Text))
                        list[index].AckState = EventState.Pending;
                    else
                        list[index].AckComment = resetAckComment ?? string.Empty;
                }
            }
            resetAckComment = null;
            gridView.CloseEditor();
            gridView.RefreshRow(gridView.FocusedRowHandle);
        }

        /// <summary>
        /// Applies a server acknowledgment response to every held copy of the listed events, then
        /// refreshes the grid.
        /// </summary>
        void hdReader_Acknowledged(EventAckResponse response)
        {
            if ((response?.Items?.Length ?? 0) == 0)
                return;

            EventAckItem delItem = default(EventAckItem);
            // build search predicate
            Predicate<EventReaderData> pred = (data) =>
            {
                return data.Store == response.StoreName &&
                        data.Id == delItem.EventId &&
                        data.UtcTicks == delItem.Stamp;
            };

            bool removedAlarms = false;
            bool refreshView = false;
            lock (dataLock)
            {
                // update live list
                foreach (EventAckItem ei in response.Items)
                {
                    delItem = ei;
                    // The live set is updated in every mode.
                    foreach (EventReaderData data in liveDataSet.FindAll(pred))
                    {
                        refreshView = true;
                        UpdateAckParameters(data, response);
                    }
                    string alarmKey = GetAlarmKey(response.StoreName, delItem.EventId);
                    EventReaderData alarm;
                    // An alarm with the same key is removed only when its trigger has gone out and
                    // its stamp matches. Otherwise its ack fields are updated; TryGetValue leaves
                    // alarm null on a miss, so absent keys are skipped.
                    if (alarmDataDict.TryGetValue(alarmKey, out alarm) && alarm.TriggerOut && delItem.Stamp == alarm.UtcTicks)
                    {
                        alarmDataDict.Remove(alarmKey);
                        removedAlarms = true;
                    }
                    else if (alarm != null)
                    {
                        refreshView = true;
                        UpdateAckParameters(alarm, response);
                    }
                }
                // Query mode also updates the query result; Pause mode updates the pause snapshot,
                // or the query result when no snapshot exists.
                if (settings.Mode == PlayMode.Query && queryDataSet != null)
                {
                    // update query list
                    foreach (EventAckItem ei in response.Items)
                    {
                        delItem = ei;
                        foreach (EventReaderData data in queryDataSet.FindAll(pred))
                        {
                            refreshView = true;
                            UpdateAckParameters(data, response);
                        }
                    }
                }
                else if (settings.Mode == PlayMode.Pause)
                {
                    if (pauseDataSet != null)
                    {
                        // update pause list
                        foreach (EventAckItem ei in response.Items)
                        {
                            delItem = ei;
                            foreach (EventReaderData data in pauseDataSet.FindAll(pred))
                            {
                                refreshView = true;
                                UpdateAckParameters(data, response);
                            }
                        }
                    }
                    else if (queryDataSet != null)
                    {
                        // update query list
                        foreach (EventAckItem ei in response.Items)
                        {
                            delItem = ei;
                            foreach (EventReaderData data in queryDataSet.FindAll(pred))
                            {
                                refreshView = true;
                                UpdateAckParameters(data, response);
                            }
                        }
                    }
                } // else PlayMode.Alarm does not need any updates
            }

            if(removedAlarms || refreshView)
            {
                // The grid update runs outside dataLock and is passed on to the control's thread.
                UpdateGridAfterAcknowledge(removedAlarms);
            }
        }

        /// <summary>
        /// Every matching event gets the response's single ack time, comment and users; AckState is
        /// not changed here.
        /// </summary>
        static void UpdateAckParameters(EventReaderData data, EventAckResponse response)
        {
            data.AckUtcTicks = response.AckStamp;
            data.AckComment = response.AckComment;
            data.UserHd = response.UserHd;
            data.UserOs = response.UserOs;
            data.UserClient = response.UserClient;
        }

        private void UpdateGridAfterAcknowledge(bool removedAlarms)
        {
            // When MarshalAction takes the call (it then returns true), this run stops and the
            // body runs in the repeated call.
            if (MarshalAction(delegate { UpdateGridAfterAcknowledge(removedAlarms); }))
                return;

            if(removedAlarms)
            {
                RefreshAlarms();
            }

            gridView.LayoutChanged();
            // restrict automatic filtering to new events after acknowledging
            object ackFilterValue = gridView.GetAutoFilterValue(colAck);
            // The auto filter value is only acted on when it is an int equal to NotAcknowledged;
            // refreshFilter is set under dataLock because it is shared with other code.
            if (ackFilterValue is int)
            {
                int ackState = (int)ackFilterValue;
                if (ackState == (int)EventState.NotAcknowledged)
                {
                    lock (dataLock)
                        refreshFilter = true;
                }
            }
        }

        #endregion
    }
}
