/*
 * Paints the frequency bands of spectrum curves on one chart: shading, edge, peak, peak-frequency,
 * RMS and event-limit lines, optional limit polylines and text labels that are placed so they do
 * not overlap. It also turns mouse moves and clicks into band and marker highlighting, marker
 * drags and band collapse toggles. UpdateBandMetadata keeps one ChartBandMetadata per curve band
 * in BandMetadata. PaintFinishedBands syncs that state and then runs three passes that fill hit
 * rectangles, forbidden areas and labels. On later moves, OnMouseMove tests those hit rectangles,
 * sets highlight flags and invalidates, so the next paint adds hover labels. Labels are placed by
 * grid searches over band strips, which a sweep over band pixel edges builds, and over free
 * rectangles that avoid earlier labels, their lines and the forbidden areas; GetSomeLabelHelp
 * expands placeholder templates into label text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using qualelia.FFT.Managed;
using qualelia.Logging;
using qualelia.View.FFT.Properties;
using qualelia.View.Utility;
using cytaRio.Shared.Inspectra;
using cytaRio.Shared.Inspectra.CurveData;

namespace qualelia.View.FFT;

public class SpectrumSlaveChart : SlaveChart
{
	/// <summary>
	/// Names the band feature that a label or highlight request refers to. HighlightBand maps each
	/// value except None to one highlight flag, and None sets only the band flag. Feature and event
	/// labels store the value in BandParameters.
	/// </summary>
	public enum BandPar
	{
		Peak,
		PeakFreq,
		RMS,
		Lower,
		Upper,
		PeakAlert,
		RMSAlert,
		PeakAlarm,
		RMSAlarm,
		None
	}

	public enum TriangleKind
	{
		Band,
		Marker
	}

	/// <summary>
	/// View state for one band of one curve: the settings-side metadata, the hover flags written by
	/// OnMouseMove and HighlightBand, and the hit rectangles in client pixels that
	/// PaintFinishedBands writes and OnMouseMove reads. An instance survives UpdateBandMetadata as
	/// long as its band number is still configured, so hover state is kept when settings change.
	/// </summary>
	public class ChartBandMetadata
	{
		/// <summary>
		/// Replaced in place by UpdateBandMetadata. The band number inside it is the key that
		/// matches results, metadata and hit areas throughout this class.
		/// </summary>
		public ViewBandMetadata bandMetadata;

		public bool HighlightCross;

		public bool HighlightPeakFreq;

		public bool HighlightPeak;

		public bool HighlightRMS;

		public bool HighlightLower;

		public bool HighlightUpper;

		public bool HighlightPeakAlert;

		public bool HighlightPeakAlarm;

		public bool HighlightRMSAlert;

		public bool HighlightRMSAlarm;

		public bool HighlightBand;

		/// <summary>
		/// Per-band choice to show more of a band on curves that support collapsing. A collapsed
		/// band then gets a low shaded strip, and in line band mode the band is drawn as a
		/// rectangle instead of a centre line. Hover handling does not clear it.
		/// </summary>
		public bool VisualizeBandBetter;

		/// <summary>
		/// Pass 2 of PaintFinishedBands visits only bands for which this is true, and
		/// GetHighlightedBands reports them. VisualizeBandBetter does not count.
		/// </summary>
		public bool HighlightAnything => HighlightCross || HighlightPeakFreq || HighlightPeak || HighlightRMS || HighlightLower || HighlightUpper || HighlightPeakAlert || HighlightPeakAlarm || HighlightRMSAlert || HighlightRMSAlarm || HighlightBand;

		/// <summary>
		/// Hit rectangles in client pixels. An empty rectangle contains no point, so an area the
		/// last paint did not set never matches the mouse. Pass 0 of PaintFinishedBands resets the
		/// band, edge, peak, peak-frequency, RMS and triangle areas; the event areas are written
		/// when their lines are drawn.
		/// </summary>
		public Rectangle MouseRectangleCross = Rectangle.Empty;

		public Rectangle MouseRectanglePeakFreq = Rectangle.Empty;

		public Rectangle MouseRectanglePeak = Rectangle.Empty;

		public Rectangle MouseRectangleRMS = Rectangle.Empty;

		public Rectangle MouseRectangleLower = Rectangle.Empty;

		public Rectangle MouseRectangleUpper = Rectangle.Empty;

		public Rectangle MouseRectanglePeakAlert = Rectangle.Empty;

		public Rectangle MouseRectanglePeakAlarm = Rectangle.Empty;

		public Rectangle MouseRectangleRMSAlert = Rectangle.Empty;

		public Rectangle MouseRectangleRMSAlarm = Rectangle.Empty;

		public Rectangle MouseRectangleBand = Rectangle.Empty;

		/// <summary>
		/// Bounding box of the band's collapse triangle, taken from the band stack layer. A hit
		/// also needs PointIsInTriangle, which derives the triangle base from this box.
		/// </summary>
		public Rectangle MouseRectangleTriangle = Rectangle.Empty;
	}

	/// <summary>
	/// Connection line of a label. StartPoint lies on the band feature or inside the band, and
	/// EndPoint lies on the edge of the label box, as FindFreeRectangle returns them.
	/// </summary>
	private class LabelLine
	{
		public Point StartPoint;

		public Point EndPoint;
	}

	/// <summary>
	/// One placed label box with its connection line. Labels are collected during a paint and drawn
	/// at its end. Later placement searches treat earlier labels, their start dots and their lines
	/// as occupied.
	/// </summary>
	private class BandLabel
	{
		public Rectangle Rect;

		public LabelLine Line;

		public List<BandPar> BandParameters;

		/// <summary>
		/// Joined with newlines into one box text when drawn.
		/// </summary>
		public List<string> Texts;

		/// <summary>
		/// Highlighted labels are drawn in the lightened band colour.
		/// </summary>
		public bool Highlight;

		public List<int> BandNumbers;

		public Guid CurveId;

		public int CurveColorIndex;

		public readonly Point DiamondLocation = Point.Empty;

		public double X = double.MaxValue;

		public double Y = double.MaxValue;

		/// <summary>
		/// Widened polygon of Line, built the first time a search without time limit needs it.
		/// Labels are rebuilt on every paint, so the cache lasts for one paint.
		/// </summary>
		public List<ClipperLib.IntPoint> PolygonOfLabelLine;

		public Color BandColor;

		/// <summary>
		/// When set, a 6 px dot is drawn at the line start. Only labels anchored at a free point
		/// inside a band set it.
		/// </summary>
		public bool UseLabelStartCircle;
	}

	private class BandAndCurve
	{
		public ChartBandMetadata ChartBandMetadata;

		public readonly BandInformation BandInformation;

		public SpectrumSlaveCurve Curve;

		public BandAndCurve(ChartBandMetadata chartBandMetadata, BandInformation bandInformation, SpectrumSlaveCurve curve)
		{
			ChartBandMetadata = chartBandMetadata;
			BandInformation = bandInformation;
			Curve = curve;
		}

		/// <summary>
		/// Orders bands with equal bounds by peak. An active peak sorts before an inactive one. The
		/// first comparison uses first.Lower against first.Upper, not against the second band.
		/// </summary>
		public static int CompareBandAndCurve(BandAndCurve first, BandAndCurve second)
		{
			double lower = first.BandInformation.Result.Lower;
			double upper = first.BandInformation.Result.Upper;
			int comparison = lower.CompareTo(upper);
			if (comparison == 0)
			{
				if (first.BandInformation.Result.PeakActive && second.BandInformation.Result.PeakActive)
				{
					return first.BandInformation.Result.Peak.CompareTo(second.BandInformation.Result.Peak);
				}
				if (!first.BandInformation.Result.PeakActive && second.BandInformation.Result.PeakActive)
				{
					return 1;
				}
				if (first.BandInformation.Result.PeakActive && !second.BandInformation.Result.PeakActive)
				{
					return -1;
				}
				return 0;
			}
			return comparison;
		}
	}

	/// <summary>
	/// One band of one curve. Contains and Find compare these by reference. Asking whether a strip
	/// holds a band therefore relies on the same instance being reused, and FillBandMiniRectangles
	/// does this by taking SpecificBands[0] of each band rectangle.
	/// </summary>
	private class SpecificBand
	{
		public readonly ChartBandMetadata ChartBandMetadata;

		public readonly BandInformation BandInformation;

		public SpectrumSlaveCurve Curve;

		public SpecificBand(ChartBandMetadata chartBandMetadata, BandInformation bandInformation, SpectrumSlaveCurve curve)
		{
			ChartBandMetadata = chartBandMetadata;
			BandInformation = bandInformation;
			Curve = curve;
		}
	}

	/// <summary>
	/// A band's pixel rectangle together with the bands it stands for. Setting PixelRect recomputes
	/// Center, so Center stays valid only while writes go through that setter.
	/// </summary>
	private class BandRectangle
	{
		public readonly List<SpecificBand> SpecificBands;

		private Rectangle pixelRect;

		private Point center;

		public Rectangle PixelRect
		{
			get
			{
				return pixelRect;
			}
			set
			{
				pixelRect = value;
				// Integer division: left 10 and right 21 give centre X 15.
				center = new Point((pixelRect.Left + pixelRect.Right) / 2, (pixelRect.Bottom + pixelRect.Top) / 2);
			}
		}

		public Point Center => center;

		/// <summary>
		/// The passed list is kept as is, not copied. BandMiniRectangle receives a fresh copy from
		/// its caller.
		/// </summary>
		protected BandRectangle(List<SpecificBand> specificBands)
		{
			SpecificBands = specificBands;
			PixelRect = Rectangle.Empty;
		}

		private BandRectangle(ChartBandMetadata chartBandMetadata, BandInformation bandInformation, SpectrumSlaveCurve curve)
		{
			SpecificBands = new List<SpecificBand>();
			SpecificBands.Add(new SpecificBand(chartBandMetadata, bandInformation, curve));
			PixelRect = Rectangle.Empty;
		}

		/// <summary>
		/// Builds the rectangle of one band from the axis scales, shifted by the client offset. It
		/// is used for label layout and hit ordering, not for drawing.
		/// </summary>
		public BandRectangle(ChartBandMetadata chartBandMetadata, BandInformation bandInformation, SpectrumSlaveCurve curve, ScaleDouble baseScale, ScaleDouble valueScale, BandEndsAt endsAt, bool collapsedBandsEnabled, Size offset)
			: this(chartBandMetadata, bandInformation, curve)
		{
			// Taken from the band metadata alone. The drawing code also requires curve support
			// before treating a band as collapsed.
			bool showCollapsed = chartBandMetadata.bandMetadata.ShowCollapsed;
			// Top value of the band: the peak or the RMS when the band ends there and that value
			// is active, 0 for collapsed bands, and the scale maximum otherwise. A band that ends
			// at Peak but has no active peak ends at 0.0.
			double value = (double)((endsAt == BandEndsAt.Peak && bandInformation.Result.PeakActive && !showCollapsed) ? bandInformation.Result.Peak : ((endsAt == BandEndsAt.RMS && bandInformation.Result.RMSActive && !showCollapsed) ? bandInformation.Result.RMS : ((endsAt != BandEndsAt.TopOfGraph || showCollapsed) ? 0.0 : valueScale.Max)));
			// Pixel of the chosen top value, moved by the client offset so it matches client
			// coordinates.
			int top = valueScale.TransformToPixel(value) + offset.Height;
			// The bottom is the scale minimum when bands start at the bottom, otherwise the pixel
			// of value 0.
			int bottom = offset.Height + (collapsedBandsEnabled ? valueScale.TransformToPixel(valueScale.Min) : valueScale.TransformToPixel(0.0));
			// Left and right pixels come from the band bounds in axis units.
			int left = baseScale.TransformToPixel(bandInformation.Result.Lower) + offset.Width;
			// The offset is added on both sides and cancels, so the width is the pixel distance of
			// the bounds. It is negative if the Upper pixel lies left of the Lower pixel.
			int width = baseScale.TransformToPixel(bandInformation.Result.Upper) + offset.Width - left;
			int height = bottom - top;
			PixelRect = RectangleExt.Create(left, top, width, height);
		}

		/// <summary>
		/// Manhattan distance from the rectangle centre. Example: centre (15, 20) and point (10,
		/// 30) give 5 + 10 = 15.
		/// </summary>
		public int GetManhatDistanceTo(Point location)
		{
			return Math.Abs(center.X - location.X) + Math.Abs(center.Y - location.Y);
		}

		/// <summary>
		/// Orders by left pixel, then by top pixel. Band rectangles are sorted this way before
		/// indexing, so bands starting at the same pixel are listed top first.
		/// </summary>
		public static int CompareWithPixels(BandRectangle first, BandRectangle second)
		{
			int comparison = first.PixelRect.Left.CompareTo(second.PixelRect.Left);
			if (comparison == 0)
			{
				comparison = first.PixelRect.Top.CompareTo(second.PixelRect.Top);
			}
			return comparison;
		}

		public static int CompareWithPixelsHeightOnly(BandRectangle first, BandRectangle second)
		{
			return first.PixelRect.Top.CompareTo(second.PixelRect.Top);
		}

		/// <summary>
		/// Copies the list of bands but shares its SpecificBand entries, keeps top and height, and
		/// sets new left and right pixels. Example: newLeft 40 and newRight 90 give X 40 and width
		/// 50.
		/// </summary>
		public BandRectangle Clone(int newLeft, int newRight)
		{
			BandRectangle bandRectangle = new BandRectangle(new List<SpecificBand>(SpecificBands));
			Rectangle pixelRect = PixelRect;
			pixelRect.Location = new Point(newLeft, pixelRect.Top);
			pixelRect.Width = newRight - newLeft;
			bandRectangle.PixelRect = pixelRect;
			return bandRectangle;
		}
	}

	/// <summary>
	/// A strip of one band between two neighbouring edge keys of the sweep. It lists the bands from
	/// the topmost down to the one it belongs to.
	/// </summary>
	private class BandMiniRectangle : BandRectangle
	{
		public BandMiniRectangle(List<SpecificBand> specificBands, Rectangle pixelRect)
			: base(specificBands)
		{
			// Set through the base setter, so Center is computed for the strip.
			PixelRect = pixelRect;
		}
	}

	/// <summary>
	/// An entry of the edge index: the band rectangle and whether the key is its left (start) or
	/// right (end) pixel.
	/// </summary>
	private class StartOrEndBandRectangle
	{
		public readonly bool StartTrueEndFalse;

		public readonly BandRectangle BandRectangle;

		public StartOrEndBandRectangle(bool startTrueEndFalse, BandRectangle bandRectangle)
		{
			StartTrueEndFalse = startTrueEndFalse;
			BandRectangle = bandRectangle;
		}

		/// <summary>
		/// Sorts by ascending Top, so the band that reaches highest on screen comes first in the
		/// active list of the sweep.
		/// </summary>
		public static int CompareWithPixelsHeightOnlyInverse(StartOrEndBandRectangle first, StartOrEndBandRectangle second)
		{
			return first.BandRectangle.PixelRect.Top.CompareTo(second.BandRectangle.PixelRect.Top);
		}
	}

	/// <summary>
	/// Carries the reference point the comparison needs, because a Comparison delegate takes only
	/// two arguments. Point must be set before sorting.
	/// </summary>
	private class BandMiniRectangleSorter
	{
		public Point Point;

		/// <summary>
		/// Strip size wins over distance. A strip holding one band at distance 50 sorts before a
		/// strip holding two bands at distance 5.
		/// </summary>
		public int CompareWithDistanceToPointAndNbSpecificBands(BandMiniRectangle first, BandMiniRectangle second)
		{
			int comparison = first.SpecificBands.Count.CompareTo(second.SpecificBands.Count);
			if (comparison != 0)
			{
				return comparison;
			}
			return first.GetManhatDistanceTo(Point).CompareTo(second.GetManhatDistanceTo(Point));
		}
	}

	/// <summary>
	/// A class to sort find the nearest rectangle later on, which also delivers the distance
	/// </summary>
	public class RectWithMetadata : IComparable
	{
		/// <summary>
		/// A candidate label rectangle found by FindFreeRectangle, including its padding.
		/// </summary>
		public Rectangle Rect;

		/// <summary>
		/// Squared distance from the search origin. Only its order matters, so no square root is
		/// taken.
		/// </summary>
		public double Distance;

		public int CompareTo(object obj)
		{
			return Distance.CompareTo((obj as RectWithMetadata).Distance);
		}
	}

	/// <summary>
	/// Curve id and band number of a highlighted band, as GetHighlightedBands returns them.
	/// </summary>
	public class BandAndGuid
	{
		public Guid Guid;

		public int BandNumber;

		public BandAndGuid(Guid guid, int bandNumber)
		{
			Guid = guid;
			BandNumber = bandNumber;
		}
	}

	/// <summary>
	/// Half diagonal in pixels, so the diamond is 8 px across.
	/// </summary>
	protected const int diamondSize = 4;

	/// <summary>
	/// Built once around the origin in the constructor and moved in place by MoveDiamondTo.
	/// </summary>
	protected GraphicsPath diamond;

	/// <summary>
	/// Band view state per curve id. UpdateBandMetadata adds and removes entries. Painting reads
	/// BandMetadata[curve id] directly, so the sync must run first.
	/// </summary>
	public Dictionary<Guid, List<ChartBandMetadata>> BandMetadata { get; } = new Dictionary<Guid, List<ChartBandMetadata>>();

	/// <summary>
	/// Static colours for event lines and limit curves. They are public and writable, so a change
	/// affects every chart.
	/// </summary>
	public static Color AlertColor = Color.FromArgb(byte.MaxValue, 255, 188, 0);

	public static Color AlarmColor = Color.FromArgb(byte.MaxValue, 255, 0, 0);

	public static Color LowerColor = Color.Green;

	public static Color UpperColor = Color.Blue;

	/// <summary>
	/// Curve of the band whose triangle tooltip was last set. It is not cleared when the tooltip
	/// band is cleared.
	/// </summary>
	private Guid tooltipChartBandMetadataCurveGuid = Guid.Empty;

	/// <summary>
	/// Mouse location of the last hover that had highlight-on-hover active; Point.Empty means no
	/// hover. Hover labels use it as their location proposal, and label searches keep away from the
	/// cursor around it.
	/// </summary>
	private Point HoverPoint = Point.Empty;

	/// <summary>
	/// Cursor-sized rectangle at HoverPoint. Searches with notBehindMouseCursor skip candidates
	/// that touch it, but only while HoverPoint is set.
	/// </summary>
	private Rectangle MousePointerRectangleWhenHover = Rectangle.Empty;

	/// <summary>
	/// Marker under the mouse, found during hover. The marker manager may replace it by ref during
	/// a drag, and mouse leave clears it.
	/// </summary>
	protected SlaveMarker movingMarker;

	/// <summary>
	/// Shared by collapsed-marker tooltips and band-triangle tooltips, so showing one replaces the
	/// other.
	/// </summary>
	private ToolTip tooltip = new ToolTip();

	/// <summary>
	/// A separate tooltip for the sideband offset text of a moving marker. Its last text and
	/// location are cached, so it is shown again only when either changes.
	/// </summary>
	private ToolTip tooltipForSidebandMarker = new ToolTip();

	private string tooltipForSidebandMarkerText;

	private Point tooltipForSidebandMarkerLocation = Point.Empty;

	/// <summary>
	/// Labels placed in the current paint, in placement order. Each search checks against all
	/// labels placed before it, so earlier labels take priority.
	/// </summary>
	private readonly List<BandLabel> labels = new List<BandLabel>();

	private readonly List<LabelLine> labelLines = new List<LabelLine>();

	/// <summary>
	/// Areas that labels must not cover: the legend, strips around band edges and centre lines,
	/// peak, RMS and limit lines, peak-frequency lines and triangle rows. It is rebuilt in pass 0
	/// of each paint.
	/// </summary>
	private readonly List<Rectangle> forbiddenRectangles = new List<Rectangle>();

	/// <summary>
	/// Set after a click or a delete action has changed band visibility or collapse.
	/// PaintFinishedBands consumes it and replays a mouse move, so highlights match the new layout.
	/// </summary>
	public bool CallOnMouseMoveAfterPaint;

	/// <summary>
	/// Source of the random shift in GetNearestPointOnLine. Searches without time limit may
	/// therefore place labels differently from one paint to the next.
	/// </summary>
	private readonly Random random = new Random();

	public static int peakFreqRoundingNumber;

	/// <summary>
	/// Counts candidates rejected in FindFreeRectangle for too much line overlap. This class only
	/// increments it.
	/// </summary>
	public static int testcounter;

	/// <summary>
	/// Time budget for placing labels, in DateTime ticks of 100 ns, compared with the ticks elapsed
	/// since the paint began. It is public and static, so it applies to every chart.
	/// </summary>
	public static int maxNumberOfTickOfPaintBands;

	/// <summary>
	/// Edge index of the band rectangles of the last paint, rebuilt between pass 0 and pass 1.
	/// </summary>
	private SortedDictionary<int, List<StartOrEndBandRectangle>> indexedRectangles;

	/// <summary>
	/// Bands of the last paint, keyed by their lower bound in axis units, or by centre for line
	/// bands. Bands with the same key share a list. It is null until the first paint, and then
	/// DeterminedOrderedHighlightedBands finds no bands.
	/// </summary>
	private SortedDictionary<double, List<SpecificBand>> indexedBandsByLeftBound;

	/// <summary>
	/// Height of a collapsed band's strip as a fraction of the value axis pixel span. Example with
	/// 0.05: bottom pixel 400 and top pixel 0 give a strip top at 400 − 0.05·400 = 380.
	/// </summary>
	public static double wideBandsCollapsedVisualFraction;

	/// <summary>
	/// Threshold on the 0..255 scale of GetW3CBrightness.
	/// </summary>
	private const float maxBrightnessOfLabels = 220f;

	/// <summary>
	/// Table of label tokens, indexed by Placeholder index and filled in the static constructor.
	/// </summary>
	public static Placeholder[] Placeholders;

	/// <summary>
	/// Triangle base width in pixels.
	/// </summary>
	public static int TrianglePizelSize;

	/// <summary>
	/// Triangle height in pixels. The static constructor makes it equal to the width.
	/// </summary>
	public static int TrianglePixelHeight;

	/// <summary>
	/// Up-pointing triangle with its base on y = 0. PaintTriangle changes the Graphics transform,
	/// not this path, so the path stays unchanged and all charts share it.
	/// </summary>
	private static readonly GraphicsPath triangleGraphicsPathUp;

	private const int triangleTranslationPixel = 0;

	/// <summary>
	/// Shown instead of a missing value when the caller asks for it.
	/// </summary>
	private const string notAvailableString = "?";

	/// <summary>
	/// Status codes of the alert and alarm status helpers. Their order matters: values up to Ok
	/// mean that nothing is triggered.
	/// </summary>
	private const int AlertOrAlarmStatusStringStatusNotDefined = 0;

	private const int AlertOrAlarmStatusStringStatusOk = 1;

	private const int AlertOrAlarmStatusStringStatusNotOkPeak = 2;

	private const int AlertOrAlarmStatusStringStatusNotOkRMS = 3;

	private const int AlertOrAlarmStatusStringStatusNotOkBoth = 4;

	/// <summary>
	/// The last translation applied to the diamond path, kept so MoveDiamondTo can undo it.
	/// </summary>
	private Matrix oldTransform;

	/// <summary>
	/// Number of shifted distance checks per candidate in FindFreeRectangle.
	/// </summary>
	private const int nbAttempts = 5;

	/// <summary>
	/// Distance in pixels by which label lines are widened into polygons.
	/// </summary>
	private const int labelLineProximDelta = 4;

	/// <summary>
	/// Base factor of the allowed overlap area between label line polygons.
	/// </summary>
	private const int areaRelatedMaxAllowed = 2;

	/// <summary>
	/// Marker whose tooltip is shown. The collapsed-marker branch of OnMouseMove sets and clears
	/// it, and mouse leave clears it.
	/// </summary>
	public SlaveMarker TooltipMarker { get; private set; }

	/// <summary>
	/// Band whose collapse triangle is under the mouse. It is reset on every band hover evaluation.
	/// </summary>
	public ChartBandMetadata TooltipChartBandMetadata { get; private set; }

	public Guid TooltipChartBandMetadataCurveGuid => tooltipChartBandMetadataCurveGuid;

	/// <summary>
	/// Rectangles of the labels placed in the last paint, as a new list on each call, so callers
	/// can keep other content away from them.
	/// </summary>
	public List<Rectangle> ReallyForbiddenRectanglesExternally
	{
		get
		{
			List<Rectangle> rectangles = new List<Rectangle>();
			foreach (BandLabel label in labels)
			{
				rectangles.Add(label.Rect);
			}
			return rectangles;
		}
	}

	/// <summary>
	/// Builds the diamond path from five points, the last one closing back onto the first. It also
	/// hooks the marker timer to the non-interactive drag handler.
	/// </summary>
	public SpectrumSlaveChart(SlaveGraphManager slaveManager)
		: base(slaveManager)
	{
		Point center = new Point(0, 0);
		Point[] points = new Point[5]
		{
			new Point(center.X - diamondSize, center.Y),
			new Point(center.X, center.Y + diamondSize),
			new Point(center.X + diamondSize, center.Y),
			new Point(center.X, center.Y - diamondSize),
			new Point(center.X - diamondSize, center.Y)
		};
		diamond = new GraphicsPath();
		diamond.AddLines(points);
		markersUpdateTimer.Tick += markersUpdateTimer_TickNonInteractive;
	}

	/// <summary>
	/// The tooltips are disposed and set to null, so a second dispose call does not dispose them
	/// again.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (tooltip != null)
			{
				tooltip.Dispose();
				tooltip = null;
			}
			if (tooltipForSidebandMarker != null)
			{
				tooltipForSidebandMarker.Dispose();
				tooltipForSidebandMarker = null;
			}
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The sideband menu entry and a separator are added only when the view can place markers in
	/// sidebands.
	/// </summary>
	protected override void AddOtherToContextMenuStrip()
	{
		base.AddOtherToContextMenuStrip();
		if (slaveManager.View.CanDoMarkersInSidebands())
		{
			ToolStripMenuItem menuItem = new ToolStripMenuItem(Resources.MarkersInSidebands, Icons.Gui.All.Images.Parallel(16), DoMarkersInSidebands);
			menu.Items.Add(menuItem);
			menu.Items.Add(new ToolStripSeparator());
		}
	}

	private void DoMarkersInSidebands(object sender, EventArgs e)
	{
		slaveManager.View.DoMarkersInSidebands();
	}

	/// <summary>
	/// Context menu handler that toggles a curve. The menu item's Tag must hold the CurveMetadata,
	/// and any other sender or tag is ignored. An existing curve is removed, and the manager is
	/// told afterwards; a missing curve is added by id.
	/// </summary>
	public void AddOrRemoveCurve(object sender, EventArgs args)
	{
		ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
		if (menuItem != null)
		{
			CurveMetadata curveMetadata = menuItem.Tag as CurveMetadata;
			if (curveMetadata != null)
			{
				if (slaveManager.AcManager.HasCurveWithCurveId(curveMetadata.CurveId))
				{
					// Remove needs the curve object, so it is looked up by id first.
					slaveManager.AcManager.Remove(slaveManager.AcManager.GetCurveWithId(curveMetadata.CurveId));
					slaveManager.AfterCurveRemovedOrAdded();
				}
				else
				{
					slaveManager.AddCurve(curveMetadata.CurveId);
				}
			}
		}
	}

	/// <summary>
	/// Polls the cursor while a marker is dragged. The timer is stopped during the work so ticks
	/// cannot overlap.
	/// </summary>
	private void markersUpdateTimer_TickNonInteractive(object sender, EventArgs e)
	{
		markersUpdateTimer.Stop();
		if (leftMouseMode == MouseOperation.DragNonInteractiveMarker)
		{
			// The timer has no mouse arguments, so the cursor position is read from the screen and
			// turned into client coordinates.
			Point updatedMarkerLocation = PointToClient(Cursor.Position);
			if (movingMarker != null)
			{
				// MoveNonInteractiveMarker may replace movingMarker. The view is told only when a
				// move happened and gave a real frequency; NaN is ignored.
				if ((slaveManager.MarkerManager as SpectrumSlaveMarkerManager).MoveNonInteractiveMarker(updatedMarkerLocation, ref movingMarker, out var frequency) && !double.IsNaN(frequency))
				{
					int selectedRecord = slaveManager.View.GetSelectedRecord();
					// Sideband markers report an offset change and other markers a frequency move,
					// both for the selected record.
					if (movingMarker.IsSideBand)
					{
						slaveManager.View.MarkerSidebandOffsetChanged(movingMarker.Id, selectedRecord, frequency);
					}
					else
					{
						slaveManager.View.FrequencyMarkerMoved(movingMarker.Id, selectedRecord, frequency);
					}
				}
				// The tooltip is refreshed even when the marker did not move, so it follows the
				// cursor.
				UpdateSidebandTooltip(updatedMarkerLocation);
			}
		}
		// The timer is restarted even when no drag is active. The mode check above makes such
		// ticks do nothing.
		markersUpdateTimer.Start();
	}

	/// <summary>
	/// Disables one highlighted collapsed marker. It returns false when collapsed markers are off
	/// or nothing is highlighted. Otherwise it disables the last entry of the highlighted list and
	/// returns true.
	/// </summary>
	public bool DisableFirstHighlightedMarker()
	{
		if (!slaveManager.MarkerManager.EnableCollapsedMarkers)
		{
			return false;
		}
		List<Guid> highlightedMarkers = slaveManager.View.GetHighlightedMarkers();
		if (highlightedMarkers.Count == 0)
		{
			return false;
		}
		Guid markerGuuid = highlightedMarkers[highlightedMarkers.Count - 1];
		slaveManager.View.ChangeMarkerEnabledState(markerGuuid, enable: false);
		return true;
	}

	/// <summary>
	/// Walks painted bands from last to first and toggles visibility of the first one that is
	/// highlighted.
	/// </summary>
	public bool DeleteFirstHighlightedBand()
	{
		// The three lists start empty and are filled by the call below. The first two run in
		// parallel: index n of one belongs to index n of the other.
		List<ChartBandMetadata> candidateChartBandMetadata = new List<ChartBandMetadata>();
		List<Guid> candidateChartBandMetadataCurveGuid = new List<Guid>();
		List<SpecificBand> currentSpecificBands = new List<SpecificBand>();
		// Passing true also includes curves without collapsed band support.
		DeterminedOrderedHighlightedBands(ref candidateChartBandMetadata, ref candidateChartBandMetadataCurveGuid, ref currentSpecificBands, allowEnableCollapsedToBeDisabled: true);
		for (int i = currentSpecificBands.Count - 1; i >= 0; i--)
		{
			SpecificBand specificBand = currentSpecificBands[i];
			// IndexOf compares by reference, so only metadata objects that are also candidates
			// match. The candidate index then gives the curve id from the parallel list.
			int candidateIndex = candidateChartBandMetadata.IndexOf(specificBand.ChartBandMetadata);
			if (candidateIndex < 0)
			{
				continue;
			}
			Guid guid = candidateChartBandMetadataCurveGuid[candidateIndex];
			int bandNumber = specificBand.ChartBandMetadata.bandMetadata.BandNumber;
			if (!(slaveManager.AcManager.GetCurveWithId(guid) is SpectrumSlaveCurve))
			{
				continue;
			}
			bool visible = slaveManager.View.BandIsVisible(guid, bandNumber);
			// Toggles the visibility of the first match and stops, so one call changes at most one
			// band.
			slaveManager.View.VisualizeBand(guid, !visible, bandNumber);
			// Hit areas change after the toggle, so hover is evaluated again after the next paint.
			CallOnMouseMoveAfterPaint = true;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sets or clears highlight for one band of one curve from outside the chart, for example from
	/// a band table. The band flag always follows highlightBand, and the feature flag chosen by
	/// highlightBandPar is set as well. Nothing happens if the curve or band is not found.
	/// </summary>
	public void HighlightBand(Guid curveGuid, int bandNumber, bool highlightBand, BandPar highlightBandPar)
	{
		foreach (Guid key in BandMetadata.Keys)
		{
			// True only for the requested curve. The loop scans the keys instead of looking the
			// curve up directly.
			if (!(key != curveGuid))
			{
				ChartBandMetadata chartBandMetadata = BandMetadata[key].Find((ChartBandMetadata x) => x.bandMetadata.BandNumber == bandNumber);
				if (chartBandMetadata != null)
				{
					chartBandMetadata.HighlightBand = highlightBand;
					if (highlightBandPar != BandPar.None)
					{
						if (highlightBandPar == BandPar.Lower)
						{
							chartBandMetadata.HighlightLower = highlightBand;
						}
						else if (highlightBandPar == BandPar.Upper)
						{
							chartBandMetadata.HighlightUpper = highlightBand;
						}
						else if (highlightBandPar == BandPar.Peak)
						{
							chartBandMetadata.HighlightPeak = highlightBand;
						}
						else if (highlightBandPar == BandPar.RMS)
						{
							chartBandMetadata.HighlightRMS = highlightBand;
						}
						else if (highlightBandPar == BandPar.PeakFreq)
						{
							chartBandMetadata.HighlightPeakFreq = highlightBand;
						}
						else if (highlightBandPar == BandPar.PeakAlarm)
						{
							chartBandMetadata.HighlightPeakAlarm = highlightBand;
						}
						else if (highlightBandPar == BandPar.PeakAlert)
						{
							chartBandMetadata.HighlightPeakAlert = highlightBand;
						}
						else if (highlightBandPar == BandPar.RMSAlarm)
						{
							chartBandMetadata.HighlightRMSAlarm = highlightBand;
						}
						else if (highlightBandPar == BandPar.RMSAlert)
						{
							chartBandMetadata.HighlightRMSAlert = highlightBand;
						}
					}
					Invalidate();
					// Only the first band with this number is changed, and the chart is
					// invalidated only in that case.
					break;
				}
			}
		}
	}

	/// <summary>
	/// Clears every hover flag of bands on spectrum curves and invalidates when any flag was set.
	/// VisualizeBandBetter is not touched.
	/// </summary>
	protected void ClearBandHighlighting()
	{
		foreach (Guid key in BandMetadata.Keys)
		{
			if (!(slaveManager.AcManager.GetCurveWithId(key) is SpectrumSlaveCurve))
			{
				continue;
			}
			foreach (ChartBandMetadata item in BandMetadata[key])
			{
				bool highlightCross = item.HighlightCross;
				bool highlightPeak = item.HighlightPeak;
				bool highlightPeakFreq = item.HighlightPeakFreq;
				bool highlightRMS = item.HighlightRMS;
				bool highlightLower = item.HighlightLower;
				bool highlightUpper = item.HighlightUpper;
				bool highlightPeakAlert = item.HighlightPeakAlert;
				bool highlightPeakAlarm = item.HighlightPeakAlarm;
				bool highlightRMSAlarm = item.HighlightRMSAlarm;
				bool highlightRMSAlert = item.HighlightRMSAlert;
				bool highlightBand = item.HighlightBand;
				item.HighlightCross = false;
				item.HighlightPeak = false;
				item.HighlightPeakFreq = false;
				item.HighlightRMS = false;
				item.HighlightLower = false;
				item.HighlightUpper = false;
				item.HighlightPeakAlarm = false;
				item.HighlightPeakAlert = false;
				item.HighlightRMSAlarm = false;
				item.HighlightRMSAlert = false;
				item.HighlightBand = false;
				if (highlightCross != item.HighlightCross || highlightPeak != item.HighlightPeak || highlightPeakFreq != item.HighlightPeakFreq || highlightRMS != item.HighlightRMS || highlightLower != item.HighlightLower || highlightUpper != item.HighlightUpper || highlightPeakAlert != item.HighlightPeakAlert || highlightPeakAlarm != item.HighlightPeakAlarm || highlightRMSAlarm != item.HighlightRMSAlarm || highlightRMSAlert != item.HighlightRMSAlert || highlightBand != item.HighlightBand)
				{
					// Invalidate may run once per changed band. Windows Forms merges these
					// requests into one repaint.
					Invalidate();
				}
			}
		}
	}

	/// <summary>
	/// Order matters. Legend, base handling and drag lines come first. Then come movable
	/// non-interactive markers, then collapsed-marker highlighting, then an active marker drag.
	/// Only after these are band hit rectangles tested, and each one returns early.
	/// </summary>
	protected override void OnMouseMove(MouseEventArgs e, ref Cursor newCursor)
	{
		// The legend gets the move first. If it changed a setting, the cursor chosen by the base
		// class is kept.
		bool settingChanged = slaveManager.Legend.MouseMove(e);
		// Read from the screen rather than from e, and used only for the tooltip position.
		Point cursorLocation = PointToClient(Control.MousePosition);
		// Tooltips are shown half a cursor height below the pointer, so they do not cover it.
		Point tooltipLocation = new Point(cursorLocation.X, (int)((double)cursorLocation.Y + 0.5 * (double)Cursor.Size.Height));
		// The base class may set a resize or split cursor, for example over axes or drag lines.
		// That cursor decides what later steps may change.
		base.OnMouseMove(e, ref newCursor);
		if (slaveManager.View.IsDraggingDragLine())
		{
			return;
		}
		// When set, the arrow cursor is not forced later, even if a band is hovered.
		bool keepCursor = newCursor == Cursors.SizeWE || newCursor == Cursors.SizeNS || newCursor == Cursors.VSplit || newCursor == Cursors.HSplit || settingChanged;
		// Marker hover is checked only with no button pressed and when the base class has not
		// already chosen a resize cursor.
		if (e.Button == MouseButtons.None && newCursor != Cursors.SizeWE && newCursor != Cursors.SizeNS && (slaveManager.MarkerManager as SpectrumSlaveMarkerManager).MouseOverNonInteractiveMovableMarker(e, out movingMarker))
		{
			// The marker's type comes from the view's main marker manager.
			Marker currentMarkerWithId = slaveManager.AllSlavesManager.View.Manager.MarkerManager.GetCurrentMarkerWithId(movingMarker.Id);
			// Tracking markers are left out and fall through to the band logic. The cursor chosen
			// here decides the drag mode in OnMouseDown.
			if (currentMarkerWithId != null && currentMarkerWithId.MarkerType != MarkerType.TrackingMainMarker && currentMarkerWithId.MarkerType != MarkerType.TrackingFundamentalMarker)
			{
				newCursor = (movingMarker.IsSideBand ? Cursors.VSplit : Cursors.SizeWE);
				UpdateSidebandTooltip(e.Location);
				return;
			}
		}
		if (e.Button == MouseButtons.None && slaveManager.MarkerManager.EnableCollapsedMarkers)
		{
			// Marker highlight wins over band highlight: band flags are cleared and band hit tests
			// are skipped for this move.
			if (slaveManager.MarkerManager.UpdateHighlightedMarkers(e, out var _, out var _))
			{
				newCursor = Cursors.Arrow;
				ClearBandHighlighting();
				SlaveMarker slaveMarker = null;
				List<Guid> highlightedMarkers = slaveManager.View.GetHighlightedMarkers();
				if (highlightedMarkers.Count > 0)
				{
					slaveMarker = slaveManager.MarkerManager.GetCurrentMarkerWithId(highlightedMarkers[0]);
				}
				// The tooltip is shown only when the marker changes, so it does not flicker on
				// every move.
				if (slaveMarker != null && TooltipMarker != slaveMarker)
				{
					tooltip.Show(slaveManager.View.GetMarkerTooltip(slaveMarker.Id), this, tooltipLocation);
				}
				TooltipMarker = slaveMarker;
				return;
			}
			TooltipMarker = null;
		}
		if (leftMouseMode == MouseOperation.DragNonInteractiveMarker && e.Button == MouseButtons.Left)
		{
			// The first move of a drag starts the timer and runs one tick at once. Later moves
			// leave the work to the timer.
			if (!markersUpdateTimer.Enabled)
			{
				UpdateMarkerUpdateTimerInterval(-1);
				markersUpdateTimer.Start();
				markersUpdateTimer_TickNonInteractive(null, null);
			}
			return;
		}
		bool highlightChanged = false;
		bool highlightOnHover = false;
		bool hasHighlight = false;
		// The previous tooltip band is kept, so the tooltip is shown only when the band changes.
		ChartBandMetadata tooltipChartBandMetadata = TooltipChartBandMetadata;
		TooltipChartBandMetadata = null;
		BandsAndEventsSettings bandsAndEventsSettings = slaveManager.View.GetBandsAndEventsSettings();
		foreach (Guid key in BandMetadata.Keys)
		{
			if (!(slaveManager.AcManager.GetCurveWithId(key) is SpectrumSlaveCurve spectrumSlaveCurve))
			{
				continue;
			}
			// Triangle hits are tested only on curves that support collapsed bands.
			bool collapsedBandSupported = spectrumSlaveCurve.CollapsedBandSupported;
			foreach (ChartBandMetadata item in BandMetadata[key])
			{
				bool highlightBandOnHover = bandsAndEventsSettings.HighlightBandOnHover;
				bool highlightFeatureOnHover = bandsAndEventsSettings.HighlightFeatureOnHover;
				bool highlightCross = item.HighlightCross;
				bool highlightPeak = item.HighlightPeak;
				bool highlightPeakFreq = item.HighlightPeakFreq;
				bool highlightRMS = item.HighlightRMS;
				bool highlightLower = item.HighlightLower;
				bool highlightUpper = item.HighlightUpper;
				bool highlightPeakAlert = item.HighlightPeakAlert;
				bool highlightPeakAlarm = item.HighlightPeakAlarm;
				bool highlightRMSAlarm = item.HighlightRMSAlarm;
				bool highlightRMSAlert = item.HighlightRMSAlert;
				bool highlightBand = item.HighlightBand;
				// All flags are cleared and then set again from the hit rectangles. A repaint is
				// requested only if some flag actually changed.
				item.HighlightCross = false;
				item.HighlightPeak = false;
				item.HighlightPeakFreq = false;
				item.HighlightRMS = false;
				item.HighlightLower = false;
				item.HighlightUpper = false;
				item.HighlightPeakAlarm = false;
				item.HighlightPeakAlert = false;
				item.HighlightRMSAlarm = false;
				item.HighlightRMSAlert = false;
				item.HighlightBand = false;
				// On curves that hide bands every flag stays cleared, so their old hit rectangles
				// have no effect.
				if (spectrumSlaveCurve.ShowBands)
				{
					// A point may hit several areas at once, and each matching flag is set.
					// Feature hits count towards highlightOnHover only if feature highlighting on
					// hover is on.
					if (item.MouseRectanglePeak.Contains(e.Location))
					{
						hasHighlight = true;
						item.HighlightPeak = true;
						highlightOnHover |= highlightFeatureOnHover;
					}
					if (item.MouseRectanglePeakFreq.Contains(e.Location))
					{
						hasHighlight = true;
						item.HighlightPeakFreq = true;
						highlightOnHover |= highlightFeatureOnHover;
					}
					if (item.MouseRectangleRMS.Contains(e.Location))
					{
						hasHighlight = true;
						item.HighlightRMS = true;
						highlightOnHover |= highlightFeatureOnHover;
					}
					if (item.MouseRectangleLower.Contains(e.Location))
					{
						hasHighlight = true;
						item.HighlightLower = true;
						highlightOnHover |= highlightFeatureOnHover;
					}
					if (item.MouseRectangleUpper.Contains(e.Location))
					{
						hasHighlight = true;
						item.HighlightUpper = true;
						highlightOnHover |= highlightFeatureOnHover;
					}
					if (item.MouseRectangleRMSAlarm.Contains(e.Location))
					{
						hasHighlight = true;
						item.HighlightRMSAlarm = true;
						// Event hits count towards hover highlighting only when the band has that
						// event configured. Event numbers: 0 peak alert, 1 peak alarm, 2 RMS
						// alert, 3 RMS alarm.
						if (item.bandMetadata.BandEventMetadata.Find((ViewBandEventMetadata x) => x.EventNumber == 3) != null)
						{
							highlightOnHover = highlightOnHover || bandsAndEventsSettings.HighlightEventOnHover;
						}
					}
					if (item.MouseRectangleRMSAlert.Contains(e.Location))
					{
						hasHighlight = true;
						item.HighlightRMSAlert = true;
						if (item.bandMetadata.BandEventMetadata.Find((ViewBandEventMetadata x) => x.EventNumber == 2) != null)
						{
							highlightOnHover = highlightOnHover || bandsAndEventsSettings.HighlightEventOnHover;
						}
					}
					if (item.MouseRectanglePeakAlert.Contains(e.Location))
					{
						hasHighlight = true;
						item.HighlightPeakAlert = true;
						if (item.bandMetadata.BandEventMetadata.Find((ViewBandEventMetadata x) => x.EventNumber == 0) != null)
						{
							highlightOnHover = highlightOnHover || bandsAndEventsSettings.HighlightEventOnHover;
						}
					}
					if (item.MouseRectanglePeakAlarm.Contains(e.Location))
					{
						hasHighlight = true;
						item.HighlightPeakAlarm = true;
						if (item.bandMetadata.BandEventMetadata.Find((ViewBandEventMetadata x) => x.EventNumber == 1) != null)
						{
							highlightOnHover = highlightOnHover || bandsAndEventsSettings.HighlightEventOnHover;
						}
					}
					// The band body counts when band highlighting on hover is on.
					if (item.MouseRectangleBand.Contains(e.Location))
					{
						hasHighlight = true;
						item.HighlightBand = true;
						highlightOnHover |= highlightBandOnHover;
					}
					// The rectangle check is cheap and comes first. Only the band triangle sets
					// the band-name tooltip.
					if (collapsedBandSupported && item.MouseRectangleTriangle.Contains(e.Location) && PointIsInTriangle(item, e.Location))
					{
						hasHighlight = true;
						item.HighlightBand = true;
						highlightOnHover |= highlightBandOnHover;
						// The curve id is kept next to the band, so the tooltip band can be found
						// with its curve later.
						TooltipChartBandMetadata = item;
						tooltipChartBandMetadataCurveGuid = key;
					}
				}
				// Comparing against the saved values avoids a repaint on moves that change
				// nothing.
				if (highlightCross != item.HighlightCross || highlightPeak != item.HighlightPeak || highlightPeakFreq != item.HighlightPeakFreq || highlightRMS != item.HighlightRMS || highlightLower != item.HighlightLower || highlightUpper != item.HighlightUpper || highlightPeakAlert != item.HighlightPeakAlert || highlightPeakAlarm != item.HighlightPeakAlarm || highlightRMSAlarm != item.HighlightRMSAlarm || highlightRMSAlert != item.HighlightRMSAlert || highlightBand != item.HighlightBand)
				{
					highlightChanged = true;
				}
			}
		}
		if (highlightChanged)
		{
			Invalidate();
		}
		// Shown only when a different band's triangle is now under the mouse.
		if (TooltipChartBandMetadata != null && tooltipChartBandMetadata != TooltipChartBandMetadata)
		{
			tooltip.Show(TooltipChartBandMetadata.bandMetadata.Name, this, tooltipLocation);
		}
		SpectrumBandTableManager bandTableManager = (slaveManager as SpectrumManager).BandTableManager;
		// The band table is told to highlight only when something changed. Mouse leave turns it
		// off.
		if (highlightChanged && bandTableManager != null)
		{
			bandTableManager.EnableBandHighlighting(enable: true);
		}
		// A hover without highlight-on-hover keeps the previous HoverPoint. Only a move over no
		// area clears it.
		if (hasHighlight)
		{
			if (highlightOnHover)
			{
				if (!keepCursor)
				{
					// The arrow replaces the cursor only when neither the base class nor the
					// legend claimed it.
					newCursor = Cursors.Arrow;
				}
				// Point.Empty means "no hover" everywhere else, so a real (0,0) location is not
				// stored.
				if (e.Location != Point.Empty)
				{
					HoverPoint = e.Location;
					MousePointerRectangleWhenHover = new Rectangle(e.Location, Cursor.Size);
				}
			}
		}
		else
		{
			HoverPoint = Point.Empty;
		}
		// Hidden only when neither a marker nor a band triangle needs it.
		if (TooltipMarker == null && TooltipChartBandMetadata == null)
		{
			tooltip.Hide(this);
		}
		if (movingMarker == null)
		{
			tooltipForSidebandMarker.Hide(this);
		}
	}

	/// <summary>
	/// Shows the sideband text of the moving marker half a cursor height below location.
	/// Non-sideband markers hide it, and without a moving marker nothing changes.
	/// </summary>
	private void UpdateSidebandTooltip(Point location)
	{
		if (movingMarker == null)
		{
			return;
		}
		if (!movingMarker.IsSideBand)
		{
			tooltipForSidebandMarker.Hide(this);
			return;
		}
		Point tooltipLocation = new Point(location.X, (int)((double)location.Y + 0.5 * (double)Cursor.Size.Height));
		string sidebandTooltip = (slaveManager.MarkerManager as SpectrumSlaveMarkerManager).GetSidebandTooltip(movingMarker, movingMarker.SidebandMultiplier);
		// Same text at the same place: nothing to do.
		if (!(tooltipForSidebandMarkerLocation != tooltipLocation) && !(sidebandTooltip != tooltipForSidebandMarkerText))
		{
			return;
		}
		// Hidden first, so Show places it at the new location with the new text.
		tooltipForSidebandMarker.Hide(this);
		tooltipForSidebandMarker.Show(sidebandTooltip, this, tooltipLocation);
		tooltipForSidebandMarkerLocation = tooltipLocation;
		tooltipForSidebandMarkerText = sidebandTooltip;
	}

	/// <summary>
	/// Resets every hover state: tooltips, marker highlight, band flags, hover point and band table
	/// highlighting. Setting the mode to None also ends any drag that was in progress.
	/// </summary>
	protected override void OnMouseLeave(EventArgs e)
	{
		base.OnMouseLeave(e);
		slaveManager.MarkerManager.ClearMarkersToHighlight();
		tooltip.Hide(this);
		TooltipChartBandMetadata = null;
		TooltipMarker = null;
		tooltipForSidebandMarker.Hide(this);
		movingMarker = null;
		bool highlightChanged = false;
		foreach (Guid key in BandMetadata.Keys)
		{
			foreach (ChartBandMetadata item in BandMetadata[key])
			{
				bool highlightCross = item.HighlightCross;
				bool highlightPeak = item.HighlightPeak;
				bool highlightPeakFreq = item.HighlightPeakFreq;
				bool highlightRMS = item.HighlightRMS;
				bool highlightLower = item.HighlightLower;
				bool highlightUpper = item.HighlightUpper;
				bool highlightPeakAlert = item.HighlightPeakAlert;
				bool highlightPeakAlarm = item.HighlightPeakAlarm;
				bool highlightRMSAlarm = item.HighlightRMSAlarm;
				bool highlightRMSAlert = item.HighlightRMSAlert;
				bool highlightBand = item.HighlightBand;
				item.HighlightCross = false;
				item.HighlightPeak = false;
				item.HighlightPeakFreq = false;
				item.HighlightRMS = false;
				item.HighlightLower = false;
				item.HighlightUpper = false;
				item.HighlightPeakAlarm = false;
				item.HighlightPeakAlert = false;
				item.HighlightRMSAlarm = false;
				item.HighlightRMSAlert = false;
				item.HighlightBand = false;
				if (highlightCross != item.HighlightCross || highlightPeak != item.HighlightPeak || highlightPeakFreq != item.HighlightPeakFreq || highlightRMS != item.HighlightRMS || highlightLower != item.HighlightLower || highlightUpper != item.HighlightUpper || highlightPeakAlert != item.HighlightPeakAlert || highlightPeakAlarm != item.HighlightPeakAlarm || highlightRMSAlarm != item.HighlightRMSAlarm || highlightRMSAlert != item.HighlightRMSAlert || highlightBand != item.HighlightBand)
				{
					highlightChanged = true;
				}
			}
		}
		if (highlightChanged)
		{
			Invalidate();
		}
		HoverPoint = Point.Empty;
		(slaveManager as SpectrumManager).BandTableManager?.EnableBandHighlighting(enable: false);
		leftMouseMode = MouseOperation.None;
	}

	/// <summary>
	/// Decides the drag from the cursor set by OnMouseMove: resize cursors mean a band or
	/// exact-marker drag, split cursors a non-interactive marker drag.
	/// </summary>
	protected override void OnMouseDown(MouseEventArgs e)
	{
		base.OnMouseDown(e);
		if (Cursor == Cursors.SizeNS || Cursor == Cursors.SizeWE)
		{
			// A marker under the mouse makes this an exact marker drag; otherwise the band is
			// dragged.
			leftMouseMode = ((movingMarker != null) ? MouseOperation.DragMarkerExact : MouseOperation.DragBand);
		}
		if (Cursor == Cursors.HSplit || Cursor == Cursors.VSplit)
		{
			// Split cursors, set for sideband markers in OnMouseMove, start a non-interactive
			// marker drag.
			leftMouseMode = MouseOperation.DragNonInteractiveMarker;
		}
	}

	/// <summary>
	/// Ends a non-interactive marker drag with one last move to the release point. In zoom mode, a
	/// click without movement toggles collapse: first of the last hovered marker, otherwise of one
	/// highlighted band whose triangle holds the click.
	/// </summary>
	protected override void OnMouseUp(MouseEventArgs e)
	{
		if (leftMouseMode == MouseOperation.DragNonInteractiveMarker && e.Button == MouseButtons.Left)
		{
			// Stopped first, so no tick runs after the button is released.
			markersUpdateTimer.Stop();
			if (movingMarker != null)
			{
				// The release location is used directly here, unlike the timer, which reads the
				// cursor.
				if ((slaveManager.MarkerManager as SpectrumSlaveMarkerManager).MoveNonInteractiveMarker(e.Location, ref movingMarker, out var frequency) && !double.IsNaN(frequency))
				{
					int selectedRecord = slaveManager.View.GetSelectedRecord();
					if (movingMarker.IsSideBand)
					{
						slaveManager.View.MarkerSidebandOffsetChanged(movingMarker.Id, selectedRecord, frequency);
					}
					else
					{
						slaveManager.View.FrequencyMarkerMoved(movingMarker.Id, selectedRecord, frequency);
					}
				}
				UpdateSidebandTooltip(e.Location);
			}
		}
		else if (leftMouseMode == MouseOperation.Zooming && pMouseDown == e.Location)
		{
			// Press and release at the same point count as a click, not a zoom.
			bool markerCollapseChanged = false;
			if (slaveManager.MarkerManager.EnableCollapsedMarkers)
			{
				List<Guid> hoveredMarkers = new List<Guid>();
				slaveManager.MarkerManager.GetHoveredMarkers(e.Location, hoveredMarkers, true, true);
				if (hoveredMarkers.Count > 0)
				{
					// The last hovered marker is toggled.
					slaveManager.View.ChangeMarkerCollapsedState(hoveredMarkers[hoveredMarkers.Count - 1]);
					markerCollapseChanged = true;
				}
			}
			if (!markerCollapseChanged)
			{
				List<ChartBandMetadata> candidateChartBandMetadata = new List<ChartBandMetadata>();
				List<Guid> candidateChartBandMetadataCurveGuid = new List<Guid>();
				List<SpecificBand> currentSpecificBands = new List<SpecificBand>();
				// Only curves that support collapsed bands are searched.
				DeterminedOrderedHighlightedBands(ref candidateChartBandMetadata, ref candidateChartBandMetadataCurveGuid, ref currentSpecificBands, allowEnableCollapsedToBeDisabled: false);
				// Walks from the largest key down and stops at the first band whose triangle holds
				// the click, so at most one band toggles.
				for (int i = currentSpecificBands.Count - 1; i >= 0; i--)
				{
					SpecificBand specificBand = currentSpecificBands[i];
					int candidateIndex = candidateChartBandMetadata.IndexOf(specificBand.ChartBandMetadata);
					// The triangle is tested again with the click location, because the band may
					// be highlighted through its body rather than its triangle.
					if (candidateIndex >= 0 && PointIsInTriangle(candidateChartBandMetadata[candidateIndex], e.Location))
					{
						Guid guid = candidateChartBandMetadataCurveGuid[candidateIndex];
						int bandNumber = specificBand.ChartBandMetadata.bandMetadata.BandNumber;
						bool collapsed = slaveManager.View.BandIsCollapsed(guid, bandNumber);
						slaveManager.View.CollapseBand(guid, !collapsed, bandNumber);
						// Hit areas change after collapsing, so hover is evaluated again after the
						// next paint.
						CallOnMouseMoveAfterPaint = true;
						break;
					}
				}
			}
		}
		// Base handling runs last, after the drag and click handling above has read leftMouseMode.
		base.OnMouseUp(e);
	}

	/// <summary>
	/// Collects highlighted bands that can be toggled, along with their curve ids, in matching
	/// order. It then lists all painted bands by left bound, so callers can walk them from top to
	/// bottom.
	/// </summary>
	private void DeterminedOrderedHighlightedBands(ref List<ChartBandMetadata> candidateChartBandMetadata, ref List<Guid> candidateChartBandMetadataCurveGuid, ref List<SpecificBand> currentSpecificBands, bool allowEnableCollapsedToBeDisabled)
	{
		foreach (KeyValuePair<Guid, List<ChartBandMetadata>> curveEntry in BandMetadata)
		{
			// Curves that are not spectrum curves are skipped. Without permission to disable,
			// curves without collapsed support are skipped too.
			if (!(slaveManager.AcManager.GetCurveWithId(curveEntry.Key) is SpectrumSlaveCurve spectrumSlaveCurve) || (!allowEnableCollapsedToBeDisabled && !spectrumSlaveCurve.CollapsedBandSupported))
			{
				continue;
			}
			// Uses the curve's own hover settings. A curve with both settings off gives no
			// candidates.
			bool highlightBandOnHover = spectrumSlaveCurve.HighlightBandOnHover;
			bool highlightFeatureOnHover = spectrumSlaveCurve.HighlightFeatureOnHover;
			if (!highlightBandOnHover && !highlightFeatureOnHover)
			{
				continue;
			}
			foreach (ChartBandMetadata chartBandMetadata in curveEntry.Value)
			{
				// Feature candidates come only from the lower, upper and peak flags.
				if ((highlightBandOnHover && chartBandMetadata.HighlightBand) || (highlightFeatureOnHover && (chartBandMetadata.HighlightLower || chartBandMetadata.HighlightUpper || chartBandMetadata.HighlightPeak)))
				{
					candidateChartBandMetadata.Add(chartBandMetadata);
					candidateChartBandMetadataCurveGuid.Add(curveEntry.Key);
				}
			}
		}
		if (indexedBandsByLeftBound != null)
		{
			foreach (KeyValuePair<double, List<SpecificBand>> bandsAtKey in indexedBandsByLeftBound)
			{
				// Keys are sorted ascending, so the list runs from the lowest key up.
				currentSpecificBands.AddRange(bandsAtKey.Value);
			}
		}
	}

	/// <summary>
	/// Paints the base content first, then limit curves and bands when data is painted, then
	/// markers unless they use an overlay. The Graphics state is saved and restored around the
	/// spectrum part.
	/// </summary>
	public override void DoPaint(Graphics gfx)
	{
		try
		{
			base.DoPaint(gfx);
			GraphicsState gfxState = gfx.Save();
			// Smoothing is off for band and marker drawing, which keeps 1 px lines sharp.
			gfx.SmoothingMode = SmoothingMode.None;
			gfx.CompositingQuality = CompositingQuality.HighSpeed;
			// An inactive manager paints only the base content.
			if (slaveManager.Active)
			{
				try
				{
					SlaveMarkerManager markerManager = slaveManager.MarkerManager;
					if (paintData)
					{
						// Limit curves are drawn before the bands, so bands and labels are painted
						// over them.
						if (slaveManager.View.GetBandsAndEventsSettings().DisplayLimitCurves)
						{
							PaintLimitCurves(gfx);
						}
						PaintFinishedBands(gfx);
					}
					if (markerManager.Enabled && !markerManager.UseOverlay)
					{
						// Markers are clipped to the front plane, and the previous clip is
						// restored afterwards.
						Region clip = gfx.Clip.Clone();
						gfx.SetClip(slaveManager.LayoutManager.FrontPlaneBounds, CombineMode.Intersect);
						markerManager.PaintMarkers(gfx);
						gfx.Clip = clip;
					}
				}
				catch (OverflowException ex)
				{
					garroVik.Log(Level.Debug, "FFTView: Chart.DoPaint -> OverflowException");
					garroVik.Log(Level.Debug, ex.StackTrace);
				}
			}
			// Restores the smoothing and compositing settings for whatever paints next.
			gfx.Restore(gfxState);
		}
		catch (Exception ex)
		{
			// Any paint error is logged and rethrown with the stack text. An overflow while
			// painting bands or markers is only logged.
			garroVik.DebugFormat("Exception in paint of this spectrum chart " + ex.Message + "  Stack trace = " + Environment.StackTrace);
			throw new Exception("Exception in paint of this spectrum chart " + ex.Message + "  Stack trace = " + Environment.StackTrace);
		}
	}

	/// <summary>
	/// Keeps BandMetadata in step with the curves and their settings. Existing entries keep their
	/// highlight state and only take the new band metadata. Bands and curves that are gone are
	/// removed.
	/// </summary>
	protected void UpdateBandMetadata()
	{
		// Removal runs after the loop, because a dictionary cannot change while it is enumerated.
		List<Guid> removedCurveIds = new List<Guid>();
		foreach (Guid key in BandMetadata.Keys)
		{
			if (!slaveManager.AcManager.HasCurveWithCurveId(key))
			{
				removedCurveIds.Add(key);
			}
		}
		foreach (Guid item in removedCurveIds)
		{
			BandMetadata.Remove(item);
		}
		// Every current curve gets a list. A curve without settings keeps its list unchanged.
		foreach (SlaveCurve curve in slaveManager.AcManager.Curves)
		{
			List<ChartBandMetadata> curveBandMetadata;
			if (!BandMetadata.ContainsKey(curve.GetCurveId()))
			{
				curveBandMetadata = new List<ChartBandMetadata>();
				BandMetadata.Add(curve.GetCurveId(), curveBandMetadata);
			}
			else
			{
				curveBandMetadata = BandMetadata[curve.GetCurveId()];
			}
			Dictionary<int, ChartBandMetadata> metadataByBandNumber = new Dictionary<int, ChartBandMetadata>();
			foreach (ChartBandMetadata metadata in curveBandMetadata)
			{
				// If band numbers repeat, the last entry wins in this map.
				metadataByBandNumber[metadata.bandMetadata.BandNumber] = metadata;
			}
			CurveSettings curveSettings = slaveManager.View.GetCurveSettings(curve.GetCurveId());
			if (curveSettings == null)
			{
				continue;
			}
			List<int> configuredBandNumbers = new List<int>();
			foreach (ViewBandMetadata viewBandMetadata in curveSettings.BandMetadata)
			{
				// Existing entries keep their hover flags, hit rectangles and VisualizeBandBetter.
				if (metadataByBandNumber.TryGetValue(viewBandMetadata.BandNumber, out var existingMetadata))
				{
					existingMetadata.bandMetadata = viewBandMetadata;
				}
				else
				{
					ChartBandMetadata chartBandMetadata = new ChartBandMetadata();
					chartBandMetadata.bandMetadata = viewBandMetadata;
					curveBandMetadata.Add(chartBandMetadata);
				}
				configuredBandNumbers.Add(viewBandMetadata.BandNumber);
			}
			// Removed in a second pass, because the list cannot change while it is enumerated.
			List<ChartBandMetadata> obsoleteMetadata = new List<ChartBandMetadata>();
			foreach (ChartBandMetadata metadata in curveBandMetadata)
			{
				if (!configuredBandNumbers.Contains(metadata.bandMetadata.BandNumber))
				{
					obsoleteMetadata.Add(metadata);
				}
			}
			foreach (ChartBandMetadata obsolete in obsoleteMetadata)
			{
				curveBandMetadata.Remove(obsolete);
			}
		}
	}

	/// <summary>
	/// Returns null when the curve is unknown or has no band with this number.
	/// </summary>
	public ChartBandMetadata GetChartBandMetadata(Guid curveGuid, int bandNumber)
	{
		BandMetadata.TryGetValue(curveGuid, out var curveBandMetadata);
		return curveBandMetadata?.Find((ChartBandMetadata x) => x.bandMetadata.BandNumber == bandNumber);
	}

	/// <summary>
	/// Linear search that returns the first band with the number, or null.
	/// </summary>
	protected ChartBandMetadata GetChartBandMetadataWithBandNumber(int bandNumber, List<ChartBandMetadata> bandMetadataList)
	{
		foreach (ChartBandMetadata candidate in bandMetadataList)
		{
			if (candidate.bandMetadata.BandNumber == bandNumber)
			{
				return candidate;
			}
		}
		return null;
	}

	/// <summary>
	/// The weight is clamped to 0..1. The blended color is then darkened by 35 %.
	/// </summary>
	public Color AverageColors(Color c1, Color c2, double weightFirstColor)
	{
		if (weightFirstColor < 0.0)
		{
			weightFirstColor = 0.0;
		}
		if (weightFirstColor > 1.0)
		{
			weightFirstColor = 1.0;
		}
		// Example: red (255,0,0) and blue (0,0,255) with weight 0.5 give (127,0,127) before
		// darkening; the casts truncate.
		int red = (int)(c1.R * weightFirstColor + (1.0 - weightFirstColor) * c2.R);
		int green = (int)(c1.G * weightFirstColor + (1.0 - weightFirstColor) * c2.G);
		int blue = (int)(c1.B * weightFirstColor + (1.0 - weightFirstColor) * c2.B);
		return ControlPaint.Dark(Color.FromArgb((int)(c1.A * weightFirstColor + (1.0 - weightFirstColor) * c2.A), red, green, blue), 0.35f);
	}

	/// <summary>
	/// Indexes each band rectangle by its left pixel (start) and its right pixel (end). Rectangles
	/// of zero width are skipped, because they would add a start and an end at the same key.
	/// </summary>
	private static SortedDictionary<int, List<StartOrEndBandRectangle>> GetIndexedBandRectangles(List<BandRectangle> bandRectangleList)
	{
		SortedDictionary<int, List<StartOrEndBandRectangle>> indexedBandRectangles = new SortedDictionary<int, List<StartOrEndBandRectangle>>();
		foreach (BandRectangle bandRectangle in bandRectangleList)
		{
			int left = bandRectangle.PixelRect.Left;
			int right = bandRectangle.PixelRect.Right;
			if (left == right)
			{
				continue;
			}
			// A start and an end at the same pixel share one list. End entries never become
			// active; they make sure each right edge is a stop of the sweep.
			if (indexedBandRectangles.TryGetValue(left, out var startsAtLeft))
			{
				startsAtLeft.Add(new StartOrEndBandRectangle(startTrueEndFalse: true, bandRectangle));
			}
			else
			{
				List<StartOrEndBandRectangle> newStartsAtLeft = new List<StartOrEndBandRectangle>();
				newStartsAtLeft.Add(new StartOrEndBandRectangle(startTrueEndFalse: true, bandRectangle));
				indexedBandRectangles.Add(left, newStartsAtLeft);
			}
			if (indexedBandRectangles.TryGetValue(right, out var endsAtRight))
			{
				endsAtRight.Add(new StartOrEndBandRectangle(startTrueEndFalse: false, bandRectangle));
				continue;
			}
			List<StartOrEndBandRectangle> newEndsAtRight = new List<StartOrEndBandRectangle>();
			newEndsAtRight.Add(new StartOrEndBandRectangle(startTrueEndFalse: false, bandRectangle));
			indexedBandRectangles.Add(right, newEndsAtRight);
		}
		return indexedBandRectangles;
	}

	/// <summary>
	/// Sweep line over the sorted left and right pixel edges. Between two adjacent edge keys, each
	/// band that is active there yields a mini rectangle. It reaches from that band's top down to
	/// the top of the next lower-topped band, or to its own bottom for the last band. So every mini
	/// rectangle records the set of bands stacked above and including it. The list of active bands
	/// is sorted by Top after each key.
	/// </summary>
	private void FillBandMiniRectangles(List<BandMiniRectangle> bandMiniRectangleList, SortedDictionary<int, List<StartOrEndBandRectangle>> indexedBandRectangles)
	{
		// No band rectangles means no strips.
		if (indexedBandRectangles.Count == 0)
		{
			return;
		}
		List<StartOrEndBandRectangle> activeBands = new List<StartOrEndBandRectangle>();
		// Only a placeholder: no band is active at the first key, so no rectangle uses this value.
		int previousKey = -1;
		foreach (KeyValuePair<int, List<StartOrEndBandRectangle>> indexedBandRectangle in indexedBandRectangles)
		{
			List<SpecificBand> stackedBands = new List<SpecificBand>();
			for (int i = 0; i < activeBands.Count; i++)
			{
				StartOrEndBandRectangle startOrEndBandRectangle = activeBands[i];
				Rectangle pixelRect = startOrEndBandRectangle.BandRectangle.PixelRect;
				// stackedBands grows as i goes down the stack, so each mini rectangle lists every band
				// from the top down to this one.
				stackedBands.Add(startOrEndBandRectangle.BandRectangle.SpecificBands[0]);
				// The strip of a band reaches down to the next band's top. Example: active tops 50
				// and 80, both bottoms 200: the first band gives a strip 50..80 listing one band,
				// and the second a strip 80..200 listing both.
				Rectangle miniRect = new Rectangle(new Point(previousKey, startOrEndBandRectangle.BandRectangle.PixelRect.Top), new Size(indexedBandRectangle.Key - previousKey, ((i < activeBands.Count - 1) ? activeBands[i + 1].BandRectangle.PixelRect.Top : pixelRect.Bottom) - pixelRect.Top));
				// Clipped to the client area, and strips with no width left are dropped.
				miniRect.Intersect(ClientRectangle);
				if (miniRect.Width > 0)
				{
					BandMiniRectangle miniRectangle = new BandMiniRectangle(new List<SpecificBand>(stackedBands), miniRect);
					bandMiniRectangleList.Add(miniRectangle);
				}
			}
			// Bands whose right edge lies at or before this key have ended and are removed. This
			// happens before the bands starting here are added, so a band never overlaps itself at
			// its own edge.
			for (int activeIndex = activeBands.Count - 1; activeIndex >= 0; activeIndex--)
			{
				if (activeBands[activeIndex].BandRectangle.PixelRect.Right <= indexedBandRectangle.Key)
				{
					activeBands.RemoveAt(activeIndex);
				}
			}
			foreach (StartOrEndBandRectangle edge in indexedBandRectangle.Value)
			{
				if (edge.StartTrueEndFalse)
				{
					// Only start entries become active. End entries have already done their work
					// by adding this key.
					activeBands.Add(edge);
				}
			}
			activeBands.Sort(StartOrEndBandRectangle.CompareWithPixelsHeightOnlyInverse);
			previousKey = indexedBandRectangle.Key;
		}
	}

	/// <summary>
	/// Tries to place one band label. First choice: a line across the top of a mini rectangle owned
	/// by this band, when the band is top-limited or collapsed. Second choice: a visible left or
	/// right edge of one of its mini rectangles. Otherwise it looks for a free point inside the
	/// band. It returns false if nothing is found, or if onlyPeak is set and no top line exists.
	/// </summary>
	private bool ShowBandLabelSomewhere(List<BandMiniRectangle> bandMiniRectangleList, ChartBandMetadata chartBandMetadata, BandInformation bandInfo, string labelText, Point labelPointLocationProposal, bool notBehindMouseCursor, bool thisTakesTooLong, bool highlight, Guid curveId, Graphics gfx, Font fontLabel, bool topLimited, int lowFreqPixelX, int upperFreqPixelX, Rectangle improvedClientRectangle, bool onlyPeak = false, bool onlyCenter = false, int centerXPixel = 0, int centerBottom = 0, int centerTop = 0)
	{
		// Printing measures with Graphics and the screen with TextRenderer, the same way the label
		// is drawn later.
		SizeF textSize = (Printing ? gfx.MeasureString(labelText, fontLabel) : ((SizeF)TextRenderer.MeasureText(labelText, fontLabel)));
		bool lineFound = false;
		Point lineStart = Point.Empty;
		Point lineEnd = Point.Empty;
		// Pixel sizes here are scaled by 96/DpiX. Example: at 192 dpi the factor is 0.5.
		double dpiScale = 96.0 / (double)gfx.DpiX;
		int minimumLineLength = Math.Max(2, (int)Math.Round(dpiScale * 5.0));
		// Center mode is used for line-mode bands. The vertical line must be longer than the
		// DPI-scaled minimum (at least 2 px, 5 px at 96 dpi), otherwise no label is placed.
		if (onlyCenter)
		{
			if (centerBottom - centerTop > minimumLineLength)
			{
				// The centre line runs from the band top down to its bottom.
				lineStart = new Point(centerXPixel, centerTop);
				lineEnd = new Point(centerXPixel, centerBottom);
				lineFound = true;
			}
			else
			{
				return false;
			}
		}
		List<BandMiniRectangle> ownMiniRectangles = new List<BandMiniRectangle>();
		if (!lineFound)
		{
			BandMiniRectangleSorter bandMiniRectangleSorter = new BandMiniRectangleSorter();
			bandMiniRectangleSorter.Point = labelPointLocationProposal;
			ownMiniRectangles = new List<BandMiniRectangle>(bandMiniRectangleList);
			// Only strips that contain this band, compared by reference, are candidates.
			ownMiniRectangles.RemoveAll((BandMiniRectangle x) => x.SpecificBands.Find((SpecificBand y) => y.BandInformation == bandInfo) == null);
			// Candidates are sorted by how many bands they stack (fewest first), then by Manhattan
			// distance to the proposed point.
			ownMiniRectangles.Sort(bandMiniRectangleSorter.CompareWithDistanceToPointAndNbSpecificBands);
			// A top line is only sought when the band ends at a shown value or is collapsed.
			if (topLimited || chartBandMetadata.bandMetadata.ShowCollapsed)
			{
				foreach (BandMiniRectangle miniRectangle in ownMiniRectangles)
				{
					Rectangle pixelRect = miniRectangle.PixelRect;
					// A top edge on or outside the plot border is not used, because it could be
					// clipped.
					if (pixelRect.Top <= improvedClientRectangle.Top || pixelRect.Top >= improvedClientRectangle.Bottom)
					{
						continue;
					}
					SpecificBand specificBand = miniRectangle.SpecificBands.Find((SpecificBand x) => x.BandInformation == bandInfo);
					// A top line shared with other bands is only accepted if no higher mini
					// rectangle at the same X already belongs to this band. The remaining other
					// bands must also fully contain this band's frequency range, so the line
					// cannot be mistaken for theirs.
					if (miniRectangle.SpecificBands.Count > 1)
					{
						// The other bands in this strip. After the pruning below, only bands whose
						// top lies on this same line are left.
						List<SpecificBand> otherBands = miniRectangle.SpecificBands.FindAll((SpecificBand x) => x.BandInformation != bandInfo);
						bool topLineUsable = true;
						foreach (BandMiniRectangle higherMiniRectangle in bandMiniRectangleList)
						{
							if (higherMiniRectangle != miniRectangle && higherMiniRectangle.PixelRect.X == pixelRect.X)
							{
								int top = higherMiniRectangle.PixelRect.Top;
								if (top < pixelRect.Top && higherMiniRectangle.SpecificBands.Contains(specificBand))
								{
									topLineUsable = false;
									break;
								}
								if (top < pixelRect.Top)
								{
									// Bands that also appear in a higher strip at the same X begin
									// above this line, so they cannot be confused with it.
									otherBands.RemoveAll((SpecificBand x) => higherMiniRectangle.SpecificBands.Contains(x));
								}
							}
						}
						if (!topLineUsable)
						{
							continue;
						}
						foreach (SpecificBand otherBand in otherBands)
						{
							// Each remaining band must cover this band's frequency range fully,
							// otherwise the line is rejected.
							if (otherBand.BandInformation.Result.Lower > specificBand.BandInformation.Result.Lower || otherBand.BandInformation.Result.Upper < specificBand.BandInformation.Result.Upper)
							{
								topLineUsable = false;
								break;
							}
						}
						if (!topLineUsable)
						{
							continue;
						}
					}
					// The whole top edge of the strip becomes the anchor segment, which is
					// shortened below.
					lineStart = pixelRect.Location;
					lineEnd = new Point(pixelRect.Right, pixelRect.Top);
					lineFound = true;
					break;
				}
			}
			// Peak and RMS feature labels accept only a top line. The caller then falls back to
			// CalculateAndAddLabel.
			if (onlyPeak && !lineFound)
			{
				return false;
			}
			if (!lineFound)
			{
				foreach (BandMiniRectangle miniRectangle in ownMiniRectangles)
				{
					Rectangle pixelRect = miniRectangle.PixelRect;
					// A flat strip has no edge to anchor to.
					if (pixelRect.Height == 0)
					{
						continue;
					}
					int leftEdgeBottom = miniRectangle.PixelRect.Bottom;
					int rightEdgeBottom = miniRectangle.PixelRect.Bottom;
					SpecificBand specificBand = miniRectangle.SpecificBands.Find((SpecificBand x) => x.BandInformation == bandInfo);
					bool edgeUsable = true;
					// The left edge must lie strictly inside the plot horizontally.
					if (pixelRect.Left > improvedClientRectangle.Left && pixelRect.Left < improvedClientRectangle.Right)
					{
						foreach (BandMiniRectangle leftNeighbour in bandMiniRectangleList)
						{
							// An edge is only used if it is a real band edge, that is, no
							// neighbouring mini rectangle of the same band continues on the other
							// side.
							if (pixelRect.Left == leftNeighbour.PixelRect.Right && leftNeighbour.SpecificBands.Contains(specificBand))
							{
								edgeUsable = false;
								break;
							}
						}
						if (edgeUsable)
						{
							lineStart = pixelRect.Location;
							lineEnd = new Point(pixelRect.Left, leftEdgeBottom);
							lineFound = true;
							break;
						}
					}
					// The right edge must also lie strictly inside the plot; otherwise the next
					// strip is tried.
					if (pixelRect.Right >= improvedClientRectangle.Right || pixelRect.Right <= improvedClientRectangle.Left)
					{
						continue;
					}
					edgeUsable = true;
					foreach (BandMiniRectangle rightNeighbour in bandMiniRectangleList)
					{
						if (pixelRect.Right == rightNeighbour.PixelRect.Left && rightNeighbour.SpecificBands.Contains(specificBand))
						{
							edgeUsable = false;
							break;
						}
					}
					if (edgeUsable)
					{
						lineStart = new Point(pixelRect.Right, pixelRect.Top);
						lineEnd = new Point(pixelRect.Right, rightEdgeBottom);
						lineFound = true;
						break;
					}
				}
			}
		}
		Rectangle labelRect = Rectangle.Empty;
		Point labelPoint = labelPointLocationProposal;
		bool useLabelStartCircle = false;
		// Highlighted labels use mode 1, which lets FindFreeRectangle retry while ignoring other
		// labels.
		int stupidMode = (highlight ? 1 : 0);
		bool found;
		Point correctLabelConnectionPoint;
		if (lineFound)
		{
			Point originalLineStart = lineStart;
			// Shrinks the found segment by 20 % at each end, so the label connects away from the
			// corners. Example: from x=0 to x=100, the segment becomes x=20 to x=80.
			lineStart = new Point((int)(0.8 * (double)lineStart.X + 0.2 * (double)lineEnd.X), (int)(0.8 * (double)lineStart.Y + 0.2 * (double)lineEnd.Y));
			lineEnd = new Point((int)(0.8 * (double)lineEnd.X + 0.2 * (double)originalLineStart.X), (int)(0.8 * (double)lineEnd.Y + 0.2 * (double)originalLineStart.Y));
			// The proposal point is projected onto the shortened segment, and the search starts
			// there.
			labelPoint = GetNearestPointOnLine(labelPoint, lineStart, lineEnd);
			// On success labelPoint becomes the anchor on the segment, which is the start of the
			// label line.
			FindFreeRectangle(ref labelRect, labelPoint, ClientRectangle, Size.Ceiling(textSize), out found, gfx, lineStart, lineEnd, out correctLabelConnectionPoint, out labelPoint, notBehindMouseCursor, !thisTakesTooLong, stupidMode, -1);
		}
		else
		{
			// No segment was found, so a free point inside one of the band's strips serves as the
			// anchor.
			labelPoint = FindFreeLabelLocation(gfx, ownMiniRectangles, chartBandMetadata, bandInfo, labelPointLocationProposal, !thisTakesTooLong, notBehindMouseCursor);
			if (labelPoint != Point.Empty)
			{
				// A free point inside the band gets a minimum label-line distance of 20 px and a
				// start dot, so the label does not sit right on its anchor.
				FindFreeRectangle(ref labelRect, labelPoint, ClientRectangle, Size.Ceiling(textSize), out found, gfx, Point.Empty, Point.Empty, out correctLabelConnectionPoint, out labelPoint, notBehindMouseCursor, !thisTakesTooLong, stupidMode, 20);
				useLabelStartCircle = true;
			}
			else
			{
				correctLabelConnectionPoint = Point.Empty;
				found = false;
			}
		}
		if (!found)
		{
			return false;
		}
		// The label is added to labels at once, so later searches in this paint avoid it. Its
		// BandParameters stay empty.
		LabelLine labelLine = new LabelLine();
		labelLine.StartPoint = labelPoint;
		labelLine.EndPoint = correctLabelConnectionPoint;
		BandLabel bandLabel = new BandLabel();
		bandLabel.Line = labelLine;
		bandLabel.BandNumbers = new List<int>();
		bandLabel.BandNumbers.Add(bandInfo.Result.BandNumber);
		bandLabel.BandParameters = new List<BandPar>();
		bandLabel.CurveId = curveId;
		bandLabel.Rect = labelRect;
		bandLabel.Texts = new List<string>();
		bandLabel.Texts.Add(labelText);
		bandLabel.Highlight = highlight;
		bandLabel.BandColor = chartBandMetadata.bandMetadata.Color;
		bandLabel.UseLabelStartCircle = useLabelStartCircle;
		labels.Add(bandLabel);
		return true;
	}

	/// <summary>
	/// Grid search around the point of each mini rectangle nearest the proposal. The mini rectangle
	/// is shrunk by a seventh on each side, so points stay away from its borders. A point is
	/// rejected if it lies in a label, in the start dot of a label, near a label line, in a
	/// forbidden area, or under the hovered mouse cursor. Returns Point.Empty when no point is
	/// found.
	/// </summary>
	private Point FindFreeLabelLocation(Graphics gfx, List<BandMiniRectangle> bandMiniRectangleList, ChartBandMetadata chartBandMetadata, BandInformation bandInfo, Point labelPointLocationProposal, bool doNotLimitTime, bool notBehindMouseCursor)
	{
		// Printing has no time limit.
		if (Printing)
		{
			doNotLimitTime = true;
		}
		double dpiScale = 96.0 / (double)gfx.DpiX;
		// Size of the start dot and its radius around a label line start, scaled by DPI and at
		// least 2 px.
		int dotSize = Math.Max(2, (int)Math.Round(dpiScale * 6.0));
		int dotRadius = Math.Max(2, (int)Math.Round(dpiScale * 3.0));
		Size dotArea = new Size(dotSize, dotSize);
		for (int i = 0; i < bandMiniRectangleList.Count; i++)
		{
			Rectangle pixelRect = bandMiniRectangleList[i].PixelRect;
			pixelRect = Rectangle.Intersect(ClientRectangle, pixelRect);
			// Example: a strip 70 px wide loses 10 px on each side.
			pixelRect.Inflate(-pixelRect.Width / 7, -pixelRect.Height / 7);
			Point nearestPointOnRectangle = GetNearestPointOnRectangle(pixelRect, labelPointLocationProposal);
			// Distance from the nearest point to the farthest corner of the strip, which is the
			// radius the rings need to cover.
			int reach = (int)Math.Sqrt(Math.Pow(Math.Max(Math.Abs(nearestPointOnRectangle.X - pixelRect.Left), Math.Abs(nearestPointOnRectangle.X - pixelRect.Right)), 2.0) + Math.Pow(Math.Max(Math.Abs(nearestPointOnRectangle.Y - pixelRect.Top), Math.Abs(nearestPointOnRectangle.Y - pixelRect.Bottom)), 2.0));
			int stepX = (Printing ? 3 : 15);
			int stepY = (Printing ? 3 : 15);
			int stepGrowth = (doNotLimitTime ? (Printing ? 3 : 10) : ((!Printing) ? 30 : 3));
			// The ring count solves step·n² + base·n ≈ reach, because the step grows by stepGrowth on
			// each ring. Rings are capped at 7.
			int ringCount = (int)Math.Ceiling(((double)(-stepX) + Math.Sqrt(stepX * stepX + 4 * stepGrowth * reach)) / (double)(2 * stepGrowth));
			for (int j = 1; j < Math.Min(ringCount, 7); j++)
			{
				// The required distance to other label lines falls as rings widen: 15 px on ring 1
				// at 96 dpi, and at least 2 times the DPI factor.
				int minimumLineDistance = (int)Math.Round(dpiScale * (double)Math.Max(2, 16 - j));
				// The step grows before the first ring is used. Example: on screen without time
				// limit, ring 1 already uses 25 px.
				stepX += stepGrowth;
				stepY += stepGrowth;
				for (int k = -j; k <= j; k++)
				{
					// Rows above the strip are skipped.
					if (nearestPointOnRectangle.Y + stepY * k < pixelRect.Y)
					{
						continue;
					}
					// This tests the anchor, not the candidate row. If the anchor is below the
					// rectangle, no row is tried.
					if (nearestPointOnRectangle.Y > pixelRect.Bottom)
					{
						break;
					}
					for (int l = -j; l <= j; l++)
					{
						// Candidates form a (2j+1) by (2j+1) grid around the nearest point. The
						// first free one is returned, so upper rows and left columns win within a
						// ring.
						Point candidate = new Point(nearestPointOnRectangle.X + stepX * l, nearestPointOnRectangle.Y + stepY * k);
						if (!pixelRect.Contains(candidate))
						{
							continue;
						}
						bool occupied = false;
						foreach (BandLabel label in labels)
						{
							// A point inside an earlier label box is taken.
							if (label.Rect.Contains(candidate))
							{
								occupied = true;
								break;
							}
							Point startPoint = label.Line.StartPoint;
							startPoint.Offset(-dotRadius, -dotRadius);
							if (new Rectangle(startPoint, dotArea).Contains(candidate))
							{
								occupied = true;
								break;
							}
							Point nearestPointOnLine = GetNearestPointOnLine(candidate, label.Line.StartPoint, label.Line.EndPoint);
							// Manhattan distance to the nearest point of the other label line.
							if (Math.Abs(nearestPointOnLine.X - candidate.X) + Math.Abs(nearestPointOnLine.Y - candidate.Y) < minimumLineDistance)
							{
								occupied = true;
								break;
							}
						}
						if (!occupied)
						{
							foreach (Rectangle forbiddenRectangle in forbiddenRectangles)
							{
								if (forbiddenRectangle.Contains(candidate))
								{
									occupied = true;
									break;
								}
							}
						}
						// The cursor area counts only while a hover point exists.
						if (!occupied && notBehindMouseCursor && !MousePointerRectangleWhenHover.IsEmpty && !HoverPoint.IsEmpty && MousePointerRectangleWhenHover.Contains(candidate))
						{
							occupied = true;
						}
						if (!occupied)
						{
							return candidate;
						}
					}
				}
			}
		}
		return Point.Empty;
	}

	/// <summary>
	/// Draws the bands of each curve that shows bands and places their labels, then draws label
	/// lines and boxes. Labels, forbidden areas and hit rectangles are rebuilt on every call.
	/// </summary>
	public void PaintFinishedBands(Graphics gfx)
	{
		// Timed only to log a warning when painting takes more than 100 ms.
		Stopwatch stopwatch = new Stopwatch();
		stopwatch.Start();
		double dpiScale = 96.0 / (double)gfx.DpiX;
		// At 96 dpi the margin is 3 px, so forbidden strips are 6 px wide; the margin is never
		// below 1 px.
		int forbiddenMargin = Math.Max(1, (int)Math.Round(3.0 * dpiScale));
		int forbiddenWidth = 2 * forbiddenMargin;
		// Size of the arrow cap on peak-frequency lines: 5 at 96 dpi and at least 3.
		int factor = Math.Max(3, (int)Math.Round(5.0 * dpiScale));
		// Labels, label lines and forbidden areas are rebuilt from scratch on every paint. The
		// legend is always forbidden for labels.
		labels.Clear();
		labelLines.Clear();
		forbiddenRectangles.Clear();
		forbiddenRectangles.Add(slaveManager.Legend.Bounds);
		// Start time for the label time budget.
		DateTime now = DateTime.Now;
		long ticks = now.Ticks;
		bool taskExecutionTimeOver = false;
		// Must run before BandMetadata[curve id] is read below; otherwise a new curve would have
		// no entry.
		UpdateBandMetadata();
		// Label boxes are filled with this brush.
		Brush background = slaveManager.ResourceManager.ManagedBrush(slaveManager.ResourceSettings.chartColor, false);
		Font fontLabel = slaveManager.ResourceSettings.scaledFontLabel.ActualFont;
		List<SpectrumSlaveCurve> curves = new List<SpectrumSlaveCurve>();
		foreach (SlaveCurve slaveCurve in slaveManager.AcManager.Curves)
		{
			curves.Add(slaveCurve as SpectrumSlaveCurve);
		}
		// Holding Ctrl shows hover labels even when their settings are off. This never applies
		// when printing.
		bool ctrlPressed = !Printing && (Control.ModifierKeys & Keys.Control) == Keys.Control;
		bool featureLabelPlaced = false;
		// Decides whether collapse triangles sit at the top or the bottom of the plot.
		bool tickAxisAtTop = slaveManager.AbManager.TickAxis.Layout.Position == Position.TopLeft;
		List<BandRectangle> bandRectangles = new List<BandRectangle>();
		List<BandMiniRectangle> bandMiniRectangles = new List<BandMiniRectangle>();
		// Rebuilt in pass 0, so later clicks and delete actions use the bands of this paint.
		indexedBandsByLeftBound = new SortedDictionary<double, List<SpecificBand>>();
		List<BandInformation> hiddenBands = new List<BandInformation>();
		// The stack layer supplies triangle hit boxes and adjusted line ends for line bands.
		BandTriangleStackLayer bandStackLayer = (slaveManager.AcManager as SpectrumSlaveAcManager).BandStackLayer;
		ScaleDouble baseScale = slaveManager.AbManager.BaseAxis.CurrentScale;
		ScaleDouble valueScale = slaveManager.AcManager.GetFirstValueAxis().CurrentScale;
		int left = ClientRectangle.Left;
		int top = ClientRectangle.Top;
		// Offset of the client area, added to every pixel taken from a scale.
		Size offset = new Size(left, top);
		BandsAndEventsSettings bandsAndEventsSettings = slaveManager.View.GetBandsAndEventsSettings();
		// Three passes over all curves and bands. Pass 0 resets hit rectangles, fills band
		// shading, collects band rectangles and forbidden rectangles, and records finished bands.
		// Pass 1 draws the lines and places the permanent labels. Pass 2 handles only highlighted
		// bands and places the hover labels. Later passes rely on the data gathered by earlier
		// ones, so the order must stay.
		for (int i = 0; i < 3; i++)
		{
			// The mini rectangles are built once, after pass 0 has collected every band rectangle
			// and before pass 1 places labels inside them.
			if (i == 1)
			{
				bandRectangles.Sort(BandRectangle.CompareWithPixels);
				indexedRectangles = GetIndexedBandRectangles(bandRectangles);
				FillBandMiniRectangles(bandMiniRectangles, indexedRectangles);
			}
			foreach (SpectrumSlaveCurve curve in curves)
			{
				if (!curve.ShowBands || !(curve.PaintData is SpectrumSlaveCurveData spectrumSlaveCurveData))
				{
					continue;
				}
				// Curves without band results are skipped in every pass.
				List<BandInformation> bandsInformations = spectrumSlaveCurveData.GetBandsInformations();
				if (bandsInformations == null || bandsInformations.Count == 0)
				{
					continue;
				}
				if (i == 0)
				{
					// Sorted once in pass 0. Passes 1 and 2 then see the same order.
					bandsInformations.Sort();
				}
				Color color = slaveManager.ResourceSettings.colorPool[curve.ColorIndex];
				slaveManager.ResourceManager.ManagedSpecialPen(color, 2, false);
				// Unit text for feature labels: Order unless the input mode is Time; then CPM when
				// the curve settings ask for it, else Hz.
				string frequencyUnit = ((slaveManager.AllSlavesManager.View.GetInputMode() != FFTInputMode.Time) ? Resources.Order : ((!(slaveManager.AllSlavesManager.View.GetCurveSettings(curve.GetCurveId()) is FFTCurveSettings fftCurveSettings) || !fftCurveSettings.FrequencyUnitInCPM) ? Resources.Hz : "CPM"));
				// max is the pixel of the scale maximum, the top of the plot, and min is the pixel
				// of the scale minimum, the bottom.
				int max = valueScale.TransformToPixel(valueScale.Max) + top;
				int min = valueScale.TransformToPixel(valueScale.Min) + top;
				// Top of the strip used for collapsed bands shown better.
				int collapsedTop = (int)((double)min - wideBandsCollapsedVisualFraction * (double)(min - max));
				// Pixel of value 0, clamped to the scale: a scale entirely below 0 uses its
				// maximum, and one entirely above 0 uses its minimum. Example: scale 2..10 gives
				// the bottom pixel.
				int zeroLine = valueScale.TransformToPixel(0.0) + top;
				if (valueScale.Max < 0.0)
				{
					zeroLine = valueScale.TransformToPixel(valueScale.Max) + top;
				}
				else if (valueScale.Min > 0.0)
				{
					zeroLine = valueScale.TransformToPixel(valueScale.Min) + top;
				}
				var fftSettings = curve.FFTSettings;
				// Polar magnitude bands always start at the scale minimum.
				if (fftSettings != null && fftSettings.CalculationSettings.Component == FFTComponent.PolarMagnitude)
				{
					zeroLine = valueScale.TransformToPixel(valueScale.Min) + top;
				}
				int plotLeft = Math.Max(0, baseScale.TransformToPixel(baseScale.Min) + left);
				// The plot ends at the curve's real maximum base value when that lies below the
				// scale maximum.
				int plotRight = baseScale.TransformToPixel(Math.Min(baseScale.Max, curve.GetRealMaxBase())) + left;
				int plotBottom = valueScale.TransformToPixel(valueScale.Min) + top;
				int plotTop = Math.Max(0, valueScale.TransformToPixel(valueScale.Max)) + top;
				Rectangle plotRect = RectangleExt.Create(plotLeft, plotTop, plotRight - plotLeft, plotBottom - plotTop);
				bool lineBandMode = curve.LineBandMode;
				bool hideBands = curve.HideBands;
				bool collapsedBandSupported = curve.CollapsedBandSupported;
				// Band metadata of this curve by band number. If band numbers repeat, the last one
				// wins.
				List<ChartBandMetadata> curveBandMetadata = BandMetadata[curve.GetCurveId()];
				Dictionary<int, ChartBandMetadata> metadataByBandNumber = new Dictionary<int, ChartBandMetadata>();
				foreach (ChartBandMetadata metadata in curveBandMetadata)
				{
					metadataByBandNumber[metadata.bandMetadata.BandNumber] = metadata;
				}
				foreach (BandInformation bandInfo in bandsInformations)
				{
					// hiddenBands holds bands that pass 0 found to have nothing visible (see the end of
					// the loop). They are skipped in passes 1 and 2.
					if (bandInfo.NoResultAndNotHoldingValues || hiddenBands.Contains(bandInfo))
					{
						continue;
					}
					bool rmsVisible = false;
					bool shadingVisible = false;
					bool edgeVisible = false;
					bool limitVisible = false;
					// Bands without view metadata are not drawn.
					if (!metadataByBandNumber.TryGetValue(bandInfo.Result.BandNumber, out var chartBandMetadata))
					{
						continue;
					}
					// Pass 2 only handles bands with some hover flag set.
					if (i == 2 && !chartBandMetadata.HighlightAnything)
					{
						continue;
					}
					// Reset before any hit area is set again in this paint, so bands that stop
					// being drawn keep empty areas.
					if (i == 0)
					{
						chartBandMetadata.MouseRectanglePeak = Rectangle.Empty;
						chartBandMetadata.MouseRectanglePeakFreq = Rectangle.Empty;
						chartBandMetadata.MouseRectangleRMS = Rectangle.Empty;
						chartBandMetadata.MouseRectangleCross = Rectangle.Empty;
						chartBandMetadata.MouseRectangleLower = Rectangle.Empty;
						chartBandMetadata.MouseRectangleUpper = Rectangle.Empty;
						chartBandMetadata.MouseRectangleBand = Rectangle.Empty;
						chartBandMetadata.MouseRectangleTriangle = Rectangle.Empty;
					}
					ViewBandMetadata bandMetadata = chartBandMetadata.bandMetadata;
					// Bands hidden in settings are skipped after the reset, so they cannot be hit.
					if (bandMetadata == null || !bandMetadata.ShowBand)
					{
						continue;
					}
					bool visualizeBandBetter = chartBandMetadata.VisualizeBandBetter;
					// Line band mode draws a centre line instead of a rectangle, unless the curve
					// supports collapsing and the band is shown better.
					bool drawAsLine = lineBandMode && (!collapsedBandSupported || !visualizeBandBetter);
					if (i == 0)
					{
						if (!drawAsLine)
						{
							// The layout rectangle is kept only if it touches the client area.
							BandRectangle bandRectangle = new BandRectangle(chartBandMetadata, bandInfo, curve, baseScale, valueScale, bandsAndEventsSettings.BandEndsAt, bandsAndEventsSettings.BandStartsAtBottom, offset);
							if (ClientRectangle.IntersectsWith(bandRectangle.PixelRect))
							{
								bandRectangles.Add(bandRectangle);
							}
						}
						// Line-mode bands are indexed by center, the others by lower bound.
						double key = (drawAsLine ? bandInfo.Result.Center : bandInfo.Result.Lower);
						if (!indexedBandsByLeftBound.TryGetValue(key, out var bandsAtKey))
						{
							bandsAtKey = new List<SpecificBand>();
							indexedBandsByLeftBound.Add(key, bandsAtKey);
						}
						// Every drawn band is indexed here, also those whose layout rectangle was
						// dropped.
						bandsAtKey.Add(new SpecificBand(chartBandMetadata, bandInfo, curve));
					}
					Color bandColor = chartBandMetadata.bandMetadata.Color;
					double center = bandInfo.Result.Center;
					// Collapsed display needs curve support.
					bool showCollapsed = chartBandMetadata.bandMetadata.ShowCollapsed && collapsedBandSupported;
					if (drawAsLine)
					{
						// Line bands are skipped when their centre is off scale, rectangle bands
						// only when they lie fully outside.
						if (center > baseScale.Max || center < baseScale.Min)
						{
							continue;
						}
					}
					else if (bandInfo.Result.Lower > baseScale.Max || bandInfo.Result.Upper < baseScale.Min)
					{
						continue;
					}
					// Pixel positions in client coordinates.
					int lowerX = baseScale.TransformToPixel(bandInfo.Result.Lower) + left;
					int upperX = baseScale.TransformToPixel(bandInfo.Result.Upper) + left;
					int centerX = baseScale.TransformToPixel(bandInfo.Result.Center) + left;
					int peakY = valueScale.TransformToPixel(bandInfo.Result.Peak) + top;
					int rmsY = valueScale.TransformToPixel(bandInfo.Result.RMS) + top;
					int peakFreqX = baseScale.TransformToPixel(bandInfo.Result.PeakPosition) + top;
					slaveManager.ResourceManager.ManagedBrush(bandColor, true);
					// The 1 px pen is the normal style and the 2 px pen the highlighted one.
					Pen thinPen = slaveManager.ResourceManager.ManagedSpecialPen(bandColor, 1, false);
					Pen thickPen = slaveManager.ResourceManager.ManagedSpecialPen(bandColor, 2, false);
					int bandTop = -1;
					int bandHeight = -1;
					if (!drawAsLine)
					{
						Rectangle bandRect = Rectangle.Empty;
						// A collapsed band gets a low strip only when it is shown better.
						// Otherwise bandRect stays empty and nothing is shaded.
						if (showCollapsed)
						{
							if (visualizeBandBetter)
							{
								bandTop = collapsedTop;
								bandHeight = min - collapsedTop;
								bandRect = RectangleExt.Create(lowerX, bandTop, upperX - lowerX, bandHeight);
							}
						}
						else
						{
							// Bottom of the band: the plot bottom when bands start at the bottom,
							// otherwise the zero line.
							int bandBottom = (bandsAndEventsSettings.BandStartsAtBottom ? min : zeroLine);
							// The top is the active peak or RMS when the band ends there,
							// otherwise the top of the scale.
							if (bandInfo.Result.PeakActive && bandsAndEventsSettings.BandEndsAt == BandEndsAt.Peak)
							{
								bandTop = peakY;
								bandHeight = bandBottom - peakY;
								bandRect = RectangleExt.Create(lowerX, bandTop, upperX - lowerX, bandHeight);
							}
							else if (bandInfo.Result.RMSActive && bandsAndEventsSettings.BandEndsAt == BandEndsAt.RMS)
							{
								bandTop = rmsY;
								bandHeight = bandBottom - rmsY;
								bandRect = RectangleExt.Create(lowerX, bandTop, upperX - lowerX, bandHeight);
							}
							else
							{
								bandTop = max;
								bandHeight = bandBottom - max;
								bandRect = RectangleExt.Create(lowerX, bandTop, upperX - lowerX, bandHeight);
							}
						}
						if (i == 0)
						{
							// Visible when the shaded rectangle overlaps the plot.
							if (bandRect != Rectangle.Empty && bandRect.IntersectsWith(plotRect))
							{
								shadingVisible = true;
							}
							// Counts as visible if either edge lies inside the scale. Used to
							// decide whether the band is kept for later passes.
							if (!showCollapsed && ((bandInfo.Result.Lower >= baseScale.Min && bandInfo.Result.Lower < baseScale.Max) || (bandInfo.Result.Upper >= baseScale.Min && bandInfo.Result.Upper < baseScale.Max)))
							{
								edgeVisible = true;
							}
							if (bandsAndEventsSettings.ShowBandShading && (!showCollapsed || visualizeBandBetter))
							{
								// Highlighted bands are shaded in the lightened colour, but only
								// when band highlight on hover is on.
								Color shadingColor = (chartBandMetadata.HighlightBand && bandsAndEventsSettings.HighlightBandOnHover) ? GetHighlightedColor(bandColor) : bandColor;
								Brush shadingBrush = slaveManager.ResourceManager.ManagedBrush(shadingColor, true);
								slaveManager.ResourceManager.ManagedBrush(shadingColor, false);
								// A rectangle whose Upper pixel lies left of its Lower pixel has a
								// negative width. It is turned into the same area with a positive
								// width before filling.
								if (bandRect.Width < 0)
								{
									int shadingLeft = bandRect.Left + bandRect.Width;
									int shadingWidth = -bandRect.Width;
									bandRect = RectangleExt.Create(shadingLeft, bandRect.Top, shadingWidth, bandRect.Height);
								}
								gfx.FillRectangle(shadingBrush, bandRect);
							}
						}
					}
					else
					{
						if (!showCollapsed)
						{
							// Line bands use the same bottom and top rules as rectangle bands.
							int bandBottom = (bandsAndEventsSettings.BandStartsAtBottom ? min : zeroLine);
							if (bandInfo.Result.PeakActive && bandsAndEventsSettings.BandEndsAt == BandEndsAt.Peak)
							{
								bandTop = peakY;
								bandHeight = bandBottom - peakY;
							}
							else if (bandInfo.Result.RMSActive && bandsAndEventsSettings.BandEndsAt == BandEndsAt.RMS)
							{
								bandTop = rmsY;
								bandHeight = bandBottom - rmsY;
							}
							else
							{
								bandTop = max;
								bandHeight = bandBottom - max;
							}
						}
						if (i == 0)
						{
							// Visible when the line overlaps the plot vertically.
							shadingVisible = bandTop < plotRect.Bottom && bandTop + bandHeight >= plotRect.Top;
							// Highlighted line bands use the 2 px pen.
							Pen linePen = ((!chartBandMetadata.HighlightBand || !bandsAndEventsSettings.HighlightBandOnHover) ? thinPen : thickPen);
							if (!showCollapsed)
							{
								Point start = new Point(centerX, bandTop);
								Point end = new Point(centerX, bandTop + bandHeight);
								// The stack layer may adjust the line ends of stacked line bands.
								bandStackLayer.GetLineBandsPoints(bandInfo.Result.BandNumber, curve, ref end, ref start);
								// Line bands are drawn in pass 0 together with the shading, below
								// the edges and labels of later passes.
								gfx.DrawLine(linePen, end, start);
							}
						}
					}
					// When the band ends at an active peak or RMS, dashed lines continue up to the
					// top of the scale. Their hit area (hitTop/hitHeight) covers that extension too.
					bool extendDashed = ((bandsAndEventsSettings.BandEndsAt == BandEndsAt.Peak && bandInfo.Result.PeakActive) || (bandsAndEventsSettings.BandEndsAt == BandEndsAt.RMS && bandInfo.Result.RMSActive)) && !showCollapsed;
					int hitTop = (extendDashed ? max : bandTop);
					// Example: bandTop 120, max 20 and bandHeight 200 give hitTop 20 and hitHeight
					// 300.
					int hitHeight = bandHeight + ((extendDashed && bandTop - max > 0) ? (bandTop - max) : 0);
					if (i == 0)
					{
						if (drawAsLine)
						{
							// Forbidden strips cover the band's edges from top to bottom plus the
							// margin. Example at 96 dpi: a 6 px wide strip centred on the edge,
							// reaching 3 px beyond each end.
							forbiddenRectangles.Add(new Rectangle(centerX - forbiddenMargin, bandTop - forbiddenMargin, forbiddenWidth, bandHeight + forbiddenWidth));
						}
						else
						{
							forbiddenRectangles.Add(new Rectangle(lowerX - forbiddenMargin, bandTop - forbiddenMargin, forbiddenWidth, bandHeight + forbiddenWidth));
							forbiddenRectangles.Add(new Rectangle(upperX - forbiddenMargin, bandTop - forbiddenMargin, forbiddenWidth, bandHeight + forbiddenWidth));
						}
					}
					else if (i == 1 && !drawAsLine && !hideBands)
					{
						// Edges are drawn in pass 1, after pass 0 has shaded every band, so no
						// shading covers an edge line.
						Point lowerTop = new Point(lowerX, bandTop);
						Point upperTop = new Point(upperX, bandTop);
						Point lowerBottom = new Point(lowerX, bandTop + bandHeight);
						Point upperBottom = new Point(upperX, bandTop + bandHeight);
						Pen lowerPen = ((!chartBandMetadata.HighlightLower || !bandsAndEventsSettings.HighlightFeatureOnHover) ? thinPen : thickPen);
						Pen upperPen = ((!chartBandMetadata.HighlightUpper || !bandsAndEventsSettings.HighlightFeatureOnHover) ? thinPen : thickPen);
						gfx.DrawLine(lowerPen, lowerTop, lowerBottom);
						gfx.DrawLine(upperPen, upperTop, upperBottom);
						if (extendDashed)
						{
							Point lowerScaleTop = new Point(lowerX, max);
							Point upperScaleTop = new Point(upperX, max);
							DashStyle lowerDashStyle = lowerPen.DashStyle;
							DashStyle upperDashStyle = upperPen.DashStyle;
							// The dashed style is set on the same pens and restored afterwards, so
							// the solid edges keep their style.
							lowerPen.DashStyle = DashStyle.Dash;
							upperPen.DashStyle = DashStyle.Dash;
							gfx.DrawLine(lowerPen, lowerTop, lowerScaleTop);
							gfx.DrawLine(upperPen, upperTop, upperScaleTop);
							lowerPen.DashStyle = lowerDashStyle;
							upperPen.DashStyle = upperDashStyle;
						}
						// Edge hit areas are 4 px wide and reach 1 px past both ends of the hit
						// span. Example: hitTop 20 and hitHeight 300 give y from 19 up to 321.
						chartBandMetadata.MouseRectangleLower = new Rectangle(lowerX - 2, hitTop - 1, 4, hitHeight + 2);
						chartBandMetadata.MouseRectangleUpper = new Rectangle(upperX - 2, hitTop - 1, 4, hitHeight + 2);
					}
					// The RMS line is drawn only for rectangle bands that are not collapsed.
					if (!drawAsLine && !showCollapsed && bandInfo.Result.RMSActive && bandsAndEventsSettings.ShowRMS)
					{
						if (i == 0)
						{
							forbiddenRectangles.Add(RectangleExt.CreateWithInflate(lowerX, rmsY, upperX - lowerX, 0, forbiddenMargin, forbiddenMargin));
							chartBandMetadata.MouseRectangleRMS = RectangleExt.CreateWithInflate(lowerX, rmsY, upperX - lowerX, 0, 1, 2);
							// Counts as visible when its pixel lies between pixel 0 and the plot
							// bottom.
							rmsVisible = rmsY >= 0 && rmsY < min;
						}
						else if (i == 1)
						{
							Point rmsStart = new Point(lowerX, rmsY);
							Point rmsEnd = new Point(upperX, rmsY);
							Pen rmsPen = ((!chartBandMetadata.HighlightRMS || !bandsAndEventsSettings.HighlightFeatureOnHover) ? thinPen : thickPen);
							DashStyle rmsDashStyle = rmsPen.DashStyle;
							// The style is restored afterwards, so the managed pen leaves this
							// step as it came.
							rmsPen.DashStyle = DashStyle.Dash;
							gfx.DrawLine(rmsPen, rmsStart, rmsEnd);
							rmsPen.DashStyle = rmsDashStyle;
						}
					}
					if (i == 1)
					{
						if (!drawAsLine)
						{
							// Band body hit area for rectangle bands. Line bands get a 4 px wide
							// area around the centre line.
							chartBandMetadata.MouseRectangleBand = RectangleExt.CreateWithInflate(lowerX, bandTop, upperX - lowerX, bandHeight, 1, 2);
						}
						else if (!showCollapsed)
						{
							chartBandMetadata.MouseRectangleBand = new Rectangle(centerX - 2, bandTop - 1, 4, bandHeight + 2);
						}
						if (collapsedBandSupported)
						{
							// The triangle hit box comes from the band stack layer, which also
							// places the triangles.
							chartBandMetadata.MouseRectangleTriangle = bandStackLayer.GetMouseRectangleTriangle(bandInfo.Result.BandNumber, curve, min, max);
						}
					}
					if (i == 0 && collapsedBandSupported)
					{
						if (tickAxisAtTop)
						{
							// Keeps labels out of the triangle row at the top or bottom of the
							// plot.
							forbiddenRectangles.Add(new Rectangle(centerX - TrianglePizelSize / 2, max, TrianglePizelSize, TrianglePixelHeight));
						}
						else
						{
							forbiddenRectangles.Add(new Rectangle(centerX - TrianglePizelSize / 2, min - TrianglePixelHeight, TrianglePizelSize, TrianglePixelHeight));
						}
					}
					// Peak and RMS count as shown only when active, enabled in settings and the
					// band is not collapsed.
					bool peakShown = bandInfo.Result.PeakActive && bandsAndEventsSettings.ShowPeak && !showCollapsed;
					bool rmsShown = bandInfo.Result.RMSActive && bandsAndEventsSettings.ShowRMS && !showCollapsed;
					// Labels are considered only in passes 1 and 2, for bands that are not
					// collapsed, when band labels are on or some hover flag is set.
					if (!showCollapsed && (i == 1 || i == 2) && (bandsAndEventsSettings.ShowBandLabels || (chartBandMetadata.HighlightPeak && peakShown) || (chartBandMetadata.HighlightRMS && rmsShown) || chartBandMetadata.HighlightLower || chartBandMetadata.HighlightUpper || chartBandMetadata.HighlightBand || chartBandMetadata.HighlightPeakFreq))
					{
						string labelText = string.Empty;
						// Measured for the empty text first and measured again once the real text
						// is known.
						SizeF labelSize = (Printing ? gfx.MeasureString(labelText, fontLabel) : ((SizeF)TextRenderer.MeasureText(labelText, fontLabel)));
						Point centerOfBandLabelPointLocationProposal;
						// Without hover the proposal is the centre of the visible band. With hover
						// it is the mouse point, so hover labels appear near the cursor.
						if (HoverPoint == Point.Empty)
						{
							centerOfBandLabelPointLocationProposal = GetCenterOfBandLabelPointLocationProposal(chartBandMetadata, bandInfo.Result.PeakActive, peakY, max, bandHeight + bandTop, upperX, lowerX);
						}
						else
						{
							centerOfBandLabelPointLocationProposal = HoverPoint;
						}
						Point lowFreqPixelDotScale = Point.Empty;
						Point upperFreqPixelDotScale = Point.Empty;
						bool bandLabelPlaced = false;
						// Feature label priority: lower, upper, peak, peak frequency, RMS. Only
						// the first highlighted feature gets a label.
						if (bandsAndEventsSettings.HighlightFeatureOnHover && (bandsAndEventsSettings.ShowFeatureLabels | ctrlPressed) && i == 2 && (chartBandMetadata.HighlightLower || chartBandMetadata.HighlightUpper || chartBandMetadata.HighlightPeakFreq || (chartBandMetadata.HighlightPeak && peakShown) || (chartBandMetadata.HighlightRMS && rmsShown)))
						{
							BandPar f = BandPar.Lower;
							bool noFeature = false;
							if (chartBandMetadata.HighlightLower)
							{
								f = BandPar.Lower;
								// The anchor segment runs along the highlighted edge over the hit
								// span.
								lowFreqPixelDotScale = new Point(lowerX, hitTop + hitHeight);
								upperFreqPixelDotScale = new Point(lowerX, hitTop);
							}
							else if (chartBandMetadata.HighlightUpper)
							{
								f = BandPar.Upper;
								lowFreqPixelDotScale = new Point(upperX, hitTop + hitHeight);
								upperFreqPixelDotScale = new Point(upperX, hitTop);
							}
							else if (chartBandMetadata.HighlightPeak && peakShown && !showCollapsed)
							{
								f = BandPar.Peak;
								lowFreqPixelDotScale = new Point(lowerX, peakY);
								upperFreqPixelDotScale = new Point(upperX, peakY);
							}
							else if (chartBandMetadata.HighlightPeakFreq && !showCollapsed)
							{
								f = BandPar.PeakFreq;
								// The peak-frequency anchor is the vertical through the peak
								// position over the band's height.
								lowFreqPixelDotScale = new Point(peakFreqX, bandTop + bandHeight);
								upperFreqPixelDotScale = new Point(peakFreqX, bandTop);
							}
							else if (chartBandMetadata.HighlightRMS && rmsShown && !showCollapsed)
							{
								f = BandPar.RMS;
								lowFreqPixelDotScale = new Point(lowerX, rmsY);
								upperFreqPixelDotScale = new Point(upperX, rmsY);
							}
							else
							{
								// No shown feature is highlighted, so no feature label is made.
								noFeature = true;
							}
							if (!noFeature)
							{
								// Settings may show the band label instead of the feature value.
								// That also stops a second band label below.
								if (bandsAndEventsSettings.FeatureLabelIsBandLabel)
								{
									labelText = GetBandLabel(chartBandMetadata, bandInfo);
									bandLabelPlaced = true;
								}
								else
								{
									labelText = GetFeatureLabel(chartBandMetadata, bandInfo, f, frequencyUnit);
									// Marks that a feature label was made, which blocks Ctrl band
									// labels for the bands that follow in this paint.
									featureLabelPlaced = true;
								}
								if (!string.IsNullOrEmpty(labelText))
								{
									labelSize = (Printing ? gfx.MeasureString(labelText, fontLabel) : ((SizeF)TextRenderer.MeasureText(labelText, fontLabel)));
									bool labelPlaced = false;
									// The feature label is lightened only when the band body is
									// also highlighted.
									bool highlightFeatureLabel = chartBandMetadata.HighlightBand && bandsAndEventsSettings.HighlightBandOnHover;
									// Peak and RMS labels try the band's top line first, which
									// works only when the band ends at that value.
									if (f == BandPar.Peak)
									{
										bool topLimited = peakShown && bandsAndEventsSettings.BandEndsAt == BandEndsAt.Peak;
										labelPlaced = ShowBandLabelSomewhere(bandMiniRectangles, chartBandMetadata, bandInfo, labelText, centerOfBandLabelPointLocationProposal, true, taskExecutionTimeOver, highlightFeatureLabel, curve.GetCurveId(), gfx, fontLabel, topLimited, lowerX, upperX, plotRect, onlyPeak: true);
									}
									else if (f == BandPar.RMS)
									{
										bool topLimited = rmsShown && bandsAndEventsSettings.BandEndsAt == BandEndsAt.RMS;
										labelPlaced = ShowBandLabelSomewhere(bandMiniRectangles, chartBandMetadata, bandInfo, labelText, centerOfBandLabelPointLocationProposal, true, taskExecutionTimeOver, highlightFeatureLabel, curve.GetCurveId(), gfx, fontLabel, topLimited, lowerX, upperX, plotRect, onlyPeak: true);
									}
									if (!labelPlaced)
									{
										// Otherwise the label is anchored at the feature segment
										// itself.
										CalculateAndAddLabel(centerOfBandLabelPointLocationProposal, labelSize, gfx, lowFreqPixelDotScale, upperFreqPixelDotScale, taskExecutionTimeOver, bandInfo, curve, labelText, chartBandMetadata, f, highlightFeatureLabel);
									}
								}
							}
						}
						if (!bandLabelPlaced)
						{
							bool highlightBandLabel = chartBandMetadata.HighlightBand && bandsAndEventsSettings.HighlightBandOnHover;
							// Band label on hover in pass 2. Either labels appear only on hover,
							// or Ctrl is held with no feature label placed and the band is
							// collapsed or labels are off.
							if (i == 2 && chartBandMetadata.HighlightBand && ((bandsAndEventsSettings.ShowBandLabelsOnHover && !bandsAndEventsSettings.ShowBandLabels) || (ctrlPressed && !featureLabelPlaced && (showCollapsed || !bandsAndEventsSettings.ShowBandLabels))))
							{
								labelText = GetBandLabel(chartBandMetadata, bandInfo);
								if (!string.IsNullOrEmpty(labelText))
								{
									// A band that ends at a shown peak or RMS counts as
									// top-limited, so its label can sit on the top edge.
									bool topLimited = (peakShown && bandsAndEventsSettings.BandEndsAt == BandEndsAt.Peak) || (rmsShown && bandsAndEventsSettings.BandEndsAt == BandEndsAt.RMS);
									if (!drawAsLine)
									{
										ShowBandLabelSomewhere(bandMiniRectangles, chartBandMetadata, bandInfo, labelText, centerOfBandLabelPointLocationProposal, true, taskExecutionTimeOver, highlightBandLabel, curve.GetCurveId(), gfx, fontLabel, topLimited, lowerX, upperX, plotRect);
									}
									else
									{
										// Line bands anchor their label on the centre line between
										// its top and bottom.
										int centerPixel = baseScale.TransformToPixel(center) + left;
										int centerTop = bandTop;
										int centerBottom = bandTop + bandHeight;
										ShowBandLabelSomewhere(bandMiniRectangles, chartBandMetadata, bandInfo, labelText, centerOfBandLabelPointLocationProposal, true, taskExecutionTimeOver, highlightBandLabel, curve.GetCurveId(), gfx, fontLabel, topLimited, lowerX, upperX, plotRect, false, true, centerPixel, centerBottom, centerTop);
									}
								}
							}
							else if (i == 1 && bandsAndEventsSettings.ShowBandLabels && !showCollapsed)
							{
								// Permanent labels ignore the hover point and use the band centre,
								// so they do not follow the mouse.
								if (HoverPoint != Point.Empty)
								{
									centerOfBandLabelPointLocationProposal = GetCenterOfBandLabelPointLocationProposal(chartBandMetadata, bandInfo.Result.PeakActive, peakY, max, bandHeight + bandTop, upperX, lowerX);
								}
								labelText = GetBandLabel(chartBandMetadata, bandInfo);
								if (!string.IsNullOrEmpty(labelText))
								{
									if (!drawAsLine)
									{
										if (!hideBands)
										{
											// Rectangle band labels are skipped when bands are
											// hidden; line band labels are not.
											ShowBandLabelSomewhere(bandMiniRectangles, chartBandMetadata, bandInfo, labelText, centerOfBandLabelPointLocationProposal, false, taskExecutionTimeOver, highlightBandLabel, curve.GetCurveId(), gfx, fontLabel, peakShown, lowerX, upperX, plotRect);
										}
									}
									else
									{
										int centerPixel = baseScale.TransformToPixel(center) + left;
										int centerTop = bandTop;
										int centerBottom = bandTop + bandHeight;
										ShowBandLabelSomewhere(bandMiniRectangles, chartBandMetadata, bandInfo, labelText, centerOfBandLabelPointLocationProposal, false, taskExecutionTimeOver, highlightBandLabel, curve.GetCurveId(), gfx, fontLabel, peakShown, lowerX, upperX, plotRect, false, true, centerPixel, centerBottom, centerTop);
									}
								}
							}
						}
					}
					if (!drawAsLine && !showCollapsed && (bandInfo.Result.PeakPositionActive || bandInfo.Result.PeakActive))
					{
						if (bandInfo.Result.PeakActive && bandsAndEventsSettings.ShowPeak)
						{
							if (i == 0)
							{
								// Peak hit area and forbidden strip along the peak line.
								chartBandMetadata.MouseRectanglePeak = RectangleExt.CreateWithInflate(lowerX, peakY, upperX - lowerX, 0, 1, 2);
								forbiddenRectangles.Add(RectangleExt.CreateWithInflate(lowerX, peakY, upperX - lowerX, 0, forbiddenMargin, forbiddenMargin));
							}
							else if (i == 1)
							{
								Point peakStart = new Point(lowerX, peakY);
								Point peakEnd = new Point(upperX, peakY);
								Pen peakPen = ((!chartBandMetadata.HighlightPeak || !bandsAndEventsSettings.HighlightFeatureOnHover) ? thinPen : thickPen);
								// The peak line is solid, drawn in pass 1 over the shading.
								gfx.DrawLine(peakPen, peakStart, peakEnd);
							}
						}
						if (bandInfo.Result.PeakPositionActive && bandsAndEventsSettings.ShowPeakFreq)
						{
							if (i == 0)
							{
								if (bandInfo.Result.PeakActive && bandsAndEventsSettings.ShowPeak)
								{
									// The peak-frequency hit area runs from the peak down to the
									// band base, or from the top of the scale if no peak is shown.
									chartBandMetadata.MouseRectanglePeakFreq = new Rectangle(peakFreqX - 2, peakY - 1, 4, zeroLine - peakY + 2);
									forbiddenRectangles.Add(new Rectangle(peakFreqX - forbiddenMargin, peakY - forbiddenMargin, forbiddenWidth, zeroLine - peakY + forbiddenWidth));
								}
								else
								{
									// Without a shown peak, the hit area and the forbidden strip
									// run from the top of the scale down to the zero line.
									chartBandMetadata.MouseRectanglePeakFreq = new Rectangle(peakFreqX - 2, max, 4, zeroLine - max + 1);
									forbiddenRectangles.Add(new Rectangle(peakFreqX - forbiddenMargin, max, forbiddenWidth, zeroLine - max + forbiddenMargin));
								}
							}
							else if (i == 1)
							{
								Point peakFreqTop = new Point(peakFreqX, bandInfo.Result.PeakActive ? peakY : max);
								Point peakFreqBottom = new Point(peakFreqX, zeroLine);
								// A copy of the pen is used because its dash style and end cap
								// change. The copy is disposed after drawing.
								Pen peakFreqPen = ((!chartBandMetadata.HighlightPeakFreq || !bandsAndEventsSettings.HighlightFeatureOnHover) ? ((Pen)thinPen.Clone()) : ((Pen)thickPen.Clone()));
								peakFreqPen.DashStyle = DashStyle.Dot;
								// The arrow head is only drawn when the line is longer than 25 px
								// at 96 dpi. On shorter lines it would cover the line.
								if ((double)(zeroLine - peakY) > 25.0 * dpiScale && bandInfo.Result.PeakActive)
								{
									peakFreqPen.CustomEndCap = new AdjustableArrowCap((float)factor, (float)factor);
								}
								// Drawn from the base up, so the arrow cap sits at the peak end.
								gfx.DrawLine(peakFreqPen, peakFreqBottom, peakFreqTop);
								peakFreqPen.Dispose();
							}
						}
					}
					if (!drawAsLine && !showCollapsed && i <= 2)
					{
						foreach (EventResult eventResult in bandInfo.Result.EventResults)
						{
							int eventNumber = eventResult.EventNumber;
							ViewBandEventMetadata viewBandEventMetadata = null;
							// If several metadata entries share the event number, the last one is
							// used.
							foreach (ViewBandEventMetadata eventMetadata in chartBandMetadata.bandMetadata.BandEventMetadata)
							{
								if (eventMetadata.EventNumber == eventNumber)
								{
									viewBandEventMetadata = eventMetadata;
								}
							}
							// Events without metadata and event types switched off in settings are
							// skipped.
							if (viewBandEventMetadata == null || ((viewBandEventMetadata.Type == BandEventType.Alert || viewBandEventMetadata.Type == BandEventType.Lower) && !bandsAndEventsSettings.ShowAlertsOrLower) || ((viewBandEventMetadata.Type == BandEventType.Alarm || viewBandEventMetadata.Type == BandEventType.Upper) && !bandsAndEventsSettings.ShowAlarmsOrUpper))
							{
								continue;
							}
							double limit = eventResult.Limit;
							// Pixel of the limit, computed before the range check below.
							int limitY = valueScale.TransformToPixel(limit) + top;
							// Negative limits and limits outside the scale are not drawn.
							if (limit < 0.0 || limit > valueScale.Max || limit < valueScale.Min)
							{
								continue;
							}
							// A drawn limit keeps a finished band in later passes.
							limitVisible = true;
							Point limitStart = new Point(lowerX, limitY);
							Point limitEnd = new Point(upperX, limitY);
							if (i == 0)
							{
								// Keeps labels off the limit line.
								forbiddenRectangles.Add(RectangleExt.CreateWithInflate(lowerX, limitY, upperX - lowerX, 0, forbiddenMargin, forbiddenMargin));
							}
							bool highlightEvent;
							bool eventLabelWanted;
							BandPar bandPar;
							// Events that monitor the maximum are peak events, the others RMS
							// events. Alarm and upper types map to the alarm parameters.
							if (viewBandEventMetadata.ToMonitor == InspectraToMonitor.Max)
							{
								if (viewBandEventMetadata.Type == BandEventType.Alarm || viewBandEventMetadata.Type == BandEventType.Upper)
								{
									highlightEvent = chartBandMetadata.HighlightPeakAlarm && bandsAndEventsSettings.HighlightEventOnHover;
									eventLabelWanted = bandsAndEventsSettings.ShowAlarmsOrUpperLabels || (chartBandMetadata.HighlightPeakAlarm && bandsAndEventsSettings.HighlightEventOnHover && (bandsAndEventsSettings.ShowAlarmsOrUpperOnHover | ctrlPressed));
									bandPar = BandPar.PeakAlarm;
									if (i == 1)
									{
										// Event hit areas are set in pass 1 only, when the line is
										// drawn.
										chartBandMetadata.MouseRectanglePeakAlarm = RectangleExt.CreateWithInflate(lowerX, limitY, upperX - lowerX, 0, 2, 2);
									}
								}
								else
								{
									highlightEvent = chartBandMetadata.HighlightPeakAlert && bandsAndEventsSettings.HighlightEventOnHover;
									eventLabelWanted = bandsAndEventsSettings.ShowAlertsOrLowerLabels || (chartBandMetadata.HighlightPeakAlert && bandsAndEventsSettings.HighlightEventOnHover && (bandsAndEventsSettings.ShowAlertsOrLowerOnHover | ctrlPressed));
									bandPar = BandPar.PeakAlert;
									if (i == 1)
									{
										chartBandMetadata.MouseRectanglePeakAlert = RectangleExt.CreateWithInflate(lowerX, limitY, upperX - lowerX, 0, 2, 2);
									}
								}
							}
							else if (viewBandEventMetadata.Type == BandEventType.Alarm || viewBandEventMetadata.Type == BandEventType.Upper)
							{
								highlightEvent = chartBandMetadata.HighlightRMSAlarm && bandsAndEventsSettings.HighlightEventOnHover;
								eventLabelWanted = bandsAndEventsSettings.ShowAlarmsOrUpperLabels || (chartBandMetadata.HighlightRMSAlarm && bandsAndEventsSettings.HighlightEventOnHover && (bandsAndEventsSettings.ShowAlarmsOrUpperOnHover | ctrlPressed));
								bandPar = BandPar.RMSAlarm;
								if (i == 1)
								{
									chartBandMetadata.MouseRectangleRMSAlarm = RectangleExt.CreateWithInflate(lowerX, limitY, upperX - lowerX, 0, 2, 2);
								}
							}
							else
							{
								highlightEvent = chartBandMetadata.HighlightRMSAlert && bandsAndEventsSettings.HighlightEventOnHover;
								eventLabelWanted = bandsAndEventsSettings.ShowAlertsOrLowerLabels || (chartBandMetadata.HighlightRMSAlert && bandsAndEventsSettings.HighlightEventOnHover && (bandsAndEventsSettings.ShowAlertsOrLowerOnHover | ctrlPressed));
								bandPar = BandPar.RMSAlert;
								if (i == 1)
								{
									chartBandMetadata.MouseRectangleRMSAlert = RectangleExt.CreateWithInflate(lowerX, limitY, upperX - lowerX, 0, 2, 2);
								}
							}
							// A highlighted event label wanted while Ctrl is held blocks Ctrl band
							// labels for the bands that follow in this paint, because
							// featureLabelPlaced is not reset per band.
							if (highlightEvent && ctrlPressed && eventLabelWanted)
							{
								featureLabelPlaced = true;
							}
							if (i == 1)
							{
								// Highlighted event lines are 3 px wide, others 2 px.
								Pen eventPen = slaveManager.ResourceManager.ManagedSpecialPen(GetColor(viewBandEventMetadata.Type), highlightEvent ? 3 : 2, false);
								gfx.DrawLine(eventPen, limitStart, limitEnd);
							}
							bool permanentEventLabel = ((viewBandEventMetadata.Type == BandEventType.Alarm || viewBandEventMetadata.Type == BandEventType.Upper) ? bandsAndEventsSettings.ShowAlarmsOrUpperLabels : bandsAndEventsSettings.ShowAlertsOrLowerLabels);
							// Permanent event labels are placed in pass 1. Hover-only labels are
							// placed in pass 2, and only if they are not already shown
							// permanently.
							bool placePermanentLabel = i == 1 && permanentEventLabel;
							bool placeHoverLabel = i == 2 && eventLabelWanted && !permanentEventLabel;
							if (!placePermanentLabel && !placeHoverLabel)
							{
								continue;
							}
							// The template can expand to empty text; then no label is placed.
							string eventLabel = GetEventLabel(chartBandMetadata, bandInfo, eventNumber);
							if (string.IsNullOrEmpty(eventLabel))
							{
								continue;
							}
							SizeF textSize = (Printing ? gfx.MeasureString(eventLabel, fontLabel) : ((SizeF)TextRenderer.MeasureText(eventLabel, fontLabel)));
							Point lineConnectionPoint;
							// Hover labels connect to the limit line at the point nearest the
							// mouse, and permanent labels at the band centre.
							if (HoverPoint != Point.Empty && !placePermanentLabel)
							{
								lineConnectionPoint = GetNearestPointOnLine(HoverPoint, limitStart, limitEnd);
							}
							else
							{
								lineConnectionPoint = new Point(centerX, limitY);
							}
							// Highlighted event labels may fall back to ignoring other labels.
							int stupidMode = (highlightEvent ? 1 : 0);
							Rectangle labelRect = Rectangle.Empty;
							// placeHoverLabel also serves as notBehindMouseCursor, so only hover
							// labels keep away from the cursor.
							FindFreeRectangle(ref labelRect, lineConnectionPoint, ClientRectangle, Size.Ceiling(textSize), out var found, gfx, limitStart, limitEnd, out var correctLabelConnectionPoint, out var correctLabelPoint, placeHoverLabel, !taskExecutionTimeOver, stupidMode);
							if (found)
							{
								LabelLine labelLine = new LabelLine();
								labelLine.StartPoint = correctLabelPoint;
								labelLine.EndPoint = correctLabelConnectionPoint;
								BandLabel bandLabel = new BandLabel();
								bandLabel.Line = labelLine;
								bandLabel.BandNumbers = new List<int>();
								bandLabel.BandNumbers.Add(bandInfo.Result.BandNumber);
								bandLabel.BandParameters = new List<BandPar>();
								bandLabel.CurveId = curve.GetCurveId();
								bandLabel.Rect = labelRect;
								bandLabel.Texts = new List<string>();
								bandLabel.Texts.Add(eventLabel);
								bandLabel.BandParameters.Add(bandPar);
								bandLabel.Highlight = highlightEvent;
								// Stores the limit value on the label.
								bandLabel.Y = eventResult.Limit;
								bandLabel.BandColor = chartBandMetadata.bandMetadata.Color;
								labels.Add(bandLabel);
							}
						}
					}
					// Once the time budget in ticks is used up (750000 ticks = 75 ms), the
					// remaining label searches drop the polygon-overlap checks and use fewer,
					// coarser steps.
					if (!Printing)
					{
						// Checked after each band, so one band may overrun the budget. Once over,
						// the flag stays set for the rest of the paint.
						now = DateTime.Now;
						if (now.Ticks - ticks > (long)maxNumberOfTickOfPaintBands)
						{
							taskExecutionTimeOver = true;
						}
					}
					if (i != 0)
					{
						continue;
					}
					bool leaveOut;
					// A band is left out of later passes when it is unfinished, or when it is
					// finished but has no shading, RMS line, visible edge or limit line in view.
					if (bandInfo.Result.Finished)
					{
						// A finished band stays if anything of it is visible. Line bands and
						// collapsed bands always stay.
						leaveOut = !shadingVisible && !rmsVisible && !edgeVisible && !limitVisible && !drawAsLine && !showCollapsed;
					}
					else
					{
						// Unfinished bands are drawn in pass 0 but left out of passes 1 and 2.
						leaveOut = true;
					}
					if (leaveOut)
					{
						hiddenBands.Add(bandInfo);
					}
				}
			}
		}
		// Lines are drawn before any label box, so the boxes painted afterwards cover line ends
		// inside them. Lines starting at (0,0) count as unplaced.
		foreach (BandLabel label in labels)
		{
			if (label.Line.StartPoint.X != 0 || label.Line.StartPoint.Y != 0)
			{
				Color lineColor = label.BandColor;
				// The line colour is darkened when too bright, the same way as the text.
				MakeColorDarkEnough(ref lineColor);
				Pen labelLinePen = slaveManager.ResourceManager.ManagedSpecialPen(lineColor, 1, false);
				DashStyle labelLineDashStyle = labelLinePen.DashStyle;
				// Drawn solid whatever style the managed pen had, and restored afterwards.
				labelLinePen.DashStyle = DashStyle.Solid;
				gfx.DrawLine(labelLinePen, label.Line.StartPoint, label.Line.EndPoint);
				if (label.UseLabelStartCircle)
				{
					Brush circleBrush = slaveManager.ResourceManager.ManagedBrush(lineColor, false);
					// The start dot is 6 px wide and centred on the line start.
					Rectangle circleRect = new Rectangle(label.Line.StartPoint.X - 3, label.Line.StartPoint.Y - 3, 6, 6);
					gfx.FillEllipse(circleBrush, circleRect);
				}
				labelLinePen.DashStyle = labelLineDashStyle;
			}
		}
		// For printing, DrawString centres the text in the box, as the TextRenderer flags do on
		// screen.
		StringFormat stringFormat = null;
		if (Printing)
		{
			stringFormat = new StringFormat();
			stringFormat.LineAlignment = StringAlignment.Center;
			stringFormat.Alignment = StringAlignment.Center;
		}
		foreach (BandLabel label in labels)
		{
			// The box is filled with the chart background so that curves behind it do not show
			// through the text.
			gfx.FillRectangle(background, label.Rect);
			// Highlighted labels use the lightened colour, then both kinds are darkened when too
			// bright.
			Color labelColor = (label.Highlight ? GetHighlightedColor(label.BandColor) : label.BandColor);
			MakeColorDarkEnough(ref labelColor);
			slaveManager.ResourceManager.ManagedBrush(labelColor, false);
			Pen actPen = slaveManager.ResourceManager.ManagedSpecialPen(labelColor, 1, false);
			string boxText = "";
			for (int j = 0; j < label.Texts.Count; j++)
			{
				if (j != 0)
				{
					boxText += "\n";
				}
				boxText += label.Texts[j];
			}
			if (!Printing)
			{
				// Screen text uses TextRenderer, matching the TextRenderer measurement used for
				// placement.
				TextRenderer.DrawText(gfx, boxText, fontLabel, label.Rect, labelColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			}
			else
			{
				gfx.DrawString(boxText, fontLabel, slaveManager.ResourceManager.ManagedBrush(labelColor, false), (RectangleF)label.Rect, stringFormat);
			}
			// The box border is drawn after the text, in the text colour.
			gfx.DrawRectangle(actPen, label.Rect);
			if (label.DiamondLocation != Point.Empty)
			{
				MoveDiamondTo(label.DiamondLocation);
				gfx.FillPath(slaveManager.ResourceManager.ManagedBrush(slaveManager.ResourceSettings.colorPool[label.CurveColorIndex], false), diamond);
				gfx.DrawPath(actPen, diamond);
			}
		}
		// A collapse, delete or visibility change asked for a fresh hover evaluation. It runs
		// after painting, because the hit rectangles are only valid then.
		if (!Printing && CallOnMouseMoveAfterPaint)
		{
			CallOnMouseMoveAfterPaint = false;
			Point cursorLocation = PointToClient(Cursor.Position);
			if (ClientRectangle.Contains(cursorLocation))
			{
				// A mouse move is replayed at the current cursor position with the current
				// buttons, only when the cursor is inside the chart.
				MouseEventArgs e = new MouseEventArgs(Control.MouseButtons, 0, cursorLocation.X, cursorLocation.Y, 0);
				ForceOnMouseMove(e);
			}
		}
		if (!Printing && stopwatch.ElapsedMilliseconds > 100)
		{
			// Elapsed time is read again for the log message.
			long elapsedMilliseconds = stopwatch.ElapsedMilliseconds;
			garroVik.Log(Level.Warning, "Painting bands in fft view spectrum graph took a lot of ms = " + elapsedMilliseconds);
		}
	}

	/// <summary>
	/// Integer arithmetic: the weighted sum is truncated by /1000 before it becomes a double. Range
	/// 0..255.
	/// </summary>
	private static double GetW3CBrightness(Color color)
	{
		// Example: pure red (255, 0, 0) gives 76245 / 1000 = 76.
		return (299 * color.R + 587 * color.G + color.B * 114) / 1000;
	}

	/// <summary>
	/// Colors brighter than 220 are scaled down proportionally to stay readable on the background.
	/// Example: brightness 255 gives a factor of about 1.16, so white (255) becomes about 219.
	/// Alpha is forced to opaque.
	/// </summary>
	private void MakeColorDarkEnough(ref Color color)
	{
		double w3CBrightness = GetW3CBrightness(color);
		if (w3CBrightness > maxBrightnessOfLabels)
		{
			double factor = w3CBrightness / maxBrightnessOfLabels;
			// Example: brightness 240 divides each channel by 240/220 ≈ 1.09.
			color = Color.FromArgb(byte.MaxValue, (int)(color.R / factor), (int)(color.G / factor), (int)(color.B / factor));
		}
	}

	/// <summary>
	/// Draws one polyline per candidate event across the bands in view, ordered by center. In
	/// band-spectrum mode the X is the band index. With difference mode on, the limit is taken
	/// relative to its paired event or to the teach reference.
	/// </summary>
	private void PaintLimitCurves(Graphics gfx)
	{
		try
		{
			// In band spectrum mode band j sits at axis value j.
			bool bandSpectrum = (slaveManager as SpectrumManager).BandSpectrum;
			ScaleDouble baseScale = slaveManager.AbManager.BaseAxis.CurrentScale;
			ScaleDouble valueScale = slaveManager.AcManager.GetFirstValueAxis().CurrentScale;
			int left = ClientRectangle.Left;
			int top = ClientRectangle.Top;
			foreach (SpectrumSlaveCurve curve in slaveManager.AcManager.Curves)
			{
				DifferenceConfig bandFunctionDifferenceConfig = curve.BandFunctionDifferenceConfig;
				// Cycle settings change the event number offset of lower and upper events.
				bool cycle = curve.CycleSettings != null;
				if (!(curve.PaintData is SpectrumSlaveCurveData spectrumSlaveCurveData))
				{
					continue;
				}
				List<BandInformation> bandsInformations = spectrumSlaveCurveData.GetBandsInformations();
				if (bandsInformations == null || bandsInformations.Count == 0)
				{
					continue;
				}
				// Sorting by centre gives the polyline its left-to-right order.
				bandsInformations.Sort(BandInformation.CompareByCenter);
				int firstIndex = -1;
				int lastIndex = -1;
				// Example: centres 5, 15, 25, 35 with scale 10..30 give first index 1 and last
				// index 2. The first index then becomes 0, so bands 0 to 2 are drawn.
				for (int i = 0; i < bandsInformations.Count; i++)
				{
					double position = (bandSpectrum ? ((double)i) : bandsInformations[i].Result.Center);
					if (firstIndex < 0 && position >= baseScale.Min)
					{
						firstIndex = i;
					}
					if (position <= baseScale.Max)
					{
						lastIndex = i;
					}
				}
				// One band before the first visible one is included, so the line enters from the
				// left edge. If there are fewer than two points in range, nothing is drawn.
				firstIndex = Math.Max(0, firstIndex - 1);
				if (firstIndex >= lastIndex)
				{
					continue;
				}
				// Only events that the view lists for this curve and band function get a line.
				List<int> candidateEventNumbersForShowingLimits = slaveManager.View.GetCandidateEventNumbersForShowingLimits(curve.GetCurveId(), curve.RealBandCurveFunction);
				int lowerUpperEventNumberOffset = TeachEventNumbers.GetLowerUpperEventNumberOffset(cycle);
				foreach (int item in candidateEventNumbersForShowingLimits)
				{
					if (bandSpectrum)
					{
						// In difference mode, lower/upper events and alarm events in pair mode
						// have no own curve. Alarms are the reference of their alert.
						bool lowerUpperEvent = item >= lowerUpperEventNumberOffset;
						if (bandFunctionDifferenceConfig.Enable && (lowerUpperEvent || (bandFunctionDifferenceConfig.Reference == DifferenceReference.AlertAlarmPairs && TeachEventNumbers.GetEventType(cycle, item) == BandEventType.Alarm)))
						{
							continue;
						}
					}
					List<Point> points = new List<Point>();
					for (int j = firstIndex; j <= lastIndex; j++)
					{
						BandInformation bandInformation = bandsInformations[j];
						// Bands without a result or without this event are skipped, so the
						// polyline joins their neighbours directly.
						if (bandInformation.NoResultAndNotHoldingValues)
						{
							continue;
						}
						EventResult eventResult = bandInformation.Result.GetEventResult(item);
						if (eventResult == null)
						{
							continue;
						}
						double limit = eventResult.Limit;
						if (bandSpectrum && bandFunctionDifferenceConfig.Enable)
						{
							if (bandFunctionDifferenceConfig.Reference == DifferenceReference.AlertAlarmPairs)
							{
								// The paired event is the next number (alert n, alarm n+1). Bands
								// without it are left out of the line.
								EventResult pairedEventResult = bandInformation.Result.GetEventResult(item + 1);
								if (pairedEventResult == null)
								{
									continue;
								}
								// Example: alert limit 5 and paired alarm limit 8 give −3.
								limit -= pairedEventResult.Limit;
							}
							else if (bandFunctionDifferenceConfig.Reference == DifferenceReference.First)
							{
								ITeachCalculationInformation teachCalculationInformation = curve.TeachCalculationInformation;
								if (teachCalculationInformation != null)
								{
									ITeachBandresult teachBandresult = bandInformation.Result as ITeachBandresult;
									// With the teach reference, the limit is taken relative to the
									// taught maximum or average when that reference is active.
									if (teachCalculationInformation.ReferenceForLimits == InspectraTeachReferenceForLimits.Peak)
									{
										if (teachBandresult != null && teachBandresult.ReferenceMaxActive)
										{
											limit -= teachBandresult.ReferenceMax;
										}
									}
									else if (teachCalculationInformation.ReferenceForLimits == InspectraTeachReferenceForLimits.RMS && teachBandresult != null && teachBandresult.ReferenceAvgActive)
									{
										limit -= teachBandresult.ReferenceAvg;
									}
								}
							}
						}
						// The same x rule as the range search above.
						double xPosition = (bandSpectrum ? ((double)j) : bandInformation.Result.Center);
						points.Add(new Point(baseScale.TransformToPixel(xPosition) + left, valueScale.TransformToPixel(limit) + top));
					}
					// A single point cannot form a line.
					if (points.Count <= 1)
					{
						continue;
					}
					Color eventNumberColor = GetEventNumberColor(item);
					// Limit curves are 3 px wide in the event colour.
					Pen actPen = slaveManager.ResourceManager.ManagedSpecialPen(eventNumberColor, 3, false);
					gfx.DrawLines(actPen, points.ToArray());
				}
			}
		}
		catch (Exception ex)
		{
			// Errors are logged and not rethrown, so band painting still runs.
			garroVik.Log(ex);
		}
	}

	/// <summary>
	/// Below the offset, even event numbers are alerts and odd ones alarms. From the offset on,
	/// even is lower and odd is upper.
	/// </summary>
	private Color GetEventNumberColor(int eventNumber)
	{
		// The offset comes from the view's mode here, not from a curve.
		int lowerUpperEventNumberOffset = TeachEventNumbers.GetLowerUpperEventNumberOffset(slaveManager.View.Mode == FFTView.ViewMode.Cycle);
		if (eventNumber < lowerUpperEventNumberOffset)
		{
			if (eventNumber % 2 == 0)
			{
				return AlertColor;
			}
			return AlarmColor;
		}
		if (eventNumber % 2 == 0)
		{
			return LowerColor;
		}
		return UpperColor;
	}

	/// <summary>
	/// Any type other than Alarm, Alert or Lower maps to the upper colour.
	/// </summary>
	private static Color GetColor(BandEventType t)
	{
		if (t == BandEventType.Alarm)
		{
			return AlarmColor;
		}
		if (t == BandEventType.Alert)
		{
			return AlertColor;
		}
		if (t == BandEventType.Lower)
		{
			return LowerColor;
		}
		return UpperColor;
	}

	/// <summary>
	/// Tests whether a point lies in the bounding box of a triangle with its base at
	/// triangleLocation. The point is first rotated into "up" orientation by direction in 90° steps
	/// (0 up, 2 down). Only the box is tested, not the slanted edges.
	/// </summary>
	public static bool PointIsInTriangle(Point mouseLocation, Point triangleLocation, int direction)
	{
		Point offset = new Point(mouseLocation.X - triangleLocation.X, mouseLocation.Y - triangleLocation.Y);
		Point rotated = offset;
		switch (direction)
		{
		// Directions 1 and 3 turn the offset by a quarter turn each way; direction 0 leaves it as
		// is.
		case 1:
			rotated.Y = offset.X;
			rotated.X = -offset.Y;
			break;
		case 2:
			rotated.Y = -offset.Y;
			break;
		case 3:
			rotated.Y = -offset.X;
			rotated.X = offset.Y;
			break;
		}
		// Example with direction 0 and the triangle at (100, 50): the mouse at (103, 45) gives
		// offset (3, −5). That is inside −10..0 vertically and −5..5 horizontally, so it hits.
		if (rotated.Y < -TrianglePixelHeight || rotated.Y > 0)
		{
			return false;
		}
		if (rotated.X < -TrianglePizelSize / 2 || rotated.X > TrianglePizelSize / 2)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// The tip reference follows the tick axis. At the top, the base is the rectangle top plus the
	/// height and the triangle points up. Otherwise the base is the bottom minus the height and it
	/// points down.
	/// </summary>
	public bool PointIsInTriangle(ChartBandMetadata cbm, Point mouseLocation)
	{
		bool tickAxisAtTop = slaveManager.AbManager.TickAxis.Layout.Position == Position.TopLeft;
		int direction = (tickAxisAtTop ? 0 : 2);
		int baseY = (tickAxisAtTop ? cbm.MouseRectangleTriangle.Top : cbm.MouseRectangleTriangle.Bottom);
		int heightOffset = ((direction == 0) ? TrianglePixelHeight : (-TrianglePixelHeight));
		// Example: tick axis at the bottom and a box bottom of 400 give a base at 390 and
		// direction 2, so mouse y from 390 to 400 can hit.
		Point triangleLocation = new Point(cbm.MouseRectangleTriangle.X + cbm.MouseRectangleTriangle.Width / 2, baseY + heightOffset);
		return PointIsInTriangle(mouseLocation, triangleLocation, direction);
	}

	/// <summary>
	/// Direction and location come from the marker manager. heightLevel shifts the triangle by that
	/// many triangle heights.
	/// </summary>
	public static void PaintMarkerTriangle(Graphics gfx, int trianglePixelSize, Color color, ResourceManager resourceManager, bool flipVertical, bool horizontalOrientation, bool tickaxisOnOtherSide, bool showPlanes, Point markerPoint1, Point markerPoint2, int heightLevel)
	{
		MarkerManager.GetMarkerTriangleDirection(ref markerPoint1, ref markerPoint2, flipVertical, horizontalOrientation, tickaxisOnOtherSide, showPlanes, heightLevel * TrianglePixelHeight, out var direction, out var triangleLocation, false);
		PaintTriangle(gfx, color, resourceManager, triangleLocation, direction, addOffset: false);
	}

	public static void PaintBandTriangle(Graphics gfx, int centerPixelFreq, SlaveChart slaveChart, Color color, ResourceManager resourceManager, bool tickaxisOnOtherSide, int heightOffset)
	{
		// Example with offset 0: at the top the triangle fills Top..Top+10 with its tip at the top
		// edge, and at the bottom it fills Bottom−10..Bottom with its tip at the bottom edge.
		Point triangleLocation = new Point(centerPixelFreq, tickaxisOnOtherSide ? (slaveChart.ClientRectangle.Top + heightOffset) : (slaveChart.ClientRectangle.Bottom - heightOffset));
		PaintTriangle(gfx, color, resourceManager, triangleLocation, tickaxisOnOtherSide ? 0 : 2, addOffset: true);
	}

	/// <summary>
	/// The shared up-triangle path is rotated by direction·90° around its base. With addOffset the
	/// base shifts by one height, so the triangle lies inside the chart edge.
	/// </summary>
	public static void PaintTriangle(Graphics gfx, Color color, ResourceManager resourceManager, Point triangleLocation, int direction, bool addOffset = false)
	{
		Brush brush = resourceManager.ManagedBrush(color, false);
		// The Graphics state is saved and restored, so the transforms do not affect later drawing.
		GraphicsState state = gfx.Save();
		int angle = direction * 90;
		gfx.TranslateTransform((float)triangleLocation.X, (float)triangleLocation.Y);
		if (addOffset)
		{
			if (direction == 0)
			{
				gfx.TranslateTransform(0f, (float)TrianglePixelHeight);
			}
			else if (direction == 2)
			{
				gfx.TranslateTransform(0f, 0f - (float)TrianglePixelHeight);
			}
		}
		if (angle > 0)
		{
			// The angle is applied with a negative sign. For direction 2 a half turn is the same
			// either way.
			gfx.RotateTransform((float)(-angle));
		}
		gfx.FillPath(brush, triangleGraphicsPathUp);
		gfx.Restore(state);
	}

	/// <summary>
	/// Proposal point = center of the visible part of the band, from the peak (or the top of the
	/// scale) down to the band bottom. Only one vertical clamp runs: the bottom is not clamped when
	/// the top already was.
	/// </summary>
	private Point GetCenterOfBandLabelPointLocationProposal(ChartBandMetadata chartBandMetadata, bool bPeakActive, int peakPixelValue, int valuePixelMax, int valuePixelZeroAdapted, int upperFreqPixelX, int lowFreqPixelX)
	{
		// Example: left 50, right 150, top 100 and bottom 300 give (100, 200).
		int top = (bPeakActive ? peakPixelValue : valuePixelMax);
		int bottom = valuePixelZeroAdapted;
		int right = upperFreqPixelX;
		int left = lowFreqPixelX;
		if (left < ClientRectangle.Left)
		{
			left = ClientRectangle.Left;
		}
		if (right > ClientRectangle.Right)
		{
			right = ClientRectangle.Right;
		}
		if (top < ClientRectangle.Top)
		{
			top = ClientRectangle.Top;
		}
		else if (bottom > ClientRectangle.Bottom)
		{
			bottom = ClientRectangle.Bottom;
		}
		return new Point((left + right) / 2, (top + bottom) / 2);
	}

	/// <summary>
	/// Placeholder indexes must equal the case numbers in GetSomeLabelHelp. Reordering this table
	/// changes which value each token gives.
	/// </summary>
	static SpectrumSlaveChart()
	{
		// These public statics are set here, before any chart exists.
		peakFreqRoundingNumber = 7;
		testcounter = 0;
		maxNumberOfTickOfPaintBands = 750000;
		wideBandsCollapsedVisualFraction = 0.05;
		TrianglePizelSize = 10;
		// The path object is created first and filled at the end, once the triangle height is
		// known.
		triangleGraphicsPathUp = new GraphicsPath();
		// GetBandLabel and GetEventLabel parse templates against this table, with '%' as the
		// marker character.
		Placeholders = new Placeholder[47];
		Placeholders[0] = new Placeholder(0, "n", Resources.BandNameComment);
		Placeholders[1] = new Placeholder(1, "nb", Resources.BandNumberComment);
		Placeholders[2] = new Placeholder(2, "r", Resources.RMSComment);
		Placeholders[3] = new Placeholder(3, "p", Resources.PeakComment);
		Placeholders[4] = new Placeholder(4, "pf", Resources.PeakFreqComment);
		Placeholders[5] = new Placeholder(5, "c", Resources.CenterFrequencyComment);
		Placeholders[6] = new Placeholder(6, "d", Resources.DeltaFrequencyComment);
		Placeholders[7] = new Placeholder(7, "l", Resources.LowerFrequencyComment);
		Placeholders[8] = new Placeholder(8, "u", Resources.UpperFrequencyComment);
		Placeholders[9] = new Placeholder(9, "ats", Resources.AlertStatusStringComment);
		Placeholders[10] = new Placeholder(10, "ams", Resources.AlarmStatusStringComment);
		Placeholders[11] = new Placeholder(11, "events", Resources.AlertAndAlarmStatusStringComment);
		Placeholders[12] = new Placeholder(12, "atrmsl", Resources.LimitRMSAlertComment);
		Placeholders[13] = new Placeholder(13, "atpeakl", Resources.LimitPeakAlertComment);
		Placeholders[14] = new Placeholder(14, "amrmsl", Resources.LimitRMSAlarmComment);
		Placeholders[15] = new Placeholder(15, "ampeakl", Resources.LimitPeakAlarmComment);
		Placeholders[16] = new Placeholder(16, "atrmspc", Resources.PercentageRMSAlertComment);
		Placeholders[17] = new Placeholder(17, "atpeakpc", Resources.PercentagePeakAlertComment);
		Placeholders[18] = new Placeholder(18, "amrmspc", Resources.PercentageRMSAlarmComment);
		Placeholders[19] = new Placeholder(19, "ampeakpc", Resources.PercentagePeakAlarmComment);
		Placeholders[20] = new Placeholder(20, "v", Resources.MonitoredValueComment);
		Placeholders[21] = new Placeholder(21, "mtype", Resources.MonitoredTypeComment);
		Placeholders[22] = new Placeholder(22, "etype", Resources.EventTypeComment);
		Placeholders[23] = new Placeholder(23, "s", Resources.EventStatusComment);
		Placeholders[24] = new Placeholder(24, "lim", Resources.EventLimitComment);
		Placeholders[25] = new Placeholder(25, "pc", Resources.PercentageLimitComment);
		Placeholders[26] = new Placeholder(26, "sn", Resources.SignalNameComment);
		Placeholders[27] = new Placeholder(27, "iu", Resources.InputUnitComment);
		Placeholders[28] = new Placeholder(28, "su", Resources.SpectrumUnitComment);
		Placeholders[29] = new Placeholder(29, "c1", Resources.FirstComment);
		Placeholders[30] = new Placeholder(30, "c2", Resources.SecondComment);
		Placeholders[31] = new Placeholder(31, "sp", Resources.SamplingPeriodComment);
		Placeholders[32] = new Placeholder(32, "x", Resources.XInteractiveMarkerComment);
		Placeholders[33] = new Placeholder(33, "y", Resources.YInteractiveMarkerComment);
		Placeholders[34] = new Placeholder(34, "min", Resources.MinimumComment);
		Placeholders[35] = new Placeholder(35, "max", Resources.MaximumComment);
		Placeholders[36] = new Placeholder(36, "avg", Resources.AverageComment);
		Placeholders[37] = new Placeholder(37, "rms", Resources.RMSTimeComment);
		Placeholders[38] = new Placeholder(38, "crest", Resources.CrestComment);
		Placeholders[39] = new Placeholder(39, "imn", Resources.InSpectraModuleNameComment);
		Placeholders[40] = new Placeholder(40, "xmouse", Resources.XMouseComment);
		Placeholders[41] = new Placeholder(41, "ymouse", Resources.YMouseComment);
		Placeholders[42] = new Placeholder(42, "tmouse", Resources.TMouseComment);
		Placeholders[43] = new Placeholder(43, "xmv", Resources.XMarkerValueComment);
		Placeholders[44] = new Placeholder(44, "ymv", Resources.YMarkerValueComment);
		Placeholders[45] = new Placeholder(45, "tmv", Resources.TMarkerValueComment);
		Placeholders[46] = new Placeholder(46, "nmv", Resources.NMarkerValueComment);
		// The triangle is square: height equals width (10 px). Its base runs from -5 to +5 on y=0
		// and its tip is at y=-10.
		TrianglePixelHeight = TrianglePizelSize;
		Point baseLeft = new Point(-(TrianglePizelSize / 2), 0);
		Point baseRight = new Point(TrianglePizelSize / 2, 0);
		Point tip = new Point(0, -TrianglePixelHeight);
		triangleGraphicsPathUp.AddLine(baseLeft, baseRight);
		triangleGraphicsPathUp.AddLine(baseRight, tip);
		triangleGraphicsPathUp.AddLine(tip, baseLeft);
	}

	/// <summary>
	/// Expands the band label template from settings. The event number is −1, so event placeholders
	/// keep their default. Missing values become empty strings, not "?".
	/// </summary>
	private string GetBandLabel(ChartBandMetadata chartBandMetadata, BandInformation bandInformation)
	{
		string bandLabel = slaveManager.View.GetBandsAndEventsSettings().BandLabel;
		List<PlaceholderInstance> placeholderInstances = PlaceholderInstance.ParseStringWithPlaceholders(bandLabel, Placeholders, '%', null);
		return GetSomeLabelHelp(chartBandMetadata, bandInformation, -1, slaveManager, bandLabel, placeholderInstances, false);
	}

	/// <summary>
	/// Expands a template with no band context; missing values show "?".
	/// </summary>
	public string GetSomeLabelHelp(string label, IGraphManager manager, List<PlaceholderInstance> placeholderInstances)
	{
		return GetSomeLabelHelp(null, null, -1, manager, label, placeholderInstances, true);
	}

	/// <summary>
	/// Placeholders are replaced from last to first, so the StartIndex of earlier ones stays valid
	/// while text changes length. A missing value gives "?" when useNotAvailableString is set,
	/// otherwise an empty string. FFT view placeholders get their own curve, band and event.
	/// Without a curve they are left as typed.
	/// </summary>
	public string GetSomeLabelHelp(ChartBandMetadata chartBandMetadata, BandInformation bandInformation, int eventNumber, IGraphManager manager, string label, List<PlaceholderInstance> placeholderInstances, bool useNotAvailableString)
	{
		string text = label;
		for (int i = placeholderInstances.Count - 1; i >= 0; i--)
		{
			PlaceholderInstance placeholderInstance = placeholderInstances[i];
			ICurve curve = null;
			if (placeholderInstance is qualelia.View.FFT.Placeholders.FFTViewPlaceholderInstance fftViewPlaceholderInstance)
			{
				// For FFT view placeholders, the curve, band, metadata and event number come from
				// the placeholder itself. They replace the parameters for this token and for all
				// tokens handled after it.
				fftViewPlaceholderInstance.GetAdditionalInformation(manager, out curve, out bandInformation, out chartBandMetadata, out eventNumber);
				if (curve == null)
				{
					continue;
				}
			}
			// The token is removed, and its replacement is inserted at the same index below.
			text = text.Remove(placeholderInstance.StartIndex, placeholderInstance.Length);
			// This default stays when the case below sets nothing.
			string replacement = (useNotAvailableString ? notAvailableString : null);
			cytaRio.Shared.Inspectra.Placeholder placeholder = placeholderInstance.Placeholder;
			int precision = placeholderInstance.Precision;
			int width = placeholderInstance.Width;
			// Cases follow the placeholder index from the table in the static constructor.
			switch (placeholder.Index)
			{
			case 0:
				if (chartBandMetadata != null)
				{
					replacement = chartBandMetadata.bandMetadata.Name;
				}
				break;
			case 1:
				if (chartBandMetadata != null)
				{
					replacement = chartBandMetadata.bandMetadata.BandNumber.ToString();
				}
				break;
			case 2:
				if (bandInformation != null)
				{
					// An inactive value gives null, which becomes "?" or empty text below.
					replacement = (bandInformation.Result.RMSActive ? FormatDouble(bandInformation.Result.RMS, width, precision) : null);
				}
				break;
			case 3:
				if (bandInformation != null)
				{
					replacement = (bandInformation.Result.PeakActive ? FormatDouble(bandInformation.Result.Peak, width, precision) : null);
				}
				break;
			case 4:
				if (bandInformation != null)
				{
					replacement = (bandInformation.Result.PeakPositionActive ? FormatDouble(bandInformation.Result.PeakPosition, width, precision) : null);
				}
				break;
			case 5:
				if (bandInformation != null)
				{
					replacement = FormatDouble(bandInformation.Result.Center, width, precision);
				}
				break;
			case 6:
				if (bandInformation != null)
				{
					replacement = FormatDouble(bandInformation.Result.Delta, width, precision);
				}
				break;
			case 7:
				if (bandInformation != null)
				{
					replacement = FormatDouble(bandInformation.Result.Lower, width, precision);
				}
				break;
			case 8:
				if (bandInformation != null)
				{
					replacement = FormatDouble(bandInformation.Result.Upper, width, precision);
				}
				break;
			case 9:
				// Status placeholders only apply to event numbers 0-3: 0 peak alert, 1 peak alarm,
				// 2 RMS alert, 3 RMS alarm.
				if (bandInformation != null && eventNumber >= 0 && eventNumber < 4)
				{
					// Band labels pass −1, so status tokens in them keep the default.
					replacement = GetAlertOrAlarmStatusString(bandInformation, alertTrueAlarmFalse: true, notAvailableString, out var _);
				}
				break;
			case 10:
				if (bandInformation != null && eventNumber >= 0 && eventNumber < 4)
				{
					replacement = GetAlertOrAlarmStatusString(bandInformation, alertTrueAlarmFalse: false, notAvailableString, out var _);
				}
				break;
			case 11:
				if (bandInformation != null && eventNumber >= 0 && eventNumber < 4)
				{
					replacement = GetAlertAndAlarmStatusString(bandInformation, notAvailableString);
				}
				break;
			case 12:
				if (bandInformation != null)
				{
					// Event 2, the RMS alert.
					EventResult eventResult = bandInformation.Result.EventResults.Find((EventResult x) => x.EventNumber == 2);
					replacement = ((eventResult != null) ? FormatDouble(eventResult.Limit, width, precision) : null);
				}
				break;
			case 13:
				if (bandInformation != null)
				{
					// Event 0, the peak alert.
					EventResult eventResult = bandInformation.Result.EventResults.Find((EventResult x) => x.EventNumber == 0);
					replacement = ((eventResult != null) ? FormatDouble(eventResult.Limit, width, precision) : null);
				}
				break;
			case 14:
				if (bandInformation != null)
				{
					// Event 3, the RMS alarm.
					EventResult eventResult = bandInformation.Result.EventResults.Find((EventResult x) => x.EventNumber == 3);
					replacement = ((eventResult != null) ? FormatDouble(eventResult.Limit, width, precision) : null);
				}
				break;
			case 15:
				if (bandInformation != null)
				{
					// Event 1, the peak alarm.
					EventResult eventResult = bandInformation.Result.EventResults.Find((EventResult x) => x.EventNumber == 1);
					replacement = ((eventResult != null) ? FormatDouble(eventResult.Limit, width, precision) : null);
				}
				break;
			case 16:
				if (bandInformation != null)
				{
					EventResult eventResult = bandInformation.Result.EventResults.Find((EventResult x) => x.EventNumber == 2);
					// The value as a percentage of its limit. Example: RMS 2 and limit 8 give 25.
					replacement = ((bandInformation.Result.RMSActive && eventResult != null) ? FormatDouble(100.0 * bandInformation.Result.RMS / eventResult.Limit, width, precision) : null);
				}
				break;
			case 17:
				if (bandInformation != null)
				{
					EventResult eventResult = bandInformation.Result.EventResults.Find((EventResult x) => x.EventNumber == 0);
					replacement = ((bandInformation.Result.PeakActive && eventResult != null) ? FormatDouble(100.0 * bandInformation.Result.Peak / eventResult.Limit, width, precision) : null);
				}
				break;
			case 18:
				if (bandInformation != null)
				{
					EventResult eventResult = bandInformation.Result.EventResults.Find((EventResult x) => x.EventNumber == 3);
					replacement = ((bandInformation.Result.RMSActive && eventResult != null) ? FormatDouble(100.0 * bandInformation.Result.RMS / eventResult.Limit, width, precision) : null);
				}
				break;
			case 19:
				if (bandInformation != null)
				{
					EventResult eventResult = bandInformation.Result.EventResults.Find((EventResult x) => x.EventNumber == 1);
					replacement = ((bandInformation.Result.PeakActive && eventResult != null) ? FormatDouble(100.0 * bandInformation.Result.Peak / eventResult.Limit, width, precision) : null);
				}
				break;
			case 20:
				if (bandInformation != null && chartBandMetadata != null && chartBandMetadata.bandMetadata.BandEventMetadata.Find((ViewBandEventMetadata x) => x.EventNumber == eventNumber) != null)
				{
					// Events 0 and 1 report the peak, higher ones the RMS.
					if (eventNumber < 2 && eventNumber >= 0)
					{
						replacement = FormatDouble(bandInformation.Result.Peak, width, precision);
					}
					else if (eventNumber >= 0)
					{
						replacement = FormatDouble(bandInformation.Result.RMS, width, precision);
					}
				}
				break;
			case 21:
				// Monitored type: peak for events 0 and 1, RMS for events 2 and 3, nothing
				// otherwise.
				if (eventNumber >= 0 && eventNumber < 2)
				{
					replacement = Resources.Peak;
				}
				else if (eventNumber >= 0 && eventNumber < 4)
				{
					replacement = Resources.RMS;
				}
				break;
			case 22:
			{
				// Example: below the offset, event 3 is odd and gives Alarm; at or above the
				// offset, an even number gives Lower.
				int lowerUpperEventNumberOffset = TeachEventNumbers.GetLowerUpperEventNumberOffset(slaveManager.View.Mode == FFTView.ViewMode.Cycle);
				if (eventNumber >= lowerUpperEventNumberOffset)
				{
					if (eventNumber % 2 == 0)
					{
						replacement = Resources.Lower;
					}
					else
					{
						replacement = Resources.Upper;
					}
				}
				else if (eventNumber % 2 == 0)
				{
					replacement = Resources.Alert;
				}
				else
				{
					replacement = Resources.Alarm;
				}
				break;
			}
			case 23:
				if (eventNumber >= 0 && eventNumber < 4 && bandInformation != null)
				{
					// Example: event 2 gives an RMS alert status.
					bool alertTrueAlarmFalse = eventNumber % 2 == 0;
					bool peakTrueRMSFalse = eventNumber < 2;
					replacement = GetSpecificEventStatusString(bandInformation, alertTrueAlarmFalse, peakTrueRMSFalse, notAvailableString, precision, width, out var _);
				}
				break;
			case 24:
			{
				// Without an event or band the default stays.
				if (eventNumber < 0 || bandInformation == null)
				{
					break;
				}
				EventResult eventResult = bandInformation.Result.EventResults.Find((EventResult x) => x.EventNumber == eventNumber);
				if (eventResult != null)
				{
					replacement = FormatDouble(eventResult.Limit, width, precision);
				}
				else
				{
					replacement = null;
				}
				break;
			}
			case 25:
			{
				if (eventNumber < 0 || bandInformation == null)
				{
					break;
				}
				EventResult eventResult = bandInformation.Result.EventResults.Find((EventResult x) => x.EventNumber == eventNumber);
				if (eventResult != null)
				{
					double monitoredValue = ((eventNumber < 2) ? bandInformation.Result.Peak : bandInformation.Result.RMS);
					// Percentage of limit. Events below 2 use the peak, others the RMS. Example:
					// peak 3, limit 4 gives 75.
					replacement = FormatDouble(monitoredValue / eventResult.Limit * 100.0, width, precision);
				}
				else
				{
					replacement = null;
				}
				break;
			}
			case 26:
			{
				// Signal name of this curve from the view's curve metadata.
				List<CurveMetadata> curvesMetadata = slaveManager.View.GetCurvesMetadata();
				if (curvesMetadata != null && curve != null)
				{
					CurveMetadata curveMetadata = curvesMetadata.Find((CurveMetadata cmd) => cmd.CurveId.Equals(curve.GetCurveId()));
					if (curveMetadata != null)
					{
						replacement = curveMetadata.SignalName;
					}
				}
				break;
			}
			case 27:
			{
				List<CurveMetadata> curvesMetadata = slaveManager.View.GetCurvesMetadata();
				if (curvesMetadata != null && curve != null)
				{
					CurveMetadata curveMetadata = curvesMetadata.Find((CurveMetadata cmd) => cmd.CurveId.Equals(curve.GetCurveId()));
					if (curveMetadata != null)
					{
						replacement = curveMetadata.InputUnit;
					}
				}
				break;
			}
			case 28:
			{
				List<CurveMetadata> curvesMetadata = slaveManager.View.GetCurvesMetadata();
				if (curve != null)
				{
					replacement = curvesMetadata.Find((CurveMetadata cmd) => cmd.CurveId.Equals(curve.GetCurveId())).SpectrumUnit;
				}
				break;
			}
			case 29:
			{
				List<CurveMetadata> curvesMetadata = slaveManager.View.GetCurvesMetadata();
				if (curve != null)
				{
					replacement = curvesMetadata.Find((CurveMetadata cmd) => cmd.CurveId.Equals(curve.GetCurveId())).Comment1;
				}
				break;
			}
			case 30:
			{
				List<CurveMetadata> curvesMetadata = slaveManager.View.GetCurvesMetadata();
				if (curve != null)
				{
					replacement = curvesMetadata.Find((CurveMetadata cmd) => cmd.CurveId.Equals(curve.GetCurveId())).Comment2;
				}
				break;
			}
			case 31:
			{
				List<CurveMetadata> curvesMetadata = slaveManager.View.GetCurvesMetadata();
				if (curve != null)
				{
					// TimeBaseData is divided by 1e7, that is, read as 100 ns ticks turned into
					// seconds.
					replacement = (curvesMetadata.Find((CurveMetadata cmd) => cmd.CurveId.Equals(curve.GetCurveId())).TimeBaseData / 1E+07).ToString() + " " + Resources.SecondsAbbreviation;
				}
				break;
			}
			case 32:
			{
				List<CurveMetadata> curvesMetadata = slaveManager.View.GetCurvesMetadata();
				if (curve != null)
				{
					curvesMetadata.Find((CurveMetadata cmd) => cmd.CurveId.Equals(curve.GetCurveId()));
					// The interactive marker X comes from the manager; nothing is inserted when it
					// has none.
					if (manager.GetInteractiveMarkerX(out var x))
					{
						replacement = FormatDouble(x, width, precision);
					}
				}
				break;
			}
			case 33:
			{
				List<CurveMetadata> curvesMetadata = slaveManager.View.GetCurvesMetadata();
				if (curve != null)
				{
					curvesMetadata.Find((CurveMetadata cmd) => cmd.CurveId.Equals(curve.GetCurveId()));
					if (manager.GetInteractiveMarkerY(curve.GetCurveId(), out var y))
					{
						replacement = FormatDouble(y, width, precision);
					}
				}
				break;
			}
			case 34:
			{
				int selectedRecord = slaveManager.View.GetSelectedRecord();
				if (curve != null)
				{
					// Statistics of the selected record for this curve and its band function.
					ResultInformation resultInformation = slaveManager.View.GetFFTInformation(selectedRecord, curve.GetCurveId(), curve.BandCurveFunction);
					if (resultInformation != null && resultInformation.TimeInformations.Count > 0)
					{
						// Takes the last time information of the selected record.
						TimeInformation timeInformation = resultInformation.TimeInformations[resultInformation.TimeInformations.Count - 1];
						if (timeInformation != null && timeInformation.minActive)
						{
							replacement = FormatDouble(timeInformation.min, width, precision);
						}
					}
				}
				break;
			}
			case 35:
			{
				int selectedRecord = slaveManager.View.GetSelectedRecord();
				if (curve != null)
				{
					ResultInformation resultInformation = slaveManager.View.GetFFTInformation(selectedRecord, curve.GetCurveId(), curve.BandCurveFunction);
					if (resultInformation != null && resultInformation.TimeInformations.Count > 0)
					{
						TimeInformation timeInformation = resultInformation.TimeInformations[resultInformation.TimeInformations.Count - 1];
						if (timeInformation != null && timeInformation.maxActive)
						{
							replacement = FormatDouble(timeInformation.max, width, precision);
						}
					}
				}
				break;
			}
			case 36:
			{
				int selectedRecord = slaveManager.View.GetSelectedRecord();
				if (curve != null)
				{
					ResultInformation resultInformation = slaveManager.View.GetFFTInformation(selectedRecord, curve.GetCurveId(), curve.BandCurveFunction);
					if (resultInformation != null && resultInformation.TimeInformations.Count > 0)
					{
						TimeInformation timeInformation = resultInformation.TimeInformations[resultInformation.TimeInformations.Count - 1];
						if (timeInformation != null && timeInformation.averageActive)
						{
							replacement = FormatDouble(timeInformation.average, width, precision);
						}
					}
				}
				break;
			}
			case 37:
			{
				int selectedRecord = slaveManager.View.GetSelectedRecord();
				if (curve != null)
				{
					ResultInformation resultInformation = slaveManager.View.GetFFTInformation(selectedRecord, curve.GetCurveId(), curve.BandCurveFunction);
					if (resultInformation != null && resultInformation.TimeInformations.Count > 0)
					{
						TimeInformation timeInformation = resultInformation.TimeInformations[resultInformation.TimeInformations.Count - 1];
						if (timeInformation != null && timeInformation.rmsActive)
						{
							replacement = FormatDouble(timeInformation.rms, width, precision);
						}
					}
				}
				break;
			}
			case 38:
			{
				int selectedRecord = slaveManager.View.GetSelectedRecord();
				if (curve != null)
				{
					ResultInformation resultInformation = slaveManager.View.GetFFTInformation(selectedRecord, curve.GetCurveId(), curve.BandCurveFunction);
					if (resultInformation != null && resultInformation.TimeInformations.Count > 0)
					{
						TimeInformation timeInformation = resultInformation.TimeInformations[resultInformation.TimeInformations.Count - 1];
						if (timeInformation != null && timeInformation.crestActive)
						{
							replacement = FormatDouble(timeInformation.crest, width, precision);
						}
					}
				}
				break;
			}
			case 39:
			{
				List<CurveMetadata> curvesMetadata = slaveManager.View.GetCurvesMetadata();
				if (curve != null)
				{
					replacement = curvesMetadata.Find((CurveMetadata cmd) => cmd.CurveId.Equals(curve.GetCurveId())).InSpectraModuleName;
				}
				break;
			}
			case 40:
			{
				// NaN or infinity leaves the default.
				double xMouse = manager.GetXMouse();
				if (!DoubleEx.IsNaNOrInfinity(xMouse))
				{
					replacement = FormatDouble(xMouse, width, precision);
				}
				break;
			}
			case 41:
			{
				double yMouse = manager.GetYMouse();
				if (!DoubleEx.IsNaNOrInfinity(yMouse))
				{
					replacement = FormatDouble(yMouse, width, precision);
				}
				break;
			}
			case 42:
			{
				long tMouse = manager.GetTMouse();
				// long.MinValue means no time and leaves the default.
				if (tMouse != long.MinValue)
				{
					// The time is formatted by the waterfall axis helper with the view host's time
					// synchronizer.
					replacement = WaterfallAxisManager.ConvertToTime(((qualelia.Client.View.IViewHost)manager.GetView().ViewHost3).TimeSynchronizer, tMouse);
				}
				break;
			}
			case 43:
			{
				double xMarkerValue = manager.GetXMarkerValue();
				if (!DoubleEx.IsNaNOrInfinity(xMarkerValue))
				{
					replacement = FormatDouble(xMarkerValue, width, precision);
				}
				break;
			}
			case 44:
			{
				double yMarkerValue = manager.GetYMarkerValue();
				if (!DoubleEx.IsNaNOrInfinity(yMarkerValue))
				{
					replacement = FormatDouble(yMarkerValue, width, precision);
				}
				break;
			}
			case 45:
			{
				long tMarkerValue = manager.GetTMarkerValue();
				if (tMarkerValue != long.MinValue)
				{
					replacement = WaterfallAxisManager.ConvertToTime(((qualelia.Client.View.IViewHost)manager.GetView().ViewHost3).TimeSynchronizer, tMarkerValue);
				}
				break;
			}
			case 46:
			{
				string markerDescriptionOfMarkerValue = manager.GetMarkerDescriptionOfMarkerValue();
				if (!string.IsNullOrEmpty(markerDescriptionOfMarkerValue))
				{
					replacement = markerDescriptionOfMarkerValue;
				}
				break;
			}
			}
			// A missing value becomes "?" when asked for, otherwise empty text.
			if (useNotAvailableString && replacement == null)
			{
				replacement = notAvailableString;
			}
			else if (replacement == null)
			{
				replacement = string.Empty;
			}
			// Insertion at the token's start keeps the indexes of earlier tokens valid.
			text = text.Insert(placeholderInstance.StartIndex, replacement);
		}
		return text;
	}

	/// <summary>
	/// status: 0 if neither event exists, 1 if none is triggered, 2 for peak only, 3 for RMS only,
	/// 4 for both. Peak text comes first, then RMS.
	/// </summary>
	private string GetAlertOrAlarmStatusString(BandInformation bandInformation, bool alertTrueAlarmFalse, string notAvailableString, out int status)
	{
		string text = string.Empty;
		// −1 is overwritten on every return path.
		status = -1;
		// Peak and RMS event numbers of the requested kind: 0 and 2 for alerts, 1 and 3 for
		// alarms.
		int peakEventNumber = (alertTrueAlarmFalse ? 0 : 1);
		int rmsNumber = (alertTrueAlarmFalse ? 2 : 3);
		EventResult peakEventResult = bandInformation.Result.EventResults.Find((EventResult x) => x.EventNumber == peakEventNumber);
		EventResult rmsEventResult = bandInformation.Result.EventResults.Find((EventResult x) => x.EventNumber == rmsNumber);
		if (peakEventResult == null && rmsEventResult == null)
		{
			text = notAvailableString;
			status = AlertOrAlarmStatusStringStatusNotDefined;
			return text;
		}
		// A missing event counts as not triggered.
		if ((peakEventResult == null || !peakEventResult.Value) && (rmsEventResult == null || !rmsEventResult.Value))
		{
			text = (alertTrueAlarmFalse ? Resources.AlertsOk : Resources.AlarmsOk);
			status = AlertOrAlarmStatusStringStatusOk;
			return text;
		}
		if (peakEventResult != null && peakEventResult.Value)
		{
			// Gives the event name followed by value > limit.
			text = (alertTrueAlarmFalse ? Resources.PeakAlert : Resources.PeakAlarm) + ": " + FormatDouble(bandInformation.Result.Peak, highPrecision: false) + " > " + FormatDouble(peakEventResult.Limit, highPrecision: false);
			status = AlertOrAlarmStatusStringStatusNotOkPeak;
		}
		if (rmsEventResult != null && rmsEventResult.Value)
		{
			if (!string.IsNullOrEmpty(text))
			{
				text += ", ";
			}
			text = text + (alertTrueAlarmFalse ? Resources.RMSAlert : Resources.RMSAlarm) + ": " + FormatDouble(bandInformation.Result.RMS, highPrecision: false) + " > " + FormatDouble(rmsEventResult.Limit, highPrecision: false);
			// Both triggered gives status 4, RMS alone gives 3.
			if (status == AlertOrAlarmStatusStringStatusNotOkPeak)
			{
				status = AlertOrAlarmStatusStringStatusNotOkBoth;
			}
			else
			{
				status = AlertOrAlarmStatusStringStatusNotOkRMS;
			}
		}
		return text;
	}

	/// <summary>
	/// Builds a combined text. For peak and for RMS it reports the alarm if that is triggered, else
	/// the alert.
	/// </summary>
	private string GetAlertAndAlarmStatusString(BandInformation bandInformation, string notAvailableString)
	{
		string text = string.Empty;
		// Only the status codes are used; the texts are built again below.
		GetAlertOrAlarmStatusString(bandInformation, alertTrueAlarmFalse: true, notAvailableString, out var alertStatus);
		GetAlertOrAlarmStatusString(bandInformation, alertTrueAlarmFalse: false, notAvailableString, out var alarmStatus);
		if (alertStatus == AlertOrAlarmStatusStringStatusNotDefined && alarmStatus == AlertOrAlarmStatusStringStatusNotDefined)
		{
			return notAvailableString;
		}
		// Undefined and OK both count as fine. Example: no alert events and no triggered alarm
		// give the all-OK text.
		if (alertStatus <= AlertOrAlarmStatusStringStatusOk && alarmStatus <= AlertOrAlarmStatusStringStatusOk)
		{
			return Resources.AlertsAndAlarmsOk;
		}
		// This part is written only when the peak alert is triggered. It uses the alarm text when
		// the peak alarm is also triggered, otherwise the alert text.
		if (alertStatus == AlertOrAlarmStatusStringStatusNotOkPeak || alertStatus == AlertOrAlarmStatusStringStatusNotOkBoth)
		{
			if (alarmStatus == AlertOrAlarmStatusStringStatusNotOkPeak || alarmStatus == AlertOrAlarmStatusStringStatusNotOkBoth)
			{
				if (!string.IsNullOrEmpty(text))
				{
					text += ", ";
				}
				EventResult eventResult = bandInformation.Result.EventResults.Find((EventResult x) => x.EventNumber == 1);
				if (eventResult != null)
				{
					text = text + Resources.PeakAlarm + ": " + FormatDouble(bandInformation.Result.Peak, highPrecision: false) + " > " + FormatDouble(eventResult.Limit, highPrecision: false);
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(text))
				{
					text += ", ";
				}
				EventResult eventResult = bandInformation.Result.EventResults.Find((EventResult x) => x.EventNumber == 0);
				if (eventResult != null)
				{
					text = text + Resources.PeakAlert + ": " + FormatDouble(bandInformation.Result.Peak, highPrecision: false) + " > " + FormatDouble(eventResult.Limit, highPrecision: false);
				}
			}
		}
		// This part is written only when the RMS alert is triggered, choosing between alarm and
		// alert text in the same way.
		if (alertStatus == AlertOrAlarmStatusStringStatusNotOkRMS || alertStatus == AlertOrAlarmStatusStringStatusNotOkBoth)
		{
			if (alarmStatus == AlertOrAlarmStatusStringStatusNotOkRMS || alarmStatus == AlertOrAlarmStatusStringStatusNotOkBoth)
			{
				if (!string.IsNullOrEmpty(text))
				{
					text += ", ";
				}
				EventResult eventResult = bandInformation.Result.GetEventResult(3);
				text = text + Resources.RMSAlarm + ": " + FormatDouble(bandInformation.Result.RMS, highPrecision: false) + " > " + FormatDouble(eventResult.Limit, highPrecision: false);
			}
			else
			{
				if (!string.IsNullOrEmpty(text))
				{
					text += ", ";
				}
				EventResult eventResult = bandInformation.Result.GetEventResult(2);
				text = text + Resources.RMSAlert + ": " + FormatDouble(bandInformation.Result.RMS, highPrecision: false) + " > " + FormatDouble(eventResult.Limit, highPrecision: false);
			}
		}
		return text;
	}

	/// <summary>
	/// Only the frequency features carry the unit. Any other feature gives empty text, so no label
	/// is placed.
	/// </summary>
	private static string GetFeatureLabel(ChartBandMetadata chartBandMetadata, BandInformation bandInformation, BandPar feature, string frequencyUnit)
	{
		if (feature == BandPar.Lower)
		{
			return Resources.LowerAbbrev + ": " + FormatDouble(bandInformation.Result.Lower, highPrecision: false) + " " + frequencyUnit;
		}
		if (feature == BandPar.Upper)
		{
			return Resources.UpperAbbrev + ": " + FormatDouble(bandInformation.Result.Upper, highPrecision: false) + " " + frequencyUnit;
		}
		if (feature == BandPar.Peak)
		{
			return Resources.PeakAbbrev + ": " + FormatDouble(bandInformation.Result.Peak, highPrecision: false);
		}
		if (feature == BandPar.RMS)
		{
			return Resources.RMS + ": " + FormatDouble(bandInformation.Result.RMS, highPrecision: false);
		}
		if (feature == BandPar.PeakFreq)
		{
			return Resources.PeakFreq + ": " + FormatDouble(bandInformation.Result.PeakPosition, highPrecision: false) + " " + frequencyUnit;
		}
		return string.Empty;
	}

	/// <summary>
	/// Expands the event label template from settings for one event. Missing values become empty
	/// text.
	/// </summary>
	private string GetEventLabel(ChartBandMetadata chartBandMetadata, BandInformation bandInformation, int eventNumber)
	{
		string eventLabel = slaveManager.View.GetBandsAndEventsSettings().EventLabel;
		List<PlaceholderInstance> placeholderInstances = PlaceholderInstance.ParseStringWithPlaceholders(eventLabel, Placeholders, '%', null);
		return GetSomeLabelHelp(chartBandMetadata, bandInformation, eventNumber, slaveManager, eventLabel, placeholderInstances, false);
	}

	/// <summary>
	/// Event number from the two flags: peak alert 0, peak alarm 1, RMS alert 2, RMS alarm 3.
	/// </summary>
	private static string GetSpecificEventStatusString(BandInformation bandInformation, bool alertTrueAlarmFalse, bool peakTrueRMSFalse, string notAvailableString, int precision, int width, out int status)
	{
		string result = string.Empty;
		int eventNumber = (peakTrueRMSFalse ? (alertTrueAlarmFalse ? 0 : 1) : (alertTrueAlarmFalse ? 2 : 3));
		// A missing event gives "?" and status 0.
		EventResult eventResult = bandInformation.Result.GetEventResult(eventNumber);
		if (eventResult == null)
		{
			result = notAvailableString;
			status = AlertOrAlarmStatusStringStatusNotDefined;
		}
		else if (!eventResult.Value)
		{
			result = (alertTrueAlarmFalse ? (peakTrueRMSFalse ? Resources.PeakAlertOk : Resources.RMSAlertOk) : (peakTrueRMSFalse ? Resources.PeakAlarmOk : Resources.RMSAlarmOk));
			status = AlertOrAlarmStatusStringStatusOk;
		}
		else
		{
			string text;
			double value;
			if (peakTrueRMSFalse)
			{
				text = (alertTrueAlarmFalse ? Resources.PeakAlert : Resources.PeakAlarm);
				value = bandInformation.Result.Peak;
				status = AlertOrAlarmStatusStringStatusNotOkPeak;
			}
			else
			{
				text = (alertTrueAlarmFalse ? Resources.RMSAlert : Resources.RMSAlarm);
				value = bandInformation.Result.RMS;
				status = AlertOrAlarmStatusStringStatusNotOkRMS;
			}
			result = text + ": " + FormatDouble(value, highPrecision: false) + " > " + FormatDouble(eventResult.Limit, highPrecision: false);
		}
		return result;
	}

	/// <summary>
	/// Places a feature label anchored on the segment from mainRight1 to mainRight2. The search
	/// always runs without a time limit and keeps away from the cursor; thisTakesTooLong is not
	/// used. The label is always marked highlighted.
	/// </summary>
	private void CalculateAndAddLabel(Point labelPointLocationProposal, SizeF textSize, Graphics gfx, Point mainRight1, Point mainRight2, bool thisTakesTooLong, BandInformation bandInfo, SpectrumSlaveCurve c, string labelBand, ChartBandMetadata chartBandMetadata, BandPar feature, bool highlightBand)
	{
		int stupidMode = (highlightBand ? 1 : 0);
		Rectangle labelRect = Rectangle.Empty;
		// The search starts at the proposal, and a failed search adds no label.
		FindFreeRectangle(ref labelRect, labelPointLocationProposal, ClientRectangle, Size.Ceiling(textSize), out var found, gfx, mainRight1, mainRight2, out var correctLabelConnectionPoint, out var correctLabelPoint, true, true, stupidMode, -1);
		if (found)
		{
			LabelLine labelLine = new LabelLine();
			labelLine.StartPoint = correctLabelPoint;
			labelLine.EndPoint = correctLabelConnectionPoint;
			BandLabel bandLabel = new BandLabel();
			bandLabel.Line = labelLine;
			bandLabel.BandNumbers = new List<int>();
			bandLabel.BandNumbers.Add(bandInfo.Result.BandNumber);
			bandLabel.BandParameters = new List<BandPar>();
			bandLabel.CurveId = c.GetCurveId();
			bandLabel.Rect = labelRect;
			bandLabel.Texts = new List<string>();
			bandLabel.Texts.Add(labelBand);
			bandLabel.BandParameters.Add(feature);
			bandLabel.Highlight = true;
			bandLabel.CurveColorIndex = c.ColorIndex;
			bandLabel.BandColor = chartBandMetadata.bandMetadata.Color;
			labels.Add(bandLabel);
		}
	}

	/// <summary>
	/// Largest shown limit over all curves, bands and candidate events. In difference mode only
	/// alert/alarm events count, each relative to its odd partner. An odd event is subtracted from
	/// itself, which gives 0. With no events the result is double.MinValue.
	/// </summary>
	public double GetMaximumEventValue()
	{
		// Syncs first, because BandMetadata[curve id] is read below.
		UpdateBandMetadata();
		// Stays at double.MinValue when nothing qualifies.
		double maximum = double.MinValue;
		foreach (SpectrumSlaveCurve curve in slaveManager.AcManager.Curves)
		{
			DifferenceConfig bandFunctionDifferenceConfig = curve.BandFunctionDifferenceConfig;
			if (!(curve.PaintData is SpectrumSlaveCurveData spectrumSlaveCurveData))
			{
				continue;
			}
			List<BandInformation> bandsInformations = spectrumSlaveCurveData.GetBandsInformations();
			if (bandsInformations == null || bandsInformations.Count == 0)
			{
				continue;
			}
			int lowerUpperEventNumberOffset = TeachEventNumbers.GetLowerUpperEventNumberOffset(curve.CycleSettings != null);
			List<int> candidateEventNumbersForShowingLimits = slaveManager.View.GetCandidateEventNumbersForShowingLimits(curve.GetCurveId(), curve.RealBandCurveFunction);
			List<ChartBandMetadata> curveBandMetadata = BandMetadata[curve.GetCurveId()];
			foreach (BandInformation bandInfo in bandsInformations)
			{
				if (bandInfo.NoResultAndNotHoldingValues)
				{
					continue;
				}
				ChartBandMetadata chartBandMetadata = curveBandMetadata.Find((ChartBandMetadata x) => x.bandMetadata.BandNumber == bandInfo.Result.BandNumber);
				if (chartBandMetadata == null)
				{
					continue;
				}
				foreach (EventResult evInfo in bandInfo.Result.EventResults)
				{
					// An event counts only when the view lists it, the band has metadata for it
					// and, in difference mode, it is an alert or an alarm.
					if (candidateEventNumbersForShowingLimits.Contains(evInfo.EventNumber) && (!bandFunctionDifferenceConfig.Enable || evInfo.EventNumber < lowerUpperEventNumberOffset) && chartBandMetadata.bandMetadata.BandEventMetadata.Find((ViewBandEventMetadata x) => x.EventNumber == evInfo.EventNumber) != null)
					{
						double limit = evInfo.Limit;
						if (bandFunctionDifferenceConfig.Enable)
						{
							// Example in difference mode: alert 0 with limit 5 and alarm 1 with
							// limit 8 give −3.
							EventResult pairedEvent = ((evInfo.EventNumber % 2 == 1) ? evInfo : bandInfo.Result.GetEventResult(evInfo.EventNumber + 1));
							if (pairedEvent == null)
							{
								continue;
							}
							limit -= pairedEvent.Limit;
						}
						if (limit > maximum)
						{
							maximum = limit;
						}
					}
				}
			}
		}
		return maximum;
	}

	/// <summary>
	/// Mirror of GetMaximumEventValue. With no events the result is double.MaxValue.
	/// </summary>
	public double GetMinimumEventValue()
	{
		UpdateBandMetadata();
		// Stays at double.MaxValue when nothing qualifies.
		double minimum = double.MaxValue;
		foreach (SpectrumSlaveCurve curve in slaveManager.AcManager.Curves)
		{
			DifferenceConfig bandFunctionDifferenceConfig = curve.BandFunctionDifferenceConfig;
			if (!(curve.PaintData is SpectrumSlaveCurveData spectrumSlaveCurveData))
			{
				continue;
			}
			List<BandInformation> bandsInformations = spectrumSlaveCurveData.GetBandsInformations();
			if (bandsInformations == null || bandsInformations.Count == 0)
			{
				continue;
			}
			int lowerUpperEventNumberOffset = TeachEventNumbers.GetLowerUpperEventNumberOffset(curve.CycleSettings != null);
			List<int> candidateEventNumbersForShowingLimits = slaveManager.View.GetCandidateEventNumbersForShowingLimits(curve.GetCurveId(), curve.RealBandCurveFunction);
			List<ChartBandMetadata> curveBandMetadata = BandMetadata[curve.GetCurveId()];
			foreach (BandInformation bandInfo in bandsInformations)
			{
				if (bandInfo.NoResultAndNotHoldingValues)
				{
					continue;
				}
				ChartBandMetadata chartBandMetadata = curveBandMetadata.Find((ChartBandMetadata x) => x.bandMetadata.BandNumber == bandInfo.Result.BandNumber);
				if (chartBandMetadata == null)
				{
					continue;
				}
				foreach (EventResult evInfo in bandInfo.Result.EventResults)
				{
					if (candidateEventNumbersForShowingLimits.Contains(evInfo.EventNumber) && (!bandFunctionDifferenceConfig.Enable || evInfo.EventNumber < lowerUpperEventNumberOffset) && chartBandMetadata.bandMetadata.BandEventMetadata.Find((ViewBandEventMetadata x) => x.EventNumber == evInfo.EventNumber) != null)
					{
						double limit = evInfo.Limit;
						if (bandFunctionDifferenceConfig.Enable)
						{
							EventResult pairedEvent = ((evInfo.EventNumber % 2 == 1) ? evInfo : bandInfo.Result.GetEventResult(evInfo.EventNumber + 1));
							if (pairedEvent == null)
							{
								continue;
							}
							limit -= pairedEvent.Limit;
						}
						if (limit < minimum)
						{
							minimum = limit;
						}
					}
				}
			}
		}
		return minimum;
	}

	/// <summary>
	/// Clamps each axis to the rectangle, with Right and Bottom counted as inside. Example:
	/// rectangle (10, 10, 20, 20) and point (50, 5) give (30, 10).
	/// </summary>
	private static Point GetNearestPointOnRectangle(Rectangle rectangle, Point point)
	{
		int x = point.X;
		int y = point.Y;
		if (point.X > rectangle.Right)
		{
			x = rectangle.Right;
		}
		else if (point.X < rectangle.Left)
		{
			x = rectangle.Left;
		}
		if (point.Y > rectangle.Bottom)
		{
			y = rectangle.Bottom;
		}
		else if (point.Y < rectangle.Top)
		{
			y = rectangle.Top;
		}
		return new Point(x, y);
	}

	/// <summary>
	/// Takes the middle of the label side that faces the segment and projects it onto the segment.
	/// Only axis-aligned segments are handled, anything else gives Point.Empty.
	/// </summary>
	private Point GetNearestPointOnLine(Rectangle labelRectangle, Point linePoint1, Point linePoint2)
	{
		if (linePoint1.X == linePoint2.X)
		{
			// A vertical segment is approached from the label side facing it: the right side when
			// the label is left of the line, otherwise the left side.
			if (labelRectangle.Right < linePoint1.X)
			{
				return GetNearestPointOnLine(new Point(labelRectangle.Right, labelRectangle.Top + labelRectangle.Height / 2), linePoint1, linePoint2);
			}
			return GetNearestPointOnLine(new Point(labelRectangle.Left, labelRectangle.Top + labelRectangle.Height / 2), linePoint1, linePoint2);
		}
		// A horizontal segment is approached from the bottom side when the label is above it,
		// otherwise from the top side.
		if (linePoint1.Y == linePoint2.Y)
		{
			if (labelRectangle.Bottom < linePoint1.Y)
			{
				return GetNearestPointOnLine(new Point(labelRectangle.Left + labelRectangle.Width / 2, labelRectangle.Bottom), linePoint1, linePoint2);
			}
			return GetNearestPointOnLine(new Point(labelRectangle.Left + labelRectangle.Width / 2, labelRectangle.Top), linePoint1, linePoint2);
		}
		return Point.Empty;
	}

	/// <summary>
	/// Only vertical or horizontal segments are supported. The point is clamped onto the segment.
	/// For any other segment the result is Point.Empty.
	/// </summary>
	private static Point GetNearestPointOnLine(Point somePoint, Point linePoint1, Point linePoint2)
	{
		if (linePoint1.X == linePoint2.X)
		{
			int y = somePoint.Y;
			// The clamp works for either point order. Example: segment (10, 0)–(10, 100) and point
			// (40, 150) give (10, 100).
			if (linePoint1.Y < linePoint2.Y)
			{
				if (y < linePoint1.Y)
				{
					y = linePoint1.Y;
				}
				else if (y > linePoint2.Y)
				{
					y = linePoint2.Y;
				}
			}
			else if (y < linePoint2.Y)
			{
				y = linePoint2.Y;
			}
			else if (y > linePoint1.Y)
			{
				y = linePoint1.Y;
			}
			return new Point(linePoint1.X, y);
		}
		if (linePoint1.Y == linePoint2.Y)
		{
			int x = somePoint.X;
			if (linePoint1.X < linePoint2.X)
			{
				if (x < linePoint1.X)
				{
					x = linePoint1.X;
				}
				else if (x > linePoint2.X)
				{
					x = linePoint2.X;
				}
			}
			else if (x < linePoint2.X)
			{
				x = linePoint2.X;
			}
			else if (x > linePoint1.X)
			{
				x = linePoint1.X;
			}
			return new Point(x, linePoint1.Y);
		}
		return Point.Empty;
	}

	/// <summary>
	/// For attemptNumber &gt; 0 the nearest point is scaled by a random factor 0..(attempt+1)/5 and
	/// added to one end chosen at random. This gives a perturbed point, not a true projection.
	/// </summary>
	private Point GetNearestPointOnLine(Point somePoint, Point linePoint1, Point linePoint2, int attemptNumber)
	{
		Point nearestPointOnLine = GetNearestPointOnLine(somePoint, linePoint1, linePoint2);
		if (attemptNumber > 0)
		{
			// Example: on attempt 4 the factor reaches at most 99·5/500 = 0.99.
			double factor = (double)random.Next(0, 100) * (double)(attemptNumber + 1) / 500.0;
			if (random.Next(0, 2) == 1)
			{
				nearestPointOnLine = new Point((int)(factor * (double)nearestPointOnLine.X + (double)linePoint1.X), (int)(factor * (double)nearestPointOnLine.Y + (double)linePoint1.Y));
			}
			else
			{
				nearestPointOnLine = new Point((int)(factor * (double)nearestPointOnLine.X + (double)linePoint2.X), (int)(factor * (double)nearestPointOnLine.Y + (double)linePoint2.Y));
			}
		}
		return nearestPointOnLine;
	}

	/// <summary>
	/// Picks where the connection line leaves the label, depending on the quadrant of the target
	/// relative to the label center. The slope is measured from the side midpoint. Below 2/3 the
	/// side midpoint is used. Up to 1.5 the corner is used. Otherwise, or for a negative slope, the
	/// top or bottom middle is used. Equal X gives slope 1000, which means top or bottom middle.
	/// </summary>
	private static Point GetBestPlaceForConnectionLine(Rectangle r, Point otherPoint)
	{
		// Example: label (0, 0, 100, 20) and target (−20, 40). The left middle is (0, 10) and the
		// slope is 30/20 = 1.5. That is neither above 1.5 nor below 2/3, so the bottom-left corner
		// (0, 20) is used.
		if (r.Left + r.Width / 2 >= otherPoint.X && r.Top + r.Height / 2 <= otherPoint.Y)
		{
			Point val = new Point(r.Left, r.Top + r.Height / 2);
			double num = 1000.0;
			if (val.X - otherPoint.X != 0)
			{
				num = (double)(otherPoint.Y - val.Y) / (double)(val.X - otherPoint.X);
			}
			if (num < 0.0 || num > 1.5)
			{
				return new Point(r.X + r.Width / 2, r.Bottom);
			}
			if (num < 2.0 / 3.0)
			{
				return val;
			}
			return new Point(r.Left, r.Bottom);
		}
		// Target left of the centre and above it.
		if (r.Left + r.Width / 2 >= otherPoint.X && r.Top + r.Height / 2 > otherPoint.Y)
		{
			Point val2 = new Point(r.Left, r.Top + r.Height / 2);
			double num2 = 1000.0;
			if (val2.X - otherPoint.X != 0)
			{
				num2 = (double)(val2.Y - otherPoint.Y) / (double)(val2.X - otherPoint.X);
			}
			if (num2 < 0.0 || num2 > 1.5)
			{
				return new Point(r.X + r.Width / 2, r.Top);
			}
			if (num2 < 2.0 / 3.0)
			{
				return val2;
			}
			return new Point(r.Left, r.Top);
		}
		// Target right of the centre and above or level with it.
		if (r.Left + r.Width / 2 < otherPoint.X && r.Top + r.Height / 2 >= otherPoint.Y)
		{
			Point val3 = new Point(r.Right, r.Top + r.Height / 2);
			double num3 = 1000.0;
			if (otherPoint.X - val3.X != 0)
			{
				num3 = (double)(val3.Y - otherPoint.Y) / (double)(otherPoint.X - val3.X);
			}
			if (num3 < 0.0 || num3 > 1.5)
			{
				return new Point(r.X + r.Width / 2, r.Top);
			}
			if (num3 < 2.0 / 3.0)
			{
				return val3;
			}
			return new Point(r.Right, r.Top);
		}
		// Target right of the centre and below it.
		Point val4 = new Point(r.Right, r.Top + r.Height / 2);
		double num4 = 1000.0;
		if (otherPoint.X - val4.X != 0)
		{
			num4 = (double)(otherPoint.Y - val4.Y) / (double)(otherPoint.X - val4.X);
		}
		if (num4 < 0.0 || num4 > 1.5)
		{
			return new Point(r.X + r.Width / 2, r.Bottom);
		}
		if (num4 < 2.0 / 3.0)
		{
			return val4;
		}
		return new Point(r.Right, r.Bottom);
	}

	/// <summary>
	/// Spiral grid search for a label rectangle of textSize plus padding inside containingRect.
	/// Candidates are sorted by distance, and the first one whose connection line is far enough
	/// from other label lines wins. If that check is done, Clipper intersects the line polygons,
	/// and the overlap area may not exceed a limit that grows with the ring and the line length.
	/// stupidMode 1 retries once in mode 2 without padding. Mode 2 ignores existing labels and
	/// forbidden areas, so a highlighted label is still placed.
	/// </summary>
	protected void FindFreeRectangle(ref Rectangle result, Point labelPointLocation, Rectangle containingRect, Size textSize, out bool found, Graphics gfx, Point linePoint1, Point linePoint2, out Point correctLabelConnectionPoint, out Point correctLabelPoint, bool notBehindMouseCursor, bool doNotLimitTime, int stupidMode, int minimumLabelLineDistance = -1)
	{
		found = false;
		// Mode 2 also turns the time limit on unless printing, which skips the line distance and
		// overlap checks.
		bool ignoreOthers = stupidMode == 2;
		if (ignoreOthers)
		{
			doNotLimitTime = false;
		}
		if (Printing)
		{
			doNotLimitTime = true;
		}
		double dpiScale = 96.0 / (double)gfx.DpiX;
		// Start dots of earlier labels, scaled by DPI and at least 2 px in radius.
		int dotRadius = Math.Max(2, (int)Math.Round(dpiScale * 3.0));
		int dotSize = dotRadius * 2;
		// Padding is 4 px at 96 dpi and at least 2 px.
		int padding = Math.Max(2, (int)Math.Round(dpiScale * 4.0));
		correctLabelConnectionPoint = Point.Empty;
		correctLabelPoint = Point.Empty;
		int paddingTotal = 2 * padding;
		// Padding of 2·padding on each axis (8 px at 96 dpi) reserves a margin. It is taken off again
		// once a rectangle is chosen.
		textSize.Height += paddingTotal;
		textSize.Width += paddingTotal;
		// The padded box is centred on the proposal point.
		Point origin = new Point(labelPointLocation.X - textSize.Width / 2, labelPointLocation.Y - textSize.Height / 2);
		List<List<ClipperLib.IntPoint>> otherLinePolygons = new List<List<ClipperLib.IntPoint>>();
		// Polygons of earlier label lines are gathered only when overlap is checked.
		if (doNotLimitTime)
		{
			foreach (BandLabel label in labels)
			{
				if (label.PolygonOfLabelLine == null)
				{
					List<ClipperLib.IntPoint> polygonOfLabelLine = GetPolygonOfLabelLine(label.Line.StartPoint, label.Line.EndPoint);
					label.PolygonOfLabelLine = polygonOfLabelLine;
				}
				otherLinePolygons.Add(label.PolygonOfLabelLine);
			}
		}
		// Steps are 40 % of the padded box. Example: a 92 × 28 text at 96 dpi is padded to 100 ×
		// 36, which gives steps 40 and 14.
		int stepX = (Printing ? 1 : ((int)((double)textSize.Width / 2.5)));
		int stepY = (Printing ? 1 : ((int)((double)textSize.Height / 2.5)));
		int stepGrowth = ((!doNotLimitTime) ? (Printing ? 1 : 6) : (Printing ? 1 : 2));
		// Distance from the origin to the farthest client corner.
		int reach = (int)Math.Sqrt(Math.Pow(Math.Max(Math.Abs(origin.X - ClientRectangle.Left), Math.Abs(origin.X - ClientRectangle.Right)), 2.0) + Math.Pow(Math.Max(Math.Abs(origin.Y - ClientRectangle.Top), Math.Abs(origin.Y - ClientRectangle.Bottom)), 2.0));
		// The ring count solves step·n² + base·n ≈ distance to the far client corner, because the
		// step widens by stepGrowth per ring. It is capped at 10 rings, or 40 when printing.
		int ringCount = (int)Math.Ceiling(((double)(-stepX) + Math.Sqrt(stepX * stepX + 4 * stepGrowth * reach)) / (double)(2 * stepGrowth));
		int maxRings = (Printing ? 40 : 10);
		Size dotArea = new Size(dotSize, dotSize);
		for (int i = 1; i < Math.Min(ringCount, maxRings); i++)
		{
			// Example on screen at 96 dpi: ring 1 needs 15 px to other lines, ring 9 only 7.
			int minimumLineDistance = (int)Math.Max(2.0, dpiScale * (double)Math.Max(2, maxRings + 6 - i));
			stepX += stepGrowth;
			stepY += stepGrowth;
			List<RectWithMetadata> candidates = new List<RectWithMetadata>();
			for (int j = -i; j <= i; j++)
			{
				if (origin.Y + stepY * j < containingRect.Y)
				{
					continue;
				}
				// Rows only move down from here, so once one runs past the bottom the rest do too.
				if (origin.Y + stepY * j + textSize.Height > containingRect.Bottom)
				{
					break;
				}
				for (int k = -i; k <= i; k++)
				{
					Point candidateLocation = new Point(origin.X + stepX * k, origin.Y + stepY * j);
					Rectangle candidate = new Rectangle(candidateLocation, new Size(textSize.Width, textSize.Height));
					// The whole padded box must fit into containingRect.
					if (!containingRect.Contains(candidate))
					{
						continue;
					}
					// Used for free-point anchors: the box must keep at least this Manhattan
					// distance from the anchor.
					if (minimumLabelLineDistance >= 0)
					{
						Point nearestPointOnRectangle = GetNearestPointOnRectangle(candidate, labelPointLocation);
						if (minimumLabelLineDistance > Math.Abs(nearestPointOnRectangle.X - labelPointLocation.X) + Math.Abs(nearestPointOnRectangle.Y - labelPointLocation.Y))
						{
							continue;
						}
					}
					bool occupied = false;
					if (!ignoreOthers)
					{
						foreach (BandLabel label in labels)
						{
							if (label.Rect.IntersectsWith(candidate))
							{
								occupied = true;
								break;
							}
						}
						if (occupied)
						{
							continue;
						}
						foreach (Rectangle forbiddenRectangle in forbiddenRectangles)
						{
							if (forbiddenRectangle.IntersectsWith(candidate))
							{
								occupied = true;
								break;
							}
						}
						if (occupied)
						{
							continue;
						}
					}
					if (notBehindMouseCursor && !MousePointerRectangleWhenHover.IsEmpty && !HoverPoint.IsEmpty && MousePointerRectangleWhenHover.IntersectsWith(candidate))
					{
						continue;
					}
					if (!ignoreOthers)
					{
						// A box touching the start dot of an earlier label is rejected.
						foreach (BandLabel label in labels)
						{
							Point startPoint = label.Line.StartPoint;
							startPoint.Offset(-dotRadius, -dotRadius);
							if (candidate.IntersectsWith(new Rectangle(startPoint, dotArea)))
							{
								occupied = true;
							}
						}
					}
					if (!occupied)
					{
						RectWithMetadata rectWithMetadata = new RectWithMetadata();
						// Squared distance of the box corner from the origin.
						rectWithMetadata.Distance = Math.Pow(candidate.X - origin.X, 2.0) + Math.Pow(candidate.Y - origin.Y, 2.0);
						rectWithMetadata.Rect = candidate;
						candidates.Add(rectWithMetadata);
					}
				}
			}
			if (candidates.Count <= 0)
			{
				continue;
			}
			// Sorted by squared distance from the origin, so the closest free box is tried first.
			candidates.Sort();
			for (int l = 0; l < candidates.Count; l++)
			{
				Rectangle rect = candidates[l].Rect;
				// The padding is taken off, so the chosen box has the text size, centred in the
				// padded slot.
				rect.Offset(padding, padding);
				rect.Width -= padding * 2;
				rect.Height -= padding * 2;
				Point nearestPointOnLine;
				// With a segment, the anchor is projected from the box side that faces it; without
				// one, it is the proposal point.
				if (!linePoint1.IsEmpty && !linePoint2.IsEmpty)
				{
					nearestPointOnLine = GetNearestPointOnLine(rect, linePoint1, linePoint2);
				}
				else
				{
					nearestPointOnLine = labelPointLocation;
				}
				// Picks the box point that the connection line leaves from, based on where the
				// anchor lies.
				Point connectionPoint = GetBestPlaceForConnectionLine(rect, nearestPointOnLine);
				double lineLength = Math.Sqrt(Math.Pow(nearestPointOnLine.X - connectionPoint.X, 2.0) + Math.Pow(nearestPointOnLine.Y - connectionPoint.Y, 2.0));
				Rectangle clientRectangle = ClientRectangle;
				// One extra pixel of height lets connection points lie on the bottom edge.
				// Contains() excludes the bottom edge.
				clientRectangle.Height = clientRectangle.Height + 1;
				if (!clientRectangle.Contains(nearestPointOnLine) || !clientRectangle.Contains(connectionPoint))
				{
					continue;
				}
				bool closeEnoughToLabel = true;
				if (doNotLimitTime)
				{
					int attempt = 0;
					bool retry = true;
					// Up to 5 tries. Each try after the first moves the comparison point along the
					// other label line by a random amount, so a near miss is not always judged the
					// same way.
					while (attempt < nbAttempts && retry)
					{
						closeEnoughToLabel = true;
						foreach (BandLabel label in labels)
						{
							LabelLine line = label.Line;
							Point otherLinePoint = GetNearestPointOnLine(nearestPointOnLine, line.StartPoint, line.EndPoint, attempt);
							if (Math.Abs(otherLinePoint.X - nearestPointOnLine.X) + Math.Abs(otherLinePoint.Y - nearestPointOnLine.Y) < minimumLineDistance)
							{
								closeEnoughToLabel = false;
								break;
							}
						}
						attempt++;
						retry = !closeEnoughToLabel;
					}
					if (closeEnoughToLabel)
					{
						// The new line, widened into a polygon, is intersected with all earlier
						// line polygons.
						List<ClipperLib.IntPoint> newLinePolygon = GetPolygonOfLabelLine(nearestPointOnLine, connectionPoint);
						List<List<ClipperLib.IntPoint>> newLinePolygons = new List<List<ClipperLib.IntPoint>>();
						newLinePolygons.Add(newLinePolygon);
						ClipperLib.Clipper clipper = new ClipperLib.Clipper();
						clipper.AddPolygons(otherLinePolygons, ClipperLib.PolyType.ptSubject);
						clipper.AddPolygons(newLinePolygons, ClipperLib.PolyType.ptClip);
						List<List<ClipperLib.IntPoint>> overlaps = new List<List<ClipperLib.IntPoint>>();
						clipper.Execute(ClipperLib.ClipType.ctIntersection, overlaps);
						// Allowed overlap area grows with DPI², the ring number and the square
						// root of the line length. Short lines (< 10 px) use the fixed factor 3.5.
						double maxOverlapArea = areaRelatedMaxAllowed * Math.Pow(dpiScale, 2.0) * (double)i * ((lineLength < 10.0) ? 3.5 : Math.Sqrt(lineLength));
						// Example: 96 dpi, ring 2 and a 25 px line allow 2·1·2·5 = 20 square px of
						// overlap.
						foreach (List<ClipperLib.IntPoint> item in overlaps)
						{
							if (ClipperLib.Clipper.Area(item) > maxOverlapArea)
							{
								closeEnoughToLabel = false;
								testcounter++;
								break;
							}
						}
					}
				}
				if (!closeEnoughToLabel)
				{
					continue;
				}
				// The first accepted box of the innermost ring wins and ends the search.
				found = true;
				result = rect;
				correctLabelConnectionPoint = connectionPoint;
				correctLabelPoint = nearestPointOnLine;
				break;
			}
			if (found)
			{
				break;
			}
		}
		// Only highlighted labels fall back to the overlap-ignoring mode, so they always appear if
		// space remains in the client area.
		if (!found && stupidMode == 1)
		{
			// Padding is subtracted here because the recursive call adds it again.
			textSize.Height -= paddingTotal;
			textSize.Width -= paddingTotal;
			// Mode 2 is passed, so the retry cannot retry again.
			FindFreeRectangle(ref result, labelPointLocation, containingRect, textSize, out found, gfx, linePoint1, linePoint2, out correctLabelConnectionPoint, out correctLabelPoint, notBehindMouseCursor, doNotLimitTime: false, 2, minimumLabelLineDistance);
		}
	}

	/// <summary>
	/// Widens the segment by 4 units into a polygon, so Clipper can measure how much two label
	/// lines overlap.
	/// </summary>
	private static List<ClipperLib.IntPoint> GetPolygonOfLabelLine(Point p1, Point p2)
	{
		List<ClipperLib.IntPoint> linePolygon = new List<ClipperLib.IntPoint>();
		// The open segment from p1 to p2 is the only input polygon.
		linePolygon.Add(new ClipperLib.IntPoint((long)p1.X, (long)p1.Y));
		linePolygon.Add(new ClipperLib.IntPoint((long)p2.X, (long)p2.Y));
		List<List<ClipperLib.IntPoint>> offsetPolygons = ClipperLib.Clipper.OffsetPolygons(new List<List<ClipperLib.IntPoint>>
		{
			linePolygon
		}, labelLineProximDelta);
		// The offset returns one widened polygon for the single segment.
		return offsetPolygons[0];
	}

	public Color GetHighlightedColor(Color color)
	{
		// Highlight lightens a color halfway towards white in HSL lightness, and keeps hue,
		// saturation and alpha. Example: L 0.4 becomes 0.7.
		double lightness = (1f + color.GetBrightness()) / 2f;
		return FromHSLA(color.GetHue() / 360f, color.GetSaturation(), lightness, color.A / 255.0);
	}

	/// <summary>
	/// H runs 0..1 and is split into six 60° sectors. With saturation 0 the result is grey at L. An
	/// H of exactly 1 gives sector 6, which no case handles.
	/// </summary>
	public static Color FromHSLA(double H, double S, double L, double A)
	{
		// Only the upper alpha bound is clamped.
		if (A > 1.0)
		{
			A = 1.0;
		}
		double r = L;
		double g = L;
		double b = L;
		// Example: H 0, S 1 and L 0.5 give v 1 and m 0, so sector 0 yields pure red.
		double v = ((L <= 0.5) ? (L * (1.0 + S)) : (L + S - L * S));
		if (v > 0.0)
		{
			double m = L + L - v;
			double sv = (v - m) / v;
			H *= 6.0;
			// The whole part selects the 60° sector, and the fraction places the hue inside it.
			int sextant = (int)H;
			double fract = H - (double)sextant;
			double vsf = v * sv * fract;
			double mid1 = m + vsf;
			double mid2 = v - vsf;
			switch (sextant)
			{
			case 0:
				r = v;
				g = mid1;
				b = m;
				break;
			case 1:
				r = mid2;
				g = v;
				b = m;
				break;
			case 2:
				r = m;
				g = v;
				b = mid1;
				break;
			case 3:
				r = m;
				g = mid2;
				b = v;
				break;
			case 4:
				r = mid1;
				g = m;
				b = v;
				break;
			case 5:
				r = v;
				g = m;
				b = mid2;
				break;
			}
		}
		// Channels are scaled to 0..255 and truncated.
		return Color.FromArgb((int)(A * 255.0), (int)(r * 255.0), (int)(g * 255.0), (int)(b * 255.0));
	}

	/// <summary>
	/// Passes straight to the resource manager.
	/// </summary>
	public Color GetColorVariation(Color color, double percentageLighter)
	{
		return slaveManager.ResourceManager.GetColorVariation(color, percentageLighter);
	}

	/// <summary>
	/// A negative precision falls back to the automatic format. The text is left-padded with spaces
	/// up to minWidth.
	/// </summary>
	public static string FormatDouble(double d, int minWidth, int precision)
	{
		string text;
		if (precision >= 0)
		{
			// "f" formatting uses the current culture. Example: 3.14159 with precision 2 and width
			// 6 gives "  3.14".
			text = d.ToString("f" + precision);
		}
		else
		{
			text = FormatDouble(d);
		}
		if (text.Length < minWidth)
		{
			int padding = minWidth - text.Length;
			text = new string(' ', padding) + text;
		}
		return text;
	}

	/// <summary>
	/// Gives about 4 significant digits (6 with highPrecision). Numbers below 0.01 (0.0001) or at
	/// least 1000 are written in scientific form. Example: 12.345 gives digits = ceil(log10 12.345)
	/// = 2, so 2 decimals.
	/// </summary>
	public static string FormatDouble(double d, bool highPrecision = false)
	{
		if (d == 0.0)
		{
			// Zero is handled first, because its logarithm is undefined.
			return "0";
		}
		int digits;
		if (!highPrecision)
		{
			if (Math.Abs(d) < 0.01)
			{
				return ScaleDouble.FormatScientific(d, 2);
			}
			if (Math.Abs(d) >= 1000.0)
			{
				return ScaleDouble.FormatScientific(d, 2);
			}
			// Digits before the point, at least 0; 4 minus this is passed on. Example: 0.5 gives 0
			// digits, so 4 is passed.
			digits = Math.Max(0, (int)Math.Ceiling(Math.Log10(Math.Abs(d))));
			return ScaleDouble.FormatStandard(d, 4 - digits);
		}
		if (Math.Abs(d) < 0.0001)
		{
			return ScaleDouble.FormatScientific(d, 4);
		}
		if (Math.Abs(d) >= 1000.0)
		{
			return ScaleDouble.FormatScientific(d, 4);
		}
		digits = Math.Max(0, (int)Math.Ceiling(Math.Log10(Math.Abs(d))));
		return ScaleDouble.FormatStandard(d, 6 - digits);
	}

	/// <summary>
	/// The diamond path itself is moved. The previous translation is undone first, so repeated
	/// calls do not add up.
	/// </summary>
	protected void MoveDiamondTo(Point p)
	{
		if (oldTransform != null)
		{
			// Invert changes oldTransform in place; it is replaced right after.
			oldTransform.Invert();
			diamond.Transform(oldTransform);
		}
		Matrix translation = new Matrix();
		translation.Translate((float)p.X, (float)p.Y);
		oldTransform = translation;
		diamond.Transform(translation);
	}

	/// <summary>
	/// Lists every band with any hover flag set, over all curves, without checking the curve type.
	/// </summary>
	public List<BandAndGuid> GetHighlightedBands()
	{
		List<BandAndGuid> highlightedBands = new List<BandAndGuid>();
		foreach (KeyValuePair<Guid, List<ChartBandMetadata>> curveEntry in BandMetadata)
		{
			foreach (ChartBandMetadata chartBandMetadata in curveEntry.Value)
			{
				if (chartBandMetadata.HighlightAnything)
				{
					highlightedBands.Add(new BandAndGuid(curveEntry.Key, chartBandMetadata.bandMetadata.BandNumber));
				}
			}
		}
		return highlightedBands;
	}

	/// <summary>
	/// Clears VisualizeBandBetter on bands of spectrum curves and repaints only when something
	/// changed.
	/// </summary>
	public void ResetVisualizingBandsBetter()
	{
		bool changed = false;
		foreach (Guid key in BandMetadata.Keys)
		{
			if (!(slaveManager.AcManager.GetCurveWithId(key) is SpectrumSlaveCurve))
			{
				continue;
			}
			foreach (ChartBandMetadata item in BandMetadata[key])
			{
				if (item.VisualizeBandBetter)
				{
					item.VisualizeBandBetter = false;
					changed = true;
				}
			}
		}
		if (changed)
		{
			Invalidate();
		}
	}

	/// <summary>
	/// Sets VisualizeBandBetter on every band of one spectrum curve. The chart is invalidated even
	/// when the curve is not found.
	/// </summary>
	public void VisualizeBandsBetter(Guid curveGuid)
	{
		foreach (Guid key in BandMetadata.Keys)
		{
			if (!(key != curveGuid) && slaveManager.AcManager.GetCurveWithId(key) is SpectrumSlaveCurve)
			{
				foreach (ChartBandMetadata item in BandMetadata[key])
				{
					item.VisualizeBandBetter = true;
				}
				break;
			}
		}
		Invalidate();
	}

	/// <summary>
	/// Sets VisualizeBandBetter on the first band with this number on one spectrum curve. The chart
	/// is invalidated in every case.
	/// </summary>
	public void VisualizeBandBetter(Guid curveGuid, int bandNumber)
	{
		foreach (Guid key in BandMetadata.Keys)
		{
			if (!(key != curveGuid) && slaveManager.AcManager.GetCurveWithId(key) is SpectrumSlaveCurve)
			{
				foreach (ChartBandMetadata item in BandMetadata[key])
				{
					if (item.bandMetadata.BandNumber == bandNumber)
					{
						item.VisualizeBandBetter = true;
						break;
					}
				}
				break;
			}
		}
		Invalidate();
	}
}
