/*
 * Runs a trend-graph view whose channels come from an HD reader, and adds real-time scrolling,
 * annotation, view commands and auto-zoom to the base graph manager. Advance notifications from
 * the reader are stored under advanceDataLock and replayed by advanceDataTimer in small time
 * steps. Each step takes the earliest stamp among the stores of the active channels and queues
 * scroll updaters: one running and one pending for live channels, and one running and one pending
 * for painted channels, all under updaterLock. When an updater finishes, ScrollUpdateCallback
 * records its response time, and refTimer smooths those response times into reference times that
 * move the x-axis, legend, marker grid and layout. A chain of updatedHdChannels flags carries a
 * channel change through these stages until the graphs rebuild their transforms and content.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using qualelia.HD.Common;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.HD.Client.Forms.EventConfiguration;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Interfaces;
using qualelia.Logging;
using qualelia.Utilities.Interfaces;

using qualelia.View.GraphMan.Utility;
using velbeVio;

namespace qualelia.View.GraphMan
{
    public partial class HdGraphManager : GraphManager, ICommandableView, ILicensedView2
    {
        #region fields
        /// <summary>
        /// Returned by ViewType as the type name of this view.
        /// </summary>
        public const string HdPluginViewType = "HdTrendGraph";
        /// <summary>
        /// Checked before any scroll updater is queued; while false, advance notifications still
        /// arrive but the graph does not scroll and prevTimeRef is not updated.
        /// </summary>
        public bool Licensed { get; set; } = true;
        private readonly IViewHost3 viewHost;

        /// <summary>
        /// Zoomed x-scale saved when auto-zoom leaves real-time mode. The Realtime setter restores
        /// it as the unzoomed scale when real time is switched on again, then clears it.
        /// </summary>
        private Scale preAutoScale;

        private Timer refTimer;                 //timer used in realtime mode to get new data from HD-server (replacing the base-class timer)
        private long prevTimeRef;               //time of x-axis stamp from previous callback-event of refTimer 
        private TimeSpan refTimerSpan;          //time between callbacks of refTimer
        private readonly Stopwatch refTimerWatch;  //stopwatch that measures time between callbacks
        /// <summary>
        /// Last reference time passed to AdvanceChannels by refTimer_Tick. GetRefTime combines it
        /// with responseTime, and refTimer_Tick zeroes both while no data arrives.
        /// </summary>
        private long prevTime;
        /// <summary>
        /// Latest time reached by a finished non-live updater, stored by ScrollUpdateCallback.
        /// GetRefTime never returns a reference beyond this value.
        /// </summary>
        private long responseTime;
        /// <summary>
        /// Collects MaxChanBaseChanged from finished non-live updaters. The next refTimer tick
        /// consumes it by calling OnEndLayout on every graph.
        /// </summary>
        private bool responseBaseChanged;
        /// <summary>
        /// Live-channel counterparts of prevTime and responseTime, smoothed in the same way but fed
        /// to AdvanceLiveChannels.
        /// </summary>
        private long livePrevTime;
        private long liveResponseTime;

        /// <summary>
        /// True while no advance data has arrived for more than AdvanceSpan plus one second. It
        /// starts true, so refTimer does nothing until the first advance, and InternalAdvanceData
        /// clears it.
        /// </summary>
        private bool pseudoPaused;
        /// <summary>
        /// UTC time of the most recent advance step. refTimer_Tick measures the pseudo-pause
        /// timeout from this value.
        /// </summary>
        private DateTime tPseudoPaused;

        /// <summary>
        /// Guards the four updater fields and the updatedHdChannels flags that InternalAdvanceData
        /// and ScrollUpdateCallback change.
        /// </summary>
        private readonly object updaterLock;
        /// <summary>
        /// Each current/next pair works as a queue of length two. Current is the running scroll
        /// job, and next keeps only the newest request that arrived while current ran. The live
        /// pair serves live channels and the other pair serves painted channels.
        /// </summary>
        private HdScrollUpdater currentUpdater;
        private HdScrollUpdater nextUpdater;
        private HdScrollUpdater currentLiveUpdater;
        private HdScrollUpdater nextLiveUpdater;




        /// <summary>
        /// Number of replay steps allowed for the latest advance notification, and the number of
        /// steps already done.
        /// </summary>
        private int advanceDataMax;
        private int advanceDataCount;
        private Timer advanceDataTimer;
        /// <summary>
        /// While true, UpdateHdChannels returns at once. AllowUpdateHdChannels sets it, and
        /// ExecuteWithoutHdRequests sets it for the length of one action.
        /// </summary>
        private bool ignoreUpdateHdChannels;
        /// <summary>
        /// First stage of the change chain. For a length axis it moves to updatedHdChannels2 and
        /// then, after the next non-live updater finishes, to updatedHdChannels3. For other axes it
        /// moves straight to updatedHdChannels3, which makes refTimer rebuild every graph's
        /// transform and content.
        /// </summary>
        private bool updatedHdChannels;
        private bool updatedHdChannels2;
        private bool updatedHdChannels3;
        private readonly DelayedActions delayedActions;

        /// <summary>
        /// AdvanceTime can run off the UI thread (it tests InvokeRequired). This lock keeps the
        /// stamp list, store list, step counters and the advanceDataTimer reference consistent with
        /// AdvanceDataTick and Dispose.
        /// </summary>
        private readonly object advanceDataLock;
        /// <summary>
        /// Parallel to advanceDataStores: the stamp at index i belongs to the store at index i.
        /// </summary>
        private IList<long> advanceDataStamps;
        private IList<string> advanceDataStores;

        private Timer dynamicVisibilityTimer;        //timer that reevaluates dynamic visibility

        private bool isDisposed;
        /// <summary>
        /// Marker shown while the annotate button is checked. Its Timestamp becomes the note time
        /// in Annotate.
        /// </summary>
        private Marker markerAnnotate;
        private IUnitSystemManager unitSystemManager;
        #endregion

        #region constructor/destructor
        public HdGraphManager(bool bPlrMode, IViewHost3 viewHost)
            : base(bPlrMode, GraphType.undefined, viewHost)
        {
            this.viewHost = viewHost;
            ViewName = Properties.Resources.Recorder_HD_Description;

            dataProvider = new HdGraphManDataProvider(viewHost);


            updaterLock = new object();

            //initialize timer which is used for graph update in realtime mode
            refTimer = new Timer();
            // Interval in milliseconds from Config.UpdateTime. ApplyProperties reapplies it when
            // the properties change.
            refTimer.Interval = (int)Config.UpdateTime.TotalMilliseconds;
            refTimer.Tick += refTimer_Tick;
            // Runs only in real time. refTimer_Tick switches itself off when real time ends, and
            // SetActualRealTime switches it back on.
            refTimer.Enabled = bRealTime;

            refTimerWatch = new Stopwatch();
            // Starting value only; every refTimer tick replaces it with the elapsed time measured
            // by refTimerWatch.
            refTimerSpan = TimeSpan.FromMilliseconds(refTimer.Interval);

            //initialize timer for complete recalculation of central visibility mechanism
            dynamicVisibilityTimer = new Timer();
            dynamicVisibilityTimer.Interval = (int)Config.UpdateTime.TotalMilliseconds;
            dynamicVisibilityTimer.Tick += dynamicVisibilityTimer_Tick;
            // Always enabled, but its tick handler returns unless the view is in real time and not
            // being designed.
            dynamicVisibilityTimer.Enabled = true;

            // Starting pseudo-paused keeps refTimer idle until the reader sends the first advance
            // notification.
            pseudoPaused = true;
            tPseudoPaused = DateTime.UtcNow;

            advanceDataStamps = null;
            advanceDataStores = null;
            advanceDataLock = new object();

            advanceDataTimer = new Timer();
            // Steps are never shorter than 200 ms. For example, an update time of 100 ms still
            // gives 200 ms steps, so a 2 s AdvanceSpan yields 10 replay steps per notification.
            advanceDataTimer.Interval = Math.Max(200, (int)Config.UpdateTime.TotalMilliseconds);
            // Not enabled here; AdvanceTime starts it for each notification.
            advanceDataTimer.Tick += AdvanceDataTick;

            delayedActions = new DelayedActions(this);

            // Without a reader the constructor stops here, so neither the reader events nor the
            // unit-system handler are attached. Dispose checks both for null accordingly.
            IHdReader reader = HdReader;
            if (reader == null)
            {
                return;
            }
            reader.Advance += AdvanceTime;
            reader.SignalDataUpdated += SignalDataUpdated;

            InitUnitSystemManager();
        }

        protected override void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls harmless.
            if (isDisposed)
            {
                return;
            }
            isDisposed = true;
            if (disposing)
            {
                delayedActions.Dispose();

                // refTimer is disabled before disposal so that no further Tick is raised.
                if (refTimer != null)
                {
                    refTimer.Enabled = false;
                    refTimer.Dispose();
                    refTimer = null;
                }

                dynamicVisibilityTimer?.Dispose();
                dynamicVisibilityTimer = null;

                if (unitSystemManager != null)
                {
                    unitSystemManager.UnitSystemChanging -= OnUnitSystemChanging;
                }

                IHdReader reader = HdReader;
                if (reader != null)
                {
                    reader.Advance -= AdvanceTime;
                    reader.SignalDataUpdated -= SignalDataUpdated;
                }

                // The timer is disposed and set to null under advanceDataLock. AdvanceTime and
                // AdvanceDataTick test it for null inside the same lock, so a notification during
                // disposal does nothing.
                lock (advanceDataLock)
                {
                    advanceDataTimer.Enabled = false;
                    advanceDataTimer.Dispose();
                    advanceDataTimer = null;
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #region public properties
        /// <summary>
        /// Looked up from ViewHost on every access and may be null. The two properties below
        /// inherit that null.
        /// </summary>
        public IHdReader HdReader => ViewHost?.GetService(typeof(IHdReader)) as IHdReader;

        public IHdChannelManager HdChannelManager => HdReader?.ChannelManager;

        public IHdTimeSynchronizer TimeSynchronizer => HdReader?.TimeSynchronizer;

        public IUserInfoProvider UserInfoProvider => ViewHost?.GetService(typeof(IUserInfoProvider)) as IUserInfoProvider;
        #endregion

        #region hd channel management
        /// <summary>
        /// Walks graphs, then y-axes, then channel references, and returns only the text references
        /// in that order.
        /// </summary>
        internal List<HdTextChannelRef> GetHdTextChannelRefs()
        {
            List<HdTextChannelRef> refs = new List<HdTextChannelRef>();
            foreach (Graph graph in Graphs)
            {
                foreach (YAxis yAxis in graph.yAxises)
                {
                    foreach (ChannelRef chanRef in yAxis.channelRefs)
                    {
                        if (chanRef is HdTextChannelRef textChanRef)
                        {
                            refs.Add(textChanRef);
                        }
                    }
                }
            }
            return refs;
        }

        /// <summary>
        /// With addLiveChannels it collects channels read for current values: the x-axis live
        /// channels, the legend button text channel, and the dynamic min/max channels of colour
        /// axes and y-axes. With addPaintChannels it collects channels drawn along the axis: 2D
        /// begin/end zones and each HD channel reference's channels. The list is not de-duplicated,
        /// so a channel used in several places appears several times.
        /// </summary>
        internal List<HdChannel> GetHdChannels(bool addLiveChannels, bool addPaintChannels)
        {
            List<HdChannel> channels = new List<HdChannel>();
            if (addLiveChannels)
            {
                // add live channels of x-axis
                if (XAxis is IHdAxis hdAxis)
                {
                    hdAxis.AddLiveChannels(channels);
                }

                // add button text channel if present
                if (CustomLegendTextChannel is HdTextChannelRef hdButtonLegend && hdButtonLegend.HdChannel != null)
                {
                    channels.Add(hdButtonLegend.HdChannel);
                }
            }

            foreach (Graph graph in Graphs)
            {
                // add graph channels of 2D-graph
                if (graph is Graph2D graph2d)
                {
                    if (addPaintChannels)
                    {
                        if (graph2d.BeginZone is HdChannel hdChan)
                        {
                            channels.Add(hdChan);
                        }
                        if (graph2d.EndZone is HdChannel hdChan2)
                        {
                            channels.Add(hdChan2);
                        }
                    }

                    if (addLiveChannels)
                    {
                        if (graph2d.ColorAxis.DynamicMinChannel is HdChannel hdChannel)
                        {
                            channels.Add(hdChannel);
                        }
                        if (graph2d.ColorAxis.DynamicMaxChannel is HdChannel hdChannel2)
                        {
                            channels.Add(hdChannel2);
                        }
                    }
                }

                foreach (YAxis yAxis in graph.yAxises)
                {
                    // add yaxis channels
                    if (addLiveChannels)
                    {
                        if (yAxis.DynamicMinChannel is HdChannel hdChannel)
                        {
                            channels.Add(hdChannel);
                        }
                        if (yAxis.DynamicMaxChannel is HdChannel hdChannel2)
                        {
                            channels.Add(hdChannel2);
                        }
                    }

                    // add channelref channels
                    if (addPaintChannels)
                    {
                        foreach (ChannelRef chanRef in yAxis.channelRefs)
                        {
                            if (chanRef is IHdChannelRef hdChanRef)
                            {
                                hdChanRef.AddChannels(channels, true);
                            }
                        }
                    }
                }
            }

            // The layout channel is appended whenever the layout mode uses a channel, whichever
            // flags were passed.
            if (Config.LayoutMode.UseChannel)
            {
                HdChannelRefHelper.AddChannel(DynamicLayoutType.channel, channels);
            }
            return channels;
        }

        /// <summary>
        /// Only a length axis is told about the change, and it receives the painted channels that
        /// remain.
        /// </summary>
        internal void OnChannelRefRemoved()
        {
            if (XAxis is HdLengthAxis axis)
            {
                List<HdChannel> channels = GetHdChannels(false, true);
                axis.OnChannelsUpdated(channels);
            }
        }

        public override void OnChannelsUpdated()
        {
            base.OnChannelsUpdated();
            UpdateHdChannels();
        }

        public bool AllowUpdateHdChannels
        {
            set => ignoreUpdateHdChannels = !value;
        }

        /// <summary>
        /// A null ids list is passed on to every graph unchanged. Afterwards all updater references
        /// are dropped under updaterLock, so the next InternalAdvanceData starts fresh updaters for
        /// the changed channel set.
        /// </summary>
        public void UpdateHdChannels(List<string> ids = null)
        {
            if (ignoreUpdateHdChannels)
            {
                return;
            }
            foreach (Graph graph in Graphs)
            {
                graph.UpdateHdChannels(ids);
            }
            lock (updaterLock)
            {
                currentLiveUpdater = null;
                nextLiveUpdater = null;
                currentUpdater = null;
                nextUpdater = null;
            }
        }

        /// <summary>
        /// Setting this to true from outside starts the same change chain that resuming from
        /// pseudo-pause starts.
        /// </summary>
        public bool UpdatedHdChannels
        {
            get => updatedHdChannels;
            set => updatedHdChannels = value;
        }

        /// <summary>
        /// Reader callback for changed data of one channel id. It is marshalled to the UI thread
        /// before the graphs refresh that id.
        /// </summary>
        private void SignalDataUpdated(string id)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(SignalDataUpdated), new object[] { id });
            }
            else
            {
                UpdateHdChannels(new List<string>{id});
            }
        }

        /// <summary>
        /// Falls back to 2 s without a reader. It sets the replay length in AdvanceTime, the
        /// pseudo-pause timeout and the jitter window in InternalAdvanceData.
        /// </summary>
        public TimeSpan AdvanceSpan
        {
            get
            {
                IHdReader reader = HdReader;
                return reader?.AdvanceSpan ?? TimeSpan.FromSeconds(2);
            }
        }

        /// <summary>
        /// Reader handler for advance notifications with parallel store and stamp lists. A new
        /// notification replaces the stored lists and resets the step counter, so it restarts the
        /// replay even if the previous replay had not finished. Exceptions are swallowed.
        /// </summary>
        private void AdvanceTime(IList<string> stores, IList<long> stamps)
        {
            if (HdChannelManager == null)
            {
                return;
            }
            try
            {
                lock (advanceDataLock)
                {
                    if (advanceDataTimer == null)
                    {
                        return;
                    }
                    advanceDataStores = stores;
                    advanceDataStamps = new List<long>();
                    foreach (long stamp in stamps)
                    {
                        // Each stamp is shifted back 200 ms. The first tick adds one interval
                        // before the stamps are used, so with a 200 ms interval the first replay
                        // step uses exactly the notified stamp.
                        advanceDataStamps.Add(stamp - TimeSpan.FromMilliseconds(200).Ticks);
                    }

                    advanceDataCount = 0;
                    // For example, AdvanceSpan 2 s and interval 200 ms give 10 steps. If the
                    // interval is longer than AdvanceSpan the result is 0, and the first tick only
                    // stops the timer.
                    advanceDataMax = (int)(AdvanceSpan.TotalMilliseconds / advanceDataTimer.Interval);
                }

                // The WinForms timer is started through BeginInvoke when the notification arrives
                // on another thread.
                if (InvokeRequired)
                {
                    BeginInvoke(new Action(() => advanceDataTimer.Start()));
                }
                else
                {
                    advanceDataTimer.Start();
                }
            }
            catch
            {
                //swallow
            }
        }

        /// <summary>
        /// One replay step. Under the lock it takes the current lists and moves every stamp forward
        /// by one interval; the channel work runs outside the lock.
        /// </summary>
        private void AdvanceDataTick(object sender, EventArgs e)
        {
            if (IsInDesignMode())
            {
                return;
            }
            IList<long> stamps = null;
            IList<string> stores = null;
            lock (advanceDataLock)
            {
                if (advanceDataTimer != null)
                {
                    if (advanceDataCount < advanceDataMax)
                    {
                        advanceDataCount++;
                        // The stamp list is taken by reference and then advanced, so the values
                        // passed on already include this step. With 200 ms steps and 10 steps, the
                        // replay covers the notified stamp up to stamp + 1800 ms.
                        stamps = advanceDataStamps;
                        stores = advanceDataStores;
                        for (int i = 0; i < advanceDataStamps.Count; i++)
                        {
                            advanceDataStamps[i] += TimeSpan.FromMilliseconds(advanceDataTimer.Interval).Ticks;
                        }
                    }
                    else
                    {
                        // Once all steps are used, the next tick stops the timer and sends
                        // nothing.
                        advanceDataTimer.Stop();
                    }
                }
            }

            if (stores != null && stamps != null)
            {
                InternalAdvanceData(stores, stamps);
            }
        }

        /// <summary>
        /// Returns the smallest stamp among the stores that hold at least one valid, active
        /// channel. For example, with stores ["A","B"], stamps [t1,t2] and channels only in A, it
        /// returns t1. It returns long.MaxValue when no channel's store is in the notification.
        /// </summary>
        private static long MinAdvanceData(IList<string> stores, IList<long> stamps, ICollection<HdChannel> hdChannels)
        {
            long result = long.MaxValue;
            foreach (HdChannel hdChannel in hdChannels)
            {
                if (hdChannel.Valid && hdChannel.Active)
                {
                    string hdChannelStore = HdId.GetStoreName(hdChannel.Id);
                    int storeIndex = stores.IndexOf(hdChannelStore);
                    if (storeIndex >= 0)
                    {
                        result = Math.Min(result, stamps[storeIndex]);
                    }
                }
            }
            return result;
        }

        private void InternalAdvanceData(IList<string> stores, IList<long> stamps)
        {
            if (HdChannelManager == null)
            {
                return;
            }
            // Live and painted channels both count, so the earliest store among all channels the
            // view reads sets the reference time.
            long timeRef = MinAdvanceData(stores, stamps, GetHdChannels(true, true));
            if (timeRef < long.MaxValue)
            {
                InternalAdvanceData(timeRef);
            }
        }

        /// <summary>
        /// Queues one scroll job for the given pair. If nothing is running, the pending request, or
        /// a new one, becomes current and is started. Otherwise the request is stored in or merged
        /// into next. A hidden view skips the request unless force is set.
        /// </summary>
        private void AdvanceUpdaters(ref HdScrollUpdater current, ref HdScrollUpdater next, long timeRef, bool isLive, bool force)
        {
            if (hidden && !force)
            {
                return;
            }
            long resampleTick = -1;
            // Default window is the x-axis range, or 8 s when that range is empty.
            long span = XAxis.Range.IsEmpty ? TimeSpan.FromSeconds(8).Ticks : XAxis.Range.Range.Ticks;
            if (XAxis is HdLengthAxis)
            {
                // A length axis with an empty range or freshly changed channels resamples over the
                // zoomed length span. Otherwise the window runs only from the axis start to
                // timeRef; for example, begin 100 s and timeRef 103 s give 3 s.
                if (XAxis.Range.IsEmpty || updatedHdChannels)
                {
                    //resample bug - hd sdk does not resample at changed time stamps when using scroll-jobs
                    resampleTick = ((HdLengthAxis)XAxis).ZoomedLengthScale.Span;
                }
                else
                {
                    span = timeRef - XAxis.Range.Begin;
                }
            }
            // A 5 s margin is added to every window, so a 60 s time axis requests 65 s.
            span += TimeSpan.FromSeconds(5).Ticks;

            if (current == null)
            {
                if (next == null)
                {
                    current = new HdScrollUpdater(this, timeRef, span, resampleTick, isLive);
                }
                else
                {
                    // A pending request is promoted and refreshed with the newest timeRef, span
                    // and resample tick before it starts.
                    current = next;
                }
                next = null;
                current.Update(timeRef, span, resampleTick);
                // If Start fails, current is cleared, so the next advance tries again with a new
                // updater.
                if (!current.Start())
                {
                    current = null;
                }
            }
            else
            {
                //there already is a running refresh job -> cache request to queue in callback of current job
                if (next == null)
                {
                    next = new HdScrollUpdater(this, timeRef, span, resampleTick, isLive);
                }
                else
                {
                    // Only the newest parameters survive while a job runs; older pending requests
                    // are overwritten.
                    next.Update(timeRef, span, resampleTick);
                }
            }
        }

        /// <summary>
        /// Applies one reference time: it ends a pseudo-pause, damps small backward steps and
        /// queues the live and painted updaters.
        /// </summary>
        private void InternalAdvanceData(long timeRef)
        {
            tPseudoPaused = DateTime.UtcNow;
            // Resuming from a pseudo-pause marks the channels as updated, so the next updaters
            // resample, and hides the wait indicator.
            if (pseudoPaused)
            {
                pseudoPaused = false;
                updatedHdChannels = true;
                SetWaitIndicator(false, true);
            }

            // Small backward jitter is held at the previous time, but larger jumps pass through.
            // For example, with AdvanceSpan 2 s and prevTimeRef 100 s, 97 s becomes 100 s while 95
            // s is kept as 95 s.
            if (timeRef < prevTimeRef)
            {
                if (timeRef > prevTimeRef - AdvanceSpan.Ticks * 2)
                {
                    timeRef = prevTimeRef;
                }
            }
            if (bRealTime && Licensed && XAxis != null && XAxis.PixelRange > 0)
            {
                lock (updaterLock)
                {
                    // The live updater is forced, so live values keep updating while the view is
                    // hidden.
                    AdvanceUpdaters(ref currentLiveUpdater, ref nextLiveUpdater, timeRef, true, true);
                    IHdAxis hdxAxis = XAxis as IHdAxis;
                    // While the axis is paused, the painted channels are updated once at
                    // PrevRefUnpaused, which is then cleared, and not again until the axis
                    // resumes.
                    if (hdxAxis != null && hdxAxis.IsPaused())
                    {
                        if (hdxAxis.PrevRefUnpaused > 0)
                        {
                            AdvanceUpdaters(ref currentUpdater, ref nextUpdater, hdxAxis.PrevRefUnpaused, false, true);
                            hdxAxis.PrevRefUnpaused = 0;
                        }
                    }
                    else
                    {
                        AdvanceUpdaters(ref currentUpdater, ref nextUpdater, timeRef, false, false);
                    }

                    // Moves the change chain on: a length axis waits for the next non-live updater
                    // to finish first, other axes go straight to the refTimer stage.
                    if (updatedHdChannels)
                    {
                        updatedHdChannels = false;
                        if (XAxis is HdLengthAxis)
                        {
                            updatedHdChannels2 = true;
                        }
                        else
                        {
                            updatedHdChannels3 = true;
                        }
                    }
                }
                prevTimeRef = timeRef;
            }
        }

        /// <summary>
        /// Called back by updaters when a job finishes. It records the response time unless the
        /// updater reports long.MaxValue, then clears current. Any pending next starts on the next
        /// InternalAdvanceData call, not here.
        /// </summary>
        public void ScrollUpdateCallback(bool isLive)
        {
            lock (updaterLock)
            {
                if (isLive)
                {
                    if (currentLiveUpdater != null && currentLiveUpdater.ResponseTime != long.MaxValue)
                    {
                        liveResponseTime = currentLiveUpdater.ResponseTime;
                    }
                    currentLiveUpdater = null;
                }
                else
                {
                    if (currentUpdater != null && currentUpdater.ResponseTime != long.MaxValue)
                    {
                        responseTime = currentUpdater.ResponseTime;
                        responseBaseChanged = currentUpdater.MaxChanBaseChanged || responseBaseChanged;
                    }
                    currentUpdater = null;
                    // For a length axis, the finished non-live job is what lets refTimer rebuild
                    // the graph content.
                    if (updatedHdChannels2)
                    {
                        updatedHdChannels2 = false;
                        updatedHdChannels3 = true;
                    }
                }
            }
        }

        /// <summary>
        /// Moves prevTime toward responseTime by the measured timer span. With both at 0 it returns
        /// responseTime. If prevTime is ahead, it jumps back to responseTime, and it never passes
        /// responseTime. If it lags by more than 5 s, it jumps to 2.5 s behind. For example, prev
        /// 100 s, response 100.5 s and span 0.2 s give 100.2 s, while response 110 s gives 107.5 s.
        /// </summary>
        private long GetRefTime(ref long prevTime, long responseTime)
        {
            long refTime;
            if (prevTime == 0 || responseTime == 0)
            {
                refTime = responseTime;
            }
            else
            {
                if (prevTime > responseTime) //jump back
                {
                    refTime = responseTime;
                }
                else
                {
                    refTime = prevTime + refTimerSpan.Ticks;
                    if (refTime > responseTime) //too early -> delay
                    {
                        refTime = responseTime;
                    }
                    else
                    {
                        long span = TimeSpan.FromSeconds(5).Ticks;
                        if (refTime < responseTime - span) //jump too far forward -> catch up
                        {
                            refTime = responseTime - span / 2;
                        }
                    }
                }
            }
            return refTime;
        }

        private void dynamicVisibilityTimer_Tick(object sender, EventArgs e)
        {
            if (!bRealTime || IsInDesignMode())
            {
                return;
            }
            HandleDynamicVisibility();
        }

        /// <summary>
        /// Smooths the last updater response times into reference times and advances the axis at
        /// the timer rate, independent of the reader's notification rhythm.
        /// </summary>
        private void refTimer_Tick(object sender, EventArgs e)
        {
            if (IsInDesignMode())
            {
                return;
            }

            refTimer.Enabled = bRealTime;
            // The real elapsed time since the last tick is used, so a late tick advances the axis
            // by correspondingly more time.
            refTimerSpan = refTimerWatch.Elapsed;
            refTimerWatch.Restart();
            // No advance data for longer than AdvanceSpan plus 1 s, for example 3 s with the 2 s
            // default, counts as a pause.
            if (!pseudoPaused)
            {
                TimeSpan span = DateTime.UtcNow - tPseudoPaused;
                if (span.Duration() > AdvanceSpan + TimeSpan.FromSeconds(1))
                {
                    pseudoPaused = true;
                }
            }

            // Zeroing all times makes GetRefTime return 0 until updaters report again, so no stale
            // reference is replayed after a pause.
            if (HdChannelManager == null || !bRealTime || pseudoPaused)
            {
                liveResponseTime = 0;
                livePrevTime = 0;
                responseTime = 0;
                prevTime = 0;
                return;
            }

            long timeRefLive = GetRefTime(ref livePrevTime, liveResponseTime);
            long timeRef = GetRefTime(ref prevTime, responseTime);
            if (timeRefLive > 0)
            {
                AdvanceLiveChannels(timeRefLive);
            }
            if (timeRef > 0)
            {
                IHdAxis hdxAxis = XAxis as IHdAxis;
                // Painted channels advance only on an HD axis that is not paused; live channels
                // advance regardless.
                if (hdxAxis != null && !hdxAxis.IsPaused())
                {
                    AdvanceChannels(timeRef);
                }
            }

            if (responseBaseChanged)
            {
                responseBaseChanged = false;
                foreach (Graph graph in Graphs)
                {
                    graph.OnEndLayout();
                }
            }

            // Stored after use so the next tick smooths from the values just applied.
            livePrevTime = timeRefLive;
            prevTime = timeRef;

            // Last stage of the change chain: every graph recomputes its transform and redraws all
            // content.
            if (updatedHdChannels3)
            {
                updatedHdChannels3 = false;
                foreach (Graph graph in Graphs)
                {
                    graph.UpdateTransform();
                    graph.UpdateContent(-1);
                }
            }
        }

        /// <summary>
        /// Empty on purpose so that base-class time advancing has no effect; here refTimer drives
        /// scrolling.
        /// </summary>
        public override void AdvanceTime(long timeRef, bool bResync)
        {
        }

        /// <summary>
        /// Moves only the live channels of an HD x-axis, then lays out again if a relayout is
        /// pending.
        /// </summary>
        public void AdvanceLiveChannels(long timeRef)
        {
            if (!bRealTime || XAxis == null || XAxis.PixelRange <= 0)
            {
                return;
            }
            if (XAxis is IHdAxis hdAxis)
            {
                hdAxis.AdvanceLiveChannels(timeRef);
            }
            if (RelayoutNeeded)
            {
                DoLayout();
            }
        }

        /// <summary>
        /// OnBeforeXAxisAdvanceTime is raised even when the guard below returns. Legend, marker
        /// grid and layout advance only while the view is visible.
        /// </summary>
        public void AdvanceChannels(long timeRef)
        {
            OnBeforeXAxisAdvanceTime(timeRef);

            if (!bRealTime || XAxis == null || XAxis.PixelRange <= 0)
            {
                return;
            }
            if (XAxis is IHdAxis hdAxis)
            {
                hdAxis.AdvanceChannels(timeRef);
            }
            if (RelayoutNeeded)
            {
                DoLayout();
            }
            if (Hidden)
            {
                return;
            }
            AdvanceLegend(timeRef);
            AdvanceMarkerGrid(timeRef);
            AdvanceLayout(timeRef);
        }

        /// <summary>
        /// True only when a designing provider is available and reports design mode.
        /// </summary>
        private bool IsInDesignMode()
        {
            qualelia.Client.View.IDesigningProvider designer = ViewHost?.GetService(typeof(qualelia.Client.View.IDesigningProvider)) as qualelia.Client.View.IDesigningProvider;
            if (designer != null && designer.IsDesigning(false))
            {
                return true;
            }
            return false;
        }
        #endregion



        #region toolbar management
        public ToolStripButton AnnotateButton { get; private set; }

        /// <summary>
        /// Adds a checkable annotate button whose Tag matches the key in toolbarButtonVisibility,
        /// so the base visibility handling covers it.
        /// </summary>
        protected override void InitializeToolbar()
        {
            base.InitializeToolbar();
            AnnotateButton = new ToolStripButton(Properties.Resources.AnnotationNew, Icons.Gui.All.Images.CommentSpeechBubbleChat(24), btAnnotate_Click);
            AnnotateButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            // With CheckOnClick, Checked has already toggled when btAnnotate_Click runs.
            AnnotateButton.CheckOnClick = true;

            toolBar.Items.Add(AnnotateButton);
            AnnotateButton.Tag = "ButtonAnnotate";

            toolbarButtonVisibility["ButtonAnnotate"] = true;

            UpdateToolBarButtons();
        }

        /// <summary>
        /// Extends the base context menu. The annotate entry is appended to the Toolbar submenu,
        /// found by its accessibility name. An open-in-analyzer entry is added only for a graph on
        /// a time-based axis outside real time.
        /// </summary>
        public override void OnShowPopup(object sender, Point screenPnt)
        {
            base.OnShowPopup(sender, screenPnt);

            // move annotate button to context menu
            ToolStripMenuItem toolBarMenu = contextMenu.Items
                .Cast<ToolStripItem>()
                .Where(item => item.AccessibilityObject.Name == Properties.Resources.Toolbar)
                .Select(item => (ToolStripMenuItem)item)
                .FirstOrDefault();
            toolBarMenu?.DropDownItems.Insert(toolBarMenu.DropDownItems.Count, CreateToolBarItem(AnnotateButton));

            if (!Realtime && sender is Graph graph && !(graph.xAxis is HdLengthAxis))
            {
                var openInAnalyzerItem = new ToolStripMenuItem(Properties.Resources.OpenAnalyzer, Icons.SystemTray.Images.QualeliaAnalyzerBorder1px(16), (_, _) => OnOpenAnalyzer(graph));

                // The analyzer entry goes before the last two items; with 5 items it is inserted
                // at index 3.
                if (contextMenu.Items.Count > 1)
                {
                    contextMenu.Items.Insert(contextMenu.Items.Count - 2, openInAnalyzerItem);
                }
            }
        }

        /// <summary>
        /// Annotation needs at least one graph and interaction being allowed.
        /// </summary>
        public override void UpdateToolBarButtons()
        {
            if (AnnotateButton != null)
            {
                AnnotateButton.Enabled = Graphs.Count > 0 && AllowInteraction;
            }

            base.UpdateToolBarButtons();
        }

        /// <summary>
        /// Checking pauses real time and shows a gold, non-interactive marker whose position
        /// Annotate uses. Unchecking removes it and resumes real time.
        /// </summary>
        private void btAnnotate_Click(object sender, EventArgs e)
        {
            if (AnnotateButton.Checked)
            {
                SuspendRealTime();
                markerAnnotate = AddCustomMarker("HdAnnotationMarker");
                markerAnnotate.SetImages(0, null, null, Color.Gold);
                markerAnnotate.Interactive = false;
                markerAnnotate.Visible = true;
            }
            else
            {
                RemoveCustomMarker(markerAnnotate);
                markerAnnotate = null;
                ResumeRealTime();
            }
        }

        /// <summary>
        /// Escape unchecks through PerformClick, so it takes the same cleanup path as a mouse
        /// click.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape && AnnotateButton.Checked)
            {
                AnnotateButton.PerformClick();
            }
            base.OnKeyUp(e);
        }

        protected override PrefGraphMan GetPreferences()
        {
            return PlrMode ? Preferences.PlrHdGraphMan : Preferences.HdGraphMan;
        }
        #endregion

        #region overridden properties
        public override string ViewType => HdPluginViewType;

        /// <summary>
        /// An axis from xAxisCreator wins. Otherwise time graph types get a scrolling or fixed time
        /// axis according to the HdAxis preferences, and length types get a length axis whose span
        /// is LengthSpan / 1000.0. Any other graph type returns null.
        /// </summary>
        public override XAxis CreateDefaultXAxis(GraphType graphType)
        {
            bool allowLogLengthAxis = graphType == GraphType.YL || graphType == GraphType.L2D;
            XAxis xAxis = xAxisCreator?.CreateAxis(this, allowLogLengthAxis);
            if (xAxis != null)
            {
                return xAxis;
            }

            if (graphType == GraphType.T || graphType == GraphType.T2D)
            {
                if (Preferences.HdAxis.Scrolling)
                {
                    xAxis = new TimeAxis(this, new ScaleTime(Preferences.HdAxis.Range, this));
                }
                else
                {
                    xAxis = new FixedTimeAxis(this, new ScaleTime(Preferences.HdAxis.Range, this));
                }
            }
            else if (graphType == GraphType.YL || graphType == GraphType.L2D)
            {
                xAxis = new HdLengthAxis(this, new HdLengthScale(Preferences.HdAxis.LengthSpan / 1000.0));
            }
            return xAxis;
        }

        /// <summary>
        /// Entering real time restarts refTimer. Leaving it restarts the stopwatch, so the first
        /// measured span after resuming does not include the pause, and hides the wait indicator.
        /// </summary>
        protected override void SetActualRealTime(bool realTime)
        {
            base.SetActualRealTime(realTime);
            if (bRealTime)
            {
                if (refTimer != null)
                {
                    refTimer.Enabled = true;
                }
            }
            else
            {
                if (refTimerWatch != null)
                {
                    refTimerWatch.Restart();
                }
                SetWaitIndicator(false, true);
            }
        }

        /// <summary>
        /// On switching from paused to real time, a scale saved by auto-zoom is restored before the
        /// base class resumes.
        /// </summary>
        public override bool Realtime
        {
            get => base.Realtime;
            set
            {
                if (value && !Realtime && XAxis != null)
                {
                    if (preAutoScale != null)
                    {
                        XAxis.Unzoomed = preAutoScale;
                        preAutoScale = null;
                    }
                }
                base.Realtime = value;
            }
        }

        /// <summary>
        /// Vector channels are refused outside PlrMode. With no axis any channel is accepted, a
        /// time axis accepts only time channel types, and a length axis decides by id; any other
        /// axis refuses.
        /// </summary>
        public override void AddChannel(string id)
        {
            bool allowed = false;
            HdChannelType type = HdId.GetType(id);
            if (!PlrMode && HdChannelTypeEnum.IsVector(type))
            {
                return;
            }
            if (XAxis == null)
            {
                allowed = true;
            }
            else if (XAxis is TimeAxis)
            {
                allowed = HdChannelTypeEnum.IsTime(type);
            }
            else if (XAxis is HdLengthAxis axis)
            {
                allowed = axis.AllowChannelId(id);
            }
            if (allowed)
            {
                base.AddChannel(id);
            }
        }

        /// <summary>
        /// GetChannelsForLicensing reaches the base implementation instead.
        /// </summary>
        public override void GetChannels(List<string> channels)
        {
            //override and don't call any code there to prevent base class from adding channels
        }
        #endregion

        #region public methods
        public bool AllowAnnotate
        {
            get => AnnotateButton.Visible;
            set => AnnotateButton.Visible = value;
        }
        /// <summary>
        /// Shows the note dialog for the annotate marker time, or for the current UTC time without
        /// a marker, and sends the note through the reader's event manager. It does nothing without
        /// a user info provider.
        /// </summary>
        public void Annotate()
        {
            IUserInfoProvider userInfoProvider = UserInfoProvider;
            if (userInfoProvider == null)
            {
                return;
            }
            DateTime stamp = DateTime.UtcNow;
            if (markerAnnotate != null)
            {
                stamp = new DateTime(markerAnnotate.Timestamp, DateTimeKind.Utc);
            }

            IHdReaderWF reader = ViewHost.GetService(typeof(IHdReaderWF)) as IHdReaderWF;
            {
                using (FormNote formNote = new FormNote(reader))
                {
                    IProfiler profiler = Util.profiler;
                    string section = "Preferences\\HdGraphManager";
                    formNote.Stamp = stamp;
                    // The last event id and browse folder are read from the profile and written
                    // back after the dialog, even when it was cancelled.
                    formNote.EventId = profiler.ReadProfileString(section, "AnnotationId", string.Empty);
                    formNote.BrowseDir = profiler.ReadProfileString(section, "AnnotationDir", string.Empty);

                    // Configuration in the dialog needs the basic events right; sending the note
                    // needs the event overview right.
                    formNote.AllowConfig = userInfoProvider.HasRight(UserRights.BasicHdEvents);
                    if (formNote.ShowDialog(this) == DialogResult.OK)
                    {
                        bool success;
                        string text;
                        if (userInfoProvider.HasRight(UserRights.EventOverview))
                        {
                            EventNoteRequest request = formNote.Request;
                            request.UserOs = Environment.MachineName + "/" + Environment.UserName;
                            request.UserHd = userInfoProvider.CurrentServerHd + "/" + userInfoProvider.CurrentUserHd.Name;
                            request.UserClient = userInfoProvider.CurrentServerPda + "/" + userInfoProvider.CurrentUserPda.Name;
                            // A missing reader or event manager counts as failure and shows the
                            // annotation error.
                            success = reader?.EventManager?.Annotate(request) == true;
                            text = Properties.Resources.ErrorAnnotation;
                        }
                        else
                        {
                            success = false;
                            text = Properties.Resources.NoClientRights;
                        }
                        if (!success)
                        {
                            MessageBox.Show(this, text, Properties.Resources.ErrorOccurred, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    if (!string.IsNullOrEmpty(formNote.EventId))
                    {
                        profiler.WriteProfileString(section, "AnnotationId", formNote.EventId);
                    }
                    if (!string.IsNullOrEmpty(formNote.BrowseDir))
                    {
                        profiler.WriteProfileString(section, "AnnotationDir", formNote.BrowseDir);
                    }
                }
            }
            // Unchecks the annotate button, which removes the marker and resumes real time.
            if (AnnotateButton.Checked)
            {
                AnnotateButton.PerformClick();
            }
        }

        /// <summary>
        /// Adds the command's trend signals filtered by root type, then optionally shows the
        /// command's time range with real time stopped.
        /// </summary>
        public void ExecuteEventRowCommand(IEventRowCommand command, IEnumerable<IEventRow> selection)
        {
            if (!(command is EventRowCommand cmd))
            {
                return;
            }

            IEnumerable<EventRowCommand.TrendSignal> x;
            // Locally-only commands keep just the signals whose ids are not HD ids.
            if (cmd.OnlyAvaliableLocallyToServer)
            {
                x = cmd.TrendSignals.Where(s => !HdId.IsHdId(s.SignalId));
            }
            else
            {
                switch (cmd.AllowedRootType)
                {
                    case EventRowCommand.ChannelRootType.None:
                        x = Enumerable.Empty<EventRowCommand.TrendSignal>();
                        break;

                    case EventRowCommand.ChannelRootType.Vector:
                        // Vector and Scalar filters test the channel type value against the bit
                        // masks 48 and 3.
                        x = cmd.TrendSignals.Where(s => ((int)HdId.GetType(s.SignalId) & 48) != 0);
                        break;

                    case EventRowCommand.ChannelRootType.Scalar:
                        x = cmd.TrendSignals.Where(s => ((int)HdId.GetType(s.SignalId) & 3) != 0);
                        break;

                    default:
                        x = cmd.TrendSignals;
                        break;
                }
            }

            // Signals matching either mask come first, then the order is graph index, y-axis index
            // and original position. For example, a matching signal on graph 2 comes before a
            // non-matching one on graph 0.
            x = x.OrderBy(s => s, Comparer<EventRowCommand.TrendSignal>.Create(delegate (EventRowCommand.TrendSignal a, EventRowCommand.TrendSignal b)
            {
                bool ta = (((int)HdId.GetType(a.SignalId) & (0x30 | 3)) != 0);
                bool tb = (((int)HdId.GetType(b.SignalId) & (0x30 | 3)) != 0);
                if (ta && !tb)
                {
                    return -1;
                }
                if (tb && !ta)
                {
                    return 1;
                }
                if (a.GraphIndex != b.GraphIndex)
                {
                    return a.GraphIndex.CompareTo(b.GraphIndex);
                }
                if (a.YAxisIndex != b.YAxisIndex)
                {
                    return a.YAxisIndex.CompareTo(b.YAxisIndex);
                }
                return cmd.TrendSignals.IndexOf(a).CompareTo(cmd.TrendSignals.IndexOf(b));
            }));

            // AddChannel may still refuse a signal the current axis cannot show.
            foreach (EventRowCommand.TrendSignal signal in x)
            {
                AddChannel(signal.SignalId);
            }
            // The cloned zoomed scale gets the command's begin and end, and SetReference is called
            // with its own reference time before it is applied.
            if (cmd.ApplyTimeRange)
            {
                Realtime = false;
                ScaleTime scale = (ScaleTime)XAxis.ZoomedScale.Clone();
                scale.Begin = cmd.TimeRange.BeginNetTicks;
                scale.End = cmd.TimeRange.EndNetTicks;
                scale.SetReference(scale.ReferenceTime);
                XAxis.Zoomed = scale;
            }
        }

        /// <summary>
        /// Zooms a time axis to the stored data of all valid painted channels, with a margin, and
        /// places the first two grid markers at the data bounds. Errors are swallowed.
        /// </summary>
        private void AutoZoomXY()
        {
            if (!(this.XAxis is TimeAxis)) // no lengths axis for now
            {
                return;
            }

            try
            {
                // Remembers the real-time scale so the Realtime setter can restore it later.
                if (Realtime)
                {
                    preAutoScale = XAxis.ZoomedScale;
                    Realtime = false;
                }



                //get total time range of active channels

                long tMax = long.MinValue;
                long tMin = long.MaxValue;
                List<HdChannel> channels = GetHdChannels(false, true);

                IHdReader reader = ViewHost.GetService(typeof(IHdReader)) as IHdReader;

                foreach (HdChannel channel in channels)
                {
                    if (channel.Valid)
                    {
                        string subId = HdId.GetSubId(channel.Id);
                        TimeSegmentRequest req = new TimeSegmentRequest(HdId.GetStoreName(channel.Id), subId, 0, TimeRangeUtc.Infinite);
                        HdSegmentInfo first = reader?.GetSegmentFirst(req);
                        HdSegmentInfo last = reader?.GetSegmentLast(req);
                        // Only channels for which the reader returns both a first and a last
                        // segment count toward the range.
                        if (first != null && last != null)
                        {
                            tMin = Math.Min(tMin, first.Start.Ticks);
                            tMax = Math.Max(tMax, last.Stop.Ticks);
                        }
                    }
                }



                //use total time range to request some minMax data

                if (tMin != long.MaxValue && tMax != long.MinValue)
                {
                    // A single instant is widened to a 60 s window.
                    if (tMin == tMax)
                    {
                        tMin -= TimeSpan.FromSeconds(30).Ticks;
                        tMax += TimeSpan.FromSeconds(30).Ticks;
                    }
                    // One fifth of the span is added on each side; data from 0 to 10 min is shown
                    // from -2 min to 12 min.
                    long tMinShow = tMin - (tMax - tMin) / 5;
                    long tMaxShow = tMax + (tMax - tMin) / 5;
                    if (reader != null)
                    {
                        // Converted from local to server time only when a reader is present.
                        tMin = reader.TimeSynchronizer.LocalToServer(tMin);
                        tMax = reader.TimeSynchronizer.LocalToServer(tMax);
                        tMinShow = reader.TimeSynchronizer.LocalToServer(tMinShow);
                        tMaxShow = reader.TimeSynchronizer.LocalToServer(tMaxShow);
                    }
                    ScaleTime scale = new ScaleTime(TimeSpan.FromTicks(tMaxShow - tMinShow), this);
                    scale.SetReference(tMaxShow);

                    // Requests data for the new range before the axis is changed, so auto-scaled
                    // y-axes can rescale when the data arrives.
                    RequestScalingUpdate(scale);

                    //center axis
                    ExecuteWithoutHdRequests(() => XAxis.Unzoomed = scale);

                    if (tMin != long.MaxValue && gridMarkers.Length > 0)
                    {
                        gridMarkers[0]?.SetPosition(tMin, 0);
                    }
                    if (tMax != long.MinValue && gridMarkers.Length > 1)
                    {
                        gridMarkers[1]?.SetPosition(tMax, 0);
                    }
                }
            }
            catch
            {
                //swallow
            }
        }

        public ViewCommandType SupportedCommandTypes => ViewCommandType.MasterChange | ViewCommandType.NewChannelRequest | ViewCommandType.HdTimeAxisCommand | ViewCommandType.HdJump;

        /// <summary>
        /// Requests data for every valid HD channel on each y-axis over the scale's range. For
        /// auto-scaled axes, a delayed action counts the callbacks and then rescales the axis.
        /// Vector channels are expanded into their sub-channels first.
        /// </summary>
        private void RequestScalingUpdate(ScaleTime scale, bool doLayout = false)
        {
            //get all yAxises and their channels

            var yChannels = new Dictionary<YAxis, List<IChannelInfo2>>();
            int autoScaledAxes = 0;
            foreach (Graph graph in Graphs)
            {
                foreach (YAxis yaxis in graph.yAxises)
                {
                    List<IChannelInfo2> chanInfos = new List<IChannelInfo2>();
                    if (yaxis.AutoScaled)
                    {
                        autoScaledAxes++;
                    }
                    foreach (ChannelRef cref in yaxis.channelRefs)
                    {
                        if (cref.ChannelInfo is HdVectorChannel vector)
                        {
                            chanInfos.AddRange(vector.SubChannels);
                        }
                        else
                        {
                            chanInfos.Add(cref.ChannelInfo);
                        }
                    }
                    yChannels.Add(yaxis, chanInfos);
                }
            }

            // Returns without requests when there are no y-axes.
            if (yChannels.Count == 0)
            {
                return;
            }

            DelayedAction allAxesScaledAction = null;

            // The layout action exists only when doLayout is set and at least one axis is
            // auto-scaled; it is signalled once per auto-scaled axis.
            if (doLayout && autoScaledAxes > 0)
            {
                allAxesScaledAction = delayedActions.CreateAction(autoScaledAxes, TimeSpan.FromSeconds(1), DoLayout);
            }
            
            // Reference time passed to UpdateScaling, taken from the scale's YTicks.
            long timeRef = scale.YTicks;

            foreach (KeyValuePair<YAxis, List<IChannelInfo2>> ychans in yChannels)
            {
                //operate per y-axis

                YAxis yAxis = ychans.Key;
                List<HdChannel> hdchans = ychans.Value.OfType<HdChannel>().Where(x => x.Valid).ToList();

                if (hdchans.Count == 0)
                {
                    continue;
                }

                DelayedAction axisAllDataAvailable = null;

                // Axes that are not auto-scaled still get their data requested but create no
                // action, so their callbacks signal nothing.
                if (yAxis.AutoScaled)
                {
                    axisAllDataAvailable = delayedActions.CreateAction(hdchans.Count, TimeSpan.FromSeconds(1), delegate
                    {
                        UpdateScaling(yAxis, timeRef);
                        allAxesScaledAction?.Signal();
                    });
                }
                
                foreach (HdChannel hdchan in hdchans)
                {
                    hdchan.Request(scale.Range, XAxis.PixelRange, false,
                        delegate (HdChannel.CallbackInfo callback) { OnScalingDataAvailable(callback, axisAllDataAvailable); }
                    );
                }
            }
        }

        /// <summary>
        /// Request callback: marshals to the UI thread, updates the channel references of that
        /// channel, then counts one callback on the axis action. Exceptions are logged.
        /// </summary>
        private void OnScalingDataAvailable(HdChannel.CallbackInfo callbackInfo, DelayedAction allDataAvailable)
        {
            try
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new Action(() => OnScalingDataAvailable(callbackInfo, allDataAvailable)));
                    return;
                }

                // update channelrefs
                HdChannelRefHelper.OnChannelDataUpdated(callbackInfo.Channel, this);

                allDataAvailable?.Signal();
            }
            catch (Exception e)
            {
                garroVik.DebugFormat(e.ToString());
            }
        }

        /// <summary>
        /// Auto mode recomputes the axis scale; other modes update the dynamic scale at timeRef.
        /// </summary>
        private static void UpdateScaling(YAxis yAxis, long timeRef)
        {
            if (yAxis.ScaleMode == ScaleModeEnum.Auto)
            {
                yAxis.AutoScale(); //update auto scaling and start channel refreshing
            }
            else
            {
                yAxis.UpdateDynamicScale(timeRef); //start channel refreshing
            }
        }

        /// <summary>
        /// Runs the action with UpdateHdChannels suppressed and then restores the earlier setting,
        /// so nested calls keep the outer state.
        /// </summary>
        internal void ExecuteWithoutHdRequests(Action action)
        {
            bool old = ignoreUpdateHdChannels;
            ignoreUpdateHdChannels = true;
            action();
            ignoreUpdateHdChannels = old;
        }

        /// <summary>
        /// Maps a time-axis command onto the given axis. For pans, the first argument selects left
        /// and the second selects a whole page. Commands not listed are ignored.
        /// </summary>
        private void ExecuteMasterCommand(HDTimeAxisCommand command, XAxis axis)
        {
            TimeAxis timeAxis = axis as TimeAxis;
            HdLengthAxis lengthAxis = axis as HdLengthAxis;

            switch (command.Command)
            {
                case HDTimeAxisCommandType.ZoomIn:
                    if (timeAxis != null)
                    {
                        timeAxis.ButtonZoom(false);
                    }
                    else if (lengthAxis != null)
                    {
                        lengthAxis.ButtonZoom(false);
                    }
                    break;

                case HDTimeAxisCommandType.ZoomOut:
                    if (timeAxis != null)
                    {
                        timeAxis.ButtonZoom(true);
                    }
                    else if (lengthAxis != null)
                    {
                        lengthAxis.ButtonZoom(true);
                    }
                    break;

                case HDTimeAxisCommandType.AutoZoomXY:
                    AutoZoomXY();
                    break;

                case HDTimeAxisCommandType.ZoomOutAll:
                    ZoomOutAll();
                    RestoreManualOrVisualScale();
                    break;

                case HDTimeAxisCommandType.ResetManualScale:
                    // dirty hack, to enforce auto scaling to be updated
                    Realtime = false;
                    axis?.RestoreManualScale();
                    Realtime = true;
                    break;

                case HDTimeAxisCommandType.PauseUpdating:
                    Realtime = false;
                    break;

                case HDTimeAxisCommandType.PageRight:
                    if (timeAxis != null)
                    {
                        timeAxis.ButtonPan(false, true);
                    }
                    else if (lengthAxis != null)
                    {
                        lengthAxis.ButtonPan(false, true);
                    }
                    break;

                case HDTimeAxisCommandType.MoveRight:
                    if (timeAxis != null)
                    {
                        timeAxis.ButtonPan(false, false);
                    }
                    else if (lengthAxis != null)
                    {
                        lengthAxis.ButtonPan(false, false);
                    }
                    break;

                case HDTimeAxisCommandType.MoveLeft:
                    if (timeAxis != null)
                    {
                        timeAxis.ButtonPan(true, false);
                    }
                    else if (lengthAxis != null)
                    {
                        lengthAxis.ButtonPan(true, false);
                    }
                    break;

                case HDTimeAxisCommandType.PageLeft:
                    if (timeAxis != null)
                    {
                        timeAxis.ButtonPan(true, true);
                    }
                    else if (lengthAxis != null)
                    {
                        lengthAxis.ButtonPan(true, true);
                    }
                    break;

                case HDTimeAxisCommandType.ShowGridPermanent:
                    bManualMarkerGridVisible = true;
                    DoLayout();
                    break;

                case HDTimeAxisCommandType.HideGridPermanent:
                    bManualMarkerGridVisible = false;
                    DoLayout();
                    break;
            }
        }

        /// <summary>
        /// Receives the data callback after a jump on a length axis. It sets the zoom either to a
        /// time range converted to lengths or to a timestamp with alignment, and then updates the
        /// grid marker and y-axis scales.
        /// </summary>
        private class HdLengthAxisJumpHandler
        {
            private readonly DateTime tStamp;
            private readonly HdLengthAlign align;
            private TimeRangeUtc tRange;
            private readonly HdGraphManager manager;

            /// <summary>
            /// Range variant: the zoom covers the converted range, and align keeps its default.
            /// </summary>
            public HdLengthAxisJumpHandler(HdGraphManager manager, DateTime tStamp, TimeRangeUtc tRange)
            {
                this.manager = manager;
                this.tStamp = tStamp;
                this.tRange = tRange;
            }

            /// <summary>
            /// Timestamp variant: an invalid range selects alignment on tStamp in OnCallback.
            /// </summary>
            public HdLengthAxisJumpHandler(HdGraphManager manager, DateTime tStamp, HdLengthAlign align)
            {
                tRange = TimeRangeUtc.Invalid;
                this.manager = manager;
                this.tStamp = tStamp;
                this.align = align;
            }

            /// <summary>
            /// Marshals to the UI thread, then acts only on a length axis with a length channel.
            /// Errors are swallowed.
            /// </summary>
            public void OnCallback(HdChannel.CallbackInfo info)
            {
                if (manager == null)
                {
                    return;
                }
                if (manager.InvokeRequired)
                {
                    manager.BeginInvoke(new Action<HdChannel.CallbackInfo>(OnCallback), new object[] { info });
                    return;
                }
                XAxis xAxis = manager.XAxis;
                HdLengthAxis lAxis = xAxis as HdLengthAxis;
                if (lAxis == null)
                {
                    return;
                }
                HdLengthChannel aChannel = info.Channel as HdLengthChannel;
                if (aChannel == null)
                {
                    return;
                }
                try
                {
                    HdLengthScale scale = lAxis.ZoomedScale.Clone() as HdLengthScale;
                    if (tRange.IsValid())
                    {
                        LengthRange range = LengthRange.Invalid;
                        range.Start = lAxis.TimeToLength(tRange.StartTicks);
                        range.Stop = lAxis.TimeToLength(tRange.StopTicks);
                        // If either end cannot be converted to a length, the scale keeps its
                        // current start and stop.
                        if (range.IsValid())
                        {
                            scale.Start = range.Start;
                            scale.Stop = range.Stop;
                        }
                    }
                    else
                    {
                        scale.SetReferenceLocalTime(manager, tStamp, align);
                    }

                    // The zoom is applied without HD requests, since the data for it has just
                    // arrived.
                    manager.ExecuteWithoutHdRequests(() => lAxis.Zoomed = scale);
                    //update channelrefs
                    HdChannelRefHelper.OnChannelDataUpdated(aChannel, manager);
                    if (manager.gridMarkers.Length > 0 && manager.gridMarkers[0] != null)
                    {
                        // The marker gets the server time and a length relative to the scale
                        // start; for example, a stamp at length 150 with start 100 gives 50.
                        long t = ScaleTime.LocalToServer(manager, tStamp.Ticks);
                        long x = lAxis.TimeToLength(t) - scale.Start;
                        manager.gridMarkers[0].SetPosition(t, x);
                    }
                    //update yaxis dynamic scale
                    foreach (Graph graph in manager.Graphs)
                    {
                        // Every y-axis is rescaled using the scale's stop length as reference.
                        foreach (YAxis yAxis in graph.yAxises)
                        {
                            UpdateScaling(yAxis, scale.Stop);
                        }
                    }
                }
                catch
                {
                    //swallow
                }
            }
        }

        /// <summary>
        /// PlrMode views need license 148; other views need none (-1).
        /// </summary>
        public int RequiredLicense => PlrMode ? 148 : -1;

        #endregion

        #region private methods
        /// <summary>
        /// Calls the base channel list that GetChannels hides, so licensing still sees every
        /// channel.
        /// </summary>
        public void GetChannelsForLicensing(List<string> channels)
        {
            base.GetChannels(channels);
        }

        /// <summary>
        /// Writes one query file per store of the graph and opens them in the analyzer when at
        /// least one file was written.
        /// </summary>
        private void OnOpenAnalyzer(Graph graph)
        {
            if (graph == null)
            {
                return;
            }
            List<string> filesTOdisplay = GenerateHdqFiles(graph);
            if (filesTOdisplay.Any())
            {
                AnalyzerHelper.OpenDatFiles(filesTOdisplay, false);
            }
        }

        /// <summary>
        /// Each distinct store gets a temp file named by its position. The index grows even when
        /// writing fails, and the same names are reused on every call. The time window is the
        /// graph's x-axis range in ticks.
        /// </summary>
        private List<string> GenerateHdqFiles(Graph graph)
        {
            List<string> fileList = new List<string>();
            DateTime startTime = new DateTime(graph.xAxis.Range.Begin);
            DateTime stopTime = new DateTime(graph.xAxis.Range.End);

            List<string> allStoreNames = GetStoreNames(graph);
            int index = 1;
            foreach (string item in allStoreNames)
            {
                string hdqFilePath = Path.Combine(Path.GetTempPath(), $"hdTrendGraph{index}.hdq");

                if (AnalyzerHelper.GenerateHdqFile(new HdqFileContentTime
                {
                    StoreName = item,
                    ServerAddress = HdReader.ServerHost,
                    ServerPort = HdReader.ServerPort,
                    StartTime = startTime,
                    StopTime = stopTime
                }, hdqFilePath))
                {
                    fileList.Add(hdqFilePath);
                }

                index++;
            }

            return fileList;
        }

        /// <summary>
        /// Distinct store names of all channel references in the graph; the HashSet leaves their
        /// order unspecified.
        /// </summary>
        private static List<string> GetStoreNames(Graph graph)
        {
            HashSet<string> storeNames = new HashSet<string>();
            List<ChannelRef> cRefs = new List<ChannelRef>();
            graph.GetAllChannelRefs(cRefs);

            foreach (ChannelRef chanRef in cRefs)
            {
                string storeName = HdId.GetStoreName(chanRef.Id);
                storeNames.Add(storeName);
            }

            return storeNames.ToList();
        }

        /// <summary>
        /// Resolved once from the constructor's viewHost; without the service, unit-system changes
        /// are not applied.
        /// </summary>
        private void InitUnitSystemManager()
        {
            unitSystemManager = viewHost.GetService(typeof(IUnitSystemManager)) as IUnitSystemManager;

            if (unitSystemManager == null)
            {
                return;
            }

            unitSystemManager.UnitSystemChanging += OnUnitSystemChanging;
        }

        /// <summary>
        /// Applies the new unit system to every live and painted HD channel.
        /// </summary>
        private void OnUnitSystemChanging(object sender, EventArgs e)
        {
            if (unitSystemManager == null)
            {
                return;
            }

            List<HdChannel> hdChannels = GetHdChannels(true, true);
            unitSystemManager.ApplyUnitSystem(hdChannels.OfType<IChannelInfo2>());
        }

        /// <summary>
        /// Only the intervals change here; refTimerSpan follows on its own because each tick
        /// measures it.
        /// </summary>
        public override void ApplyProperties()
        {
            base.ApplyProperties();

            refTimer.Interval = (int)Config.UpdateTime.TotalMilliseconds;
            dynamicVisibilityTimer.Interval = (int)Config.UpdateTime.TotalMilliseconds;
        }
        #endregion
    }
}
