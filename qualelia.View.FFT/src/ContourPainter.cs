/*
 * Turns a list of curve data records into a colored contour image. Each record becomes one plane:
 * a row of ARGB colors with one entry per base-axis pixel. The planes are stacked along the time,
 * record or signal axis. ContourPixels.CalculatePixels maps every pixel to a data bin through the
 * PixelInfo scales and picks its color after linear, decibel or log normalisation.
 * ContourPainter.Replace recomputes all planes, while ReplaceWithReuse keeps computed planes when
 * the scales and pixel count are unchanged. UpdateBitmap then sizes the bitmap, fills each bitmap
 * row from the nearest plane or a blend of two planes, and copies the buffer into the bitmap that
 * PaintContourBitmap draws.
 */
using qualelia.View.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValueAxis = qualelia.View.FFT.AxisValue;

namespace qualelia.View.FFT
{
	/// <summary>
	/// An int buffer paired with an id, as handed out by arrayManager.NewArray; as a struct, copies
	/// share the same int[] but each copy holds its own ArrayId.
	/// </summary>
	public struct ReusableArray
	{
		public int[] Array;
		public int ArrayId;

		public ReusableArray(int id, int size)
		{
			Array   = new int[size];
			ArrayId = id;
		}
	}



	/// <summary>
	/// Snapshot of the base scale, the value scale and the pixel count that the planes were
	/// computed with; UpdatePixelInfo compares the live axes against it to decide whether every
	/// plane must be recomputed.
	/// </summary>
	public struct PixelInfo
	{
		private ScaleDouble baseScale;
		public ScaleDouble Scale
		{
			get { return baseScale; }
			set { baseScale = value; }
		}

		public ScaleDouble ValueScale { get; set; }

		public int NrPixels { get; set; }

		/// <summary>
		/// These read baseScale directly and throw NullReferenceException after Clear has set Scale
		/// to null.
		/// </summary>
		public double Min      => baseScale.Min;
		public double Max      => baseScale.Max;
		public double ValueMin => ValueScale.Min;
		public double ValueMax => ValueScale.Max;

		/// <summary>
		/// Clearing Scale makes the next UpdatePixelInfo report a change; ValueScale is left as it
		/// was.
		/// </summary>
		public void Clear()
		{
			Scale    = null;
			NrPixels = 0;
		}
	}



	/// <summary>
	/// One plane: the source record and the color row computed from it.
	/// </summary>
	public class ContourPixels
	{
		public CurveData CurveData;
		public ReusableArray Pixels;

		public ContourPixels(CurveData curveData, ReusableArray array)
		{
			CurveData = curveData;
			Pixels    = array;
		}

