/*
 * Provides the value-to-pixel scale abstraction for chart axes together with the tick data it
 * produces. DoubleTick carries a tick's pixel position, its value and its label. DoubleTickList
 * holds a calculated set of ticks plus two linear-layout parameters. ScaleDouble declares the
 * mapping, zoom, pan and range operations that concrete scales implement, and raises Scaled for
 * listeners. It also offers culture-aware number formatting helpers and a factory that picks the
 * concrete scale from a ScaleType.
 */
using System;
using System.Collections.Generic;
using System.Text;

using qualelia.View.Utility;
using qualelia.View.Utility.UserStrings.UI;

namespace qualelia.View.Orbit
{
    /// <summary>
    /// Ticks sort by their value, not by pixel position or label.
    /// </summary>
    class DoubleTick : IComparable<DoubleTick>, IComparable
    {
        public int pos;
        UserString userString;
        double valuePos;

        public bool drawTick;

        /// <summary>
        /// Leaves pos and the value at 0 and drawTick false. The other constructors set drawTick to
        /// true through Init.
        /// </summary>
        public DoubleTick()
        {
            userString = UserString.FromString("");
        }
        public DoubleTick(int pos, double value, UserString label)
        {
            Init(pos, value, label);
        }

        public DoubleTick(int pos, double value, string fixedLabel)
        {
            Init(pos, value, UserString.FromString(fixedLabel));
        }

        void Init(int pos, double value, UserString label)
        {
            // Without a label, the value's default ToString text becomes a fixed label.
            if (label is null)
            {
                this.userString = UserString.FromString(value.ToString());
            }
            else
            {
                this.userString = label;
            }

            this.drawTick = true;
            this.pos = pos;
            this.valuePos = value;
        }

        public bool Visible
        {
            get
            {
                // A tick is hidden only when its label is dictionary-based and has empty content.
                // Any fixed text, even empty, counts as visible.
                return !(userString.UseDictionary && userString.Content == "");
            }
        }

        public UserString Label
        {
            get { return userString; }
            set { userString = value; }
        }

        public string FixedLabel
        {
            get { return userString.Content; }
        }

        #region IComparable<DoubleTick> Members

        /// <summary>
        /// Compares valuePos, the value exposed as RelativePosition, so List.Sort orders ticks
        /// along the scale.
        /// </summary>
        public int CompareTo(DoubleTick other)
        {
            return valuePos.CompareTo(other.valuePos);
        }

        #endregion

        #region IComparable Members

        public int CompareTo(object other)
        {
            DoubleTick dt = other as DoubleTick;
            return CompareTo(dt);
        }

        #endregion

        public void UpdateFixedLabel(string t)
        {
            userString = UserString.FromString(t);
        }

        public double RelativePosition
        {
            get { return valuePos; }
            set { valuePos = value; }
        }

        public DoubleTick Clone()
        {
            // The copy shares the same UserString instance. Because it goes through Init, its
            // drawTick is true whatever the source had.
            return new DoubleTick(pos, valuePos, userString);
        }

        public override string ToString()
        {
            return "Tick: " + userString + " Position: " + valuePos.ToString();
        }


    }

    class DoubleTickList
    {
        /// <summary>
        /// Copied by Clone along with the ticks but otherwise only stored here.
        /// </summary>
        public double linTickFct;
        public int linStartIndex;
        public List<DoubleTick> ticks;

        public DoubleTickList()
        {
            ticks = new List<DoubleTick>();
        }

        /// <summary>
        /// Strips leading zeros from the exponent after the sign, and drops a zero exponent
        /// entirely. "2.5e+08" becomes "2.5e+8", and "2.5e+00" becomes "2.5". Only a lowercase 'e'
        /// is recognised.
        /// </summary>
        public static string RemoveZeros(string str)
        {
            //somehow still sometimes 2.5e+8 is shown in plr...
            int indexOfE = str.IndexOf("e");
            if (indexOfE >= 0)
            {
                // j starts on the sign character. The loop checks the character after j, so the
                // sign itself is never counted as a zero.
                int j = indexOfE + 1;
                while (j < str.Length - 1 && str[j+1] == '0') j++;
                if (j == str.Length - 1)
                {
                    return str.Substring(0, indexOfE);
                }
                else if (j > indexOfE + 1)
                {
                    // Removes the j - indexOfE - 1 zeros that follow the sign. For "2.5e+08",
                    // indexOfE is 3 and j ends at 5, so one character is removed at index 5.
                    return str.Remove(indexOfE + 2, j - indexOfE - 1);
                }
            }
            return str;
        }

        public DoubleTickList Clone()
        {
            DoubleTickList list = new DoubleTickList();
            // Ticks are cloned one by one, so editing the copy's ticks leaves this list unchanged.
            foreach (DoubleTick dt in this.ticks)
            {
                list.ticks.Add(dt.Clone());
            }
            list.linTickFct = this.linTickFct;
            list.linStartIndex = this.linStartIndex;
            return list;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (DoubleTick dt in ticks)
            {
                sb.AppendLine(dt.ToString());
            }
            return sb.ToString();
        }

    }

