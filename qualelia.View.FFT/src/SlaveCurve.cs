/*
 * Represents one curve on a slave graph by wrapping three things: a settings object, a
 * GraphPainter made for the curve style, and the SlaveCurveData currently shown. Most properties
 * read through to the settings. A MainWindow style is resolved against the view's settings for the
 * curve with the same id. Subclasses set the paint data, CalcPaintData hands it to the painter,
 * and Paint draws it. ApplySettings and ApplyStyleSettings compare old and new settings and mark
 * in a SettingsActions object which recalculation, invalidation or layout steps the caller must
 * run.
 */
using System;
using System.Drawing;
using qualelia.View;
using qualelia.View.Utility;
using System.Xml;
using cytaRio.Shared.Inspectra;

namespace qualelia.View.FFT
{
	public abstract class SlaveCurve : ICurve {
		protected SlaveGraphManager slaveManager;
		protected SlaveCurveSettings settings;

		protected GraphPainter painter;
		protected SlaveCurveData paintData = null;
		protected SlaveCurveData pausedPaintData = null;

		protected SlaveCurve(SlaveGraphManager slaveManager, SlaveCurveSettings settings) {
			this.slaveManager = slaveManager;
			this.settings = settings;
			this.paintData = null;

			// The settings must be assigned before this call, because CurveStyle reads them to
			// pick the painter type.
			this.painter = (GraphPainter)Painter.Create(slaveManager, this, this.CurveStyle);
		}

		public void Dispose() {

		}

		public virtual InspectraAnalogSignalFunction BandCurveFunction => InspectraAnalogSignalFunction.None;

		public virtual InspectraAnalogSignalFunction RealBandCurveFunction { 
			get { 
				return BandCurveFunction;
			}
		}

		public SlaveGraphManager Manager {
			get { return slaveManager; }
		}

		public int NbVisualPlanes {
			// Reports one plane while paint data is present and none otherwise.
			get { return paintData != null ? 1 : 0; }
		}

		public int ColorIndex {
			get { return this.settings.ColorIndex; }
			set { this.settings.ColorIndex = value; }
		}

		public CurveStyle CurveStyle {
			get { return this.settings.CurveStyle; }
		}

		public FillStyle FillStyle {
			// A pure line curve never reports a fill, whatever the settings hold.
			get { return (this.settings.CurveStyle != CurveStyle.Lines) ? this.settings.FillStyle : FillStyle.None; }
		}

		public bool IsInspectra {
			get { return !string.IsNullOrEmpty(this.settings.InspectraId); }
		}

		public double MaxBase {
			get { return this.settings.MaxBase; }
		}

		public double DeltaBase {
			get { return this.settings.DeltaBase; }
		}

		public bool Hidden {
			get {
				return this.settings.Hidden;
			}
			set {
				this.settings.Hidden = value;
			}
		}

		public Guid GetCurveId() {
			return this.settings.CurveId;
		}

		public SlaveCurveData PaintData {
			get { return this.paintData; }
		}

		public CurveStyle GetCurveStyle() {
			return this.CurveStyle;
		}

		public FillStyle GetFillStyle() {
			return this.FillStyle;
		}

		public CurveStyle GetRealCurveStyle() {
			// MainWindow defers to the style the view holds for the same curve id.
			if (this.CurveStyle == FFT.CurveStyle.MainWindow) {
				return slaveManager.View.GetCurveStyle(this.settings.CurveId);
			} else {
				return this.CurveStyle;
			}
		}

		public FillStyle GetRealFillStyle() {
			if (this.FillStyle == FFT.FillStyle.MainWindow) {
				return slaveManager.View.GetFillStyle(this.settings.CurveId);
			} else {
				return this.FillStyle;
			}
		}

		public int GetColorIndex() {
			return ColorIndex;
		}

		public bool IsHidden() {
			return this.settings.Hidden;
		}