		/// <summary>
		/// Fills Pixels.Array[0..NrPixels) with ARGB colors; the array must hold at least NrPixels
		/// entries.
		/// </summary>
		public void CalculatePixels(ColorManager colorManager, PixelInfo pixelInfo, Curve curve)
		{
			int[] pixels   = Pixels.Array;
			int pixelCount = pixelInfo.NrPixels;
			// Despite its name, this holds the chart color as ARGB; pixels that map outside the
			// data get it.
			int nrColors   = colorManager.Manager.GetResourceSettings().chartColor.ToArgb();

			bool interpolate = colorManager.Settings.CurrentColorScheme.InterpolateFrequencies;

			double[] calcPointData = CurveData.GetData(colorManager.Manager.BandSpectrum, curve.BandCurveFunction, curve.BandFunctionDifferenceConfig, curve.EventMode, curve.TeachReferenceForLimits);

			double dataDelta = CurveData.GetDeltaBase();
			// Without interpolation, the half-bin offset makes truncation round to the nearest
			// bin: with delta 10, position 14 gives (14+5)/10 = 1.9, which is bin 1, and position
			// 16 gives 2.1, which is bin 2. With interpolation the offset is 0, so the fraction
			// becomes the blend weight.
			double dataDeltaOffset = interpolate ? 0 : dataDelta/2;

			// The branch is chosen by the runtime type of ValueScale; any type other than these
			// two is treated as linear.
			ScaleDecibel scaleDecibel = pixelInfo.ValueScale as ScaleDecibel;
			ScaleLog scaleLog         = pixelInfo.ValueScale as ScaleLog;

			if (scaleDecibel == null && scaleLog == null)
			{
				// *** Linear ***
				double yMin = pixelInfo.ValueMin;
				double yMax = pixelInfo.ValueMax;

				// When max is not above min, the method returns early and the array keeps its
				// previous contents.
				double magnitudeSpan = yMax - yMin;

				// Avoid division by zero;
				if (magnitudeSpan <= 0)
					return;

				// Legacy behavior: Not going out-of-bounds in range.
				for (int r = 0; r < pixelCount; r++)
				{
					// (double yd) dataIndexD
					double dataIndexD = (pixelInfo.Scale.TransformToScale(r) + dataDeltaOffset) / dataDelta;
					// The cast truncates toward zero, so positions between -1 and 0 pass the
					// bounds check and use bin 0.
					int dataIndex     = (int)dataIndexD;

					if (dataIndex < 0 || dataIndex >= calcPointData.Length)
					{
						pixels[r] = nrColors;
						continue;
					}

					int result;

					if (interpolate)
					{
						// Path with interpolation.
						int i1 = dataIndex;
						// i2 is the next bin, or i1 itself when dataIndexD is whole; at the last
						// bin it is clamped back to i1.
						int i2 = (int)Math.Ceiling(dataIndexD);

						if (i2 >= calcPointData.Length)
							i2 = i1;

						// Values inside the value range give 0..1; values outside are passed to
						// GetColor below 0 or above 1.
						double d1 = (calcPointData[i1] - yMin) / magnitudeSpan;
						double d2 = (calcPointData[i2] - yMin) / magnitudeSpan;

						int color1 = colorManager.GetColor(d1);
						int color2 = colorManager.GetColor(d2);

						double part = dataIndexD - i1;
						double partInv = 1 - part;

						// Each channel is blended by weight, and alpha is forced to 0xFF. Example:
						// part 0.25 with red 200 and 100 gives 0.75*200 + 0.25*100 = 175; the byte
						// cast truncates fractions.
						result = unchecked((int)0xFF000000) | ((byte)((partInv * ((color1 >> 16) & 0xFF)) + (part * ((color2 >> 16) & 0xFF))) << 16) | ((byte)((partInv * ((color1 >> 8) & 0xFF)) + (part * ((color2 >> 8) & 0xFF))) << 8) | (byte)((partInv * ((color1) & 0xFF)) + (part * ((color2) & 0xFF)));
					}
					else
					{
						double dataValue = calcPointData[dataIndex];

						double magnitudePercent = (dataValue - yMin) / magnitudeSpan;

						result = colorManager.GetColor(magnitudePercent);
					}

					pixels[r] = result;
				}
			}
			else if (scaleDecibel != null)
			{
				// *** Decibel ***
				double yMin = ScaleDecibel.LinearizeStatic(pixelInfo.ValueMin);
				// Same as the linear path, but both limits and every data value go through
				// ScaleDecibel.LinearizeStatic before normalising.
				double yMax = ScaleDecibel.LinearizeStatic(pixelInfo.ValueMax);

				double magnitudeSpan = yMax - yMin;

				// Avoid division by zero;
				if (magnitudeSpan <= 0)
					return;

				// Legacy behavior: Not going out-of-bounds in range.
				for (int r = 0; r < pixelCount; r++)
				{
					// (double yd) dataIndexD
					double dataIndexD = (pixelInfo.Scale.TransformToScale(r) + dataDeltaOffset) / dataDelta;
					int dataIndex     = (int)dataIndexD;

					if (dataIndex < 0 || dataIndex >= calcPointData.Length)
					{
						pixels[r] = nrColors;
						continue;
					}

					int result;

					if (interpolate)
					{
						// Path with interpolation.
						int i1 = dataIndex;
						int i2 = (int)Math.Ceiling(dataIndexD);

						if (i2 >= calcPointData.Length)
							i2 = i1;

						double d1 = (ScaleDecibel.LinearizeStatic(calcPointData[i1]) - yMin) / magnitudeSpan;
						double d2 = (ScaleDecibel.LinearizeStatic(calcPointData[i2]) - yMin) / magnitudeSpan;

						int color1 = colorManager.GetColor(d1);
						int color2 = colorManager.GetColor(d2);

						double part = dataIndexD - i1;
						double partInv = 1 - part;

						result = unchecked((int)0xFF000000) | ((byte)((partInv * ((color1 >> 16) & 0xFF)) + (part * ((color2 >> 16) & 0xFF))) << 16) | ((byte)((partInv * ((color1 >> 8) & 0xFF)) + (part * ((color2 >> 8) & 0xFF))) << 8) | (byte)((partInv * ((color1) & 0xFF)) + (part * ((color2) & 0xFF)));
					}
					else
					{
						double dataValue = ScaleDecibel.LinearizeStatic(calcPointData[dataIndex]);

						double magnitudePercent = (dataValue - yMin) / magnitudeSpan;

						result = colorManager.GetColor(magnitudePercent);
					}

					pixels[r] = result;
				}
			}
			else if (scaleLog != null)
			{
				// *** Logarithmic ***
				double yMin = ScaleLog.LinearizeStatic(pixelInfo.ValueMin);
				// Same as the linear path, with ScaleLog.LinearizeStatic applied to the limits and
				// to every data value.
				double yMax = ScaleLog.LinearizeStatic(pixelInfo.ValueMax);

				double magnitudeSpan = yMax - yMin;

				// Avoid division by zero;
				if (magnitudeSpan <= 0)
					return;

				// Legacy behavior: Not going out-of-bounds in range.
				for (int r = 0; r < pixelCount; r++)
				{
					// (double yd) dataIndexD
					double dataIndexD = (pixelInfo.Scale.TransformToScale(r) + dataDeltaOffset) / dataDelta;
					int dataIndex     = (int)dataIndexD;

					if (dataIndex < 0 || dataIndex >= calcPointData.Length)
					{
						pixels[r] = nrColors;
						continue;
					}

					int result;

					if (interpolate)
					{
						// Path with interpolation.
						int i1 = dataIndex;
						int i2 = (int)Math.Ceiling(dataIndexD);

						if (i2 >= calcPointData.Length)
							i2 = i1;

						double d1 = (ScaleLog.LinearizeStatic(calcPointData[i1]) - yMin) / magnitudeSpan;
						double d2 = (ScaleLog.LinearizeStatic(calcPointData[i2]) - yMin) / magnitudeSpan;

						int color1 = colorManager.GetColor(d1);
						int color2 = colorManager.GetColor(d2);

						double part = dataIndexD - i1;
						double partInv = 1 - part;

						result = unchecked((int)0xFF000000) | ((byte)((partInv * ((color1 >> 16) & 0xFF)) + (part * ((color2 >> 16) & 0xFF))) << 16) | ((byte)((partInv * ((color1 >> 8) & 0xFF)) + (part * ((color2 >> 8) & 0xFF))) << 8) | (byte)((partInv * ((color1) & 0xFF)) + (part * ((color2) & 0xFF)));
					}
					else
					{
						double dataValue = ScaleLog.LinearizeStatic(calcPointData[dataIndex]);

						double magnitudePercent = (dataValue - yMin) / magnitudeSpan;

						result = colorManager.GetColor(magnitudePercent);
					}

					pixels[r] = result;
				}
			}
		}
	}



