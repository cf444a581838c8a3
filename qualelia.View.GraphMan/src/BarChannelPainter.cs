/*
 * Two painters turn channel data points into GDI+ drawing on a shared Graphics. ChannelPainterLine
 * scales each point to pixels through its x and y scalers and passes them to a pixel parser that
 * builds a PolyLine. That line is flushed and drawn whenever a NaN or infinite value, a style,
 * width or color change, or EndChannel ends it; the painter also draws single sample dots and text
 * labels. ChannelPainterSymbol puts a marker wherever the value rises from below 0.5 to at least
 * 0.5, at a fixed cross-axis position, and gathers the markers in a SymbolPainter path that is
 * filled in one call. BeginChannel must run before any draw or set call, and EndChannel releases
 * the brushes and fonts it created.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using qualelia.Client.Data;
using qualelia.Utility;
using qualelia.View.GraphMan.Common;
using qualelia.Logging;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    using DoubleEx = qualelia.View.Utility.DoubleEx;
    using TimeRange = qualelia.Client.Data.TimeRange;
    #region line
    /// <summary>
    /// BeginChannel rebuilds all per-channel state (scaler, parser, pen, brushes, font, text
    /// thinning), so the other members rely on it having run for the current channel.
    /// </summary>
    internal class ChannelPainterLine : IChannelPainter
    {
        protected PolyLine polyLine;
        protected IPixelParser parser;
        protected Pen penChannel;
        protected Brush fillBrush;
        protected Brush sampleBrush;
        protected bool bDigital;
        protected bool bHorizontal;
        protected Graphics g;
        protected IChannelPainterXScaler xScaler;
        protected IChannelPainterYScaler yScaler;
        protected float textPos;
        protected ChannelRef channel;
        protected Font textFont;
        protected int textFontHeight;
        protected bool bDisposeFont;
        /// <summary>
        /// DrawPoint clamps pixel coordinates to ±16384, so a point scaled to 1e9 pixels becomes
        /// 16384 instead of a huge coordinate.
        /// </summary>
        private const float PixelLimit = 16384;

        public ChannelPainterLine(Graphics g, Rectangle clipRect, bool bHorizontal, IChannelPainterXScaler xScaler)
        {
            // The point buffer is sized at two points per pixel of clip width, e.g. 1000 for a
            // 500-pixel clip.
            polyLine = new PolyLine(2 * clipRect.Width, bHorizontal);
            this.g = g;
            this.bHorizontal = bHorizontal;
            this.xScaler = xScaler;
        }
        private bool bAllowTextOverlap;
        /// <summary>
        /// Pixel position of the last label drawn; NaN means none yet for this channel, so the next
        /// label always draws.
        /// </summary>
        private float prevTextConvX;
        /// <summary>
        /// Counts labels that fall on the same pixel column as the last drawn one while overlap is
        /// allowed.
        /// </summary>
        private int prevTextCounter;

        /// <summary>
        /// Sets render mode, pen and fill brush, the y scaler and the fill baseline (ZeroValue, in
        /// pixels), the parser, whether single samples are shown, and the text font, then shifts
        /// the iterator's start point by the x scaler's shift.
        /// </summary>
        public void BeginChannel(ChannelRef channel, float digYvalLow, float digYvalHigh, float textPos, IGraphPainterIterator iterator)
        {
            GraphManager gm = channel.yAxis.Manager;
            this.textPos = textPos;
            this.channel = channel;
            prevTextCounter = 0;
            prevTextConvX = float.NaN;
            bAllowTextOverlap = gm.Config.AllowTextOverlap;

            bDigital = channel.Digital;
            polyLine.UseGdi = false;
            if (!bDigital)
            {
                g.SmoothingMode = gm.SmoothingMode;
                // note that for online display also the PenWidth could be 1 even if the print mode is high quality.
                // This is because PenWidth is always 1 if smoothingmode is not high quality
                // But we want to use GDI rendering ONLY if the print mode is not high quality.
                if (!gm.Printing && gm.SmoothingMode != PaintMode.HighQuality && channel.PenWidth <= 1)
                    polyLine.UseGdi = true;
            }
            // Pen and fill brush come from the manager's table by color index, and the pen's Width
            // is set in place on that table entry.
            penChannel = gm.Gdi.penChannel[channel.ColorIndex];
            penChannel.Width = channel.PenWidth;
            fillBrush = gm.Gdi.fillBrush[channel.ColorIndex];

            double yAx, yBx;
            channel.yAxis.GetScalingFactors(out yAx, out yBx);
            if (channel.Digital)
            {
                // Digital channels map to fixed pixel levels, and fills go down to the low level.
                yScaler = new ChannelPainterDigitalYScaler(digYvalLow, digYvalHigh);
                polyLine.ZeroValue = digYvalLow;
            }
            else if(channel.yAxis.Config.Logarithmic)
            {
                yScaler = new ChannelPainterLogYScaler(yAx, yBx);
                // For log axes the baseline is an axis edge: the pixel range edge or 0, chosen by
                // fill direction and swapped between horizontal and vertical layouts.
                if (channel.PaintStyle == ChannelPaintStyle.FilledLineTop)
                    polyLine.ZeroValue = (bHorizontal) ? 0 : channel.yAxis.PixelRange;
                else
                    polyLine.ZeroValue = (bHorizontal) ? channel.yAxis.PixelRange : 0;
            }
            else
            {
                yScaler = new ChannelPainterYScaler(yAx, yBx);
                //  this is ugly!! polyline zerovalue has to be specified in pixels, in world points would be a lot easier ...
                switch (channel.PaintStyle)
                {
                    case ChannelPaintStyle.FilledLineBottom:
                        polyLine.ZeroValue = (bHorizontal) ? channel.yAxis.PixelRange : 0;
                        break;
                    case ChannelPaintStyle.FilledLineTop:
                        polyLine.ZeroValue = (bHorizontal) ? 0 : channel.yAxis.PixelRange;
                        break;
                    default:
                        // For other styles the baseline is the axis offset yBx; for a scaling of
                        // the form a*y+b that is the pixel of value zero.
                        polyLine.ZeroValue = (float)yBx;
                        break;
                }
            }
            polyLine.Clear();
            // Every style except plain Line is filled down or up to ZeroValue.
            polyLine.Filled = channel.PaintStyle != ChannelPaintStyle.Line;
            // we always want to parse points or samples
            if (bHorizontal)
            {
                // Reversed layouts use the rounding parsers, in line with bRound in
                // ChannelPainterSymbol.
                if (gm.LayoutType == LayoutType.RightToLeft)
                    parser = new HorizontalRoundingMinMaxParser(polyLine);
                else
                    parser = new HorizontalMinMaxParser(polyLine);
            }
            else
            {
                if (gm.LayoutType == LayoutType.BottomToTop)
                    parser = new VerticalRoundingMinMaxParser(polyLine);
                else
                    parser = new VerticalMinMaxParser(polyLine);
            }

            iterator.DrawSingleSamples = false;
            if (!bDigital)
            {
                IChannelData data = channel.GetData();

                // To find out if we need to draw single samples: check beginning and end of the timerange
                // Find the timebase of drawing and the length of the timerange in samples
                // If channel is drawn in a line from first to last point of the graph and the sample density is 
                // below a certain threshold, draw the samples.
                HdLengthChannelData hdDblData = data as HdLengthChannelData;
                if (hdDblData != null)
                {
                    HdLengthAxis lengthXAxis = channel.yAxis.Graph.xAxis as HdLengthAxis;
                    if (lengthXAxis != null)
                    {
                        int nTimeBase = hdDblData.GetLengthbaseMin(lengthXAxis.XLength, lengthXAxis.YLength);
                        //width of pbx content, normally per 20 pixels we draw a sample point
                        iterator.DrawSingleSamples = (lengthXAxis.YLength - lengthXAxis.XLength)/ nTimeBase < channel.yAxis.Graph.content.Width / 20;
                    }
                }
                // NORMAL RULER DATASET
                else if (data != null)
                {
                    long nTimeBase;
                    TimeRange timeRange = channel.yAxis.Graph.xAxis.Range;
                    HdTimeChannelData hdData = data as HdTimeChannelData;
                    if (hdData == null)
                        nTimeBase = data.TimebaseL;
                    else
                        nTimeBase = hdData.GetTimebaseMin(timeRange.Begin, timeRange.End);

                    // For non-equidistant data the choice depends only on the data's Level being
                    // 0, not on density.
                    if (hdData != null && hdData.IsNonEquidistant)
                        iterator.DrawSingleSamples = (hdData.Level == 0);
                    else
                        iterator.DrawSingleSamples = (timeRange.Range.Ticks / nTimeBase) < channel.yAxis.Graph.content.Width / 20;
                }
            }
            // The sample brush exists only when dots or text will be drawn; DrawSample and
            // DrawText fill with it, and EndChannel disposes it.
            if (iterator.DrawSingleSamples || channel.IsText)
                sampleBrush = new SolidBrush(penChannel.Color);

            textFont = gm.Gdi.fontText;
            bDisposeFont = false;
            // A private font is built only for styled text or a pen wider than 1: size grows by
            // PenWidth-1, so an 8 pt base font with pen width 3 becomes 10 pt; bDisposeFont marks
            // it as owned.
            if (channel.IsText && (channel.PaintStyle != ChannelPaintStyle.Text || channel.PenWidth > 1))
            {
                FontStyle style = textFont.Style;
                float size = textFont.Size + Math.Max(0, channel.PenWidth - 1);
                switch (channel.PaintStyle)
                {
                    case ChannelPaintStyle.TextBold:
                        style |= FontStyle.Bold;
                        break;
                    case ChannelPaintStyle.TextItalic:
                        style |= FontStyle.Italic;
                        break;
                    case ChannelPaintStyle.TextBoldItalic:
                        style |= (FontStyle.Bold | FontStyle.Italic);
                        break;
                }
                textFont = new Font(textFont.FontFamily, size, style);
                bDisposeFont = true;
            }
            // The font height is the spacing unit for label thinning and for the edge offsets in
            // the text drawing methods.
            textFontHeight = textFont.Height;

            // Step drawing is never used for digital channels.
            polyLine.DrawSteps = channel.DrawSteps && !channel.Digital;

            iterator.ShiftStartPoint(xScaler.StartShift);
        }

        /// <summary>
        /// Pending points are flushed and drawn with the current pen and fill, smoothing is reset,
        /// and only the objects this painter created (sample brush, private font) are disposed;
        /// table pens and brushes are left alone.
        /// </summary>
        public void EndChannel(ChannelRef channel)
        {
            parser.FlushToLine();
            polyLine.EndLine(g, penChannel, fillBrush);
            g.SmoothingMode = SmoothingMode.Default;
            if (sampleBrush != null)
            {
                sampleBrush.Dispose();
                sampleBrush = null;
            }
            if (bDisposeFont)
            {
                textFont?.Dispose();
                textFont = null;
            }
        }

        /// <summary>
        /// Clamps the color index into the brush table and the width to 0..10 (index 99 with 16
        /// entries becomes 15, width 14 becomes 10), then returns early if nothing changes.
        /// </summary>
        public void SetStyle(int colorIndex, int penWidth)
        {
            GdiResources res = channel.yAxis.Graph.gdi;
            int ci = Math.Max(0, Math.Min(res.brushChannel.Length-1, colorIndex));
            int wi = Math.Max(0, Math.Min(penWidth, 10));
            if (penChannel == res.penChannel[ci] && penChannel.Width == wi)
                return;
            // The pending segment is drawn with the old pen before switching, so points already
            // added keep their old look and the parser starts a new segment.
            parser.FlushToLine();
            parser.Reset();
            polyLine.EndLine(g, penChannel, fillBrush);
            penChannel = res.penChannel[ci];
            penChannel.Width = wi;
            fillBrush = res.fillBrush[ci];
            if (sampleBrush != null)
            {
                sampleBrush.Dispose();
                sampleBrush = new SolidBrush(penChannel.Color);
            }
        }

        /// <summary>
        /// Changes only the width of the current table pen, drawing the pending segment first with
        /// the old width.
        /// </summary>
        public void SetWidth(int penWidth)
        {
            int wi = Math.Max(0, Math.Min(penWidth, 10));
            if (penChannel.Width == wi)
                return;
            parser.FlushToLine();
            parser.Reset();
            polyLine.EndLine(g, penChannel, fillBrush);
            penChannel.Width = wi;

        }

        /// <summary>
        /// Width is taken again from channel.PenWidth, so a width set earlier by SetWidth is
        /// replaced on a color change.
        /// </summary>
        public void SetColor(int colorIndex)
        {
            GdiResources res = channel.yAxis.Graph.gdi;
            int ci = Math.Max(0, Math.Min(res.brushChannel.Length - 1, colorIndex));
            if (penChannel == res.penChannel[ci])
                return;
            parser.FlushToLine();
            parser.Reset();
            polyLine.EndLine(g, penChannel, fillBrush);
            penChannel = res.penChannel[ci];
            penChannel.Width = channel.PenWidth;
            fillBrush = res.fillBrush[ci];
            if (sampleBrush != null)
            {
                sampleBrush.Dispose();
                sampleBrush = new SolidBrush(penChannel.Color);
            }
        }

        /// <summary>
        /// Adds one point to the line; orientation is left to the parser chosen in BeginChannel.
        /// </summary>
        public void DrawPoint(double x, double y)
        {
            // A NaN or infinite value ends the line: pending points are drawn so the next finite
            // point starts a new segment instead of bridging the gap.
            if (DoubleEx.IsNaNOrInfinity(y))
            {
                parser.FlushToLine();
                parser.Reset();
                polyLine.EndLine(g, penChannel, fillBrush);
                return;
            }

            float xPix = xScaler.ToPixel(x);
            float yPix = yScaler.ToPixel(y);

            // A point whose scaled pixel is NaN is dropped without breaking the line.
            if (float.IsNaN(xPix) || float.IsNaN(yPix))
                return;

            xPix = Math.Min(PixelLimit, Math.Max(xPix, -PixelLimit));
            yPix = Math.Min(PixelLimit, Math.Max(yPix, -PixelLimit));

            // add the point in device coordinates
            parser.Add(xPix, yPix);
        }

        public void DrawSample(double x, double y)
        {
            if (DoubleEx.IsNaNOrInfinity(y))
                return;

            float xPix;
            float yPix;
            // Sample dots bypass the parser, so in vertical layout the value becomes device x and
            // the data x becomes device y.
            if (bHorizontal)
            {
                xPix = xScaler.ToPixel(x);
                yPix = yScaler.ToPixel(y);
            }
            else
            {
                xPix = yScaler.ToPixel(y);
                yPix = xScaler.ToPixel(x);
            }

            if (float.IsNaN(xPix) || float.IsNaN(yPix))
                return;

            // Dots beyond 10000 pixels are skipped rather than clamped.
            if (Math.Abs(xPix) >= 10000 || Math.Abs(yPix) >= 10000)
                return;

            SmoothingMode mode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.HighSpeed;
            try
            {
                // A 5×5 dot centred on the truncated pixel: x 100.7 gives an ellipse from 97.5 to
                // 102.5.
                g.FillEllipse(sampleBrush, (float)Math.Truncate(xPix) - 2.5f, (float)Math.Truncate(yPix) - 2.5f, 5, 5);
            }
            catch (Exception ex)
            {
                // A drawing failure is logged, and the smoothing mode is still restored below.
                garroVik.Log(Level.Exception, ex.Message);
            }
            g.SmoothingMode = mode;
        }

        /// <summary>
        /// Thins labels along x before drawing; the rotation depends on layout.
        /// </summary>
        public void DrawText(double x, string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            float xConv = xScaler.ToPixel(x);
            if (float.IsNaN(xConv) || Math.Abs(xConv) >= 10000)
                return;

            bool bDraw;
            if (bAllowTextOverlap)
            {
                // With overlap allowed, a new pixel column always draws; on a repeated column the
                // counter lets two of every fifty through, so five labels at pixel 120.3 draw the
                // first three and skip the last two.
                bDraw = float.IsNaN(prevTextConvX) || Math.Floor(xConv) != Math.Floor(prevTextConvX);
                if (bDraw)
                    prevTextCounter = 0;
                else
                    bDraw = ((prevTextCounter++ % 50) < 2);
            }
            else
            {
                // Without overlap, a label must be more than one font height from the last drawn
                // one: height 13 and last 100 allow only x < 87 or x > 113.
                bDraw = float.IsNaN(prevTextConvX) || xConv < (prevTextConvX - textFontHeight) || xConv > (prevTextConvX + textFontHeight);
            }


            if (!bDraw)
                return;

            prevTextConvX = xConv;

            if (bHorizontal)
                DrawTextVertical(text, xConv);
            else
                DrawTextHorizontal(text, xConv);
        }

        /// <summary>
        /// Draws at x = textPos; labels near the top, bottom or a segment boundary are moved to
        /// stay inside, and others are centred on position (height 14, position 200 gives y 193).
        /// </summary>
        private void DrawTextHorizontal(string text, float position)
        {
            // text at position min
            if (IsOnEdge(position, 0))
            {
                g.DrawString(text, textFont, sampleBrush, textPos, 0);
                return;
            }

            // text at position max
            if (IsOnEdge(position, xScaler.PixelRange))
            {
                g.DrawString(text, textFont, sampleBrush, textPos, xScaler.PixelRange - textFontHeight);
                return;
            }

            // text at position beginsegment
            if (xScaler.BeginSegmentPixel != 0 && IsOnEdge(position - xScaler.BeginSegmentPixel, 0))
            {
                g.DrawString(text, textFont, sampleBrush, textPos, position);
                return;
            }

            // text at position endsegment
            if (xScaler.EndSegmentPixel != xScaler.PixelRange && xScaler.EndSegmentPixel != 0 && IsOnEdge(position, xScaler.EndSegmentPixel))
            {
                g.DrawString(text, textFont, sampleBrush, textPos, position - textFontHeight);
                return;
            }
            g.DrawString(text, textFont, sampleBrush, textPos, position - textFontHeight / 2);
        }

        /// <summary>
        /// The text is rotated to read bottom to top starting at device y = textPos; after the
        /// transform a local y of v lands at device x position+v.
        /// </summary>
        private void DrawTextVertical(string text, float position)
        {
            GraphicsState state = g.Save();

            g.RotateTransform(-90);
            g.TranslateTransform(position, textPos, MatrixOrder.Append);

            // text at position min
            if (IsOnEdge(position, 0))
            {
                // A local y of -position puts the text's top edge at device x 0.
                g.DrawString(text, textFont, sampleBrush, 0, -position);
                g.Restore(state);
                return;
            }

            // text at position max
            if (IsOnEdge(position, xScaler.PixelRange))
            {
                // Places the text so it ends one font height before PixelRange.
                g.DrawString(text, textFont, sampleBrush, 0, xScaler.PixelRange - position - textFontHeight);
                g.Restore(state);
                return;
            }

            // text at position beginsegment
            if (xScaler.BeginSegmentPixel != 0 && IsOnEdge(position - xScaler.BeginSegmentPixel, 0))
            {
                g.DrawString(text, textFont, sampleBrush, 0, 0);
                g.Restore(state);
                return;
            }

            // text at position endsegment
            if (xScaler.EndSegmentPixel != xScaler.PixelRange && xScaler.EndSegmentPixel != 0 && IsOnEdge(position, xScaler.EndSegmentPixel))
            {
                g.DrawString(text, textFont, sampleBrush, 0, xScaler.EndSegmentPixel - position - textFontHeight);
                g.Restore(state);
                return;
            }

            // Centres the text on the label's x position.
            g.DrawString(text, textFont, sampleBrush, 0, -textFontHeight / 2);
            g.Restore(state);
        }

        /// <summary>
        /// True when position lies within half a font height (integer-halved) of limit: height 14
        /// and limit 0 give true for positions strictly between -7 and 7.
        /// </summary>
        private bool IsOnEdge(float position, int limit)
        {
            return (position + textFontHeight / 2) > limit &&
                (position) < limit + textFontHeight / 2;
        }  
    }
    #endregion line

    #region symbol
    /// <summary>
    /// Draws markers on rising transitions; pen width, single samples and text are ignored.
    /// </summary>
    internal class ChannelPainterSymbol : IChannelPainter
    {
        protected SymbolPainter symbolPainter;
        protected SolidBrush fillBrush;
        protected bool bHorizontal;
        protected Graphics g;
        protected double ax;
        protected double bx;
        /// <summary>
        /// Fixed cross-axis pixel where all markers sit: the midpoint of the two digital levels, so
        /// 40 and 10 give 25.
        /// </summary>
        protected int yPos;
        /// <summary>
        /// Pixel of the last marker; int.MinValue means none yet, so the first marker is never
        /// skipped.
        /// </summary>
        protected int prevXPos;
        protected float textPos;
        protected ChannelRef channel;
        /// <summary>
        /// Set by a value below 0.5, cleared by a gap or by placing a marker.
        /// </summary>
        protected bool bArmed;
        protected int symbolCount;
        /// <summary>
        /// Reversed layouts round pixel positions instead of truncating them, in line with the
        /// rounding parsers.
        /// </summary>
        protected bool bRound;
        private const float PixelLimit = 16384;
        /// <summary>
        /// Marker half size in pixels, giving 8-pixel markers, also used by the SymbolPainter
        /// classes.
        /// </summary>
        public const int HalfWidth = 4;

        public ChannelPainterSymbol(Graphics g, Rectangle clipRect, bool bHorizontal, double ax, double bx)
        {
            this.g = g;
            this.bHorizontal = bHorizontal;
            this.ax = ax;
            this.bx = bx;
        }

        public void BeginChannel(ChannelRef channel, float digYvalLow, float digYvalHigh, float textPos, IGraphPainterIterator iterator)
        {
            GraphManager gm = channel.yAxis.Manager;
            // Takes the midpoint whatever the order of the two levels.
            if (digYvalLow > digYvalHigh)
                yPos = (int)(digYvalHigh + (digYvalLow - digYvalHigh) / 2);
            else
                yPos = (int)(digYvalLow + (digYvalHigh - digYvalLow) / 2);
            this.textPos = textPos;
            this.channel = channel;

            bRound = (gm.LayoutType == LayoutType.RightToLeft || gm.LayoutType == LayoutType.BottomToTop);

            switch (channel.PaintStyle)
            {
                case ChannelPaintStyle.Square:
                    symbolPainter = new SymbolPainterSquare();
                    break;
                case ChannelPaintStyle.Diamond:
                    symbolPainter = new SymbolPainterDiamond();
                    break;
                case ChannelPaintStyle.Circle:
                    symbolPainter = new SymbolPainterCircle();
                    break;
                case ChannelPaintStyle.TriangleUp:
                case ChannelPaintStyle.TriangleDown:
                case ChannelPaintStyle.TriangleLeft:
                case ChannelPaintStyle.TriangleRight:
                    symbolPainter = new SymbolPainterTriangle(channel.PaintStyle, bHorizontal);
                    break;
                default:
                    // Only the marker styles above are valid here; any other style throws.
                    throw new Exception("Unsupported paint style");
            }

            // The painter owns this brush, taken from the table pen's color, and disposes it in
            // EndChannel or on a color change.
            fillBrush = new SolidBrush(gm.Gdi.penChannel[channel.ColorIndex].Color);

            iterator.DrawSingleSamples = false;
            // Shifts the start by the data span of 5 pixels: with ax 0.5 pixels per unit that is
            // 10 units; Abs keeps it positive for negative ax.
            iterator.ShiftStartPoint(Math.Abs(5 / ax));
            bArmed = false;
            symbolCount = 0;
            prevXPos = int.MinValue;
        }

        /// <summary>
        /// All markers gathered for the channel are filled in one call, then the path and brush are
        /// released.
        /// </summary>
        public void EndChannel(ChannelRef channel)
        {
            if (symbolPainter != null)
            {
                if (symbolCount > 0)
                    symbolPainter.Paint(g, fillBrush);
                symbolPainter.Dispose();
                symbolPainter = null;
            }
            if (fillBrush != null)
            {
                fillBrush.Dispose();
                fillBrush = null;
            }
        }

        /// <summary>
        /// Pen width has no effect on markers, so only the color is applied.
        /// </summary>
        public void SetStyle(int colorIndex, int penWidth)
        {
            SetColor(colorIndex);
        }

        public void SetWidth(int penWidth)
        {
        }

        public void SetColor(int colorIndex)
        {
            GdiResources res = channel.yAxis.Graph.gdi;
            int ci = Math.Max(0, Math.Min(res.brushChannel.Length - 1, colorIndex));
            // Returns early when the colors already match, comparing colors rather than brush
            // identity.
            if (fillBrush.Color == res.penChannel[ci].Color)
                return;
            // Markers already added are painted in the old color before the switch, and prevXPos
            // is reset so a marker on the same column can still appear in the new color.
            if (symbolCount > 0)
            {
                symbolPainter.Paint(g, fillBrush);
                symbolPainter.Clear();
                symbolCount = 0;
                prevXPos = int.MinValue;
            }
            fillBrush.Dispose();
            fillBrush = new SolidBrush(res.penChannel[ci].Color);
        }

        /// <summary>
        /// A marker appears only when a value of at least 0.5 follows a value below 0.5: values 0,
        /// 1, 1, 0, 1 give markers at the second and fifth points, and a NaN in between cancels
        /// one.
        /// </summary>
        public void DrawPoint(double x, double y)
        {
            if (DoubleEx.IsNaNOrInfinity(y))
            {
                bArmed = false;
                return;
            }
           
            if (y < 0.5)
            {
                bArmed = true;
                return;
            }

            if (!bArmed)
                return;

            bArmed = false;

            float xPos = (float)(ax *x + bx);
            if (float.IsNaN(xPos))
                return;
            
            xPos = Math.Min(PixelLimit, Math.Max(xPos, -PixelLimit));

            // add the point in device coordinates
            int cx = bRound ? (int)Math.Round(xPos) : (int)xPos;

            // Only one marker per pixel column.
            if (cx == prevXPos)
                return;
            prevXPos = cx;

            // In vertical layout the x position becomes device y.
            if (bHorizontal)
                symbolPainter.AddSymbol(cx, yPos);
            else
                symbolPainter.AddSymbol(yPos, cx);

            ++symbolCount;
        }

        public void DrawSample(double x, double y)
        {
        }

        public void DrawText(double x, string text)
        {
        }
    }

    #endregion symbol
}
