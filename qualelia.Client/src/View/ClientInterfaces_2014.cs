/*
 * Declares how commands reach views: IViewCommander finds target views and sends an IViewCommand
 * to a container or to listed view ids, and ViewCommandType is the flag set naming command kinds.
 */
using qualelia.Client.Data;
using Crownwood.DotNetMagic.Docking;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace qualelia.Client.View
{
  public interface IViewCommander
  {
    IViewTree CreateViewTree();

    IViewTree CreateViewTree(IViewContainer subContainer);

    List<string> GetNames(List<string> viewIds);

    IViewContainer GetParentContainer(IView containedView);

    /// <summary>
    /// The container parameter defaults to null in all three overloads, so callers may leave it
    /// out.
    /// </summary>
    void SendCommand(IViewCommand command, IViewContainer container = null);

    void SendCommand(IViewCommand command, List<string> viewIds, IViewContainer container = null);

    void SendCommand(IViewCommand command, List<string> viewIds, string focusViewId, IViewContainer container = null);
  }

  /// <summary>
  /// Single kinds use distinct bits and combined names OR them, e.g. HdJump = 0x01 | 0x02 = 0x03
  /// and Command = 0x04 | 0x40 = 0x44.
  /// </summary>
  [Flags]
  public enum ViewCommandType
  {
    TimeStamp = 0x01,
    TimeRange = 0x02,
    EventRow  = 0x04,
    HDTimeAxis = 0x08,
    OriginalLayout = 0x10,
    QPanelDesign = 0x20,
    TimePeriodRow = 0x40,
    TableGroup = 0x80,
    Focus = 0x100,
    Selection = 0x200,
    HdJump = TimeStamp | TimeRange,
    NewChannelRequest = EventRow,
    HdTimeAxisCommand = HDTimeAxis,
    MasterChange = 0x400,
    // The views the tables send row commands to: trends (time stamp, range) and tables (rows).
    TrendTable = TimeStamp | TimeRange | EventRow | TimePeriodRow,
    Command = EventRow | TimePeriodRow,
  }

  public delegate void UpdateTimeChangedHandler(int ms);

  /// <summary>
  /// Members after ZoomOut count up by one, so AutoZoomXY is 12 and the explicit 15 on ZoomExpand
  /// continues that run; aliases like ZoomOutAll reuse an existing value (Reset, 2).
  /// </summary>
  public enum HDTimeAxisCommandType
  {
    ZoomOut = 0,
    ZoomIn,
    Reset,
    Play,
    Pause,
    PanLeftFast,
    PanLeft,
    PanRight,
    PanRightFast,
    DateTimePicker,
    ShowMarkerGrid,
    HideMarkerGrid,
    AutoZoomXY,
    ShowEmptySpaceOne,
    ShowEmptySpaceTwo,
    ZoomExpand = 15,
    ResetManualScale = 16,
    FitToMeasurementRange = AutoZoomXY,
    ZoomOutAll = Reset,
    MoveLeft = PanLeft,
    MoveRight = PanRight,
    PageLeft = PanLeftFast,
    PageRight = PanRightFast,
    PauseUpdating = Pause,
    ShowGridPermanent = ShowMarkerGrid,
    HideGridPermanent = HideMarkerGrid,
  }

  public interface IPrintViewPrefNode : IViewPreferencesNode
  {
    IList<PrintColor> PrintColors { get; }
  }
}
