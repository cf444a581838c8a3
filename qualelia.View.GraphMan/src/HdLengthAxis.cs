using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.HD.Common;
using static qualelia.HD.View.HdSignalTree;
using qualelia.View.GraphMan.Common;
using qualelia.View.GraphMan.Utility;
using qualelia.View.Utility;
using qualelia.HD.Client.Interfaces;

namespace qualelia.View.GraphMan
{
	using XmlHelper = qualelia.View.Utility.XmlHelper;
	using TimeRange = qualelia.Client.Data.TimeRange;
	/// <summary>
	/// A length axis for a HyperDisplay graph.
	/// </summary>
	internal class HdLengthAxis : XAxis, IHdAxis, IZoomButtonAxis
	{
		private readonly HashSet<long> tempGaps = new HashSet<long>();
		private readonly HashSet<ProductRangeInfo> tempProductRanges = new HashSet<ProductRangeInfo>();
		private List<double> gapsPx;
		private Dictionary<string, List<long>> dictGaps;
		private Dictionary<string, List<ProductRangeInfo>> dictProductRanges;
		private List<long> newGaps = new List<long>();
		private List<ProductRangeInfo> newProductRanges = new List<ProductRangeInfo>();

		private readonly DynamicValue spanValue;
		private PrefDynamicValue spanConfig;

		private bool isPaused;
		private bool usePauseChannel;
		private bool scrolling;

		private long lengthRef;
		private long prevLengthRef;
		private double prevDeltaPixels;

		public HdLengthAxis(HdGraphManager manager, HdLengthScale scale) : base(manager, scale)
		{
			CommonInit();

			this.spanConfig = new PrefDynamicValue(Preferences.HdAxis.LengthSpan / (double)Utility.Util.MillisecondToMicrosecond);
			ScrollMode = Preferences.HdAxis.ScrollMode;
			LengthIncrement = Preferences.HdAxis.LengthIncrement;
			Unit = Preferences.HdAxis.LengthUnit;

			this.spanValue = new DynamicValue();
			this.spanValue.ApplyConfiguration(this.spanConfig, -1, manager.DataProvider);
		}

		/// <summary>
		/// This constructor shall only be used for clone operations. The objects properties need to
		/// be set after the reconstruction.
		/// </summary>
		public HdLengthAxis(HdGraphManager manager, PrefDynamicValue lengthRange, PlrLengthScrollMode scrollingMode, string lengthUnit, double lengthIncrement)
			: base(manager, null)
		{
			CommonInit();

			this.spanConfig = lengthRange.Clone();
			ScrollMode = scrollingMode;
			Unit = lengthUnit;
			LengthIncrement = lengthIncrement;

			this.spanValue = new DynamicValue();
			this.spanValue.ApplyConfiguration(this.spanConfig, -1, manager.DataProvider);

			HdLengthScale scale = new HdLengthScale(this.spanValue.CurrentValue);
			scaleStack.Add(scale);
			manualScale = scale.Clone();
		}

		/// <summary>
		/// Code that is executed regardless the creation part
		/// </summary>
		private void CommonInit()
		{
			Gaps = new List<long>();
			gapsPx = new List<double>();
			dictGaps = new Dictionary<string, List<long>>();
			ProductRanges = new List<ProductRangeInfo>();
			dictProductRanges = new Dictionary<string, List<ProductRangeInfo>>();
			GapWidthPx = Preferences.HdAxis.LengthGapPx;
			ZoomButtonOptions = Preferences.HdAxis.LengthButtonOptions.Clone();

			isPaused = false;
			PauseChannel = null;
			usePauseChannel = false;
		}

		public override XAxis Clone()
		{
			// A new axis on the current zoomed scale. SpanConfig is set through the property, so
			// the clone gets its own copy.
			HdLengthAxis retVal = new HdLengthAxis(Manager as HdGraphManager, ZoomedLengthScale)
			{
				ZoomButtonOptions = ZoomButtonOptions.Clone(),
				SpanConfig = this.SpanConfig.Clone()
			};

			retVal.ApplySpanConfig();
			return retVal;
		}

		#region Properties

		public bool Flipped => Manager.LayoutType == LayoutType.BottomToTop || Manager.LayoutType == LayoutType.TopToBottom;

		/// <summary>
		/// The additional offset introduced by having a flipped bar.
		/// Should only be used on cached Graph.rectInner values.
		/// Graph.rectInner is showing the whole graph - without subtracting the bar width.
		/// </summary>
		private int BarOffset
		{
			get
			{
				if (!Flipped)
				{
					return 0;
				}
				Graph graph = this.GetXAxisGraph();
				if (graph == null)
				{
					return 0;
				}

				switch (Manager.LayoutType)
				{
					case LayoutType.BottomToTop:
					case LayoutType.RightToLeft:
						return graph.rectBars.Width;
					case LayoutType.LeftToRight:
					case LayoutType.TopToBottom:
						return graph.rectBars.Height;
					default:
						return 0;
				}
			}
		}

		private HdLengthScale ManualLengthScale => manualScale as HdLengthScale;

		public HdLengthScale ZoomedLengthScale => ZoomedScale as HdLengthScale;

		public string Unit { get; set; }

		public PlrLengthScrollMode ScrollMode { get; set; }

		public double LengthIncrement { get; set; }

