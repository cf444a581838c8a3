/*
 * Holds the settings of one cycle-mode FFT curve: a cycle calculation properties object, plus the
 * signal function used when the curve is shown as a band. The base CurveSettings holds the rest.
 * Settings persist three ways: as XML (protected strings when the host offers
 * IProtectedSaveAndLoad, plain nested XML otherwise), as values in a profile section, and from the
 * server through IInspectraInfoProvider. Server loading chains its overloads: the XmlNode overload
 * feeds the inspectra-id overloads, which look up the input channel and end in the dataId
 * overload. That overload picks the band function, copies the fields and calls
 * SyncBandsWithServer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.Utility;
using qualelia.Utilities.Interfaces;
using qualelia.View.Utility;
using cytaRio.Shared.Inspectra;
using qualelia.Client;
using cytaRio.Shared;
using qualelia.Logging;
using XmlHelper = qualelia.View.Utility.XmlHelper;

namespace qualelia.View.FFT
{
	public class CycleCurveSettings : CurveSettings
	{
		/// <summary>
		/// Shared default band function, used by the constructor and as the fallback whenever a
		/// stored BandCurveFunction value is missing.
		/// </summary>
		public static InspectraAnalogSignalFunction BandFunctionCycleDefault = InspectraAnalogSignalFunction.max;
		/// <summary>
		/// Starts at -1 and is only changed through the TbData setter.
		/// </summary>
		private int tbData = -1;
		public CycleCurveSettings(Guid id)
			: base(FFTView.ViewMode.Cycle, id)
		{
			// Each new instance starts with default calculation properties; the loaders below
			// replace the whole object instead of editing it.
			Properties = new InspectraCycleCalculationProperties();
			bandCurveFunction = BandFunctionCycleDefault;
		}

		public InspectraCycleCalculationProperties Properties { get; private set; }

		public bool LiveUpdates { get { return Properties.LiveUpdates; } }

		public override EnumOrString<InspectraUnit> SensorUnit
		{
			get { return Properties.SensorUnit; }
			set { Properties.SensorUnit = value; }
		}

		public override int TbData
		{
			get { return tbData; }
			set { tbData = value; }
		}

		public override int ValueLength
		{
			get
			{
				// The curve length comes from the calculation properties, so it changes whenever
				// Properties is replaced.
				return Properties.RealNrSamplesPerCycle;
			}
		}

		public override CurveSettings Clone()
		{
			// The clone keeps the same curveId, so the copy and the source identify the same
			// curve.
			var s = new CycleCurveSettings(curveId);
			CopyTo(s);
			return s;
		}

		public override void CopyTo(CurveSettings s)
		{
			// Properties are copied only when the target is also a CycleCurveSettings; any other
			// target receives just the base fields.
			base.CopyTo(s);
			var cs = s as CycleCurveSettings;
			if (cs != null)
			{
				// Properties.Clone() gives the copy its own properties object, so changes to one
				// curve's properties do not reach the other.
				cs.Properties = Properties.Clone() as InspectraCycleCalculationProperties;
			}
		}

		public override string GetDescription(IChannelIdParser idParser, bool? bandSpectrum = null)
		{
			// A null bandSpectrum gives no prefix, true gives a band token for the current
			// function, and false gives "{orig}"; the signal text is then appended in every case.
			string result;
			if (!bandSpectrum.HasValue)
			{
				result = "";
			}
			else if (bandSpectrum.Value)
			{
				switch (bandCurveFunction)
				{
					case InspectraAnalogSignalFunction.min:
						result = "{band:min}";
						break;
					case InspectraAnalogSignalFunction.max:
						result = "{band:max}";
						break;
					case InspectraAnalogSignalFunction.avg:
						result = "{band:avg}";
						break;
					case InspectraAnalogSignalFunction.min_pos:
						result = "{band:min-pos}";
						break;
					case InspectraAnalogSignalFunction.max_pos:
						result = "{band:max-pos}";
						break;
					case InspectraAnalogSignalFunction.rms:
						result = "{band:rms}";
						break;
					case InspectraAnalogSignalFunction.std:
						result = "{band:std}";
						break;
					case InspectraAnalogSignalFunction.rng:
						result = "{band:rng}";
						break;
					case InspectraAnalogSignalFunction.chg:
						result = "{band:chg}";
						break;
					default:
						// Functions without their own case use the enum name, so a value named foo
						// gives "{band:foo}". The listed cases differ only for min_pos and
						// max_pos, which become "min-pos" and "max-pos".
						result = "{band:" + bandCurveFunction.ToString() + "}";
						break;
				}
			}
			else
			{
				result = "{orig}";
			}
			result += GetSignalText(idParser, this);
			return result;
		}

		#region saving and loading
		protected override void SaveToXmlInternal(XmlWriter xmlOut, IViewHost3 viewHost3)
		{
			base.SaveToXmlInternal(xmlOut, viewHost3);
			// The band function is written as its integer value before the Properties check, so it
			// is saved even when Properties is null.
			XmlHelper.AddElement(xmlOut, "BandCurveFunction", (int)bandCurveFunction);
			if (Properties != null)
			{
				IProtectedSaveAndLoad psl = viewHost3.GetService(typeof(IProtectedSaveAndLoad)) as IProtectedSaveAndLoad;
				if (psl != null)
				{
					// With the protection service present, the properties are stored as a
					// protected string instead of readable XML.
					string strProfile = psl.GetProtectedCycleCalculationProperties(Properties);
					XmlHelper.AddElement(xmlOut, "Profile", strProfile);

					// The band metadata is first written to a separate indented "Bands" document
					// in memory, so it can be protected as one string.
					StringWriter stringWriter = new StringWriter();
					XmlTextWriter textWriter = new XmlTextWriter(stringWriter);
					textWriter.Formatting = Formatting.Indented;
					textWriter.WriteStartElement("Bands");
					foreach (ViewBandMetadata bm in bandMetadata)
						bm.SaveToXml(textWriter);
					textWriter.WriteEndElement();
					textWriter.Close();
					string strBands = stringWriter.ToString();
					string strBandsResult = psl.GetProtectedString(strBands);
					XmlHelper.AddElement(xmlOut, "Profile", strProfile);
					XmlHelper.AddElement(xmlOut, "Bands", strBandsResult);
				}
				else
				{
					// Without the service, the properties element is wrapped in a "root" element
					// and its outer XML is written as escaped text of CycleProfile. LoadFromXml
					// parses this text back.
					XmlDocument doc = new XmlDocument();
					XmlElement elem = Properties.SaveToXml(doc, false);
					XmlElement root = doc.CreateElement("root");
					root.AppendChild(elem);
					xmlOut.WriteStartElement("CycleProfile");
					xmlOut.WriteString(root.OuterXml);
					xmlOut.WriteEndElement();
				}
			}
		}

		public override void LoadFromXmlNonStatic(IViewHost3 host, XmlNode node, bool loadDataId)
		{
			// Loads into this existing instance, keeping its curveId unless the common loader
			// changes it.
			LoadFromXml(host, this, node, loadDataId);
		}

		public static CurveSettings LoadFromXml(IViewHost3 host, XmlNode node, bool loadDataId)
		{
			// A fresh Guid is assigned before loading.
			var result = new CycleCurveSettings(Guid.NewGuid());
			LoadFromXml(host, result, node, loadDataId);
			return result;
		}

		public static CycleCurveSettings LoadFromXml(IViewHost3 host, CycleCurveSettings cs, XmlNode node, bool loadDataId)
		{
			CurveSettings.LoadFromXmlCommon(host, cs, node, loadDataId);
			// A missing BandCurveFunction element gives BandFunctionCycleDefault.
			cs.bandCurveFunction = (InspectraAnalogSignalFunction)XmlHelper.LoadElementInt(node, "BandCurveFunction", (int)BandFunctionCycleDefault);

			// The branch depends on the host at load time. If a document was written by the other
			// branch, its properties element is not read here, and Properties keeps its previous
			// value.
			IProtectedSaveAndLoad psl = host.GetService(typeof(IProtectedSaveAndLoad)) as IProtectedSaveAndLoad;
			if (psl != null)
			{
				string strProfile = XmlHelper.LoadElementString(node, "Profile", string.Empty);
				// Properties are replaced only when the Profile text is non-empty and decodes to
				// cycle properties; otherwise the earlier object stays.
				if (!string.IsNullOrEmpty(strProfile))
				{
					InspectraCycleCalculationProperties prop = psl.LoadProtectedCycleCalculationProperties(strProfile) as InspectraCycleCalculationProperties;
					if (prop != null)
					{
						cs.Properties = prop;
					}
				}
				// Bands are read whether or not a Profile element was found.
				LoadEncryptedBands(host, cs, node);
			}
			else
			{
				//load unencrypted FFT cycle properties
				string s2 = XmlHelper.LoadElementString(node, "CycleProfile", string.Empty);
				if (!string.IsNullOrEmpty(s2))
				{
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(s2);
					XmlNodeList nodes = doc.ChildNodes;
					if (nodes.Count > 0)
					{
						// The first child is the "root" wrapper written by SaveToXmlInternal, and
						// it is passed whole to the properties loader.
						XmlNode csChild = nodes[0];
						var prop = new InspectraCycleCalculationProperties();
						prop.LoadFromXml(csChild);
						cs.Properties = prop;
						// Band metadata is cleared because this format does not store bands.
						cs.bandMetadata.Clear();
					}
				}
			}
			return cs;
		}

		#region registry

		public static CycleCurveSettings LoadFromRegistry(int colorIndex, string dataId, bool hidden, Guid id)
		{
			var result = new CycleCurveSettings(id);
			LoadFromRegistryCommon(result, colorIndex, dataId, hidden, id);
			IProfiler profiler = ViewPlugin.GetMainProfile(FFTView.ViewMode.Cycle);
			// Every value falls back to the default of the freshly constructed properties, so
			// missing keys leave those defaults unchanged.
			result.bandCurveFunction = (InspectraAnalogSignalFunction)profiler.ReadProfileInt(section, "BandCurveFunction", (int)BandFunctionCycleDefault);
			result.Properties.AveragingType = (InspectraAveragingType)profiler.ReadProfileInt(section, "AveragingType", (int)result.Properties.AveragingType);
			result.Properties.NrCyclesPerCalculation = profiler.ReadProfileInt(section, "NrCyclesPerCalculation", result.Properties.NrCyclesPerCalculation);
			result.Properties.NrSamplesPerSubCycle = profiler.ReadProfileInt(section, "NrSamplesPerSubCycle", result.Properties.NrSamplesPerSubCycle);
			result.Properties.NrSubCycles = profiler.ReadProfileInt(section, "NrSubCycles", result.Properties.NrSubCycles);
			result.Properties.TriggerMode = (InspectraTriggerMode)profiler.ReadProfileInt(section, "TriggerMode", (int)result.Properties.TriggerMode);
			result.Properties.UseSubCycles = profiler.ReadProfileBool(section, "UseSubCycles", result.Properties.UseSubCycles);
			return result;
		}

		public static InspectraAnalogSignalFunction LoadBandCurveFunctionFromRegistry()
		{
			IProfiler profiler = ViewPlugin.GetMainProfile(FFTView.ViewMode.Cycle);
			// Reads the same BandCurveFunction key that SaveToRegistry writes; LoadFromServer uses
			// it as the preferred fallback band function.
			return (InspectraAnalogSignalFunction)profiler.ReadProfileInt(section, "BandCurveFunction", (int)BandFunctionCycleDefault);
		}

		public override void SaveToRegistry()
		{
			base.SaveToRegistry();
			// Writes the same keys that LoadFromRegistry reads: the band function and six
			// calculation property values.
			Profiler.WriteProfileInt(section, "BandCurveFunction", (int)bandCurveFunction);
			Profiler.WriteProfileInt(section, "AveragingType", (int)Properties.AveragingType);
			Profiler.WriteProfileInt(section, "NrCyclesPerCalculation", Properties.NrCyclesPerCalculation);
			Profiler.WriteProfileInt(section, "NrSamplesPerSubCycle", Properties.NrSamplesPerSubCycle);
			Profiler.WriteProfileInt(section, "NrSubCycles", Properties.NrSubCycles);
			Profiler.WriteProfileInt(section, "TriggerMode", (int)Properties.TriggerMode);
			Profiler.WriteProfileBool(section, "UseSubCycles", Properties.UseSubCycles);
		}
		#endregion
		#region sync to server
		public static CycleCurveSettings LoadFromServer(IViewHost3 host, GetColorOfBand colorGetter, string dataId, string inspectraId,
			InspectraAnalogSignalFunction bandCurveFunction, int colorIndex, CurveStyle curveStyle, FillStyle fillStyle, bool improveVisibilityOfCurvesIfNoFill,
			bool hidden, Guid id, List<ViewBandMetadata> l, cytaRio.Shared.Inspectra.CurveData.DifferenceConfig dc)
		{
			var result = new CycleCurveSettings(id);
			// The caller's metadata list and difference config are stored by reference, not
			// copied.
			result.bandMetadata = l;
			result.BandFunctionDifferenceConfig = dc;
			if (LoadFromServer(result, host, colorGetter, dataId, inspectraId, bandCurveFunction, colorIndex, curveStyle, fillStyle, improveVisibilityOfCurvesIfNoFill, hidden, id))
				return result;
			return null;
		}

		public static bool LoadFromServer(CycleCurveSettings s, IViewHost3 host, GetColorOfBand colorGetter, string dataId, string inspectraId,
			InspectraAnalogSignalFunction bandCurveFunction, int colorIndex, CurveStyle curveStyle, FillStyle fillStyle, bool improveVisibilityOfCurvesIfNoFill,
			bool hidden, Guid id)
		{
			var command = (host.GetService(typeof(IInspectraInfoProvider)) as IInspectraInfoProvider);
			var result = command.GetInspectraInfo(inspectraId) as CycleCalculationInformation;
			// Fails when the id does not resolve to cycle information or the server's input
			// channel differs from dataId.
			if (result == null || !result.InputChannel.Equals(dataId))
				return false;
			// The server's properties object is assigned directly.
			s.Properties = result.CalculationProperties;
			if (s.BandFunctionDifferenceConfig.Enable && s.Properties is ITeachProperties)
			{
				// With band difference enabled on teach properties, the band function always
				// follows the monitoring mode and profile type, ignoring the requested one.
				bandCurveFunction = MonitoringModeToAnalogFunction.GetMonitoredAnalogFunction(((ITeachProperties)s.Properties).MonitoringMode, result.ProfileType);
			}
			else
			{
				var l = s.Properties.BandFunctions.ChosenFunctions;
				if (s.Properties is ITeachProperties)
				{
					// For teach properties, the monitored function is put first in the candidate
					// list.
					l.Insert(0, MonitoringModeToAnalogFunction.GetMonitoredAnalogFunction(((ITeachProperties)s.Properties).MonitoringMode, result.ProfileType));
				}
				// A requested function that the server does not offer is replaced. With candidates
				// [avg, rms], a request for max and a stored min give avg; a stored rms would give
				// rms; an empty list gives the stored value.
				if ((!l.Contains(bandCurveFunction)))
				{
					InspectraAnalogSignalFunction bb = LoadBandCurveFunctionFromRegistry();
					if (l.Contains(bb))
					{
						bandCurveFunction = bb;
					}
					else if (l.Count > 0)
					{
						bandCurveFunction = l[0];
					}
					else
					{
						bandCurveFunction = bb;
					}
				}
			}
			s.dataId = dataId;
			s.inspectraId = inspectraId;
			s.bandCurveFunction = bandCurveFunction;
			s.colorIndex = colorIndex;
			s.curveStyle = curveStyle;
			s.fillStyle = fillStyle;
			s.improveVisibilityOfCurvesIfNoFill = improveVisibilityOfCurvesIfNoFill;
			s.hidden = hidden;
			s.curveId = id;
			// Band sync runs only after all fields, including bandCurveFunction, have been set.
			SyncBandsWithServer(s, colorGetter, result);
			return true;
		}

		public static CycleCurveSettings LoadFromServer(IViewHost3 host, GetColorOfBand colorGetter,
				XmlNode node)
		{
			string dataId = null;
			if (node.SelectSingleNode("child::Inspectra") != null && node.SelectSingleNode("child::Inspectra").ChildNodes != null)
			{
				// The text of the Inspectra element's first child is passed on as the inspectra
				// id, not compared as a channel.
				dataId = node.SelectSingleNode("child::Inspectra").ChildNodes[0].InnerText;
			}
			InspectraAnalogSignalFunction bandCurveFunction = (InspectraAnalogSignalFunction)XmlHelper.LoadElementInt(node, "BandCurveFunction", (int)BandFunctionCycleDefault);
			int colorIndex = XmlHelper.LoadElementInt(node, "colorIndex");
			CurveStyle style = (CurveStyle)XmlHelper.LoadElementInt(node, "style");
			FillStyle fill = (FillStyle)XmlHelper.LoadElementInt(node, "fill");
			bool improveVisibilityOfCurvesIfNoFill = XmlHelper.LoadElementBool(node, "improveVisibilityOfCurvesIfNoFill", false);
			cytaRio.Shared.Inspectra.CurveData.DifferenceConfig bandFunctionDifferenceConfig = new cytaRio.Shared.Inspectra.CurveData.DifferenceConfig();
			bandFunctionDifferenceConfig.Enable = XmlHelper.LoadElementBool(node, "EnableBandDifference", false);
			bandFunctionDifferenceConfig.EnablePercentage = XmlHelper.LoadElementBool(node, "EnableBandDifferencePercentage", false);
			bandFunctionDifferenceConfig.EnableAbsoluteValues = XmlHelper.LoadElementBool(node, "EnableBandDifferenceAbsoluteValues", false);
			bandFunctionDifferenceConfig.Reference = (cytaRio.Shared.Inspectra.CurveData.DifferenceReference)XmlHelper.LoadElementInt(node, "BandDifferenceReference", 0);
			bandFunctionDifferenceConfig.OnlyExceededLimits = XmlHelper.LoadElementBool(node, "OnlyExceededLimits", false);
			bool hidden = XmlHelper.LoadElementBool(node, "hidden", false);
			Guid id;
			// A missing or unparsable id leaves id as Guid.Empty, because TryParse sets it to the
			// default value on failure.
			Guid.TryParse(XmlHelper.LoadElementString(node, "id", ""), out id);
			// Starts with an empty band list; the bands stored in the node are applied afterwards,
			// over those set by SyncBandsWithServer.
			CycleCurveSettings result = LoadFromServer(host, colorGetter, dataId, bandCurveFunction, colorIndex, style, fill, improveVisibilityOfCurvesIfNoFill, hidden, id, new List<ViewBandMetadata>(), bandFunctionDifferenceConfig);
			if (result != null)
				LoadEncryptedBands(host, result, node);
			return result;
		}

		public static CycleCurveSettings LoadFromServer(IViewHost3 host, GetColorOfBand colorGetter, string inspectraId,
			InspectraAnalogSignalFunction bandCurveFunction, int colorIndex, CurveStyle curveStyle, FillStyle fillStyle, bool improveVisibilityOfCurvesIfNoFill,
			bool hidden, Guid id, List<ViewBandMetadata> l, cytaRio.Shared.Inspectra.CurveData.DifferenceConfig dc)
		{
			var result = new CycleCurveSettings(id);
			result.bandMetadata = l;
			// Unlike the dataId overload, this one clones the difference config, so the caller's
			// object stays separate.
			result.bandFunctionDifferenceConfig = dc.Clone();

			if (!LoadFromServer(result, host, colorGetter, inspectraId, bandCurveFunction, colorIndex, curveStyle, fillStyle, improveVisibilityOfCurvesIfNoFill, hidden, id))
				return null;
			return result;
		}

		public static bool LoadFromServer(CycleCurveSettings cs, IViewHost3 host, GetColorOfBand colorGetter, string inspectraId,
			InspectraAnalogSignalFunction bandCurveFunction, int colorIndex, CurveStyle curveStyle, FillStyle fillStyle, bool improveVisibilityOfCurvesIfNoFill,
			bool hidden, Guid id)
		{
			var command = (host.GetService(typeof(IInspectraInfoProvider)) as IInspectraInfoProvider);
			if (command == null)
			{
				return false;
			}
			var prop = command.GetInspectraInfo(inspectraId) as CycleCalculationInformation;
			if (prop == null)
			{
				return false;
			}
			var l = prop.CalculationProperties.BandFunctions.ChosenFunctions;
			// Before the dataId overload runs, an unlisted band function is swapped for the first
			// offered one when the list is not empty.
			if (!l.Contains(bandCurveFunction) && l.Count > 0)
				bandCurveFunction = l[0];

			// The data id is taken from the server's input channel, so the channel check in the
			// dataId overload compares the value with itself.
			string dataId = prop.InputChannel;
			if (string.IsNullOrEmpty(inspectraId) || string.IsNullOrEmpty(dataId))
				return false;
			return LoadFromServer(cs, host, colorGetter, dataId, inspectraId, bandCurveFunction, colorIndex, curveStyle, fillStyle, improveVisibilityOfCurvesIfNoFill, hidden, id);
		}
		#endregion
		#endregion
	}
}
