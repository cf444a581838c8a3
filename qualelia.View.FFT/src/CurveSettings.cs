using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.Utility;
using cytaRio.Shared;
using cytaRio.Shared.Inspectra;

namespace qualelia.View.FFT {
	/// <summary>
	/// Wrapper for settings of a curve displayed in a FFT or object Cyclogram
	/// </summary>
	public abstract class CurveSettings : MainRegistrySettings
	{		
		protected const string section = "Curve";

		// Id of the curve. Used to match server behaviour with client side behaviour.
		protected Guid curveId;
		public Guid CurveId
		{
			get => curveId;
			set => curveId = value;
		}

		// Function applied to the data.
		protected InspectraAnalogSignalFunction bandCurveFunction;
		public InspectraAnalogSignalFunction BandCurveFunction
		{
			get => bandCurveFunction;
			set => bandCurveFunction = value;
		}

		protected cytaRio.Shared.Inspectra.CurveData.DifferenceConfig bandFunctionDifferenceConfig = new cytaRio.Shared.Inspectra.CurveData.DifferenceConfig();

		public cytaRio.Shared.Inspectra.CurveData.DifferenceConfig BandFunctionDifferenceConfig
		{
			get => bandFunctionDifferenceConfig;
			set => bandFunctionDifferenceConfig = value;
		}

		public static CurveSettings LoadFromXml(IViewHost3 host, CurveSettings s, XmlNode node, bool loadDataId)
		{
			if (s is FFTCurveSettings)
			{
				s.LoadFromXmlNonStatic(host, node, loadDataId);
				return s;
			}
			if (s is CycleCurveSettings)
			{
				s.LoadFromXmlNonStatic(host, node, loadDataId);
				return s;
			}
			return null;
		}

		// Channel or calculated signal id from which the data.
		protected string dataId;
		public string DataId
		{
			get => dataId;
			set => dataId = value;
		}

		#region Version storage

		/// <summary>
		/// A high enough default timebase for if timebase of a signal is not found.
		/// </summary>
		protected int DefaultTimebase = 10000;

		/// <summary>
		/// How much values are in the data, depends on client side configuration
		/// </summary>
		public abstract int ValueLength { get; }

		public abstract void LoadFromXmlNonStatic(IViewHost3 host, XmlNode node, bool loadDataId);

		public abstract CurveSettings Clone();

		// helper to get timebase for data or pca
		// return value > 0 when timebase has been found
		// if no id is specified or the timebase is not found -1 will be returned
		public static int GetTimebase(String id, IViewHost3 host)
		{
			if (string.IsNullOrEmpty(id)) return -1;
			if (host == null) return -1;
			var provider = (IChannelPropertiesProvider)host.GetService(typeof(IChannelPropertiesProvider));
			if (provider == null) return -1;
			var chann = provider.GetChannel(id);
			if (chann == null) return  -1;
			return chann.Timebase;
		}

		/// <summary>
		/// The band list is created here so that it is never null for subclasses or for
		/// CloneCommon.
		/// </summary>
		protected CurveSettings(FFTView.ViewMode mode, Guid id) : base(mode)
		{
			curveId = id;
			bandMetadata = new List<ViewBandMetadata>();
		}

		/// <summary>
		/// Id of the calculation at pda server
		/// </summary>
		protected string inspectraId;

		public string InspectraId
		{
			get => inspectraId;
			set => inspectraId = value;
		}

		/// <summary>
		/// Index of color in FFT view color palette
		/// </summary>
		protected int colorIndex;

		public int ColorIndex
		{
			get => colorIndex;
			set => colorIndex = value;
		}

		/// <summary>
		/// Drawingmode of the curve
		/// </summary>
		protected CurveStyle curveStyle;

		public CurveStyle CurveStyle
		{
			get => curveStyle;
			set => curveStyle = value;
		}

		protected FillStyle fillStyle;

		public FillStyle FillStyle
		{
			get => fillStyle;
			set => fillStyle = value;
		}

		/// <summary>
		/// Whether curve or associated cursors are hidden
		/// </summary>
		protected bool hidden;

		public bool Hidden
		{
			get => hidden;
			set => hidden = value;
		}

		protected bool improveVisibilityOfCurvesIfNoFill;