		public virtual bool GetVisibleExtremes(out double min, out double max) {
			max = double.NegativeInfinity;
			min = double.PositiveInfinity;
			bool valid = false;
			int istart, iend;

			// The visible base range becomes an inclusive index range: divide by the data's delta
			// base, floor the start, ceil the end, then clamp both into the array. Example: a
			// scale of 10 to 25 with delta 2 and 100 values gives indices 5 to 13.
			ScaleDouble scaleBase = slaveManager.AbManager.BaseAxis.CurrentScale;

			if (paintData == null)
				return false;
			double[] datavalues = paintData.GetData();

			istart = Math.Max(0, Math.Min(datavalues.Length - 1, (int)Math.Floor((scaleBase.Min / paintData.GetDeltaBase()))));
			iend = Math.Max(0, Math.Min(datavalues.Length - 1, (int)Math.Ceiling((scaleBase.Max / paintData.GetDeltaBase()))));

			// With empty data both clamps give 0, and this length check keeps the loop from
			// indexing. The method then returns false with min at +∞ and max at −∞.
			if (datavalues.Length != 0) {
				for (int i = istart; i <= iend; ++i) {
					min = Math.Min(min, datavalues[i]);
					max = Math.Max(max, datavalues[i]);
					valid = true;
				}
			}
			return valid;
		}

		public double GetMaxBase() {
			return MaxBase;
		}

		public double GetDeltaBase() {
			return DeltaBase;
		}

		public double MinBase { get { return 0; } }


		public bool GetImproveVisibilityOfCurvesIfNoFill() {
			return false;
		}

		public virtual void ClearPaintData() {
			painter.Clear();
			// Drops both the current and the paused data, so a later UnPause restores nothing.
			paintData = null;
			pausedPaintData = null;
		}

		public virtual void CalcPaintData(bool showInspectraXZones) {
			// Refills the painter from the current data, or empties it when there is none.
			if (paintData != null) {
				painter.Replace(paintData, showInspectraXZones);
			} else {
				painter.Clear();
			}
		}

		public virtual void Paint(System.Drawing.Graphics gfx, int zIndex, bool bThicker, bool suppressBrush) {
			painter.Paint(gfx, zIndex, bThicker, false, suppressBrush);
		}

		public void Paint(IntPtr hdc, int zIndex, bool bThicker, bool suppressBrush) {
			painter.Paint(hdc, zIndex, bThicker, false, suppressBrush);			
		}

		public virtual void SaveToXml(XmlWriter xmlOut) {
			settings.SaveToXml(xmlOut);
		}

		public SlaveCurveSettings CreateSettings() {
			return this.settings.Clone();
		}

		public virtual void ApplySettings(SlaveCurveSettings newSettings, SettingsActions actions) {
			// The new settings are installed before ApplySettingsCommon runs, because that method
			// compares oldSettings against this.settings for color and hidden changes.
			SlaveCurveSettings oldSettings = this.settings;
			this.settings = newSettings;
			this.ApplySettingsCommon(newSettings, oldSettings, actions);
		}

		protected void ApplySettingsStyleCommon(SlaveCurveSettings newSettings, SlaveCurveSettings oldSettings, SettingsActions actions) {
			// A real style change needs a new painter. MainWindow is resolved in the next branch
			// even when the style is unchanged, so a style change on the main curve is picked up.
			if (oldSettings.CurveStyle != newSettings.CurveStyle && newSettings.CurveStyle != FFT.CurveStyle.MainWindow) {
				painter = (GraphPainter)Painter.Create(this.slaveManager, this, newSettings.CurveStyle);

				actions.invalidateChart = true;
				actions.calcPaintData = true;
			} else if (newSettings.CurveStyle == FFT.CurveStyle.MainWindow) {
				CurveSettings curveSettings = this.slaveManager.View.GetCurveSettings(this.settings.CurveId);
				// When the view has no settings for this curve id, the painter stays as it is.
				if (curveSettings != null) {
					CurveStyle realStyle = curveSettings.CurveStyle;
					if (this.painter == null || this.painter.CurveStyle != realStyle) {
						this.painter = (GraphPainter)Painter.Create(this.slaveManager, this, realStyle);
						actions.invalidateChart = true;
						actions.calcPaintData = true;
					}
				}
			}

			if (oldSettings.FillStyle != newSettings.FillStyle) {
				actions.calcPaintData = true;
				actions.invalidateChart = true;
			}
		}

