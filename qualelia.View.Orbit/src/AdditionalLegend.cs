/*
 * Shows an optional text box beside a chart legend. The box's text is a %-placeholder template
 * filled with marker coordinates, marker differences and the main axis unit.
 * AdditionalLegendSettings holds the Enabled flag, which is read from and written to a profile
 * section and XML, and picks the template from the view mode. AdditionalLegend parses the template
 * once, caches the parsed instances, rebuilds the text and positions the label in Update.
 * MarkersUpdated, UnitUpdated and ApplySettings decide when Update runs. The file also declares
 * the Axis contract, the zoom information messages, and AxisZoom, which stacks zoomed scales over
 * the base scale and forwards zoom operations for main axes.
 */
using qualelia.Logging;
using qualelia.Utility;
using qualelia.View.Utility;
using cytaRio.Shared.Inspectra;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace qualelia.View.Orbit
{
    using XmlHelper = qualelia.View.Utility.XmlHelper;
    /// <summary>
    /// Only Enabled is persisted. PlaceholderText is set from the view mode in every constructor
    /// call and is never read from storage or XML.
    /// </summary>
    internal class AdditionalLegendSettings : RegistrySettings
    {
        /// <summary>
        /// Profile section name, resolved once from the "Additional" key and plrHost;
        /// LoadFromRegistry and SaveToRegistry both use it.
        /// </summary>
        private readonly string section;
        /// <summary>
        /// Kept so Clone can build a new instance bound to the same section.
        /// </summary>
        private readonly bool plrHost;

        public bool Enabled;
        public string PlaceholderText;

        private const string SECTION = "Additional";

        public AdditionalLegendSettings(OrbitView.ViewMode mode, bool plrHost) : base(mode)
        {
            this.plrHost = plrHost;

            // The section must be set before LoadFromRegistry runs, because the read uses it.
            section = Manager.GetRegistrySection(SECTION, plrHost);

            LoadFromRegistry();
            // Cartesian mode gets a template with the marker distance %md; every other mode gets
            // the value difference %mvd and the angle difference %mad.
            if (Mode == OrbitView.ViewMode.Cartesian)
                PlaceholderText = "(%X1, %Y1)\r\n(%X2, %Y2)\r\nd(M1,M2) = %md%u";
            else
                PlaceholderText = "(%X1, %Y1)\r\n(%X2, %Y2)\r\nv(M2-M1) = %mvd%u\r\n°(M2-M1) = %mad°";
        }

        /// <summary>
        /// Clone runs the full constructor, which reads Enabled from the profile again. The
        /// initializer then overwrites Enabled and PlaceholderText with this instance's values, so
        /// unsaved edits carry over to the copy.
        /// </summary>
        public AdditionalLegendSettings Clone()
        {
            return new AdditionalLegendSettings(Mode, plrHost)
            {
                PlaceholderText = PlaceholderText,
                Enabled = Enabled
            };
        }

        public void LoadFromRegistry()
        {
            // Falls back to false when the profile holds no value.
            Enabled = Profiler.ReadProfileBool(section, "Enabled", false);
        }

        public void SaveToRegistry()
        {
            Profiler.WriteProfileBool(section, "Enabled", Enabled);
        }
    }

    /// <summary>
    /// Owns a Label added to the chart control and keeps its text and position in step with the
    /// settings. Nothing is computed until Update is called, and the label starts hidden because
    /// its text is empty.
    /// </summary>
    internal class AdditionalLegend
    {
        public Label LabelControl { get; private set; }
        /// <summary>
        /// The first constructor argument of each entry is the Index that
        /// GetTextForAdditionalLegend switches on; the second is the token written after '%' in the
        /// template.
        /// </summary>
        public List<Placeholder> Placeholders = new List<Placeholder>();

        /// <summary>
        /// Parsed form of CachedPlaceholderText. It stays null until the first GenerateCurrentText
        /// and is replaced only when the template string changes. MarkersUpdated and UnitUpdated
        /// inspect it to decide whether a refresh is needed.
        /// </summary>
        public List<PlaceholderInstance> CachedPlaceholderInstances;
        public string CachedPlaceholderText;

        public string CurrentText => LabelControl.Text;

        public bool Enabled => settings.Enabled;

        /// <summary>
        /// Vertical gap in pixels between the legend and the label; HorizontalOffset pulls a
        /// right-aligned label in from the legend's right edge.
        /// </summary>
        public const int VerticalOffset = 20;
        public const int HorizontalOffset = 10;

        private AdditionalLegendSettings settings;
        private readonly Manager manager;
        private readonly ILegend legend;

        /// <summary>
        /// Last computed label position. The value (-1, -1) means none has been computed yet, and
        /// ApplySettings restores it; Update compares against it to avoid one-pixel moves.
        /// </summary>
        private Point CalculatedPosition = new Point(-1, -1);

        /// <summary>
        /// Inserted for any placeholder whose value cannot be determined, for example while the
        /// markers are hidden.
        /// </summary>
        private const string NotAvailableString = "?";

        public AdditionalLegend(Control chart, Manager manager, ILegend legend, bool plrHost)
        {
            this.manager = manager;
            this.legend = legend;

            // The view mode is read from manager.View only here; a later mode change reaches this
            // object only through ApplySettings.
            settings = new AdditionalLegendSettings(manager.View.Mode, plrHost);
            InitPlaceholders();
            InitLabelControl(chart);
        }

        /// <summary>
        /// The label auto-sizes, so Update can read its Width and Height right after setting Text
        /// and use them to position it.
        /// </summary>
        private void InitLabelControl(Control chart)
        {
            LabelControl = new Label()
            {
                BackColor = SystemColors.Info,
                BorderStyle = BorderStyle.FixedSingle,
                AutoSize = true
            };

            LabelControl.Visible = !string.IsNullOrEmpty(LabelControl.Text);

            chart.Controls.Add(LabelControl);
        }

        /// <summary>
        /// Indices 0 to 7 must match the case labels in GetTextForAdditionalLegend and the index
        /// tests in MarkersUpdated (0 to 6 except 4) and UnitUpdated (4 and 5); renumbering one
        /// means changing all three.
        /// </summary>
        private void InitPlaceholders()
        {
            Placeholders.Add(new Placeholder(0, "X1", "X1"));
            Placeholders.Add(new Placeholder(1, "X2", "X2"));
            Placeholders.Add(new Placeholder(2, "Y1", "Y1"));
            Placeholders.Add(new Placeholder(3, "Y2", "Y2"));
            Placeholders.Add(new Placeholder(4, "u", "A space followed by the unit"));
            Placeholders.Add(new Placeholder(5, "md", "Distance between the markers"));
            Placeholders.Add(new Placeholder(6, "mvd", "Difference between the values at both markers"));
            Placeholders.Add(new Placeholder(7, "mad", "Difference between the angles of both markers"));
        }

        /// <summary>
        /// When disabled, only visibility is refreshed, which hides the label. When enabled, the
        /// text is regenerated. If it changed, the label is hidden before Text is set and shown
        /// again at the end, once the position has been computed with the new size.
        /// </summary>
        public void Update()
        {
            if (settings.Enabled)
            {
                int oldY = CalculatedPosition.Y;
                int oldX = CalculatedPosition.X;

                string oldText = LabelControl.Text;
                string newText = GenerateCurrentText();
                if (oldText != newText)
                {
                    LabelControl.Visible = false;
                    LabelControl.Text = newText;
                }

                // The label goes below the legend unless the legend is bottom-aligned, and is
                // right-aligned unless the legend is on the left. A TopCenter or MiddleCenter
                // legend therefore counts as top and right.
                bool topSide = manager.LayoutManager.LegendPosition != ContentAlignment.BottomCenter
                               && manager.LayoutManager.LegendPosition != ContentAlignment.BottomLeft
                               && manager.LayoutManager.LegendPosition != ContentAlignment.BottomRight;

                bool rightSide = manager.LayoutManager.LegendPosition != ContentAlignment.BottomLeft
                                 && manager.LayoutManager.LegendPosition != ContentAlignment.MiddleLeft
                                 && manager.LayoutManager.LegendPosition != ContentAlignment.TopLeft;

                // Example: legend Top=300, Bottom=340, label Height=50. On the top side Y = 340+20
                // = 360, below the legend; otherwise Y = 300-20-50 = 230, just above it.
                int newY = (topSide)
                              ? legend.Bounds.Bottom + VerticalOffset
                              : legend.Bounds.Top - VerticalOffset - LabelControl.Height;
                // Example: legend Right=500, label Width=120 gives X = 500-10-120 = 370, so the
                // label's right edge sits 10 pixels inside the legend's. On the left side the two
                // left edges line up.
                int newX = (rightSide)
                              ? legend.Bounds.Right - HorizontalOffset - LabelControl.Width
                              : legend.Bounds.Left;

                CalculatedPosition = new Point(newX, newY);

                // Moves only when a coordinate differs by more than one pixel from the previous
                // calculation. For example, old (370,360) and new (371,360) leave the label in
                // place, while new (373,360) moves it.
                if (Math.Abs(oldY - newY) > 1 || Math.Abs(oldX - newX) > 1)
                {
                    LabelControl.Location = new Point(newX, newY);
                }
            }

            // Runs in both branches; this also makes the label visible again after it was hidden
            // for a text change.
            LabelControl.Visible = settings.Enabled && !string.IsNullOrEmpty(LabelControl.Text);
        }

        /// <summary>
        /// Reparses the template only when it differs from CachedPlaceholderText, then fills in the
        /// values. Any exception from parsing or filling is logged and yields an empty string,
        /// which leads Update to hide the label.
        /// </summary>
        private string GenerateCurrentText()
        {
            try
            {
                if (settings.PlaceholderText != CachedPlaceholderText)
                {
                    CachedPlaceholderText = settings.PlaceholderText;
                    // '%' marks a placeholder; PlaceholderInstanceCreatorMethod builds each
                    // instance from the matched placeholder, its start, length, width and
                    // precision.
                    CachedPlaceholderInstances = PlaceholderInstance.ParseStringWithPlaceholders(settings.PlaceholderText, Placeholders.ToArray(), '%', PlaceholderInstanceCreatorMethod);
                }

                // A null parse result yields an empty string rather than the raw template.
                return CachedPlaceholderInstances == null ? string.Empty : GetTextForAdditionalLegend(CachedPlaceholderInstances, settings.PlaceholderText);
            }
            catch (Exception ex)
            {
                garroVik.Log(ex);
            }

            return string.Empty;
        }

        private PlaceholderInstance PlaceholderInstanceCreatorMethod(Placeholder placeholder, int start, int length, int width, int precision)
        {
            return new PlaceholderInstance(placeholder, start, length, width, precision);
        }

        /// <summary>
        /// Walks the instances from last to first. Removing and inserting text at a later
        /// StartIndex then cannot shift the start of an earlier instance, which is still a position
        /// in the original template. This relies on the list being ordered by StartIndex.
        /// </summary>
        public string GetTextForAdditionalLegend(List<PlaceholderInstance> placeholderInstances, string placeholderText)
        {
            var outputText = placeholderText;

            // Replacing placeholder instances by text starting from the end
            for (var i = placeholderInstances.Count - 1; i >= 0; i--)
            {
                var instance = placeholderInstances[i];
                // The bounds check guards only the Remove; the replacement is inserted at
                // StartIndex either way.
                if (instance.StartIndex >= 0 && instance.StartIndex + instance.Length <= outputText.Length)
                    outputText = outputText.Remove(instance.StartIndex, instance.Length);

                var placeholder = instance.Placeholder;
                var precision = instance.Precision;
                var width = instance.Width;
                // Any case that finds no value leaves the "?" marker in place.
                var replacementText = NotAvailableString;

                // Cases 0 to 3 read X or Y of marker 1 or 2. XY marker positions are used
                // directly, and angle markers are first converted through the first circle curve.
                switch (placeholder.Index)
                {
                    case 0:
                        if (manager.MarkerManager.Settings.MarkerVisible)
                        {
                            if (manager.MarkerManager.Settings.XYMarkerPosition1 != null)
                                replacementText = FormatDouble(manager.MarkerManager.Settings.XYMarkerPosition1.X, width, precision);
                            else if (manager.MarkerManager.Settings.AngleMarkerPosition1 != null)
                            {
                                var curveForScale = manager.AcManager.FirstCircleCurve;

                                if (curveForScale != null)
                                {
                                    double value;
                                    // Converts the marker angle from radians into the curve's
                                    // angle frame, turning the degree OffsetAngle into radians
                                    // first. Clockwise painting uses angle − π/2 − offset; the
                                    // other direction mirrors this as π/2 − offset − angle. With
                                    // OffsetAngle 0 and angle π, these give π/2 and −π/2.
                                    if (manager.LayoutManager.PaintDirectionForCircleMode == PaintDirection.Clockwise)
                                        value = manager.MarkerManager.Settings.AngleMarkerPosition1.Angle - Math.PI / 2 - manager.LayoutManager.OffsetAngle / 180.0 * Math.PI;
                                    else
                                        value = Math.PI / 2 - manager.LayoutManager.OffsetAngle / 180.0 * Math.PI - manager.MarkerManager.Settings.AngleMarkerPosition1.Angle;
                                    // X cases use GetXValue of the curve; the Y cases 2 and 3 pass
                                    // the same converted angle to GetScaleValue.
                                    replacementText = FormatDouble(curveForScale.GetXValue(value), width, precision);
                                }
                            }
                        }
                        break;
                    // Same as case 0, but for the second marker.
                    case 1:
                        if (manager.MarkerManager.Settings.MarkerVisible)
                        {
                            if (manager.MarkerManager.Settings.XYMarkerPosition2 != null)
                                replacementText = FormatDouble(manager.MarkerManager.Settings.XYMarkerPosition2.X, width, precision);
                            else if (manager.MarkerManager.Settings.AngleMarkerPosition2 != null)
                            {
                                var curveForScale = manager.AcManager.FirstCircleCurve;

                                if (curveForScale != null)
                                {
                                    double value;
                                    if (manager.LayoutManager.PaintDirectionForCircleMode == PaintDirection.Clockwise)
                                        value = manager.MarkerManager.Settings.AngleMarkerPosition2.Angle - Math.PI / 2 - manager.LayoutManager.OffsetAngle / 180.0 * Math.PI;
                                    else
                                        value = Math.PI / 2 - manager.LayoutManager.OffsetAngle / 180.0 * Math.PI - manager.MarkerManager.Settings.AngleMarkerPosition2.Angle;
                                    replacementText = FormatDouble(curveForScale.GetXValue(value), width, precision);
                                }
                            }
                        }
                        break;
                    // Y of the first marker; the angle conversion is identical to case 0.
                    case 2:
                        if (manager.MarkerManager.Settings.MarkerVisible)
                        { 
                            if (manager.MarkerManager.Settings.XYMarkerPosition1 != null)
                                replacementText = FormatDouble(manager.MarkerManager.Settings.XYMarkerPosition1.Y, width, precision);
                            else if (manager.MarkerManager.Settings.AngleMarkerPosition1 != null)
                            {
                                var curveForScale = manager.AcManager.FirstCircleCurve;

                                if (curveForScale != null)
                                {
                                    double value;
                                    if (manager.LayoutManager.PaintDirectionForCircleMode == PaintDirection.Clockwise)
                                        value = manager.MarkerManager.Settings.AngleMarkerPosition1.Angle - Math.PI / 2 - manager.LayoutManager.OffsetAngle / 180.0 * Math.PI;
                                    else
                                        value = Math.PI / 2 - manager.LayoutManager.OffsetAngle / 180.0 * Math.PI - manager.MarkerManager.Settings.AngleMarkerPosition1.Angle;

                                    replacementText = FormatDouble(curveForScale.GetScaleValue(value), width, precision);
                                }
                            }
                        }
                        break;
                    // Y of the second marker; the angle conversion is identical to case 1.
                    case 3:
                        if (manager.MarkerManager.Settings.MarkerVisible)
                        { 
                            if (manager.MarkerManager.Settings.XYMarkerPosition2 != null)
                               replacementText = FormatDouble(manager.MarkerManager.Settings.XYMarkerPosition2.Y, width, precision);
                            else if (manager.MarkerManager.Settings.AngleMarkerPosition2 != null)
                            {
                                var curveForScale = manager.AcManager.FirstCircleCurve;

                                if (curveForScale != null)
                                {
                                    double value;
                                    if (manager.LayoutManager.PaintDirectionForCircleMode == PaintDirection.Clockwise)
                                        value = manager.MarkerManager.Settings.AngleMarkerPosition2.Angle - Math.PI / 2 - manager.LayoutManager.OffsetAngle / 180.0 * Math.PI;
                                    else
                                        value = Math.PI / 2 - manager.LayoutManager.OffsetAngle / 180.0 * Math.PI - manager.MarkerManager.Settings.AngleMarkerPosition2.Angle;

                                    replacementText = FormatDouble(curveForScale.GetScaleValue(value), width, precision);
                                }
                            }
                        }
                        break;
                    case 4:
                        // The unit is the main axis label with a leading space; width and
                        // precision are not applied to it.
                        if (manager.MarkerManager.Settings.MarkerVisible && manager.AcManager.MainAxis != null)
                            replacementText = " " + manager.AcManager.MainAxis.GetLabel();
                        break;
                    case 5:
                        // Cases 5 to 7 take their values from MarkerManager and format them with
                        // the instance's width and precision.
                        if (manager.MarkerManager.Settings.MarkerVisible)
                            replacementText = FormatDouble(manager.MarkerManager.GetDistanceBetweenMarkers(), width, precision);
                        break;
                    case 6:
                        if (manager.MarkerManager.Settings.MarkerVisible)
                            replacementText = FormatDouble(manager.MarkerManager.GetValueDifferenceAtMarkers(), width, precision);
                        break;
                    case 7:
                        if (manager.MarkerManager.Settings.MarkerVisible)
                            replacementText = FormatDouble(manager.MarkerManager.GetAngleDifferenceAtMarkers(), width, precision);
                        break;
                }

                if (replacementText == null)
                    replacementText = NotAvailableString;

                // Inserts at the instance's original StartIndex, which is still valid because
                // everything after it has already been rewritten.
                outputText = outputText.Insert(instance.StartIndex, replacementText);
            }

            return outputText;
        }

        /// <summary>
        /// A non-negative precision gives fixed-point output with that many decimals in the current
        /// culture, so 3.14159 with precision 2 becomes "3.14". A negative precision falls back to
        /// the automatic overload. The result is left-padded with spaces, so "3.14" with minWidth 7
        /// becomes "   3.14".
        /// </summary>
        public static string FormatDouble(double d, int minWidth, int precision)
        {
            string s;
            if (precision >= 0)
            {
                s = d.ToString("f" + precision.ToString());
            }
            else
            {
                s = FormatDouble(d);
            }
            
            // pad with whitespaces
            if (s.Length < minWidth)
            {
                int count = minWidth - s.Length;
                s = new string(' ', count) + s;
            }

            return s;
        }

        /// <summary>
        /// Zero returns "0". Magnitudes below 0.01 or at least 1000 use scientific form with 2
        /// digits; in high precision the limits are 0.0001 and 1000 with 4 digits. Otherwise the
        /// digit argument is 4 (or 6) minus ceiling(log10|d|), floored at 0.
        /// </summary>
        public static string FormatDouble(double d, bool highPrecision = false)
        {
            if (d == 0)
                return "0";
            
            int zerosAfterComma1;

            if (highPrecision)
            {
                if (Math.Abs(d) < 0.0001)
                    return ScaleDouble.FormatScientific(d, 4);

                if (Math.Abs(d) >= 1000)
                    return ScaleDouble.FormatScientific(d, 4);

                zerosAfterComma1 = Math.Max(0, (int)Math.Ceiling(Math.Log10(Math.Abs(d))));

                return ScaleDouble.FormatStandard(d, 6 - zerosAfterComma1);
            }
            else
            {
                if (Math.Abs(d) < 0.01)
                    return ScaleDouble.FormatScientific(d, 2);

                if (Math.Abs(d) >= 1000)
                    return ScaleDouble.FormatScientific(d, 2);

                // Example: d=123.4 gives log10 ≈ 2.09 and ceiling 3, so FormatStandard gets 1.
                // d=0.5 gives ceiling 0 and passes 4. d=100 gives exactly 2 and passes 2.
                zerosAfterComma1 = Math.Max(0, (int)Math.Ceiling(Math.Log10(Math.Abs(d))));

                return ScaleDouble.FormatStandard(d, 4 - zerosAfterComma1);
            }
        }

        /// <summary>
        /// Does nothing while disabled. Before the first parse it updates unconditionally, which
        /// also builds the cache.
        /// </summary>
        public void MarkersUpdated()
        {
            if (!settings.Enabled)
                return;

            if (CachedPlaceholderInstances != null)
            {
                // loop over all possible placeholders which could be affected by marker changes
                foreach (var placeholderInstance in CachedPlaceholderInstances)
                {
                    var index = placeholderInstance.Placeholder.Index;
                    // Coordinates, distance and value difference (0 to 6 except the unit, 4)
                    // trigger an update. A template whose only marker placeholder is the angle
                    // difference (7) does not.
                    if ((index >= 0) && (index <= 6) && (index != 4))
                    {
                        Update();
                        return;
                    }
                }
            }
            else
                Update();
        }

        /// <summary>
        /// Does nothing while disabled.
        /// </summary>
        public void UnitUpdated()
        {
            if (!settings.Enabled) 
                return;

            if (CachedPlaceholderInstances != null)
            {
                // A unit change triggers Update only when the template contains the unit
                // placeholder (index 4) or the distance placeholder (index 5), or when nothing has
                // been parsed yet.
                if (CachedPlaceholderInstances.Find(x => x.Placeholder.Index == 4 || x.Placeholder.Index == 5) != null)
                    Update();
            }
            else
                Update();
        }

        /// <summary>
        /// The position is reset so the next Update computes it afresh. The old and new settings
        /// are compared before replacement, and Update runs only if the template or Enabled
        /// changed. Cloning means later edits to the caller's object do not reach this legend.
        /// </summary>
        public void ApplySettings(AdditionalLegendSettings newSettings, SettingsActions actions)
        {
            CalculatedPosition = new Point(-1, -1);

            var geometryChanged = settings.PlaceholderText != newSettings.PlaceholderText ||
                                  settings.Enabled != newSettings.Enabled;
            settings = newSettings.Clone();

            if (geometryChanged)
                Update();
        }

        public AdditionalLegendSettings CreateSettings()
        {
            // Returns a copy, so callers can edit it and hand it back through ApplySettings.
            return settings.Clone();
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            // Only Enabled is written, because the template is rebuilt from the view mode.
            xmlOut.WriteStartElement("AdditionalLegend");

            XmlHelper.AddElement(xmlOut, "enabled", settings.Enabled);

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Reads the child "AdditionalLegend" element. If it is missing, the Enabled value the
        /// constructor loaded from the profile is kept.
        /// </summary>
        public static AdditionalLegendSettings LoadFromXml(OrbitView.ViewMode mode, XmlNode node, bool plrHost)
        {
            node = node["AdditionalLegend"];
            var ret = new AdditionalLegendSettings(mode, plrHost);

            if (node != null)
            {
                ret.Enabled = XmlHelper.LoadElementBool(node, "enabled"); 
            }

            return ret;
        }
    }

    /// <summary>
    /// Common contract for chart axes; AxisZoom implements CurrentScale on top of a zoom stack.
    /// </summary>
    internal abstract class Axis
    {
        public abstract Manager Manager { get; }

        public abstract ScaleDouble Scale { get; }
        public abstract ScaleDouble CurrentScale { get; }

        public abstract AxisLayout Layout { get; }
        public abstract AxisControl Control { get; }

        public abstract Position PrefPos { get; }

        public abstract bool AutoScale();

        public abstract bool AllowMouseEvents();

        public abstract bool IsAlone();

        /// <summary>
        /// Empty default; subclasses override it when they hold resources.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }

    public class ZoomInformation
    {
        /// <summary>
        /// Only center zooms are replayed on the receiving axis, centered at 0.5 with the same
        /// factor and with sending disabled, so the replay is not forwarded again. Normal zoom,
        /// both zoom-out kinds and panning are ignored here.
        /// </summary>
        internal static void PassOrbitZoomOperation(ZoomInformation zoomInfo, AxisZoom axisZoom)
        {
            if (zoomInfo is ZoomInformationNormalZoom)
                return;

            if (zoomInfo is ZoomInformationZoomOutOnce)
                return;

            if (zoomInfo is ZoomInformationZoomOutFull)
                return;

            if (zoomInfo is ZoomInformationPanning)
                return;

            var zic = zoomInfo as ZoomInformationCenter;
            if (zic != null)
                axisZoom.ZoomCurrentScale(0.5, zic.FctZoom, false);
        }
    }

    public class ZoomInformationNormalZoom : ZoomInformation
    {
        /// <summary>
        /// Min and Max of the newly zoomed scale.
        /// </summary>
        public double Min;
        public double Max;

        public ZoomInformationNormalZoom(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    public class ZoomInformationPanning : ZoomInformation
    {
        /// <summary>
        /// Min and Max read from the scale right after Pan.
        /// </summary>
        public double Min;
        public double Max;

        public ZoomInformationPanning(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    public class ZoomInformationZoomOutOnce : ZoomInformation
    {
    }

    public class ZoomInformationZoomOutFull : ZoomInformation
    {
    }

    public class ZoomInformationCenter : ZoomInformation
    {
        /// <summary>
        /// Zoom factor that was passed to ZoomCurrentScale.
        /// </summary>
        public double FctZoom;

        public ZoomInformationCenter(double fctZoom)
        {
            FctZoom = fctZoom;
        }
    }

    /// <summary>
    /// Range zooms push a cloned scale, and the top of the stack is CurrentScale; an empty stack
    /// means the base Scale. Pan and center zoom act on CurrentScale itself without pushing, which
    /// with an empty stack is the base Scale.
    /// </summary>
    internal abstract class AxisZoom : Axis
    {
        protected List<ScaleDouble> zoomStack;

        public AxisZoom()
        {
            zoomStack = new List<ScaleDouble>(2);
        }

        public bool IsZoomed()
        {
            return (zoomStack.Count > 0);
        }

        public override ScaleDouble CurrentScale
        {
            get
            {
                return (zoomStack.Count > 0) ? zoomStack[zoomStack.Count - 1] : Scale;
            }
        }

        /// <summary>
        /// A main AxisValue forwards to AbManager and a main AxisBase to AcManager. Any other axis
        /// gets null, which is why callers use ?.Invoke.
        /// </summary>
        public ZoomInformationHandler ZoomInformationHandler
        {
            get
            {
                if (this is AxisValue && ((AxisValue)this).MainAxis)
                {
                    return Manager.AbManager.PassZoomOperation;
                }

                return this is AxisBase && ((AxisBase)this).MainAxis ? Manager.AcManager.PassZoomOperation : null;
            }
        }

        /// <summary>
        /// Returns whether the pan happened; only a successful pan sends information.
        /// </summary>
        public bool PanCurrentScale(int pixFrom, int pixTo, bool sendZoomInformation = true)
        {
            var scale = CurrentScale;
            var pan = scale.Pan(pixFrom, pixTo);

            if (pan)
            {
                if (sendZoomInformation)
                {
                    ZoomInformationPanning zip = new ZoomInformationPanning(scale.Min, scale.Max);
                    ZoomInformationHandler?.Invoke(zip);
                }

                return true;
            }
            return false;
        }


        /// <summary>
        /// Zooms to the specified range.
        /// </summary>
        public void Zoom(int pixFrom, int pixTo, bool sendZoomInformation = true)
        {
            // Clones before narrowing, so the previous scale stays below it on the stack for
            // ZoomUndo.
            var zoom = CurrentScale.Clone();
            zoom.Zoom(pixFrom, pixTo);
            zoomStack.Add(zoom);

            if (sendZoomInformation)
            {
                ZoomInformationNormalZoom zin = new ZoomInformationNormalZoom(zoom.Min, zoom.Max);
                ZoomInformationHandler?.Invoke(zin);
            }
        }

        public bool ZoomCurrentScale(double fctZoomCenter, double fctZoom, bool sendZoomInformation = true)
        {
            // Information is sent only when the scale reports a successful zoom.
            var zoomSucessfull = CurrentScale.Zoom(fctZoomCenter, fctZoom);

            if (zoomSucessfull)
            {
                if (sendZoomInformation)
                {
                    ZoomInformationCenter ziz = new ZoomInformationCenter(fctZoom);
                    ZoomInformationHandler?.Invoke(ziz);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Zooms to the specified range.
        /// </summary>
        public void Zoom(int pixFrom, int pixTo)
        {
            // A call with exactly two arguments binds to this overload rather than the one with
            // the optional flag, so it never sends zoom information.
            var zoom = CurrentScale.Clone();
            zoom.Zoom(pixFrom, pixTo);
            zoomStack.Add(zoom);
        }

        /// <summary>
        /// Undoes the last zoom
        /// </summary>
        public void ZoomUndo()
        {
            // An empty stack makes this a no-op. Otherwise it pops back to the previous zoom or,
            // after the last pop, to the base Scale.
            if (zoomStack.Count > 0)
                zoomStack.RemoveAt(zoomStack.Count - 1);
        }

        /// <summary>
        /// Clears the zoom stack.
        /// </summary>
        public void ZoomClear()
        {
            // Afterwards CurrentScale is the base Scale again.
            zoomStack.Clear();
        }
    }
}
