/*
 * Draws and reports scatter markers on a slave graph. It handles two kinds: one marker value per
 * curve for the view's selected record, and a single "nearest" value that follows the mouse. Each
 * Update rebuilds the selected list through UpdateSelectedMarkerValue. ShowNearestMarkerValue and
 * GetNearestMarkerValue search every curve point for the one closest to the cursor, and
 * HideNearestMarkerValue clears it. PaintSpecialMarker paints both kinds on a dedicated overlay
 * window, which UpdateBounds sizes to the front plane. UpdateSpecialValueLabels opens a value
 * popup for whichever of these points lies within 20 pixels of the cursor, while the ordinary
 * value labels are turned off.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Utility;
using qualelia.View.FFT.Properties;

namespace qualelia.View.FFT
{
    public class ScatterSlaveMarkerManager : SlaveMarkerManager
    {
        /// <summary>
        /// Color given to the marker value produced by GetNearestMarkerValue, which is what tells
        /// it apart from the selected-record values.
        /// </summary>
        public static readonly Color NearestMarkerValueColor = Color.Green;
        
        /// <summary>
        /// Null when no nearest value is shown; read together with closestMarkerValueCurveGuid,
        /// which names the curve it came from.
        /// </summary>
        private ScatterMarkerValue closestMarkerValue;
        private System.Guid closestMarkerValueCurveGuid;
        /// <summary>
        /// Rebuilt by UpdateSelectedMarkerValue in the order of the view's returned values,
        /// skipping nulls. Readers pair entries with curves by index only when this count equals
        /// the curve count.
        /// </summary>
        private readonly List<ScatterMarkerValue> selectedMarkerValues = new List<ScatterMarkerValue>();
        /// <summary>
        /// Overlay that both the selected values and the nearest value are painted on; its paint
        /// handler is OnPaintSpecialMarkers.
        /// </summary>
        private readonly OverlayWindow olwSpecialMarkers;

        public ScatterSlaveMarkerManager(SlaveGraphManager manager) : base(manager)
        {
            // Passing fromConstructor as true makes EnableInteractiveMarker assign settings
            // directly instead of running ApplySettings and PerformActions during construction.
            EnableInteractiveMarker(settings.Enabled, true);

            // Special markers
            olwSpecialMarkers = manager.OlwManager.CreateOverlayWindow(Rectangle.Empty,
                new PaintEventHandler(OnPaintSpecialMarkers), 1);
            // The overlay starts with an empty rectangle and gets the front-plane bounds in
            // UpdateBounds.
            olwSpecialMarkers.Visible = true;
        }

        #region SliceSpecific

        /// <summary>
        /// Gives this manager the scatter-specific settings type; EnableInteractiveMarker casts
        /// CreateSettings() to that same type.
        /// </summary>
        protected override void InitSettings()
        {
            settings = new ScatterSlaveMarkerSettings();
        }

        public void ApplyScatterSlaveSettings(ScatterSlaveMarkerSettings newSettings, SettingsActions actions)
        {
        }

        /// <summary>
        /// Scatter adds no extra rectangles for label placement to avoid.
        /// </summary>
        protected override List<Rectangle> GetAdditionalRectanglesToAvoidOverlap()
        {
            return new List<Rectangle>();
        }

        /// <summary>
        /// Resets settings to exactly one marker whenever the count of ids is not one, and turns
        /// the marker off whatever enable says.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Not all parameters are used")]
        public void EnableInteractiveMarker(bool enable, bool fromConstructor = false)
        {
            enable = false; //ScatterMarker is always false
            // With 0 or 3 ids the settings are rebuilt; with exactly 1 they are left untouched and
            // only the Enabled state is written.
            if (settings.Ids.Count != 1)
            {
                ScatterSlaveMarkerSettings newSettings = CreateSettings() as ScatterSlaveMarkerSettings;
                newSettings.sidebandOffset.Clear();
                newSettings.sidebandCount.Clear();
                newSettings.harmonicAbove.Clear();
                newSettings.harmonicBelow.Clear();
                newSettings.MarkerHarmonicsModeList.Clear();
                newSettings.Colors.Clear();
                newSettings.freq.Clear();
                newSettings.Names.Clear();
                newSettings.Collapsed.Clear();
                newSettings.InspectraModuleNumbers.Clear();
                newSettings.Ids.Clear();

                // Every parallel list gets one entry, so index 0 describes the same marker in all
                // of them; FirstIsInteractive marks that entry as the interactive one.
                newSettings.Ids.Add(System.Guid.NewGuid());
                newSettings.sidebandOffset.Add(0);
                newSettings.sidebandCount.Add(0);
                newSettings.harmonicAbove.Add(0);
                newSettings.harmonicBelow.Add(0);
                newSettings.MarkerHarmonicsModeList.Add(MarkerHarmonicsMode.Both);
                newSettings.Colors.Add(manager.ResourceSettings.markerColor);
                newSettings.Names.Add("");
                newSettings.Collapsed.Add(false);
                newSettings.InspectraModuleNumbers.Add(-1);
                newSettings.freq.Add(0);
                newSettings.FirstIsInteractive = true;

                // Outside the constructor, the new settings go through ApplySettings and the
                // manager then performs the collected actions.
                if (!fromConstructor)
                {
                    SettingsActions actions = new SettingsActions(false, false);
                    ApplySettings(newSettings, actions);
                    manager.PerformActions(actions);
                }
                else
                {
                    settings = newSettings;
                }
            }
            // The constructor writes the settings field rather than the Enabled property, matching
            // the direct settings assignment above.
            if (fromConstructor)
                settings.Enabled = enable;
            else
                Enabled = enable;
        }
        #endregion

        /// <summary>
        /// Scatter markers have no harmonics or sidebands; the lists are left unchanged and true is
        /// returned.
        /// </summary>
        private protected override bool FillHarmonicsAndSidemarkers(MarkerSettings ms, SlaveMarker m,
            ref List<SubMarkerInfo> belowList, ref List<SubMarkerInfo> aboveList, ref List<SubMarkerInfo> sideList, bool includeHarmonics, bool includeSidebands)
        {
            return true;
        }

        public override void PaintMarkers(Graphics gfx)
        {
            // The special markers are painted after the base markers, so they are drawn over them.
            base.PaintMarkers(gfx);
            PaintSpecialMarker(gfx);
        }
        public override void Update(Graphics gfx, bool forced)
        {
            base.Update(gfx, forced);
            // Rebuilds the selected-record values after the base update; that method also
            // invalidates the special-marker overlay.
            UpdateSelectedMarkerValue();
        }

        /// <summary>
        /// Finds the popup target among the selected values and the nearest value, builds its text
        /// and places the popup. Returns true when the popup rectangle differs from the previous
        /// one.
        /// </summary>
        protected override bool UpdateSpecialValueLabels(Graphics gfx)
        {
            int mouseOver = 0;
            // The previous popup rectangle is kept so the final comparison can tell whether
            // anything moved or disappeared.
            Rectangle invalidateRect = valuePopup == null ? Rectangle.Empty : valuePopup.rText;
            valuePopup = null;
            curvePopup = null;

            Size frontPlaneOffset = manager.LayoutManager.FrontPlaneOffset;
            Rectangle frontRect = manager.LayoutManager.FrontPlaneBounds;
            Point cursor = manager.Chart.PointToClient(Cursor.Position);
            if (mouseOver == 0 && frontRect.Contains(cursor)) //mouse over plot
            {
                // Moves the cursor into front-plane coordinates, the same space as the markers'
                // Location.
                cursor -= frontPlaneOffset;

                //select the nearest value marker with the smallest distance under 20 pixels
                int bestDistSqr = int.MaxValue;

                List<System.Guid> curveGuids = manager.AcManager.GetAllCurveIds();
                List<ScatterMarkerValue> markerValues = new List<ScatterMarkerValue>();
                // When the counts match, selected values line up with curve ids by index.
                // Otherwise the guid list is emptied so the nearest value, appended next, pairs
                // with its own guid at index 0.
                if (curveGuids.Count == selectedMarkerValues.Count)
                    markerValues.AddRange(selectedMarkerValues);
                else
                    curveGuids.Clear();
                if(closestMarkerValue != null)
                {
                    // The nearest value goes last, so it wins only when it is strictly closer than
                    // every selected value.
                    curveGuids.Add(closestMarkerValueCurveGuid);
                    markerValues.Add(closestMarkerValue);
                }

                for (int i = 0; i < markerValues.Count; ++i)
                {
                    var curveGuid = curveGuids[i];
                    var markerValue = markerValues[i];
                    if (markerValue == null)
                        continue;
                    var slavecurve = manager.AcManager.GetCurveWithId(curveGuid);
                    var dx = cursor.X - markerValue.Location.X;
                    var dy = cursor.Y - markerValue.Location.Y;
                    // Euclidean pixel distance, truncated to int. Example: dx 3 and dy 4 give 5.
                    var dist = (int)System.Math.Sqrt(dx * dx + dy * dy);
                    // A candidate must be under 20 pixels and strictly closer than the best so far
                    // (held in bestDistSqr); on a tie the earlier entry is kept.
                    if (dist >= 20 || dist >= bestDistSqr)
                    {
                        continue;
                    }
                    bestDistSqr = dist;
                    valuePopup = markerValue;
                    curvePopup = slavecurve;
                }
            }

            if (valuePopup != null)
            {
                int precX, precY;
                GetPrecisions(out precX, out precY, curvePopup);
                // The precision becomes a fixed-point format. Example: precX 2 gives "f2", so 1.5
                // is shown as " x = 1.50".
                string valuePopupText = " x = " + valuePopup.x.ToString("f" + precX);
                valuePopupText += "\n y = " + valuePopup.y.ToString("f" + precY);
                valuePopup.text = AddAdditionalTextToValuePopup(valuePopupText, valuePopup, precY);

                Point textPoint = valuePopup.Location;
                Size textSize = TextUtility.MeasureText(gfx, valuePopup.text, manager.ResourceSettings.scaledFontLabel.ActualFont);
                // Places the text 10 px right of the point unless that would run past the
                // front-plane width. Example: X 500, width 80, plane width 560 gives 590 ≥ 560, so
                // the text starts at 500 − 90 = 410.
                textPoint.X += (textPoint.X + textSize.Width + 10 < frontRect.Width) ? 10 : (-textSize.Width - 10);
                // Places the text above the point, with a 7 px gap, when it still stays below the
                // top edge; otherwise it goes 7 px below.
                textPoint.Y += (textPoint.Y - textSize.Height - 7 > 0) ? (-textSize.Height - 7) : 7;
                valuePopup.rText = new Rectangle(textPoint, textSize);

                // rText stays in plot coordinates, while the overlay bounds need chart
                // coordinates, so the offset is added here.
                Rectangle rTextView = new Rectangle(textPoint + frontPlaneOffset, textSize);
                Rectangle rPointView = new Rectangle(valuePopup.Location + frontPlaneOffset, new Size()); // ignoring marker width for speed
                // The popup overlay covers both the text and the point, with 1 px to spare on each
                // side.
                olwPopup.Bounds = Rectangle.Inflate(Rectangle.Union(rTextView, rPointView), 1, 1);
            }
            // Both sides use Rectangle.Empty when there is no popup, so hiding a popup also counts
            // as a change.
            return invalidateRect != (valuePopup == null ? Rectangle.Empty : valuePopup.rText);
        }

        protected override bool UpdateValueLabels(Graphics gfx)
        {
            return false;
            //labels need to be managed differently for scatter, because scatter label paint and the special markers
            //are on the same graphics object. See the function that draws the special markers.
        }

        public override void UpdateBounds(Graphics gfx)
        {
            base.UpdateBounds(gfx);

            // The special-marker overlay follows the front plane, whose origin is the plot origin
            // used by the marker Locations.
            olwSpecialMarkers.Bounds = manager.LayoutManager.FrontPlaneBounds;
        }

        private void OnPaintSpecialMarkers(object sender, PaintEventArgs e)
        {
            PaintSpecialMarker(e.Graphics);
        }
        /// <summary>
        /// Paints the selected-record values first and the nearest value last, so the nearest value
        /// is drawn on top.
        /// </summary>
        private void PaintSpecialMarker(Graphics gfx)
        {
            List<SlaveCurve> curves = manager.AcManager.Curves;
            ResourceSettings resourceSettings = manager.ResourceSettings;
            ResourceManager resourceManager = manager.ResourceManager;

            // 'selected' markers
            if (curves.Count == selectedMarkerValues.Count)
                for (int id = 0; id < selectedMarkerValues.Count; ++id)
                {
                    // Curves and values are paired by index; this is why the loop only runs when
                    // the two counts are equal.
                    SlaveCurve curve = curves[id];
                    MarkerValue markerValue = selectedMarkerValues[id];
                    // A value is skipped when its curve's ColorIndex is outside the color pool.
                    // The fill comes from the curve's pool color and the outline from the marker
                    // value's own color.
                    if (curve.ColorIndex < 0 || curve.ColorIndex >= resourceSettings.colorPool.Length)
                        continue;
                    Brush brush = resourceManager.ManagedBrush(resourceSettings.colorPool[curve.ColorIndex], false);
                    Pen markerPen = resourceManager.ManagedPen(markerValue.Color);
                    markerValue.Paint(gfx, brush, markerPen, false);
                }

            // nearest marker value
            if (closestMarkerValue != null)
            {
                // The curve is looked up again by its guid. If it is gone, or its color index is
                // out of range, the nearest value is not painted.
                SlaveCurve curve = manager.AcManager.GetCurveWithId(closestMarkerValueCurveGuid);
                if (curve != null && curve.ColorIndex >= 0 && curve.ColorIndex < resourceSettings.colorPool.Length)
                {
                    Brush brush = resourceManager.ManagedBrush(resourceSettings.colorPool[curve.ColorIndex], false);
                    Pen markerPen = resourceManager.ManagedPen(closestMarkerValue.Color);
                    closestMarkerValue.Paint(gfx, brush, markerPen, false);
                }
            }
        }

        /// <summary>
        /// The list is cleared first, so any early return below leaves it empty and skips the
        /// overlay invalidation.
        /// </summary>
        public void UpdateSelectedMarkerValue()
        {
            selectedMarkerValues.Clear();
            ResourceSettings resourceSettings = manager.ResourceSettings;

            // Get newly selected record
            int selectedRecord = manager.View.GetSelectedRecord();

            // Get all the data
            List<System.Guid> curveGuids = manager.AcManager.GetAllCurveIds();
            var generalSettings = manager.GeneralSettings as ScatterSlaveGeneralSettings;
            System.Guid  markerId = generalSettings.MarkerId;
            int markerHarmonic = generalSettings.MarkerHarmonic;
            // Asks the view for the values of the configured marker id and harmonic on every curve
            // at the selected record.
            List<MarkerValue> markerValues = manager.View.GetMarkerValues(markerId, markerHarmonic, curveGuids, selectedRecord);
            if (markerValues == null)
                return;

            // Scaling
            AxisValue abAxis = manager.AcManager.GetFirstValueAxis();
            if (abAxis == null)
                return;
            // The x scale comes from the base axis and the y scale from the first value axis. This
            // is the same pair GetNearestMarkerValue uses, so both kinds of marker share one pixel
            // space.
            ScaleDouble scaleX = manager.AbManager.BaseAxis.CurrentScale;
            ScaleDouble scaleY = abAxis.CurrentScale;

            // Add any valid marker value
            for (int i = 0; i < markerValues.Count; ++i)
            {
                MarkerValue value = markerValues[i];
                // Null entries are dropped, which can make the list shorter than the curve list
                // and turns off index pairing elsewhere.
                if (value == null) continue;
                
                // Create data
                double x = value.x;
                double y = value.y;

                // Scale
                int pxX = scaleX.TransformToPixel(x);
                int pxY = scaleY.TransformToPixel(y);

                // Scatter specific data
                int record = selectedRecord;

                // New marker value
                ScatterMarkerValue scatter = new ScatterMarkerValue(x, y, pxX, pxY, record, resourceSettings.markerColor, value.Marker);
                // Each value carries the selected record (later turned into a plane number in the
                // popup), the default marker color and its source marker.
                selectedMarkerValues.Add(scatter);
            }

            // Paint
            olwSpecialMarkers.Invalidate();
        }

        /// <summary>
        /// Scatter supplies its marker values through UpdateSelectedMarkerValue, so nothing is
        /// added here.
        /// </summary>
        protected override void AddMarkerValue(List<MarkerValue> markerValues, SlaveMarker m, SlaveCurve slavecurve, ScaleDouble vScale, int offset, ScaleType scaleType)
        {
        }

        /// <summary>
        /// Appends a plane line to the popup for scatter values; other value types get the text
        /// back unchanged.
        /// </summary>
        public override string AddAdditionalTextToValuePopup(string valuePopupText, MarkerValue markerValue, int precision)
        {
            var marker = markerValue as ScatterMarkerValue;
            if (marker == null)
                return valuePopupText;

            var planes = manager.View.GetPlaneCountSetting();
            var planeNumber = manager.View.Manager.LayoutManager.GetVisiblePlaneNumber(marker.Record);
            // Plane numbers outside 1..planes are shown as the invalid resource text. Example:
            // with 10 planes, 0 or 11 shows Invalid.
            string planeDisplayed = planeNumber < 1 || planeNumber > planes ? Resources.Invalid : planeNumber.ToString();
            string abbreviation = Resources.PlaneAbbreviation;
            return valuePopupText + "\n " + abbreviation + " = " + planeDisplayed;
        }

        /// <summary>
        /// Converts the screen cursor to plot coordinates, finds the nearest point, and forces an
        /// Update only when the result differs from what is shown now.
        /// </summary>
        public void ShowNearestMarkerValue()
        {
            Point cursor = Cursor.Position;
            Point pClient = manager.Chart.PointToClient(cursor);
            Size offset = manager.LayoutManager.FrontPlaneOffset;
            Point plot = pClient - offset;

            System.Guid closestCurveGuid;
            ScatterMarkerValue newClosestMarkerValue = GetNearestMarkerValue(plot.X, plot.Y, out closestCurveGuid);

            // No new state
            if (newClosestMarkerValue == null && closestMarkerValue == null)
                return;
            // New state
            if ((newClosestMarkerValue == null != (closestMarkerValue == null)) ||
                (newClosestMarkerValue.x != closestMarkerValue.x ||
                 newClosestMarkerValue.y != closestMarkerValue.y ||
                 newClosestMarkerValue.Location != closestMarkerValue.Location ||
                 newClosestMarkerValue.Record != closestMarkerValue.Record ||
                 closestMarkerValueCurveGuid != closestCurveGuid))
            {
                // Besides a switch between none and some, a change in x, y, pixel location, record
                // or curve guid also counts as a new state.
                closestMarkerValue = newClosestMarkerValue;
                closestMarkerValueCurveGuid = closestCurveGuid;
                Update(true);
            }
        }

        /// <summary>
        /// Clears the nearest value and forces an update only when one is shown; the stored curve
        /// guid is left as it was.
        /// </summary>
        public void HideNearestMarkerValue()
        {
            if (closestMarkerValue != null)
            {
                closestMarkerValue = null;
                Update(true);
            }
        }

        /// <summary>
        /// Scans every non-NaN point of every scatter curve with no distance limit. It converts the
        /// winning index to a record, and returns null when there are no axes, no points or no
        /// valid record.
        /// </summary>
        private ScatterMarkerValue GetNearestMarkerValue(int pxX, int pxY, out System.Guid curveGuidOfResult)
        {
            curveGuidOfResult = System.Guid.Empty;
            // Holds squared pixel distances; skipping the square root does not change which point
            // is closest.
            double dist = double.MaxValue;
            ScatterSlaveCurve bestCurve = null;
            int bestIndex = -1;

            // Create axis and scales
            AxisValue abAxis = manager.AcManager.GetFirstValueAxis();
            if (abAxis == null)
                return null;
            ScaleDouble scaleX = manager.AbManager.BaseAxis.CurrentScale;
            ScaleDouble scaleY = abAxis.CurrentScale;

            // Test all data points of all curves
            List<SlaveCurve> curves = manager.AcManager.Curves;
            for (int i = 0; i < curves.Count; ++i)
            {
                // We only want non-empty ScatterCurve data
                ScatterSlaveCurve curve = curves[i] as ScatterSlaveCurve;
                ScatterSlaveCurveData data = curve.PaintData as ScatterSlaveCurveData;
                // Curves whose paint data is not scatter data are skipped.
                if (data == null)
                    continue;

                // Test all values
                double[] values = data.GetData();
                for (int j = 0; j < values.Length; ++j)
                {
                    // Create data
                    double x = data.GetValueOfTheMarker(j);
                    // The x value comes from the marker value at index j and the y value from the
                    // curve data at the same index.
                    double y = values[j];
                    if (double.IsNaN(x) || double.IsNaN(y))
                        continue;

                    // Scale and calculate distance of the marker value to the mouse position
                    int pxXvalue = scaleX.TransformToPixel(x);
                    int pxYvalue = scaleY.TransformToPixel(y);
                    double tmpDist = Math.Pow(pxXvalue - pxX, 2) +
                                     Math.Pow(pxYvalue - pxY, 2);

                    // Compare distances
                    if (tmpDist >= dist)
                        continue;
                    // Only a strictly smaller distance replaces the best, so the first point found
                    // keeps a tie.
                    dist = tmpDist;
                    bestCurve = curve;
                    bestIndex = j;
                }
            }

            // Create closest marker value
            if (bestIndex >= 0)
            {
                ScatterSlaveCurveData data = bestCurve.PaintData as ScatterSlaveCurveData;

                // Planes
                var planes = manager.View.GetPlaneCountSetting();
                var nbOfPlanesWithData = manager.View.GetNbOfRecordsWithData(bestCurve.GetCurveId());
                var nbOfPlanesWithoutData = planes - nbOfPlanesWithData;
                // Points map to the last planes, after those without data. Example: 10 planes, 7
                // with data gives an offset of 3, so index 2 becomes record 5.
                int record = bestIndex + nbOfPlanesWithoutData;

                // A record outside 0..planes−1 gives no result, even though a closest point was
                // found.
                if (record >= 0 && record < planes)
                {
                    // Create data
                    double x = data.GetValueOfTheMarker(bestIndex);
                    double y = bestCurve.PaintData.GetData()[bestIndex];

                    // Scale
                    int pxXMarker = scaleX.TransformToPixel(x);
                    int pxYMarker = scaleY.TransformToPixel(y);

                    // Result
                    ScatterMarkerValue result = new ScatterMarkerValue(x, y, pxXMarker, pxYMarker, record, NearestMarkerValueColor, null);
                    curveGuidOfResult = bestCurve.GetCurveId();
                    return result;
                }
            }

            return null;
        }

        public override void HandleMouseMove()
        {
            base.HandleMouseMove();

            // While the manager reports MPressed, every mouse move searches again for the nearest
            // value.
            if((manager as ScatterManager).MPressed)
            {
                // The closest marker value follows the mouse, like a 'magnet'
                ShowNearestMarkerValue();
            }
        }

        public override void InvalidateMarkersOverlayWindow()
        {
            // Besides the base overlays, the special-marker overlay is invalidated so it repaints
            // too.
            base.InvalidateMarkersOverlayWindow();
            
            // Do not forget the special marker
            olwSpecialMarkers.Invalidate();
        }

        /// <summary>
        /// Moving the interactive marker needs no extra handling in scatter.
        /// </summary>
        protected override void OnInteractiveMarkerMoved()
        {

        }
    }
}
