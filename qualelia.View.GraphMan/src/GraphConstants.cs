using System.Drawing.Drawing2D;
using qualelia.HD.Common;

namespace qualelia.View.GraphMan.Common
{
    /// <summary>The smoothing a graph draws with (PrefGraphMan.DrawMode).</summary>
    public static class PaintMode
    {
        public const SmoothingMode HighQuality = SmoothingMode.HighQuality;
        public const SmoothingMode HighSpeed = SmoothingMode.HighSpeed;
    }
}

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Channel paint styles above Lines draw beyond their data points (symbols, filled areas), so
    /// they need a margin of invalid pixels when the graph scrolls.
    /// </summary>
    internal static class PaintStyle
    {
        public const ChannelPaintStyle Lines = ChannelPaintStyle.Text;
    }

    /// <summary>Slots of GdiResources.cursors that the axis controls show.</summary>
    internal enum HandIndex
    {
        diagH = 2,
        diagV = 3,
        zoom = 5
    }

    /// <summary>Text colour of the focused marker grid row (PrefGraphMan.MarkerGridFocusedTextColorMode).</summary>
    internal static class MarkerGridSignalColorMode
    {
        public const int UseSignalColor = 0;
        public const int Custom = 1;
    }

    /// <summary>The kind of an HD channel type: digital, time based or length based.</summary>
    internal static class HdChannelTypeExtensions
    {
        public static bool IsDigital(this HdChannelType type) =>
            type == HdChannelType.TimeDigital || type == HdChannelType.LengthDigital;

        public static bool IsTime(this HdChannelType type) =>
            type == HdChannelType.TimeAnalog || type == HdChannelType.TimeDigital || type == HdChannelType.TimeText ||
            type == HdChannelType.TimeVector || type == HdChannelType.TimeCamera;

        public static bool IsLength(this HdChannelType type) =>
            type == HdChannelType.LengthAnalog || type == HdChannelType.LengthDigital ||
            type == HdChannelType.LengthVector || type == HdChannelType.LengthCamera;
    }
}
