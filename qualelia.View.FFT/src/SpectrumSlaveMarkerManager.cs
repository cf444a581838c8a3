/*
 * Manages markers of a spectrum slave graph. It keeps initial marker positions inside the visible
 * tick range and lets the user drag markers that are not interactive.
 * MouseOverNonInteractiveMovableMarker finds the marker under the mouse. MoveNonInteractiveMarker
 * then turns the mouse x position into a tick value and either changes a sideband offset or moves
 * a main or harmonic marker. It also formats sideband tooltips and passes movements of the
 * interactive marker to the view.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Utility;
using qualelia.View.FFT.Properties;

namespace qualelia.View.FFT
{
    public class SpectrumSlaveMarkerManager : SlaveMarkerManager
    {
        public SpectrumSlaveMarkerManager(SlaveGraphManager manager) : base(manager) { }

        /// <summary>
        /// Each precision is the larger of the base value and the view's value for the popup curve.
        /// </summary>
        public override void GetPrecisions(out int xPrecision, out int yPrecision, SlaveCurve c)
        {
            int x1;
            int x2;
            base.GetPrecisions(out x1, out x2, c);

            int y1;
            int y2;
            manager.View.GetPrecisions(out y1, out y2, curvePopup.GetCurveId());

            xPrecision = System.Math.Max(x1, y1);
            yPrecision = System.Math.Max(x2, y2);
        }

        protected override List<Rectangle> GetAdditionalRectanglesToAvoidOverlap()
        {
            return (manager.Chart as SpectrumSlaveChart).ReallyForbiddenRectanglesExternally;
        }

        public override double GetInitialMarkerPositionWhenEnable(int interactiveIndex)
        {
            var pos = base.GetInitialMarkerPositionWhenEnable(interactiveIndex);

            var scale = manager.AbManager.TickAxis.CurrentScale;
            // A remembered position outside the visible tick range is replaced by the middle of
            // the range. Example: range 0..1000 gives 500.
            if (pos < scale.Min || pos > scale.Max)
                pos = (scale.Min + scale.Max) / 2.0;

            return pos;
        }

        /// <summary>
        /// Updates the offset of every entry with this id; only a real change leads to an update
        /// and a redraw.
        /// </summary>
        public void MarkerSidebandOffsetChanged(System.Guid id, double sidebandOffset)
        {
            bool changed = false;
            for (int i = 0; i < settings.Ids.Count; ++i)
                if (settings.Ids[i] == id && settings.sidebandOffset[i] != sidebandOffset)
                {
                    settings.sidebandOffset[i] = sidebandOffset;
                    changed = true;
                }

            if (!changed)
                return;                     //prevent loop

            Update();                       //update own values
            // Without overlays the labels are drawn on the chart itself, so the whole chart is
            // invalidated.
            if (!UseOverlay)
                manager.Chart.Invalidate(); //needed to make label refresh
        }

        /// <summary>
        /// Hit-tests non-interactive, non-Inspectra markers in list order. The first match is
        /// stored in mouseOverMarker, but the method returns false when its baseFreq is zero or
        /// negative.
        /// </summary>
        public bool MouseOverNonInteractiveMovableMarker(MouseEventArgs e, out SlaveMarker mouseOverMarker)
        {
            mouseOverMarker = null;

            // Converts the mouse position to plot coordinates, the space of the marker points.
            var pos = e.Location - manager.LayoutManager.FrontPlaneOffset;
            bool enableCollapsedMarkers = settings.EnableCollapsedMarkers;

            foreach (SlaveMarker m in markers)
            {
                if (!m.IsInteractive && !m.IsInspectra)
                {
                    var mMouseOverMarker = MouseOverHelp(m, enableCollapsedMarkers, pos);
                    if (mMouseOverMarker != null)
                    {
                        mouseOverMarker = mMouseOverMarker;
                        if (mouseOverMarker.baseFreq <= 0) return false;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A marker is hit when the mouse is within 4 px of its x position and vertically between
        /// p2 and p1. A marker-stack layer may move those points first, and collapsed markers are
        /// skipped when EnableCollapsedMarkers is set.
        /// </summary>
        private SlaveMarker MouseOverHelp(SlaveMarker m, bool enableCollapsedMarkers, Point pos)
        {
            Point p1, p2;
            p1 = m.p1; p2 = m.p2;
            if (markerStackLayer != null)
            {
                int junctionOffset;
                markerStackLayer.ChangeMarkerPoints(m, ref p1, ref p2, out junctionOffset);
            }

            if (!enableCollapsedMarkers || !m.Collapsed)
            {
                if (System.Math.Abs(p1.X - pos.X) < 4 && //match left marker point
                    p1.Y - pos.Y >= 0 && p2.Y - pos.Y <= 0) //between top and bottom
                {
                    return m;
                }
            }
            return null;
        }


        /// <summary>
        /// Returns false when the marker is unknown, when its tick value on the selected record is
        /// unusable, or when it is a sideband with multiplier 0. Otherwise it applies the move and
        /// reports the resulting offset or tick value.
        /// </summary>
        public bool MoveNonInteractiveMarker(Point location, ref SlaveMarker movingMarker, out double newValueOnSelectedRecord)
        {
            newValueOnSelectedRecord = 0;
            var pos = location - manager.LayoutManager.FrontPlaneOffset;

            if (settings.Ids.IndexOf(movingMarker.Id) < 0)
                return false;

            int sel = manager.View.GetSelectedRecord();
            double markerTickValue = manager.View.GetMarkerTickValue(movingMarker.Id, sel);
            // MaxValue, MinValue and NaN are all treated as meaning there is no usable tick value
            // for this marker.
            if (markerTickValue == double.MaxValue || markerTickValue == double.MinValue ||
                double.IsNaN(markerTickValue))
                return false;

            var scale = manager.AbManager.TickAxis.CurrentScale;
            // The mouse x position is turned into a tick value and clamped to the visible range.
            double value = scale.TransformToScale(pos.X);
            //check boundaries
            if (value < scale.Min)
                value = scale.Min;
            else if (value > scale.Max)
                value = scale.Max;

            if (movingMarker.IsSideBand)
            {
                int mult = movingMarker.SidebandMultiplier;
                if (mult == 0)
                    return false;

                // Offset is the distance from the main tick divided by the multiplier. Example:
                // value 120, tick 100 and multiplier 2 give 10; value 80 gives −10, which switches
                // to the mirrored marker with offset 10.
                double val = (value - markerTickValue) / mult;
                if (val < 0)
                {
                    //get marker on other side instead
                    SlaveMarker om = GetSidebandMarkerOnOtherSize(movingMarker);
                    if (om != null)
                    {
                        val *= -1;
                        movingMarker = om;
                    }
                    else
                        val = 0;
                }

                MarkerSidebandOffsetChanged(movingMarker.Id, val);
                newValueOnSelectedRecord = GetSidebandOffsetWithId(movingMarker.Id);
            }
            else
            {
                var valueOnScreen = value;
                if (movingMarker.IsHarmonic)
                {
                    // A harmonic is moved by moving its base. A multiplier above 1 divides: 300
                    // with 3 gives 100. Otherwise the value is multiplied by −multiplier: 50 with
                    // −2 gives 100.
                    int hor = movingMarker.HarmonicMultiplier;
                    if (hor > 1)
                        valueOnScreen = value / hor;
                    else
                        valueOnScreen = value * -hor;
                }

                // The position is kept at 1e-6 or above, so a drag to the left edge cannot reach
                // zero or go below it.
                valueOnScreen = System.Math.Max(1e-6, valueOnScreen); //avoid zero or negative ticks
                MoveMarker(movingMarker.Id, valueOnScreen, true);
                newValueOnSelectedRecord = GetTickFreq(movingMarker.Id);
            }
            return true;
        }

        /// <summary>
        /// Finds the sideband with the same id and the opposite multiplier, searching the list on
        /// the other side of the main marker.
        /// </summary>
        private SlaveMarker GetSidebandMarkerOnOtherSize(SlaveMarker sidebandMarker)
        {
            if (sidebandMarker.SidebandMultiplier > 0)
            {
                return sideBelow.Find(x => (x.Id == sidebandMarker.Id) && (x.SidebandMultiplier == -sidebandMarker.SidebandMultiplier));
            }
            else
            {
                return sideAbove.Find(x => x.Id == sidebandMarker.Id && x.SidebandMultiplier == -sidebandMarker.SidebandMultiplier);
            }
        }

        /// <summary>
        /// Builds a signed offset label. Example: multiplier −3 gives "-3x " followed by the
        /// formatted offset and the unit. Returns an empty string for a NaN offset or a zero
        /// multiplier.
        /// </summary>
        public string GetSidebandTooltip(SlaveMarker marker, int sidebandMultiplier)
        {
            double offset = manager.View.GetSidebandOffset(marker.Id, manager.View.GetSelectedRecord());
            if (double.IsNaN(offset) || sidebandMultiplier == 0)
                return string.Empty;

            string sign = sidebandMultiplier > 0 ? "+" : "-";
            if (System.Math.Abs(sidebandMultiplier) > 1)
                sign += System.Math.Abs(sidebandMultiplier).ToString("0") + "x ";

            string valueAsString = SpectrumSlaveChart.FormatDouble(offset, false);

            string unit = manager.AbManager.TickAxisUnit;
            if(!string.IsNullOrEmpty(unit))
                valueAsString += " " + unit;

            return sign + valueAsString;
        }

        protected override void OnInteractiveMarkerMoved()
        {
            // Only the first interactive marker is reported, and only when its tick value is a
            // number.
            double val = GetInteractiveMarkerTickValue(0);
            if (!double.IsNaN(val))
                manager.View.InteractiveMarkerMoved(val);
        }

    }

}
