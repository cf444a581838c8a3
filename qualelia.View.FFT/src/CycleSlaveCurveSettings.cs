/*
 * Keeps the settings of a slave curve that is based on cycle calculation properties, and adds one
 * properties object to ValueSlaveCurveSettings. Loading fills the base fields first and then lets
 * the properties object read from the same node. Saving writes in the same order. The
 * GetCycleSlaveCurveSettings overloads build slave settings from a main cycle curve's settings,
 * either in a new instance or in an existing one. The caller supplies delta base and max base, and
 * the properties are cloned from the main curve.
 */
using System;
using System.Xml;
using cytaRio.Shared.Inspectra;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
	public class CycleSlaveCurveSettings : ValueSlaveCurveSettings
	{
		protected InspectraCycleCalculationProperties calculationProperties;

		public CycleSlaveCurveSettings(Guid id) : base(id) {
			calculationProperties = new InspectraCycleCalculationProperties();
		}

		public InspectraCycleCalculationProperties CalculationProperties {
			get { return calculationProperties; }
			set { calculationProperties = value; }
		}

		public override double GetRealMaxBaseWithoutBandSpectrum() {
			// The max base comes straight from the real samples-per-cycle count. Unlike the FFT
			// variant, neither delta base nor the Inspectra id affects the result.
			return ((CycleCalculationProperties)calculationProperties).RealNrSamplesPerCycle;
		}

		public static CycleSlaveCurveSettings LoadFromXml(XmlNode node) {
			CycleSlaveCurveSettings retVal = new CycleSlaveCurveSettings(Guid.Empty);
			LoadFromXml(retVal, node);
			return retVal;
		}

		/// <summary>
		/// Fills the given instance in place and returns it. The base fields are read before the
		/// properties, in the same order that SaveToXml writes them.
		/// </summary>
		protected static CycleSlaveCurveSettings LoadFromXml(CycleSlaveCurveSettings s, XmlNode node) {
			ValueSlaveCurveSettings.LoadFromXml(s, node);
			s.CalculationProperties.LoadFromXml(node);
			return s;
		}

		public override void SaveToXml(XmlWriter xmlOut) {
			base.SaveToXml(xmlOut);
			// A scratch XmlDocument is needed only to build the properties element. Its OuterXml
			// is then written raw after the base elements.
			XmlDocument doc = new XmlDocument();
			XmlElement el = calculationProperties.SaveToXml(doc, false);
			xmlOut.WriteRaw(el.OuterXml);
		}

		public override SlaveCurveSettings Clone() {
			CycleSlaveCurveSettings retVal = new CycleSlaveCurveSettings(curveId);
			CloneHelp(retVal);
			retVal.calculationProperties = ((CycleCalculationProperties)calculationProperties).Clone() as InspectraCycleCalculationProperties;
			return retVal;
		}

		public static CycleSlaveCurveSettings GetCycleSlaveCurveSettings(CycleCurveSettings curveSettings, FFTView view, SpectrumManager spectrumManager, double deltaBase, double maxBase, bool bPortHiddenParameter) {
			CycleSlaveCurveSettings pssett = new CycleSlaveCurveSettings(curveSettings.CurveId);
			// The advance id is reset to empty here, whereas the FFT counterpart copies it from
			// the main curve.
			pssett.AdvanceId = "";
			pssett.ColorIndex = curveSettings.ColorIndex;
			pssett.DataId = curveSettings.DataId;
			pssett.InspectraId = curveSettings.InspectraId;
			pssett.CurveId = curveSettings.CurveId;
			pssett.DeltaBase = deltaBase;
			pssett.MaxBase = maxBase;
			pssett.BandFunctionDifferenceConfig = curveSettings.BandFunctionDifferenceConfig.Clone();
			pssett.CalculationProperties = ((CycleCalculationProperties)curveSettings.Properties).Clone() as InspectraCycleCalculationProperties;

			// Hidden is copied from the source curve.
			if (bPortHiddenParameter) {
				pssett.Hidden = curveSettings.Hidden;
			}
			return pssett;
		}

		public static CycleSlaveCurveSettings GetCycleSlaveCurveSettings(CycleCurveSettings curveSettings, CycleSlaveCurveSettings slcs, FFTView view, SpectrumManager spectrumManager, double deltaBase, double maxBase, bool bPortHiddenParameter) {
			// Overwrites the passed instance instead of creating one, so the caller keeps its
			// reference. The curveId field and the CurveId property are both set.
			slcs.curveId = curveSettings.CurveId;
			slcs.AdvanceId = string.Empty;
			slcs.ColorIndex = curveSettings.ColorIndex;
			slcs.DataId = curveSettings.DataId;
			slcs.InspectraId = curveSettings.InspectraId;
			slcs.CurveId = curveSettings.CurveId;
			slcs.DeltaBase = deltaBase;
			slcs.MaxBase = maxBase;
			slcs.CalculationProperties = ((CycleCalculationProperties)curveSettings.Properties).Clone() as InspectraCycleCalculationProperties;
			slcs.BandFunctionDifferenceConfig = curveSettings.BandFunctionDifferenceConfig.Clone();
			if (bPortHiddenParameter) {
				slcs.Hidden = curveSettings.Hidden;
			}
			return slcs;
		}

		/// <summary>
		/// Hides the base static method and returns a default instance with an empty Guid.
		/// </summary>
		public static new CycleSlaveCurveSettings LoadFromRegistry() {
			return new CycleSlaveCurveSettings(Guid.Empty);
		}
	}
}
