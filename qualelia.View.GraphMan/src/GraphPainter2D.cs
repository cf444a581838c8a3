using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    using DoubleEx = qualelia.View.Utility.DoubleEx;
    /// <summary>
    /// Paints a vector channel as a color map: each zone index becomes a ZChannel row of per-pixel
    /// averages, then rows are blended or filled into a pixel buffer that is drawn as one bitmap.
    /// </summary>
    public class GraphPainter2D : GraphPainter, IPainter
    {
        private readonly bool hasNonEquiData;
        protected XAxis xAxis;
        protected bool bHorizontal;
        private IChannelPainterXScaler xScaler;

        public Rectangle UpdateRect;             // rectangle given by GM

        protected List<ZChannel> zChannels;
        protected ZChannel zChannel;
        private int zChannelZone;                // last zone index fed into zChannel
        protected int[] pixelBuffer;
        protected Rectangle normRect;            // normalized rectangle

        private readonly bool interpolation;
        private int xPrev;
        private double yPrev;

        public GraphPainter2D(GraphContent content, Graphics graphics, Rectangle clip)
          : base(content, graphics, clip)
        {
            xAxis = graph.xAxis;
            bHorizontal = graph.manager.IsLayoutHorizontal;
            painter = this;
            interpolation = true;
            bool hasTraverseChannel = false;
            var g2d = graph as Graph2D;
            if (g2d != null)
            {
                hasTraverseChannel = g2d.HasTraverseChannel;

                if (hasTraverseChannel)
                {
                    var traverseVector = g2d.GetVectorChannel() as Traverse.ITraverseVectorChannelRef;
                    if (traverseVector != null)
                        interpolation = traverseVector.Config.Interpolation;
                }

                // When set, DrawPoint fills gaps with the previous value instead of interpolating,
                // whatever the interpolation flag says.
                hasNonEquiData = g2d.HasNonEquidistantRefs();
            }
        }

        protected override bool BeginPaint()
        {
            // An empty update rectangle would give a zero-length buffer, and DrawPixelBuffer pins
            // element 0, so painting stops here.
            if( UpdateRect.Width == 0 || UpdateRect.Height == 0 )
                return false;

            // In vertical layout X and Y are swapped, so normRect always has the x-axis along
            // Width and the zones along Height.
            if( bHorizontal )
                // normalized rectangle
                normRect = UpdateRect;
            else
                normRect = new Rectangle(UpdateRect.Y, UpdateRect.X, UpdateRect.Height, UpdateRect.Width);

            // create/resize pixelbuffer
            pixelBuffer = new int[UpdateRect.Width * UpdateRect.Height];
            // fill it with back color
            int backColor;
            if (graph.manager.Printing)
                backColor = graph.manager.PrintConfig.ChartColor.ToArgb();
            else
                backColor = graph.manager.Config.BackColor.Colors[0].ToArgb();
            for (int i = 0; i < pixelBuffer.Length; i++)
                pixelBuffer[i] = backColor;

            return true;
        }

        protected override bool BeginChannel(ChannelRef pChannel)
        {
            var hdAxis = xAxis as HdLengthAxis;
            if (hdAxis != null)
            {
                xScaler = new ChannelPainterHdLengthScaler(hdAxis);
                xScaler.PixelRange = hdAxis.PixelRange;
            }
            else
            {
                xScaler = new ChannelPainterXScaler(ax, bx);
                xScaler.PixelRange = xAxis.PixelRange;
                xScaler.BeginSegmentPixel = this.BeginSegmentPixel;
                xScaler.EndSegmentPixel = this.EndSegmentPixel;
            }

            // The scaler is built before the visibility check, so the text channels drawn in
            // EndPaint always have a scaler.
            return pChannel.IsVisible && pChannel.IsVector && pChannel.GetData() != null;
        }

        protected override void PaintChannel(ChannelRef pChannel)
        {
            VectorChannelRef vec = pChannel as VectorChannelRef;
            int dimension = vec.GetDimension();

            zChannels = new List<ZChannel>(dimension);
            // create ZChannels for both edges of vector channel
            zChannel = null;
            YAxis2D yAxis = graph.yAxises[0] as YAxis2D;
            double start = yAxis.FirstZone;
            double width = yAxis.ZoneWidth;
            // Zone range seen on the y-axis, clamped to the vector. With FirstZone 0, width 10,
            // axis 25..62 and 8 elements, zones 2..7 are used; the +1 takes one zone past the
            // visible end so the blend reaches the edge.
            int firstZone = Math.Max(0, (int)((yAxis.X - start) / width));
            int lastZone  = Math.Min(dimension - 1, 1 + (int)((yAxis.Y - start) / width));
            for (int i = firstZone; i <= lastZone; i++)
            {
                int pos = (int)yAxis.ScaleToPixel(start + i * width);

                // position relative to UpdateRect/normRect:
                pos -= normRect.Top;

                // Zones that land on the same pixel row share one ZChannel, so their samples are
                // averaged together.
                if (zChannel == null || zChannel.PixelPosition != pos)
                    zChannels.Add(zChannel = new ZChannel(normRect.Width, pos));
                zChannelZone = i;

                // iterate vector channel and fills the zChannel of the current yAxis
                Iterator.DrawSingleSamples = false;
                // Iterator.Init is given element index i, so each pass feeds one vector element
                // into the current zChannel.
                if( Iterator.Init(vec, i))
                {
                    // NaN here means the first point of a zone gets no gap fill from the previous
                    // zone's last sample.
                    yPrev = Double.NaN;
                    Iterator.Iterate(this);
                }
            }
        }

        protected override void EndChannel(ChannelRef pChannel)
        {
            // Turns the sums into averages; points with Count 0 stay empty and are skipped when
            // the buffer is filled.
            zChannels.ForEach(z => z.Calc());       // ZPoint.Value /= ZPoint.Count

            // fill the pixelbuffer with zChannelData
            FillPixelBuffer();
        }

        private void FillPixelBuffer()
        {
            int offsetIndex1, offsetIndex2;         // offset in PixelBuffer for 2 consec. samples
            // offsetIndex1 steps one zone line and offsetIndex2 one x pixel. Horizontally a line
            // is a buffer row (stride Width); vertically the axes are swapped and a line is a
            // buffer column.
            if(bHorizontal)
            {
                offsetIndex1 = UpdateRect.Width;
                offsetIndex2 = 1;
            }
            else
            {
                offsetIndex1 = 1;
                offsetIndex2 = UpdateRect.Width;
            }

            // getting the colorAxis
            var colorAxis = ((Graph2D)graph).ColorAxis;
            var colorMinY = colorAxis.X;
            // Values are mapped to 0..1 over the color axis; a color axis with X equal to Y gives
            // infinities or NaN.
            var colorDeltaY = colorAxis.Y - colorAxis.X;

            if (zChannels.Count > 1)
            {   // drawing the zones in between the zChannels
                if (interpolation)
                {
                    for (int i = 1; i < zChannels.Count; i++)
                    {   // get the top and bottom zChannels
                        ZChannel top, bottom;
                        // Zone pixel positions may fall as the index rises, so top is always the
                        // one with the smaller row.
                        if( zChannels[i].PixelPosition >= zChannels[i-1].PixelPosition)
                        { top = zChannels[i-1]; bottom = zChannels[i]; }
                        else
                        { top = zChannels[i]; bottom = zChannels[i-1]; }

                        int topPos = top.PixelPosition;
                        int bottomPos = bottom.PixelPosition;
                        int deltaPos = bottomPos - topPos;

                        // is there anything to paint at all?
                        if (topPos >= normRect.Height || bottomPos < 0)
                            continue;

                        // foreach point in the zChannel...
                        for (int z = 0, zLen = top.zPoints.Length; z < zLen; z++)
                        {
                            ZPoint topPoint = top.zPoints[z];
                            // A pixel is painted only when both neighbouring rows have data there;
                            // otherwise the background stays.
                            if (topPoint.Count == 0)
                                continue;
                            double topPointValue = (topPoint.Value - colorMinY) / colorDeltaY;

                            ZPoint bottomPoint = bottom.zPoints[z];
                            if (bottomPoint.Count == 0)
                                continue;
                            double bottomPointValue = (bottomPoint.Value - colorMinY) / colorDeltaY;
                            
                            // draw top point
                            int line = topPos;
                            // might be the first pos to paint is off the top of the normRect (smth below 0)
                            if (line >= 0)
                                pixelBuffer[(line * offsetIndex1) + (z * offsetIndex2)] = colorAxis.GetColor(topPointValue);
                            else
                                line = -1;
                                                        
                            // draw all lines in between
                            double pointAddValue = (double)(bottomPointValue - topPointValue) / deltaPos;

                            // limit the bottom with the size of normRect.height, otherwise bad things happen
                            int topBorder = Math.Min(bottomPos, normRect.Height - 1);

                            // paint all lines in between zChannels (if any)
                            for (line++; line <= topBorder; line++)
                            {
                                double value = topPointValue + (double)((line - topPos) * pointAddValue);
                                pixelBuffer[(line * offsetIndex1) + (z * offsetIndex2)] = colorAxis.GetColor(value);
                            }
                        }
                    }
                }
                else //if not interpolated, fill complete Zone with top value
                {
                    // Each zone is filled with its own value from halfway to one neighbour up to
                    // halfway to the other; the first and last zones reach only their inner half.
                    for (int i = 0; i < zChannels.Count; i++)
                    {   // get the top and bottom zChannels
                        ZChannel top, bottom;
                        if( i == 0)
                        {
                            // The first row has no predecessor, so it pairs with the next row and
                            // takes its value from bottom below.
                            if (zChannels[i].PixelPosition >= zChannels[i + 1].PixelPosition)
                            { top = zChannels[i + 1]; bottom = zChannels[i]; }
                            else
                            { top = zChannels[i]; bottom = zChannels[i + 1]; }
                        } else {
                            if (zChannels[i].PixelPosition >= zChannels[i - 1].PixelPosition)
                            { top = zChannels[i - 1]; bottom = zChannels[i]; }
                            else
                            { top = zChannels[i]; bottom = zChannels[i - 1]; }
                        }


                        //paint a big rect for one zChannel over both ranges
                        int delta = (bottom.PixelPosition - top.PixelPosition) / 2;
                        int topPos;
                        int bottomPos;

                        if (i == 0)
                        { topPos = top.PixelPosition + delta; bottomPos = bottom.PixelPosition; }
                        else if (i == zChannels.Count - 1)
                        { topPos = top.PixelPosition; bottomPos = bottom.PixelPosition - delta; }
                        else
                        { topPos = top.PixelPosition - delta; bottomPos = bottom.PixelPosition - delta; }

                        // is there anything to paint at all?
                        if (topPos >= normRect.Height || bottomPos < 0)
                            continue;

                        //foreach point in zChannel
                        for (int z = 0, zLen = top.zPoints.Length; z < zLen; z++)
                        {
                            ZPoint zPoint;
                            if (i == 0)
                                zPoint = bottom.zPoints[z];
                            else
                                zPoint = top.zPoints[z];
                            if (zPoint.Count == 0)
                                continue;
                            double value = (zPoint.Value - colorMinY) / colorDeltaY;

                            // draw top point
                            int line = topPos;
                            // might be the first pos to paint is off the top of the normRect (smth below 0)
                            if (line >= 0)
                                pixelBuffer[(line * offsetIndex1) + (z * offsetIndex2)] = colorAxis.GetColor(value);
                            else
                                line = -1;

                            // limit the bottom with the size of normRect.height, otherwise bad things happen
                            int bottomBorder = Math.Min(bottomPos, normRect.Height - 1);
                            int color = colorAxis.GetColor(value);
                            // Starts one line below the first line; when that line was above the
                            // rect it was set to -1, so this starts at line 0.
                            int newIndex = ((line + 1) * offsetIndex1) + (z * offsetIndex2);
                            // paint all lines in between zChannels (if any)
                            for (line++; line <= bottomBorder; line++)
                            {
                                pixelBuffer[newIndex] = color;
                                newIndex += offsetIndex1;
                            }
                        }
                    }
                }
            }
            else if (zChannels.Count == 1)
            {   // draw only one zChannel, take the next (not existing) zChannel to be 0
                // get the first zChannel
                ZChannel zChan = zChannels[0];
                YAxis2D yAxis = graph.yAxises[0] as YAxis2D;
                double start = yAxis.FirstZone;
                double width = yAxis.ZoneWidth;
                // The missing next zone is taken to sit one zone width past the drawn zone, giving
                // one zone height to fill.
                int pos = (int)yAxis.ScaleToPixel(start + (zChannelZone + 1.0) * width);

                // position relative to UpdateRect/normRect:
                pos -= normRect.Top;

                // topzone (to be 0 always)
                int top;
                int bottom;

                if (zChan.PixelPosition < pos)
                {
                    top = Math.Max(0, zChan.PixelPosition); 
                    bottom = Math.Min(normRect.Height - 1, pos);
                }
                else
                {
                    top = Math.Max(0, pos); 
                    bottom = Math.Min(normRect.Height - 1, zChan.PixelPosition);
                }

                // is there anything to paint at all?
                // the bottom zone is below the visible normRect
                if (top >= normRect.Height || bottom < 0)
                    return;
                // the height of the visible zone is smaller than 1 line (top and bottom zone are the same line)
                if ((bottom - top) <= 0)
                    return;

                // foreach zPoint in the zChannel...
                for (int z = 0, zLen = zChan.zPoints.Length; z < zLen; z++)
                {
                    ZPoint zPoint = zChan.zPoints[z];
                    if (zPoint.Count == 0)
                        continue;

                    // getting the value for color for the point
                    double value = (zPoint.Value - colorMinY) / colorDeltaY;

                    // just paint all points of zChannel with the color
                    int color = colorAxis.GetColor(value);
                    int newIndex = (top * offsetIndex1) + (z * offsetIndex2);
                    for (int line = top; line <= bottom; line++)
                    {
                        pixelBuffer[newIndex] = color;
                        newIndex += offsetIndex1;
                    }
                }
            }
        }

        protected override void EndPaint()
        {
            DrawPixelBuffer();

            content.DrawGridLines(g);

            DrawTextChannels();
        }

        unsafe private void DrawPixelBuffer()
        {
            // The bitmap wraps the pinned array without copying, so it must be drawn and disposed
            // inside the fixed block. The stride Width*4 fits one int per pixel and the back color
            // is written straight in as premultiplied ARGB.
            fixed (int* ptr = &pixelBuffer[0])
            {
                using (var graphBitmap = new Bitmap(UpdateRect.Width, UpdateRect.Height, UpdateRect.Width * 4, PixelFormat.Format32bppPArgb, new IntPtr(ptr)))
                {
                    g.DrawImage(graphBitmap, UpdateRect);
                }
            }
        }

        protected void DrawTextChannels()
        {
            // Text signals sit 5 pixels from the bottom in horizontal layout and 5 from the left
            // in vertical layout.
            float textPos = bHorizontal ? content.Height - 5 : 5f;
            ChannelPainterLine linePainter = null;
            foreach (ChannelRef channelRef in graph.yAxises[0].channelRefs)
            {
                if (channelRef.IsText && Iterator.Init(channelRef, 0))
                {
                    if (linePainter == null)
                        linePainter = new ChannelPainterLine(g, clipRectangle, bHorizontal, xScaler);
                    linePainter.BeginChannel(channelRef, 0f, 0f, textPos, Iterator);
                    Iterator.Iterate(linePainter);
                    linePainter.EndChannel(channelRef);
                }
            }
        }
        
        /// <summary>
        /// Called by the iterator for each point of the current element. It sums y into the
        /// zChannel pixel at x, rounded to the nearest pixel, and fills the pixels skipped since
        /// the last point.
        /// </summary>
        public void DrawPoint(double x, double y)
        {
            int pos = (int)(xScaler.ToPixel(x) + 0.5f);
            // position relative to UpdateRect / normRect:
            pos -= normRect.Left;

            if (!DoubleEx.IsNaNOrInfinity(y))
            {
                if (pos >= 0)
                {
                    if (!DoubleEx.IsNaNOrInfinity(yPrev) && pos != xPrev)
                    {
                        // check paintings which might be off the edges of the receiving zChannel
                        // total interpolation (meaning between zPoints 0 and zChannel.zPoints.Length in this case) is too perfect of a visualization
                        // because it would show 0 zPoint but the plot wont be available for 0 zPoint since the pos is off bound
                        // so it will interpolate (or fill w/ yPrev in case of !interpolated) from the right-off-bounds zone to entire left side
                        // so therefore there is need for pos interpolation/filling

                        // similar things happen with painting specific interpolation due to pos can be off right edge and
                        // plotting graphics more than 1 zPoint off the right edge bounds

                        // Interim Conclusion: every value at zChannel at pos / (0 to Length) should be available
                        int zPointStart = Math.Max(Math.Min(xPrev + 1, pos + 1), 0);
                        int zPointEnd = Math.Min(Math.Max(xPrev, pos), zChannel.zPoints.Length);

                        if (interpolation && !hasNonEquiData)
                        {
                            // interpolation is turned off for tachoref because zPoints become NaN afterwards

                            // fill the line-segments between the x values

                            // check for 0 divisions
                            if (y == yPrev)
                            {
                                for (int i = zPointStart; i < zPointEnd; i++)
                                {   // fill the gap inbetween
                                    zChannel.zPoints[i].AddValue(y);
                                }
                            }
                            else
                            {
                                // Slope per pixel. Example: yPrev 2 at x 3, y 10 at x 7 gives 2,
                                // so pixel 5 gets 6.
                                var addValue = (double)(y - yPrev) / (pos - xPrev);
                                for (int i = zPointStart; i < zPointEnd; i++)
                                {   // fill the gap inbetween
                                    zChannel.zPoints[i].AddValue(addValue * (i - xPrev) + yPrev);
                                }
                            }
                        }
                        else
                        {   // fill with prev
                            for (int i = zPointStart; i < zPointEnd; i++)
                            {   // fill the gap inbetween with prev
                                zChannel.zPoints[i].AddValue(yPrev);
                            }
                        }
                    }

                    // Points right of the row only feed the gap fill; they are not stored
                    // themselves.
                    if (pos < normRect.Width)
                        // store y-value-position at pos
                        zChannel.zPoints[pos].AddValue(y);
                }
                else if (!DoubleEx.IsNaNOrInfinity(yPrev) && pos != xPrev)
                {
                    // check paintings which might be off the edges of the receiving zChannel
                    // total interpolation (meaning between zPoints 0 and zChannel.zPoints.Length in this case) is too perfect of a visualization
                    // because it would show 0 zPoint but the plot wont be available for 0 zPoint since the pos is off bound
                    // so it will interpolate (or fill w/ yPrev in case of !interpolated) from the right-off-bounds zone to entire left side
                    // so therefore there is need for pos interpolation/filling

                    // similar things happen with painting specific interpolation due to pos can be off right edge and
                    // plotting graphics more than 1 zPoint off the right edge bounds

                    // Interim Conclusion: every value at zChannel at pos / (0 to Length) should be available
                    int zPointStart = Math.Max(Math.Min(xPrev + 1, pos + 1), 0);
                    int zPointEnd = Math.Min(Math.Max(xPrev, pos), zChannel.zPoints.Length);

                    if (interpolation && !hasNonEquiData)
                    {   // interpolation is turned off for tachoref because zPoints become NaN afterwards

                        // fill the line-segments between the x values

                        // check for 0 divisions
                        if (y == yPrev)
                        {
                            for (int i = zPointStart; i < zPointEnd; i++)
                            {   // fill the gap inbetween
                                zChannel.zPoints[i].AddValue(y);
                            }
                        }
                        else
                        {
                            var addValue = (double)(y - yPrev) / (pos - xPrev);
                            for (int i = zPointStart; i < zPointEnd; i++)
                            {   // fill the gap inbetween
                                zChannel.zPoints[i].AddValue(addValue * (i - xPrev) + yPrev);
                            }
                        }
                    }
                    else
                    {   // fill with prev
                        for (int i = zPointStart; i < zPointEnd; i++)
                        {   // fill the gap inbetween with prev
                            zChannel.zPoints[i].AddValue(yPrev);
                        }
                    }
                }
            }

            // Updated even for NaN y, so a NaN breaks the gap fill to the next point.
            xPrev = pos;
            yPrev = y;
        }

        public void DrawSample(double x, double y)
        {
            // not used, we don't care about samples
        }

        public void DrawText(double x, string text)
        {
        }

        public void SetStyle(int colorIndex, int penWidth)
        {
        }

        public void SetWidth(int penWidth)
        {
        }

        public void SetColor(int colorIndex)
        {
        }

        public struct ZPoint
        {
            /// <summary>
            /// Holds a running sum until ZChannel.Calc divides it by Count; after that Value is the
            /// average.
            /// </summary>
            public int Count;
            public double Value;

            public void AddValue(double v)
            {
                Count++;
                Value += v;
            }

            public override string ToString()
            {
                if (Count != 0)
                    return string.Format("Count={0} Value={1}", Count, Value);
                return "-";
            }
        }

        /// <summary>
        /// One output row at a pixel line relative to normRect, with one ZPoint for each x pixel.
        /// </summary>
        public class ZChannel
        {
            public int PixelPosition;

            public ZPoint[] zPoints;

            public ZChannel(int dimension, int pixelPos)
            {
                PixelPosition = pixelPos;
                zPoints = new ZPoint[dimension];
            }

            public void Calc()
            {   // finalize z channel
                for (int i = 0; i < zPoints.Length; i++)
                {
                    if (zPoints[i].Count > 0)
                        zPoints[i].Value /= zPoints[i].Count;
                }
            }
        }
    }
}
