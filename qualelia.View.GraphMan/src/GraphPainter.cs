/*
 * Paints a graph's channels onto a GDI+ Graphics and reduces the resulting points per pixel
 * column. GraphPainter.Paint calls BeginPaint, then BeginChannel, PaintChannel and EndChannel for
 * each channel of each y axis, and ends with EndPaint. PaintChannel hands the channel painter
 * chosen in BeginChannel to an iterator, which pushes points, samples, text and style changes into
 * it. The constructor picks that iterator from the x-axis type: time-based iterators read raw
 * channel data over a clamped range, while length-based ones pull XY data from the axis. The
 * min/max parsers turn a dense run of points into at most four points per column of a PolyLine.
 */
using qualelia.Client.Data;
using qualelia.View.GraphMan.Common;
using System;
using System.Drawing;

namespace qualelia.View.GraphMan
{
	using TimeRange = qualelia.Client.Data.TimeRange;
	/// <summary>
	/// Template for painting one graph: subclasses override the Begin/End hooks, and the iterator
	/// set in the constructor supplies the data.
	/// </summary>
	public abstract class GraphPainter
	{
		protected Graphics g;
		protected Rectangle clipRectangle;
		protected Graph graph;
		protected GraphContent content;
		/// <summary>
		/// Gain and offset stored by SetXScaling. GraphPainterLine passes them to a painter when it
		/// creates one, so they need to be set before Paint.
		/// </summary>
		protected double ax, bx;
		/// <summary>
		/// Copied into the gain/offset x scaler only. The HdLength scaler in GraphPainterLine never
		/// receives these values.
		/// </summary>
		public int BeginSegmentPixel;
		public int EndSegmentPixel;
		/// <summary>
		/// Kept equal to the iterator's XReference by SetXScaling, so x values are measured from
		/// the same origin.
		/// </summary>
		protected long xReference;
		protected IPainter painter;
		/// <summary>
		/// Public so callers can set its ranges, reference and sample flag before Paint.
		/// </summary>
		public IGraphPainterIterator Iterator;
		
		protected virtual bool BeginPaint()
		{
			return true;
		}
		protected virtual void EndPaint()
		{
		}
		/// <summary>
		/// A false result skips both PaintChannel and EndChannel for this channel.
		/// </summary>
		protected virtual bool BeginChannel(ChannelRef pChannel)
		{
			return pChannel.IsVisible;
		}
		/// <summary>
		/// Uses whatever painter BeginChannel left in the field. The iterator state comes from the
		/// last Init call.
		/// </summary>
		protected virtual void PaintChannel(ChannelRef pChannel)
		{
			Iterator.Iterate(painter);
		}
		protected virtual void EndChannel(ChannelRef pChannel)
		{
		}

		protected GraphPainter(GraphContent graphContent, Graphics graphics,
			Rectangle clip)
		{
			content = graphContent;
			graph = graphContent.graph;
			g = graphics;
			clipRectangle = clip;
			// Both length axis types get a dedicated iterator. Every other x axis falls back to
			// the time-based one.
			if (graph.xAxis is PlrLengthAxis)
				Iterator = new GraphPainterIteratorLength(graph);
            else if (graph.xAxis is HdLengthAxis)
                Iterator = new GraphPainterIteratorHdLength(graph);
			else
				Iterator = new GraphPainterIteratorTime(graph);
		}

		/// <summary>
		/// Vector channels are painted only in PLR mode. EndChannel runs only when BeginChannel
		/// returned true.
		/// </summary>
		private void Paint(ChannelRef channelRef,bool bPlr)
		{
            if (!bPlr && channelRef.IsVector) return;
            
            if (BeginChannel(channelRef))
			{
				PaintChannel(channelRef);
				EndChannel(channelRef);
			}
		}
		public void Paint()
		{
			if (BeginPaint())
			{
				// The finally block runs EndPaint even if a channel throws. EndPaint is not
				// reached when BeginPaint returns false.
				try
				{
					
					bool bPlr = graph.manager.PlrMode;
					foreach (YAxis yAxis in graph.yAxises)
					{
						foreach (ChannelRef channelRef in yAxis.channelRefs)
						{
							Paint(channelRef, bPlr);
						}
					}
				}
				finally
				{
					EndPaint();
				}
			}
		}

		public Graphics Graphics
		{
			get { return g; }
		}

		//from model / pixel
		public void SetXScaling(double scaleGain, double scaleOffset, long xRef) 
        {
            ax = scaleGain;
            bx = scaleOffset;
            xReference = xRef;
            // The null check guards the public Iterator field. When it is set, the iterator
            // subtracts the same reference from its x values.
            if (Iterator != null) Iterator.XReference = xRef;
        }
		//from pixel to model
		public void GetXScaling(out double scaleGain, out double scaleOffset) 
        {
            scaleGain = ax;
            scaleOffset = bx;
        }
	}