	public class ContourPainter : Painter
	{
		private readonly ArrayManager arrayManager;

		/// <summary>
		/// Planes in the order the records were passed in; the binary searches below expect this
		/// order to rise with time or with the sorting signal.
		/// </summary>
		private readonly List<ContourPixels> sortedPlanePixels;

		private PixelInfo pixelInfo;

		private Bitmap bitmap;
		private int pixelsWidth;
		private int pixelsHeight;
		/// <summary>
		/// Upper limit for each bitmap dimension.
		/// </summary>
		private const int maxSize = 4096;
		/// <summary>
		/// Starts empty so that Clear works before the first UpdateBitmapAndPixelArray.
		/// </summary>
		private int[] pixels = Array.Empty<int>();

		public ContourPainter(Manager manager, ICurve curve) : base(manager, curve)
		{
			arrayManager = new ArrayManager();

			sortedPlanePixels = new List<ContourPixels>();
		}

		/// <summary>
		/// Only the painter of the synchronization curve reports itself active.
		/// </summary>
		public override bool Active => Manager.AcManager.GetSynchronizationCurve() == curve;
		public Manager Manager => (Manager)manager;

		public override CurveStyle CurveStyle => CurveStyle.Contour;



#region Bitmap-to-Chart painting

		public void PaintContourBitmap(Graphics gfx)
		{
			if (bitmap != null)
			{
				var oldTrans = gfx.Transform;
				// Both transforms are prepended, so bitmap (x, y) is drawn at (y, x). The base
				// axis then runs down and the planes run across, which is a transpose rather than
				// a plain rotation.
				if (Manager.LayoutManager.BaseAlign == Orientation.Horizontal)
				{
					gfx.DrawImage(bitmap, new System.Drawing.Rectangle(new Point(0, 0), bitmap.Size));
				}
				else
				{
					gfx.RotateTransform(-90);
					gfx.ScaleTransform(-1, 1);

					gfx.DrawImage(bitmap, new System.Drawing.Rectangle(new Point(0, 0), bitmap.Size));
				}
				// Restores the caller's transform after either branch.
				gfx.Transform = oldTrans;
			}
		}
#endregion // Bitmap-to-Chart

#region Painting



