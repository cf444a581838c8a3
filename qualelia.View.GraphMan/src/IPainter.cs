using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
    using TimeRange = qualelia.Client.Data.TimeRange;
    /// <summary>
    /// Device that draws the points, samples and texts of a channel
    /// </summary>
    public interface IPainter
    {
        /// <summary>
        /// Colors are indexes rather than Color values, so iterators can pass per-sample colors.
        /// </summary>
        void SetColor(int colorIndex);
        void SetWidth(int penWidth);
        void SetStyle(int colorIndex, int penWidth);
        /// <summary>
        /// A point joins the line being drawn; a sample is marked on its own.
        /// </summary>
        void DrawPoint(double x, double y);
        void DrawSample(double x, double y);
        void DrawText(double x, string text);
    }

    /// <summary>
    /// Iterates the data of a channel and passes it to a painter
    /// </summary>
    public interface IGraphPainterIterator
    {
        /// <summary>
        /// Returns false when the channel dimension has nothing to iterate, and Iterate is then
        /// skipped.
        /// </summary>
        bool Init(ChannelRef channel, int dimIndex);
        void Iterate(IPainter painter);
        /// <summary>
        /// InvalidRange limits the repaint to the changed time span; HardRange is a limit that is
        /// not crossed.
        /// </summary>
        TimeRange InvalidRange { get; set; }
        TimeRange HardRange { get; set; }
        long XReference { get; set; }
        bool DrawSingleSamples { get; set; }
        void ShiftStartPoint(double xSize);
    }
}
