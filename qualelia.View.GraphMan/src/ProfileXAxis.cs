using System;
using System.Windows.Forms;
using System.Xml;

using qualelia.Client.View;
using qualelia.Client.Data;
using qualelia.Utilities.Interfaces;

using qualelia.View.GraphMan.Utility;
using qualelia.View.GraphMan.Common;
using qualelia.View.Utility;

using qualelia.HD.Common;
using static qualelia.HD.View.HdSignalTree;

namespace qualelia.View.GraphMan
{
    using XmlHelper = qualelia.View.Utility.XmlHelper;
    using TimeRange = qualelia.Client.Data.TimeRange;
    public class ProfileXAxis : XAxis
    {
        private TimeRange fileRange;

        /// <summary>
        /// The base gets no scale; the only scale is a ProfileScale limited to the file range,
        /// pushed as the bottom of the scale stack.
        /// </summary>
        public ProfileXAxis(GraphManager manager, qualelia.Client.Data.TimeRange emptyRange, double scale, string unit)
            : base(manager,null)
        {
            fileRange = emptyRange;
            ProfileScale scProfile = new ProfileScale(fileRange.Range, manager, scale, unit);
            scProfile.SetLimits(fileRange.Begin, fileRange.End);
            scaleStack.Add(scProfile);
        }
        public override AxisType AxisType { get { return AxisType.Profile; } }

        public override long XTicks
        {
            get { return ((ProfileScale)ZoomedScale).XTicks; }
        }

        public override long YTicks
        {
            get { return ((ProfileScale)ZoomedScale).YTicks; }
        }

        //override
        public override TimeRange Range
        {
            get { return new TimeRange(XTicks, YTicks); }
        }

        protected override void UpdateScalingFactors()
        {
            // Profile positions are divided by 10 so one scale unit equals ten position ticks;
            // PixelToTimestamp multiplies by 10 and TimestampToPixel divides by 10, and the three
            // must agree.
            double rangeT = (YTicks - XTicks) / 10.0;
            // Gain amd Offset for complete Range (measured in pixel)
            double pixGr = PixelRange / rangeT;

            Graph xGraph = GetXAxisGraph();

            // The two reversed layouts start at PixelRange with a negative gain, so the range end
            // (YTicks) lands at pixel 0 and XTicks at the far edge. For example, PixelRange 500
            // over 1000 ticks gives gain -5 per unit.
            switch (Manager.LayoutType)
            {
                case LayoutType.RightToLeft:
                    scaleOffset = 0;
                    scaleGain = pixGr;
                    break;
                case LayoutType.LeftToRight:
                    scaleOffset = PixelRange;
                    // When signal bars take space, the offset is shifted by the gap between the
                    // bars and the inner plot area so the axis lines up with the plot, not the
                    // bars.
                    if (xGraph != null && xGraph.rectBars.Width > 0)
                        scaleOffset += xGraph.rectInner.X - xGraph.rectBars.X;
                    scaleGain = -pixGr;
                    break;
                case LayoutType.TopToBottom:
                    scaleOffset = PixelRange;
                    if (xGraph != null && xGraph.rectBars.Height > 0)
                        scaleOffset += xGraph.rectXAxis.Y - xGraph.rectBars.Y;
                    scaleGain = -pixGr;
                    break;
                case LayoutType.BottomToTop:
                    scaleOffset = 0;
                    scaleGain = pixGr;
                    break;
            }
        }

        public override void PixelToScalePosition(int pixel, out long timestamp, out double scalePos)
        {
            // Pixel -2 asks for the last position (YTicks) and -1 asks for "no position"
            // (long.MinValue); any other value is converted through the pixel mapping.
            if (pixel == -2)
                timestamp = LastPosition;
            else if (pixel == -1)
                timestamp = long.MinValue;
            else
                timestamp = PixelToTimestamp(pixel);

            // The scale position is in seconds (10,000,000 ticks per second), measured from
            // XTicks, so the left edge of the range is 0. A long.MinValue timestamp gives a very
            // large negative value here.
            scalePos = ((double)timestamp - XTicks) / 10000000.0;
		}

		public override double TimestampToScalePosition(long timestamp)
		{
			return (timestamp - XTicks) / 10000000.0;
		}

        /// <summary>
        /// This inverts TimestampToPixel. The result is truncated toward zero by the cast, so a
        /// round trip can lose up to 9 ticks.
        /// </summary>
        public override long PixelToTimestamp(double val)
        {
            double scalePos = (val - scaleOffset) / scaleGain;
            return XTicks + (long)(scalePos * 10);
        }