		// curveData is the pool of curve data for this curve.  Already filtered on time range.
		// Sets curveDataPixels to a couple of pixels per curve data.
		public override void Replace(IEnumerable<ICurveData> curveData, bool showInspectraXZones)
		{
			// Read before Clear, because Clear resets NrPixels to 0.
			int oldNrPixels   = pixelInfo.NrPixels;
			int oldNrArrays   = arrayManager.NrArrays;

			Clear();
			UpdatePixelInfo();

			// Plane arrays are reallocated only when the pixel count or the configured plane count
			// differ from before.
			if (oldNrPixels != pixelInfo.NrPixels || oldNrArrays != Manager.LayoutManager.PlaneCountSetting)
			{
				arrayManager.InitializeArrays(Manager.LayoutManager.PlaneCountSetting, pixelInfo.NrPixels);
			}

			// For other curve types the painter stays cleared and the bitmap is not updated.
			if (!(curve is Curve curveBand))
				return;

			// The explicit foreach type casts each item, so a record that is not CurveData throws
			// InvalidCastException.
			foreach (CurveData cd in curveData)
			{
				var cdPixels = CreateCurveDataPixels(cd);

				cdPixels.CalculatePixels(Manager.ColorManager, pixelInfo, curveBand);

				sortedPlanePixels.Add(cdPixels);
			}

			UpdateBitmap();
		}

		public override void ReplaceWithReuse(IEnumerable<ICurveData> paintData, bool showInspectraXZones)
		{
			// UpdatePixelInfo stores the new scales when it reports a change, so Replace sees them
			// already in place.
			bool ok = UpdatePixelInfo();

			// Scales changed: recalculate all.
			if (ok)
			{
				Replace(paintData, showInspectraXZones);
				return;
			}

			if (!(curve is Curve curveBand))
				return;

			// Maps each record to its computed plane so that records still present keep their
			// colors; planes whose records are absent from paintData are dropped.
			Dictionary<ICurveData, ContourPixels> dict = new Dictionary<ICurveData, ContourPixels>();
			foreach (var cd in sortedPlanePixels)
			{
				dict[cd.CurveData] = cd;
			}

			// In this painter and in this function, but not in all painters, reuse a drawn data set from the pool.
			sortedPlanePixels.Clear();

			foreach (var cd in paintData)
			{
				if (!dict.TryGetValue(cd, out var cdPixels))
				{
					cdPixels = CreateCurveDataPixels(cd as CurveData);
					cdPixels.CalculatePixels(Manager.ColorManager, pixelInfo, curveBand);
				}

				sortedPlanePixels.Add(cdPixels);
			}

			UpdateBitmap();
		}

		// Call this again after changing the axis to fix offsets for the whole chart.
		public void UpdateBitmap()
		{
			// Data and settings may have not changed, 'only' the chart size did.
			UpdateBitmapAndPixelArray();

			// The order matters: the buffer is resized first, then filled, then copied into the
			// bitmap.
			CalculateBitmapPixels();
			ApplyPixelsToBitmap();
		}


#endregion // Painting



		private ContourPixels CreateCurveDataPixels(CurveData cd)
		{
			// Fetch or new color data instance.
			ReusableArray r = arrayManager.NewArray();
			return new ContourPixels(cd, r);
		}



		private bool UpdatePixelInfo()
		{
			// The value scale comes from the synchronization curve's value axis, and the pixel
			// scale from the shared base axis.
			ValueAxis valueAxis = Manager.AcManager.GetValueAxis(Manager.AcManager.GetSynchronizationCurve());

			var valueScale    = valueAxis           .CurrentScale;
			var sharedScaleY  = Manager.AbManager.BaseAxis   .CurrentScale;
			int nrPixelsShare = Manager.AbManager.BaseAxis.Control.PixelRange;

			// A null Scale, set by Clear, always counts as a change.
			bool changed = pixelInfo.Scale == null
			               || !valueScale  .EqualsNotOverride(pixelInfo.ValueScale)
			               || !sharedScaleY.EqualsNotOverride(pixelInfo.Scale)
			               || pixelInfo.NrPixels != nrPixelsShare;

			if (changed)
			{
				// Clones are stored so that later edits to the live scales show up as differences
				// on the next call.
				pixelInfo.ValueScale = valueScale.Clone();
				pixelInfo.Scale      = sharedScaleY.Clone();
				pixelInfo.NrPixels   = nrPixelsShare;
			}

			return changed;
		}



