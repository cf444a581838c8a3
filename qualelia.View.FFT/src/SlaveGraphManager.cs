/*
 * Runs one slave pane of the FFT view that shows a graph, optional tables, or both, and ties
 * together the chart, the base-axis and value-axis managers, the legend, marker, stack and overlay
 * managers and any table managers. Most changes take the same path: adjust axis scaling, run
 * layoutManager.DoLayout while collecting other graph managers whose layout also changed,
 * recompute curve paint data, update scale-dependent markers, then invalidate this pane and the
 * collected managers. Vertical space is split between graph and table by GraphFactor, which a
 * draggable divider line rewrites on a timer. Arrow, R and L keys and Ctrl+wheel move the
 * interactive marker through ratchet steppers whose Mode values 5 to 8 record direction and Shift
 * state. Settings are cloned, compared with the old values to fill SettingsActions, and then
 * carried out by PerformActions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using qualelia.Utility;
using qualelia.View.Utility;
using qualelia.View.FFT.LayoutControls;
using cytaRio.Shared.Inspectra;
using XmlHelper = qualelia.View.Utility.XmlHelper;

namespace qualelia.View.FFT
{
	/// <summary>
	/// Base class for all slave managers that consist of a graph 
	/// and/or table.
	/// </summary>
	public abstract class SlaveGraphManager : SlaveManagerBase,
		IGraphManager, IManager, IMouseWheelHandler, IManagerWithMarkers
	{
		#region fields
		//graph
		protected SlaveChart chart;
		/// <summary>
		/// Created in the constructor, so it exists before any derived constructor runs; every
		/// layout request in this class goes through it.
		/// </summary>
		protected SlaveLayoutManager layoutManager;
		/// <summary>
		/// Zero or more table managers; an empty list means the pane has no tables, and
		/// HasTableManagers reports exactly that.
		/// </summary>
		protected List<TableManager> tableManagers = new List<TableManager>();
		/// <summary>
		/// Holds the base axes (BaseAxis, TickAxis, Axes and the top/bottom lists) and does
		/// base-axis zoom, pan and autoscale.
		/// </summary>
		protected AbManager abManager;
		/// <summary>
		/// Holds the value axes and the curves assigned to them; CalcPaintData, the left/right axis
		/// lists and the mouse-to-value mapping all read through it.
		/// </summary>
		protected SlaveAcManager acManager;
		protected SlaveLegend legend;
        protected AdditionalLegend additionalLegend;
        protected StackManager stackManager;
		protected OverlayWindowManager olwManager;
		/// <summary>
		/// May be null, so most uses check it first; the key, marker-value and interactive-marker
		/// methods call it without a check and need it assigned.
		/// </summary>
		protected SlaveMarkerManager markerManager;

		// table
		protected CustomPrintControlChild controlWithTables;

		/// <summary>
		/// Set up nowhere in this class; any use is left to derived classes.
		/// </summary>
		protected ManualScrollPanel ScrollPanel;

		//drag strings
		protected string[] dragStrings = null;

		/// <summary>
		/// Repeating stepper for the arrow, R and L keys: it calls the current left or right
		/// handler with a step size while a key is held, and its Mode (5 right, 6 right with Shift,
		/// 7 left, 8 left with Shift) lets key-down and key-up decide whether to restart it or
		/// change it in place.
		/// </summary>
		private readonly AdvancedRatchetStep keyStep;

		/// <summary>
		/// Y position of the graph/table divider, set by PaintInternalDraggingLine; Point.Empty
		/// means no divider is shown, and MouseOverDragLine then never reports a hit.
		/// </summary>
		private Point dragLinePointLeft = Point.Empty;
		/// <summary>
		/// While the divider is dragged, this fires every 230 ms and resizes graph and table to the
		/// current cursor position, so the split follows the mouse without relayout on every mouse
		/// move.
		/// </summary>
		private readonly Timer dragLineTimer = new Timer();
		#endregion

		#region abstract members
		/// <summary>
		/// Derived classes refresh curve paint data here; doNotInvalidate lets a caller skip the
		/// repaint.
		/// </summary>
		public abstract void ForcePaintDataUpdateInSlave(bool doNotInvalidate = false);

		public abstract void BaseAxesUpdated(bool bMainWindowBaseExtremesChanged);

		public abstract void UpdateSourcePaintDataAfterPause();

		public abstract void UpdateFactorAxesAfterPause();

		public abstract void AddCurve(Guid id);

		public abstract void OnDragOverFromLegend(DragEventArgs e);

		public abstract void OnDragLeaveFromLegend();

		public abstract void CenterInteractiveMarker();

		public abstract void ShowSlaveTable(bool show);

		public abstract void ShowSlaveGraph(bool show);
		#endregion

		#region constructors
		/// <summary>
		/// plrHost is only passed on to the base constructor.
		/// </summary>
		protected SlaveGraphManager(FFTView view, AllSlavesManager allSlavesManager, bool plrHost)
			: base(view, allSlavesManager, plrHost)
		{
            keyStep = new AdvancedRatchetStep();
            layoutManager = new SlaveLayoutManager(this);

            // Interval in milliseconds between live resize steps while the divider is held down.
            dragLineTimer.Interval = 230;
            dragLineTimer.Tick += dragLineTimer_Tick;
            // Ctrl+wheel notches arriving within 300 ms of each other count as one continuous
            // movement; when the timer fires, the wheel stepper and its direction flags are
            // cleared.
            mousewheelHandlerTimer = new Timer();
            mousewheelHandlerTimer.Interval = 300;
            mousewheelHandlerTimer.Tick += mousewheelHandlerTimer_Tick;
            keyStepMouseWheel = new AdvancedRatchetStep();
            // SimpleOperation is set only on the wheel stepper, not on keyStep.
            keyStepMouseWheel.SimpleOperation = true;
		}

		/// <summary>
		/// acManager and olwManager are disposed without a null check, so a derived constructor
		/// must have assigned both; timer handlers are unhooked before the timers are disposed so
		/// no tick can reach a disposed manager.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			acManager.Dispose();
			olwManager.Dispose();
            dragLineTimer.Tick -= dragLineTimer_Tick;
            dragLineTimer.Dispose();

            if (keyStep != null) keyStep.Dispose();
            if (keyStepMouseWheel != null) keyStepMouseWheel.Dispose();
            if (mousewheelHandlerTimer != null)
            {
                mousewheelHandlerTimer.Tick -= mousewheelHandlerTimer_Tick;
                mousewheelHandlerTimer.Dispose();
            }
		}
		#endregion

		#region public fields and properties
		/// <summary>
		/// Derived classes override this to report band spectra; the base never does.
		/// </summary>
		public virtual bool BandSpectrum { get { return false; } }

		internal bool HasTableManagers { get { return tableManagers.Count > 0; } }
		internal List<TableManager> TableManagers { get { return tableManagers; } }
		internal CustomPrintControlChild ControlWithTables { get { return controlWithTables; } }

		/// <summary>
		/// Adds the graph and table visibility flags to the state the base reports, so a restored
		/// state can bring back the same split.
		/// </summary>
		public override SlaveState State
		{
			get
			{
				SlaveState slaveState = base.State;
				slaveState.GraphVisible = GraphVisible;
				slaveState.TableVisible = TableVisible;

				return slaveState;
			}
		}

		/// <summary>
		/// The pane counts as visible if either the chart or the table control is visible.
		/// </summary>
		public override bool IsVisible()
		{
			if (chart.Visible) return true;
			if (controlWithTables != null && controlWithTables.Visible) return true;

			return false;
		}

		/// <summary>
		/// if this slave is visible
		/// </summary>
		public bool GraphVisible
		{
			get { return ((GraphSlaveGeneralSettings)generalSettings).GraphVisible; }
			set
			{
				((GraphSlaveGeneralSettings)generalSettings).GraphVisible = value;
				// The overlay window is shown only when the graph is visible, the pane is active
				// and not hidden; HiddenCommon and the Active setter apply the same three-part
				// rule and must stay in line with it.
				olwManager.Visible = value && Active && !bHidden;
			}
		}

		/// <summary>
		/// if the table should be visible
		/// </summary>
		public bool TableVisible
		{
			get { return ((GraphSlaveGeneralSettings)generalSettings).TableVisible; }
			set { ((GraphSlaveGeneralSettings)generalSettings).TableVisible = value; }
		}

		/// <summary>
		/// factor for allocation of space to the graph area
		/// </summary>
		public double GraphFactor
		{
			get { return ((GraphSlaveGeneralSettings)generalSettings).GraphFactor; }
			set { ((GraphSlaveGeneralSettings)generalSettings).GraphFactor = value; }
		}

		/// <summary>
		/// Once the bounds change, the layout is redone first, then the managers whose layout
		/// changed with it are repainted, then curve paint data is recomputed for the new pixel
		/// sizes; markers that depend on scale are refreshed last, and only when a marker manager
		/// exists.
		/// </summary>
		protected override void OnBoundsChanged(Rectangle oldValue, Rectangle newValue)
		{
			base.OnBoundsChanged(oldValue, newValue);

			HashSet<IGraphManager> iManagersAlsoHavingNewLayout = new HashSet<IGraphManager>();

			layoutManager.DoLayout(iManagersAlsoHavingNewLayout);

			allSlavesManager.View.Invalidate(iManagersAlsoHavingNewLayout);
			CalcPaintData(null);

			if (markerManager != null)
				UpdateScaleDependentThings();
		}

		/// <summary>
		/// table bounds
		/// </summary>
		public Rectangle TableBounds
		{
			get
			{
				// During printing the layout works from the print rectangle instead of the screen
				// bounds; the gripper strip on the left is taken off before the split is computed.
				Rectangle printBounds = (allSlavesManager.Printing) ? this.printBounds : this.bounds;
				printBounds.X += GripperBounds.Width;
				printBounds.Width -= GripperBounds.Width;

				Point tableLeftPoint; int tableHeight;
				GetTableLeftPointAndHeight(printBounds, out tableLeftPoint, out tableHeight);
				// An empty rectangle stands for no table area, so that hit tests on it fail.
				if (tableHeight == 0 || printBounds.Width == 0)
					return Rectangle.Empty;
				else
					return new Rectangle(tableLeftPoint, new Size(printBounds.Width, tableHeight));
			}
		}

		/// <summary>
		/// graph bounds
		/// </summary>
		public Rectangle GraphBounds
		{
			get
			{
				// Same gripper adjustment as TableBounds; when the graph is hidden the height is 0
				// and the rectangle has no area.
				Rectangle printBounds = (allSlavesManager.Printing) ? this.printBounds : this.bounds;
				int gripperBounds = GripperBounds.Width;
				printBounds.X += gripperBounds;
				printBounds.Width -= gripperBounds;

				Point graphLeftPoint; int graphHeight;
				GetGraphLeftPointAndHeight(printBounds, out graphLeftPoint, out graphHeight);
				return new Rectangle(graphLeftPoint, new Size(printBounds.Width, graphHeight));
			}
		}

		/// <summary>
		/// conatins the mouse pointer?
		/// </summary>
		public bool MouseIsInGraphBounds()
		{
			//only if the graph is visible
			if (!GraphVisible)
				return false;

			return GraphBounds.Contains(allSlavesManager.AllSlavesControl.
				PointToClient(Cursor.Position));
		}

		/// <summary>
		/// conatins the mouse pointer?
		/// </summary>
		public bool MouseIsInTableBounds()
		{
			//only if the table is visible
			if (!TableVisible)
				return false;

			return TableBounds.Contains(allSlavesManager.AllSlavesControl.
				PointToClient(Cursor.Position));
		}

		/// <summary>
		/// Both visible: 8 pixels are reserved (2 above the graph, 4 between graph and table, 2
		/// below); graph only: 4 pixels. Example: height 208 with both visible gives 200 usable,
		/// and with GraphFactor 0.6 the graph gets Math.Round(120.0) = 120 pixels starting at
		/// bounds.Y + 2. Math.Max keeps very small bounds from giving a negative height.
		/// </summary>
		private void GetGraphLeftPointAndHeight(Rectangle bounds, out Point graphLeftPoint, out int graphHeight)
		{
			//if the graph is not visible -> it can not contain the mouse point
			if (!GraphVisible)
			{
				graphLeftPoint = Point.Empty;
				graphHeight = 0;
				return;
			}

			int height;
			if (TableVisible)
				height = Math.Max(0, bounds.Height - 8);
			else
				height = Math.Max(0, bounds.Height - 4);

			if (TableVisible)
				graphHeight = (int)Math.Round(height * GraphFactor);
			else
				graphHeight = height;

			graphLeftPoint = new Point(bounds.X, bounds.Y + 2);
		}

		/// <summary>
		/// Builds on GetGraphLeftPointAndHeight so both areas always split the same usable height.
		/// Continuing the example: the table starts at bounds.Y + 2 + 120 + 4 = bounds.Y + 126 and
		/// is 200 - 120 = 80 pixels high, leaving 2 pixels at the bottom.
		/// </summary>
		private void GetTableLeftPointAndHeight(Rectangle bounds, out Point tableLeftPoint, out int tableHeight)
		{
			//if the area containing the table is not visible: no area
			if (!TableVisible)
			{
				tableLeftPoint = Point.Empty;
				tableHeight = 0;
				return;
			}

			//height af the area containing the graph and the table
			int height;
			if (GraphVisible)
				height = Math.Max(0, bounds.Height - 8);
			else
				height = Math.Max(0, bounds.Height - 4);

			if (!GraphVisible)
			{
				tableLeftPoint = new Point(bounds.X, bounds.Y + 2);
				tableHeight = height;
			}
			else
			{
				Point graphLeftPoint; int graphHeight;
				GetGraphLeftPointAndHeight(bounds, out graphLeftPoint, out graphHeight);

				// The 4-pixel gap below the graph is where the draggable divider sits.
				tableLeftPoint = new Point(bounds.X, graphLeftPoint.Y + graphHeight + 4);
				tableHeight = height - graphHeight;
			}
		}

		/// <summary>
		/// overlaywindow manager
		/// </summary>
		public OverlayWindowManager OlwManager { get { return olwManager; } }


		/// <summary>
		/// is the graph zoomed
		/// </summary>
		/// <returns>true if zoomed</returns>
		public bool IsZoomed() { return AbManager.IsZoomed(); }

		/// <summary>
		/// The color manager is shared with the main view and not kept per slave.
		/// </summary>
		public ColorManager ColorManager
		{
			get
			{
				return view.Manager.ColorManager;
			}
		}

		public SlaveMarkerManager MarkerManager { get { return markerManager; } }

		/// <summary>
		/// legend
		/// </summary>
		public SlaveLegend Legend { get { return legend; } }

        public AdditionalLegend AdditionalLegend { get { return additionalLegend; } }

		public StackManager StackManager { get { return stackManager; } }

		/// <summary>
		/// layout manager
		/// </summary>
		public SlaveLayoutManager LayoutManager { get { return layoutManager; } }

		/// <summary>
		/// chart
		/// </summary>
		public SlaveChart Chart { get { return chart; } }

		/// <summary>
		/// ab manager
		/// </summary>
		public override AbManager AbManager { get { return abManager; } }

		/// <summary>
		/// ac manager
		/// </summary>
		public SlaveAcManager AcManager { get { return acManager; } }
		#endregion

		#region Overridden SlaveManagerBase base methods
		/// <summary>
		/// Relayout runs only when the pane becomes unhidden while active, not collapsed, and with
		/// a view that is not being disposed; the overlay visibility is updated even if the flag
		/// did not change, so it can recover from being out of step.
		/// </summary>
		protected override void HiddenCommon(bool value)
		{
			if (bHidden != value)
			{
				bHidden = value;

                if (!allSlavesManager.View.DisposedOrDisposing() && !value && Active && !collapsed)
                {
                    HashSet<IGraphManager> iManagersAlsoHavingNewLayout = new HashSet<IGraphManager>();
					DoLayout(iManagersAlsoHavingNewLayout);
                }
			}

			olwManager.Visible = !value && Active && GraphVisible;
		}
        
		// FOR MARKERS
		public virtual bool IsInteractiveMarkerSupported() { return true; }

        /// <summary>
        /// Derived classes override this to fill in placeholders; the base returns a fixed notice.
        /// </summary>
        public virtual string GetAdditionalLegendText(List<PlaceholderInstance> placeholderInstances, string placeholderText)
        {
            return "additional legend not supported yet here";
        }

		/// <summary>
		/// A single-plane slave has no front-plane shift, so the offset is zero; the plane and flip
		/// methods below likewise return fixed single-plane values.
		/// </summary>
		public Size GetFrontPlaneOffset() { return new Size(0, 0); }

		// virtual - used in GraphManager
		public virtual double GetInteractiveMarkerMultiplier() { return 1; }

		/// <summary>
		/// gets the value of the interactive marker 
		/// </summary>
		/// <param name="curveGuid">the guid of the curve to get the value of the interactive marker</param>
		/// <param name="yValue">the y-value if the interactive marker is enabled, else -1</param>
		/// <returns>if the interactive marker is enabled </returns>
		public bool GetInteractiveMarkerY(Guid curveGuid, out double yValue)
		{
			if (!markerManager.InteractiveMarkerEnabledAndActive)
			{
				yValue = -1;
				return false;
			}

			return markerManager.GetYValueOfInteractiveMarker(curveGuid, out yValue);
		}

		/// <summary>
		/// gets the value of the interactive marker 
		/// </summary>
		/// <param name="xValue">the x-value if the interactive marker is enabled, else -1</param>
		/// <returns>if the interactive marker is enabled </returns>
		public bool GetInteractiveMarkerX(out double xValue)
		{
			if (markerManager.InteractiveMarkerEnabledAndActive)
			{
				xValue = markerManager.GetTickValueOfInteractiveMarker();
				return true;
			}
			xValue = -1;
			return false;
		}

		// virtual - necessary for graph manager
		public virtual bool GetInteractiveMarkerActive() { return markerManager.InteractiveMarkerEnabledAndActive; }

		/// <summary>
		/// gets the corresponding axis of the curve
		/// </summary>
		public AxisBase GetBaseAxis() { return abManager.BaseAxis; }

		/// <summary>
		/// gets the corresponding axis of the curve
		/// </summary>
		public AxisValue GetValueAxis(ICurve curve) { return acManager.GetValueAxis((curve as SlaveCurve)); }

		/// <summary>
		/// the amount of planes set in General tab
		/// </summary>
		/// <returns></returns>
		public int GetPlaneCount() { return 1; }

		/// <summary>
		/// the amount of planes, calculated from the axis
		/// </summary>
		/// <returns></returns>
		public int GetFullPlaneCount() { return 1; }

		/// <summary>
		/// gets the center point, depending on the record offset
		/// </summary>
		/// <param name="recordNumber"></param>
		/// <returns></returns>
		public double GetPlaneOffsetFraction(int recordNumber) { return 1.0; }

		/// <summary>
		/// gets the general align of all the axis
		/// </summary>
		/// <returns></returns>
		public Orientation GetBaseAlign() { return Orientation.Horizontal; }

		/// <summary>
		/// check if the report is busy generating for printing
		/// </summary>
		public bool GetPrinting() { return allSlavesManager.Printing || Painter.GdiPlusOnly; }

		/// <summary>
		/// gets the resource settings
		/// </summary>
		/// <returns></returns>
		public ResourceSettings GetResourceSettings() { return this.resourceSettings; }

		/// <summary>
		/// do nothing - here also here to have a dummy
		/// </summary>
		public Position GetValuePos(Position pos) { return pos; }

		/// <summary>
		/// do nothing - here also here to have a dummy
		/// </summary>
		public Position GetBasePos(Position pos) { return pos; }

		/// <summary>
		/// do nothing - here also here to have a dummy
		/// </summary>
		public bool IsValueFlipped() { return false; }

		/// <summary>
		/// do nothing - here also here to have a dummy
		/// </summary>
		public bool IsBaseFlipped() { return false; }

		/// <summary>
		/// do nothing - here also here to have a dummy
		/// </summary>
		public Orientation GetValueAlign() { return Orientation.Vertical; }
		#endregion

		#region layout and update
		/// <summary>
		/// Runs the base layout first so the pane bounds are current, then lays out the graph with
		/// the given Graphics and the alignment being calculated.
		/// </summary>
		public void DoLayout(Graphics gfx, Orientation calcAlign, HashSet<IGraphManager> iManagersAlsoHavingNewLayout)
		{
			base.DoLayout(iManagersAlsoHavingNewLayout);
			layoutManager.DoLayout(gfx, calcAlign, iManagersAlsoHavingNewLayout);
		}

		public override void DoLayout(HashSet<IGraphManager> iManagersAlsoHavingNewLayout)
		{
			base.DoLayout(iManagersAlsoHavingNewLayout);
			layoutManager.DoLayout(iManagersAlsoHavingNewLayout);
		}

		/// <summary>
		/// Same as DoLayout, but passes a throwaway set and asks the layout manager not to spread
		/// the layout to other managers.
		/// </summary>
		public void DoLayoutNonRecursive()
		{
			base.DoLayout(new HashSet<IGraphManager>());
			layoutManager.DoLayoutNonRecursive();
		}

		public void UpdatePositions() { acManager.UpdatePositions(); }

		public bool IsAloneAc(AxisValue vAxis) { return acManager.IsAlone(vAxis); }

		/// <summary>
		/// Returns a new list so callers can change it without touching the ac manager's own
		/// collection.
		/// </summary>
		public List<ICurve> GetCurves(AxisValue vAxis)
		{
			return new List<ICurve>(acManager.GetCurves(vAxis));
		}

		public void RemoveAxisAc(AxisValue vAxis)
		{
			acManager.Remove(vAxis);
		}

		public void AcManagerClear() { acManager.Clear(); }

		/// <summary>
		/// gets the max base of the selected curve
		/// </summary>
		public double GetSynchronizationCurveMaxBase()
		{
			Curve selectedCurve = view.Manager.AcManager.GetSynchronizationCurve();
			if (selectedCurve != null)
				return selectedCurve.GetMaxBase();
			else
				return 1.0;
		}

		/// <summary>
		/// gets the FFTCurveData object of the curve selected 
		/// in the legend
		/// </summary>
		/// <returns>
		/// CurveData object if a curve is synchronized,
		/// else null
		/// </returns>
		public CurveData GetSynchronizedCurveData() { return view.GetSelectedSynchronizedCurveData(); }

		/// <summary>
		/// gets the FFTCurveData object of the curve selected 
		/// in the legend
		/// </summary>
		/// <returns>
		/// CurveData object if a curve is synchronized,
		/// else null
		/// </returns>
		public CurveData GetSelectedSynchronizedCurveData() { return view.GetSelectedSynchronizedCurveData(); }

		public bool GetShowUnitsAb() { return abManager.showUnits; }

		public void RemoveAxisAb(Axis axis)
		{
			abManager.Remove(axis);
		}

		/// <summary>
		/// automatically scale the base axes
		/// </summary>
		/// <param name="gfx">the graphics object</param>
		/// <param name="fullLayReq">is a full layout request needed?</param>
		/// <returns>true if something has been adjusted</returns>
		public bool AutoScaleAb(Graphics gfx, ref bool fullLayReq) { return abManager.AutoScale(gfx, ref fullLayReq); }

		/// <summary>
		/// pan base axes by some mouse dragging
		/// </summary>
		/// <param name="pixFrom">the mouse position at mouse down</param>
		/// <param name="pixTo">the mouse position at mouse up</param>
		/// <param name="gfx">the graphics object</param>
		/// <param name="fullLayReq">is a full layout request needed?</param>
		/// <returns>true if something has been adjusted</returns>
		public bool PanAb(int pixFrom, int pixTo, Graphics gfx, ref bool fullLayReq)
		{
			return abManager.Pan(pixFrom, pixTo, gfx, ref fullLayReq);
		}

		/// <summary>        
		/// zooms into the base axis 
		/// </summary>
		/// <param name="fctZoomCenter">the center of the zoom</param>
		/// <param name="fctZoom">the zoom step</param>
		/// <param name="gfx">the graphics object</param>
		/// <param name="fullLayReq">is a full layout request needed?</param>
		/// <returns>true if something has been adjusted</returns>
		public bool ZoomAb(
			double fctZoomCenter,
			float fctZoom,
			Graphics gfx,
			ref bool fullLayReq)
		{
			return abManager.Zoom(fctZoomCenter, fctZoom, gfx, ref fullLayReq);
		}

		/// <summary>
		/// sets the ignore factor update
		/// </summary>
		public void SetIgnoreFactorUpdateAb(bool value) { abManager.IgnoreFactorUpdate = value; }

		public Axis GetTickAxis()
		{
			return abManager.TickAxis;
		}

		public bool IsAloneAb(Axis axis)
		{
			return abManager.IsAlone(axis);
		}

		public ScaleType GetAbScaleType()
		{
			return abManager.scaleType;
		}

		public DoubleTickList GetTicklistAb()
		{
			return abManager.TickList;
		}

		#region IMouseWheelCompatibleConstrol

		/// <summary>
		/// Wheel input given to this manager is passed on to whatever handler is set here; with no
		/// handler, HandleMouseWheel does nothing.
		/// </summary>
		public void SetMouseWheelHandler(IMouseWheelHandler handler)
		{
			MouseWheelHandler = handler;
		}

		public IMouseWheelHandler GetMouseWheelHandler()
		{
			return MouseWheelHandler;
		}

		public IMouseWheelHandler MouseWheelHandler { get; set; }

		public override void HandleMouseWheel(int delta)
		{
			if (MouseWheelHandler != null)
			{
				MouseWheelHandler.HandleMouseWheel(delta);
			}
		}

		private readonly Timer mousewheelHandlerTimer;
		private bool mouseWheelControlPressed;
		private bool mouseWheelUp;
		private bool mouseWheelDown;

		private readonly AdvancedRatchetStep keyStepMouseWheel;

		/// <summary>
		/// The stepper is re-seeded only when a new wheel burst starts or the direction changes;
		/// further notches in the same direction inside the 300 ms window just call Increase, so
		/// fast scrolling speeds up the marker. keyStep.Mode is also set so the Shift key-up
		/// handling sees which direction the wheel is moving.
		/// </summary>
		public void MouseWheelUpWithControl()
		{
			mousewheelHandlerTimer.Stop();
			// Reads true when the last wheel notch was not Ctrl+wheel-up within the window, e.g.
			// after a down notch or after the timer cleared the flags.
			if (!mouseWheelControlPressed || mouseWheelDown || !mouseWheelUp)
			{
				if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
				{
					keyStep.Mode = 6;
					keyStepMouseWheel.ResetAndAddHandler(KeyRightWithShift);
				}
				else
				{
					keyStep.Mode = 5;
					keyStepMouseWheel.ResetAndAddHandler(KeyRightWithoutShift);
				}
			}

			keyStepMouseWheel.Increase();

			mousewheelHandlerTimer.Start();
			mouseWheelControlPressed = true;
			mouseWheelUp = true;
			mouseWheelDown = false;
		}

		/// <summary>
		/// The mirror of MouseWheelUpWithControl: left handlers and Modes 7 and 8 in place of right
		/// handlers and 5 and 6.
		/// </summary>
		public void MouseWheelDownWithControl()
		{
			mousewheelHandlerTimer.Stop();
			if (!mouseWheelControlPressed || mouseWheelUp || !mouseWheelDown)
			{
				if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
				{
					keyStepMouseWheel.ResetAndAddHandler(KeyLeftWithShift);
					keyStep.Mode = 8;
				}
				else
				{
					keyStepMouseWheel.ResetAndAddHandler(KeyLeftWithoutShift);
					keyStep.Mode = 7;
				}
			}

			keyStepMouseWheel.Increase();

			mousewheelHandlerTimer.Start();
			mouseWheelControlPressed = true;
			mouseWheelUp = false;
			mouseWheelDown = true;
		}

		/// <summary>
		/// Fires 300 ms after the last notch and ends the burst, so the next notch re-seeds the
		/// stepper with its handler.
		/// </summary>
		private void mousewheelHandlerTimer_Tick(object sender, EventArgs e)
		{
			mousewheelHandlerTimer.Stop();
			keyStepMouseWheel.Reset();
			mouseWheelControlPressed = false;
			mouseWheelUp = false;
			mouseWheelDown = false;
		}

		#endregion

		#region Zoom and ChangeAxis methods and operations
		/// <summary>
		/// requests an update
		/// </summary>
		public void UpdateBtnManualScale() { allSlavesManager.View.UpdateBtnManualScale(); }

		/// <summary>
		/// requests an update
		/// </summary>
		public void UpdateZoomButtons() { allSlavesManager.View.UpdateButtonsZoomClearAndManualScale(); }

		/// <summary>
		/// requests an update
		/// </summary>
		public void ManualScale(object sender, EventArgs args) { ManualXYScale(); }

		/// <summary>
		/// do a manual xy-scale
		/// </summary>
		public void ManualXYScale() { ManualScale(true, true, false); }

		/// <summary>
		/// do a manual xy-scale
		/// </summary>
		public void ManualScale(bool bBase, bool bValue, bool bTime)
		{
			using (Graphics gfx = CreateGraphics())
			{
				HashSet<IGraphManager> iManagersToInvalidate;

				if (bValue)
				{
					foreach (AxisValue axis in AcManager.ValueAxes)
						if (axis.ManualScale(true))
							axis.Layout.DoLayout(gfx);
				}

				if (bBase)
				{
					foreach (AxisBase axis in AbManager.Axes)
						if (axis.ManualScale(abManager))
							axis.Layout.DoLayout(gfx);
				}

				iManagersToInvalidate = new HashSet<IGraphManager>();
				LayoutManager.DoLayout(gfx, iManagersToInvalidate);

				
				CalcPaintData(null);

				Invalidate();

				AllSlavesManager.View.Invalidate(iManagersToInvalidate);
			}
			if (IsSelected())
				view.UpdateButtonsZoomClearAndManualScale();
		}

		/// <summary>
		/// request update
		/// </summary>
		public bool CanDoManualScale(bool bHor, bool bVer, bool bTime)
		{
			if (bVer)
			{
				//horizontal
				foreach (AxisValue axis in AcManager.ValueAxes)
					if (axis.CanManualScale()) return true;
			}
			if (bHor && AbManager.BaseAxis.CanManualScale(AbManager)) return true;

			return false;
		}

		public void ZoomClear(object sender, EventArgs e) { ZoomClear(true); }

		/// <summary>
		/// restores no zoom
		/// </summary>
		/// <param name="update">update constraints and layout?</param>
		public void ZoomClear(bool update) { ZoomClear(update, true, true, false); }

		/// <summary>
		/// restores no zoom
		/// </summary>
		/// <param name="update">update constraints and layout?</param>
		public void ZoomClear(bool update, bool bBase, bool bValue, bool bTime)
		{
			if (bBase)
			{
				//base axes
				abManager.BaseAxis.ZoomClear(true);

				if (CanDoManualScale(true, false, false))
					ManualScale(true, false, false);
				else if (AbManager.CanDoAutoscale()) AutoScale(false, true, false, false);
			}

			if (bValue)
			{
				//horizontal
				foreach (AxisValue axis in acManager.ValueAxes)
					axis.ZoomClear(true);
			}

			if (update)
				using (Graphics gfx = view.CreateGraphics())
				{
					// Base axes are recalculated before the layout because the layout sizes them
					// from their current scales.
					if (bBase) abManager.CalcAxes(gfx);

					HashSet<IGraphManager> iManagersAlsoHavingNewLayout = new HashSet<IGraphManager>();

					LayoutManager.DoLayout(gfx, iManagersAlsoHavingNewLayout);

					if (markerManager != null) UpdateScaleDependentThings();

					CalcPaintData(null);

					Invalidate();

					allSlavesManager.View.Invalidate(iManagersAlsoHavingNewLayout);
				}
			if (IsSelected())
				view.UpdateButtonsZoomClearAndManualScale();
		}

		public FFTView GetView() { return this.AllSlavesManager.View; }

		public bool IsLocked() { return this.AllSlavesManager.View.IsLocked(); }

		public bool AllowChangeSignals { get { return this.AllSlavesManager.View.AllowChangeSignals; } }

		public EventHandler GetEventHandlerOnShowProperties()
		{
			return new EventHandler(this.OnShowProperties);
		}

		public bool IsActive() { return view.IsActive(); }

		public Graphics CreateGraphics() { return view.CreateGraphics(); }

		public void LabelManagerHideAxis(int i) { }

		public List<ICurve> DropCurve(Axis axis, int index, bool bSameAxisIfAxisIsNull, bool bReplace) { return null; }

		public void SetDragStrings(DragEventArgs drgevent) { }

		public void InvalidateChart() { chart.Invalidate(); }

		public virtual void UpdateScaleDependentThings() {
            if (markerManager != null)
            {
                markerManager.Update();
            }
        }

        public void ResetMarkerManager()
        {
            if (markerManager != null)
            {
                markerManager.Reset();
            }
        }

		public void OnRectZoom()
		{
			if (IsSelected())
				view.UpdateButtonsZoomClearAndManualScale();
		}

		public void ZoomUndo()
		{
			ZoomUndo(true, true, false);
		}

		/// <summary>
		/// Nothing is undone when IsZoomed reports false; the button refresh at the end still runs
		/// for a selected slave.
		/// </summary>
		public void ZoomUndo(bool bBase, bool bValue, bool bTime)
		{
			if (IsZoomed())
			{
				if (bBase)
					AbManager.BaseAxis.ZoomUndo(true);

				if (bValue)
				{
					//horizontal
					foreach (AxisValue axis in AcManager.ValueAxes)
						axis.ZoomUndo(true);
				}
				AllSlavesManager.View.UpdateButtonsZoomClearAndManualScale();
				using (Graphics gfx = View.CreateGraphics())
				{
					if (bBase) AbManager.CalcAxes(gfx);

					HashSet<IGraphManager> iManagersAlsoHavingNewLayout = new HashSet<IGraphManager>();

					LayoutManager.DoLayout(gfx, iManagersAlsoHavingNewLayout);

					if (markerManager != null) UpdateScaleDependentThings();

					CalcPaintData(null);

					Invalidate();

					allSlavesManager.View.Invalidate(iManagersAlsoHavingNewLayout);
				}
			}

			if (IsSelected())
				view.UpdateButtonsZoomClearAndManualScale();
		}

		public void ZoomUndo(Object obj, EventArgs args) { ZoomUndo(); }
		
		/// <summary>
		/// fullLayReq from the base autoscale is not passed on; with bUpdate the full layout runs
		/// in any case. Without bUpdate only the per-axis layouts of changed value axes happen.
		/// </summary>
		public void AutoScale(bool bUpdate, bool bBase, bool bValue, bool bTime)
		{
			using (Graphics gfx = View.CreateGraphics())
			{
				// determine auto scale relevant things
				if (bBase)
				{
					bool fullLayReq = false;
					abManager.AutoScale(gfx, ref fullLayReq);
				}
				if (bValue)
				{
					foreach (AxisValue axis in AcManager.ValueAxes)
						if (axis.AutoScale(false)) axis.Layout.DoLayout(gfx);
				}

				// update
				if (bUpdate)
				{
					HashSet<IGraphManager> iManagersAlsoHavingNewLayout = new HashSet<IGraphManager>();

					LayoutManager.DoLayout(gfx, iManagersAlsoHavingNewLayout);

					CalcPaintData(null);

					if (markerManager != null) UpdateScaleDependentThings();

					Invalidate();

					AllSlavesManager.View.Invalidate(iManagersAlsoHavingNewLayout);
				}
			}
		}

		/// <summary>
		/// Event form used by the toolbar and F5: autoscale only the value axes, then update.
		/// </summary>
		public void AutoScale(object obj, EventArgs args)
		{
			AutoScale(true, false, true, false);
		}
		#endregion

		/// <summary>
		/// Height of a horizontal axis from the axis font: the measured height of "]" plus half its
		/// width plus one. Example: if "]" measures 6x16 pixels, the result is 1 + 16 + 3 +
		/// additionalWidth = 20 + additionalWidth (integer division of the width).
		/// </summary>
		public int HorAxisHeight(Graphics g, int additionalWidth)
		{
			Size size = g.MeasureString("]", resourceSettings.scaledFontAxis.ActualFont).ToSize();
			return 1 + size.Height + size.Width / 2 + additionalWidth;
		}

		public void UpdateAxisPositions()
		{
			abManager.UpdatePositions();
			acManager.UpdatePositions();
		}

		/// <summary>
		/// Each list property builds a new list on every access; the left and right lists pick
		/// value axes by the preferred position in freshly created settings, so reading them in
		/// loops costs a settings object per axis.
		/// </summary>
		public List<Axis> TopAxes =>
            new List<Axis>(abManager.TopLeftAxes);

        public List<Axis> LeftAxes =>
			new List<Axis>(acManager.ValueAxes.FindAll(axis => axis.CreateSettings().prefPosition == Position.TopLeft));

		public List<Axis> RightAxes =>
			new List<Axis>(acManager.ValueAxes.FindAll(axis => axis.CreateSettings().prefPosition == Position.BottomRight));

		public List<Axis> BottomAxes =>
			new List<Axis>(abManager.BottomRightAxes);

		/// <summary>
		/// Only value axes can be hidden; any axis that is not an AxisValue is always kept.
		/// </summary>
		public List<Axis> TopAxesNotHidden => TopAxes.FindAll((axis) => !(axis is AxisValue) || !((AxisValue)axis).Hidden);
		public List<Axis> LeftAxesNotHidden => LeftAxes.FindAll((axis) => !(axis is AxisValue) || !((AxisValue)axis).Hidden);
		public List<Axis> RightAxesNotHidden => RightAxes.FindAll((axis) => !(axis is AxisValue) || !((AxisValue)axis).Hidden);
		public List<Axis> BottomAxesNotHidden => BottomAxes.FindAll((axis) => !(axis is AxisValue) || !((AxisValue)axis).Hidden);

		/// <summary>
		/// A change in the base extremes forces a full layout even if the caller did not ask for
		/// one; without layout only the chart is repainted. The legend is updated either way so the
		/// curve list shown stays current.
		/// </summary>
		private void OnCurveChange(bool layReq)
		{
			if (abManager.UpdateBaseExtremes(false))
				layReq = true;

			if (layReq)
			{
				HashSet<IGraphManager> iManagersAlsoHavingNewLayout = new HashSet<IGraphManager>();
				layoutManager.DoLayout(iManagersAlsoHavingNewLayout);

				if (markerManager != null) UpdateScaleDependentThings();

				CalcPaintData(null);

				Invalidate();

				AllSlavesManager.View.Invalidate(iManagersAlsoHavingNewLayout);
			}
			else
			{
				chart.Invalidate();
			}
			legend.Update();
		}

		public void OnCurveAdded(bool layReq)
		{
			OnCurveChange(layReq);
		}

		public void OnCurveRemoved(bool layReq)
		{
			OnCurveChange(layReq);
		}


		public void CalcPaintData(Axis axis, bool bReuse)
		{
			CalcPaintData(axis);
		}

		/// <summary>
		/// A null axis, or one that is not an AxisValue, recomputes every curve; a value axis
		/// limits the work to its own curves. Spectrum curves pass on whether to apply the band
		/// color; all others pass false.
		/// </summary>
		public void CalcPaintData(Axis axis = null)
		{
			List<SlaveCurve> curveList;

			AxisValue vAxis = axis as AxisValue;
			if (vAxis == null) curveList = acManager.Curves;
			else curveList = acManager.GetCurves(vAxis);

			foreach (SlaveCurve sc in curveList)
			{
				bool spectrogramApplyBand = false;
				SpectrumSlaveCurve ssc = sc as SpectrumSlaveCurve;
				if (ssc != null)
					spectrogramApplyBand = ssc.ApplyBandColorToSpectrum;

				sc.CalcPaintData(spectrogramApplyBand);
			}
		}

		/// <summary>
		/// While paused, axis, table and chart repaints are skipped, but the legend is still
		/// updated.
		/// </summary>
		public override void Invalidate()
		{
			base.Invalidate();
			if (!Paused)
			{
				foreach (Axis axis in abManager.Axes)
					axis.Control.Invalidate();
				foreach (AxisValue axis in acManager.ValueAxes)
					axis.Control.Invalidate();

				foreach (TableManager tableManager in tableManagers)
					tableManager.TableControl.Invalidate();

				chart.Invalidate();
			}
			legend.Update();
		}

		/// <summary>
		/// When align matches the base alignment only the base axes are repainted, otherwise only
		/// the value axes; chart, tables and gripper are always repainted.
		/// </summary>
		public void Invalidate(Orientation align)
		{
		    if (layoutManager.BaseAlign == align)
			{
				foreach (Axis axis in abManager.Axes)
					axis.Control.Invalidate();
			}
			else
			{
				foreach (AxisValue axis in acManager.ValueAxes)
					axis.Control.Invalidate();
			}
			
			chart.Invalidate();

			foreach (TableManager tableManager in tableManagers)
				tableManager.TableControl.Invalidate();
            if (slaveGripper != null)
                slaveGripper.Invalidate();
		}

		public void Invalidate(HashSet<IGraphManager> managersToInvalidate)
		{
			View.Invalidate(managersToInvalidate);
		}

		public void OnMouseEnterChart() { }

		/// <summary>
		/// Takes the mouse coordinate along the base direction (X for horizontal, Y otherwise) and
		/// turns it into a scale value only when it lies between PixelMin and PixelMax; the
		/// two-sided test works for normal and reversed pixel ranges. Outside the axis the result
		/// is NaN.
		/// </summary>
		public double GetXMouse()
		{
			Point pos = chart.GetLastMouseLocation();

			int v = ((this.layoutManager.BaseAlign == Orientation.Horizontal) ? pos.X : pos.Y);
			int pixMin = AbManager.BaseAxis.Control.PixelMin;
			int pixMax = AbManager.BaseAxis.Control.PixelMax;
			if (((pixMin < pixMax && v >= pixMin && v <= pixMax) || (pixMin >= pixMax && v <= pixMin && v >= pixMax)))
				return AbManager.BaseAxis.CurrentScale.TransformToScale(v);

			return double.NaN;
		}

		/// <summary>
		/// The y value is read on the value axis of the synchronization curve chosen in the main
		/// view's ac settings; NaN if that curve is not in this pane, has no axis, or the mouse is
		/// outside the axis pixel range.
		/// </summary>
		public double GetYMouse()
		{
			Point pos = chart.GetLastMouseLocation();
			int v = pos.Y;

			Guid synchrId = view.GetAcSettings().SynchronizationCurveId;
			SlaveCurve c = acManager.Curves.Find(x => x.GetCurveId() == synchrId);
			if (c == null) return double.NaN;

			AxisValue a = acManager.GetValueAxis(c);
			if (a == null) return double.NaN;
			AxisControl vertAxis = a.Control;
			if (vertAxis.PixelMin < vertAxis.PixelMax && v >= vertAxis.PixelMin && v <= vertAxis.PixelMax ||
				vertAxis.PixelMin >= vertAxis.PixelMax && v >= vertAxis.PixelMax && v <= vertAxis.PixelMin)
				return a.CurrentScale.TransformToScale(v);

			return double.NaN;
		}

		/// <summary>
		/// long.MinValue stands for no synchronized curve data.
		/// </summary>
		public long GetTMouse()
		{
			CurveData curveData = view.GetSelectedSynchronizedCurveData();
			if (curveData == null)
				return long.MinValue;

			return curveData.CenterTime;
		}

		/// <summary>
		/// The handlers below are called by the ratchet steppers with the current step size; false
		/// means left, true means right. The last argument is 1 only when Ctrl is held and Shift is
		/// not, since the with-Shift variants always pass 0.
		/// </summary>
		public void KeyLeftWithoutShift(int stepsize)
		{
			bool ctrl = (Control.ModifierKeys & Keys.Control) == Keys.Control;

			markerManager.MoveInteractiveMarkerUpOrDown(false, stepsize, false, ctrl ? 1 : 0);
		}

		public void KeyLeftWithShift(int stepsize)
		{
			markerManager.MoveInteractiveMarkerUpOrDown(false, stepsize, false, 0);
		}
		
		public void KeyRightWithoutShift(int stepsize)
		{
			bool ctrl = (Control.ModifierKeys & Keys.Control) == Keys.Control;
			markerManager.MoveInteractiveMarkerUpOrDown(true, stepsize, false, ctrl ? 1 : 0);
		}

		public void KeyRightWithShift(int stepsize)
		{
			markerManager.MoveInteractiveMarkerUpOrDown(true, stepsize, false, 0);
		}

		/// <summary>
		/// On Shift release, the stepper goes back to normal steps after this many steps.
		/// </summary>
		private readonly int numberOfStepsFromShiftToNormal = 1; // number of steps to set when altering from shift-mode to normal mode

		//same step size on left and right key - first normal, then max step size
		private readonly int staticStepSizeMaxSteps = 15;

		/// <summary>
		/// Right/R and Left/L: without Shift the stepper is restarted only if it is idle or running
		/// in another mode, so auto-repeated key-downs do not reset the speed-up. Pressing Shift
		/// while the plain mode runs switches to the Shift mode in place with static step size 15;
		/// otherwise the Shift mode starts fresh. The keys are reported as handled even when
		/// markers are disabled.
		/// </summary>
		public override bool ProcessKeyDown(Keys keys)
		{
			if (base.ProcessKeyDown(keys)) return true;

			// Any modifier key counts here, not only Ctrl, so P, Delete, Z, M and Space with any
			// modifier are left unhandled for other handlers.
			bool ctrlPressed = (Control.ModifierKeys != Keys.None);
			bool shiftPressed = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
			int staticStepSize = staticStepSizeMaxSteps;

			switch (keys)
			{
				case Keys.Right:
				case Keys.R:
					if (markerManager.Enabled)
					{
                        if (!shiftPressed)
                        {
                            if (!keyStep.timer.Enabled || (keyStep.Mode != 5 && keyStep.timer.Enabled))
                            {
                                keyStep.Mode = 5;
                                keyStep.ResetAndAddHandler(this.KeyRightWithoutShift);
                            }
                        }
                        else
                        {
                            // Switching 5 to 6 changes only the step size and keeps the running
                            // handler and timer.
                            if (keyStep.Mode == 5 && keyStep.timer.Enabled)
                            {
                                keyStep.Mode = 6;
                                keyStep.ChangeStaticStepSize(staticStepSize, 1);
                            }
                            else if (!keyStep.timer.Enabled || (keyStep.Mode != 6 && keyStep.timer.Enabled))
                            {
                                keyStep.Mode = 6;
                                keyStep.ResetAndAddHandler(this.KeyRightWithShift, staticStepSize);
                            }
                        }
					}
					return true;
				case Keys.Left:
				case Keys.L:
					if (markerManager.Enabled)
					{
                        if (!shiftPressed)
                        {
                            if (!keyStep.timer.Enabled || (keyStep.Mode != 7 && keyStep.timer.Enabled))
                            {
                                keyStep.Mode = 7;
                                keyStep.ResetAndAddHandler(this.KeyLeftWithoutShift);
                            }
                        }
                        else
                        {
                            if (keyStep.Mode == 7 && keyStep.timer.Enabled)
                            {
                                keyStep.Mode = 8;
                                keyStep.ChangeStaticStepSize(staticStepSize, 1);
                            }
                            else if (!keyStep.timer.Enabled || (keyStep.Mode != 8 && keyStep.timer.Enabled))
                            {
                                keyStep.Mode = 8;
                                keyStep.ResetAndAddHandler(this.KeyLeftWithShift, staticStepSize);
                            }
                        }
					}
					return true;
				case Keys.P:
					if (ctrlPressed) return false;
					// With markers disabled the P key is still reported as handled.
					if (markerManager.Enabled) markerManager.GoToNearestPeak(0);
					return true;
				case Keys.Delete:
					if (ctrlPressed) return false;
					DeleteDown();
					return true;
				case Keys.Z:
					if (ctrlPressed) return false;
					LetterZDown();
					return true;
				case Keys.M:
					if (ctrlPressed) return false;
					LetterMDown();
					return true;
				case Keys.Space:
					if (ctrlPressed) return false;
					SpaceDown();
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Derived classes hook these key-down and key-up hooks; the base does nothing.
		/// </summary>
		public virtual void DeleteDown() { }

		public virtual void LetterZDown() { }

		public virtual void LetterZUp() { }

		public virtual void LetterMDown() { }

		public virtual void LetterMUp() { }

		public virtual void SpaceDown() { }
		public virtual void SpaceUp() { }

		public void StopKeyStepTimers()
		{
			keyStep.Reset();
		}

		/// <summary>
		/// Releasing an arrow, R or L stops the stepper. Releasing Shift while a stepper runs turns
		/// mode 6 or 8 back into 5 or 7 and swaps in the non-Shift handler without resetting the
		/// running timer. F3 undoes the zoom, F4 clears it and F5 autoscales the value axes.
		/// </summary>
		public override bool ProcessKeyUp(Keys keys)
		{
			if (base.ProcessKeyUp(keys)) return true;

			switch (keys)
			{
				case Keys.Right:
				case Keys.R:
				case Keys.Left:
				case Keys.L:
					keyStep.Reset();
					return true;

				case Keys.ShiftKey:
					if (keyStep.timer.Enabled || keyStepMouseWheel.timer.Enabled)
					{
						if (keyStep.Mode == 6)
						{
							keyStep.Mode = 5;
							keyStep.ChangeStaticStepSize(0, numberOfStepsFromShiftToNormal);
                            keyStep.ChangeHandlerWithoutReset(KeyRightWithoutShift);
						}

						if (keyStep.Mode == 8)
						{
							keyStep.Mode = 7;
							keyStep.ChangeStaticStepSize(0, numberOfStepsFromShiftToNormal);
                            keyStep.ChangeHandlerWithoutReset(KeyLeftWithoutShift);
						}
					}
					return true;
				case Keys.F3:
					ZoomUndo();
					return true;
				case Keys.F4:
					ZoomClear(true);
					return true;
				case Keys.F5:
				    AutoScale(true, false, true, false);
					return true;
				case Keys.Z:
					LetterZUp();
					return true;
				case Keys.M:
					LetterMUp();
					return true;
				case Keys.Space:
					SpaceUp();
					return true;
				default:
					return false;
			}
		}
		#endregion

        /// <summary>
        /// A property change counts as local when it comes from an axis, factor axis or curve whose
        /// Manager is this instance; any other object gives false unless the base accepts it.
        /// </summary>
        protected override bool IsLocalPropertyCaller(object propertyCaller)
        {
            if (base.IsLocalPropertyCaller(propertyCaller)) return true;

            AxisBase abAxis = propertyCaller as AxisBase;
            if (abAxis != null)
                return (abAxis.Manager == this);

            AxisFactor factor = propertyCaller as AxisFactor;
            if (factor != null)
                return (factor.Manager == this);

            AxisValue vAxis = propertyCaller as AxisValue;
            if (vAxis != null)
                return (vAxis.Manager == this);
            
            SlaveCurve sc = propertyCaller as SlaveCurve;
            if (sc != null)
                return (sc.Manager == this);

            return false;
        }

        protected override SlaveManagerSettingsBase ConstructManagerSettings()
        {
            return new SlaveGraphManagerSettings();
        }

        /// <summary>
        /// Resource and general settings are cloned; the table settings list is cleared first so
        /// repeated calls never append duplicates.
        /// </summary>
        protected override void CreateSettingsHelp(SlaveManagerSettingsBase settingsBase)
        {
            base.CreateSettingsHelp(settingsBase);
            SlaveGraphManagerSettings s = settingsBase as SlaveGraphManagerSettings;
            if (s != null)
            {
                s.resourceSettings = this.resourceSettings.Clone();
                s.generalSettings = this.generalSettings.Clone();
                s.layoutSettings = layoutManager.CreateSettings();
                s.acSettings = acManager.CreateSettings();
                s.abSettings = abManager.CreateSettingsWithAxesSettings();
                s.tableSettingsList.Clear();
                foreach (TableManager tableManager in tableManagers)
                {
                    s.tableSettingsList.Add(tableManager.CreateSettings());
                }
            }
        }


        /// <summary>
        /// Order matters: resources and general settings first, since later steps compare against
        /// or use them, then layout, value axes and base axes, and finally the legend, which reads
        /// the new curve and axis state.
        /// </summary>
        protected override void ApplySettings(SlaveManagerSettingsBase newSettingsBase, SettingsActions actions)
        {
            base.ApplySettings(newSettingsBase, actions);
            SlaveGraphManagerSettings s = newSettingsBase as SlaveGraphManagerSettings;
            if (s != null)
            {
                this.ApplyResources(s.resourceSettings.Clone(), actions);
                this.ApplyGeneral(s.generalSettings.Clone(), actions);
                this.layoutManager.ApplySettings(s.layoutSettings.Clone(), actions);
                this.acManager.ApplySettings(s.acSettings, actions);
                this.abManager.ApplySettings(s.abSettings, actions, null);
                legend.ApplySettings(actions);
            }
        }

        /// <summary>
        /// The old settings are read before the base replaces them; both casts assume
        /// GraphSlaveGeneralSettings. A grid change only needs a chart repaint, while a change in
        /// graph/table visibility or GraphFactor changes the split and needs a full layout of the
        /// main window and all slaves.
        /// </summary>
        public override void ApplyGeneral(SlaveGeneralSettings newSettings, SettingsActions actions)
        {
            GraphSlaveGeneralSettings oldGSettings = this.generalSettings as GraphSlaveGeneralSettings;
            GraphSlaveGeneralSettings newGSettings = newSettings as GraphSlaveGeneralSettings;

            base.ApplyGeneral(newSettings, actions);
            if (oldGSettings.showGrid != newGSettings.showGrid)
                actions.invalidateChart = true;
            
            if (oldGSettings.GraphVisible != newGSettings.GraphVisible
                || oldGSettings.TableVisible != newGSettings.TableVisible
                || oldGSettings.GraphFactor != newGSettings.GraphFactor)
            {
                actions.SetFullLayoutMainAndSlaves();
            }
        }

        /// <summary>
        /// The grid flag always follows the main window, so slaves cannot turn the grid on or off
        /// on their own.
        /// </summary>
        protected override void UpdateGeneralSettingBasedOnMainWindow()
        {
            base.UpdateGeneralSettingBasedOnMainWindow();
            GeneralSettings mwg = this.view.GetGeneralSettings();
            GraphSlaveGeneralSettings gs = this.generalSettings as GraphSlaveGeneralSettings;
            gs.showGrid = mwg.showGrid;
            this.generalSettings = gs;
        }

        /// <summary>
        /// The old settings are kept before the base applies the new ones. Color changes clear
        /// cached resources, recompute paint data, repaint everything and update the view's back
        /// color. A different axis font changes axis sizes, so a full layout is requested.
        /// </summary>
        protected override void ApplyResources(ResourceSettings newSettings, SettingsActions actions)
        {
            ResourceSettings oldS = this.resourceSettings;
            base.ApplyResources(newSettings, actions);
            if (!oldS.ColorsEqual(this.resourceSettings))
            {
                resourceManager.Clear();
                actions.calcPaintData = true;
                actions.InvalidateAll = true;
				view.ChangeBackColor(this.resourceSettings.backColor);
            }
            
            if (!oldS.scaledFontAxis.ActualFont.Equals(this.resourceSettings.scaledFontAxis.ActualFont))
            {   // computes the new size of the axes, which might in turn required relayout:
                actions.FullLayout = true;
            }
        }

        /// <summary>
        /// Layout runs before paint data so curves are computed for the new sizes; scale-dependent
        /// markers follow either step. Marker repaint goes to the overlay window when markers use
        /// one, and to the chart otherwise. Managers collected during layout are invalidated at the
        /// end.
        /// </summary>
        public override void PerformActions(SettingsActions actions)
        {
            HashSet<IGraphManager> iManagersAlsoHavingNewLayout = new HashSet<IGraphManager>();
            if (actions.layout)
            {
                layoutManager.DoLayout(iManagersAlsoHavingNewLayout);
            }
            if (actions.calcPaintData)
            {
                CalcPaintData(null);
            }
            if (actions.invalidateAxes)
            {
                foreach (Axis axis in this.abManager.Axes)
                    axis.Control.Invalidate();
                foreach (AxisValue axis in this.acManager.ValueAxes)
                    axis.Control.Invalidate();
            }
            if (actions.layout || actions.calcPaintData)
            {
				if (markerManager != null) UpdateScaleDependentThings();
            }

            if (actions.invalidateMarkers)
            {
                if (markerManager != null)
                {
                    if (markerManager.UseOverlay)
                        markerManager.InvalidateMarkersOverlayWindow();
                    else
                        chart.Invalidate();
                }
            }
            if (actions.invalidateChart)
            {
                chart.Invalidate();
            }

            // cannot do this in lower class, because PerformActions of slave manager...
            this.AllSlavesManager.View.Invalidate(iManagersAlsoHavingNewLayout);
        }

        /// <summary>
        /// Write order: resources, general, layout, markers if any, value axes, base axes; the
        /// loader reads these sections from the same slave node.
        /// </summary>
        public override void SaveToXmlHelp(XmlWriter xmlOut)
        {
            base.SaveToXmlHelp(xmlOut);
            resourceSettings.SaveToXml(xmlOut);
            generalSettings.SaveToXml(xmlOut);
            layoutManager.SaveToXml(xmlOut);
            if (markerManager != null)
                markerManager.SaveToXml(xmlOut);
            acManager.SaveToXml(xmlOut);
            abManager.SaveToXml(xmlOut);
        }
        
        /// <summary>
        /// graphFactor with a default of -1 acts as a presence test: only when the element exists
        /// are GraphVisible, TableVisible and GraphFactor read, so older files keep their default
        /// general settings.
        /// </summary>
        protected override void LoadXmlSettingsHelp(XmlNode slaveNode, SlaveManagerSettingsBase s, Type managerType)
        {
            base.LoadXmlSettingsHelp(slaveNode, s, managerType);
            SlaveGraphManagerSettings ss = s as SlaveGraphManagerSettings;
            if (ss != null)
            {
                ss.resourceSettings = ResourceSettings.LoadFromXml(view.Mode, slaveNode, resourceSettings);
                ss.layoutSettings = SlaveLayoutSettings.LoadFromXml(slaveNode);
                ss.acSettings = acManager.LoadFromXml(slaveNode);
                ss.abSettings = AbManager.LoadFromXml(view.Mode, slaveNode);
                double graphFactor = XmlHelper.LoadElementDouble(slaveNode, "graphFactor", -1);
                if (graphFactor >= 0)
                {
                    GraphSlaveGeneralSettings graphSettings = ss.generalSettings as GraphSlaveGeneralSettings;
                    graphSettings.GraphVisible = XmlHelper.LoadElementBool(slaveNode, "GraphVisible", true);
                    graphSettings.TableVisible = XmlHelper.LoadElementBool(slaveNode, "TableVisible", false);
                    graphSettings.GraphFactor = XmlHelper.LoadElementDouble(slaveNode, "graphFactor", 0.6);
                }
            }
        }

        /// <summary>
        /// Passes every curve id of this manager, because the changed source curve may or may not
        /// be one of them.
        /// </summary>
        public override void SourcePaintDataUpdated()
        {
            // Only invalidate all the curves in this manager (src curve may or may not be in this manager)
            SourcePaintDataUpdated(acManager.GetAllCurveIds(), false, true, true);
        }

        /// <summary>
        /// Deactivation resets the markers; the overlay uses the same visibility rule as
        /// GraphVisible and HiddenCommon.
        /// </summary>
        public override bool Active
        {
            set
            {
                base.Active = value;
                if (this.MarkerManager != null && !value) this.MarkerManager.Reset();
                olwManager.Visible = value && !bHidden && GraphVisible;
            }
        }

        /// <summary>
        /// Before the pane is shown, the zoom is cleared and the first value axis is reset. For the
        /// dynamic scaling modes its range is also set to -1..1 so the axis starts small and grows
        /// with the data. GetFirstValueAxis must return an axis here.
        /// </summary>
        public override void PrepareBeforeShowing()
        {
            ResetValueScaleIfDynamicScale();
            view.ResetLeftWidth();
            ZoomClear(true);

            AxisValue firstAxis = AcManager.GetFirstValueAxis();
            AxisValueSettings settings = firstAxis.CreateSettings();
            if (settings.scalingMode == ScalingMode.DynAuto || settings.scalingMode == ScalingMode.DynAutoInc)
            {
                settings.min = -1; // setting to default values
                settings.max = 1; // setting to default values
                firstAxis.ApplySettings(settings, new SettingsActions(false, false), true);
            }
        }

        public override void Reset()
        {
            acManager.ResetPaintData();
            foreach (TableManager tableManager in tableManagers)
                tableManager?.ClearTable();
        }

        public bool ContainsCurve(Guid curveGuid)
        {
            return acManager.GetAllCurveIds().Contains(curveGuid);
        }

        /// <summary>
        /// Zoom is cleared without layout, then both axis managers are marked updated, the base
        /// extremes recomputed, paint data forced and the legend updated, so the new curve set is
        /// shown in full.
        /// </summary>
        public virtual void AfterCurveRemovedOrAdded()
        {
            ZoomClear(false);
            ManagerUpdatedObject mu = new ManagerUpdatedObject(false);
            mu.AbManager = mu.AcManager = true;
            ManagerUpdated(mu, false);
            abManager.UpdateBaseExtremes(false);
            ForcePaintDataUpdateInSlave(false);
            this.Legend.Update();
        }

        /// <summary>
        /// Controls are removed only if they are in the collection, so calling this twice does no
        /// harm.
        /// </summary>
        public override void RemoveAllControlsFromAllSlavesControl()
        {
            base.RemoveAllControlsFromAllSlavesControl();

            Control.ControlCollection cc = allSlavesManager.AllSlavesControl.Controls;

            this.abManager.RemoveAllControls(cc);
            this.acManager.RemoveAllControls(cc);
            if (cc.Contains(this.chart)) cc.Remove(this.chart);
            if (controlWithTables != null && cc.Contains(controlWithTables)) cc.Remove(controlWithTables);

            this.legend.HideLegend();
        }

        /// <summary>
        /// Disposed controls, or a view already disposed, are never added back; the chart is shown
        /// even when it was already in the collection.
        /// </summary>
        public override void AddAllControlsToAllSlavesControl()
        {
            base.AddAllControlsToAllSlavesControl();

            Control.ControlCollection cc = allSlavesManager.AllSlavesControl.Controls;

            this.abManager.AddAllControls(cc);
            this.acManager.AddAllControls(cc);
            if (!cc.Contains(this.chart) && !this.chart.IsDisposed && !view.IsAlreadyDisposed())
                cc.Add(this.chart);
            if (!this.chart.IsDisposed)
                this.chart.Visible = true;

            if (controlWithTables != null && !cc.Contains(controlWithTables) &&
                !controlWithTables.IsDisposed && !view.IsAlreadyDisposed())
                cc.Add(controlWithTables);

            this.legend.VisualizeLegend();
        }

        public override void VisualizeSubControls()
        {
            if (!this.chart.IsDisposed)
                this.chart.Visible = true;
            if(controlWithTables != null && !controlWithTables.IsDisposed)
                this.controlWithTables.Visible = true;
            slaveGripper.Visible = true;

            this.abManager.VisualizeAxes();
            this.acManager.VisualizeAxes();
        }

        public override void PostPrint()
        {
            base.PostPrint();
            this.UsePrintResources = false;
            this.LayoutManager.DoLayout(new HashSet<IGraphManager>()); 
            CalcPaintData(null);
            this.Legend.Update();
			if (markerManager != null) UpdateScaleDependentThings();
        }

        /// <summary>
        /// Layout uses the print Graphics so sizes match the printer. Nothing but the tables is
        /// printed when the chart has no area. Marker positions are updated again after paint data
        /// because they depend on it.
        /// </summary>
        public override void PrintTo(Graphics gfx)
        {
            layoutManager.DoLayout(gfx, new HashSet<IGraphManager>());
            
            if (this.chart.Width > 0 && this.chart.Height > 0)
            {
                foreach (Axis axis in this.TopAxes)
                    axis.Layout.Paint(gfx, axis.Control.ClientRectangle);
                foreach (Axis axis in this.LeftAxes)
                    axis.Layout.Paint(gfx, axis.Control.ClientRectangle);
                foreach (Axis axis in this.RightAxes)
                    axis.Layout.Paint(gfx, axis.Control.ClientRectangle);
                foreach (Axis axis in this.BottomAxes)
                    axis.Layout.Paint(gfx, axis.Control.ClientRectangle);

                legend.Update(gfx);
                if (markerManager != null)
					markerManager.Update(gfx);

				if (stackManager != null)
					stackManager.Update();

				CalcPaintData(null);
				if (markerManager != null)
					markerManager.Update(gfx);

                chart.DoPaint(gfx);

                // The legend, overlay markers and stack are drawn in chart coordinates: the clip
                // is cut to the chart rectangle and the origin moved to its corner, and the saved
                // transform, clip and state are put back afterwards so later printing is not
                // shifted.
                GraphicsState state = gfx.Save();

                Region region = gfx.Clip.Clone();
                Matrix mat = gfx.Transform.Clone();
                gfx.SetClip(chart.ClientRectangle, CombineMode.Intersect);
                gfx.TranslateTransform((float)chart.ClientRectangle.X, (float)chart.ClientRectangle.Y);
                if (legend.Visible)
                    legend.DoPaint(gfx,legend.Bounds);
                if (markerManager != null && markerManager.UseOverlay)
                    markerManager.PaintMarkers(gfx);
                if (stackManager != null) stackManager.OnPaint(gfx);
                gfx.Transform = mat;
                gfx.Clip = region;
                gfx.Restore(state);
            }
            // Tables are printed whether or not the chart had area.
            if (this.controlWithTables != null)
                this.controlWithTables.Print(gfx, this.controlWithTables.Bounds);
        }

        #region IPausable Members
        /// <summary>
        /// While paused, the legend stops its visual updates; UnPauseHelp turns them back on.
        /// </summary>
        public override void Pause(int reasonForPause)
        {
            base.Pause(reasonForPause);
            if (Paused && !legend.StallVisualUpdates)
                legend.ChangeStallVisualUpdates(true);
        }

        /// <summary>
        /// On resume, factor axes are recomputed first; their result decides the work. With
        /// doReqCalc and a changed base, a full layout along ValueAlign plus paint data is done;
        /// otherwise only paint data and a chart repaint. When invalidateAfterPause is set, the
        /// repaint is left to a later invalidation.
        /// </summary>
        protected override void UnPauseHelp(bool doReqCalc)
        {
            base.UnPauseHelp(doReqCalc);

            if (legend.StallVisualUpdates)
                legend.ChangeStallVisualUpdates(false);

            using (Graphics gfx = view.CreateGraphics())
            {
                this.abManager.UpdateFactorAxes(gfx, out bool baseChanged, out bool valueChanged);

                foreach (SlaveCurve curve in acManager.Curves)
                {
                    curve.UnPause();
                }

                this.ForcePaintDataUpdateInSlave(false);

                UpdateFactorAxesAfterPause();
                UpdateSourcePaintDataAfterPause();
                if (doReqCalc)
                {
                    if (baseChanged)
                    {
                        HashSet<IGraphManager> iManagersAlsoHavingNewLayout = new HashSet<IGraphManager>();
                        layoutManager.DoLayout(gfx, layoutManager.ValueAlign, iManagersAlsoHavingNewLayout);
                        CalcPaintData(null);
                        if (!invalidateAfterPause)
                        {
                            Invalidate(layoutManager.ValueAlign);
                            AllSlavesManager.View.Invalidate(iManagersAlsoHavingNewLayout);
                        }
                    }
                    else
                    {
                        CalcPaintData(null);
                        if (!invalidateAfterPause)
                        {
                            chart.Invalidate();
                        }
                    }
                }
            }
        }
        #endregion

        
        #region IDragAndDropHandling Members
        /// <summary>
        /// Three sources are handled: a legend curve from a view that exists there and is not yet
        /// in this pane, a channel drag, or plain dragged ids such as text from another
        /// application. The last two add curves for the ids gathered in OnDragEnterFromLegend.
        /// </summary>
        public virtual void OnDragDropFromLegend(DragEventArgs dragEvent, AxisValue axisValue = null)
        {
            if (!AllowChangeSignals)
            {
                dragEvent.Effect = DragDropEffects.None;
                return;
            }
            LegendDragObject ldo = dragEvent.Data.GetData(typeof(LegendDragObject)) as LegendDragObject;
            
            if (ldo != null && AcManager.GetCurveWithId(ldo.CurveId) == null && allSlavesManager.View.GetCurveSettings(ldo.CurveId) != null)
                OnDragDropFromLegendHelp(ldo.CurveId);
            else if (dragEvent.Data.GetData(typeof(Client.View.ChannelDragObject)) is Client.View.ChannelDragObject &&
                dragStrings != null && dragStrings.Length > 0)
            {
                var ids = view.AddCurvesWithIds(dragStrings);
                foreach (Guid id in ids)
                    OnDragDropFromLegendHelp(id);
            }
            else if (dragStrings != null && dragStrings.Length > 0)
            {
                // could be MIME text from other application
                var ids = view.AddCurvesWithIds(dragStrings);
                foreach (Guid id in ids)
                    OnDragDropFromLegendHelp(id);
            }
        }

        public abstract void OnDragDropFromLegendHelp(Guid curveId);

        /// <summary>
        /// A legend drag from the same view is accepted as Copy only when the curve is not in this
        /// pane yet, and refused when it is. A legend drag from another view becomes a Move of its
        /// valid id. Channel drags, and other data that may hold an InspectraChannelDragObject or a
        /// ChannelDragObject, are offered as Copy|Move after invalid ids are removed. Ids found
        /// here are kept in dragStrings for the drop.
        /// </summary>
        public virtual void OnDragEnterFromLegend(DragEventArgs dragEvent)
        {
            if (!AllowChangeSignals)
            {
                dragEvent.Effect = DragDropEffects.None;
                return;
            }
            dragStrings = null;
            bool moveDropEffect = false;
            if (dragEvent.Data.GetDataPresent(typeof(LegendDragObject)))
            {
                
                LegendDragObject ldo = dragEvent.Data.GetData(typeof(LegendDragObject)) as LegendDragObject;
                // moveDropEffect is only true for a legend drag that came from this same view.
                moveDropEffect = (ldo.View == view);
                if (moveDropEffect && AcManager.GetCurveWithId(ldo.CurveId) == null)
                {
                    dragEvent.Effect = DragDropEffects.Copy;
                    return;
                }
                if (!moveDropEffect)
                {
                    List<String> validDragIds = new List<string> { ldo.Id };
                    allSlavesManager.View.RemoveInvalidDragIds(validDragIds);
                    dragStrings = validDragIds.ToArray();
                    if (dragStrings != null && dragStrings.Length > 0)
                    {
                        dragEvent.Effect = DragDropEffects.Move;
                    }
                    return;
                }
            }
            if (moveDropEffect)
            {
                dragEvent.Effect = DragDropEffects.None;
                return;
            }
            else if (dragEvent.Data.GetDataPresent(typeof(Client.View.ChannelDragObject)))
            {
                Client.View.ChannelDragObject channObj = dragEvent.Data.GetData(typeof(Client.View.ChannelDragObject)) as Client.View.ChannelDragObject;
                if (channObj.Ids != null && channObj.Ids.Length > 0)
                {
                    List<String> validDragIds = new List<string>(channObj.Ids);
                    allSlavesManager.View.RemoveInvalidDragIds(validDragIds);
                    dragStrings = validDragIds.ToArray();
                    if (dragStrings != null && dragStrings.Length > 0)
                    {
                        dragEvent.Effect = DragDropEffects.Copy | DragDropEffects.Move;
                    }
                }
            }
            else
            {
                IDataObject data = dragEvent.Data;
                if (data != null)
                {
                    var channObj = (Client.View.ChannelDragObject)data.GetData(typeof(Client.View.ChannelDragObject));
                    var inspChannObj = (Client.View.InspectraChannelDragObject)data.GetData(typeof(Client.View.InspectraChannelDragObject));
                    if (inspChannObj != null && inspChannObj.Ids != null && inspChannObj.Ids.Length > 0)
                    {
                        List<String> dragIds = new List<string>(inspChannObj.Ids);
                        allSlavesManager.View.RemoveInvalidDragIds(dragIds);
                        dragStrings = dragIds.ToArray();
                    }
                    else if (channObj != null && channObj.Ids != null && channObj.Ids.Length > 0)
                    {
                        List<String> dragIds = new List<string>(channObj.Ids);
                        allSlavesManager.View.RemoveInvalidDragIds(dragIds);
                        dragStrings = dragIds.ToArray();
                    }
					
					if (dragStrings != null && dragStrings.Length > 0)
					{
						dragEvent.Effect = DragDropEffects.Copy | DragDropEffects.Move;
					}
                }
            }
        }
        #endregion

        /// <summary>
        /// The defaults are the extreme double values at opposite ends; derived classes override
        /// them.
        /// </summary>
        public virtual double GetForcedUpperVisibleYValue()
        {
            return Double.MinValue;
        }

        public virtual double GetForcedLowerVisibleYValue()
        {
            return Double.MaxValue;
        }

        /// <summary>
        /// Records the divider only when graph and table are both visible, 2 pixels below the graph
        /// bottom, in the middle of the 4-pixel gap; otherwise the point is cleared, which turns
        /// off divider hit tests.
        /// </summary>
        public void PaintInternalDraggingLine(Graphics g)
        {
            dragLinePointLeft = Point.Empty;
            if (TableVisible && GraphVisible)
            {
                Rectangle graphBounds = this.GraphBounds;
                int y = graphBounds.Bottom + 2;
                int width = graphBounds.Width;
                dragLinePointLeft = new Point(0, y);
                var dragLinePointRight = new Point(width, y);
            }
        }

         /// <summary>
         /// Starts a divider drag only with the left button on the divider and when no drag is
         /// running. When graph and table together have less than 65 pixels the drag is cancelled,
         /// since there is too little room to change the split.
         /// </summary>
         public void OnMouseDownForDragging(System.Windows.Forms.MouseEventArgs e)
        {
            if (dragLineTimer.Enabled || draggingDragLine)
                return;

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (MouseOverDragLine(e.Location))
                {
                    draggingDragLine = true;
                    double pGraph = GraphBounds.Height;
                    double pTable = TableBounds.Height;

                    // too small to change the factors
                    if (pGraph + pTable < 65)
                    {
                        draggingDragLine = false;
                        return;
                    }
                    dragLineTimer.Start();
                }

            }
        }

        /// <summary>
        /// A hit is a point within 3 pixels above or below the divider line (difference less than
        /// 4), except in the 60 pixels at the right edge of the slave area, where the divider is
        /// not picked up.
        /// </summary>
        protected bool MouseOverDragLine(Point location)
        {
            if (!dragLinePointLeft.Equals(Point.Empty))
            {
                int retillerZone = 60;
                if (allSlavesManager.Bounds.Right - retillerZone < location.X)
                    return false;
                Point corrLocation = location;
                if (Math.Abs(corrLocation.Y - dragLinePointLeft.Y) < 4)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// A last resize at the release position makes the final split match the mouse even between
        /// timer ticks.
        /// </summary>
        public void OnMouseUpForDragging(System.Windows.Forms.MouseEventArgs e)
        {
            if (draggingDragLine)
            {
                dragLineTimer.Stop();
                ChangeSlaveBoundsWhileDragging();
                draggingDragLine = false;
                allSlavesManager.AllSlavesControl.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Example: graph 120 and table 80 give a total of 200; cursor 152 pixels below the graph
        /// top asks for 150, but is raised to at least the minimum graph height. If the minimum
        /// table height is 60, the remaining 50 is 10 short, so the graph gets 140, and the new
        /// GraphFactor is 140 / 200 = 0.7. A zero total returns before the division.
        /// </summary>
        protected void ChangeSlaveBoundsWhileDragging()
        {
            Point p = allSlavesManager.AllSlavesControl.PointToClient(Cursor.Position);

            int pGraph = GraphBounds.Height;
            int pTable = TableBounds.Height;

            int pTotal = pGraph + pTable;
            int pGraphSoRreq = Math.Max(p.Y - GraphBounds.Y - 2, allSlavesManager.GetMinimumSlaveGraphHeight());
            int pRest = pTotal - pGraphSoRreq;
            int minTableHeight = allSlavesManager.GetMinimumSlaveTableHeight();
            if (pRest < minTableHeight)
            {
                pGraphSoRreq = pGraphSoRreq - (minTableHeight - pRest);
            }
            if (pTotal == 0) return; // no division by zero
            double newGraphFactor = (double)pGraphSoRreq / (double)pTotal;
            GraphFactor = newGraphFactor;

            allSlavesManager.DoLayoutAllLayoutManagers();
        }


        /// <summary>
        /// Changes the split from code, then lays out the view and all its managers.
        /// </summary>
        public void ChangeGraphFactor(double graphFactor)
        {
            GraphFactor = graphFactor; // would work slightly better with save and revert mechanics (see GroupGeneralControl)
            view.DoLayout();
            view.DoLayoutAllManagers();
        }

        /// <summary>
        /// Can change cursor
        /// </summary>
        /// <param name="e"></param>
        public void OnMouseMoveForDragging(MouseEventArgs e)
        {
            DragOnMouseMoveHelpMethod((e.Button == MouseButtons.Left), e.Location);
        }

        // uses p for MouseIsOverDragLine-check, since the event p may ly a bit off 
        // at high unexplicable speed mouse moves (bug), while a left button is still pressed.
        private void DragOnMouseMoveHelpMethod(bool buttonLeft, Point mouseLocation)
        {
            if (MouseOverDragLine(mouseLocation) && !draggingDragLine)
            {
                allSlavesManager.AllSlavesControl.Cursor = Cursors.SizeNS;
                return;
            }


                // Sets the cursor back to default only when it is the resize cursor and no
                // left-button drag is running, i.e. once the mouse leaves the divider.
                if (!((draggingDragLine && buttonLeft) ||
                    allSlavesManager.AllSlavesControl.Cursor != Cursors.SizeNS))
            {
                allSlavesManager.AllSlavesControl.Cursor = Cursors.Default;
            }
        }



        /// <summary>
        /// Each tick applies the current cursor position to the split while the divider is held.
        /// </summary>
        private void dragLineTimer_Tick(object sender, EventArgs e)
        {
            ChangeSlaveBoundsWhileDragging();
        }


        #region IManagerWithMarkers Members
        /// <summary>
        /// These pass straight to the marker manager, which must be assigned.
        /// </summary>
        public double GetXMarkerValue()
        {
            return markerManager.GetXMarkerValue();
        }

        public double GetYMarkerValue()
        {
            return markerManager.GetYMarkerValue();
        }

        public long GetTMarkerValue()
        {
            return markerManager.GetTMarkerValue();
        }

        public string GetMarkerDescriptionOfMarkerValue()
        {
            return markerManager.GetMarkerDescriptionOfMarkerValue();
        }

        public void UpdateNearestMarkerValue()
        {
            markerManager.UpdateNearestMarkerValue();
        }
        #endregion


        /// <summary>
        /// Returns null when the pane has no value axes. Orientation and flip are read from the
        /// first value axis's parent layout, and the tick axis counts as on the other side when it
        /// sits at TopLeft.
        /// </summary>
        public PaintMetadata GetPaintMetadata() 
        {
            PaintMetadata pm = new PaintMetadata();

            if (this.AcManager.ValueAxes.Count == 0)
                return null;

            AxisControl axc = this.AcManager.ValueAxes[0].Control;
            pm.VControlVertical = axc.Parent.Layout.Align == Orientation.Vertical;
            pm.FlipVertical = axc.Parent.Layout.Flipped;

            pm.LayoutMode = LayoutMode.SingleSpectrum;
            pm.TickaxisOnOtherSide = (this.AbManager.TickAxis.Layout.Position == Position.TopLeft);
            pm.ResourceManager = this.ResourceManager;
            pm.HScale = this.AbManager.TickAxis.CurrentScale;
            return pm;
        }

		/// <summary>
		/// Does nothing until the ac manager exists; otherwise resets the minimum and maximum of
		/// the first value axis.
		/// </summary>
		public void ResetValueScaleIfDynamicScale()
		{
            if (acManager == null) return;
            acManager.GetFirstValueAxis().ResetMinAndMax(false);
		}
    }
}
