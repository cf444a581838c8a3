/*
 * Carries what a painter needs to draw one plane of a curve: the curve data, a painting direction
 * and the isometric-visibility flag. The orbit variant reads its values from the curve's orbit
 * result on every access. The circle variant receives its resampled values, sample and band counts
 * and direction up front, and only checks that the result is a cycle result. CirclePainter keeps a
 * list of circle variants, one per displayed plane.
 */
using cytaRio.Shared.Inspectra;
using System.Collections.Generic;

namespace qualelia.View.Orbit
{
	abstract class PaintInfo
	{
		/// <summary>
		/// The curve data whose result the subclasses read.
		/// </summary>
		protected CurveData cd;
		protected bool bImproveIsometricVisibility;

		internal PaintInfo(CurveData cd, bool bImproveIsometricVisibility)
		{
			this.cd = cd;
			this.bImproveIsometricVisibility = bImproveIsometricVisibility;
		}
		public abstract PaintDirection Direction { get; }
		public bool ImproveIsometricVisibility { get { return bImproveIsometricVisibility; } }
	}

	class OrbitPaintInfo : PaintInfo
	{
		public OrbitPaintInfo(CurveData cd, bool bImproveIsometricVisibility) : base(cd, bImproveIsometricVisibility)
		{
		}

		public static OrbitPaintInfo Create(CurveData cd, bool bImproveIsometricVisibility)
		{
			return new OrbitPaintInfo(cd, bImproveIsometricVisibility);
		}

		public double Diameter
		{
			get
			{
				// Every orbit getter has the same precondition: cd.Result must be an
				// InspectraOrbitResult, because the as-cast yields null otherwise.
				var ir = cd.Result as InspectraOrbitResult;

				return ir.ClearanceDiameter;
			}
		}

		public double[] XValues
		{
			get
			{
				var ir = cd.Result as InspectraOrbitResult;

				return ir.XResampledValues;
			}
		}

		public double[] YValues
		{
			get
			{
				var ir = cd.Result as InspectraOrbitResult;

				return ir.YResampledValues;
			}
		}

		public override PaintDirection Direction
		{
			get
			{
				var ir = cd.Result as InspectraOrbitResult;

				// Negative values and NaN fail the >= test and give Clockwise, while zero and
				// positive give Counterclockwise; for example, -1 is Clockwise and 0 is
				// Counterclockwise.
				return !(ir.Direction >= 0) ? PaintDirection.Clockwise : PaintDirection.Counterclockwise;
			}
		}

		public double AngleX
		{
			get
			{
				var ir = cd.Result as InspectraOrbitResult;

				return ir.AngleX;
			}
		}

		public double AngleY
		{
			get
			{
				var ir = cd.Result as InspectraOrbitResult;

				return ir.AngleY;
			}
		}

		public double AngleKeyPhasor
		{
			get
			{
				var ir = cd.Result as InspectraOrbitResult;

				return ir.AngleKeyphasor;
			}
		}
	}

	class CirclePaintInfo : PaintInfo
	{
		public CirclePaintInfo(CurveData cd, double[] data, int numberOfSamplesPerFullCycle, int numberOfBandsPerFullCycle, PaintDirection paintDirection, bool bImproveIsometricVisibility) : base(cd, bImproveIsometricVisibility)
		{
			// Fails at construction when the result is not a cycle result, which includes a null
			// result.
			if (!(cd.Result is InspectraCycleResult))
				throw new System.Exception("Cycle result is null in constructor of CirclePaintInfo");

			// The array reference is stored as passed, not copied.
			ResampledValues = data;
			NumberOfSamplesPerFullCycle = numberOfSamplesPerFullCycle;
			NumberOfBandsPerFullCycle = numberOfBandsPerFullCycle;
			Direction = paintDirection;
		}

		public static CirclePaintInfo Create(CurveData cd, double[] data, int numberOfSamplesPerFullCycle,
			int numberOfBandsPerFullCycle, PaintDirection paintDirection, bool bImproveIsometricVisibility)
		{
			var paintInfo = new CirclePaintInfo(cd, data, numberOfSamplesPerFullCycle, numberOfBandsPerFullCycle,
				paintDirection, bImproveIsometricVisibility);
			return paintInfo;
		}

		public double[] ResampledValues { get; }
		public int NumberOfSamplesPerFullCycle { get; }
		public int NumberOfBandsPerFullCycle { get; }
		/// <summary>
		/// Fixed at construction from the caller's argument, not derived from the result.
		/// </summary>
		public override PaintDirection Direction { get;}

		public List<BandResult> BandResults
		{
			get
			{
				// A null at any link of the chain yields a new empty list, so callers can iterate
				// without null checks.
				return cd?.CycleResult?.FeatureResults?.BandResults ?? new List<BandResult>();
			}
		}
	}
}
