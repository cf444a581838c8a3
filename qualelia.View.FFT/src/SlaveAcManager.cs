/*
 * Keeps the value axes of one slave chart and the curves drawn against them, and keeps them in
 * step with the main view. State lives in a flat curve list and two maps, one from each curve to
 * its axis and one from each axis to its curves. Each add or remove updates all three, then
 * reorders curves to the view's curve-id order, recolors the first axis and resets the view's left
 * width. Settings snapshots and XML (one AcPair element per axis with Curve children) read and
 * write the same structures. The spectrum, time, slice and scatter subclasses add chart-specific
 * flags, settings appliers and curve loaders.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System;
using System.Collections.Generic;
using qualelia.Client.View;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
	/// <summary>
	/// SlaveAcManager manage all curves and their associated valuesaxes.
	/// </summary>
	public class SlaveAcManager : IOtherZoomSynchronizationSide
	{
		/// <summary>
		/// Owner of the chart this manager draws into; supplies the control collection, the view,
		/// the chart surface and the legend used throughout.
		/// </summary>
		protected SlaveGraphManager slaveManager;

        /// <summary>
        /// When set, the next read of Curves rebuilds the flat list from axisToCurves in axis
        /// order. AddCurve with an axis, both Remove overloads and LoadFromXml set it; Clear and
        /// the Curves getter reset it.
        /// </summary>
        protected bool curvesChanged;

        /// <summary>
        /// Flat list of every managed curve. Some members read this field directly (GetCurveWithId,
        /// GetAllCurveIds, UpdateColorOfVerticalAxis), so they see it without the rebuild the
        /// Curves property may do.
        /// </summary>
        protected System.Collections.Generic.List<SlaveCurve> curves;
		/// <summary>
		/// Value axes in display order. Settings, zoom passing and axis color act only on axes[0].
		/// </summary>
		protected System.Collections.Generic.List<AxisValue> axes;

        /// <summary>
        /// Reverse lookup used by GetValueAxis, Remove and HideOrVisualizeCurve; its indexer throws
        /// KeyNotFoundException for a curve that was never added.
        /// </summary>
        protected System.Collections.Generic.Dictionary<SlaveCurve, AxisValue> curveToAxis;
        /// <summary>
        /// Each axis owns the list of its curves; that list's order is what SaveToXml writes and
        /// what IsFirst tests.
        /// </summary>
        protected System.Collections.Generic.Dictionary<AxisValue, System.Collections.Generic.List<SlaveCurve>> axisToCurves;

        /// <summary>
        /// Written only by the spectrum subclass, through its settings and XML; for the other chart
        /// kinds it stays false.
        /// </summary>
        protected bool showEventsOnDynamicAutoscale = false;

		/// <summary>
		/// Starts with one empty axis, so axes[0] exists before any curve is added.
		/// </summary>
		public SlaveAcManager(SlaveGraphManager slaveManager)
		{
			this.slaveManager = slaveManager;

			curves = new System.Collections.Generic.List<SlaveCurve>();
			axes = new System.Collections.Generic.List<AxisValue>();
            curveToAxis = new System.Collections.Generic.Dictionary<SlaveCurve, AxisValue>();
            axisToCurves = new System.Collections.Generic.Dictionary<AxisValue, System.Collections.Generic.List<SlaveCurve>>();

			// Passes false so no ResetLeftWidth call is made on the view during construction;
			// AddAxisIfThereIsNone passes true.
			AddAxisIfThereIsNoneHelp(false);
		}

        /// <summary>
        /// Disposes curves and the channel infos of each axis. Unlike Clear, it neither disposes
        /// the axis controls nor empties the lists.
        /// </summary>
        public void Dispose()
		{
			foreach(SlaveCurve c in curves)
				c.Dispose();
			
			foreach(AxisValue v in ValueAxes)
				v.DisposeChannelInfos();
		}


		public bool ShowEventsOnDynamicAutoscale
		{
			get
			{
				return showEventsOnDynamicAutoscale;
			}
		}

		/// <summary>
		/// Get all the curves managed by this AcManager.
		/// </summary>
		public System.Collections.Generic.List<SlaveCurve> Curves
		{
			// Rebuild example: axis A holds c1,c2 and axis B holds c3, so after a change the list
			// becomes c1,c2,c3. The same list instance is refilled and returned, so callers hold a
			// live reference to it.
			get
			{
                if(curvesChanged)
                {
                    curves.Clear();
                    foreach(AxisValue axis in axes)
                        curves.AddRange(axisToCurves[axis]);

                    curvesChanged = false;
                }
                return curves;
			}
		}

        public System.Collections.Generic.List<Axis> TopLeftAxes
		{
			get
			{
                // Filters on the preferred position of a freshly created settings object for each
                // axis, then copies the matches into a new list typed by the base Axis class.
                return new System.Collections.Generic.List<Axis>(ValueAxes.FindAll(axis => axis.CreateSettings().prefPosition == Position.TopLeft));
			}
		}

        public System.Collections.Generic.List<Axis> BottomRightAxes
		{
			get
			{
                return new System.Collections.Generic.List<Axis>(ValueAxes.FindAll(axis => axis.CreateSettings().prefPosition == Position.BottomRight));
			}
		}

		/// <summary>
		/// Get all the valueAxes managed by this AcManager.
		/// </summary>
		public System.Collections.Generic.List<AxisValue> ValueAxes
		{
			get
			{
				return axes;
			}
		}

        /// <summary>
        /// The result depends only on the axis count, not on the vAxis argument: true exactly when
        /// one axis exists.
        /// </summary>
        public bool IsAlone(AxisValue vAxis)
        {
            return axes.Count == 1;
        }

        /// <summary>
        /// Returns false for an axis with no entry or a null list; otherwise true only when c sits
        /// at index 0 of that axis's list.
        /// </summary>
        public bool IsFirst(SlaveCurve c, AxisValue vAxis)
        {
            System.Collections.Generic.List<SlaveCurve> l;
            if(!axisToCurves.TryGetValue(vAxis, out l))
                return false;
            if(l == null)
                return false;
            return l.IndexOf(c) == 0;
        }

        /// <summary>
        /// To get the valueAxis associated with this curve.
        /// </summary>
        public AxisValue GetValueAxis(SlaveCurve curve)
        {
            // The curve must have been added; an unknown curve makes the dictionary indexer throw.
            return curveToAxis[curve];
        }

        /// <summary>
        /// Return the first axis of the curve
        /// </summary>
        public AxisValue GetFirstValueAxis()
        {
            // Returns null when Clear has left no axes.
            if(axes.Count > 0)
                return ValueAxes[0];
            return null;
        }


		public System.Collections.Generic.List<SlaveCurve> GetCurves(AxisValue vAxis)
		{
			// A null axis means all curves and goes through the Curves property, so a pending
			// rebuild happens first.
			if(vAxis == null)
				return Curves;

			return axisToCurves[vAxis];
		}

		/// <summary>
		/// Maps each curve of the axis to its position in Curves; a curve missing from Curves gives
		/// -1 because IndexOf returns -1.
		/// </summary>
		public System.Collections.Generic.List<int> GetCurvesIndices(AxisValue vAxis)
		{
			System.Collections.Generic.List<SlaveCurve> l = axisToCurves[vAxis];
			System.Collections.Generic.List<int> indices = new System.Collections.Generic.List<int>(l.Count);
			foreach(SlaveCurve s in l)
			{
				indices.Add(Curves.IndexOf(s));
			}

			return indices;
		}

		/// <summary>
		/// Linear search by id over the curve field; returns null when none matches.
		/// </summary>
		public SlaveCurve GetCurveWithId(Guid id)
		{
			foreach(SlaveCurve curve in curves)
			{
				if(curve.GetCurveId().Equals(id))
					return curve;
			}
			return null;
		}

        /// <summary>
        /// Searches the Curves property, so the index lines up with how ApplySettings indexes
        /// Curves; returns -1 when the id is absent.
        /// </summary>
        public int GetCurveIndex(Guid id)
		{
			for(int i = 0; i < Curves.Count; i++)
			{
				if(Curves[i].GetCurveId().Equals(id))
					return i;
			}
			return -1;
		}

		public bool HasCurveWithCurveId(Guid curveId)
		{
			return GetCurveWithId(curveId)!=null;
		}

        /// <summary>
        /// The ids come back in the order of the curve field.
        /// </summary>
        public System.Collections.Generic.List<Guid> GetAllCurveIds()
		{
            System.Collections.Generic.List<Guid> allIds = new System.Collections.Generic.List<Guid>();
			foreach(SlaveCurve curve in curves)
            {
                allIds.Add(curve.GetCurveId());
            }
			return allIds;
		}

		/// <summary>
		/// The slave graph manager is property of the AcManager.
		/// </summary>
		public SlaveGraphManager SlaveManager
		{
			get
			{
				return slaveManager;
			}
		}

        // zoom synchronization

        public void HandleZoomInformation(ZoomInformation zoomInformation)
		{ }

		public void ActivateZoomSynchronization(bool activeTrue)
		{ }

        /// <summary>
        /// Copies the main window's zoom onto the first axis. It stops early when there is no axis,
        /// no zoom information, or the axis is not scaled from the main window. A normal zoom
        /// applies its min and max directly. Any other zoom reads the current scale of the master's
        /// synchronization axis, undoes or clears this axis's zoom, then forces the master's range.
        /// Relayout, scale-dependent updates, paint data and invalidation follow in every case that
        /// gets past the early returns.
        /// </summary>
        public void PassZoomOperation(ZoomInformation zoomInformation)
        {
            AxisValue axis = GetFirstValueAxis();
            if(axis == null)
                return;
            if(zoomInformation == null)
                return;
            if (axis.CreateSettings().scalingMode != ScalingMode.BasedOnMainWindow)
                return;

            double min, max;
            if(zoomInformation is ZoomInformationNormalZoom)
            {
                ZoomInformationNormalZoom zoom = zoomInformation as ZoomInformationNormalZoom;
                min = zoom.Min;
                max = zoom.Max;

                axis.ZoomByValues(min, max, false);
            }
            else
            {
                // The master is the main view's own AcManager; its synchronization curve decides
                // which master axis supplies the range.
                AcManager master = slaveManager.AllSlavesManager.View.Manager.AcManager;
                Axis scalingMaster = master.GetValueAxis(master.GetSynchronizationCurve());
                // The range is read before the undo or clear below, so those steps cannot affect
                // the values copied.
                ScaleDouble scale = scalingMaster.CurrentScale;
                min = scale.Min;
                max = scale.Max;

                // A single zoom-out steps back one zoom level; any other zoom kind clears the zoom
                // history entirely.
                if(zoomInformation is ZoomInformationZoomOutOnce)
                    axis.ZoomUndo(false);
                else
                    axis.ZoomClear(false);

                // The range is set after the undo or clear, so the axis ends on the master's range
                // whatever those steps left behind.
                axis.CurrentScale.SetRange(min, max);
            }

            // Layout needs a Graphics of the chart; the using block disposes it after the repaint
            // is requested.
            using(Graphics g = slaveManager.Chart.CreateGraphics())
            {                
                // Collects managers touched by the layout; it is not read afterwards here.
                System.Collections.Generic.HashSet<IGraphManager> changedManager = new System.Collections.Generic.HashSet<IGraphManager>();
                slaveManager.LayoutManager.DoLayout(g, changedManager);

                // Scale-dependent items are refreshed only when a marker manager exists.
                if(slaveManager.MarkerManager != null)
                    slaveManager.UpdateScaleDependentThings();
                slaveManager.CalcPaintData(null, false);
                slaveManager.Invalidate();
            }
        }

		/// <summary>
		/// The axis takes on the color of the leftmost curve.
		/// </summary>
		internal void UpdateColorOfVerticalAxis()
		{
            // Only axes[0] is recolored. Its color comes from the first curve when curves exist,
            // otherwise from the view's first-curve axis color.
            if(axes.Count == 0)
                return;

            int firstColorIndex;
            if(curves.Count > 0)
                firstColorIndex = slaveManager.AllSlavesManager.View.GetColorIndex(curves[0].GetCurveId());
            else
                firstColorIndex = slaveManager.AllSlavesManager.View.GetAxisColorIndexOfFirstCurve();

            axes[0].ColorIndex = firstColorIndex;
		}

		public void OrderAllCurvesAndAxes()
		{
            // Rebuilds the curve order from the view's curve-id list. Ids the manager doesn't hold
            // are skipped, and curves the view doesn't list are dropped from the flat list.
            // Example: view ids [b, a, x] with this manager holding a and b gives curves [b, a].
            // The first axis's list is then replaced by that same full ordering, and the legend is
            // updated.
            System.Collections.Generic.List<Guid> ids = slaveManager.AllSlavesManager.View.GetCurveIds();

            // curves can be unordered (e.g. if the drag in the inspectra overview chart had no effect,
            // because the new location is the same as the old location)
            // -> update all curves of the axis here
            System.Collections.Generic.List<SlaveCurve> allCurves = new System.Collections.Generic.List<SlaveCurve>();
            for(int i = 0; i < ids.Count; i++)
			{
				// Looks up in the curve field, which still holds the old order while this loop
				// runs.
				SlaveCurve c = GetCurveWithId(ids[i]);
				if(c != null)
					allCurves.Add(c);
            }
            
            curves.Clear();
            curves.AddRange(allCurves);

            if(axes.Count > 0)
            {
                // Only the first axis's list is rewritten; lists of any further axes keep their
                // own contents.
                System.Collections.Generic.List<SlaveCurve> l = axisToCurves[axes[0]];
                l.Clear();
			    l.AddRange(allCurves);
            }

			slaveManager.Legend.Update();
		}

		/// <summary>
		/// Moves each axis's layout to its preferred position.
		/// </summary>
		public void UpdatePositions()
		{
			foreach(AxisValue axis in axes)
			{
				axis.Layout.Position = axis.PrefPos;
			}
        }

		/// <summary>
		/// Puts the new curve on the first axis, or creates that axis colored like the curve when
		/// none exists. The curve must not already be registered, because Dictionary.Add throws on
		/// a duplicate key. The steps then reshow the axis control, reorder, recolor and reset the
		/// view's left width.
		/// </summary>
		public void AddCurve(SlaveCurve newCurve)
		{
			curves.Add(newCurve);
            AxisValue axis;
            if(axes.Count == 0)
            {
                axis = new AxisValue(slaveManager, newCurve.ColorIndex);
                axes.Add(axis);
                axisToCurves.Add(axis, new System.Collections.Generic.List<SlaveCurve>() { newCurve } );
                slaveManager.GetControls().Add(axis.Control);
            }
            else
            {
                axis = axes[0];
                axisToCurves[axis].Add(newCurve);
            }
            curveToAxis.Add(newCurve, axis);

            // Re-adds the axis control when an earlier hide removed it from the chart's controls.
            AssureAxisControlIsNotHidden(axis);

            OrderAllCurvesAndAxes();
            UpdateColorOfVerticalAxis();

            slaveManager.AllSlavesManager.View.ResetLeftWidth();

            // check if slave is teach marker slave
            Curve curve = slaveManager.View.Manager.AcManager.GetCurveWithCurveId(newCurve.GetCurveId());
            // Looks the id up in the main view's manager; color zones are enabled only for a curve
            // found there whose IsTeach is false.
            if(curve != null && curve.IsTeach == false)
            {
                // only if curve is master curve (slave curves don't hold band manager)
                slaveManager.View.EnableColorZonesIfBandsEnabled(newCurve.GetCurveId());
            }
        }

        /// <summary>
        /// Adds the curve to the given axis; a null axis falls back to the first-axis overload.
        /// vAxis must already have an entry in axisToCurves, because the indexer below runs before
        /// the axis is checked against the axis list.
        /// </summary>
        public void AddCurve(SlaveCurve newCurve, AxisValue vAxis)
        {
            if(vAxis == null)
            {
                AddCurve(newCurve);
                return;
            }
            
            curves.Add(newCurve);
            curveToAxis.Add(newCurve, vAxis);

            axisToCurves[vAxis].Add(newCurve);
            curvesChanged = true;

            // The axis is added to the list and its control to the chart only once.
            if(!axes.Contains(vAxis))
            {
                axes.Add(vAxis);
                slaveManager.GetControls().Add(vAxis.Control);
            }

            AssureAxisControlIsNotHidden(vAxis);

            OrderAllCurvesAndAxes();
            UpdateColorOfVerticalAxis();

            slaveManager.AllSlavesManager.View.ResetLeftWidth();
        }

        /// <summary>
        /// Restores one empty axis, for example after Clear, and resets the view's left width.
        /// </summary>
        public void AddAxisIfThereIsNone()
		{
			if(axes.Count == 0)
			{
				AddAxisIfThereIsNoneHelp(true);
			}
        }

		/// <summary>
		/// The new axis has color index 0 and an empty curve list, and its control is visible only
		/// while the slave manager is active.
		/// </summary>
		private void AddAxisIfThereIsNoneHelp(bool resetLeftWidth = true) {
            AxisValue vAxis = new AxisValue(slaveManager, 0);
            
            axes.Add(vAxis);
            axisToCurves.Add(vAxis, new System.Collections.Generic.List<SlaveCurve>());
            slaveManager.GetControls().Add(vAxis.Control);
            vAxis.Control.Visible = slaveManager.Active;

            if(resetLeftWidth)
                slaveManager.AllSlavesManager.View.ResetLeftWidth();
        }

        /// <summary>
        /// Disposes every curve and every axis control, removes the controls from the chart and
        /// empties all state. It leaves zero axes, so axes[0] users see no axis until one is added.
        /// </summary>
        public void Clear()
		{
			foreach(SlaveCurve curve in curves)
				curve.Dispose();

			foreach(AxisValue axis in axes)
			{
				slaveManager.GetControls().Remove(axis.Control);
				axis.Control.Dispose();
			}

			axes.Clear();
            curves.Clear();
            curveToAxis.Clear();
            axisToCurves.Clear();
            curvesChanged = false;

            slaveManager.AllSlavesManager.View.ClearLeftWidth();
		}

		/// <summary>
		/// A null curve is ignored; an unregistered curve makes the dictionary lookup throw. The
		/// curve is disposed before it leaves the lists.
		/// </summary>
		public void Remove(SlaveCurve curve)
        {
            if(curve == null)
                return;

            AxisValue vAxis = curveToAxis[curve];
            System.Collections.Generic.List<SlaveCurve> l = axisToCurves[vAxis];

            curve.Dispose();
            curves.Remove(curve);
            l.Remove(curve);

            // Example: axes A(c1) and B(c2); removing c1 empties A and two axes exist, so A itself
            // is removed. With a single axis, the empty axis is kept.
            if((l.Count == 0) && (axes.Count > 1))
                Remove(vAxis);
            else
            {
                curvesChanged = true;
                curveToAxis.Remove(curve);

                OrderAllCurvesAndAxes();
                UpdateColorOfVerticalAxis();

                slaveManager.AllSlavesManager.View.ResetLeftWidth();
            }
        }

		/// <summary>
		/// Remove(vAxis) removes a value axis and all its curves from this AcManager.
		/// </summary>
		/// <param name="vAxis">The axis to remove.</param>
		public void Remove(AxisValue vAxis)
		{
            // Removes an axis and disposes all its curves.
            if(vAxis == null)
                return;

            // don't allow removal of the last axis
            if(axes.Count == 1)
                return;

            // This is the list stored in the map; it is kept in a local so it can still clear
            // curveToAxis after the map entry is gone.
            System.Collections.Generic.List<SlaveCurve> curvesToRemove = axisToCurves[vAxis];
			foreach(SlaveCurve c in curvesToRemove)
            {
				c.Dispose();
                curves.Remove(c);
            }

			axes.Remove(vAxis);
            axisToCurves.Remove(vAxis);
            curvesChanged = true;

            foreach(SlaveCurve c in curvesToRemove)
                curveToAxis.Remove(c);

            // The control is removed from the chart before it is disposed.
            slaveManager.GetControls().Remove(vAxis.Control);
			vAxis.Control.Dispose();

            OrderAllCurvesAndAxes();
			UpdateColorOfVerticalAxis();

			slaveManager.AllSlavesManager.View.ResetLeftWidth();
		}

		/// <summary>
		/// Visible turns the visibility of all AcPairs on or off.
		/// </summary>
        public bool Visible
		{
			// Shows or hides every axis control without changing the control collection or the
			// axes' Hidden flags.
			set
			{
				foreach(AxisValue axis in axes)
				{
					axis.Control.Visible = value;
				}
			}
		}

        /// <summary>
        /// Toggles the Hidden state of a registered curve and ignores any other. The axis control
        /// leaves the chart when every curve of that axis is hidden, and comes back otherwise. Then
        /// the slave manager is told a curve was removed or added so it redraws.
        /// </summary>
        public void HideOrVisualizeCurve(SlaveCurve c)
        {
            if(!curves.Contains(c))
				return;

			c.Hidden = !c.Hidden;

			AxisValue vAxis = curveToAxis[c];
            if(c.Hidden && axisToCurves[vAxis].FindAll(cu => !cu.Hidden).Count == 0)
            {
				// hide the axis control
				AssureAxisControlIsHidden(vAxis);
            }
            else
			{
				AssureAxisControlIsNotHidden(vAxis);
			}

			// redraw the chart and maybe the legend
			if(c.Hidden)
				slaveManager.OnCurveRemoved(true);
			else
				slaveManager.OnCurveAdded(true);
        }

        /// <summary>
        /// Hidden is set only when the control was actually present, so repeated calls don't change
        /// anything.
        /// </summary>
        private void AssureAxisControlIsHidden(AxisValue axisValue)
        {
            if(slaveManager.GetControls().Contains(axisValue.Control))
			{
				slaveManager.GetControls().Remove(axisValue.Control);
				axisValue.Hidden = true;
			}
		}

        /// <summary>
        /// Mirror of the method above: re-adds the control and clears Hidden only when the control
        /// is missing.
        /// </summary>
        private void AssureAxisControlIsNotHidden(AxisValue axisValue)
        {
            if(!slaveManager.GetControls().Contains(axisValue.Control))
			{
				slaveManager.GetControls().Add(axisValue.Control);
				axisValue.Hidden = false;
			}
		}

        /// <summary>
		/// Visualize only a given curve, and hide all other curves.
		/// </summary>
		/// <param name="c">The curve to visualize.</param>
		public void VisualizeOnly(SlaveCurve c)
		{
			// Shows c if it was hidden, then hides every other visible curve. FindAll takes a
			// snapshot first, so toggling inside the loop doesn't change the set being walked. An
			// unregistered curve is ignored.
			if(!curves.Contains(c))
				return;

			if(c.Hidden)
				HideOrVisualizeCurve(c);

            foreach(SlaveCurve cu in curves.FindAll(cu => !cu.Hidden && !object.ReferenceEquals(cu, c)))
			{
				HideOrVisualizeCurve(cu);
			}
		}

        /// <summary>
		/// Reset the paint data of all curves.
		/// </summary>
        public void ResetPaintData()
		{
			// Drops cached paint data so it is recalculated on the next paint.
			foreach(SlaveCurve curve in curves)
			{
				curve.ClearPaintData();
			}
		}

        /// <summary>
        /// Subclasses create their own settings type and reuse the helper to fill the shared parts.
        /// </summary>
        public virtual SlaveAcSettings CreateSettings()
        {
            SlaveAcSettings slaveAcSettings = new SlaveAcSettings();
            CreateSettingsHelp(ref slaveAcSettings);
            return slaveAcSettings;
        }

        /// <summary>
        /// Fills two parallel lists, so index i of the curve settings belongs to id i, in Curves
        /// order. Only the first axis's settings are stored.
        /// </summary>
        protected void CreateSettingsHelp(ref SlaveAcSettings slaveAcSettings)
        {
            foreach(SlaveCurve curve in Curves)
            {
                slaveAcSettings.slaveCurveSettingsList.Add(curve.CreateSettings());
                slaveAcSettings.curveIds.Add(curve.GetCurveId());
            }

			if(axes.Count > 0)
				slaveAcSettings.slaveAxisValueSettings = axes[0].CreateSettings();
        }

		/// <summary>
		/// Applies the axis part to axes[0]. Curves are matched by id, not by position, and ids not
		/// present here are skipped. slaveCurveSettingsList must be at least as long as curveIds.
		/// </summary>
		public virtual void ApplySettings(SlaveAcSettings settings, SettingsActions actions)
		{
			AxisValueSettings settingsAxis = settings.slaveAxisValueSettings;
			if(axes.Count > 0)
				axes[0].ApplySettings(settingsAxis, actions, false);

            for(int i = 0; i < settings.curveIds.Count; i++)
            {
                int curveIndex = GetCurveIndex(settings.curveIds[i]);
                if(curveIndex >= 0)
                    Curves[curveIndex].ApplySettings(settings.slaveCurveSettingsList[i], actions);
            }
		}

        /// <summary>
        /// True as soon as one curve settings entry has a non-empty InspectraId; false for an empty
        /// list.
        /// </summary>
        public static bool InspectraIsPresent(System.Collections.Generic.List<SlaveCurveSettings> curveSettings)
        {
            foreach(SlaveCurveSettings settings in curveSettings)
            {
                if(!string.IsNullOrEmpty(settings.InspectraId))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The base type cannot build curves; each chart subclass overrides this, and
        /// LoadFromXmlHelp depends on it.
        /// </summary>
        public virtual SlaveCurve LoadSlaveCurveFromXml(SlaveGraphManager slaveManager, XmlNode node)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Replaces all state from XML. Clear disposes the old curves and controls first, and
		/// curvesChanged makes the next Curves read rebuild in axis order. The return value is a
		/// settings snapshot of what was loaded.
		/// </summary>
		public SlaveAcSettings LoadFromXml(XmlNode node)
		{
			Clear();
            curvesChanged = true;

            // Descends into the AcManager child element written by SaveToXml; that element must be
            // present for the helper's SelectNodes call.
            node = node["AcManager"];

            LoadFromXmlHelp(node);

			return CreateSettings();
		}

        /// <summary>
        /// For each AcPair, loads its curves, then its axis, colors the axis like the first curve
        /// when there is one, and registers all three structures. Axis controls are added to the
        /// chart only after every pair is loaded.
        /// </summary>
        protected virtual void LoadFromXmlHelp(XmlNode acManagerNode) {
            foreach(XmlNode pairNode in acManagerNode.SelectNodes("child::AcPair")) {

                System.Collections.Generic.List<SlaveCurve> curvesOfPair = new System.Collections.Generic.List<SlaveCurve>();

                foreach(XmlNode curveNode in pairNode.SelectNodes("child::Curve")) {
                    curvesOfPair.Add(LoadSlaveCurveFromXml(slaveManager, curveNode));
                }

                AxisValue axisOfPair = AxisValue.LoadFromXml(pairNode, slaveManager);
                // set axis color to first curve color
                if(curvesOfPair.Count > 0)
                    axisOfPair.ColorIndex = curvesOfPair[0].ColorIndex;

                axes.Add(axisOfPair);

                foreach(SlaveCurve curve in curvesOfPair) {
                    curveToAxis.Add(curve, axisOfPair);
                }

                curves.AddRange(curvesOfPair);
                axisToCurves.Add(axisOfPair, curvesOfPair);
            }

            // add axes
            foreach(AxisValue axis in axes) {
                slaveManager.GetControls().Add(axis.Control);
            }
        }

        /// <summary>
        /// Wraps the pairs in an AcManager element, which LoadFromXml looks for.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
		{
            xmlOut.WriteStartElement("AcManager");

            SaveToXmlHelp(xmlOut);

			xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Writes one AcPair per axis: first the axis's own XML, then a Curve element per curve in
        /// that axis's list order. Subclass overrides append their flags after all pairs.
        /// </summary>
        protected virtual void SaveToXmlHelp(XmlWriter xmlOut) {

            foreach(AxisValue valAxis in axes) {
                xmlOut.WriteStartElement("AcPair");

                valAxis.SaveToXml(xmlOut);

                System.Collections.Generic.List<SlaveCurve> curvesInAxis = axisToCurves[valAxis];
                foreach(SlaveCurve c in curvesInAxis) {
                    xmlOut.WriteStartElement("Curve");
                    c.SaveToXml(xmlOut);
                    xmlOut.WriteEndElement();
                }

                xmlOut.WriteEndElement();
            }
        }

		/// <summary>
		/// The server connection and run-state notifications leave this manager unchanged.
		/// </summary>
		public void OnServerConnected()
		{

        }

		public void OnServerDisconnected()
		{

		}

		public void OnServerStartedRunning()
		{

		}

		public void OnServerStoppedRunning()
		{

		}

		/// <summary>
		/// Removes the axis controls from the given collection.
		/// </summary>
		public void RemoveAllControls(Control.ControlCollection collectionToRemoveFrom)
		{
			// Removes only the axis controls actually found in the given collection.
			foreach(AxisValue valueAxis in axes)
			{
				Control axis = valueAxis.Control;
				if(collectionToRemoveFrom.Contains(axis))
				{
					collectionToRemoveFrom.Remove(axis);
				}
			}
		}

        /// <summary>
        /// Axes can be made visible without being added back to a collection (e.g. when visualizing axes after changing channels)
        /// </summary>
        public void VisualizeAxes()
        {
            // Controls already disposed are skipped, because changing the visibility of a disposed
            // control is not allowed.
            foreach(Axis axis in axes)
            {
                if(!axis.Control.IsDisposed)
                    axis.Control.Visible = true;
            }
        }

        /// <summary>
        /// Adds each axis control that is not disposed, not already present and not marked Hidden,
        /// so hidden axes stay off the collection.
        /// </summary>
        public void AddAllControls(Control.ControlCollection collectionToAddTo)
		{
			foreach(Axis axis in axes)
			{
                if(!axis.Control.IsDisposed)
                {
                    Control control = axis.Control;
                    if(!collectionToAddTo.Contains(control))
                    {
                        AxisValue vAxis = axis as AxisValue;
                        if(vAxis == null || !vAxis.Hidden)
                            collectionToAddTo.Add(control);
                    }
				}
			}
		}


		/// <summary>
		/// AdvanceAxes is called after advancing the data.
		/// </summary>
		public void AdvanceAxes(qualelia.Client.View.AdvanceInfo[] advanceInfos)
		{
			// Forwards the data advance to every value axis.
			foreach(AxisValue valueAxis in ValueAxes)
			{
				valueAxis.Advance(advanceInfos);
			}
		}

		public void AdvanceAxes(long X)
		{
			foreach(AxisValue valueAxis in ValueAxes)
			{
				valueAxis.Advance(X);
			}
		}

        /// <summary>
        /// Appends each axis's channels into the caller's list; the list is not cleared first.
        /// </summary>
        public void GetChannels(System.Collections.Generic.List<string> channels)
		{
			foreach(AxisValue a in axes)
            {
                a.GetChannels(channels);
            }
        }
    }

    /// <summary>
    /// SlaveAcManager for the SpectrumChart.
    /// </summary>
    public class SpectrumSlaveAcManager : SlaveAcManager, IGetBands
    {

        /// <summary>
        /// The band layer gets this manager as its band source and is registered with the stack
        /// manager before any curve exists.
        /// </summary>
        public SpectrumSlaveAcManager(SlaveGraphManager slaveManager)
            : base(slaveManager)
        {
            this.BandStackLayer = new BandTriangleStackLayer(this);
            slaveManager.StackManager.AddLayer(BandStackLayer);
        }

        /// <summary>
        /// Set once in the constructor and read-only afterwards.
        /// </summary>
        public BandTriangleStackLayer BandStackLayer
        {
            get;
        }

        /// <summary>
        /// The cast is safe because the object was created as SpectrumSlaveAcSettings just above.
        /// </summary>
        public override SlaveAcSettings CreateSettings()
        {

            SlaveAcSettings slaveAcSettings = new SpectrumSlaveAcSettings();
            CreateSettingsHelp(ref slaveAcSettings);
            (slaveAcSettings as SpectrumSlaveAcSettings).ShowEventsOnDynamicAutoscale = ShowEventsOnDynamicAutoscale;
            return slaveAcSettings;
        }

        /// <summary>
        /// Does nothing at all when there is no axis. Curve styles and band functions are applied
        /// by position, and only when the curve count equals the settings count; otherwise every
        /// curve is skipped. Each curve must be a SpectrumSlaveCurve. When the events flag changes,
        /// the autoscale history is reset, autoscaling reruns and a full layout is requested.
        /// </summary>
        public virtual void ApplySpectrumSlaveSettingsAxes(SpectrumSlaveAcSettings settings, SettingsActions actions)
        {
            AxisValueSettings settingsAxis = settings.slaveAxisValueSettings;
            if(axes.Count > 0)
                axes[0].ApplySpectrumSlaveSettings(settingsAxis, actions);
            else
                return;

            SpectrumSlaveAcSettings spectrumSlave = settings;
            if(curves.Count == spectrumSlave.slaveCurveSettingsList.Count)
            {
                for(int i = 0; i < spectrumSlave.slaveCurveSettingsList.Count; i++)
                {
                    ValueSlaveCurveSettings curveSettings = spectrumSlave.slaveCurveSettingsList[i] as ValueSlaveCurveSettings;
                    SpectrumSlaveCurve c = curves[i] as SpectrumSlaveCurve;
                    c.ApplyStyleSettings(curveSettings, actions);
                    c.ApplyBandFunctionSettings(curveSettings, actions);
                }
            }

            if(showEventsOnDynamicAutoscale != spectrumSlave.ShowEventsOnDynamicAutoscale)
            {
                showEventsOnDynamicAutoscale = spectrumSlave.ShowEventsOnDynamicAutoscale;
                axes[0].ResetAutoScalingHistory();
                slaveManager.AutoScale(false, false, true, false);
                actions.FullLayout = true;
            }

        }

        /// <summary>
        /// The flag is read from the AcManager element after the pairs, with false passed as the
        /// default.
        /// </summary>
        protected override void LoadFromXmlHelp(XmlNode acManagerNode) {
            base.LoadFromXmlHelp(acManagerNode);
            showEventsOnDynamicAutoscale = XmlHelper.LoadElementBool(acManagerNode, "showEventsOnDynamicAutoscale", false);
        }

        public override SlaveCurve LoadSlaveCurveFromXml(SlaveGraphManager slaveManager, XmlNode node)
        {
            return SpectrumSlaveCurve.LoadFromXml(slaveManager, node);
        }

        /// <summary>
        /// Written after the pairs, inside the same AcManager element the loader reads.
        /// </summary>
        protected override void SaveToXmlHelp(XmlWriter xmlOut) {
            base.SaveToXmlHelp(xmlOut);
            XmlHelper.AddElement(xmlOut, "showEventsOnDynamicAutoscale", showEventsOnDynamicAutoscale);
        }

        #region IGetBands Members

        /// <summary>
        /// Builds the band markers for the stack layer. It walks curves showing bands that have
        /// spectrum paint data with band information. It returns nothing for them unless the view's
        /// collapsed-bands setting is on. Each view band marked shown is matched to the curve's
        /// band data by BandNumber. Its center is converted to a pixel on the tick axis's current
        /// scale. Every element of curves must be a SpectrumSlaveCurve, since foreach casts each
        /// one.
        /// </summary>
        public System.Collections.Generic.List<StackBand> GetBands()
        {
            System.Collections.Generic.List<StackBand> l = new System.Collections.Generic.List<StackBand>();
            ScaleDouble scale = slaveManager.AbManager.TickAxis.CurrentScale;
            foreach(SpectrumSlaveCurve c in curves)
            {
                if(c.ShowBands)
                {
                    SpectrumSlaveCurveData data = c.PaintData as SpectrumSlaveCurveData;
                    if(data != null)
                    {
                        System.Collections.Generic.List<BandInformation> info = data.GetBandsInformations();
                        if(info != null && info.Count != 0)
                        {
                            System.Collections.Generic.List<ViewBandMetadata> allViewBands = slaveManager.View.GetSpectrumBandMetadata(c.GetCurveId());

                            // band settings are not saved when "enable collapsed bands" setting is disabled
                            // the band settings must be obtained from the view, since they are not set in the SlaveCurve object
                            if(slaveManager.View.GetBandsAndEventsSettings().EnableCollapsedBands)
                            {
                                foreach(ViewBandMetadata sbm in allViewBands)
                                {
                                    if(sbm.ShowBand)
                                    {
                                        BandInformation bandInformation = info.Find(x => x.Result.BandNumber == sbm.BandNumber);
                                        if(bandInformation != null)
                                        {
                                            int tempPixel = scale.TransformToPixel(bandInformation.Result.Center);
                                            StackBand sb = new StackBand(bandInformation.Result.Center, tempPixel, sbm, bandInformation, c);
                                            l.Add(sb);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return l;
        }

        #endregion IGetBands Members

    }

    /// <summary>
    /// SlaveAcManager for the TimeChart.
    /// </summary>
    public class TimeSlaveAcManager : SlaveAcManager
    {
        /// <summary>
        /// Flags for the statistic overlays of the time chart, kept in settings and in XML.
        /// </summary>
        private bool showCrest;
        private bool showAverage;
        private bool showMin;
        private bool showMax;
        private bool showRMS;

        public TimeSlaveAcManager(SlaveGraphManager slaveManager)
            : base(slaveManager)
        { }

        /// <summary>
        /// Copies the five flags into the settings after the shared curve and axis parts.
        /// </summary>
        public override SlaveAcSettings CreateSettings()
        {
            SlaveAcSettings slaveAcSettings = new TimeSlaveAcSettings();
            CreateSettingsHelp(ref slaveAcSettings);
            TimeSlaveAcSettings timeSlave = slaveAcSettings as TimeSlaveAcSettings;
            timeSlave.showAverage = showAverage;
            timeSlave.showMax = showMax;
            timeSlave.showMin = showMin;
            timeSlave.showRMS = showRMS;
            timeSlave.showCrest = showCrest;

            return slaveAcSettings;
        }

        /// <summary>
        /// Applies the shared parts first. If any of the five flags differs, it requests full
        /// layout, invalidation and paint-data recalculation, then copies the flags. settings must
        /// be a TimeSlaveAcSettings.
        /// </summary>
        public override void ApplySettings(SlaveAcSettings settings, SettingsActions actions)
        {
            base.ApplySettings(settings, actions);

            TimeSlaveAcSettings timeSettings = settings as TimeSlaveAcSettings;
            if(showAverage != timeSettings.showAverage ||
                showCrest != timeSettings.showCrest ||
                showMax != timeSettings.showMax ||
                showMin != timeSettings.showMin ||
                showRMS != timeSettings.showRMS)
            {
                actions.FullLayout = true;
                actions.invalidateChart = true;
                actions.calcPaintData = true;
            }
            showAverage = timeSettings.showAverage;
            showCrest = timeSettings.showCrest;
            showMax = timeSettings.showMax;
            showMin = timeSettings.showMin;
            showRMS = timeSettings.showRMS;
        }


        /// <summary>
        /// Applies the axis through the time-specific path, then builds a snapshot of the current
        /// state with only the five flags taken from settings. Passing it to ApplySettings
        /// reapplies each curve's own settings and the first axis's current settings, so in effect
        /// only the flags change.
        /// </summary>
        public void ApplyTimeSlaveSettings(TimeSlaveAcSettings settings, SettingsActions actions)
        {
            AxisValueSettings settingsAxis = settings.slaveAxisValueSettings;
            if(axes.Count > 0)
                axes[0].ApplyTimeSlaveSettings(settingsAxis, actions);
            TimeSlaveAcSettings current = CreateSettings() as TimeSlaveAcSettings;
            current.showAverage = settings.showAverage;
            current.showCrest = settings.showCrest;
            current.showMax = settings.showMax;
            current.showMin = settings.showMin;
            current.showRMS = settings.showRMS;
            ApplySettings(current, actions);
        }

        /// <summary>
        /// The slave manager is passed on as a TimeManager.
        /// </summary>
        public override SlaveCurve LoadSlaveCurveFromXml(SlaveGraphManager slaveManager, XmlNode node)
        {
            return TimeSlaveCurve.LoadFromXml(slaveManager as TimeManager, node);
        }

        /// <summary>
        /// Each flag is read after the pairs, with false passed as the default.
        /// </summary>
        protected override void LoadFromXmlHelp(XmlNode acManagerNode) {
            base.LoadFromXmlHelp(acManagerNode);
            showAverage = XmlHelper.LoadElementBool(acManagerNode, "showAverage", false);
            showMin = XmlHelper.LoadElementBool(acManagerNode, "showMin", false);
            showMax = XmlHelper.LoadElementBool(acManagerNode, "showMax", false);
            showRMS = XmlHelper.LoadElementBool(acManagerNode, "showRMS", false);
            showCrest = XmlHelper.LoadElementBool(acManagerNode, "showCrest", false);
        }

        protected override void SaveToXmlHelp(XmlWriter xmlOut) {
            base.SaveToXmlHelp(xmlOut);
            XmlHelper.AddElement(xmlOut, "showAverage", showAverage);
            XmlHelper.AddElement(xmlOut, "showMin", showMin);
            XmlHelper.AddElement(xmlOut, "showMax", showMax);
            XmlHelper.AddElement(xmlOut, "showRMS", showRMS);
            XmlHelper.AddElement(xmlOut, "showCrest", showCrest);
        }

        /// <summary>
        /// Returns a sorted copy of Curves; the managed order is unchanged.
        /// </summary>
        public System.Collections.Generic.List<SlaveCurve> CurvesOrderedByTimeLengthPerCalculation
        {
            get
            {
                System.Collections.Generic.List<SlaveCurve> curve = new System.Collections.Generic.List<SlaveCurve>(Curves);
                curve.Sort(new CurveComparerByTimeLength(slaveManager));
                return curve;
            }
        }

        private class CurveComparerByTimeLength : System.Collections.Generic.IComparer<SlaveCurve>
        {
            private readonly SlaveGraphManager slaveManager;
            public CurveComparerByTimeLength(SlaveGraphManager slaveManager)
            {
                this.slaveManager = slaveManager;
            }

            /// <summary>
            /// Orders by sample count, which is scaled by the time base divided by 10000.0 in
            /// network input mode. Example: X has 1000 samples with time base 20000 and Y has 2000
            /// with 5000, giving 2000 against 1000, so 1 is returned and X sorts after Y.
            /// </summary>
            public int Compare(SlaveCurve x, SlaveCurve y)
            {
                double numSamplesX = slaveManager.View.GetNumberOfSamples(x.GetCurveId());
                double numSamplesY = slaveManager.View.GetNumberOfSamples(y.GetCurveId());
                if(slaveManager.View.GetInputMode() == qualelia.FFT.Managed.FFTInputMode.Network)
                {
                    double timeBaseX = slaveManager.View.GetDataTimeBase(x.GetCurveId()) / 10000.0;
                    double timeBaseY = slaveManager.View.GetDataTimeBase(y.GetCurveId()) / 10000.0;

                    numSamplesX *= timeBaseX;
                    numSamplesY *= timeBaseY;
                }

                if(numSamplesX > numSamplesY)
                    return 1;
                else if(numSamplesX < numSamplesY)
                    return -1;
                else
                    return 0;
            }
        }

    }

    /// <summary>
    /// SlaveAcManager for the SliceChart.
    /// </summary>
    public class SliceSlaveAcManager : SlaveAcManager
    {

        public SliceSlaveAcManager(SlaveGraphManager slaveManager)
            : base(slaveManager)
        {
        }

        public override SlaveAcSettings CreateSettings()
        {

            SlaveAcSettings slaveAcSettings = new SliceSlaveAcSettings();
            CreateSettingsHelp(ref slaveAcSettings);
            return slaveAcSettings;
        }

        /// <summary>
        /// Applies the axis part, then curve styles by position only when the curve count equals
        /// the settings count.
        /// </summary>
        public void ApplySliceSlaveSettings(SliceSlaveAcSettings settings, SettingsActions actions)
        {
            AxisValueSettings settingsAxis = settings.slaveAxisValueSettings;
            if(axes.Count > 0)
                axes[0].ApplySliceSlaveSettings(settingsAxis, actions);

            if(curves.Count == settings.slaveCurveSettingsList.Count)
                for(int i = 0; i < settings.slaveCurveSettingsList.Count; i++)
                {
                    SlaveCurveSettings o = settings.slaveCurveSettingsList[i];
                    curves[i].ApplyStyleSettings(o, actions);
                }
        }

        public override SlaveCurve LoadSlaveCurveFromXml(SlaveGraphManager slaveManager, XmlNode node)
        {
            // The slave manager is passed on as a SliceManager.
            return SliceSlaveCurve.LoadFromXml(slaveManager as SliceManager, node);
        }

    }

    /// <summary>
    /// SlaveAcManager for the ScatterChart.
    /// </summary>
    public class ScatterSlaveAcManager : SlaveAcManager
    {
        public ScatterSlaveAcManager(SlaveGraphManager slaveManager)
            : base(slaveManager)
        {

        }

        public override SlaveAcSettings CreateSettings()
        {

            SlaveAcSettings slaveAcSettings = new ScatterSlaveAcSettings();
            CreateSettingsHelp(ref slaveAcSettings);
            return slaveAcSettings;
        }

        /// <summary>
        /// Same flow as the slice variant: the axis part first, then positional curve styles only
        /// when the counts match.
        /// </summary>
        public void ApplyScatterSlaveSettings(ScatterSlaveAcSettings settings, SettingsActions actions)
        {
            AxisValueSettings settingsAxis = settings.slaveAxisValueSettings;
            if(axes.Count > 0)
                axes[0].ApplySliceSlaveSettings(settingsAxis, actions);

            if(curves.Count == settings.slaveCurveSettingsList.Count)
            {
                for(int i = 0; i < settings.slaveCurveSettingsList.Count; i++)
                {
                    SlaveCurveSettings o = settings.slaveCurveSettingsList[i];
                    curves[i].ApplyStyleSettings(o, actions);
                }
            }
        }

        public override SlaveCurve LoadSlaveCurveFromXml(SlaveGraphManager slaveManager, XmlNode node)
        {
            // The slave manager is passed on as a ScatterManager.
            return ScatterSlaveCurve.LoadFromXml(slaveManager as ScatterManager, node);
        }

        /// <summary>
        /// Returns the largest MaximumMarkerValue among curves that have paint data. Example:
        /// values 3.5 and 7 give 7. When no curve contributes, the result stays double.MinValue and
        /// becomes NaN; a result equal to double.MaxValue also becomes NaN.
        /// </summary>
        public double GetMaxBaseValue()
        {
            double maxValue = double.MinValue;
            foreach(SlaveCurve curve in this.curves)
            {
                if(curve.PaintData != null)
                {
                    double tmpMax = (curve.PaintData as ScatterSlaveCurveData).MaximumMarkerValue;

                    if(tmpMax > maxValue)
                        maxValue = tmpMax;
                }
            }
            if(maxValue == double.MaxValue || maxValue == double.MinValue)
                maxValue = double.NaN;

            return maxValue;
        }
    }
}