		public override void Clear()
		{
			pixelInfo.Clear();

			sortedPlanePixels.Clear();

			// Zero is fully transparent in the bitmap's format; ApplyPixelsToBitmap pushes the
			// cleared buffer into the bitmap.
			Array.Clear(pixels, 0, pixels.Length);

			ApplyPixelsToBitmap();
		}



		/// <summary>
		/// Fills one bitmap row per y, and each row spans the base axis with width pixels.
		/// </summary>
		public void UpdatePixelArray(int[] allPixels, int width, int height)
		{
			// Returns without writing when the buffer is too small or when the planes were
			// computed for a different pixel count than width.
			if (width*height > allPixels.Length)
				return;

			if (pixelInfo.NrPixels != width)
				return;

			// Rows that get no plane below stay 0, which is transparent.
			Array.Clear(allPixels, 0, allPixels.Length);

			bool interpolate = Manager.ColorManager.Settings.CurrentColorScheme.InterpolatePlanes;
			// Blending needs two planes.
			if (sortedPlanePixels.Count < 2)
				interpolate = false;

			for (int y = 0; y < height; y++)
			{
				float planeIndex = GetPlaneIndexPixel(y);

				if (planeIndex == -1)
					continue;

				int baseOffset = y * width;

				bool interpolateRow = interpolate;
				if (interpolateRow)
				{
					// Provide background for undefined interpolation.
					int d = (int)Math.Floor(planeIndex);

					// Positions before plane 0 or past the last plane fall back to the nearest
					// plane.
					if (d+1 >= sortedPlanePixels.Count || d < 0)
						interpolateRow = false;
				}

				if (interpolateRow)
				{
					// Example: planeIndex 2.3 blends 70% of plane 2 with 30% of plane 3, channel
					// by channel, with alpha 0xFF.
					float high = planeIndex-(int)Math.Floor(planeIndex);
					float low = 1-high;

					int i1         = (int)Math.Floor(planeIndex);
					ContourPixels clFront = sortedPlanePixels[i1];
					ContourPixels clRear  = sortedPlanePixels[i1+1];
					int[] pxlFront = clFront.Pixels.Array;
					int[] pxlRear  = clRear.Pixels.Array;

					for (int x = 0; x < width; x++)
					{
						int color = unchecked((int)0xFF000000)
						            | ((byte)((low*((pxlFront[x] >> 16) & 0xFF)) + (high*((pxlRear[x] >> 16) & 0xFF)))<<16)
						            | ((byte)((low*((pxlFront[x] >> 8) & 0xFF)) + (high*((pxlRear[x] >> 8) & 0xFF)))<<8)
						            | (byte)((low*((pxlFront[x] >> 0) & 0xFF)) + (high*((pxlRear[x] >> 0) & 0xFF)));

						allPixels[baseOffset+x] = color;
					}
				}
				else
				{
					// Take the nearest index, rounded.
					// (Clamp value inside coordinate bounds.)
					int i1 = Math.Max(0, Math.Min(sortedPlanePixels.Count-1, (int)Math.Round(planeIndex)));

					// The index is rounded half to even, so 2.5 picks plane 2 and 3.5 picks plane
					// 4. Every plane array must hold at least width entries.
					Array.Copy(sortedPlanePixels[i1].Pixels.Array, 0, allPixels, baseOffset, width);
					continue;
				}
			}
		}



