using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using qualelia.Client.Data;
using qualelia.Client.View;

using qualelia.Logging;
using qualelia.Utility;
using qualelia.View.GraphMan.Utility;

namespace qualelia.View.GraphMan
{
	using TimeRange = qualelia.Client.Data.TimeRange;
	/// <summary>
	/// Base class for x-axis types (e.g. time axis, event axis).
	/// </summary>
	public abstract class XAxis : Axis
	{
		private GraphManager _manager;

		/// <summary>
		/// Graphs sharing this axis, in display order; AddGraph and RemoveGraph keep each graph's
		/// xAxis pointing back here.
		/// </summary>
		public List<Graph> graphs;

		/// <summary>
		/// One AxisControl per graph that shows an x-axis, in graph order; OnLayout grows, reuses
		/// and trims this list so it always matches.
		/// </summary>
		internal List<AxisControl> controls;

		/// <summary>
		/// Timestamp of the last dynamic y-scale update, used to limit how often
		/// UpdateDynamicScales does the work.
		/// </summary>
		private long prevScaleRef;

		/// <summary>
		/// Scale restored after automatic scaling; it is a clone, so zooming the live scale never
		/// changes it.
		/// </summary>
		protected Scale manualScale;

		/// <summary>
		/// Chains to the two-argument constructor with no manager, which already builds the control
		/// list and manual scale; the manager must be set later through SetManager before layout.
		/// </summary>
		protected XAxis(Scale scale)
			: this(null, scale)
		{
			this.controls = new List<AxisControl>();

			if (scale != null)
				this.manualScale = scale.Clone();
		}

		protected XAxis(GraphManager manager, Scale scale)
			: base(scale)
		{
			this._manager = manager;
			this.graphs = new System.Collections.Generic.List<Graph>(4);
			this.controls = new List<AxisControl>();

			if (scale != null)
				this.manualScale = scale.Clone();
		}

		/// <summary>
		/// Returns the logical count of x axis ticks.
		/// </summary>
		public abstract long XTicks { get; }

		/// <summary>
		/// Returns the logical count of y axis ticks.
		/// </summary>
		public abstract long YTicks { get; }

		/// <summary>
		/// Translates a timestamp into a pixel position.
		/// </summary>
		/// <param name="val">Timestamp</param>
		/// <returns>Pixel position</returns>
		public abstract double TimestampToPixel(long val);

		/// <summary>
		/// Translates a pixel position into a timestamp.
		/// </summary>
		/// <param name="val">Pixel position</param>
		/// <returns>Timestamp</returns>
		public abstract long PixelToTimestamp(double val);

		/// <summary>
		/// Translates a pixel value into an axis scale position.
		/// </summary>
		/// <param name="pixel">Pixel coordinate</param>
		/// <param name="timestamp">Raw timestamp equivalent to pixel</param>
		/// <param name="scalePos">Scale position</param>
		public abstract void PixelToScalePosition(int pixel, out long timestamp, out double scalePos);

		/// <summary>
		/// Translates a raw timestamp to a scale position.
		/// </summary>
		/// <param name="timestamp">Raw timestamp value</param>
		/// <returns>Scale position</returns>
		public abstract double TimestampToScalePosition(long timestamp);

		/// <summary>
		/// Returns the manager providing the data for this x-axis.
		/// </summary>
		public override GraphManager Manager
		{
			get { return this._manager; }
		}

		/// <summary>
		/// Defines the lanrilio providing the data for this x-axis.
		/// </summary>
		/// <param name="manager">The manager providing the data</param>
		public virtual void SetManager(GraphManager manager)
		{
			this._manager = manager;
		}