	/// <summary>
	/// Draws the background and grid, then paints each channel with a line or symbol painter.
	/// Digital channels are stacked in rows that move by one font height per channel.
	/// </summary>
	public class GraphPainterLine : GraphPainter
	{
		/// <summary>
		/// Pixel y of the low and high level of the current digital row. digYheight is the step
		/// subtracted after each digital channel; it is negative in horizontal layout, so the row
		/// values grow there.
		/// </summary>
		protected float digYvalLow,digYvalHigh,digYheight;
		protected bool bDigital;
		protected XAxis xAxis;
		protected bool bHorizontal;
		protected float textPos;

		public GraphPainterLine(GraphContent content, Graphics graphics,
			Rectangle clip) : base(content, graphics, clip)
		{
			xAxis = graph.xAxis;
		}

		protected override bool BeginPaint()
		{
			content.DrawBackground(g);
			content.DrawGridLines(g);
			bHorizontal = graph.manager.IsLayoutHorizontal;
			// Clearing the painter makes the first channel build a new one with the current clip
			// and scaling.
			painter = null;
			float fontHeight = graph.gdi.axisFontSize.Height;
			YAxis yAxis = graph.yAxises[0];
			digYheight = (int)(fontHeight + 0.5);
			if (bHorizontal)
			{
				// Worked example for horizontal layout with PixelRange 400, font height 12 and
				// NrDigital 3: low = (int)(400-36+6+0.5) = 370, high = (int)(362.5) = 362, and the
				// step becomes -12.
				digYvalLow = (int)(yAxis.PixelRange - fontHeight * yAxis.NrDigital + fontHeight / 2 + 0.5);
				digYvalHigh = (int)(yAxis.PixelRange - fontHeight * yAxis.NrDigital + fontHeight / 2 - fontHeight * 2F / 3 + 0.5);
				digYheight *= -1;
				textPos = content.Height - 5;
			}
			else
			{
				// Worked example for vertical layout with the same numbers: low = (int)(36-6+0.5)
				// = 30, high = (int)(36-6+8+0.5) = 38. Each later digital row is 12 pixels lower
				// in value.
				digYvalLow = (int)(fontHeight * yAxis.NrDigital - fontHeight / 2 + 0.5);
				digYvalHigh = (int)(fontHeight * yAxis.NrDigital - fontHeight / 2 + fontHeight * 2F / 3 + 0.5);
				textPos = 5;
			}
			return true;
		}
		/// <summary>
		/// Invisible digital channels still use up their row unless they are drawn on top in
		/// horizontal layout. This keeps the rows of the visible channels in place.
		/// </summary>
		protected override bool BeginChannel(ChannelRef channel)
		{
			if (!channel.IsVisible)
			{
				if (channel.Digital)
				{
					if (!graph.manager.Config.ShowDigitalOnTop || !bHorizontal)
					{
						//shift to next position
						digYvalHigh -= digYheight;
						digYvalLow -= digYheight;
					}
				}
				return false;
			}
			bDigital = channel.Digital;
			// In on-top mode the row is taken from the channel's legend rectangle instead of the
			// running stack. A channel with an empty legend rectangle is skipped.
			if (bHorizontal && bDigital && graph.manager.Config.ShowDigitalOnTop)
			{
				if (channel.rectLegend.IsEmpty)
					return false;
				digYvalLow = channel.rectLegend.Top + GraphLegend.InnerOffset + graph.gdi.axisFontSize.Height;
				digYvalHigh = (int)(digYvalLow - graph.gdi.axisFontSize.Height * 2F / 3 + 0.5);
			}

			// A new painter is made only when the needed type differs from the current one.
			// Consecutive channels of the same kind share one painter and the scaling it was
			// created with.
			switch(channel.PaintStyle)
			{
				case ChannelPaintStyle.SymbolCrossHorizontal:
				case ChannelPaintStyle.SymbolCrossVertical:
				case ChannelPaintStyle.SymbolEllipse:
				case ChannelPaintStyle.SymbolFilledEllipse:
				case ChannelPaintStyle.SymbolPlus:
				case ChannelPaintStyle.SymbolSquare:
				case ChannelPaintStyle.SymbolFilledSquare:
				{
					if (!(painter is ChannelPainterSymbol))
						painter = new ChannelPainterSymbol(g, clipRectangle, bHorizontal, ax, bx);
					break;
				}
				default:
				{
					if (!(painter is ChannelPainterLine))
					{
                        IChannelPainterXScaler scaler;
                        // An HdLength axis gets its own scaler, set up only with its pixel range.
                        // Other axes use the stored gain and offset plus the segment pixels.
                        HdLengthAxis hlAxis = xAxis as HdLengthAxis;

                        if (hlAxis != null)
                        {
                            scaler = new ChannelPainterHdLengthScaler(hlAxis);
                            scaler.PixelRange = hlAxis.PixelRange;
                        }
                        else
                        {
                            scaler = new ChannelPainterXScaler(ax, bx);
                            scaler.PixelRange = xAxis.PixelRange;
                            scaler.BeginSegmentPixel = BeginSegmentPixel;
                            scaler.EndSegmentPixel = EndSegmentPixel;
                        }
						painter = new ChannelPainterLine(g, clipRectangle, bHorizontal, scaler);
					}
					break;
				}
			}
			(painter as IChannelPainter)?.BeginChannel(channel, digYvalLow, digYvalHigh, textPos, Iterator);
			// If Init finds no data, the digital row is consumed the same way as for an invisible
			// channel, and the channel is skipped.
			if (!Iterator.Init(channel, 0))
			{
				if (channel.Digital)
				{
					if (!graph.manager.Config.ShowDigitalOnTop || !bHorizontal)
					{
						//shift to next position
						digYvalHigh -= digYheight;
						digYvalLow -= digYheight;
					}
				}
				return false;
			}
			return true;
		}
		/// <summary>
		/// bDigital was set in BeginChannel. Each painted digital channel moves the row by one
		/// step.
		/// </summary>
		protected override void EndChannel(ChannelRef channel)
		{
			(painter as IChannelPainter)?.EndChannel(channel);
			if (bDigital)
			{
				digYvalHigh -= digYheight;
				digYvalLow -= digYheight;
			}
		}
		protected override void EndPaint()
		{
			painter = null;
		}
	}

