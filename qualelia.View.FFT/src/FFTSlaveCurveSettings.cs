/*
 * Keeps the settings of a slave curve driven by FFT calculation settings, and adds one
 * CalcSettings object to ValueSlaveCurveSettings. Each calculation field is written as its own XML
 * element after the base elements, and LoadFromXml reads the same element names back, so both
 * methods must change together when a field is added. The GetFFTSlaveCurveSettings overloads take
 * the ids, color, cloned CalcSettings and cloned band configuration from a main FFT curve, while
 * delta base and max base come from the caller. The UpdateBasedOnServer helpers copy band and
 * band-event metadata from the Inspectra types onto the view types.
 */
using System;
using System.Xml;
using qualelia.FFT.Managed;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
	public class FFTSlaveCurveSettings : ValueSlaveCurveSettings
	{
		protected CalcSettings calculationSettings;

		public FFTSlaveCurveSettings(Guid id) : base(id) {
			calculationSettings = new CalcSettings();
		}

		public CalcSettings CalculationSettings {
			get { return calculationSettings; }
			set { calculationSettings = value; }
		}

		public override double GetRealMaxBaseWithoutBandSpectrum() {
			// The divisor is 2 when no Inspectra id is set and 2.56 when one is. Example with
			// ResData 1024 and deltaBase 0.5: (1024 / 2 − 1) × 0.5 = 255.5 without an Inspectra
			// id, and (1024 / 2.56 − 1) × 0.5 = 199.5 with one.
			double factor = string.IsNullOrEmpty(inspectraId) ? 2 : 2.56;
			return ( ( (double)calculationSettings.ResData / factor) - 1.0) * deltaBase;
		}

		public static FFTSlaveCurveSettings LoadFromXml(XmlNode node) {
			FFTSlaveCurveSettings retVal = new FFTSlaveCurveSettings(Guid.Empty);
			LoadFromXml(retVal, node);
			return retVal;
		}

		protected static FFTSlaveCurveSettings LoadFromXml(FFTSlaveCurveSettings s, XmlNode node) {
			ValueSlaveCurveSettings.LoadFromXml(s, node);
			// Enum fields are stored as integers and cast back on load, and overlap is stored as a
			// double and narrowed to float. The element names here must match those written in
			// SaveToXml.
			s.CalculationSettings.ResData = XmlHelper.LoadElementInt(node, "resData", s.CalculationSettings.ResData);
			s.CalculationSettings.ResLength = XmlHelper.LoadElementDouble(node, "resLength", s.CalculationSettings.ResLength);
			s.CalculationSettings.Window = (FFTWindow)XmlHelper.LoadElementInt(node, "window", (int)s.CalculationSettings.Window);
			s.CalculationSettings.Component = (FFTComponent)XmlHelper.LoadElementInt(node, "component", (int)s.CalculationSettings.Component);
			s.CalculationSettings.ValueMode = (FFTValueMode)XmlHelper.LoadElementInt(node, "valueMode", (int)s.CalculationSettings.ValueMode);
			s.CalculationSettings.SurpressDc = XmlHelper.LoadElementBool(node, "surpressDc", s.CalculationSettings.SurpressDc);
			s.CalculationSettings.Overlap = (float)XmlHelper.LoadElementDouble(node, "overlap", s.CalculationSettings.Overlap);
			s.CalculationSettings.AveragingType = (AveragingType)XmlHelper.LoadElementInt(node, "averagingType", (int)s.CalculationSettings.AveragingType);
			return s;
		}

		public override void SaveToXml(XmlWriter xmlOut) {
			base.SaveToXml(xmlOut);
			XmlHelper.AddElement(xmlOut, "resData", calculationSettings.ResData);
			XmlHelper.AddElement(xmlOut, "resLength", calculationSettings.ResLength);
			XmlHelper.AddElement(xmlOut, "window", (int)calculationSettings.Window);
			XmlHelper.AddElement(xmlOut, "component", (int)calculationSettings.Component);
			XmlHelper.AddElement(xmlOut, "valueMode", (int)calculationSettings.ValueMode);
			XmlHelper.AddElement(xmlOut, "surpressDc", calculationSettings.SurpressDc);
			XmlHelper.AddElement(xmlOut, "overlap", calculationSettings.Overlap);
			XmlHelper.AddElement(xmlOut, "averagingType", (int)calculationSettings.AveragingType);
		}

		public override SlaveCurveSettings Clone() {
			FFTSlaveCurveSettings retVal = new FFTSlaveCurveSettings(curveId);
			CloneHelp(retVal);
			// CloneHelp copies the base fields, and the calculation settings get a clone of their
			// own.
			retVal.calculationSettings = calculationSettings.Clone();
			return retVal;
		}

		public static FFTSlaveCurveSettings GetFFTSlaveCurveSettings(FFTCurveSettings curveSettings, FFTView view, SpectrumManager spectrumManager, double deltaBase, double maxBase, bool bPortHiddenParameter) {
			FFTSlaveCurveSettings pssett = new FFTSlaveCurveSettings(curveSettings.CurveId);
			// Unlike the cycle variant, the advance id is taken from the main curve.
			pssett.AdvanceId = curveSettings.AdvanceId;
			pssett.ColorIndex = curveSettings.ColorIndex;
			pssett.DataId = curveSettings.DataId;
			pssett.InspectraId = curveSettings.InspectraId;
			pssett.CurveId = curveSettings.CurveId;
			pssett.DeltaBase = deltaBase;
			pssett.MaxBase = maxBase;
			pssett.CalculationSettings = curveSettings.CalcSettings.Clone();
			pssett.BandFunctionDifferenceConfig = curveSettings.BandFunctionDifferenceConfig.Clone();
			// Hidden is copied from the main curve only when bPortHiddenParameter is set;
			// otherwise it keeps its default value.
			if (bPortHiddenParameter) {
				pssett.Hidden = curveSettings.Hidden;
			}
			return pssett;
		}

		public static FFTSlaveCurveSettings GetFFTSlaveCurveSettings(FFTCurveSettings curveSettings, FFTSlaveCurveSettings slcs, FFTView view, SpectrumManager spectrumManager, double deltaBase, double maxBase, bool bPortHiddenParameter) {
			// Overwrites the passed instance in place and returns it. The curveId field and the
			// CurveId property are both assigned.
			slcs.curveId = curveSettings.CurveId;
			slcs.AdvanceId = curveSettings.AdvanceId;
			slcs.ColorIndex = curveSettings.ColorIndex;
			slcs.DataId = curveSettings.DataId;
			slcs.InspectraId = curveSettings.InspectraId;
			slcs.CurveId = curveSettings.CurveId;
			slcs.DeltaBase = deltaBase;
			slcs.MaxBase = maxBase;
			slcs.CalculationSettings = curveSettings.CalcSettings.Clone();
			slcs.BandFunctionDifferenceConfig = curveSettings.BandFunctionDifferenceConfig.Clone();
			if (bPortHiddenParameter) {
				slcs.Hidden = curveSettings.Hidden;
			}
			return slcs;
		}

		protected static void UpdateBasedOnServer(ViewBandEventMetadata sbem, cytaRio.Shared.Inspectra.BandEventMetadata ibemfv) {
			// Copies each listed event field one to one from the Inspectra metadata onto the view
			// metadata.
			sbem.EventNumber = ibemfv.EventNumber;
			sbem.Name = ibemfv.Name;
			sbem.ToMonitor = ibemfv.ToMonitor;
			sbem.Type = ibemfv.Type;
			sbem.Limit = ibemfv.Limit;
			sbem.Time = ibemfv.Time;
			sbem.DeadBand = ibemfv.DeadBand;
		}

		protected static void UpdateBasedOnServer(ViewBandMetadata newSbmd, cytaRio.Shared.Inspectra.BandMetadata ibmfv) {
			// Copies only these four fields. Center and Delta map to CenterFreq and DeltaFreq.
			newSbmd.Name = ibmfv.Name;
			newSbmd.BandNumber = ibmfv.BandNumber;
			newSbmd.CenterFreq = ibmfv.Center;
			newSbmd.DeltaFreq = ibmfv.Delta;
		}

		/// <summary>
		/// Returns a default instance with an empty Guid and default calculation settings.
		/// </summary>
		public static FFTSlaveCurveSettings LoadFromRegistry() {
			return new FFTSlaveCurveSettings(Guid.Empty);
		}
	}
}