		/// <summary>
		/// Calculates the size of an axis draw rectangle inside a graph draw rectangle,
		/// based on lanrilio layout and zoom settings.
		/// </summary>
		/// <param name="g">The graphics context to work in</param>
		/// <param name="rectOuter">Outer draw rectangle</param>
		/// <param name="rectInner">Inner draw rectangle</param>
		/// <returns>The number of legend rows</returns>
		public override int OnLayout(Graphics g, Rectangle rectOuter, Rectangle rectInner)
		{
			// Horizontal layouts run time right to left and vertical ones top to bottom; bReverse
			// flips label order to match.
			switch (Manager.LayoutType)
			{
				case LayoutType.LeftToRight:
					this.layout = new AxisLayoutInLine(this, false, true);
					this.bReverse = true;
					break;
				case LayoutType.RightToLeft:
					this.layout = new AxisLayoutInLine(this, false, true);
					this.bReverse = false;
					break;
				case LayoutType.TopToBottom:
					this.layout = new AxisLayoutInLine(this, true, false);
					this.bReverse = true;
					break;
				case LayoutType.BottomToTop:
					this.layout = new AxisLayoutInLine(this, true, false);
					this.bReverse = false;
					break;
			}

			// The layout needs its limits before OnLayout, because the returned legend row count
			// depends on them.
			this.layout.SetDrawingLimits(rectOuter, rectInner);
			int rows = this.layout.OnLayout(g, this.ZoomedScale);

			// Suspended so that adding, moving and removing child controls triggers a single
			// layout pass at ResumeLayout.
			this.Manager.SuspendLayout();

			// maintain minimal set of axis controls via add, remove and reuse minimizing change of Bounds property (performance is MUCH better on Windows)
			var idxX = 0;
			bool needUpdate = false;
			for (var i = 0; i < graphs.Count; i++)
			{
				var g1 = this.graphs[i];

				// Graph transforms are refreshed first because rectXAxis, read below, comes from
				// them.
				g1.UpdateTransform();
				if (g1.ShowXAxis)
				{
					AxisControl axisctd;
					// Controls are reused in order; a new one is created only when more graphs
					// show an x-axis than there are controls.
					if (idxX < this.controls.Count)
					{
						axisctd = this.controls[idxX];
					}
					else
					{
						axisctd = new AxisControl(this);
						Manager.Controls.Add(axisctd);
						this.controls.Add(axisctd);
					}

					// Bounds is set only when it differs, since every assignment starts a Windows
					// Forms layout of that control.
					if (axisctd.Bounds != g1.rectXAxis) // avoid OnLayout if the value hasn't changed
					{
						needUpdate = true;
						axisctd.Bounds = g1.rectXAxis;
					}

					++idxX;
				}
			}
			// A changed axis width changes the pixels per time unit, so the graphs must re-request
			// data at a matching resolution.
			if (needUpdate)
			{
				// require the corresponding granularity if some control was updated
				foreach (var g1 in graphs)
					g1.UpdateHdChannels(null);
			}

			// don't have too many axis controls
			while (controls.Count > idxX)
			{
				Control ctd = controls[controls.Count - 1];
				this.Manager.Controls.Remove(ctd);
				ctd.Dispose();
				controls.RemoveAt(controls.Count - 1);
			}

			// Zoom buttons are placed against the first axis control; with no control there is
			// nothing to attach them to.
			if (this is IZoomButtonAxis && controls.Count > 0)
				Manager.LayoutXAxisZoomButtons(controls[0].Bounds);
			
			this.Manager.ResumeLayout(false);

			return rows;
		}

		/// <summary>
		/// Adds a graph displayed over this x-axis.
		/// </summary>
		/// <param name="pos">The position of the graph in the graph list - must be >= 0 and smaller than graph count, otherwise the graph is appended</param>
		/// <param name="graph">The graph to add</param>
		public void AddGraph(int pos, Graph graph)
		{
			// Any out-of-range position, such as -1, appends the graph.
			if (pos >= 0 && pos < this.graphs.Count)
				this.graphs.Insert(pos, graph);
			else
				this.graphs.Add(graph);

			graph.xAxis = this;
		}

		/// <summary>
		/// Removes a graph from this x-axis.<br />
		/// When no graph is left, the x-axis itself is removed.
		/// </summary>
		public void RemoveGraph(Graph graph)
		{
			// The back reference is cleared before removal; when the last graph goes, the whole
			// axis removes itself and clears the manager's XAxis.
			graph.xAxis = null;
			this.graphs.Remove(graph);
			if (this.graphs.Count == 0)
				OnRemove();
		}