		// Returns index into planes.
		// - pixel is the pixel in the (rotated) bitmap. (continuous pixels, not rounded to index)
		// (> 0 __ <= planePixels.Count - 1)
		private float GetPlaneIndexPixel(int pixel)
		{
			AxisTimeType type    = Manager.AtManager.Axis.CurrentAxisTimeType;
			// A NaN value means the row has no axis position, and the row is skipped.
			double       value   = Manager.AtManager.Axis.CurrentScale.TransformToScaleFromContinuousPixel(pixel);
			if (double.IsNaN(value))
				return -1;

			double       planeIndex;

			if (type == AxisTimeType.IndexBased)
			{
				double record      = Manager.LayoutManager.GetRecordNumber(value);

				// Record -> value of a set of planes.
				double nrMissing = Manager.LayoutManager.PlaneCountSetting - sortedPlanePixels.Count;
				// With fewer stored planes than PlaneCountSetting, records map onto the last
				// planes. Example: a setting of 10 with 7 planes maps record 5 to plane 2.
				planeIndex = record - nrMissing;
			}
			else if (type == AxisTimeType.TimeStamps)
			{
				planeIndex = GetPlaneIndexByTime(value);
			}
			else // Signal-based.
			{
				planeIndex = GetPlaneIndexBySignal(value);
			}

			// Accepts -0.5 to Count-0.5 so that rounding stays in range; with 4 planes, 3.4 is
			// kept and 3.6 is rejected. The -1 returned by the helpers is rejected here as well.
			if (planeIndex < -0.5 || planeIndex > sortedPlanePixels.Count - 0.5)
				return -1;

			return (float)planeIndex;
		}



		// Returns a (continuous) plane index 0..<plane count.
		private double GetPlaneIndexByTime(double timeMs)
		{
			if (sortedPlanePixels.Count == 0)
				return -1;

			double testTimestamp;

			// Time (from axis) is relative to last timestamp.
			long lastTimestamp = sortedPlanePixels[sortedPlanePixels.Count - 1].CurveData.CenterTime;
			// Axis milliseconds are scaled by 10000 into CenterTime units and measured from the
			// newest plane.
			if (Manager.LayoutManager.Settings.OldestPlaneInFront)
			{
				// In this layout the search walks the planes in reverse order and maps its result
				// back.
				testTimestamp = lastTimestamp+timeMs*  10000.0;                                         // Older value.
				return SearchPlaneIndexByTime(sortedPlanePixels, false, testTimestamp, 0, sortedPlanePixels.Count - 1);
			}
			// The shift by ManualTimeRangeMs makes an axis time equal to that range land exactly
			// on the newest plane's timestamp.
			testTimestamp = lastTimestamp+(timeMs-Manager.AtManager.Axis.ManualTimeRangeMs)*10000.0; // Younger value.
			return SearchPlaneIndexByTime(sortedPlanePixels, true, testTimestamp, 0, sortedPlanePixels.Count - 1);
		}

		private double GetPlaneIndexBySignal(double axisValue)
		{
			if (sortedPlanePixels.Count == 0)
				return -1;

			// Signal value (from axis) is relative to last plane's value.
			double lastSigVal = sortedPlanePixels[sortedPlanePixels.Count - 1].CurveData.GetAveragedValue(manager.GetView().Manager.LayoutManager.Settings.SortingSignalId);

			if (Manager.LayoutManager.Settings.HighestPlaneInFront)
			{
				// An axisValue equal to ManualSignalRange lands exactly on the newest plane's
				// signal value.
				double testSigVal = lastSigVal+axisValue-Manager.AtManager.Axis.ManualSignalRange;
				return SearchPlaneIndexBySignal(sortedPlanePixels, true, testSigVal, 0, sortedPlanePixels.Count-1);
			}
			else
			{
				double testSigVal = lastSigVal+axisValue;
				return SearchPlaneIndexBySignal(sortedPlanePixels, false, testSigVal, 0, sortedPlanePixels.Count-1);
			}
		}

