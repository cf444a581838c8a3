/*
 * Holds the FFT slave graph's layout settings with XML load and save, and lays out one slave
 * graph's axes, table control and chart inside its bounds. SlaveLayoutManager.InternalLayout
 * stacks the top and bottom axes, places left axes left to right and right axes right to left, and
 * gives the remaining rectangle to the chart. Its left margin is kept at least as wide as every
 * other manager's left width and the width it used last time, so its axes start at a common left
 * width with the view's other managers. When given a set, it also re-lays out narrower managers
 * and records them in that set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using qualelia.Utility;

namespace qualelia.View.FFT
{
    public class SlaveLayoutSettings
	{
		public double fctBackPlaneCenterH;
		public double fctBackPlaneCenterV;

		public Orientation BaseAlign
		{
			get
			{
				return Orientation.Horizontal;
			}
		}

		public Orientation ValueAlign
		{
			get
			{
				return Orientation.Vertical;
			}
		}


        public SlaveLayoutSettings()
		{
			fctBackPlaneCenterH = 0.75;
			fctBackPlaneCenterV = 0.25;
		}

		/// <summary>
		/// Copies both fields; BaseAlign and ValueAlign are fixed, so nothing else needs copying.
		/// </summary>
		public SlaveLayoutSettings Clone()
		{
			SlaveLayoutSettings result = new SlaveLayoutSettings();
			result.fctBackPlaneCenterH = fctBackPlaneCenterH;
			result.fctBackPlaneCenterV = fctBackPlaneCenterV;
			return result;
		}

		/// <summary>
		/// Reads the "Layout" child of node and passes the constructor defaults (0.75, 0.25) as the
		/// fallback values for fctPlaneH and fctPlaneV.
		/// </summary>
		public static SlaveLayoutSettings LoadFromXml(XmlNode node)
		{
			SlaveLayoutSettings result = new SlaveLayoutSettings();

			XmlNode nodeLayout = node["Layout"];
			if (nodeLayout != null)
			{
				result.fctBackPlaneCenterH = Utility.XmlHelper.LoadElementDouble(nodeLayout, "fctPlaneH",
					result.fctBackPlaneCenterH);
				result.fctBackPlaneCenterV = Utility.XmlHelper.LoadElementDouble(nodeLayout, "fctPlaneV",
					result.fctBackPlaneCenterV);
			}

			return result;
		}

		/// <summary>
		/// Writes the same element names LoadFromXml reads, so a saved layout loads back into the
		/// same fields.
		/// </summary>
		public void SaveToXml(XmlWriter xmlOut)
		{
			xmlOut.WriteStartElement("Layout");
			Utility.XmlHelper.AddElement(xmlOut, "fctPlaneH", fctBackPlaneCenterH);
			Utility.XmlHelper.AddElement(xmlOut, "fctPlaneV", fctBackPlaneCenterV);
			xmlOut.WriteEndElement();
		}
	}

	public class SlaveLayoutManager
	{
		readonly SlaveGraphManager slaveManager;
		/// <summary>
		/// Pixel gap kept between the graph bounds and the outermost axes on every side.
		/// </summary>
		const int SideSpace = 2;
		static Size MinPlanePixSize = new Size(20, 20);
		SlaveLayoutSettings settings;

		Size planeSize;
		SizeF planeOffset;
		Point backPlaneOrigin;
		/// <summary>
		/// Left width used in the previous layout; InternalLayout never goes below it, so the left
		/// margin only grows until ResetLeftWidth lowers it.
		/// </summary>
		int oldTotalLeftWidth;

		public SlaveLayoutManager(SlaveGraphManager subSlaveManager)
		{
			slaveManager = subSlaveManager;
			settings = new SlaveLayoutSettings();
		}

		/// <summary>
		/// Returns a copy, so edits to it don't change the active settings until it is passed to
		/// ApplySettings.
		/// </summary>
		public SlaveLayoutSettings CreateSettings()
		{
			return settings.Clone();
		}

		public Orientation BaseAlign
		{
			get
			{
				return settings.BaseAlign;
			}
		}

		public Orientation ValueAlign
		{
			get
			{
				return settings.ValueAlign;
			}
		}

		public Size PlaneSize
		{
			get
			{
				return planeSize;
			}
		}

		public DoubleTickList HorTickList
		{
			get
			{
				return slaveManager.AbManager.TickList;
			}
		}

		public DoubleTickList VerTickList
		{
			get
			{
				return slaveManager.AcManager.ValueAxes[0].Layout.TickList;
			}
		}

		public Point BackPlaneOrigin
		{
			get
			{
				return backPlaneOrigin;
			}
		}

		/// <summary>
		/// Always Size.Empty, so FrontPlaneBounds is planeSize placed at (0,0).
		/// </summary>
		public Size GetPlaneOffset(int iFromBack)
		{
			return Size.Empty;
		}

		public Size FrontPlaneOffset
		{
			get
			{
				return GetPlaneOffset(0);
			}
		}

		public Rectangle FrontPlaneBounds
		{
			get
			{
				return new Rectangle(new Point(GetPlaneOffset(0)), planeSize);
			}
		}

		public void SetBackPlaneCenter(Point pChart)
		{
		}

		/// <summary>
		/// Only the width comes from the layout; the offset and origin X are held at zero.
		/// </summary>
		void UpdateHorPlaneData(int width)
		{
			planeSize.Width = width;
			planeOffset.Width = 0.0f;
			backPlaneOrigin.X = 0;
		}

		void UpdateVertPlaneData(int height)
		{
			planeSize.Height = height;
			planeOffset.Height = 0.0f;
			backPlaneOrigin.Y = 0;
		}

		/// <summary>
		/// Passing null as the set turns off the cross-manager sync at the end of InternalLayout,
		/// which keeps layouts started from that sync from recursing.
		/// </summary>
		public void DoLayoutNonRecursive()
		{
			using (Graphics gfx = ((Control)slaveManager.View).CreateGraphics())
			{
				InternalLayout(gfx, true, true, null);
			}
		}

      
       		public void DoLayout(HashSet<IGraphManager> iManagersAlsoHavingNewLayout)
		{
			using (Graphics gfx = ((Control)slaveManager.View).CreateGraphics())
			{
				InternalLayout(gfx, true, true, iManagersAlsoHavingNewLayout);
			}
		}

		public void DoLayout(Graphics gfx, HashSet<IGraphManager> iManagersAlsoHavingNewLayout)
		{
			InternalLayout(gfx, true, true,  iManagersAlsoHavingNewLayout);
		}

		/// <summary>
		/// Horizontal recomputes only the horizontal axes' scales and the tick list; Vertical
		/// recomputes only the left and right axes.
		/// </summary>
		public void DoLayout(Graphics gfx, Orientation calcAlign, HashSet<IGraphManager> iManagersAlsoHavingNewLayout)
		{
			InternalLayout(gfx, calcAlign == Orientation.Horizontal, calcAlign == Orientation.Vertical, iManagersAlsoHavingNewLayout);
		}

		/// <summary>
		/// Hides the table control when its bounds have zero area; otherwise shows it at
		/// TableBounds.
		/// </summary>
		private void InternalTableLayout(Graphics gfx)
		{
			if (slaveManager.ControlWithTables == null)
				return;

			Rectangle bounds = slaveManager.TableBounds;
			if (bounds.Width*bounds.Height == 0)
			{
				slaveManager.ControlWithTables.Visible = false;
				return;
			}

			slaveManager.ControlWithTables.Visible = true;
            slaveManager.ControlWithTables.Bounds = bounds;
		}


		private void InternalLayout(Graphics gfx, bool calcHor, bool calcVert, HashSet<IGraphManager> iManagersAlsoHavingNewLayout)
		{
            // Nothing is laid out for an inactive, zero-height or collapsed slave, and
            // oldTotalLeftWidth keeps its last value.
            if (!slaveManager.Active
                || slaveManager.Bounds.Height == 0 || slaveManager.IsCollapsed())
                return;
            bool calcAlsoUnselected = iManagersAlsoHavingNewLayout != null;
			
			InternalTableLayout(gfx);

			List<Axis> topAxes = slaveManager.TopAxesNotHidden;
			List<Axis> leftAxes = slaveManager.LeftAxesNotHidden;
			List<Axis> rightAxes = slaveManager.RightAxesNotHidden;
			List<Axis> bottomAxes = slaveManager.BottomAxesNotHidden;

			Rectangle graphBounds = slaveManager.GraphBounds;

			int iTop = graphBounds.Top + SideSpace;
			int iBottom = graphBounds.Bottom - SideSpace;
			int iTopMinusMargin = iTop;
			int iLeft = graphBounds.Left + SideSpace;
			int iRight = graphBounds.Right - SideSpace;
			int iBot = iBottom;

			// Each visible top or bottom axis reserves one margin of height; e.g. margin 20, one
			// top and two bottom axes in bounds 0..300 give iTop 22 and iBottom 258, a plane
			// height of 236.
			int margin = slaveManager.HorAxisHeight(gfx, 0);

			int nBotAxes = bottomAxes.FindAll(a => a.Control.Visible).Count;
			int nTopAxes = topAxes.FindAll(a => a.Control.Visible).Count;
			iTop += nTopAxes*margin;
			iBottom -= nBotAxes*margin;

			UpdateVertPlaneData(iBottom - iTop);

			foreach (Axis a in leftAxes)
			{
				a.Control.Height = iBottom - iTop;
				if (calcVert)
				{
					// Layout runs before and after the pixel ratio update, so the second pass
					// works with the ratio computed from the control's pixel range as the first
					// pass left it.
					a.Layout.DoLayout(gfx);
					a.CurrentScale.UpdatePixelRatio(a.Control.PixelMin, a.Control.PixelMax);
					a.Layout.DoLayout(gfx);
				}
			}

			int totalRequiredLeftWidth = GetTotalRequiredLeftWidth();

			// With no other managers, maxWidth stays int.MinValue so this manager's own width
			// wins, and minWidth stays int.MaxValue so the sync at the end is skipped.
			Dictionary<IGraphManager, int> leftWidths = slaveManager.View.GetLeftWidthOfOtherManagers(slaveManager);
			int maxWidth = int.MinValue, minWidth = int.MaxValue;
			foreach (IGraphManager gm in leftWidths.Keys)
				if (leftWidths[gm] > maxWidth)
					maxWidth = leftWidths[gm];

			foreach (IGraphManager gm in leftWidths.Keys)
				if (leftWidths[gm] < minWidth)
					minWidth = leftWidths[gm];

			// E.g. own required width 40, widest other manager 55, previous width 50:
			// totalLeftWidth is 55 and the left axes shift right by 15.
			int totalLeftWidth = Math.Max(oldTotalLeftWidth, Math.Max(totalRequiredLeftWidth, maxWidth));
			int MeButNotOtherMarginOffset = Math.Max(0, totalLeftWidth - totalRequiredLeftWidth);

			slaveManager.Chart.Visible = true;
			iLeft += MeButNotOtherMarginOffset;
			foreach (Axis a in leftAxes)
			{
				a.Control.Location = new Point(iLeft, iTop);
				a.Control.Visible = true;
				iLeft += a.Control.Width;
			}

			// Right axes are placed from the right edge inward, so iRight ends at the plot's right
			// side.
			foreach (Axis a in rightAxes)
			{
				a.Control.Top = iTop;
				a.Control.Height = iBottom - iTop;
				a.Control.Visible = true;
				if (calcVert)
				{
					a.CurrentScale.UpdatePixelRatio(a.Control.PixelMin, a.Control.PixelMax);
					a.Layout.DoLayout(gfx);
				}
				a.Control.Left = iRight - a.Control.Width;
				iRight -= a.Control.Width;
			}

			int x0 = iLeft;
			int x1 = iRight;

			UpdateHorPlaneData(x1 - x0);
			// BaseAlign is always Horizontal, so this runs whenever calcHor is set; the tick axis
			// keeps its top and height and only spans x0..x1.
			if (BaseAlign == Orientation.Horizontal && calcHor)
			{
				Axis a = slaveManager.AbManager.TickAxis;
				a.Control.Bounds = new Rectangle(x0, a.Control.Top, x1 - x0, a.Control.Height);
				a.CurrentScale.UpdatePixelRatio(a.Control.PixelMin, a.Control.PixelMax);
				slaveManager.AbManager.UpdateTickList();
			}

			// Width and scale are updated for hidden top axes too, but only the visible ones are
			// positioned, stacked downward from the original top.
			foreach (Axis a in topAxes)
			{
				a.Control.Width = x1 - x0;
				if (calcHor)
					a.CurrentScale.UpdatePixelRatio(a.Control.PixelMin, a.Control.PixelMax);
				if (a.Control.Visible)
				{
					a.Control.Location = new Point(x0, iTopMinusMargin);
					if (calcHor)
						a.Layout.DoLayout(gfx);
					iTopMinusMargin += a.Control.Height;
				}
			}

			foreach (Axis a in bottomAxes)
			{
				a.Control.Width = x1 - x0;
				if (calcHor)
					a.CurrentScale.UpdatePixelRatio(a.Control.PixelMin, a.Control.PixelMax);
				if (a.Control.Visible)
				{
					// Bottom axes stack upward: each is placed one margin above the running
					// bottom, which then drops by the control's height.
					a.Control.Location = new Point(x0, iBot - margin);
					if (calcHor)
						a.Layout.DoLayout(gfx);
					iBot -= a.Control.Height;
				}
			}

			// The chart takes what remains between the placed axes on all four sides.
			slaveManager.Chart.Bounds = new Rectangle(iLeft, iTopMinusMargin, iRight - iLeft, iBot - iTopMinusMargin);

			if (slaveManager.MarkerManager != null)
			{
				slaveManager.MarkerManager.UpdateBounds(gfx);
				if (slaveManager.StackManager != null)
					slaveManager.StackManager.Bounds = new Rectangle(new Point(0, 0), slaveManager.Chart.Bounds.Size);
			}

			oldTotalLeftWidth = totalLeftWidth;

            // Runs only when the caller passed a set; each narrower manager is re-laid out without
            // recursion and recorded in the set.
            if ((minWidth < totalLeftWidth) && calcAlsoUnselected)     // may be the control was resized, although is was not selected => not updated
			{
                foreach (IGraphManager gm in leftWidths.Keys)
				{
                    if (leftWidths[gm] < totalLeftWidth)
                    {
                        gm.DoLayoutNonRecursive();
                        iManagersAlsoHavingNewLayout.Add(gm);
                    }
				}

                Dictionary<IGraphManager, int> leftWidthsAfterLayout = slaveManager.View.GetLeftWidthOfOtherManagers(slaveManager);
                int maxWidthAfterLayout = int.MinValue;
                foreach (IGraphManager gm in leftWidthsAfterLayout.Keys)
                    if (leftWidthsAfterLayout[gm] > maxWidthAfterLayout)
                        maxWidthAfterLayout = leftWidthsAfterLayout[gm];

                // If another manager grew wider than this one's width, this one is laid out again,
                // and then every manager still narrower than that new maximum is laid out again
                // too.
                if (maxWidthAfterLayout > totalLeftWidth)   // not updated => must be resized again
                    slaveManager.DoLayoutNonRecursive();

                foreach (IGraphManager gm in leftWidthsAfterLayout.Keys)
                {
                    if (leftWidthsAfterLayout[gm] < maxWidthAfterLayout)
                    {
                        gm.DoLayoutNonRecursive();
                        iManagersAlsoHavingNewLayout.Add(gm);
                    }
                }
			}
		}

       
		/// <summary>
		/// Sum of the control widths of LeftAxesNotHidden, plus HeaderSize when grippers are shown;
		/// 0 when the graph is not visible.
		/// </summary>
		public int GetTotalRequiredLeftWidth()
        {            
            if(slaveManager.GraphVisible)
            {
                
                List<Axis> leftAxes = slaveManager.LeftAxesNotHidden;
                int totalRequiredLeftWidth = 0;
                foreach (Axis a in leftAxes)
                    totalRequiredLeftWidth += a.Control.Width;
                if (slaveManager.AllSlavesManager.View.GetShowGrippers())
                    totalRequiredLeftWidth += slaveManager.AllSlavesManager.HeaderSize;

                return totalRequiredLeftWidth;
            }
			return 0;
        }

		/// <summary>
		/// Lets the next layout shrink the left margin, either to the current requirement or, with
		/// 0, to whatever the own axes and the other managers need.
		/// </summary>
		public void ResetLeftWidth(bool setToRequiredLeftWidth)
		{
			oldTotalLeftWidth = setToRequiredLeftWidth ? GetTotalRequiredLeftWidth() : 0;
		}

		public int GetTotalLeftWidthInLastLayout()
		{
			return oldTotalLeftWidth;
		}

		public void ApplySettings(SlaveLayoutSettings newSettings, SettingsActions actions)
		{
			settings = newSettings;
		}

		public void SaveToXml(XmlWriter xmlOut)
		{
			settings.SaveToXml(xmlOut);
		}
	}
}
