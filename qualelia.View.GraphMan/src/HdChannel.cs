/*
 * Wraps historical-data channels from the client library as viewer channels. Create picks a
 * subclass from the channel type: time, length, camera, text, event-field, vector or error. Every
 * request method follows the same order: under requestLock it registers the request with the
 * underlying channel, naming Response as the reply handler, and stores the caller's callback under
 * the returned id. It then calls ExecuteRequest outside the lock. Response removes the callback by
 * id, updates the channel data from the iterator, runs the callback with the iterator's stop
 * stamp, and may then raise DataInitialized.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using qualelia.Client.Data;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.View.GraphMan.Traverse;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    using TimeRange = qualelia.Client.Data.TimeRange;
    /// <summary>
    /// Base for historical-data channels. Requests are sent asynchronously, and each reply is
    /// matched to its callback by request id.
    /// </summary>
    public abstract class HdChannel : IChannelBufferOverflow
    {
        public abstract string Id { get; }

        /// <summary>
        /// The base of the x unit: time channels return their Timebase here and length channels
        /// their Lengthbase.
        /// </summary>
        public abstract long Typebase { get; }

        /// <summary>
        /// Int and long forms of the same base; both subclasses here return data.Timebase for each.
        /// </summary>
        public abstract int Timebase { get; }
        public abstract long TimebaseL { get; }

        public abstract bool Valid { get; }
        
        public abstract int ErrorCode { get; }
        
        public abstract bool Active { get; }

        public abstract bool BufferOverflow { get; }

        public abstract IHdChannelData HdData { get; }

        /// <summary>
        /// Raised by OnDataInitialized from the Response methods, after the callback has run.
        /// </summary>
        public event EventHandler DataInitialized;

        /// <summary>
        /// Pending callbacks keyed by the id the underlying channel returns when a request is
        /// added; the Response methods remove each entry once.
        /// </summary>
        protected ConcurrentDictionary<int, Action<CallbackInfo>> requests;
        /// <summary>
        /// Held while a request is added and its callback stored, so the id is in the map before
        /// ExecuteRequest can run a reply for it.
        /// </summary>
        protected object requestLock;

        protected HdChannel()
        {
            requests = new ConcurrentDictionary<int, Action<CallbackInfo>>();
            requestLock = new object();
        }

        /// <summary>
        /// The null-conditional call makes this a no-op when nothing is subscribed.
        /// </summary>
        protected void OnDataInitialized()
        {
            DataInitialized?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Passed to each request callback: the channel that answered and, as StopStamp, the XStop
        /// of the iterator that came with the reply.
        /// </summary>
        public struct CallbackInfo
        {
            public long StopStamp;
            public HdChannel Channel;

            public CallbackInfo(HdChannel channel, long stopStamp)
            {
                Channel = channel;
                StopStamp = stopStamp;
            }
        }

        /// <summary>
        /// Subclasses register the request and store callback under its id; the callback runs later
        /// from the matching Response.
        /// </summary>
        public abstract void Request(TimeRange range, int pixelRange, bool scroll, Action<CallbackInfo> callback);

        /// <summary>
        /// Maps the channel type to a wrapper. A null channel or an unknown type gives an
        /// HdErrorChannel under the given id.
        /// </summary>
        public static HdChannel Create(string id, IHdChannel chan)
        {
            // A null channel skips the switch and falls through to the error channel at the end.
            if (chan != null)
                switch (chan.Type)
                {
                    case HdChannelType.HdDouble:
                    case HdChannelType.HdDigital:
                        return new HdTimeChannel(chan);
                    case HdChannelType.HdTimedTachoChannel:
                    case HdChannelType.HdTachoReference:
                        return new HdLengthChannel(chan);
                    case HdChannelType.HdTimeCamera:
                    case HdChannelType.HdRefCamera:
                        // Both camera types listed here are ones HdCameraChannel.Create accepts,
                        // so this case returns a time or a length camera channel.
                        return HdCameraChannel.Create(chan);
                    case HdChannelType.HdText:
                        return new HdTextChannel(chan);
                    case HdChannelType.HdEvent:
                        // An event id without a field name is shown as text; with one, only that
                        // field is read.
                        if (string.IsNullOrEmpty(HdId.GetEventFieldName(id)))
                            return new HdTextChannel(chan);
                        return new HdEventFieldChannel(chan, id);
                    // Timed arrays and array references both become vector channels.
                    case HdChannelType.HdTimedArray:
                    case HdChannelType.HdArrayReference:
                        return new HdVectorChannel(chan);
                }
            // Reached for a null channel and for any type the switch does not list.
            return new HdErrorChannel(id);
        }
    }

    /// <summary>
    /// Time-based channel wrapper; its data object is replaced in place by each reply through
    /// Update.
    /// </summary>
    internal class HdTimeChannel : HdChannel, IScaledChannel, IChannelInfo2
    {
        private readonly IHdTimeChannel hdChannel;
        private readonly HdTimeChannelData data;
        private string unit;
        private string unitId;

        /// <summary>
        /// When chan is not an IHdTimeChannel, hdChannel and data stay null and the members that
        /// use them fail when read.
        /// </summary>
        public HdTimeChannel(IHdChannel chan)
        {
            hdChannel = chan as IHdTimeChannel;
            if (hdChannel != null)
                data = new HdTimeChannelData(hdChannel.Type, hdChannel.Aggregate);
            unit = null;
            unitId = null;
        }

        /// <summary>
        /// Typebase is Timebase, which is read from the data, so it reflects the latest reply.
        /// </summary>
        public override long Typebase => Timebase;

        public override bool Valid => hdChannel.Valid;

        public override int ErrorCode => hdChannel.ErrorCode;

        public override bool Active => hdChannel.Active;

        public override IHdChannelData HdData => data;
        public HdTimeChannelData HdTimeData => data;

        public override bool BufferOverflow => hdChannel.BufferOverflow;
        public override string Id => hdChannel.Id;

        #region Implementation of IScaledChannel


        public IChannel Channel => this;

        /// <summary>
        /// The setter is empty, so setting Valid through IChannelInfo has no effect; reads go to
        /// the wrapped channel.
        /// </summary>
        bool IChannelInfo.Valid { get => Valid; set { } }

        public virtual IChannelData Data => data;

        /// <summary>
        /// Returns the data field itself, the same object Data returns in this class.
        /// </summary>
        public virtual IChannelData CloneData() => data;

        /// <summary>
        /// -2 tells these channels apart from other providers.
        /// </summary>
        public int ProviderId => -2;

        public string IdString => hdChannel.Id;

        /// <summary>
        /// True only for HdDigital channels that are not aggregated as a range; a range aggregate
        /// is treated as analog.
        /// </summary>
        public bool Digital => hdChannel.Type == HdChannelType.HdDigital && hdChannel.Aggregate != HdSignalAggregate.HdAggregateRange;

        public bool IsText => false;

        /// <summary>
        /// Selects icon 1 for any HdDigital channel, range-aggregated or not, and 0 otherwise.
        /// </summary>
        public int ImageIndex => (hdChannel.Type == HdChannelType.HdDigital) ? 1 : 0;

        /// <summary>
        /// Digital channels give 1 unless aggregated as a range. For other types Digital is always
        /// false here, so they give 0.
        /// </summary>
        public int DataType => hdChannel.Type == HdChannelType.HdDigital ? (hdChannel.Aggregate != HdSignalAggregate.HdAggregateRange ? 1 : 0) : Digital ? 1 : 0;

        public string Name => data.Name;

        public string Comment1 => data.Comment1;

        public string Comment2 => data.Comment2;

        /// <summary>
        /// A unit set here overrides the unit from the data; setting null restores the data unit.
        /// </summary>
        public string Unit { get => unit ?? data.Unit; set => unit = value; }

        /// <summary>
        /// Falls back to Unit, which in turn falls back to the data unit, so UnitId follows Unit
        /// until it is set itself.
        /// </summary>
        public string UnitId
        {
            get => unitId ?? Unit;
            set => unitId = value;
        }

        public override int Timebase => data.Timebase;

        /// <summary>
        /// The same int Timebase, widened to long.
        /// </summary>
        public override long TimebaseL => data.Timebase;

        /// <summary>
        /// Min and Max are the wrapped channel's visual range, not values computed from the data.
        /// </summary>
        public double Min => hdChannel.VisualMin;

        public double Max => hdChannel.VisualMax;
        #endregion

        /// <summary>
        /// The callback is stored while the lock is held, and the lock is released before
        /// ExecuteRequest is called.
        /// </summary>
        public override void Request(TimeRange range, int pixelRange, bool scroll, Action<CallbackInfo> callback)
        {
            int reqId;
            lock (requestLock)
            {
                reqId = hdChannel.AddRequest(range.Begin, range.End, pixelRange, scroll, Response);
                requests.TryAdd(reqId, callback);
            }
            hdChannel.ExecuteRequest(reqId);
        }

        /// <summary>
        /// Same pattern as Request, with a level in place of the pixel range.
        /// </summary>
        public void RequestLevel(TimeRange range, byte level, bool scroll, Action<CallbackInfo> callback)
        {
            int reqId;
            lock (requestLock)
            {
                reqId = hdChannel.AddLevelRequest(range.Begin, range.End, level, scroll, Response);
                requests.TryAdd(reqId, callback);
            }
            hdChannel.ExecuteRequest(reqId);
        }
        
        /// <summary>
        /// Replies whose id is unknown or already taken are dropped. TryRemove makes sure each
        /// callback runs at most once.
        /// </summary>
        public void Response(int requestId, IHdTimeIterator iterator)
        {
            Action<CallbackInfo> callback;
            requests.TryRemove(requestId, out callback);
            if (callback == null)
                return;

            // The channel id is read before Update so a change of the underlying channel raises
            // DataInitialized once, after the callback.
            var oldChannel = data.HdTimeIterator?.ChannelId;

            data.Update(iterator);
            callback(new CallbackInfo(this, iterator.XStop));

            // Compared after the callback, so subscribers see the data the callback has already
            // used.
            if (oldChannel != iterator.ChannelId)
                OnDataInitialized();
        }
    }

    /// <summary>
    /// Length-referenced counterpart of HdTimeChannel with the same request and reply pattern; it
    /// also offers requests by length range and by span.
    /// </summary>
    internal class HdLengthChannel : HdChannel, IScaledChannel, IChannelInfo2
    {
        private readonly IHdLengthChannel hdChannel;
        private readonly HdLengthChannelData data;
        private string unit;
        private string unitId;

        public HdLengthChannel(IHdChannel chan)
        {
            hdChannel = chan as IHdLengthChannel;
            if (hdChannel != null)
                data = new HdLengthChannelData(hdChannel.Type);
            unit = null;
            unitId = null;
        }

        /// <summary>
        /// Lengthbase comes from the data and is also what Typebase returns.
        /// </summary>
        public int Lengthbase => data.Lengthbase;
        public override long Typebase => Lengthbase;

        public override bool Valid => hdChannel.Valid;

        public override int ErrorCode => hdChannel.ErrorCode;

        public override bool Active => hdChannel.Active;

        public override IHdChannelData HdData => data;
        public HdLengthChannelData HdLengthData => data;

        public override bool BufferOverflow => hdChannel.BufferOverflow;
        public override string Id => hdChannel.Id;

        #region Implementation of IScaledChannel

        public IChannel Channel => this;

        bool IChannelInfo.Valid { get => Valid; set { } }

        public virtual IChannelData Data => data;

        public virtual IChannelData CloneData() => data;

        public int ProviderId => -2;

        public string IdString => hdChannel.Id;

        /// <summary>
        /// Tacho references count as digital; ImageIndex and DataType below use the same type test.
        /// </summary>
        public bool Digital => hdChannel.Type == HdChannelType.HdTachoReference;

        public bool IsText => false;

        public int ImageIndex => (hdChannel.Type == HdChannelType.HdTachoReference) ? 1 : 0;

        public int DataType => (hdChannel.Type == HdChannelType.HdTachoReference) ? 1 : 0;

        public string Name => data.Name;

        public string Comment1 => data.Comment1;

        public string Comment2 => data.Comment2;

        public string Unit { get => unit ?? data.Unit; set => unit = value; }

        public string UnitId
        {
            get => unitId ?? Unit;
            set => unitId = value;
        }

        /// <summary>
        /// Length channels still report a time base, taken from the data.
        /// </summary>
        public override int Timebase => data.Timebase;

        public override long TimebaseL => data.Timebase;

        public double Min => hdChannel.VisualMin;

        public double Max => hdChannel.VisualMax;
        #endregion

        /// <summary>
        /// For a length channel the generic request is time-based; the pixel range is not used.
        /// </summary>
        public override void Request(TimeRange range, int pixelRange, bool scroll, Action<CallbackInfo> callback)
        {
            int reqId;
            lock (requestLock)
            {
                reqId = hdChannel.AddTimeRequest(range.Begin, range.End, scroll, Response);
                requests.TryAdd(reqId, callback);
            }
            hdChannel.ExecuteRequest(reqId);
        }

        /// <summary>
        /// Requests a range given directly in length units rather than as a time range.
        /// </summary>
        public void RequestLength(long from, long to, bool scroll, Action<CallbackInfo> callback)
        {
            int reqId;
            lock (requestLock)
            {
                reqId = hdChannel.AddLengthRequest(from, to, scroll, Response);
                requests.TryAdd(reqId, callback);
            }
            hdChannel.ExecuteRequest(reqId);
        }
        /// <summary>
        /// Requests a span of lengthSpan around or from timeStamp, placed according to align.
        /// </summary>
        public void RequestSpan(long timeStamp, long lengthSpan, HdLengthAlign align, Action<CallbackInfo> callback)
        {
            int reqId;
            lock (requestLock)
            {
                reqId = hdChannel.AddSpanRequest(timeStamp, lengthSpan, align, Response);
                requests.TryAdd(reqId, callback);
            }
            hdChannel.ExecuteRequest(reqId);
        }

        /// <summary>
        /// Same as the time channel's Response: an unknown or already removed id is ignored, and
        /// DataInitialized follows the callback only when the channel id changed.
        /// </summary>
        public void Response(int requestId, IHdLengthIterator iterator)
        {
            Action<CallbackInfo> callback;
            requests.TryRemove(requestId, out callback);
            if (callback == null)
                return;
            var oldChannel = data.HdLengthIterator?.ChannelId;

            data.Update(iterator);
            callback(new CallbackInfo(this, iterator.XStop));

            if (oldChannel != iterator.ChannelId)
                OnDataInitialized();
        }
    }

    /// <summary>
    /// Factory for camera channels; the caller in HdChannel.Create only passes the two camera
    /// types.
    /// </summary>
    internal static class HdCameraChannel
    {
        /// <summary>
        /// Only camera types are accepted; any other type throws NotSupportedException.
        /// </summary>
        public static HdChannel Create(IHdChannel chan)
        {
            switch (chan.Type)
            {
                case HdChannelType.HdTimeCamera:
                    return new HdTimeCameraChannel(chan);
                case HdChannelType.HdRefCamera:
                    return new HdLengthCameraChannel(chan);

                default:
                    throw new NotSupportedException();
            }
        }
    }

    /// <summary>
    /// Camera on the time base; data requests still go through the base time channel.
    /// </summary>
    internal class HdTimeCameraChannel : HdTimeChannel, ICameraChannel
    {
        /// <summary>
        /// The same channel cast to the camera interface; it stays null when chan does not
        /// implement it, and Camera and VideoServer then fail when read.
        /// </summary>
        private readonly IHdCameraChannel hdChannel;

        public HdTimeCameraChannel(IHdChannel chan) : base(chan)
        {
            hdChannel = chan as IHdCameraChannel;
        }

        /// <summary>
        /// Camera channels have no plottable data, so null is returned in place of the base data.
        /// </summary>
        public override IChannelData Data => null;

        /// <summary>
        /// Matches Data, so cloning also gives no data for a camera.
        /// </summary>
        public override IChannelData CloneData() => null;

        /// <summary>
        /// Camera and VideoServer are read from the camera interface, not from the channel data.
        /// </summary>
        public string Camera => hdChannel.CameraName;

        public string VideoServer => hdChannel.CameraServer;
    }

    /// <summary>
    /// Camera on the length base, built like HdTimeCameraChannel on the length channel.
    /// </summary>
    internal class HdLengthCameraChannel : HdLengthChannel, ICameraChannel
    {
        private readonly IHdCameraChannel hdChannel;

        public HdLengthCameraChannel(IHdChannel chan) : base(chan)
        {
            hdChannel = chan as IHdCameraChannel;
        }

        /// <summary>
        /// Length cameras, like time cameras, expose no plottable data.
        /// </summary>
        public override IChannelData Data => null;

        public override IChannelData CloneData() => null;

        /// <summary>
        /// Name and server come from the camera interface held by this subclass.
        /// </summary>
        public string Camera => hdChannel.CameraName;

        public string VideoServer => hdChannel.CameraServer;
    }
}
