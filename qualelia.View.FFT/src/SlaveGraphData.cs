/*
 * Holds the data sets that slave curves plot. An abstract base keeps the delta base, the X zones
 * and the Y zone segments. Each subclass decides where the values come from: a spectrum result,
 * the last FFT input block, or a list of marker values for the slice and scatter views. Slice and
 * scatter data split each marker value into y and x arrays at construction, and slice data chooses
 * between those arrays by slice mode.
 */
using System;
using System.Collections.Generic;
using qualelia.View;
using qualelia.View.Utility;

namespace qualelia.View.FFT {

	public abstract class SlaveCurveData : ICurveDataSlave {
		readonly List<ZoneDataSegment> yZoneDataSegments;

		protected SlaveCurveData(double deltaBase, ZoneData[] xZones, List<ZoneDataSegment> yZoneDataSegments) {
			this.DeltaBase = deltaBase;
			this.ZonesX = xZones;
			this.yZoneDataSegments = yZoneDataSegments;
		}

		public List<ZoneDataSegment> GetZoneSegments() {
			// Callers get a new list, so adding or removing segments does not touch the stored
			// one. The segment objects themselves are shared.
			return new List<ZoneDataSegment>(this.yZoneDataSegments);
		}

		public List<ZoneDataSegment> GetZoneSegments(ColorManager colorManager, ScaleDouble valueScale) {
			return GetZoneSegments();
		}

		public ZoneData[] GetZonesX(bool includeInspectraZones) {
			// With Inspectra zones included, the stored array itself is returned. Otherwise a new
			// array holds only the zones not flagged Inspectra.
			if (includeInspectraZones) {
				return ZonesX;
			}
			List<ZoneData> zonesX = new List<ZoneData>();
			for (int i = 0; i < ZonesX.Length; i++) {
				if (!ZonesX[i].Inspectra) { // remove qualeliaInspectra-Zones from ZonesX
					zonesX.Add(ZonesX[i]);
				}
			}
			return zonesX.ToArray();
		}

		public double GetDeltaBase() {
			return DeltaBase;
		}

		public abstract double GetFirstBaseValue();
		public abstract double[] GetData();
		public abstract int GetDataLength();

		public double DeltaBase { get; private set; }
		public ZoneData[] ZonesX { get; private set; }
	}

	public class SpectrumSlaveCurveData : SlaveCurveData {
		ResultInformation fftInformation;
		readonly double minBase;

		public SpectrumSlaveCurveData(double deltaBase, double minBase, ZoneData[] xZones, List<ZoneDataSegment> yZoneDataSegments, ResultInformation fftInformation)
			: base(deltaBase, xZones, yZoneDataSegments) {
			this.fftInformation = fftInformation;
			this.minBase = minBase;
		}

		public override double[] GetData() {
			return fftInformation.DataValues;
		}

		public override int GetDataLength() {
			return fftInformation.DataValues.Length;
		}

		public List<BandInformation> GetBandsInformations() {
			return fftInformation.BandInformations;
		}

		public override double GetFirstBaseValue() {
			return minBase;
		}
	}

	public class TimeSlaveCurveData : SlaveCurveData {
		public ResultInformation FFTInformation { get; private set; }

		public TimeSlaveCurveData(double deltaBase, ResultInformation fftInformation)
			: base(deltaBase, new ZoneData[0], new List<ZoneDataSegment>()) {
			this.FFTInformation = fftInformation;
		}

		public override double[] GetData() {
			// Only the last time entry is used. With no entries an empty array is returned, so
			// GetDataLength gives 0.
			if (FFTInformation.TimeInformations != null && FFTInformation.TimeInformations.Count > 0) {
				return FFTInformation.TimeInformations[FFTInformation.TimeInformations.Count - 1].inputForFFT;
			} else {
				return new double[0];
			}
		}

		public override int GetDataLength() {
			// GetData is evaluated again on each call, so the length follows the current time
			// entries.
			return GetData().Length;
		}

		public override double GetFirstBaseValue() {
			return 0.0;
		}
	}

