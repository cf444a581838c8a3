/*
 * Draws a time-based, segmented x axis whose visible span can follow a live dynamic value and
 * whose timeline can be split into pause-free segments read from a pause channel.
 * ApplyConfiguration sets the span on the manual and zoomed scales and (un)registers the pause
 * channel. AdvanceTime is then called with each new time reference: it runs UpdateSegments to grow
 * the segment ring buffer, then either scrolls the scale or moves the cursor and redraws only what
 * changed. The pixel/timestamp conversions depend on scaleOffset and scaleGain, which
 * UpdateScalingFactors derives from the zoomed scale and the manager's layout direction.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View;
using static qualelia.HD.View.HdSignalTree;
using qualelia.View.GraphMan.Common;
using qualelia.View.GraphMan.Traverse;
using qualelia.View.GraphMan.Traverse.LengthBased;
using qualelia.View.GraphMan.Traverse.TimeBased;

namespace qualelia.View.GraphMan
{
    using TimeRange = qualelia.Client.Data.TimeRange;
    /// <summary>
    /// This XAxis belongs to the plr2 type of qualeliaView graph. It uses a segmented scale,
    /// that can zoom and scroll independently for each of its segments. The range used
    /// for visibility is a reference to an online changing value.
    /// </summary>
    internal class PlrXAxis : XAxis, ISegmentedAxis
    {
        public PlrXAxis(Scale scale) : this(null, scale) { }
        /// <summary>
        /// Starts from a clone of the global preferences so later edits never touch the shared
        /// object. In cursor mode the cursor begins at the scale's reference when a time scale is
        /// given; otherwise cursorPos stays 0.
        /// </summary>
        public PlrXAxis(GraphManager manager, Scale scale) : base (manager, scale)
        {
            config = Preferences.PlrXAxis.Clone();
            rangeValue = new DynamicValue();
            SegmentedScaleTime segTScale = scale as SegmentedScaleTime;
            if (segTScale != null)
            {
                cursorPos = segTScale.Reference;
            }
            ShowDate= config.ShowDate;
            TwoDigitYears = config.TwoDigitYears;
        }

        #region XAxis Overrides
        public override AxisType AxisType
        {
            get
            {
                return AxisType.PlrTime;
            }
        }
        #endregion

        #region Public Interface
        public PrefPlrXAxis Config
        {
            get
            {
                return config;
            }
        }

        /// <summary>
        /// Stores wether the date or time ticks should be displayed at wide tick labels. Others always use time only.
        /// </summary>
        public bool ShowDate { get; set; } = false;

        public bool TwoDigitYears { get; set; } = false;

        public virtual void UpdateConfiguration()
        {

        }

        /// <summary>
        /// Converts a possibly time based xAxix to length based axix.
        /// does nothing if there has been no conversion
        /// </summary>
        /// <param name="xAxis">the current axis</param>
        /// <param name="newConfig">configuration to apply</param>
        /// <returns>the new axis</returns>
        public static PlrXAxis SetConfiguration(PlrXAxis xAxis, PrefPlrXAxis newConfig)
        {
            // The axis object is only replaced when the mode changes; otherwise the existing axis
            // just receives the new configuration below.
            if (newConfig.Mode != xAxis.Config.Mode)
            {
                GraphManager man = xAxis.Manager;
                PlrXAxis newPlrXAxis;
                if (newConfig.Mode == PlrXAxisMode.Time)
                {
                    // The new scale starts from the configured default span (seconds for time,
                    // length units for length); ApplyConfiguration later sets the actual span.
                    newPlrXAxis = new PlrXAxis(man, new SegmentedScaleTime(TimeSpan.FromSeconds(newConfig.TimeRange.DefaultValue), man));
                }
                else
                {
                    newPlrXAxis = new PlrLengthAxis(man, new SegmentedScaleLength(newConfig.LengthRange.DefaultValue, man));
                }

                // shuffle all graphs in order
                foreach (Graph g in xAxis.graphs)
                {
                    // Adding at -1 appends, so graphs keep their original order on the new axis.
                    newPlrXAxis.AddGraph(-1, g);
                }

                // promote traverse channels to other axis type
                foreach (Graph g in xAxis.graphs)
                {
                    var g2d = g as Graph2D;
                    // Only 2D graphs whose vector channel is a traverse channel are converted; all
                    // other graphs move over unchanged.
                    var oldChannel = g2d?.GetVectorChannel() as TraverseVectorChannelRefBase;
                    if (oldChannel != null)
                    {
                        // create a channel with the opposite type
                        TraverseVectorChannelRefBase newChannel = null;
                        if (xAxis is PlrLengthAxis && newPlrXAxis != null)
                        {
                            // traverse len -> time
                            var lenId = TraverseVectorChannelRefLength.NormalizeId(oldChannel.Id);
                            // The old id is normalized before a compatible id of the other kind is
                            // built, so the new channel refers to the same traverse source.
                            var timeId = TraverseVectorChannelRefTime.CreateCompatibleId(lenId);
                            newChannel = new TraverseVectorChannelRefTime(timeId, man.ViewHost);
                        }
                        else if (xAxis != null && newPlrXAxis is PlrLengthAxis)
                        {
                            // traverse time -> len
                            var timeId = TraverseVectorChannelRefTime.NormalizeId(oldChannel.Id);
                            var lenId = TraverseVectorChannelRefLength.CreateCompatibleId(timeId);
                            newChannel = new TraverseVectorChannelRefLength(lenId, man.ViewHost);
                        }
                        else
                        {
                            continue;
                        }
                        // Settings are copied before the old channel is disposed, because the
                        // configuration is read from it.
                        newChannel.ApplyConfiguration(oldChannel.Config);
                        oldChannel.Dispose();

                        // All channel references of the first y axis are replaced by the single
                        // converted channel.
                        g2d.yAxises[0].channelRefs.Clear();
                        g2d.yAxises[0].AddChannel(newChannel, -1);
                    }
                }

                // Clearing the graph list before OnRemove keeps the graphs, now owned by the new
                // axis, out of the old axis's teardown; OnRemove still releases the old axis's
                // range and pause channel registrations.
                xAxis.graphs.Clear();
                xAxis.OnRemove();
                man.XAxis = newPlrXAxis;
                // Callers must keep using the returned axis, since after a mode switch the
                // passed-in one is detached from the manager.
                xAxis = newPlrXAxis;
            }

            // in case the axis has been replaced, this will also update
            // the scale and graphs!
            xAxis.ApplyConfiguration(newConfig);

            return xAxis;
        }

        /// <summary>
        /// Applies a prefplrxaxis to current xaxis
        /// </summary>
        /// <param name="newConfig"></param>
        public virtual void ApplyConfiguration(PrefPlrXAxis newConfig)
        {
            // save new configuration
            config = newConfig.Clone();

            // store old segment reference timestamp, so that a change between time and length mode does not
            // cause data to be retrieved without segmentation
            bool dynReferenceChange = rangeValue.ApplyConfiguration(config.TimeRange, prevSegmentsRef, Manager.DataProvider);
            ShowDate = config.ShowDate;
            TwoDigitYears = config.TwoDigitYears;

            // get pause channel up to date and update timestamps up to last pause-free area
            if (config.UsePauseChannel)
            {
                // Re-registration only happens when the pause channel is new or its id changed, so
                // an unchanged id keeps the existing segment buffer and progress.
                if (pauseChannel == null || pauseChannel.Id != config.PauseChannelId)
                {
                    if (pauseChannel != null)
                        ChannelRef.UnregisterData(pauseChannel.Id, Manager.DataProvider);

                    pauseChannel = ChannelRef.RegisterData(config.PauseChannelId, Manager.DataProvider);

                    // empty segement buffers in any case
                    segmentBuffer = new SimpleRingBuffer<XSegment>(50);
                    // The old progress mark becomes the read end for a rebuild from the start of
                    // the data. If it was still -1, UpdateSegments returns false at once because
                    // -1 is not above the reset prevSegmentsRef, and segments are built on the
                    // next AdvanceTime.
                    long lastTime = prevSegmentsRef;
                    prevSegmentsRef = -1;
                    lastPauseTime = -1;
                    double lastPauseVal;
                    UpdateSegments(lastTime, out lastTime, out lastPauseVal);
                }
            }
            else
            {
                if (pauseChannel != null)
                {
                    // unregister channel
                    ChannelRef.UnregisterData(pauseChannel.Id, Manager.DataProvider);
                    pauseChannel = null;
                }
                // clear contents of the pause buffer even if it was disabled before
                // since we want to start with a clean list upon reenabling
                segmentBuffer = null;
            }

            // update scales
            double val = Math.Max(1.0, rangeValue.CurrentValue);
            if (dynReferenceChange)
            {
                // at first read the length range in time mode to on to apply as defaults after switching in length mode!
                ((SegmentedScaleTime)ZoomedScale).SpanSoll = TimeSpan.FromSeconds(val);
                
                // Making the zoomed scale the unzoomed one drops back to the base zoom level with
                // the new span.
                Unzoomed = ZoomedScale;
            }

            ((SegmentedScaleTime)ManualScale).SpanSoll = TimeSpan.FromSeconds(val);
        }

        /// <summary>
        /// Copies the manual span into the current view: the top zoom scale when zoomed in,
        /// otherwise the live scale. When zoomed, the scale is pushed onto the zoom stack again
        /// before listeners are notified.
        /// </summary>
        public override void RestoreManualScale()
        {
            SegmentedScaleTime scale;
            if (ZoomLevel > 0)
            {
                // get inlying scale
                scale = (SegmentedScaleTime)Zoomed;
            }
            else
            {
                // get the dynamical scale
                scale = (SegmentedScaleTime)ZoomedScale;
            }
            scale.SpanSoll = ((SegmentedScaleTime)ManualScale).SpanSoll;
            if (ZoomLevel > 0)
            {
                scaleStack.Add(scale);
            }
            OnChange();
        }

        public override long XTicks
        {
            get
            {
                // XTicks and YTicks are the begin and end of the zoomed scale in 100-ns ticks,
                // which TimestampToScalePosition turns into seconds by dividing by 1e7.
                return ((SegmentedScaleTime)ZoomedScale).XTicks;
            }
        }

        public override long YTicks
        {
            get
            {
                return ((SegmentedScaleTime)ZoomedScale).YTicks;
            }
        }

        public override TimeRange Range
        {
            get
            {
                return new TimeRange(XTicks, YTicks);
            }
        }

        public override double ValueRange
        {
            get
            {
                SegmentedScaleTime scale = ZoomedScale as SegmentedScaleTime;
                if (scale != null)
                {
                    // Time spans are reported in microseconds (milliseconds × 1000), matching the
                    // unit UpdateScalingFactors divides by; e.g. a 10 s span gives 10,000,000.
                    return scale.SpanSoll.TotalMilliseconds * 1e3;
                }
                else
                {
                    SegmentedScaleLength scaleLen = ZoomedScale as SegmentedScaleLength;
                    if (scaleLen != null)
                    {
                        return scaleLen.SpanSoll;
                    }
                }
                return base.ValueRange;
            }
        }

        /// <summary>
        /// When in scrolling mode, this returns the timestamp where the latest
        /// signal is located. When in cursor mode, it returns the position of the cursor.
        /// </summary>
        public override long LastPosition
        {
            get
            {
                // With scrolling off, the cursor set by AdvanceTime is reported instead of the
                // scale's end.
                if (config.Scrolling)
                {
                    IXScale xScale = ZoomedScale as IXScale;
                    if (xScale != null)
                    {
                        return xScale.LastPosition;
                    }
                    return YTicks;
                }
                return cursorPos;
            }
        }

        /// <summary>
        /// Causes either the scrolling or the cursor to advance to "current" end time.
        /// </summary>
        /// <param name="timeRef"></param>
        public override void AdvanceTime(long timeRef)
        {
            // get update for pause channel
            long lastPauseTime;
            double val;
            // The local lastPauseTime hides the field of the same name; it receives the end of the
            // latest pause-free data and is what positions the scale or cursor below.
            bool bNewSegments = UpdateSegments(timeRef, out lastPauseTime, out val);

            var scale = (SegmentedScaleTime)ZoomedScale;
            // check for dynamic range
            if (rangeValue.UpdateValue(timeRef))
            {
                // only the time range changed
                val = Math.Max(1.0, rangeValue.CurrentValue);
                ((SegmentedScaleTime)ManualScale).SpanSoll = TimeSpan.FromSeconds(val);
                scale.SpanSoll = TimeSpan.FromSeconds(val);

                if (config.Scrolling)
                {
                    scale.SetReference(lastPauseTime);
                    UpdateDynamicScales(lastPauseTime, false, true);
                }
                OnChange();
                return;
            }

            // Not dynamic range --> advance
            if (config.Scrolling)
            {
                // scrolling --> also update dynamical scales!
                int ticksNeeded = scale.SetReference(lastPauseTime);

                // if no graph available .. return
                if (layout == null)
                    return;

                // After a scroll, layout is recomputed first so graphs shift their content by the
                // moved amount against the new geometry.
                if (ticksNeeded != 0)
                {
                    // get a graphics
                    Graphics g = Manager.CreateGraphics();

                    // update layout
                    layout.OnLayout(g, ZoomedScale);
                    g.Dispose();

                    // update graph contents
                    foreach (Graph graph in graphs)
                    {
                        if (graph.Visible)
                        {
                            graph.UpdateContent(ticksNeeded);
                        }
                    }

                    // update axis controls
                    foreach (AxisControl ctrl in controls)
                        ctrl.Invalidate();

                    //update dynamic scales
                    UpdateDynamicScales(lastPauseTime, false, true);
                }
                else
                {
                    // only update signal bars
                    if (Manager.Config.ShowSignalBars)
                    {
                        foreach (Graph g in graphs)
                        {
                            if (g.Visible)
                            {
                                g.UpdateSignalBars();
                            }
                        }
                    }
                }

            }
            else
            {
                // correction of timestamps in case of length mode
                long correction = 0;
                // In cursor mode the gap between the last two segments, minus the gap the scale
                // itself draws between segments, is kept as a shift. Example: previous segment
                // ends at 1000, last begins at 5000, GetTicksInGap is 200, so the correction is
                // 3800.
                if (segmentBuffer != null && segmentBuffer.Count > 0)
                {
                    XSegment lastSeg = segmentBuffer[segmentBuffer.Count - 1];
                    //might happen if the maximum number of xsegments is reached
                    if (lastPauseTime >= lastSeg.End && lastSeg.Finished)
                    {
                        // When the last segment is finished and the data has passed its end, the
                        // cursor is held at that end.
                        lastPauseTime = lastSeg.End;
                    }
                    else if (segmentBuffer.Count > 1)
                        correction = lastSeg.Begin - segmentBuffer[segmentBuffer.Count - 2].End - scale.GetTicksInGap();
                }

                // Jumping outside the visible range, or any new segment, rebuilds the whole view
                // instead of repainting a strip.
                if (lastPauseTime > YTicks || lastPauseTime < XTicks || bNewSegments)
                {
                    // outside of visible range, only update graph temporarily
                    if (!bNewSegments)
                    {
                        // Without new segments the reference is set one full span beyond the new
                        // position.
                        scale.SetReference(lastPauseTime + scale.SpanSoll.Ticks);
                    }
                    else if (correction > 0)
                    {
                        // With new segments only the positive gap correction is added, so the view
                        // is not moved back.
                        scale.SetReference(scale.Reference + correction);
                    }
                    UpdateLayout();
                    cursorPos = lastPauseTime;
                    
                }
                else
                {
                    // updated inside range --> update cursor range
                    TimeRange txChanged = new TimeRange(cursorPos, lastPauseTime);
                    cursorPos = lastPauseTime;

                    // Only the pixel strip between the old and new cursor is redrawn; if both map
                    // to the same pixel, at most the signal bars are refreshed.
                    int pxB = (int)TimestampToPixel(txChanged.Begin);
                    int pxE = (int)TimestampToPixel(txChanged.End);
                    if (pxB != pxE)
                    {
                        foreach (Graph graph in graphs)
                            if (graph.Visible)
                            {
                                graph.UpdateRange(pxB, pxE);
                            }
                    } 
                    else if (Manager.Config.ShowSignalBars)
                    {
                        foreach (Graph graph in graphs)
                        {
                            if (graph.Visible)
                            {
                                graph.UpdateSignalBars();
                            }
                        }
                    }
                }
                UpdateDynamicScales(lastPauseTime, false, true);
            }
        }

        /// <summary>
        /// Same redraw as the scrolling path in AdvanceTime, but graphs get -1 instead of a tick
        /// count, and there is no graph-less early exit beyond the layout check.
        /// </summary>
        protected void UpdateLayout()
        {
            // if no graph available .. return
            if (layout == null)
                return;

            // get a graphics
            Graphics g = Manager.CreateGraphics();

            // update layout
            layout.OnLayout(g, ZoomedScale);
            g.Dispose();

            // update graph contents
            foreach (Graph graph in graphs)
            {
                if (graph.Visible)
                {
                    graph.UpdateContent(-1);
                }
            }

            // update axis controls
            foreach (AxisControl ctrl in controls)
                ctrl.Invalidate();
        }
        protected override void UpdateScalingFactors()
        {
            double scalingFactor = 0;
            if (ZoomedScale is SegmentedScaleTime)
            {
                // Gain is pixels per microsecond; e.g. 1000 px over a 10 s actual span (SpanIst)
                // gives 1000 / 10,000,000 = 0.0001. Length scales divide by their nominal span
                // instead.
                scalingFactor = PixelRange / (((SegmentedScaleTime)ZoomedScale).SpanIst.TotalMilliseconds * 1e3);
            }
            else if (ZoomedScale is SegmentedScaleLength)
            {
                scalingFactor = PixelRange / ((SegmentedScaleLength)ZoomedScale).SpanSoll;
            }

            Graph graph = GetXAxisGraph();

            // Right-to-left and bottom-to-top grow from offset 0 with positive gain. The other two
            // start at the full pixel range with negative gain, shifted by the signal-bar area
            // when it has a size. An unknown layout leaves the previous offset and gain in place.
            switch (Manager.LayoutType)
            {
                case LayoutType.RightToLeft:
                    scaleOffset = 0;
                    scaleGain = scalingFactor;
                    break;
                case LayoutType.LeftToRight:
                    scaleOffset = PixelRange;
                    if (graph != null && graph.rectBars.Width > 0)
                        scaleOffset += graph.rectInner.X - graph.rectBars.X;
                    scaleGain = -scalingFactor;
                    break;
                case LayoutType.TopToBottom:
                    scaleOffset = PixelRange;
                    if (graph != null && graph.rectBars.Height > 0)
                        scaleOffset += graph.rectXAxis.Y - graph.rectBars.Y;
                    scaleGain = -scalingFactor;
                    break;
                case LayoutType.BottomToTop:
                    scaleOffset = 0;
                    scaleGain = scalingFactor;
                    break;
                default:
                    break;
            }
        }

        public override double TimestampToPixel(long val)
        {
            // The scale supplies the pixel; only the left-to-right and top-to-bottom layouts add
            // the signal-bar size, matching the reverse shift in PixelToTimestamp.
            double offs = ((SegmentedScaleTime)ZoomedScale).GetPixelAtTimestamp(val);
            Graph graph = GetXAxisGraph();

            if (Manager.Config.ShowSignalBars && graph != null)
            {

                switch (Manager.LayoutType)
                {
                    case LayoutType.LeftToRight:
                        offs += graph.rectBars.Width;
                        break;
                    case LayoutType.TopToBottom:
                        offs += graph.rectBars.Height;
                        break;
                }
            }

            return offs;
        }
        public override long PixelToTimestamp(double val)
        {
            Graph graph = GetXAxisGraph();

            if (Manager.Config.ShowSignalBars && graph != null)
            {
                switch (Manager.LayoutType)
                {
                    case LayoutType.LeftToRight:
                        val -= graph.rectBars.Width;
                        break;
                    case LayoutType.TopToBottom:
                        val -= graph.rectBars.Height;
                        break;
                }
            }

            // Adding 0.5 before the int cast rounds a non-negative pixel to the nearest whole one
            // before the scale maps it back.
            return ((SegmentedScaleTime)ZoomedScale).GetTimestampAtPixel((int)(val + .5));
        }

        /// <summary>
        /// Maps a pixel inside one scale segment to a timestamp using the factors from
        /// UpdateScalingFactors instead of the scale object.
        /// </summary>
        public virtual long PixelToTimestamp(double val, ScaleSegment segment, bool bAlignLower)
        {
            // scalee need to be recalculated every time because scrolling probably changed things
            double offs;
            // A positive offset marks a reversed axis, so the segment start is measured from the
            // far end of the pixel range.
            if (scaleOffset > 0)
            {
                // x axis is reversed
                offs = scaleOffset - PixelRange + segment.pixelBegin;
            }
            else
            {
                offs = scaleOffset + segment.pixelBegin;
            }
            double gain = scaleGain;
            // Dividing by a negative gain on reversed axes still yields a positive distance from
            // the segment start, in microseconds.
            double pos = (val - offs) / gain;
            if (bAlignLower)
            {
                // Multiplying by 10 converts microseconds to 100-ns ticks. The lower alignment
                // truncates and the upper one rounds up, e.g. 12.34 µs gives 123 or 124 ticks
                // after xBegin.
                return segment.xBegin + (long)(pos * 10);
            }
            else
            {
                return segment.xBegin + (long)Math.Ceiling(pos * 10);
            }
        }

        public override void PixelToScalePosition(int pixel, out long timestamp, out double scalePos)
        {
            // Pixel -2 asks for the latest position and -1 for long.MinValue; any other value is
            // converted normally.
            switch (pixel)
            {
                case -2:
                    timestamp = LastPosition;
                    break;
                case -1:
                    timestamp = long.MinValue;
                    break;
                default:
                    timestamp = PixelToTimestamp(pixel);
                    break;
            }
            // The scale position is seconds from the visible begin; e.g. a timestamp 25,000,000
            // ticks after XTicks gives 2.5.
            scalePos = (((double)timestamp - XTicks) / 1e7);
        }

        public override double TimestampToScalePosition(long timestamp)
        {
            return ((timestamp - XTicks) / 1e7);
        }
        #endregion

        #region Signal Segmentation
        internal SimpleRingBuffer<XSegment> SegmentBuffer
        {
            get { return segmentBuffer; }
        }

        /// <summary>
        /// Reads the pause channel from the last processed time up to timeRef and turns runs of
        /// non-pause samples into XSegments in the ring buffer. lastTime receives the end of the
        /// open segment or, if none is open, the last pause time; lastVal is always 0. Returns true
        /// when a segment was opened or closed. Needs segmentBuffer to be set while pauseChannel is
        /// registered.
        /// </summary>
        protected virtual bool UpdateSegments(long timeRef, out long lastTime, out double lastVal)
        {
            // no way to acces the buffer and return the correct
            // values. Should not happen, thus using no real
            // error handling
            lastTime = timeRef;
            lastVal = 0;
            // Times already processed are skipped, so repeated or older references cost nothing
            // and return false.
            if (timeRef <= prevSegmentsRef || pauseChannel == null)
                return false;

            // get channel data
            IChannelData data = pauseChannel.Data;
            if (data == null)
                return false;

            long prevLast = prevSegmentsRef;
            if (prevSegmentsRef < 0)
            {
                // On the first pass after a reset, reading starts at the beginning of the
                // available data.
                prevLast = data.AvailableTimeRange.Begin;
            }

            // for open-ended segments (finished = false)
            XSegment open = null;
            // check if last segment in buffer is open ended
            if (segmentBuffer.Count > 0)
            {
                // An unfinished last segment is continued by this pass instead of starting a new
                // one.
                open = segmentBuffer[segmentBuffer.Count - 1];
                if (open.Finished)
                {
                    open = null;
                }
            }

            var range = new TimeRange(prevLast, timeRef);
            // The range is passed by reference, and its end, as left by Read, becomes the next
            // starting point below.
            IChannelDataIterator it = data.Read(ref range);

            if (it == null)
                return false;

            if (lastPauseTime < 0)
            {
                // The first pass defaults the last pause to timeRef, so lastTime is meaningful
                // even if no pause sample arrives.
                lastPauseTime = timeRef;
            }

            bool bNewSegment = false;

            while (!it.IsEob())
            {
                bool e = false;
                if (data is IChannelData2)
                {
                    e = it.CurrentBool;
                }
                else
                {
                    // Float channels count values above 0.5 as a pause, boolean channels a true
                    // value.
                    e = it.CurrentFloat > 0.5f; // 0 - not segmented, 1 - segmented
                }

                if (e)
                {
                    // segmented
                    if (open != null)
                    {
                        // End an open segment
                        open.End = it.CurrentX;
                        // A pause sample closes the open segment at that sample's time and records
                        // it as the latest pause.
                        open.Finished = true;
                        lastTime = it.CurrentX;
                        lastPauseTime = it.CurrentX;
                        open = null;
                        bNewSegment = true;
                    }
                }
                else
                {
                    if (open == null)
                    {
                        open = new XSegment(it.CurrentX);
                        segmentBuffer.Add(open);
                        bNewSegment = true;
                    }
                    // Each non-pause sample extends the open segment. Example: samples 10:0, 20:0,
                    // 30:1, 40:0 give a finished segment 10–30 and an open one starting at 40;
                    // lastTime is 40 and the result true.
                    open.End = it.CurrentX;                            
                }
                it.NextPoint();
            }

            prevSegmentsRef = range.End;
            if (open != null)
                lastTime = open.End;
            else
                lastTime = lastPauseTime;

            // store last know values
            return bNewSegment;
        }

        public virtual bool HasSegments
        {
            get
            {
                // The buffer is only kept while a pause channel is configured, so this also tells
                // whether segmentation is active.
                return segmentBuffer != null;
            }
        }

        public virtual List<ScaleSegment> GetScaleSegments()
        {
            return (ZoomedScale as SegmentedScaleTime).GetScaleSegments();
        }

        public virtual void GetSegmentScalingFactors(ScaleSegment segment, out double segmentGain, out double segmentOffset)
        {
            // Gain is pixels per unit between Y and X, using PixelRange + 1; it is negated when
            // bReverse is set. The offset uses the same reversed-axis rule as PixelToTimestamp.
            segmentGain = (PixelRange + 1) / (Y - X);
            if (bReverse)
            {
                segmentGain = segmentGain * -1;
            }
            if (scaleOffset > 0)
            {
                // x axis is reversed
                segmentOffset = scaleOffset - PixelRange + segment.pixelBegin;
            }
            else
            {
                segmentOffset = scaleOffset + segment.pixelBegin;
            }
        }

        public virtual List<TimeRange> GetRanges()
        {
            List<ScaleSegment> segments = GetScaleSegments();
            // Yields one time range per scale segment, in the order the scale returns them.
            List<TimeRange> ret = new List<TimeRange>(segments.Count);
            foreach (ScaleSegment segment in segments)
            {
                ret.Add(new TimeRange(segment.xBegin, segment.xEnd));
            }
            return ret;
        }
        #endregion
        #region IXAxis3 Members
        public override XAxis Clone()
        {
            // The copy shares the current zoom scale object; ApplyConfiguration clones the
            // configuration so both axes can be changed independently.
            PlrXAxis axis = new PlrXAxis(Manager, Zoomed as SegmentedScaleTime);
            axis.ApplyConfiguration(config);
            return axis;
        }

        #endregion

        #region Serialisation

        protected override void InternalSaveToXml(XmlWriter xmlOut)
        {
            // The configuration is written before the base data and must be read back in the same
            // order.
            config.SaveToXml(xmlOut);
            base.InternalSaveToXml(xmlOut);
        }

        protected override void InternalLoadFromXml(XmlNode axisNode, int version)
        {
            config.LoadFromXml(axisNode);
            // Loading applies the configuration at once, so pause channel, range registration and
            // scales match the stored settings before the base restores its part.
            ApplyConfiguration(config);
            base.InternalLoadFromXml(axisNode, version);
        }
        #endregion

        public override void OnRemove()
        {
            // Releases the dynamic range and pause channel registrations and nulls them, so a
            // second call does nothing for them.
            if (rangeValue != null)
            {
                rangeValue.Remove(Manager.DataProvider);
                rangeValue = null;
            }
            if (pauseChannel != null)
            {
                // unregister channel
                ChannelRef.UnregisterData(pauseChannel.Id, Manager.DataProvider);
                pauseChannel = null;
            }
            base.OnRemove();
        }

        public override void GetAllChannels(List<string> channels)
        {
            base.GetAllChannels(channels);
            // The dynamic range may have no channel, in which case only the pause channel, if any,
            // is added.
            var s = rangeValue?.GetChannelId();
            if (s != null) 
                channels.Add(s);
            if (pauseChannel != null)
                channels.Add(pauseChannel.Id);
        }

        public override Func<IViewPropertiesNode> CreatePropertiesNode(IViewHost3 host, bool isPlr, qualelia.HD.View.HdSignalTree.Properties hdProp)
        {
            // A factory is returned so the properties control is only built when a caller invokes
            // it.
            return () =>
            {
                return new PlrXAxisPropertiesControl(host, hdProp);
            };
        }

        /// <summary>
        /// Captures the time range and scrolling setting of an axis so an equivalent time axis can
        /// be rebuilt later for another graph manager.
        /// </summary>
        protected class PlrTimeAxisCreator : IXAxisCreator
        {
            public PlrTimeAxisCreator(PrefPlrXAxis config)
            {
                rangeConfig = config.TimeRange.Clone();
                bScrolling = config.Scrolling;
            }

            private readonly PrefDynamicValue rangeConfig;
            private readonly bool bScrolling;

            public XAxis CreateAxis(GraphManager graphManager, bool bLength)
            {
                // Only time axes are produced; a request for a length axis yields null.
                if (bLength) return null;

                var scale = new SegmentedScaleTime(TimeSpan.FromSeconds(qualelia.View.GraphMan.Preferences.PlrXAxis.TimeRange.DefaultValue), graphManager);

                var axis = new PlrXAxis(graphManager, scale);
                // Everything except mode, time range and scrolling comes from the current global
                // preferences, not from the captured axis.
                PrefPlrXAxis config = Preferences.PlrXAxis.Clone();
                config.Mode = PlrXAxisMode.Time;
                config.TimeRange = rangeConfig.Clone();
                config.Scrolling = bScrolling;
                axis.ApplyConfiguration(config);
                return axis;
            }
        }

        internal override IXAxisCreator GetXAxisCreator()
        {
            return new PlrTimeAxisCreator(config);
        }

        // configuration of this axis
        protected PrefPlrXAxis config;
        // dynamical range value
        protected DynamicValue rangeValue;
        // cursor position if scrolling is false 
        protected long cursorPos;
        // segment information management
        protected SimpleRingBuffer<XSegment> segmentBuffer;
        // pause channel used to compute pause free time range
        protected IChannelInfo2 pauseChannel;
        // previous pause channel segement calculation
        protected long prevSegmentsRef = -1;
        // temporary storage of last calculated pause
        protected long lastPauseTime = -1;
    }
}