	/// <summary>
	/// Time-based iterator. Init reads the intersection of the invalid and hard ranges, widened by
	/// one timebase, and Iterate pushes points with x = (tick - xReference) / 10.0. For example,
	/// tick 12345 with reference 12000 gives 34.5.
	/// </summary>
	public class GraphPainterIteratorTime : IGraphPainterIterator
	{
		protected IChannelDataIterator rawData;
        protected ITextChannelDataIterator textData;
		protected TimeRange invalidRange, hardRange;
		protected Graph graph;
		protected IPainter painter;
		protected bool bDrawSamples;
		protected long xReference;

		// zone data
		protected IChannelDataIterator beginZoneData;
		protected IChannelDataIterator endZoneData;
		/// <summary>
		/// Equal to the dimIndex passed to Init. Zone values are compared against it.
		/// </summary>
		protected int zoneIndex;

        // dynamic styles
        protected IChannelDataIterator colorData;
        protected IChannelDataIterator widthData;

		public GraphPainterIteratorTime(Graph graph)
		{
			this.graph = graph;
		}

        /// <summary>
        /// Moves the begin of the invalid range earlier by xSize*10 ticks, the inverse of the /10.0
        /// scaling. For example, xSize 2.5 moves it by 25 ticks.
        /// </summary>
        public void ShiftStartPoint(double xSize)
        {
			invalidRange.Begin -= (long)(xSize * 10);
		}
		public bool Init(ChannelRef channel,int dimIndex)
		{
			rawData = null;
			textData = null;
            colorData = null;
            widthData = null;
			zoneIndex = dimIndex;

			// Text data is read over the plain intersection, without the timebase widening used
			// for signals.
			if (channel.IsText)
			{
                ITextChannelData textChannelData = channel.GetTextData();
                if (textChannelData == null)
                    return false;
				TimeRange range = new TimeRange(
					Math.Max(invalidRange.Begin, hardRange.Begin),
					Math.Min(invalidRange.End, hardRange.End));
				textData = textChannelData.Read(range);
                // dynamic colors
                IChannelData data = channel.GetDynamicColorData();
                if (data != null)
                {
                    colorData = data.Read(ref range);
                }
                return textData != null;
			}

            IChannelData channelData;
            VectorChannelRef vChannel = channel as VectorChannelRef;
            if (vChannel != null)
                channelData = vChannel.GetData(dimIndex);
            else
                channelData = channel.GetData();

			if (channelData == null)
				return false;

			// Widened by one timebase on each side, then clamped to the hard range. For example,
			// invalid [1000,2000], timebase 100 and hard [0,5000] give [900,2100], so the samples
			// just outside the range are included.
			TimeRange r2 = new TimeRange(
				Math.Max(invalidRange.Begin - channelData.TimebaseL, hardRange.Begin),
				Math.Min(invalidRange.End + channelData.TimebaseL, hardRange.End));

			rawData = channelData.Read(ref r2);
			// Read may narrow r2. An empty result means there is nothing to draw for this channel.
			if (r2.IsEmpty)
				return false;

			// dynamic colors
            IChannelData tsChannelData = channel.GetDynamicColorData();
            if (tsChannelData != null)
            {
				// Working on a copy keeps r2 unchanged for the next read. An empty style read
				// clears the stream, so Iterate falls back to a plainer variant.
				TimeRange r3 = r2;
				colorData = tsChannelData.Read(ref r3);
				if (r3.IsEmpty) colorData = null;
			}

            // dynamic widths
            tsChannelData = channel.GetDynamicWidthData();
            if (tsChannelData != null)
            {
				TimeRange r3 = r2;
				widthData = tsChannelData.Read(ref r3);
				if (r3.IsEmpty) widthData = null;
			}

			// zones 
			Graph2D graph2D = graph as Graph2D;
			if(graph2D != null)
			{
				IChannelData tsBeginZoneData = graph2D.BeginZone?.Data;
				if (tsBeginZoneData != null)
				{
					r2= new TimeRange(
						Math.Max(invalidRange.Begin - tsBeginZoneData.TimebaseL, hardRange.Begin),
						Math.Min(invalidRange.End + tsBeginZoneData.TimebaseL, hardRange.End));
					beginZoneData = tsBeginZoneData.Read(ref r2);
					if (r2.IsEmpty) beginZoneData = null;
				}

				IChannelData tsEndZoneData = graph2D.EndZone?.Data;
				if (tsEndZoneData != null)
				{
					r2= new TimeRange(
						Math.Max(invalidRange.Begin - tsEndZoneData.TimebaseL, hardRange.Begin),
						Math.Min(invalidRange.End + tsEndZoneData.TimebaseL, hardRange.End));
					endZoneData = tsEndZoneData.Read(ref r2);
					if (r2.IsEmpty) endZoneData = null;
				}
			}
			return true;
		}