        public override double TimestampToPixel(long val)
        {
            double val2 = (val - XTicks) / 10.0;
            return scaleGain * val2 + scaleOffset;
        }

        /// <summary>
        /// Order matters here. The unzoomed scale is reset to the new file range and anchored at
        /// its end first, then every channel is flagged for autoscale, and only then are the
        /// dynamic scales refreshed up to the new end and the view redrawn.
        /// </summary>
        public void SetFileRange(TimeRange range)
        {
            fileRange = range;
            ProfileScale scaleProfile = Unzoomed as ProfileScale;
            if (scaleProfile == null)
                return;
            scaleProfile.SetLimits(range.Begin, range.End);
            scaleProfile.SpanSoll = range.Range;
            scaleProfile.SetReference(range.End);
            // The modified scale is assigned back so the setter can run whatever it does on a
            // change.
            Unzoomed = scaleProfile;

            foreach (Graph g in graphs)
                foreach (YAxis y in g.yAxises)
                    foreach (ChannelRef r in y.channelRefs)
                        r.RequiresAutoscale = true;

            UpdateDynamicScales(scaleProfile.YTicks, true, true);
            Manager.Invalidate(true);
        }

        public void OnNewSignalDataAvailable()
        {
            UpdateDynamicScales(YTicks, true, true);
            Manager.Invalidate(true);
        }

        /// <summary>
        /// While loading, the file-range scale replaces slot 0 directly. Otherwise it goes through
        /// the Unzoomed setter. In both cases limits, span and reference come from the stored
        /// fileRange.
        /// </summary>
        public void ApplyConfiguration(bool bLoading)
        {
            ProfileScale scaleProfile = Unzoomed as ProfileScale;
            if (scaleProfile == null)
                return;
            scaleProfile.SetLimits(fileRange.Begin, fileRange.End);
            scaleProfile.SpanSoll = fileRange.Range;
            scaleProfile.SetReference(fileRange.End);
            if (bLoading)
                scaleStack[0] = scaleProfile; //First Scale holds file range
            else
                Unzoomed = scaleProfile;
        }

        public override Func<IViewPropertiesNode> CreatePropertiesNode(IViewHost3 host, bool isPlr, qualelia.HD.View.HdSignalTree.Properties hdProp)
        {
            return null;
        }

        /// <summary>
        /// For profiles the last position is always the end of the current zoomed range.
        /// </summary>
        public override long LastPosition
        {
            get { return YTicks; }
        }
    }

	#region AxisZoomButtonOptions
	/// <summary>
	/// Stores special options for the zoom/pan buttons in the AxisControl.
	/// </summary>
	[Serializable]
	public class AxisZoomButtonOptions
	{
		/// <summary>
		/// True iff the ZoomButton should be visible
		/// </summary>
		public bool Enabled;

		/// <summary>
		/// How time zoom should be adjusted when ZoomButton is pressed
		/// </summary>
		public double ZoomFactor;

		/// <summary>
		/// How time zoom should be adjusted when ZoomInButton or ZoomOutButton is pressed
		/// </summary>
		public double PanFactor;

		/// <summary>
		/// How time zoom should be adjusted when PanInLargeButton or PanOutLargeButton is pressed
		/// </summary>
		public double PanLargeFactor;

		/// <summary>
		/// How many seconds the plot range should be increased when PanInButton is pressed
		/// </summary>
		public long PanStep;

		/// <summary>
		/// How many seconds the plot range should be increased while PanInLargeButton is pressed
		/// </summary>
		public long PanLargeStep;

		/// <summary>
		/// Gets a value indicating whether the PanInButton performs an absolute or relative jump
		/// </summary>
		public bool PanAbsolute 
		{ 
			// Absolute versus relative is encoded in the sign of the step. Positive steps are
			// absolute; zero or negative steps are relative. The defaults -10 and -60 are
			// therefore relative.
			get	{ return PanStep > 0; } 
		}

		/// <summary>
		/// Gets a value indicating whether the PanInLargeButton performs an absolute or relative jump
		/// </summary>
		public bool PanLargeAbsolute 
		{ 
			get	{ return PanLargeStep > 0; } 
		}

		/// <summary>
		/// Returns wheter given Button performs an absolute or relative jump
		/// </summary>
		/// <param name="bLarge"></param>
		/// <returns></returns>
		public bool IsAbsolute(bool bLarge) 
		{ 
			return bLarge ? PanLargeAbsolute : PanAbsolute;
		}

		public AxisZoomButtonOptions()
		{
			Enabled = false;
			ZoomFactor = 2.0;
			PanFactor = 0.75;
			PanLargeFactor = 2.0;
			PanStep = -10;
			PanLargeStep = -60;
		}

