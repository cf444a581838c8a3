using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using qualelia.Client;
using qualelia.Client.Data;
using qualelia.Client.View;
using static qualelia.HD.View.HdSignalTree;
using qualelia.Logging;
using qualelia.Utility;
using qualelia.View.GraphMan.Common;
using qualelia.View.GraphMan.Utility;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
	using XmlHelper = qualelia.View.Utility.XmlHelper;
	using TimeRange = qualelia.Client.Data.TimeRange;
	/// <summary>
	/// X-Axis drawing times in human-readable form,
	/// e.g. using hours, seconds, etc.
	/// </summary>
	public class TimeAxis : XAxis, IHdAxis, IZoomButtonAxis
	{
		/// <summary>
		/// Upper limit on any axis span, roughly 12 years; ToSeconds and FromSeconds clamp to it.
		/// </summary>
		static readonly double MaxSeconds = TimeSpan.FromDays(4383).TotalSeconds; // ~12 years
		public enum RangeUnit { Seconds, Minutes, Hours, Days };

		/// <summary>
		/// Converts a span in the given unit to seconds, clamped to [1, MaxSeconds]; e.g. 2 Hours
		/// gives 7200, 0 Minutes gives 1. Seconds is passed through and only clamped.
		/// </summary>
		public static double ToSeconds(double value, RangeUnit unit)
		{
			try
			{
				switch (unit)
				{
					case RangeUnit.Minutes:
						value = TimeSpan.FromMinutes(value).TotalSeconds;
						break;
					case RangeUnit.Hours:
						value = TimeSpan.FromHours(value).TotalSeconds;
						break;
					case RangeUnit.Days:
						value = TimeSpan.FromDays(value).TotalSeconds;
						break;
				}
			}
			catch (OverflowException)
			{
				value = (value < 0) ? 1 : MaxSeconds;
			}

			return Math.Max(1, Math.Min(value, MaxSeconds));
		}

		/// <summary>
		/// Inverse of ToSeconds: 7200 seconds as Hours gives 2. It is not clamped unless TimeSpan
		/// overflows.
		/// </summary>
		public static double FromSeconds(double value, RangeUnit unit)
		{
			TimeSpan span;
			try
			{
				span = TimeSpan.FromSeconds(value);
			}
			catch (OverflowException)
			{
				span = TimeSpan.FromSeconds(value < 0 ? 1 : MaxSeconds);
			}
			switch (unit)
			{
				case RangeUnit.Minutes:
					value = span.TotalMinutes;
					break;
				case RangeUnit.Hours:
					value = span.TotalHours;
					break;
				case RangeUnit.Days:
					value = span.TotalDays;
					break;
			}

			return value;
		}

		protected PrefDynamicValue rangeConfig;

		protected DynamicValue rangeValue;

		protected RangeUnit dynamicScaleUnit;

		protected bool isPaused;

		protected bool bUsePauseChannel;

		protected AxisZoomButtonOptions m_zoomButtonOptions;
		protected bool bShowDate;
		protected bool bTwoDigitYears;

		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="manager">Lanrilio hosting this axis</param>
		/// <param name="scale">Time scale instance</param>
		public TimeAxis(GraphManager manager, ScaleTime scale) : base(manager, scale)
		{
			CommonInit();

			var prefs = this.GetPreferences();

			this.dynamicScaleUnit = prefs.Unit;
			// An existing scale's target span wins over the preference seconds; the value is
			// stored in the preference unit.
			double value = scale != null ? scale.SpanSoll.TotalSeconds : prefs.Seconds;
			this.rangeConfig = new PrefDynamicValue(FromSeconds(value, prefs.Unit));
			this.rangeValue = new DynamicValue();
			// -1 is passed as the reference time because there is no data position yet.
			this.rangeValue.ApplyConfiguration(this.rangeConfig, -1, this.Manager.DataProvider);
		}

		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="manager">Lanrilio hosting this axis</param>
		/// <param name="rangeConfig">Configuration of time scale range value</param>
		/// <param name="dynamicScaleUnit">Unit for time scale range</param>
		public TimeAxis(GraphManager manager, PrefDynamicValue rangeConfig, RangeUnit dynamicScaleUnit)
			: this(manager, null)
		{
			// The chained constructor already ran CommonInit; running it again reloads the same
			// preferences.
			CommonInit();

			this.dynamicScaleUnit = dynamicScaleUnit;

			this.rangeConfig = rangeConfig.Clone(); // don't change external settings, need an independent copy (got also good for cloning x-axes)
			this.rangeValue = new DynamicValue();
			this.rangeValue.ApplyConfiguration(rangeConfig, -1, this.Manager.DataProvider);

			// Preference range is the fallback when the configured value can't be turned into a
			// span.
			TimeSpan srange = this.GetPreferences().Range; // needed e.g. for HD at startup where DataReference and LastDataPosition are unknown

			try
			{
				// Clamped to at least 1 before conversion so a zero or negative configured value
				// still gives a usable span.
				srange = TimeSpan.FromSeconds(ToSeconds(Math.Max(1, this.rangeValue.CurrentValue), dynamicScaleUnit));
			}
			catch (System.Exception)
			{
				// ignore errors, continue with default range
			}

			var scaleTime = new ScaleTime(srange, manager);
			
			// This axis's own scale is pushed onto the stack built with a null scale, and
			// manualScale gets an independent copy of it.
			scaleStack.Add(scaleTime);

			this.manualScale = scaleTime.Clone();
		}

		private void CommonInit()
		{
			var prefs = this.GetPreferences();

			bShowDate = prefs.ShowDate;
			bTwoDigitYears = prefs.TwoDigitYears;
			m_zoomButtonOptions = prefs.xAxisZoomButtonOptions.Clone();
		}

		/// <summary>
		/// Returns current axis default preferences.
		/// </summary>
		/// <returns>Time axis or HD axis default preferences depending on the data provider</returns>
		public virtual PrefTimeAxis GetPreferences()
		{
			// Provider id -2 selects the HD axis preferences; every other provider uses the plain
			// time axis preferences.
			return this.Manager.ProviderId != GraphManager.HdProviderId ? Preferences.TimeAxis : Preferences.HdAxis;
		}

		/// <summary>
		/// Returns the axis type.
		/// </summary>
		public override AxisType AxisType
		{
			get { return this.ZoomedScale is LimitedScaleTime ? AxisType.TimeLimited : AxisType.Time; }
		}

		/// <summary>
		/// Returns the logical count of x axis ticks.
		/// </summary>
		public override long XTicks
		{
			get { return ((ScaleTime)this.ZoomedScale).XTicks; }
		}

		/// <summary>
		/// Returns the logical count of y axis ticks.
		/// </summary>
		public override long YTicks
		{
			get { return ((ScaleTime)this.ZoomedScale).YTicks; }
		}

		/// <summary>
		/// Gets the axis time range in usecs.
		/// </summary>
		public double UsecRange
		{
			get
			{
				ScaleTime scale = (ScaleTime)this.ZoomedScale;
				// Ticks are 100 ns, so dividing by 10 gives microseconds; e.g. a 1 s span of
				// 10,000,000 ticks gives 1,000,000.
				return (scale.YTicks - scale.XTicks) / 10.0;
			}
		}

		/// <summary>
		/// Gets the time range being drawn by this axis.
		/// </summary>
		public override TimeRange Range
		{
			get { return new TimeRange(XTicks, YTicks); }
		}

		/// <summary>
		/// Gets or sets time scale axis automatical resizing.
		/// </summary>
		public PrefDynamicValue RangeConfig
		{
			get { return this.rangeConfig; }
			set { this.ApplyConfiguration(value); }
		}

		/// <summary>
		/// Gets the channel controlling the dynamic scaling
		/// of the time scale.
		/// </summary>
		public IChannelInfo2 DynamicScaleChannel
		{
			get { return this.rangeValue.channel; }
		}

		/// <summary>
		/// Gets or sets the unit to be used by dynamic axis scaling channel.<br />
		/// Pass in base values in seconds, the axis will convert them automatically.
		/// </summary>
		public RangeUnit DynamicScaleUnit
		{
			get { return this.dynamicScaleUnit; }
			set
			{
				this.dynamicScaleUnit = value;
				this.ApplyConfiguration(this.rangeConfig);
			}
		}

		/// <summary>
		/// Gets the last recorded timestamp value of this x-axis.<br />
		/// For offline axes it is the absolute end; for live
		/// data graphs it is the last received timestamp.<br />
		/// Used for positioning positive time ranges in live graphs
		/// (-inf: start, inf: last pos).
		/// </summary>
		public override long LastPosition
		{
			get
			{
				var intern = this.ZoomedScale as IXScale;
				return intern != null ? intern.LastPosition : this.YTicks;
			}
		}

		/// <summary>
		/// Indicates whether this axis should also check a configured pause channel for timescale freezing.
		/// </summary>
		/// <remarks>See also PauseChannelId property.</remarks>
		public bool UsePauseChannel
		{
			get { return this.bUsePauseChannel; }
			set
			{
				if (this.bUsePauseChannel == value)
					return;

				this.bUsePauseChannel = value;
				// Turning the pause channel off, or having none, unfreezes the axis at once.
				if (!this.bUsePauseChannel || this.PauseChannel == null)
					this.isPaused = false;
			}
		}

		/// <summary>
		/// Channel which can trigger time scale freezing.
		/// </summary>
		/// <remarks>See also PauseChannelId property.</remarks>
		public IChannelInfo2 PauseChannel { get; private set; }

		/// <summary>
		/// Id of the pause channel.
		/// </summary>
		public string PauseChannelId
		{
			get { return (this.PauseChannel != null) ? this.PauseChannel.Id : Util.InvalidId; }
			// Nothing happens if the id is unchanged; otherwise the old channel is unregistered
			// before the new one is registered, so registrations stay balanced.
			set
			{
				if (this.PauseChannel == null || this.PauseChannel.Id != value)
				{
					// remove old channel
					if (this.PauseChannel != null)
						ChannelRef.UnregisterData(this.PauseChannel.Id, this.Manager.DataProvider);

					// A null, empty or invalid id clears the pause channel.
					if (string.IsNullOrEmpty(value) || value == Util.InvalidId)
						this.PauseChannel = null;
					else
					{
						// add new channel
						this.PauseChannel = ChannelRef.RegisterData(value, this.Manager.DataProvider);
					}
				}
			}
		}

		/// <summary>
		/// Updates internal state which can determine whether
		/// time scale should currently be frozen.
		/// </summary>
		/// <param name="timeRef">The current timestamp</param>
		protected void UpdatePaused(long timeRef)
		{
			// note that manipulation of scales should be avoided here explicitly, since they are handled within UpdateTimeRef, UpdateDynamicRange correctly
			if (!this.UsePauseChannel || this.PauseChannel?.Data == null)
				this.isPaused = false;
			else
			{
				// A NaN sample keeps the previous pause state, so gaps in the signal neither
				// freeze nor release the axis. Any non-zero value pauses.
				var v = this.PauseChannel.Data.GetDouble(timeRef);
				if (!Double.IsNaN(v))
					this.isPaused = v != 0;
			}

			// Only unpaused times are recorded, so PrevRefUnpaused holds the last frame shown
			// before freezing.
			if (!this.isPaused)
				this.PrevRefUnpaused = timeRef;
		}

		private bool UpdateDynamicRange(long timeRef, bool setScaleReference)
		{
			var scale = (ScaleTime)this.ZoomedScale;
			var manualScale = (ScaleTime)this.ManualScale;

			// Only when the range signal changes are both the manual and the zoomed spans reset to
			// it, so restoring the manual scale keeps the signal's span.
			if (this.rangeValue.UpdateValue(timeRef))
			{
				// automatic scaling range changed
				double span = ToSeconds(this.rangeValue.CurrentValue, this.dynamicScaleUnit);

				manualScale.SpanSoll = TimeSpan.FromSeconds(span);
				scale.SpanSoll = TimeSpan.FromSeconds(span);

				// The reference is moved only if asked; the live channel path leaves it to
				// AdvanceChannels.
				if (setScaleReference)
				{
					if ((scale.SetReference(timeRef) != 0) || this.CheckIfAutoscaleRequired())
						this.UpdateDynamicScales(timeRef);
				}

				// Returns true after a full OnChange, so the caller skips the cheaper reference
				// update.
				this.OnChange();
				return true;
			}

			return false;
		}

		private void UpdateReference(long timeRef, bool updateManualScales)
		{
			// refDiff is the amount the scale shifted; 0 means the visible window didn't move.
			int refDiff = ((ScaleTime)this.ZoomedScale).SetReference(timeRef);

			if (this.layout != null)
			{
				if (refDiff != 0)
				{
					Graphics g = this.Manager.CreateGraphics();

					this.layout.OnLayout(g, this.ZoomedScale);

					g.Dispose();

					// Order matters: layout, then non-equidistant channels, then graph content
					// shifted by refDiff, then repaint.
					Manager.OnUpdateNonEquiDistantChannels(timeRef);

					foreach (Graph g1 in this.graphs)
					{
						if (g1.Visible)
							g1.UpdateContent(refDiff);
					}

					foreach (AxisControl axisctd in controls)
					{
						axisctd.Invalidate();
					}

					this.UpdateDynamicScales(timeRef, false, updateManualScales);
				}
				else
				{
					// With no shift, only forced autoscale and signal bars need updating.
					if (CheckIfAutoscaleRequired())
						this.UpdateDynamicScales(timeRef, true, updateManualScales);
					if (Manager.Config.ShowSignalBars)
					{
						foreach (var g in graphs)
						{
							if (g.Visible)
								g.UpdateSignalBars();
						}
					}
				}
			}
		}

		/// <summary>
		/// Changes the timestamp such that the current timestamp
		/// is at the end of the displayed time range.
		/// </summary>
		/// <param name="timeRef">New timestamp for display</param>
		public override void AdvanceTime(long timeRef)
		{
			// While paused, nothing moves, including span changes coming from the range signal.
			this.UpdatePaused(timeRef);
			if (this.isPaused)
				return;
			if (this.UpdateDynamicRange(timeRef, true))
				return;  // already handled

			this.UpdateReference(timeRef, true);
		}

		/// <summary>
		/// Indicates whether this axis is currently frozen by means of pausing.
		/// </summary>
		/// <returns>Indicates whether this axis is frozen</returns>
		public bool IsPaused()
		{
			return this.isPaused;
		}

		/// <summary>
		/// The timescale pause channel can manipulate
		/// the timestamps to freeze time scale frames.<br />
		/// This timestamp indicates the point in time where the
		/// date was last updated.
		/// </summary>
		/// <remarks>Used by graph managers to calculate user markers scale positions</remarks>
		public long PrevRefUnpaused { get; set; }

		/// <summary>
		/// Callback whenever a <see cref="HdChannel"/> got some new data, i.e. the underlying data distance got smaller.
		/// </summary>
		/// <remarks>It is ensured that this will be called prior to the first call to <see cref="AdvanceChannels"/> after the update happened.</remarks>
		public bool OnChannelDataUpdated(HdChannel chan)
		{
			return false;
		}

		/// <summary>
		/// Called at end of lanrilio AdvanceChannels callback.<br />
		/// Allows to pass changes in data distance to the x-axis.
		/// </summary>
		/// <param name="timeRef">Timestamp for axis to advance to</param>
		public virtual void AdvanceChannels(long timeRef)
		{
			// ensure that x-axis is up to date with last received timestamps
			UpdateReference(timeRef, false);
		}

		public void AddLiveChannels(ICollection<HdChannel> channels)
		{
			if (this.rangeValue.channel is HdChannel set)
				channels.Add(set);
			if (this.PauseChannel is HdChannel pause)
				channels.Add(pause);
		}

		public virtual void AdvanceLiveChannels(long timeRef)
		{
			UpdatePaused(timeRef);
			if (this.isPaused)
				return;

			UpdateDynamicRange(timeRef, false);

			// Manual scales are updated after the range so they use the new span.
			UpdateManualScales(timeRef);		// manual scales first (autoscale cannot take new one into account in time for update)
		}

		/// <summary>
		/// Gets called if any of the surrounding space constrains
		/// for the time axis get changed.
		/// </summary>
		protected override void UpdateScalingFactors()
		{
			// Pixels per microsecond; e.g. 800 pixels over 10 s (10,000,000 us) gives 0.00008.
			double gain = PixelRange / UsecRange;

			Graph xAxisGraph = GetXAxisGraph();			

			switch (Manager.LayoutType)
			{
				// Any other layout keeps the previous gain and offset.
				default:
					break;

				case LayoutType.RightToLeft:
					scaleOffset = 0.0;
					scaleGain = gain;
					break;

				case LayoutType.LeftToRight:
					// Reversed layouts start at PixelRange and use a negative gain so the newest
					// time is at the origin; the bar area width is added when bars are shown.
					scaleOffset = PixelRange;
					if (xAxisGraph != null && xAxisGraph.rectBars.Width > 0)
						scaleOffset += xAxisGraph.rectInner.X - xAxisGraph.rectBars.X;
					scaleGain = -gain;
					break;

				case LayoutType.TopToBottom:
					scaleOffset = PixelRange;
					if (xAxisGraph != null && xAxisGraph.rectBars.Height > 0)
						scaleOffset += xAxisGraph.rectXAxis.Y - xAxisGraph.rectBars.Y;
					scaleGain = -gain;
					break;

				case LayoutType.BottomToTop:
					scaleOffset = 0.0;
					scaleGain = gain;
					break;
			}
		}

		/// <summary>
		/// Time stamp to pixel value - 100ns time base.
		/// </summary>
		/// <param name="val">Timestamp mapped to a pixel position</param>
		/// <returns>Pixel coordinates on the horizontal axis for visualization</returns>
		public override double TimestampToPixel(long val)
		{
			// Pixel = gain * (us since XTicks) + offset; e.g. with gain 0.00008 and offset 0, a
			// time 5 s after XTicks maps to pixel 400.
			double usecs = (val - XTicks) / 10.0;
			return this.scaleGain * usecs + this.scaleOffset;
		}

		/// <summary>
		/// Translates a pixel value into a temporal value.<br />
		/// The temporal value is returned in hundreds of nanoseconds.
		/// </summary>
		/// <param name="val">Pixel coordinate</param>
		/// <returns>Timestamp related to the pixel value</returns>
		public override long PixelToTimestamp(double val)
		{
			double usecs = (val - this.scaleOffset) / this.scaleGain;
			// Inverse of TimestampToPixel; it divides by scaleGain, so the scaling factors must
			// already be set.
			return XTicks + (long)(usecs * 10.0);
		}						

		/// <summary>
		/// Translates a pixel value into an axis scale position.
		/// </summary>
		/// <param name="pixel">Pixel coordinate</param>
		/// <param name="timestamp">Raw timestamp equivalent to pixel</param>
		/// <param name="scalePos">Scale position</param>
		public override void PixelToScalePosition(int pixel, out long timestamp, out double scalePos)
		{
			switch (pixel)
			{
				// Special pixel values mean the last data position or minus infinity instead of a
				// real coordinate.
				case (int)GraphManager.PixelPos.Last:
					timestamp = LastPosition;
					break;
				case (int)GraphManager.PixelPos.First:
					timestamp = long.MinValue;
					break;
				default:
					timestamp = PixelToTimestamp(pixel);
					break;
			}
			// Scale position is in seconds from the axis start: 10 ticks per us times 1,000,000 us
			// per second.
			scalePos = ((double)timestamp - XTicks) / (10.0 * 1000 * 1000);
		}

		/// <summary>
		/// Translates a raw timestamp to a scale position
		/// </summary>
		/// <param name="timestamp">Raw timestamp value</param>
		/// <returns>Scale position</returns>
		public override double TimestampToScalePosition(long timestamp)
		{
			return (timestamp - XTicks) / (10.0 * 1000 * 1000);
		}

		/// <summary>
		/// Creates a clone of this time axis.
		/// </summary>
		/// <returns>See Axis.Clone</returns>
		public override XAxis Clone()
		{
			// The clone starts from the current zoomed scale and copies the zoom options and range
			// configuration, but not graphs or the pause channel.
			var clone = new TimeAxis(Manager, this.Zoomed as ScaleTime)
			{
				ZoomButtonOptions = this.ZoomButtonOptions.Clone()
			};
			clone.ApplyConfiguration(rangeConfig);

			return clone;
		}

		/// <summary>
		/// Switches axis behavior between scrolling and static.
		/// </summary>
		/// <param name="axis">The axis which should get switched</param>
		/// <param name="bScrolling">Scrolling or static</param>
		/// <returns>The new axis</returns>
		public static TimeAxis SetScrollingMode(TimeAxis axis, bool bScrolling)
		{
			// Returns the same axis unchanged when it already has the requested mode (a
			// FixedTimeAxis is the non-scrolling mode).
			if ((axis is FixedTimeAxis) != bScrolling)
				return axis;

			TimeAxis newAxis;
			if (bScrolling)
				newAxis = new TimeAxis(axis.Manager, axis.Unzoomed as ScaleTime);
			else
				newAxis = new FixedTimeAxis(axis.Manager, axis.Unzoomed as ScaleTime, false);

			newAxis.RangeConfig = axis.rangeConfig;
			newAxis.ZoomButtonOptions = axis.ZoomButtonOptions.Clone();

			newAxis.ShowDate = axis.ShowDate;
			newAxis.TwoDigitYears = axis.TwoDigitYears;
			newAxis.DynamicScaleUnit = axis.DynamicScaleUnit;
			
			// Graphs are moved before the old axis is removed; the list is cleared first so
			// OnRemove doesn't detach them from the new axis.
			foreach (Graph g in axis.graphs)
				newAxis.AddGraph(-1, g);
			axis.graphs.Clear();

			axis.OnRemove();

			// OnRemove clears Manager.XAxis, so the new axis must be assigned afterwards.
			newAxis.Manager.XAxis = newAxis;
			return newAxis;
		}
		
		/// <summary>
		/// See <see cref="XAxis.RestoreManualScale"/> for more details.
		/// </summary>
		/// <remarks>Redundant implementation here, since setting the range is sufficient (we do not need to, but can, get rid of the scale stack).</remarks>
		public override void RestoreManualScale()
		{
			ScaleTime myScale;
			// When zoomed, the span is set on a copy and pushed as a new zoom level; when not, the
			// base scale is changed in place.
			if (ZoomLevel > 0)
				myScale = (ScaleTime)Zoomed;
			else
				myScale = (ScaleTime)ZoomedScale;
			myScale.SpanSoll = ((ScaleTime)ManualScale).SpanSoll;
			if (ZoomLevel > 0)
				scaleStack.Add(myScale);
			OnChange();
		}

		/// <summary>
		/// Changes or replaces the configuration of the
		/// automatic time scaling feature.
		/// </summary>
		/// <param name="newRangeConfig">New timescale auto configuration</param>
		public virtual void ApplyConfiguration(PrefDynamicValue newRangeConfig)
		{
			this.rangeConfig = newRangeConfig.Clone(); // do not reference external
			bool changed = this.rangeValue.ApplyConfiguration(this.rangeConfig, this.LastPosition, this.Manager.DataProvider);
			TimeSpan fspan = TimeSpan.FromSeconds(ToSeconds(this.rangeValue.CurrentValue, this.dynamicScaleUnit)); // no reference, since will be used with manual axis too - don't let them change each other implicitly

			// OnChange is called only if the configuration, the zoomed span or the manual span
			// changed.
			bool autoChanged = (changed || ((ScaleTime)this.ZoomedScale).SpanSoll != fspan);

			((ScaleTime)this.ZoomedScale).SpanSoll = fspan;
			// The reconfigured scale becomes the unzoomed base.
			this.Unzoomed = this.ZoomedScale;

			bool manualChanged = (autoChanged || ((ScaleTime)this.ManualScale).SpanSoll != fspan);
			((ScaleTime)this.ManualScale).SpanSoll = fspan;

			if (manualChanged)
				this.OnChange();
		}

		/// <summary>
		/// Removes any dynamic resources used by this timescale.
		/// </summary>
		public override void OnRemove()
		{
			// might need to unregister rangevalue and release ref on channel itself
			if (this.rangeValue != null)
			{
				this.rangeValue.Remove(this.Manager.DataProvider);
				this.rangeValue = null;
			}

			base.OnRemove();
		}

		/// <summary>
		/// Gets a list of all channel IDs the axis is
		/// automatically scaled from.
		/// </summary>
		/// <param name="channels">List to which the channel IDs should be added</param>
		public override void GetAllChannels(List<string> channels)
		{
			base.GetAllChannels(channels);
			if (this.rangeValue is null)
				return;

			var id = this.rangeValue.GetChannelId();
			if (id != null)
				channels.Add(id);
		}

		public override ZoomPosition GetZoomPosition()
		{
			// Realtime zoom keeps the newest time at the edge; offline zoom stays centered.
			return this.Manager.Realtime ? ZoomPosition.Max : ZoomPosition.Center;
		}

		/// <summary>
		/// Saves axis settings to file.
		/// </summary>
		/// <param name="xmlOut">XML file to save to</param>
		protected override void InternalSaveToXml(XmlWriter xmlOut)
		{
			rangeConfig.SaveToXml(xmlOut, "TimeRange", true);
			m_zoomButtonOptions.WriteToXml(xmlOut, "ZoomButtonOptions");

			XmlHelper.AddElement(xmlOut, "ShowDate", bShowDate);
			XmlHelper.AddElement(xmlOut, "TwoDigitYears", bTwoDigitYears);
			Util.SaveChannel(xmlOut, "PauseChannel", PauseChannelId, UsePauseChannel);
			XmlHelper.AddElement(xmlOut, "Unit", (int)dynamicScaleUnit);
			
			base.InternalSaveToXml(xmlOut);
		}

		/// <summary>
		/// Loads axis settings from file.
		/// </summary>
		/// <param name="axisNode">File node to read from</param>
		protected override void InternalLoadFromXml(XmlNode axisNode, int version)
		{
			bShowDate = XmlHelper.LoadElementBool(axisNode, "ShowDate", this.bShowDate);
			bTwoDigitYears = XmlHelper.LoadElementBool(axisNode, "TwoDigitYears", this.bTwoDigitYears);
			dynamicScaleUnit = (RangeUnit)XmlHelper.LoadElementInt(axisNode, "Unit", (int)dynamicScaleUnit);
			// The range is loaded after the unit so that ApplyConfiguration below converts it with
			// the loaded unit.
			rangeConfig.LoadFromXml(axisNode, "TimeRange");

			// Zoom button options exist only in files newer than version 7; older files keep the
			// defaults.
			if (version > 7)
				m_zoomButtonOptions.LoadFromXml(axisNode, "ZoomButtonOptions", version);

			string xmlKey = string.Empty;
			bool active = false;
			Util.LoadChannel(axisNode, "PauseChannel", ref xmlKey, ref active);
			// The id is set before the flag so UsePauseChannel sees whether a pause channel
			// exists.
			this.PauseChannelId = xmlKey;
			this.UsePauseChannel = active;

			ApplyConfiguration(rangeConfig);

			base.InternalLoadFromXml(axisNode, version);
		}

		/// <summary>
		/// Configuration for zoom buttons of this axis.<br />
		/// Ignored in case of axes which do not support zoom buttons.
		/// </summary>
		public AxisZoomButtonOptions ZoomButtonOptions
		{
			get { return this.m_zoomButtonOptions; }
			set { this.m_zoomButtonOptions = value; }
		}

		public bool ShowDate
		{
			get { return this.bShowDate; }
			set { this.bShowDate = value; }
		}		

		public bool TwoDigitYears
		{
			get { return this.bTwoDigitYears; }
			set { this.bTwoDigitYears = value; }
		}

		/// <summary>
		/// Performs zooming one step in the indicated direction.
		/// </summary>
		/// <param name="zoomout">true if zooming out</param>
		public void ButtonZoom(bool zoomout)
		{
			if (this.ZoomButtonOptions == null)
				return;

			double perStep = this.ZoomButtonOptions.ZoomFactor;

			// Zooming in uses the reciprocal factor; e.g. factor 2 gives 0.5.
			if (!zoomout)
				perStep = 1 / perStep;

			if (this.Manager.Realtime && !(this is FixedTimeAxis))
			{
				// Zoom with right border as max
				this.Zoomed = this.Zoomed.Zoom(1 - perStep,1);
			}
			else
			{
				// Zoom with center as center
				this.Zoomed = this.Zoomed.Zoom(0.5 * (1 - perStep), 0.5 * (1 + perStep));
			}
		}

		/// <summary>
		/// Performs panning/scrolling one step in the indicated direction.
		/// </summary>
		/// <param name="back">true if panning back(right)</param>
		/// <param name="fast">true if fast speed should be used</param>
		public void ButtonPan(bool back, bool fast)
		{
			if (this.ZoomButtonOptions == null)
				return;

			// Any pan leaves realtime, otherwise the next live update would scroll back to the
			// newest data.
			this.Manager.Realtime = false;

			if (this.ZoomButtonOptions.IsAbsolute(fast))
			{
				var span = TimeSpan.FromSeconds(fast ? ZoomButtonOptions.PanLargeStep : ZoomButtonOptions.PanStep);
				// Converts the time step to pixels; e.g. a 10 s step over a 100 s range on 800
				// pixels gives 80.
				int steps = (int)((double)span.Ticks / this.Range.Range.Ticks * this.PixelRange);

				if (this.ZoomedScale.Drag(back ? steps : -steps, this.PixelRange))
					OnChange();
			}
			else
			{
				double percent = fast ? ZoomButtonOptions.PanLargeFactor : ZoomButtonOptions.PanFactor;
				if (back)
				{
					// Relative pan moves the window by a fraction of its width without changing
					// the span.
					this.Zoomed = this.Zoomed.Zoom(-percent, 1 - percent);
				}
				else
				{
					this.Zoomed = this.Zoomed.Zoom(percent, 1 + percent);
				}
			}
		}

		public override Func<IViewPropertiesNode> CreatePropertiesNode(IViewHost3 host, bool isPlr, qualelia.HD.View.HdSignalTree.Properties hdProp)
		{
			return () => new XAxisPropertiesTab(host, isPlr, hdProp);
		}

		public ITimeScale ZoomedTimeScale
		{
			get { return this.Zoomed as ITimeScale; }
			set { this.Zoomed = value as Scale; }
		}

		internal override IXAxisCreator GetXAxisCreator()
		{
			return new TimeAxisCreator(this.RangeConfig, true, this.dynamicScaleUnit);
		}

		protected class TimeAxisCreator : IXAxisCreator
		{
			readonly PrefDynamicValue rangeConfig;
			readonly bool bScrolling;
			readonly RangeUnit dynamicScaleUnit;

			public TimeAxisCreator(PrefDynamicValue rangeConfig, bool bTimeScrolling, RangeUnit dynamicScaleUnit)
			{
				this.bScrolling = bTimeScrolling;
				this.rangeConfig = rangeConfig.Clone();
				this.dynamicScaleUnit = dynamicScaleUnit;
			}

			public XAxis CreateAxis(GraphManager graphManager, bool bLength)
			{
				// This creator never builds length axes; it returns null for them.
				if (bLength) return null;

				if (this.bScrolling)
					return new TimeAxis(graphManager, this.rangeConfig.Clone(), this.dynamicScaleUnit);

				return new FixedTimeAxis(graphManager, this.rangeConfig.Clone(), this.dynamicScaleUnit);
			}
		}
	}
}
