/*
 * Hosts one FFT or cycle chart view and ties its chart control, axis managers, curve manager,
 * markers, zones, legends and settings together. A 75 ms timer polls the curves for new data,
 * appends it (synchronising planes across curves when enabled), rescales dynamic axes, relayouts
 * only the affected orientations and repaints the view and its slaves. Settings arrive as a
 * ManagerSettings bundle from XML, the registry migration or the properties dialog and always pass
 * through ApplySettings, which collects needed work in SettingsActions and runs it through
 * PerformActions. Keyboard, mouse-wheel and drag-and-drop input is turned into record stepping,
 * interactive-marker moves and curve additions. Zoom, manual scale, autoscale and print each end
 * with a layout pass, paint-data recalculation and invalidation, in that order.
 */
namespace qualelia.View.FFT
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Xml;

	using qualelia.Logging;
	using qualelia.Utility;
	using qualelia.View;
	using qualelia.View.Utility;
	using qualelia.Utilities;
	using qualelia.Client;
	using qualelia.View.FFT.Dialogs;
	using cytaRio.Shared.Inspectra;
	using XmlHelper = qualelia.View.Utility.XmlHelper;

	/// <summary>
	/// Central coordinator; most sub-managers receive this instance in their constructor and call
	/// back through the IGraphManager-style getters further down, so those getters must stay cheap
	/// and must not trigger layout themselves.
	/// </summary>
	public class Manager: IDisposable, IGraphManager, IManager, IMouseWheelHandler, IManagerWithMarkers, IPaintMetadataRetriever
	{
		/// <summary>
		/// Step-mode identifiers stored in keyStep.Mode; ProcessKeyDown and ProcessKeyUp compare
		/// against them to decide whether a running step timer can keep going or must be re-armed
		/// with another handler.
		/// </summary>
		private const int KEY_ABS_STEP_DOWN = 1;
		private const int KEY_MEDIUM_STEP_DOWN = 2;
		private const int KEY_ABS_STEP_FORWARD = 3;
		private const int KEY_MEDIUM_STEP_FORWARD = 4;
		private const int KEY_ABS_STEP_BACK = 5;
		private const int KEY_MEDIUM_STEP_BACK = 6;
		private const int KEY_ABS_STEP_LEFT = 7;
		private const int KEY_MEDIUM_STEP_LEFT = 8;

		/// <summary>
		/// Replaced as a whole by ApplyGeneral; code that caches this reference sees stale values
		/// after a settings apply.
		/// </summary>
		private GeneralSettings generalSettings;
		/// <summary>
		/// Swapped for a print-adjusted copy while UsePrintResources is true, and replaced by
		/// ApplyResources on each settings apply.
		/// </summary>
		private ResourceSettings resSettings;
		private OverlayWindowManager olwManager;
		private readonly ResourceManager resManager;
		private readonly System.Windows.Forms.Timer tAdvance;
		/// <summary>
		/// Curves that have already received their newest plane in the current synchronised round;
		/// once it holds as many entries as there are curves the round ends and the list is
		/// cleared.
		/// </summary>
		private readonly List<Curve> zAdvanceList;
		/// <summary>
		/// Drives repeated keyboard stepping; its timer being enabled means a key is currently held
		/// down.
		/// </summary>
		private readonly AdvancedRatchetStep keyStep;
		/// <summary>
		/// Separate stepper for wheel notches so wheel scrolling does not disturb a held arrow key;
		/// each notch adds one step via Increase.
		/// </summary>
		private readonly AdvancedRatchetStep keyStepMouseWheel;
		/// <summary>
		/// Fires 300 ms after the last wheel notch and resets the wheel stepper and direction
		/// flags, so a pause ends the current wheel gesture.
		/// </summary>
		private readonly System.Windows.Forms.Timer mousewheelHandlerTimer;
		private bool selected;
		private Rectangle bounds;
		private Rectangle printBounds;
		/// <summary>
		/// Set when Bounds receives a zero or negative size; the next non-empty Bounds makes the
		/// sub-controls visible again only while this flag is set.
		/// </summary>
		private bool emptyBounds;
		/// <summary>
		/// Channel ids accepted during the current drag; DragAllowed is true only when at least one
		/// id survived validation.
		/// </summary>
		private List<string> dragStrings;
		/// <summary>
		/// Direction and Ctrl state of the previous wheel notch; a notch whose state differs
		/// re-arms the wheel stepper instead of just increasing it.
		/// </summary>
		private bool mouseWheelControlPressed;
		private bool mouseWheelUp;
		private bool mouseWheelDown;
		/// <summary>
		/// Holds the screen resource settings while print resources are active; null when no print
		/// session is in progress.
		/// </summary>
		private ResourceSettings resBackup;
		/// <summary>
		/// Editable settings copy shown in the properties dialog; non-null only between
		/// GetProperties and StopGettingProperties, which is what ApplyingShownProperties reports.
		/// </summary>
		public ManagerSettings PropSettingsForForm;
		private SpectrumSlaveAcSettings spectrumSlaveAcSettings;
		/// <summary>
		/// Passed as the second argument to every ChangeStaticStepSize call when Shift is pressed
		/// or released during a held step.
		/// </summary>
		private readonly int numberOfStepsFromShiftToNormal = 1;

		public Manager(FFTView view, bool plrHost)
		{
			View = view;
			// Runs before any settings are read below, so values it migrates and saves are in
			// place when the registry reads happen.
			CopyOldPreferences(plrHost);
			UserInteractionSettings = new UserInteractionSettings(ViewPlugin.GetMainProfile(view.Mode));
			UserInteractionSettings.LoadFromRegistry();
			PrintSettings = new PrintSettings(view.Mode);
			generalSettings = new GeneralSettings(view.Mode);
			resSettings = ResourceSettings.LoadFromRegistry(view.Mode, plrHost);
			view.BackColor = resSettings.backColor;
			bool contour = (new LayoutSettings(view.Mode).LayoutMode == LayoutMode.Contour);
			// The chart type follows the stored layout mode; ConfigureChart swaps it later if the
			// mode changes.
			Chart = contour ? (ChartBase)new ContourChart(this) : new GraphChart(this);
			// Kept hidden until Bounds gets a non-empty size and VisualizeSubControls shows it.
			Chart.Visible = false;

			view.Controls.Add(Chart);
			// The overlay manager and the stack manager both bind to the chart instance, so they
			// must be created after it and rebuilt whenever the chart is replaced.
			olwManager = new OverlayWindowManager(Chart);

			olwManager.Visible = true;

			StackManager = new StackManager(olwManager, this, this, Chart, SpectrumSlaveChart.TrianglePixelHeight);

			MarkerManager = new MarkerManager(this);
			Legend = new Legend(this);
			AdditionalLegend = new AdditionalLegend(Chart, this, Legend);
			LayoutManager = new LayoutManager(this);
			resManager = new ResourceManager();
			ZoneManager = new ZoneManager(this);
			AtManager = new Atmanager(this);
			AcManager = new AcManager(this);
			AbManager = new AbManager(this, null, false);
			WaterfallAxisManager = new WaterfallAxisManager(this);
			ColorManager = new ColorManager(this);

			// The advance timer starts immediately; its tick handler stops it on entry and
			// restarts it on exit, so ticks never overlap even if processing takes longer than 75
			// ms.
			zAdvanceList = new List<Curve>();
			tAdvance = new Timer();
			tAdvance.Tick += this.tAdvance_Tick;
			tAdvance.Interval = 75;
			tAdvance.Start();
			// The "as" cast yields null when the data provider does not implement IDataProvider2.
			PauseManager = new PauseManager(view.Provider.DataProvider as qualelia.Client.Data.IDataProvider2, this);
			keyStep = new AdvancedRatchetStep();
			keyStepMouseWheel = new AdvancedRatchetStep();
			keyStepMouseWheel.SimpleOperation = true;
			// Created stopped; the wheel handlers start it after each notch.
			mousewheelHandlerTimer = new Timer();
			mousewheelHandlerTimer.Interval = 300;
			mousewheelHandlerTimer.Tick += new EventHandler(mousewheelHandlerTimer_Tick);
			dragStrings = new List<string>();
		}

		public bool BandSpectrum
		{
			get
			{
				return generalSettings.bandSpectrum;
			}
		}

		public void PauseAdvanceTimer()
		{
			tAdvance.Stop();
		}

		/// <summary>
		/// With callTimerTickMethodOnce the pending data is processed right away instead of waiting
		/// up to 75 ms for the next tick.
		/// </summary>
		public void UnPauseAdvanceTimer(bool callTimerTickMethodOnce)
		{
			tAdvance.Start();
			if (callTimerTickMethodOnce)
			{
				ForceAdvanceTick();
			}
		}

		/// <summary>
		/// Calls the tick handler synchronously; it stops and restarts the timer itself, so the
		/// timer ends up running afterwards unless the view is disposed.
		/// </summary>
		internal void ForceAdvanceTick()
		{
			tAdvance_Tick(null, EventArgs.Empty);
		}

		/// <summary>
		/// Falls back to Spectrum when no synchronization curve exists, for example before any
		/// curve is added.
		/// </summary>
		public qualelia.FFT.Managed.FFTInputMode MainInputMode
		{
			get
			{
				Curve c = AcManager.GetSynchronizationCurve();
				if (c == null)
					return qualelia.FFT.Managed.FFTInputMode.Spectrum;
				else
					return c.InputMode;
			}
		}

		/// <summary>
		/// One-time migration of legacy per-view preferences into the current settings format, for
		/// FFT mode only. It loads the current ManagerSettings, overwrites fields from the legacy
		/// "Preferences" keys (each read falls back to the current value), and saves the result
		/// back.
		/// </summary>
		private void CopyOldPreferences(bool plrHost)
		{
			qualelia.Utilities.Interfaces.IProfiler profiler = ViewPlugin.GetMainProfile(this.View.Mode);
			// A non-zero version under the resources key means settings in the new format already
			// exist, so the migration is skipped.
			if (profiler.ReadProfileInt(plrHost ? "Resources_plr" : "Resources", "version", 0) > 0)
				return;
			if (this.View.Mode != FFTView.ViewMode.FFT)
				return;
			ManagerSettings ms = ManagerSettings.LoadFromRegistry(plrHost, this.View.Mode);
			LayoutSettings lay = ms.layoutSettings;
			ResourceSettings res = ms.resourceSettings;
			AxisBaseSettings abSet = ms.abSettings.axisSettingsList[0];
			FFTCurveSettings sett = ms.acSettings.curveSettingsList[0] as FFTCurveSettings;
			AxisValueSettings axSet = ms.acSettings.axisSettingsList[0];

			string reg = "Preferences\\" + (plrHost ? "FFTViewPlr" : "FFTView");
			// A stored 0 maps to a frequency scale; any other value maps to a logarithmic scale.
			ms.abSettings.scaleType = (profiler.ReadProfileInt(reg, "AxisXType", 0) == 0) ? ScaleType.Frequency : ScaleType.Log;
			
			lay.baseFlipped = profiler.ReadProfileBool(reg, "FlipXScale", lay.baseFlipped);
			lay.valueFlipped = profiler.ReadProfileBool(reg, "FlipYScale", lay.baseFlipped);
			lay.baseAlign = (Orientation)profiler.ReadProfileInt(reg, "alignment", (int)lay.baseAlign);
			// The legacy anchor flags give placement of both axes; which flag applies to which
			// axis depends on the base alignment. Example: Bottom|Left with horizontal base puts
			// the base axis BottomRight and the value axis TopLeft.
			AnchorStyles anchor = (AnchorStyles)profiler.ReadProfileInt(reg, "AxisPlacement", (int)(AnchorStyles.Bottom | AnchorStyles.Left));
			if (lay.baseAlign == Orientation.Horizontal)
			{
				abSet.Position = ((anchor & AnchorStyles.Top) == AnchorStyles.Top) ? Position.TopLeft : Position.BottomRight;
				axSet.prefPosition = ((anchor & AnchorStyles.Left) == AnchorStyles.Left) ? Position.TopLeft : Position.BottomRight;
			}
			else
			{
				axSet.prefPosition = ((anchor & AnchorStyles.Top) == AnchorStyles.Top) ? Position.TopLeft : Position.BottomRight;
				abSet.Position = ((anchor & AnchorStyles.Left) == AnchorStyles.Left) ? Position.TopLeft : Position.BottomRight;
			}

			// All three fonts are read from the same legacy "font" key, so they start out
			// identical.
			res.scaledFontAxis.InternalFont = profiler.ReadProfileFont(reg, "font", res.scaledFontAxis.InternalFont);
			res.scaledFontLabel.InternalFont = profiler.ReadProfileFont(reg, "font", res.scaledFontLabel.InternalFont);
			res.scaledFontLegend.InternalFont = profiler.ReadProfileFont(reg, "font", res.scaledFontLegend.InternalFont);
			res.foreColor = profiler.ReadProfileColor(reg, "colorFore", res.foreColor);
			// Grid colour and fore colour share the legacy "colorFore" key, and chart and back
			// colours share "colorBack".
			res.gridColor = profiler.ReadProfileColor(reg, "colorFore", res.gridColor);
			res.backColor = profiler.ReadProfileColor(reg, "colorBack", res.backColor);
			res.chartColor = profiler.ReadProfileColor(reg, "colorBack", res.chartColor);
			res.colorPool[0] = profiler.ReadProfileColor(reg, "colorOk", res.colorPool[0]);

			// A non-zero limit mode becomes a static vertical zone at limitValue (default 0.75) in
			// the legacy "colorNok" colour.
			if (profiler.ReadProfileInt(reg, "limitMode", 0) != 0)
			{
				VerticalZoneSettings vz = new VerticalZoneSettings();
				vz.Color = profiler.ReadProfileColor(reg, "colorNok", Color.OrangeRed);
				vz.DynSettings.SetStatic(profiler.ReadProfileDouble(reg, "limitValue", 0.75));
				ms.zoneSettings.ySettings.Add(vz);
			}
			sett.CurveStyle = (CurveStyle)profiler.ReadProfileInt(reg, "style", (int)sett.CurveStyle);
			sett.CalcSettings.ResData = profiler.ReadProfileInt(reg, "nrBins", sett.CalcSettings.ResData);
			sett.CalcSettings.SurpressDc = profiler.ReadProfileBool(reg, "suppressDC", sett.CalcSettings.SurpressDc);
			sett.CalcSettings.Window = (qualelia.FFT.Managed.FFTWindow)profiler.ReadProfileInt(reg, "win", (int)sett.CalcSettings.Window);
			sett.CalcSettings.ValueMode = (qualelia.FFT.Managed.FFTValueMode)profiler.ReadProfileInt(reg, "yMode", (int)sett.CalcSettings.ValueMode);
			sett.AverageCount = profiler.ReadProfileInt(reg, "averageCount", sett.AverageCount);
			sett.EnableAveraging = profiler.ReadProfileBool(reg, "applyAveraging", sett.EnableAveraging);
			sett.CalcSettings.AveragingType = (qualelia.FFT.Managed.AveragingType)profiler.ReadProfileInt(reg, "averagingType", (int)sett.CalcSettings.AveragingType);
			// Acquisition type 0 means no overlap; otherwise the percentage is scaled to a
			// fraction, so the default 50 becomes 0.5.
			if (profiler.ReadProfileInt(reg, "acquisitionType", 0) == 0)
				sett.CalcSettings.Overlap = 0; //0 hadn't been used
			else
			{
				sett.CalcSettings.Overlap = 0.01f * profiler.ReadProfileInt(reg, "overlapValue", 50);
			}
			sett.CalcSettings.Component = (qualelia.FFT.Managed.FFTComponent)profiler.ReadProfileInt(reg, "component", (int)qualelia.FFT.Managed.FFTComponent.Amplitude);
			// A non-zero legacy Y axis type overrides the component read just above with
			// Waterfall.
			if (profiler.ReadProfileInt(reg, "AxisYType", 0) != 0)
			{
				sett.CalcSettings.Component = qualelia.FFT.Managed.FFTComponent.Waterfall;
			}

			axSet.min = profiler.ReadProfileDouble(reg, "scaleYMin", axSet.min);
			axSet.max = profiler.ReadProfileDouble(reg, "scaleYMax", axSet.max);
			axSet.scalingMode = (ScalingMode)profiler.ReadProfileInt(reg, "scaleYMode", (int)axSet.scalingMode);

			// Saving also writes the resources version, which makes the guard at the top return on
			// later runs.
			ms.SaveToRegistry();
		}

		/// <summary>
		/// Teardown runs between BeginRemoveReferences and EndRemoveReferences on the provider so
		/// reference removals from all sub-managers are grouped. Timer handlers are detached before
		/// disposing so no tick reaches half-disposed managers.
		/// </summary>
		public void Dispose()
		{
			View.Provider.BeginRemoveReferences();

			AcManager.Dispose();
			MarkerManager.Dispose();
			PauseManager.Dispose();
			ZoneManager.Dispose(View.Provider);
			olwManager.Dispose();
			resSettings.Dispose();
			resManager.Dispose();
			LayoutManager.Dispose();
			tAdvance.Tick -= tAdvance_Tick;
			tAdvance.Dispose();
			if (mousewheelHandlerTimer != null)
			{
				mousewheelHandlerTimer.Tick -= new EventHandler(mousewheelHandlerTimer_Tick);
				mousewheelHandlerTimer.Dispose();
			}
			if (keyStep != null)
			{
				keyStep.Dispose();
			}
			if(keyStepMouseWheel != null)
			{
				keyStepMouseWheel.Dispose();
			}
			Legend.CustomDispose();
			AbManager.Dispose(View.Provider);
			View.Provider.EndRemoveReferences();
		}

		public void SaveToXml(System.Xml.XmlWriter xmlOut)
		{
			try
			{
				// Version 3 is written first; LoadFromXml skips files below version 2 and applies
				// an extra contour guard to files below version 3.
				XmlHelper.AddElement(xmlOut, "version", 3);
				UserInteractionSettings.SaveToXml(xmlOut);
				PrintSettings.SaveToXml(xmlOut);
				resSettings.SaveToXml(xmlOut);
				generalSettings.SaveToXml(xmlOut);
				LayoutManager.SaveToXml(xmlOut);
				MarkerManager.SaveToXml(xmlOut);
				ZoneManager.SaveToXml(xmlOut);
				AcManager.SaveToXml(xmlOut);
				AbManager.SaveToXml(xmlOut);
				AtManager.SaveToXml(xmlOut);
				ColorManager.SaveToXml(xmlOut);
				AdditionalLegend.SaveToXml(xmlOut);
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Builds a full settings bundle from the XML on top of the current settings, patches it
		/// with the legacy converters, then applies it in one ApplySettings call and notifies the
		/// slaves.
		/// </summary>
		public void LoadFromXml(System.Xml.XmlNode node)
		{
			try
			{
				// a file was loaded

				// version check
				int version = XmlHelper.LoadElementInt(node, "version", 0);
				if (version < 2)
				{
					return; //this version didn't store the FFT part to xml
				}

				// Starting from the current settings means any section the XML lacks keeps its
				// present value.
				ManagerSettings ms = CreateSettings();

				// interaction: general, draginto, draganddrop, zoomallaxes
				//axes and curve: color, antialiasing, Factors
				//marker: onoff, multiple, linelegend, label, contourMode, type, smartLabels
				//zone
				//multi: onoff, multiColumn, multiRow, fixedF, maxF
				LoadNewXmlSettings(node, ms);

				// The legacy converters run after the new-format load because they patch the curve
				// settings it produced.
				LoadOldBandSettings(node, ms.acSettings);
				LoadOldMechanicalSetting(node, ms.acSettings);
				LoadOldAdvanceUnitSettings(node, ms.acSettings);
				LoadOldAmplitudeScaling(node, ms.acSettings);
				GeneralSettings.LoadOldForShowSignalVisibilityIcons(node, ms.acSettings, ms.generalSettings);
				if (version < 3 && ms.layoutSettings.LayoutMode != LayoutMode.Contour)
				{
					ms.atSettings.AxisTimeSettings.manualNrPlanesAutomatic = true; //prevent unexpected visualisation of large contour data
				}

				ApplySettings(ms);
				// Only a view that actually has curves is activated and laid out.
				if (AcManager.Curves.Count > 0)
				{
					View.Active = true;
					LayoutManager.DoLayout(new HashSet<IGraphManager>());
				}
				ManagerUpdatedObject o = new ManagerUpdatedObject(true);
				View.AllSlavesManager.ManagerUpdated(o, false);
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Reads band settings from the spectrum slave's XML subtree when present. Each missing
		/// level of Slave/SpectrumManager/AcManager/AcPair ends the import silently.
		/// </summary>
		private static void LoadOldBandSettings(XmlNode node, AcSettings acSettings)
		{
			//version 8.1 introduced spectrum for FFT bands, but bandSettings was not stored in FFT xml, so they are stored as well
			XmlNode slave = node["Slave"];
			if (slave == null)
				return;
			XmlNode spm = slave["SpectrumManager"];
			if (spm == null)
				return;
			XmlNode sam = spm["AcManager"];
			if (sam == null)
				return;
			XmlNode sap = sam["AcPair"];
			if (sap == null)
				return;
			XmlNodeList curves = sap.SelectNodes("child::Curve");
			if (curves == null)
				return;
			// Band and event settings are taken from the first curve only; if that load fails, no
			// band metadata is imported for any curve.
			bool firstRound = false;
			foreach(XmlNode curve in curves)
			{
				//only store first time
				if (!firstRound)
				{
					firstRound = true;
					if (!BandsAndEventsSettings.LoadFromXml(acSettings.bandsAndEventsSettings, curve))
					{
						return;
					}
				}
				Guid curveId;
				// Curves whose id is missing or not a Guid are skipped; matching is by CurveId
				// against the already loaded curve settings.
				if (Guid.TryParse(XmlHelper.LoadElementString(curve, "id", ""), out curveId))
				{
					var curveSettings = acSettings.curveSettingsList.Find(x => x.CurveId == curveId);
					if (curveSettings != null)
					{
						var nodes = curve.SelectNodes("child::SpectrumBandMetadata");
						// Existing metadata is replaced only when the XML has at least one entry
						// for the curve, so an empty list keeps what was there.
						if (nodes.Count > 0)
							curveSettings.BandMetadata.Clear();
						foreach (XmlNode metaNode in nodes)
						{
							ViewBandMetadata metadata = new ViewBandMetadata();
							ViewBandMetadata.LoadFromXml(metadata, metaNode);
							curveSettings.BandMetadata.Add(metadata);
						}
					}
				}
			}
		}

		private static void LoadOldMechanicalSetting(XmlNode node, AcSettings acSettings)
		{
			// The flag turns off UseAllBins for FFT curves that have no Inspectra id; other curves
			// are unchanged.
			bool mechanical = XmlHelper.LoadElementBool(node["General"], "mechanical", false);
			if (mechanical)
			{
				foreach (CurveSettings s in acSettings.curveSettingsList)
				{
					FFTCurveSettings fs = s as FFTCurveSettings;
					if (fs != null && string.IsNullOrEmpty(s.InspectraId)) //mechanical only applies to personal channels
						fs.UseAllBins = false;
				}
			}
		}

		private static void LoadOldAdvanceUnitSettings(XmlNode node, AcSettings acSettings)
		{
			// Converts the legacy FiftyHz advance unit: cycle-input curves get Cycle, all others
			// get Sample. Curves with any other unit are left as they are.
			foreach (CurveSettings s in acSettings.curveSettingsList)
			{
				FFTCurveSettings fs = s as FFTCurveSettings;
				if (fs != null)
				{
					if (fs.AdvanceUnit == InspectraUnit.FiftyHz) //we didn't have switch/multiplexer detection
					{
						if (fs.CalcSettings.InputMode == qualelia.FFT.Managed.FFTInputMode.Cycle)
						{
							fs.AdvanceUnit = InspectraUnit.Cycle;
						}
						else
						{
							fs.AdvanceUnit = InspectraUnit.Sample;
						}
					}
				}
			}
		}

		/// <summary>
		/// Converts the legacy per-curve amplitude scaling into a curve factor plus a per-axis
		/// scaling setting. Example: factor 2 with an old scaling factor of 4 becomes 0.5.
		/// </summary>
		private static void LoadOldAmplitudeScaling(XmlNode node, AcSettings acSettings)
		{
			node = node["AcManager"];
			if (node != null)
			{
				XmlNodeList xpairs = node.SelectNodes("child::AcPair");
				// Value axes already given a scaling; with several curves on one axis, the first
				// curve with a defined scaling decides the axis setting.
				List<AxisValueSettings> done = new List<AxisValueSettings>();
				foreach (var pair in xpairs)
				{
					var curves = ((XmlNode)pair).SelectNodes("child::Curve");
					for (int i = 0; i < curves.Count; i++)
					{
						XmlNode curve = curves[i];
						string id = XmlHelper.LoadElementString(curve, "id", "");
						InspectraAmplitudeScaling amplitudeScaling = (InspectraAmplitudeScaling)XmlHelper.LoadElementInt(curve, "amplitudeScaling", (int)InspectraAmplitudeScaling.Undefined);
						if (amplitudeScaling != InspectraAmplitudeScaling.Undefined)
						{
							FFTCurveSettings cs = acSettings.GetCurveSettings(id) as FFTCurveSettings;
							if (cs != null)
							{
								double fact = AxisValueSettings.GetAmplitudeScalingFactorOld(amplitudeScaling, false);
								cs.Factor = cs.Factor / fact;
								if (!string.IsNullOrEmpty(id))
								{
									AxisValueSettings ys = acSettings.GetAxisValueSettingsOfCurve(id);
									if (ys != null && !done.Contains(ys))
									{
										done.Add(ys);
										ys.amplitudeScaling = amplitudeScaling;
									}
								}
							}
						}
					}
				}
			}
		}

		private void LoadNewXmlSettings(System.Xml.XmlNode node, ManagerSettings s)
		{
			// Order matters: marker settings must exist before the old label loader reads them,
			// its result feeds the base axis settings, and general settings are handed to the
			// curve settings loader.
			s.userInteractionSettings.LoadFromXml(node);
			s.printSettings = PrintSettings.LoadFromXml(this.View.Mode, node);
			s.resourceSettings = ResourceSettings.LoadFromXml(this.View.Mode, node, resSettings);
			s.generalSettings = GeneralSettings.LoadFromXml(this.View.Mode, node);
			s.layoutSettings = LayoutSettings.LoadFromXml(this.View.Mode, node);
			s.markerSettings = MarkerSettings.LoadFromXml(this.View.Mode, node);
			s.zoneSettings = ZoneManagerSettings.LoadFromXml(node);
			List<OldLabelSettings> oldLabelSettings = OldLabelManager.LoadFromXml(node, s.markerSettings);
			s.acSettings = AcManager.LoadFromXml(node, s.generalSettings);
			s.abSettings = AbManager.LoadFromXml(this.View.Mode, node, oldLabelSettings);
			s.atSettings = Atmanager.LoadFromXml(this.View.Mode, node);
			s.colorSettings = ColorManager.LoadFromXml(this.View.Mode, node);
			// The additional legend section is only read when that legend exists, otherwise
			// alSettings keeps the value from CreateSettings.
			if (AdditionalLegend != null)
				s.alSettings = AdditionalLegend.LoadFromXml(node);
		}

		/// <summary>
		/// Snapshot of the whole current state; the first four sections are clones so edits to the
		/// bundle do not touch live objects.
		/// </summary>
		public ManagerSettings CreateSettings()
		{
			ManagerSettings ms = new ManagerSettings();
			ms.userInteractionSettings = UserInteractionSettings.Clone();
			ms.printSettings = PrintSettings.Clone();
			ms.resourceSettings = resSettings.Clone();
			ms.generalSettings = generalSettings.Clone();
			ms.layoutSettings = LayoutManager.CreateSettings();
			ms.markerSettings = MarkerManager.CreateSettings();
			ms.zoneSettings = ZoneManager.CreateSettings();
			ms.acSettings = AcManager.CreateSettings();
			ms.abSettings = AbManager.CreateSettingsWithAxesSettings();
			ms.atSettings = AtManager.CreateSettings();
			ms.colorSettings = ColorManager.CreateSettings();
			if (AdditionalLegend != null)
				ms.alSettings = AdditionalLegend.CreateSettings();
			return ms;
		}

		/// <summary>
		/// Single entry point for applying a settings bundle. Each sub-manager compares old and new
		/// values and marks required work in a shared SettingsActions; the work is then done in two
		/// passes after the provider references are settled.
		/// </summary>
		public void ApplySettings(ManagerSettings newSettings)
		{
			SettingsActions actions = new SettingsActions(false, false);
			ManagerUpdatedObject managerUpdatedObject = new ManagerUpdatedObject(false);
			// True when the bundle does not come from the properties dialog; passed on to
			// LayoutManager.ApplySettings.
			bool oldApplySize = !ApplyingShownProperties;
			PreconfigureSettings(newSettings);
			View.Provider.BeginRemoveReferences();
			UserInteractionSettings = newSettings.userInteractionSettings.Clone();
			PrintSettings = newSettings.printSettings.Clone();
			// Resources are applied first because later sub-managers may query colours and fonts
			// during their own apply.
			ApplyResources(newSettings.resourceSettings.Clone(), actions, managerUpdatedObject);
			ApplyGeneral(newSettings.generalSettings.Clone(), actions);
			PauseManager.ApplySettings(newSettings.generalSettings.Clone(), actions);
			// The synchronization curve is fixed before layout and curve settings are applied.
			AcManager.ApplySynchronizationCurve(newSettings.acSettings.SynchronizationCurveId, newSettings.acSettings.curveSettingsList, actions);
			LayoutManager.ApplySettings(newSettings.layoutSettings.Clone(), actions, managerUpdatedObject, false, oldApplySize);
			ZoneManager.ApplySettings(newSettings.zoneSettings.Clone(), View.Provider, actions, managerUpdatedObject);
			MarkerManager.ApplySettings(newSettings.markerSettings.Clone(), actions, managerUpdatedObject);
			AcManager.ApplySettings(newSettings.acSettings, actions, managerUpdatedObject, false);
			AbManager.ApplySettings(newSettings.abSettings, actions, managerUpdatedObject);
			AtManager.ApplySettings(newSettings.atSettings, actions);
			ColorManager.ApplySettings(newSettings.colorSettings, actions);
			Legend.ApplySettings(actions);
			AdditionalLegend.ApplySettings(newSettings.alSettings, actions);
			// FFT mode limits layout by the largest sample count, cycle mode by the largest value
			// count.
			if (View.Mode == FFTView.ViewMode.FFT)
			{
				LayoutManager.TakeMaxNumberOfSamplesIntoAccount_FFT(AcManager.GetMaxNumberOfSamples_FFT());
			}
			else
			{
				LayoutManager.TakeMaxNumberOfValuesIntoAccount_Cycle(AcManager.GetMaxNumberOfValues_Cycle());
			}
			View.Provider.EndRemoveReferences();
			View.ClearLeftWidth();
			// First pass carries only data clearing and paint data recalculation, so data is reset
			// before slaves are told about the update.
			SettingsActions dataClear = new SettingsActions(false, false);
			dataClear.clearAllData = actions.clearAllData;
			dataClear.clearAllDataOffline = actions.clearAllDataOffline;
			dataClear.calcPaintData = actions.calcPaintData;
			PerformActions(dataClear);
			View.ManagerUpdated(managerUpdatedObject);
			PerformActions(actions); // do these second, so the managerUpdated doesn't destroy stuff
		}

		private static void PreconfigureSettings(ManagerSettings ms)
		{
		}

		/// <summary>
		/// Swaps in the new resource settings and flags the work the difference requires.
		/// </summary>
		private void ApplyResources(ResourceSettings newSettings, SettingsActions actions, ManagerUpdatedObject managerUpdatedObject)
		{
			ResourceSettings currentResSettings = resSettings;
			// EqualsNotOverride is evaluated on the old settings before the swap; when it reports
			// no match, everything is invalidated and slaves are told resources changed.
			bool unimportantPropertiesChanged = currentResSettings.EqualsNotOverride(newSettings);
			resSettings = newSettings;
			// A colour change empties the cached resources and forces new paint data because paint
			// data carries colours.
			if (!currentResSettings.ColorsEqual(resSettings))
			{
				resManager.Clear();
				actions.calcPaintData = true;
				actions.InvalidateAll = true;
				View.ChangeBackColor(resSettings.backColor);
			}
			// The axis font determines axis sizes, so its change needs a full layout.
			if(!currentResSettings.scaledFontAxis.ActualFont.Equals(resSettings.scaledFontAxis.ActualFont))
			{
				actions.FullLayout = true;
			}
			if (!unimportantPropertiesChanged)
			{
				actions.InvalidateAll = true;
				managerUpdatedObject.ResourceSettings = true;
			}
		}

		/// <summary>
		/// Replaces the general settings and reacts to the fields that need more than a repaint.
		/// </summary>
		public void ApplyGeneral(GeneralSettings newSettings, SettingsActions actions)
		{
			GeneralSettings oldSettings = generalSettings;
			generalSettings = newSettings;
			View.ShowToolbarMethod(newSettings.showToolbar, actions);

			if (oldSettings.showGrid != newSettings.showGrid)
			{
				actions.invalidateChart = true;
			}

			// An offline host always runs unsynchronised, whatever the stored value.
			if (View.OfflineHost)
			{
				newSettings.synchronizePlanes = 0;
			}
			else if (oldSettings.synchronizePlanes != newSettings.synchronizePlanes || oldSettings.bandSpectrum != newSettings.bandSpectrum)
			{
				// A change in plane synchronisation or band spectrum discards paint data and the
				// pending round in zAdvanceList, since both were built under the old mode.
				foreach (Curve c in AcManager.Curves)
					c.ClearPaintData();
				zAdvanceList.Clear();
				actions.FullLayout = true;
			}
			View.UpdateAdaptPlanesButton();
			View.UpdateOrderButton();
		}

		/// <summary>
		/// Executes the work collected in a SettingsActions in a fixed order: data reset, plane
		/// count, layout mode, layout, paint data, axis and marker invalidation, chart
		/// invalidation, and finally the view with all managers that also got a new layout.
		/// </summary>
		public void PerformActions(SettingsActions actions)
		{
			// do layout
			HashSet<IGraphManager> iManagersAlsoHavingNewLayout = new HashSet<IGraphManager>();
			if (actions.clearAllData || actions.clearAllDataOffline)
			{
				ResetAllData();
				// Offline hosts also reset advance parameters and recompute results, but only when
				// offline clearing was requested.
				if (View.OfflineHost && actions.clearAllDataOffline)
				{
					AcManager.ResetAdvanceParameters();
					AbManager.ResetAdvanceParameters();
					View.UpdateResults(actions);
				}
			}
			if (actions.planecountChanged)
			{
				AtManager.OnPlanecountChanged();
			}
			if (actions.layoutModeChanged)
			{
				LayoutManager.UpdateLayoutOnNewLayoutMode();
			}
			// A full layout of main and slaves supersedes the local layout pass.
			if (actions.FullLayoutMainAndSlaves)
			{
				View.DoLayout();
			}
			else if (actions.layout)
			{
				if (actions.layoutModeChanged) { } // handled before
				else
					LayoutManager.DoLayout(iManagersAlsoHavingNewLayout);
			}

			if (actions.calcPaintData)
			{
				CalcPaintData(null, false);
			}

			if (actions.invalidateAxes)
			{
				foreach (Axis a in AbManager.Axes)
					a.Control.Invalidate();
				foreach (AxisValue v in AcManager.ValueAxes)
					v.Control.Invalidate();
				AtManager.Axis.Control.Invalidate();
			}
			// Markers depend on both axis layout and paint data, so they update after both.
			if (actions.layout || actions.calcPaintData || actions.invalidateMarkers)
			{
				MarkerManager.Update();
			}
			if (actions.invalidateMarkers)
			{
				if (MarkerManager.UseOverlay)
				{
					MarkerManager.InvalidateMarkersOverlayWindow();
				}
				else
				{
					Chart.Invalidate();
				}
				StackManager.Invalidate();
			}
			if (actions.invalidateChart)
			{
				Chart.Invalidate();
			}

			View.Invalidate(iManagersAlsoHavingNewLayout);
		}


		public PrintSettings PrintSettings { get; private set; }
		public UserInteractionSettings UserInteractionSettings { get; private set; }
		/// <summary>
		/// True only while the main control is a CustomPrintControl that reports printing.
		/// </summary>
		public bool Printing
		{
			get { return (View.MainControl as CustomPrintControl) != null && (View.MainControl as CustomPrintControl).Printing; }
		}
		public FFTView View { get; }
		public ChartBase Chart { get; private set; }
		public GeneralSettings General
		{
			get { return generalSettings; }
		}
		public ResourceSettings Res
		{
			get { return resSettings; }
		}

		public virtual ResourceManager ResourceManager
		{
			get { return resManager; }
		}
		public LayoutManager LayoutManager { get; }
		public AcManager AcManager { get; }
		public AbManager AbManager { get; }
		public Atmanager AtManager { get; }
		public ZoneManager ZoneManager { get; }


		public bool IsZoomed()
		{
			if (AbManager.IsZoomed())
				return true;
			if (LayoutManager.LayoutMode == LayoutMode.Contour && AtManager.Axis.IsZoomed())
				return true;
			return false;
		}

		public OverlayWindowManager OlwManager
		{
			get { return olwManager; }
		}

		public Legend Legend { get; private set; }

		public AdditionalLegend AdditionalLegend { get; private set; }
		public MarkerManager MarkerManager { get; private set; }
		public PauseManager PauseManager { get; }
		public StackManager StackManager { get; private set; }
		public WaterfallAxisManager WaterfallAxisManager { get; }
		public ColorManager ColorManager { get; }

		/// <summary>
		/// Keeps separate screen and print rectangles; the getter returns the one matching the
		/// current printing state.
		/// </summary>
		public Rectangle Bounds
		{
			get { return View.Printing ? printBounds : bounds; }

			set
			{
				// An empty size hides axes, overlay and chart and stores the rectangle without
				// layout, avoiding layout on zero area.
				if (value.Height <= 0 || value.Width <= 0)
				{
					VisualizeSubControls(false);
					emptyBounds = true;
					if (View.Printing)
						printBounds = value;
					else
						bounds = value;
					return;
				}

				// Sub-controls reappear only after an empty size, and only if the view is active
				// and the main window is visible.
				if (emptyBounds && IsActive() && !LayoutManager.MainWindowInvisible)
				{
					emptyBounds = false;
					VisualizeSubControls(true);
				}

				// While printing, only the print bounds receive the value, and the full screen
				// invalidation is skipped.
				if (View.Printing)
					printBounds = value;
				else
					bounds = value;
				// Every non-empty size triggers layout, paint data recalculation and marker
				// update, in that order.
				HashSet<IGraphManager> iManagersAlsoHavingNewLayout = new HashSet<IGraphManager>();
				LayoutManager.DoLayout(iManagersAlsoHavingNewLayout);
				CalcPaintData(null, false);
				MarkerManager.Update();
				if (!View.Printing)
					View.FullInvalidate();
			}
		}

		/// <summary>
		/// Shows or hides every value axis that has a curve, the base axes, the chart and the
		/// overlay.
		/// </summary>
		public void VisualizeSubControls(bool visible)
		{
			foreach (Curve c in AcManager.Curves)
			{
				AxisValue v = AcManager.GetValueAxis(c);
				if (v != null)
					v.Control.Visible = visible;
			}
			AbManager.Visible = visible;
			// The time axis is only visible in contour layout.
			AtManager.Axis.Control.Visible = (LayoutManager.LayoutMode == LayoutMode.Contour) & visible;
			// The overlay also stays hidden while the view is inactive or hidden.
			olwManager.Visible = visible && View.Active && !View.Hidden;
			Chart.Visible = visible;
		}

		/// <summary>
		/// Height of a horizontal axis from the axis font: height plus half the width of "]" plus 1
		/// plus the extra amount. Example: a 6×14 glyph with additionalWidth 2 gives 14 + 3 + 1 + 2
		/// = 20. Measurement errors yield 0.
		/// </summary>
		public int HorAxisHeight (Graphics g, int additionalWidth)
		{
			try
			{
				Size s = g.MeasureString("]", Res.scaledFontAxis.ActualFont).ToSize();
				return s.Height + s.Width / 2 + 1 + additionalWidth;
			}
			catch (Exception )
			{
				return 0;
			}
		}

		public void UpdateAxisPositions()
		{
			// update positions
			AbManager.UpdatePositions();
			AcManager.UpdatePositions();
			AtManager.UpdatePosition();
		}

		/// <summary>
		/// Axis placement follows the base alignment: with a horizontal base the base axes sit
		/// top/bottom and the value axes left/right, unless ApplyBaseAlignmentToValueAxis moves the
		/// value axes to the base sides. The three sibling properties apply the same rule to their
		/// side.
		/// </summary>
		public List<Axis> TopAxes
		{
			get
			{
				List<Axis> ax = new List<Axis>();
				if (LayoutManager.BaseAlign == Orientation.Horizontal)
				{
					if (LayoutManager.ApplyBaseAlignmentToValueAxis) ax.AddRange(AcManager.TopLeftAxes);
					ax.AddRange(AbManager.TopLeftAxes);
				}
				else
				{
					if (!LayoutManager.ApplyBaseAlignmentToValueAxis) ax.AddRange(AcManager.TopLeftAxes);
				}
				// In contour layout the time axis sits on a side perpendicular to the value
				// direction; here, top when the base is vertical and its preferred position is
				// TopLeft.
				if (LayoutManager.LayoutMode == LayoutMode.Contour
				    && LayoutManager.BaseAlign == Orientation.Vertical
				    && AtManager.Axis.PrefPos == Position.TopLeft)
				{
					ax = new List<Axis>(ax);
					ax.Add(AtManager.Axis);
				}

				return ax;
			}
		}

		public List<Axis> LeftAxes
		{
			get
			{
				List<Axis> ax = new List<Axis>();
				if (LayoutManager.BaseAlign == Orientation.Horizontal)
				{
					if (!LayoutManager.ApplyBaseAlignmentToValueAxis) ax.AddRange(AcManager.TopLeftAxes);
				}
				else
				{
					if (LayoutManager.ApplyBaseAlignmentToValueAxis) ax.AddRange(AcManager.TopLeftAxes);
					ax.AddRange(AbManager.TopLeftAxes);
				}
				if (LayoutManager.LayoutMode == LayoutMode.Contour
				    && LayoutManager.BaseAlign == Orientation.Horizontal
				    && AtManager.Axis.PrefPos == Position.TopLeft)
				{
					ax = new List<Axis>(ax);
					ax.Add(AtManager.Axis);
				}
				return ax;
			}
		}

		public List<Axis> RightAxes
		{
			get
			{
				List<Axis> ax = new List<Axis>();
				if (LayoutManager.BaseAlign == Orientation.Horizontal)
				{
					if (!LayoutManager.ApplyBaseAlignmentToValueAxis) ax.AddRange(AcManager.BottomRightAxes);
				}
				else
				{
					if (LayoutManager.ApplyBaseAlignmentToValueAxis) ax.AddRange(AcManager.BottomRightAxes);
					ax.AddRange(AbManager.BottomRightAxes);
				}
				if (LayoutManager.LayoutMode == LayoutMode.Contour
				    && LayoutManager.BaseAlign == Orientation.Horizontal
				    && AtManager.Axis.PrefPos == Position.BottomRight)
				{
					ax = new List<Axis>(ax);
					ax.Add(AtManager.Axis);
				}
				return ax;
			}
		}

		public List<Axis> BottomAxes
		{
			get
			{
				List<Axis> ax = new List<Axis>();
				if (LayoutManager.BaseAlign == Orientation.Horizontal)
				{
					if (LayoutManager.ApplyBaseAlignmentToValueAxis) ax.AddRange(AcManager.BottomRightAxes);
					ax.AddRange(AbManager.BottomRightAxes);
				}
				else
				{
					if (!LayoutManager.ApplyBaseAlignmentToValueAxis) ax.AddRange(AcManager.BottomRightAxes);
				}
				if (LayoutManager.LayoutMode == LayoutMode.Contour
				    && LayoutManager.BaseAlign == Orientation.Vertical
				    && AtManager.Axis.PrefPos == Position.BottomRight)
				{
					ax = new List<Axis>(ax);
					ax.Add(AtManager.Axis);
				}

				return ax;
			}
		}

		/// <summary>
		/// Axes that are not value axes are always kept; value axes only when not hidden.
		/// </summary>
		public List<Axis> TopAxesNotHidden
		{
			get
			{
				return TopAxes.FindAll(delegate (Axis axis) { return !(axis is AxisValue) || !(axis as AxisValue).Hidden; });
			}
		}

		public List<Axis> LeftAxesNotHidden
		{
			get
			{
				return LeftAxes.FindAll(delegate (Axis axis) { return !(axis is AxisValue) || !(axis as AxisValue).Hidden; });
			}
		}

		public List<Axis> RightAxesNotHidden
		{
			get
			{
				return RightAxes.FindAll(delegate (Axis axis) { return !(axis is AxisValue) || !(axis as AxisValue).Hidden; });
			}
		}

		public List<Axis> BottomAxesNotHidden
		{
			get
			{
				return BottomAxes.FindAll(delegate (Axis axis) { return !(axis is AxisValue) || !(axis as AxisValue).Hidden; });
			}
		}

		/// <summary>
		/// Common reaction to any curve change. Base unit and extremes are updated; a layout
		/// request from either, or an active zoom, triggers full layout and repaint, otherwise only
		/// the chart repaints. Slaves are notified in both cases.
		/// </summary>
		public void OnCurveChange(bool layReq, bool noZoomChanges = false)
		{
			AcManager.CheckSelectedRecord();
			ManagerUpdatedObject changed = new ManagerUpdatedObject(false);
			// The non-short-circuit | guarantees both AbManager updates run even when layReq is
			// already true.
			layReq = AbManager.UpdateUnitOfBaseAxisOnCurveChange(AcManager.CreateSettings(), changed, View.GetMainAdvanceSignalUnit()) | layReq;
			layReq = AbManager.UpdateBaseExtremes(false) | layReq;
			// An active zoom is cleared on curve changes unless the caller asks to keep it.
			if (!noZoomChanges && IsZoomed())
			{
				layReq = true;
				ZoomClear(false);
			}
			if (layReq)
			{
				HashSet<IGraphManager> iManagersAlsoHavingNewLayout = new HashSet<IGraphManager>();
				LayoutManager.DoLayout(iManagersAlsoHavingNewLayout);
				MarkerManager.Update();
				CalcPaintData(null, false);
				Invalidate();
				View.Invalidate(iManagersAlsoHavingNewLayout);
			}
			else
			{
				Chart.Invalidate();
			}
			Legend.Update();
			changed.AcManager = true;
			changed.AbManager = true;
			changed.MarkerManager = true;
			View.ManagerUpdated(changed);
		}

		public void OnCurveAdded(bool layReq, bool noZoomChanges = false)
		{
			// The first curve activates the view.
			if (AcManager.Curves.Count == 1)
				View.Active = true;
			AcManager.UpdateSynchronizationCurve();
			OnCurveChange(layReq, noZoomChanges);
			MarkerManager.SyncMarkersWithServer();
		}

		public void OnCurveRemoved(bool layReq, bool noZoomChanges = false)
		{
			// Deactivation is tied to the last value axis disappearing.
			if (AcManager.ValueAxes.Count == 0)
				View.Active = false;
			AcManager.UpdateSynchronizationCurve();
			OnCurveChange(layReq, noZoomChanges);
			MarkerManager.RemoveOldLinkedMarkers();
		}

		/// <summary>
		/// Recomputes paint data for all curves, or only for the curves on the given value axis;
		/// any other axis type also means all curves.
		/// </summary>
		public void CalcPaintData(Axis axis, bool bReuseResults)
		{
			List<Curve> curves;
			AxisValue vAxis = axis as AxisValue;
			if (vAxis == null)
				curves = AcManager.Curves;
			else
				curves = AcManager.GetCurves(vAxis);
			foreach (Curve c in curves)
			{
				bool applyBandColorToMainWindow = View.AllSlavesManager.SpectrumManager.ShouldApplyBandColorToMainWindow(c.GetCurveId());
				c.CalcPaintData(applyBandColorToMainWindow, bReuseResults);
			}
		}

		public void Invalidate()
		{
			foreach (Axis a in AbManager.Axes)
				a.Control.Invalidate();
			foreach (AxisValue v in AcManager.ValueAxes)
				v.Control.Invalidate();
			AtManager.Axis.Control.Invalidate();
			Chart.Invalidate();
			Legend.Update();
		}

		/// <summary>
		/// Invalidates the axes running along the given orientation (base axes if it is the base
		/// alignment, value axes otherwise) plus the chart.
		/// </summary>
		public void Invalidate(Orientation align)
		{
			if (LayoutManager.BaseAlign == align)
			{
				foreach (Axis a in AbManager.Axes)
					a.Control.Invalidate();
			}
			else
			{
				foreach (AxisValue v in AcManager.ValueAxes)
					v.Control.Invalidate();
			}
			Chart.Invalidate();
		}

		public void Invalidate(HashSet<IGraphManager> managersToInvalidate)
		{
			View.Invalidate(managersToInvalidate);
		}

		public bool Paused { get; private set; }

		public void Pause()
		{
			Paused = true;
			View.UpdatePausePlayButtons();
		}

		/// <summary>
		/// Leaves the paused state and refreshes everything that was frozen; returns without
		/// changing Paused if the view is disposed.
		/// </summary>
		public void UnPause(bool doReqCalc = true)
		{
			if (View.DisposedOrDisposing())
			{
				return;
			}
			if (Paused)
			{
				if (!View.OfflineHost)
				{
					using (Graphics gfx = View.CreateGraphics())
					{
						// Layout is suspended on the view and each child while axes, paint data,
						// markers and slaves are refreshed, then resumed once at the end.
						View.SuspendLayout();
						foreach (Control c in View.Controls)
						{
							c.SuspendLayout();
						}

						bool dummy1;
						bool dummy2;
						AbManager.UpdateFactorAxes(gfx, out dummy1, out dummy2);
						foreach (Curve c in AcManager.Curves)
							c.UnPause(zAdvanceList.Contains(c));
						CalcPaintData(null, false);
						MarkerManager.Update();
						View.AllSlavesManager.SourcePaintDataUpdated(AcManager.GetAllCurveIds(), false, true, true);
						View.AllSlavesManager.FrequencyMarkerMoved(false);
						// The full layout of all managers only runs when requested.
						if (doReqCalc)
						{
							View.DoLayoutAllManagers();
							View.ResetLeftWidth();
						}
						Invalidate();
						View.AllSlavesManager.Invalidate();

						foreach (Control c in View.Controls)
						{
							c.ResumeLayout();
						}
						View.ResumeLayout();
					}
				}
				else
				{
					// An offline host recomputes results instead of refreshing on screen.
					View.RefreshResultsAfterPause();
				}
			}
			// Cleared and buttons updated even when not paused before.
			Paused = false;
			View.UpdatePausePlayButtons();
		}

		/// <summary>
		/// Feeds pending data into each curve. Unsynchronised or single-curve views simply append.
		/// With plane synchronisation, a curve's first data in a round adds a new plane and joins
		/// zAdvanceList; more data before the round ends replaces that newest plane. Example with
		/// two curves: A gets data twice before B, so A's second block replaces; when B arrives the
		/// list holds two entries and the tick clears it.
		/// </summary>
		private void ProcessNewData(List<Curve> newDataCurves, List<bool> newDataCalc)
		{
			if (generalSettings.synchronizePlanes == 0 || AcManager.Curves.Count == 1)
			{
				// The bound on both lists protects against unequal lengths.
				for (int i = 0; i < newDataCurves.Count && i < newDataCalc.Count; i++)
				{
					Curve c = newDataCurves[i];
					bool applyBandColorToMainWindow = View.AllSlavesManager.SpectrumManager.ShouldApplyBandColorToMainWindow(c.GetCurveId());
					c.AddNewData(newDataCalc[i], applyBandColorToMainWindow);
				}
			}
			else
			{
				for (int i = 0; i < newDataCurves.Count && i < newDataCalc.Count; i++)
				{
					Curve c = newDataCurves[i];
					bool applyBandColorToMainWindow = View.AllSlavesManager.SpectrumManager.ShouldApplyBandColorToMainWindow(c.GetCurveId());
					if (zAdvanceList.Contains(c))
						c.ReplaceNewestData(newDataCalc[i], applyBandColorToMainWindow);
					else
					{
						zAdvanceList.Add(c);
						c.AddNewestData(newDataCalc[i], applyBandColorToMainWindow);
					}
				}
			}
		}

		/// <summary>
		/// Periodic data pump. Stops the timer, collects curves with new data, hands it over, and
		/// when not paused rescales dynamic axes, relayouts what changed, updates observers,
		/// markers, legends and slaves, and repaints, then restarts the timer.
		/// </summary>
		void tAdvance_Tick(object sender, EventArgs e)
		{
			tAdvance.Stop();

			// Returning here leaves the timer stopped, so a disposed view receives no further
			// ticks.
			if (View.DisposedOrDisposing())
			{
				return;
			}

			List<Curve> newDataCurves = AcManager.Curves.FindAll(delegate (Curve c) { return c.HasNewData(); });
			// One flag per new-data curve, all false.
			List<bool> newDataCalc = new List<bool>(newDataCurves.Count);
			if (newDataCurves.Count > 0)
			{
				foreach (Curve c in newDataCurves)
				{
					newDataCalc.Add(false);
				}
				ProcessNewData(newDataCurves, newDataCalc);

				// While paused the data is still stored and the synchronised round still
				// completes, but nothing is rescaled or redrawn; UnPause does that.
				if (Paused)
				{
					if (zAdvanceList.Count == AcManager.Curves.Count)
						zAdvanceList.Clear();
				}
				else
				{
					//Data has to be advanced once every tAdvance cycle, until full replacement
					//for each curve, we need the valueAxis
					//and we have to check if it is autoscaled dynamic
					bool baseExtremesChanged = false;
					bool valueExtremesChanged = false;
					List<AxisValue> valueExtremesChangedList = new List<AxisValue>(AcManager.ValueAxes.Count);
					using (Graphics gfx = View.CreateGraphics())
					{
						// The base extremes are only updated for a dynamic manual base scale.
						if (AbManager.IsManualScale && AbManager.ManualMinMax.IsDynamic)
							baseExtremesChanged = AbManager.UpdateBaseExtremes(false);

						bool dummy;
						bool unitChanged;
						AbManager.UpdateFactorAxes(gfx, out dummy, out unitChanged);

						foreach (Curve c in newDataCurves)
						{
							AxisValue yAx = AcManager.GetValueAxis(c);
							// A value axis counts as changed either through a dynamic manual scale
							// that succeeds, or otherwise through a successful dynamic autoscale
							// with the current time; if neither applies the axis is skipped.
							if (yAx.Mode != ScalingMode.Manual || !yAx.ManualMinMax.IsDynamic || !yAx.ManualScale(true))
							{
								if (!yAx.DynAutoScale(DateTime.Now.Ticks))
									continue;
							}
							valueExtremesChanged = yAx.Layout.DoLayout(gfx) | valueExtremesChanged;
							yAx.Control.Invalidate();
							valueExtremesChangedList.Add(yAx);
						}

						bool contourMode = LayoutManager.LayoutMode == LayoutMode.Contour;
						// A time axis rescale changes both the units and the extremes.
						if (AtManager.Axis.DynamicAutoscale && AtManager.AutoScale())
						{
							unitChanged = true; //change layout with time extremes
							valueExtremesChanged = true; //as well
						}
						bool isTimeScale = AtManager.Axis.CurrentAxisTimeType == AxisTimeType.Timestamps;
						// In contour layout with a non-timestamp time axis the plane spacing moves
						// with each new plane, so the base orientation is relaid out every tick.
						if (contourMode && !isTimeScale)
						{
							unitChanged = true; //plane distance change affects base axis
						}
						// Both changes need a full layout, a unit change alone relays out the
						// value orientation, and extremes alone the base orientation.
						if (unitChanged && valueExtremesChanged)
						{
							LayoutManager.DoLayout(gfx, new HashSet<IGraphManager>());
						}
						else if (unitChanged)
						{
							LayoutManager.DoLayout(gfx, LayoutManager.ValueAlign, new HashSet<IGraphManager>());
						}
						else if (valueExtremesChanged)
						{
							LayoutManager.DoLayout(gfx, LayoutManager.BaseAlign, new HashSet<IGraphManager>());//Refreshes the Precision, as the base axis is only updated when this layout was not performed due to the value axis change
						}
					}

					// Ends the synchronised round once every curve has added its newest plane.
					if (zAdvanceList.Count == AcManager.Curves.Count)
						zAdvanceList.Clear();
					// Observers get, per curve, the curve data at index PlaneCountSetting − 1 with
					// marker values, input mode and the current value scale range.
					if (View.HasObservers())
					{
						foreach (Curve c in newDataCurves)
						{
							ObserverData item = new ObserverData();
							c.FillObserverData(item);
							MarkerManager.FillObserverData(item, c.GetCurveData(LayoutManager.PlaneCountSetting - 1));
							item.inputMode = (InputMode)c.InputMode;
							var s = AcManager.GetValueAxis(c).Scale;
							item.yMin = s.Min;
							item.yMax = s.Max;
							View.FireObserverResult(item);
						}
					}
					if (MarkerManager.InteractiveMarkerEnabled || MarkerManager.StaticMarkersEnabled)
					{
						MarkerManager.Update();
						if (MarkerManager.SomeMarkerDependsOnSpeedOrDynamicSidebandOffset)
							View.AllSlavesManager.FrequencyMarkerMoved(true);
					}
					AdditionalLegend?.Update();
					List<Guid> curveIds = new List<Guid>();
					foreach (Curve c in newDataCurves)
						curveIds.Add(c.GetCurveId());
					View.MainPaintDataUpdated(curveIds, true, true, false);
					// Cursor checking after painting is only requested when some curve had new
					// data.
					if (curveIds.Count > 0)
						Chart.CheckCursorAfterPainting = true;
					// Cached results are reused only when no value axis changed in this tick.
					CalcPaintData(null, valueExtremesChangedList.Count == 0);
					View.AllSlavesManager.CalcPaintDataInSlaves();
					WaterfallAxisManager.Update();
					View.FullInvalidate();
				}
			}
			tAdvance.Start();
		}

		public bool DragAllowed
		{
			get { return (dragStrings.Count > 0); }
		}

		public bool AllowChangeSignals
		{
			get
			{
				// Signals can be changed in an unlocked view, or in a locked one when the
				// interaction settings allow it.
				if (!View.Locked || UserInteractionSettings.AllowChangeSignals)
					return true;
				else
					return false;
			}
		}

		public string[] DragStrings
		{
			// Both directions copy, so callers cannot change the internal list through the array.
			get { return dragStrings.ToArray(); }
			set { dragStrings = new List<string>(value); }
		}

		public void RemoveInvalidDragIds(List<string> ids)
		{
			// Iterates backwards so RemoveAt does not skip the next element.
			for (int i = ids.Count - 1; i >= 0; i--)
			{
				if (!IsValidDragId(ids[i]))
					ids.RemoveAt(i);
			}
		}

		/// <summary>
		/// Accepts PV and PA channels only in FFT mode, and IN channels only when the Inspectra
		/// info provider exists and the channel's cycle-module type matches cycle mode. Empty or
		/// null ids are rejected. Example: an IN id of a cycle module is accepted in a cycle view
		/// but refused in an FFT view.
		/// </summary>
		public bool IsValidDragId(string id)
		{
			if (string.IsNullOrEmpty(id))
				return false;
			var type = View.ChannelParser.GetChannelType(id);
			if (View.Mode == FFTView.ViewMode.FFT && (type == qualelia.Client.Data.ChannelType.PV || type == qualelia.Client.Data.ChannelType.PA))
				return true;
			if (type == qualelia.Client.Data.ChannelType.IN)
			{
				qualelia.Client.Data.IInspectraInfoProvider inv = View.ViewHost3.GetService(typeof(qualelia.Client.Data.IInspectraInfoProvider)) as qualelia.Client.Data.IInspectraInfoProvider;
				if (inv == null)
					return false;
				if (inv.IsInCycleModuleType(id) != (View.Mode == FFTView.ViewMode.Cycle))
					return false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Replaces the drag ids with the valid subset; always returns false.
		/// </summary>
		public bool SetDragStrings(string[] ids)
		{
			List<string> newDragStrings = new List<string>(ids);
			RemoveInvalidDragIds(newDragStrings);
			if (dragStrings == null)
				dragStrings = new List<string>();
			else
				dragStrings.Clear();
			dragStrings.AddRange(newDragStrings);
			return false;
		}

		/// <summary>
		/// Reads drag ids from the first present source, in priority order: legend drag object,
		/// Inspectra channel object, channel object, then the clipboard. The result is true only
		/// when at least one valid id was stored.
		/// </summary>
		private bool SetDragStrings(IDataObject dataObject)
		{
			bool effectSet = false;
			if (dragStrings == null)
				dragStrings = new List<string>();
			else
				dragStrings.Clear();
			qualelia.Client.View.ChannelDragObject co = (qualelia.Client.View.ChannelDragObject)dataObject.GetData(typeof(qualelia.Client.View.ChannelDragObject));
			qualelia.Client.View.InspectraChannelDragObject ico = (qualelia.Client.View.InspectraChannelDragObject)dataObject.GetData(typeof(qualelia.Client.View.InspectraChannelDragObject));
			LegendDragObject ldo = (LegendDragObject)dataObject.GetData(typeof(LegendDragObject));
			if (ldo != null && !string.IsNullOrEmpty(ldo.Id) && IsValidDragId(ldo.Id))
			{
				if (IsValidDragId(ldo.Id))
				{
					dragStrings.Add(ldo.Id);
					effectSet = true;
				}
			}
			else if (ico != null && ico.Ids != null && ico.Ids.Length > 0)
			{
				List<string> addiontalIds = new List<string>(ico.Ids);
				RemoveInvalidDragIds(addiontalIds);
				dragStrings.AddRange(addiontalIds);
				effectSet = dragStrings.Count > 0;
			}
			else if (co != null && co.Ids != null && co.Ids.Length > 0)
			{
				List<string> addiontalIds = new List<string>(co.Ids);
				RemoveInvalidDragIds(addiontalIds);
				dragStrings.AddRange(addiontalIds);
				effectSet = dragStrings.Count > 0;
			}
			else
			{
				string channelId = View.GetChannelIdFromClipboard(dataObject);
				if (IsValidDragId(channelId))
				{
					dragStrings.Add(channelId);
					effectSet = true;
				}
			}
			return effectSet;
		}

		public void SetDragStrings(DragEventArgs drgevent)
		{
			SetDragStrings(drgevent, drgevent.AllowedEffect);
		}

		public void SetDragStrings(DragEventArgs drgevent, DragDropEffects resultingEffects)
		{
			// The drop effect is granted only when ids were found, signal changes are allowed and
			// at least one id remains.
			if (SetDragStrings(drgevent.Data) && AllowChangeSignals && DragAllowed)
			{
				drgevent.Effect = resultingEffects;
			}
			else
			{
				drgevent.Effect = DragDropEffects.None;
			}
		}

		public void SetDragStringCopy(DragEventArgs drgevent)
		{
			SetDragStrings(drgevent, DragDropEffects.Copy);
		}

		public void SetDragStringMove(DragEventArgs drgevent)
		{
			SetDragStrings(drgevent, DragDropEffects.Move);
		}

		/// <summary>
		/// Adds one curve per drag id, or with bReplace reassigns existing curves in order to the
		/// dropped channels. Curves that could not be added are absent from the result.
		/// </summary>
		public List<ICurve> DropCurve(Axis axis, int index, bool bSameAxisIfAxisIsNull = false, bool bReplace = false)
		{
			AxisValue vAxis = axis as AxisValue;
			List<ICurve> curves = new List<ICurve>();
			var actions = new SettingsActions(false, false);
			for (int i = 0; i < dragStrings.Count; i++)
			{
				string id = dragStrings[i];
				if (i >= AcManager.Curves.Count)
					bReplace = false; //only replace together with curve existing
				if (!bReplace)
				{
					if (View.ChannelParser.GetChannelType(id) == qualelia.Client.Data.ChannelType.IN)
					{
						bool isCorp;
						// IN ids become curves on their default advance signal; when none is found
						// the id is skipped.
						string defaultAdvance = View.RetrieveInfoFromInspectraId(id, out isCorp);
						if (defaultAdvance != null)
						{
							ICurve c = AcManager.AddCurve(defaultAdvance, "", id, false, vAxis, index);
							if (c != null)
								curves.Add(c);
							// A non-negative index advances after each added curve, so several
							// dropped curves keep their drag order; a negative index is passed
							// unchanged.
							if (index >= 0)
								index++;
						}
					}
					else
					{
						ICurve c = AcManager.AddCurve(id, "", "", false, vAxis, index);
						if (c != null)
							curves.Add(c);
						if (index >= 0)
							index++;
					}
					// With bSameAxisIfAxisIsNull and no target axis, the last value axis (normally
					// the one just created) receives the following curves.
					if (vAxis == null && bSameAxisIfAxisIsNull && AcManager.ValueAxes.Count > 0)
						vAxis = AcManager.ValueAxes[AcManager.ValueAxes.Count - 1];
				}
				else
				{
					// Replacement keeps curve i and changes only its data and Inspectra ids
					// through its own settings.
					var curve = AcManager.Curves[i];
					CurveSettings cs = curve.CreateSettings();
					if (View.ChannelParser.GetChannelType(id) == qualelia.Client.Data.ChannelType.IN)
					{
						bool isCorp;
						string defaultAdvance = View.RetrieveInfoFromInspectraId(id, out isCorp);
						if (defaultAdvance != null)
						{
							cs.InspectraId = id;
							cs.DataId = defaultAdvance;
						}
					}
					else
					{
						cs.DataId = id;
					}
					curve.ApplySettings(cs, actions, true);
				}
			}
			// Collected actions from all replacements run once at the end.
			PerformActions(actions);
			return curves;
		}

		public IMouseWheelHandler MouseWheelHandler { get; set; }

		public virtual void HandleMouseWheel(int delta)
		{
			if (MouseWheelHandler != null)
				MouseWheelHandler.HandleMouseWheel(delta);
		}

		/// <summary>
		/// Ends a wheel gesture after 300 ms without notches so the next notch starts fresh.
		/// </summary>
		private void mousewheelHandlerTimer_Tick(object sender, EventArgs e)
		{
			mousewheelHandlerTimer.Stop();
			keyStepMouseWheel.Reset();
			mouseWheelControlPressed = false;
			mouseWheelUp = false;
			mouseWheelDown = false;
		}

		/// <summary>
		/// Each wheel handler stops the reset timer, re-arms the wheel stepper when direction or
		/// Ctrl state differs from the previous notch, adds one step and restarts the timer. Shift
		/// held at re-arm time selects the variant of the step handler and the matching keyStep
		/// mode.
		/// </summary>
		public void MouseWheelUpWithControl()
		{
			mousewheelHandlerTimer.Stop();

			if (!mouseWheelControlPressed || mouseWheelDown || !mouseWheelUp)
			{
				if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
				{
					keyStep.Mode = KEY_MEDIUM_STEP_BACK;
					keyStepMouseWheel.ResetAndAddHandler(KeyRightWithShift, 0);
				}
				else 
				{
					keyStep.Mode = KEY_ABS_STEP_BACK;
					keyStepMouseWheel.ResetAndAddHandler(KeyRightWithoutShift, 0);
				}
			}

			keyStepMouseWheel.Increase();

			mousewheelHandlerTimer.Start();
			mouseWheelControlPressed = true;
			mouseWheelUp = true;
			mouseWheelDown = false;
		}

		public void MouseWheelUpWithoutControl()
		{
			mousewheelHandlerTimer.Stop();

			if ((mouseWheelControlPressed) || (mouseWheelDown) || (!mouseWheelUp))
			{
				if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
				{
					keyStep.Mode = KEY_MEDIUM_STEP_DOWN;
					keyStepMouseWheel.ResetAndAddHandler(KeyUpWithoutShift, 0);
				}
				else
				{
					keyStep.Mode = KEY_ABS_STEP_DOWN;
					keyStepMouseWheel.ResetAndAddHandler(KeyUpWithShift, 0);
				}
			}

			keyStepMouseWheel.Increase();

			mousewheelHandlerTimer.Start();
			mouseWheelControlPressed = false;
			mouseWheelUp = true;
			mouseWheelDown = false;
		}

		public void MouseWheelDownWithControl()
		{
			mousewheelHandlerTimer.Stop();

			if ((!mouseWheelControlPressed) || (mouseWheelUp) || (!mouseWheelDown))
			{
				if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
				{
					keyStepMouseWheel.ResetAndAddHandler(KeyLeftWithShift, 0);
					keyStep.Mode = KEY_MEDIUM_STEP_LEFT;
				}
				else
				{
					keyStepMouseWheel.ResetAndAddHandler(KeyLeftWithoutShift, 0);
					keyStep.Mode = KEY_ABS_STEP_LEFT;
				}
			}

			keyStepMouseWheel.Increase();

			mousewheelHandlerTimer.Start();
			mouseWheelControlPressed = true;
			mouseWheelUp = false;
			mouseWheelDown = true;
		}

		public void MouseWheelDownWithoutControl()
		{
			mousewheelHandlerTimer.Stop();

			if ((mouseWheelControlPressed) || (mouseWheelUp) || (!mouseWheelDown))
			{
				if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
				{
					keyStep.Mode = KEY_MEDIUM_STEP_FORWARD;
					keyStepMouseWheel.ResetAndAddHandler(KeyDownWithShift, 0);
				}
				else
				{
					keyStep.Mode = KEY_ABS_STEP_FORWARD;
					keyStepMouseWheel.ResetAndAddHandler(KeyDownWithoutShift, 0);
				}
			}

			keyStepMouseWheel.Increase();

			mousewheelHandlerTimer.Start();
			mouseWheelControlPressed = false;
			mouseWheelUp = false;
			mouseWheelDown = true;
		}

		/// <summary>
		/// Up moves the selected record down by the step size and Down moves it up; with and
		/// without Shift the action is identical, only the step size passed by the stepper differs.
		/// </summary>
		public void KeyUpWithoutShift(int stepsize)
		{
			AcManager.DecreaseSelectedRecord(stepsize);
			Invalidate();
		}

		public void KeyUpWithShift(int stepsize)
		{
			AcManager.DecreaseSelectedRecord(stepsize);
			Invalidate();
		}

		public void KeyDownWithoutShift(int stepsize)
		{
			AcManager.IncreaseSelectedRecord(stepsize);
			Invalidate();
		}

		public void KeyDownWithShift(int stepsize)
		{
			AcManager.IncreaseSelectedRecord(stepsize);
			Invalidate();
		}

		public void KeyLeftWithoutShift(int stepsize)
		{
			// Holding Ctrl passes 1 as the last argument to the marker move, instead of 0.
			bool toPeak = (Control.ModifierKeys & Keys.Control) == Keys.Control;
			MarkerManager.MoveInteractiveMarkerUpOrDown(false, stepsize, false, toPeak ? 1 : 0);
			View.AllSlavesManager.FrequencyMarkerMoved(false);
			return;
		}

		public void KeyLeftWithShift(int stepsize)
		{
			MarkerManager.MoveInteractiveMarkerUpOrDown(false, stepsize, false, 0);
			View.AllSlavesManager.FrequencyMarkerMoved(false);
			return;
		}

		public void KeyRightWithoutShift(int stepsize)
		{
			bool toPeak = (Control.ModifierKeys & Keys.Control) == Keys.Control;
			MarkerManager.MoveInteractiveMarkerUpOrDown(true, stepsize, false, toPeak ? 1 : 0);
			View.AllSlavesManager.FrequencyMarkerMoved(false);
			return;
		}

		public void KeyRightWithShift(int stepsize)
		{
			MarkerManager.MoveInteractiveMarkerUpOrDown(true, stepsize, false, 0);
			View.AllSlavesManager.FrequencyMarkerMoved(false);
		}

		/// <summary>
		/// Starts or adjusts held-key stepping. Without Shift a key arms its absolute-step handler
		/// unless the same mode is already running, so keyboard auto-repeat does not reset the
		/// stepper. Shift while the absolute mode runs changes the step size in place; otherwise it
		/// arms the medium-step handler. Handled keys return true even when their feature is
		/// inactive.
		/// </summary>
		public bool ProcessKeyDown(Keys keys)
		{
			bool modifier = Control.ModifierKeys != Keys.None;
			bool shift = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
			// Medium record step is one twentieth of the plane count, integer-divided: 100 planes
			// give 5, fewer than 20 give 0. Marker moves use a fixed medium step of 3.
			int rapidStep = LayoutManager.PlaneCountSetting / 20;
			int smallStep = 3;
			switch (keys)
			{
				case Keys.Up:
					// Record stepping with Up/Down is disabled in waterfall layout.
					if (LayoutManager.LayoutMode != LayoutMode.Waterfall)
					{
						if (!shift)
						{
							if ((!keyStep.timer.Enabled) || ((keyStep.Mode != KEY_ABS_STEP_DOWN) && (keyStep.timer.Enabled)))
							{
								keyStep.Mode = KEY_ABS_STEP_DOWN;
								keyStep.ResetAndAddHandler(KeyUpWithoutShift, 0);
							}
						}
						else
						{
							if ((keyStep.Mode == KEY_ABS_STEP_DOWN) && (keyStep.timer.Enabled))
							{
								keyStep.Mode = KEY_MEDIUM_STEP_DOWN;
								keyStep.ChangeStaticStepSize(rapidStep, this.numberOfStepsFromShiftToNormal);
							}
							else
							{
								if ((!keyStep.timer.Enabled) || ((keyStep.Mode != KEY_MEDIUM_STEP_DOWN) && (keyStep.timer.Enabled)))
								{
									keyStep.Mode = KEY_MEDIUM_STEP_DOWN;
									keyStep.ResetAndAddHandler(KeyUpWithShift, rapidStep);
								}
							}
						}
					}
					return true;

				case Keys.Down:
					if (LayoutManager.LayoutMode != LayoutMode.Waterfall)
					{
						if (!shift)
						{
							if ((!keyStep.timer.Enabled) || ((keyStep.Mode != KEY_ABS_STEP_FORWARD) && (keyStep.timer.Enabled)))
							{
								keyStep.Mode = KEY_ABS_STEP_FORWARD;
								keyStep.ResetAndAddHandler(KeyDownWithoutShift, 0);
							}
						}
						else
						{
							if ((keyStep.Mode == KEY_ABS_STEP_FORWARD) && (keyStep.timer.Enabled))
							{
								keyStep.Mode = KEY_MEDIUM_STEP_FORWARD;
								keyStep.ChangeStaticStepSize(rapidStep, this.numberOfStepsFromShiftToNormal);
							}
							else
							{
								if ((!keyStep.timer.Enabled) || ((keyStep.Mode != KEY_MEDIUM_STEP_FORWARD) && (keyStep.timer.Enabled)))
								{
									keyStep.Mode = KEY_MEDIUM_STEP_FORWARD;
									keyStep.ResetAndAddHandler(KeyDownWithShift, rapidStep);
								}
							}
						}
					}
					return true;

				case Keys.Right:
				case Keys.R:
					// R and L act like the Right and Left arrows and only while the interactive
					// marker is enabled.
					if (MarkerManager.InteractiveMarkerEnabled)
					{
						if (!shift)
						{
							if ((!keyStep.timer.Enabled) || ((keyStep.Mode != KEY_ABS_STEP_BACK) && (keyStep.timer.Enabled)))
							{
								keyStep.Mode = KEY_ABS_STEP_BACK;
								keyStep.ResetAndAddHandler(KeyRightWithoutShift, 0);
							}
						}
						else
						{
							if ((keyStep.Mode == KEY_ABS_STEP_BACK) && (keyStep.timer.Enabled))
							{
								keyStep.Mode = KEY_MEDIUM_STEP_BACK;
								keyStep.ChangeStaticStepSize(smallStep, this.numberOfStepsFromShiftToNormal);
							}
							else
							{
								if ((!keyStep.timer.Enabled) || ((keyStep.Mode != KEY_MEDIUM_STEP_BACK) && (keyStep.timer.Enabled)))
								{
									keyStep.Mode = KEY_MEDIUM_STEP_BACK;
									keyStep.ResetAndAddHandler(KeyRightWithShift, smallStep);
								}
							}
						}
					}
					return true;

				case Keys.Left:
				case Keys.L:
					if (MarkerManager.InteractiveMarkerEnabled)
					{
						if (!shift)
						{
							if ((!keyStep.timer.Enabled) || ((keyStep.Mode != KEY_ABS_STEP_LEFT) && (keyStep.timer.Enabled)))
							{
								keyStep.Mode = KEY_ABS_STEP_LEFT;
								keyStep.ResetAndAddHandler(KeyLeftWithoutShift, 0);
							}
						}
						else
						{
							if ((keyStep.Mode == KEY_ABS_STEP_LEFT) && (keyStep.timer.Enabled))
							{
								keyStep.Mode = KEY_MEDIUM_STEP_LEFT;
								keyStep.ChangeStaticStepSize(smallStep, this.numberOfStepsFromShiftToNormal);
							}
							else
							{
								if ((!keyStep.timer.Enabled) || ((keyStep.Mode != KEY_MEDIUM_STEP_LEFT) && (keyStep.timer.Enabled)))
								{
									keyStep.Mode = KEY_MEDIUM_STEP_LEFT;
									keyStep.ResetAndAddHandler(KeyLeftWithShift, smallStep);
								}
							}
						}
					}
					return true;

				case Keys.P:
					// P with any modifier is left to other handlers.
					if (modifier)
						return false;
					if (MarkerManager.InteractiveMarkerEnabled)
					{
						MarkerManager.InteractiveMarkerGoToNearestPeak(false);
						View.AllSlavesManager.FrequencyMarkerMoved(false);
					}
					return true;
			}
			return false;
		}

		public void DeleteDown()
		{
			Chart.OnDeleteDown();
		}

		public void StopKeyStepTimers()
		{
			keyStep.Reset();
		}

		/// <summary>
		/// Releasing a stepping key stops the stepper. Releasing Shift during stepping switches any
		/// medium mode back to its absolute mode with step size 0 and the non-Shift handler,
		/// without restarting the timer. F3, F4 and F5 run zoom undo, zoom clear and autoscale-all.
		/// </summary>
		public bool ProcessKeyUp(Keys keys)
		{
			switch (keys)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Right:
				case Keys.Left:
				case Keys.R:
				case Keys.L:
					keyStep.Reset();
					return true;

				case Keys.ShiftKey:

					// Only keyStep's mode is switched here, even when only the wheel stepper's
					// timer is running.
					if ((keyStep.timer.Enabled) || (keyStepMouseWheel.timer.Enabled))
					{
						if (keyStep.Mode == KEY_MEDIUM_STEP_DOWN)
						{
							keyStep.Mode = KEY_ABS_STEP_DOWN;
							keyStep.ChangeStaticStepSize(0, this.numberOfStepsFromShiftToNormal);
							keyStep.ChangeHandlerWithoutReset(KeyUpWithoutShift);

						}
						if (keyStep.Mode == KEY_MEDIUM_STEP_FORWARD)
						{
							keyStep.Mode = KEY_ABS_STEP_FORWARD;
							keyStep.ChangeStaticStepSize(0, this.numberOfStepsFromShiftToNormal);
							keyStep.ChangeHandlerWithoutReset(KeyDownWithoutShift);
						}
						if (keyStep.Mode == KEY_MEDIUM_STEP_BACK)
						{
							keyStep.Mode = KEY_ABS_STEP_BACK;
							keyStep.ChangeStaticStepSize(0, this.numberOfStepsFromShiftToNormal);
							keyStep.ChangeHandlerWithoutReset(KeyRightWithoutShift);
						}
						if (keyStep.Mode == KEY_MEDIUM_STEP_LEFT)
						{
							keyStep.Mode = KEY_ABS_STEP_LEFT;
							keyStep.ChangeStaticStepSize(0, this.numberOfStepsFromShiftToNormal);
							keyStep.ChangeHandlerWithoutReset(KeyLeftWithoutShift);
						}
					}
					return true;

				case Keys.F3:
					View.BtnZoomUndoClick(this, EventArgs.Empty);
					return true;

				case Keys.F4:
					View.BtnZoomClearClick(this, EventArgs.Empty);
					return true;

				case Keys.F5:
					View.BtnAutoScaleAllClick(this, EventArgs.Empty);
					return true;
			}
			return false;
		}

		/// <summary>
		/// Setting true clears cached resources, keeps a clone of the screen settings and modifies
		/// the live settings for printing; setting false disposes the print settings and restores
		/// the clone. False without an earlier true does nothing.
		/// </summary>
		public bool UsePrintResources
		{
			set
			{
				if (value)
				{
					resManager.Clear();
					resBackup = resSettings.Clone();
					resSettings.ApplyPrintSettings(PrintSettings);
					resManager.AllowTransParant = resSettings.allowTransparant;
				}
				else
				{
					if (resBackup != null)
					{
						resManager.Clear();
						resSettings.Dispose();
						resSettings = resBackup;
						resManager.AllowTransParant = resSettings.allowTransparant;
						resBackup = null;
					}
				}
			}
		}

		/// <summary>
		/// Lays out with the printer graphics, then paints axes, legend and chart onto it; skipped
		/// entirely when the chart has no area.
		/// </summary>
		public void Print(Graphics gfx)
		{
			HashSet<IGraphManager> layoutManagers = new HashSet<IGraphManager>();
			LayoutManager.DoLayout(gfx, layoutManagers);

			if (Chart.Width > 0 && Chart.Height > 0)
			{
				foreach (Axis axis in TopAxes)
					axis.Layout.Paint(gfx, axis.Control.ClientRectangle);
				foreach (Axis axis in LeftAxes)
					axis.Layout.Paint(gfx, axis.Control.ClientRectangle);
				foreach (Axis axis in RightAxes)
					axis.Layout.Paint(gfx, axis.Control.ClientRectangle);
				foreach (Axis axis in BottomAxes)
					axis.Layout.Paint(gfx, axis.Control.ClientRectangle);

				Legend.Update(gfx);

				CalcPaintData(null, false);
				MarkerManager.Update(gfx);

				// The graphics state, clip and transform are saved because the chart is painted in
				// chart-local coordinates with a clip; all three are restored so the caller's
				// graphics are unchanged.
				System.Drawing.Drawing2D.GraphicsState save = gfx.Save();
				Region clip = gfx.Clip.Clone();
				System.Drawing.Drawing2D.Matrix transform = gfx.Transform.Clone();

				gfx.SetClip(Chart.ClientRectangle);
				gfx.TranslateTransform(Chart.ClientRectangle.X, Chart.ClientRectangle.Y);
				Chart.DoPaint(gfx);

				if (Legend.Visible)
				{
					Legend.DoPaint(gfx, Legend.InnerBounds, Legend.Bounds);
				}
				// Markers are painted here only when they use the overlay, as the overlay window
				// is not part of the chart paint.
				if ((MarkerManager.InteractiveMarkerEnabled) || (MarkerManager.StaticMarkersEnabled))
				{
					if (MarkerManager.UseOverlay)
					{
						MarkerManager.PaintMarkers(gfx);
					}
				}
				StackManager?.OnPaint(gfx);
				gfx.Transform = transform;
				gfx.Clip = clip;
				gfx.Restore(save);
			}
		}


		public qualelia.View.Utility.CustomPrintControlChild GetPrintControl()
		{
			return View;
		}

		public void ResetAllData()
		{
			AcManager.ResetPaintData();
			MarkerManager.ClearAllCurveDependentValues();
		}

		/// <summary>
		/// True when any requested axis kind allows manual scaling; the time check uses the time
		/// axis in contour layout and the waterfall axis in waterfall layout.
		/// </summary>
		public bool CanDoManualScale(bool bHor, bool bVer, bool bTime)
		{
			if (bVer)
			{
				foreach (AxisValue v in AcManager.ValueAxes)
				{
					if (v.CanManualScale())
						return true;
				}
			}
			if (bHor && AbManager.BaseAxis.CanManualScale(AbManager))
				return true;

			if (bTime)
			{
				if (LayoutManager.LayoutMode == LayoutMode.Contour)
				{
					if (AtManager.Axis.CanManualScale())
						return true;
				}
				else if(LayoutManager.LayoutMode == LayoutMode.Waterfall)
				{
					if(WaterfallAxisManager.CanManualScale())
						return true;
				}
			}
			return false;
		}

		public void ManualZScale(Object sender, EventArgs args)
		{
			ManualZScale();
		}

		public void ManualZScale()
		{
			ManualScale(false, false, true);
		}

		public void ManualXYScale(Object sender, EventArgs args)
		{
			ManualXYScale();
		}

		public void ManualXYScale()
		{
			ManualScale(true, true, false);
		}

		/// <summary>
		/// Applies manual scaling to each requested axis kind that supports it, relays out each
		/// changed axis, then does one full layout, paint data recalculation and repaint.
		/// </summary>
		public void ManualScale(bool bBase, bool bValue, bool bTime)
		{
			using (Graphics gfx = CreateGraphics())
			{
				if (bValue && CanDoManualScale(false, true, false))
				{
					foreach (AxisValue item in AcManager.ValueAxes)
					{
						if (item.ManualScale(true))
							item.Layout.DoLayout(gfx);
					}
				}
				if (bBase && CanDoManualScale(true, false, false))
				{
					if (AbManager.BaseAxis.ManualScale(AbManager))
						AbManager.BaseAxis.Layout.DoLayout(gfx);
				}
				if (bTime && CanDoManualScale(false, false, true))
				{
					if (LayoutManager.LayoutMode == LayoutMode.Contour)
					{
						if (AtManager.Axis.ManualScale())
							AtManager.Axis.Layout.DoLayout(gfx);
					}
					else if(LayoutManager.LayoutMode == LayoutMode.Waterfall)
					{
						WaterfallAxisManager.ManualScale();
					}
				}

				HashSet<IGraphManager> iManagersAlsoHavingNewLayout = new HashSet<IGraphManager>();
				LayoutManager.DoLayout(gfx, iManagersAlsoHavingNewLayout);
				CalcPaintData(null, false);
				Invalidate();
				View.Invalidate(iManagersAlsoHavingNewLayout);
			}
			if (IsSelected())
				View.UpdateButtonsZoomClearAndManualScale();
		}

		public void ZoomClear(bool bUpdate)
		{
			ZoomClear(bUpdate, true, true, true);
		}

		/// <summary>
		/// Clears zoom per axis kind. The base axis then falls back to manual scaling when
		/// possible, else to autoscale; time zoom is only cleared in contour layout. With update a
		/// full layout and repaint follow.
		/// </summary>
		public void ZoomClear(bool update, bool bBase, bool bValue, bool bTime)
		{
			if (bBase)
			{
				// clear base
				AbManager.BaseAxis.ZoomClear(true);
				if (CanDoManualScale(true, false, false))
				{
					ManualScale(true, false, false);
				}
				else if (AbManager.CanDoAutoscale())
				{
					AutoScale(false, true, false, false);
				}
			}
			if (bValue)
			{
				// clear values
				foreach (AxisValue item in AcManager.ValueAxes)
				{
					item.ZoomClear(true);
				}
			}
			if (bTime)
			{
				//clear time
				if (LayoutManager.LayoutMode == LayoutMode.Contour)
				{
					AtManager.Axis.ZoomClear(true);
					if (CanDoManualScale(false, false, true))
					{
						ManualScale(false, false, true);
					}
				}
			}
			if (update)
			{
				using (Graphics gfx = View.CreateGraphics())
				{
					if (bBase)
						AbManager.CalcAxes(gfx);
					HashSet<IGraphManager> iManagersAlsoHavingNewLayout = new HashSet<IGraphManager>();
					LayoutManager.DoLayout(gfx, iManagersAlsoHavingNewLayout);
					MarkerManager.Update();
					CalcPaintData(null, false);
					Invalidate();
					View.Invalidate(iManagersAlsoHavingNewLayout);
				}
			}
			View.UpdateButtonsZoomClearAndManualScale();
		}


		public void ZoomUndo(Object sender, EventArgs e)
		{
			ZoomUndo();
		}

		public void ZoomUndo()
		{
			ZoomUndo(true, true, true);
		}

		public void ZoomUndo(bool bBase, bool bValue, bool bTime)
		{
			// Nothing to undo when no axis kind is requested or nothing is zoomed.
			if (!bBase && !bValue && !bTime)
				return;
			if (IsZoomed())
			{
				if (bBase)
					AbManager.BaseAxis.ZoomUndo(true);
				if (bValue)
				{
					foreach (AxisValue item in AcManager.ValueAxes)
					{
						item.ZoomUndo(true);
					}
				}
				if (bTime)
				{
					if (LayoutManager.LayoutMode == LayoutMode.Contour)
					{
						AtManager.Axis.ZoomUndo(true);
					}
				}
				View.UpdateButtonsZoomClearAndManualScale();

				using (System.Drawing.Graphics gfx = View.CreateGraphics())
				{
					if (bBase)
						AbManager.CalcAxes(gfx);
					HashSet<IGraphManager> iManagersAlsoHavingNewLayout = new HashSet<IGraphManager>();
					LayoutManager.DoLayout(gfx, iManagersAlsoHavingNewLayout);
					MarkerManager.Update();
					CalcPaintData(null, false);
					Invalidate();
					View.Invalidate(iManagersAlsoHavingNewLayout);
				}
			}
			if (IsSelected())
				View.UpdateButtonsZoomClearAndManualScale();
		}


		public void ZoomClear(Object sender, EventArgs e)
		{
			ZoomClear(true, true, true, true);
		}

		/// <summary>
		/// Autoscales each requested axis kind and, with bUpdate, lays out and repaints.
		/// </summary>
		public void AutoScale(bool bUpdate, bool bBase, bool bValue, bool bTime)
		{
			using (Graphics gfx = View.CreateGraphics())
			{
				if (bValue)
				{
					foreach (AxisValue item in AcManager.ValueAxes)
					{
						if (item.AutoScale(true))
							item.Layout.DoLayout(gfx);
					}
				}
				if (bBase)
				{
					bool tmp = false;
					AbManager.AutoScale(gfx, ref tmp);
				}
				if (bTime)
				{
					if (LayoutManager.LayoutMode == LayoutMode.Contour)
					{
						AtManager.AutoScale();
					}
					else
					{
						// Every layout other than contour uses the waterfall plane autoscale.
						WaterfallAxisManager.AutoScalePlanes();
					}
				}
				if (bUpdate)
				{
					HashSet<IGraphManager> iManagersAlsoHavingNewLayout = new HashSet<IGraphManager>();
					LayoutManager.DoLayout(gfx, iManagersAlsoHavingNewLayout);
					CalcPaintData(null, false);
					MarkerManager.Update();
					Invalidate();
					View.Invalidate(iManagersAlsoHavingNewLayout);
				}
			}
			if (IsSelected())
				View.UpdateButtonsZoomClearAndManualScale();
		}

		public void AutoScaleZAxis(Object sender, EventArgs e)
		{
			AutoScale(true, false, false, true);
		}

		public void AutoScale(Object sender, EventArgs e)
		{
			// Scales only the value axes and updates the view.
			AutoScale(true, false, true, false);
		}

		public void OnRectZoom()
		{
			if (IsSelected())
				View.UpdateButtonsZoomClearAndManualScale();
		}

		/// <summary>
		/// Reassigns curve colours, then refreshes paint data, legend and axes because all of them
		/// show those colours.
		/// </summary>
		public void AutoColor()
		{
			AcManager.AutoColor();
			CalcPaintData(null, false);
			Legend.Update();
			Invalidate();
		}

		// IGraphManager
		public double GetPlaneOffsetFraction(int recordNumber)
		{
			return WaterfallAxisManager.GetPlaneOffsetFraction(recordNumber);
		}

		public bool IsInteractiveMarkerSupported()
		{
			return true;
		}

		public Size GetFrontPlaneOffset()
		{
			return LayoutManager.FrontPlaneOffset;
		}

		public double GetInteractiveMarkerMultiplier()
		{
			return MarkerManager.GetTickValueOfInteractiveMarker();
		}

		public bool GetInteractiveMarkerY(Guid curveGuid, out double yValue)
		{
			if (!MarkerManager.InteractiveMarkerEnabled)
			{
				// Returns false with -1 when the interactive marker is disabled.
				yValue = -1.0;
				return false;
			}
			return MarkerManager.GetYValueOfInteractiveMarker(curveGuid, out yValue);
		}

		public bool GetInteractiveMarkerX(out double xValue)
		{
			if (MarkerManager.InteractiveMarkerEnabled)
			{
				xValue = MarkerManager.GetTickValueOfInteractiveMarker();
				return true;
			}
			else
			{
				xValue = -1.0;
				return false;
			}
		}

		public bool GetInteractiveMarkerActive()
		{
			return MarkerManager.InteractiveMarkerActive;
		}

		public AxisBase GetBaseAxis()
		{
			return AbManager.BaseAxis;
		}

		public AxisValue GetValueAxis(ICurve curve)
		{
			return AcManager.GetValueAxis(curve as Curve);
		}

		public int GetPlaneCount()
		{
			return LayoutManager.PlaneCount;
		}
		
		public int GetFullPlaneCount()
		{
			return LayoutManager.PlaneCountSetting;
		}

		public Orientation GetBaseAlign()
		{
			return LayoutManager.BaseAlign;
		}

		public bool GetPrinting()
		{
			// Also true when the painter is restricted to GDI+.
			return Printing || Painter.GdiPlusOnly;
		}

		public ResourceSettings GetResourceSettings()
		{
			return resSettings;
		}

		public ResourceManager GetResourceManager()
		{
			return resManager;
		}

		public Position GetValuePos(Position pos)
		{
			return LayoutManager.GetValuePos(pos);
		}

		public Position GetTimePos(Position pos)
		{
			return LayoutManager.GetValuePos(pos);
		}

		public Position GetBasePos(Position pos)
		{
			return LayoutManager.GetBasePos(pos);
		}

		public bool IsValueFlipped()
		{
			return LayoutManager.ValueFlipped;
		}

		public bool IsBaseFlipped()
		{
			return LayoutManager.BaseFlipped;
		}

		public Orientation GetValueAlign()
		{
			return LayoutManager.ValueAlign;
		}

		public Orientation GetTimeAlign()
		{
			return LayoutManager.ValueAlign;
		}

		public void DoLayout(Graphics gfx, Orientation calcAlign, HashSet<IGraphManager> iManagersAlsoHavingNewLayout)
		{
			LayoutManager.DoLayout(gfx, calcAlign, iManagersAlsoHavingNewLayout);
		}

		public void DoLayout(HashSet<IGraphManager> iManagersAlsoHavingNewLayout)
		{
			LayoutManager.DoLayout(iManagersAlsoHavingNewLayout);
		}

		public void DoLayoutNonRecursive()
		{
			LayoutManager.DoLayoutNonRecursive();
		}

		public void UpdatePositions()
		{
			AcManager.UpdatePositions();
			AtManager.UpdatePosition();
		}

		public bool IsAloneAc(AxisValue vAxis)
		{
			return AcManager.IsAlone(vAxis);
		}

		public List<ICurve> GetCurves(AxisValue vAxis)
		{
			return new List<ICurve>(AcManager.GetCurves(vAxis));
		}

		public void RemoveAxisAc(AxisValue vAxis)
		{
			AcManager.Remove(vAxis);
		}

		public bool GetShowUnitsAb()
		{
			return AbManager.showUnits;
		}

		public void AcManagerClear()
		{
			AcManager.Clear();
		}

		public double GetSynchronizationCurveMaxBase()
		{
			Curve c = AcManager.GetSynchronizationCurve();
			if (c != null)
				return c.GetMaxBase();
			// Without a synchronization curve the base maximum defaults to 1.0.
			return 1.0;
		}

		public CurveData GetSynchronizedCurveData()
		{
			var c = AcManager.GetSynchronizationCurve();
			// Null when there is no synchronization curve; otherwise the data at index
			// PlaneCountSetting − 1.
			return c?.GetCurveData(LayoutManager.PlaneCountSetting - 1);
		}

		public CurveData GetSelectedSynchronizedCurveData()
		{
			var c = AcManager.GetSynchronizationCurve();
			// Null when there is no synchronization curve; otherwise the data of the selected
			// record.
			return c?.GetCurveData(AcManager.SelectedRecord);
		}

		public void RemoveAxisAb(Axis axis)
		{
			AbManager.Remove(axis);
			// Slaves are told the base axis set changed.
			ManagerUpdatedObject o = new ManagerUpdatedObject(false);
			o.AbManager = true;
			this.View.AllSlavesManager.ManagerUpdated(o, false);
		}

		public bool AutoScaleAb(Graphics gfx, ref bool fullLayReq)
		{
			return AbManager.AutoScale(gfx, ref fullLayReq);
		}

		public bool PanAb(int pixFrom, int pixTo, Graphics gfx, ref bool fullLayReq)
		{
			return AbManager.Pan(pixFrom, pixTo, gfx, ref fullLayReq);
		}

		public bool ZoomAb(double fctZoomCenter, float fctZoom, Graphics gfx, ref bool fullLayReq)
		{
			return AbManager.Zoom(fctZoomCenter, fctZoom, gfx, ref fullLayReq);
		}

		public void SetIgnoreFactorUpdateAb(bool value)
		{
			AbManager.IgnoreFactorUpdate = value;
		}

		public Axis GetTickAxis()
		{
			return AbManager.TickAxis;
		}

		public bool IsAloneAb(Axis axis)
		{
			return AbManager.IsAlone(axis);
		}

		public ScaleType GetAbScaleType()
		{
			return AbManager.scaleType;
		}

		public DoubleTickList GetTicklistAb()
		{
			return AbManager.TickList;
		}

		public void SetMouseWheelHandler(IMouseWheelHandler handler)
		{
			MouseWheelHandler = handler;
		}

		public IMouseWheelHandler GetMouseWheelHandler()
		{
			return MouseWheelHandler;
		}

		public void UpdateBtnManualScale()
		{
			View.UpdateBtnManualScale();
		}

		public void UpdateZoomButtons()
		{
			View.UpdateButtonsZoomClearAndManualScale();
		}

		public double GetForcedUpperVisibleYValue()
		{
			return Double.MinValue;
		}

		public double GetForcedLowerVisibleYValue()
		{
			return Double.MaxValue;
		}


		public FFTView GetView()
		{
			return View;
		}
		public bool IsLocked()
		{
			return View.Locked;
		}

		public EventHandler GetEventHandlerOnShowProperties()
		{
			return new EventHandler(OnShowProperties);
		}

		public Control.ControlCollection GetControls()
		{
			return View.GetControls();
		}

		public bool IsActive()
		{
			return View.Active;
		}

		public Graphics CreateGraphics()
		{
			return View.CreateGraphics();
		}

		public void InvalidateChart()
		{
			Chart.Invalidate();
		}

		public void UpdateScaleDependentThings()
		{
			MarkerManager.Update();
		}

		public void CenterInteractiveMarker()
		{
			// Midpoint of the tick axis scale; a 0–1000 scale puts the marker at 500.
			double nader = (AbManager.TickAxis.CurrentScale.Min + AbManager.TickAxis.CurrentScale.Max) / 2.0;
			bool b; //not needed because no scroll
			MarkerManager.BringInteractiveMarkerTo(nader, out b);
		}

		public void ResetMarkerManager()
		{
			MarkerManager.Reset();
		}

		/// <summary>
		/// Uses the Tag of the menu item as the object whose properties to open, falling back to
		/// this manager.
		/// </summary>
		public void OnShowProperties(Object sender, EventArgs e)
		{
			object control = null;
			if (sender is ToolStripMenuItem)
				control = (sender as ToolStripMenuItem).Tag;
			if (control == null && sender is ToolStripItem)
				control = (sender as ToolStripItem).Tag;
			if (control == null)
				control = this; // if none has been set
			View.ShowProperties(null, control);
		}

		/// <summary>
		/// Builds the properties tree on a fresh settings snapshot that all pages edit, picks the
		/// node matching the object the dialog was opened for, and subscribes OnApplyProperties to
		/// Save; StopGettingProperties undoes both.
		/// </summary>
		public ManagerSettings GetProperties(GenericViewProperties prop, qualelia.Client.View.IViewPreferencesNode parent, object propertyCaller, ref qualelia.Client.View.IViewPreferencesNode nodeToSelect)
		{
			//update zones in case of spectrum bands
			ZoneManager.UpdateBandZones(false);

			// data elements
			PropSettingsForForm = CreateSettings();
			// The spectrum slave settings are snapshotted as well so curve ids can be copied into
			// them on apply.
			spectrumSlaveAcSettings = this.View.AllSlavesManager.SpectrumManager.AcManager.CreateSettings() as SpectrumSlaveAcSettings;

			// nodes
			string viewName = string.Empty;
			Image viewIcon = null;
			FFTView view = this.View;
			if (view != null)
			{
				viewName = view.Mode == FFTView.ViewMode.FFT ? Properties.Resources.FFTview : Properties.Resources.CycleView;
				viewIcon = view.Mode == FFTView.ViewMode.FFT ? Icons.Gui.Standard.Images.FFT(16) : Icons.Gui.All.Images.CycleView(16);
			}
			var systemNode = prop.AddNode(viewName, viewIcon, parent, delegate () { return new ControlGeneral(this.View, ControlDialogInfo.Get(this, false), this.PropSettingsForForm, this.View.ContourLicensed); }, false, null);

			if (propertyCaller == this || propertyCaller is PerspectiveSettings)
				nodeToSelect = systemNode;
			View.OnPropertiesShown(systemNode);
			prop.AddNode(Properties.Resources.Visuals, Icons.Gui.All.Images.ColorScheme(16), systemNode, delegate () { return new ControlVisuals(ControlDialogInfo.Get(this, false), PropSettingsForForm); }, false, null);

			bool isSelectedSlaveBandNode = false;
			object[] arr;
			// A two-element array whose first entry is the band table manager opens the dialog on
			// the bands node.
			if ((arr = propertyCaller as object[]) != null && arr.Length == 2)
			{
				if (arr[0] == this.View.AllSlavesManager.SpectrumManager.BandTableManager)
				{
					isSelectedSlaveBandNode = true;
				}
			}
			var bandsNode = prop.AddNode(Properties.Resources.Bands, Properties.Resources.img_zones, systemNode,
										delegate () { return new SpectrumSpecificBandsAndEventsControl(ControlDialogInfo.Get(this, false), this.PropSettingsForForm, this.View); }, false, null);
			if (isSelectedSlaveBandNode)
			{
				nodeToSelect = bandsNode;
			}

			var markNode = prop.AddNode(Properties.Resources.Markers, Icons.Gui.All.Images.Parallel(16), systemNode,
										delegate () { return new ControlMarkers(ControlDialogInfo.Get(this, false), this.PropSettingsForForm, this.View, false); }, false, null);
			if (propertyCaller == this.MarkerManager)
				nodeToSelect = markNode;

			var baseNode = prop.AddNode(Properties.Resources.BaseAxes, Icons.Gui.All.Images.AxisX(16), systemNode,
										delegate () { return new ControlAxesBase(ControlDialogInfo.Get(this, false), this.PropSettingsForForm); }, false, null);
			if (propertyCaller is AxisBase && (propertyCaller as AxisBase).Manager == this ||
				propertyCaller is AxisFactor && (propertyCaller as AxisFactor).Manager == this)
				nodeToSelect = baseNode;

			List<Curve> curves = this.AcManager.Curves;
			List<AxisValue> valAxes = this.AcManager.ValueAxes;
			// Runs across all axes' order lists, so it indexes the flat curve list. Example: axis
			// 0 with two curves and axis 1 with one means curve 2 is j = 0 on axis 1.
			int curveIndex = 0;
			for (int i = 0; i < PropSettingsForForm.acSettings.axisSettingsList.Count; i++)
			{
				int curveIndexToSelect = -1;

				List<int> order = PropSettingsForForm.acSettings.order[i];
				for (int j = 0; j < order.Count; j++, curveIndex++)
				{
					if (propertyCaller == curves[curveIndex])
						curveIndexToSelect = j;
				}

				// Copy of the loop variable for the page delegate; the delegate runs later, when i
				// would already hold its final value.
				int index = i;
				var valueNode = prop.AddNode(Properties.Resources.AxisValue + " " + (i + 1), Icons.Gui.All.Images.AxisY(16), systemNode,
											delegate () { return new ControlAxisValue(this.View, ControlDialogInfo.Get(this, false), this.PropSettingsForForm, index, curveIndexToSelect); }, false, null);

				// One value node per axis in the settings; the live axis list is indexed with the
				// same i.
				if (propertyCaller == valAxes[i])
					nodeToSelect = valueNode;
			}

			var timeNode = prop.AddNode(Properties.Resources.ZAxis, Icons.Gui.All.Images.AxisZ(16), systemNode,
										delegate () { return new ControlAxisTime(ControlDialogInfo.Get(this, false), this.PropSettingsForForm); }, false, null);
			if (propertyCaller is AxisTime)
				nodeToSelect = timeNode;


			prop.AddUserInteractionNode(this.PropSettingsForForm.userInteractionSettings, systemNode);
			systemNode.Nodes.Add(new PrintPropertiesNode(this.PropSettingsForForm.printSettings));

			// before returning, add the save-method
			prop.Save += this.OnApplyProperties;

			// The returned snapshot is the object the dialog edits; OnApplyProperties applies it
			// on each save.
			return this.PropSettingsForForm;
		}

		/// <summary>
		/// Ends the dialog session: unsubscribes the save handler and disposes the resource clone,
		/// which makes ApplyingShownProperties false again.
		/// </summary>
		public void StopGettingProperties(GenericViewProperties prop)
		{
			prop.Save -= this.OnApplyProperties;
			if (PropSettingsForForm != null)
			{
				PropSettingsForForm.resourceSettings.Dispose();
				PropSettingsForForm = null;
			}
		}

		public bool ApplyingShownProperties
		{
			get
			{
				return PropSettingsForForm != null;
			}
		}

		public void OnApplyProperties(Object sender, EventArgs e)
		{
			if (View.DisposingOrDisposed)
				return;
			// Curve ids are copied into the slave settings before the main settings are applied.
			CopyIdSettingsToSpectrumSlaveAcSettings(PropSettingsForForm, spectrumSlaveAcSettings);
			ApplySettings(PropSettingsForForm);
			View.UpdateBtnManualScale();
			View.UpdateOrderButton();
		}

		/// <summary>
		/// For each main curve, copies its advance, Inspectra and data ids into the slave curve
		/// with the same id; non-FFT curve settings give an empty advance id.
		/// </summary>
		private static void CopyIdSettingsToSpectrumSlaveAcSettings(ManagerSettings ms, SpectrumSlaveAcSettings spectrumSlaveAcSettings)
		{
			foreach (var curveSettings in ms.acSettings.curveSettingsList)
			{
				for (int i = 0; i < spectrumSlaveAcSettings.curveIds.Count; i++)
				{
					if (spectrumSlaveAcSettings.curveIds[i] == curveSettings.CurveId)
					{
						var cs = spectrumSlaveAcSettings.slaveCurveSettingsList[i];
						FFTCurveSettings fcs = curveSettings as FFTCurveSettings;
						cs.AdvanceId = fcs != null ? fcs.AdvanceId : string.Empty;
						spectrumSlaveAcSettings.slaveCurveSettingsList[i].InspectraId = curveSettings.InspectraId;
						spectrumSlaveAcSettings.slaveCurveSettingsList[i].DataId = curveSettings.DataId;
					}
				}
			}
		}

		/// <summary>
		/// Completes a drop on the legend or chart: new curves online, added or replaced main
		/// signals offline, forwarding to slaves for reorders inside this view, and finally the
		/// slaves' own drop handling.
		/// </summary>
		public void OnDragDropFromLegend(DragEventArgs drgevent, AxisValue axisValue = null)
		{
			int targetIndex = -1;
			if (axisValue == null && Legend.SwappingEnabled)
				axisValue = Legend.GetAxisValueWhileSwapping(out targetIndex);
			bool ldo = drgevent.Data.GetDataPresent(typeof(LegendDragObject));
			bool isOurOwnView = false;
			if (ldo && ((drgevent.Data.GetData(typeof(LegendDragObject)) as LegendDragObject).View == View))
			{
				isOurOwnView = true;
			}
			// Nothing is dropped without valid drag ids.
			int count = DragStrings == null ? 0 : DragStrings.Length;
			if (count == 0)
				return;
			// Modifier checks use equality, so only Ctrl alone replaces and only Shift alone keeps
			// the same axis; Ctrl+Shift does neither.
			bool replace = Control.ModifierKeys == Keys.Control;
			bool sameAxis = Control.ModifierKeys == Keys.Shift;
			if (AllowChangeSignals
				&& DragAllowed
			    && !isOurOwnView)
			{
				if (!View.OfflineHost)
				{
					List<ICurve> newCurves = DropCurve(axisValue, targetIndex, sameAxis, replace);
					foreach (var c in newCurves)
					{
						View.AllSlavesManager.CurveDropped(c.GetCurveId());
					}
				}
				else
				{
					// The offline drop first checks memory against 1.2 times the configured
					// maximum, rounded up; 101 MB becomes 122 MB.
					if (DropMemoryTesterAnalyzer.TestDrop((int)Math.Ceiling(1.2 * generalSettings.maxDataMemoryMegabytes), count))
					{
						qualelia.Client.View.IOfflineInputs oi = View.ViewHost3.GetService(typeof(qualelia.Client.View.IOfflineInputs)) as qualelia.Client.View.IOfflineInputs;
						if (oi != null)
						{
							if (replace)
							{
								oi.ReplaceMainSignals(new List<string>(DragStrings));
							}
							else
							{
								oi.AddMainSignals(new List<string>(DragStrings));
							}
						}
					}
				}
			}
			else if (isOurOwnView)
			{
				// A legend drag within this view is a reorder and goes to the slaves' legend
				// handler.
				View.AllSlavesManager.OnDragDropFromLegend(drgevent);
			}
			View.AllSlavesManager.OnDragDrop(drgevent);
		}

		/// <summary>
		/// Decides the drag effect on entry: a legend item from this view may scroll (reorder)
		/// unless it comes from a slave; other sources go through drag-id validation with Move or
		/// Copy.
		/// </summary>
		public void OnDragEnterFromLegend(DragEventArgs drgevent)
		{
			bool ldo = drgevent.Data.GetDataPresent(typeof(LegendDragObject));
			bool isOurOwnView = false;
			bool comingFromSlave = false;
			if (ldo)
			{
				LegendDragObject o = (drgevent.Data.GetData(typeof(LegendDragObject)) as LegendDragObject);
				if (o.View == View)
				{
					isOurOwnView = true;
				}
				if (o.ComingFromSlave)
				{
					comingFromSlave = true;
				}
			}
			if (isOurOwnView)
			{
				if(!comingFromSlave)
				{
					drgevent.Effect = DragDropEffects.Scroll;
				}
				else
				{
					drgevent.Effect = DragDropEffects.None;
				}
			}
			else if (ldo)
			{
				SetDragStrings(drgevent, DragDropEffects.Move);
			}
			else if (drgevent.AllowedEffect == DragDropEffects.Move)
			{
				SetDragStrings(drgevent, DragDropEffects.Move);
			}
			else if (drgevent.AllowedEffect == DragDropEffects.Copy)
			{
				SetDragStrings(drgevent, DragDropEffects.Copy);
			}

			// Legend swapping is enabled only while a drop is possible and Ctrl is not held.
			bool ctrlKeyDoesntMindMoving = (Control.ModifierKeys & Keys.Control) == Keys.Control;

			if ((drgevent.Effect != DragDropEffects.None)
			    && (ctrlKeyDoesntMindMoving == false))
			{
				Legend.EnableSwapping();
			}
			else
			{
				Legend.DisableSwapping();
			}
			View.AllSlavesManager.OnDragOver(drgevent);
		}

		public void OnDragOverFromLegend(DragEventArgs dragEvent)
		{
			bool ctrlKeyDoesntMindMoving = (Control.ModifierKeys & Keys.Control) == Keys.Control;

			if ((dragEvent.Effect != DragDropEffects.None)
			    && (ctrlKeyDoesntMindMoving == false))
			{
				Legend.EnableSwapping();
			}
			else
			{
				Legend.DisableSwapping();
			}
			View.AllSlavesManager.OnDragOver(dragEvent);
		}

		public void OnDragLeaveFromLegend()
		{
			Legend.LeftMouseDrag(Point.Empty);
			Legend.DisableSwapping();
		}

		public void OnMouseEnterChart()
		{
			// not needed in fft manager
		}

		/// <summary>
		/// Converts the last mouse position (minus the front-plane offset) into a base-axis value,
		/// or NaN when outside the axis pixel range. The range check handles flipped axes: with
		/// PixelMin 300 and PixelMax 20, pixel 100 is inside.
		/// </summary>
		public double GetXMouse()
		{
			Point ls = Chart.GetLastMouseLocation() - LayoutManager.FrontPlaneOffset;
			int cd = (LayoutManager.BaseAlign == Orientation.Horizontal) ? ls.X : ls.Y;
			int min = AbManager.BaseAxis.Control.PixelMin;
			int max = AbManager.BaseAxis.Control.PixelMax;
			if ((min < max) ? ((cd >= min) && (cd <= max))
			    : ((cd <= min) && (cd >= max)))
			{
				return AbManager.BaseAxis.CurrentScale.TransformToScale(cd);
			}
			else
			{
				return double.NaN;
			}
		}

		/// <summary>
		/// Same conversion for the value axis of the synchronization curve; NaN when there is no
		/// such axis or the pixel is out of range.
		/// </summary>
		public double GetYMouse()
		{
			Point ls = Chart.GetLastMouseLocation() - LayoutManager.FrontPlaneOffset;
			int cd = (LayoutManager.BaseAlign == Orientation.Horizontal) ? ls.Y : ls.X;
			Curve curve = AcManager.GetSynchronizationCurve();
			AxisValue ya = AcManager.GetValueAxis(curve);
			if (ya == null) return double.NaN; // vAxis == null should never happen
			int min = ya.Control.PixelMin;
			int max = ya.Control.PixelMax;
			if ((min < max) ? ((cd >= min) && (cd <= max))
			    : ((cd <= min) && (cd >= max)))
			{
				return ya.CurrentScale.TransformToScale(cd);
			}
			else
			{
				return double.NaN;
			}
		}

		/// <summary>
		/// Returns long.MinValue when no mouse position is known (int.MinValue coordinates).
		/// Contour layout maps the pixel through the time axis; otherwise the continuous record
		/// number is converted by the synchronization curve.
		/// </summary>
		public long GetTMouse()
		{
			Point ls = Chart.GetLastMouseLocation();
			if (ls.X == int.MinValue || ls.Y == int.MinValue)
				return long.MinValue;
			if (LayoutManager.Contour)
			{
				int cd = (LayoutManager.BaseAlign == Orientation.Horizontal) ? ls.Y : ls.X;
				double nr = AtManager.Axis.CurrentScale.TransformToScale(cd);
				garroVik.DebugFormat(nr.ToString());
				return AtManager.Axis.GetRealTimeByValue(nr);
			}
			Curve curve = AcManager.GetSynchronizationCurve();
			if (curve != null)
			{
				double nr = LayoutManager.GetContinuousRecordNr(ls);
				return curve.GetTime(nr);
			}
			return long.MinValue;
		}

		public double GetXMarkerValue()
		{
			return MarkerManager.GetXMarkerValue();
		}

		public double GetYMarkerValue()
		{
			return MarkerManager.GetYMarkerValue();
		}

		public long GetTMarkerValue()
		{
			return MarkerManager.GetTMarkerValue();
		}

		public string GetMarkerDescriptionOfMarkerValue()
		{
			return MarkerManager.GetMarkerDescriptionOfMarkerValue();
		}

		public void UpdateNearestMarkerValue()
		{
			MarkerManager.UpdateNearestMarkerValue();
		}

		public bool IsSelected()
		{
			return selected;
		}

		public void SetSelected(bool selected)
		{
			this.selected = selected;
		}

		public bool IsVisible()
		{
			return Chart.Visible;
		}

		public bool IsCollapsed()
		{
			return false;
		}

		public void SetCollapsed(bool collapsed)
		{
			//FFT always shows all curves
		}

		//IPaintMetadataRetriever
		public PaintMetadata GetPaintMetadata()
		{
			PaintMetadata pm = new PaintMetadata();
			// Null when every value axis is hidden; otherwise orientation and flip are taken from
			// the first visible one.
			if (AcManager.NotHiddenValueAxes.Count == 0)
				return null;
			AxisControl c = AcManager.NotHiddenValueAxes[0].Control;
			pm.VControlVertical = c.Parent.Layout.Align == Orientation.Vertical;
			pm.FlipVertical = c.Parent.Layout.Flipped;
			pm.LayoutMode = LayoutManager.LayoutMode;
			pm.TickaxisOnOtherSide = AbManager.TickAxis.Layout.Position == Position.TopLeft;
			pm.ResourceManager = ResourceManager;
			pm.HScale = AbManager.TickAxis.CurrentScale;
			return pm;
		}

		public void HandleScrolling()
		{
		}

		public void ResetValueScalesIfDynamicScale()
		{
			AcManager.ResetValueScales();
		}

		public string GetAdditionalLegendText(List<PlaceholderInstance> placeholderInstances, string placeholderText)
		{
			//help gets drawn into any curve of spectrum slave, take the first one, that's enough anyway
			if (placeholderInstances == null)
				return string.Empty;
			// The help text comes from the spectrum slave chart; empty when the placeholders are
			// null or the slave chart is of another type.
			SpectrumSlaveChart us = this.View.AllSlavesManager.SpectrumManager.Chart as SpectrumSlaveChart;
			if (us != null)
			{
				return us.GetSomeLabelHelp(placeholderText, this, placeholderInstances);
			}
			return string.Empty;
		}

		/// <summary>
		/// Replaces the chart when its type no longer matches the layout mode and returns whether
		/// it did. Everything bound to the old chart is rebuilt after it: overlay, legend, marker
		/// manager (with settings and tracking copied), stack manager and additional legend.
		/// </summary>
		public bool ConfigureChart()
		{
			bool contour = LayoutManager.LayoutMode == LayoutMode.Contour;
			bool changed = !(Chart is ContourChart == contour);
			if (changed)
			{
				// The overlay is disposed first because it is bound to the chart being removed.
				olwManager.Dispose();
				olwManager = null;
				View.Controls.Remove(Chart);
				Chart.Dispose();
				if (contour)
				{
					Chart = new ContourChart(this);
				}
				else
				{
					Chart = new GraphChart(this);
				}
				olwManager = new OverlayWindowManager(Chart);
				View.Controls.Add(Chart);
				Legend.CustomDispose();
				Legend = null;
				Legend = new Legend(this);
				// Marker settings are captured before the old manager is dropped and applied to
				// the new one with throwaway actions.
				MarkerSettings ms = MarkerManager.CreateSettings();
				MarkerManager oldManager = MarkerManager;
				MarkerManager = null;
				MarkerManager = new MarkerManager(this);
				MarkerManager.ApplySettings(ms, new SettingsActions(false, false), new ManagerUpdatedObject(false));
				MarkerManager.CopyTracking(oldManager);
				StackManager = null;
				StackManager = new StackManager(olwManager, this, this, Chart, SpectrumSlaveChart.TrianglePixelHeight);
				AdditonalLegendSettings adSett = AdditionalLegend.CreateSettings();
				AdditionalLegend = new AdditionalLegend(Chart, this, Legend);
				AdditionalLegend.ApplySettings(adSett, SettingsActions.Dummy);
			}
			return changed;
		}

		/// <summary>
		/// Sets a new plane count through the layout settings and re-applies the time axis
		/// settings; requests below 2 are raised to 2, and an unchanged count does nothing.
		/// </summary>
		public void ChangePlaneCountTo(int newPlaneCount, SettingsActions a)
		{
			LayoutSettings lSett = LayoutManager.CreateSettings();
			AtSettings atSett = AtManager.CreateSettings();

			newPlaneCount = Math.Max(2, newPlaneCount);
			if (lSett.planeCount == newPlaneCount)
				return;
			lSett.planeCount = newPlaneCount;
			LayoutManager.ApplySettings(lSett, a, new ManagerUpdatedObject(false), false, false);
			// The time axis settings were captured before the plane count changed and are
			// re-applied unchanged afterwards.
			AtManager.ApplySettings(atSett, a);
		}
	} // eof Manager
} // eof ns