		/// <summary>
		/// Dispatch in priority order. Zones are honoured only when neither color nor width data is
		/// present, and text supports dynamic color only.
		/// </summary>
		public void Iterate(IPainter painter)
		{
			this.painter = painter;
			if (rawData != null)
			{
				if(colorData != null && widthData != null)
				{
					IterateSignalWithDynamicStyle();
				}
				else if (colorData != null)
				{
					IterateSignalWithDynamicColor();
				}
				else if (widthData != null)
				{
					IterateSignalWithDynamicWidth();
				}
				else if(beginZoneData != null || endZoneData != null)
				{
					IterateSignalWithZones();
				}
				else
				{
					IterateSignal();
				}
			}
			else if (textData != null)
			{
                if (colorData != null)
                    IterateTextWithDynamicColor();
				else
                    IterateText();
			}
		}

		/// <summary>
		/// Two passes over the data: points are walked with NextPoint, then the data is rewound to
		/// firstX and samples are walked with Next.
		/// </summary>
		private void IterateSignal()
		{
			long firstX = rawData.CurrentX;
			while (!rawData.IsEob())
			{
				painter.DrawPoint((rawData.CurrentX - xReference)/10.0, rawData.CurrentDouble);
				rawData.NextPoint();
			}
			if (bDrawSamples)
			{
				rawData.GotoX(firstX);
				while (!rawData.IsEob())
				{
					painter.DrawSample((rawData.CurrentX - xReference) / 10.0, rawData.CurrentDouble);
					rawData.Next();
				}
            }
        }

		/// <summary>
		/// Zone streams follow the signal through NextX. A point whose zoneIndex is below the
		/// begin-zone value or above the end-zone value is sent as NaN. For example, with zoneIndex
		/// 2, a begin value of 3 blanks the point.
		/// </summary>
		private void IterateSignalWithZones()
		{
			long firstX = rawData.CurrentX;
			beginZoneData?.GotoX(firstX);
			endZoneData?.GotoX(firstX);

			while (!rawData.IsEob())
			{
				double currentDouble = rawData.CurrentDouble;
				if(beginZoneData != null)
				{
					beginZoneData.NextX(rawData.CurrentX);
					if(!beginZoneData.IsEob() && zoneIndex < beginZoneData.CurrentDouble)
						currentDouble = Double.NaN;

				}
				if(endZoneData != null)
				{
					endZoneData.NextX(rawData.CurrentX);
					if(!endZoneData.IsEob() && zoneIndex > endZoneData.CurrentDouble)
						currentDouble = Double.NaN;
				}
				painter.DrawPoint((rawData.CurrentX - xReference) / 10.0, currentDouble);
				rawData.NextPoint();
			}
		}

