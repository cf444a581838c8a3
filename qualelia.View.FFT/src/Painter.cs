using System;
using System.Collections.Generic;

namespace qualelia.View.FFT
{
	/// <summary>
	/// The Painter does the conversion of what to plot to pixels.  Part of the
	/// Curve family of classes.
	/// </summary>
	public abstract class Painter
	{
		// Raw GDI through an HDC exists only on Windows; elsewhere the GDI+ (print) path paints the screen too.
		public static readonly bool GdiPlusOnly = Environment.OSVersion.Platform != PlatformID.Win32NT;

		protected ICurve curve;
		protected IGraphManager manager;

		public abstract CurveStyle CurveStyle { get; }

		public abstract void Clear();
		public abstract void ReplaceWithReuse(IEnumerable<ICurveData> data, bool showInspectraXZones);
		public abstract void Replace(IEnumerable<ICurveData> curveData, bool showInspectraXZones);

		protected Painter(IGraphManager manager, ICurve curve)
		{
			this.curve = curve;
			this.manager = manager;
		}

		/// <summary>
		/// Any style not listed falls back to CurvePainter.
		/// </summary>
		public static Painter Create(IGraphManager manager, ICurve curve, CurveStyle realCurveStyle)
		{
			Painter result;
			if (realCurveStyle == CurveStyle.Bar)
			{
				result = new BarPainter(manager, curve);
			}
			else if (realCurveStyle == CurveStyle.Lines)
			{
				result = new LinePainter(manager, curve);
			}
			else if (realCurveStyle == CurveStyle.Dots)
			{
				result = new DotPainter(manager, curve);
			}
			else if (realCurveStyle == CurveStyle.Contour)
			{
				// A manager that is not a Manager is passed as null.
				result = new ContourPainter(manager as Manager, curve);
			}
			else
			{
				result = new CurvePainter(manager, curve);
			}

			return result;
		}

		// Not all painters need the global concept of their curve being the synchronization curve.
		public virtual bool Active => true;
		

		/// <summary>
		/// Replaces curveData with a new collection holding the single curve data.
		/// </summary>
		/// <param name="curveData">The curve data.</param>
		/// <param name="showInspectraXZones"></param>
		public void Replace(ICurveData curveData, bool showInspectraXZones)
		{
			// Wraps the single item in a set, so both overloads share one path.
			Replace(new SortedSet<ICurveData>() { curveData }, showInspectraXZones);
		}



		protected double[] GetData(ICurveData cd)
		{
			// Estimators and statistics.
			if (cd is ICurveDataSlave cdSlave)
				return cdSlave.GetData();

			// Data that is neither slave nor main, or a curve not of type Curve, yields an empty
			// array rather than an error.
			if (cd is not ICurveDataMain cdMain || curve is not Curve curveBand)
				return Array.Empty<double>();

			// Regular bands, etc.
			return cdMain.GetData(manager.BandSpectrum, curveBand.BandCurveFunction, curveBand.BandFunctionDifferenceConfig, curveBand.EventMode, curveBand.TeachReferenceForLimits);
		}

		protected int GetDataLength(ICurveData cd)
		{
			// Estimators and statistics.
			if (cd is ICurveDataSlave cdSlave)
				return cdSlave.GetDataLength();

			if (cd is not ICurveDataMain cdMain)
				return 0;

			// Regular bands, etc.
			return cdMain.GetDataLength(manager.BandSpectrum);

		}
	}
}
