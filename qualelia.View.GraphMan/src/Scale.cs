using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using qualelia.Utility;
using qualelia.View.GraphMan.Common;
using qualelia.Client.Data;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    using XmlHelper = qualelia.View.Utility.XmlHelper;
    using TimeRange = qualelia.Client.Data.TimeRange;
    public class ScaleSegment
    {
        public long xBegin;
        public int pixelBegin;
        public long xEnd;
        public int pixelEnd;
        public XSegment xSegment = null;

        public ScaleSegment()
        {
        }

        /// <summary>
        /// Get hard range
        /// </summary>
        /// <returns>The TimeRange max time range of the segment</returns>
        public virtual TimeRange HardRange
        {
            get
            {
                // Without an X segment the hard range spans from 0 to Int64.MaxValue, so it never
                // limits anything.
                if (xSegment != null)
                    return new TimeRange(xSegment.Begin, xSegment.End);
                return new TimeRange(0, Int64.MaxValue);
            }
        }
    }

    /// <summary>
    /// Scale. Abstract class for scales on axis
    /// </summary>
    [Serializable]
    public abstract class Scale
    {
        /// <summary>
        /// Holds a single division
        /// </summary>
        public class Division
        {
            /// <summary>
            /// Pixel
            /// </summary>
            public int Pos = 0;
            /// <summary>
            /// Text for the division
            /// </summary>
            public string Text = null;
            /// <summary>
            /// Small division
            /// </summary>
            public bool Minor = false;

            /// <summary>
            /// Show axis text also if there is not enough room
            /// </summary>
            public bool AlwaysVisible = false;


            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="pos">axis position in pixels</param>
            /// <param name="text">text to be displayed</param>
            public Division(int pos, string text)
            {
                this.Pos = pos;
                this.Text = text;
                this.Minor = false;
            }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="pos">axis position in pixels</param>
            /// <param name="text">text to be displayed</param>
            /// <param name="minor">if it is a major or minor division</param>
            public Division(int pos, string text, bool minor)
            {
                this.Pos = pos;
                this.Text = text;
                this.Minor = minor;
            }
        }

        /// <summary>
        /// Is this a reverse scaled axis
        /// </summary>
        public bool bReverse = false;

        /// <summary>
        /// Checks if two ranges are the same
        /// </summary>
        /// <param name="scale">the range to compare with</param>
        /// <returns>true if range is the same</returns>
        public abstract bool IsEqualRange(Scale scale);

        /// <summary>
        /// Creates tick on plot, for axes
        /// </summary>
        /// <param name="axis">The axes</param>
        /// <param name="pixelRange">The range</param>
        /// <param name="iStart">index of start division</param>
        /// <param name="Percentage">percentages fraction for distance to next major to fit on plot</param>
        /// <returns>The Scale Divisions</returns>
        public abstract Division[] CreateDivisions(Axis axis, int pixelRange, out int iStart, out double tickPercentage);

        /// <summary>
        /// Drags the scale, with pixels
        /// </summary>
        /// <param name="delta">ms</param>
        /// <param name="pixelRange">the pixels range the delta occurred on</param>
        /// <returns>Succesful or not</returns>
        public abstract bool Drag(int delta, int pixelRange);

        /// <summary>
        /// Zooms the scale
        /// </summary>
        /// <param name="delta">amount to zoom</param>
        public abstract void Zoom(double delta, ZoomPosition position);

        /// <summary>
        /// Zooms the scale
        /// </summary>
        /// <param name="from">from percentage</param>
        /// <param name="to">to percentage</param>
        /// <returns>The new scale</returns>
        public abstract Scale Zoom(double from, double to);


        /// <summary>
        /// Requests a clone of a scale
        /// </summary>
        /// <returns>The clone</returns>
        public abstract Scale Clone();

        /// <summary>
        /// Gets the minimal x value for limit
        /// </summary>
        public abstract double X { get; }

        /// <summary>
        /// Gets the maximum value for limit
        /// </summary>
        public abstract double Y { get; }

        /// <summary>
        /// Saves the scale to xml
        /// </summary>
        /// <param name="xmlOut">xml writer to write to</param>
        public abstract void SaveToXml(XmlWriter xmlOut);

        /// <summary>
        /// Converts a value to a string given the amount of extra precision (useful for axes)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="extraPrecision"></param>
        /// <param name="forcedPrecision"></param>
        /// <returns></returns>
        public virtual string FormatValue(double value, int extraPrecision, int forcedPrecision = -1)
        {
            if (forcedPrecision >= 0)
                return value.ToString("f" + forcedPrecision.ToString());
            else
                return value.ToString("f" + extraPrecision.ToString());
        }

        public virtual bool IsLinear
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Scale is a base class for vertical and horizontal axes.
    /// It supplies dividers, scrolling and zooming functionallity.
    /// </summary>
    /// <remarks>
    /// <para>This is a base class for any scale.</para>
    /// <para>Any class derived from Scale needs to expose implement
    /// CreateDivisions, Drag, Zoom, Clone, Equals, FormatValue,
    /// IsEqualRange, GetHashCode, and SaveToXml.</para>
    /// </remarks>
    [Serializable]
    public class ScaleDouble : Scale
    {
        protected double _X;
        protected double _Y;
        protected int basePrecision;

        /// <summary>
        /// returns min-value of scale
        /// </summary>
        public override double X { get { return _X; } }

        /// <summary>
        /// returns max-value of scale
        /// </summary>
        public override double Y { get { return _Y; } }

        /// <summary>
        /// lower than _X when on logarithmic scale
        /// </summary>
        public double LinearX { get { return _X; } }

        /// <summary>
        /// greater than _Y when on logarithmic scale
        /// </summary>
        public double LinearY { get { return _Y; } }

        protected string baseFormatString = String.Empty;
        /// <summary>
        /// Smallest width a linear scale may keep; ValidateXY widens anything narrower so that
        /// Log10(range) in CreateDivisions stays finite.
        /// </summary>
        protected static readonly double LOWER_RANGE = 0.000001;
        //used for imminent crash of digital and analog plots, where range is 0
        /// <summary>
        /// Scale constructor
        /// </summary>
        public ScaleDouble(double X, double Y)
        {
            this._X = X;
            this._Y = Y;
            ValidateXY();
        }
        protected ScaleDouble()
        {
        }

        #region Implement IEquatable
        public override bool Equals(object o)
        {
            ScaleDouble s = o as ScaleDouble;
            if (ReferenceEquals(s, null)) return false;
            return s._X == _X && s._Y == _Y;
        }

        public override bool IsEqualRange(Scale scale)
        {
            return Equals(scale);
        }

        public static bool operator ==(ScaleDouble s1, ScaleDouble s2)
        {
            if (ReferenceEquals(s1, s2))
                return true;
            if (ReferenceEquals(s1, null) || ReferenceEquals(s2, null))
                return false;
            return s1.Equals(s2);
        }

        public static bool operator !=(ScaleDouble s1, ScaleDouble s2)
        {
            return !(s1 == s2);
        }

        public override int GetHashCode()
        {
            // Truncating the sum to int means scales with nearby ranges share a hash; Equals still
            // compares both ends exactly.
            return (int)(_X + _Y);
        }
        #endregion
        /// <summary>
        /// Creates the tick divisions
        /// </summary>
        /// <param name="pixelRange">how many pixels are available between
        /// _X and _Y</param>
        /// <returns>Array containing pixelpositions and texts</returns>
        public override Division[] CreateDivisions(Axis axis, int pixelRange, out int iStart, out double tickPercentage)
        {
            bReverse = axis.Reverse;

            List<Division> divisions = new List<Division>();
            //default value
            tickPercentage = 1.0;

            // A Y axis with no analog channels gets no ticks at all, and iStart is 0.
            if (axis as YAxis != null && ((YAxis)axis).NrAnalog == 0)
            {
                iStart = 0;
                return Array.Empty<Division>();
            }

            double FirstTick = 1.0, temp;
            double range = Math.Abs(this._Y - this._X);
            // logResult is the decade of the range; for range 37, logResult = 1 and divisor = 3.7.
            int logResult = (int)Math.Floor(Math.Log10(range));
            double divisor = range / Math.Pow(10.0, logResult);

            //first select tickmarkbase 
            FirstTick *= range / divisor;
            bool bScientific;

            switch (axis.DisplayMode)
            {
                case Common.ScientificMode.Always:
                    bScientific = true;
                    break;
                case Common.ScientificMode.Never:
                    bScientific = false;
                    break;
                default:
                    bScientific = Math.Abs(this._X) > 100000 || Math.Abs(this._Y) > 100000 || range < 0.0001;
                    break;
            }


            // Decimals needed to show a step one decade below the range; for range 0.37 this is 1
            // - (-1) = 2.
            int exponent = 1 - logResult;

            if (bScientific)
            {
                temp = Math.Max(Math.Abs(this._X), Math.Abs(this._Y));
                // In scientific notation the precision is the distance in decades between the step
                // and the largest absolute bound, so mantissas stay distinct.
                exponent = -(int)Math.Floor(Math.Log10(FirstTick / temp));
            }


            // Picks a step so about 4 to 12 ticks fit: range 37 gives divisor 3.7, so the step is
            // 10 * 0.5 = 5, which yields ticks 0, 5, ... 35.
            if (divisor <= 1.25)
            {
                FirstTick *= 0.1;
            }
            else if (divisor < 2.5)
            {
                FirstTick *= 0.25;
                // A quarter step such as 2.5 needs one more decimal than the range decade gives.
                exponent++;
            }
            else if (divisor < 6)
            {
                FirstTick *= 0.5;
            }
            else
                exponent--;

            // Negative precision is not valid in a "f" or "e" format, so it is clamped at 0.
            exponent = Math.Max(0, exponent);

            int nr_minor = 1;
            int nr = 0;
            double xPos;

            if (axis as YAxis != null && ((YAxis)axis).ScaleMode == ScaleModeEnum.Manual && ((YAxis)axis).Config.UseManualTicks)
            {
                FirstTick = ((YAxis)axis).Config.ManualTickMajorStep;
                nr_minor = ((YAxis)axis).Config.ManualTickNrMinor + 1;
                // Manual ticks step by the minor spacing; a major step of 10 with 4 minor ticks
                // gives a step of 2, and every fifth tick is major.
                FirstTick /= nr_minor;
                // Aligns ticks to the reference value: with reference 1, step 2 and _X = 6, nLast
                // = 2 and the first tick is 5, which lies below _X and is skipped in the loop.
                int nLast = (int)Math.Floor((_X - ((YAxis)axis).Config.ManualTickReference) / FirstTick);
                xPos = ((YAxis)axis).Config.ManualTickReference + nLast * FirstTick;
                // Seeds the counter so that major ticks fall on reference + k * majorStep; a
                // negative nLast makes the remainder negative in C#.
                nr = nLast % nr_minor;
                tickPercentage = (float)(((YAxis)axis).Config.ManualTickMajorStep / range);
            }
            else
            {
                //don't start at XPixel 0, so start at the first tick
                xPos = FirstTick * Math.Ceiling(this._X / FirstTick);    // start of the ticks, is first tick bigger than _X
                tickPercentage = (float)(FirstTick / range);
            }

            string unit = axis.GetUnit();
            if (unit != null)
                unit = " " + unit;

            basePrecision = exponent;
            // Double braces survive the first String.Format, which only fills in the precision, so
            // "{{0:f{0}}}" with 2 becomes "{0:f2}".
            baseFormatString = bScientific ? "{{0:e{0}}}" : "{{0:f{0}}}";

            string formatString = String.Format(baseFormatString, exponent);

            int lastPixel = int.MaxValue;
            // Ticks run from the first multiple of the step at or above _X up to _Y inclusive.
            while (xPos <= this._Y)
            {
                // Manual ticks may start below _X; they still advance nr so the major and minor
                // pattern stays aligned.
                if (xPos < _X)
                {
                    xPos += FirstTick;
                    nr++;
                    continue;
                }

                double xTemp = pixelRange * (xPos - this._X) / range;
                int pos = bReverse ? (int)(pixelRange - xTemp) : (int)xTemp;

                // Ticks that round to the same pixel as the previous one are dropped to avoid
                // stacked labels.
                if (pos != lastPixel)
                {
                    lastPixel = pos;
                    bool bMinor = nr % nr_minor != 0;
                    string text = "";
                    if (!bMinor)
                    {
                        text = Utility.TextFormatter.RemoveZeros(String.Format(formatString, xPos));
                        if (unit != null)
                            text += unit;
                    }

                    Division division = new Division(pos, text, bMinor);
                    divisions.Add(division);
                }

                xPos += FirstTick;
                nr++;
            }

            if (FirstTick != 0)
                iStart = (int)Math.Ceiling(this._X / FirstTick);
            else
                iStart = 0;

            return divisions.ToArray();
        }

        /// <summary>
        /// Drags the scale
        /// </summary>
        /// <param name="delta">Amount to drag, in pixels</param>
        /// <param name="pixelRange">The range of the delta in pixels</param>
        public override bool Drag(int delta, int pixelRange)
        {
            // Screen coordinates grow against the value direction unless the axis is reversed, so
            // the sign is flipped.
            if (!bReverse)
                delta *= -1;
            // Pixels are converted to value units; a drag of 10 px on 100 px over a range of 50
            // shifts both bounds by 5.
            double myDelta = delta * (this._Y - this._X) / pixelRange;
            this._X += myDelta;
            this._Y += myDelta;
            return true;
        }

        /// <summary>
        /// Zooms the scale
        /// </summary>
        /// <param name="delta">Amount to zoom, in percentage, of 120</param>
        public override void Zoom(double delta, ZoomPosition position)
        {

            // Each side grows by 3% of the range per unit of delta, so delta 1 on range 100 gives
            // 94..206? No: it gives X - 3 and Y + 3. A negative delta zooms in, and ValidateXY
            // stops the range from collapsing.
            double myDelta = delta * 0.03 * (this._Y - this._X);

            this._X -= myDelta;
            this._Y += myDelta;
            ValidateXY();
        }

        /// <summary>
        /// Zooms the scale
        /// </summary>
        /// <param name="from">from pixel</param>
        /// <param name="to">were you wanna go to, duh</param>
        public override Scale Zoom(double from, double to)
        {
            // from and to are fractions of the current range; 0.25..0.5 on 0..100 gives 25..50.
            double fromValue = _X + (_Y - _X) * from;
            double toValue = _X + (_Y - _X) * to;

            this._X = fromValue;
            this._Y = toValue;

            ValidateXY();

            return this;
        }

        /// <summary>
        /// Clones the current scale
        /// </summary>
        public override Scale Clone()
        {
            return new ScaleDouble(_X, _Y);
        }

        public virtual void AddMargin(ref double min, ref double max)
        {
            // double.MaxValue as min means nothing was measured yet, so no margin is added.
            if (min == double.MaxValue) return;
            //add a margin
            double tenPercent = (max - min) / 100.0;
            // Enormous spans get no margin, so adding it cannot overflow.
            if (tenPercent < 1E17)
            {
                min -= tenPercent;
                max += tenPercent;
            }
        }

        public virtual bool SetXY(double x, double y)
        {
            double temp_X = this._X;
            double temp_Y = this._Y;
            this._X = x;
            this._Y = y;

            ValidateXY();

            return temp_X != this._X || temp_Y != this._Y;
        }

        /// <summary>
        /// checks if ranges isn't to small
        /// also sets imaginary margins
        /// </summary>
        protected virtual void ValidateXY()
        {

            // Don't do dumb stuff
            if (this._X > this._Y)
            {
                double tmp = this._Y;
                this._Y = this._X;
                this._X = tmp;
            }

            //prevent absurd values before math.log in ScaleLogDouble
            this._X = Math.Max(-1.0E30, Math.Min(1.0E30, _X));
            this._Y = Math.Max(-1.0E30, Math.Min(1.0E30, _Y));

            //if r is very small, left bound and right bound are omitted
            //this is computation, to the actual margins
            double lowerRange = LOWER_RANGE; //= 0.000001;
            double cenVal = (this._X + this._Y) / 2;

            if (_X == _Y)
                lowerRange = Math.Max(1.0, Math.Abs(cenVal) / 100);
            else
                lowerRange = Math.Max(lowerRange, Math.Abs(cenVal) < 1.0E-30 ? 1.0E-30 : Math.Abs(cenVal) / 1E+10);

            //Compute stuff
            double diff = Math.Abs(_X - _Y);
            double range = Math.Max(diff, lowerRange);
            double t = cenVal - range / 2;
            double b = cenVal + range / 2;

            // These bounds of ±1e35 are never reached after the ±1e30 clamp above, which always
            // applies first.
            if (t < -1.0E+35)
            {
                this._X = -1.0E+35;
                this._Y = t + range;
            }
            else if (b > 1.0E+35)
            {
                this._Y = 1.0E+35;
                this._X = _Y - range;
            }
            else if (diff < lowerRange)
            {
                // The else branch is unreachable because X and Y were already swapped into order
                // above.
                if (this._X <= this._Y)
                {
                    this._X = t;
                    this._Y = b;
                }
                else
                {
                    this._X = b;
                    this._Y = t;
                }
            }
        }

        public override string FormatValue(double value, int extraPrecision, int forcedPrecision = -1)
        {
            if (String.IsNullOrEmpty(baseFormatString))
                return base.FormatValue(value, extraPrecision, forcedPrecision);
            // With no divisions made yet, precision falls back to the base formatting; otherwise
            // the tick precision plus extraPrecision is used.
            return String.Format(String.Format(baseFormatString, forcedPrecision >= 0 ? forcedPrecision : basePrecision + extraPrecision), value);
        }

        /// <summary>
        /// Save to XmlNode
        /// </summary>
        /// <param name="xmlOut">the xmlnode to save to</param>
        public override void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "Min", X);
            XmlHelper.AddElement(xmlOut, "Max", Y);
        }

        public static ScaleDouble LoadFromXml(XmlNode axisNode)
        {
            // Missing elements fall back to the range -1..1.
            double xValue = XmlHelper.LoadElementDouble(axisNode, "Min", -1.0);
            double yValue = XmlHelper.LoadElementDouble(axisNode, "Max", 1.0);
            var xmlAttr = axisNode.Attributes?["Log"];
            // Only the attribute value "1" selects the log scale; this matches the attribute
            // written by ScaleLogDouble.SaveToXml.
            if (xmlAttr == null || xmlAttr.Value != "1")
                return new ScaleDouble(xValue, yValue);
            else
                return new ScaleLogDouble(xValue, yValue);
        }
    }

    /// <summary>
    /// Stores bounds as Log10 values, so _X and _Y are decades and X and Y return real values.
    /// </summary>
    [Serializable]
    public class ScaleLogDouble : ScaleDouble
    {
        /// <summary>
        /// const used for Linearize in conjunction with ZERO
        /// </summary>
        public const double ZERO = 1e-9;


        /// <summary>
        /// _X during linearasation, -9 is log(0.000000001)
        /// </summary>
        public const double LIN_ZERO = -9.0;
        //const linear bounds for ranges
        private const double LIN_MAX = 35.0;
        private const double LIN_MAX_RANGE = 45.0;
        private const double LIN_MIN_RANGE = 0.000001;

        /// <summary>
        /// returns min-value of scale
        /// </summary>
        public override double X
        {
            get
            {
                return DeLinearize(_X);
            }
        }

        /// <summary>
        /// returns max-value of scale
        /// </summary>
        public override double Y
        {
            get
            {
                return DeLinearize(_Y);
            }
        }

        public override bool IsLinear
        {
            get
            {
                // Under one decade, the ticks switch to linear value steps placed at log
                // positions.
                return _Y - _X < 1.0;
            }
        }

        /// <summary>
        /// Constructor for a logarithmic scale
        /// </summary>
        /// <param name="X">minimum X</param>
        /// <param name="Y">Maximum Y</param>
        public ScaleLogDouble(double X, double Y)
        {
            _X = Linearize(X);
            _Y = Linearize(Y);
            ValidateXY();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ScaleLogDouble()
        {
            // The default range is 0.01..100; ValidateXY is not called here.
            _X = -2.0;
            _Y = 2.0;
        }
        /// <summary>
        /// linearises the LogScale except when passed a value smaller than ZERO
        /// </summary>
        /// <param name="d"> value to be linearised</param>
        /// <returns></returns>
        public static double Linearize(double d)
        {
            // Zero, negative or tiny inputs map to -9 (1e-9) instead of -infinity or NaN.
            return (d < ZERO) ? LIN_ZERO : Math.Log10(d);
        }

        /// <summary>
        /// undoes the linearisation of LogScale
        /// </summary>
        /// <param name="d"> value to be delinearised</param>
        /// <returns></returns>
        public static double DeLinearize(double d)
        {
            return Math.Pow(10, d);
        }


        #region Implement IEquatable
        public override bool Equals(object o)
        {
            ScaleLogDouble s = o as ScaleLogDouble;
            if (ReferenceEquals(s, null)) return false;
            return s._X == _X && s._Y == _Y;
        }

        public override bool IsEqualRange(Scale scale)
        {
            return Equals(scale);
        }

        public static bool operator ==(ScaleLogDouble s1, ScaleLogDouble s2)
        {
            if (ReferenceEquals(s1, s2))
                return true;
            if (ReferenceEquals(s1, null) || ReferenceEquals(s2, null))
                return false;
            return s1.Equals(s2);
        }

        public static bool operator !=(ScaleLogDouble s1, ScaleLogDouble s2)
        {
            return !(s1 == s2);
        }

        public override int GetHashCode()
        {
            return (int)(_X + _Y);
        }
        #endregion

        /// <summary>
        /// Creates the divisions (X-divisions) as you know it
        /// </summary>
        /// <param name="pixelRange">how many pixels are available between
        /// _X and _Y</param>
        /// <returns>Array containing pixelpositions and texts</returns>
        public override Division[] CreateDivisions(Axis axis, int pixelRange, out int iStart, out double tickPercentage)
        {
            bReverse = axis.Reverse;

            List<Division> divisions = new List<Division>();
            // default value
            tickPercentage = 1.0;
            if (axis as YAxis != null && ((YAxis)axis).NrAnalog == 0)
            {
                iStart = 0;
                return Array.Empty<Division>();
            }

            double range = _Y - _X;

            bool bScientific;

            switch (axis.DisplayMode)
            {
                case Common.ScientificMode.Always:
                    bScientific = true;
                    break;
                case Common.ScientificMode.Never:
                    bScientific = false;
                    break;
                default:
                    // Uses scientific notation outside 1e-4..1e5.
                    bScientific = _X > 5 || _X < -4 || _Y > 5 || _Y < -4;
                    break;
            }

            string unit = axis.GetUnit();
            if (unit != null)
                unit = " " + unit;

            basePrecision = 0;
            baseFormatString = bScientific ? "{{0:e{0}}}" : "{{0:f{0}}}";

            if (!IsLinear)
            {
                int exponent = 0;
                // The mantissa step is 1 for ranges under 3 decades, 2 for 3 to 5, and 10 (one
                // tick per decade) above that.
                double div;
                if (range > 5)
                    div = 10;
                else if (range >= 3)
                    div = 2;
                else
                    div = 1;

                int lastPixel = int.MaxValue;
                bool again = true;
                exponent--;
                while (again)
                {
                    again = false;
                    divisions.Clear();
                    exponent++;

                    string lastString = null;
                    double xPos = Math.Floor(_X);
                    // Beyond 10 decades, whole decades are skipped: 25 decades gives a step of 3.
                    int exponentStepSize = (int)Math.Floor(range / 10) + 1;
                    while (xPos <= _Y)
                    {
                        double exponentBase = Math.Pow(10, xPos);
                        double mantissa = 1.0;
                        // div is never below 1, so this partial first-decade start is never used.
                        if (xPos == Math.Floor(_X) && div < 1)
                        {
                            mantissa = Math.Pow(10, _X) / exponentBase; // reverse of Pow(10, xPos)
                            mantissa = (int)Math.Floor(mantissa / div) * div;
                        }

                        int exponentDiv = 0;
                        for (; mantissa < 10; mantissa += div)
                        {
                            double value = exponentBase * mantissa;
                            double temp = Math.Log10(value);
                            if (temp < _X || temp > _Y)
                            {
                                continue;
                            }

                            double xTemp = pixelRange * (temp - _X) / range;
                            int pos = bReverse ? (int)(pixelRange - xTemp) : (int)xTemp;
                            if (pos == lastPixel)
                                continue;

                            lastPixel = pos;
                            bool repeatFixed = false;
                            int wanted_exp = exponent;
                            // Fixed notation below 1 needs as many decimals as the decade is
                            // negative: 0.001 needs 3.
                            if (!bScientific && xPos < 0)
                            {
                                wanted_exp = exponentDiv + (int)Math.Abs(xPos);
                                if (div < 1)
                                    wanted_exp++;
                                repeatFixed = true;
                            }
                            if (wanted_exp > basePrecision)
                                basePrecision = wanted_exp;

                            string text = Utility.TextFormatter.RemoveZeros(String.Format(String.Format(baseFormatString, wanted_exp), value));
                            if (unit != null)
                                text += unit;

                            // Something must be wrong when
                            // 1) the number we are currently outputting (i.e. on the axis)
                            //    is the same as the previous (so we get duplicates), and
                            // 2) we're doing fixed notation, or this is not the first value in the range
                            if (text == lastString)
                            {
                                // A duplicate label in fixed notation gets one more decimal and
                                // the previous tick is redone; mantissa steps back by 2*div
                                // because the loop adds div again.
                                if (repeatFixed)
                                {
                                    exponentDiv++;
                                    mantissa -= 2 * div;
                                    divisions.RemoveAt(divisions.Count - 1);
                                    continue;
                                }

                                // Otherwise the whole pass restarts with a higher precision until
                                // labels are distinct.
                                again = true;
                                break;
                            }
                            else
                            {
                                lastString = text;
                            }

                            divisions.Add(new Division(pos, text, false));
                            // Decade ticks (mantissa 1) keep their label even when space is short.
                            if (mantissa == 1)
                                divisions[divisions.Count - 1].AlwaysVisible = true;
                        }

                        if (again) break;
                        xPos += exponentStepSize;
                    }
                }

                iStart = 0;
                // If no tick fits inside the range, Count is 0 and this becomes infinity.
                tickPercentage = 1.0 / divisions.Count;
            }
            else //linear log
            {
                // Ticks are computed on real values using the same rules as ScaleDouble, then
                // placed at log positions.
                double range_X = X;
                double range_Y = Y;

                double FirstTick = 1.0, temp;
                double range2 = Math.Abs(range_Y - range_X);
                int logResult = (int)Math.Floor(Math.Log10(range2));
                double divisor = range2 / Math.Pow(10.0, logResult);

                //first select tickmarkbase 
                FirstTick *= range2 / divisor;

                int exponent = 1 - logResult;

                if (bScientific)
                {
                    temp = Math.Max(Math.Abs(range_Y), Math.Abs(range_X));
                    exponent = -(int)Math.Floor(Math.Log10(FirstTick / temp));
                }

                if (divisor <= 1.25)
                {
                    FirstTick *= 0.1;
                }
                else if (divisor < 2.5)
                {
                    FirstTick *= 0.25;
                    exponent++;
                }
                else if (divisor < 6)
                {
                    FirstTick *= 0.5;
                }
                else
                    exponent--;

                exponent = Math.Max(0, exponent);

                //don't start at XPixel 0, so start at the first tick
                double xPos = FirstTick * Math.Ceiling(range_X / FirstTick);    // start of the ticks, is first tick bigger than _X
                tickPercentage = (float)(FirstTick / range2);

                string formatString = String.Format(baseFormatString, exponent);

                int lastPixel = int.MaxValue;
                while (xPos <= range_Y)
                {
                    if (xPos < range_X)
                    {
                        xPos += FirstTick;
                        continue;
                    }

                    double unlinearisedXPos = Linearize(xPos);
                    double xTemp = pixelRange * (unlinearisedXPos - this._X) / range;
                    int pos = bReverse ? (int)(pixelRange - xTemp) : (int)xTemp;


                    if (pos != lastPixel)
                    {
                        lastPixel = pos;

                        string text = Utility.TextFormatter.RemoveZeros(String.Format(formatString, xPos));
                        if (unit != null)
                            text += unit;

                        Division division = new Division(pos, text, false);
                        divisions.Add(division);
                    }

                    xPos += FirstTick;
                }

                if (FirstTick != 0)
                    iStart = (int)Math.Ceiling(range_X / FirstTick);
                else
                    iStart = 0;
            }

            // Ticks are collected from low to high, and the order is flipped unless the axis is
            // reversed.
            if (!bReverse)
                divisions.Reverse();

            return divisions.ToArray();
        }

        /// <summary>
        /// Clones the current scale
        /// </summary>
        public override Scale Clone()
        {
            // Passes real values, because the constructor linearizes them again.
            return new ScaleLogDouble(X, Y);
        }

        public override void AddMargin(ref double min, ref double max)
        {
            if (min == double.MaxValue) return;

            //add a margin
            double amplitude = (max - min);
            // The margin is 1% of the span's decade count in exponent units on each side, and it
            // applies only to positive bounds.
            double tenPercentExp = (amplitude < ZERO ? ZERO : Math.Log10(amplitude)) / 100.0;

            if (min > ZERO)
                min = Math.Pow(10, Math.Log10(min) - tenPercentExp);
            if (max > ZERO)
                max = Math.Pow(10, Math.Log10(max) + tenPercentExp);
        }

        public override bool SetXY(double x, double y)
        {
            double temp_X = this._X;
            double temp_Y = this._Y;
            this._X = Linearize(x);
            this._Y = Linearize(y);

            ValidateXY();

            return temp_X != this._X || temp_Y != this._Y;
        }

        /// <summary>
        ///checks if ranges isn't to small
        ///also sets imaginary margins
        /// </summary>
        protected override void ValidateXY()
        {
            if (_X > _Y)
            {
                double tmp = _Y;
                _Y = _X;
                _X = tmp;
            }

            // lets do a funny scale
            double _cenVal = (_X + _Y) / 2;
            double _diff = _Y - _X;
            //when the scale is too wide?
            //the max diff = 45 while min diff = 1E-6
            if (_diff > LIN_MAX_RANGE)
            {
                _diff = LIN_MAX_RANGE;
                _Y = _X + LIN_MAX_RANGE;
            }
            else if (_diff < LIN_MIN_RANGE)
            {
                _diff = LIN_MIN_RANGE;
                _X = _cenVal - _diff / 2;
                _Y = _cenVal + _diff / 2;
            }

            // After limiting the width, the range is shifted to stay within 1e-9..1e35 while
            // keeping its width.
            if (_X < LIN_ZERO)
            {
                _X = LIN_ZERO;
                _Y = _X + _diff;
            }
            else if (_Y > LIN_MAX)
            {
                _Y = LIN_MAX;
                _X = _Y - _diff;
            }
        }

        /// <summary>
        /// Save to XmlNode
        /// </summary>
        /// <param name="xmlOut">the xmlnode to save to</param>
        public override void SaveToXml(XmlWriter xmlOut)
        {
            // The attribute must be written before the child elements, since XmlWriter rejects
            // attributes after content.
            xmlOut.WriteAttributeString("Log", "1");
            base.SaveToXml(xmlOut);
        }
    }
}