    abstract class ScaleDouble
    {
        #region abstract interface
        /// <summary>
        /// Concrete scales recompute their value-to-pixel ratio from this pixel span.
        /// </summary>
        public abstract void UpdatePixelRatio(int pixMin, int pixMax);
        public abstract DoubleTickList CalcTicks(Axis axis);
        public abstract void FormatWithPrecision(Axis axis, int decimalPlaces);
        public abstract void Format(Axis axis);
        public abstract bool Zoom(double fctZoomCenter, double fctZoom);
        public abstract void Zoom(int pixFrom, int pixTo);
        public abstract void ZoomByValues(double min, double max);
        public abstract bool Pan(int pixFrom, int pixTo);
        
        public abstract double GetPixelRatio();

        public abstract ScaleDouble Clone();

        public abstract ScaleType Type { get;}
        public abstract double Min { get; }
        public abstract double Max { get; }
        public abstract double MinExtreme { get; }
        public abstract double MaxExtreme { get; }

        public abstract void SetExtremeRange(double min, double max);
        public abstract void SetRange(double min, double max);

        public abstract int TransformToPixel(double value);
        public abstract double TransformToContinuousPixel(double value);
        public abstract int[] TransformToPixel(double[] values);
        public abstract int[] TransformToPixel(List<double> values, int iStart, int count);
        public abstract double TransformToScale(int pixValue);
        #endregion

        public event EventHandler Scaled;
        protected void FireScaled()
        {
            // The null check lets scales rescale before anyone has subscribed.
            if(Scaled != null) Scaled(this, EventArgs.Empty);
        }

        public const double MIN_RANGE = 1e-6;
        public const double MAX_RANGE = 1e12;
        public const int MAX_PIX_LIMIT = 16000;
        public const int MIN_PIX_LIMIT = -16000;
        public const float FCT_CENTER_ZOOM = 0.9f;



        /// <summary>
        /// Captured once, when the type is first used, from the culture of that thread. A later
        /// change of the thread culture does not update it.
        /// </summary>
        static System.Globalization.NumberFormatInfo nfi = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat;

        /// <summary>
        /// truncates trailing zeros and decimal separator
        /// </summary>
        internal static String FormatStandard(Double value, int precision)
        {
            // Example: 2.5 with precision 3 gives "2.500", which is trimmed to "2.5". 3.0 with
            // precision 2 gives "3.00", then "3.", then "3".
            String valueStr = value.ToString("f" + precision.ToString());

            // Trimming only when a separator is present keeps integer zeros: precision 0 turns 120
            // into "120", and the zeros survive.
            if (valueStr.Contains(nfi.NumberDecimalSeparator))
            {
                valueStr = valueStr.TrimEnd('0');
                if (valueStr.EndsWith(nfi.NumberDecimalSeparator))
                {
                    valueStr = valueStr.Remove(valueStr.Length - 1);
                }
            }


            return valueStr;
        }

        internal static String FormatScientific(Double value, int precision)
        {
            // The "e" format writes a signed exponent of at least three digits. For example,
            // 1234.5 with precision 3 gives "1.235e+003", which comes out as "1.235e+3".
            String valueStr = value.ToString("e" + precision.ToString());

            int indexE = valueStr.IndexOf('e');
            string prefix = valueStr.Substring(0, indexE).TrimEnd('0');
            if (prefix.EndsWith(nfi.NumberDecimalSeparator)) prefix = prefix.Remove(prefix.Length - 1);

            string sign = valueStr.Substring(indexE + 1, 1);
            // Leading exponent zeros are removed. An all-zero exponent becomes "0", so 1.0 with
            // precision 2 ends as "1e+0".
            string postfix = valueStr.Substring(indexE + 2).TrimStart('0');
            
            return prefix + "e" + sign + (String.IsNullOrEmpty(postfix) ? "0" : postfix);
        }


        /// <summary>
        /// static factory
        /// </summary>
        public static ScaleDouble Create(ScaleType type, double min, double max)
        {
            // Passes the full double range as extremes, so only min and max limit the scale.
            return Create(type, double.MinValue, double.MaxValue, min, max);
        }
        public static ScaleDouble Create(ScaleType type, double minExtreme, double maxExtreme,  double min, double max)
        {
            // Linear and logarithmic types both get ScaleLin. Only Relative gets its own class,
            // and any other type throws NotSupportedException.
            if (type == ScaleType.Linear || type == ScaleType.Logarithmic)
            {
                return new ScaleLin(minExtreme, maxExtreme, min, max);
            }
            else if (type == ScaleType.Relative)
            {
                return new ScaleRelative(minExtreme, maxExtreme, min, max);
            }
            throw new NotSupportedException("ScaleType not supported.");
        }

        /// <summary>
        /// The base scale passes values through unchanged. Subclasses may override this pair to
        /// apply a transform and its inverse.
        /// </summary>
        public virtual double GetTransformedValue(AxisValue axisValue, double v)
        {
            return v;
        }

        public virtual double GetDetransformedValue(AxisValue axisValue, double transformedValue, bool bPositiveResult)
        {
            return transformedValue;
        }
    }
}