		/// <summary>
		/// Draws points in the current style until nextChangeX. At a change, it draws the point,
		/// sets the new style, and draws the same point again, so the old segment ends where the
		/// new one starts.
		/// </summary>
		private void IterateSignalWithDynamicStyle()
		{
			long firstX = rawData.CurrentX;

			bool bNewColor = true;
			bool bNewWidth = true;

			int curCol = (int)colorData.CurrentDouble;
			int curWdt = (int)widthData.CurrentDouble;
			// The first style comes from the first entries, and the first change position is the
			// earlier of their two x values.
			painter.SetStyle(curCol, curWdt);

			long nextChangeX = Math.Min(colorData.CurrentX, widthData.CurrentX);
			while (!rawData.IsEob())
			{
				// goto begin pretime
				if (rawData.CurrentX < nextChangeX)
				{
					painter.DrawPoint((rawData.CurrentX - xReference) / 10.0, rawData.CurrentDouble);
					rawData.NextPoint();
					continue;
				}
				// A change within one timebase before the current sample snaps to the sample's x.
				// For example, with timebase 10 and the sample at 100, a change at 95 is drawn at
				// 100, while a change at 85 is drawn at 85 with the y of the sample at 100.
				if (nextChangeX > rawData.CurrentX - rawData.Timebase)
					nextChangeX = rawData.CurrentX;
				painter.DrawPoint((nextChangeX - xReference)/10.0, rawData.CurrentDouble);
				painter.SetStyle(curCol, curWdt);
				painter.DrawPoint((nextChangeX - xReference) / 10.0, rawData.CurrentDouble);

				if (bNewColor)
				{
					bNewColor = false;
					colorData.NextPoint();
				}
				if(bNewWidth)
				{
					bNewWidth = false;
					widthData.NextPoint();
				}

				// find next switch
				nextChangeX = Int64.MaxValue;
				while (!colorData.IsEob())
				{
					// Advances the width stream up to the current color x and stops at the first
					// width that differs from the current one.
					while(!widthData.IsEob() && colorData.CurrentX >= widthData.CurrentX)
					{
						if ((int)widthData.CurrentDouble != curWdt)
						{
							bNewWidth = true;
							break;
						}
						widthData.NextPoint();
					}
					bNewColor = !  (colorData.IsEob() || ((int)colorData.CurrentDouble) == curCol);
					// When both change, the earlier change wins and the other flag is cleared so
					// it is found again later. Equal x values apply both changes at once.
					if(bNewColor & bNewWidth)
					{
						if(colorData.CurrentX < widthData.CurrentX)
							bNewWidth = false;
						else if(colorData.CurrentX > widthData.CurrentX)
							bNewColor = false;
						else
						{
							nextChangeX = colorData.CurrentX;
							curCol = (int)colorData.CurrentDouble;
							curWdt = (int)widthData.CurrentDouble;
							break;
						}
					}
					if(bNewColor)
					{
						nextChangeX = colorData.CurrentX;
						curCol = (int)colorData.CurrentDouble;
						break;
					}
					if(bNewWidth)
					{
						nextChangeX = widthData.CurrentX;
						curWdt = (int)widthData.CurrentDouble;
						break;
					}
					colorData.NextPoint();
				}
			}
			// The sample pass looks up the style for each sample with NextX. It applies whichever
			// stream still has data; otherwise the last style stays.
			if (bDrawSamples)
			{
				rawData.GotoX(firstX);
				colorData.GotoX(firstX);
				widthData.GotoX(firstX);
				while (!rawData.IsEob())
				{
					colorData.NextX(rawData.CurrentX);
					widthData.NextX(rawData.CurrentX);
					if(!colorData.IsEob() && !widthData.IsEob())
						painter.SetStyle((int)colorData.CurrentDouble, (int)widthData.CurrentDouble);
					else if(!colorData.IsEob())
						painter.SetColor((int)colorData.CurrentDouble);
					else if(!widthData.IsEob())
						painter.SetWidth((int)widthData.CurrentDouble);
					painter.DrawSample((rawData.CurrentX - xReference)/10.0, rawData.CurrentDouble);
					rawData.Next();
				}
			}
		}

		/// <summary>
		/// Same scheme as the dynamic-style variant, with one stream. Color entries equal to the
		/// current color are skipped while searching for the next switch.
		/// </summary>
		private void IterateSignalWithDynamicColor()
		{
			long firstX = rawData.CurrentX;

			int curCol = (int)colorData.CurrentDouble;
			painter.SetColor(curCol);
			long nextChangeX = colorData.CurrentX;
			while (!rawData.IsEob())
			{
				// goto begin pretime
				if (rawData.CurrentX < nextChangeX)
				{
					painter.DrawPoint((rawData.CurrentX - xReference)/10.0, rawData.CurrentDouble);
					rawData.NextPoint();
					continue;
				}
				if (nextChangeX > rawData.CurrentX - rawData.Timebase)
					nextChangeX = rawData.CurrentX;
				painter.DrawPoint((nextChangeX - xReference)/10.0, rawData.CurrentDouble);
				painter.SetColor(curCol);
				painter.DrawPoint((nextChangeX - xReference)/10.0, rawData.CurrentDouble);
				// find next switch
				colorData.NextPoint();
				nextChangeX = Int64.MaxValue;
				while (!colorData.IsEob())
				{
					if ((int)colorData.CurrentDouble != curCol)
					{
						nextChangeX = colorData.CurrentX;
						curCol = (int)colorData.CurrentDouble;
						break;
					}
					colorData.NextPoint();
				}
			}
			if (bDrawSamples)
			{
				rawData.GotoX(firstX);
				colorData.GotoX(firstX); 
				while (!rawData.IsEob())
				{
					colorData.NextX(rawData.CurrentX);
					if(!colorData.IsEob())
						painter.SetColor((int)colorData.CurrentDouble);
					painter.DrawSample((rawData.CurrentX - xReference)/10.0, rawData.CurrentDouble);
					rawData.Next();
				}
			}
		}
        /// <summary>
        /// Width-only version of the same scheme: the point is drawn twice around SetWidth at each
        /// width change.
        /// </summary>
        private void IterateSignalWithDynamicWidth()
        {
            long firstX = rawData.CurrentX;

            int curWdt = (int)widthData.CurrentDouble;
            painter.SetWidth(curWdt);
			long nextChangeX = widthData.CurrentX;
			while (!rawData.IsEob())
			{
				// goto begin pretime
				if (rawData.CurrentX < nextChangeX)
				{
					painter.DrawPoint((rawData.CurrentX - xReference)/10.0, rawData.CurrentDouble);
					rawData.NextPoint();
					continue;
				}
				if (nextChangeX > rawData.CurrentX - rawData.Timebase)
					nextChangeX = rawData.CurrentX;
				painter.DrawPoint((nextChangeX - xReference)/10.0, rawData.CurrentDouble);
				painter.SetWidth(curWdt);
				painter.DrawPoint((nextChangeX - xReference)/10.0, rawData.CurrentDouble);
				// find next switch
				widthData.NextPoint();
                nextChangeX = Int64.MaxValue;
                while (!widthData.IsEob())
                {
                    if ((int)widthData.CurrentDouble != curWdt)
                    {
                        nextChangeX = widthData.CurrentX;
                        curWdt = (int)widthData.CurrentDouble;
                        break;
                    }
                    widthData.NextPoint();
                }
            }
            if (bDrawSamples)
            {
                rawData.GotoX(firstX);
                widthData.GotoX(firstX);
                while (!rawData.IsEob())
                {
                    widthData.NextX(rawData.CurrentX);
                    if(!widthData.IsEob())
                        painter.SetWidth((int)widthData.CurrentDouble);
                    painter.DrawSample((rawData.CurrentX - xReference)/10.0, rawData.CurrentDouble);
                    rawData.Next();
                }
            }
        }
		
