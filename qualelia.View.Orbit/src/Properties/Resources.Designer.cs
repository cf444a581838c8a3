// Written in the form of a generated resource class (the part had none); strings in Resources.resx.
namespace qualelia.View.Orbit.Properties {
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("qualelia.View.Orbit.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        internal static string OrbitViewNormal => ResourceManager.GetString("OrbitViewNormal", Culture);
        internal static string CircleView => ResourceManager.GetString("CircleView", Culture);
        internal static string Curve => ResourceManager.GetString("Curve", Culture);
        internal static string Range => ResourceManager.GetString("Range", Culture);
        internal static string Unassigned => ResourceManager.GetString("Unassigned", Culture);
        internal static string RemoveAxis => ResourceManager.GetString("RemoveAxis", Culture);
        internal static string RemoveItem => ResourceManager.GetString("RemoveItem", Culture);
        internal static string Region => ResourceManager.GetString("Region", Culture);
        internal static string Properties => ResourceManager.GetString("Properties", Culture);
        internal static string OrbitAxis => ResourceManager.GetString("OrbitAxis", Culture);
        internal static string Marker => ResourceManager.GetString("Marker", Culture);
        internal static string Items => ResourceManager.GetString("Items", Culture);
        internal static string Image => ResourceManager.GetString("Image", Culture);
        internal static string CircleAxis => ResourceManager.GetString("CircleAxis", Culture);
        internal static string Axis => ResourceManager.GetString("Axis", Culture);
        internal static string AutoScale => ResourceManager.GetString("AutoScale", Culture);
        internal static string XYPairString => ResourceManager.GetString("XYPairString", Culture);
        internal static string Visuals => ResourceManager.GetString("Visuals", Culture);
        internal static string ValueAxes => ResourceManager.GetString("ValueAxes", Culture);
        internal static string Top => ResourceManager.GetString("Top", Culture);
        internal static string ToggleMarkers => ResourceManager.GetString("ToggleMarkers", Culture);
        internal static string Text => ResourceManager.GetString("Text", Culture);
        internal static string Right => ResourceManager.GetString("Right", Culture);
        internal static string Left => ResourceManager.GetString("Left", Culture);
        internal static string Bottom => ResourceManager.GetString("Bottom", Culture);
        internal static string BaseAxes => ResourceManager.GetString("BaseAxes", Culture);
        internal static string ZoomUndoPopup => ResourceManager.GetString("ZoomUndoPopup", Culture);
        internal static string ZoomUndo => ResourceManager.GetString("ZoomUndo", Culture);
        internal static string ZoomClearPopup => ResourceManager.GetString("ZoomClearPopup", Culture);
        internal static string ZoomClear => ResourceManager.GetString("ZoomClear", Culture);
        internal static string ValueSmallCapital => ResourceManager.GetString("ValueSmallCapital", Culture);
        internal static string TooltipButtonNewTicks => ResourceManager.GetString("TooltipButtonNewTicks", Culture);
        internal static string ToggleIsometry => ResourceManager.GetString("ToggleIsometry", Culture);
        internal static string TimeAxis => ResourceManager.GetString("TimeAxis", Culture);
        internal static string TicksSmall => ResourceManager.GetString("TicksSmall", Culture);
        internal static string TickSmall => ResourceManager.GetString("TickSmall", Culture);
        internal static string Side => ResourceManager.GetString("Side", Culture);
        internal static string ShowToolbar => ResourceManager.GetString("ShowToolbar", Culture);
        internal static string ShowMarkers => ResourceManager.GetString("ShowMarkers", Culture);
        internal static string ShowLegend => ResourceManager.GetString("ShowLegend", Culture);
        internal static string ShowAdditionalLegend => ResourceManager.GetString("ShowAdditionalLegend", Culture);
        internal static string RestoreManScale => ResourceManager.GetString("RestoreManScale", Culture);
        internal static string ResetSpeedSteps => ResourceManager.GetString("ResetSpeedSteps", Culture);
        internal static string RPM => ResourceManager.GetString("RPM", Culture);
        internal static string Play => ResourceManager.GetString("Play", Culture);
        internal static string PlanecountLimitedPda => ResourceManager.GetString("PlanecountLimitedPda", Culture);
        internal static string PlanecountLimitedAnalyzer => ResourceManager.GetString("PlanecountLimitedAnalyzer", Culture);
        internal static string Planecount => ResourceManager.GetString("Planecount", Culture);
        internal static string Perspective => ResourceManager.GetString("Perspective", Culture);
        internal static string Pause => ResourceManager.GetString("Pause", Culture);
        internal static string OnlyDecimalValuesSupported => ResourceManager.GetString("OnlyDecimalValuesSupported", Culture);
        internal static string Locked => ResourceManager.GetString("Locked", Culture);
        internal static string KeepRatio => ResourceManager.GetString("KeepRatio", Culture);
        internal static string Grid => ResourceManager.GetString("Grid", Culture);
        internal static string Graph => ResourceManager.GetString("Graph", Culture);
        internal static string Front => ResourceManager.GetString("Front", Culture);
        internal static string Foreground => ResourceManager.GetString("Foreground", Culture);
        internal static string EstimatedMemory => ResourceManager.GetString("EstimatedMemory", Culture);
        internal static string DefaultValueAxis => ResourceManager.GetString("DefaultValueAxis", Culture);
        internal static string Default => ResourceManager.GetString("Default", Culture);
        internal static string CopyItem => ResourceManager.GetString("CopyItem", Culture);
        internal static string Chart => ResourceManager.GetString("Chart", Culture);
        internal static string CenterCurrentOnView => ResourceManager.GetString("CenterCurrentOnView", Culture);
        internal static string BaseSmallCapital => ResourceManager.GetString("BaseSmallCapital", Culture);
        internal static string Background => ResourceManager.GetString("Background", Culture);
        internal static string AutoscalePopup => ResourceManager.GetString("AutoscalePopup", Culture);
        internal static string AutoScaleAll => ResourceManager.GetString("AutoScaleAll", Culture);
        internal static string AutoColor => ResourceManager.GetString("AutoColor", Culture);
        internal static string Always => ResourceManager.GetString("Always", Culture);
        internal static string AddValueAxis => ResourceManager.GetString("AddValueAxis", Culture);
        internal static string AddText => ResourceManager.GetString("AddText", Culture);
        internal static string AddOrbitItem => ResourceManager.GetString("AddOrbitItem", Culture);
        internal static string AddItemXYPair => ResourceManager.GetString("AddItemXYPair", Culture);
        internal static string AddItemRegion => ResourceManager.GetString("AddItemRegion", Culture);
        internal static string AddItemPropForm => ResourceManager.GetString("AddItemPropForm", Culture);
        internal static string AddItemImagePropForm => ResourceManager.GetString("AddItemImagePropForm", Culture);
        internal static string AddItemCursor => ResourceManager.GetString("AddItemCursor", Culture);
        internal static string AddBaseAxis => ResourceManager.GetString("AddBaseAxis", Culture);
        internal static string AdaptPlanesString => ResourceManager.GetString("AdaptPlanesString", Culture);
    }
}