		// if (bIncreasing == false) -> reverse output value:
		// "count - outputIndex - 1"
		//
		// Returns -1 if not found or exact plane value if found (output may not be rounded).
		private double SearchPlaneIndexBySignal(List<ContourPixels> inputArray, bool bIncreasing, double signalValue, int min, int max)
		{
			if (inputArray.Count == 0)
				return -1;

			string signalId = manager.GetView().Manager.LayoutManager.Settings.SortingSignalId;

			// With bIncreasing false, index i reads plane Count-1-i, so the search sees the list
			// reversed.
			double GetSignalValue(int index)
			{
				return bIncreasing ? inputArray[index].CurveData.GetAveragedValue(signalId) : inputArray[inputArray.Count - index - 1].CurveData.GetAveragedValue(signalId);
			}

			int foundPlaneIndex = -1;

			// Use binary search.
			// 'mid' needs to be +1 when 'max' was not increased at the last step, which is always the case when using 'mid = (min+max)/2'.
			while (min <= max)
			{
				if (min == max)
				{
					foundPlaneIndex = min;
					break;
				}

				// Rounding mid up guarantees progress while min = mid: with min 2 and max 3, mid
				// is 3, whereas (min+max)/2 would give 2 and loop forever.
				int mid = (min+max+1)/2;

				if (signalValue == GetSignalValue(mid))
				{
					foundPlaneIndex = mid;
					break;
				}

				// The search narrows to the last index whose value does not exceed signalValue.
				if (signalValue < GetSignalValue(mid))
					max = mid-1;
				else
					min = mid;
			}

			if (foundPlaneIndex < 0)
				return -1;

			double signalValueA = GetSignalValue(foundPlaneIndex);                                        // Older.

			// A value below the first plane is not found.
			if (signalValue < signalValueA)
				return -1;

			// Out-of-bounds at maximum range is not allowed.
			if (foundPlaneIndex == inputArray.Count-1 && signalValue > signalValueA)
				return -1;

			// Increase until we have exactly one matching or the beginning of the increase (or out-of-bounds).
			while (foundPlaneIndex + 1 < inputArray.Count && GetSignalValue(foundPlaneIndex+1) == signalValueA)
			{
				// When several planes share the found value, the index moves to the last of them
				// so that interpolation uses the next distinct value.
				++foundPlaneIndex;
			}

			// Interpolate between up to two plane layers (foundPlaneIndex + 1).
			double counter = foundPlaneIndex;
			if (foundPlaneIndex + 1 < inputArray.Count)
			{
				double foundPlaneIndexP1 = GetSignalValue(foundPlaneIndex+1);
				var div = foundPlaneIndexP1-signalValueA;

				if (signalValue <= foundPlaneIndexP1 && div > 0)
				{
					// Example: value 10 at index 3, 20 at index 4, and signalValue 12.5 give 3 +
					// 2.5/10 = 3.25. The div > 0 test avoids dividing by zero.
					counter += (signalValue - signalValueA)/div;
				}
			}

			// A reversed result is mirrored with its fraction kept: with 5 planes, 1.25 becomes 5
			// - 1.25 - 1 = 2.75.
			if (bIncreasing)
				return counter;

			// Don't change interpolation.
			return inputArray.Count - counter - 1;
		}

		// if (bIncreasing == false) reverse output value:
		// count - outputIndex - 1
		//
		// Returns -1 if not found.
		// Needs to receive a collection of planes in increasing-ish timestamp order (still ignores time==time).
		//
		private double SearchPlaneIndexByTime(List<ContourPixels> inputArray, bool bIncreasing, double timeStamp, int min, int max)
		{
			long GetCenterTime(int index)
			{
				return bIncreasing ? inputArray[index].CurveData.CenterTime : inputArray[inputArray.Count - index - 1].CurveData.CenterTime;
			}

			if (inputArray.Count == 0)
				return -1;

			int foundPlaneIndex = -1;

			// Use binary search.
			// 'mid' needs to be +1 when 'max' was not increased at the last step, which is always the case when using 'mid = (min+max)/2'.
			while (min <= max)
			{
				if (min == max)
				{
					foundPlaneIndex = min;
					break;
				}

				// The same upper-mid rule as in the signal search keeps min = mid from stalling.
				int mid = (min+max+1)/2;

				if (timeStamp == GetCenterTime(mid))
				{
					foundPlaneIndex = mid;
					break;
				}

				if (timeStamp < GetCenterTime(mid))
					max = mid-1;
				else
					min = mid;
			}

			if (foundPlaneIndex < 0)
				return -1;

			var centerTimeA = GetCenterTime(foundPlaneIndex); // Older.

			// A timestamp before the first searched plane is not found, and one past the last
			// plane is rejected just below.
			if (timeStamp < centerTimeA)
				return -1;

			// Out-of-bounds at maximum range is not allowed.
			if (foundPlaneIndex == inputArray.Count-1 && timeStamp > centerTimeA)
				return -1;

			// Interpolate between up to two plane layers (foundPlaneIndex + 1).
			double planeIndex = foundPlaneIndex;
			if (foundPlaneIndex + 1 < inputArray.Count)
			{
				long    centerTimeB = GetCenterTime(foundPlaneIndex+1);
				// Equal timestamps give div 0, and the index then stays whole.
				var div = centerTimeB-centerTimeA;

				if (timeStamp <= centerTimeB && div > 0)
				{
					// Example: planes at 1000 and 3000 with timeStamp 1500 add 500/2000 = 0.25 to
					// the index.
					planeIndex += (double)(timeStamp - centerTimeA)/div;
				}
			}

			if (bIncreasing)
				return planeIndex;

			// Don't change interpolation.
			return inputArray.Count - planeIndex - 1;
		}
#region Global-Axis-specific conversion routines.