	public class SliceSlaveCurveData : SlaveCurveData {
		readonly List<MarkerValue> markerValues;
		readonly double[] data;
		readonly SliceManager sliceManager;
		readonly double[] dataMarkers;

		public SliceSlaveCurveData(SliceManager sliceManager, List<MarkerValue> markerValues)
			: base(1, new ZoneData[0], new List<ZoneDataSegment>()) {
			this.markerValues = markerValues;
			this.sliceManager = sliceManager;
			data = new double[markerValues.Count];
			dataMarkers = new double[markerValues.Count];
			for (int i = 0; i < markerValues.Count; ++i) {
				data[i] = markerValues[i].y;
				dataMarkers[i] = markerValues[i].x;
			}
		}

		public override double[] GetData() {
			// Marker mode returns the y values, and any other slice mode returns the x values.
			if (sliceManager.SliceMode == SliceMode.Marker) {
				return data;
			} else {
				return dataMarkers;
			}
		}

		public double[] GetValuesOfSpectrum() {
			return data;
		}

		public override int GetDataLength() {
			return GetData().Length;
		}

		public double GetValueOfTheMarker(int index) {
			// Indices outside the array give NaN instead of throwing.
			if (index < dataMarkers.Length && index >= 0)
				return dataMarkers[index];
			else
				return double.NaN;
		}

		public override double GetFirstBaseValue() {
			if (sliceManager.View.Manager.LayoutManager.OldestPlaneInFront) {
				return 1;
			} else {
				// Aligns the values to the end of the plane count, counting from 1. For example,
				// 20 planes and 5 values give 16, and more values than planes fall back to 1.
				return Math.Max(1, ((int)sliceManager.View.GetPlaneCountSetting() - data.Length) + 1);
			}
		}
	}
	public class ScatterSlaveCurveData : SlaveCurveData {
		List<MarkerValue> markerValues;
		readonly double[] data;
		readonly FFTView view;
		readonly ScatterManager scatterManager;
		readonly double[] dataMarkers;
		public ScatterSlaveCurveData(ScatterManager scatterManager, List<MarkerValue> markerValues)
			: base(-1, new ZoneData[0], new List<ZoneDataSegment>()) {
			view = scatterManager.View;
			this.markerValues = markerValues;
			this.scatterManager = scatterManager;
			data = new double[markerValues.Count];
			dataMarkers = new double[markerValues.Count];
			// Starts at double.MinValue, which stays the result when there are no markers.
			this.MaximumMarkerValue = double.MinValue;
			for (int i = 0; i < markerValues.Count; ++i) {
				data[i] = markerValues[i].y;
				dataMarkers[i] = markerValues[i].x;
				if (dataMarkers[i] > this.MaximumMarkerValue)
					MaximumMarkerValue = dataMarkers[i];
			}
		}

		public double MaximumMarkerValue { get; private set; }

		public void GetMinAndMax(double xMin, double xMax, out double min, out double max) {
			min = double.MaxValue;
			max = double.MinValue;
			// Only markers whose x lies within [xMin, xMax], bounds included, are counted.
			// Example: x {1, 3, 5}, y {4, 2, 8} and a range of 2 to 5 give min 2 and max 8.
			for (int i = 0, iend = markerValues.Count; i < iend; ++i) {
				double ix = markerValues[i].x;
				if (ix >= xMin && ix <= xMax) {
					if (min > data[i]) min = data[i];
					if (max < data[i]) max = data[i];
				}
			}

			// When no marker is in range, the untouched starting values are replaced by 0 and 1.
			if (min == double.MaxValue) min = 0;
			if (max == double.MinValue) max = 1;
		}

		public override double[] GetData() {
			return data;
		}

		public override int GetDataLength() {
			return GetData().Length;
		}

		public double GetValueOfTheMarker(int index) {
			if (index < dataMarkers.Length && index >= 0)
				return dataMarkers[index];
			else
				return double.NaN;
		}

		public override double GetFirstBaseValue() {
			return 0;
		}
	}
}