		public bool ImproveVisibilityOfCurvesIfNoFill
		{
			get => improveVisibilityOfCurvesIfNoFill;
			set => improveVisibilityOfCurvesIfNoFill = value;
		}

		/// <summary>
		/// The type of sensor that was recorded. 
		/// This is not neccesarily the unit that the spectrum power is displayed in.
		/// </summary>
		public virtual EnumOrString<InspectraUnit> SensorUnit { get; set; }

		public abstract string GetDescription(IChannelIdParser idParser, bool? bandSpectrum = null);



		protected static void LoadFromXmlCommon(IViewHost3 host, CurveSettings s, XmlNode node, bool loadDataId)
		{
			// A missing Inspectra element leaves the curve with an empty calculation id, meaning
			// it shows plain channel data.
			if (node.SelectSingleNode("child::Inspectra") != null &&
				node.SelectSingleNode("child::Inspectra").ChildNodes != null)
				s.inspectraId = node.SelectSingleNode("child::Inspectra").ChildNodes[0].InnerText;
			else
				s.inspectraId = "";

			// Without loadDataId the channel id is cleared, not kept, so the curve is not bound to
			// the stored channel.
			if (loadDataId)
				s.dataId = XmlHelper.LoadElementString(node, "ChannelId", s.dataId);
			else
				s.dataId = "";
			
			s.colorIndex = XmlHelper.LoadElementInt(node, "colorIndex", s.colorIndex);
			s.curveStyle = (CurveStyle)XmlHelper.LoadElementInt(node, "style", (int)s.curveStyle);
			s.fillStyle = (FillStyle)XmlHelper.LoadElementInt(node, "fill", (int)s.fillStyle);
			// These two flags fall back to false, not to the current value, when the element is
			// absent.
			s.improveVisibilityOfCurvesIfNoFill = XmlHelper.LoadElementBool(node, "improveVisibilityOfCurvesIfNoFill", false);
			s.hidden = XmlHelper.LoadElementBool(node, "hidden", false);
			// If the id is missing or cannot be parsed, TryParse sets curveId to Guid.Empty.
			Guid.TryParse(XmlHelper.LoadElementString(node, "id", ""), out s.curveId);
			s.bandFunctionDifferenceConfig.LoadFromXml(node);
		}

		public void SaveToXml(XmlWriter xmlOut, IViewHost3 viewHost3)
		{
			// The version element is always written first, ahead of every subclass's elements.
			XmlHelper.AddElement(xmlOut, "Version", 2);
			SaveToXmlInternal(xmlOut, viewHost3);
		}

		protected virtual void SaveToXmlInternal(XmlWriter xmlOut, IViewHost3 viewHost3)
		{
			XmlHelper.AddElement(xmlOut, "ChannelId", dataId);
			xmlOut.WriteStartElement("Inspectra");
			XmlHelper.AddElement(xmlOut, "ChannelId", inspectraId);
			xmlOut.WriteEndElement();
			XmlHelper.AddElement(xmlOut, "colorIndex", colorIndex);
			XmlHelper.AddElement(xmlOut, "style", (int)curveStyle);
			XmlHelper.AddElement(xmlOut, "fill", (int)fillStyle);
			XmlHelper.AddElement(xmlOut, "improveVisibilityOfCurvesIfNoFill", improveVisibilityOfCurvesIfNoFill);
			XmlHelper.AddElement(xmlOut, "hidden", hidden);
			XmlHelper.AddElement(xmlOut, "id", curveId.ToString());
			bandFunctionDifferenceConfig.SaveToXml(xmlOut);
		}

		/// <summary>
		/// Copies everything but curveId, so a clone keeps its own id. Bands and the difference
		/// config are deep copied; the band function is shared by reference.
		/// </summary>
		public void CloneCommon(CurveSettings s)
		{
			s.dataId = dataId;
			s.inspectraId = inspectraId;
			s.colorIndex = colorIndex;
			s.curveStyle = curveStyle;
			s.fillStyle = fillStyle;
			s.improveVisibilityOfCurvesIfNoFill = improveVisibilityOfCurvesIfNoFill;
			s.hidden = hidden;

			// The target's list is cleared first so that copying into an existing object does not
			// append duplicate bands.
			s.BandMetadata.Clear();
			foreach (var md in bandMetadata)
				s.BandMetadata.Add(md.Clone());

			s.bandCurveFunction = bandCurveFunction;
			s.bandFunctionDifferenceConfig = bandFunctionDifferenceConfig.Clone();
		}

