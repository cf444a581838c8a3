/*
 * Holds the settings of a traverse vector: the position, value and reset channel ids, the Min to
 * Max position range split into NrZones zones, a length resolution and an interpolation flag. The
 * constructor sets the defaults, and Clone and IsSame copy and compare every setting. SaveToXml
 * and LoadFromXml write and read the same element names. NrZones and LengthResolution pass through
 * clamping setters on every path, including the defaults, cloning and loading.
 */
using System;
using System.Xml;
using qualelia.View.Utility;
using qualelia.View.GraphMan.Utility;

namespace qualelia.View.GraphMan.Traverse
{
	using XmlHelper = qualelia.View.Utility.XmlHelper;
	class TraverseVectorConfig
	{
		public string Name;
		public string PositionChannelId;
		public string ValueChannelId;
        public string ResetChannelId;
		/// <summary>
		/// Position range that the channel divides into zones as (Max - Min) / (NrZones - 1); a Max
		/// below Min gives a negative zone width.
		/// </summary>
		public double Min;
		public double Max;

		private int nrZones;
		private double lengthResolution;

  
		public TraverseVectorConfig()
		{
			Name = "Traversing vector";
			PositionChannelId = Util.InvalidId;
			ValueChannelId = Util.InvalidId;
            ResetChannelId = Util.InvalidId;
			Min = 0;
			Max = 100;
			// Goes through the setter, so clamping applies to the default too.
			NrZones = 40;
            // The default is read from Preferences.PlrXAxis when the config is constructed, so
            // each new config picks up the value current at that time.
            LengthResolution = Preferences.PlrXAxis.LengthResolution;
            Interpolation = true;
                   
		}

		public int NrZones
		{
			get { return nrZones; }
			// Clamped to 1..2000; 1 leads to a zero divisor in the zone width.
			set { nrZones = Math.Max(1, Math.Min(2000, value)); }
		}

		public double LengthResolution
		{
			get { return lengthResolution; }
			// Clamped to 0.001..100000.
			set { lengthResolution = Math.Max((double)0.001, Math.Min((double)100000, value)); }
		}

		public bool Interpolation
		{
			get;
			set;
		}

		public TraverseVectorConfig Clone()
		{
			// The initializer runs after the constructor, so it replaces every default; the values
			// it passes are already clamped, so the setters leave them unchanged.
			return new TraverseVectorConfig()
			{
				Name = this.Name,
				PositionChannelId = this.PositionChannelId,
				ValueChannelId = this.ValueChannelId,
                ResetChannelId = this.ResetChannelId,
				NrZones = this.NrZones,
				Min = this.Min,
				Max = this.Max,
				LengthResolution = this.LengthResolution,
				Interpolation = this.Interpolation,
			};
		}

		/// <summary>
		/// Fields of other are read directly, so a null argument throws NullReferenceException.
		/// </summary>
		public bool IsSame(TraverseVectorConfig other)
		{
			// Exact double comparison; a value that round-trips differently counts as changed.
			return this.Name == other.Name &&
				this.PositionChannelId == other.PositionChannelId &&
				this.ValueChannelId == other.ValueChannelId &&
                this.ResetChannelId == other.ResetChannelId &&
				this.NrZones == other.NrZones &&
				this.Min == other.Min &&
				this.Max == other.Max &&
				this.LengthResolution == other.LengthResolution &&
				this.Interpolation == other.Interpolation;
		}

		/// <summary>
		/// These element names must match the ones read in LoadFromXml; otherwise the setting keeps
		/// its current value when loaded.
		/// </summary>
		public void SaveToXml(XmlWriter xmlOut)
		{
			XmlHelper.AddElement(xmlOut, "Name", Name);
			Util.SaveChannel(xmlOut, "ValueChannel", ValueChannelId);
			Util.SaveChannel(xmlOut, "PositionChannel", PositionChannelId);
            Util.SaveChannel(xmlOut, "ResetChannel", ResetChannelId);
			XmlHelper.AddElement(xmlOut, "NrZones", NrZones);
			XmlHelper.AddElement(xmlOut, "Min", Min);
			XmlHelper.AddElement(xmlOut, "Max", Max);
			XmlHelper.AddElement(xmlOut, "LengthResolution", LengthResolution);
			XmlHelper.AddElement(xmlOut, "Interpolation", Interpolation);
		}

		/// <summary>
		/// Missing elements keep the current values, and loaded numbers pass through the clamping
		/// setters.
		/// </summary>
		public void LoadFromXml(XmlNode configNode)
		{
			Name = XmlHelper.LoadElementString(configNode, "Name", Name);
			Util.LoadChannel(configNode, "ValueChannel", ref ValueChannelId);
			Util.LoadChannel(configNode, "PositionChannel", ref PositionChannelId);
            Util.LoadChannel(configNode, "ResetChannel", ref ResetChannelId);
			NrZones = XmlHelper.LoadElementInt(configNode, "NrZones", NrZones);
			Min = XmlHelper.LoadElementDouble(configNode, "Min", Min);
			Max = XmlHelper.LoadElementDouble(configNode, "Max", Max);
			LengthResolution = XmlHelper.LoadElementDouble(configNode, "LengthResolution", LengthResolution);
			Interpolation = XmlHelper.LoadElementBool(configNode, "Interpolation", Interpolation);
		}
	}
}
