/*
 * Lays out and paints the tick labels of one axis in four placements: horizontal bottom or top,
 * and vertical right or left. Each subclass's DoLayout fills tickList, either from its own scale
 * or from the manager's shared base-axis list (the factor variant rescales those values), then
 * lets the scale Format the texts. InternalLayout thins clashing labels and computes the axis
 * thickness. SetLocaLWidth applies that thickness, and DoLayout reports whether the width changed.
 * Paint relies on tickSize, textWidth and the tick texts left behind by the last layout.
 * GetAdditionalWidth and PaintExtra let subclasses reserve room for and draw a color bar or a
 * record marker.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using qualelia.View.FFT.Properties;
using qualelia.Logging;

namespace qualelia.View.FFT
{
	public abstract class AxisLayout
	{
		/// <summary>
		/// Empty by default; a non-empty label forces rotated labels on vertical axes and can add a
		/// "[label]" unit entry in CheckTicks.
		/// </summary>
		protected string label;
		protected bool flipped;
		protected qualelia.View.FFT.Position pos;
		/// <summary>
		/// Negative means the resource fore color; otherwise it indexes the resource color pool.
		/// </summary>
		protected int colorIndex;
		protected Orientation align;
		protected Notation notation;
		/// <summary>
		/// Half the width of "]" in the axis font, set by InternalLayout; it is both the tick mark
		/// length and the gap before the text.
		/// </summary>
		protected int tickSize;
		/// <summary>
		/// After InternalLayout this holds the text line height for a single nameless vertical
		/// axis, and the widest label otherwise.
		/// </summary>
		protected int textWidth;
		protected DoubleTickList tickList;

		public abstract Axis Parent
		{
			get;
		}

		public abstract bool DoLayout(Graphics gfx);

		protected AxisLayout(Orientation align, qualelia.View.FFT.Position pos, bool flipped, Notation notation, int colorIndex)
		{
			this.label = "";
			this.pos = pos;
			this.align = align;
			this.flipped = flipped;
			this.notation = notation;
			this.colorIndex = colorIndex;
			this.tickList = new DoubleTickList();
		}

		/// <summary>
		/// Clears label texts that would overlap a label kept earlier in the list, so earlier ticks
		/// win. Each label covers its measured length centered on tick.pos, clamped to
		/// 0..PixelRange. Example: PixelRange 500 and length 40 at pos 10 gives 0..40. A second
		/// label of 40 at pos 30 gives 10..50, which overlaps, so its text is cleared.
		/// </summary>
		protected void CheckTicks(Graphics gfx)
		{
			if (tickList.ticks.Count > 1)
			{
				// dont show conflicting labels

				PointF range = new PointF();

				Font font = Parent.Manager.GetResourceSettings().scaledFontAxis.ActualFont;
				System.Collections.Generic.List<PointF> ranges = new System.Collections.Generic.List<PointF>();
				int start = 0;
				int end = Parent.Control.PixelRange;

				// The unit pseudo-tick is inserted first so it is always kept, placed at the far
				// end of a horizontal axis and at the start of a vertical one. drawTick false and
				// value NaN keep it from being treated as a real tick. Because it lives in
				// tickList itself, Paint draws it too.
				if (!string.IsNullOrEmpty(label)
					&& Parent.Manager.GetShowUnitsAb())
				{
					// add the units to the range of the taken areas so that other ticks dont clash with them
					DoubleTick tick = new DoubleTick(Parent.Layout.align == System.Windows.Forms.Orientation.Horizontal ? end : start, Double.NaN);
					tick.text = "[" + label + "]";
					tick.drawTick = false;
					tickList.ticks.Insert(0, tick);
				}

				foreach (DoubleTick tick in tickList.ticks)
				{
					if (string.IsNullOrEmpty(tick.text))
					{
						continue;
					}

					float lengthText;
					// The length along the axis is the text width, except when vertical labels are
					// drawn unrotated; then it is the line height.
					if (Parent.Layout.align == Orientation.Horizontal || !IsSingleNamelessVertical())
					{
						lengthText = gfx.MeasureString(tick.text, font).Width;
					}
					else
					{
						// when the ticklabels are horizontal, this is not true
						lengthText = gfx.MeasureString(tick.text, font).Height;
					}

					// figure out whether tick.text will fit on the line drawn for tick.pos
					range.X = Math.Min(end - lengthText, Math.Max(start, tick.pos - lengthText / 2));
					range.Y = range.X + lengthText;

					// Two ranges clash when each one starts before the other one ends; ranges that
					// merely touch do not clash.
					int index = ranges.FindIndex(r => {
															if (r.X < range.Y) // start of the currently added range does not stretch out past label range
																return r.Y > range.X; // and the end of the currently added range stretches out to or beyond the label range
															else
																return false;
													});

					if (index >= 0) // these conflict
					{
						tick.text = "";
						// Index 0 is the first kept range, which is the unit pseudo-tick when
						// units are shown. A tick clashing with it also loses its tick mark.
						if (index == 0 && !string.IsNullOrEmpty(label))
							tick.drawTick = false;
					}
					else	// these are not conflicting, so add the range to the list
						ranges.Add(range);
				}
			}
		}

		/// <summary>
		/// Returns the axis thickness across the axis in pixels. For an unrotated vertical axis
		/// this is the widest label (at least twice the "]" width) plus tickSize. For every other
		/// case it is one text line plus tickSize plus 1. Both add GetAdditionalWidth.
		/// </summary>
		protected int InternalLayout(System.Drawing.Graphics gfx) {
			Font font = Parent.Manager.GetResourceSettings().scaledFontAxis.ActualFont;
			SizeF s = gfx.MeasureString("]", font);
			Size tickVis = s.ToSize(); //width of a "]" in the specified font size
			tickSize = tickVis.Width / 2; // provide a small space between the axis line and the ticks
			System.Collections.Generic.List<DoubleTick> ticks = tickList.ticks;

			if (IsSingleNamelessVertical())
			{
				float textWidth = tickVis.Width * 2; // provide room for lineThickness and another small space at least tickVis.Width should be large enough
				foreach (DoubleTick tick in ticks)
				{
					float width = textWidth;
					s = gfx.MeasureString(tick.text, font);
					textWidth = System.Math.Max(width, s.Width);
				}

				ScaleLin scaleLin = Parent.CurrentScale as ScaleLin;

				if (scaleLin != null && ticks.Count > 1)
				{
					// we want to make sure that the different ticklabels don't overlap each other
					// if there's not enough room we'll increase spacing

					int tickHeight = (int)Math.Abs(Parent.Control.PixelRange / tickList.linTickFct);
					// The number of tick intervals one label needs, using 0.8 of the line height.
					// Example: PixelRange 400 and linTickFct 10 give 40 px per tick; with a 15 px
					// line, ceil(12/40) = 1, so nothing is thinned. At 5 px per tick, ceil(12/5) =
					// 3, so only every third label stays.
					int fctHeight = (int)System.Math.Ceiling((tickVis.Height * 0.8) / tickHeight);
					if (fctHeight > 1)
					{
						int baseIndex = tickList.linStartIndex;
						foreach (DoubleTick t in ticks)
						{
							// The counter starts at linStartIndex and counts down per tick, so the
							// kept labels are chosen by global tick index rather than by list
							// position.
							if (baseIndex-- % fctHeight != 0)
								t.text = "";
						}
					}
				}

				// Runs after the regular thinning so only the surviving labels compete for space.
				CheckTicks(gfx);

				// this is actually the height, not the width!
				this.textWidth = tickVis.Height;

				return (int)System.Math.Ceiling((textWidth + tickSize)) + GetAdditionalWidth();
			}
			else
			{
				float textHeight = tickVis.Width;
				foreach (DoubleTick tick in tickList.ticks)
				{
					float width = textHeight;
					s = gfx.MeasureString(tick.text, font);
					textHeight = System.Math.Max(width, s.Width);
				}

				ScaleLin scaleLin = Parent.CurrentScale as ScaleLin;

				if (scaleLin != null && ticks.Count > 1)
				{
					// we want to make sure that the different ticklabels don't overlap each other
					// if there's not enough room we'll increase spacing

					int tickWidth = (int)Math.Abs(Parent.Control.PixelRange / tickList.linTickFct * 0.8);
					int fctWidth = (int)System.Math.Ceiling(textHeight / tickWidth);
					if (fctWidth > 1)
					{
						int baseIndex = tickList.linStartIndex;
						foreach (DoubleTick t in ticks)
						{
							if (baseIndex-- % fctWidth != 0)
								t.text = "";
						}
					}
				}

				CheckTicks(gfx);

				// Here labels run along the axis, so textWidth keeps the widest label width while
				// the thickness uses only one line height.
				this.textWidth = (int)System.Math.Ceiling(textHeight);

				return tickVis.Height + tickSize + 1 + GetAdditionalWidth();
			}
		}

		public virtual int GetAdditionalWidth()
		{
			return 0;
		}

		protected virtual void PaintExtra(Graphics gfx, Rectangle clientRectangle)
		{
			// nothing in default implementation
		}

		public int ColorIndex
		{
			get
			{
				return colorIndex;
			}
			set
			{
				colorIndex = value;
			}
		}

		public Orientation Align
		{
			get
			{
				return align;
			}
			set
			{
				align = value;
			}
		}

		public qualelia.View.FFT.Position Position
		{
			get
			{
				return pos;
			}
			set
			{
				pos = value;
			}
		}

		public Notation Notation
		{
			get
			{
				return notation;
			}
			set
			{
				notation = value;
			}
		}

		public bool Flipped
		{
			get
			{
				return flipped;
			}
			set
			{
				flipped = value;
			}
		}

		public string Label
		{
			get
			{
				return label;
			}
			set
			{
				label = value;
			}
		}

		public DoubleTickList TickList
		{
			get
			{
				return tickList;
			}
		}

		public bool IsSingleNamelessVertical()
		{
			return align == Orientation.Vertical && Parent.IsAlone() && string.IsNullOrEmpty(label);
		}

		/// <summary>
		/// Returns where text of the given width starts so it is centered on pos but stays inside
		/// 0..PixelRange. Example: with range 300 and width 40, pos 10 gives 0, pos 290 gives 260,
		/// and pos 100 gives 80.
		/// </summary>
		private int CalcTextPos(int pos, int width)
		{
			int range = Parent.Control.PixelRange;
			if (pos - (width) / 2 < 0)
				return 0;
			if (range - pos < width / 2)
				return range - width;
			return pos - (width / 2);
		}

		/// <summary>
		/// Temporarily switches the Graphics to fast, unsmoothed rendering and restores the
		/// caller's settings at the end. Ticks outside the pixel limits are skipped.
		/// </summary>
		public virtual void Paint(Graphics gfx, Rectangle clientRect)
		{
			CompositingQuality cmpQ = gfx.CompositingQuality;
			InterpolationMode itpM = gfx.InterpolationMode;
			SmoothingMode smtM = gfx.SmoothingMode;

			gfx.CompositingQuality = CompositingQuality.HighSpeed;
			gfx.InterpolationMode = InterpolationMode.Low;
			gfx.SmoothingMode = SmoothingMode.None;

			ResourceManager resMngr = Parent.Manager.ResourceManager;
			ResourceSettings resSettings = Parent.Manager.GetResourceSettings();
			// The label brush follows colorIndex; the axis line and tick marks always use the fore
			// color.
			Brush colorBrush = resMngr.ManagedBrush(this.colorIndex < 0 ? resSettings.foreColor : resSettings.colorPool[this.colorIndex], false);
			resMngr.ManagedPen(this.colorIndex < 0 ? resSettings.foreColor : resSettings.colorPool[this.colorIndex]);
			Pen blackPen = resMngr.ManagedPen(resSettings.foreColor);
			Font font = resSettings.scaledFontAxis.ActualFont;

			gfx.FillRectangle(resMngr.ManagedBrush(resSettings.backColor, false), clientRect);

			int xFrom = clientRect.Left;
			int xTo = clientRect.Right - 1;
			int yFrom = clientRect.Top;
			int yTo = clientRect.Bottom - 1;

			if (align == Orientation.Horizontal)
			{
				// Bottom placement draws the line at the top edge (shifted down by the extra
				// width), ticks pointing down and text under them. Top placement mirrors this with
				// the line at the bottom edge.
				if (pos == qualelia.View.FFT.Position.BottomRight)
				{
					// Horizontal lower
					yFrom += GetAdditionalWidth();
					gfx.DrawLine(blackPen, xFrom, yFrom, xTo, yFrom);
					foreach (DoubleTick tick in tickList.ticks)
					{
						if (!tick.IsValid)
						{
							continue;
						}

						if (tick.drawTick)
						{
							gfx.DrawLine(blackPen, xFrom + tick.pos, yFrom, xFrom + tick.pos, yFrom + tickSize);
						}

						gfx.DrawString(tick.text, font, colorBrush, xFrom + CalcTextPos(tick.pos, (int) gfx.MeasureString(tick.text, font).Width), yFrom + tickSize - 1);
					}
				}
				else
				{
					// Horizontal upper
					yTo -= GetAdditionalWidth();
					gfx.DrawLine(blackPen, xFrom, yTo, xTo, yTo);
					foreach (DoubleTick tick in tickList.ticks)
					{
						if (!tick.IsValid)
						{
							continue;
						}

						if (tick.drawTick)
						{
							gfx.DrawLine(blackPen, xFrom + tick.pos, yTo - tickSize, xFrom + tick.pos, yTo);
						}
						gfx.DrawString(tick.text, font, colorBrush, xFrom + CalcTextPos(tick.pos, (int)gfx.MeasureString(tick.text, font).Width), yFrom);
					}
				}
			}
			else if (pos == qualelia.View.FFT.Position.TopRight)
			{
				xTo -= GetAdditionalWidth();
				gfx.DrawLine(blackPen, xTo, yFrom, xTo, yTo);
				if (IsSingleNamelessVertical())
				{
					// No label so we can draw the vertical digits horizontal
					foreach (DoubleTick tick in tickList.ticks)
					{
						if (!tick.IsValid)
						{
							continue;
						}

						if (tick.drawTick)
						{
							gfx.DrawLine(blackPen, xTo, yFrom + tick.pos, xTo - tickSize, yFrom + tick.pos);
						}
						// textWidth holds the line height here, so CalcTextPos centers the text
						// vertically on the tick.
						gfx.DrawString(tick.text, font, colorBrush, xFrom, yFrom + CalcTextPos(tick.pos, textWidth));
					}
				}
				else
				{
					// We have a label so always rotate digits 90 degrees
					Matrix oldMatrix = gfx.Transform;
					foreach (DoubleTick tick in tickList.ticks)
					{
						if (!tick.IsValid)
						{
							continue;
						}

						if (tick.drawTick)
						{
							gfx.DrawLine(blackPen, xTo, yFrom + tick.pos, xTo - tickSize, yFrom + tick.pos);
						}

						if (tick.text.Length > 0)
						{
							int calcWidth = (int)gfx.MeasureString(tick.text, font).Width;
							// Moves the origin to the bottom of the label's span and rotates by
							// 270 degrees, so the text reads upward and covers exactly the span
							// CalcTextPos chose. The transform is restored after each label.
							gfx.TranslateTransform(xFrom + (int)(0.125 * font.Height), yFrom + CalcTextPos(tick.pos, calcWidth) + calcWidth);
							gfx.RotateTransform(270);
							gfx.DrawString(tick.text, font, colorBrush, 0, 0);
							gfx.Transform = oldMatrix;
						}
					}
				}
			}
			else
			{
				// Position == TopLeft
				xFrom += GetAdditionalWidth();
				gfx.DrawLine(blackPen, xFrom, yFrom, xFrom, yTo);
				if (IsSingleNamelessVertical())
				{
					// No label
					foreach (DoubleTick tick in tickList.ticks)
					{
						if (!tick.IsValid)
						{
							continue;
						}

						if (tick.drawTick)
						{
							gfx.DrawLine(blackPen, xFrom, yFrom + tick.pos, xFrom + tickSize, yFrom + tick.pos);
						}
						gfx.DrawString(tick.text, font, colorBrush, xFrom + tickSize + 1, yFrom + CalcTextPos(tick.pos, textWidth));
					}
				}
				else
				{
					// We have a label
					Matrix oldMatrix = gfx.Transform;
					foreach (DoubleTick tick in tickList.ticks)
					{
						if (!tick.IsValid)
						{
							continue;
						}

						if (tick.drawTick)
						{
							gfx.DrawLine(blackPen, xFrom, yFrom + tick.pos, xFrom + tickSize, yFrom + tick.pos);
						}

						if (tick.text.Length > 0)
						{
							// We only have to rotate 90 degrees
							int calcWidth = (int)gfx.MeasureString(tick.text, font).Width;
							gfx.TranslateTransform(xFrom + (int)(0.125 * font.Height) + tickSize,
								yFrom + CalcTextPos(tick.pos, calcWidth) + calcWidth);
							gfx.RotateTransform(270);
							gfx.DrawString(tick.text, font, colorBrush, 0, 0);
							gfx.Transform = oldMatrix;
						}
					}
				}
			}
			// Extras are drawn after the axis so they appear on top of it.
			PaintExtra(gfx, clientRect);
			gfx.CompositingQuality = cmpQ;
			gfx.InterpolationMode = itpM;
			gfx.SmoothingMode = smtM;
		}
	}

	public class AxisValueLayout : AxisLayout
	{
		protected AxisValue parent;

		public AxisValueLayout(AxisValue parent, Orientation align, qualelia.View.FFT.Position pos, bool flipped, Notation notation, int colorIndex)
			: base(align, pos, flipped, notation, colorIndex)
		{
			this.parent = parent;
		}

		public override Axis Parent
		{
			get
			{
				return parent;
			}
		}

		/// <summary>
		/// Ticks come from the axis's own scale. The left operand is read before SetLocaLWidth
		/// runs, so the old width is compared with the value the call returns.
		/// </summary>
		public override bool DoLayout(Graphics gfx)
		{
			tickList = parent.CurrentScale.CalcTicks(parent);

			parent.CurrentScale.Format(parent);

			int width = InternalLayout(gfx);
			return parent.Control.LocalWidth != parent.Control.SetLocaLWidth(width);
		}
	}

	internal class AxisBaseLayout : AxisLayout
	{
		private readonly AxisBase parent;

		public AxisBaseLayout(AxisBase parent, Orientation align, qualelia.View.FFT.Position pos, bool flipped, Notation notation, int colorIndex)
			: base(align, pos, flipped, notation, colorIndex)
		{
			this.parent = parent;
		}

		public override Axis Parent
		{
			get
			{
				return parent;
			}
		}

		/// <summary>
		/// Unlike the value axis, the ticks come from the manager's shared base-axis list, not from
		/// this axis's scale.
		/// </summary>
		public override bool DoLayout(Graphics gfx)
		{
			tickList = parent.Manager.GetTicklistAb();

			parent.CurrentScale.Format(parent);

			return parent.Control.LocalWidth != parent.Control.SetLocaLWidth(InternalLayout(gfx));
		}
	}

	internal class AxisFactorLayout : AxisLayout
	{
		private readonly AxisFactor parent;

		public AxisFactorLayout(AxisFactor parent, Orientation align, qualelia.View.FFT.Position pos, bool flipped, Notation notation, int colorIndex)
			: base(align, pos, flipped, notation, colorIndex)
		{
			this.parent = parent;
		}

		public override Axis Parent
		{
			get
			{
				return parent;
			}
		}

		/// <summary>
		/// For inverted scale types the reciprocal is used, so factor 2 becomes 0.5.
		/// </summary>
		double GetFactorForTickValues()
		{
			double retval = parent.Factor;
			if (AbManager.IsInvertedScaleType(parent.CurrentScaleType))
				retval = 1 / retval;

			return retval;
		}

		double GetOffsetForTickValues()
		{
			return parent.Offset;
		}

		/// <summary>
		/// Keeps the shared tick positions but relabels their values as value / factor + offset.
		/// Example: factor 2 and offset 1 turn 10 into 6, and under an inverted scale 10 becomes
		/// 21. A factor of 0 yields an empty list instead of dividing by zero.
		/// </summary>
		public override bool DoLayout(Graphics gfx)
		{
			DoubleTickList tl;

			double factor = GetFactorForTickValues();
			double offset = GetOffsetForTickValues();

			if (factor == 0)
			{
				tl = new DoubleTickList();
			}
			else
			{
				tl = parent.Manager.GetTicklistAb();
				if (factor != 1 || offset != 0)
				{
					foreach (DoubleTick tick in tl.ticks)
					{
						tick.value = tick.value / factor + offset;
					}
				}
			}
			tickList = tl;

			parent.CurrentScale.Format(parent);

			return parent.Control.LocalWidth != parent.Control.SetLocaLWidth(InternalLayout(gfx));
		}
	}

	internal class AxisColorLayout : AxisValueLayout
	{
		/// <summary>
		/// Thickness reserved for the color bar when ColorMode is on; the bar itself is painted 15
		/// px wide inside it.
		/// </summary>
		private const int ColorBarWidth = 20;

		public AxisColorLayout(AxisValue parent, Orientation align, qualelia.View.FFT.Position pos, bool flipped, Notation notation,
								int colorIndex)
			: base(parent, align, pos, flipped, notation, colorIndex)
		{
		}

		/// <summary>
		/// The color range is refreshed before the base layout. The cast requires the manager to be
		/// a concrete Manager.
		/// </summary>
		public override bool DoLayout(Graphics gfx)
		{
			(Parent.Manager as Manager).ColorManager.UpdateColorRange();
			return base.DoLayout(gfx);
		}

		public override int GetAdditionalWidth()
		{
			if (!parent.ColorMode)
			{
				return 0;
			}
			return ColorBarWidth;
		}

		/// <summary>
		/// Places the 15 px bar inside the reserved area: along the top edge for the bottom
		/// position, near the lower edge for the top position, at the right edge for the right
		/// position, and 5 px in from the left for the left position.
		/// </summary>
		protected override void PaintExtra(Graphics gfx, Rectangle clientRectangle)
		{
			if (!parent.ColorMode)
			{
				return;
			}
			Rectangle rect = clientRectangle;
			if (align == Orientation.Horizontal)
			{
				if (pos == qualelia.View.FFT.Position.BottomRight)
				{
					rect = new Rectangle(new Point(rect.X,
												 rect.Y),
									   new Size(rect.Width, 15));
					PaintColorRectangle(gfx, rect, true);
				}
				else
				{
					rect = new Rectangle(new Point(rect.X,
												   rect.Bottom - ColorBarWidth - 5),
										 new Size(rect.Width, 15));
					PaintColorRectangle(gfx, rect, true);
				}
			}
			else if (pos == qualelia.View.FFT.Position.TopRight)
			{
				rect = new Rectangle(new Point(rect.Right - ColorBarWidth,
											   rect.Y),
									 new Size(15, rect.Height));
				PaintColorRectangle(gfx, rect, false);
			}
			else
			{
				rect = new Rectangle(new Point(rect.X + 5,
											   rect.Y),
									 new Size(15, rect.Height));
				PaintColorRectangle(gfx, rect, false);
			}
		}

		/// <summary>
		/// Fills an int buffer with one color per row, taken from ColorManager.GetColor at the
		/// row's fraction of the height. The buffer is wrapped as a 32bpp premultiplied bitmap
		/// (stride = 4 bytes per pixel) and drawn. For horizontal bars the Graphics is rotated -90
		/// degrees around the rect and the size swapped, so rows run along the axis.
		/// </summary>
		private unsafe void PaintColorRectangle(Graphics gfx, Rectangle rect, bool bHorizontal)
		{
			Manager manager = Parent.Manager as Manager;
			if (manager == null)
				return;

			System.Drawing.Drawing2D.Matrix oldMatrix = null;
			if (bHorizontal)
			{
				oldMatrix = gfx.Transform;
				gfx.TranslateTransform(rect.Location.X, rect.Location.Y);
				gfx.RotateTransform(-90);
				gfx.TranslateTransform(-rect.Location.X, -rect.Location.Y);
				gfx.TranslateTransform(-ColorBarWidth, 0);
				rect = new Rectangle(rect.Location, new Size(rect.Height, rect.Width));
			}
			int[] buffer = new int[rect.Width * rect.Height];
			fixed (int* p = &buffer[0])
			{
				int* pBuffer = p;
				double height = rect.Height - 1;
				// Chooses whether buffer row 0 gets the highest or the lowest fraction. Example:
				// with 100 rows the divisor is 99, so the fractions run from 0.01 to about 1.01.
				if (flipped == bHorizontal)
				{
					for (int y = rect.Height - 1; y >= 0; y--)
					{
						int colorPix = manager.ColorManager.GetColor((y + 0.99) / height);
						for (int x = 0; x < rect.Width; x++)
						{
							*pBuffer++ = colorPix;
						}
					}
				}
				else
				{
					for (int y = 0; y < rect.Height; y++)
					{
						int colorPix = manager.ColorManager.GetColor((y + 0.99) / height);
						for (int x = 0; x < rect.Width; x++)
						{
							*pBuffer++ = colorPix;
						}
					}
				}
				// The bitmap reads the pinned buffer directly, so it is drawn and disposed inside
				// the fixed block.
				using (Bitmap bmp = new Bitmap(rect.Width, rect.Height, rect.Width * 4, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, new IntPtr(p)))
				{
					gfx.DrawImage(bmp, rect);
				}
			}

			if (oldMatrix != null)
				gfx.Transform = oldMatrix;
		}
	}

	public class AxisTimeLayout : AxisLayout
	{
		protected AxisTime parent;

		public AxisTimeLayout(AxisTime parent, Orientation align, qualelia.View.FFT.Position pos, bool flipped, Notation notation, int colorIndex)
			: base(align, pos, flipped, notation, colorIndex)
		{
			this.parent = parent;
		}

		public override Axis Parent
		{
			get
			{
				return parent;
			}
		}

		public override bool DoLayout(Graphics gfx)
		{
			tickList = parent.CurrentScale.CalcTicks(parent);

			parent.CurrentScale.Format(parent);

			int width = InternalLayout(gfx);
			return parent.Control.LocalWidth != parent.Control.SetLocaLWidth(width);
		}

		/// <summary>
		/// Draws a filled triangle at the pixel of the sync curve's selected record. The base is 20
		/// px wide on one edge of the rectangle and the apex lies on the opposite edge. Nothing is
		/// drawn when there is no synchronization curve.
		/// </summary>
		protected override void PaintExtra(Graphics gfx, Rectangle clientRectangle)
		{
			//triangle marker that shows the selected record of the sync curve
			base.PaintExtra(gfx, clientRectangle);
			AcManager acManger = ((Manager)parent.Manager).AcManager;
			if (acManger.GetSynchronizationCurve() == null) return;

			Color markerColor = parent.Manager.GetResourceSettings().markerColor;
			Brush selectionBrush = parent.Manager.ResourceManager.ManagedBrush(markerColor, true);

			int selectedRecord = acManger.SelectedRecord;
			// x is the position along the axis, taken from the AtManager's axis.
			int x = parent.AtManager.Axis.GetPixelByRecord(selectedRecord);

			int xFrom = clientRectangle.Left;
			int xTo = clientRectangle.Right - 1;
			int yFrom = clientRectangle.Top;
			int yTo = clientRectangle.Bottom - 1;

			Point[] points = new Point[3];

			if (align == Orientation.Horizontal)
			{
				if (pos == qualelia.View.FFT.Position.BottomRight)
				{
					points[0] = new Point(xFrom + x - 10, yTo);
					points[1] = new Point(xFrom + x + 10, yTo);
					points[2] = new Point(xFrom + x, yFrom);
				}
				else
				{
					points[0] = new Point(xFrom + x - 10, yFrom);
					points[1] = new Point(xFrom + x + 10, yFrom);
					points[2] = new Point(xFrom + x, yTo);

				}

			}
			else if (pos == qualelia.View.FFT.Position.TopRight)
			{
				points[0] = new Point(xFrom, yFrom + x - 10);
				points[1] = new Point(xFrom, yFrom + x + 10);
				points[2] = new Point(xTo, yFrom + x);
			}
			else
			{
				points[0] = new Point(xTo, yFrom + x - 10);
				points[1] = new Point(xTo, yFrom + x + 10);
				points[2] = new Point(xFrom, yFrom + x);
			}

			System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
			path.StartFigure();
			path.AddLines(points);
			path.CloseFigure();
			gfx.FillPath(selectionBrush, path);
		}
	}
}