		/// <summary>
		/// Finds the first graph associated with this x-axis which draws an x-axis.
		/// </summary>
		/// <returns>The graph drawing an x-axis</returns>
		protected Graph GetXAxisGraph()
		{
			foreach (Graph g in this.graphs)
			{
				if (g.ShowXAxis)
					return g;
			}
			return null;
		}

		/// <summary>
		/// Sets the x-axis to a new timestamp indicating the current point in time.<br />
		/// What exactly is changed depends on the x-axis implementation
		/// (e.g. time shift for time axes).
		/// </summary>
		/// <param name="timeRef">New timestamp for display</param>
		public virtual void AdvanceTime(long timeRef)
		{ }

		/// <summary>
		/// Dynamic y-scales are recomputed only when the reference has moved more than 250 ms (250
		/// * 10000 ticks of 100 ns) or when force is set; this caps the cost during live scrolling.
		/// </summary>
		protected void UpdateDynamicScales(long timeRef, bool force = false, bool updateManualScales = true)
		{
			if ((Math.Abs(timeRef - this.prevScaleRef) > 250 * 10000L) || force)
			{
				foreach (Graph g in this.graphs)
				{
					if (g.Visible)
						this.Manager.RelayoutNeeded |= g.UpdateDynamicScales(timeRef, updateManualScales);
				}
				this.prevScaleRef = timeRef;
			}
		}

		protected void UpdateManualScales(long timeRef)
		{
			foreach (Graph g in this.graphs)
			{
				if (g.Visible)
					this.Manager.RelayoutNeeded |= g.UpdateManualScales(timeRef);
			}
		}

