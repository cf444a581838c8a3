using DevExpress.Data.Filtering;
using DevExpress.XtraGrid;
using qualelia.Client.View;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.Logging;
using qualelia.Utility;
using qualelia.View.EventTable.Columns;
using qualelia.View.EventTable.Controllers;
using qualelia.View.EventTable.Data;
using qualelia.View.EventTable.Dialogs;
using qualelia.View.EventTable.Properties;
using qualelia.View.EventTable.Sound;
using qualelia.View.EventTable.Tools;
using qualelia.View.HdQueries;
using qualelia.View.HdQueries.Collections;
using qualelia.View.HdQueries.Utility;
using qualelia.View.HdQueries.Utility.Basic_Definitions;
using qualelia.View.Utility;
using qualelia.View.Utility.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Windows.Forms;

namespace qualelia.View.EventTable
{
    public partial class EventTable : UserControl, IView3
    {
        /// <summary>
        /// Runs on its own thread and plays queued alarm sounds one after another. It exits when
        /// soundThreadActive becomes false and soundReset is signalled, and it then disposes
        /// soundReset, so nothing may use that event after this method returns.
        /// </summary>
        private void SoundProc()
        {
            try
            {
                SoundPlayer player = new SoundPlayer();
                // The flag is checked only after each wake-up, so stopping needs both
                // soundThreadActive = false and a Set() on soundReset, or this thread stays
                // blocked in WaitOne.
                while (soundThreadActive)
                {
                    // This count is read without the lock; a sound added just after the check is
                    // still played, because PlaySounds signals soundReset and the loop runs once
                    // more.
                    if (alarmSounds.Count > 0)
                    {
                        HashSet<String> soundsToPlay;
                        // Copy and clear under the same lock that AlarmResponse uses for adding,
                        // so no sound is lost or played twice. Playback then runs outside the
                        // lock, so producers are not blocked while a sound plays.
                        lock (alarmSounds)
                        {
                            // A set holds each sound file once, so a burst of alarms with the same
                            // sound plays it only once per wake-up.
                            soundsToPlay = new HashSet<string>(alarmSounds);
                            alarmSounds.Clear();
                        }
                        foreach (var sound in soundsToPlay)
                        {
                            // Lets shutdown stop between sounds instead of playing through the
                            // whole batch.
                            if (!soundThreadActive)
                            {
                                break;
                            }
                            if (!String.IsNullOrEmpty(sound))
                            {
                                // A file that cannot be loaded or played is logged and skipped, so
                                // the remaining sounds in the batch still play.
                                try
                                {
                                    // Logged where the client's log takes it (warnings and worse).
                                    garroVik.Log(Level.Warning, $"Playing {sound}");
                                    player.SoundLocation = sound;
                                    player.Load();
                                    // PlaySync blocks this thread until the sound ends, so sounds
                                    // never overlap.
                                    player.PlaySync();
                                }
                                catch (Exception ex)
                                {
                                    garroVik.Log(Level.Exception, $"Error playing {sound}: {ex}");
                                }
                            }
                        }
                    }
                    soundReset.WaitOne();
                }
                player.Dispose();
                soundReset.Dispose();
            }
            catch (Exception ex)
            {
                garroVik.Log(Level.Exception, $"Unexpected error in sound playing thread: {ex}");
            }
        }

        private void PlaySounds()
        {
            soundReset.Set();
        }

