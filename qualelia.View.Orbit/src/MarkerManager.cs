/*
 * Keeps two chart markers for an orbit view: their state lives in a MarkerSettings object, and
 * they are drawn on an overlay window sized to the chart. The constructor picks a painter by view
 * mode: XY mode gets dashed axis-parallel lines with crosses, other modes get radial angle lines
 * with grippers and per-curve value diamonds. Every change follows one cycle: CreateSettings
 * copies the settings, the copy is modified, ApplySettings swaps it in and flags the markers for
 * invalidation, and manager.PerformActions acts on the flags. Mouse points are shifted into plane
 * coordinates before the painter hit-tests them against the geometry it computed during the most
 * recent paint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using qualelia.Utility;

namespace qualelia.View.Orbit
{
    class MarkerManager
    {
        /// <summary>
        /// Element name shared by SaveToXml and LoadFromXml, so writing and reading stay matched.
        /// </summary>
        const string cTagName = "MarkerManager";

        readonly Manager manager;
        /// <summary>
        /// Created with empty bounds, so it shows nothing until UpdateBounds sizes it; its Visible
        /// flag is changed only by ApplySettings.
        /// </summary>
        readonly OverlayWindow olwMarkers;

        readonly MarkerPainter painter;

        /// <summary>
        /// Either 0 or 1, and starts at 0. UpdateMarkerWhileDragging sets it to the marker last
        /// dragged, and MoveInteractiveMarkerUpOrDown moves that marker.
        /// </summary>
        int lastUsedMarkerNumber;

        public MarkerManager(Manager manager)
        {
            this.manager = manager;
            this.Settings = new MarkerSettings(manager.View.Mode);

            // Paint below is the overlay's paint callback, so each invalidation of the overlay
            // runs the painter's DoPaint.
            olwMarkers = manager.OlwManager.CreateOverlayWindow(Rectangle.Empty, Paint);
            // Hidden from the start whatever the initial Settings.MarkerVisible holds; only
            // ApplySettings makes it visible.
            olwMarkers.Visible = false;

            // Only XY mode gets the XY painter; Circle and every other mode get the angle painter.
            if (manager.View.Mode == OrbitView.ViewMode.XY)
            {
                painter = new XYMarkerPainter(this);
            }
            else
            {
                painter = new AngleMarkerPainter(this);
            }

            lastUsedMarkerNumber = 0;
        }

        /// <summary>
        /// Closes the overlay window; the null-conditional skips the call if the field was never
        /// set.
        /// </summary>
        public void Dispose()
        {
            olwMarkers?.Close();
        }

        public MarkerSettings Settings { get; private set; }

        public bool IsVisible => olwMarkers.Visible;
        public Rectangle Bounds => olwMarkers.Bounds;

        public void UpdateBounds()
        {
            // Only the chart's size is copied; the overlay's location is always (0,0) in its own
            // coordinate space.
            olwMarkers.Bounds = new Rectangle(new Point(0, 0), manager.Chart.Bounds.Size);
        }

        /// <summary>
        /// For the angle painter this drops the cached value diamonds and grippers, so hit tests
        /// return None until the next paint rebuilds them; for the XY painter it does nothing.
        /// </summary>
        internal void ClearMarkerPainter()
        {
            painter.Clear();
        }

        /// <summary>
        /// Wraps whatever MarkerSettings writes in a single element named by cTagName.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement(cTagName);

            Settings.SaveToXml(xmlOut);

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Static and side-effect free: it returns settings and does not apply them, so the caller
        /// must hand the result to ApplySettings. If the element is missing, the defaults for the
        /// given mode are returned.
        /// </summary>
        public static MarkerSettings LoadFromXml(OrbitView.ViewMode mode, XmlNode xmlIn)
        {
            MarkerSettings markerSettings = new MarkerSettings(mode);

            xmlIn = xmlIn[cTagName];
            if (xmlIn == null)
                return markerSettings;

            markerSettings.LoadFromXml(xmlIn);
            return markerSettings;
        }



        /// <summary>
        /// Returns a clone, so callers can edit the result freely; the live Settings change only
        /// when the edited copy goes through ApplySettings.
        /// </summary>
        public MarkerSettings CreateSettings()
        {
            return Settings.Clone();
        }

        /// <summary>
        /// Returns early when the new settings match, leaving actions untouched. Otherwise it
        /// updates overlay visibility, stores a clone so later edits to ms do not reach the live
        /// settings, refreshes the marker button only when visibility flips, notifies the legend,
        /// and requests a repaint through actions.
        /// </summary>
        public void ApplySettings(MarkerSettings ms, SettingsActions actions)
        {
            if (Settings.EqualsNotOverride(ms))
                return;

            // Must be computed before Settings is replaced, because afterwards both sides would
            // read the same value.
            bool bMarkersDisplayChanged = (Settings.MarkerVisible != ms.MarkerVisible);

            olwMarkers.Visible = ms.MarkerVisible;
            Settings = ms.Clone();

            if (bMarkersDisplayChanged)
                manager.View.UpdateMarkerButton();

            manager.AdditionalLegend.MarkersUpdated();

            // The repaint is deferred: the caller runs manager.PerformActions(actions) to carry it
            // out.
            actions.invalidateMarkers = true;
        }

        public void InvalidateMarkers()
        {
            olwMarkers.Invalidate();
        }

        void Paint(object sender, PaintEventArgs e)
        {
            // Forwards the clip rectangle from the paint event; DoPaint sets its own clip to the
            // plane area while drawing.
            painter.DoPaint(e.Graphics, e.ClipRectangle);
        }




        /// <summary>
        /// Does nothing in Circle mode. Otherwise it places marker 1 at the quarter point and
        /// marker 2 at the three-quarter point of both current scales, replacing any previous
        /// positions.
        /// </summary>
        public void CenterXYMarkers()
        {
            if (manager.View.Mode == OrbitView.ViewMode.Circle)
                return;

            double xMax = manager.AbManager.MainAxis.CurrentScale.Max;
            double xMin = manager.AbManager.MainAxis.CurrentScale.Min;

            // Example: an X scale from 0 to 100 gives 25 and 75; a Y scale from -10 to 10 gives -5
            // and 5.
            double xPosition1 = xMin + (xMax - xMin) / 4.0;
            double xPosition2 = xMin + (xMax - xMin) / 4.0 * 3.0;

            double yMax = manager.AcManager.MainAxis.CurrentScale.Max;
            double yMin = manager.AcManager.MainAxis.CurrentScale.Min;

            double yPosition1 = yMin + (yMax - yMin) / 4.0;
            double yPosition2 = yMin + (yMax - yMin) / 4.0 * 3.0;

            MarkerSettings msNew = CreateSettings();

            msNew.MarkerPosition1 = new XYMarkerPosition(xPosition1, yPosition1);
            msNew.MarkerPosition2 = new XYMarkerPosition(xPosition2, yPosition2);

            // The same three-step cycle (new actions, ApplySettings, PerformActions) is used by
            // every method that changes markers.
            SettingsActions action = new SettingsActions(false);
            ApplySettings(msNew, action);
            manager.PerformActions(action);
        }

        /// <summary>
        /// Moves the marker named by lastUsedMarkerNumber. stepMode 0 moves it by fixed angular
        /// steps, stepMode 1 snaps it to data points of the first circle curve, and any other value
        /// returns without change. It also returns early unless both angle positions exist.
        /// </summary>
        public void MoveInteractiveMarkerUpOrDown(bool bClockWise, int amountOfSteps, int stepMode)
        {
            MarkerSettings msNew = CreateSettings();
            // only move if angle markers are present
            if (msNew.AngleMarkerPosition1 == null || msNew.AngleMarkerPosition2 == null)
                return;
            if (stepMode == 0)
            {
                //step rate is fixed to 40 steps per loop
                double valueChange = amountOfSteps * ((2 * Math.PI) / 40.0);
                // Clockwise is the negative direction. Example: 3 steps are 3 × 2π/40 ≈ 0.471 rad
                // (27°), and clockwise subtracts that amount.
                double valueDirection = bClockWise ? -1 : 1;

                AngleMarkerPosition markerPos = lastUsedMarkerNumber == 0 ? msNew.AngleMarkerPosition1 : msNew.AngleMarkerPosition2;
                double newPosition = markerPos.Angle + valueChange * valueDirection;

                // A single 2π correction brings the angle back into range. Example: 0.1 minus one
                // clockwise step of 0.157 gives -0.057, which wraps to about 6.226.
                if (newPosition < 0)
                    newPosition += (2 * Math.PI);
                else if (newPosition > (2 * Math.PI))
                    newPosition -= (2 * Math.PI);

                if (lastUsedMarkerNumber == 0)
                    msNew.AngleMarkerPosition1.Angle = newPosition;
                else
                    msNew.AngleMarkerPosition2.Angle = newPosition;
            }
            else if (stepMode == 1)
            {
                // Fix to data points in first (only) circle scale
                ItemCircleCurve cuf = manager.AcManager.FirstCircleCurve;
                // Without a circle curve the copy is left unchanged but still passed to
                // ApplySettings below.
                if (cuf != null)
                {
                    //real steps until we reach next data point
                    AngleMarkerPosition markerPos = lastUsedMarkerNumber == 0 ? msNew.AngleMarkerPosition1 : msNew.AngleMarkerPosition2;
                    // The direction flag is inverted, so counterclockwise asks the curve for the
                    // next value and clockwise for the previous one, stepping amountOfSteps data
                    // points.
                    double newPosition = cuf.GetNextOrPreviousValueAngle(!bClockWise, markerPos.Angle, amountOfSteps);

                    if (lastUsedMarkerNumber == 0)
                        msNew.AngleMarkerPosition1.Angle = newPosition;
                    else
                        msNew.AngleMarkerPosition2.Angle = newPosition;
                }
            }
            else
                return;

            SettingsActions action = new SettingsActions(false);
            ApplySettings(msNew, action);
            manager.PerformActions(action);
        }

        public MarkerDraggingType IsDraggingPossible(Point p)
        {
            // Subtracting the front plane offset undoes the translation DoPaint applies, so p is
            // in the same plane coordinates as the painter's cached geometry.
            p.Offset(-manager.LayoutManager.FrontPlaneOffset.Width, -manager.LayoutManager.FrontPlaneOffset.Height);
            // In vertical layout the painters draw with swapped coordinates, so X and Y are
            // swapped back before hit-testing.
            if (manager.LayoutManager.BaseAlign == Orientation.Vertical)
                p = new Point(p.Y, p.X);
            // The result depends on geometry from the last paint; until a paint has run, both
            // painters return None.
            return painter.IsDraggingPossible(p);
        }

        public void UpdateMarkerWhileDragging(Point p, MarkerDraggingType draggingType)
        {
            // None leaves both the settings and lastUsedMarkerNumber untouched.
            if (draggingType == MarkerDraggingType.None)
                return;
            // Same coordinate conversion as in IsDraggingPossible, so the hit test and the drag
            // agree on where p lies.
            p.Offset(-manager.LayoutManager.FrontPlaneOffset.Width, -manager.LayoutManager.FrontPlaneOffset.Height);
            if (manager.LayoutManager.BaseAlign == Orientation.Vertical)
                p = new Point(p.Y, p.X);

            ScaleDouble xScale = manager.AbManager.MainAxis.CurrentScale;
            ScaleDouble yScale = manager.AcManager.MainAxis.CurrentScale;
            MarkerSettings ms = CreateSettings();

            // GetMarkerNr gives 0 or 1 for any type other than None, so at most one of the two
            // branches runs.
            if (IsMarkerDraggingType(draggingType, 0))
            {
                DragMarker(ms.MarkerPosition1, ms.MarkerPosition2, xScale, yScale, p, draggingType);
                lastUsedMarkerNumber = 0;
            }
            if (IsMarkerDraggingType(draggingType, 1))
            {
                DragMarker(ms.MarkerPosition2, ms.MarkerPosition1, xScale, yScale, p, draggingType);
                lastUsedMarkerNumber = 1;
            }

            SettingsActions actions = new SettingsActions(false);
            ApplySettings(ms, actions);
            manager.PerformActions(actions);
        }

        /// <summary>
        /// Updates pA from the drag point; pB is the other marker. Holding exactly Shift while
        /// dragging an angle marker rotates pB by the same angle delta, so the spacing between them
        /// is kept. Example: pA moves from 1.0 to 1.3 rad, so pB moves by 0.3.
        /// </summary>
        private static void DragMarker(MarkerPosition pA, MarkerPosition pB, ScaleDouble xScale, ScaleDouble yScale, Point p, MarkerDraggingType draggingType)
        {
            // Stays 0 for XY positions; it is only read in the angle branch, where it holds pA's
            // angle before the update.
            double val = 0;
            if (pA is AngleMarkerPosition pAA)
                val = pAA.Angle;
            pA.UpdateDuringDragging(xScale, yScale, p, draggingType);
            if ((pA is AngleMarkerPosition pAPlaneAngle) && Control.ModifierKeys == Keys.Shift)
            {
                double deltaAngle = pAPlaneAngle.Angle - val;
                if (pB is AngleMarkerPosition pBPlaneAngle)
                    pBPlaneAngle.Move(deltaAngle);
            }
        }

        static bool IsMarkerDraggingType(MarkerDraggingType draggingType, int nr)
        {
            if (draggingType == MarkerDraggingType.None)
                return false;
            return (GetMarkerNr(draggingType) == nr);
        }

        /// <summary>
        /// Returns -1 for None and 0 for the four types ending in 1; every other value, such as
        /// Angle2, X2, Y2 or XY2, maps to 1.
        /// </summary>
        public static int GetMarkerNr(MarkerDraggingType dt)
        {
            if (dt == MarkerDraggingType.None)
                return -1;
            if (dt == MarkerDraggingType.Angle1 ||
               dt == MarkerDraggingType.X1 ||
               dt == MarkerDraggingType.Y1 ||
               dt == MarkerDraggingType.XY1)
                return 0;
            else
                return 1;
        }

        /// <summary>
        /// Returns 0 while markers are hidden. For XY markers it gives the Euclidean distance in
        /// value units, for example (0,0) and (3,4) give 5. For angle markers it gives the signed
        /// radian difference, angle2 minus angle1, without wrapping.
        /// </summary>
        public double GetDistanceBetweenMarkers()
        {
            if (!Settings.MarkerVisible)
                return 0;

            if (Settings.XYMarkerPosition1 != null) //XY marker
                return ((Math.Sqrt(Math.Pow((Settings.XYMarkerPosition1.X - Settings.XYMarkerPosition2.X), 2) +
                           Math.Pow((Settings.XYMarkerPosition1.Y - Settings.XYMarkerPosition2.Y), 2))));
            else                                        //Angle marker
                return (Settings.AngleMarkerPosition2.Angle - Settings.AngleMarkerPosition1.Angle);
        }
        /// <summary>
        /// Returns 0 while markers are hidden. For XY markers it gives the difference of the two
        /// distances from the origin, for example (3,4) → 5 and (6,8) → 10 give 5. For angle
        /// markers it gives the difference of the first circle curve's scale values at the two
        /// angles, or 0 when no such curve exists.
        /// </summary>
        public double GetValueDifferenceAtMarkers()
        {
            if (!Settings.MarkerVisible)
                return 0;

            if (Settings.XYMarkerPosition1 != null) //XY marker
            {
                double d1 = Math.Sqrt(Math.Pow(Settings.XYMarkerPosition2.X, 2) + Math.Pow(Settings.XYMarkerPosition2.Y, 2));
                double d0 = Math.Sqrt(Math.Pow(Settings.XYMarkerPosition1.X, 2) + Math.Pow(Settings.XYMarkerPosition1.Y, 2));
                return d1 - d0;
            }
            else                                        //Angle marker
            {
                // Converts the marker angle to the curve's scale angle by subtracting π/2 and
                // OffsetAngle converted from degrees. For example, an OffsetAngle of 90 subtracts
                // π in total.
                double val1 = manager.AcManager.FirstCircleCurve?.GetScaleValue(Settings.AngleMarkerPosition1.Angle - Math.PI / 2.0 - manager.LayoutManager.OffsetAngle / 180.0 * Math.PI) ?? 0.0;
                double val2 = manager.AcManager.FirstCircleCurve?.GetScaleValue(Settings.AngleMarkerPosition2.Angle - Math.PI / 2.0 - manager.LayoutManager.OffsetAngle / 180.0 * Math.PI) ?? 0.0;
                return val2 - val1;
            }
        }
        /// <summary>
        /// Returns the angle from marker 1 to marker 2 in degrees, negated for clockwise painting
        /// and wrapped into (-180, 180]. Example: 10° and 350° give 340, which becomes -20; in
        /// clockwise mode -340 becomes 20. It returns 0 when either angle position is missing.
        /// </summary>
        public double GetAngleDifferenceAtMarkers()
        {
            if (!Settings.MarkerVisible)
                return 0;

            if (Settings.AngleMarkerPosition1 != null && Settings.AngleMarkerPosition2 != null)
            {
                double dAngle = (Settings.AngleMarkerPosition2.Angle - Settings.AngleMarkerPosition1.Angle) * 180.0 / Math.PI;
                if (manager.LayoutManager.PaintDirectionForCircleMode == PaintDirection.Clockwise)
                    dAngle = -dAngle;
                if (dAngle > 180)
                    dAngle = dAngle - 360;
                else if (dAngle <= -180)
                    dAngle = dAngle + 360;
                return dAngle;
            }
            else
                return 0;
        }

        #region painting classes
        /// <summary>
        /// Base painter: DoPaint recomputes geometry and then calls the subclass drawing steps
        /// inside a plane-aligned transform and clip. The cached geometry also backs
        /// IsDraggingPossible.
        /// </summary>
        abstract class MarkerPainter
        {
            protected MarkerManager markerManager;
            /// <summary>
            /// Hit tolerance: a point within this many pixels of a line or crossing counts as a
            /// grab.
            /// </summary>
            protected const int DragDistance = 4; // pixels

            protected MarkerPainter(MarkerManager markerManager)
            {
                this.markerManager = markerManager;
            }

            // do the calculation in the paint functions, as they consume the least CPU power
            protected abstract void CalculateMarkerPixels();
            protected abstract void CalculateMarkerValuePixels();
            protected abstract void DrawMarkerValues(Graphics gfx);
            protected abstract void DrawLines(Graphics gfx);

            protected Manager Manager => markerManager.manager;

            /// <summary>
            /// Euclidean pixel distance truncated to int. For example, an offset of (2,3) gives √13
            /// ≈ 3.6, which truncates to 3.
            /// </summary>
            protected int GetDraggingDistance(Point p, int x, int y)
            {
                return (int)Math.Sqrt(Math.Pow(p.X - x, 2) + Math.Pow(p.Y - y, 2));
            }
            /// <summary>
            /// Distance along a single axis, used to grab a single marker line.
            /// </summary>
            protected int GetDraggingDistance(int a, int b)
            {
                return Math.Abs(a - b);
            }

            /// <summary>
            /// Geometry is calculated first because DrawLines and DrawMarkerValues only read the
            /// cached fields. The translation moves the origin to the plane's corner, and the clip,
            /// which is set after the transform, therefore covers exactly the plane. Both are
            /// restored at the end, so the caller's Graphics state is left as it was.
            /// </summary>
            public virtual void DoPaint(Graphics gfx, Rectangle r)
            {
                CalculateMarkerPixels();
                CalculateMarkerValuePixels();

                Size frontPlaneOffset = Manager.LayoutManager.FrontPlaneOffset;
                Size planeSize = Manager.LayoutManager.PlaneSize;

                // Captured before any change so they can be restored after drawing.
                Region originalRegion = gfx.Clip;
                Matrix originalTransform = gfx.Transform;

                Matrix newTransform = originalTransform.Clone();
                newTransform.Translate(frontPlaneOffset.Width, frontPlaneOffset.Height);
                gfx.Transform = newTransform;
                gfx.Clip = new Region(new Rectangle(Point.Empty, planeSize));

                DrawLines(gfx);
                DrawMarkerValues(gfx);

                gfx.Clip = originalRegion;
                gfx.Transform = originalTransform;
            }

            internal abstract MarkerDraggingType IsDraggingPossible(Point p);
            internal abstract void Clear();
        }

        /// <summary>
        /// Draws each marker as one dashed line parallel to each axis, plus a black 20-pixel cross
        /// where a marker's two lines meet.
        /// </summary>
        class XYMarkerPainter : MarkerPainter
        {
            /// <summary>
            /// Null until the first CalculateMarkerPixels; DrawLines and IsDraggingPossible both do
            /// nothing while any of them is null.
            /// </summary>
            private XYMarkerLine X1, X2, Y1, Y2;

            public XYMarkerPainter(MarkerManager markerManager)
                : base(markerManager)
            {
            }

            internal override void Clear()
            {

            }

            /// <summary>
            /// Each X line sits at a marker's x pixel and spans the full y pixel range of the
            /// scale; each Y line sits at the marker's y pixel and spans the full x range.
            /// </summary>
            protected override void CalculateMarkerPixels()
            {
                ScaleDouble xScale = Manager.AbManager.MainAxis.CurrentScale;
                ScaleDouble yScale = Manager.AcManager.MainAxis.CurrentScale;

                int xMin = xScale.TransformToPixel(xScale.Min);
                int xMax = xScale.TransformToPixel(xScale.Max);
                int yMin = yScale.TransformToPixel(yScale.Min);
                int yMax = yScale.TransformToPixel(yScale.Max);

                int x1 = xScale.TransformToPixel(markerManager.Settings.XYMarkerPosition1.X);
                int y1 = yScale.TransformToPixel(markerManager.Settings.XYMarkerPosition1.Y);

                int x2 = xScale.TransformToPixel(markerManager.Settings.XYMarkerPosition2.X);
                int y2 = yScale.TransformToPixel(markerManager.Settings.XYMarkerPosition2.Y);

                // x1 and x2 are the x values of the linescreen
                // y1 and y2 are the y values of the angle circles
                X1 = new XYMarkerLine(x1, yMin, yMax);
                X2 = new XYMarkerLine(x2, yMin, yMax);
                Y1 = new XYMarkerLine(y1, xMin, xMax);
                Y2 = new XYMarkerLine(y2, xMin, xMax);
            }

            protected override void CalculateMarkerValuePixels()
            {
                // in XY doesn't exist
            }

            /// <summary>
            /// With horizontal base alignment the X lines are drawn vertical (bHor passed as false)
            /// and the Y lines horizontal; in vertical layout both roles and the cross coordinates
            /// are swapped.
            /// </summary>
            protected override void DrawLines(Graphics gfx)
            {
                if (X1 == null || X2 == null || Y1 == null || Y2 == null)
                    return;
                bool bHor = Manager.LayoutManager.BaseAlign == Orientation.Horizontal;

                // XYMarkerLine.Paint sets a dashed style and then restores the previous one, so
                // the pen returned here ends up in its original style.
                Pen p = Manager.ResManager.ManagedPen(Color.Red, 1);
                Pen black = Manager.ResManager.ManagedPen(Color.Black, 1);
                
                // X'1
                X1.Paint(gfx, p, !bHor);
                // X'2
                X2.Paint(gfx, p, !bHor);
                // Y'1
                Y1.Paint(gfx, p, bHor);
                // Y'2
                Y2.Paint(gfx, p, bHor);

                // Draw middle for both X'
                if (bHor)
                {
                    gfx.DrawLine(black, new Point(X1.Px - 20, Y1.Px), new Point(X1.Px + 20, Y1.Px));
                    gfx.DrawLine(black, new Point(X1.Px, Y1.Px - 20), new Point(X1.Px, Y1.Px + 20));

                    gfx.DrawLine(black, new Point(X2.Px - 20, Y2.Px), new Point(X2.Px + 20, Y2.Px));
                    gfx.DrawLine(black, new Point(X2.Px, Y2.Px - 20), new Point(X2.Px, Y2.Px + 20));
                }
                else
                {
                    gfx.DrawLine(black, new Point(Y1.Px, X1.Px - 20), new Point(Y1.Px, X1.Px + 20));
                    gfx.DrawLine(black, new Point(Y1.Px - 20, X1.Px), new Point(Y1.Px + 20, X1.Px));

                    gfx.DrawLine(black, new Point(Y2.Px, X2.Px - 20), new Point(Y2.Px, X2.Px + 20));
                    gfx.DrawLine(black, new Point(Y2.Px - 20, X2.Px), new Point(Y2.Px + 20, X2.Px));
                }
            }

            protected override void DrawMarkerValues(Graphics gfx)
            {
                // in XY doesn't exist
            }

            /// <summary>
            /// Px is the fixed coordinate of the line, and StartPx to EndPx is its extent along the
            /// other axis.
            /// </summary>
            class XYMarkerLine
            {
                public int Px;
                public int StartPx;
                public int EndPx;

                public XYMarkerLine(int px, int startPx, int endPx)
                {
                    Px = px;
                    StartPx = startPx;
                    EndPx = endPx;
                }

                /// <summary>
                /// When bHor is true, a horizontal line is drawn at y = Px; otherwise a vertical
                /// line is drawn at x = Px.
                /// </summary>
                public void Paint(Graphics g, Pen p, bool bHor)
                {
                    DashStyle oldStyle = p.DashStyle;
                    p.DashStyle = DashStyle.Dash;

                    if (bHor)
                        g.DrawLine(p, new Point(StartPx, Px), new Point(EndPx, Px));
                    else
                        g.DrawLine(p, new Point(Px, StartPx), new Point(Px, EndPx));

                    p.DashStyle = oldStyle;
                }
            }

            /// <summary>
            /// Crossing points are checked first, and when both lie within DragDistance the nearer
            /// one wins, with ties going to marker 1. After that, single lines are tried in the
            /// order X1, X2, Y1, Y2. Example: with p = (103,50), X1 at 100 and its crossing far
            /// away, |103 − 100| = 3 ≤ 4, so X1 is returned.
            /// </summary>
            internal override MarkerDraggingType IsDraggingPossible(Point p)
            {
                if (X1 == null || Y1 == null || X2 == null || Y2 == null)
                    return MarkerDraggingType.None;

                int distance1, distance2;
                distance1 = GetDraggingDistance(p, X1.Px, Y1.Px);
                distance2 = GetDraggingDistance(p, X2.Px, Y2.Px);

                if (distance1 <= DragDistance || distance2 <= DragDistance)
                {
                    if (distance1 <= distance2)
                        return MarkerDraggingType.XY1;
                    else
                        return MarkerDraggingType.XY2;
                }

                if (GetDraggingDistance(p.X, X1.Px) <= DragDistance)
                    return MarkerDraggingType.X1;
                if (GetDraggingDistance(p.X, X2.Px) <= DragDistance)
                    return MarkerDraggingType.X2;
                if (GetDraggingDistance(p.Y, Y1.Px) <= DragDistance)
                    return MarkerDraggingType.Y1;
                if (GetDraggingDistance(p.Y, Y2.Px) <= DragDistance)
                    return MarkerDraggingType.Y2;

                return MarkerDraggingType.None;
            }
        }

        /// <summary>
        /// Draws each marker as a dashed radial line from the minimum to the maximum circle value,
        /// a filled gripper near its outer end, and a diamond on each circle curve where that
        /// curve's value lies along the marker angle.
        /// </summary>
        class AngleMarkerPainter : MarkerPainter
        {
            public AngleMarkerPainter(MarkerManager markerManager) : base(markerManager)
            {

            }

            internal override void Clear()
            {
                // Clearing the grippers makes IsDraggingPossible return None until the next paint
                // rebuilds them.
                markerValues1.Clear();
                markerValues2.Clear();
                grippers1.Reset();
                grippers2.Reset();
            }

            /// <summary>
            /// Zero-length lines exist before the first calculation, and they are kept if a later
            /// calculation returns early because a position is missing.
            /// </summary>
            private AngleMarkerLine X1 = new AngleMarkerLine(0, 0, 0, 0);
            private AngleMarkerLine X2 = new AngleMarkerLine(0, 0, 0, 0);

            /// <summary>
            /// Gripper length in pixels along the line; its square is also the minimum squared line
            /// length for a gripper to be built.
            /// </summary>
            const int GripperHeight = 11;
            const int GripperWidth = 3;
            const int markerValueSize = 3;
            /// <summary>
            /// Filled in DrawLines and used by IsDraggingPossible to detect a grab.
            /// </summary>
            private readonly GraphicsPath grippers1 = new GraphicsPath();  // only to know where to click
            private readonly GraphicsPath grippers2 = new GraphicsPath();

            protected override void CalculateMarkerPixels()
            {
                // Both angle positions are needed; otherwise the previous lines and grippers stay
                // as they were.
                if (markerManager.Settings.AngleMarkerPosition1 == null || markerManager.Settings.AngleMarkerPosition2 == null)
                    return;

                // max angle to be drawn
                ScaleDouble xScale = Manager.AbManager.MainAxis.CurrentScale;
                ScaleDouble yScale = Manager.AcManager.MainAxis.CurrentScale; // x and y are reversed!

                // marker angles
                double angle1 = markerManager.Settings.AngleMarkerPosition1.Angle;
                double angle2 = markerManager.Settings.AngleMarkerPosition2.Angle;

                // calculate angle on screen and between 0-2PI
                double ratio = Math.Abs(yScale.GetPixelRatio() / xScale.GetPixelRatio());
                // Maps the value-space angle to the screen angle when the two axes have different
                // pixel scales. Math.Atan only returns values in (−π/2, π/2), so the steps below
                // restore the quadrant. Example with ratio 1 and angle1 = 2.5: atan(tan 2.5) =
                // −0.64, plus 2π gives 5.64; since 2.5 lies between π/2 and 3π/2 and 5.64 > 3π/2,
                // π is subtracted, giving 2.50.
                double angle1_onscreen = Math.Atan(Math.Tan(angle1) * ratio);
                if (angle1_onscreen < 0) angle1_onscreen += 2.0 * Math.PI;

                if ((angle1 > Math.PI / 2.0) && (angle1 < 3.0 * Math.PI / 2.0))
                {
                    if ((angle1_onscreen < Math.PI / 2.0) || (angle1_onscreen > 3.0 * Math.PI / 2.0))
                    {
                        angle1_onscreen -= Math.PI;
                    }
                }
                // Needed again because subtracting π can make the angle negative.
                if (angle1_onscreen < 0) angle1_onscreen += 2.0 * Math.PI;

                // Same quadrant restoration as for marker 1, applied to angle2.
                double angle2_onscreen = Math.Atan(Math.Tan(angle2) * ratio);
                if (angle2_onscreen < 0) angle2_onscreen += 2.0 * Math.PI;

                if ((angle2 > Math.PI / 2.0) && (angle2 < 3.0 * Math.PI / 2.0))
                {
                    if ((angle2_onscreen < Math.PI / 2.0) || (angle2_onscreen > 3.0 * Math.PI / 2.0))
                    {
                        angle2_onscreen -= Math.PI;
                    }
                }
                if (angle2_onscreen < 0) angle2_onscreen += 2.0 * Math.PI;

                // calculate max and min values
                double offset = Manager.AcManager.MainAxis.CenterValueToUse;
                double min = Manager.AcManager.MainAxis.MinCircleValueToUse;
                double max = Manager.AcManager.MainAxis.MaxCircleValueToUse;

                double tmp_min = (min - offset);
                double tmp_max = (max - offset);

                // Polar to Cartesian in value units: the x part uses the AbManager scale, and the
                // y part the AcManager scale.
                double min_val_x1 = tmp_min * Math.Cos(angle1);
                double min_val_y1 = tmp_min * Math.Sin(angle1);

                double min_val_x2 = tmp_min * Math.Cos(angle2);
                double min_val_y2 = tmp_min * Math.Sin(angle2);

                double max_val_x1 = tmp_max * Math.Cos(angle1);
                double max_val_y1 = tmp_max * Math.Sin(angle1);

                double max_val_x2 = tmp_max * Math.Cos(angle2);
                double max_val_y2 = tmp_max * Math.Sin(angle2);

                // x and y are reversed!
                // transform to pixels
                double x_min_px_x1 = xScale.TransformToContinuousPixel(min_val_x1);
                double x_min_py_y1 = yScale.TransformToContinuousPixel(min_val_y1);
                double x_max_px_x1 = xScale.TransformToContinuousPixel(max_val_x1);
                double x_max_py_y1 = yScale.TransformToContinuousPixel(max_val_y1);

                double x_min_px_x2 = xScale.TransformToContinuousPixel(min_val_x2);
                double x_min_py_y2 = yScale.TransformToContinuousPixel(min_val_y2);
                double x_max_px_x2 = xScale.TransformToContinuousPixel(max_val_x2);
                double x_max_py_y2 = yScale.TransformToContinuousPixel(max_val_y2);


                // gripper 1
                double gripRadius = 1.5;
                const double gripRadiusToSquare = GripperHeight * GripperHeight;
                grippers1.Reset();

                // Check to prevent the trapezium from degenerating to a circle. Happens when the angle marker grips are very near each other.
                if ((Math.Pow(x_min_px_x1 - x_max_px_x1, 2) + Math.Pow(x_min_py_y1 - x_max_py_y1, 2)) > gripRadiusToSquare)
                {
                    // midx/midy is the point GripperHeight pixels back from the outer end along
                    // the screen angle. deltax/deltay is a 1.5-pixel offset perpendicular to that
                    // direction (their dot product is zero), so the four points form an 11 × 3
                    // pixel quadrilateral.
                    double midx = x_max_px_x1 - Math.Cos(angle1_onscreen) * GripperHeight;
                    double midy = x_max_py_y1 + Math.Sin(angle1_onscreen) * GripperHeight;
                    double deltax = Math.Sin(angle1_onscreen) * gripRadius;
                    double deltay = Math.Cos(angle1_onscreen) * gripRadius;

                    PointF[] tmp = new PointF[4];
                    tmp[0] = new PointF((float)(midx - deltax), (float)(midy - deltay));
                    tmp[1] = new PointF((float)(midx + deltax), (float)(midy + deltay));
                    tmp[2] = new PointF((float)(x_max_px_x1 + deltax), (float)(x_max_py_y1 + deltay));
                    tmp[3] = new PointF((float)(x_max_px_x1 - deltax), (float)(x_max_py_y1 - deltay));
                    // Closing the figure makes FillPath and IsVisible treat the quadrilateral as
                    // an area.
                    grippers1.AddLines(tmp);
                    grippers1.CloseFigure();
                }



                // gripper 2
                grippers2.Reset();
                // Check to prevent the trapezium from degenerating to a circle. Happens when the angle marker grips are very near each other.
                if ((Math.Pow(x_min_px_x2 - x_max_px_x2, 2) + Math.Pow(x_min_py_y2 - x_max_py_y2, 2)) > gripRadiusToSquare)
                {
                    // Same gripper construction as for marker 1, using angle2_onscreen and marker
                    // 2's outer end.
                    double midx = x_max_px_x2 - Math.Cos(angle2_onscreen) * GripperHeight;
                    double midy = x_max_py_y2 + Math.Sin(angle2_onscreen) * GripperHeight;
                    double deltax = Math.Sin(angle2_onscreen) * gripRadius;
                    double deltay = Math.Cos(angle2_onscreen) * gripRadius;

                    PointF[] tmp = new PointF[4];
                    tmp[0] = new PointF((float)(midx - deltax), (float)(midy - deltay));
                    tmp[1] = new PointF((float)(midx + deltax), (float)(midy + deltay));
                    tmp[2] = new PointF((float)(x_max_px_x2 + deltax), (float)(x_max_py_y2 + deltay));
                    tmp[3] = new PointF((float)(x_max_px_x2 - deltax), (float)(x_max_py_y2 - deltay));
                    grippers2.AddLines(tmp);
                    grippers2.CloseFigure();
                }

                // fit coordinates in view if necessary

                // marker 1
                // scale in pixels relevant?
                if (CheckScaleRange(xScale, yScale, ref min_val_x1, ref min_val_y1, ref max_val_x1, ref max_val_y1))
                {
                    // Runs only when CheckScaleRange moved an endpoint; the grippers above were
                    // already built from the unclipped outer end.
                    x_min_px_x1 = xScale.TransformToContinuousPixel(min_val_x1);
                    x_min_py_y1 = yScale.TransformToContinuousPixel(min_val_y1);
                    x_max_px_x1 = xScale.TransformToContinuousPixel(max_val_x1);
                    x_max_py_y1 = yScale.TransformToContinuousPixel(max_val_y1);
                }

                X1 = new AngleMarkerLine(x_min_px_x1, x_min_py_y1, x_max_px_x1, x_max_py_y1);

                // marker 2
                // scale in pixels relevant?
                if (CheckScaleRange(xScale, yScale, ref min_val_x2, ref min_val_y2, ref max_val_x2, ref max_val_y2))
                {
                    // Same recomputation for marker 2 after clipping.
                    x_min_px_x2 = xScale.TransformToContinuousPixel(min_val_x2);
                    x_min_py_y2 = yScale.TransformToContinuousPixel(min_val_y2);
                    x_max_px_x2 = xScale.TransformToContinuousPixel(max_val_x2);
                    x_max_py_y2 = yScale.TransformToContinuousPixel(max_val_y2);
                }

                X2 = new AngleMarkerLine(x_min_px_x2, x_min_py_y2, x_max_px_x2, x_max_py_y2);
            }

            /// <summary>
            /// Clamps both endpoints into the scales' min/max box by sliding them along the line
            /// through them, with slope a, updating the ref values. Example: (0,0) to (20,10) with
            /// an x maximum of 10 gives a = 0.5, and x2 becomes 10 with y2 = 5; the method then
            /// returns true.
            /// </summary>
            private static bool CheckScaleRange(ScaleDouble xScale, ScaleDouble yScale, ref double x1, ref double y1, ref double x2, ref double y2)
            {
                bool coordinatesChanged = false;
                // Purely horizontal or vertical segments are returned unchanged; the plane clip
                // set in DoPaint still limits what gets drawn.
                if ((x2 - x1) == 0 || (y2 - y1) == 0)//to avoid division by 0 (which shouuldn't happen anyway)
                    return false;

                double a = (y2 - y1) / (x2 - x1);

                // x position 1
                if (x1 < xScale.Min)
                {
                    x1 = xScale.Min;
                    y1 = a * (x1 - x2) + y2;
                    coordinatesChanged = true;
                }
                else if (x1 > xScale.Max)
                {
                    x1 = xScale.Max;
                    y1 = a * (x1 - x2) + y2;
                    coordinatesChanged = true;
                }

                // y position 1
                if (y1 < yScale.Min)
                {
                    y1 = yScale.Min;
                    x1 = (y1 - y2) / a + x2;
                    coordinatesChanged = true;
                }
                else if (y1 > yScale.Max)
                {
                    y1 = yScale.Max;
                    x1 = (y1 - y2) / a + x2;
                    coordinatesChanged = true;
                }

                // x position 2
                if (x2 < xScale.Min)
                {
                    x2 = xScale.Min;
                    y2 = a * (x2 - x1) + y1;
                    coordinatesChanged = true;
                }
                else if (x2 > xScale.Max)
                {
                    x2 = xScale.Max;
                    y2 = a * (x2 - x1) + y1;
                    coordinatesChanged = true;
                }

                // y position 2
                if (y2 < yScale.Min)
                {
                    y2 = yScale.Min;
                    x2 = (y2 - y1) / a + x1;
                    coordinatesChanged = true;
                }
                else if (y2 > yScale.Max)
                {
                    y2 = yScale.Max;
                    x2 = (y2 - y1) / a + x1;
                    coordinatesChanged = true;
                }

                return coordinatesChanged;
            }

            /// <summary>
            /// Each list holds one entry per index of AcManager.Curves, with null where nothing is
            /// drawn for that curve.
            /// </summary>
            readonly List<GraphicsPath> markerValues1 = new List<GraphicsPath>();
            readonly List<GraphicsPath> markerValues2 = new List<GraphicsPath>();

            /// <summary>
            /// Rebuilt on every paint, so curve additions and marker moves show up on the next
            /// repaint.
            /// </summary>
            protected override void CalculateMarkerValuePixels()
            {
                markerValues1.Clear();
                markerValues2.Clear();

                ScaleDouble xScale = Manager.AbManager.MainAxis.CurrentScale;
                ScaleDouble yScale = Manager.AcManager.MainAxis.CurrentScale;

                double offset = Manager.AcManager.MainAxis.CenterValueToUse;

                // calculate for each curve a grip
                foreach (ItemCurve curve in Manager.AcManager.Curves)
                {
                    // A null is added to both lists so that list indexes keep matching
                    // AcManager.Curves.
                    if (!(curve is ItemCircleCurve cCurve))
                    {
                        markerValues1.Add(null);
                        markerValues2.Add(null);
                        continue;
                    }

                    double angle1 = markerManager.Settings.AngleMarkerPosition1.Angle;
                    double angle2 = markerManager.Settings.AngleMarkerPosition2.Angle;
                    double scaleAngle1, scaleAngle2;
                    
                    // Converts the marker angle to the curve's scale angle for the painting
                    // direction. With an offset of 0 and angle π, counterclockwise gives π/2 and
                    // clockwise gives −π/2.
                    if (Manager.LayoutManager.PaintDirectionForCircleMode == PaintDirection.CounterClockWise)
                    {
                        scaleAngle1 = angle1 - Math.PI / 2.0 - (Manager.LayoutManager.OffsetAngle / 180.0 * Math.PI);
                        scaleAngle2 = angle2 - Math.PI / 2.0 - (Manager.LayoutManager.OffsetAngle / 180.0 * Math.PI);                        
                    }
                    else
                    {
                        scaleAngle1 = Math.PI / 2.0 - (Manager.LayoutManager.OffsetAngle / 180.0 * Math.PI) - angle1;
                        scaleAngle2 = Math.PI / 2.0 - (Manager.LayoutManager.OffsetAngle / 180.0 * Math.PI) - angle2;
                    }
                    
                    // The center value is subtracted so the radius matches the one used for the
                    // marker line.
                    double val1 = (cCurve.GetScaleValue(scaleAngle1) - offset);
                    double val2 = (cCurve.GetScaleValue(scaleAngle2) - offset);

                    // marker 1
                    double x_val1 = val1 * Math.Cos(angle1);
                    double y_val1 = val1 * Math.Sin(angle1);
                    // Strict bounds: a value on or outside the scale edge gets null and no
                    // diamond.
                    if (x_val1 > xScale.Min && x_val1 < xScale.Max && y_val1 > yScale.Min && y_val1 < yScale.Max)
                    {
                        int x_px1 = xScale.TransformToPixel(x_val1);
                        int y_px1 = yScale.TransformToPixel(y_val1);

                        // A diamond 3 pixels from center to tip; the fifth point repeats the first
                        // to close the outline.
                        Point[] marker = new Point[5];
                        marker[0] = new Point(x_px1 - 3, y_px1);
                        marker[1] = new Point(x_px1, y_px1 + 3);
                        marker[2] = new Point(x_px1 + 3, y_px1);
                        marker[3] = new Point(x_px1, y_px1 - 3);
                        marker[4] = new Point(x_px1 - 3, y_px1);

                        GraphicsPath gp = new GraphicsPath();
                        gp.AddLines(marker);

                        markerValues1.Add(gp);
                    }
                    else
                        markerValues1.Add(null);

                    // marker 2
                    double x_val2 = val2 * Math.Cos(angle2);
                    double y_val2 = val2 * Math.Sin(angle2);
                    // Same bounds check and diamond construction as for marker 1.
                    if (x_val2 > xScale.Min && x_val2 < xScale.Max && y_val2 > yScale.Min && y_val2 < yScale.Max)
                    {
                        int x_px2 = xScale.TransformToPixel(x_val2);
                        int y_px2 = yScale.TransformToPixel(y_val2);

                        Point[] marker = new Point[5];
                        marker[0] = new Point(x_px2 - 3, y_px2);
                        marker[1] = new Point(x_px2, y_px2 + 3);
                        marker[2] = new Point(x_px2 + 3, y_px2);
                        marker[3] = new Point(x_px2, y_px2 - 3);
                        marker[4] = new Point(x_px2 - 3, y_px2);

                        GraphicsPath gp = new GraphicsPath();
                        gp.AddLines(marker);

                        markerValues2.Add(gp);
                    }
                    else
                        markerValues2.Add(null);
                }
            }

            /// <summary>
            /// Lines are drawn first and the grippers filled afterwards, so the grippers sit on top
            /// of the lines.
            /// </summary>
            protected override void DrawLines(Graphics gfx)
            {
                if (X1 == null || X2 == null)
                    return;

                bool bHor = Manager.LayoutManager.BaseAlign == Orientation.Horizontal;

                // AngleMarkerLine.Paint switches this pen to dashed and then restores its previous
                // style.
                Pen p = Manager.ResManager.ManagedPen(Color.Red, 1);
                Pen black = Manager.ResManager.ManagedPen(Color.Black, 1);

                ScaleDouble xScale = Manager.AbManager.MainAxis.CurrentScale;
                ScaleDouble yScale = Manager.AcManager.MainAxis.CurrentScale;

                // Marker 1
                X1.Paint(gfx, xScale, yScale, p, !bHor);

                // Marker 2
                X2.Paint(gfx, xScale, yScale, p, !bHor);

                // Fill the grips with red
                Brush brush = Manager.ResManager.ManagedBrush(Color.Red, false);
                // Any exception from filling the grippers is caught here, so DoPaint still
                // continues on to DrawMarkerValues.
                try
                {
                    // grippers hover over the marker line so repaint one else it might disappear when mousing over it
                    gfx.FillPath(brush, grippers1);
                    gfx.FillPath(brush, grippers2);
                }
                catch (Exception) { }
            }


            /// <summary>
            /// Each diamond is filled with its curve's colour from colorPool, looked up by
            /// ColorIndex, and outlined in red.
            /// </summary>
            protected override void DrawMarkerValues(Graphics gfx)
            {
                Pen p = Manager.ResManager.ManagedPen(Color.Red, 1);

                // Bounded by the smallest of the three counts, so a curve list that changed since
                // CalculateMarkerValuePixels ran cannot index past either list.
                for (int i = 0; i < Math.Min(Manager.AcManager.Curves.Count, Math.Min(markerValues1.Count, markerValues2.Count)); i++)
                {
                    try
                    {
                        int iColor = Manager.AcManager.Curves[i].ColorIndex;
                        Color c = Manager.Res.colorPool[iColor];

                        Brush brush = Manager.ResManager.ManagedBrush(c, false);

                        if (markerValues1[i] != null)
                        {
                            gfx.FillPath(brush, markerValues1[i]);
                            gfx.DrawPath(p, markerValues1[i]);
                        }

                        if (markerValues2[i] != null)
                        {
                            gfx.FillPath(brush, markerValues2[i]);
                            gfx.DrawPath(p, markerValues2[i]);
                        }
                    }
                    catch (Exception e)
                    {

                        throw e;
                    }
                }
            }


            /// <summary>
            /// Stores endpoints in continuous pixels; Paint truncates them toward zero and draws a
            /// dashed line from the min end to the max end.
            /// </summary>
            class AngleMarkerLine
            {
                public double MaxPx_x, MaxPx_y, MinPx_x, MinPx_y;

                public AngleMarkerLine(double minPx_x, double minPx_y, double maxPx_x, double maxPx_y)
                {
                    MinPx_x = minPx_x;
                    MinPx_y = minPx_y;
                    MaxPx_x = maxPx_x;
                    MaxPx_y = maxPx_y;
                }

                public void Paint(Graphics g, ScaleDouble xScale, ScaleDouble yScale, Pen p, bool bHor)
                {
                    DashStyle oldStyle = p.DashStyle;
                    p.DashStyle = DashStyle.Dash;
                    
                    g.DrawLine(p, new Point((int)MinPx_x, (int)MinPx_y), new Point((int)MaxPx_x, (int)MaxPx_y));
                    p.DashStyle = oldStyle;
                }
            }

            /// <summary>
            /// Only the grippers are grab areas, not the line itself. Marker 1 is checked first, so
            /// it wins where the two grippers overlap.
            /// </summary>
            internal override MarkerDraggingType IsDraggingPossible(Point p)
            {
                if (grippers1.IsVisible(p))
                    return MarkerDraggingType.Angle1;
                if (grippers2.IsVisible(p))
                    return MarkerDraggingType.Angle2;

                return MarkerDraggingType.None;
            }
        }
        #endregion
    }
}