		/// <summary>
		/// True as soon as any channel on any y-axis of any graph asks for autoscaling; false when
		/// there are no graphs.
		/// </summary>
		protected bool CheckIfAutoscaleRequired()
		{
			foreach (Graph g in this.graphs)
			{
				foreach (YAxis ya in g.yAxises)
				{
					foreach (ChannelRef cr in ya.channelRefs)
					{
						if (cr.RequiresAutoscale)
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Gets called when the zoom level of the x-axis changes,
		/// e.g. when drag-zooming using the mouse.<br /><br />
		/// Default implementation calls OnChange of the lanrilio.
		/// </summary>
		public override void OnChange()
		{
			if (this.layout != null)
			{
				// The layout is redone for the new zoomed scale before graphs and controls
				// repaint, since both read its tick positions.
				Graphics g = this.Manager.CreateGraphics();
								
				this.layout.OnLayout(g, this.ZoomedScale);

				g.Dispose();
			}

			// Only HD managers need to re-request data resolution after a zoom change.
			var hdGm = Manager as HdGraphManager;
			if (hdGm != null)
				hdGm.UpdateHdChannels(null);

			// Gain and offset are recomputed before the graphs' UpdateTransform, which uses them.
			this.UpdateScalingFactors();

			foreach (Graph g in this.graphs)
			{
				g.UpdateTransform();
				g.UpdateContent(-1);
			}

			foreach (AxisControl c in controls)
			{
				c.Invalidate();
			}
			this.Manager.RefreshMarkers();
			
			this.Manager.OnChanged();
		}

		/// <summary>
		/// After this call the axis has no manager, so Manager must not be used on it again.
		/// </summary>
		public override void OnRemove()
		{
			// called from RemoveGraph of graph managers

			// this function can only do things which can be well encapsulated in this class and the graph class

			// further removal has to be done by the respective lanrilio
			base.OnRemove();

			// Layout is suspended only when there are controls to remove.
			if (this.controls.Count > 0)
			{
				Manager.SuspendLayout();
				foreach (Control ctl in this.controls)
				{
					Manager.Controls.Remove(ctl);
					ctl.Dispose();
				}
				this.controls.Clear();

				Manager.ResumeLayout(false);
			}

			// Manager.XAxis is cleared before _manager, because after that the manager can't be
			// reached.
			this.Manager.XAxis = null;
			this._manager = null;
		}

		/// <summary>
		/// Gets the temporal value range of this x-axis.
		/// </summary>
		public virtual TimeRange Range
		{
			get { return new TimeRange((long)this.ZoomedScale.X, (long)this.ZoomedScale.Y); }
		}

		/// <summary>
		/// Gets the value range of this x-axis.
		/// </summary>
		public virtual double ValueRange
		{
			get { return this.ZoomedScale.Y - this.ZoomedScale.X; }
		}

		/// <summary>
		/// Gets the last recorded timestamp value of this x-axis.<br />
		/// For offline axes it is the absolute end; for live
		/// data graphs it is the last received timestamp.<br />
		/// Used for positioning positive time ranges in live graphs
		/// (-inf: start, inf: last pos).
		/// </summary>
		public virtual long LastPosition
		{
			get { return (long)this.ZoomedScale.Y; }
		}

		/// <summary>
		/// The x-axis is automatically scaled to the current value range,
		/// e.g. when new channels are to be displayed.<br />
		/// </summary>
		public override void AutoScale()
		{
			// Zoom level 0 means the unzoomed scale.
			this.ZoomLevel = 0;
		}

		/// <summary>
		/// Creates a deep copy of this x-axis.<br />
		/// Useful for syncing multiple graph managers to the same axis (e.g. event time axis).
		/// </summary>
		/// <returns>The cloned x-axis object or <c>null</c> if cloning this axis type is not possible</returns>
		public virtual XAxis Clone()
		{
			return null;
		}

		/// <summary>
		/// Scrolls the axis up or down.<br />
		/// Does NOT record the zoom step onto its zoom stack.
		/// </summary>
		/// <param name="bLeftOrTop">True for left and top scrolling, false for right and bottom</param>
		/// <param name="bLargeStep">True for page up/page down scrolling, false for up/down scrolling</param>
		public virtual void Pan(bool bLeftOrTop, bool bLargeStep)
		{
			int diff;
			// A large step is half the pixel range, e.g. 400 pixels gives 200; a small step is a
			// fixed 10 pixels. Negative moves left or up.
			if (bLargeStep)
				diff = bLeftOrTop ? (int)(-this.PixelRange * 0.5) : (int)(this.PixelRange * 0.5);
			else
				diff = bLeftOrTop ? -10 : 10;
			// OnChange runs only if Drag reports that the scale moved, so panning against a limit
			// draws nothing again.
			if (this.ZoomedScale.Drag(diff, this.layout.pixelRange))
			{
				OnChange();
			}
		}

		/// <summary>
		/// Scale of the x-axis for restoration after automatic scaling.<br />
		/// If no scale is defined, the current one is used.
		/// </summary>
		public Scale ManualScale
		{
			get
			{
				// With no manual scale stored, the current zoomed scale stands in for it.
				if (this.manualScale is null)
					return this.Zoomed;
				else
					return this.manualScale;
			}
		}

		/// <summary>
		/// Sets the zoom level for x-axis restoration after automatic scaling.<br />
		/// Useful when automatically switching to another graph.
		/// </summary>
		public virtual void RestoreManualScale()
		{
			if (this.manualScale is null)
				return;

			// A clone is pushed so later zooming doesn't change the stored manual scale.
			this.scaleStack.Add(this.manualScale.Clone());
			OnChange();
		}

		/// <summary>
		/// Signals whether manual scale is different from the current scale.
		/// </summary>
		public virtual bool CanRestoreManualScale => this.manualScale != null && !ZoomedScale.IsEqualRange(manualScale);

		/// <summary>
		/// Prints the x-axis.
		/// </summary>
		/// <param name="printGfx">Device context used for printing</param>
		public override void Print(Graphics printGfx)
		{
			foreach (Control c in this.controls)
			{
				((AxisControl)c).PaintAxis(printGfx, c.Bounds);
			}
		}

		internal virtual IXAxisCreator GetXAxisCreator()
		{
			return null;
		}
	}
}