        /// <summary>
        /// Merges an alarm response into the pending add and remove lists. The grid is only changed
        /// later, by RefreshGrid on the UI thread.
        /// </summary>
        private void AlarmResponse(EventResponse response)
        {
            if (response.Events == null || response.Events.Count == 0)
                return;

            try
            {
                bool restartAutoCommandTimer = false;

                // copy data thread-safe
                lock (dataLock)
                {
                    // find the right LiveStoreData object
                    var storeData = alarmData.Values.FirstOrDefault(
                        l => l.RequestId == response.RequestId || l.RequestIds.Contains(response.RequestId));

                    if (storeData == null)
                    {
                        // The response belongs to a request this view no longer tracks, so it is
                        // dropped.
                        return;
                    }

                    var tempDataToAdd = new List<EventReaderData>();
                    // These lists are handed to RefreshGrid and set to null there, so they are
                    // created again here when needed.
                    if (alarmDataToAdd == null)
                        alarmDataToAdd = new List<EventReaderData>();

                    if (alarmDataToRemove == null)
                        alarmDataToRemove = new List<EventReaderData>();

                    // The newest event time seen so far. Math.Max below keeps it from moving
                    // backwards when events arrive out of order.
                    var lastReceiveTime = storeData.ReceiveTime;

                    EventAckRequest ack = null;
                    if (settings.LocalAck && settings.AutoAck && response.Events.Count > 0)
                    {
                        // One ack request is created per response and its comment, stamp and users
                        // are copied to every event. ack is only set when LocalAck and AutoAck are
                        // both on, which is the same condition used in the loop below.
                        ack = CreateAckRequest();
                    }

                    bool play = false;
                    foreach (var item in response.Events)
                    {
                        lastReceiveTime = Math.Max(lastReceiveTime, item.UtcTicks);
                        if (item.TriggerOut && item.Ack)
                        {
                            var key = GetAlarmKey(item.Store, item.Id);
                            // triggerOut + ack => remove the event from the alarm table
                            if (alarmDataDict.TryGetValue(key, out var eventData))
                            {
                                alarmDataToRemove.Add(eventData);
                            }
                            // Removing a key that is not there is harmless, so Remove runs even
                            // when TryGetValue found nothing.
                            alarmDataDict.Remove(key);
                        }
                        else
                        {
                            if (settings.AutoAck && settings.LocalAck)
                            {
                                // trigger out + local auto ack => remove the event from the alarm table
                                if (item.TriggerOut)
                                {
                                    var key = GetAlarmKey(item.Store, item.Id);
                                    if (alarmDataDict.TryGetValue(key, out var eventData))
                                    {
                                        alarmDataToRemove.Add(eventData);
                                    }
                                    alarmDataDict.Remove(key);

                                    // A cleared alarm under local auto ack never reaches
                                    // tempDataToAdd, so it triggers no auto command and no sound.
                                    continue;
                                }

                                item.Ack = true;
                                item.AckComment = ack.RawComment;
                                item.AckUtcTicks = ack.AckStamp;
                                item.UserClient = ack.UserClient;
                                item.UserHd = ack.UserHd;
                                item.UserOs = ack.UserOs;
                            }

                            tempDataToAdd.Add(item);

                            var alarmKey = GetAlarmKey(item.Store, item.Id);

                            // special case for trigger out events
                            if (item.TriggerOut && alarmDataDict.TryGetValue(alarmKey, out var eventReaderData) &&
                                eventReaderData.Ack)
                            {
                                // special case occurring for transitional events, trigger in/trigger out = true
                                // we want to keep an "ack" in the grid for a moment, which was added by the trigger in event
                                // when we receive the trigger out event (which in our example has "ack" too), we want to delete the event from the dictionary
                                alarmDataToRemove.Add(eventReaderData);
                                alarmDataDict.Remove(alarmKey);
                            }
                            else
                            {
                                // An existing entry with the same store and id is replaced: the
                                // old row is queued for removal and the new one for adding, so the
                                // grid shows one row per alarm.
                                if (alarmDataDict.TryGetValue(alarmKey, out EventReaderData oldData))
                                {
                                    alarmDataToRemove.Add(oldData);
                                    alarmDataDict[alarmKey] = item;
                                    alarmDataToAdd.Add(item);
                                    garroVik.Log("overwriting newer data: " + item.Name);
                                }
                                else
                                {
                                    alarmDataDict[alarmKey] = item;
                                    alarmDataToAdd.Add(item);
                                }

                                // sound handling
                                // trigger in => play sound, trigger out => no sound
                                if (item.TriggerIn && item.Signal != null)
                                {
                                    if (settings.Mode == PlayMode.Alarm || settings.Mode == PlayMode.AlarmPareto)
                                    {
                                        if (item.Signal is HdReaderSignal info)
                                        {
                                            lock (alarmSounds)
                                            {
                                                // Only the first "Sound" info string is used. Add
                                                // returns false for a sound that is already queued,
                                                // so play is true only when something new was
                                                // queued.
                                                play |= alarmSounds.Add(info.GetInfoStrings("Sound")?.FirstOrDefault());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // PlaySounds is called while dataLock is still held; it only signals
                    // soundReset, so the sound thread is not waited on here.
                    if (play)
                    {
                        PlaySounds();
                    }

                    // update receive time
                    storeData.ReceiveTime = lastReceiveTime;

                    // auto-commands
                    if (!settings.CommandAll && storeData.AllowAutoCommands && settings.Mode == PlayMode.Alarm &&
                        tempDataToAdd.Count > 0)
                    {
                        restartAutoCommandTimer = CreateAutoCommands(tempDataToAdd);
                    }
                }

                // Status and the timer are handled outside dataLock because both may marshal to
                // the UI thread.
                if (settings.Mode != PlayMode.Alarm)
                    return;

                // no live update and no error. show the user we are receiving data and no error
                SetStatus(response.Error);

                if (restartAutoCommandTimer)
                    RestartAutoCommandTimer();
            }
            catch (Exception ex)
            {
                garroVik.DebugFormat("Unexpected error in AlarmResponse: {0}", ex);
            }
        }

        /// <summary>
        /// Only restarts the timer if it is not already running. MarshalAction returns true when
        /// the call was posted to the UI thread, so the timer is only enabled on the UI thread.
        /// </summary>
        private void RestartAutoCommandTimer()
        {
            if (autoCommandTimer.Enabled)
                return;

            // ensure we're not shutting down
            if (MarshalAction(RestartAutoCommandTimer))
            {
                return;
            }
            autoCommandTimer.Enabled = true;
        }

        private void OnGridRefreshTimerTick(object sender, EventArgs e)
        {
            RefreshGrid();
        }

        /// <summary>
        /// Takes the pending data lists under dataLock and applies them to the grid on the UI
        /// thread, while keeping focus, selection, the scroll position and grouping.
        /// </summary>
        private void RefreshGrid(bool finalResponse = false)
        {
            if (MarshalAction(() => RefreshGrid(finalResponse)))
            {
                return;
            }

            try
            {
                // we don't want to interrupt our own refreshing of the grid
                gridRefreshTimer.Enabled = false;
                // refreshGridCalls counts calls that happen while a refresh is running, for
                // example through grid events. Only the outermost call does the work.
                refreshGridCalls++;

                if (refreshGridCalls > 1)
                {
                    // this mark is needed if a response was received during RefreshGrid
                    if (finalResponse)
                    {
                        // Adding finalResponseCall marks that a nested call carried a final
                        // response. The check near the end, refreshGridCalls > finalResponseCall,
                        // reads this mark back after the count has been decremented.
                        refreshGridCalls += finalResponseCall;
                    }

                    // only one instance of RefreshGrid is allowed
                    return;
                }

                List<EventReaderData> tempDataToAdd, tempDataToRemove;
                List<EventReaderData> tempAlarmDataToAdd, tempAlarmDataToRemove;
                EventReaderData lastRow = null;
                // data is copied thread-safe as those actions may interfere with other actions that trigger recalculations
                lock (dataLock)
                {
                    if (refreshFilter)
                    {
                        refreshFilter = false;
                        RefreshFilter();
                    }

                    // save time on scrolling and updating if there's no new data anyhow and we don't want to update anyhow
                    if (!finalResponse && !IsNewDataAvailable())
                    {
                        // Reset because this early return skips the decrement at the end.
                        refreshGridCalls = 0;
                        return;
                    }

                    // exchange the data thread-safe
                    tempDataToAdd = dataToAdd;
                    // Taking the lists and setting them to null lets the response handlers start
                    // new lists while this refresh works on the old ones without holding the lock.
                    dataToAdd = null;

                    tempDataToRemove = dataToRemove;
                    dataToRemove = null;

                    tempAlarmDataToAdd = alarmDataToAdd;
                    alarmDataToAdd = null;

                    tempAlarmDataToRemove = alarmDataToRemove;
                    alarmDataToRemove = null;

                    // may be slower than the initial logic, but we need the last entry in an thread-safe manner
                    if (settings.Mode == PlayMode.Live && liveDataSet.Any())
                    {
                        lastRow = liveDataSet.Last();
                    }
                    else if ((settings.Mode == PlayMode.Query || settings.Mode == PlayMode.Offline) && queryDataSet.Any())
                    {
                        // focused row will be unreliable if final responses are not in order
                        // this applies only to the most recent query we send out when none of the requests is finished already
                        lastRow = queryDataSet.Last();
                    }
                    else if (settings.Mode == PlayMode.Alarm && alarmDataDict.Any())
                    {
                        lastRow = GetLast(alarmDataDict.Values);
                    }
                }

                if (tempDataToAdd != null && tempDataToAdd.Count > 0)
                {
                    // New rows are sorted with the same comparer the live set uses, so they are
                    // added in display order.
                    tempDataToAdd.Sort(liveDataSet.Comparer);
                }

                int focusedRowHandle = gridView.FocusedRowHandle;
                var row = gridView.GetRow(gridView.FocusedRowHandle) as EventReaderData;
                var paretoRow = gridView.GetRow(gridView.FocusedRowHandle) as ParetoReaderData;
                // The focused row's distance from the top visible row. Later it is used to keep
                // the row at the same screen position, for example visible index 50 with top row
                // 45 gives 5.
                int topRowIndex = gridView.GetVisibleIndex(gridView.FocusedRowHandle) - gridView.TopRowIndex;

                int fallbackRowHandle = GetFallbackRowHandle(focusedRowHandle);
                var fallbackRow = gridView.GetRow(fallbackRowHandle) as EventReaderData;

                var actualFinalResponse = finalResponse;
                if (settings.Mode == PlayMode.Pause || settings.Mode == PlayMode.Query || settings.Mode == PlayMode.Offline)
                {
                    // A final response only completes the query if it belongs to the query that
                    // was finalized last. Final responses of older queries do not end the running
                    // state.
                    actualFinalResponse = finalResponse && queryRequestId == lastFinalizedQueryRequestId;
                }

                if (settings.Mode == PlayMode.Live || settings.Mode == PlayMode.Alarm || settings.Mode == PlayMode.AlarmPareto)
                {
                    liveDataList.AddRange(tempDataToAdd);
                    liveDataList.RemoveRange(tempDataToRemove);
                    alarmDataList.AddRange(tempAlarmDataToAdd);
                    alarmDataList.RemoveRange(tempAlarmDataToRemove);
                    if (settings.Mode == PlayMode.AlarmPareto)
                    {
                        if (actualFinalResponse)
                        {
                            SetParetoStatus(true);
                        }
                        else if (isQueryRunning)
                        {
                            SetParetoStatus(false);
                        }
                    }
                    else
                    {
                        SetStatus(string.Empty);
                    }
                }
                else if (settings.Mode == PlayMode.Pause || settings.Mode == PlayMode.Query || settings.Mode == PlayMode.Offline)
                {
                    if (isNewQuery)
                    {
                        row = lastRow;
                    }

                    // Selected rows are saved as data objects, because row handles change when
                    // rows are added or removed. They are then selected again by finding their new
                    // index.
                    var selectedRows = gridView.GetSelectedRows();
                    var selected = new List<EventReaderData>();
                    foreach (var rowHandle in selectedRows)
                    {
                        if (gridView.GetRow(rowHandle) is EventReaderData selectedData)
                        {
                            selected.Add(selectedData);
                        }
                    }

                    queryDataList.AddRange(tempDataToAdd);
                    queryDataList.RemoveRange(tempDataToRemove);

                    gridView.ClearSelection();
                    foreach (var data in selected)
                    {
                        int index = queryDataList.FindIndex(entry => entry.Equals(data));
                        int rowHandle = gridView.GetRowHandle(index);
                        gridView.SelectRow(rowHandle);
                    }

                    if (actualFinalResponse)
                    {
                        SetQueryStatus(string.Empty, true);
                    }
                    else if (isQueryRunning)
                    {
                        SetQueryStatus(string.Empty, false);
                    }
                }

                if (actualFinalResponse)
                {
                    // if actual final response was received -> RefreshGrid was called with finalResponse == true and the queryId hasn't changed meanwhile
                    // the query is finished and we will not receive any more responses
                    // so reset all queryId and related stuff
                    isPauseQueryRunning = false;
                    if (isQueryRunning)
                    {
                        UpdateQueryState(false);
                    }
                    // -1 means no query is active.
                    queryRequestId = -1;
                }

                // When the auto-filter row has focus, the focus and selection are not changed, so
                // the user's filter input is not disturbed.
                if (focusedRowHandle != GridControl.AutoFilterRowHandle)
                {
                    // restore focus position
                    // otherwise the AutoSelectNewRow or other code in this function have triggered an update earlier
                    if (settings.Mode == PlayMode.Alarm)
                    {
                        AdjustFieldColumns(tempAlarmDataToAdd, tempAlarmDataToRemove, false);
                    }
                    else
                    {
                        // all data adding happens to the OrderedSets
                        // the ListDataSource does not reflect correct information most of the time, especially regarding Count
                        AdjustFieldColumns(tempDataToAdd, tempDataToRemove, false);
                    }

                    if ((settings.Mode == PlayMode.Live) && settings.AutoSelectNewRow && liveDataSet.Any())
                    {
                        UpdateFocusedRowHandle(lastRow, fallbackRow, fallbackRowHandle);
                    }
                    else if (settings.Mode == PlayMode.AlarmPareto)
                    {
                        UpdateFocusedRowHandle(paretoRow, fallbackRowHandle);
                    }
                    else
                    {
                        if (focusedRowHandle >= 0)
                        {
                            UpdateFocusedRowHandle(row, fallbackRow, fallbackRowHandle);
                        }
                        else
                        {
                            gridView.FocusedRowHandle = focusedRowHandle;
                        }
                    }

                    // if this isn't the final response, the data will change and selection will be incorrect anyway
                    // this also helps to keep the selection if someone copies all rows to the clipboard, which disables multi select as soon as one row is selected
                    if (gridView.OptionsSelection.MultiSelect && actualFinalResponse)
                    {
                        // keep selected rows consistent
                        gridView.SelectRow(gridView.FocusedRowHandle);
                    }

                    if (settings.UseGrouping)
                    {
                        RestoreGrouping();
                    }

                    if (settings.AutoSelectNewRow)
                    {
                        AutoExpandGroups(lastRow);
                    }
                }

                if (settings.Mode == PlayMode.Live || settings.Mode == PlayMode.Alarm)
                {
                    if (settings.AutoSelectNewRow)
                    {
                        gridView.TopRowIndex = gridView.GetVisibleIndex(gridView.FocusedRowHandle);
                    }
                    else
                    {
                        // Restores the saved offset so the focused row stays at the same screen
                        // position while rows are added above it.
                        gridView.TopRowIndex = gridView.GetVisibleIndex(gridView.FocusedRowHandle) - topRowIndex;
                    }
                }

                // Undo this call's increment. A value that is still positive means nested calls
                // happened during this refresh and were skipped.
                refreshGridCalls--;
                if (refreshGridCalls > 0)
                {
                    // this means another refresh is pending

                    if (actualFinalResponse)
                    {
                        refreshGridCalls = 0;
                    }
                    else
                    {
                        // if the refresh was called by a final response, we have to take that into account
                        // the chance is really slim, but i don't want the query to be put into running mode
                        if (refreshGridCalls > finalResponseCall)
                        {
                            // Some nested call carried a final response, so the repeat refresh is
                            // also run as final; otherwise the query would stay shown as running.
                            finalResponse = true;
                        }
                        // every refresh triggers a new refresh -> starving refreshes because a new response arrives TOO fast
                        // this will be a very tight loop if the query has a lot of responses

                        refreshGridCalls = 0;

                        RefreshGrid(finalResponse);
                    }
                }
            }
            finally
            {
                // Runs on every return path, including the reentrant early returns, so the
                // periodic refresh always restarts.
                gridRefreshTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Returns the row to focus if the focused row disappears. This is the row before it when
        /// the last child of a group has focus, the last row when the grid's last row has focus,
        /// and otherwise 0.
        /// </summary>
        private int GetFallbackRowHandle(int focusedRowHandle)
        {
            var fallbackRowHandle = 0;
            if (settings.UseGrouping)
            {
                var groupRowHandle = gridView.GetParentRowHandle(focusedRowHandle);

                // actually we don't expect this to happen if UseGrouping is set as the query does not set an indeterminate data group value
                // per default, you won't be able to reach this point within the tests

                // test: set a different data group value in the query
                // add a second value also for the main data group in the query
                // enable grouping
                // use the up/down keys and also the auto select function

                if (!gridView.IsGroupRow(groupRowHandle))
                {
                    return 0;
                }

                var lastRowCount = gridView.GetChildRowCount(groupRowHandle);
                var lastRowHandle = gridView.GetChildRowHandle(groupRowHandle, lastRowCount - 1);
                // Only when the last child of the group has focus; the fallback is the handle just
                // before it.
                if (gridView.IsDataRow(lastRowHandle) && lastRowHandle == focusedRowHandle)
                {
                    fallbackRowHandle = lastRowHandle - 1;
                }
            }
            else
            {
                if (gridView.RowCount > 0 && gridView.IsLastRow)
                // if something weird has happened (focus on last row but is filtered / not visible), just fallback to 0
                {
                    fallbackRowHandle = gridView.RowCount - 1;
                }
            }

            return fallbackRowHandle;
        }

        /// <summary>
        /// Returns the item with the greatest Stamp, or null for an empty sequence. When stamps are
        /// equal, the first item found wins.
        /// </summary>
        private static EventReaderData GetLast(IEnumerable<EventReaderData> list)
        {
            EventReaderData theLast = null;
            foreach (var item in list)
            {
                if (theLast == null)
                    theLast = item;
                else if (item.Stamp > theLast.Stamp)
                    theLast = item;
            }

            return theLast;
        }

        #region Data Requests

        private bool IsNewDataAvailable()
        {
            // In Pause mode the grid is only updated while the pause query is running.
            if (settings.Mode == PlayMode.Pause && !isPauseQueryRunning)
            {
                return false;
            }

            if (settings.Mode == PlayMode.AlarmPareto)
            {
                // Pareto data is added to paretoDataList directly, so in this mode there is always
                // something to refresh.
                return true;
            }

            if (settings.Mode == PlayMode.Live || settings.Mode == PlayMode.Alarm)
            {
                if (dataToAdd != null || dataToRemove != null || alarmDataToRemove != null || alarmDataToAdd != null)
                    return true;
            }
            else if (settings.Mode == PlayMode.Query || settings.Mode == PlayMode.Offline || settings.Mode == PlayMode.Pause)
            {
                if (dataToAdd != null || dataToRemove != null)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Handles incoming event responses
        /// </summary>
        /// <param name="response"></param>
        private void Response(EventResponse response)
        {
            // prevent responses on closing
            // this is done by removing the response callback in the shutdown routine,
            // however, responses may have been queued, especially if the HD core is slow
            if (response == null)
            {
                return;
            }

            if (IsDisposed)
            {
                return;
            }

            // this can happen in live mode if there's no store yet (hd disabled)
            // however requests are sent out, as we expect an hd restart
            if (liveData.Values.Any())
            {
                // A response is passed to both the live and the alarm handlers; each one looks up
                // its own store by request id and ignores responses it does not know.
                LiveResponse(response);

                if (response.Final)
                {
                    FinalizeResponse(liveData.Values, response);
                }
            }

            if (alarmData.Values.Any())
            {
                AlarmResponse(response);

                if (response.Final)
                {
                    FinalizeResponse(alarmData.Values, response);
                }
            }
        }

        /// <summary>
        /// When the request id is the store's current one, it is set to -1; otherwise it is removed
        /// from the store's RequestIds. After this the id no longer matches anything, so later
        /// responses for it are dropped.
        /// </summary>
        private void FinalizeResponse(IEnumerable<LiveStoreData> storeData, EventResponse response)
        {
            lock (dataLock)
            {
                foreach (var item in storeData)
                {
                    if (item.RequestId == response.RequestId)
                    {
                        // finalize the next response in the queue
                        item.RequestId = -1;
                    }
                    else
                    {
                        // remove on RequestIds container
                        item.RequestIds.Remove(response.RequestId);
                    }
                }
            }
        }

        private void ResponsePareto(ParetoResponse response)
        {
            if (MarshalAction(() => ResponsePareto(response)))
            {
                return;
            }

            if (response == null)
            {
                return;
            }

            if (IsDisposed)
                return;

            // Progress is limited to the 0 to 100 range the progress bar accepts.
            pbStatus.Value = Math.Min(100, Math.Max(0, response.Progress));

            // A response without events only reports an error. It is not finalized here, so its
            // request id stays in paretoRequestIds.
            if (response.Events == null)
            {
                SetErrorStatus(response.Error);
                return;
            }

            // this can happen if the view is just opened
            var tempDataToAdd = new List<ParetoReaderData>();

            lock (dataLock)
            {
                if (paretoRequestIds.Contains(response.RequestId))
                {
                    foreach (var item in response.Events)
                    {
                        // TryAdd skips duplicates, so the same Pareto entry from several responses
                        // shows up only once in the list.
                        if (paretoDataSet.TryAdd(item))
                        {
                            tempDataToAdd.Add(item);
                        }
                    }
                }
            }

            if (tempDataToAdd.Any())
            {
                paretoDataList.AddRange(tempDataToAdd);
            }

            if (response.Final)
            {
                FinalizeParetoQuery(response);
            }

            if (settings.Mode != PlayMode.AlarmPareto)
            {
                return;
            }

            if (!string.IsNullOrEmpty(response.Error))
            {
                SetErrorStatus(response.Error);
            }
        }

        private void FinalizeParetoQuery(ParetoResponse response)
        {
            if (MarshalAction(() => FinalizeParetoQuery(response)))
            {
                return;
            }

            // The request is no longer tracked, so later responses with this id are ignored. Only
            // the first entry with a matching subset is removed, together with its subset in the
            // event manager.
            paretoRequestIds.Remove(response.RequestId);
            var key = string.Empty;
            foreach (var item in paretoData)
            {
                if (item.Value.SubsetId == response.SubsetId)
                {
                    hdReader.EventManager.RemoveSubset(response.SubsetId);
                    key = item.Key;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(key))
            {
                paretoData.Remove(key);
            }
            // Always passed as final, so the Pareto status is set to done.
            RefreshGrid(true);
        }
        #endregion Data Requests

        #region Show Properties

        private void OnShowProperties(object sender, EventArgs e)
        {
            ShowProperties(this);
        }

        public void ShowProperties(IWin32Window parent)
        {
            BeforePropertiesShown?.Invoke(null, this);

            // The dialog edits a clone, so the current settings stay unchanged until Save applies
            // them through OnApplyProperties.
            propSettings = settings.Clone();

            var prefs = new GenericViewProperties
            {
                DefaultHelpTopic = "iPDA_EventTable_Pref"
            };

            var appearanceNode = prefs.AddNode(
                Resources.EventTable,
                Icons.Gui.All.Images.TableFlash(16),
                null,
                () => new ControlGeneral(propSettings, hostType, this, false));
            PropertiesShown?.Invoke(appearanceNode, this);

            // The Alarms, Commands and user interaction pages are not offered when the view is
            // hosted as a VariableControl.
            if (hostType != HostType.VariableControl)
                prefs.AddNode(Resources.Alarms, Icons.Gui.All.Images.AlarmBellFilledRed(16), appearanceNode,
                    () => new ControlAlarms(propSettings, false));
            prefs.AddNode(Resources.Columns, Icons.Gui.All.Images.Columns(16), appearanceNode,
                () => new ControlColumns(propSettings, hostType, this, false));

            if (hostType != HostType.VariableControl)
                prefs.AddNode(Resources.Commands, Icons.Gui.All.Images.Command(16), appearanceNode,
                    () => new ControlCommands(this, propSettings, host, false, ParentGUIDPrefix));
            prefs.AddNode(Resources.Visuals, Icons.Gui.All.Images.ColorScheme(16), appearanceNode,
                () => new ControlVisuals(this, propSettings, hdReader, false));

            if (hostType != HostType.VariableControl)
            {
                prefs.AddUserInteractionNode(propSettings.UserInteractionSettings, appearanceNode);
            }
            prefs.Save += OnApplyProperties;

            var basicView = new ViewPropertiesForm(this, prefs, host) {Height = 640};
            // ShowDialog blocks until the dialog is closed. Only after that is the Save handler
            // removed and propSettings cleared, so OnApplyProperties only runs while the dialog is
            // open.
            basicView.ShowDialog(parent);
            basicView.Dispose();
            prefs.Save -= OnApplyProperties;
            propSettings = null;
        }

        private void OnApplyProperties(object sender, EventArgs e)
        {
            ApplySettings(propSettings, false);
            PropertiesApplied?.Invoke(null, this);
        }

        #endregion Show Properties
    }
}
