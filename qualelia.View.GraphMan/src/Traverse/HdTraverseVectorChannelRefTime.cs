/*
 * Bins a value channel's samples into zones chosen by a position channel. Each AdvanceTime reads
 * the window since the last call from the position, value and optional reset channels and walks
 * them in timestamp order. Consecutive samples that fall in the same zone are averaged, and the
 * average is written into that zone's data. The call returns the pixel width from the earliest
 * changed timestamp up to refTimestamp. ApplyConfiguration registers the channels and rebuilds the
 * zones, ClearCalculatedData resets the running state, and a nested channel info presents the
 * zones as sub-channels.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using qualelia.Client.View;
using qualelia.Client.Data;
using qualelia.HD.View;
using qualelia.HD.Client.Forms.Reader;
using qualelia.View.Utility;
using qualelia.View.GraphMan.Utility;
using qualelia.View.GraphMan.Traverse.TimeBased;

namespace qualelia.View.GraphMan.Traverse
{
    using TimeRange = qualelia.Client.Data.TimeRange;
    class HdTraverseVectorChannelRefTime : HdTraverseVectorChannelRefBase
    {
        /// <summary>
        /// CreateCompatibleId prepends this prefix and NormalizeId strips it, so "abc" becomes
        /// "{traverseHdT}abc" and back.
        /// </summary>
        public const string IdPrefix = "{traverseHdT}";

        private TraverseVectorZoneTime[] zones;

        /// <summary>
        /// Holds the zone of the run being averaged, or -1 when no run is open. Together with
        /// avgSum, avgCount and the min and max times it survives between AdvanceTime calls, so a
        /// run split by a window boundary is still averaged as one.
        /// </summary>
        private int avgLastZoneIndex;
        private long avgMaxTime;
        private long avgMinTime;
        private double avgSum;
        private int avgCount;

        private long lastUsedPosTimestamp;

        public HdTraverseVectorChannelRefTime(string id, IViewHost3 viewHost)
            : base(id, new HdTraverseVectorChannelInfo(), viewHost)
        {
            this.colorIndex = 0;
            this.config = new TraverseVectorConfig();

            HdTraverseVectorChannelInfo channelInfo = this.channelInfo as HdTraverseVectorChannelInfo;
            if (channelInfo != null)
                channelInfo.parent = this;
        }

        public static string CreateCompatibleId(string id)
        {
            if (!IsCompatibleId(id))
                return IdPrefix + id;
            return id;
        }

        public static new bool IsCompatibleId(string id)
        {
            return id.StartsWith(IdPrefix);
        }

        public static new string NormalizeId(string id)
        {
            if (!id.StartsWith(IdPrefix))
                return id;
            return id.Substring(IdPrefix.Length);
        }

        public override int AdvanceTime(long refTimestamp)
        {
            if (!Valid)
                return 0;

            this.CheckForRestart();

            // On the first call after a clear, the window starts two x-axis ranges before
            // refTimestamp. An unchanged refTimestamp means there is nothing new to read.
            if (this.prevTimestamp == 0)
                this.prevTimestamp = refTimestamp - 2 * this.xAxis.Range.Range.Ticks;
            else if (this.prevTimestamp == refTimestamp)
                return 0;
                

            // Read takes its range by reference, and the code below uses the End left in it, so
            // each channel gets its own range.
            TimeRange range1 = new TimeRange(this.prevTimestamp, refTimestamp);
            var posIter = this.positionChannel.Data?.Read(ref range1);
            TimeRange range2 = new TimeRange(this.prevTimestamp, refTimestamp);
            var valIter = this.valueChannel.Data?.Read(ref range2);
            TimeRange range3 = new TimeRange(this.prevTimestamp, refTimestamp);
            var resetIter = this.resetChannel?.Data?.Read(ref range3);

            var tsLowerBound = this.prevTimestamp;
            // The next window resumes at the earlier of the position and value ends, so neither
            // channel skips data the other has not reached yet.
            this.prevTimestamp = Math.Min(range1.End, range2.End);

            if (posIter == null || valIter == null)
                return 0;

            // Tracks the earliest timestamp at which any zone was written. It stays at
            // refTimestamp when nothing was written.
            long tsUpperBound = refTimestamp;
            this.lastUsedPosTimestamp = range1.End;

            double lastPos = double.NaN;
            int currentZoneIndex = 0;

            bool haveResetIter = resetIter != null;
            if (!haveResetIter)
                this.inReset = false;

            IChannelDataIterator leadIter, followIter;
            // The channel with the smaller TimebaseL drives the loop, and the other is moved to
            // each lead timestamp with NextX. With equal timebases, position leads.
            if (this.valueChannel.Channel.TimebaseL == positionChannel.Channel.TimebaseL)
            {
                leadIter = posIter;
                followIter = valIter;
            }
            else if (this.valueChannel.Channel.TimebaseL < positionChannel.Channel.TimebaseL)
            {
                leadIter = valIter;
                followIter = posIter;
            }
            else
            {
                leadIter = posIter;
                followIter = valIter;
            }

            long tmrPrevX = 0;
            while (!leadIter.IsEob() && !followIter.IsEob())
            {
                if (leadIter.CurrentX > range1.End)
                    break;

                // Samples before the window, repeated timestamps, or where the follower has no
                // data yet are skipped.
                if (leadIter.CurrentX < tsLowerBound || leadIter.CurrentX < range1.Begin || followIter.CurrentX < leadIter.CurrentX || leadIter.CurrentX == tmrPrevX) // skip sample at edge
                {
                    leadIter.Next();
                    followIter.NextX(leadIter.CurrentX);
                    continue;
                }

                // Have timestmp for both pos and val. Now factor in the reset state
                tmrPrevX = leadIter.CurrentX;
                if(haveResetIter)
                {
                    // The reset state is taken at the position timestamp, even when value is the
                    // lead channel.
                    if (!resetIter.IsEob() && resetIter.CurrentX < posIter.CurrentX)
                        resetIter.NextX(posIter.CurrentX);

                    if (!resetIter.IsEob() && resetIter.CurrentBool != this.inReset)
                    {
                        if (resetIter.CurrentBool)
                        {
                            this.inReset = true;

                            // A rising reset first writes the open run's average, so that value
                            // lands before the NaN marks.
                            if (avgLastZoneIndex != -1)
                            {
                                tsUpperBound = Math.Min(this.CalculateAverageLastZoneIndex(), tsUpperBound);
                                avgLastZoneIndex = -1;
                            }

                            // block previous samples by adding NaN to each zone directly
                            foreach (var z in this.zones)
                                z.AddData(resetIter.CurrentX, double.NaN);
                        }
                        else
                        {
                            this.inReset = false;
                        }
                    }
                }

                // While in reset, samples are dropped. The run that was open before the reset was
                // already closed at the rising edge.
                if (!this.inReset)
                {
                    // Only calculate new zone index if there is really a new position
                    if (posIter.CurrentDouble != lastPos) 
                    {
                        // lastPos starts as NaN, and NaN never equals itself, so the first sample
                        // always gets a zone and a NaN position always maps to -1.
                        lastPos = posIter.CurrentDouble;
                        currentZoneIndex = this.GetZoneIndex(posIter.CurrentDouble);
                    }

                    if (currentZoneIndex >= 0)
                        tsUpperBound = Math.Min(this.AveragedInsert(currentZoneIndex, valIter.CurrentDouble, valIter.CurrentX), tsUpperBound);
                    else if (avgLastZoneIndex != -1) // end of averaging
                    {
                        tsUpperBound = Math.Min(this.CalculateAverageLastZoneIndex(), tsUpperBound);
                        avgLastZoneIndex = -1;
                    }
                }

                leadIter.Next();
                followIter.NextX(leadIter.CurrentX);
            } // while

            var sampleEnd = this.config.Interpolation ? 0 : refTimestamp;
            foreach (var tvz in this.zones)
                tvz.ZoneData.VirtualEndTime = sampleEnd;

            
            // Example: if tsUpperBound maps to pixel 480.3 and refTimestamp maps to pixel 500, the
            // result is ceil(19.7) = 20.
            if (tsUpperBound >= refTimestamp)
                return 0;

            double to = this.xAxis.TimestampToPixel(refTimestamp);
            double from = this.xAxis.TimestampToPixel(tsUpperBound);

            return Math.Abs((int)Math.Ceiling(to - from));
        }

        /// <summary>
        /// When the value data carries a unit, the sample is converted as (value - UnitOffset) /
        /// UnitFactor, so 25 with offset 5 and factor 2 gives 10. A sample in the current run's
        /// zone only extends the run and returns long.MaxValue, meaning nothing was written. A new
        /// zone first writes the old run and returns that write's timestamp.
        /// </summary>
        private long AveragedInsert(int zoneIndex, double value, long timestamp)
        {
            var avgValChannel = this.valueChannel.Data as IChannelDataWithUnit;
            if (avgValChannel != null)
                value = (value - avgValChannel.UnitOffset) / avgValChannel.UnitFactor;

            if (this.avgLastZoneIndex == zoneIndex)
            {
                this.avgSum += value;
                this.avgCount++;
                this.avgMaxTime = timestamp;
                return long.MaxValue;
            }

            long tsNeeded = long.MaxValue;
            if (this.avgLastZoneIndex != -1)
                tsNeeded = this.CalculateAverageLastZoneIndex();

            this.avgSum = value;
            this.avgCount = 1;
            this.avgMinTime = this.avgMaxTime = timestamp;
            this.avgLastZoneIndex = zoneIndex;
            return tsNeeded;
        }

        /// <summary>
        /// Requires an open run, which every caller checks first. The average is stored at the
        /// midpoint of the run's first and last timestamps, so values 1, 2 and 6 at 100, 110 and
        /// 120 give 3 at 110.
        /// </summary>
        private long CalculateAverageLastZoneIndex()
        {
            double avg = this.avgSum / this.avgCount;
            long ts = this.avgMinTime + (this.avgMaxTime - this.avgMinTime) / 2;
            return this.zones[this.avgLastZoneIndex].AddData(ts, avg);

        }

        /// <summary>
        /// Zone i is centred at Min + i * zoneWidth and reaches half a width on each side, except
        /// at the outer ends. With Min 0, Max 100 and 5 zones the width is 25: zone 0 spans 0 to
        /// 12.5, zone 1 spans 12.5 to 37.5, and zone 4 spans 87.5 to 100 with its middle at 100.
        /// Rebuilding the zones clears all calculated data.
        /// </summary>
        public override void ApplyConfiguration(TraverseVectorConfig newConfig)
        {
            this.config = newConfig;
            var dataProvider = this.DataProvider;
            UpdateChannel(this.config.PositionChannelId, dataProvider, ref positionChannel);
            UpdateChannel(this.config.ValueChannelId, dataProvider, ref valueChannel);
            UpdateChannel(this.config.ResetChannelId, dataProvider, ref resetChannel);

            this.zoneWidth = (this.config.Max - this.config.Min) / (this.config.NrZones - 1); //first and last zone only half width
            this.zoneHalfWidth = this.zoneWidth / 2;
            // create array of zones
            double zoneMid = this.config.Min;
            this.zones = new TraverseVectorZoneTime[this.config.NrZones];
            for (int i = 0; i < this.zones.Length; i++)
            {
                var zone = new TraverseVectorZoneTime(this, i, this.valueChannel);
                zone.ZoneStart = zoneMid;
                if (i > 0)
                    zoneMid += this.zoneHalfWidth;
                zone.ZoneMiddle = zoneMid;
                if (i < this.zones.Length - 1)
                    zoneMid += this.zoneHalfWidth;
                zone.ZoneEnd = zoneMid;
                this.zones[i] = zone;
            }
            this.ClearCalculatedData();
            this.RequiresAutoscale = true;
        }

        /// <summary>
        /// Resetting avgLastZoneIndex to -1 drops an open run without writing it, and prevTimestamp
        /// 0 makes the next window start fresh.
        /// </summary>
        public override void ClearCalculatedData()
        {
            if(this.zones != null)
                foreach (var tvz in this.zones)
                    tvz.Clear();

            this.prevTimestamp = 0;

            this.avgLastZoneIndex = -1;

            this.lastUsedPosTimestamp = 0;

            this.clonedSubChannels = null;

            this.inReset = false;

            base.ClearCalculatedData();
        }

        /// <summary>
        /// The clone gets a copy of the config and registers its own channels. Calculated zone data
        /// is not carried over.
        /// </summary>
        public override ChannelRef Clone()
        {
            var ch = new HdTraverseVectorChannelRefTime(this.Id, this.host);
            ch.ApplyConfiguration(this.Config.Clone());
            return ch;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
                GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A lastUsedPosTimestamp of 0 means nothing has been used yet. Once the position data's
        /// available range begins after that timestamp, all calculated data is cleared.
        /// </summary>
        private void CheckForRestart()
        {
            if (this.lastUsedPosTimestamp == 0 || this.positionChannel.Data == null)
                return;
            if (this.lastUsedPosTimestamp < this.positionChannel.Data.AvailableTimeRange.Begin)
            {
                this.ClearCalculatedData();
            }
        }

        /// <summary>
        /// Returns -1 for NaN or for a position outside every zone. The first estimate can be one
        /// zone low and is corrected by stepping. For pos 40 with Min 0 and width 25, (40 - 12.5) /
        /// 25 = 1.1 gives 1; zone 1 ends at 37.5, so the result is zone 2. A position below Min
        /// steps down to -1.
        /// </summary>
        private int GetZoneIndex(double pos)
        {
            if (Double.IsNaN(pos))
                return -1;

            int cur = (int)((pos - this.config.Min - this.zoneHalfWidth) / this.zoneWidth);
            cur = Math.Max(0, Math.Min(this.zones.Length - 1, cur));

            if (pos < this.zones[cur].ZoneStart)
            {
                --cur;
                while (cur > 0 && pos < this.zones[cur].ZoneStart)
                    --cur;
                return cur;
            }

            if (pos > this.zones[cur].ZoneEnd)
            {
                ++cur;
                while (cur < this.zones.Length && pos > this.zones[cur].ZoneEnd)
                    ++cur;
                if (cur >= this.zones.Length)
                    return -1;
                return cur;
            }

            return cur;
        }

        // ------------------------
        // - HdTraverseVectorChannelInfo
        // ------------------------
        private class HdTraverseVectorChannelInfo : IVectorChannelInfo2
        {
            /// <summary>
            /// Set by the constructor, and every member reads through it. Channel and ProviderId
            /// come from the value channel, Data from zone 0, and SubChannels are the zones. Before
            /// the first ApplyConfiguration these yield null or -1.
            /// </summary>
            public HdTraverseVectorChannelRefTime parent = null;

            public IChannel Channel
            {
                get { return this.parent.valueChannel?.Channel; }
            }

            public IChannelData Data
            {
                get { return parent.zones?[0].Data; }
            }

            public string Id
            {
                get { return this.parent.Id; }
            }

            public int ProviderId
            {
                get { return this.parent.valueChannel?.ProviderId ?? -1; }
            }

            public IChannelInfo2[] SubChannels
            {
                get
                {
                    return this.parent.zones;
                }
            }

            public bool Valid
            {
                get { return this.parent.Valid; }
                // Validity always follows the parent, so any value assigned here is discarded.
                set {  } //to satisfy interface requirements
            }

            public IChannelData CloneData()
            {
                return this.parent.zones?[0].Data;
            }
        }
    }
}