		private void IterateText()
		{
            while (!textData.IsEob())
			{
				painter.DrawText((textData.CurrentX - xReference) / 10.0, textData.CurrentValue);
                textData.Next();
			}
        }
		
        /// <summary>
        /// If the color stream is exhausted, the painter keeps the last color it was given.
        /// </summary>
        private void IterateTextWithDynamicColor()
        {
            while (!textData.IsEob())
            {
                colorData.NextX(textData.CurrentX);
                if (!colorData.IsEob())
                    painter.SetColor((int)colorData.CurrentDouble);
                painter.DrawText((textData.CurrentX - xReference) / 10.0, textData.CurrentValue);
                textData.Next();
            }
        }

        public TimeRange InvalidRange
		{
			get { return invalidRange; }
			set { invalidRange = value; }
		}
		public TimeRange HardRange
		{
			get { return hardRange; }
			set { hardRange = value; }
		}
		public long XReference
		{
			get { return xReference; }
			set { xReference = value; }
		}
		/// <summary>
		/// When true, the signal iterations add a second pass that calls DrawSample for every
		/// sample.
		/// </summary>
		public bool DrawSingleSamples
		{
			get { return bDrawSamples; }
			set { bDrawSamples = value; }
		}
	}

	/// <summary>
	/// Length-based iterator. It gets XY data from the PlrLengthAxis for the hard range begin and
	/// creates an iterator over the XScaleInvalid window. x values are CurrentX - lReference, with
	/// no /10 scaling.
	/// </summary>
	internal class GraphPainterIteratorLength : IGraphPainterIterator
	{
		protected ChannelRef channel;
		protected TimeRange invalidRange, hardRange;
		protected Graph graph;
		protected IPainter painter;
		protected bool bDrawSamples;
		protected long xReference;
		protected double lReference;
		protected double scaleInvalidBegin, scaleInvalidEnd;
		protected IXYDataIterator data;

		public GraphPainterIteratorLength(Graph graph)
		{
			this.graph = graph;
		}

        /// <summary>
        /// Lowers the scale window begin directly in scale units, unlike the time iterator's *10.
        /// </summary>
        public void ShiftStartPoint(double xSize)
        {
            scaleInvalidBegin -= xSize;
		}
		/// <summary>
		/// Returns false when the x axis is not a PlrLengthAxis or the axis has no data for the
		/// channel.
		/// </summary>
		public bool Init(ChannelRef channel,int dimIndex)
		{
			this.channel = channel;
			PlrLengthAxis plrXAxis = graph.xAxis as PlrLengthAxis;
			if (plrXAxis == null)
				return false;
			CachedXYData plrdata = plrXAxis.GetLengthBasedChannelData(channel, HardRange.Begin);
			if(plrdata == null)
				return false;
			data = plrdata.CreateIterator(XScaleInvalidBegin, XScaleInvalidEnd, dimIndex);
			return true;
		}

		/// <summary>
		/// The type checks run in order, so an iterator implementing several interfaces is handled
		/// as text first, then styled, then colored.
		/// </summary>
		public void Iterate(IPainter painter)
		{
			this.painter = painter;
			if(data == null)
				return;
            
			if(data is IXTextDataIterator)
				IterateTextData();
			else if(data is IXYStyledDataIterator)
				IterateSignalDataWithDynamicStyle();
			else if(data is IXYColorDataIterator)
				IterateSignalDataWithDynamicColor();
			else
				IterateSignalData();
		}


		/// <summary>
		/// Digital signals are drawn as steps. On a value change, two points are drawn at the new
		/// x, first with the old y and then with the new y. With lReference 0 and samples
		/// (10,0),(20,0),(30,1), the output is (10,0),(30,0),(30,1), and after Prev the last sample
		/// (30,1) is drawn again to close the final level.
		/// </summary>
		private void IterateSignalData()
		{
            if (data.IsEob())
                return;

            if (channel.Digital)
			{
				double lastY = data.CurrentY;
				painter.DrawPoint(data.CurrentX-lReference, lastY);
                data.Next();
				while (!data.IsEob())
				{
					double currentY = data.CurrentY;
					if (currentY != lastY)
					{
						painter.DrawPoint(data.CurrentX-lReference, lastY);
						painter.DrawPoint(data.CurrentX-lReference, currentY);
						lastY = currentY;
					}
					data.Next();
				}
				data.Prev();
				if (!data.IsEob())
				{
					painter.DrawPoint(data.CurrentX-lReference, data.CurrentY);
				}
			}
			else
			{
				// The do-while loop is valid because the empty case returned earlier.
				do
				{
					painter.DrawPoint(data.CurrentX-lReference, data.CurrentY);
					data.Next();
				} while (!data.IsEob());
			}
        }