		public bool AllowChannelId(string id)
		{
			// Only length channels are accepted, and only when a length channel with the same
			// store and location is already present. Any exception counts as not allowed.
			if (!qualelia.HD.Client.Interfaces.HdChannelTypeEnum.IsLength(HdId.GetType(id)))
			{
				return false;
			}

			string thisStore = HdId.GetStoreName(id);
			string thisLocation = HdId.GetLocationName(id);
			// Find an existing channel with the same store and location as the new id
			try
			{
				HdGraphManager manager = (Manager as HdGraphManager);
				if (manager == null)
				{
					return false;
				}
				var chans = manager.GetHdChannels(false, true);
				foreach (var chan in chans)
				{
					var lengthChan = chan as HdLengthChannel;
					if (lengthChan != null && thisStore == HdId.GetStoreName(chan.Id) && thisLocation == HdId.GetLocationName(chan.Id))
					{
						return true;
					}
				}
			}
			catch {}
			return false;
		}

		public int GapWidthPx { get; set; }

		public List<long> Gaps{get; private set;}

		/// <summary>
		/// Pixels left for data after every gap takes GapWidthPx. Example: 1000 px with 3 gaps of
		/// 10 leaves 970.
		/// </summary>
		private int GaplessPixelRange => PixelRange - Gaps.Count * GapWidthPx;

		public List<ProductRangeInfo> ProductRanges { get; private set; }

		#endregion
		#region Helpers

		/// <summary>
		/// Total gap width before the given length. Gaps is kept sorted, so the loop stops at the
		/// first gap past the stamp. Example: gaps at 100 and 500 with a width of 8 give 16 px at
		/// length 600. The value is negated when flipped, because pixels grow against length.
		/// </summary>
		private int GapOffsetAtLength(long stamp)
		{
			int offsetInGaps = 0;
			for (int i = 0; i < Gaps.Count && Gaps[i] <= stamp; ++i)
			{
				offsetInGaps += GapWidthPx;
			}
			if (Flipped)
			{
				offsetInGaps = -offsetInGaps;
			}
			return offsetInGaps;
		}

		/// <summary>
		/// Inverse of GapOffsetAtLength in pixel space. When flipped, gaps lie at decreasing
		/// pixels, so the comparison and the sign are reversed.
		/// </summary>
		private int GapOffsetAtPixel(double pixel)
		{
			int offsetInGaps = 0;
			if (Flipped)
			{
				for (int i = 0; i < gapsPx.Count && gapsPx[i] >= pixel; ++i)
				{
					offsetInGaps -= GapWidthPx;
				}
			}
			else
			{
				for (int i = 0; i < gapsPx.Count && gapsPx[i] <= pixel; ++i)
				{
					offsetInGaps += GapWidthPx;
				}
			}
			return offsetInGaps;
		}

		/// <summary>
		/// Clips the region in the gap. This function should only be called for the ExcludeClip
		/// function of the related graph object.
		/// </summary>
		/// <param name="gfx"></param>
		public void ExcludeClip(Graphics gfx)
		{
			foreach (var pixelValue in this.gapsPx)
			{
				// Not flipped, the gap band lies just before the gap pixel; flipped, just after
				// it. The width is GapWidthPx - 1, so one pixel column stays drawable.
				float rectCoord = (float)((Flipped) ? pixelValue : pixelValue - GapWidthPx);
				foreach (var g in graphs)
				{
					RectangleF r;
					if (Manager.LayoutType == LayoutType.BottomToTop || Manager.LayoutType == LayoutType.RightToLeft)
					{
						r = new RectangleF(rectCoord, 0f, GapWidthPx - 1, g.rectInner.Height);
					}
					else
					{
						r = new RectangleF(0f, rectCoord, g.rectInner.Width, GapWidthPx - 1);
					}

					gfx.ExcludeClip(new Region(r));
				}
			}
		}

		/// <summary>
		/// Converts a given length value of the axis to a pixel value.
		/// </summary>
		/// <param name="stamp">The length value that needs to be converted into a pixel.</param>
		/// <param name="scale">Describes which scale was used to create the graph object (Zoomed or manual).
		/// If null, the current Zoomed scale is used.</param>
		/// <param name="useBarOffset">if also a potential movement caused by a flipped graph layout (usage of the gainbar) should be added to the value</param>
		/// <returns>Returns the calculated pixel position.</returns>
		public float LengthToPixel(long stamp, HdLengthScale scale = null, bool useBarOffset = true)
		{
			if (scale == null)
			{
				scale = ZoomedLengthScale;
			}
			// Gaps take pixels out of the range, so the gain already excludes them (see
			// UpdateScalingFactors). The gap offset is added afterwards, based only on the zoomed
			// gap list.
			float retVal = (float)((stamp - scale.Start) * scaleGain + scaleOffset);
			if (useBarOffset)
			{
				retVal += BarOffset;
			}

			// add the gaps offset - only use the zoomed gaps. in case that a manual scale should be used,
			// the zoomed gaps need to be adjusted too...
			int gapOffset = GapOffsetAtLength(stamp);
			retVal += gapOffset;
			return retVal;
		}

		/// <summary>
		/// In case that the pixel would be pointing into the gap, shift the pixel in the direction
		/// of initial move. If the pixelvalue is not in a gap space, the original value is returned.
		/// </summary>
		/// <param name="pixel">Pixel-Value to shift</param>
		/// <returns>Shifted pixel-value in direction where the pixel has been pointing into</returns>
		public int ShiftPixelInGap(double pixel)
		{
			int foundIndex;
			if (Flipped)
			{
				foundIndex = gapsPx.FindIndex((double gapPx) => gapPx + GapWidthPx >= pixel && gapPx < pixel);
			}
			else
			{
				foundIndex = gapsPx.FindIndex((double gapPx) => gapPx - GapWidthPx <= pixel && gapPx > pixel);
			}
			if (foundIndex >= 0)
			{
				return (int)gapsPx[foundIndex] + ((Flipped) ? +GapWidthPx : -GapWidthPx);
			}

			return (int)pixel;
		}

