/*
 * Issues one round of data requests for the channels of an HdGraphManager and tells the manager
 * when all of them have answered. The constructor and Update set the time reference and the time
 * and length spans, and Update can only increase them. Start then counts the channels, issues
 * either live or normal requests, and reports whether any were issued. Each response goes to
 * Callback, which lowers the pending count under a lock and tracks the earliest stop time of
 * active channels. When the count reaches zero, Callback calls ScrollUpdateCallback on the
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
    using TimeRange = qualelia.Client.Data.TimeRange;
    internal class HdScrollUpdater
    {
        private readonly bool isLive;
        /// <summary>
        /// Pending responses; Start sets it to 0 and then raises it to the number of requests
        /// before any is sent.
        /// </summary>
        private int reqCount;
        private int reqIssued;
        private long reqTimeRef;
        private long reqTimeSpan;
        private long reqLengthSpan;

        /// <summary>
        /// Largest channel Typebase among requests and among responses; a difference is reported by
        /// MaxChanBaseChanged.
        /// </summary>
        private long maxChanBaseReq;
        private long maxChanBaseResp;

        readonly object lockResponse;
        readonly HdGraphManager manager;

        public HdScrollUpdater(HdGraphManager manager, long timeStamp, long timeSpan, long lengthSpan, bool isLive)
        {
            this.isLive = isLive;
            this.manager = manager;

            lockResponse = new object();
            this.reqCount = Int32.MinValue;
            ResponseTime = long.MaxValue;
            reqTimeRef = timeStamp;
            reqTimeSpan = timeSpan;
            reqLengthSpan = lengthSpan;
            maxChanBaseReq = 0;
            maxChanBaseResp = 0;
        }

        public void Update(long stamp, long tSpan, long lSpan)
        {
            // Each value only grows, so several updates combine into one request covering the
            // latest time and the widest spans.
            reqTimeRef = Math.Max(reqTimeRef, stamp);
            reqTimeSpan = Math.Max(reqTimeSpan, tSpan);
            reqLengthSpan = Math.Max(reqLengthSpan, lSpan);
        }

        public bool Start()
        {
            reqCount = 0;
            reqIssued = 0;

            if (isLive)
            {
                DoLiveRequests();
            }
            else
            {
                DoRequests();
            }
            // False when there were no channels, in which case Callback never runs.
            return reqIssued > 0;
        }

        private void DoLiveRequests()
        {
            List<TimeRange> timeValues = new List<TimeRange>();

            // Channels the server does not know (error channels) take no requests.
            List<HdChannel> hdChannels = manager.GetHdChannels(true, false).FindAll(c => !(c is HdErrorChannel));

            foreach (HdChannel hdChan in hdChannels)
            {
                long span = reqTimeSpan;
                if (hdChan != null)
                {
               		reqCount++;
                	// The span is the smaller of reqTimeSpan and ten channel time bases, but never
                	// below 2.5 seconds. For example, 60 s requested with a 1 s base gives 10 s,
                	// and with a 0.1 s base it gives 2.5 s.
                	span = Math.Max(TimeSpan.FromSeconds(5).Ticks / 2,
                                Math.Min(reqTimeSpan, hdChan.TimebaseL * 10));
                }
                // A range is added even for a null channel, so timeValues stays index-aligned with
                // hdChannels for the loop below.
                timeValues.Add(new TimeRange(reqTimeRef - span, reqTimeRef));
            }

            // The count is complete before the first request, so an early callback cannot bring it
            // to zero too soon.
            reqIssued = reqCount;

            for (int i = 0; i < hdChannels.Count; ++i)
            {
                if (hdChannels[i] != null)
                {
                    if (hdChannels[i] is HdTimeChannel)
                        (hdChannels[i] as HdTimeChannel).RequestLevel(timeValues[i], 0, true, Callback);
                    else
                        hdChannels[i].Request(timeValues[i], 0, true, Callback);
                }
            }
        }

        private void DoRequests()
        {
            // Channels the server does not know (error channels) take no requests.
            List<HdChannel> hdChannels = manager.GetHdChannels(false, true).FindAll(c => !(c is HdErrorChannel));

            foreach (HdChannel hdChan in hdChannels)
            {
                if (hdChan != null)
                    reqCount++;
            }

            reqIssued = reqCount;

            int pixelRange = manager.XAxis.PixelRange;
            TimeRange timeRange = new TimeRange(reqTimeRef - reqTimeSpan, reqTimeRef);

            foreach (HdChannel hdChan in hdChannels)
            {
                if (hdChan != null)
                {
                    // Only normal requests record Typebase; live requests leave maxChanBaseReq at
                    // 0.
                    maxChanBaseReq = Math.Max(maxChanBaseReq, hdChan.Typebase);

                    HdLengthChannel lenChan = hdChan as HdLengthChannel;
                    // Length channels with a non-negative length span ask for that length ending
                    // at reqTimeRef. Other channels, or a negative span, use the time range and
                    // pixel count.
                    if (lenChan == null || reqLengthSpan < 0)
                    {
                        hdChan.Request(timeRange, pixelRange, true, Callback);
                    }
                    else
                    {
                        lenChan.RequestSpan(reqTimeRef, reqLengthSpan, HD.Client.Interfaces.HdLengthAlign.Back, Callback);
                    }
                }
            }
        }

        /// <summary>
        /// Earliest stop time reported by active channels, capped at reqTimeRef; it stays
        /// long.MaxValue until a valid stamp arrives.
        /// </summary>
        public long ResponseTime { get; private set; }

        protected void SetResponseTime(string channelId, long stamp)
        {
            // Stamps of zero or less are ignored.
            if (stamp <= 0)
                return;

            var mgr = manager.HdChannelManager;

            if (mgr == null)
            {
                // Without a channel manager, the latest valid stamp simply replaces the previous
                // value.
                ResponseTime = stamp;
                return;
            }

            if (mgr.ContainsActive(new List<string> { channelId }))
            {
                stamp = Math.Min(reqTimeRef, stamp);
                ResponseTime = Math.Min(ResponseTime, stamp);
            }
        }

        private void Callback(HdChannel.CallbackInfo callbackInfo)
        {
            bool bDone = false;

            lock (lockResponse)
            {
               // Counter and maxima are updated under the lock because responses may arrive on
               // several threads. The manager is notified outside the lock.
               bDone = --reqCount <= 0;
                maxChanBaseResp = Math.Max(maxChanBaseResp, callbackInfo.Channel.Typebase);
                SetResponseTime(callbackInfo.Channel.Id, callbackInfo.StopStamp);
            }

            if (bDone)
            {
                manager.ScrollUpdateCallback(isLive);
            }
        }

        public bool MaxChanBaseChanged
        {
            get { return maxChanBaseReq != maxChanBaseResp; }
        }
    }
}