		/// <summary>
		/// For digital channels, a color change is drawn at the old level before and after
		/// SetColor, then any level step follows. For analog channels, the point is redrawn after
		/// the color switch so the new color starts there.
		/// </summary>
		private void IterateSignalDataWithDynamicColor()
		{
            if (data.IsEob())
                return;

			IXYColorDataIterator colIt = (IXYColorDataIterator)data;

			int curCol = colIt.CurrentColor;
			painter.SetColor(curCol);
			if (channel.Digital)
			{
                double lastY = data.CurrentY;
                painter.DrawPoint(data.CurrentX - lReference, lastY);
                data.Next();
                while (!data.IsEob())
                {
                    if (colIt.CurrentColor != curCol)
                    {
                        painter.DrawPoint(data.CurrentX - lReference, lastY);
                        curCol = colIt.CurrentColor;
                        painter.SetColor(curCol);
                        painter.DrawPoint(data.CurrentX - lReference, lastY);
                    }
                    double currentY = data.CurrentY;
                    if (currentY != lastY)
                    {
                        painter.DrawPoint(data.CurrentX - lReference, lastY);
                        painter.DrawPoint(data.CurrentX - lReference, currentY);
                        lastY = currentY;
                    }
                    data.Next();
                }
                data.Prev();
                if (!data.IsEob())
                {
                    painter.DrawPoint(data.CurrentX - lReference, data.CurrentY);
                }
            }
			else
			{
				do
				{
					painter.DrawPoint(data.CurrentX-lReference, data.CurrentY);
					if (colIt.CurrentColor != curCol)
					{
						curCol = colIt.CurrentColor;
						painter.SetColor(curCol);
						painter.DrawPoint(data.CurrentX-lReference, data.CurrentY);
					}
					data.Next();
				} while (!data.IsEob());
			}
        }
		/// <summary>
		/// Same as the color variant, with a switch when either the color or the width differs.
		/// </summary>
		private void IterateSignalDataWithDynamicStyle()
		{
            if (data.IsEob())
                return;

			IXYStyledDataIterator colIt = (IXYStyledDataIterator)data;
			int curCol = colIt.CurrentColor;
			int curWdt = colIt.CurrentWidth;
			painter.SetStyle(curCol, curWdt);
			if (channel.Digital)
			{
				double lastY = data.CurrentY;
                painter.DrawPoint(data.CurrentX - lReference, lastY);
                data.Next();
				while (!data.IsEob())
				{
					if (colIt.CurrentColor != curCol ||
						colIt.CurrentWidth != curWdt)
					{
						painter.DrawPoint(data.CurrentX-lReference, lastY);
						curCol = colIt.CurrentColor;
						curWdt = colIt.CurrentWidth;
						painter.SetStyle(curCol, curWdt);
						painter.DrawPoint(data.CurrentX-lReference, lastY);
					}
					double currentY = data.CurrentY;
					if (currentY != lastY)
					{
						painter.DrawPoint(data.CurrentX-lReference, lastY);
						painter.DrawPoint(data.CurrentX-lReference, currentY);
						lastY = currentY;
					}
					data.Next();
				}
				data.Prev();
				if (!data.IsEob())
				{
					painter.DrawPoint(data.CurrentX-lReference, data.CurrentY);
				}
			}
			else
			{
				do
				{
					painter.DrawPoint(data.CurrentX-lReference, data.CurrentY);
					if (colIt.CurrentColor != curCol ||
						colIt.CurrentWidth != curWdt)
					{
						curCol = colIt.CurrentColor;
						curWdt = colIt.CurrentWidth;
						painter.SetStyle(curCol, curWdt);
						painter.DrawPoint(data.CurrentX-lReference, data.CurrentY);
					}
					data.Next();
				} while (!data.IsEob());
			}
        }

		/// <summary>
		/// Text entries carry their own color, which is set before each DrawText.
		/// </summary>
		private void IterateTextData()
		{
			IXTextDataIterator textIt = data as IXTextDataIterator;
			if(textIt == null)
				return;
			while (!textIt.IsEob())
			{
				painter.SetColor(textIt.CurrentColor);
				painter.DrawText(textIt.CurrentX-lReference, textIt.CurrentText);
				textIt.Next();
			}
		}