		/// <summary>
		/// Converts a pixel value contained within the graph to a length value
		/// </summary>
		/// <param name="px">The pixel to convert</param>
		/// <param name="useBarOffset">if also a potential movement caused by a flipped graph layout (usage of the gainbar) should be added to the value</param>
		/// <returns>Returns the length as a long value</returns>
		private long PixelToLength(double px, bool useBarOffset = true)
		{
			// adapt the pixel value in case if the gap is in the direction of the cursor move
			px = ShiftPixelInGap(px);

			// subtract the potential gap offset
			int gapOffset = GapOffsetAtPixel(px);
			px -= gapOffset;

			// subtract the potential movement caused by the bar...
			if (useBarOffset)
			{
				px -= BarOffset;
			}
			return ZoomedLengthScale.Start + (long)((px - scaleOffset) / scaleGain);
		}

		/// <summary>
		/// Converts a given length value to a time value
		/// </summary>
		/// <param name="lStamp">Input length value</param>
		/// <param name="exact">indicates that this function must respect the lengthbase - (+-Lengthbase) in case approx. is enough...</param>
		/// <returns>The corresponding time value or -1 if invalid value returned.</returns>
		private long LengthToTime(long lStamp, bool exact)
		{
			// Negative inputs are clamped to zero before the search.
			if (lStamp < 0)
			{
				lStamp = 0;
			}

			long retVal = -1;
			long lengthDiff = long.MaxValue;
			HdGraphManager mgr = Manager as HdGraphManager;
			if (mgr == null)
			{
				return retVal;
			}
			var chans = mgr.GetHdChannels(false, true);
			foreach (var chan in chans)
			{
				var hdChan = chan as HdLengthChannel;
				if (hdChan != null && hdChan.Valid)
				{
					var it = hdChan.HdLengthData.HdLengthIterator;
					if (it != null)
					{
						it.GotoL(lStamp);
						// Keeps the channel whose iterator lands closest to the requested length.
						// With exact set, a hit further away than that channel's lengthbase is
						// rejected. The result is -1 when no channel qualifies.
						if (Math.Abs(it.L - lStamp) < Math.Abs(lengthDiff - lStamp))
						{
							// in this case the length is more approximated instead of exact, the preconditions need to be checked...
							if (!exact || Math.Abs(it.L - lStamp) < it.Lengthbase)
							{
								lengthDiff = it.L;
								retVal = it.X;
							}
						}
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Converts a given time value to a length value
		/// </summary>
		/// <param name="xStamp">Input time value</param>
		/// <returns>The corresponding length value or -1 if invalid value returned.</returns>
		public long TimeToLength(long xStamp)
		{
			if (xStamp < 0)
			{
				xStamp = 0;
			}

			long retVal = -1;
			long timeDiff = long.MaxValue;
			HashSet<int> alreadyProcessed = new HashSet<int>();	// Needed for jumping over channels with the same lengthbase, to avoid bad performance...

			HdGraphManager mgr = Manager as HdGraphManager;
			if (mgr == null)
			{
				return retVal;
			}
			var chans = mgr.GetHdChannels(false, true);
			foreach (var chan in chans)
			{
				var hdChan = chan as HdLengthChannel;
				// HashSet.Add returns false for a lengthbase that was already handled, so only the
				// first channel per lengthbase is searched.
				if (hdChan != null && hdChan.Valid && alreadyProcessed.Add(hdChan.HdLengthData.Lengthbase))
				{
					var it = hdChan.HdLengthData.HdLengthIterator;
					if (it != null)
					{
						it.GotoX(xStamp);
						if (Math.Abs(it.X - xStamp) < Math.Abs(timeDiff - xStamp))
						{
							retVal = it.L;
							timeDiff = it.X;
						}
					}
				}
			}
			return retVal;
		}

		#endregion

		public override Func<IViewPropertiesNode> CreatePropertiesNode(IViewHost3 host, bool isPlr, qualelia.HD.View.HdSignalTree.Properties hdProp)
		{
			return () => new XAxisPropertiesTab(host, isPlr, hdProp);
		}

		#region Zooming

		public AxisZoomButtonOptions ZoomButtonOptions { get; set; }

		/// <summary>
		/// Takes the first length channel that has both a store and a location. Otherwise the
		/// values of the last length channel seen are left, possibly null or empty.
		/// </summary>
		public void GetChannelStoreLocation(out string store, out string location)
		{
			store = null;
			location = null;
			HdGraphManager mgr = Manager as HdGraphManager;
			if (mgr == null)
			{
				return;
			}

			var chans = mgr.GetHdChannels(false, true);
			foreach (var chan in chans)
			{
				var hdChan = chan as HdLengthChannel;
				if (hdChan != null)
				{
					store = HdId.GetStoreName(chan.Id);
					location = HdId.GetLocationName(chan.Id);
					if (!String.IsNullOrEmpty(store) && !String.IsNullOrEmpty(location))
					{
						break;
					}
				}
			}
		}

		#endregion

		#region Scaling

		public override ZoomPosition GetZoomPosition()
		{
			if (!Manager.Realtime)
			{
				return ZoomPosition.Center;
			}
			else
			{
				return ZoomPosition.Max;
			}
		}

		public override void GetScalingFactors(out double gain, out double offset)
		{
			gain = this.scaleGain;
			offset = this.scaleOffset;
		}

		public override double ScaleToPixel(double val)
		{
			return LengthToPixel((long)val);
		}

		public override double PixelToScale(double val)
		{
			return PixelToLength(val);
		}

		public override AxisType AxisType => AxisType.HdLength;

		public long XLength => ZoomedLengthScale.Start;

		public long YLength => ZoomedLengthScale.Stop;

		/// <summary>
		/// -1 (not available) is replaced by a tick value near the upper limit for the start and
		/// near the lower limit for the stop, so Range gets a value the time axis can handle
		/// instead of -1.
		/// </summary>
		public override long XTicks => LengthToTime(ZoomedLengthScale.Start, false) is var time && time >= 0 ? time : DateTime.MaxValue.Ticks - 1;	// return max-1 tick instead of -1 for "not available" to avoid issues with the TimeAxis on tick calculation

		public override long YTicks => LengthToTime(ZoomedLengthScale.Stop, false) is var time && time >= 0 ? time : DateTime.MinValue.Ticks + 1;	// return min+1 tick instead of -1 for "not available" to avoid issues with the TimeAxis on tick calculation

		public override TimeRange Range => new TimeRange(XTicks, YTicks);

		public override long LastPosition => YTicks;

		private void UpdateGapsPx()
		{
			gapsPx.Clear();
			for (int i = 0; i < Gaps.Count; ++i)
			{
				gapsPx.Add(LengthToPixel(Gaps[i]));
			}
		}

		/// <summary>
		/// When flipped, the gain is negated and the offset is set to PixelRange, so the scale
		/// start maps to the far edge. Gap pixels depend on the gain and are rebuilt here.
		/// </summary>
		protected override void UpdateScalingFactors()
		{
			this.scaleOffset = 0;
			this.scaleGain = (double)GaplessPixelRange / (double)ZoomedLengthScale.Span;
			if (Flipped)
			{
				this.scaleGain = -this.scaleGain;
				this.scaleOffset = PixelRange;
			}

			UpdateGapsPx();
		}

		public override double TimestampToPixel(long val)
		{
			long length = TimeToLength(val);
			return LengthToPixel(length);
		}

		public override long PixelToTimestamp(double val)
		{
			long length = PixelToLength(val);
			return LengthToTime(length, false);
		}

		// legacy function - for other users but not used by the axis
		public override void PixelToScalePosition(int pixel, out long timestamp, out double scalePos)
		{
			long length;
			switch (pixel)
			{
				// -2 means the current length reference and -1 means long.MinValue; any other
				// value is a pixel.
				case -2:
					length = lengthRef;
					break;
				case -1:
					length = long.MinValue;
					break;
				default:
					length = PixelToLength(pixel);
					break;
			}

			timestamp = LengthToTime(length, true);
			if (timestamp < 0)
			{
				timestamp = 0;
			}
			scalePos = length - ZoomedLengthScale.Start;
		}

		// legacy function - for other users but not used by the axis
		public override double TimestampToScalePosition(long timestamp)
		{
			if (timestamp < XTicks || timestamp > YTicks)
			{
				return double.NegativeInfinity;
			}

			long length = TimeToLength(timestamp);
			return length - ZoomedLengthScale.Start;
		}

		public override void OnChange()
		{
			HdGraphManager mgr = Manager as HdGraphManager;
			if (mgr != null)
			{
				var chans = mgr.GetHdChannels(false, true);
				foreach (var chan in chans)
				{
					OnChannelDataUpdated(chan);
				}
			}

			// call the base - must be at the end...
			base.OnChange();
		}

		#endregion

		#region Dynamic Span

		public PrefDynamicValue SpanConfig
		{
			get => this.spanConfig;
			set
			{
				this.spanConfig = value.Clone();
				ApplySpanConfig();
			}
		}

		/// <summary>
		/// The span is applied right-aligned to both the zoomed and the manual scale, and the
		/// zoomed scale becomes the new unzoomed state. OnChange runs only if the data or either
		/// span actually changed.
		/// </summary>
		private void ApplySpanConfig()
		{
			bool dataChanged = this.spanValue.ApplyConfiguration(this.spanConfig, LastPosition, Manager.DataProvider);

			// The configured value times MillisecondToMicrosecond, the same conversion the
			// constructor reverses when it reads the preference.
			long span = (long)(this.spanValue.CurrentValue * Util.MillisecondToMicrosecond);
			long curSpan = ZoomedLengthScale.Span;
			ZoomedLengthScale.SetSpan(span, qualelia.HD.Client.Interfaces.HdLengthAlign.Right);
			bool geomChanged = dataChanged || (ZoomedLengthScale.Span != curSpan);

			Unzoomed = ZoomedScale;

			curSpan = ManualLengthScale.Span;
			ManualLengthScale.SetSpan(span, qualelia.HD.Client.Interfaces.HdLengthAlign.Right);

			if (geomChanged || (ManualLengthScale.Span != curSpan))
			{
				OnChange();
			}
		}

		#endregion

		#region PauseChannel

		public bool UsePauseChannel
		{
			get => usePauseChannel;
			set
			{
				usePauseChannel = value;
			}
		}

		/// <summary>
		/// Last time reference (= time in micro seconds) where the channel to measure
		/// the pause state was not HIGH. The scrolling process by manager seeks the
		/// information from here and uses the this axis to scroll all channels to the
		/// fixed time position. So this reference timestamp is set to the next chart
		/// visibility edge.
		/// </summary>
		public long PrevRefUnpaused { get; set; }

		public IChannelInfo2 PauseChannel { get; private set; }

		public string PauseChannelId
		{
			get => PauseChannel?.Id ?? Util.InvalidId;

			set
			{
				// The data of the old channel is unregistered before switching. An empty id or the
				// invalid id clears the pause channel.
				if (PauseChannel == null || PauseChannel.Id != value)
				{
					if (PauseChannel != null)
					{
						ChannelRef.UnregisterData(PauseChannel.Id, Manager.DataProvider);
					}
					if (String.IsNullOrEmpty(value) || value == Util.InvalidId)
					{
						PauseChannel = null;
						return;
					}
					var paired = ChannelRef.RegisterData(value, Manager.DataProvider);
					PauseChannel = paired;
				}
			}
		}

		/// <summary>
		/// This function needs to be called each time the time reference is updated in axis. (AdvanceChannels)
		/// </summary>
		/// <param name="timeRef">Timestamp of display edge in micro seconds</param>
		protected void UpdatePaused(long timeRef)
		{
			if (!usePauseChannel || PauseChannel?.Data == null)
			{
				this.isPaused = false;
			}
			else
			{
				var val = PauseChannel.Data.GetDouble(timeRef);
				if (!Double.IsNaN(val))
				{
					this.isPaused = (val != 0);
				}
			}
			if (!isPaused)
			{
				this.PrevRefUnpaused = timeRef;
			}
		}

		public bool IsPaused()
		{
			return isPaused;
		}

		#endregion

		#region Evaluation data for axis handling

		/// <summary>
		/// Private function to update the internal gaps list. Only used by the OnChannelDataUpdated and OnChannelsUpdated function.
		/// </summary>
		private void UpdateGaps()
		{
			Gaps.Clear();
			tempGaps.Clear();
			foreach (var kvp in dictGaps)
			{
				foreach (var l in kvp.Value)
				{
					tempGaps.Add(l);
				}
			}
			Gaps.AddRange(tempGaps);
			Gaps.Sort();
		}

		private void UpdateProductRanges()
		{
			ProductRanges.Clear();
			tempProductRanges.Clear();
			foreach (var kvp in dictProductRanges)
			{
				foreach (var range in kvp.Value)
				{
					tempProductRanges.Add(range);
				}
			}
			ProductRanges.AddRange(tempProductRanges);
			ProductRanges.Sort((a, b) => a.Start.CompareTo(b.Start));
		}

		/// <summary>
		/// Lists of different length always count as changed; otherwise they are compared element
		/// by element with the given comparer. Product ranges are compared by Start only.
		/// </summary>
		private static bool ListChanged<T>(List<T> first, List<T> second, Comparison<T> comparer) where T : struct
		{
			bool retVal = false;
			if (first.Count == second.Count)
			{
				for (int i = 0; i < first.Count; ++i)
				{
					if (comparer(first[i], second[i]) != 0)
					{
						retVal = true;
						break;
					}
				}
			}
			else
			{
				retVal = true;
			}
			return retVal;
		}

		public void OnChannelsUpdated(List<HdChannel> chans)
		{

			Dictionary<string, List<long>> dictNewGaps = new Dictionary<string, List<long>>();
			foreach (KeyValuePair<string, List<long>> kvp in dictGaps)
			{
				if (chans.Exists((HdChannel ch) => { return ch.Id == kvp.Key; }))
				{
					dictNewGaps.Add(kvp.Key, kvp.Value);
				}
			}
			dictGaps = dictNewGaps;
			UpdateGaps();

			Dictionary<string, List<ProductRangeInfo>> dictNewProductRanges = new Dictionary<string, List<ProductRangeInfo>>();
			foreach (KeyValuePair<string, List<ProductRangeInfo>> kvp in dictProductRanges)
			{
				if (chans.Exists((HdChannel ch) => { return ch.Id == kvp.Key; }))
				{
					dictNewProductRanges.Add(kvp.Key, kvp.Value);
				}
			}
			dictProductRanges = dictNewProductRanges;
			UpdateProductRanges();
		}

		public bool OnChannelDataUpdated(HdChannel chan)
		{
			bool retVal = false;

			if (!(chan is HdLengthChannel))
			{
				return false;
			}

			// Fetch gaps...
			newGaps.Clear();
			newProductRanges.Clear();
			if (chan.HdData?.HdIterator != null)
			{
				var lengthChan = chan.HdData.HdIterator as qualelia.HD.Client.Interfaces.IHdLengthIterator;
				if (lengthChan != null)
				{
					lengthChan.AddGapsL(newGaps, XLength, YLength);
					lengthChan.AddProductRangesL(newProductRanges, XLength, YLength);
				}
			}


			// Compare the new and the old gaps to realize that something changed...
			bool gapsChanged = true;
			bool productRangesChanged = true;
			List<long> oldGaps;
			List<ProductRangeInfo> oldProductRanges;
			if (dictGaps.TryGetValue(chan.Id, out oldGaps))
			{
				gapsChanged = ListChanged(oldGaps, newGaps, (long a, long b) => a.CompareTo(b));
			}
			else
			{
				oldGaps = new List<long>();
			}

			if (dictProductRanges.TryGetValue(chan.Id, out oldProductRanges))
			{
				productRangesChanged = ListChanged(oldProductRanges, newProductRanges, (a, b) => a.Start.CompareTo(b.Start));
			}
			else
			{
				oldProductRanges = new List<ProductRangeInfo>();
			}

			if (gapsChanged || productRangesChanged)
			{
				// Swap the references - doesn't really matter if old or new...
				dictGaps[chan.Id] = newGaps;
				newGaps = oldGaps;
				dictProductRanges[chan.Id] = newProductRanges;
				newProductRanges = oldProductRanges;

				//... if so set the new one as the global gaps and update the axis...
				UpdateGaps();
				UpdateProductRanges();
				UpdateScalingFactors();
				retVal = true;
			}

			// Also check the span...
			ValidateSpan();

			return retVal;
		}

		// Checks if any lengths exceed the currently displayed length range.
		// In this case it adapts the length range accordingly
		private void ValidateSpan()
		{
			int minLengthbase = int.MaxValue;
			int maxLengthbase = int.MinValue;

			HdGraphManager mgr = Manager as HdGraphManager;
			if (mgr == null)
			{
				return;
			}

			var chans = mgr.GetHdChannels(false, true);
			foreach (var chan in chans)
			{
				var hdChan = chan as HdLengthChannel;
				if (hdChan != null)
				{
					minLengthbase = Math.Min(minLengthbase, hdChan.Lengthbase);
					maxLengthbase = Math.Max(maxLengthbase, hdChan.Lengthbase);
				}
			}

			if (minLengthbase != int.MaxValue && maxLengthbase != int.MinValue)
			{
				HdLengthAlign align = Manager.Realtime ? HdLengthAlign.Right : HdLengthAlign.Center;
				if (ZoomedLengthScale.ValidateSpan(minLengthbase, maxLengthbase, align))
				{
					OnChange();
				}
			}
		}

		#endregion

		#region Content Advance

		/// <summary>
		/// Master function for all graphics update handling in the axis. This function is called each time the
		/// time reference has changed by the AdvanceChannels function. The AdvanceChannels function modifies the
		/// scales of the axis according the current setting and calculates some delta pixel values for update purposes.
		/// </summary>
		/// <param name="timeRef">Advanced time reference in micro seconds</param>
		/// <param name="deltaPixels">delta pixel advance. Only those graphs should be modified.</param>
		/// <param name="pixelStart">Indicates a fixed refresh starting at this point</param>
		/// <param name="pixelStop">Indicates the related refresh stop fixed pixel position</param>
		/// <param name="scrolling">if a pure scroll event, indicates that the pixelstart/pixelstop is not needed</param>
		private void AdvancePaint(long timeRef, int deltaPixels, int pixelStart, int pixelStop, bool scrolling)
		{
			// A scroll repaints only when the delta is non-zero; a range update repaints only when
			// the range is not empty. A delta of -1 with scrolling set, as the dirty path passes,
			// still repaints.
			if (scrolling ? deltaPixels != 0 : pixelStart != pixelStop)
			{
				// Update layout
				using (Graphics gfx = Manager.CreateGraphics())
				{
					layout.OnLayout(gfx, ZoomedScale);
				}

				// Pretty much the same for all inherited classes...
				foreach (var g in graphs)
				{
					if (!g.Visible)
					{
						continue;
					}
					if (scrolling)
					{
						g.UpdateContent(deltaPixels);
					}
					else
					{
						g.UpdateRange(pixelStart, pixelStop);
					}
				}
				foreach (var c in controls)
				{
					c.Invalidate();
				}
				// Update the dynamic scales as well
				UpdateDynamicScales(timeRef, false, false);
			}
			else
			{
				// We may still need to autoscale...
				if (CheckIfAutoscaleRequired())
				{
					UpdateDynamicScales(timeRef, true, false);
				}

				if (Manager.Config.ShowSignalBars)
				{
					foreach (var g in graphs)
					{
						if (g.Visible)
						{
							g.UpdateSignalBars();
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks if the axis is in scrolling mode or in an clean-fill up mode. Also pauses must be handled;
		/// </summary>
		/// <returns>True in case that the axis is scrolling, false otherwise</returns>
		public bool IsScrolling()
		{
			return Manager.Realtime && scrolling;
		}

		public long LengthReference
		{
			get
			{
				// A reference of zero or less is reported as long.MaxValue.
				if (lengthRef <= 0)
				{
					return long.MaxValue;
				}
				return lengthRef;
			}
		}

		public void AdvanceChannels(long timeRef)
		{
			if (layout == null)
			{
				return;
			}

			int numGaps = Gaps.Count;
			// The last gap before this advance. If a new last gap shows up later in this call, a
			// new segment has started and the view jumps to it.
			long lastGap = Gaps.Count > 0 ? Gaps[Gaps.Count - 1] : -1;	// used for empty file sweep detection of HLx files

			lengthRef = TimeToLength(timeRef);
			// Snaps the reference to whole pixels: length times gain is truncated to a pixel
			// count, then divided back. Example: gain 0.5 and length 1003 give 501 px, so the
			// length becomes 1002.
			lengthRef = (long)((long)(lengthRef * scaleGain) / scaleGain);
			// The time is re-read from the snapped length with an exact match, so the time and the
			// length reference point at the same sample. A negative result means no length channel
			// matched within its lengthbase, and the advance is skipped.
			timeRef = LengthToTime(lengthRef, true);
			if (timeRef < 0)
			{
				return;
			}

			this.scrolling = false;
			bool fastMode = false;
			bool dirtyMode = false;
			// Special - when going backwards always clear...
			if (lengthRef < prevLengthRef)
			{
				dirtyMode = true;
				lengthRef = prevLengthRef;
			}

			// Either go with a stepping or with a scrolling - depending on the settings
			if (ScrollMode == PlrLengthScrollMode.Scroll)
			{
				scrolling = true;
				ZoomedLengthScale.Advance(lengthRef);
				ManualLengthScale.Advance(lengthRef);
			}
			else
			{
				if (lengthRef > ZoomedLengthScale.Stop)
				{
					if (ScrollMode == PlrLengthScrollMode.FixedScroll)
					{
						scrolling = true;
						ZoomedLengthScale.Advance(lengthRef);
						ManualLengthScale.Advance(lengthRef);
					}
					else if (ScrollMode == PlrLengthScrollMode.FixedClear)
					{
						dirtyMode = true;
						ZoomedLengthScale.AdvanceFixed(lengthRef);
						ManualLengthScale.AdvanceFixed(lengthRef);
					}
					else if (ScrollMode == PlrLengthScrollMode.FixedIncrease)
					{
						fastMode = true;
						// With more than one gap the view follows the reference at the configured
						// span; otherwise the span doubles from the left edge, so the whole
						// product stays visible.
						if (numGaps > 1)
						{
							long span = (long)(this.spanValue.CurrentValue * 1000);
							ZoomedLengthScale.Advance(lengthRef);
							ManualLengthScale.Advance(lengthRef);
							ZoomedLengthScale.SetSpan(span, qualelia.HD.Client.Interfaces.HdLengthAlign.Right);
							ManualLengthScale.SetSpan(span, qualelia.HD.Client.Interfaces.HdLengthAlign.Right);
						}
						else
						{
							long span = ZoomedLengthScale.Span * 2;
							ZoomedLengthScale.SetSpan(span, qualelia.HD.Client.Interfaces.HdLengthAlign.Left);
							ManualLengthScale.SetSpan(span, qualelia.HD.Client.Interfaces.HdLengthAlign.Left);
						}
					}
					else if (ScrollMode == PlrLengthScrollMode.FixedIncrement)
					{
						fastMode = true;
						// Same as FixedIncrease, except the span grows by LengthIncrement times
						// 1000 instead of doubling.
						if (numGaps > 1)
						{
							long span = (long)(this.spanValue.CurrentValue * Util.MillisecondToMicrosecond);
							ZoomedLengthScale.Advance(lengthRef);
							ManualLengthScale.Advance(lengthRef);
							ZoomedLengthScale.SetSpan(span, qualelia.HD.Client.Interfaces.HdLengthAlign.Right);
							ManualLengthScale.SetSpan(span, qualelia.HD.Client.Interfaces.HdLengthAlign.Right);
						}
						else
						{
							long span = ZoomedLengthScale.Span + (long)(LengthIncrement * 1000);
							ZoomedLengthScale.SetSpan(span, qualelia.HD.Client.Interfaces.HdLengthAlign.Left);
							ManualLengthScale.SetSpan(span, qualelia.HD.Client.Interfaces.HdLengthAlign.Left);
						}

					}
				}
			}

			// Last, read the gaps and span values
			HdGraphManager mgr = Manager as HdGraphManager;
			if (mgr != null)
			{
				var chans = mgr.GetHdChannels(false, true);
				foreach (var chan in chans)
				{
					OnChannelDataUpdated(chan);
				}
			}

			// A change in the gap count shifts every pixel after the new gap, so an incremental
			// paint would draw at stale positions.
			if (numGaps != Gaps.Count)
			{
				dirtyMode = true;	// in case that the gaps changed, we should avoid to use fast mode...
			}

			// Special - always shift to the last gap in case of endless rec selection. Expand the graph...
			if (ScrollMode != PlrLengthScrollMode.Scroll && Gaps.Count > 0)
			{
				long gapStart = Gaps[Gaps.Count - 1];
				if (lastGap != gapStart)
				{
					ZoomedLengthScale.Goto(gapStart + 1, qualelia.HD.Client.Interfaces.HdLengthAlign.Left);
					ManualLengthScale.Goto(gapStart + 1, qualelia.HD.Client.Interfaces.HdLengthAlign.Left);
					ZoomedLengthScale.SetSpan((long)(this.spanValue.CurrentValue * Util.MillisecondToMicrosecond), qualelia.HD.Client.Interfaces.HdLengthAlign.Left);
					ManualLengthScale.SetSpan((long)(this.spanValue.CurrentValue * Util.MillisecondToMicrosecond), qualelia.HD.Client.Interfaces.HdLengthAlign.Left);
					fastMode = true;
				}
			}

			// first update the gap counters to calculate the new pixels...
			UpdateGapsPx();

			if (fastMode)
			{
				OnChange();		// this forces a full clear and redraw
			}
			else if (dirtyMode)
			{
				prevDeltaPixels = 0;
				AdvancePaint(timeRef, -1, 0, 0, true);
			}
			else
			{
				if (scrolling)
				{
					// Pixels moved since the last advance; the fractional remainder carries into
					// the next call so sub-pixel steps add up instead of being dropped. Example:
					// with a gain of 0.4 px per unit, three steps of 2 units give 0.8, 1.6 and 2.4
					// px, which become deltas of 0, 1 and 1 with 0.4 left over, not 0, 0 and 0.
					double retVal = (lengthRef - prevLengthRef) * scaleGain;
					retVal += prevDeltaPixels;

					int delta = (int)retVal;
					prevDeltaPixels = retVal - delta;
					AdvancePaint(timeRef, delta, 0, 0, true);
				}
				else
				{
					// Non-scrolling step: only the pixel band between the old and new reference is
					// redrawn.
					int prevPix = (int)LengthToPixel(prevLengthRef);
					int curPix = (int)LengthToPixel(lengthRef);
					AdvancePaint(timeRef, 0, prevPix, curPix, false);
				}
			}

			// Set last, so the next call measures its delta against the reference that was
			// actually used, including the backwards clamp.
			prevLengthRef = lengthRef;
		}

		public void AddLiveChannels(ICollection<HdChannel> channels)
		{
			// Add the dynamic range and pause channel n to the list - if applicable
			if (spanValue.channel is HdChannel spanChannel)
			{
				channels.Add(spanChannel);
			}
			if (PauseChannel is HdChannel pauseChannel)
			{
				channels.Add(pauseChannel);
			}
		}

		private void UpdateDynamicRange(long timeRef)
		{
			if (spanValue.UpdateValue(timeRef))
			{
				long span = (long)(this.spanValue.CurrentValue * 1000);
				ManualLengthScale.SetSpan(span, qualelia.HD.Client.Interfaces.HdLengthAlign.Right);
				ZoomedLengthScale.SetSpan(span, qualelia.HD.Client.Interfaces.HdLengthAlign.Right);
				OnChange();
			}
		}

		public void AdvanceLiveChannels(long timeRef)
		{
			// Update the pause state
			UpdatePaused(timeRef);

			if (isPaused)
			{
				// The axis has to look for the PrevRefUnpaused time reference - thus a different
				// region than the current time axis position.
				return;
			}

			// Update the dynamic range if applicable
			UpdateDynamicRange(timeRef);
			UpdateManualScales(timeRef);
		}

		#endregion

		public ITimeScale ZoomedTimeScale
		{
			get => Zoomed as ITimeScale;
			set => Zoomed = value as HdLengthScale;
		}

		public void ButtonPan(bool back, bool fast)
		{
			if (ZoomButtonOptions == null)
			{
				return;
			}
			// Any button pan leaves realtime mode, so live advancing does not undo the pan.
			Manager.Realtime = false;
			if (ZoomButtonOptions.IsAbsolute(fast))
			{
				// A pan step in milliseconds converted to pixels over the current span. Example:
				// 10 ms over a 100000 span on 500 px gives 50 px.
				int delta = (int)((double)((fast ? ZoomButtonOptions.PanLargeStep : ZoomButtonOptions.PanStep) * Util.MillisecondToMicrosecond) / ZoomedLengthScale.Span * PixelRange);

				if (ZoomedScale.Drag(back ? delta : -delta, PixelRange))
				{
					OnChange();
				}
			}
			else
			{
				double factor = fast ? ZoomButtonOptions.PanLargeFactor : ZoomButtonOptions.PanFactor;

				// Relative pan: the window moves by the factor of its span while the span stays
				// the same.
				if (back)
				{
					Zoomed = Zoomed.Zoom(-factor, 1 - factor);
				}
				else
				{
					Zoomed = Zoomed.Zoom(factor, 1 + factor);
				}
			}
		}

		public void ButtonZoom(bool zoomout)
		{
			if (ZoomButtonOptions == null)
			{
				return;
			}
			double zoomFactor = ZoomButtonOptions.ZoomFactor;
			if (!zoomout)
			{
				zoomFactor = 1.0 / zoomFactor;
			}

			// In realtime the zoom keeps the right edge fixed; otherwise it zooms about the
			// center. Zooming in uses the reciprocal of the factor.
			if (Manager.Realtime)
			{
				//Realtime Mode
				Zoomed = ZoomedLengthScale.Zoom(1 - zoomFactor, 1, ZoomPosition.Max);
			}
			else
			{
				//Normal Mode
				Zoomed = ZoomedLengthScale.Zoom(0.5 * (1 - zoomFactor), 0.5 * (1 + zoomFactor), ZoomPosition.Center);
			}
		}

		#region Xml stuff

		protected override void InternalSaveToXml(XmlWriter xmlOut)
		{
			Util.SaveChannel(xmlOut, "PauseChannel", PauseChannelId, UsePauseChannel);
			ZoomButtonOptions.WriteToXml(xmlOut, "ZoomButtonOptions");
			this.spanConfig.SaveToXml(xmlOut, "SpanConfig", true);
			XmlHelper.AddElement(xmlOut, "Unit", Unit);
			XmlHelper.AddElement(xmlOut, "GapWidthPx", GapWidthPx);
			XmlHelper.AddElement(xmlOut, "ScrollMode", (int)ScrollMode);
			XmlHelper.AddElement(xmlOut, "LengthIncrement", LengthIncrement);

			base.InternalSaveToXml(xmlOut);
		}

		protected override void InternalLoadFromXml(XmlNode axisNode, int version)
		{
			string unparsedPauseChannel = string.Empty;
			Util.LoadChannel(axisNode, "PauseChannel", ref unparsedPauseChannel, ref usePauseChannel);
			// Set through the property so the previous pause channel is unregistered and the new
			// one is registered.
			PauseChannelId = unparsedPauseChannel;

			ZoomButtonOptions.LoadFromXml(axisNode, "ZoomButtonOptions", version);
			this.spanConfig.LoadFromXml(axisNode, "SpanConfig");
			Unit = XmlHelper.LoadElementString(axisNode, "Unit", Unit);
			GapWidthPx = XmlHelper.LoadElementInt(axisNode, "GapWidthPx", GapWidthPx);
			ScrollMode = (PlrLengthScrollMode)XmlHelper.LoadElementInt(axisNode, "ScrollMode", (int)ScrollMode);
			LengthIncrement = XmlHelper.LoadElementDouble(axisNode, "LengthIncrement", LengthIncrement);
			// Reapplies the loaded span to the scales after every field is read.
			ApplySpanConfig();

			base.InternalLoadFromXml(axisNode, version);
		}

		#endregion

		#region Factory Methods

		internal override IXAxisCreator GetXAxisCreator()
		{
			return new HdLengthAxisCreator(spanConfig, ScrollMode, Unit, LengthIncrement);
		}

		protected class HdLengthAxisCreator : IXAxisCreator
		{
			private readonly PrefDynamicValue lengthRange;
			private readonly PlrLengthScrollMode scrollingMode;
			private readonly string lengthUnit;
			private readonly double lengthIncrement;

			public HdLengthAxisCreator(PrefDynamicValue lengthRange, PlrLengthScrollMode scrollingMode, string lengthUnit, double lengthIncrement)
			{
				this.lengthRange = lengthRange.Clone();
				this.scrollingMode = scrollingMode;
				this.lengthUnit = lengthUnit;
				this.lengthIncrement = lengthIncrement;
			}
			/// <summary>
			/// Returns null unless a length axis is requested. Each created axis gets its own copy
			/// of the span config.
			/// </summary>
			public XAxis CreateAxis(GraphManager graphManager, bool bLength)
			{
				if (!bLength)
				{
					return null;
				}
				return new HdLengthAxis(graphManager as HdGraphManager, lengthRange.Clone(), scrollingMode, lengthUnit, lengthIncrement);
			}
		}

		#endregion

	}
}
