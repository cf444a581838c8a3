using System;
using System.Linq;
using qualelia.Client.View;
using qualelia.HD.Client.Forms.EventConfiguration;
using qualelia.HD.Client.Interfaces;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Commands from the host, other views and the zoom buttons: time-axis commands, jumps to a
    /// time stamp or a time range, and event rows whose signals are trended.
    /// </summary>
    public partial class HdGraphManager
    {
        public void ExecuteCommand(IViewCommand command)
        {
            switch (command)
            {
                case HDTimeAxisCommand axisCommand:
                    switch (axisCommand.Command)
                    {
                        case HDTimeAxisCommandType.FitToMeasurementRange:
                        case HDTimeAxisCommandType.ZoomExpand:
                            AutoZoomXY();
                            break;
                        case HDTimeAxisCommandType.Play:
                            Realtime = true;
                            break;
                        case HDTimeAxisCommandType.Pause:
                            Realtime = false;
                            break;
                        default:
                            ExecuteMasterCommand(axisCommand, XAxis);
                            break;
                    }
                    break;
                case TimeStampCommand stampCommand:
                    Jump(stampCommand.Stamp, null);
                    break;
                case TimeRangeCommand rangeCommand:
                    Jump(rangeCommand.Start, rangeCommand.Stop);
                    break;
                case EventRowCommand rowCommand:
                    ExecuteEventRowCommand(new EventRowRequest(rowCommand), null);
                    break;
            }
        }

        /// <summary>
        /// Shows the window that starts at the local time start (and keeps the span), or the
        /// window from start to stop. Realtime is left first, so scrolling does not move it away.
        /// </summary>
        private void Jump(DateTime start, DateTime? stop)
        {
            Realtime = false;
            if (XAxis is HdLengthAxis)
            {
                // A length axis needs the lengths at those times from a length channel first.
                var channel = GetHdChannels(false, true).OfType<HdLengthChannel>().FirstOrDefault(c => c.Valid);
                if (channel == null)
                    return;
                var handler = stop.HasValue
                    ? new HdLengthAxisJumpHandler(this, start, new HD.Common.TimeRangeUtc(ScaleTime.LocalToServer(this, start.Ticks), ScaleTime.LocalToServer(this, stop.Value.Ticks)))
                    : new HdLengthAxisJumpHandler(this, start, HdLengthAlign.Left);
                long span = XAxis.ZoomedScale is HdLengthScale ls ? ls.Stop - ls.Start : 0;
                channel.RequestSpan(ScaleTime.LocalToServer(this, start.Ticks), span, HdLengthAlign.Left, handler.OnCallback);
                return;
            }
            if (!(XAxis?.ZoomedScale?.Clone() is ScaleTime scale))
                return;
            long begin = ScaleTime.LocalToServer(this, start.Ticks);
            long end = stop.HasValue ? ScaleTime.LocalToServer(this, stop.Value.Ticks) : begin + (scale.End - scale.Begin);
            scale.End = end;
            scale.Begin = begin;
            RequestScalingUpdate(scale);
            XAxis.Zoomed = scale;
        }

        /// <summary>
        /// The event row command of the client as the event row command the trend takes.
        /// </summary>
        private class EventRowRequest : EventRowCommand, IEventRowCommand
        {
            public EventRowRequest(EventRowCommand command)
            {
                foreach (var field in typeof(EventRowCommand).GetFields())
                    field.SetValue(this, field.GetValue(command));
                // A row without trend signals still moves the time range.
                if (TrendSignals == null)
                    TrendSignals = new System.Collections.Generic.List<TrendSignal>();
            }
        }
    }
}