		/// <summary>
		/// Converts an axis time or signal value to a record number via the plane index.
		/// </summary>
		public double GetRecordByAxisTime(double axisTimeMs)
		{
			double planeIndex = GetPlaneIndexByTime(axisTimeMs);
			return PlaneIndexToRecord(planeIndex);
		}

		public double GetRecordBySignalValue(double axisSignalValue)
		{
			double planeIndex = GetPlaneIndexBySignal(axisSignalValue);
			return PlaneIndexToRecord(planeIndex);
		}

		private double PlaneIndexToRecord(double planeIndex)
		{
			int planeOffset;
			if (Manager.LayoutManager.OldestPlaneInFront)
			{
				planeOffset = 0;
			}
			else
			{
				// When the newest plane is in front, the offset undoes the shift by missing planes
				// applied in GetPlaneIndexPixel.
				planeOffset = Manager.LayoutManager.PlaneCountSetting - sortedPlanePixels.Count;
			}
			return planeIndex + planeOffset;
		}

#endregion // Global-Axis

#region Bitmap helpers.



		/// <summary>
		/// Create or recreate the bitmap and pixel array with the right size.
		/// </summary>
		public void UpdateBitmapAndPixelArray()
		{
			bool horAlign = Manager.LayoutManager.BaseAlign == Orientation.Horizontal;

			pixelsWidth  = Math.Max(0, Math.Min(maxSize, Manager.AbManager.BaseAxis.Control.PixelRange));
			// The bitmap's height runs across the base axis: the chart height when horizontal, and
			// the chart width when vertical, because the bitmap is drawn transposed.
			pixelsHeight = Math.Max(0, Math.Min(maxSize, horAlign ? Manager.Chart.Height : Manager.Chart.Width));

			// Both buffers are reallocated only on a size change, and the new pixel buffer starts
			// zeroed. A zero dimension leaves bitmap null and pixels empty.
			if (bitmap == null || bitmap.Height != pixelsHeight || bitmap.Width != pixelsWidth)
			{
				bitmap?.Dispose();

				if (pixelsWidth > 0 && pixelsHeight > 0)
				{
					// Every written color has alpha 0xFF, so premultiplied and straight values
					// match.
					bitmap = new Bitmap(pixelsWidth, pixelsHeight, PixelFormat.Format32bppPArgb);
				}
				else
				{
					bitmap = null;
				}

				pixels = new int[pixelsWidth*pixelsHeight];
			}
		}

		// Call after the chart has been resized.
		/// <summary>
		/// Calculate the pixels as seen for the current size.
		/// </summary>
		public void CalculateBitmapPixels()
		{
			Stopwatch stopwatch = new Stopwatch();

			stopwatch.Start();

			Curve curve = Manager.AcManager.GetSynchronizationCurve();
			if (curve == null) return;
			ContourPainter contourPainter = curve.painter as ContourPainter;
			if (contourPainter == null) return;
			// The buffer is filled by the synchronization curve's ContourPainter, from that
			// painter's planes, into this instance's pixels.
			contourPainter.UpdatePixelArray(pixels, pixelsWidth, pixelsHeight);

			stopwatch.Stop();
		}

		private void ApplyPixelsToBitmap()
		{
			if (bitmap == null) return;

			// Lock bitmap area.
			// Copy pixels to memory of bitmap.
			// Unlock bitmap area.
			Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
			BitmapData bitmapData =
				bitmap.LockBits(rect, ImageLockMode.WriteOnly, bitmap.PixelFormat);
			IntPtr pixelStartPtr = bitmapData.Scan0;

			// (32bpp = 4 bytes per pixel.)
			int nrElementsToCopy = bitmapData.Stride / 4 * bitmap.Height;

			// At 4 bytes per pixel each row takes exactly width*4 bytes, so Stride/4*Height equals
			// the buffer length; 800x600, for example, copies 480000 ints.
			Marshal.Copy(pixels, 0, pixelStartPtr, nrElementsToCopy);

			bitmap.UnlockBits(bitmapData);
		}
#endregion // Bitmap helpers
	}
}
