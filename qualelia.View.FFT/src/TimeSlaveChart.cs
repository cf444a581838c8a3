using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using qualelia.Logging;
using qualelia.Utility;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Value of one time-domain statistic for one curve, plus where its label was last drawn;
    /// instances are rebuilt on every paint.
    /// </summary>
    public class TimeParameterWithValue : IComparable
    {
        public TimeParameter TimeParameter;
        public double Value;
        /// <summary>
        /// Rectangle.Empty means the label was not drawn on the last paint, so it takes no mouse
        /// hits and forbids no area.
        /// </summary>
        public Rectangle TextRectangle;
        public string Text;
        public bool Drawn;
        public Guid CurveId;

        public TimeParameterWithValue( TimeParameter timePar, double value, Guid curveId )
        {
            Value = value;
            TimeParameter = timePar;
            Drawn = false;
            Text = null;
            TextRectangle = Rectangle.Empty;
            CurveId = curveId;
        }

        #region IComparable Members

        /// <summary>
        /// Orders by Value only, so sorting a list puts the smallest statistic first; null sorts
        /// before any instance.
        /// </summary>
        public int CompareTo( object obj )
        {
            if ( obj == null )
                return 1;
            TimeParameterWithValue other = obj as TimeParameterWithValue;
            if ( other != null )
                return Value.CompareTo( other.Value );

            throw new ArgumentException( "Object not TimeParameterWithValue" );
        }

        #endregion

       /// <summary>
       /// Used to detect whether the hovered label changed between mouse moves; false for null, so
       /// a first hover always counts as a change.
       /// </summary>
       public bool EqualsAllFieldsTheSame(TimeParameterWithValue other)
        {
            if (other == null)
                return false;
            // Text.Equals throws if this instance was never drawn, because Text stays null until
            // PaintVeryLast sets it.
            return TimeParameter.Equals(other.TimeParameter)
                && Value == other.Value
                && TextRectangle.Equals(other.TextRectangle)
                && Text.Equals(other.Text)
                && Drawn == other.Drawn
                && CurveId.Equals(other.CurveId);
        }
    }
    
    class TimeSlaveChart : SlaveChart
    {       
        public TimeSlaveChart( SlaveGraphManager slaveManager )
            : base(slaveManager)
        { }

        #region Text painting support
        /// <summary>
        /// Labels never start closer than 20 px to the left edge of the plane.
        /// </summary>
        private const int pixelOffSetFromLeft = 20;
        /// <summary>
        /// Two labels whose vertical gap is under 12 px count as overlapping, and the later one is
        /// shifted right.
        /// </summary>
        private const int deltaYMinDifference = 12;
        /// <summary>
        /// Horizontal gap between labels; each curve's labels start 2 * 24 = 48 px right of the
        /// previous curve's rightmost label.
        /// </summary>
        private const int deltaXMinDifference = 24;

        private Dictionary<Guid, List<TimeParameterWithValue>> dictionaryWithParametersValues = new Dictionary<Guid, List<TimeParameterWithValue>>();

        /// <summary>
        /// Rightmost label edge of the curve painted last; reset to 0 at the start of each
        /// PaintExtra so the first curve starts at the left.
        /// </summary>
        private int mostRightPixelX; // this value is updated on every paint
        /// <summary>
        /// Areas covered by the labels drawn on the last paint, for others that must avoid them;
        /// undrawn labels are left out.
        /// </summary>
        public List<Rectangle> ReallyForbiddenRectanglesExternally
        {
            get
            {
                List<Rectangle> forbiddenRectangles = new List<Rectangle>();
                foreach (Guid key in dictionaryWithParametersValues.Keys)
                {
                    foreach (var param in dictionaryWithParametersValues[key])
                    {
                        if (!param.TextRectangle.Equals(Rectangle.Empty))
                            forbiddenRectangles.Add(param.TextRectangle);
                    }
                }
                return forbiddenRectangles;
            }
        }
        #endregion

        #region mouse over support stuff
        TimeParameterWithValue tpwvToHighLight;
        bool bMouseOverControl = false;
        #endregion

        protected override void OnMouseMove( MouseEventArgs e, ref Cursor newCursor )
        {
            base.OnMouseMove( e, ref newCursor );
            // No label hover while a drag line is moved, so the highlight stays as it was.
            if (slaveManager.View.IsDraggingDragLine())
            {
                return;
            }

            // A resize cursor or the legend already claims this mouse position, so labels do not
            // take the hover.
            bool cursorAlreadySpecifiedOrMouseOverLegend =
                (newCursor == Cursors.SizeWE || newCursor == Cursors.SizeNS || newCursor == Cursors.VSplit
                || slaveManager.Legend.MouseMove(e));
            if ( !cursorAlreadySpecifiedOrMouseOverLegend )
            {
                Point mouse = e.Location;

                // The first curve with a label under the mouse wins and the method returns; only
                // when no curve has a hit is the highlight cleared.
                foreach (Guid guid in dictionaryWithParametersValues.Keys)
                {
                    List<TimeParameterWithValue> list = dictionaryWithParametersValues[guid];

                    TimeParameterWithValue tpwvUnderMouse = null;
                    foreach (TimeParameterWithValue tpwv in list)
                    {
                        if (tpwv.TextRectangle.Contains(mouse))
                        {
                            tpwvUnderMouse = tpwv;
                            break;
                        }
                    }

                    if (tpwvUnderMouse != null)
                    {
                        newCursor = Cursors.Arrow;
                        if (!tpwvUnderMouse.EqualsAllFieldsTheSame(tpwvToHighLight))
                        {
                            tpwvToHighLight = tpwvUnderMouse;
                            // Repaints only when the highlighted label changes, not on every mouse
                            // move inside it.
                            Invalidate();
                        }
                        return;
                    }
                }
                if (tpwvToHighLight != null)
                {
                    Invalidate();
                }
                tpwvToHighLight = null;
            }
        }

        protected override void OnMouseLeave( EventArgs e )
        {
            bMouseOverControl = false;
            base.OnMouseLeave( e );
            if(tpwvToHighLight != null)
            {
                tpwvToHighLight = null;
                Invalidate();
            }
            // Forgets the last mouse position so the next entry is treated as a fresh move.
            lastMouseLocation = new Point(int.MinValue, int.MinValue);
            if (slaveManager.AdditionalLegend != null)
            {
                slaveManager.AdditionalLegend.OnMouseMove();
            }
        }

        protected override void OnMouseEnter( EventArgs e )
        {
            bMouseOverControl = true;
            base.OnMouseEnter( e );
        }

        protected override void AddOtherToContextMenuStrip()
        {
            base.AddOtherToContextMenuStrip();
            ToolStripMenuItem item;

            item = new ToolStripMenuItem( Properties.Resources.ShowMarkers, null, new EventHandler( ShowMarkerClick ) );
            item.Checked = slaveManager.MarkerManager.Enabled;

            menu.Items.Add( item );
            menu.Items.Add( new ToolStripSeparator() );
        }

        void ShowMarkerClick( object sender, EventArgs e )
        {
            slaveManager.MarkerManager.Enabled = !slaveManager.MarkerManager.Enabled;
            slaveManager.View.UpdateToolbarDependingOnSelection();
        }

        /// <summary>
        /// Here we need to do and completely different implementation then slice or ac painting
        /// Min/max/etc needs to be painted into the chart on a consistent place
        /// </summary>
        protected override void PaintExtra( Graphics gfx )
        {
            // The clip and transform are saved here and restored after each curve, so every curve
            // starts from the same state and nothing leaks into later painting.
            Region oldClip1 = gfx.Clip.Clone();
            Matrix oldmatrix1 = gfx.Transform;

            // Calculate matrix needed for painting in a plane
            Matrix matrix = oldmatrix1.Clone();

            Size sizePlane = slaveManager.LayoutManager.PlaneSize;
            Size offset = slaveManager.LayoutManager.GetPlaneOffset(0);
            matrix.Translate(offset.Width, offset.Height);

            // Each time the new ac-assembly is painted it fills up the dictionaryWithParametersValues
            dictionaryWithParametersValues.Clear();
            // Restarts the left-to-right label chain for this paint.
            mostRightPixelX = 0;

            // We need to know fully the whole content of the chart (because of optimization, it needs to deduce the position for every drawn curve parameter).
            // That's why for the first run, we need an opportunity for all the curves to fill the dictionaryWithParametersValues.
            // The 'for' below is responsible for running the method without actually drawing anything (just filling the dictionaryWithParametersValues)
            foreach (SlaveCurve curve in ( (TimeSlaveAcManager) slaveManager.AcManager).CurvesOrderedByTimeLengthPerCalculation)
            {
               gfx.Transform = matrix;
               // Restricts drawing to the first plane, whose origin the translated matrix has just
               // moved to.
               gfx.SetClip(new Region(new Rectangle(Point.Empty, sizePlane)), CombineMode.Intersect);

               PaintAlmostLast(gfx, curve);

               gfx.Clip = oldClip1;
               gfx.Transform = oldmatrix1;
            }
            // Do the actual drawing of the curve parameter text
            foreach (SlaveCurve curve in ((TimeSlaveAcManager)slaveManager.AcManager).CurvesOrderedByTimeLengthPerCalculation)
            {
                gfx.Transform = matrix;
                gfx.SetClip(new Region( new Rectangle( Point.Empty, sizePlane ) ), CombineMode.Intersect );

                PaintVeryLast( gfx, curve );
                
                gfx.Clip = oldClip1;
                gfx.Transform = oldmatrix1;
            }
            gfx.Clip = oldClip1;
            gfx.Transform = oldmatrix1;

            // Replays a mouse move at the current cursor position so the hover highlight follows
            // the labels just placed, even if the mouse did not move.
            if (bMouseOverControl && leftMouseMode == MouseOperation.None)
            {
                Point loc = PointToClient(Cursor.Position); //used as mouse is moving and we want the 'old style'
                MouseEventArgs mea = new MouseEventArgs(MouseButtons.None, 0, loc.X, loc.Y, 0);
                OnMouseMove( mea );
            }
        }

        /// <summary>
        /// this method is supposed to calculate the position of text in the pixels and add the TimeParameterWithValue 
        /// structures, made out the positions with actual values to the passed list.
        /// It is called only to fill the mentioned list in the beginning. No painting is done here
        /// </summary>
        /// <param name="gfx"></param>
        /// <param name="curve">curve</param>
        public void PaintAlmostLast( Graphics gfx, SlaveCurve curve )
        {
            // get formatted acTimePaintData
            TimeSlaveCurveData curveData = ( curve.PaintData as TimeSlaveCurveData );
            // Curves without time paint data get no entry in the dictionary, and PaintVeryLast
            // returns for them before it looks one up.
            if (curveData == null)
                return;

            // get list of TimeParWithVal which the curve owns
            Guid legendItemId = curve.GetCurveId(); //dictionaryWithParametersValues uses curveId as key
            // Several curves may share an id; their statistics then go into one list.
            if (!dictionaryWithParametersValues.ContainsKey(legendItemId))
            {
                dictionaryWithParametersValues.Add(legendItemId, new List<TimeParameterWithValue>());
            }
            List<TimeParameterWithValue> listTPWV = dictionaryWithParametersValues[legendItemId];

            // convert data
            TimeSlaveAcSettings acSettings = slaveManager.AcManager.CreateSettings() as TimeSlaveAcSettings;

            ResultInformation result = curveData.FFTInformation;

            // No time information means no labels for this curve; the empty list stays in the
            // dictionary.
            if (result.TimeInformations == null || result.TimeInformations.Count == 0)
                return;
            // paint only the last one amongst all records
            // the record is hidden anyway but should still be updated for the parameters
            qualelia.FFT.Managed.TimeInformation timeInfo = result.TimeInformations[result.TimeInformations.Count - 1];

            // strings for each time parameter
            if (timeInfo.averageActive && acSettings.showAverage)
                listTPWV.Add(new TimeParameterWithValue(TimeParameter.Average, timeInfo.average, legendItemId));
            if (timeInfo.minActive && acSettings.showMin)
                listTPWV.Add(new TimeParameterWithValue(TimeParameter.Min, timeInfo.min, legendItemId));
            if (timeInfo.maxActive && acSettings.showMax)
                listTPWV.Add(new TimeParameterWithValue(TimeParameter.Max, timeInfo.max, legendItemId));
            if (timeInfo.rmsActive && acSettings.showRMS)
                listTPWV.Add(new TimeParameterWithValue(TimeParameter.RMS, timeInfo.rms, legendItemId));
            if (timeInfo.crestActive && acSettings.showCrest)
                listTPWV.Add(new TimeParameterWithValue(TimeParameter.Crest, timeInfo.crest, legendItemId));

            // Sort is ascending by value; after Reverse the largest value comes first, so labels
            // are laid out from the top of the chart down.
            listTPWV.Sort();
            listTPWV.Reverse(); //I want the 'top' results first

            ScaleDouble baseScale = slaveManager.AbManager.BaseAxis.CurrentScale;
            double minBase = baseScale.Min; //always 0
            double maxBase = Math.Min(baseScale.Max, curve.GetMaxBase()); //these are 'real' values (*not* 'pixel' values). Real max time might be smaller than max time of the hidden record
            baseScale.TransformToPixel(minBase);
            baseScale.TransformToPixel(maxBase);

            ScaleDouble valueScale = slaveManager.AcManager.GetFirstValueAxis().CurrentScale;
            double minValue = valueScale.Min;
            double maxValue = valueScale.Max;
            valueScale.TransformToPixel(minValue);
            valueScale.TransformToPixel(maxValue);
        }


        /// <summary>
        /// this method is supposed to paint the text of the curve parameters
        /// </summary>
        /// <param name="gfx"></param>
        /// <param name="curve">curve</param>
        public void PaintVeryLast( Graphics gfx, SlaveCurve curve )
        {
            // Each curve begins 48 px right of the previous one; for example, a previous curve
            // ending at 200 px puts this one at 248 px, and never left of 20 px.
            int mostLeftPixelXPropagated = mostRightPixelX + 2 * deltaXMinDifference;
            int mostLeftPixelX = mostLeftPixelXPropagated;

            // get curvedatas paintdata curve.PaintData
            TimeSlaveCurveData curveData = ( curve.PaintData as TimeSlaveCurveData );
            if (curveData == null)
                return;

            // get list of TimeParameterWithValue which belong to the curve
            List<TimeParameterWithValue> listTPWV = dictionaryWithParametersValues[curve.GetCurveId()];

            int colorIndex = curve.ColorIndex;
            Color color = slaveManager.ResourceSettings.colorPool[colorIndex];

            Color foreColor = slaveManager.ResourceSettings.foreColor;
            Font font = slaveManager.ResourceSettings.scaledFontTimeParameters.ActualFont;
            SolidBrush backBrush = new SolidBrush(slaveManager.ResourceSettings.backColor);

            ScaleDouble baseScale = slaveManager.AbManager.BaseAxis.CurrentScale;
            double minBase = baseScale.Min; //always 0
            double realMaxBase = curve.GetMaxBase();
            // Labels must end before the end of this curve's data, even when the axis goes
            // further.
            double maxBase = Math.Min(baseScale.Max, realMaxBase); // take real max of the shown record
            baseScale.TransformToPixel(minBase);
            int maxBasePixel = baseScale.TransformToPixel(maxBase);

            ScaleDouble valueScale = slaveManager.AcManager.GetFirstValueAxis().CurrentScale;
            double minValue = valueScale.Min;
            double maxValue = valueScale.Max;
            valueScale.TransformToPixel(minValue);
            valueScale.TransformToPixel(maxValue);

            Pen pen = slaveManager.ResourceManager.ManagedPen(foreColor);

            Point previousRectangleTopRightPoint = new Point(0,0);
            foreach (TimeParameterWithValue timeParWithValue in listTPWV)
            {
                // Cleared first so a label skipped on this paint cannot be hovered or deleted
                // through an old rectangle.
                timeParWithValue.TextRectangle = Rectangle.Empty;
                // If out the range
                if (timeParWithValue.Value >= maxValue || timeParWithValue.Value <= minValue)
                    continue;

                int y = valueScale.TransformToPixel(timeParWithValue.Value);

                string doubleString = Math.Round(timeParWithValue.Value, 5).ToString();

                string resultString = GetText( timeParWithValue ) + " = " + doubleString;

                // From the examination APIs, the sizes other than the size of the right-end rectangle do not get enough "width"
                SizeF size = ( Printing ) ? gfx.MeasureString( resultString, font ) : TextRenderer.MeasureText( resultString, font );

                // Centers the label vertically on its value and clamps it at the top edge; for
                // example, y = 5 with a height of 14 gives top 0.
                Point topLeftPoint = new Point(
                    Math.Max(pixelOffSetFromLeft, mostLeftPixelX), 
                    Math.Max(0, (int)(y - size.Height / 2)));

                Rectangle currentRectangle = new Rectangle(topLeftPoint, Size.Ceiling(size));
                // A previous point of (0,0) means no label is placed yet for this curve. If the
                // new label starts within 12 px below the previous label's bottom, it moves 24 px
                // right of that label.
                if (previousRectangleTopRightPoint.X != 0 && previousRectangleTopRightPoint.Y != 0 &&
                previousRectangleTopRightPoint.Y + deltaYMinDifference > currentRectangle.Y)
                {
                    currentRectangle.X = previousRectangleTopRightPoint.X + deltaXMinDifference;
                }
                // Labels that would pass the curve's last time pixel are dropped, not wrapped; a
                // dropped label also leaves the overlap reference unchanged.
                bool maxBasePixelExceeded = currentRectangle.Right > maxBasePixel;

                if (!maxBasePixelExceeded)
                {
                    previousRectangleTopRightPoint = new Point(currentRectangle.Right, currentRectangle.Bottom);
                    if (currentRectangle.Right > mostLeftPixelXPropagated)
                    {
                        mostLeftPixelXPropagated = currentRectangle.Right; //we set the new actual
                    }

                    gfx.FillRectangle(backBrush, currentRectangle);

                    gfx.DrawRectangle( pen, currentRectangle );

                    if ( !Printing )
                    {
                        TextRenderer.DrawText((IDeviceContext)gfx, resultString, font, currentRectangle, color);
                    }
                    else
                    {
                        // TextRenderer does not work for printing, dunno why
                        gfx.DrawString( resultString, font, slaveManager.ResourceManager.ManagedBrush( color, false ), currentRectangle );
                    }

                    // Text, rectangle and Drawn are set only for drawn labels; hover and Delete
                    // use them.
                    timeParWithValue.Text = resultString;
                    timeParWithValue.TextRectangle = currentRectangle;
                    timeParWithValue.Drawn = true;
                }
            }
            // Passes the rightmost edge reached on to the next curve; if nothing was drawn it
            // stays at the start value this curve got.
            mostRightPixelX = mostLeftPixelXPropagated; // for the next curve to know where we stopped
            backBrush.Dispose();
        }
        private static String GetText(TimeParameterWithValue timeParWithValue)
        {
            switch (timeParWithValue.TimeParameter)
            {
                case TimeParameter.Min:
                    return Properties.Resources.Min;
                case TimeParameter.Max:
                    return Properties.Resources.Max;
                case TimeParameter.Average:
                    return Properties.Resources.Average;
                case TimeParameter.Crest:
                    return Properties.Resources.Crest;
                case TimeParameter.RMS:
                    return Properties.Resources.RMS;
                default:
                    // Only the five statistics above have labels; any other value throws.
                    throw new Exception("GetText in Painter exception");
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Delete turns off the show flag of the highlighted statistic for the whole chart, not
            // only for the curve under the mouse.
            if (e.KeyCode == Keys.Delete)
            {
                if (tpwvToHighLight != null)
                { 
                    TimeSlaveAcSettings currentSettings = slaveManager.AcManager.CreateSettings() as TimeSlaveAcSettings;
                    switch(tpwvToHighLight.TimeParameter)
                    {
                        case TimeParameter.Average:
                            currentSettings.showAverage = false;
                            break;
                        case TimeParameter.Min:
                            currentSettings.showMin = false;
                            break;
                        case TimeParameter.Max:
                            currentSettings.showMax = false;
                            break;
                        case TimeParameter.Crest:
                            currentSettings.showCrest = false;
                            break;
                        case TimeParameter.RMS:
                            currentSettings.showRMS = false;
                            break;
                    }
                    SettingsActions actions = new SettingsActions(false, false);
                    slaveManager.AcManager.ApplySettings(currentSettings, actions);
                    Invalidate();
                    // Cleared because that label is gone after the settings are applied; the next
                    // mouse move picks a new one.
                    tpwvToHighLight = null; //as it is deleted now
                }
            }
        }

    } //EOF TimeSlaveChart
}
