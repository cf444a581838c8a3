using System;
using System.Collections.Generic;

namespace qualelia.Client.View
{
    /// <summary>
    /// Value type, so a copy that gets passed on does not share later changes to Stamp.
    /// </summary>
    public struct TimeStampCommand : IViewCommand
    {
        public TimeStampCommand(DateTime stamp)
        {
            Stamp = stamp;
        }

        public DateTime Stamp;

        public ViewCommandType Type => ViewCommandType.TimeStamp;
    }

    public struct TimeRangeCommand : IViewCommand
    {
        public TimeRangeCommand(DateTime start, DateTime stop)
        {
            Start = start;
            Stop = stop;
        }

        public DateTime Start, Stop;

        public ViewCommandType Type => ViewCommandType.TimeRange;
    }

    /// <summary>
    /// Reference type with public fields. Every string and list field starts null, so readers must
    /// check before use.
    /// </summary>
    public class EventRowCommand : IViewCommand
    {
        /// <summary>
        /// One trend signal for the event row, placed by graph index and axis index.
        /// </summary>
        public class TrendSignal
        {
            public string SignalId;
            public int GraphIndex; //index in QPanel of trendgraph
            public int YAxisIndex; //index of Y-as in graphindex
            public string YAxisConfig; //xml config  block for Y-as
        }

        public string Server = null;
        public string Store = null;
        public string Id = null;
        public string Folder = null;
        public string Name = null;
        public string Comment1 = null;
        public string Comment2 = null;
        public DateTime Stamp;
        public DateTime StampDurationStart;
        public string Message = null;
        public bool Ack;
        public bool TriggerIn;
        public bool TriggerOut;
        public string Priority = null;
        public List<KeyValuePair<string, string>> Texts = null;
        public List<KeyValuePair<string, float>> Floats = null;
        public TimeSpan PreSpanX, PostSpanX;
        public List<TrendSignal> TrendSignals = null;

        public ViewCommandType Type => ViewCommandType.EventRow;

        /// <summary>Which trend signals a view takes: scalar or vector signals, all or none.</summary>
        public enum ChannelRootType { All, None, Vector, Scalar }

        public bool OnlyAvaliableLocallyToServer = false;
        public ChannelRootType AllowedRootType = ChannelRootType.All;

        /// <summary>A window is given when PreSpanX or PostSpanX is set.</summary>
        public bool ApplyTimeRange => PreSpanX != TimeSpan.Zero || PostSpanX != TimeSpan.Zero;

        /// <summary>From PreSpanX before Stamp to PostSpanX after it, in .NET ticks of Stamp's kind.</summary>
        public EventTimeRange TimeRange => new EventTimeRange { BeginNetTicks = (Stamp - PreSpanX).Ticks, EndNetTicks = (Stamp + PostSpanX).Ticks };

        public struct EventTimeRange
        {
            public long BeginNetTicks;
            public long EndNetTicks;
        }
    }
}