		public virtual void CopyTo(CurveSettings s)
		{
			CloneCommon(s);
		}

		#endregion

		#region band metadata
		/// <summary>
		/// The metadata of the bands
		/// </summary>
		protected List<ViewBandMetadata> bandMetadata;
		public List<ViewBandMetadata> BandMetadata => bandMetadata;
		
		// returns true when the xml holds an inspectra id
		public static bool XMLContainsInspectra(XmlNode node)
		{
			string inspectraId = null;
			
			if (node.SelectSingleNode("child::Inspectra") != null &&
				node.SelectSingleNode("child::Inspectra").ChildNodes != null)
				inspectraId = node.SelectSingleNode("child::Inspectra").ChildNodes[0].InnerText;
			return !string.IsNullOrEmpty(inspectraId);
		}

		public static bool InspectraIsAvailableAtServer(XmlNode node, FFTView view)
		{
			string inspectraId = null;

			if (node.SelectSingleNode("child::Inspectra") != null &&
				node.SelectSingleNode("child::Inspectra").ChildNodes != null)
				inspectraId = node.SelectSingleNode("child::Inspectra").ChildNodes[0].InnerText;
			IInspectraInfoProvider provider = view.ViewHost3.GetService(
				typeof(IInspectraInfoProvider)) as IInspectraInfoProvider;

			object info = view.Mode == FFTView.ViewMode.EFor ?
				(object)(provider.GetInspectraInfo(inspectraId) as SpectrumCalculationInformation) :
				provider.GetInspectraInfo(inspectraId) as CycleCalculationInformation;

			return info != null;
		}

		public virtual void UpdateTimebases(IViewHost3 host)
		{
			// Any result of 0 or below, including -1 for not found, falls back to DefaultTimebase
			// (10000).
			int timeBaseData = GetTimebase(dataId, host);
			TbData = timeBaseData > 0 ? timeBaseData : DefaultTimebase;
		}

		public abstract int TbData { get; set; }

		/// <summary>
		/// Updates the bands with the ones from the server.
		/// </summary>
		/// <param name="settings"></param>
		/// <param name="view"></param>
		public static void SyncBandsWithServer(CurveSettings settings, FFTView view)
		{
			if (string.IsNullOrEmpty(settings.InspectraId))
				return; //wait, we do not have a config file this time.

			IBandMetadata calcInfo = view.GetCalculationInformation(settings.InspectraId) as IBandMetadata;
			if (calcInfo == null)
				return; //wait, we do not have a config file this time.

			SyncBandsWithServer(settings, view.GetColorOfBand, calcInfo);
		}

