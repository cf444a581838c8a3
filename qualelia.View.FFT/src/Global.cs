/*
 * Declares the shared vocabulary of the FFT view: enums for axis sides, scaling, curve and fill
 * styles, markers and layout; delegates for marker, record, zoom and observer notifications; and
 * the interfaces that curves, curve data, zones, markers and graph managers implement. Nothing
 * here holds state or logic. Callers depend on these contracts, so axes, layouts and drag-and-drop
 * can work through IGraphManager without knowing the concrete manager. Several enums define
 * aliases, and a member with no explicit value after an alias continues counting from that alias,
 * so some different names share one number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using cytaRio.Shared.Inspectra;

namespace qualelia.View.FFT
{
    /// <summary>
    /// The values are TopLeft 0, BottomRight 1, Far 2, TopRight 3 and Top 4; Bottom and Left are
    /// aliases of 1 and 0, so a switch cannot list both names of one value as separate cases.
    /// </summary>
    public enum Position
    {
        // Bottom is the time axis' default side, Left the value axis' one: their pages offer the sides by index (0 top/left, 1 bottom/right).
        TopLeft, BottomRight, Far, TopRight, Top, Bottom = BottomRight, Left = TopLeft
    }

    public enum Side
    {
        Left, Right
    }

    public interface IAxisMinMaxInfo
    {
        bool IsManualScale { get; }
    }

    public interface IAxisMinMaxInfoValue : IAxisMinMaxInfo
    {
        ScaleDouble CurrentScale { get; }
    }



    public enum Notation
    {
        /// <summary>
        /// Normal aliases Standard (1); TWO has no explicit value, so it follows Normal and gets 2,
        /// the same value as Scientific.
        /// </summary>
        Auto, Standard, Scientific, Normal = Standard, TWO
    }
    public enum LayoutMode
    {
        /// <summary>
        /// The distinct values are SingleSpectrum 0, Waterfall 1 and Contour 2; SinglePlane,
        /// Standard and FFT alias 0, and landscape follows the alias SinglePlane, so it is 1, like
        /// Waterfall.
        /// </summary>
        SingleSpectrum, Waterfall, Contour, SinglePlane = SingleSpectrum, landscape, Standard = SingleSpectrum, FFT = SingleSpectrum
    }
    // Analog base type
    public enum AxisBaseType
    {
        Main, Custom, Percentage, Angular360, Angular720, Secondary
    }
    // Analog time axis type
    public enum AxisTimeType
    {
        /// <summary>
        /// Only TimePlanes (0), TimeStamps (1) and SortSignal (2) are distinct; every other name
        /// aliases one of the first two, so code that switches on this enum sees just three values.
        /// </summary>
        TimePlanes, TimeStamps, SortSignal, PlaneNumbers = TimePlanes, RecordNumber = TimePlanes, RecordNumbers = TimePlanes, IndexBased = TimePlanes, Time = TimeStamps, Timestamps = TimeStamps
    };
    // curve style types
    public enum CurveStyle
    {
        /// <summary>
        /// Bars 0 through Contour 5 are distinct; Bar and Line alias 0 and 2, and Surface follows
        /// Line, so it is 3, the same value as Curve.
        /// </summary>
        Bars, Dots, Lines, Curve, MainWindow, Contour, Bar = Bars, Line = Lines, Surface
    };
    // curve fill types
    public enum FillStyle
    {
        /// <summary>
        /// None 0 through MainWindow 3 are distinct; NoFill aliases 0 and DataOnly follows it, so
        /// DataOnly is 1, equal to Opaque.
        /// </summary>
        None, Opaque, Trans, MainWindow, NoFill = None, DataOnly
    };

    public enum BandEndsAt
    {
        TopOfGraph, Peak, RMS
    }

    // scaling modes
    public enum ScalingMode
    {
        /// <summary>
        /// Manual 0 through BasedOnMainWindow 3 are distinct; ModeManual aliases 0 and ManualFull
        /// follows it as 1, equal to DynAuto.
        /// </summary>
        Manual, DynAuto, DynAutoInc, BasedOnMainWindow, ModeManual = Manual, ManualFull
    }
    // scaling types
    public enum ScaleType
    {
        /// <summary>
        /// Linear 0 through LogarithmicInverted 4 are distinct; Normal and AmplLin alias 0 and Log
        /// aliases 1, and Frequency follows AmplLin, so it is 1, equal to Logarithmic.
        /// </summary>
        Linear, Logarithmic, DecibelAmpl, LinearInverted, LogarithmicInverted, Normal = Linear, Log = Logarithmic, AmplLin = Linear, Frequency
    }

    /// <summary>
    /// defintion of all parameter types
    /// </summary>
    public enum TimeParameter
    {
        Average,
        Min,
        Max,
        RMS,
        Crest
    }


    /// <summary>
    /// layout mode
    /// </summary>
    public enum SlaveDisplayMode
    {
        Spectrum,
        Time,
        Slice,
        Scatter,
        ConfigDisplay
    }

    public enum SliceMode
    {
        Spectrum,
        Marker
    }

    public enum MarkerType
    {
        ConfiguredMarker,
        InteractiveMainMarker,
        InteractiveMainSubMarker,
        TrackingMainMarker,
        TrackingMainSubMarker,
        TrackingFundamentalMarker,
        TrackingFundamentalSubmarker,
    }

    public enum MarkerListType
    {

        /// <summary>
        /// along the bottom, graph expands up
        /// </summary>
        Below,

        /// <summary>
        /// along the top, graph expands down
        /// </summary>
        Above,

        /// <summary>
        /// SideBelow is 2 and SideAbove 3, after Below 0 and Above 1.
        /// </summary>
        SideBelow,
        SideAbove

    }

    public enum MarkerHarmonicsMode
    {
        Both,
        Odd,
        Even, Normal, NonHarmonic
    }

    public enum OrderUnit
    {
        TickUnit,
        AutoRPM,
        Auto
    }

    public enum PauseResult
    {
        Unknown,
        Resume,
        Pause
    }

    public enum PerspectiveType
    {
        Custom,
        Default,
        Front
    }

    public enum LegendArrow
    {
        None,
        Top,
        Bottom
    }

    public enum LegendNode
    {
        Single,
        First,
        Center,
        /// <summary>
        /// None comes after Last and is 4, so it is not the default value; a zero-initialised
        /// LegendNode reads as Single.
        /// </summary>
        Last, None
    }

    public enum InspectraDynValueFeature
    {
        None,
        Center,
        Delta
    }

    /// <summary>
    /// Marker moves are reported in the usual sender-plus-args form, with a MarkerMovedArgs
    /// payload.
    /// </summary>
    public delegate void MarkerMovedHandler(object sender, MarkerMovedArgs e);

    /// <summary>
    /// Passes the new record number as a plain int rather than wrapping it in EventArgs.
    /// </summary>
    public delegate void RecordChangedHandler(object sender, int newRecordNumber);
    public delegate void ZoomInformationHandler(ZoomInformation zoomInformation);
    /// <summary>
    /// ObserverResult is the type of the IObservedFFT.NewResult event.
    /// </summary>
    public delegate void ObserverResult(ObserverData data);

    public interface ILegend
    {
        Rectangle Bounds { get; }
    }

    /// <summary>
    /// GetVisibleExtremes returns min and max through out parameters together with a bool result,
    /// and BandCurveFunction exposes the same kind of band function that ICurveDataMain.GetData
    /// accepts.
    /// </summary>
    public interface ICurve
    {
        bool IsHidden();
        bool GetVisibleExtremes(out double min, out double max);
        double GetMaxBase();
        double GetDeltaBase();
        CurveStyle GetCurveStyle();
        FillStyle GetFillStyle();
        CurveStyle GetRealCurveStyle();
        FillStyle GetRealFillStyle();
        int GetColorIndex();
        Guid GetCurveId();
        bool GetImproveVisibilityOfCurvesIfNoFill();
        InspectraAnalogSignalFunction BandCurveFunction { get; }
    }

    public interface ICurveData
    {
        List<ZoneDataSegment> GetZoneSegments();
        List<ZoneDataSegment> GetZoneSegments(ColorManager colorManager, ScaleDouble valueScale);
        ZoneData[] GetZonesX(bool includeInspectraXZones);
        double GetDeltaBase();
        double GetFirstBaseValue();
    }

    /// <summary>
    /// Main curve data yields either a plain curve or a band curve: GetData and GetDataLength take
    /// the band flag, and GetData also takes the band function, the difference config, the event
    /// mode and the teach reference.
    /// </summary>
    public interface ICurveDataMain : ICurveData
    {
        double[] GetData(bool bBandCurve, InspectraAnalogSignalFunction bandCurveFunction, cytaRio.Shared.Inspectra.CurveData.DifferenceConfig dc, InspectraEventMode eventMode, InspectraTeachReferenceForLimits referenceForLimits);
        int GetDataLength(bool bBandCurve);
    }

    public interface ICurveDataSlave : ICurveData
    {
        /// <summary>
        /// Slave data has a single series, so GetData and GetDataLength take no band arguments.
        /// </summary>
        double[] GetData();
        int GetDataLength();
    }

    public interface IDataBuffer
    {
        void Add(long timeStamp, double value);
        void Advance(long x);
        long LastTimeRef { get; set; }
        void Reset();
    }

    public interface IDataRetriever
    {
        /// <summary>
        /// Averages over the long range from low to high and reports success through ok, because
        /// the double result alone cannot signal failure.
        /// </summary>
        double GetAverage(long low, long high, out bool ok);
    }

    public interface IGetBands
    {
        List<StackBand> GetBands();
    }

    public interface IPaintMetadataRetriever
    {
        PaintMetadata GetPaintMetadata();
    }

    public interface IOtherZoomSynchronizationSide
    {
        void ActivateZoomSynchronization(bool activeTrue);
        void PassZoomOperation(ZoomInformation zoomInformation);
    }

    /// <summary>
    /// Zone values are read either over a TimeRange or from a CurveData. Update accepts one time
    /// reference or an array of AdvanceInfo, and both Dispose and ApplySettings take a
    /// DelayProvider.
    /// </summary>
    public interface IZone
    {
        int Id { get; }
        double GetMin(TimeRange timeRange);
        double GetMin(CurveData cd);
        Color Color { get; }
        string ChannelId { get; }
        double GetCurrentValue(TimeRange timeRange);
        double GetCurrentValueDeltaIfAvailable(TimeRange timeRange);
        void Update(long timeRef);
        void Update(qualelia.Client.View.AdvanceInfo[] advanceInfos);
        IZoneSettings SettingsClone();
        void Dispose(qualelia.View.Utility.DelayProvider provider);
        void ApplySettings(IZoneSettings newSettings, qualelia.View.Utility.DelayProvider provider);
        void ResetBuffers();
    }

    public interface IZoneWithMax : IZone
    {
        /// <summary>
        /// Adds the upper bound, with the same TimeRange and CurveData overloads as GetMin.
        /// </summary>
        double GetMax(TimeRange timeRange);
        double GetMax(CurveData cd);
    }

    /// <summary>
    /// IZone hands settings out through SettingsClone and takes them back through ApplySettings.
    /// </summary>
    public interface IZoneSettings
    {
        int Id { get; set; }
        Color Color { get; }
        qualelia.View.Utility.DynValueSettings DynSettings { get; set; }
        IZoneSettings Clone();
        bool EqualsNotOverride(object other);
    }

    /// <summary>
    /// Holds separate dynamic-value settings for center and delta, and computes min and max from an
    /// InspectraBandValueRetriever.
    /// </summary>
    public interface IDeltaZoneInspectra
    {
        InspectraDynValueSettings InspectraDynValueSettingsCenter { get; }
        InspectraDynValueSettings InspectraDynValueSettingsDelta { get; }
        bool IsInspectraZone { get; }
        double GetMin(InspectraBandValueRetriever bandValueRetriever);
        double GetMax(InspectraBandValueRetriever bandValueRetriever);
    }


    /// <summary>
    /// IManager already extends IMouseWheelHandler, so listing it here again adds no members;
    /// IManagerWithMarkers supplies the marker queries.
    /// </summary>
    public interface IGraphManager : IManager, IMouseWheelHandler, IManagerWithMarkers
    {
        ResourceSettings GetResourceSettings();
        Position GetValuePos(Position pos);
        Position GetBasePos(Position pos);
        bool IsValueFlipped();
        bool IsBaseFlipped();
        Orientation GetValueAlign();
        Orientation GetBaseAlign();

        void DoLayout(Graphics gfx, Orientation calcAlign,HashSet<IGraphManager> iManagersAlsoHavingNewLayout); //relayout graph now and on screen, recursive

        void DoLayout(HashSet<IGraphManager> iManagersAlsoHavingNewLayout); //re-layout this and other graphs(using locking)
        void DoLayoutNonRecursive(); //relayout this graph now and on screen, not recursive

        int GetPlaneCount();
        int GetFullPlaneCount();
        Size GetFrontPlaneOffset();
        void UpdatePositions();

        bool IsAloneAc(AxisValue vAxis);
        List<ICurve> GetCurves(AxisValue vAxis);
        void RemoveAxisAc(AxisValue vAxis);
        void AcManagerClear();
        double GetForcedUpperVisibleYValue();
        double GetForcedLowerVisibleYValue();
        CurveData GetSynchronizedCurveData();
        CurveData GetSelectedSynchronizedCurveData();
        double GetSynchronizationCurveMaxBase();
        AxisBase GetBaseAxis();
        AxisValue GetValueAxis(ICurve curve);
        Axis GetTickAxis();
        bool IsAloneAb(Axis axis);
        ScaleType GetAbScaleType();
        void RemoveAxisAb(Axis axis);

        /// <summary>
        /// Each Ab operation returns a bool and may also set the ref flag fullLayReq, so the caller
        /// gets two results from one call.
        /// </summary>
        bool AutoScaleAb(Graphics gfx, ref bool fullLayReq);
        bool PanAb(int pixFrom, int pixTo, Graphics gfx, ref bool fullLayReq);
        bool ZoomAb(double fctZoomCenter, float fctZoom, Graphics gfx, ref bool fullLayReq);
        void SetIgnoreFactorUpdateAb(bool value);
        bool GetShowUnitsAb();
        DoubleTickList GetTicklistAb();



		void SetMouseWheelHandler(IMouseWheelHandler handler);
		IMouseWheelHandler GetMouseWheelHandler();

		AbManager AbManager { get; }
		ColorManager ColorManager { get; }

		void UpdateBtnManualScale();
		void UpdateZoomButtons();
		bool CanDoManualScale(bool bHor, bool bVer, bool bTime);
		bool IsZoomed();

		FFTView GetView();
		qualelia.View.Utility.CustomPrintControlChild GetPrintControl();
		bool IsLocked();
		bool AllowChangeSignals { get; }

		EventHandler GetEventHandlerOnShowProperties();

		Control.ControlCollection GetControls();

		bool IsActive();

		Graphics CreateGraphics();

		void CalcPaintData(Axis axis, bool bReuse);
		/// <summary>
		/// ZoomClear and ZoomUndo each have a short form and a form that picks the base, value and
		/// time axes separately.
		/// </summary>
		void ZoomClear(bool update);
		void ZoomClear(bool update, bool bBase, bool bValue, bool bTime);
		void ZoomUndo();
		void ZoomUndo(bool bBase, bool bValue, bool bTime);

		// Autoscale all axes and update view and ticks
		void AutoScale(bool bUpdate, bool bBase, bool bValue, bool bTime);

		/// <summary>
		/// manual scale - xy selected
		/// </summary>
		void ManualXYScale();
		/// <summary>
		/// manual scale - selected axis
		/// </summary>
		/// <param name="bBase"></param>
		/// <param name="bValue"></param>
		/// <param name="bTime"></param>
		void ManualScale(bool bBase, bool bValue, bool bTime);

		void Invalidate(Orientation alignment);
		void Invalidate();

		List<ICurve> DropCurve(Axis axis, int index, bool bSameAxisIfAxisIsNull, bool bReplace);

		void SetDragStrings(DragEventArgs drgevent);
		void OnDragDropFromLegend(DragEventArgs drgevent, AxisValue axisValue);
		void OnDragEnterFromLegend(DragEventArgs drgevent);
		void OnDragOverFromLegend(DragEventArgs e);
		void OnDragLeaveFromLegend();

		void OnRectZoom();

		void StopKeyStepTimers();
		void PerformActions(SettingsActions actions);

		void InvalidateChart();
		void UpdateScaleDependentThings();
		void ResetMarkerManager();
		void CenterInteractiveMarker();
		/// <summary>
		/// The interactive marker getters return a bool and give the coordinate through an out
		/// parameter.
		/// </summary>
		bool GetInteractiveMarkerX(out double xValue);
		bool GetInteractiveMarkerY(Guid curveGuid, out double yValue);
		bool GetPrinting();
		void Invalidate(HashSet<IGraphManager> managersToInvalidate);
		void StopGettingProperties(qualelia.View.Utility.GenericViewProperties prop);

		string GetAdditionalLegendText(List<PlaceholderInstance> placeholderInstances, string placeholderText);

		double GetXMouse();
		double GetYMouse();
		long GetTMouse();

		bool BandSpectrum { get; }

		double GetPlaneOffsetFraction(int recordNumber);

	}

    public interface IMouseWheelHandler
    {
        void HandleMouseWheel(int delta);
    }

    /// <summary>
    /// NewResult delivers ObserverData, while MarkersChanged is a plain EventHandler.
    /// </summary>
    public interface IObservedFFT
    {
        InputMode InputMode { get; }
        List<string> SpectrumIds { get; }
        List<ObserverMarker> Markers { get; }

        event ObserverResult NewResult;
        event EventHandler MarkersChanged;
    }

    public enum InputMode
    {
        Time, Speed, Length
    }

    /// <summary>
    /// ProcessKeyUp and ProcessKeyDown return a bool result to the caller.
    /// </summary>
    public interface IManager : IMouseWheelHandler
    {
        ResourceManager ResourceManager { get; }

        bool IsSelected();
        void SetSelected(bool selected);

        bool IsVisible();

        void SetCollapsed(bool collapsed);
        bool IsCollapsed();

        //keyboard support in IRS
        bool ProcessKeyUp(Keys keys);

        //keyboard support in IRS
        bool ProcessKeyDown(Keys keys);

    }

    public interface IManagerWithMarkers
    {
        bool IsInteractiveMarkerSupported();
        bool GetInteractiveMarkerActive();
        double GetInteractiveMarkerMultiplier();
        void UpdateNearestMarkerValue();
        double GetXMarkerValue();
        double GetYMarkerValue();
        long GetTMarkerValue();
        string GetMarkerDescriptionOfMarkerValue();

    }

    public enum MouseOperation
    {
        /// <summary>
        /// None is pinned to 0, so a default MouseOperation means no operation; the other members
        /// count up from 1 (ChangingPerspective) to 8 (DragBand).
        /// </summary>
        None = 0,
        ChangingPerspective,
        Zooming,
        Legend,
        DragInteractiveMarker,
        DragNonInteractiveMarker,
        DragSidebandMarker, DragMarkerExact, DragBand
    }

    public interface IMarker
    {
        Color GetColor();
        Point GetP1();
        Point GetP2();
        bool PointOnMarkerLine(Point point);

        Guid GetGuid();
        double GetHarmonicMultiplier();
        double GetOffsetFactor();
    }
}
