/*
 * Lays out an x axis whose positions come from the values of a length channel instead of from
 * time. UpdateSegments reads length samples from the last processed timestamp up to a new
 * reference and splits them into XLengthSegment entries in a ring buffer. A new entry starts when
 * the length drops by the configured threshold or restarts between 0 and 1. Each time a segment
 * closes, and at the end of each read, it refreshes the per-channel caches of data plotted against
 * length. AdvanceTime drives this, then moves the SegmentedScaleLength reference according to the
 * scroll mode and redraws the graphs fully or only over a pixel range. ApplyConfiguration
 * registers the length channel, so it has to run before any data can be advanced, and OnEndLayout
 * rebuilds the caches to match the channels the graphs currently show.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using qualelia.Client.Data;
using qualelia.View.GraphMan.Common;
using qualelia.View.GraphMan.Traverse;
using qualelia.View.GraphMan.Traverse.LengthBased;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    using TimeRange = qualelia.Client.Data.TimeRange;
    /// <summary>
    /// This class represents an axis that get's its length from a channel
    /// </summary>
    class PlrLengthAxis : PlrXAxis
    {
        /// <summary>
        /// Registered reference to the channel whose values become x positions. ApplyConfiguration
        /// registers or replaces it, and OnRemove unregisters it.
        /// </summary>
        protected IChannelInfo2 lengthChannel;
        /// <summary>
        /// When this is non-null, GetLengthData returns it instead of the live data of
        /// lengthChannel.
        /// </summary>
        protected IChannelData clonedLengthData;
        /// <summary>
        /// Timestamp of the last sample that raised the length or opened a segment. A value of -1
        /// means no sample has been processed yet, which makes UpdateSegments open a fresh first
        /// segment.
        /// </summary>
        protected long lastValidX;
        /// <summary>
        /// Length value at lastValidX, and -1 after a reset. Only a sample above this value extends
        /// the open segment.
        /// </summary>
        protected double lastValidL;
        /// <summary>
        /// Last finite length read, whether or not it raised the length. The next sample is
        /// compared against it to detect drops and restarts.
        /// </summary>
        protected double lastSavedL;
        /// <summary>
        /// Lowest length from which cached channel data gained new values during the last
        /// UpdateSegments call. AdvanceTime compares it with lengthPos to decide between a full
        /// redraw and a partial one.
        /// </summary>
        protected double lowestInvalidL;
        /// <summary>
        /// Length up to which the graphs were last brought up to date. It is the left end of the
        /// pixel range that AdvanceTime redraws.
        /// </summary>
        protected double lengthPos;

        /// <summary>
        /// For each plotted channel, a list of caches with one entry per length segment and the
        /// newest entry first (AddFirst). UpdateLengthBasedChannels rebuilds this dictionary and
        /// UpdateLengthBasedChannelData fills it.
        /// </summary>
        private Dictionary<ChannelRef, LinkedList<CachedXYData>> lengthBasedChannelDatas;

        /// <summary>
        /// Chains to the main constructor with a null manager.
        /// </summary>
        public PlrLengthAxis(Scale scale) : this(null, scale) { }
        public PlrLengthAxis(GraphManager manager, Scale scale) : base(manager, scale)
        {
            // The buffer is sized from the config field held by the base class at construction
            // time. ApplyConfiguration resizes it later when LengthNrSegmentsToBuffer changes.
            segmentBuffer = new SimpleRingBuffer<XSegment>(config.LengthNrSegmentsToBuffer);
            lengthBasedChannelDatas = new Dictionary<ChannelRef, LinkedList<CachedXYData>>();
        }

        #region reimplement abstract methods
        public override AxisType AxisType
        {
            get { return AxisType.PlrLength; }
        }
        /// <summary>
        /// Delegated to the zoomed scale. The cast throws if ZoomedScale is not a
        /// SegmentedScaleLength.
        /// </summary>
        public override long XTicks
        {
            get { return ((SegmentedScaleLength)ZoomedScale).XTicks; }
        }

        public override long YTicks
        {
            get { return ((SegmentedScaleLength)ZoomedScale).YTicks; }
        }

        public override long LastPosition
        {
            get
            {
                // A zoomed scale that implements IXScale supplies the position itself. Otherwise
                // FixedScroll mode reports YTicks and every other mode reports the cursor
                // position.
                IXScale scale = ZoomedScale as IXScale;
                if (scale != null)
                {
                    return scale.LastPosition;
                }
                else
                {
                    if (config.LengthScrollMode == PlrLengthScrollMode.FixedScroll)
                    {
                        return YTicks;
                    }
                    else
                    {
                        return cursorPos;
                    }
                }
            }
        }

        public override void ApplyConfiguration(PrefPlrXAxis newConfig)
        {
            // First, copy the new configuration
            config = newConfig.Clone();

            // Applies the new LengthRange to the dynamic range value and reports whether its
            // current value changed.
            bool bRangeChanged = this.rangeValue.ApplyConfiguration(config.LengthRange, prevSegmentsRef, Manager.DataProvider);
            // Do a couple of checkes to determine whether to handle the new configuration:
            bool bClearBuffer = false;

            // check length channel
            if (this.lengthChannel == null || this.lengthChannel.Id != config.LengthChannelId)
            {
                // Remove the old reference if existing
                if (this.lengthChannel != null)
                {
                    // The old channel is unregistered before the new one is registered, so each
                    // axis holds at most one registration.
                    ChannelRef.UnregisterData(this.lengthChannel.Id, Manager.DataProvider);
                }
                // Set the new reference
                this.lengthChannel = ChannelRef.RegisterData(config.LengthChannelId, Manager.DataProvider);

                // Invalidate the buffered segments and the range
                bClearBuffer = true;
            }

            // A new length channel makes all buffered segments meaningless. The buffer is emptied
            // and every marker is reset to -1, so UpdateSegments reads again from the start of the
            // available data.
            if (bClearBuffer)
            {
                this.segmentBuffer.Clear();
                // The previously reached timestamp becomes the read target. If it was already -1,
                // UpdateSegments sees timeRef <= prevSegmentsRef and reads nothing.
                long oldPrevSegRef = this.prevSegmentsRef;
                this.prevSegmentsRef = -1;
                this.lastValidX = -1;
                this.lastValidL = -1;
                this.lastSavedL = -1;
                long latestX;
                double latestL;
                // The latest timestamp and length are not needed here, so both outputs are
                // discarded.
                UpdateSegments(oldPrevSegRef, out latestX, out latestL);
            }

            if (bRangeChanged)
            {
                // Update the scaling parameters
                SegmentedScaleLength zScale = ZoomedScale as SegmentedScaleLength;
                // In every mode except FixedScroll, the reference length is shifted by the same
                // amount as the span, which keeps the start of the window where it was. For
                // example, a span going from 100 to 150 moves a reference of 500 to 550, and 550 -
                // 150 still equals 500 - 100, so the window still starts at 400.
                double dDiff = rangeValue.CurrentValue - zScale.SpanSoll;
                // First, set the desired length value
                zScale.SpanSoll = rangeValue.CurrentValue;
                if (Config.LengthScrollMode != PlrLengthScrollMode.FixedScroll)
                {
                    zScale.ReferenceLength += dDiff;
                }
                this.Unzoomed = zScale; // triggers a recalculation
            }
            // The resize runs after the segment handling above, so a buffer cleared by a channel
            // change is cloned in its emptied state.
            if (newConfig.LengthNrSegmentsToBuffer != segmentBuffer.Size)
            {
                segmentBuffer = segmentBuffer.CloneWithNewSize(newConfig.LengthNrSegmentsToBuffer);
            }

            // Set the new length value
            (this.ManualScale as SegmentedScaleLength).SpanSoll = rangeValue.CurrentValue;
        }
        /// <summary>
        /// Puts the span saved in ManualScale back onto the active scale. The active scale is the
        /// top of the zoom stack when zoomed in, and the zoomed scale otherwise.
        /// </summary>
        public override void RestoreManualScale()
        {
            SegmentedScaleLength zScale;
            if (ZoomLevel > 0)
            {
                zScale = (SegmentedScaleLength)Zoomed;
            }
            else
            {
                zScale = (SegmentedScaleLength)ZoomedScale;
            }

            double dSpanSoll = ((SegmentedScaleLength)ManualScale).SpanSoll;
            // The same reference shift as in ApplyConfiguration keeps the start of the window
            // fixed in every mode except FixedScroll.
            double dDiff = dSpanSoll - zScale.SpanSoll;
            // First, set the desired length value
            zScale.SpanSoll = dSpanSoll;
            if (Config.LengthScrollMode != PlrLengthScrollMode.FixedScroll)
            {
                zScale.ReferenceLength += dDiff;
            }
            if (ZoomLevel > 0)
            {
                // Only in the zoomed case is the modified scale pushed onto the zoom stack.
                scaleStack.Add(zScale); // triggers a recalculation
            }
            OnChange();
        }

        /// <summary>
        /// Method that is called if this axis gets detached from the xAxis box and should clean up all references
        /// </summary>
        public override void OnRemove()
        {
            // Releases the length channel registration and clears the field before the base class
            // cleanup runs.
            if (this.lengthChannel != null)
            {
                ChannelRef.UnregisterData(this.lengthChannel.Id, Manager.DataProvider);
                this.lengthChannel = null;
            }
            base.OnRemove();
        }

        /// <summary>
        /// Will be called after the layout is done
        /// </summary>
        public override void OnEndLayout()
        {
            // The caches are rebuilt after the base layout handling, from the channels now
            // attached to the graphs' y axes.
            base.OnEndLayout();
            // Handle all length based channels
            UpdateLengthBasedChannels();
        }

        /// <summary>
        /// Returns the dataReference for the length channel
        /// </summary>
        public IChannelData GetLengthData()
        {
            // Gives the cloned data priority over the live channel data. Returns null when no
            // length channel is registered.
            if (lengthChannel == null)
            {
                return null;
            }
            else if (clonedLengthData == null)
            {
                return lengthChannel.Data;
            }
            else
            {
                return clonedLengthData;
            }
        }

        public override double TimestampToPixel(long val)
        {
            // Returns 0 for every timestamp.
            return 0;
        }

        /// <summary>
        /// Calculate the timestamp for a specific pixel at the x-axis
        /// </summary>
        /// <param name="val">The pixel position</param>
        /// <returns>The timestamp</returns>
        public override long PixelToTimestamp(double val)
        {
            Graph xAxisGraph = GetXAxisGraph();
            // When signal bars are shown, the pixel is first made relative to the plot area. The
            // bar width is subtracted in a left-to-right layout and the bar height in a
            // top-to-bottom layout.
            if (Manager.Config.ShowSignalBars && xAxisGraph != null)
            {
                switch (Manager.LayoutType)
                {
                    case LayoutType.LeftToRight:
                        val -= xAxisGraph.rectBars.Width;
                        break;
                    case LayoutType.TopToBottom:
                        val -= xAxisGraph.rectBars.Height;
                        break;
                }
            }

            long begin;
            double length;
            ((SegmentedScaleLength)ZoomedScale).GetLengthAndTimestampAt((int)(val + 0.5), out length, out begin);
            return begin;
        }

        public override void PixelToScalePosition(int pixel, out long timestamp, out double scalePos)
        {
            // Pixel -2 asks for the newest position: the begin of the last buffered segment (or
            // lastValidX when the buffer is empty), together with lastValidL.
            if (pixel == -2)
            {
                if (segmentBuffer.Count > 0)
                {
                    timestamp = segmentBuffer[segmentBuffer.Count - 1].Begin;
                }
                else
                {
                    timestamp = lastValidX;
                }
                scalePos = lastValidL;
                return;
            }
            else if (pixel == -1)
            {
                // Pixel -1 maps to the smallest possible timestamp and length 0.
                timestamp = long.MinValue;
                scalePos = 0;
                return;
            }

            Graph xAxisGraph = GetXAxisGraph();
            // The same signal-bar correction as in PixelToTimestamp, applied to an integer pixel.
            if (Manager.Config.ShowSignalBars && xAxisGraph != null)
            {
                switch (Manager.LayoutType)
                {
                    case LayoutType.LeftToRight:
                        pixel -= xAxisGraph.rectBars.Width;
                        break;
                    case LayoutType.TopToBottom:
                        pixel -= xAxisGraph.rectBars.Height;
                        break;
                }
            }

            ((SegmentedScaleLength)ZoomedScale).GetLengthAndSegmentBeginAt(pixel, out scalePos, out timestamp);
        }

        /// <summary>
        /// Calculate the timestamp for a specific pixel at the x-axis for the given scale segment
        /// </summary>
        /// <param name="val">The pixel position</param>
        /// <param name="segment">The segment to use for the calculation</param>
        /// <param name="bAlignLower">Align the timestamp with the lower value (true) or with the upper value (false)</param>
        /// <returns>The timestamp</returns>
        public override long PixelToTimestamp(double val, ScaleSegment segment, bool bAlignLower)
        {
            // Converts the pixel to a length within this segment, then uses that length, truncated
            // or rounded up, as the index into the segment's timestamp list. A segment with no x
            // data returns its begin timestamp.
            LengthScaleSegment scaleSeg = segment as LengthScaleSegment;
            if (scaleSeg.xSegment == null)
            {
                return segment.xBegin;
            }

            // clip at 'end' of range
            double segOffs;
            // Calculate the offset based on the segment begin
            if (scaleOffset > 0)
            {
                // With a positive scaleOffset, the offset is counted back from the pixel range and
                // then shifted by where the segment begins. Otherwise the offset is simply added
                // to the segment begin.
                segOffs = scaleOffset - this.PixelRange + segment.pixelBegin;
            }
            else
            {
                segOffs = scaleOffset + segment.pixelBegin;
            }

            List<long> timestamps = scaleSeg.lengthSegment.Timestamps;
            // Worked example: scaleOffset 0, pixelBegin 20, val 120, scaleGain 2 and lengthBegin 5
            // give (120 - 20) / 2 + 5 = 55. A length of 55.3 gives index 55 with bAlignLower and
            // 56 without it.
            double dLength = (val - segOffs) / scaleGain + scaleSeg.lengthBegin;
            int iIndex = bAlignLower ? (int)dLength : (int)Math.Ceiling(dLength);
            if (iIndex < 0)
            {
                // An index below zero yields a timestamp 10000 before the segment begin, and an
                // index past the list yields one 10000 after the segment end. Callers therefore
                // see a value outside the segment.
                return scaleSeg.xBegin - 10000; // return some random value smaller to ensure that we got wrong in this case
            }
            else if (iIndex < timestamps.Count)
            {
                return timestamps[iIndex];
            }
            else
            {
                return scaleSeg.xSegment.End + 10000; // return some random value larger to ensure that we got wrong in this case
            }
        }

        /// <summary>
        /// Uses the same pixel-to-length formula as PixelToTimestamp but returns the unrounded
        /// length. A segment without x data returns its begin length.
        /// </summary>
        public double GetLengthAtPixel(int pixel, ScaleSegment segment)
        {
            LengthScaleSegment scaleSeg = segment as LengthScaleSegment;
            if (scaleSeg.xSegment == null)
            {
                return scaleSeg.lengthBegin;
            }

            // clip at 'end' of range
            double segOffs;
            // Calculate the offset based on the segment begin
            if (scaleOffset > 0)
            {
                segOffs = scaleOffset - this.PixelRange + segment.pixelBegin;
            }
            else
            {
                segOffs = scaleOffset + segment.pixelBegin;
            }

            return ((double)pixel - segOffs) / scaleGain + scaleSeg.lengthBegin;
        }

        /// <summary>
        /// Reads length samples from the last processed timestamp up to timeRef and grows or splits
        /// the buffered segments. Returns true only when this call opened at least one new segment.
        /// The outputs carry the last valid timestamp and length.
        /// </summary>
        protected override bool UpdateSegments(long timeRef, out long lastTime, out double lastVal)
        {
            // The outputs and lowestInvalidL are preset so that every early return reports the
            // state left by the previous call.
            lastTime = this.lastValidX;
            lastVal = this.lastValidL;
            this.lowestInvalidL = lastValidL;
            // Nothing to do when timeRef does not go beyond what was already read, or when no
            // length channel is registered.
            if (timeRef <= prevSegmentsRef || lengthChannel == null)
            {
                return false;
            }

            // Retrieve the channel data
            IChannelData data = lengthChannel.Data;
            if (data == null)
            {
                return false;
            }

            XLengthSegment seg = null;
            // Continues the last buffered segment unless it is finished. If the channel's
            // available data now begins after that segment's end, the older samples are gone. All
            // markers, segments and cached channel data are then discarded so reading restarts
            // cleanly.
            if (segmentBuffer.Count > 0)
            {
                seg = segmentBuffer[segmentBuffer.Count - 1] as XLengthSegment;
                if (seg.Finished)
                {
                    seg = null;
                }
                else if (data.AvailableTimeRange.Begin > seg.End)
                {
                    segmentBuffer.Clear();
                    seg = null;
                    // Invalidate reference
                    prevSegmentsRef = -1;
                    lastValidX = -1;
                    lastValidL = -1;
                    lastSavedL = -1;
                    foreach (KeyValuePair<ChannelRef, LinkedList<CachedXYData>> lengthPair in this.lengthBasedChannelDatas)
                    {
                        if (lengthPair.Value != null)
                        {
                            lengthPair.Value.Clear();
                        }
                    }
                }
            }

            // The first read starts at the beginning of the available data, and later reads resume
            // at the last processed timestamp.
            long startX = (this.prevSegmentsRef < 0) ? data.AvailableTimeRange.Begin : this.prevSegmentsRef;
            TimeRange range = new TimeRange(startX, timeRef);
            // Read takes the range by reference. The range end after the call is what gets stored
            // as the new prevSegmentsRef.
            IChannelDataIterator it = data.Read(ref range);
            if (it == null)
            {
                return false;
            }

            bool bPreparedNextSegment = false;
            while (!it.IsEob())
            {
                // NaN and infinite samples are skipped entirely, and they do not update lastSavedL
                // either.
                if (!it.CurrentDouble.IsNaNOrInfinity())
                {
                    if (lastValidX < 0)
                    {
                        // First initialisation
                        lastValidX = it.CurrentX;
                        // The first finite sample opens a segment. Its value equals lastValidL, so
                        // none of the branches below fire for it.
                        lastValidL = it.CurrentDouble;
                        lastSavedL = it.CurrentDouble;
                        seg = new XLengthSegment(lastValidX, lastValidL);
                        segmentBuffer.Add(seg);
                        bPreparedNextSegment = true;
                    }

                    double dCurrentLength = it.CurrentDouble;
                    // A length above the last valid one extends the open segment. For example,
                    // lastValidL 10.0 and a sample of 10.5 extend the segment to 10.5 at that
                    // sample's timestamp. A small backward step, such as 100 then 97 with a reset
                    // threshold of 5, changes nothing until the length passes 100 again.
                    if (dCurrentLength > lastValidL)
                    {
                        // no break -> increase length rel. to length channel
                        lastValidX = it.CurrentX;
                        lastValidL = dCurrentLength;

                        seg.IncreaseLength(lastValidL, lastValidX);
                    }
                    else if (lastSavedL - dCurrentLength >= config.DiffLengthReset)
                    {
                        // break detected due to length channel exceeds difference threshold -> create new segment
                        seg.Finished = true;
                        // The closed segment's caches are brought up to its own end before a new
                        // segment begins. Worked example: a threshold of 5, lastSavedL 100 and a
                        // sample of 94 give 6 >= 5, so a new segment starts at 94.
                        UpdateLengthBasedChannelData(seg, seg.End);

                        // create new segment
                        lastValidX = it.CurrentX;
                        lastValidL = dCurrentLength;

                        seg = new XLengthSegment(lastValidX, lastValidL);
                        segmentBuffer.Add(seg);
                        bPreparedNextSegment = true;
                    }
                    else if (dCurrentLength > lastSavedL &&
                        dCurrentLength >= 0.0 && dCurrentLength <= 1.0 && seg.EndVal > 1.0)
                    {
                        // Length decreases below (or equal) 1.0 -> create new segment
                        seg.Finished = true;
                        // Handles a restart: a rising sample between 0 and 1 while the open
                        // segment already ends above 1. For example, a previous sample of 0.0 and
                        // a current one of 0.4 close the segment.
                        UpdateLengthBasedChannelData(seg, seg.End);

                        // create new segment
                        lastValidX = it.CurrentX;
                        lastValidL = dCurrentLength;

                        // The new segment is backdated by one timebase and starts at the previous
                        // sample's value. In the example above it starts at 0.0, one timebase
                        // before the 0.4 sample.
                        seg = new XLengthSegment(lastValidX - it.Timebase, lastSavedL);
                        segmentBuffer.Add(seg);
                        bPreparedNextSegment = true;
                    }
                    // Every finite sample becomes the comparison base for the next one, whichever
                    // branch ran.
                    lastSavedL = dCurrentLength;
                }
                it.NextPoint();
            }

            // Marks how far reading got, so the next call resumes from here.
            prevSegmentsRef = range.End;
            lastTime = this.lastValidX;
            lastVal = this.lastValidL;

            // Refreshes the caches of the still-open segment up to timeRef. The lowest length that
            // gained new data tells AdvanceTime where to start redrawing. This is 0 when no
            // segment exists.
            lowestInvalidL = UpdateLengthBasedChannelData(seg, timeRef);

            return bPreparedNextSegment;
        }

        public override List<ScaleSegment> GetScaleSegments()
        {
            // Delegated to the zoomed scale, which must be a SegmentedScaleLength.
            return (ZoomedScale as SegmentedScaleLength).GetScaleSegments();
        }

        /// <summary>
        /// Returns for a specific segment the scaling factors for calculating the melding of 
        /// different segments of a range within ONE axis
        /// The current length value is calculated as: 
        ///     currentLength = value * segmentGain + segmentOffset 
        /// Only one range should exist per axis, because lengthgraph are updated not only when
        /// the last length value is concerned!
        /// </summary>
        /// <param name="segment">The xscale segment of this axis to get the scaling factors for</param>
        /// <param name="segmentGain">The gain for the calculation</param>
        /// <param name="segmentOffset">The offset for the calculation</param>
        public override void GetSegmentScalingFactors(ScaleSegment segment, out double segmentGain, out double segmentOffset)
        {
            // The gain is pixels per length unit: PixelRange 999 and SpanSoll 500 give 1000 / 500
            // = 2. It is negated for a reversed axis. AdvanceTime turns a length into a pixel as
            // (length - lengthBegin) * gain + offset.
            segmentGain = (double)(this.PixelRange + 1) / ((SegmentedScaleLength)ZoomedScale).SpanSoll;
            if (this.bReverse)
            {
                segmentGain *= -1;
            }
            if (this.scaleOffset > 0)
            {
                // The offset follows the same rule as in PixelToTimestamp: counted back from the
                // pixel range when scaleOffset is positive.
                segmentOffset = this.scaleOffset - this.PixelRange + segment.pixelBegin;
            }
            else
            {
                segmentOffset = this.scaleOffset + segment.pixelBegin;
            }
        }
        #endregion reimplement abstract methods

        #region length specific functions
        /// <summary>
        /// Allow the axis to advance to the next available x-reference timestamp
        /// </summary>
        /// <param name="timeRef">The timestamp of the next x position to display</param>
        public override void AdvanceTime(long timeRef)
        {
            // Segments are updated before the scale's last position, so the reference logic below
            // sees the newest segment.
            bool bNewSegments = UpdateSegments(timeRef, out long longLastTime, out double doubleLastValue);
            SegmentedScaleLength scale = (SegmentedScaleLength)ZoomedScale;
            // Records timeRef as the scale's last position before any range or reference change.
            scale.UpdateLastPosition(timeRef);

            // Check update of range:
            if (rangeValue.UpdateValue(timeRef))
            {
                // Set the new dynamic length value
                ((SegmentedScaleLength)ManualScale).SpanSoll = rangeValue.CurrentValue;
                // When the dynamic range changed and no new segment appeared, the new span and the
                // reference shift are applied here and the method ends after a full redraw. When
                // new segments do exist, the span is applied in the new-segments branch further
                // down.
                if (!bNewSegments) // update is done later if new segments exist
                {
                    // Update the scaling parameters
                    double dDiff = rangeValue.CurrentValue - scale.SpanSoll;
                    // First, set the desired length value
                    scale.SpanSoll = rangeValue.CurrentValue;
                    if (Config.LengthScrollMode != PlrLengthScrollMode.FixedScroll)
                    {
                        scale.ReferenceLength += dDiff;
                    }
                    OnChange(); // triggers a full recalculation and repaint
                    return;
                }
            }

            // With no segments there is no length to place, so the scales are left untouched.
            if (segmentBuffer.Count == 0)
            {
                // Do not update the scales as we don't have any segments
                return;
            }

            XLengthSegment last = segmentBuffer[segmentBuffer.Count - 1] as XLengthSegment;
            // Scroll mode moves the reference on every call. FixedScroll moves it only when no
            // segment was opened and the last segment has run past the reference length.
            bool bUpdateRef = config.LengthScrollMode == PlrLengthScrollMode.Scroll;

            // If the mode is 'increase', we need to check if there are new segments added or if we need to increase the reference yet
            if (config.LengthScrollMode == PlrLengthScrollMode.FixedScroll)
            {
                if (!bNewSegments && last.EndVal > scale.ReferenceLength)
                {
                    bUpdateRef = true;
                }
            }

            if (bUpdateRef)
            {
                int res;
                // Update the reference
                res = scale.SetReference(this, longLastTime, doubleLastValue);
                // Fetch the valid (latest available data) timestamp
                cursorPos = longLastTime;
                // The cursor position is stored even when no layout exists. Without a layout there
                // are no graphs to update.
                if (layout == null)
                {
                    // Only time context for the x axis, no references for curves or dynamic scales
                    return;
                }

                // A gap of more than 0.1 between the drawn length and the lowest length with new
                // data counts as a break and forces a full update. For example, lengthPos 120.0
                // and lowestInvalidL 118.5 give a full redraw.
                if (Math.Abs(lengthPos - lowestInvalidL) > 0.1)
                {
                    // There was a break -> full update of all graphics
                    res = -1;
                }
                lengthPos = doubleLastValue;

                // A full update lays out again with a temporary Graphics object, disposes it
                // afterwards, and then refreshes every visible graph, every control and the
                // dynamic scales.
                if (res != 0)
                {
                    // Something substantial changed in the scaling, we need to recalculate the segments and invalidate all graphs
                    Graphics g = Manager.CreateGraphics();
                    layout.OnLayout(g, ZoomedScale);
                    g.Dispose();

                    foreach (Graph graph in this.graphs)
                    {
                        if (graph.Visible)
                        {
                            graph.UpdateContent(res);
                        }
                    }
                    foreach (AxisControl c in controls)
                    {
                        // Invalidate all controls associated with the graph
                        c.Invalidate();
                    }
                    // Dynamic scales are updated up to timeRef after the graphs and controls have
                    // been refreshed.
                    UpdateDynamicScales(timeRef, false, true);
                }
                else if (Manager.Config.ShowSignalBars)
                {
                    //  Even when the time scale didn't change, the signal bars need to be updated
                    foreach (Graph graph in graphs)
                    {
                        if (graph.Visible)
                        {
                            // Only the signal bars are redrawn when the scaling did not change
                            // substantially.
                            graph.UpdateSignalBars();
                        }
                    }
                }

                return;
            }

            // A new segment starts a new window. The reference becomes the segment's begin value
            // plus the span, for example 0 + 500 = 500, so the segment is drawn from its start.
            if (bNewSegments)
            {
                if (scale.SpanSoll != rangeValue.CurrentValue)
                {
                    // Update the scaling parameters
                    scale.SpanSoll = rangeValue.CurrentValue;
                    OnChange(); // triggers a full recalculation and repaint
                }
                // The length value is only increasing
                scale.SetReference(this, last.End, last.BeginVal + scale.SpanSoll);
                UpdateLayout();
                // calculate the valid (latest available data) timestamp
                cursorPos = longLastTime;
                lengthPos = doubleLastValue;
            }
            else if (last.EndVal > scale.ReferenceLength)
            {
                // The last segment has passed the reference length, and the scroll mode decides
                // how the window follows.
                switch (config.LengthScrollMode)
                {
                    case PlrLengthScrollMode.FixedScroll:
                        // Nothing to do, actually handled by the last else if clause
                        break;
                    case PlrLengthScrollMode.FixedClear:
                        // FixedClear moves the window forward by one whole span, for example from
                        // ending at 500 to ending at 1000.
                        scale.SetReference(this, last.End, scale.ReferenceLength + scale.SpanSoll);
                        cursorPos = timeRef;
                        lengthPos = last.EndVal;
                        UpdateLayout();
                        break;
                    case PlrLengthScrollMode.FixedIncrease:
                        // FixedIncrease doubles the span, from 500 to 1000 for example, and keeps
                        // the window starting at the segment's begin value.
                        scale.SpanSoll *= 2;
                        UpdateScalingFactors();
                        scale.SetReference(this, last.End, last.BeginVal + scale.SpanSoll);
                        cursorPos = timeRef;
                        lengthPos = last.EndVal;
                        UpdateLayout();
                        break;
                    case PlrLengthScrollMode.FixedIncrement:
                        // FixedIncrement widens the span by just enough whole increments. For
                        // example, EndVal 530, reference 500 and increment 25 give ceil(30 / 25) =
                        // 2, so the span grows by 50.
                        int nrIncrements = (int)Math.Ceiling((last.EndVal - scale.ReferenceLength) / config.LengthIncrement);
                        scale.SpanSoll += nrIncrements * config.LengthIncrement;
                        UpdateScalingFactors();
                        scale.SetReference(this, last.End, last.BeginVal + scale.SpanSoll);
                        cursorPos = timeRef;
                        lengthPos = last.EndVal;
                        UpdateLayout();
                        break;
                }
            }
            else
            {
                // Calculate new scaling parameters, starting with the first segment
                LengthScaleSegment scaleSegment = scale.GetScaleSegments()[0] as LengthScaleSegment;
                // Redraws only the new part. The lowest changed length and the segment end are
                // converted to pixels with the first scale segment's factors. For example, gain 2,
                // offset 0, lengthBegin 0, a drawn length of 100 and an end of 103 redraw pixels
                // 200 to 206.
                GetSegmentScalingFactors(scaleSegment, out double dScaleGain, out double dScaleOffset);
                // If cached data gained values below the drawn length, the redraw starts there
                // instead.
                lengthPos = Math.Min(lengthPos, lowestInvalidL);
                int lastPos = (int)((lengthPos - scaleSegment.lengthBegin) * dScaleGain + dScaleOffset);
                int clipPos = (int)((last.EndVal - scaleSegment.lengthBegin) * dScaleGain + dScaleOffset);
                lengthPos = last.EndVal;
                cursorPos = last.End;
                // The cursor follows the end of the last segment, and the scale's time reference
                // is moved to match.
                scale.UpdateTimeReference(cursorPos);
                // Only update is required if the pixel changed
                if (lastPos != clipPos)
                {
                    foreach (Graph graph in graphs)
                    {
                        if (graph.Visible)
                        {
                            graph.UpdateRange(lastPos, clipPos);
                        }
                    }
                    // Dynamic scales are updated up to the new cursor position, and only when the
                    // redraw range was not empty.
                    UpdateDynamicScales(cursorPos, false, true);
                }
                else if (Manager.Config.ShowSignalBars)
                {
                    //  Even when the time scale didn't change, the signal bars need to be updated
                    foreach (Graph graph in graphs)
                    {
                        if (graph.Visible)
                        {
                            graph.UpdateSignalBars();
                        }
                    }
                }
            }
        }

        public override void GetAllChannels(List<string> channels)
        {
            // The length channel's id is added after the base class channels.
            base.GetAllChannels(channels);
            if (lengthChannel != null)
            {
                channels.Add(lengthChannel.Id);
            }
        }
        #endregion length specific functions

        #region length based channels
        /// <summary>
        /// Searches the channel's caches for the entry whose begin time equals the segment begin.
        /// Before returning it, the entry's unit factor and offset are refreshed from the channel
        /// data when that data carries units, and set to 1 and 0 otherwise. Returns null when the
        /// channel is unknown or no entry matches.
        /// </summary>
        public CachedXYData GetLengthBasedChannelData(ChannelRef channel, long segmentBegin)
        {
            LinkedList<CachedXYData> dataCache;
            if (!lengthBasedChannelDatas.TryGetValue(channel, out dataCache))
            {
                return null;
            }

            foreach (CachedXYData cachedData in dataCache)
            {
                if (cachedData.BeginTime == segmentBegin)
                {
                    IChannelDataWithUnit channelData = channel.ChannelInfo?.Data as IChannelDataWithUnit;
                    cachedData.UnitFactor = channelData?.UnitFactor ?? 1;
                    cachedData.UnitOffset = channelData?.UnitOffset ?? 0;
                    return cachedData;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the cache list held by the dictionary itself, so changes made by the caller
        /// affect the cache.
        /// </summary>
        public LinkedList<CachedXYData> GetAllLengthBasedChannelData(ChannelRef channel)
        {
            if (channel == null)
            {
                return null;
            }
            if (lengthBasedChannelDatas.TryGetValue(channel, out LinkedList<CachedXYData> result))
            {
                return result;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a fresh dictionary that holds only the channels currently on the graphs' y axes.
        /// Existing caches are kept where they still fit and replaced with empty lists where they
        /// do not. Caches of channels no longer shown are dropped when the dictionaries are
        /// swapped.
        /// </summary>
        public void UpdateLengthBasedChannels()
        {
            Dictionary<ChannelRef, LinkedList<CachedXYData>> newCache = new Dictionary<ChannelRef, LinkedList<CachedXYData>>(lengthBasedChannelDatas.Count);
            foreach (Graph graph in graphs)
            {
                foreach (YAxis yAxis in graph.yAxises)
                {
                    foreach (ChannelRef channel in yAxis.channelRefs)
                    {
                        LinkedList<CachedXYData> cacheList;
                        // A traverse channel reuses its caches only when its own first cache entry
                        // is traverse data of the same dimension and every additional channel also
                        // has a cache. Otherwise the channel and all its additional channels start
                        // empty.
                        if (channel is TraverseVectorChannelRefLength traverse) // traverse channel
                        {
                            bool bInvalidateCache = false;
                            List<ChannelRef> additionalChannels = traverse.GetAdditionalChannels();
                            if (lengthBasedChannelDatas.TryGetValue(channel, out cacheList))
                            {
                                // base channel
                                CachedXYTraverseVectorData existingCache = cacheList.First?.Value as CachedXYTraverseVectorData;
                                if (existingCache != null)
                                {
                                    if (traverse.GetDimension() == existingCache.Dimension)
                                    {
                                        newCache.Add(channel, cacheList);
                                        foreach (ChannelRef additionalChannel in additionalChannels)
                                        {
                                            // additional channels
                                            if (!lengthBasedChannelDatas.TryGetValue(additionalChannel, out cacheList))
                                            {
                                                // Invalidate entire cache
                                                bInvalidateCache = true;
                                                break;
                                            }
                                            else
                                            {
                                                newCache.Add(additionalChannel, cacheList);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // invalidate cache
                                        bInvalidateCache = true;
                                    }
                                }
                                else
                                {
                                    // invalidate cache
                                    bInvalidateCache = true;
                                }
                            }
                            else
                            {
                                bInvalidateCache = true;
                            }

                            if (bInvalidateCache)
                            {
                                // Could not add the channels to the newDataCache, add empty caches instead
                                newCache[channel] = new LinkedList<CachedXYData>();
                                foreach (ChannelRef additionalChannel in additionalChannels)
                                {
                                    newCache[additionalChannel] = new LinkedList<CachedXYData>();
                                }
                            }
                        }
                        else // simple channel
                        {
                            // A simple channel keeps its cache unless it is a vector channel whose
                            // cached dimension no longer matches.
                            if (!lengthBasedChannelDatas.TryGetValue(channel, out cacheList))
                            {
                                cacheList = new LinkedList<CachedXYData>();
                            }
                            else if (channel is VectorChannelRef vChannel && cacheList.Count > 0)
                            {
                                // check if the cache dimensions match
                                CachedXYVectorData existingCache = cacheList.First?.Value as CachedXYVectorData;
                                if (existingCache != null && vChannel.GetDimension() != existingCache.Dimension)
                                {
                                    cacheList = new LinkedList<CachedXYData>();
                                }
                            }
                            newCache.Add(channel, cacheList);
                        }
                    }
                }
            }
            // The swap happens only after all graphs are scanned.
            lengthBasedChannelDatas = newCache;
        }

        /// <summary>
        /// Empties the channel's cache list but keeps its key, so the channel still receives caches
        /// on the next update.
        /// </summary>
        public void RemoveLengthBasedData(ChannelRef channel)
        {
            if (lengthBasedChannelDatas.TryGetValue(channel, out LinkedList<CachedXYData> dataList))
            {
                dataList.Clear();
            }
        }

        /// <summary>
        /// For each cached channel, makes sure the newest cache entry belongs to this segment,
        /// adding a fresh entry and trimming older ones when needed. The entry is then updated over
        /// the segment's time range. Returns the lowest length that gained new data, starting from
        /// the segment's end value, or 0 for a null segment.
        /// </summary>
        private double UpdateLengthBasedChannelData(XLengthSegment segment, long maxX)
        {
            if (segment == null)
            {
                return 0;
            }

            // Computed once, for the first channel whose newest entry belongs to another segment,
            // and then reused for every later channel.
            int invalidationIndex = -1;

            double lowestInvalidLength = segment.EndVal;

            TimeRange range = new TimeRange(segment.Begin, segment.End);
            foreach (KeyValuePair<ChannelRef, LinkedList<CachedXYData>> channelEntry in lengthBasedChannelDatas)
            {
                ChannelRef channel = channelEntry.Key;
                LinkedList<CachedXYData> dataList = channelEntry.Value;

                // Check channel cache
                CachedXYData current = null;
                if (dataList.Count > 0)
                {
                    current = dataList.First.Value;

                    // Check first segment
                    if (current.BeginTime != segment.Begin)
                    {
                        current = null;

                        // Check invalidation
                        if (invalidationIndex < 0)
                        {
                            // Outside FixedScroll, every older entry is discarded. In FixedScroll,
                            // entries are kept until their summed LastX values exceed twice the
                            // current range. For example, with a range of 500 and LastX values of
                            // 600, 500 and 200, the sum passes 1000 at the second entry, so two
                            // entries are kept and the rest are removed.
                            if (Config.LengthScrollMode != PlrLengthScrollMode.FixedScroll)
                            {
                                invalidationIndex = 0;
                            }
                            else
                            {
                                // Find the index in the cache which would be older than twice the range
                                invalidationIndex = dataList.Count;

                                double currentRange = rangeValue.CurrentValue;

                                double sum = 0;
                                LinkedListNode<CachedXYData> node = dataList.First;
                                for (int i = 0; i < dataList.Count; ++i)
                                {
                                    sum += node.Value.LastX;
                                    if (sum > 2 * currentRange)
                                    {
                                        invalidationIndex = i + 1;
                                        break;
                                    }
                                    node = node.Next;
                                }
                            }
                        }

                        while (dataList.Count > invalidationIndex)
                        {
                            dataList.RemoveLast();
                        }
                    }
                }

                // The cache type follows the channel kind, checked in this order with the first
                // match deciding: traverse vector, vector, text, dynamically styled, then plain.
                if (current == null)
                {
                    // No cached value found, create one and use it:
                    if (channel is TraverseVectorChannelRefLength traverse)
                    {
                        current = new CachedXYTraverseVectorData(traverse.GetDimension());
                    }
                    else if (channel is VectorChannelRef vectorChannel)
                    {
                        current = new CachedXYVectorData(vectorChannel.GetDimension());
                    }
                    else if (channel is TextChannelRef)
                    {
                        current = new CachedXTextColorData();
                    }
                    else if (channel.IsUsingDynamicColor || channel.IsUsingDynamicWidth)
                    {
                        current = new CachedXYStyledData();
                    }
                    else
                    {
                        current = new CachedXYData();
                    }
                    dataList.AddFirst(current);
                }

                // Update data:
                IChannelData lengthData = channel.GetLengthChannelData();
                if (lengthData == null)
                {
                    lengthData = lengthChannel.Data;
                    ++range.End;
                }
                else
                {
                    range.End = maxX;
                }
                // When the update moved LastX forward, the previous LastX is the lowest length
                // that received new data. The minimum over all channels is returned.
                double oldLast = current.LastX;
                current.UpdateData(range, lengthData, channel);

                // Detect a break in the signal (invalid signal data)
                if (oldLast < current.LastX)
                {
                    // Parsing of segment was stopped prematurely
                    lowestInvalidLength = Math.Min(lowestInvalidLength, oldLast);
                }
            }

            return lowestInvalidLength;
        }
        #endregion length based channels

        #region serialisation
        /// <summary>
        /// Captures the current configuration so an equivalent axis can be recreated later.
        /// </summary>
        internal override IXAxisCreator GetXAxisCreator()
        {
            return new PlrLengthAxisCreator(config);
        }

        /// <summary>
        /// Keeps copies of the length range, scroll mode, unit and increment. CreateAxis builds a
        /// new axis from the global preferences with these values laid over them, and returns null
        /// when a non-length axis is requested.
        /// </summary>
        protected class PlrLengthAxisCreator : IXAxisCreator
        {
            private readonly PrefDynamicValue lengthRange;
            private readonly PlrLengthScrollMode scrollingMode;
            private readonly string lengthUnit;
            private readonly float lengthIncrement;
            public PlrLengthAxisCreator(PrefPlrXAxis config)
            {
                lengthRange = config.LengthRange.Clone();
                scrollingMode = config.LengthScrollMode;
                lengthUnit = config.LengthUnit;
                lengthIncrement = config.LengthIncrement;
            }
            public XAxis CreateAxis(GraphManager graphManager, bool bLength)
            {
                if (!bLength)
                {
                    return null;
                }
                // The scale starts with the default range from the global preferences.
                // ApplyConfiguration then applies the stored range to it.
                SegmentedScaleLength scale = new SegmentedScaleLength(Preferences.PlrXAxis.LengthRange.DefaultValue, graphManager);
                PlrLengthAxis axis = new PlrLengthAxis(graphManager, scale);
                PrefPlrXAxis prefXAxis = Preferences.PlrXAxis.Clone();
                prefXAxis.Mode = PlrXAxisMode.Length;
                prefXAxis.LengthRange = lengthRange.Clone();
                prefXAxis.LengthScrollMode = scrollingMode;
                prefXAxis.LengthUnit = lengthUnit;
                prefXAxis.LengthIncrement = lengthIncrement;
                
                // Applying the configuration also registers the length channel named in the global
                // preferences.
                axis.ApplyConfiguration(prefXAxis);
                return axis;
            }
        }
        #endregion serialisation
    }
}
