/*
 * Draws a graph's legend into an overlay window and handles mouse and drag-and-drop on it.
 * PositionLegend anchors the legend rectangle, and the RectLegend setter creates the overlay,
 * whose paint callback runs InternalPaint. Painting draws each y-axis's channels as a connector
 * tree with icons and text, can widen the rectangle, and records each channel's status-icon
 * rectangle for later hit testing. GetObjectFromPoint maps a point to an axis, channel or icon
 * tooltip string for the hover, context-menu and drag handlers. Marker values from UpdateLegend,
 * the drop-arrow state and the static DragSource are kept between calls.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.View.GraphMan.Common;
using qualelia.View.Utility;
using Icons.Gui.Standard;
using qualelia.View.Properties;
using Icons.Gui.All;
using qualelia.Utility;

namespace qualelia.View.GraphMan
{
	#region class GraphLegend
	public class GraphLegend : IDisposable
	{
		public GraphLegend(Graph graph)
		{
			nr = graph.Nr;
			this.graph = graph;
		}

		/// <summary>
		/// Closes the overlay and disposes the menu, then nulls both so a second call does nothing;
		/// a later non-empty RectLegend would create a fresh overlay.
		/// </summary>
		public void Dispose()
		{
			overlay?.Close();
			overlay = null;
			contextMenu?.Dispose();
			contextMenu = null;
		}

		public Rectangle RectLegend
		{
			get { return rectLegend; }
			// The overlay is created lazily on the first non-empty rectangle, with OnPaint as its
			// paint callback; later changes only move or resize it. An equal value returns early,
			// and an empty one with no overlay creates nothing.
			set
			{
				if (rectLegend == value)
					return;
				rectLegend = value;
				if (overlay == null && !rectLegend.IsEmpty)
				{
					overlay = graph.manager.CreateOverlayWindow(rectLegend, OnPaint, 0);
				}
				if (overlay != null)
				{
					overlay.Bounds = rectLegend;
				}
			}
		}
		public void Invalidate(bool bUpdate)
		{
			// Does nothing until the overlay exists; bUpdate additionally forces the pending
			// repaint to run immediately.
			if (overlay != null)
			{
				overlay.Invalidate();
				if (bUpdate)
					overlay.Update();
			}
		}

		/// <summary>
		/// Anchors the legend inside graph.rectInner with an OuterOffset margin, in a corner picked
		/// by layout. For example, LeftToRight with rectInner.Right = 500 and width 120 gives x =
		/// 500 - 5 - 120 = 375. A layout not listed leaves the point at (0, 0).
		/// </summary>
		public void PositionLegend(Size legendSize)
		{
			Point p = new();
			switch (graph.manager.LayoutType)
			{
				case LayoutType.RightToLeft:
				case LayoutType.BottomToTop:
					p = new Point(graph.rectInner.Left + OuterOffset, graph.rectInner.Top + OuterOffset);
					break;

				case LayoutType.LeftToRight:
					p = new Point(graph.rectInner.Right - OuterOffset - legendSize.Width, graph.rectInner.Top + OuterOffset);
					break;

				case LayoutType.TopToBottom:
					p = new Point(graph.rectInner.Left + OuterOffset, graph.rectInner.Bottom - OuterOffset - legendSize.Height);
					break;
			}
			RectLegend = new Rectangle(p, legendSize);

			if (overlay != null)
			{
				overlay.Visible = graph.manager.LegendStyle != LegendStyle.Invisible;
				// LegendOpacity is a percentage scaled to 0–255 with integer division, e.g. 80
				// gives 80 * 255 / 100 = 204; other styles use full opacity.
				if (graph.manager.LegendStyle == LegendStyle.Opaque)
					overlay.Alpha = graph.manager.Config.LegendOpacity * 255 / 100;
				else
					overlay.Alpha = 255;
			}
		}

		protected void OnPaint(object sender, PaintEventArgs e)
		{
			InternalPaint(e.Graphics);
		}

		/// <summary>
		/// The background is drawn before the translation, but the channel rows are drawn after it,
		/// so each cr.rectLegend is relative to the legend's origin.
		/// </summary>
		protected void InternalPaint(Graphics g)
		{
			if (graph == null || graph.manager.LegendStyle == LegendStyle.Invisible)
				return;

			GdiResources gdi = graph.gdi;

			// Rows stay on one line, and text too long for its row rectangle ends in an ellipsis.
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Near;
			sf.LineAlignment = StringAlignment.Near;
			sf.Trimming = StringTrimming.EllipsisCharacter;
			sf.FormatFlags |= StringFormatFlags.NoWrap;

			// Row height from the legend font, plus one. It is the vertical step per channel and
			// the connector column width, and it is stored because IsOnVisibilityIcon,
			// CreateDragImage and UpdateArrowPosition read the value from the last paint.
			widthYAxis = (int)(g.MeasureString("0", gdi.fontLegend).Height + 1);

			bool bShowVisibleIcons = graph.manager.Config.ShowVisibleIcons;

			// clear background of legend
			if (graph.manager.Config.LegendStyle == LegendStyle.Opaque)
			{
				g.FillRectangle(gdi.brushLegendBack, rectLegend);
				g.DrawRectangle(Pens.Black, rectLegend.X, rectLegend.Y, rectLegend.Width - 1, rectLegend.Height - 1);
			}

			// store trafo and switch to client coordinates of manager
			Matrix m1 = g.Transform;
			// m1 keeps the incoming transform for the restore at the end, while the clone is
			// shifted by the legend's location.
			Matrix m2 = g.Transform.Clone();
			m2.Translate(rectLegend.X, rectLegend.Y);
			g.Transform = m2;

			bool realtime = graph.manager.Realtime;
			var clt = graph.manager.CustomLegend;
			// Marker x texts are generated once per paint, before the per-channel texts that use
			// them.
			if (clt.IsValid)
				clt.GenerateXTexts(currentX, currentScalePos, realtime);

			bool showLegendValues = graph.manager.LegendFormat == LegendFormat.NamesAndValuesWithDefaultFormatting ||
									graph.manager.LegendFormat == LegendFormat.NamesAndValuesWithCustomFormatting;
			// These carry over between channels of one axis, so later rows can extend the
			// connector drawn for the first.
			int x0 = 0, x1 = 0, y = 0;

			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;

			foreach (YAxis yax in graph.yAxises)
			{
				bool first = true;
				Pen axisPen = null;

				foreach (ChannelRef cr in yax.channelRefs)
				{
					if (cr.rectLegend.IsEmpty)
						continue;

					int w = widthYAxis;

					// draw line from plot
					if (first)
					{
						first = false;
						// The first channel of an axis fixes the pen, the stub and the connector
						// column. With w = 16 and Left = 4: x1 = 4 + 12 = 16, x0 = (4 + 16) / 2 =
						// 10, y = Top + 8. The width is set on the pen object itself.
						if (yax.Config.UseCustomColor)
							axisPen = gdi.GetCustomPen(yax.Config.CustomColor);
						else
							axisPen = gdi.penChannel[cr.ColorIndex];
						axisPen.Width = 1;
						x0 = cr.rectLegend.Left;
						x1 = x0 + w * 3 / 4;
						x0 = (x0 + x1) / 2;
						y = cr.rectLegend.Top + w / 2;
						g.DrawLine(axisPen, cr.rectLegend.Left, y, x1, y);
					}
					else
					{
						// Later channels continue a vertical line down by w from the previous
						// row's y and branch right to x1, so rows are assumed to be w apart.
						g.DrawLine(axisPen, x0, y, x0, y + w);
						y += w;
						g.DrawLine(axisPen, x0, y, x1, y);
					}

					int visibleIconWidth = 0;

					if (bShowVisibleIcons)
					{
						// Centers the 16-pixel eye icon vertically in the row and shifts the text
						// right by the icon width plus its margin.
						int yDiff = (cr.rectLegend.Height - VisibleIconHeight) / 2;
						visibleIconWidth = VisibleIconWidth + VisibleIconMargin;
						Rectangle rectVisibleIcon = new Rectangle(cr.rectLegend.Left + w, cr.rectLegend.Top + yDiff, VisibleIconWidth, VisibleIconHeight);
						Image visibilityIcon;
						// Channels with dynamic visibility get the inactive eye variants.
						if (cr.IsUsingDynamicVisibility)
							visibilityIcon = cr.IsVisible ? Icons.Gui.All.Images.EyeVisibleInactive(16) : Icons.Gui.All.Images.EyeInvisibleInactive(16);
						else
							visibilityIcon = cr.IsVisible ? Icons.Gui.Standard.Images.Visible(16) : Icons.Gui.Standard.Images.Invisible(16);
						g.DrawImage(visibilityIcon, rectVisibleIcon);
					}

					string text;

					if (clt.IsValid)
					{
						text = clt.GenerateText(cr, realtime);

					}
					else
					{
						// A value is requested only when marker 0 holds a timestamp and the
						// channel is visible and supports value lookup; otherwise long.MinValue
						// asks for the name alone.
						bool showValue = showLegendValues && currentX[0] != long.MinValue && cr.GetValueIsSupported && cr.IsVisible;
						text = cr.GetLegendText(showValue ? currentX[0] : long.MinValue, currentScalePos[0]);
					}

					int spaceBetweenIcon = (int)(GdiResources.iconSize.Width * 0.2);
					// If both are set, the error icon takes precedence over the overflow warning
					// below.
					bool showErrorIcon = !cr.Valid || cr.ErrorCode != 0;
					bool showOverflowIcon = cr.BufferOverflow && cr.IsVisible;

					SizeF measure = g.MeasureString(text, gdi.fontLegend);

					// Full width needed for this row: text, row offset, connector column, eye
					// icon, optional status icon plus a 20% gap, and InnerOffset. For example,
					// 100.3 + 5 + 16 + 18 rounds up to 140, and 145 with the offset.
					int legendWidth = (int)Math.Ceiling(measure.Width + cr.rectLegend.Left + w + visibleIconWidth);
					if (showErrorIcon || showOverflowIcon) legendWidth += spaceBetweenIcon + GdiResources.iconSize.Width;
					legendWidth += InnerOffset;

					// The legend only grows here, never shrinks, and it does so mid-paint through
					// the setter. LeftToRight grows leftward keeping the right edge, clamped at
					// rectInner.Left + OuterOffset. Other layouts grow rightward, clamped at
					// rectInner.Right - OuterOffset.
					if (legendWidth > rectLegend.Width)
					{
						if (graph.manager.LayoutType == LayoutType.LeftToRight)
						{
							int newLeft = Math.Max(graph.rectInner.Left + OuterOffset, rectLegend.Right - legendWidth);
							RectLegend = new Rectangle(newLeft, rectLegend.Top, rectLegend.Right - newLeft, rectLegend.Height);
						}
						else
						{
							int newWidth = Math.Min(legendWidth, graph.rectInner.Right - OuterOffset - rectLegend.Left);
							RectLegend = new Rectangle(rectLegend.Location, new Size(newWidth, rectLegend.Height));
						}
					}

					int x = cr.rectLegend.Left + w + visibleIconWidth;
					// Text width left after reserving room for the status icon; this uses the
					// possibly widened rectangle.
					int rectWidth = rectLegend.Width - x - InnerOffset - (showErrorIcon || showOverflowIcon ? spaceBetweenIcon + GdiResources.iconSize.Width : 0);

					Brush textBrush = gdi.brushChannel[cr.ColorIndex];
					// Digital non-text channels use a separate brush when one is set; otherwise
					// the channel color is used.
					if (cr.Digital && !cr.IsText && gdi.BrushLegendDigitalText != null)
						textBrush = gdi.BrushLegendDigitalText;

					g.DrawString(text, gdi.fontLegend, textBrush, new Rectangle(x, cr.rectLegend.Top, rectWidth, gdi.fontLegend.Height), sf);

					Image img = null;
					if (showErrorIcon)
						img = GdiResources.error;
					else if (showOverflowIcon)
						img = GdiResources.warning;
					if (img != null)
					{
						// Puts the icon just after the drawn text, capped at rectWidth so it
						// follows truncated text. For example, Left 4, w 16, no eye icon, text 80
						// and gap 3 give wx = 103.
						int wx = (int)(cr.rectLegend.Left + w + visibleIconWidth + Math.Min(rectWidth, measure.Width) + spaceBetweenIcon);
						int wy = cr.rectLegend.Top + (cr.rectLegend.Height - GdiResources.iconSize.Height) / 2;
						// Stored in legend-local coordinates for GetObjectFromPoint. The else
						// branch clears it so an earlier icon no longer hit-tests.
						cr.rectWarningIcon = new Rectangle(wx, wy, img.Width, img.Height);
						g.DrawImageUnscaled(img, wx, wy);
					}
					else
						cr.rectWarningIcon = Rectangle.Empty;
				}

			}
			// restore trafo
			g.Transform = m1;

			// arrow
			if (arrowIndex >= 0)
				g.DrawImageUnscaled(GdiResources.arrows.Images[arrowIndex], arrowLocation);
		}

		/// <summary>
		/// Only indices 0 and 1 exist; other indices are ignored. An unchanged timestamp and scale
		/// position is skipped unless force is set. Layout is redone only when a marker switches
		/// between long.MinValue and a real timestamp, since values then appear or vanish in the
		/// texts; other changes just repaint.
		/// </summary>
		public void UpdateLegend(int markerIndex, long timestamp, double scalePos, bool force)
		{
			if (markerIndex >= 0 && markerIndex < currentX.Length)
			{
				if (currentX[markerIndex] == timestamp && currentScalePos[markerIndex] == scalePos && !force)
					return;

				currentScalePos[markerIndex] = scalePos;

				if (currentX[markerIndex] == long.MinValue && timestamp != long.MinValue)
				{
					currentX[markerIndex] = timestamp;
					graph.LayoutLegend(null);
				}
				else if (currentX[markerIndex] != long.MinValue && timestamp == long.MinValue)
				{
					currentX[markerIndex] = timestamp;
					graph.LayoutLegend(null);
				}
				else
					currentX[markerIndex] = timestamp;
				Invalidate(false);
			}
		}

		/// <summary>
		/// Shifts by the manager's Left and Top before painting, then restores the caller's
		/// transform.
		/// </summary>
		public void Print(Graphics printGfx)
		{
			// store trafo and switch to client coordinates of manager
			Matrix m1 = printGfx.Transform;
			Matrix m2 = printGfx.Transform.Clone();
			m2.Translate(graph.manager.Left, graph.manager.Top);
			printGfx.Transform = m2;

			InternalPaint(printGfx);

			// restore trafo
			printGfx.Transform = m1;
		}

		protected object GetObjectFromPoint(Point p)
		{
			return GetObjectFromPoint(p, true);
		}

		/// <summary>
		/// Converts to legend-local coordinates. Axis headers are tested first when bReturnYAxis is
		/// set, and channels only of axes whose legend bottom lies at or below the point. A status
		/// icon returns the overflow text or, for an error, an empty string; null means nothing was
		/// hit.
		/// </summary>
		protected virtual object GetObjectFromPoint(Point p, bool bReturnYAxis)
		{
			p = new Point(p.X - RectLegend.X, p.Y - RectLegend.Y);

			foreach (YAxis yax in graph.yAxises)
			{
				if (bReturnYAxis)
				{
					if (yax.RectLegend.Contains(p))
						return yax;
				}
				if (yax.RectLegend.Bottom >= p.Y)
				{
					foreach (ChannelRef cr in yax.channelRefs)
					{
						if (cr.rectLegend.Contains(p))
							return cr;
						if (cr.rectWarningIcon.Contains(p))
						{
							if (cr.BufferOverflow)
								return Resources.BufferOverflowWarning;
							return string.Empty;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Tests only the horizontal position, for a column starting widthYAxis + InnerOffset from
		/// the legend's left edge and VisibleIconWidth + VisibleIconMargin wide.
		/// </summary>
		protected virtual bool IsOnVisibilityIcon(int x)
		{
			if (!graph.manager.Config.ShowVisibleIcons)
				return false;

			x = x - rectLegend.Left - widthYAxis - InnerOffset;
			return x >= 0 && x < VisibleIconWidth + VisibleIconMargin;
		}

		protected void SetCursor(Cursor newCursor)
		{
			if (graph.content == null) return;
			// Assigns only on change, avoiding redundant cursor sets on every move.
			if (graph.content.Cursor != newCursor)
				graph.content.Cursor = newCursor;
		}

		/// <summary>
		/// Returns true when the pointer is over a legend object, and false over empty space or a
		/// channel's eye icon.
		/// </summary>
		public bool MouseMove(MouseEventArgs e)
		{
			Point p = new Point(e.X, e.Y);
			object o = GetObjectFromPoint(p);
			if (o == null)
			{
				SetCursor(Cursors.Arrow);
				return false;
			}

			if (o is YAxis)
			{
				SetCursor(GdiResources.cursors[4]);
			}
			else
			{
				if (o is ChannelRef cr)
				{
					if (IsOnVisibilityIcon(p.X))
					{
						SetCursor(Cursors.Arrow);
						return false;
					}

					if (cr.Digital)
						SetCursor(GdiResources.cursors[1]);
					else
						SetCursor(GdiResources.cursors[0]);

					// A valid custom tooltip template gets fresh marker texts before generating
					// the channel text; otherwise the channel comment is shown.
					if (graph.manager.CustomLegendTooltip.IsValid)
					{
						graph.manager.CustomLegendTooltip.GenerateXTexts(currentX, currentScalePos, graph.manager.Realtime);
						TooltipText = graph.manager.CustomLegendTooltip.GenerateText(cr, graph.manager.Realtime);
					}
					else
						TooltipText = cr.GetComment();
				}
				else
				{
					if (o is string s)
					{
						// An empty string, from an error icon, clears the tooltip without the help
						// cursor.
						if (!s.Equals(string.Empty))
							SetCursor(Cursors.Help);
						TooltipText = s;
					}
				}
			}

			return true;
		}

		public bool MouseUp(MouseEventArgs e)
		{
			// Right clicks open a menu, which is reused and cleared each time. A channel gets
			// remove (enabled only if signals may change) and show/hide items; an axis gets a
			// remove item only when signals may change. Every path returns true.
			if (e.Button == MouseButtons.Right && graph.manager.AllowInteraction)
			{
				Point p = new Point(e.X, e.Y);
				object o = GetObjectFromPoint(p);
				if (o == null)
					return true;

				if (contextMenu == null)
					contextMenu = new ContextMenuStrip();
				contextMenu.Items.Clear();

				var cr = o as ChannelRef;
				if (cr != null)
				{
					var menuItem = new ToolStripMenuItem(Resources.RemoveSignal, Icons.Gui.Standard.Images.Delete(16), OnRemoveAxisOrSignal);
					menuItem.Tag = cr;
					menuItem.Enabled = graph.manager.AllowChangeSignals;
					contextMenu.Items.Add(menuItem);
					menuItem = new ToolStripMenuItem(cr.IsVisible ? Resources.HideSignal : Resources.ShowSignal,
						cr.IsVisible ? Icons.Gui.Standard.Images.Invisible(16) : Icons.Gui.Standard.Images.Visible(16), OnToggleSignalVisibility);
					menuItem.Tag = cr;
					contextMenu.Items.Add(menuItem);
				}
				else if (o is YAxis && graph.manager.AllowChangeSignals)
				{
					var menuItem = new ToolStripMenuItem(Resources.Recorder_RemoveYAxis, null, OnRemoveAxisOrSignal);
					menuItem.Tag = o;
					contextMenu.Items.Add(menuItem);
				}

				// No items means no menu, e.g. an axis with signal changes disallowed.
				if (contextMenu.Items.Count > 0)
					contextMenu.Show(graph.manager.PointToScreen(p));
			}
			return true;
		}

		protected void OnRemoveAxisOrSignal(object sender, EventArgs e)
		{
			var mi = sender as ToolStripMenuItem;
			if (mi == null)
				return;
			var cr = mi.Tag as ChannelRef;
			if (cr != null)
			{
				var gm = graph.manager;
				// Real-time updates are suspended around the removal, layout and repaint, and
				// resumed last. A channel is detached from its axis before it is disposed.
				gm.SuspendRealTime();
				cr.yAxis.RemoveChannel(cr);
				cr.Dispose();
				gm.DoLayout();
				Invalidate(false);
				gm.ResumeRealTime();
			}
			else
			{
				var yax = mi.Tag as YAxis;
				if (yax != null)
				{
					var gm = graph.manager;
					gm.SuspendRealTime();
					yax.Graph.RemoveYAxis(yax, true);
					gm.DoLayout();
					Invalidate(false);
					gm.ResumeRealTime();
				}
			}
		}

		protected void OnToggleSignalVisibility(object sender, EventArgs e)
		{
			var mi = sender as ToolStripMenuItem;
			if (mi != null)
			{
				var cr = mi.Tag as ChannelRef;
				if (cr != null)
				{
					cr.ToggleVisibility();
				}
			}
		}

		protected Bitmap CreateDragImage(object srcObject, out Point hotSpot)
		{
			hotSpot = new Point(0, 0);
			if (!(srcObject is ChannelRef cr))
				return null;

			// Height is at least 17, and both sides are capped at 255.
			int h = Math.Max(widthYAxis, 17);
			var rectIcon = new Rectangle(0, 0, 20, h);
			var rectText = new Rectangle(rectIcon.Right, 0, cr.rectLegend.Width - widthYAxis, h);

			Graphics gref = Graphics.FromHwnd(IntPtr.Zero);
			var img = new Bitmap(Math.Min(255, rectText.Right), Math.Min(255, h), gref);
			gref.Dispose();
			Graphics gdr = Graphics.FromImage(img);
			gdr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
			// Magenta fills the background and is the same color passed to DragImage as the
			// transparent key.
			gdr.FillRectangle(Brushes.Magenta, 0, 0, img.Width, img.Height);

			var il = graph.manager.ViewHost.GetChannelImageList();
			int index = cr.ImageIndex;
			// The channel icon is drawn only when its index exists in the image list.
			if (index < il.Images.Count)
				il.Draw(gdr, rectIcon.Location, index);
			gdr.DrawString(cr.Name, graph.gdi.fontLegend, Brushes.Black, rectText.X, rectText.Y);

			gdr.Dispose();
			// The hot spot sits at the left edge, vertically centered.
			hotSpot.Y = img.Height / 2;
			hotSpot.X = 0;
			return img;
		}

		public bool MouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				Point pos = Cursor.Position;
				var p = new Point(e.X, e.Y);
				object o = GetObjectFromPoint(p);
				if (o == null)
					return false;

				GraphManager gm = graph.manager;

				// Dragging a 2D axis drags its first channel instead.
				var yax = o as YAxis2D;
				if (yax != null)
					o = yax.channelRefs[0];

				bool oldVisible = true;

				var cr = o as ChannelRef;
				if (cr != null)
				{
					if (IsOnVisibilityIcon(p.X))
					{
						cr.ToggleVisibility();
						return true;
					}

					// highlight selected channel
					gm.SetSelectedChannel(cr, this);

					// no signal can be added (only reorganized)
					if (!gm.AllowChangeSignals)
						return false;

					// While dragging, the channel is emphasized with a thicker pen and forced
					// visible; both are undone after the drop unless the channel was removed.
					oldVisible = cr.IsVisible;
					cr.PenWidth += 1;
					cr.IsVisible = true;
					graph.content.Refresh();
					Invalidate(true);
				}

				// no signal can be added (only reorganized)
				if (!gm.AllowChangeSignals)
					return false;

				gm.OnBeginDrag();
				var gmdo = new GraphManDragObject(o as IDragDropObject, graph.manager.ViewHost);
				// Static, so GiveFeedback can read the dragged object; cleared once DoDragDrop
				// returns.
				DragSource = o;
				Bitmap img = CreateDragImage(o, out var hotspot);
				var data = new DataObject(gmdo);
				var cr2 = o as ChannelRef; // data exchange of signal with outside
				if (cr2 != null)
					data.SetData(new ChannelDragObject(cr2.Id));
				DragDropEffects ddeactive;
				if (img != null)
				{
					// Hides the drag image while the tooltip is cleared, then shows it again.
					DragImage.ShowImage(false);
					graph.content.ShowTooltip(null, new Point(e.X, e.Y));
					DragImage.ShowImage(true);
					using (new DragImage(img, Color.Magenta, hotspot))
						ddeactive = graph.content.DoDragDrop(data, DragDropEffects.Move);
				}
				else
				{
					ddeactive = graph.content.DoDragDrop(data, DragDropEffects.Move);
				}
				DragSource = null;

				if (cr != null)
				{
					// Comparing with the cursor position captured at the press tells a real drag
					// from a click. A drag that lands nowhere removes the channel.
					if (ddeactive == DragDropEffects.None && pos != Cursor.Position)
					{
						cr.yAxis.RemoveChannel(cr);
						cr.Dispose();
					}
					else
					{
						cr.PenWidth -= 1;
						cr.IsVisible = oldVisible;
						graph.content?.Refresh();
						Invalidate(true);
					}
				}

				gm.OnEndDrag();
				// Layout is redone when the drop went to another manager or nowhere.
				if (gm != gmdo.CurrentGraphManager || ddeactive == DragDropEffects.None)
					gm.DoLayout();
			}
			return false;
		}

		public static void GiveFeedback(GiveFeedbackEventArgs e)
		{
			// Without a drop effect the system cursors are used; otherwise the cursor follows the
			// dragged object and the Control key.
			if (e.Effect == DragDropEffects.None)
			{
				e.UseDefaultCursors = true;
				return;
			}

			e.UseDefaultCursors = false;
			if (DragSource is YAxis)
				Cursor.Current = GdiResources.cursors[4];
			else
			if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
				Cursor.Current = GdiResources.cursors[6];
			else
				Cursor.Current = Cursors.Arrow;
		}

		/// <summary>
		/// The arrow points at the hovered channel's connector midpoint: index 0 sits above the
		/// row's center line, and index 1 just below it. Its location is converted back to manager
		/// coordinates. Any non-channel target sets -1, hiding the arrow, and a repaint happens
		/// only on change.
		/// </summary>
		protected void UpdateArrowPosition(object dragOver, Point dropPoint)
		{
			dropPoint = new Point(dropPoint.X - RectLegend.X, dropPoint.Y - RectLegend.Y);
			int ai = arrowIndex;
			Point al = arrowLocation;
			var chr = dragOver as ChannelRef;
			if (chr != null)
			{
				int x0 = chr.rectLegend.Left;
				int x1 = x0 + widthYAxis * 3 / 4;
				int x2 = (x0 + x1) / 2;
				int y = chr.rectLegend.Top + chr.rectLegend.Height / 2;
				if (dropPoint.Y > y)
				{
					arrowIndex = 1;
					arrowLocation = new Point(x2, y + 1);
				}
				else
				{
					arrowIndex = 0;
					arrowLocation = new Point(x2, y - GdiResources.arrows.ImageSize.Height);
				}

				arrowLocation = new Point(arrowLocation.X + RectLegend.X, arrowLocation.Y + RectLegend.Y);
			}

			else
				arrowIndex = -1;
			if (ai != arrowIndex || al != arrowLocation)
				Invalidate(false);
		}

		public bool DragOver(DragEventArgs e)
		{
			Point dropPoint = graph.manager.PointToClient(new Point(e.X, e.Y));
			// Repeated events at the same point return early, keeping the earlier result.
			if (prevDropPoint == dropPoint)
				return true;
			prevDropPoint = dropPoint;

			Rectangle rl = RectLegend;
			// Outside the legend the arrow is hidden and false is returned.
			if (!rl.Contains(dropPoint))
			{
				UpdateArrowPosition(null, dropPoint);
				return false;
			}

			if (GraphManDragObject.IsDragObjectSupported(e.Data, graph.manager, out string _))
			{
				e.Effect = e.AllowedEffect;
				// Dragged graphs are handed to the manager instead of showing an insertion arrow.
				if (e.Data.GetDataPresent("qualelia.View.GraphMan.GraphManDragObject") &&
					((GraphManDragObject)e.Data.GetData("qualelia.View.GraphMan.GraphManDragObject")).DragObject is Graph)
				{
					graph.manager.OnGraphDragOver(e);
					return true;
				}

				DragImage.ShowImage(false);
				object o = GetObjectFromPoint(dropPoint, false);
				UpdateArrowPosition(o, dropPoint);
				Invalidate(true);
				DragImage.ShowImage(true);
			}
			return true;
		}

		public void DragDrop(DragEventArgs e)
		{
			var gdo = GraphManDragObject.ExtractDragObjectFromClipboard(e.Data, graph.manager.ViewHost, graph.manager.ProviderId);
			if (gdo != null)
			{
				Point dropPoint = graph.manager.PointToClient(new Point(e.X, e.Y));
				object o = GetObjectFromPoint(dropPoint, false);
				// put this before all on the layer -> at the top of the legend list
				o ??= graph;

				GraphManager gm = graph.manager;
				gm.SuspendLayout();
				// arrowIndex tells the drop target whether to insert above (0) or below (1) the
				// hovered channel.
				gdo.DragObject.OnDrop(o, arrowIndex, new Point(e.X, e.Y));
				gm.ResumeLayout(false);
				gm.DoLayout();
			}

			// Reset even when nothing was extracted, so no stale arrow remains.
			arrowIndex = -1;
		}

		public void DragLeave()
		{
			// A null target hides the arrow.
			UpdateArrowPosition(null, new(0, 0));
		}

		private readonly Graph graph;

		protected qualelia.Utility.OverlayWindow overlay;
		protected Rectangle rectLegend;

		protected ContextMenuStrip contextMenu;

		public static readonly int OuterOffset = 5;
		public static readonly int InnerOffset = 5;

		/// <summary>
		/// Set during InternalPaint; zero until the first paint.
		/// </summary>
		private int widthYAxis;

		/// <summary>
		/// -1 means no arrow; 0 and 1 select the up or down image.
		/// </summary>
		protected int arrowIndex = -1;
		protected Point arrowLocation = new Point(0, 0);
		protected Point prevDropPoint = new Point(0, 0);

		private readonly int nr;

		/// <summary>
		/// Static, so it is shared by every legend during a drag.
		/// </summary>
		public static object DragSource;

		public static readonly int VisibleIconWidth = 16;
		public static readonly int VisibleIconHeight = 16;
		public static readonly int VisibleIconMargin = 2;

		/// <summary>
		/// Indexed by marker 0 and 1; long.MinValue marks a marker without a timestamp, and only
		/// index 0 drives the default value text.
		/// </summary>
		protected long[] currentX = new long[2];
		protected double[] currentScalePos = new double[2];

		/// <summary>
		/// Set by MouseMove for the hovered channel or status icon.
		/// </summary>
		public string TooltipText;
	}
	#endregion // class GraphLegend
}
