/*
 * Represents one plot pane inside a GraphManager: it owns a list of YAxis objects that share one
 * XAxis, plus the content, gripper and title controls and a legend. Layout runs in stages.
 * OnLayoutPhase1 sets rectAll, the title and rectInner, and returns the y axes' widths and the
 * width needed for signal bars. OnLayoutPhase2 cuts the axis, bar and x-axis strips out of
 * rectInner according to the LayoutType, then creates content, gripper and legend. OnEndLayout
 * shows the controls. The rest maps pixels to timestamps in the layout's direction, handles drag
 * and drop by reordering or copying graphs, and saves and loads the graph as XML.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Utility;
using qualelia.View.GraphMan.Common;
using qualelia.View.GraphMan.Utility;
using qualelia.View.Utility;
using qualelia.View.Utility.UserStrings.UI;

namespace qualelia.View.GraphMan
{
	using XmlHelper = qualelia.View.Utility.XmlHelper;
	using TimeRange = qualelia.Client.Data.TimeRange;
	//--------------------------------------------------------------------------------------------------------
	public class Graph : IDragDropObject
	{
		protected GraphType graphType;
		/// <summary>
		/// When false, OnLayoutPhase2 leaves rectXAxis as it was instead of placing the x-axis
		/// strip.
		/// </summary>
		public bool ShowXAxis { get { return bShowXAxis; } set { bShowXAxis = value; } }

		protected GraphManager _manager;
		protected bool bSelected;
		protected bool bShowFrame;

		/// <summary>
		/// Written to and read from the XML "Height" element; nothing in this class uses it for
		/// layout.
		/// </summary>
		internal int _forcedHeight;

		public int forcedHeight { get { return _forcedHeight; } set { _forcedHeight = value; } }

		//graph areas
		public Rectangle rectAll;
		/// <summary>
		/// rectAll is the area the manager assigns. rectInner is what stays for plotting after the
		/// title, header, axes and bars are removed. rectBars holds the signal bars, and rectXAxis
		/// the time axis strip.
		/// </summary>
		public Rectangle rectBars;
		public Rectangle rectInner;
		public Rectangle rectXAxis;

		protected GraphContent _content;
		protected GraphLegend _legend;
		internal Gripper gripper;
		protected XAxis _xAxis;
		public GraphContent content {get {return _content; } set { _content = value; }}
		public GraphLegend legend {get { return _legend; } set { _legend = value; }}
		public List<YAxis> yAxises { get { return _yAxises; } set { _yAxises = value; }}

		protected LabelWithoutDisabledLook title;

		/// <summary>
		/// AddTitle removes the label when the resolved text is blank, so this default means no
		/// title is shown.
		/// </summary>
		internal UserString titleString = UserString.FromString("");

		/// <summary>
		/// Each constructed Graph takes the current CountGraphs value and then increments it, so
		/// numbers follow construction order.
		/// </summary>
		protected int nr;
		public int Nr { get { return nr; } }

		internal static int CountGraphs;

		/// <summary>
		/// OnLayoutPhase1 needs BarEdges + BarWidth * analog channels for the bars; with 3 analog
		/// channels that is 3 + 4 * 3 = 15 pixels.
		/// </summary>
		internal const int BarWidth = 4, BarEdges = 3;

		public GraphManager manager { get { return _manager; } }

		public GdiResources gdi { get { return manager.Gdi; } }

		public GraphType GraphType { get { return graphType; } set { graphType = value; } }
		public XAxis xAxis { get { return _xAxis; } set { _xAxis = value; } }
		/// <summary>
		/// A changed value triggers a full manager layout so the space is redistributed; setting
		/// the same value returns early and avoids the relayout.
		/// </summary>
		public bool Visible
		{
			get { return visible;}
			set 
			{
				if (visible == value) return;
				visible = value;
				manager.DoLayout();
			}
		}

		/// <summary>
		/// Only the gripper is repainted when the selection changes; the content is left alone.
		/// </summary>
		public bool Selected
		{
			get { return bSelected; }
			set
			{
				if (bSelected == value) return;
				bSelected = value;
				gripper?.Invalidate();
			}
		}

		/// <summary>
		/// Only the content is repainted. OnDropGraph resets this flag on the graph a drop lands
		/// on.
		/// </summary>
		public bool ShowFrame
		{
			get { return bShowFrame; }
			set
			{
				if (bShowFrame == value) return;
				bShowFrame = value;
				content?.Invalidate();
			}
		}

		internal PrefGraph graphConfig;
		/// <summary>
		/// The getter returns the stored instance. The setter stores value.Clone(), so a null value
		/// throws.
		/// </summary>
		public PrefGraph GraphConfig
		{
			get{ return graphConfig; }
			set{ graphConfig = value.Clone(); }
		}

		/// <summary>
		/// Set by AddTitle and zeroed by RemoveTitle; both layout phases and the gripper bounds
		/// offset by it.
		/// </summary>
		private int titleHeight;
		/// <summary>
		/// If fewer than this many pixels would remain below the title, OnLayoutPhase1 drops the
		/// title.
		/// </summary>
		private const int minGraphHeight = 5;

		/// <summary>
		/// A position of -1 appends the graph at the end of the manager's list.
		/// </summary>
		public Graph(GraphManager manager, XAxis xAxis, GraphType viewType) : this(manager, xAxis, viewType, -1)
		{
		}

		protected bool visible = true;

		protected bool bShowXAxis = true;

		protected List<YAxis> _yAxises = new List<YAxis>();

		/// <summary>
		/// The graph registers itself with the x axis and with the manager's Graphs list during
		/// construction. A pos outside 0..Count-1 appends it.
		/// </summary>
		public Graph(GraphManager manager, XAxis xAxis, GraphType viewType, int pos)
		{
			// Picks a preset in this order: in HdMode, PlrHdGraph or HdGraph; otherwise, in
			// PlrMode, PlrAnalyzerGraph or PlrGraph; otherwise Graph. The preset is cloned before
			// the font factor below is written into graphConfig.
			if (manager.Config.HdMode)
			{
				if (manager.PlrMode)
					graphConfig = Preferences.PlrHdGraph.Clone();
				else
					graphConfig = Preferences.HdGraph.Clone();
			}
			else
			{
				if (manager.PlrMode)
				{
					if (manager.AnalyzerMode)
						graphConfig = Preferences.PlrAnalyzerGraph.Clone();
					else
						graphConfig = Preferences.PlrGraph.Clone();
				}
				else
					graphConfig = Preferences.Graph.Clone();
			}
			// The title font is scaled by the same factor as the manager's axis font.
			graphConfig.ScaledFont.Factor = manager.Config.ScaledAxisFont.Factor;

			nr = CountGraphs++;

			//register manager
			_manager = manager;
			//set type
			graphType = viewType;

			// The x axis receives the same pos as the manager list, so both keep the graph at the
			// matching position.
			xAxis.AddGraph(pos, this);

			//add to manager
			if (pos >= 0 && pos < _manager.Graphs.Count)
				_manager.Graphs.Insert(pos, this);
			else
				_manager.Graphs.Add(this);

			// Only the addition of the first graph calls manager.OnChanged; later graphs do not.
			if (_manager.Graphs.Count == 1)
				_manager.OnChanged();
		}

		/// <summary>
		/// Creates the content control once and adds it to the manager's controls, with layout
		/// suspended. UpdateLayout runs on every call, so an existing control picks up the
		/// rectangles computed in OnLayoutPhase2.
		/// </summary>
		protected virtual void CreateContent()
		{
			if (content == null)
			{ // if not created on startup or removed on detach we create it
				manager.SuspendLayout();
				content = new GraphContent(this);
				manager.Controls.Add(content);
				manager.ResumeLayout(false);
			}
		content.UpdateLayout();
		}

		protected virtual void CreateLegend()
		{
			if (legend != null)
				return;
			legend = new GraphLegend(this);
		}

		/// <summary>
		/// Does nothing while printing. With ShowGripper set, the gripper is created if needed and
		/// placed just below the title: in horizontal layout it is a strip HeaderSize wide along
		/// the left edge; otherwise it is a strip HeaderSize tall across the full width. With
		/// ShowGripper off, an existing gripper is removed and disposed.
		/// </summary>
		protected virtual void CreateGripper()
		{
			if (manager.Printing)
				return;
			if (manager.Config.ShowGripper)
			{
				if (gripper == null)
				{  // if not created on startup or removed on detach we create it
					manager.SuspendLayout();
					gripper = new Gripper(this);
					manager.Controls.Add(gripper);
					manager.ResumeLayout(false);
				}
				if (manager.IsLayoutHorizontal)
					gripper.Bounds = new Rectangle(rectAll.Left, rectAll.Top + titleHeight,
						manager.HeaderSize, rectAll.Height - titleHeight);
				else
					gripper.Bounds = new Rectangle(rectAll.Left, rectAll.Top + titleHeight,
						rectAll.Width, manager.HeaderSize);
				gripper.DoLayout();
			}
			else
			{
				if (gripper == null)
					return;
				// Focus moves to the manager before the focused gripper is disposed.
				if (gripper.Focused)
					manager.Focus();
				manager.SuspendLayout();
				manager.Controls.Remove(gripper);
				gripper.Dispose();
				gripper = null;
				manager.ResumeLayout(false);
			}
		}

		/// <summary>
		/// Resolves titleString through the manager's ViewHost; blank or whitespace text calls
		/// RemoveTitle instead. The label's height is measured, not fixed, so a long title can wrap
		/// onto several lines.
		/// </summary>
		private void AddTitle()
		{
			string titleText = titleString.Resolve(manager.ViewHost);
			if (!string.IsNullOrWhiteSpace(titleText))
			{
				if (title == null)
				{  // if not created on startup or removed on detach we create it
					manager.SuspendLayout();
					title = new LabelWithoutDisabledLook();
					title.MouseUp += TitleOnMouseUp;
					manager.Controls.Add(title);
					manager.ResumeLayout(false);
				}
				title.Text = titleText;
				if (manager.Printing)
				{
					// When printing, the current font is scaled by PrintScale with a floor of 8
					// points; for example, 10 pt at a scale of 0.5 gives 5, which is raised to 8.
					float fontSize = System.Math.Max(title.Font.SizeInPoints * manager.PrintScale, 8); //minimal font size to print
					title.Font = new Font(title.Font.FontFamily, fontSize, title.Font.Style);
				}
				else
					title.Font = graphConfig.ScaledFont.ActualFont;
				title.ForeColor = graphConfig.TitleColor;
				title.BackColor = graphConfig.TitleBackgroundColor;
				// With AutoSize on and the width capped at rectAll.Width, the label grows in
				// height to fit wrapped text. That height is read into titleHeight, then AutoSize
				// is switched off so the bounds set below stay fixed.
				title.AutoSize = true;
				title.MaximumSize = new Size(rectAll.Width, int.MaxValue);
				titleHeight = title.Height;
				title.AutoSize = false;
				title.TextAlign = graphConfig.Alignment;
				title.Bounds = new Rectangle(rectAll.Left, rectAll.Top, rectAll.Width, titleHeight);
			}
			else
				RemoveTitle();
		}

		/// <summary>
		/// A right click on the title opens the manager's popup at the click point in screen
		/// coordinates.
		/// </summary>
		void TitleOnMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
				manager.OnShowPopup(manager, title.PointToScreen(new Point(e.X, e.Y)));
		}

		private void RemoveTitle()
		{
			// Zeroed even when no label exists, so layout never reserves space for a missing
			// title.
			titleHeight = 0;
			if (title == null)
				return;
			if (title.Focused)
				manager.Focus();
			manager.SuspendLayout();
			manager.Controls.Remove(title);
			title.Dispose();
			title = null;
			manager.ResumeLayout(false);
		}

		/// <summary>
		/// First layout pass. rectInner is rectGraph minus the header and the title, inset by half
		/// the font height on each side; for example, a font height of 14 shrinks both width and
		/// height by 14. The return value is the sum of the widths reported by each y axis's
		/// OnLayout. barsWidth only grows: it keeps the larger of the value passed in and this
		/// graph's need, so a variable passed to several graphs ends up holding the widest.
		/// </summary>
		public virtual int OnLayoutPhase1(Graphics gfx, Rectangle rectGraph, Size sizeFont, ref int barsWidth)
		{
			int zoomWidth = 0;
			rectAll = rectGraph;

			AddTitle();

			if (manager.IsLayoutHorizontal)
			{
				// In horizontal layout the header sits on the left, so only the title is taken
				// from the height. RemoveTitle zeroes titleHeight before rectInner is computed, so
				// that space goes back to the plot.
				if (rectAll.Height - titleHeight < minGraphHeight)
					RemoveTitle();
				rectInner = new Rectangle(rectAll.Left + manager.HeaderSize, rectAll.Top + titleHeight,
				                          rectAll.Width - manager.HeaderSize, rectAll.Height - titleHeight);
			}
			else
			{
				// In vertical layout the header sits below the title, so both the header and the
				// title are subtracted from the height.
				if (rectAll.Height - manager.HeaderSize - titleHeight < minGraphHeight)
					RemoveTitle();
				rectInner = new Rectangle(rectAll.Left, rectAll.Top + manager.HeaderSize + titleHeight,
				                          rectAll.Width, rectAll.Height - manager.HeaderSize - titleHeight);
			}
			rectInner.Inflate(-sizeFont.Height / 2, -sizeFont.Height / 2);
			// Reset to zero size; OnLayoutPhase2 gives it a real size only when barsWidth is
			// positive.
			rectBars = new Rectangle(rectInner.Left, rectInner.Top, 0, 0);

			// The y axes are laid out inside rectAll inset by a quarter of the font width.
			rectAll.Inflate(-sizeFont.Width / 4, -sizeFont.Width / 4);

			int nrAnalogs = 0;
			foreach (YAxis yAxis in yAxises)
			{
				int nZoomWidth = yAxis.OnLayout(gfx, rectAll, rectInner);
				zoomWidth += nZoomWidth;

				nrAnalogs += yAxis.NrAnalog;
			}

			barsWidth = System.Math.Max(barsWidth, BarEdges + BarWidth * nrAnalogs);
			return zoomWidth;
		}

		/// <summary>
		/// Second layout pass. axisWidth and barsWidth come from the caller, usually the totals
		/// from phase 1. Axis strips and then bars are taken from the side of rectInner that the
		/// layout direction selects, and the x axis strip, 5/4 of the font height thick, is placed
		/// along rectInner. Only one coordinate of each axis rectangle changes; the other stays as
		/// the axis's OnLayout set it.
		/// </summary>
		public virtual void OnLayoutPhase2(Graphics gfx, int axisWidth, Size sizeFont, int barsWidth)
		{
			int nTemp;
			LayoutType layoutType = manager.LayoutType;
			// In analyzer mode the direction is mirrored, so axes and bars move to the opposite
			// side of the plot.
			if (SwitchValueAxisAndSignalBarsPosition)
			{
				switch (layoutType)
				{
					case LayoutType.LeftToRight:
						layoutType = LayoutType.RightToLeft;
						break;
					case LayoutType.RightToLeft:
						layoutType = LayoutType.LeftToRight;
						break;
					case LayoutType.TopToBottom:
						layoutType = LayoutType.BottomToTop;
						break;
					case LayoutType.BottomToTop:
						layoutType = LayoutType.TopToBottom;
						break;
				}
			}

			//Calculate remaining areas
			switch (layoutType)
			{
				case LayoutType.LeftToRight:
					// The axes are stacked leftward from the new left edge, so the first axis sits
					// nearest the plot. Example: Left 20, axisWidth 60, axis widths 30 and 25 give
					// nTemp 80; the first axis gets X 50 and the second X 25, and rectInner then
					// starts at 80.
					nTemp = rectInner.Left + axisWidth;
					rectInner.Width -= axisWidth;
					rectInner.X += axisWidth;

					foreach (YAxis yAxis in yAxises)
					{
						nTemp -= yAxis.RectAll.Width;
						Rectangle r = yAxis.RectAll;
						r.X = nTemp;
						yAxis.RectAll = r;
					}
					if (barsWidth > 0)
					{
						rectBars = new Rectangle(rectInner.Left, rectInner.Top, barsWidth, rectInner.Height);
						rectInner.X += barsWidth;
						rectInner.Width -= barsWidth;
					}
					if(ShowXAxis)
						rectXAxis = new Rectangle(rectInner.Left, rectInner.Bottom, rectInner.Width, sizeFont.Height * 5 / 4);
					break;
				case LayoutType.RightToLeft:
					// The strip is taken from the right end; the axes are stacked rightward from
					// the new right edge, with the first axis nearest the plot.
					rectInner.Width -= axisWidth;
					nTemp = rectInner.Right;

					foreach (YAxis yAxis in yAxises)
					{
						Rectangle r = yAxis.RectAll;
						r.X = nTemp;
						yAxis.RectAll = r;

						nTemp += yAxis.RectAll.Width;
					}
					if (barsWidth > 0)
					{
						// The bars take the rightmost barsWidth pixels of what remains of the
						// plot.
						rectBars = new Rectangle(rectInner.Right - barsWidth, rectInner.Top, barsWidth, rectInner.Height);
						rectInner.Width -= barsWidth;
					}
					if(ShowXAxis)
						rectXAxis = new Rectangle(rectInner.Left, rectInner.Bottom, rectInner.Width, sizeFont.Height * 5 / 4);
					break;
				case LayoutType.TopToBottom:
					// Vertical form of the left-to-right case: the axes are stacked upward from
					// Top + axisWidth, and the bars sit just below them.
					nTemp = rectInner.Top + axisWidth;
					rectInner.Y += axisWidth;
					rectInner.Height -= axisWidth;

					foreach (YAxis yAxis in yAxises)
					{
						nTemp -= yAxis.RectAll.Height;
						Rectangle r = yAxis.RectAll;
						r.Y = nTemp;
						yAxis.RectAll = r;
					}
					if (barsWidth > 0)
					{
						rectBars = new Rectangle(rectInner.Left, rectInner.Top, rectInner.Width, barsWidth);
						rectInner.Y += barsWidth;
						rectInner.Height -= barsWidth;
					}
					if(ShowXAxis)
						rectXAxis = new Rectangle(rectInner.Left - sizeFont.Height * 5 / 4, rectInner.Top, sizeFont.Height * 5 / 4, rectInner.Height);
					break;
				case LayoutType.BottomToTop:
					// The strip is taken from the bottom; the axes are stacked downward from the
					// new bottom edge, and the bars take the lowest barsWidth pixels.
					rectInner.Height -= axisWidth;
					nTemp = rectInner.Bottom;

					foreach (YAxis yAxis in yAxises)
					{
						Rectangle r = yAxis.RectAll;
						r.Y = nTemp;
						yAxis.RectAll = r;

						nTemp += yAxis.RectAll.Height;
					}
					if (barsWidth > 0)
					{
						rectBars = new Rectangle(rectInner.Left, rectInner.Bottom - barsWidth, rectInner.Width, barsWidth);
						rectInner.Height -= barsWidth;
					}
					if(ShowXAxis)
						rectXAxis = new Rectangle(rectInner.Left - sizeFont.Height * 5 / 4, rectInner.Top, sizeFont.Height * 5 / 4, rectInner.Height);
					break;
			}

			//Create Content
			CreateContent();

			CreateGripper();

			LayoutLegend(gfx);
		}

		public bool SwitchValueAxisAndSignalBarsPosition => manager.AnalyzerMode;

		/// <summary>
		/// Creates the legend if it is missing. Each y axis then grows rectTotal, which starts at
		/// the InnerOffset origin. When no Graphics is passed, one is created from content and
		/// disposed here. Any exception is caught and ignored, so layout goes on without
		/// repositioning the legend.
		/// </summary>
		public void LayoutLegend(Graphics gfx = null)
		{
			// build legend data

			if (legend == null)
				CreateLegend();

			try
			{
				Graphics outBounds = gfx ?? content.CreateGraphics();

				Rectangle rectTotal = new Rectangle(GraphLegend.InnerOffset, GraphLegend.InnerOffset, 0, 0);
				foreach (YAxis yAxis in yAxises)
				{
					yAxis.LayoutLegend(outBounds, manager.Config.ShowVisibleIcons, ref rectTotal);
				}

				if (gfx == null)
					outBounds.Dispose();

				//Add margins
				if (rectTotal.Width != 0 || rectTotal.Height != 0)
				{
					// A margin of InnerOffset is added on both sides only when the axes
					// contributed something; an empty legend is positioned with size 0 x 0.
					rectTotal.Width += 2 * GraphLegend.InnerOffset;
					rectTotal.Height += 2 * GraphLegend.InnerOffset;
				}

				legend.PositionLegend(rectTotal.Size);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The axes finish first, then cached pixel data is invalidated, and only then are the
		/// controls made visible.
		/// </summary>
		public virtual void OnEndLayout()
		{
			xAxis.OnEndLayout();
			foreach (YAxis yAxis in yAxises)
				yAxis.OnEndLayout();

			UpdateTransform();

			if (gripper != null)
				gripper.Visible = true;
			if (content != null)
				content.Visible = true;
			if (title != null)
				title.Visible = true;
		}

		/// <summary>
		/// All removals happen between BeginRemoveReferences and EndRemoveReferences on the data
		/// provider. Axes, legend and controls are detached and disposed, and the manager reference
		/// is cleared last, so any member that reads manager afterwards fails.
		/// </summary>
		public virtual void OnRemove(bool bDisposeChannels)
		{
			manager.DataProvider.BeginRemoveReferences();

			xAxis.RemoveGraph(this);

			if (yAxises.Count > 0)
			{
				foreach (YAxis yAxis in yAxises)
					yAxis.OnRemove(bDisposeChannels);
				yAxises.Clear();
			}

			if(legend != null)
			{
				legend.Dispose();
				legend = null;
			}

			manager.SuspendLayout();
			if (content != null)
			{
				manager.Controls.Remove(content);
				content.Dispose();
				content = null;
			}
			if (gripper != null)
			{
				manager.Controls.Remove(gripper);
				gripper.Dispose();
				gripper = null;
			}
			if (title != null)
			{
				manager.Controls.Remove(title);
				// The title label may already be disposed at this point, so it is disposed only if
				// it is not.
				if (!title.IsDisposed)
					title.Dispose();
				title = null;
			}
			manager.ResumeLayout(false);

			manager.DataProvider.EndRemoveReferences();
			_manager = null;
		}

		/// <summary>
		/// The strip between this graph's inner area and the next graph in the manager's list, or
		/// the manager's edge when this graph is last. For example, in LeftToRight with
		/// rectInner.Bottom 200 and the next graph's top at 230, the strip is 30 pixels tall and
		/// runs from x 0 to rectInner.Left + 1. DX is 0, so it adds nothing; any other layout type
		/// gives an empty rectangle.
		/// </summary>
		public Rectangle GraphSizeRect
		{
			get
			{
				int DX = 0; // space at the beginning of editing rect
			    Rectangle rect;
				switch (manager.LayoutType)
				{
				    case LayoutType.LeftToRight:
                        Graph graph1 = null;
						int index1 = manager.Graphs.IndexOf(this) + 1;
						if (index1 < manager.Graphs.Count) graph1 = manager.Graphs[index1];

						int xSize1;
					    if (graph1 != null) xSize1 = graph1.rectAll.Top - rectInner.Bottom;
					    else xSize1 = manager.Height - rectInner.Bottom;
						rect = new Rectangle(0, rectInner.Bottom, rectInner.Left + 1, xSize1);
						break;
					case LayoutType.RightToLeft:
						Graph graph2 = null;
						int index2 = manager.Graphs.IndexOf(this) + 1;
						if (index2 < manager.Graphs.Count) graph2 = manager.Graphs[index2];

						int xSize2;
					    if (graph2 != null) xSize2 = graph2.rectAll.Top - rectInner.Bottom;
						else xSize2 = manager.Height - rectInner.Bottom;
						rect = new Rectangle(rectInner.Right, rectInner.Bottom, manager.Width - rectInner.Right - DX, xSize2);
						break;
					case LayoutType.TopToBottom:
						Graph graph3 = null;
						int index3 = manager.Graphs.IndexOf(this) + 1;
						if (index3 < manager.Graphs.Count) graph3 = manager.Graphs[index3];

						int xSize3;
					    if (graph3 != null) xSize3 = graph3.rectAll.Left - rectInner.Right;
						else xSize3 = manager.Width - rectInner.Right;
						rect = new Rectangle(rectInner.Right, rectAll.Top, xSize3, rectInner.Top - rectAll.Top + 1);
						break;
					case LayoutType.BottomToTop:
						Graph graph4 = null;
						int index4 = manager.Graphs.IndexOf(this) + 1;
						if (index4 < manager.Graphs.Count) graph4 = manager.Graphs[index4];

						int xSize4;
					    if (graph4 != null) xSize4 = graph4.rectAll.Left - rectInner.Right;
						else xSize4 = manager.Width - rectInner.Right;
						rect = new Rectangle(rectInner.Right, rectInner.Bottom, xSize4, manager.Height - rectInner.Bottom - DX);
						break;
                    default:
                        rect = new Rectangle(0, 0, 0, 0);
                        break;
				}
				return rect;
			}
		}

		/// <summary>
		/// Does nothing while rectAll is outside the visible area. A deltaPixels of 0 does nothing,
		/// a positive value is passed to content.UpdateContent, and a negative value, including the
		/// default -1, repaints the whole content.
		/// </summary>
		public virtual void UpdateContent(int deltaPixels = -1)
		{
            if (!manager.IsRectangleVisible(rectAll))
                return;

			if (content != null && deltaPixels != 0)
			{
				if (deltaPixels > 0)
					content.UpdateContent(deltaPixels);
				else
					content.Invalidate();
			}
		}

		/// <summary>
		/// Converts a pixel span into a content rectangle through GetInvalidRect; an empty span or
		/// missing content does nothing.
		/// </summary>
		public virtual void UpdateRange(int pixelBegin, int pixelEnd)
		{
			if (content == null || pixelBegin == pixelEnd)
				return;

            Rectangle rect = GetInvalidRect(pixelBegin, pixelEnd);
		    content.UpdateRange(rect);
        }

		/// <summary>
		/// With updateManualScales false, axes in Manual mode are skipped. The non-short-circuit |=
		/// still updates every remaining axis after one reports a change.
		/// </summary>
		public virtual bool UpdateDynamicScales(long timeRef, bool updateManualScales = true)
		{
			bool bChanged = false;
			foreach (YAxis yAxis in yAxises)
			{
				if (yAxis.ScaleMode != ScaleModeEnum.Manual || updateManualScales)
				{
					bChanged |= yAxis.UpdateDynamicScale(timeRef);
				}
			}
			return bChanged;
		}

		/// <summary>
		/// The complement of UpdateDynamicScales with its flag cleared: only Manual-mode axes are
		/// updated.
		/// </summary>
		public bool UpdateManualScales(long timeRef)
		{
			bool bChanged = false;
			foreach (YAxis yAxis in yAxises)
			{
				if (yAxis.ScaleMode == ScaleModeEnum.Manual)
				{
					bChanged |= yAxis.UpdateDynamicScale(timeRef);
				}
			}
			return bChanged;
		}

		// some graphs might have preprocessed data to update
		public virtual void UpdateSignalBars()
		{
			content?.UpdateSignalBars();
		}

		// invalidating (recalculation required) all cashed coordinates
		public void UpdateTransform()
		{
			content?.CalculateInvalidPixels();
		}

		// build a time range according to a rect in which the time axes are converted
		public TimeRange GetInvalidXRange(Rectangle rect)
		{
			// Each edge is widened by one pixel before conversion. In LeftToRight and TopToBottom,
			// Begin comes from the right or bottom edge, so time grows toward smaller pixel
			// coordinates. Unknown layout types leave both ends as read from xAxis.Range.
			TimeRange range = xAxis.Range;

			switch (_manager.LayoutType)
			{
				case LayoutType.RightToLeft:
					range.Begin = xAxis.PixelToTimestamp(rect.Left - 1);
					range.End = xAxis.PixelToTimestamp(rect.Right + 1);
					break;
				case LayoutType.LeftToRight:
					range.Begin = xAxis.PixelToTimestamp(rect.Right + 1);
					range.End = xAxis.PixelToTimestamp(rect.Left - 1);
					break;
				case LayoutType.TopToBottom:
					range.Begin = xAxis.PixelToTimestamp(rect.Bottom + 1);
					range.End = xAxis.PixelToTimestamp(rect.Top - 1);
					break;
				case LayoutType.BottomToTop:
					range.Begin = xAxis.PixelToTimestamp(rect.Top - 1);
					range.End = xAxis.PixelToTimestamp(rect.Bottom + 1);
					break;
			}
			return range;
		}

		// build a time range according to a rect in which the time axes are converted
		public TimeRange GetInvalidXRange(Rectangle rect, ScaleSegment segment)
        {
            // Same edge mapping and one-pixel padding as the overload above, with the conversion
            // done inside one segment; the flag is true for the begin edge and false for the end
            // edge. Unknown layouts return the whole xAxis.Range.
            ISegmentedAxis seg = xAxis as ISegmentedAxis;
	        switch (_manager.LayoutType)
	        {
		        case LayoutType.RightToLeft:
			        return new TimeRange(seg.PixelToTimestamp(rect.Left - 1, segment, true), seg.PixelToTimestamp(rect.Right + 1, segment, false));
		        case LayoutType.LeftToRight:
			        return new TimeRange(seg.PixelToTimestamp(rect.Right + 1, segment, true), seg.PixelToTimestamp(rect.Left - 1, segment, false));
		        case LayoutType.TopToBottom:
			        return new TimeRange(seg.PixelToTimestamp(rect.Bottom + 1, segment, true), seg.PixelToTimestamp(rect.Top - 1, segment, false));
		        case LayoutType.BottomToTop:
			        return new TimeRange(seg.PixelToTimestamp(rect.Top - 1, segment, true), seg.PixelToTimestamp(rect.Bottom + 1, segment, false));
	        }
	        return xAxis.Range;
        }

		public void GetInvalidLengthRange(Rectangle rect, ScaleSegment segment, out double lengthBegin,
			out double lengthEnd)
		{
			// Length-axis counterpart of GetInvalidXRange, with the same edge choice and padding;
			// unknown layouts yield 0 and 0.
			PlrLengthAxis lengthAxis = xAxis as PlrLengthAxis;
			switch (_manager.LayoutType)
			{
				case LayoutType.RightToLeft:
					lengthBegin = lengthAxis.GetLengthAtPixel(rect.Left - 1, segment);
					lengthEnd = lengthAxis.GetLengthAtPixel(rect.Right + 1, segment);
					break;
				case LayoutType.LeftToRight:
					lengthBegin = lengthAxis.GetLengthAtPixel(rect.Right + 1, segment);
					lengthEnd = lengthAxis.GetLengthAtPixel(rect.Left - 1, segment);
					break;
				case LayoutType.TopToBottom:
					lengthBegin = lengthAxis.GetLengthAtPixel(rect.Bottom + 1, segment);
					lengthEnd = lengthAxis.GetLengthAtPixel(rect.Top - 1, segment);
					break;
				case LayoutType.BottomToTop:
					lengthBegin = lengthAxis.GetLengthAtPixel(rect.Top - 1, segment);
					lengthEnd = lengthAxis.GetLengthAtPixel(rect.Bottom + 1, segment);
					break;
                default:
                    lengthBegin = 0;
                    lengthEnd = 0;
                    break;
			}
		}

        /// <summary>
        /// Builds a rectangle in content coordinates that spans the full cross extent of rectInner.
        /// In LeftToRight and TopToBottom, pixelBegin lies after pixelEnd and the rectangle is
        /// padded; for example, begin 120 and end 100 give start 99 and size 23. RightToLeft and
        /// BottomToTop are unpadded: begin 100 and end 120 give start 100 and size 20.
        /// </summary>
        public Rectangle GetInvalidRect(int pixelBegin, int pixelEnd)
		{
            if (pixelBegin == pixelEnd)
                return Rectangle.Empty;

            Rectangle rect;
			switch (_manager.LayoutType)
			{
			    case LayoutType.RightToLeft:
                        rect = new Rectangle(pixelBegin, 0, pixelEnd - pixelBegin, rectInner.Height);
						break;
			    case LayoutType.LeftToRight:
                        rect = new Rectangle(pixelEnd - 1, 0, pixelBegin - pixelEnd + 3, rectInner.Height);
						break;
			    case LayoutType.TopToBottom:
                        rect = new Rectangle(0, pixelEnd - 1, rectInner.Width, pixelBegin - pixelEnd + 3);
						break;
			    case LayoutType.BottomToTop:
                        rect = new Rectangle(0, pixelBegin, rectInner.Width, pixelEnd - pixelBegin);
						break;
                default:
                    rect = new Rectangle(0,0,0,0);
				    break;
			}
			return rect;
		}

		/// <summary>
		/// Turns a manager coordinate into a content coordinate by subtracting the content's Left
		/// or Top, depending on orientation; without content the pixel is returned unchanged.
		/// </summary>
		public int MakeRelativeToXAxis(int pixel)
        {
			if (content == null)
				return pixel;
			if (manager.IsLayoutHorizontal)
				pixel -= content.Left;
			else
				pixel -= content.Top;
			return pixel;
		}

		public long GetTimestampAt(int pixel)
		{
			// -2 means the latest position on the x axis; every other negative pixel returns -1.
			if (pixel == -2)
				return xAxis.LastPosition;
			if (pixel < 0)
				return -1;
			pixel = MakeRelativeToXAxis(pixel);
			return xAxis.PixelToTimestamp(pixel);
		}

		/// <summary>
		/// Inverse of GetTimestampAt: it adds the content's offset back, rounding up in RightToLeft
		/// and BottomToTop and down otherwise. For example, fPixel 10.4 with content.Left 50 gives
		/// 60 in LeftToRight and 61 in RightToLeft.
		/// </summary>
		public int GetPixelAt(long timestamp)
		{
			double fPixel = xAxis.TimestampToPixel(timestamp);
			if (content == null)
				return Util.SafeDoubleToIntCast(fPixel);

			switch (manager.LayoutType)
			{
				case LayoutType.RightToLeft:
					return Util.SafeDoubleToIntCast(System.Math.Ceiling(fPixel + content.Left));
				case LayoutType.LeftToRight:
					return Util.SafeDoubleToIntCast(System.Math.Floor(fPixel + content.Left));
				case LayoutType.TopToBottom:
					return Util.SafeDoubleToIntCast(System.Math.Floor(fPixel + content.Top));
				case LayoutType.BottomToTop:
					return Util.SafeDoubleToIntCast(System.Math.Ceiling(fPixel + content.Top));
                default:
                    return Util.SafeDoubleToIntCast(fPixel);
            }
		}

		public void PixelToScalePosition(int pixel, out long timestamp, out double scalePos)
		{
			// Negative pixels go to the x axis unchanged, without the content offset.
			if (pixel < 0)
				xAxis.PixelToScalePosition(pixel, out timestamp, out scalePos);
			else
			{
				pixel = MakeRelativeToXAxis(pixel);
				xAxis.PixelToScalePosition(pixel, out timestamp, out scalePos);
			}
		}

        // add y axis
		public void AddYAxis(YAxis yAxis)
		{
			// The back reference to this graph is set here. For auto-scaled axes, every
			// HdChannelRef on the axis is also flagged as needing autoscale.
			yAxises.Add(yAxis);
            yAxis.Graph = this;

            if (!yAxis.AutoScaled)
                return;
		    foreach (var chanRef in yAxis.channelRefs)
		    {
		        if (chanRef is HdChannelRef hdRef)
		            hdRef.RequiresAutoscale = true;
		    }
        }

		// remove y axes
		public void RemoveYAxis(YAxis yAxis, bool bDisposeChannels)
		{
			RemoveYAxis(yAxis, bDisposeChannels, true);
		}

		/// <summary>
		/// When delOnZeroCount is set, removing the last axis also asks the manager to remove the
		/// whole graph; the two-argument overload always passes true.
		/// </summary>
		public void RemoveYAxis(YAxis yAxis, bool bDisposeChannels, bool delOnZeroCount)
		{
			yAxises.Remove(yAxis);
			yAxis.OnRemove(bDisposeChannels);

			// also remove graph if yCount == 0
			if (yAxises.Count == 0 && delOnZeroCount)
				manager.RemoveGraph(this, bDisposeChannels);
		}

		/// <summary>
		/// A Graph2D is only accepted by managers in PlrMode. Dropping on the manager over an
		/// existing graph works like dropping on that graph. Dropping on empty space in the same
		/// manager moves the graph to the front when the point is in the first half, otherwise to
		/// the back. A drop into another manager appends a copy there and removes the original.
		/// Graph, YAxis and ChannelRef targets all resolve to their graph.
		/// </summary>
		public void OnDrop(object dropOver, int position, Point dropPoint)
		{
			GraphManager graphManager = dropOver as GraphManager;
			if (graphManager != null)
			{
				if (this is Graph2D && !graphManager.PlrMode)
					return;

				Point p = graphManager.PointToClient(dropPoint);
				Graph g = graphManager.GraphFromPoint(p.X, p.Y);
				    
				if (g != null)
				{
					OnDropGraph(g);
				}
				else
				{
					//decide where to place the graph in the paned window
					if (manager == graphManager)
					{
						// In horizontal layout the graphs are stacked top to bottom, so the
						// vertical half decides the position; otherwise the horizontal half
						// decides.
						bool bInsertAtBeginning;
						if (manager.IsLayoutHorizontal)
							bInsertAtBeginning = p.Y < graphManager.Height / 2;
						else
							bInsertAtBeginning = p.X < graphManager.Width / 2;
						//this graph has to go
						manager.Graphs.Remove(this);

						//are there any graphs left?
						if (bInsertAtBeginning && manager.Graphs.Count > 0)
						{
							//it goes to the front
							manager.Graphs.Insert(0, this);
						}
						else
						{
							//it goes to the back
							manager.Graphs.Add(this);
						}
					}
					else
					{
						// Channels are not disposed on removal because the copy still refers to
						// the same ChannelRef objects.
						CreateCopy(graphManager, -1);

						// remove from old manager
						manager.RemoveGraph(this, false);
						//update layout and update content
						graphManager.DoLayout();
					}
				}
				return;
			}

			Graph dropGraph = dropOver as Graph;
			if (dropGraph != null)
			{
				OnDropGraph(dropGraph);
				return;
			}

			YAxis dropAxis = dropOver as YAxis;
			if( dropAxis != null )
			{
				OnDropGraph(dropAxis.Graph);
				return;
			}

			ChannelRef dropChan = dropOver as ChannelRef;
			if (dropChan != null)
			{
				OnDropGraph(dropChan.yAxis.Graph);
				return;
			}
		}

		/// <summary>
		/// The target's ShowFrame is cleared even when it is this graph. Within one manager the
		/// target's index is read before this graph is removed, so with [A, B, C], dropping A on C
		/// gives [B, C, A], while dropping C on A gives [C, A, B]. Across managers the copy is
		/// inserted at the target's index.
		/// </summary>
		protected void OnDropGraph(Graph dropGraph)
		{
			if (dropGraph == null)
				return;

			dropGraph.ShowFrame = false;
			if (dropGraph == this)
				return;

			if (manager == dropGraph.manager)
			{
				int index = manager.Graphs.IndexOf(dropGraph);
				manager.Graphs.Remove(this);
				if (index == manager.Graphs.Count)
					manager.Graphs.Add(this);
				else
					manager.Graphs.Insert(index, this);
			}
			else
			{
				GraphManager newManager = dropGraph.manager;

				if (this is Graph2D && !newManager.PlrMode)
					return;

				int graphPosition = newManager.Graphs.IndexOf(dropGraph);
				CreateCopy(newManager, graphPosition);

				// remove from old manager
				manager.RemoveGraph(this, false);

				//update layout and update content
				newManager.DoLayout();
			}
		}

		/// <summary>
		/// Makes a graph of the same type through the new manager and copies the config, the title
		/// and the y axes. Each new axis takes the old one's Unzoomed scale and Config, and the
		/// same ChannelRef objects are appended to it.
		/// </summary>
		protected virtual Graph CreateCopy(GraphManager newManager, int newPosition)
		{
			Graph newGraph = newManager.CreateGraph(GraphType, newPosition);
			newGraph.GraphConfig = GraphConfig;
			newGraph.titleString = titleString;

			foreach (YAxis yAxis in yAxises)
			{
				YAxis newAxis = new YAxis(newGraph, yAxis.Unzoomed);
				newAxis.Config = yAxis.Config;
				foreach (ChannelRef chanRef in yAxis.channelRefs)
					newAxis.AddChannel(chanRef, -1);
			}
			return newGraph;
		}

		/// <summary>
		/// Color indexes are handed out in order across all axes and wrap at the pen count; with 5
		/// pens and 7 channels they are 0, 1, 2, 3, 4, 0, 1.
		/// </summary>
		public void AutoColorChannels()
		{
			// iterate color index
			int i = 0;
			foreach(YAxis yAxis in yAxises)
			{
				foreach(ChannelRef chanRef in yAxis.channelRefs)
				{
					chanRef.ColorIndex = i % gdi.penChannel.Length;
					i++;
				}
			}
			legend.Invalidate(false);
		}

		/// <summary>
		/// rect is in content coordinates and is converted to fractions of rectInner. Time is
		/// reversed where time grows toward smaller pixel coordinates; for a width of 400 and a
		/// rect from 100 to 200, LeftToRight gives 0.5..0.75 and RightToLeft gives 0.25..0.5. An
		/// unknown layout returns without zooming. Zooming also turns off realtime mode.
		/// </summary>
		public void ZoomIn(Rectangle rect)
		{
            // problem if rect.Size == 0
            if (rect.Width == 0)
                rect.Width = 5;
            if (rect.Height == 0)
                rect.Height = 5;

            double fStart, fEnd, fMin, fMax;
		    switch (manager.LayoutType)
		    {
		        default:
		            return;
		        case LayoutType.LeftToRight:
                    // Screen y grows downward, so the bottom edge maps to the lower value fraction
                    // via 1 - y / height.
                    fStart = 1.0 - rect.Right / (double)rectInner.Width;
                    fEnd = 1.0 - rect.Left / (double)rectInner.Width;
                    fMax = 1.0 - rect.Bottom / (double)rectInner.Height;
                    fMin = 1.0 - rect.Top / (double)rectInner.Height;
		            break;
		        case LayoutType.RightToLeft:
                    fStart = rect.Left / (double)rectInner.Width;
                    fEnd = rect.Right / (double)rectInner.Width;
                    fMax = 1.0 - rect.Bottom / (double)rectInner.Height;
                    fMin = 1.0 - rect.Top / (double)rectInner.Height;
                    break;
                case LayoutType.TopToBottom:
                    fStart = 1.0 - rect.Bottom / (double)rectInner.Height;
                    fEnd = 1.0 - rect.Top / (double)rectInner.Height;
                    fMax = rect.Left / (double)rectInner.Width;
                    fMin = rect.Right / (double)rectInner.Width;
                    break;
                case LayoutType.BottomToTop:
                    fStart = rect.Top / (double)rectInner.Height;
                    fEnd = rect.Bottom / (double)rectInner.Height;
                    fMax = rect.Left / (double)rectInner.Width;
                    fMin = rect.Right / (double)rectInner.Width;
                    break;
		    }

			xAxis.ZoomIn(fStart, fEnd);
			foreach (YAxis yAxis in yAxises)
				yAxis.ZoomIn(fMax, fMin);

			manager.PositionGridMarkers();

			manager.Realtime = false;
		}

		public void ZoomOut()
		{
			ZoomOut(false);
		}

		/// <summary>
		/// The x axis is zoomed out only when asked; the y axes always are.
		/// </summary>
		public virtual void ZoomOut(bool bIncludeXAxis)
		{
			if (bIncludeXAxis)
				xAxis.ZoomOut();
			foreach (YAxis yAxis in yAxises)
					yAxis.ZoomOut();
		}

		public virtual void ZoomOutAll()
		{
			xAxis.ZoomOutAll();
			foreach (YAxis yAxis in yAxises)
						yAxis.ZoomOutAll();
		}

		public virtual void ApplyScaleMode()
		{
			foreach (YAxis yAxis in yAxises)
				yAxis.ApplyScaleMode();
		}

		public virtual void AutoScale()
		{
            // A segmented axis supplies one range per segment; otherwise the single current range
            // is used. Each y axis gets its own copy of the list.
            IList<TimeRange> timeRanges;
		    if (xAxis is ISegmentedAxis)
		    {
		        timeRanges = ((ISegmentedAxis) xAxis).GetRanges();
            }
            else
            {
                timeRanges = new List<TimeRange>() { xAxis.Range };
            }
            foreach (YAxis yAxis in yAxises)
				yAxis.AutoScale(new List<TimeRange>(timeRanges));
		}

		public void RestoreManualOrVisualScale()
		{
			foreach (YAxis yAxis in yAxises)
				yAxis.RestoreManualOrVisualScale();
		}

		/// <summary>
		/// True as soon as any axis differs from the scale it could restore: a VisualRange axis
		/// when bVisual is set, or a Manual axis when bManual is set.
		/// </summary>
		public virtual bool CanRestoreManualOrVisualScale(bool bManual, bool bVisual)
		{
			foreach (YAxis yAxis in yAxises)
			{
				if (yAxis.ScaleMode == ScaleModeEnum.VisualRange)
				{
					if (bVisual && !yAxis.VisualScale.IsEqualRange(yAxis.Zoomed))
						return true;
				}
				else if (yAxis.ScaleMode == ScaleModeEnum.Manual)
				{
					if (bManual && !yAxis.ManualScale.IsEqualRange(yAxis.Zoomed))
						return true;
				}
			}
			return false;
		}

		public virtual bool IsZoomed
		{
			get
			{
				if (xAxis.IsZoomed)
					return true;
				foreach (YAxis yAxis in yAxises)
				{
					if (yAxis.IsZoomed)
						return true;
				}
				return false;
			}
		}

		public void SaveToXml(XmlWriter xmlOut)
		{
			xmlOut.WriteStartElement("Graph");

			// The type is written as its integer value; LoadFromXml parses it by name only for
			// versions below 4.
			xmlOut.WriteAttributeString("Type", ((int)graphType).ToString());

			InternalSaveToXml(xmlOut);

			xmlOut.WriteEndElement();
		}
		
		/// <summary>
		/// Writes the axes under YAxises with a Count attribute, followed by the title text,
		/// colors, font, alignment and forcedHeight.
		/// </summary>
		protected virtual void InternalSaveToXml(XmlWriter xmlOut)
		{
			// y - axises
			xmlOut.WriteStartElement("YAxises");
			xmlOut.WriteAttributeString("Count", yAxises.Count.ToString());

			foreach (YAxis yAxis in yAxises)
				yAxis.SaveToXml(xmlOut);
			xmlOut.WriteEndElement();

			titleString.SaveToXml(xmlOut, "Title");
			XmlHelper.AddElement(xmlOut, "TitleColor", graphConfig.TitleColor);
			XmlHelper.AddElement(xmlOut, "TitleBackColor", graphConfig.TitleBackgroundColor);
			graphConfig.ScaledFont.SaveToXml("TitleFont", xmlOut);
			XmlHelper.AddElement(xmlOut, "TitleAlignment", ((int)graphConfig.Alignment));
			XmlHelper.AddElement(xmlOut, "Height", forcedHeight);
		}

		public static Graph LoadFromXml(GraphManager manager, XmlNode graphNode, int version)
		{
			string graphType = graphNode.Attributes["Type"].Value;
			GraphType type;
			if(version < 4)
			{
				type = (GraphType)Enum.Parse(typeof(GraphType), graphType);
			}
			else
			{
				type = (GraphType)int.Parse(graphType);
			}
			// As in OnDrop, a T2D graph is refused outside PlrMode; null is returned and nothing
			// is created.
			if (type == GraphType.T2D && !manager.PlrMode)
				return null;
			Graph graph = manager.CreateGraph(type, -1);

			graph.InternalLoadFromXml(graphNode, version);

			return graph;
		}

		/// <summary>
		/// The YAxises element must exist; each child is loaded through Axis.LoadFromXml with this
		/// graph as owner. Missing title elements keep the current config values, except the
		/// background color, which falls back to Transparent in PlrMode and to the control default
		/// otherwise.
		/// </summary>
		protected virtual void InternalLoadFromXml(XmlNode graphNode, int version)
		{
			foreach (XmlNode yAxisNode in graphNode["YAxises"].ChildNodes)
				Axis.LoadFromXml(yAxisNode, manager, this, version);

			XmlElement title = graphNode["Title"];
			if (title != null)
				titleString.LoadFromXml(title);
			graphConfig.TitleColor = XmlHelper.LoadElementColor(graphNode, "TitleColor", graphConfig.TitleColor);
			Color defaultBackColor = manager.PlrMode ? Color.Transparent : Control.DefaultBackColor;
			graphConfig.TitleBackgroundColor = XmlHelper.LoadElementColor(graphNode, "TitleBackColor", defaultBackColor);
			graphConfig.ScaledFont.LoadFromXml("TitleFont", graphNode);
			graphConfig.Alignment = ((ContentAlignment)XmlHelper.LoadElementInt(graphNode, "TitleAlignment", (int)graphConfig.Alignment));
			forcedHeight = XmlHelper.LoadElementInt(graphNode, "Height", forcedHeight);
		}

		/// <summary>
		/// Appends to the caller's list without clearing it first.
		/// </summary>
		public virtual void GetAllChannels(List<string> channels)
		{
			foreach(YAxis yAxis in yAxises)
				yAxis.GetAllChannels(channels);
		}

		public virtual void GetAllChannelRefs(List<ChannelRef> channels)
		{
			foreach (YAxis yAxis in yAxises)
				channels.AddRange(yAxis.channelRefs);
		}

		// is this plr graph displaying at least one text channel?
		public bool HasTextChannelRefs()
		{
		    return yAxises.SelectMany(yAxis => yAxis.channelRefs).Any(channelRef => channelRef.IsText);
		}

		/// <summary>
		/// True if any channel's data is HdTimeChannelData marked non-equidistant.
		/// </summary>
		public bool HasNonEquidistantRefs()
		{
		    return yAxises.SelectMany(axis => axis.channelRefs).Any(channel =>
		    {
		        HdTimeChannelData hdData = channel.GetData() as HdTimeChannelData;
		        return hdData != null && hdData.IsNonEquidistant;
		    });
		}

		public void OnChannelsUpdated()
		{
			foreach (YAxis axis in yAxises)
				axis.OnChannelsUpdated();
		}

		/// <summary>
		/// Draws the content, axes, the color axis of a 2D graph and the legend, then the title in
		/// a strip titleHeight tall at the top of the clip bounds.
		/// </summary>
		public virtual void Print(Graphics printGfx)
		{
            content.Print(printGfx);

            foreach (YAxis axis in yAxises)
				axis.Print(printGfx);
			// Z-AXIS
			if (this is Graph2D twoDgraph)
				twoDgraph.ColorAxis?.Print(printGfx);

			legend.Print(printGfx);

			if (title != null)
			{
				var brush = new SolidBrush(title.ForeColor);
				var clipBounds = printGfx.ClipBounds;
				printGfx.DrawString(title.Text, title.Font, brush, new RectangleF(clipBounds.Location, new Size((int)clipBounds.Width, titleHeight)), title.TextAlign.ContentAlignToStringFormat(true));
				brush.Dispose();
			}
		}

        /// <summary>
        /// With ids null, every HD reference refreshes its data. Otherwise a reference refreshes
        /// only if one of its channels has a listed id, and the break makes sure it refreshes at
        /// most once. The channel list is reused and cleared for each reference.
        /// </summary>
        public void UpdateHdChannels(List<string> ids = null)
		{
			List<HdChannel> channels = null;
			if (ids != null)
				channels = new List<HdChannel>();
			foreach (YAxis yAxis in yAxises)
			{
				foreach (ChannelRef channelRef in yAxis.channelRefs)
				{
					var hdRef = channelRef as IHdChannelRef;
					if (hdRef == null)
					    continue;
				    if (ids == null)
				    {
				        hdRef.UpdateChannelData();
				    }
				    else
				    {
				        channels.Clear();
				        hdRef.AddChannels(channels, true);
				        foreach (HdChannel chan in channels)
				        {
				            if (ids.Exists(id => chan.Id == id))
				            {
				                hdRef.UpdateChannelData();
				                break;
				            }
				        }
				    }
				}
			}
		}

		/// <summary>
		/// Matches by Id across the channels of every HD reference; a null chan never matches, so
		/// the result is false.
		/// </summary>
		public bool ContainsHdChannel(HdChannel chan)
		{
            List<HdChannel> channels = new List<HdChannel>();
            foreach (YAxis yAxis in yAxises)
            {
                foreach (ChannelRef channelRef in yAxis.channelRefs)
                {
                    var chanRef = channelRef as IHdChannelRef;
                    if (chanRef == null) continue;
                    channels.Clear();
                    chanRef.AddChannels(channels, true);
                    if (channels.Exists(c =>
                        c != null && chan != null && c.Id == chan.Id))
                        return true;
                }
            }
            return false;
		}
	}
}