		/// <summary>
		/// Makes the curve's bands match the server's by band number: matching bands are updated,
		/// unknown ones added, and ones the server no longer has removed. Returns without change
		/// when there is no calculation info or no calculation id.
		/// </summary>
		public static void SyncBandsWithServer(CurveSettings settings, GetColorOfBand colorGetter, IBandMetadata calcInfo)
		{
			if (calcInfo == null)
				return; //wait, we do not have a config file this time.

			if (string.IsNullOrEmpty(settings.InspectraId))
				return; //wait, we do not have a config file this time.

			// Both lists are sorted in place, which also reorders the calculation's own band list.
			var serverBands = calcInfo.BandMetadata;

			var curveBands = settings.BandMetadata;

			//always sort
			serverBands.Sort();
			curveBands.Sort();

			// With an empty server list nothing is touched, so the curve keeps its bands rather
			// than losing them all.
			if (serverBands.Count > 0)
			{
				// Collects every server band number, so that curve bands whose numbers are missing
				// here can be removed afterwards.
				var existingBands = new List<int>();
				var newBands = new List<ViewBandMetadata>();

				for (int i = 0; i < serverBands.Count; i++)
				{
					var bmd = serverBands[i];
					var bandNumber = bmd.BandNumber;
					existingBands.Add(bandNumber);
					bool isIncluded = false;

					for (int j = 0; j < curveBands.Count; j++)
					{
						var svmd = curveBands[j];

						if (svmd.BandNumber == bandNumber)
						{
							//Existing band, but maybe parameters have changed so load them again
							isIncluded = true;
							// Only the server-owned values (name, number, center and delta
							// frequency) are overwritten here; the color is replaced only when the
							// color getter succeeds, and other view settings of an existing band
							// are kept.
							UpdateBasedOnServer(svmd, bmd); //to update server settings like center and delta frequency (the view settings remain unchanged)
							var inspectraColor = colorGetter(settings.CurveId, bmd.BandNumber, out var sucess);
							if (sucess)
							{
								svmd.Color = inspectraColor;
							}

							// The old event list is copied before clearing so that user-side event
							// settings can be reused by event number. Events are rebuilt in the
							// server's order, and events no longer sent by the server are dropped.
							var currentBeml = new List<ViewBandEventMetadata>(svmd.BandEventMetadata);
							svmd.BandEventMetadata.Clear();

							for (int k = 0; k < bmd.BandEventMetadata.Count; k++)
							{
								var eventServer = bmd.BandEventMetadata[k];
								// An event number the server knows but the curve does not gets a
								// fresh entry; the server values are applied to it right after.
								var sbeml = currentBeml.Find(x => x.EventNumber == eventServer.EventNumber);
								if (sbeml == null)
								{
									sbeml = new ViewBandEventMetadata();
								}
								svmd.BandEventMetadata.Add(sbeml);
								UpdateBasedOnServer(sbeml, eventServer);
							}
							break; //bandNumber already exists, do nothing
						}
					}
					if (!isIncluded)
					{
						ViewBandMetadata newSbmd = new ViewBandMetadata();
						UpdateBasedOnServer(newSbmd, bmd); //to update server settings like center and delta frequency
						// When the calculation teaches its bands, new bands start hidden;
						// otherwise they are shown at once.
						newSbmd.ShowBand = !calcInfo.TeachBands;

						var inspectraColor = colorGetter(settings.CurveId, bmd.BandNumber, out var success);
						// A new band needs some color, so white is used when no color is known for
						// this curve and band number.
						if (!success)
						{
							inspectraColor = Color.White;
						}

						LoadStandardNonServerSettings(newSbmd, settings, inspectraColor);
						newSbmd.BandEventMetadata = new List<ViewBandEventMetadata>();
						{
							for (int k = 0; k < bmd.BandEventMetadata.Count; k++)
							{
								var eventServer = bmd.BandEventMetadata[k];
								var sbeml = new ViewBandEventMetadata();
								newSbmd.BandEventMetadata.Add(sbeml);
								UpdateBasedOnServer(sbeml, eventServer);
							}
						}
						newBands.Add(newSbmd);
					}
				}

				// Removals are collected first because removing from curveBands while enumerating
				// it would throw.
				var removeBands = new List<ViewBandMetadata>();

				foreach (var item in curveBands)
				{
					if (!existingBands.Contains(item.BandNumber))
					{
						removeBands.Add(item);
					}
				}

				foreach (var band in removeBands)
				{
					curveBands.Remove(band);
				}

				foreach (var item in newBands)
				{
					curveBands.Add(item);
				}

				// New bands are appended at the end, so sorting again restores the ordered list.
				curveBands.Sort();
			}
		}

		/// <summary>
		/// Update sbem with ibemfv, thus "syncing" them.
		/// </summary>
		/// <param name="sbem"></param>
		/// <param name="ibemfv"></param>
		protected static void UpdateBasedOnServer(ViewBandEventMetadata sbem, BandEventMetadata ibemfv)
		{
			sbem.EventNumber = ibemfv.EventNumber;
			sbem.Name = ibemfv.Name;
			sbem.ToMonitor = ibemfv.ToMonitor;
			sbem.Type = ibemfv.Type;
			sbem.Limit = ibemfv.Limit;
			sbem.Time = ibemfv.Time;
			sbem.DeadBand = ibemfv.DeadBand;
		}

		/// <summary>
		/// Update newSbmd with ibmfv, thus "syncing" them.
		/// </summary>
		/// <param name="newSbmd"></param>
		/// <param name="ibmfv"></param>
		protected static void UpdateBasedOnServer(ViewBandMetadata newSbmd, BandMetadata ibmfv)
		{
			newSbmd.Name = ibmfv.Name;
			newSbmd.BandNumber = ibmfv.BandNumber;
			newSbmd.CenterFreq = ibmfv.Center;
			newSbmd.DeltaFreq = ibmfv.Delta;
		}

