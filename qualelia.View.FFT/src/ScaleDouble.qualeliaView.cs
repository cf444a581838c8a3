using System;
using System.Collections.Generic;

using qualelia.Logging;

namespace qualelia.View.FFT
{
	/// <summary>
	/// Base class to handle scaling of x- and y-axes
	/// </summary>
	public abstract class ScaleDouble
	{
		#region Class member initialization

		/// <summary>
		/// The culture is captured once when the class is first used, so later culture changes do
		/// not affect the decimal separator checks.
		/// </summary>
		private static System.Globalization.NumberFormatInfo nfi = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat;

		#endregion


		#region Constants

		/// <summary>
		/// Minimum valid range for the scaling.
		/// This is used to avoid division by 0.
		/// </summary>
		public const double MIN_RANGE = 1e-6;

		/// <summary>
		/// Maximum valid range for the scaling.
		/// </summary>
		public const double MAX_RANGE = 1e30;

		/// <summary>
		/// Max Pix value (in y-value) boundary for calculation safety reasons
		/// </summary>
		public const int MAX_PIX_LIMIT = 16000;

		/// <summary>
		/// Min Pix value (in y-value) boundary for calculation safety reasons
		/// </summary>
		public const int MIN_PIX_LIMIT = -16000;

		/// <summary>
		/// The standard zooming factor when the mouse wheel is rotated
		/// </summary>
		public const float FCT_CENTER_ZOOM = 0.9f;

		#endregion


		#region Methods

		/// <summary>
		/// Sets the pixel boundaries for scaling, i.e.
		/// where y = <paramref name="pixMin"/> and
		/// where y = <paramref name="pixMax"/>.
		/// In case of the horizontal axis, <paramref name="pixMin"/>
		/// should be left of <paramref name="pixMax"/>.
		/// In case of the vertical axis, <paramref name="pixMin"/>
		/// should be above <paramref name="pixMax"/>.
		/// </summary>
		/// <param name="pixMin">The lower pixel boundary</param>
		/// <param name="pixMax">The upper pixel boundary</param>
		public abstract void UpdatePixelRatio(int pixMin, int pixMax);

		/// <summary>
		/// Calculates the tickmarks for the current scale.
		/// </summary>
		/// <param name="axis">Axis where the tickmarks are to be calculated on</param>
		/// <returns>Double tick list with tickmark values and x- or y-coordinates</returns>
		public abstract DoubleTickList CalcTicks(Axis axis);

		/// <summary>
		/// Formats the tick marks and the range display captions for text representation.
		/// </summary>
		/// <param name="axis">Axis where the formatting needs to done</param>
		public abstract void Format(Axis axis);

		/// <summary>
		/// Performs a zoom operation around a center point given in value ratio space.
		/// </summary>
		/// <param name="fctZoomCenter">The center point of the zoom operation in value ratio space</param>
		/// <param name="fctZoom">The zoom factor as a ratio between the old range and the new range of values</param>
		/// <returns>true, if zoom operation was applied. false, if it was overridden by scaleformat</returns>
		public abstract bool Zoom(double fctZoomCenter, double fctZoom);

		public abstract bool Zoom(double fctZoom);
		public abstract void Zoom(int pixFrom, int pixTo);
		public abstract void ZoomByValues(double min, double max);

		/// <summary>
		/// Pans the range of values by the conversion of
		/// <paramref name="pixFrom"/> to <paramref name="pixTo"/> in pixel space.
		/// </summary>
		/// <param name="pixFrom">Original pixel value</param>
		/// <param name="pixTo">New pixel value</param>
		/// <returns>True, if the zoom operation was applied</returns>
		public abstract bool Pan(int pixFrom, int pixTo);

		/// <summary>
		/// Clones the implementation of the ScaleDouble object
		/// and returns its clone.
		/// </summary>
		/// <returns>A clone of the object</returns>
		public abstract ScaleDouble Clone();

		public abstract bool EqualsNotOverride(ScaleDouble scaleDouble);

		#endregion


		#region Properties

		/// <summary>
		/// The type of the implemented ScaleDouble derivative class.
		/// </summary>
		public abstract ScaleType Type { get; }

		/// <summary>
		/// The lower displayed (value) boundary.
		/// </summary>
		public abstract double Min { get; }

		/// <summary>
		/// The upper displayed (value) boundary.
		/// </summary>
		public abstract double Max { get; }

		/// <summary>
		/// The lower (value-) boundary of the allowed range.
		/// </summary>
		public abstract double MinExtreme { get; }

		/// <summary>
		/// The upper (value-) boundary of the allowed range.
		/// </summary>
		public abstract double MaxExtreme { get; }

		/// <summary>
		/// The ratio of the original (value-) range and the pixel range of the scaling object.
		/// </summary>
		public abstract double Ratio { get; }

		/// <summary>
		/// Sets the allowed range of the scale evaluator
		/// </summary>
		/// <param name="min">Min value</param>
		/// <param name="max">Max value</param>
		public abstract void SetExtremeRange(double min, double max);

		public abstract void SetRange(double min, double max);

		#endregion

		#region Scaling functions

		/// <summary>
		/// Transforms an original value into a pixel value.
		/// </summary>
		/// <param name="value">The original value</param>
		/// <returns>The integer pixel value of the transformation</returns>
		public abstract int TransformToPixel(double value);

		/// <summary>
		/// Transforms an original value into a pixel value without limiting the range of the pixel value
		/// </summary>
		/// <param name="value">The original value</param>
		/// <returns>The integer pixel value of the transformation</returns>
		public abstract int TransformToPixelWithoutLimit(double value);