		/// <summary>
		/// Only the child element with the given name is read. If it is missing, all current values
		/// are kept, and each missing field falls back to its current value.
		/// </summary>
		public void LoadFromXml(XmlNode axisNode, string name, int version)
		{
			XmlNode oZoomNode = axisNode[name];
			if (oZoomNode == null)
				return;
			Enabled = XmlHelper.LoadElementBool(oZoomNode, nameof(Enabled), Enabled);
			ZoomFactor = XmlHelper.LoadElementDouble(oZoomNode, nameof(ZoomFactor), ZoomFactor);
			PanFactor = XmlHelper.LoadElementDouble(oZoomNode, nameof(PanFactor), PanFactor);
			PanLargeFactor = XmlHelper.LoadElementDouble(oZoomNode, nameof(PanLargeFactor), PanLargeFactor);
			PanStep = XmlHelper.LoadElementInt64(oZoomNode, nameof(PanStep), PanStep);
			PanLargeStep = XmlHelper.LoadElementInt64(oZoomNode, nameof(PanLargeStep), PanLargeStep);
		}

		/// <summary>
		/// Saves the date to the XML file
		/// </summary>
		/// <param name="xmlOut">Stream of XML file</param>
		/// <param name="name">Name of the XML subtree</param>
		public void WriteToXml(XmlWriter xmlOut, string name)
		{
			xmlOut.WriteStartElement(name);
			XmlHelper.AddElement(xmlOut, nameof(Enabled), Enabled);
			XmlHelper.AddElement(xmlOut, nameof(ZoomFactor), ZoomFactor);
			XmlHelper.AddElement(xmlOut, nameof(PanFactor), PanFactor);
			XmlHelper.AddElement(xmlOut, nameof(PanLargeFactor), PanLargeFactor);
			XmlHelper.AddElement(xmlOut, nameof(PanStep), PanStep);
			XmlHelper.AddElement(xmlOut, nameof(PanLargeStep), PanLargeStep);
			xmlOut.WriteEndElement();
		}

		/// <summary>
		/// Makes a deep copy of this instance
		/// </summary>
		/// <returns> the new object</returns>
		public AxisZoomButtonOptions Clone()
		{
			return new AxisZoomButtonOptions()
            { 
				Enabled = Enabled, 
				ZoomFactor = ZoomFactor,
				PanFactor = PanFactor, 
				PanLargeFactor = PanLargeFactor,
				PanStep = PanStep,
				PanLargeStep = PanLargeStep,
			};
		}

		/// <summary>
		/// Loads the settings from the registry
		/// </summary>
		/// <param name="section">Section</param>
		/// <param name="subsection">Name of the subsection</param>
		public void LoadFromRegistry(string section, string subsection)
		{
			// Settings go under a subkey formed as section\subsection; SaveToRegistry must build
			// the same path.
			section += "\\" + subsection;
			IProfiler profiler = Util.profiler;
			Enabled			= profiler.ReadProfileBool(section, nameof(Enabled), Enabled);
			ZoomFactor		= profiler.ReadProfileDouble(section, nameof(ZoomFactor), ZoomFactor);
			// The registry value name is spelled "PanFacor", and SaveToRegistry uses the same
			// spelling; changing one without the other would make the saved PanFactor unreadable.
			PanFactor		= profiler.ReadProfileDouble(section, "PanFacor", PanFactor);
			PanLargeFactor	= profiler.ReadProfileDouble(section, nameof(PanLargeFactor), PanLargeFactor);
			// Steps are stored as doubles in the registry and truncated back to long when read.
			PanStep			= (long)profiler.ReadProfileDouble(section, nameof(PanStep), PanStep);
			PanLargeStep	= (long)profiler.ReadProfileDouble(section, nameof(PanLargeStep), PanLargeStep);
		}

		/// <summary>
		/// Saves the date to the Registry
		/// </summary>
		/// <param name="section">Section</param>
		/// <param name="subsection">Name of the subsection</param>
		public void SaveToRegistry(string section, string subsection)
		{
			section += "\\" + subsection;
			IProfiler profiler = Util.profiler;
			profiler.WriteProfileBool(section, nameof(Enabled), Enabled);
			profiler.WriteProfileDouble(section, nameof(ZoomFactor), ZoomFactor);
			profiler.WriteProfileDouble(section, "PanFacor", PanFactor);
			profiler.WriteProfileDouble(section, nameof(PanLargeFactor), PanLargeFactor);
			profiler.WriteProfileDouble(section, nameof(PanStep), PanStep);
			profiler.WriteProfileDouble(section, nameof(PanLargeStep), PanLargeStep);
		}
	}
	#endregion
}