		protected static void LoadStandardNonServerSettings(ViewBandMetadata newSbmd, CurveSettings settings, Color color)
		{
			newSbmd.Color = color;
		}

		/// <summary>
		/// Load the encrypted bands string back into the bands
		/// </summary>
		/// <param name="host"></param>
		/// <param name="s"></param>
		/// <param name="node"></param>
		public static void LoadEncryptedBands(IViewHost3 host, CurveSettings s, XmlNode node)
		{
			IProtectedSaveAndLoad protsal = host.GetService(typeof(IProtectedSaveAndLoad)) as IProtectedSaveAndLoad; //for protected loading to server_
			
			if (protsal != null)
			{
				string protstr = XmlHelper.LoadElementString(node, "Bands", string.Empty);
				var str = protsal.LoadProtectedString(protstr);
				if (!string.IsNullOrEmpty(str))
				{
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(str);
					XmlNode node2 = doc.ChildNodes[0];
					s.BandMetadata.Clear();
					// Only SpectrumBandMetadata children of the root element are read; other
					// elements are ignored.
					foreach (XmlNode n in node2.SelectNodes("child::SpectrumBandMetadata"))
					{
						ViewBandMetadata sbmd = new ViewBandMetadata();
						ViewBandMetadata.LoadFromXml(sbmd, n);
						s.BandMetadata.Add(sbmd);
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Profile loading always leaves the calculation id empty, so such a curve starts out bound
		/// to plain channel data.
		/// </summary>
		protected static void LoadFromRegistryCommon(CurveSettings s, int colorIndex, string dataId, bool hidden, Guid id)
		{
			qualelia.Utilities.Interfaces.IProfiler pf = ViewPlugin.GetMainProfile(s.Mode);

			s.InspectraId = "";
			s.hidden = hidden;
			s.ColorIndex = colorIndex;
			s.dataId = dataId;
			s.curveStyle = (CurveStyle)pf.ReadProfileInt(CurveSettings.section, "style", (int)qualelia.View.FFT.CurveStyle.Line);
			s.fillStyle = (FillStyle)pf.ReadProfileInt(CurveSettings.section, "fill", (int)qualelia.View.FFT.FillStyle.NoFill);
			s.improveVisibilityOfCurvesIfNoFill = pf.ReadProfileBool(section, "improveVisibilityOfCurvesIfNoFill", false);
			// The sensor unit defaults to the input signal's own unit when the profile holds no value.
			s.SensorUnit.EnumValue = (InspectraUnit)pf.ReadProfileInt(section, "sensorUnit", (int)InspectraUnit.UnitOfInputSignal);
			s.bandFunctionDifferenceConfig.LoadFromRegistry(pf, section);
		}

		/// <summary>
		/// Only style, fill, visibility, sensor unit and the difference config go to the profile;
		/// color, channel and hidden state are passed in on load instead.
		/// </summary>
		public virtual void SaveToRegistry()
		{
			Profiler.WriteProfileInt(section, "style", (int)curveStyle);
			Profiler.WriteProfileInt(section, "fill", (int)fillStyle);
			Profiler.WriteProfileBool(section, "improveVisibilityOfCurvesIfNoFill", improveVisibilityOfCurvesIfNoFill);
			Profiler.WriteProfileInt(section, "sensorUnit", (int) SensorUnit.EnumValue);
			bandFunctionDifferenceConfig.SaveToRegistry(Profiler, section); ;
		}

		public string GetSignalText(IChannelIdParser idParser)
		{
			return GetSignalText(idParser, this);
		}

		/// <summary>
		/// With a calculation id the text is " (calculation) channel", and the channel part is left
		/// out for special signal ids; otherwise it is " channel". Either way the text starts with
		/// a space.
		/// </summary>
		public static string GetSignalText(IChannelIdParser idParser, CurveSettings settings)
		{
			string txt;
			if (String.IsNullOrEmpty(settings.InspectraId))
			{
				txt = " " + idParser.GetDisplayName(settings.DataId);
			}
			else
			{
				txt = " (" + idParser.GetDisplayName(settings.InspectraId) + ")";
				if (!SpecialSignalValues.IsSpecialSignalId(settings.DataId))
				{
					txt += " " + idParser.GetDisplayName(settings.DataId);
				}
			}

			return txt;
		}
	}
}