		public TimeRange InvalidRange
		{
			get { return invalidRange; }
			set { invalidRange = value; }
		}
		public TimeRange HardRange
		{
			get { return hardRange; }
			set { hardRange = value; }
		}
		public long XReference
		{
			get { return xReference; }
			set { xReference = value; }
		}
		/// <summary>
		/// Subtracted from every x value passed to the painter.
		/// </summary>
		public double LReference
		{
			get { return lReference; }
			set { lReference = value; }
		}
		/// <summary>
		/// Init passes XScaleInvalidBegin and XScaleInvalidEnd to CreateIterator. ShiftStartPoint
		/// lowers the begin.
		/// </summary>
		public double XScaleInvalidBegin
		{
			get { return scaleInvalidBegin; }
			set { scaleInvalidBegin = value; }
		}
		public double XScaleInvalidEnd
		{
			get { return scaleInvalidEnd; }
			set { scaleInvalidEnd = value; }
		}
		public bool DrawSingleSamples
		{
			get { return bDrawSamples; }
			set { bDrawSamples = value; }
		}
	}

	#region pixel parser

	/// <summary>
	/// Groups consecutive points by pixel column, which is x truncated to int. For each column it
	/// records the first x and the first, min, max and last y, and writes only the distinct ones to
	/// the line. The output order is begin, min, max, last, whatever order the samples came in.
	/// </summary>
	class HorizontalMinMaxParser : IPixelParser
	{
		protected float minY, maxY, beginY, lastY;
		protected float xVal;
		protected PolyLine line;

		public HorizontalMinMaxParser(qualelia.View.GraphMan.Common.PolyLine line)
		{
			this.line = line;
			Reset();
		}

		public virtual void Reset()
		{
			// Sentinel values: HasData treats minY == MaxValue as empty. Setting xVal to MinValue
			// makes the first Add start a new column.
			minY = beginY = lastY = Single.MaxValue;
			maxY = Single.MinValue;
			xVal = Single.MinValue;
		}
		public virtual void Add(float x, float y)
		{
			// Truncation puts 5.2 and 5.9 in the same column. It also maps both -0.5 and 0.5 to
			// column 0.
			if ((int)x != (int)xVal)
			{
				FlushToLine();
				xVal = x;
				beginY = minY = maxY = lastY = y;
			}
			else
			{
				if (y > maxY) maxY = y;
				if (y < minY) minY = y;
				lastY = y;
			}
		}
		public bool HasData()
		{
			return !(minY == Single.MaxValue);
		}
		/// <summary>
		/// For example, column y values 3,1,7,4 give AddX(x,3,1,7,4), and 1,7 give AddX(x,1,7).
		/// Equal min and max give a single point. State is not cleared here; Add and Reset replace
		/// it.
		/// </summary>
		public virtual void FlushToLine()
		{
			if (HasData())
			{
				if (minY != maxY)
				{
					if (beginY != minY)
					{
						if (lastY != maxY)
							line.AddX(xVal, beginY, minY, maxY, lastY);
						else
							line.AddX(xVal, beginY, minY, maxY);
					}
					else
					{
						if (lastY != maxY)
							line.AddX(xVal, minY, maxY, lastY);
						else
							line.AddX(xVal, minY, maxY);
					}
				}
				else
					line.AddX(xVal, minY);
			}
		}
	}
	/// <summary>
	/// Uses x rounded to the nearest integer as both the column key and the stored x. Math.Round
	/// rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
	/// </summary>
	class HorizontalRoundingMinMaxParser : HorizontalMinMaxParser
	{
		public HorizontalRoundingMinMaxParser(qualelia.View.GraphMan.Common.PolyLine line) : base(line) {}
		public override void Add(float x, float y)
		{
			float newXVal = (float)Math.Round(x);
			if (newXVal != xVal)
			{
				FlushToLine();
				xVal = newXVal;
				beginY = minY = maxY = lastY = y;
			}
			else
			{
				if (y > maxY) maxY = y;
				if (y < minY) minY = y;
				lastY = y;
			}
		}
	}

	/// <summary>
	/// Same column reduction as the horizontal parser, but the values are written with AddY.
	/// </summary>
	class VerticalMinMaxParser : HorizontalMinMaxParser
	{
		public VerticalMinMaxParser(qualelia.View.GraphMan.Common.PolyLine line) : base(line) { }
		public override void FlushToLine()
		{
			if (HasData())
			{
				if (minY != maxY)
				{
					if (beginY != minY)
					{
						if (lastY != maxY)
							line.AddY(xVal, beginY, minY, maxY, lastY);
						else
							line.AddY(xVal, beginY, minY, maxY);
					}
					else
					{
						if (lastY != maxY)
							line.AddY(xVal, minY, maxY, lastY);
						else
							line.AddY(xVal, minY, maxY);
					}
				}
				else
					line.AddY(xVal, minY);
			}
		}
	}
	/// <summary>
	/// Combines the rounding Add with the AddY flush of the vertical parser.
	/// </summary>
	class VerticalRoundingMinMaxParser : VerticalMinMaxParser
	{
		public VerticalRoundingMinMaxParser(qualelia.View.GraphMan.Common.PolyLine line) : base(line) { }
		public override void Add(float x, float y)
		{
			float newXVal = (float)Math.Round(x);
			if (newXVal != xVal)
			{
				FlushToLine();
				xVal = newXVal;
				beginY = minY = maxY = lastY = y;
			}
			else
			{
				if (y > maxY) maxY = y;
				if (y < minY) minY = y;
				lastY = y;
			}
		}
	}
	#endregion
}
