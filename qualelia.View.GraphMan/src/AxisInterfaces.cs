/*
 * Declares three separate axis contracts: scaling by segments, formatting of time values, and
 * zooming by buttons. Each ITimeScale method takes the GraphManager it works for, and
 * IZoomButtonAxis exposes its zoomed scale as an ITimeScale.
 */
using System;
using System.Collections.Generic;
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
    using TimeRange = qualelia.Client.Data.TimeRange;
    /// <summary>
    /// Axis that is divided into scale segments
    /// </summary>
    public interface ISegmentedAxis
    {
        bool HasSegments { get; }
        List<ScaleSegment> GetScaleSegments();
        /// <summary>
        /// Gain and offset are out parameters, so every implementation must assign both before it
        /// returns, whatever segment it is given.
        /// </summary>
        void GetSegmentScalingFactors(ScaleSegment segment, out double segmentGain, out double segmentOffset);
        long PixelToTimestamp(double val, ScaleSegment segment, bool bAlignLower);
        List<TimeRange> GetRanges();
    }

    /// <summary>
    /// Scale that formats time values
    /// </summary>
    public interface ITimeScale
    {
        string FormatValue(GraphManager manager, long timestamp, double scalePos, int extraPrecision, bool asDelta, int forcedPrecision);
        string FormatTime(GraphManager manager, long timestamp, bool asDelta);
        DateTime GetReferenceLocalTime(GraphManager manager);
        void SetReferenceLocalTime(GraphManager manager, DateTime val);
    }

    /// <summary>
    /// Axis with zoom buttons
    /// </summary>
    public interface IZoomButtonAxis
    {
        AxisZoomButtonOptions ZoomButtonOptions { get; set; }
        ITimeScale ZoomedTimeScale { get; set; }
        void ButtonPan(bool back, bool fast);
        void ButtonZoom(bool zoomout);
    }
}