		protected void ApplySettingsCommon(SlaveCurveSettings newSettings, SlaveCurveSettings oldSettings, SettingsActions actions) {
			this.ApplySettingsStyleCommon(newSettings, oldSettings, actions);

			if (oldSettings.ColorIndex != this.settings.ColorIndex) {
				AxisValue value = this.slaveManager.AcManager.GetValueAxis(this);
				// Only the first curve on a value axis passes its color to that axis.
				if (this.slaveManager.AcManager.IsFirst(this, value)) {
					value.ColorIndex = this.settings.ColorIndex;
					actions.invalidateAxes = true;
				}
				actions.calcPaintData = true; // maybe not needed, but the color is a field of slavecurvedata that is calculated
				actions.invalidateChart = true;
			}

			if (oldSettings.Hidden != this.settings.Hidden) {
				// Showing or hiding a curve changes the layout, so a full layout is requested.
				actions.FullLayout = true;
			}
		}

		public void ApplyStyleSettings(SlaveCurveSettings newSettings, SettingsActions actions) {
			// Unlike ApplySettings, this keeps the current settings object and overwrites only its
			// curve and fill style, after the flags have been computed against the old values.
			this.ApplySettingsStyleCommon(newSettings, this.settings, actions);
			this.settings.CurveStyle = newSettings.CurveStyle;
			this.settings.FillStyle = newSettings.FillStyle;
		}

		public void UnPause() {
			// The paused data is kept after it is restored, so repeated calls restore the same
			// data.
			if (pausedPaintData != null) {
				paintData = pausedPaintData;
			}
		}

		public ITeachCalculationInformation TeachCalculationInformation { 
			get {
				// Looks up the main curve with the same id. The result is null when no curve is
				// found or the curve is not a Curve.
				ICurve curve = slaveManager.View.Manager.AcManager.GetCurveWithCurveId(GetCurveId());

				return (curve as Curve)?.TeachCalculationInformation;
			} 
		}

		public virtual double VisibleValueAt(double baseValue, ScaleType scaleType) {
			// Returns NaN when there is no paint data or the index falls outside the values.
			double retVal = double.NaN;
			if (paintData != null) {
				SlaveCurveData data = paintData;
				double[] values = data.GetData();
				// The cast truncates, which picks the sample at or just below baseValue. Linear
				// example: delta 2, values {1, 5, 9} and base 3 give index 1, factor 0.5 and 5 +
				// 0.5 × 4 = 7.
				int index = (int)((baseValue - MinBase) / data.GetDeltaBase());
				if (index >= 0 && index < values.Length) {
					// The last sample has no right neighbour, so its value is returned unchanged.
					if (index == (values.Length - 1)) {
						retVal = values[values.Length - 1];
					} else {
						double factor;
						if (scaleType != ScaleType.Logarithmic) {
							factor = ((double)baseValue - ((double)index * data.GetDeltaBase() + MinBase)) / (double)data.GetDeltaBase();
							retVal = (double)values[index] + factor * ((double)values[index + 1] - (double)values[index]);
						} else {
							// On a log scale the factor is the position of baseValue between the
							// two sample bases in log10 space. With delta 10, index 1 and base 15
							// it is (1.176 − 1) / (1.301 − 1) ≈ 0.585.
							double lb1 = Math.Log10((double)(MinBase + index * data.GetDeltaBase()));
							double lb2 = Math.Log10((double)baseValue);
							double lb3 = Math.Log10((double)(MinBase + (index + 1) * data.GetDeltaBase()));
							double denominatorPre = lb2 - lb1;
							double denominatorPost = lb3 - lb1;
							factor = denominatorPre / denominatorPost;
							retVal = (double)values[index] + factor * ((double)values[index + 1] - (double)values[index]);
						}
					}
				}
			}
			return retVal;
		}
	}
}
