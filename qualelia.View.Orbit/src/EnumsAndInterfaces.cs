/*
 * Declares the enumerations, interfaces and zoom callback delegate that the orbit view's items,
 * axes, legend and dialogs share. An item carries axis indices, a color index, a draw position and
 * a name, paints itself per z-index and writes itself to XML. Its settings object holds matching
 * axis, name and draw position values, clones itself and builds a properties node for the control
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace qualelia.View.Orbit;

internal enum AxisValueColorStyle
{
    Foreground,
    Item,
    Custom,
    /// <summary>
    /// CustomPreset shares Custom's value, so parsing either name yields the same member and no
    /// comparison can tell them apart.
    /// </summary>
    CustomPreset = Custom
}
public enum AxisValueLabelType
{
    None,
    Unit,
    Custom,
    /// <summary>
    /// TagName equals Unit, so a switch cannot give them separate cases.
    /// </summary>
    TagName = Unit
}
internal enum BaseAxisAutoscaleType
{
    KeepRatio,
    AutoScale
}
public enum CursorStyle
{
    Rectangle,
    Triangle,
    Bitmap
}
public enum DashStyleExtended
{
    None,
    Solid,
    Dash,
    DashDot,
    DashDotDot,
    Dot,
}
internal enum FillStyle
{
    None,
    Opaque,
    Trans
}
internal interface IClientInfoRetriever
{
    ClientInfo GetClientInfo(int curveIndex);
}
internal interface IItem : IDisposable
{
    Manager Manager { get; }
    int ColorIndex { get; set; }
    int DrawPosition { get; }
    string Name { get; }
    int XAxis { get; set; }
    int YAxis { get; set; }
    bool LicenseRequired { get; }
    Bitmap Bitmap { get; }
    cytaRio.Shared.ProfileBaseType ProfileType { get; }
    bool IsActive();
    void Paint(Graphics gfx, int zIndex);
    void SaveToXml(qualelia.Client.View.IViewHost3 viewHost, System.Xml.XmlWriter xmlOut);
    void AdvanceTime(long x);
    void GetChannels(List<string> channels);
    void ThrowAwayUnnecessaryData(int nrPlanes);
}
internal interface IItemSettings
{
    int XAxis { get; set; }
    int YAxis { get; set; }
    string Name { get; set; }
    int DrawPosition { get; set; }
    void SaveToXml(System.Xml.XmlWriter xmlOut);
    IItemSettings Clone();
    Utility.DynamicViewPropertiesNode CreatePropertiesNode(Dialogs.ControlDialogInfo info, ManagerSettings managerSettings, cytaRio.Shared.ProfileBaseType profileType);
}
/// <summary>
/// Only settings of this subtype carry a color index, so callers must test for it before reading or
/// setting one.
/// </summary>
internal interface IItemSettingsWithColorIndex : IItemSettings
{
    int ColorIndex { get; set; }
}
public interface ILegend
{
    Rectangle Bounds { get; }
}
internal interface IMouseWheelHandler
{
    void HandleMouseWheel(int delta);
}
internal enum LegendArrow
{
    None,
    Top,
    Bottom
}
internal enum LegendNode
{
    Single,
    First,
    Center,
    Last
}
internal enum MarkerDraggingType
{
    None,
    X1,
    Y1,
    XY1,
    X2,
    Y2,
    XY2,
    Angle1,
    Angle2
}
internal enum Notation
{
    Auto,
    Standard,
    Scientific,
    /// <summary>
    /// Automatic is an alias of Auto, so the enum has only three distinct values.
    /// </summary>
    Automatic = Auto
}
public interface OtherZoomSynchronizationSide
{
    void PassOrbitZoomOperation(ZoomInformation zoomInformation);
}
internal enum PaintDirection
{
    Counterclockwise,
    Clockwise,
    /// <summary>
    /// CounterClockWise is a second spelling of Counterclockwise and has the same value.
    /// </summary>
    CounterClockWise = Counterclockwise
}
internal enum Position
{
    TopLeft,
    BottomRight,
    Left = TopLeft,
    /// <summary>
    /// Left and Bottom reuse TopLeft and BottomRight, leaving only two distinct values.
    /// </summary>
    Bottom = BottomRight
}
internal enum ScaleType
{
    Linear,
    Logarithmic,
    Relative,
    LinearCircle,
}
internal enum ScalingMode
{
    Manual,
    DynAuto,
    DynAutoInc
}
internal enum SizeMode
{
    Enlarge,
    Original,
    Manual
}
internal enum SpeedDirection
{
    Up,
    Down
}
internal enum XYSamplingMethod
{
    EverySample,
    EveryPeriod
}
public delegate void ZoomInformationHandler(ZoomInformation zoomInformation);
