/*
 * Draws one graph's plotting area, and an optional strip of signal bars, as a Windows Forms
 * control; it also turns mouse and drag-drop input into zooming, marker dragging, legend actions
 * and panning. UpdateLayout places the control from the owning Graph's rectangles, and a resize
 * rebuilds the background brush and recomputes InvalidPixels, the margin added to every repainted
 * strip. New data arrives through UpdateContent, which scrolls the pixels, or through UpdateRange,
 * which invalidates a rectangle. Both fill scrollRects just before a synchronous Update(), so
 * PaintInternal redraws only those strips, split per x-axis segment when the axis is segmented.
 * Mouse handlers share zoom and marker-drag state, and mouse enter and leave register the control
 * as the manager's wheel handler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using qualelia.Client.Win32;
using qualelia.Logging;
using qualelia.Utility;
using qualelia.View.GraphMan.Common;
using qualelia.View.Utility;
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
	using User32 = qualelia.Client.Win32.User32;
	using TimeRange = qualelia.Client.Data.TimeRange;
	/// <summary>
	/// Child control that a Graph places inside its GraphManager; as an IMouseWheelHandler it
	/// receives wheel input that the manager forwards while the pointer is over it.
	/// </summary>
	public class GraphContent : CustomPrintControlChild, IMouseWheelHandler
	{
		/// <summary>
		/// Strips to repaint, filled by UpdateRange, UpdateContent and ConvertRegionToRectangles
		/// right before a synchronous Update() and cleared afterwards; PaintInternal limits signal
		/// drawing to them when their bounds match the paint clip.
		/// </summary>
		internal List<Rectangle> scrollRects;
		protected int nr;
		/// <summary>
		/// Extra pixels added on the data side of every invalidated strip, so a line, shape or text
		/// joining the previous point to the new one is redrawn in full; CalculateInvalidPixels
		/// recomputes it on each resize.
		/// </summary>
		protected int InvalidPixels = 1;
		/// <summary>
		/// Holds either the manager's shared brushInnerRect or a gradient brush built by
		/// UpdateGdiResources.
		/// </summary>
		protected Brush backBrush;

		protected Graph _graph;
		private readonly Cursor defaultCursor;
		/// <summary>
		/// Bar and inner rectangles are in this control's client coordinates; _rectBars stays empty
		/// while signal bars are hidden.
		/// </summary>
		protected Rectangle _rectBars = new Rectangle(0, 0, 0, 0);
		protected Rectangle _rectInner = new Rectangle(0, 0, 0, 0);

		public Graph graph
		{ get { return _graph; } }

		public GraphManager manager
		{ get { return graph.manager; } }

		public GdiResources gdi
		{ get { return graph.gdi; } }

		public bool ShowFrame
		{
			get
			{
				return graph.ShowFrame;
			}
		}

		/// <summary>
		/// Pixel distance from dragMarker to coupledDragMarker, captured when Shift first couples
		/// them, so the partner follows at a constant offset.
		/// </summary>
		protected int coupledDragMarkerDistance = int.MaxValue;

		#region Construction/Destruction

		public GraphContent(Graph graph)
			: base(graph.manager)
		{
			nr = graph.Nr;
			_graph = graph;
			scrollRects = new List<Rectangle>(2);
			// AllPaintingInWmPaint with DoubleBuffer lets background and signals be painted in one
			// buffered OnPaint pass, and ResizeRedraw repaints everything after a size change.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			AllowDrop = true;
			// Width and Height are the initial control size at this point; UpdateLayout later
			// replaces both rectangles with the graph's real layout.
			rectInner = new Rectangle(0, 0, Width, Height);
			rectBars = new Rectangle(0, 0, 0, 0);
			defaultCursor = QualeliaCursors.BlackCross;
			Cursor = defaultCursor;
		}

		/// <summary>
		/// The wheel registration is cleared only while it still points to this control, so another
		/// GraphContent that has taken it over keeps it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// unregister from mouse wheel handling
				if (_graph?.manager != null && _graph.manager.MouseWheelHandler == this)
				{
					_graph.manager.MouseWheelHandler = null;
				}
				_graph = null;
			}
			base.Dispose(disposing);
		}

		#endregion

		public Rectangle rectBars
		{
			get { return _rectBars; }
			set { _rectBars = value; }
		}

		public Rectangle rectInner
		{
			get { return _rectInner; }
			set { _rectInner = value; }
		}

		/// <summary>
		/// With signal bars, the control covers the union of the graph's inner and bar rectangles,
		/// and both are shifted into local coordinates. Example: inner (100,20,400,300) and bars
		/// (80,20,20,300) give bounds (80,20,420,300), local inner (20,0,400,300) and local bars
		/// (0,0,20,300). Without bars, the control covers only the inner rectangle, placed at the
		/// local origin.
		/// </summary>
		public void UpdateLayout()
		{
			if (manager.Config.ShowSignalBars)
			{
				_rectInner = graph.rectInner;
				_rectBars = graph.rectBars;
				Rectangle rect = Rectangle.Union(_rectInner, _rectBars);

				_rectInner.Offset(-rect.X, -rect.Y);
				_rectBars.Offset(-rect.X, -rect.Y);
				Bounds = rect;
			}
			else
			{
				Rectangle rect = graph.rectInner;
				_rectInner = new Rectangle(0, 0, rect.Width, rect.Height);
				_rectBars = new Rectangle(0, 0, 0, 0);
				Bounds = rect;
			}
		}

		/// <summary>
		/// Uses the manager's shared brush when one exists, and also when the control has zero
		/// size, because a LinearGradientBrush cannot be built on an empty rectangle. Otherwise it
		/// builds a gradient over the client area, grown by one pixel. The stops come from
		/// colorInnerRect, which replaces the two White end colors. The angle is -90 degrees in
		/// horizontal layouts, so the gradient runs vertically.
		/// </summary>
		public virtual void UpdateGdiResources()
		{
			if (manager.Gdi.brushInnerRect != null || Width == 0 || Height == 0)
			{
				backBrush = manager.Gdi.brushInnerRect;
				return;
			}

			float angle = _graph.manager.IsLayoutHorizontal ? -90 : 0;
			Rectangle backRect = ClientRectangle;
			backRect.Inflate(1, 1);
			LinearGradientBrush b = new LinearGradientBrush(backRect,
				Color.White, Color.White, angle);
			b.InterpolationColors = manager.Gdi.colorInnerRect;
			// The previous gradient brush is disposed before it is replaced, so repeated resizes
			// do not accumulate GDI brushes.
			if (backBrush is LinearGradientBrush) backBrush.Dispose();
			backBrush = b;
		}

		/// <summary>
		/// The gradient depends on the client size and the margin depends on the x scaling, so both
		/// are refreshed before the base class raises Resize.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			UpdateGdiResources();
			CalculateInvalidPixels();
			base.OnResize(e);
		}

		/// <summary>
		/// Every branch only raises the starting margin of 1. For a PlrLengthAxis the margin is at
		/// least 2. A text channel raises it to the font height, plus 10% per pen-width step above
		/// 1: a 13 px font at pen width 3 gives ceil(13*1.2) = 16. A paint style beyond Lines
		/// raises it to at least 5. On numeric axes it is two sample intervals in pixels, plus 1.
		/// </summary>
		public void CalculateInvalidPixels()
		{
			InvalidPixels = 1;

			XAxis xAxis = graph.xAxis;
			if (xAxis is PlrLengthAxis)
			{
				// laengenachse
				InvalidPixels = 2;

				foreach (YAxis yAxis in graph.yAxises)
				{
					foreach (ChannelRef channel in yAxis.channelRefs)
					{
						if (channel.IsText)
						{
							// text channel
							if (channel.PenWidth == 1)
							{
								InvalidPixels = Math.Max(gdi.fontText.Height, InvalidPixels);
							}
							else
							{
								InvalidPixels = Math.Max((int)Math.Ceiling(gdi.fontText.Height * (1 + (channel.PenWidth - 1) * 0.1)), InvalidPixels);
							}
						}
						else if (channel.PaintStyle > PaintStyle.Lines)
						{
							InvalidPixels = Math.Max(5, InvalidPixels);
						}
					}
				}
			}
			else
			{
				// number axis
				double gain, offset;
				// Gain converts x-axis units to pixels, so a data interval times gain gives its
				// width in pixels.
				xAxis.GetScalingFactors(out gain, out offset);
				// For a TimeAxis the gain is divided by 10 and made positive before it scales the
				// time base.
				if (xAxis is TimeAxis) gain = Math.Abs(gain / 10);

				foreach (var yAxis in graph.yAxises)
				{
					foreach (ChannelRef channel in yAxis.channelRefs)
					{
						IChannelData data = channel.GetData();
						double invalidPixels;
						if (data != null)
						{
							if (data is HdLengthChannelData lengthData)
							{
								// Length channels use their length base as the sample spacing
								// instead of a time base.
								invalidPixels = 2 * lengthData.Lengthbase * gain;
							}
							else if (data is INonEquidistantChannelData)
							{
								// For non-equidistant data the margin is the pixel span from the
								// channel's current event to the end of the available data; text
								// channels use the font-based height instead.
								invalidPixels = channel.IsText ?
								CalculateInvalidTextPixels(channel) :
								xAxis.TimestampToPixel(data.AvailableTimeRange.End) - xAxis.TimestampToPixel(channel.currentEventTimeStamp);
							}
							else
							{
								// compute number of pixels on X-axis from a single data point 
								// (i.e. the time interval between 2 data points) + 1(confusing?)
								invalidPixels = 2.0 * data.TimebaseL * gain;
							}

							// Truncates and then adds 1, so 9.6 becomes 10; Math.Max keeps the
							// largest margin over all channels. Example: timebase 100 and gain
							// 0.05 give 2*100*0.05 = 10, so the margin is 11.
							InvalidPixels = Math.Max((int)(invalidPixels + 1), InvalidPixels);
							if (channel.PaintStyle > PaintStyle.Lines) InvalidPixels = Math.Max(5, InvalidPixels);
						}
						else if (channel.IsText)
						{
							// text channel
							InvalidPixels = CalculateInvalidTextPixels(channel);
						}
					}
				}
			}


			// LeftToRight and TopToBottom layouts get one more pixel on top of the computed
			// margin.
			if (graph.manager.LayoutType == LayoutType.LeftToRight || graph.manager.LayoutType == LayoutType.TopToBottom)
			{
				InvalidPixels++;
			}
		}

		/// <summary>
		/// Font-height margin for a text channel, grown 10% per pen-width step above 1 and never
		/// smaller than the current InvalidPixels.
		/// </summary>
		private int CalculateInvalidTextPixels(ChannelRef channel)
		{
			if (channel.PenWidth != 1)
			{
				return Math.Max((int)Math.Ceiling(gdi.fontText.Height * (1 + (channel.PenWidth - 1) * 0.1)), InvalidPixels);

			}
			return Math.Max(gdi.fontText.Height, InvalidPixels);
		}

		/// <summary>
		/// Draws a line across rectInner at each division's Pos, measured from rectInner.Top. Minor
		/// divisions use the lighter pen and are drawn only when bDrawMinor is set; Right - 1 keeps
		/// the line inside the inner rectangle.
		/// </summary>
		protected void DrawHorizontalGrid(Graphics g, Axis axis, bool bDrawMinor)
		{
			AxisLayout layout = axis.layout;
			if (layout == null || layout.divisions == null)
				return;

			foreach (Scale.Division division in axis.layout.divisions)
			{
				if (division.Minor)
				{
					if (bDrawMinor)
						g.DrawLine(gdi.penGridMinor, rectInner.Left, rectInner.Top + division.Pos,
							rectInner.Right - 1, rectInner.Top + division.Pos);
					continue;
				}
				g.DrawLine(gdi.penGrid, rectInner.Left, rectInner.Top + division.Pos,
					rectInner.Right - 1, rectInner.Top + division.Pos);
			}
		}

		/// <summary>
		/// Vertical counterpart of DrawHorizontalGrid. Each line is drawn inside its own try, so a
		/// failing division is logged with its coordinates and the remaining lines are still drawn.
		/// </summary>
		protected void DrawVerticalGrid(Graphics g, Axis axis, bool bDrawMinor)
		{
			AxisLayout layout = axis.layout;
			if (layout == null || layout.divisions == null)
				return;

			foreach (Scale.Division division in axis.layout.divisions)
			{
				try
				{
					if (division.Minor)
					{
						if (bDrawMinor)
							g.DrawLine(gdi.penGridMinor, rectInner.Left + division.Pos, rectInner.Top,
								rectInner.Left + division.Pos, rectInner.Bottom - 1);
						continue;
					}
					g.DrawLine(gdi.penGrid, rectInner.Left + division.Pos, rectInner.Top,
						rectInner.Left + division.Pos, rectInner.Bottom - 1);
				}
				catch (Exception e)
				{
					garroVik.DebugFormat("Error in DrawVerticalGrid: {0}", e);
					garroVik.DebugFormat("x1={0},y1={1},x2={2},y2={3}",
						rectInner.Left + division.Pos, rectInner.Top,
						rectInner.Left + division.Pos, rectInner.Bottom - 1);
				}
			}
		}

		/// <summary>
		/// The brush is created on first use. If filling throws ArgumentException, the brush is
		/// rebuilt and the fill retried once; a second failure propagates to the caller.
		/// </summary>
		public void DrawBackground(Graphics g)
		{
			if (backBrush == null) UpdateGdiResources();

			try
			{
				g.FillRectangle(backBrush, new Rectangle(0, 0, Width, Height));
			}
			catch (System.ArgumentException)  // The brush is associated with an image
			{
				UpdateGdiResources();
				g.FillRectangle(backBrush, new Rectangle(0, 0, Width, Height));
			}
		}

		/// <summary>
		/// In horizontal layouts the first y axis gives horizontal lines and the x axis gives
		/// vertical lines; vertical layouts swap the two. Minor lines are never drawn for the x
		/// axis. The code indexes yAxises[0], so at least one y axis must exist.
		/// </summary>
		public void DrawGridLines(Graphics g)
		{
			if (!manager.Config.ShowGridLines) return;
			HdLengthAxis xAxis = manager.XAxis as HdLengthAxis;
			GraphicsState gState = null;
			// For an HdLengthAxis the graphics state is saved before the axis excludes its clip
			// area and restored afterwards, so the exclusion does not carry over into later
			// drawing.
			if (xAxis != null)
			{
				// exclude HDLengthAxis.pixelOriginL + recording port
				gState = g.Save();
				xAxis.ExcludeClip(g);
			}

			if (manager.IsLayoutHorizontal)
			{
				DrawHorizontalGrid(g, graph.yAxises[0], graph.yAxises[0].Config.ShowMinorTickGridLines);
				DrawVerticalGrid(g, graph.xAxis, false);
			}
			else
			{
				DrawVerticalGrid(g, graph.yAxises[0], graph.yAxises[0].Config.ShowMinorTickGridLines);
				DrawHorizontalGrid(g, graph.xAxis, false);
			}

			if (xAxis != null) g.Restore(gState);
		}

		/// <summary>
		/// Skips empty rectangles and a hidden manager. GetUpdateRect is queried before Invalidate
		/// to learn whether a paint was already pending. The rectangle then grows by InvalidPixels
		/// toward the older data: with RightToLeft, (100,0,10,200) and a margin of 4 it becomes
		/// (96,0,14,200).
		/// </summary>
		public void UpdateRange(Rectangle invRect)
		{
			if (invRect.Width == 0 || invRect.Height == 0)
				return;

			if (graph.manager.Hidden)
			{
				return;
			}

			RECT rcUpdate = new RECT();
			bool ret = User32.GetUpdateRect(Handle, ref rcUpdate, false);

			switch (_graph.manager.LayoutType)
			{
				case LayoutType.RightToLeft:
					invRect.X -= InvalidPixels;
					invRect.Width += InvalidPixels;
					break;
				case LayoutType.LeftToRight:
					invRect.Width += InvalidPixels;
					break;
				case LayoutType.TopToBottom:
					invRect.Height += InvalidPixels;
					break;
				case LayoutType.BottomToTop:
					invRect.Y -= InvalidPixels;
					invRect.Height += InvalidPixels;
					break;
				default:
					break;
			}
			Invalidate(invRect);

			// when an update areas already exists, OnPaint will update also the bars
			if (!ret && rectBars.Width != 0 && rectBars.Height != 0)
			{
				scrollRects.Clear();
				scrollRects.Add(invRect);
				Invalidate(rectBars);
				Update();
				scrollRects.Clear();
			}
		}

		/// <summary>
		/// Moves the existing pixels by deltaPixels in the layout direction, so only the newly
		/// exposed strip needs drawing. It does a full Invalidate instead when the shift exceeds
		/// the width, or when a paint is already pending, because scrolling would move pixels that
		/// are about to be redrawn anyway.
		/// </summary>
		public void UpdateContent(int deltaPixels)
		{
			if (deltaPixels <= 0)
			{
				return;
			}

			if (_graph.manager.Hidden)
			{
				return;
			}

			if (Math.Abs(deltaPixels) > Width)
			{	// it's worse than a Refresh
				Invalidate();
				return;
			}

			RECT rcUpdate = new RECT();
			bool ret = User32.GetUpdateRect(Handle, ref rcUpdate, false);

			if (ret)
			{	// it's worse than a Refresh
				Invalidate();
				return;
			}

			// RightToLeft moves content left and BottomToTop moves it up, so the new strip appears
			// on the trailing side; the other two layouts move content right or down.
			int dx = 0, dy = 0;
			switch (_graph.manager.LayoutType)
			{
				case LayoutType.RightToLeft:
					dx = -deltaPixels;
					dy = 0;
					break;
				case LayoutType.LeftToRight:
					dx = deltaPixels;
					dy = 0;
					break;
				case LayoutType.TopToBottom:
					dx = 0;
					dy = deltaPixels;
					break;
				case LayoutType.BottomToTop:
					dx = 0;
					dy = -deltaPixels;
					break;
				default:
					break;
			}

			// Scroll and clip rectangles are both rectInner, so the bar strip is never moved by
			// the scroll.
			RECT rcScroll = rectInner;
			RECT rcClip = rectInner;
			RECT rcInvalid = rectInner;
			// ScrollWindowEx reports the uncovered area through a native region handle. The
			// Graphics object is needed only for GetHrgn, and the handle is deleted in the finally
			// block.
			Region rgnUpdate = new Region(rectInner);
			Graphics g = CreateGraphics();
			IntPtr hRgn = rgnUpdate.GetHrgn(g);
			g.Dispose();

			try
			{
				// With flags 0 the window does not invalidate anything itself; hRgn receives the
				// uncovered region and rcInvalid its bounding rectangle. NULLREGION or ERROR
				// leaves nothing to repaint.
				RegionType rType = User32.ScrollWindowEx(Handle, dx, dy, ref rcScroll, ref rcClip, hRgn, ref rcInvalid, 0);
				if (rType == RegionType.NULLREGION || rType == RegionType.ERROR)
				{
					return;
				}

				// The bars show values at the newest position, so they are repainted on every
				// scroll.
				if (rectBars.Width > 0) Invalidate(rectBars);

				scrollRects.Clear();
				// A complex uncovered region is split into merged rectangles; a simple one is
				// handled by widening rcInvalid below.
				if (rType == RegionType.COMPLEXREGION)
				{
					ConvertRegionToRectangles(rType, hRgn);
				}

				if (scrollRects.Count > 0)
				{
					for (int i = 0; i < scrollRects.Count; i++)
					{
						Invalidate(scrollRects[i]);
					}
					Update();
					scrollRects.Clear();
					return;
				}
				InvalidateUpdateRectangle(rcInvalid);

				// Graphs with text channels also repaint an InvalidPixels-wide strip at the far
				// end of the scroll area.
				if (_graph.HasTextChannelRefs())
					InvalidateOppositeRectangle(rcScroll);
				Update();
				scrollRects.Clear();
			}
			finally // avoid memory leaks
			{
				Gdi32.DeleteObject(hRgn);
				rgnUpdate.Dispose();
			}
		}

		/// <summary>
		/// Widens the uncovered rectangle by InvalidPixels into the scrolled content. Example: with
		/// RightToLeft, left 390 and a margin of 4, left becomes 386. It is recorded in scrollRects
		/// so the paint is limited to it.
		/// </summary>
		private void InvalidateUpdateRectangle(RECT rectUpdate)
		{
			switch (_graph.manager.LayoutType)
			{
				case LayoutType.RightToLeft:
					rectUpdate.left -= InvalidPixels;
					break;
				case LayoutType.LeftToRight:
					rectUpdate.right += InvalidPixels;
					break;
				case LayoutType.TopToBottom:
					rectUpdate.bottom += InvalidPixels;
					break;
				case LayoutType.BottomToTop:	// this causes flickering
					rectUpdate.top -= InvalidPixels;
					break;
				default:
					break;
			}
			scrollRects.Add(rectUpdate);
			Invalidate(rectUpdate);
		}

		/// <summary>
		/// Builds an InvalidPixels-wide strip along the edge of the scroll area opposite to where
		/// new data enters. Example: with RightToLeft and left edge 0, the strip spans 0 to
		/// InvalidPixels.
		/// </summary>
		private void InvalidateOppositeRectangle(RECT rectScroll)
		{
			RECT rectOpposite = rectScroll;
			switch (_graph.manager.LayoutType)
			{
				case LayoutType.RightToLeft:
					rectOpposite.right = rectScroll.left + InvalidPixels;
					break;
				case LayoutType.LeftToRight:
					rectOpposite.left = rectScroll.right - InvalidPixels;
					break;
				case LayoutType.TopToBottom:
					rectOpposite.top = rectScroll.bottom - InvalidPixels;
					break;
				case LayoutType.BottomToTop:
					rectOpposite.bottom = rectScroll.top + InvalidPixels;
					break;
				default:
					break;
			}
			scrollRects.Add(rectOpposite);
			Invalidate(rectOpposite);
		}

		/// <summary>
		/// The first GetRegionData call, with a zero size, returns the required buffer size. The
		/// second call fills a header followed by nCount RECTs, which start dwSize bytes in.
		/// Horizontal layouts merge rectangles whose left edges lie within HOR_TOLERANCE (lefts 300
		/// and 303 merge, 300 and 310 do not). Vertical layouts merge a rectangle whose top lies
		/// near an existing bottom. Each result is then widened by InvalidPixels like a single
		/// strip. This method is only called for complex regions, so the buffer is not empty.
		/// </summary>
		protected unsafe void ConvertRegionToRectangles(RegionType rType, IntPtr hRgn)
		{
			RectList list = new RectList();

			int maxSize = Gdi32.GetRegionData(hRgn, 0, IntPtr.Zero);
			byte[] arr = new byte[maxSize];

			fixed (byte* pData = &arr[0])
			{
				Gdi32.GetRegionData(hRgn, maxSize, new IntPtr(pData));

				RGNDATAHEADER* rgnData = (RGNDATAHEADER*)pData;
				int count = rgnData->nCount;

				RECT* rect = (RECT*)(pData + rgnData->dwSize);
				// The first rectangle seeds the list, which is why both loops start at index 1 and
				// advance the pointer before reading.
				list.Add(*rect);

				if (graph.manager.IsLayoutHorizontal)
				{
					// group by x
					for (int i = 1; i < count; i++)
					{
						rect++;
						bool bFound = false;
						RECT rTemp = *rect;
						// Merging takes the first matching entry and grows it to the union of both
						// rectangles.
						for (int j = 0; j < list.Count; j++)
						{
							RECT rect2 = list[j];
							if (Math.Abs(rTemp.left - rect2.left) < HOR_TOLERANCE)
							{
								rect2.left = Math.Min(rect2.left, rTemp.left);
								rect2.top = Math.Min(rect2.top, rTemp.top);
								rect2.right = Math.Max(rect2.right, rTemp.right);
								rect2.bottom = Math.Max(rect2.bottom, rTemp.bottom);
								bFound = true;
								list[j] = rect2;
								break;
							}
						}
						if (!bFound)
						{
							list.Add(rTemp);
						}
					}
				}
				else
				{
					for (int i = 1; i < count; i++)
					{
						rect++;
						bool bFound = false;
						RECT rTemp = *rect;
						for (int j = 0; j < list.Count; j++)
						{
							RECT rect2 = list[j];
							if (Math.Abs(rTemp.top - rect2.bottom) < VER_TOLERANCE)
							{
								rect2.left = Math.Min(rect2.left, rTemp.left);
								rect2.top = Math.Min(rect2.top, rTemp.top);
								rect2.right = Math.Max(rect2.right, rTemp.right);
								rect2.bottom = Math.Max(rect2.bottom, rTemp.bottom);
								bFound = true;
								list[j] = rect2;
								break;
							}
						}
						if (!bFound)
						{
							list.Add(rTemp);
						}
					}
				}
			}

			switch (_graph.manager.LayoutType)
			{
				case LayoutType.RightToLeft:
					for (int i = 0; i < list.Count; i++)
					{
						RECT rect = list[i];
						rect.left -= InvalidPixels;
						scrollRects.Add(rect);
					}
					break;
				case LayoutType.LeftToRight:
					for (int i = 0; i < list.Count; i++)
					{
						RECT rect = list[i];
						rect.right += InvalidPixels;
						scrollRects.Add(rect);
					}
					break;
				case LayoutType.TopToBottom:
					for (int i = 0; i < list.Count; i++)
					{
						RECT rect = list[i];
						rect.bottom += InvalidPixels;
						scrollRects.Add(rect);
					}
					break;
				case LayoutType.BottomToTop:	// this causes flickering
					for (int i = 0; i < list.Count; i++)
					{
						RECT rect = list[i];
						rect.top -= InvalidPixels;
						scrollRects.Add(rect);
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Bounding box of all pending strips plus any non-empty bar rectangle. PaintInternal calls
		/// it only while scrollRects is non-empty, so the int.MaxValue and int.MinValue start
		/// values are always replaced.
		/// </summary>
		protected Rectangle GetBoundsScrollRects()
		{
			int x1 = int.MaxValue, x2 = int.MaxValue, x3 = int.MinValue, x4 = int.MinValue;

			for (int i = 0; i < scrollRects.Count; i++)
			{
				x1 = Math.Min(x1, scrollRects[i].Left);
				x2 = Math.Min(x2, scrollRects[i].Top);
				x3 = Math.Max(x3, scrollRects[i].Right);
				x4 = Math.Max(x4, scrollRects[i].Bottom);
			}

			// don't forget the segment bar!
			if (rectBars.Width != 0 && rectBars.Height != 0)
			{
				x1 = Math.Min(x1, rectBars.Left);
				x2 = Math.Min(x2, rectBars.Top);
				x3 = Math.Max(x3, rectBars.Right);
				x4 = Math.Max(x4, rectBars.Bottom);
			}

			return new Rectangle(x1, x2, x3 - x1, x4 - x2);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			PaintInternal(e);
		}

		/// <summary>
		/// Paints nothing for an invisible graph or one without y axes. A clip equal to rectBars
		/// means only the bars were invalidated, so signals are skipped. A clip equal to the
		/// pending strips' bounds means only those strips are drawn; otherwise the whole clip
		/// counts as one strip.
		/// </summary>
		protected void PaintInternal(PaintEventArgs e)
		{
			if (!_graph.Visible || _graph.yAxises.Count == 0)
			{
				return;
			}

			// DrawSignals replaces Graphics.Clip for each strip, so the incoming clip is kept and
			// restored before the bars and frame are drawn.
			Region g_clip = e.Graphics.Clip;

			GraphPainter painter = CreatePainter(e);
			bool bPaintingBars = e.ClipRectangle == rectBars;
			bool bScrollRectsWarp = scrollRects.Count > 0 && GetBoundsScrollRects() == e.ClipRectangle;

			if (painter != null && !bPaintingBars)
			{
				ISegmentedAxis segmentedAxis = graph.xAxis as ISegmentedAxis;

				// Each segment has its own pixel span, scaling, hard range and reference. Every
				// pending strip is intersected with the segment's rectangle, and each non-empty
				// intersection is drawn with that segment's values.
				if (segmentedAxis != null && segmentedAxis.HasSegments)
				{
					// plot each segment of the segmented axis
					if (!bScrollRectsWarp)
					{
						scrollRects.Clear();
						scrollRects.Add(e.ClipRectangle);
					}

					Region gSaveClip = e.Graphics.Clip;
					int pixelPos = -1;
					// Segment pixel positions are relative to the inner rectangle, and this offset
					// turns them into client coordinates.
					int segmentOffsetPixel = manager.IsLayoutHorizontal ? rectInner.Left : rectInner.Top;

					bool bLengthAxis = segmentedAxis is PlrLengthAxis;
					foreach (ScaleSegment segment in segmentedAxis.GetScaleSegments())
					{
						Rectangle rSegment;

						if (manager.IsLayoutHorizontal)
						{
							// Min and Abs handle segments whose begin lies after their end, and +1
							// includes both end pixels. Example: begin 120, end 80 and offset 20
							// give x = 100 and width 41.
							rSegment = new Rectangle(Math.Min(segment.pixelBegin, segment.pixelEnd) + segmentOffsetPixel,
									e.ClipRectangle.Top, Math.Abs(segment.pixelEnd - segment.pixelBegin) + 1,
									e.ClipRectangle.Height);
						}
						else
						{
							rSegment = new Rectangle(e.ClipRectangle.Left,
									Math.Min(segment.pixelBegin, segment.pixelEnd) + segmentOffsetPixel,
									e.ClipRectangle.Width,
									Math.Abs(segment.pixelEnd - segment.pixelBegin) + 1);
						}

						double xGain, xOffset;
						segmentedAxis.GetSegmentScalingFactors(segment,
								out xGain,
								out xOffset);

						painter.Iterator.HardRange = segment.HardRange;
						painter.BeginSegmentPixel = segment.pixelBegin;
						painter.EndSegmentPixel = segment.pixelEnd;

						LengthScaleSegment lengthScaleSegment = segment as LengthScaleSegment;
						if (lengthScaleSegment != null)
						{
							((GraphPainterIteratorLength)painter.Iterator).LReference = lengthScaleSegment.lengthBegin;
						}

						foreach (Rectangle r in scrollRects)
						{
							Rectangle rInv = Rectangle.Intersect(rSegment, r);
							if (rInv.Width == 0 || rInv.Height == 0)
							{
								continue;
							}

							if (bLengthAxis)
							{
								double invalidL1, invalidL2;
								// On a length axis the iterator also receives the invalid length
								// range of the strip, next to its time range.
								_graph.GetInvalidLengthRange(rInv, segment, out invalidL1, out invalidL2);
								if (painter.Iterator is GraphPainterIteratorLength gpl)
								{
									gpl.XScaleInvalidBegin = invalidL1;
									gpl.XScaleInvalidEnd = invalidL2;
								}

								TimeRange invTimes = _graph.GetInvalidXRange(rInv, segment);
								// time range may not be in a valid state -> invalid SetX in iterator
								DrawSignals(painter, rInv, invTimes, segment.xBegin,
									xGain, xOffset);
							}
							else
							{
								TimeRange invTimes = _graph.GetInvalidXRange(rInv, segment);

								DrawSignals(painter, rInv, invTimes, segment.xBegin,
									xGain, xOffset);
							}

						}

						// The saved clip is restored before the gap fill, so the fill is not
						// limited to the last strip drawn.
						e.Graphics.Clip = gSaveClip;
						// pixelPos holds the previous segment's pixelBegin, or -1 for the first
						// segment. The space between that value and this segment's end is filled
						// with background. Example: previous begin 200, this end 190 and offset 20
						// give a gap at x = 210 with width 10.
						if (pixelPos >= 0)
						{
							Rectangle rGap;
							if (manager.IsLayoutHorizontal)
							{
								rGap = new Rectangle(Math.Min(segment.pixelEnd, pixelPos) + segmentOffsetPixel,
										e.ClipRectangle.Top, Math.Abs(segment.pixelEnd - pixelPos),
										e.ClipRectangle.Height);
							}
							else
							{
								rGap = new Rectangle(e.ClipRectangle.Left,
										Math.Min(segment.pixelEnd, pixelPos) + segmentOffsetPixel,
										e.ClipRectangle.Width, Math.Abs(segment.pixelEnd - pixelPos));
							}
							e.Graphics.FillRectangle(gdi.brushBackground, rGap);
						}

						pixelPos = segment.pixelBegin;
					}
				}
				else
				{
					// plot the signals with the xAxis LastPosition
					double xGain, xOffset;
					graph.xAxis.GetScalingFactors(out xGain, out xOffset);
					// An unsegmented axis has no hard limit, so the range spans all long values.
					painter.Iterator.HardRange = new TimeRange(long.MinValue, long.MaxValue);

					if (bScrollRectsWarp)
					{
						for (int i = 0; i < scrollRects.Count; i++)
						{
							DrawSignals(painter, scrollRects[i],
									_graph.GetInvalidXRange(scrollRects[i]),
									graph.xAxis.XTicks, xGain, xOffset);
						}
					}
					else
					{
						DrawSignals(painter, e.ClipRectangle,
								_graph.GetInvalidXRange(e.ClipRectangle),
								graph.xAxis.XTicks, xGain, xOffset);
					}
				}

			}

			e.Graphics.Clip = g_clip;

			// Draw the segment bar
			if (rectBars.Width > 0) DrawBars(e.Graphics);

			DrawExtra(e);

			// Draw the frame if necessary
			if (ShowFrame)
			{
				// A 4-pixel pen is centred on its path, so a rectangle inset by 2 puts the frame
				// flush against the control's edges.
				Pen framePen = new Pen(Color.Black, 4);
				e.Graphics.DrawRectangle(framePen, 2, 2, Width - 4, Height - 4);
				framePen.Dispose();
			}

			// When pending strips drove this paint, they are left for UpdateRange or
			// UpdateContent, which clear them after their Update() call.
			if (!bScrollRectsWarp)
			{
				scrollRects.Clear();
			}
		}

		/// <summary>
		/// Factory that subclasses override to supply another painter; the default draws signals as
		/// lines.
		/// </summary>
		protected virtual GraphPainter CreatePainter(PaintEventArgs e)
		{
			return new GraphPainterLine(this, e.Graphics, e.ClipRectangle);
		}

		/// <summary>
		/// Clips to the strip, then sets the x scaling and the invalid x range before painting. On
		/// screen the clip grows one pixel on each side, so lines touching the strip edge are
		/// complete. When printing, the strip is cut to the manager's bounds relative to this
		/// control. Example: manager bottom 800, Top 500 and a strip from 250 to 350 leave height
		/// 50. An empty result draws nothing.
		/// </summary>
		protected virtual void DrawSignals(GraphPainter pPainter,
				Rectangle invalidRect, TimeRange invalidRange,
				long xRef, double scaleGain, double scaleOffset)
		{
			if (Printing)
			{
				//printing: clip region can be larger than the total page due to shiftedBounds/_shiftY (clippedDocument prints too much, causing iterator overflow)
				Rectangle nonZeroClip = invalidRect;
				if (nonZeroClip.Bottom > manager.Bottom - Top)
				{
					nonZeroClip.Height = manager.Bottom - Top - nonZeroClip.Top;
				}
				if (nonZeroClip.Right > manager.Right - Left)
				{
					nonZeroClip.Width = manager.Right - Left - nonZeroClip.Left;
				}
				if (nonZeroClip.Height <= 0 || nonZeroClip.Width <= 0)
				{
					return;
				}
				pPainter.Graphics.Clip = new Region(nonZeroClip);
			}
			else
			{
				pPainter.Graphics.Clip = new Region(Rectangle.Inflate(invalidRect, 1, 1));
			}
			pPainter.SetXScaling(scaleGain, scaleOffset, xRef);
			pPainter.Iterator.InvalidRange = invalidRange;
			pPainter.Paint();
		}

		protected virtual void DrawExtra(PaintEventArgs e)
		{
		}

		/// <summary>
		/// Fills the bar strip with the background brush, using the same retry as DrawBackground.
		/// It then draws an axis-pen separator on the edge facing the plot: at Right - 1 when the
		/// bars start at 0, otherwise at Left.
		/// </summary>
		protected virtual void DrawBars(Graphics g)
		{
			// background
			try
			{
				if (backBrush == null) UpdateGdiResources();
				g.FillRectangle(backBrush, rectBars);
			}
			catch (System.ArgumentException)  // The brush is associated with an image
			{
				UpdateGdiResources();
				g.FillRectangle(backBrush, rectBars);
			}

			// white line
			bool bHorizontal = manager.IsLayoutHorizontal;
			int offset;

			Pen pen = gdi.penAxis;
			if (bHorizontal)
			{
				// offset is the first bar column. It is one less when printing and one more when
				// the separator occupies the strip's leading edge.
				offset = rectBars.Left + 1;
				if (Printing) offset--;
				if (rectBars.Left == 0)
					g.DrawLine(pen, rectBars.Right - 1, rectBars.Top,
									rectBars.Right - 1, rectBars.Bottom);
				else
				{
					g.DrawLine(pen, rectBars.Left, rectBars.Top, rectBars.Left, rectBars.Bottom);
					offset++;
				}
			}
			else
			{
				offset = rectBars.Top + 1;
				if (Printing) offset--;
				if (rectBars.Top == 0)
					g.DrawLine(pen, rectBars.Left, rectBars.Bottom - 1,
										rectBars.Right, rectBars.Bottom - 1);
				else
				{
					g.DrawLine(pen, rectBars.Left, rectBars.Top,
										rectBars.Right, rectBars.Top);
					offset++;
				}
			}

			DrawSignalBars(g, bHorizontal, offset);
		}

		/// <summary>
		/// For each visible analog channel, draws a 4-pixel bar from the y axis's zero pixel to the
		/// value at the x axis's last position, with both ends clamped to rectBars. Example: zero
		/// at 150 and value at 90 give a bar from y 90 with height 61.
		/// </summary>
		protected virtual void DrawSignalBars(Graphics g, bool bHorizontal, int offset)
		{
			long timestamp = graph.xAxis.LastPosition;

			foreach (YAxis yAxis in graph.yAxises)
			{
				int zeroPixel = (int)yAxis.ScaleToPixel(0.0);
				if (bHorizontal)
				{
					zeroPixel = Math.Max(rectBars.Top, Math.Min(rectBars.Bottom, zeroPixel));
				}
				else
				{
					zeroPixel = Math.Max(rectBars.Left, Math.Min(rectBars.Right, zeroPixel));
				}

				foreach (ChannelRef channel in yAxis.channelRefs)
				{
					if (!channel.Digital && channel.IsVisible)
					{	// analog and visible
						IChannelData data = channel.GetData();
						if (data != null)
						{
							double scaleValue = data.GetDouble(timestamp);

							// A NaN or infinite value at the last position is replaced by the
							// sample one time base earlier; if that is invalid too, no bar is
							// drawn.
							if (qualelia.View.Utility.DoubleEx.IsNaNOrInfinity(scaleValue))
							{
								// use previous value
								scaleValue = data.GetDouble(timestamp - data.TimebaseL);
							}

							if (!qualelia.View.Utility.DoubleEx.IsNaNOrInfinity(scaleValue))
							{
								int pixelValue = (int)yAxis.ScaleToPixel(scaleValue);
								if (bHorizontal)
								{
									pixelValue = Math.Max(rectBars.Top,
															Math.Min(rectBars.Bottom, pixelValue));

									Rectangle rectBar = new Rectangle(offset,
																		Math.Min(pixelValue, zeroPixel),
																		4,
																		Math.Abs(pixelValue - zeroPixel) + 1);

									g.FillRectangle(gdi.brushChannel[channel.ColorIndex], rectBar);
								}
								else
								{
									pixelValue = Math.Max(rectBars.Left,
															Math.Min(rectBars.Right, pixelValue));

									Rectangle rectBar = new Rectangle(Math.Min(pixelValue, zeroPixel),
																		offset,
																		Math.Abs(pixelValue - zeroPixel) + 1,
																		4);

									g.FillRectangle(gdi.brushChannel[channel.ColorIndex], rectBar);
								}
							}
						}
						// The slot advances for every visible analog channel, even without data or
						// a valid value, so each channel keeps a fixed position in the strip.
						offset += 4;
					}
				}
			}
		}

		/// <summary>
		/// Shifts the drawing origin to this control's position on the page, paints the whole
		/// client area, and then restores the caller's graphics state.
		/// </summary>
		public void Print(Graphics printGfx)
		{
			GraphicsState state = printGfx.Save();
			printGfx.TranslateTransform(Left, Top);

			PaintInternal(new PaintEventArgs(printGfx, new Rectangle(0, 0, Width, Height)));
			printGfx.Restore(state);
		}

		/// <summary>
		/// Invalidates only the bar strip; PaintInternal sees a clip equal to rectBars and skips
		/// the signals.
		/// </summary>
		public virtual void UpdateSignalBars()
		{
			if (rectBars.Width > 0 && rectBars.Height > 0)
				Invalidate(rectBars);
		}

		#region Mouse Handling

		/// <summary>
		/// Pixel tolerances used by ConvertRegionToRectangles when merging the rectangles of a
		/// scrolled region.
		/// </summary>
		private const int HOR_TOLERANCE = 5;
		private const int VER_TOLERANCE = 5;

		protected bool bZooming = false;
		/// <summary>
		/// bStartZoom is set by a left press in the inner area. bZooming turns on once the drag
		/// exceeds 5 pixels. zoomRect holds the last rubber-band rectangle, which is applied on
		/// release.
		/// </summary>
		protected bool bStartZoom = false;
		protected Rectangle zoomRect = Rectangle.Empty;
		protected Point refPoint = new Point(0, 0);
		protected Marker dragMarker;
		protected Marker coupledDragMarker;
		protected RubberBand rubberBand;
		/// <summary>
		/// Keeps a repeated press without a release from suspending real time a second time.
		/// </summary>
		protected bool bMouseDown = false;

		/// <summary>
		/// The legend rectangle is in the manager's coordinates, so the local point is shifted by
		/// Left and Top before the test.
		/// </summary>
		private bool IsInLegend(int x, int y)
		{
			if (manager.LegendStyle == LegendStyle.Invisible)
				return false;
			return graph.legend.RectLegend.Contains(x + Left, y + Top);
		}

		/// <summary>
		/// Drops onto the legend go to the legend. Any other supported drag object is dropped onto
		/// the graph while layout is suspended, then laid out once. The drag image is always
		/// restored, undoing CacheDragImage from OnDragEnter.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			base.OnDragDrop(drgevent);

			Point p = PointToClient(new Point(drgevent.X, drgevent.Y));
			if (IsInLegend(p.X, p.Y))
			{
				graph.legend.DragDrop(drgevent);
			}
			else
			{
				GraphManDragObject drgObj = GraphManDragObject.ExtractDragObjectFromClipboard(
					drgevent.Data, manager.ViewHost, manager.ProviderId);
				if (drgObj != null)
				{
					GraphManager gM = manager;
					gM.SuspendLayout();
					drgObj.DragObject.OnDrop(graph, 0, new Point(drgevent.X, drgevent.Y));
					gM.ResumeLayout(false);
					gM.DoLayout();
				}
			}
			manager.RestoreDragImage();
		}

		protected override void OnDragOver(DragEventArgs drgevent)
		{
			string errorMessage;
			if (GraphManDragObject.IsDragObjectSupported(drgevent.Data, manager, out errorMessage))
			{
				// KeyState bit 4 chooses the single-axis drop image; otherwise the multi-axis
				// image is shown.
				if ((drgevent.KeyState & 4) == 4) // ctrl pressed
				{
					manager.SetDragImage(DropTarget.SingleYAxis);
				}
				else
				{
					manager.SetDragImage(DropTarget.MultiYAxes);
				}

				Point p = PointToClient(new Point(drgevent.X, drgevent.Y));
				if (IsInLegend(p.X, p.Y))
				{
					graph.legend.DragOver(drgevent);
				}
				else
				{
					// Outside the legend, its drag highlight is cleared and any effect the source
					// allows is accepted; dragging a whole Graph is passed to the manager for
					// repositioning.
					graph.legend.DragLeave();
					drgevent.Effect = drgevent.AllowedEffect;

					if (drgevent.Data.GetDataPresent(typeof(GraphManDragObject).FullName) &&
							((GraphManDragObject)drgevent.Data.GetData(typeof(GraphManDragObject).FullName)).DragObject is Graph)
					{
						// a Graph is dragged (and we are dragging over the GraphContent)
						// this means that the graph was moved or copied into a new position
						// in the layout

						graph.manager.OnGraphDragOver(drgevent);
					}
				}
			}
			else
			{
				// An unsupported drag object shows the reason and refuses the drop.
				manager.SetDragErrorText(errorMessage);
				drgevent.Effect = DragDropEffects.None;
			}
			base.OnDragOver(drgevent);
		}

		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			manager.CacheDragImage(drgevent);
			base.OnDragEnter(drgevent);
		}

		protected override void OnDragLeave(EventArgs e)
		{
			base.OnDragLeave(e);
			manager.RestoreDragImage();
			graph.legend.DragLeave();
		}

		protected override void OnGiveFeedback(GiveFeedbackEventArgs gfbevent)
		{
			// While a legend drag is active, the legend supplies the drag feedback.
			if (GraphLegend.DragSource != null)
				GraphLegend.GiveFeedback(gfbevent);
			base.OnGiveFeedback(gfbevent);
		}

		/// <summary>
		/// Ignores presses outside the client area, and a new press discards a leftover rubber
		/// band. With interaction allowed, the press selects the graph; legend presses are
		/// forwarded in manager coordinates. A left press on an interactive marker captures the
		/// mouse and starts a marker drag. A left press in the inner area starts a possible zoom. A
		/// middle press zooms out one level.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			Point client = new Point(e.X, e.Y);
			if (!ClientRectangle.Contains(client))
				return;

			if (bZooming)
			{
				if (rubberBand != null)
				{
					rubberBand.Dispose();
					rubberBand = null;
				}
				bStartZoom = false;
			}

			if (manager.AllowInteraction)
			{
				manager.SelectGraph(graph);

				if (IsInLegend(e.X, e.Y))
				{
					if (manager.AllowInteraction)
					{
						//convert local legend coordinates to total client coordinates
						graph.legend.MouseDown(new MouseEventArgs(e.Button, e.Clicks, e.X + Left, e.Y + Top, e.Delta));
					}
				}
				else if (e.Button == MouseButtons.Left && Control.MouseButtons == MouseButtons.Left)
				{
					Marker marker = manager.GetMarker(client, this);
					if (marker != null)
					{
						if (marker.Interactive)
						{
							Capture = true;
							dragMarker = marker;
							if (dragMarker.CustomCursor != null)
								Cursor = dragMarker.CustomCursor;
						}
					}
					else if (rectInner.Contains(client))
					{
						Capture = true;
						bStartZoom = true;
						bZooming = false;
						zoomRect = Rectangle.Empty;
						refPoint = client;

						// for better response suspend real time when mouse is down
						// see mouse up for corresponding ResumeRealTime...
						if (!bMouseDown)
							manager.SuspendRealTime();
					}
				}
				else if (e.Button == MouseButtons.Middle)
				{
					manager.ZoomOutOneLevel();
				}
			}

			bMouseDown = true;
			base.OnMouseDown(e);
		}

		/// <summary>
		/// Capture is set only by a press that started a marker drag or a zoom. A zoom that passed
		/// the drag threshold is applied with the final rectangle. Releasing the left button
		/// resumes real time, pairing with SuspendRealTime in OnMouseDown.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			bMouseDown = false;

			if (Capture)
			{
				Capture = false;
				if (bZooming)
				{
					if (rubberBand != null)
					{
						rubberBand.Dispose();
						rubberBand = null;
					}
					graph.ZoomIn(zoomRect);
				}

				// see mouse down for corresponding SuspendRealTime()...
				if (e.Button == MouseButtons.Left)
					manager.ResumeRealTime();
			}
			bZooming = false;
			bStartZoom = false;

			Marker annotationMarker = manager.GetCustomMarker("HdAnnotationMarker");
			if (annotationMarker != null)
			{
				(manager as HdGraphManager).Annotate();
			}

			// Releasing the button finishes the drag with a final move and clears the drag state.
			if (dragMarker != null)
			{
				// mouse up => stop moving
				DragMarker(e, true);
			}

			if (IsInLegend(e.X, e.Y))
			{
				//convert local legend coordinates to total client coordinates
				graph.legend.MouseUp(new MouseEventArgs(e.Button, e.Clicks, e.X + Left, e.Y + Top, e.Delta));
			}
			else if (e.Button == MouseButtons.Right)
			{
				if ((ModifierKeys == Keys.Control) && manager.AllowInteraction)
				{
					graph.ZoomOut(true);
				}
				else
				{
					manager.OnShowPopup(graph, PointToScreen(new Point(e.X, e.Y)));
				}
			}

			base.OnMouseUp(e);
		}

		/// <summary>
		/// The tooltip text is cleared first so the legend can set a new one. Only one branch runs,
		/// in this order: annotation marker follows the pointer, zoom rectangle, marker drag, then
		/// legend hover or cursor choice.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			graph.legend.TooltipText = null;

			Marker annotationMarker = manager.GetCustomMarker("HdAnnotationMarker");
			if (annotationMarker != null)
			{
				// Marker positions are in manager coordinates, so the local position is offset by
				// Left or Top. PixelBound is forced on for the move and then restored.
				int pos = manager.IsLayoutHorizontal ? e.X + Left : e.Y + Top;
				if (pos != annotationMarker.xPixel)
				{
					bool pixelBound = annotationMarker.PixelBound;
					annotationMarker.PixelBound = true;
					annotationMarker.MoveTo(pos, false);
					annotationMarker.PixelBound = pixelBound;
				}
			}
			else if (bStartZoom)
			{
				Rectangle r;
				// With Shift in a horizontal layout, the band spans the full inner height and only
				// the x range is chosen; vertical layouts span the full width instead.
				if ((ModifierKeys & Keys.Shift) == Keys.Shift)
				{
					// zoom axis: X or left axis
					if (manager.IsLayoutHorizontal)
						r = Rectangle.FromLTRB(Math.Min(refPoint.X, e.X), 0, Math.Max(refPoint.X, e.X), rectInner.Height);
					else
						r = Rectangle.FromLTRB(0, Math.Min(refPoint.Y, e.Y), rectInner.Width, Math.Max(refPoint.Y, e.Y));
				}
				else
				{
					// zoom area
					r = Rectangle.FromLTRB(Math.Min(refPoint.X, e.X), Math.Min(refPoint.Y, e.Y),
						Math.Max(refPoint.X, e.X), Math.Max(refPoint.Y, e.Y));
				}

				// zoom if more 5 pixels has to be selected (horizontal or vertical)
				bZooming |= ((r.Width > 5) || (r.Height > 5));

				// The band is clipped to the client area, so zoomRect never reaches outside the
				// control.
				r.Intersect(ClientRectangle);

				if (bZooming)
				{
					if (rubberBand == null)
					{
						// Rubber-band bounds are given in the manager's coordinates.
						Rectangle boundRect = new Rectangle(Left + rectInner.Left, Top + rectInner.Top, rectInner.Width, rectInner.Height);
						rubberBand = manager.CreateRubberBand(boundRect, refPoint);
					}

					rubberBand.MoveTo(r);
					zoomRect = r;
				}
			}
			else if (dragMarker != null)
			{
				DragMarker(e, false);
			}
			else
			{
				if (IsInLegend(e.X, e.Y))
				{
					//convert local legend coordinates to total client coordinates
					graph.legend.MouseMove(new MouseEventArgs(e.Button, e.Clicks, e.X + Left, e.Y + Top, e.Delta));
				}
				else
				{
					Marker marker = manager.GetMarker(new Point(e.X, e.Y), this);

					if (marker != null && marker.CustomCursor != null)
					{
						if (Cursor != marker.CustomCursor)
							Cursor = marker.CustomCursor;
					}
					else
					{
						if (Cursor != defaultCursor)
							Cursor = defaultCursor;
					}
				}
			}

			ShowTooltip(graph.legend.TooltipText, new Point(e.X, e.Y));

			base.OnMouseMove(e);
		}

		/// <summary>
		/// The first Shift move couples the partner marker and records its distance; releasing
		/// Shift drops the coupling. Ctrl snaps to the selected channel's nearest sample, except on
		/// a PlrLengthAxis; otherwise the marker moves to the pointer pixel. A release clears all
		/// drag state.
		/// </summary>
		protected void DragMarker(MouseEventArgs e, bool bMouseUp)
		{
			if (ModifierKeys.HasFlag(Keys.Shift))
			{
				if (coupledDragMarker == null)
				{
					coupledDragMarker = manager.GetCoupledMarker(dragMarker);
					if (coupledDragMarker != null)
						coupledDragMarkerDistance = coupledDragMarker.xPixel - dragMarker.xPixel;
				}
			}
			else
				coupledDragMarker = null;

			int pos = manager.IsLayoutHorizontal ? e.X + Left : e.Y + Top;

			if (ModifierKeys.HasFlag(Keys.Control) && !(graph.xAxis is PlrLengthAxis))
			{
				// snap to sample
				long snapX = graph.GetTimestampAt(pos);
				snapX = SnapToSample(dragMarker.Timestamp, snapX);
				if (snapX != dragMarker.Timestamp)
				{
					// PixelBound is cleared so the marker keeps the snapped timestamp instead of a
					// pixel position.
					dragMarker.PixelBound = false;
					dragMarker.SetPosition(snapX, 0.0);
					//coupled marker?
					coupledDragMarker?.MoveTo(dragMarker.xPixel + coupledDragMarkerDistance, bMouseUp);
				}
			}
			else
			{
				if (pos != dragMarker.xPixel)
				{
					bool pixelBound = dragMarker.PixelBound;
					dragMarker.PixelBound = true;
					dragMarker.MoveTo(pos, bMouseUp);
					dragMarker.PixelBound = pixelBound;
					//coupled marker?
					coupledDragMarker?.MoveTo(dragMarker.xPixel + coupledDragMarkerDistance, bMouseUp);
				}
			}

			if (bMouseUp)
			{
				dragMarker = null;
				coupledDragMarker = null;
			}
		}

		/// <summary>
		/// Returns the selected channel's sample timestamp nearest to newX within the x-axis range.
		/// It returns newX when there is no channel, data or iterator, and oldX when the iterator
		/// starts past the end. It walks forward until a sample reaches newX, then picks the closer
		/// of the last sample before and the first one after, with ties going left. Example:
		/// samples 100, 200 and 300 with newX 260 choose 300, since 40 is less than 60.
		/// </summary>
		protected long SnapToSample(long oldX, long newX)
		{
			if (oldX == newX) return newX;

			ChannelRef channel = manager.SelectedChannel;
			if (channel == null) return newX;

			IChannelData data = channel.GetData();
			if (data == null) return newX;

			TimeRange range = graph.xAxis.Range;
			IChannelDataIterator iterator = data.Read(ref range);
			if (iterator == null) return newX;

			long res;
			if (newX >= oldX)
			{
				// move right
				iterator.GotoX(oldX);
				if (iterator.IsEob())
					return oldX;

				// iterator.currentX <= newX
				long xLeft = iterator.CurrentX;
				iterator.Next();

				while (!iterator.IsEob() && iterator.CurrentX < newX)
				{
					xLeft = iterator.CurrentX;
					iterator.Next();
				}

				// iterator.currentX >= newX
				res = xLeft;

				if (iterator.IsEob()) return res;

				long xRight = iterator.CurrentX;

				res = ((xRight - newX) < (newX - xLeft)) ? xRight : xLeft;
			}
			else
			{
				// move left
				iterator.GotoX(newX - 10000);
				if (iterator.IsEob())
					return oldX;

				// iterator.currentX <= newX
				long xLeft = iterator.CurrentX;
				iterator.Next();
				while (!iterator.IsEob() && iterator.CurrentX < newX)
				{
					xLeft = iterator.CurrentX;
					iterator.Next();
				}
				// iterator.currentX >= newX
				res = xLeft;

				if (iterator.IsEob()) return res;
				long xRight = iterator.CurrentX;
				res = ((xRight - newX) < (newX - xLeft)) ? xRight : xLeft;
			}
			return res;
		}

		// mouse notes:
		// OnMouseMove is not invoked if a popup control owns the mouse
		// the alt key opens the task bar and steals keyboard focus
		// to regain mouse moved is sent if the same mouse button is pressed.
		protected override bool ProcessKeyEventArgs(ref Message m)
		{
			bool result = base.ProcessKeyEventArgs(ref m);
			// simulate a mouse move to show tooltip
			if (m.Msg == User32.WM_KEYDOWN)
			{
				int wParam = m.WParam.ToInt32();
				int VK_MENU = 0x0012;
				int VK_LMENU = 0xA1;
				if (wParam == VK_MENU || wParam == VK_LMENU)
				{
					if ((m.LParam.ToInt32() & (0x1 << 30)) == 0)
					{
						Point p = PointToClient(Cursor.Position);
						OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
						return result;
					}
				}
			}
			else if (m.Msg == User32.WM_KEYUP)
			{
				int wParam = m.WParam.ToInt32();
				int VK_MENU = 0x0012;
				int VK_LMENU = 0xA1;
				if (wParam == VK_MENU || wParam == VK_LMENU)
				{
					Point p = PointToClient(Cursor.Position);
					OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
				}
			}
			return result;
		}

		/// <summary>
		/// Does nothing when the text is unchanged, hides the tooltip for null or empty text, and
		/// otherwise sets the new text.
		/// </summary>
		public void ShowTooltip(string text, Point p)
		{
			if (manager.ToolTip.GetToolTip(this) == text)
			{
				return;
			}
			if (string.IsNullOrEmpty(text))
			{
				manager.ToolTip.Hide(this);
				return;
			}
			manager.ToolTip.SetToolTip(this, text);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			// Entering makes this control the wheel target; leaving clears it only while it still
			// points here.
			graph.manager.MouseWheelHandler = this;
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if (graph.manager.MouseWheelHandler == this)
			{
				graph.manager.MouseWheelHandler = null;
			}
			base.OnMouseLeave(e);
		}

		/// <summary>
		/// The wheel pans the x axis one step, in the direction of Delta's sign, only when the
		/// manager is not in real time and interaction is allowed.
		/// </summary>
		public void HandleMouseWheel(MouseEventArgs e)
		{
			if (!manager.Realtime && manager.AllowInteraction)
			{
				graph.xAxis.Pan(e.Delta > 0, false);
			}
		}

		#endregion
	}
}
