/*
 * Wraps channels from the HD client layer so the view can use them through its IChannel and
 * channel-info interfaces, with one wrapper class per channel kind and a data holder for time
 * signals. The text and event-field wrappers send a Request through the underlying channel's
 * AddRequest and ExecuteRequest. When the Response callback arrives, they store the returned
 * iterator in their data object and then call the caller's callback with the end stamp that was
 * requested. The vector wrapper builds child wrappers through HdChannel.Create and takes most of
 * its properties from its first child. The error wrapper holds only an id and reports itself
 * invalid. HdTimeChannelData keeps the latest time iterator and answers point lookups,
 * interpolation and range reads from it, applying a linear unit scale.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using qualelia.Client.Data;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;

namespace qualelia.View.GraphMan
{
    using TimeRange = qualelia.Client.Data.TimeRange;
    /// <summary>
    /// Adapts an IHdTextChannel; state and error properties forward to it, while names and text
    /// come from the local data holder, which is refreshed on each Response. The constructor uses
    /// an `as` cast, so a channel of any other type leaves hdChannel null.
    /// </summary>
    internal class HdTextChannel : HdChannel, IChannel, ITextChannelInfo3
    {
        private readonly HdTextChannelData data;
        private readonly IHdTextChannel hdChannel;

        /// <summary>
        /// Maps each pending request id to the End of its requested range. Request adds the entry
        /// and Response removes it, both under requestLock.
        /// </summary>
        protected Dictionary<int, long> requestEndStamp;

        public HdTextChannel(IHdChannel chan)
        {
            this.hdChannel = chan as IHdTextChannel;
            this.data = new HdTextChannelData();
            requestEndStamp = new Dictionary<int, long>();
        }

        /// <summary>
        /// Typebase equals Timebase here: one second, which is 10,000,000 ticks and still fits in
        /// an int.
        /// </summary>
        public override long Typebase => Timebase;

        public override bool Valid => hdChannel.Valid;

        public override int ErrorCode => hdChannel.ErrorCode;

        public override bool BufferOverflow => this.hdChannel.BufferOverflow;

        public override bool Active => hdChannel.Active;

        public override IHdChannelData HdData => data;

        public HdTextChannelData HdTextData => data;

        public string IdString => hdChannel.Id;

        public string Name
        {
            get
            {
                if (data != null)
                    return data.Name;

                return string.Empty;
            }
        }

        public string Comment1
        {
            get
            {
                if (data != null)
                    return data.Comment1;

                return string.Empty;
            }
        }

        public string Comment2
        {
            get
            {
                if (data != null)
                    return data.Comment2;

                return string.Empty;
            }
        }

        public string Unit => string.Empty;

        public bool Digital => false;

        public bool IsText => true;

        public int ImageIndex => 46;

        public override int Timebase => (int)TimeSpan.FromSeconds(1).Ticks;

        public override long TimebaseL => TimeSpan.FromSeconds(1).Ticks;

        public int DataType => 2;

        public override string Id => hdChannel.Id;

        public IChannel Channel => this;

        /// <summary>
        /// The getter forwards to Valid; any value assigned through the interface is discarded.
        /// </summary>
        bool IChannelInfo.Valid { get => Valid; set { } }
        /// <summary>
        /// Text content is exposed through GetTextData and CloneTextData instead, so the generic
        /// data accessors return null.
        /// </summary>
        public IChannelData Data => null;

        public IChannelData CloneData() => null;

        public int ProviderId => -2;

        public bool IsTextChannel => true;

        public ITextChannelData GetTextData()
        {
            return data;
        }

        /// <summary>
        /// Returns the same data instance as GetTextData rather than a copy, so later Response
        /// updates are visible to every holder.
        /// </summary>
        public ITextChannelData CloneTextData()
        {
            return data;
        }

        public int MaxLength => -1;

        /// <summary>
        /// The callback and end stamp are registered under requestLock before ExecuteRequest runs,
        /// so a Response for reqId can already find both. Dictionary.Add throws if the same id is
        /// still pending.
        /// </summary>
        public override void Request(TimeRange range, int pixelRange, bool scroll, Action<CallbackInfo> callback)
        {
            int reqId;
            lock (requestLock)
            {
                reqId = hdChannel.AddRequest(range.Begin, range.End, pixelRange, scroll, Response);
                requests.TryAdd(reqId, callback);
                this.requestEndStamp.Add(reqId, range.End);
            }

            this.hdChannel.ExecuteRequest(reqId);
        }

        /// <summary>
        /// Takes both entries for requestId out under the lock. An unknown or already answered id
        /// has no callback, so the method returns without touching the data. The update and the
        /// callback run outside the lock, and if no end stamp was stored, the callback receives 0.
        /// </summary>
        public void Response(int requestId, IHdIterator iterator)
        {
            Action<CallbackInfo> act;
            long reqEndStamp;
            lock (requestLock)
            {
                requests.TryRemove(requestId, out act);
                if (requestEndStamp.TryGetValue(requestId, out reqEndStamp))
                {
                    requestEndStamp.Remove(requestId);
                }
            }

            if (act == null)
                return;

            data.Update(iterator);

            act(new CallbackInfo(this, reqEndStamp));
        }
    }

    /// <summary>
    /// Adapts an IHdVectorChannel as a group of child wrappers that are rebuilt whenever
    /// SubChannelsUpdated fires. Most type, unit and timebase properties come from the first child.
    /// Requests are not served at this level.
    /// </summary>
    internal class HdVectorChannel : HdChannel, IChannel, IVectorChannelInfo2
    {
        private readonly IHdVectorChannel hdChannel;
        private IChannel[] subChans;

        public HdVectorChannel(IHdChannel chan)
        {
            hdChannel = chan as IHdVectorChannel;
            // The initial build reads hdChannel.SubChannels, so chan must be an IHdVectorChannel
            // even though the event subscription below checks for null.
            OnSubChannelsUpdated();
            if (hdChannel != null)
                hdChannel.SubChannelsUpdated += OnSubChannelsUpdated;
        }

        /// <summary>
        /// Replaces both arrays with new ones rather than changing them in place, so a reader
        /// holding the old array keeps a consistent snapshot. subChans and SubChannels hold the
        /// same objects at the same index through two interfaces; an element is null when the
        /// created object lacks that interface.
        /// </summary>
        private void OnSubChannelsUpdated()
        {
            var count = hdChannel.SubChannels.Length;
            subChans = new IChannel[count];
            SubChannels = new IChannelInfo2[count];
            for (var i = 0; i < count; i++)
            {
                var c = HdChannel.Create(hdChannel.SubChannels[i].Id, hdChannel.SubChannels[i]);
                subChans[i] = c as IChannel;
                SubChannels[i] = c as IChannelInfo2;
            }
        }

        public int Lengthbase
        {
            get
            {
                // Uses the first child's Lengthbase only when that child is an HdLengthChannel;
                // with no children, or a child of another kind, it falls back to 100.
                return subChans.Length > 0 ? (subChans[0] as HdLengthChannel)?.Lengthbase ?? 100 : 100;
            }
        }

        /// <summary>
        /// Chooses the base by the vector's own type: Time returns Timebase, Length returns
        /// Lengthbase, and any other type returns 10000.
        /// </summary>
        public override long Typebase
        {
            get
            {
                switch (hdChannel.Type)
                {
                    case HdChannelType.Time:
                        return Timebase;
                    case HdChannelType.Length:
                        return Lengthbase;
                    default:
                        return 10000;
                }
            }
        }

        public override bool Valid => hdChannel.Valid;

        public override int ErrorCode => hdChannel.ErrorCode;

        public override bool Active => hdChannel.Active;

        public override IHdChannelData HdData
        {
            get
            {
                // Returns null when there are no children or when the first child is not an
                // HdChannel.
                return subChans.Length > 0 ? (subChans[0] as HdChannel)?.HdData : null;
            }
        }

        public override bool BufferOverflow => this.hdChannel.BufferOverflow;

        public string IdString => hdChannel.Id;

        public string Name => hdChannel.Name;

        public string Unit
        {
            get
            {
                // Reads the unit through SubChannels, whose first element is null if the created
                // child does not implement IChannelInfo2.
                return SubChannels.Length > 0 ? SubChannels[0].Channel.Unit : string.Empty;
            }
        }

        public bool Digital
        {
            get
            {
                return subChans.Length > 0 && subChans[0].Digital;
            }
        }

        public bool IsText => false;

        public int ImageIndex => 112;

        public override int Timebase
        {
            get
            {
                // Without children it falls back to 100 ms, which is 1,000,000 ticks.
                return (int)(this.subChans.Length > 0 ? subChans[0].Timebase : TimeSpan.FromMilliseconds(100).Ticks);
            }
        }

        public override long TimebaseL
        {
            get
            {
                return subChans.Length > 0 ? subChans[0].TimebaseL : TimeSpan.FromMilliseconds(100).Ticks;
            }
        }

        public string Comment1 => string.Empty;

        public string Comment2 => string.Empty;

        public int DataType => 3;

        public override string Id => hdChannel.Id;

        public IChannel Channel => this;

        bool IChannelInfo.Valid { get => Valid; set { } }

        /// <summary>
        /// Null whenever the first child's data object does not also implement IChannelData.
        /// </summary>
        public IChannelData Data => HdData as IChannelData;

        public IChannelData CloneData() => Data;

        public int ProviderId => -2;

        public IChannelInfo2[] SubChannels { get; private set; }

        /// <summary>
        /// Data for a vector is fetched through its child channels, so a direct request always
        /// throws.
        /// </summary>
        public override void Request(TimeRange range, int pixelRange, bool scroll, Action<CallbackInfo> callback)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Presents one field of an event channel. The field name comes from the id through
    /// HdId.GetEventFieldName and keys the data holder. The request and response flow matches
    /// HdTextChannel, but the callback takes an IHdEventIterator.
    /// </summary>
    internal class HdEventFieldChannel : HdChannel, IChannel, ITextChannelInfo3
    {
        private readonly HdEventChannelData data;
        private readonly IHdEventChannel hdChannel;
        private readonly string subChannelId;
        private readonly Dictionary<int, long> requestEndStamp;

        public HdEventFieldChannel(IHdChannel chan, string id)
        {
            this.subChannelId = id;
            hdChannel = chan as IHdEventChannel;
            string fieldId = HdId.GetEventFieldName(id);
            data = new HdEventChannelData(fieldId);
            requestEndStamp = new Dictionary<int, long>();
        }

        public override long Typebase => Timebase;

        public override bool Valid => hdChannel.Valid;

        public override int ErrorCode => hdChannel.ErrorCode;

        public override bool Active => hdChannel.Active;

        public override IHdChannelData HdData => data;

        public override bool BufferOverflow => this.hdChannel.BufferOverflow;

        public override string Id => hdChannel.Id;

        public IChannel Channel => this;

        /// <summary>
        /// The public Data and CloneData return the holder as IHdChannelData. The explicit
        /// IChannelInfo versions further down return the same object as IChannelData, and neither
        /// version copies it.
        /// </summary>
        public virtual IHdChannelData Data => data;

        public virtual IHdChannelData CloneData() => data;

        public int ProviderId => -2;

        public string IdString => hdChannel.Id;

        public bool Digital => false;

        public bool IsText => IsTextChannel;

        /// <summary>
        /// A Digital parent channel gives 1 for both ImageIndex and DataType; every other type
        /// gives 0.
        /// </summary>
        public int ImageIndex => hdChannel.Type == HdChannelType.Digital ? 1 : 0;

        public int DataType => hdChannel.Type == HdChannelType.Digital ? 1 : 0;

        public string Name => data.Name;

        public string Comment1
        {
            get
            {
                if (data != null)
                    return data.Comment1;

                return string.Empty;
            }
        }

        public string Comment2
        {
            get
            {
                if (data != null)
                    return data.Comment2;

                return string.Empty;
            }
        }

        public string Unit => string.Empty;

        /// <summary>
        /// Event fields use a 10 ms base, which is 100,000 ticks.
        /// </summary>
        public override int Timebase => (int)TimeSpan.FromMilliseconds(10).Ticks;

        public override long TimebaseL => TimeSpan.FromMilliseconds(10).Ticks;



        /// <summary>
        /// Min and Max report the parent channel's visual range, not a range computed from the
        /// loaded data.
        /// </summary>
        public double Min => this.hdChannel.VisualMin;

        public double Max => this.hdChannel.VisualMax;

        bool IChannelInfo.Valid { get => Valid; set { } }
        IChannelData IChannelInfo.Data => data;

        IChannelData IChannelInfo.CloneData()
        {
            return data;
        }

        public override void Request(TimeRange range, int pixelRange, bool scroll, Action<CallbackInfo> callback)
        {
            int reqId;
            lock (requestLock)
            {
                reqId = hdChannel.AddRequest(range.Begin, range.End, pixelRange, scroll, Response);
                requests.TryAdd(reqId, callback);
                this.requestEndStamp.Add(reqId, range.End);
            }

            this.hdChannel.ExecuteRequest(reqId);
        }

        /// <summary>
        /// Same flow as HdTextChannel.Response: an id with no registered callback is dropped before
        /// the data holder is updated.
        /// </summary>
        public void Response(int requestId, IHdEventIterator iterator)
        {
            Action<CallbackInfo> act;
            long reqEndStamp;
            lock (requestLock)
            {
                requests.TryRemove(requestId, out act);
                if (requestEndStamp.TryGetValue(requestId, out reqEndStamp))
                {
                    requestEndStamp.Remove(requestId);
                }
            }

            if (act == null)
                return;

            data.Update(iterator);

            act(new CallbackInfo(this, reqEndStamp));
        }
        public int MaxLength => -1;

        /// <summary>
        /// Decides text mode from the type encoded in the field's own id, not from the parent
        /// channel's Type; IsText follows this value.
        /// </summary>
        public bool IsTextChannel => HdId.GetType(subChannelId) == HdChannelType.Text;

        public ITextChannelData GetTextData() => data;

        public ITextChannelData CloneTextData() => data;
    }

    /// <summary>
    /// Stands in for a channel id that could not be resolved. It is never valid or active, exposes
    /// no data, and throws on Request.
    /// </summary>
    internal class HdErrorChannel : HdChannel, IChannel, IChannelInfo2
    {
        public HdErrorChannel(string id)
        {
            IdString = id;
        }

        public override long Typebase => Timebase;

        public override bool Valid => false;

        public override int ErrorCode => 0;

        public override bool Active => false;

        public override IHdChannelData HdData => null;

        /// <summary>
        /// Static and always null; this channel has no time data.
        /// </summary>
        public static HdTimeChannelData HdTimeData => null;

        public override bool BufferOverflow => false;

        public string IdString { get; }

        public string Name => string.Empty;

        public string Unit => string.Empty;

        public bool Digital => false;

        public bool IsText => false;

        public int ImageIndex => 0;

        public override int Timebase => (int)TimeSpan.FromSeconds(1).Ticks;

        public override long TimebaseL => TimeSpan.FromSeconds(1).Ticks;

        public string Comment1 => string.Empty;

        public string Comment2 => string.Empty;

        public int DataType => 0;

        public override string Id => IdString;

        public IChannel Channel => this;

        bool IChannelInfo.Valid { get => Valid; set { } }

        public virtual IChannelData Data => null;

        public virtual IChannelData CloneData() => null;

        public int ProviderId => -2;

        public override void Request(TimeRange range, int pixelRange, bool scroll, Action<CallbackInfo> callback)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Holds the most recent IHdTimeIterator. Every read goes through that one shared iterator and
    /// moves its position with GotoX or Next, and nothing in this class locks around those moves.
    /// Values are scaled as UnitFactor times the raw value plus UnitOffset.
    /// </summary>
    internal class HdTimeChannelData : IHdChannelData, IChannelData
    {
        private readonly HdChannelType type;
        private readonly HdSignalAggregate aggregate;
        private IHdTimeIterator iterator;
        public HdTimeChannelData(HdChannelType type, HdSignalAggregate aggregate)
        {
            this.iterator = null;
            this.type = type;
            this.aggregate = aggregate;
            this.UnitFactor = 1.0;
            this.UnitOffset = 0.0;
        }

        public IHdIterator HdIterator => iterator;

        public IHdTimeIterator HdTimeIterator => iterator;

        /// <summary>
        /// Replaces the iterator reference; readers that call afterwards see only the new one.
        /// </summary>
        public void Update(IHdTimeIterator iterator) => this.iterator = iterator;

        /// <summary>
        /// Maps both a missing iterator and a long.MaxValue answer to -1.
        /// </summary>
        public long GetTimebaseMin(long begin, long end)
        {
            var res = iterator?.GetTimebaseMin(begin, end) ?? -1;
            if (res == long.MaxValue)
                res = -1;
            return res;
        }

        public string Name
        {
            get
            {
                if (iterator?.Details != null)
                    return iterator.Details.Name;

                return string.Empty;
            }
        }

        public string Comment1
        {
            get
            {
                if (iterator?.Details != null)
                    return iterator.Details.Comment1;

                return string.Empty;
            }
        }

        public string Comment2
        {
            get
            {
                if (iterator?.Details != null)
                    return iterator.Details.Comment2;

                return string.Empty;
            }
        }

        public string Unit
        {
            get
            {
                if (iterator?.Details != null)
                    return iterator.Details.Unit;

                return string.Empty;
            }
        }

        public bool IsNonEquidistant { get => iterator?.IsNonEquidistant ?? false; }

        /// <summary>
        /// Gives -1 when no iterator has been set.
        /// </summary>
        public int Level { get => (int?)iterator?.Level ?? -1; }

        /// <summary>
        /// With the defaults of 1.0 and 0.0, values pass through unchanged. For example, a factor
        /// of 0.1, an offset of -40 and a raw value of 500 give 0.1 × 500 − 40 = 10.
        /// </summary>
        public double UnitFactor { get; set; }

        public double UnitOffset { get; set; }

        /// <summary>
        /// Falls back to 100 ms, which is 1,000,000 ticks, when there is no iterator or the samples
        /// are not evenly spaced.
        /// </summary>
        public int Timebase
        {
            get
            {
                if (iterator == null || iterator.IsNonEquidistant)
                    return (int)(TimeSpan.FromMilliseconds(100).Ticks);
                return (int)iterator.Timebase;
            }
        }

        public long TimebaseL
        {
            get
            {
                if (iterator == null || iterator.IsNonEquidistant)
                    return (TimeSpan.FromMilliseconds(100).Ticks);
                return iterator.Timebase;
            }
        }

        /// <summary>
        /// An empty range of (0, 0) without an iterator makes Read return null for any request.
        /// </summary>
        public TimeRange AvailableTimeRange
        {
            get
            {
                return iterator != null ? new TimeRange(iterator.XStart, iterator.XStop) : new TimeRange(0, 0);
            }
        }

        /// <summary>
        /// Timestamps outside XStart..XStop, bounds included as valid, give NaN. Inside the range,
        /// the iterator is moved to the timestamp and the scaled Y is returned.
        /// </summary>
        public float GetFloat(long timestamp)
        {
            if (iterator == null)
                return float.NaN;

            if (timestamp < iterator.XStart || timestamp > iterator.XStop)
                return float.NaN;

            iterator.GotoX(timestamp);
            return (float)(UnitFactor * iterator.Y.FloatValue + UnitOffset);
        }

        public double GetDouble(long timestamp)
        {
            if (iterator == null)
                return double.NaN;

            if (timestamp < iterator.XStart || timestamp > iterator.XStop)
                return double.NaN;

            iterator.GotoX(timestamp);
            return UnitFactor * iterator.Y.DoubleValue + UnitOffset;
        }

        /// <summary>
        /// Uses long.MinValue as the out-of-range marker. With the identity scale it returns the
        /// raw long directly, which avoids the double round trip that would lose precision above
        /// 2^53.
        /// </summary>
        public long GetLong(long timestamp)
        {
            if (iterator == null)
                return long.MinValue;

            if (timestamp < iterator.XStart || timestamp > iterator.XStop)
                return long.MinValue;

            iterator.GotoX(timestamp);
            if (UnitFactor == 1.0 && UnitOffset == 0.0)
                return iterator.Y.LongValue;

            return (long)(UnitFactor * iterator.Y.LongValue + UnitOffset);
        }

        /// <summary>
        /// Clips the caller's range in place through ref, so the caller sees the range that was
        /// actually served. A digital channel that is not aggregated by interpolation gets a step
        /// iterator without unit scaling; every other case gets an analog iterator that carries the
        /// current scale.
        /// </summary>
        public IChannelDataIterator Read(ref TimeRange requestedRange)
        {
            requestedRange.Intersect(AvailableTimeRange);
            if (requestedRange.IsEmpty)
                return null;
            IChannelDataIterator ret;
            if (type == HdChannelType.Digital && aggregate != HdSignalAggregate.Interpolate)
            {
                ret = new HdTimeDigitalIterator(iterator, requestedRange);
            }
            else
            {
                ret = new HdTimeAnalogIterator(iterator, requestedRange) { UnitFactor = UnitFactor, UnitOffset = UnitOffset };
            }
            return ret;
        }

        /// <summary>
        /// A digital channel returns the step value from GetFloat, range check included. An analog
        /// channel moves to the timestamp and interpolates linearly between that sample and the
        /// next one, without checking XStart..XStop. For example, samples (100, 2.0) and (200, 4.0)
        /// at timestamp 150 give 2 + 2 × 50/100 = 3.0 before scaling.
        /// </summary>
        public float GetInterpolatedFloat(long timestamp)
        {
            if (iterator == null)
                return float.NaN;
            if (type == HdChannelType.Digital)
            {
                return GetFloat(timestamp);
            }
            else
            {
                iterator.GotoX(timestamp);
                if (!iterator.Y.Valid)
                    return float.NaN;

                // An exact hit needs no neighbour, so the method returns before moving the
                // iterator again.
                if (iterator.X == timestamp)
                    return (float)(UnitFactor * iterator.Y.FloatValue + UnitOffset);

                long startTime = iterator.X;
                double start = iterator.Y.DoubleValue;
                // If GotoX landed on a sample after the timestamp, there is no earlier sample to
                // interpolate from.
                if (startTime > timestamp)
                    return float.NaN;

                // Advances the shared iterator by one sample, so after this call it sits on the
                // following sample rather than on the timestamp.
                iterator.Next();
                if (!iterator.Y.Valid)
                    return float.NaN;

                long endTime = iterator.X;
                double end = iterator.Y.DoubleValue;
                // When the next sample still lies before the timestamp, the earlier sample's value
                // is held. Equal times below are handled the same way, which avoids dividing by
                // zero.
                if (endTime < timestamp)
                    return (float)(UnitFactor * start + UnitOffset);

                if (endTime == startTime)
                    return (float)(UnitFactor * start + UnitOffset);

                double interpol = start + (end - start) * ((double)(timestamp - startTime) / (double)(endTime - startTime));
                return (float)(UnitFactor * interpol + UnitOffset);
            }
        }

        /// <summary>
        /// The same steps as GetInterpolatedFloat, kept in double precision throughout; a digital
        /// channel likewise defers to GetDouble.
        /// </summary>
        public double GetInterpolatedDouble(long timestamp)
        {
            if (iterator == null)
                return double.NaN;
            if (type == HdChannelType.Digital)
            {
                return GetDouble(timestamp);
            }
            else
            {
                iterator.GotoX(timestamp);
                if (!iterator.Y.Valid)
                    return double.NaN;

                if (iterator.X == timestamp)
                    return UnitFactor * iterator.Y.DoubleValue + UnitOffset;
                
                long startTime = iterator.X;
                double start = iterator.Y.DoubleValue;
                if (startTime > timestamp)
                    return double.NaN;

                iterator.Next();
                if (!iterator.Y.Valid)
                    return double.NaN;

                long endTime = iterator.X;
                double end = iterator.Y.DoubleValue;
                // Holds the start value when no later sample lies at or beyond the timestamp.
                if (endTime < timestamp)
                    return UnitFactor * start + UnitOffset;

                if (endTime == startTime)
                    return UnitFactor * start + UnitOffset;

                // Linear interpolation: the fraction of the way from startTime to endTime is
                // applied to the value difference, and the result is then scaled.
                double interpol = start + (end - start) * ((double)(timestamp - startTime) / (double)(endTime - startTime));
                return UnitFactor * interpol + UnitOffset;
            }
        }
    }
}
