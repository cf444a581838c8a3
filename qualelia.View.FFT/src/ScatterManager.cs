/*
 * Runs a marker-spectrum slave graph: for each FFT curve it plots, as dots against the main view's
 * tick axis, the marker values that the view returns for one chosen marker and harmonic. The
 * constructor builds the base-axis manager, chart, curve/axis manager, overlay, legend and marker
 * manager in that order, and the later methods need all of them to exist. Data comes in through
 * SourcePaintDataUpdated, which loads each curve, rescales and repaints. While the graph is
 * paused, the ids are stored and UpdateSourcePaintDataAfterPause replays them. Settings travel as
 * SlaveGraphManagerSettings through XML, CreateSettings and the property dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using qualelia.Client.View;
using qualelia.Utility;
using qualelia.View.Utility;
using qualelia.View.FFT.Dialogs;

namespace qualelia.View.FFT
{
	public class ScatterManager : SlaveGraphManager
	{
		/// <summary>
		/// LetterMDown sets this and LetterMUp clears it, so a repeated key-down does not show the
		/// nearest marker value again.
		/// </summary>
		public bool MPressed = false;
		/// <summary>
		/// Holds the ids from the latest SourcePaintDataUpdated call made while paused; a later
		/// paused call replaces them rather than adding to them.
		/// </summary>
		private readonly List<Guid> listWithGuidsToUpdateAfterPause = new List<Guid>();
		
		public ScatterManager(FFTView view, AllSlavesManager allSlavesManager, bool plrHost) : base(view, allSlavesManager, plrHost)
		{	
			// Until acManager is assigned, RetrieveBaseExtremes returns the default range 0..1, so
			// the base extremes are read again at the end of the constructor.
			abManager = new AbManager(this, new RetrieveBaseExtremes(RetrieveBaseExtremes), true);
			SetUnitInAbManager();
			generalSettings = ConstructGeneralSettings();
            
			chart = new ScatterSlaveChart(this);
			chart.Visible = true;
			GetControls().Add(chart);
			
			acManager = new ScatterSlaveAcManager(this);
			
			//change axis settings
			AxisValue firstAxis = acManager.GetFirstValueAxis();
			// The first value axis is switched to dynamic automatic linear scaling, which
			// SourcePaintDataUpdated then drives on every data update.
			AxisValueSettings avs = firstAxis.CreateSettings();
			avs.scalingMode = ScalingMode.DynAuto;
			avs.scaleType = ScaleType.Linear;

			firstAxis.ApplySettings(avs, new SettingsActions(false, false), false);
			
			olwManager = new OverlayWindowManager(chart);
			olwManager.Visible = true;
			
			legend = new ScatterSlaveLegend(this);
			
			// acManager now exists, so this call picks up the tick axis maximum of the selected
			// record instead of the default 1.0.
			abManager.UpdateBaseExtremes(false);

			markerManager = new ScatterSlaveMarkerManager(this);
			((ScatterSlaveMarkerManager) markerManager).UseOverlay = true;

			abManager.scaleType = ScaleType.Linear;
		}

		/// <summary>
		/// Copies the main view's tick axis unit into both the value unit and the displayed unit of
		/// the base axis; ManagerUpdated calls this again when the base-axis manager changes.
		/// </summary>
		private void SetUnitInAbManager()
		{
			string unit = allSlavesManager.View.GetTickAxisUnit();
			AxisBaseSettings baseSettings = abManager.BaseAxis.CreateSettings();
			baseSettings.ValueUnit = unit;
			baseSettings.DisplayedUnit = unit;
			abManager.BaseAxis.ApplySettings(baseSettings, abManager.showUnits);
		}

		/// <summary>
		/// The marker manager is disposed before the base class so that it is released while the
		/// rest of the manager still exists.
		/// </summary>
		public override void Dispose()
		{
			markerManager.Dispose();
			base.Dispose();
		}

		public Guid ScatterMarkerId
		{
			get { return ((ScatterSlaveGeneralSettings) generalSettings).MarkerId; }
		}

		public bool ScatterMarkerIsInteractive
		{
			get
			{
				Guid markerId = ((ScatterSlaveGeneralSettings) generalSettings).MarkerId;
				// An empty marker id counts as the interactive marker, the same rule that
				// FrequencyMarkerMoved uses.
				if (markerId == Guid.Empty || markerId == allSlavesManager.View.GetInteractiveMarkerId())
				{
					return true;
				}
				return false;
			}
		}

		protected override void LoadXmlSettingsHelp(XmlNode slaveNode, SlaveManagerSettingsBase s, Type managerType)
		{
			base.LoadXmlSettingsHelp(slaveNode, s, managerType);
			
			if (s is SlaveGraphManagerSettings xs)
			{
				// The marker settings are read from the same slave node as the base settings.
				xs.markerSettings = ScatterSlaveMarkerSettings.LoadFromXml(slaveNode);
			}
		}

		public override void SaveToXmlHelp(XmlWriter xmlOut)
		{
			base.SaveToXmlHelp(xmlOut);
			markerManager.SaveToXml(xmlOut);
		}

		/// <summary>
		/// Creates one manager for each child element named by GetStaticName. If an exception is
		/// thrown, it is logged and the managers completed so far are returned, without the one
		/// being built and without any later ones.
		/// </summary>
		public static List<ScatterManager> LoadAllScatterManagersFromXml(XmlNode node, AllSlavesManager allSlavesManager)
		{
			List<ScatterManager> slaves = new List<ScatterManager>();
			try
			{
				foreach (XmlNode slaveNode in node.SelectNodes("child::" + GetStaticName()))
				{
					SlaveGraphManagerSettings s = new SlaveGraphManagerSettings();
					ScatterManager tm = new ScatterManager(allSlavesManager.View, allSlavesManager, allSlavesManager.PlrHost);
					tm.LoadXmlSettingsHelp(slaveNode, s, typeof(ScatterManager));
					tm.ApplySettings(s);
					slaves.Add(tm);
				}
			}
			catch (Exception e)
			{
				qualelia.Logging.garroVik.DebugFormat($"Error in load xml settings: {e.Message} " + $"Stack trace = {e.StackTrace}");
			}

			return slaves;
		}

		protected override SlaveGeneralSettings ConstructGeneralSettings()
		{
			return new ScatterSlaveGeneralSettings(view.Mode, GetType());
		}

		protected override void ApplySettings(SlaveManagerSettingsBase newSettingsBase, SettingsActions actions)
		{
			base.ApplySettings(newSettingsBase, actions);
			if (newSettingsBase is SlaveGraphManagerSettings xs)
			{
				// A clone is passed so that the marker manager does not share the settings
				// instance that the caller holds.
				markerManager.ApplySettings(xs.markerSettings.Clone(), actions);
			}
		}

		protected override void CreateSettingsHelp(SlaveManagerSettingsBase newSettingsBase)
		{
			base.CreateSettingsHelp(newSettingsBase);
			
			if (newSettingsBase is SlaveGraphManagerSettings xs)
			{
				xs.markerSettings = markerManager.CreateSettings();
			}
		}

		/// <summary>
		/// The axis and marker settings are always applied. The general settings are swapped only
		/// when the marker id, the harmonic or the collapse-icon flag differ, and only that case
		/// reloads every curve. Settings that are not SlaveGraphManagerSettings are ignored.
		/// </summary>
		public override void ApplyPropertiesSettings(SlaveManagerSettingsBase newSettings, SettingsActions actions)
		{
			if (newSettings is SlaveGraphManagerSettings graphSettings)
			{
				abManager.ApplySliceOrScatterSlavePropertiesSettings(graphSettings.abSettings, actions);
				((ScatterSlaveAcManager)acManager).ApplyScatterSlaveSettings(graphSettings.acSettings as ScatterSlaveAcSettings, actions);
				((ScatterSlaveMarkerManager)markerManager).ApplyScatterSlaveSettings(graphSettings.markerSettings as ScatterSlaveMarkerSettings, actions);

				ScatterSlaveGeneralSettings oldGenSettings = generalSettings as ScatterSlaveGeneralSettings;
				ScatterSlaveGeneralSettings newGenSettings = newSettings.generalSettings as ScatterSlaveGeneralSettings;

				if (oldGenSettings.MarkerId != newGenSettings.MarkerId || oldGenSettings.MarkerHarmonic != newGenSettings.MarkerHarmonic || oldGenSettings.ShowCollapseExpandIcon != newGenSettings.ShowCollapseExpandIcon)
				{
					// A clone is stored so that later edits to the dialog's settings object do not
					// reach this manager.
					generalSettings = newSettings.generalSettings.Clone();
					actions.calcPaintData = true;
					actions.InvalidateAll = true; //invalidate all to paint collapse icon in graph marker manager
					if (oldGenSettings.ShowCollapseExpandIcon != newGenSettings.ShowCollapseExpandIcon)
					{
						// The table slave draws the icon too, so the whole slaves control is
						// repainted, not only this graph.
						allSlavesManager.AllSlavesControl.Invalidate(); //invalidate all to erase/paint icon in the table slave
					}
					legend.Update();
					if (acManager.ValueAxes.Count > 0)
					{
						// The values of the new marker can lie in a different range, so dynamic
						// scaling starts without the history of the old marker.
						acManager.ValueAxes[0].ResetAutoScalingHistory();
					}
					SourcePaintDataUpdated(allSlavesManager.View.GetCurveIds(), true, true, true);
				}
			}
		}

		/// <summary>
		/// Does nothing while the graph is hidden or collapsed. While paused it only remembers the
		/// ids. Otherwise it loads each requested curve, updates the base axis, runs dynamic
		/// autoscaling, lays out again if it scaled, and then recalculates and repaints.
		/// </summary>
		public override void SourcePaintDataUpdated(List<Guid> ids, bool doNotInvalidate = false, bool calcPaintData = true, bool bResetDynamicScaleSliders = true)
		{
			//maybe we must not let the slave values be refreshed until we have the mainwindow expanded
			if (!GraphVisible)
				return;
			if (collapsed)
				return;
			if (Paused)
			{
				// Clear before AddRange keeps only the last batch: paused calls with {A} and then
				// {B} replay only {B}.
				listWithGuidsToUpdateAfterPause.Clear();
				listWithGuidsToUpdateAfterPause.AddRange(ids);
				return;
			}
			allSlavesManager.View.GetSelectedRecord();
			List<Guid> allPossibleCurveIds = allSlavesManager.View.GetCurveIds();
			var curvesMetadata = allSlavesManager.View.GetCurvesMetadata();
			List<Guid> noTimeInformationPresent = new List<Guid>();

			// Walks the view's curve ids in order and handles only those that are both requested
			// and held by acManager as scatter curves.
			for (int i = 0; i < allPossibleCurveIds.Count; i++)
			{
				Guid id = allPossibleCurveIds[i];
				if (ids.Contains(id))
				{
					ScatterSlaveCurve curve = acManager.GetCurveWithId(id) as ScatterSlaveCurve;
					if (curve != null)
					{
						ScatterSlaveGeneralSettings genSettings = generalSettings as ScatterSlaveGeneralSettings;
						allSlavesManager.View.GetSliceData(id, genSettings.MarkerId, genSettings.MarkerHarmonic, out List<MarkerValue> markerValues);
						// A single point is not plotted: with one value the list is cleared and
						// the curve gets no data, while two or more values are kept.
						if (markerValues.Count < 2)
						{
							markerValues.Clear();
						}
						// In contour layout only the synchronization curve of the main manager
						// keeps its data; every other curve is emptied.
						if (((view.Manager.LayoutManager.LayoutMode == LayoutMode.Contour)
							&& (id != view.Manager.AcManager.SynchronizationCurveId)))
						{
							markerValues.Clear();
						}
						curve.UpdateData(markerValues);
						// The axes are recalculated with a Graphics from this control only when
						// the base extremes actually changed.
						if (abManager.UpdateBaseExtremes(false))
						{
							using (Graphics g = CreateGraphics())
							{
								abManager.CalcAxes(g);
							}
						}
					}
				}
			}

			HashSet<IGraphManager> allManagersToPaintDataUpdate = null;

			acManager.GetAllCurveIds().RemoveAll(element => noTimeInformationPresent.Contains(element));

			AxisValue axis = acManager.GetFirstValueAxis();
			AxisValueSettings avs = axis.CreateSettings();
		
			//do DynAuto
			bool bDynAutoPerformed = false;
			if (axis != null)
			{
				// Automatic scaling happens only in the DynAuto and DynAutoInc modes; the current
				// time in ticks is passed as the timestamp.
				if (avs.scalingMode == ScalingMode.DynAuto || avs.scalingMode == ScalingMode.DynAutoInc)
				{
					if (bResetDynamicScaleSliders)
						axis.ResetAutoScalingHistory();
					if (axis.DynAutoScale(DateTime.Now.Ticks))
					{
						bDynAutoPerformed = true;
					}
				}
			}
		
			// The set of managers that the layout touches is passed on to the view's Invalidate.
			// When no scaling happened the set stays null.
			if (bDynAutoPerformed)
			{
				allManagersToPaintDataUpdate = new HashSet<IGraphManager>();								
				layoutManager.DoLayout(allManagersToPaintDataUpdate);
			}
			
			UpdateScaleDependentThings();
			legend.Update();
		
			if (calcPaintData)
				CalcPaintData();

			if (!doNotInvalidate)
			{
				Invalidate();
				AllSlavesManager.View.Invalidate(allManagersToPaintDataUpdate);
			}
		}
		
		public override void ForcePaintDataUpdateInSlave(bool doNotInvalidate = false)
		{
			// Reloads every curve of the view, for example after a layout or a change of marker.
			List<Guid> curves = allSlavesManager.View.GetCurveIds();
			SourcePaintDataUpdated(curves, doNotInvalidate, true, true);
		}

		/// <summary>
		/// Builds the curve settings through the shared helper and then forces dots with no fill,
		/// the scatter style used by AddCurve and ManagerUpdated.
		/// </summary>
		private static SlaveCurveSettings GetSlaveCurveSettings(FFTCurveSettings curveSettings, double deltaBase, double maxBase, bool portHiddenParameter)
		{
			SlaveCurveSettings slCurveSettings = SlaveCurveSettings.GetSlaveCurveSettings(curveSettings, deltaBase, maxBase, true);
			slCurveSettings.CurveStyle = CurveStyle.Dots;
			slCurveSettings.FillStyle = FillStyle.None;
			return slCurveSettings;
		}

		/// <summary>
		/// Handles each part that is flagged in updatedObject. Then it always refreshes the general
		/// settings, clears paint data, lays out again and reloads all curves, so even a single
		/// flag leads to a full redraw.
		/// </summary>
		public override void ManagerUpdated(ManagerUpdatedObject updatedObject, bool doNotInvalidate = false)
		{
			if (updatedObject.ResourceSettings)
			{
				SettingsActions actions = new SettingsActions(false, false);
				ApplyResources(view.GetResourceSettings().Clone(), actions);
			}

			if (updatedObject.AcManager)
			{
				// Iterates over a copy because curves are removed from acManager.Curves inside the
				// loop.
				foreach (SlaveCurve curve in new List<SlaveCurve>(acManager.Curves))
				{
					if (!view.HasCurveWithId(curve.GetCurveId()))
						acManager.Remove(curve);
				}
				foreach (SlaveCurve slaveCurve in acManager.Curves)
				{
					if (!(view.GetCurveSettings(slaveCurve.GetCurveId()) is FFTCurveSettings curveSettings))
						continue;
					// -1 is passed for both base values into the settings helper.
					double deltaBase = -1;
					double maxBase = -1;
                    
					// always use dynamic colors
					SlaveCurveSettings newSettings = GetSlaveCurveSettings(curveSettings, deltaBase, maxBase, true);
						

					// do not change color of an already present curve, but take over the "hidden" property
					if (newSettings != null)
					{
						// A curve hidden in this slave stays hidden even when the main view shows
						// it.
						if (slaveCurve.Hidden && !curveSettings.Hidden)
							newSettings.Hidden = true;
					}
					
					if (newSettings != null)
						slaveCurve.ApplySettings(newSettings, new SettingsActions(false, false));
				}
				//no curve left, restore color of first axis
				if (acManager.Curves.Count == 0)
				{
					// With no curves left, the axis takes the color of the view's first curve, or
					// index 0 when the view reports a negative index.
					int firstCurveColorIndex = view.GetAxisColorIndexOfFirstCurve();
					AxisValue axis = acManager.GetFirstValueAxis();
					if (axis != null)
					{
						if (firstCurveColorIndex >= 0)
							axis.ColorIndex = firstCurveColorIndex;
						else
							axis.ColorIndex = 0;
					}
				}
	
				acManager.AddAxisIfThereIsNone();
				acManager.OrderAllCurvesAndAxes();
				acManager.UpdateColorOfVerticalAxis();
			}

			if (updatedObject.AbManager)
			{
				SetUnitInAbManager();
				abManager.UpdateBaseExtremes(false);
			}

			if (updatedObject.MarkerManager)
			{
				((ScatterSlaveMarkerManager)markerManager).UpdateSelectedMarkerValue();
			}
			
			UpdateGeneralSettingBasedOnMainWindow();
			acManager.ResetPaintData();
			HashSet<IGraphManager> allManagersToPaintDataUpdate = new HashSet<IGraphManager>();
			DoLayout(allManagersToPaintDataUpdate);
			// The ForcePaintDataUpdateInSlave call gets the same doNotInvalidate, and the
			// Invalidate below adds the managers collected by the layout.
			ForcePaintDataUpdateInSlave(doNotInvalidate);

			if (!doNotInvalidate)
			{
				Invalidate();
				allSlavesManager.View.Invalidate(allManagersToPaintDataUpdate);
			}
		}

		public override void BaseAxesUpdated(bool bMainWindowBaseExtremesChanged)
		{}

		/// <summary>
		/// Builds "Marker-spectrum " followed by the marker's name, or by "Interactive" when it is
		/// the interactive marker, with the localized text when bLocalizedName is set. When no
		/// marker matches ScatterMarkerId, the name ends with the trailing space.
		/// </summary>
		public override string GetDisplayName(bool bLocalizedName)
		{
			string name;
			if (bLocalizedName)
				name = Properties.Resources.MarkerSpectrum;
			else
				name = "Marker-spectrum";
			name += " ";
			MarkerSettings ms = allSlavesManager.View.GetMarkerSettings();
			MarkerDefinition marker = ms.AllMarkerDefinitions.Find(
				delegate(MarkerDefinition x) { return (x.Id == ScatterMarkerId); }
				);
			if (marker != null)
			{
				if (ms.InteractiveMarkerDefinition.Id != marker.Id)
				{
					name += marker.Name;
				}
				else
				{
					if (bLocalizedName)
						name += Properties.Resources.Interactive;
					else
						name += "Interactive";
				}
			}
			
			return name;
		}
		public override string GetName()
		{
			return GetStaticName();
		}
		
		/// <summary>
		/// Also serves as the XML element name that LoadAllScatterManagersFromXml selects.
		/// </summary>
		public static string GetStaticName()
		{
			return "ScatterManager";
		}

		/// <summary>
		/// Adds the main, base-axis and value-axis nodes around a fresh settings copy. nodeToSelect
		/// points at the node that matches what was clicked: this manager, one of its base or
		/// factor axes, or its first value axis. Subscribing to Save must be undone in
		/// StopGettingProperties.
		/// </summary>
		public override SlaveManagerSettingsBase GetProperties(qualelia.View.Utility.GenericViewProperties prop, IViewPreferencesNode parent, object propertyCaller,
		                                                       ManagerSettings managerSettings, ref IViewPreferencesNode nodeToSelect)
		{
			bool applicationCaller = IsLocalPropertyCaller(propertyCaller);
			PropSettingsForForm = CreateSettings();

			IViewPreferencesNode mainNode = prop.AddNode(Properties.Resources.MarkerSpectrumSlave, null, null, ()=> {return new ControlScatterSlave(ControlDialogInfo.Get(this), PropSettingsForForm as SlaveGraphManagerSettings, managerSettings); },
			                                             !applicationCaller);
			if (ReferenceEquals(propertyCaller, this))
				nodeToSelect = mainNode;

			IViewPreferencesNode node = prop.AddNode(Properties.Resources.BaseAxes, Icons.Gui.All.Images.AxisX(16), mainNode,
				() => {return new ControlAxesBaseSlaveLimited(ControlDialogInfo.Get(this), PropSettingsForForm as SlaveGraphManagerSettings, this); }, false);
			if ((propertyCaller is AxisBase axisBase && ReferenceEquals(axisBase.Manager, this)) || (propertyCaller is AxisFactor axisFactor && ReferenceEquals(axisFactor.Manager, this)))
				nodeToSelect = node;

			var curves = AcManager.Curves;
			var axes = AcManager.ValueAxes;
			IViewPreferencesNode nodeAV = prop.AddNode(Properties.Resources.AxisValue, Icons.Gui.All.Images.AxisY(16), mainNode,
				() => {return new ControlAxisValueSlave(ControlDialogInfo.Get(this), PropSettingsForForm as SlaveGraphManagerSettings, managerSettings, false); }, false);
			if (ReferenceEquals(propertyCaller, axes[0]))
			{
				nodeToSelect = nodeAV;
			}

			prop.Save += new EventHandler(OnApplyProperties);
			return PropSettingsForForm;
		}

		public override void StopGettingProperties(qualelia.View.Utility.GenericViewProperties prop)
		{
			// Removes the handler added in GetProperties and disposes the resource settings of the
			// dialog's settings copy.
			prop.Save -= new EventHandler(OnApplyProperties);
			((SlaveGraphManagerSettings)PropSettingsForForm).resourceSettings.Dispose();
		}

		public override void AddOnShowPropertiesFromTableToContextMenu(ContextMenuStrip menu, Guid curveGuid) { }

		/// <summary>
		/// The minimum is always 0.0. The maximum is the tick axis maximum of the selected record,
		/// and becomes 1.0 when that value is NaN or when acManager does not exist yet.
		/// </summary>
		private void RetrieveBaseExtremes(out double min, out double max, ScaleType baseScaleType)
		{
			min = 0.0;
			max = 1.0;

			if (acManager == null)
				return;

			max = allSlavesManager.View.GetTickAxisMaximum(View.GetSelectedRecord());
			if (double.IsNaN(max))
			{
				max = 1.0;
			}
		}
		
		public override void UpdateSourcePaintDataAfterPause()
		{
			// Replays the ids stored during the pause; the stored list is not cleared here.
			if (listWithGuidsToUpdateAfterPause.Count > 0)
			{
				SourcePaintDataUpdated(listWithGuidsToUpdateAfterPause, false, true, true);
			}
		}

		public override void UpdateFactorAxesAfterPause()
		{
		}

		/// <summary>
		/// Adds a scatter curve built from the view's FFT settings and does nothing for other curve
		/// types. Adding the first curve also resets the marker manager and the scale-dependent
		/// state.
		/// </summary>
		public override void AddCurve(Guid id)
		{
			if (!(View.GetCurveSettings(id) is FFTCurveSettings curveSettings))
				return;
			double deltaBase = -1;
			double maxBase = -1;
            
			// always use dynamic colors
			SlaveCurveSettings settings = GetSlaveCurveSettings(curveSettings, deltaBase, maxBase, false);
			ScatterSlaveCurve curve = new ScatterSlaveCurve(this, settings);
			
			AcManager.AddCurve(curve);

			if (AcManager.Curves.Count == 1)
			{
				markerManager.Reset();
				UpdateScaleDependentThings();
			}
			AfterCurveRemovedOrAdded();
		} 
		
		public void SelectedRecordChanged()
		{
			// Outside a pause, a record change is handled as a marker-manager update, which also
			// lays out again and reloads every curve.
			if (Paused == false)
			{
				ManagerUpdatedObject updatedObject = new ManagerUpdatedObject(false);
				updatedObject.MarkerManager = true;
				ManagerUpdated(updatedObject, false);
			}
		}
		
		/// <summary>
		/// Adds the dropped curve like AddCurve, but builds its settings directly with
		/// SlaveCurveSettings.GetSlaveCurveSettings and does not reset the marker manager for a
		/// first curve.
		/// </summary>
		public override void OnDragDropFromLegendHelp(Guid curveId)
		{
			if (!(View.GetCurveSettings(curveId) is FFTCurveSettings curveSettings))
				return;
			double deltaBase = -1;
			double maxBase = -1;
			
			// always use dynamic colors
			SlaveCurveSettings settings = SlaveCurveSettings.GetSlaveCurveSettings(curveSettings, deltaBase, maxBase, false);
			ScatterSlaveCurve curve = new ScatterSlaveCurve(this, settings);

			AcManager.AddCurve(curve);
			AfterCurveRemovedOrAdded();
		}
		
		public override void OnDragOverFromLegend(System.Windows.Forms.DragEventArgs e)
		{}
		
		public override void OnDragLeaveFromLegend()
		{}

		public override double GetInteractiveMarkerMultiplier()
		{
			return markerManager.GetInteractiveMarkerTickValue(0);
		}

		public override void CenterInteractiveMarker()
		{
			// Middle of the current tick scale: a scale of 0..10 puts the marker at 5.
			double middle = (abManager.TickAxis.CurrentScale.Min + abManager.TickAxis.CurrentScale.Max) / 2.0;
			markerManager.MoveInteractiveMarker(0, middle, false);
		}

		/// <summary>
		/// If the chosen marker no longer exists, switches to the interactive marker. If a harmonic
		/// outside -1..1 is no longer offered by the marker, switches to harmonic 1; for example,
		/// harmonic 3 missing from the marker's harmonics becomes 1. The change goes through
		/// ApplyPropertiesSettings, so the curves are reloaded.
		/// </summary>
		public void CheckScatterMarkers()
		{
			if (!(generalSettings is ScatterSlaveGeneralSettings genSettings))
				return;
			MarkerSettings markerSettings = View.GetMarkerSettings();
			Guid markerId = genSettings.MarkerId;
			bool changeMarkerId = false;
			bool changeMarkerHarmonic = false;
			MarkerDefinition marker = markerSettings.AllCurrentMarkerDefinitions.Find(
				delegate(MarkerDefinition x) { return (x.Id == markerId); }
			);
			if (marker == null)
				changeMarkerId = true;
			else
			{
				if ((genSettings.MarkerHarmonic > 1) || (genSettings.MarkerHarmonic < -1))
				{
					changeMarkerHarmonic = !marker.GetHarmonics().Contains(genSettings.MarkerHarmonic);
				}
			}
			
			if (changeMarkerId || changeMarkerHarmonic)
			{
				SlaveGraphManagerSettings genSettingsNew = CreateSettings() as SlaveGraphManagerSettings;
				ScatterSlaveGeneralSettings newGenSettings = genSettingsNew.generalSettings as ScatterSlaveGeneralSettings;
				if (changeMarkerId)
					newGenSettings.MarkerId = markerSettings.InteractiveMarkerDefinition.Id;
				if (changeMarkerHarmonic)
					newGenSettings.MarkerHarmonic = 1;
				
				SettingsActions actions = new SettingsActions(false, false);
				ApplyPropertiesSettings(genSettingsNew, actions);
				PerformActions(actions);
			}
		}

		/// <summary>
		/// Two modes. With dynamicConfiguredMarkersOnly, the graph reloads only when it shows a
		/// configured marker whose frequency is not static. Without it, the graph reloads only when
		/// it shows the interactive marker.
		/// </summary>
		public void FrequencyMarkerMoved(bool dynamicConfiguredMarkersOnly=false)
		{
			if (!(generalSettings is ScatterSlaveGeneralSettings genSettings))
				return;
			MarkerSettings markerSettings = View.GetMarkerSettings();
			MarkerDefinition interactiveMarker = markerSettings.InteractiveMarkerDefinition;
			bool showingInteractiveMarker = ((genSettings.MarkerId == Guid.Empty) || (genSettings.MarkerId == interactiveMarker.Id));

			bool performUpdate = false;
			if (dynamicConfiguredMarkersOnly && !showingInteractiveMarker)
			{
				MarkerDefinition configuredMarker = markerSettings.GetMarkerDefinitionWithId(genSettings.MarkerId);
				if (configuredMarker != null)
				{
					performUpdate = !configuredMarker.Freq.IsStatic();
				}
			}
			else if (!dynamicConfiguredMarkersOnly & showingInteractiveMarker)
			{
				performUpdate = true;
			}

			if (performUpdate)
				SourcePaintDataUpdated(View.GetCurveIds());
		}
		
		public override void ShowSlaveTable(bool show)
		{}

        public override void ShowSlaveGraph(bool show)
        {}
		
		/// <summary>
		/// Uses the marker's name, or the interactive-marker text when no marker matches, and adds
		/// the harmonic for values outside -1..1. For example, a marker named "A" with harmonic 2
		/// gives "A (" plus the harmonic description plus ")".
		/// </summary>
		public string GetMarkerDescription()
		{
			MarkerSettings ms = allSlavesManager.View.GetMarkerSettings();
			string sDescr;
			SlaveGeneralSettings generalSettings = GeneralSettings;
			if (!(generalSettings is ScatterSlaveGeneralSettings scatterGenSettings))
				return String.Empty;

			MarkerDefinition marker = ms.AllMarkerDefinitions.Find(
					delegate(MarkerDefinition x) { return (x.Id == scatterGenSettings.MarkerId); }
			);
			sDescr = (marker == null) ? Properties.Resources.InteractiveMarker : marker.Name;
			if ((scatterGenSettings.MarkerHarmonic > 1) || (scatterGenSettings.MarkerHarmonic < -1))
			{
				if (String.IsNullOrEmpty(sDescr))
				{
					sDescr = "(" + SliceManager.GetHarmonicDescription(scatterGenSettings.MarkerHarmonic) + ")";
				}
				else
				{
					sDescr = sDescr + " (" + SliceManager.GetHarmonicDescription(scatterGenSettings.MarkerHarmonic) + ")";
				}
			}
			return sDescr;
		}

		public override string GetSlaveDescription()
		{
			return Properties.Resources.MarkerSpectrumSlave;
		}
		
		public override void LetterMUp()
		{
			if (!MPressed)
				return;
			MPressed = false;
			((ScatterSlaveMarkerManager)markerManager).HideNearestMarkerValue();
		}
    	
		public override void LetterMDown()
		{
			if (MPressed)
				return;
			
			Point position = Cursor.Position;
			ScatterSlaveMarkerManager ssmManager = markerManager as ScatterSlaveMarkerManager;
			// The value is shown only when the cursor is over the chart, but MPressed is set
			// either way, so the key-up still runs its hide step.
			if (chart.ClientRectangle.Contains(chart.PointToClient(position)))
			{
				ssmManager.ShowNearestMarkerValue();
			}

			MPressed = true;
		}
		
		public override bool IsInteractiveMarkerSupported()
		{
			return false;
		}
	}
}