		/// <summary>
		/// Transforms an original value into a pixel value.
		/// </summary>
		/// <param name="value">The original value</param>
		/// <returns>The double pixel value of the transformation</returns>
		public abstract double TransformToContinuousPixel(double value);

		/// <summary>
		/// Transforms an array of original values into an array of pixel values
		/// </summary>
		/// <param name="values">The original values</param>
		/// <returns>The integer pixel values of the transformation</returns>
		public abstract int[] TransformToPixel(double[] values);

		/// <summary>
		/// Transforms an array of original values into an array of pixel values without limiting the range of the pixel values
		/// </summary>
		/// <param name="values">The original values</param>
		/// <returns>The integer pixel values of the transformation</returns>
		public abstract int[] TransformToPixelWithoutLimit(double[] values);

		/// <summary>
		/// Transforms a pixel value into an original value.
		/// </summary>
		/// <param name="pixValue">The pixel value</param>
		/// <returns>The original value of the transformation</returns>
		public abstract double TransformToScale(int pixValue);

		/// <summary>
		/// Transforms a pixel value into an original value.
		/// </summary>
		/// <param name="pixValue">The pixel value</param>
		/// <returns>The unrounded original value of the transformation</returns>
		public abstract double TransformToScaleFromContinuousPixel(double pixValue);
		#endregion

		#region Events

		/// <summary>Occurs, when the scale has changed.</summary>
		public event EventHandler Scaled;

		/// <summary>
		/// Fires Scaled event when the scale has changed
		/// </summary>
		protected void FireScaled()
		{
			if (Scaled != null)
			{
				Scaled(this, EventArgs.Empty);
			}
		}

		#endregion Events


		#region Static methods

		/// <summary>
		/// Fixed-point formatting with trailing zeros and a bare separator removed: 2.500 with
		/// precision 3 gives "2.5".
		/// </summary>
		public static string FormatStandard(double value, int precision)
		{
			string text = value.ToString("f" + precision.ToString());
			// Integers are left alone, so zeros before the decimal point are never trimmed.
			if(text.Contains(nfi.NumberDecimalSeparator))
			{
				text = text.TrimEnd('0');
				if(text.EndsWith(nfi.NumberDecimalSeparator)) text=text.Remove(text.Length-1);
			}
			return text;
		}


		/// <summary>
		/// Formats a value in scientific format
		/// </summary>
		/// <param name="value">Value</param>
		/// <param name="precision">precision</param>
		/// <returns>string</returns>
		public static string FormatScientific(double value, int precision)
		{			
			if (double.IsNaN(value) || double.IsInfinity(value))
				return "?";

			try
			{
				string text = value.ToString("e" + precision.ToString());

				int eindex = text.IndexOf('e');
				string valuepart = text.Substring(0, eindex).TrimEnd('0');
				if(valuepart.EndsWith(nfi.NumberDecimalSeparator)) 
					valuepart = valuepart.Remove(valuepart.Length-1);
				string exponentsign = text.Substring(eindex + 1, 1);				
				string exponentvalue = text.Substring(eindex + 2).TrimStart('0');
			    // An exponent made only of zeros would trim to empty, so it is written as "0".
			    return valuepart + "e" + exponentsign + (String.IsNullOrEmpty(exponentvalue) ? "0" : exponentvalue);
			}
			catch (Exception)
			{
                garroVik.DebugFormat(String.Format("!!! EXCEPTION IN FORMATSCIENTIFIC value {0} precision {1}", value, precision));
                throw;
			}
		}

		/// <summary>
		/// Creates ScaleDouble derivatives according to <paramref name="type"/>.
		/// </summary>
		/// <param name="type">Type of the wanted ScaleDouble derivative</param>
		/// <param name="min">Minimum initial value on scale</param>
		/// <param name="max">Maximum initial value on scale</param>
		/// <returns></returns>
		public static ScaleDouble Create(ScaleType type, double min, double max)
		{
			// Without explicit extremes the allowed range is the full double range.
			return Create(type, double.MinValue, double.MaxValue, min, max);
		}

		/// <summary>
		/// Creates ScaleDouble derivatives according to <paramref name="type"/>.
		/// </summary>
		/// <param name="type">Type of the wanted ScaleDouble derivative</param>
		/// <param name="minExtreme">Minimum extreme value</param>
		/// <param name="maxExtreme">Maximum extreme value</param>
		/// <param name="min">Minimum initial value on scale</param>
		/// <param name="max">Maximum initial value on scale</param>
		/// <returns></returns>
		public static ScaleDouble Create(ScaleType type, double minExtreme, double maxExtreme, double min, double max)
		{
			if (type == ScaleType.Linear)
			{
				return new ScaleLin(minExtreme, maxExtreme, min, max);
			}
			else if (type == ScaleType.LinearInverted)
			{
				return new ScaleLinInverted(minExtreme, maxExtreme, min, max);
			}
			else if (type == ScaleType.Logarithmic)
			{
				return new ScaleLog(minExtreme, maxExtreme, min, max);
			}
			else if (type == ScaleType.LogarithmicInverted)
			{
				return new ScaleLogInverted(minExtreme, maxExtreme, min, max);
			}
			else if (type == ScaleType.DecibelAmpl)
			{
				return new ScaleDecibel(minExtreme, maxExtreme, min, max);
			}
			else
			{
				throw new NotSupportedException("ScaleType not supported.");
			}
		}

		#endregion
	}
}
