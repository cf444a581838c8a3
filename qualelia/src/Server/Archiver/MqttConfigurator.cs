/*
 * Defines how an MQTT archive level is configured, persisted and compared. MqttLevelConfiguration
 * holds connection settings, buffering, recording, JSON options and an ordered list of
 * MqttTopicConfiguration objects, each with its own signals and an optional trigger. The Sparkplug
 * B subclass adds two flags and puts an Edge Node topic at the front when it is created. Levels
 * and topics write themselves to XML and read themselves back, falling back to current values for
 * missing elements, and they compare field by field with topics matched by position. Version
 * compatibility numbers follow the features in use, with loading and saving handled separately.
 */
using qualelia.CertificateStore;
using qualelia.IoConfiguration;
using qualelia.Plugins;
using qualelia.Processing;
using qualelia.Utility;
using qualelia.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace qualelia.Server.Archiver
{
	/// <summary>
	/// One MQTT topic: its signals, how values are encoded and identified, delivery options, and a
	/// trigger signal that is kept only in the trigger send modes.
	/// </summary>
	public class MqttTopicConfiguration
	{
		public bool Active;
		public string Name;
		public List<ArchiverSignal> Signals;
		public MetaDataOptions MetaData;
		public IDValueType IDType;
		public MqttQos QoS;
		public MqttSendMode SendMode;
		public bool SendRetain;
		public uint ExpiryInterval;
		public MqttEncodingType Encoding;

		public ArchiverSignal TriggerSignal;
		public double LingerMs;

		public MqttTopicConfiguration()
		{
			Active = true;
			Name = "Topic";
			Signals = new List<ArchiverSignal>();
			Encoding = MqttEncodingType.ValueText;
			MetaData = MetaDataOptions.None;
			IDType = IDValueType.SignalId;
			QoS = MqttQos.AtMostOnce0;
			SendMode = MqttSendMode.Cyclic;
			SendRetain = false;
			LingerMs = 0;
		}

		public virtual void SaveToXml(XmlWriter xmlOut)
		{
			XmlHelper.AddElement(xmlOut, "Active", Active);
			XmlHelper.AddElement(xmlOut, "Name", Name);
			XmlHelper.AddElement(xmlOut, "Encoding", (int)Encoding);
			XmlHelper.AddElement(xmlOut, "IDType", (int)IDType);
			XmlHelper.AddElement(xmlOut, "MetaData", (int)MetaData);
			XmlHelper.AddElement(xmlOut, "QoS", (int)QoS);
			XmlHelper.AddElement(xmlOut, "SendMode", (int)SendMode);
			XmlHelper.AddElement(xmlOut, "SendRetain", SendRetain);
			XmlHelper.AddElement(xmlOut, "ExpiryInterval", (double)ExpiryInterval);
			XmlHelper.AddElement(xmlOut, "LingerMs", LingerMs);

			// The trigger is written only in the trigger send modes, and only when a trigger is set.
			if((SendMode == MqttSendMode.OnTriggerFalling || SendMode == MqttSendMode.OnTriggerRising) && TriggerSignal != null)
			{
				XmlHelper.AddElement(xmlOut, "TriggerId", TriggerSignal.SignalId.ToString());
				XmlHelper.AddElement(xmlOut, "TriggerProfile", TriggerSignal.Profile.Name);
			}

			ArchiverLevelConfiguration.SaveSignalsToXml(xmlOut, Signals);
		}

		public virtual void LoadFromXml(ArchiverConfiguration archConfig, XmlNode levelNode)
		{
			Active = XmlHelper.LoadElementBool(levelNode, "Active", Active);
			Name = XmlHelper.LoadElementString(levelNode, "Name", Name);
			Encoding = (MqttEncodingType)XmlHelper.LoadElementInt(levelNode, "Encoding", (int)Encoding);
			IDType = (IDValueType)XmlHelper.LoadElementInt(levelNode, "IDType", (int)IDType);
			MetaData = (MetaDataOptions)XmlHelper.LoadElementInt(levelNode, "MetaData", (int)MetaData);
			QoS = (MqttQos)XmlHelper.LoadElementInt(levelNode, "QoS", (int)QoS);
			SendMode = (MqttSendMode)XmlHelper.LoadElementInt(levelNode, "SendMode", (int)SendMode);
			SendRetain = XmlHelper.LoadElementBool(levelNode, "SendRetain", SendRetain);
			ExpiryInterval = XmlHelper.LoadElementUInt32(levelNode, "ExpiryInterval", ExpiryInterval);
			LingerMs = XmlHelper.LoadElementDouble(levelNode, "LingerMs", LingerMs);
			QoS = (MqttQos)XmlHelper.LoadElementInt(levelNode, "QoS", (int)QoS);

			// Cleared first, so a topic loaded in a non-trigger mode, or with a missing or unknown
			// trigger profile, ends with no trigger instead of a stale one.
			TriggerSignal = null;
			if (SendMode == MqttSendMode.OnTriggerFalling || SendMode == MqttSendMode.OnTriggerRising)
			{
				SignalId id = SignalId.Parse(XmlHelper.LoadElementString(levelNode, "TriggerId"));
				string profile_name = XmlHelper.LoadElementString(levelNode, "TriggerProfile", null);
				if (!string.IsNullOrEmpty(profile_name))
				{
					// The profile is resolved by name from the archiver configuration. If no
					// profile has that name, the trigger stays null.
					var profile = archConfig.GetProfile(profile_name);
					if(profile != null)
						TriggerSignal = new ArchiverSignal(id, profile);
				}
			}

			ArchiverLevelConfiguration.LoadSignalsFromXml(levelNode, Signals, archConfig);
		}

		/// <summary>
		/// Signals must match pair by pair in the same order, and only their ids and profile names
		/// are compared.
		/// </summary>
		public virtual bool IsSame(MqttTopicConfiguration topic)
		{
			if (topic == null) return false;
			if (Active != topic.Active) return false;
			if (Name != topic.Name) return false;
			if (Encoding != topic.Encoding) return false;
			if (IDType != topic.IDType) return false;
			if (MetaData != topic.MetaData) return false;
			if (QoS != topic.QoS) return false;
			if (SendMode != topic.SendMode) return false;
			if (SendRetain != topic.SendRetain) return false;
			if (ExpiryInterval != topic.ExpiryInterval) return false;
			if (LingerMs != topic.LingerMs) return false;

			// Because of the null-conditional operator, a missing trigger compares as null. Two
			// topics without a trigger are equal here, while one with a trigger and one without
			// are not.
			if (TriggerSignal?.SignalId != topic.TriggerSignal?.SignalId) return false;
			if (TriggerSignal?.Profile.Name != topic.TriggerSignal?.Profile.Name) return false;

			if (Signals.Count != topic.Signals.Count) return false;

			for (int i = 0; i < Signals.Count; i++)
			{
				var signalBuffer = Signals[i];
				var signalConfig = topic.Signals[i];

				if (signalBuffer.SignalId != signalConfig.SignalId)
					return false;

				if (signalBuffer.Profile.Name != signalConfig.Profile.Name)
					return false;
			}

			return true;
		}

		/// <summary>
		/// The comparison does not depend on order: both profile lists are sorted by name and then
		/// compared pairwise with Profile.IsSame. Differing counts fail at once.
		/// </summary>
		public bool AreProfilesTheSame(MqttTopicConfiguration topic)
		{
			var usedProfiles1 = GetUsedProfiles();
			var usedProfiles2 = topic.GetUsedProfiles();
			if (usedProfiles1.Count != usedProfiles2.Count)
				return false;

			usedProfiles1.Sort((p1, p2) => p1.Name.CompareTo(p2.Name));
			usedProfiles2.Sort((p1, p2) => p1.Name.CompareTo(p2.Name));

			for (int i = 0; i < usedProfiles1.Count; i++)
			{
				if (!usedProfiles1[i].IsSame(usedProfiles2[i]))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Collects the profiles referenced by the signals into a HashSet, which drops repeats
		/// before the list is built.
		/// </summary>
		public List<Profile> GetUsedProfiles()
		{
			HashSet<Profile> profiles = new HashSet<Profile>();
			ArchiverConfiguration.AddUsedProfiles(profiles, Signals);
			return profiles.ToList();
		}

		/// <summary>
		/// Counts digital signals in dig and all other signals in an.
		/// </summary>
		public void CountSignals(out int an, out int dig)
		{
			an = 0;
			dig = 0;
			foreach (var sig in Signals)
			{
				if (sig.SignalId.Digital) ++dig; else ++an;
			}
		}

		public void UpdateProcessingStats(ArchiverProcessingStats stats, CIoConfig ioconfig)
		{
			// Inactive topics add nothing to the stats.
			if (!Active)
				return;

			stats.UpdateProcessingStats(ioconfig, Signals);
		}
	}

	/// <summary>
	/// Sparkplug B variant of the MQTT level: it puts an Edge Node topic at the front of the list
	/// on creation and adds the raw-datatype and alias flags.
	/// </summary>
	public class MqttSparkplugBLevelConfiguration : MqttLevelConfiguration
	{
		private const string EdgeNodeTopicName = "EdgeNode";
		/// <summary>
		/// Matches only the exact name "EdgeNode", compared with the current culture.
		/// </summary>
		public static bool IsEdgeNodeTopic(string topicName) => string.Equals(topicName, EdgeNodeTopicName, StringComparison.CurrentCulture);

		public MqttSparkplugBLevelConfiguration()
		{
			// The base constructor has already created Topics, so the Edge Node topic can be
			// inserted here.
			AddEdgeNodeTopic();
		}

		/// <summary>
		/// Inserts an Edge Node topic as the first topic if there isn't one yet.
		/// </summary>
		public void AddEdgeNodeTopic()
		{
			// Only index 0 is checked, so an Edge Node topic further down the list does not stop
			// another one from being inserted at the front.
			if (Topics.Count > 0 && IsEdgeNodeTopic(Topics[0].Name))
				return;

			var edgeDevice = new MqttTopicConfiguration();
			// The Edge Node topic uses ProtoBuf encoding. All its other fields keep the
			// MqttTopicConfiguration defaults.
			edgeDevice.Encoding = MqttEncodingType.ProtoBuf;
			edgeDevice.Name = EdgeNodeTopicName;
			Topics.Insert(0, edgeDevice);
		}

		public override DataStoreType StoreType { get { return DataStoreType.SparkplugB; } }
		public override bool UseRawDatatype { get; set; }
		public override bool UseAlias { get; set; }

		public override bool IsSame(MqttLevelConfiguration level)
		{
			// Any other level type, including a plain MqttLevelConfiguration, never counts as the
			// same.
			var reverse = level as MqttSparkplugBLevelConfiguration;
			if (reverse == null)
				return false;
			if (UseRawDatatype != reverse.UseRawDatatype)
				return false;
			if (UseAlias != reverse.UseAlias)
				return false;

			return base.IsSame(level);
		}

		public override void SaveToXml(XmlWriter xmlOut, bool bFull)
		{
			// The two flags are written after everything the base writes, including the Topics
			// element.
			base.SaveToXml(xmlOut, bFull);
			XmlHelper.AddElement(xmlOut, "UseRawDatatype", UseRawDatatype);
			XmlHelper.AddElement(xmlOut, "UseAlias", UseAlias);
		}

		public override void LoadFromXml(ArchiverConfiguration archConfig, XmlNode levelNode, int version = 21)
		{
			// When a Topics element exists, base loading replaces Topics from the XML, so after
			// loading, index 0 holds whatever topic the XML listed first.
			base.LoadFromXml(archConfig, levelNode, version);
			UseRawDatatype = XmlHelper.LoadElementBool(levelNode, "UseRawDatatype", UseRawDatatype);
			UseAlias = XmlHelper.LoadElementBool(levelNode, "UseAlias", UseAlias);
		}

		public override int GetVersionCompatibilityNumber(bool bLoading)
		{
			const int major = 8;
			int n = base.GetVersionCompatibilityNumber(bLoading);
			// Applies 8.3.0 on top of the base number, for both loading and saving.
			return VersionCompatibility.UpdateNumber(n, major, 3, 0);
		}
	}

	/// <summary>
	/// Settings of one MQTT archive level: connection settings, recording and buffer configuration,
	/// JSON formatting options and the topic list. Certificate information comes from the
	/// connection settings.
	/// </summary>
	public class MqttLevelConfiguration : IArchiverLevelBufferConfiguration, IArchiverLevelConfiguration, ICertifiable, ICertificateInfoDisplayNode
	{
		public List<MqttTopicConfiguration> Topics;
		public CMqttConnectorSettings Settings;
		public DBLevelRecordingConfiguration Recording;
		public bool WriteCompactJson;
		public bool JSONDigitalsAsFloat;
		/// <summary>
		/// Number format whose decimal separator is controlled through DecimalPoint. Nf hands out
		/// this same instance, so separator changes are seen through it too.
		/// </summary>
		protected NumberFormatInfo nf;
		public bool SendOnlyChanged;

		public ArchiverDiagCommandType DiagCommand { get; } = ArchiverDiagCommandType.GetMqttBufferSize;

		public MqttLevelConfiguration()
		{
			Active = true;
			TempDisabled = false;
			Locked = false;
			// Settings must exist before Name is assigned below, because the Name setter reads
			// Settings.ClientId.
			Settings = new CMqttConnectorSettings(this);
			Name = "MqttArchive";
			Identifier = string.Empty;
			// Each instance gets a fresh id, which LoadFromXml replaces with the stored one when
			// that parses.
			id = Guid.NewGuid();
			BufferConfig = new ArchiverBufferConfiguration();
			MaxTelegramsPer10ms = 0;
			Topics = new List<MqttTopicConfiguration>();
			Recording = new DBLevelRecordingConfiguration();
			nf = new NumberFormatInfo() { NumberDecimalSeparator = "." };
			JSONDigitalsAsFloat = false;
			IsVersionCompatible = true;
			SendOnlyChanged = false;
			WriteCompactJson = true;
		}

		public ArchiverBufferConfiguration BufferConfig { get; }
		/// <summary>
		/// Name and Id joined by an underscore, for example "MqttArchive_" followed by the Guid
		/// text.
		/// </summary>
		public string BufferFileName { get { return String.Format("{0}_{1}", Name, Id); } }
		public virtual DataStoreType StoreType { get { return DataStoreType.Mqtt; } }
		public virtual bool UseRawDatatype { get => false; set { } }
		public virtual bool UseAlias { get => false; set { } }

		/// <summary>
		/// Returns a topic name that is valid and unique among the other topics. '+' and '#' become
		/// '_', and if the name is taken, a suffix _1, _2 and so on is appended until it is free.
		/// referenceItem, compared by reference, is left out, so a topic keeps its own name.
		/// Example: "a/#" becomes "a/_", and if "Topic" and "Topic_1" exist, "Topic" becomes
		/// "Topic_2".
		/// </summary>
		public string CheckTopicName(string newTopicName, MqttTopicConfiguration referenceItem)
		{
			List<string> topicNames = new List<string>();

			// replace invalid characters (+, #) as having them in topics is not allowed
			// replace it with a underscore character
			newTopicName = newTopicName.Replace('+', '_');
			newTopicName = newTopicName.Replace('#', '_');

			foreach (MqttTopicConfiguration topic in Topics)
			{
				if(referenceItem == null || topic != referenceItem)
					topicNames.Add(topic.Name);
			}

			if (!topicNames.Contains(newTopicName)) return newTopicName;

			int counter = 0;
			string result;
			do
			{
				++counter;
				result = newTopicName + "_" + counter.ToString();
			}
			while (topicNames.Contains(result));

			return result;
		}

		public IEnumerable<ICertifiable> GetCertifiableChildItems()
		{
			return Enumerable.Empty<ICertifiable>();
		}

		public string DisplayName => Name;

		public IEnumerable<ICertificateInfo> GetCertificateInfo()
		{
			// With no settings, an empty sequence is returned instead of null.
			return Settings?.GetCertificateInfo() ?? Enumerable.Empty<ICertificateInfo>();
		}

		public bool Active { get; set; }
		public bool TempDisabled { get; set; }
		public bool Locked { get; set; }

		public NumberFormatInfo Nf => nf;
		public string DecimalPoint
		{
			get => nf.NumberDecimalSeparator;
			set
			{
				// Only "." and "," are accepted. Any other value is ignored and the previous
				// separator stays.
				if(value == "." || value == ",")
					nf.NumberDecimalSeparator = value;
			}
		}

		protected string name;
		public string Name
		{
			get => name;
			set
			{
				// Each assignment fills in a default client id for the current broker address when
				// none is set yet. An existing client id is left alone.
				if (string.IsNullOrEmpty(Settings.ClientId))
					Settings.ClientId = MqttIdDuplicatesChecker.Instance.GetDefaultClientId(Settings.BrokerIpAddress, true);

				name = value;
			}
		}
		/// <summary>
		/// Includes the signals of inactive topics, unlike ActiveSignalCount.
		/// </summary>
		public IEnumerable<ArchiverSignal> Signals => Topics.SelectMany(t => t.Signals);
		public int ActiveSignalCount
		{
			get
			{
				// Sums the signal counts of active topics only. The level's own Active flag is not
				// checked.
				int result = 0;
				foreach (var topic in Topics)
				{
					if (topic.Active)
						result += topic.Signals.Count;
				}

				return result;
			}
		}
		public int ActiveTopicCount
		{
			get
			{
				int result = 0;
				foreach (var topic in Topics)
				{
					if (topic.Active)
						result++;
				}

				return result;
			}
		}
		public int MaxTelegramsPer10ms;

		public string Identifier;

		protected Guid id;
		public Guid Id
		{
			get => id;
			set => id = value;
		}

		public virtual void SaveToXml(XmlWriter xmlOut, bool bFull)
		{
			XmlHelper.AddElement(xmlOut, "Id", Id.ToString());
			XmlHelper.AddElement(xmlOut, "Name", Name);
			XmlHelper.AddElement(xmlOut, "Active", Active);
			XmlHelper.AddElement(xmlOut, "TempDisabled", TempDisabled);
			XmlHelper.AddElement(xmlOut, "Locked", Locked);
			XmlHelper.AddElement(xmlOut, "Identifier", Identifier);
			XmlHelper.AddElement(xmlOut, "MaxTelegramsPer10ms", MaxTelegramsPer10ms);
			XmlHelper.AddElement(xmlOut, "JSONDigitalsAsFloat", JSONDigitalsAsFloat);
			XmlHelper.AddElement(xmlOut, "DecimalPoint", DecimalPoint);
			XmlHelper.AddElement(xmlOut, "SendOnlyChanged", SendOnlyChanged);
			XmlHelper.AddElement(xmlOut, "WriteCompactJson", WriteCompactJson);

			// The Settings element is always written and stays empty when Settings is null.
			xmlOut.WriteStartElement("Settings");
			Settings?.SaveToXml(xmlOut, bFull);
			xmlOut.WriteEndElement();

			Recording.SaveToXml(xmlOut);

			BufferConfig.SaveToXml(xmlOut);

			xmlOut.WriteStartElement("Topics");
			// The Count attribute records how many Topic children follow, each wrapping one
			// topic's elements.
			xmlOut.WriteAttributeString("Count", Topics.Count.ToString());
			foreach (var topic in Topics)
			{
				xmlOut.WriteStartElement("Topic");
				topic.SaveToXml(xmlOut);
				xmlOut.WriteEndElement();
			}
			xmlOut.WriteEndElement();
		}

		public virtual void LoadFromXml(ArchiverConfiguration archConfig, XmlNode levelNode, int version = 21)
		{
			// A missing or unparsable Id gets a fresh Guid.
			if (!Guid.TryParse(XmlHelper.LoadElementString(levelNode, "Id", ""), out id))
				id = Guid.NewGuid();

			// Goes through the Name setter, so a default client id is assigned if the current
			// Settings has none.
			Name = XmlHelper.LoadElementString(levelNode, "Name", Name);
			Active = XmlHelper.LoadElementBool(levelNode, "Active", Active);
			TempDisabled = XmlHelper.LoadElementBool(levelNode, "TempDisabled", TempDisabled);
			Locked = XmlHelper.LoadElementBool(levelNode, "Locked", Locked);
			Identifier = XmlHelper.LoadElementString(levelNode, "Identifier", Identifier);
			MaxTelegramsPer10ms = XmlHelper.LoadElementInt(levelNode, "MaxTelegramsPer10ms", MaxTelegramsPer10ms);
			JSONDigitalsAsFloat = XmlHelper.LoadElementBool(levelNode, "JSONDigitalsAsFloat", JSONDigitalsAsFloat);
			SendOnlyChanged = XmlHelper.LoadElementBool(levelNode, "SendOnlyChanged", SendOnlyChanged);
			WriteCompactJson = XmlHelper.LoadElementBool(levelNode, "WriteCompactJson", WriteCompactJson);
			// Goes through the DecimalPoint setter, so any value other than "." or "," leaves the
			// current separator.
			DecimalPoint = XmlHelper.LoadElementString(levelNode, "DecimalPoint", DecimalPoint);

			BufferConfig.LoadFromXml(levelNode, version);
			Recording.LoadFromXml(levelNode, version);

			var topics = levelNode["Topics"];
			// Without a Topics element the method stops here, so Settings and Topics keep their
			// current values even when a Settings element is present.
			if (topics == null) return;

			var settings = levelNode["Settings"];
			if(settings != null)
			{
				// Settings are replaced by a new instance, not merged, so values missing from the
				// XML fall back to defaults. The replaced client id is freed, so the loaded id is
				// not taken for a duplicate of it.
				MqttIdDuplicatesChecker.Instance.Release(Settings.BrokerIpAddress, Settings.ClientId);
				Settings = new CMqttConnectorSettings(this);
				Settings.LoadFromXml(settings, true, true);
			}

			// Topics are replaced completely by the loaded ones, in XML order.
			Topics.Clear();
			foreach (XmlNode topicNode in topics.ChildNodes)
			{
				var topic = new MqttTopicConfiguration();
				topic.LoadFromXml(archConfig, topicNode);
				Topics.Add(topic);
			}
		}

		/// <summary>
		/// Compares the level fields, Settings, buffer, recording and each topic by position.
		/// TempDisabled is not part of the comparison.
		/// </summary>
		public virtual bool IsSame(MqttLevelConfiguration level)
		{
			if (level == null) return false;
			// StoreType differs between this class and the Sparkplug B subclass, so levels of the
			// two types never compare equal.
			if (StoreType != level.StoreType) return false;
			if (!String.Equals(Name, level.Name)) return false;
			if (Active != level.Active) return false;
			if (Locked != level.Locked) return false;
			if (!String.Equals(Identifier, level.Identifier)) return false;
			if (!Settings.IsSame(level.Settings)) return false;
			if (!BufferConfig.IsSame(level.BufferConfig)) return false;
			if (MaxTelegramsPer10ms != level.MaxTelegramsPer10ms) return false;
			if (JSONDigitalsAsFloat != level.JSONDigitalsAsFloat) return false;
			if (!String.Equals(DecimalPoint, level.DecimalPoint)) return false;
			if (WriteCompactJson != level.WriteCompactJson) return false;
			if (SendOnlyChanged != level.SendOnlyChanged) return false;

			if (!Recording.IsSame(level.Recording)) return false;

			if (Topics.Count != level.Topics.Count) return false;
			for (int i = 0; i < Topics.Count; i++)
			{
				if (!Topics[i].IsSame(level.Topics[i]))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Topics are matched by position, and each pair must use equal profiles.
		/// </summary>
		public bool AreProfilesTheSame(MqttLevelConfiguration level)
		{
			if (level == null)
				return false;

			if (Topics.Count != level.Topics.Count)
				return false;

			for (int i = 0; i < Topics.Count; i++)
			{
				if (!Topics[i].AreProfilesTheSame(level.Topics[i]))
					return false;
			}

			return true;
		}

		public void UpdateProcessingStats(ArchiverProcessingStats stats, CIoConfig ioconfig)
		{
			// Inactive levels add nothing. Otherwise each topic adds its signals if the topic
			// itself is active.
			if (!Active)
				return;

			foreach (var topic in Topics)
				topic.UpdateProcessingStats(stats, ioconfig);
		}

		public virtual int GetVersionCompatibilityNumber(bool bLoading)
		{
			// The starting number is 8.0.0 when loading and 7.1.0 when saving, and the recording
			// settings then adjust it.
			int n = bLoading ?
				VersionCompatibility.CreateNumber(8, 0, 0) :
				VersionCompatibility.CreateNumber(7, 1, 0);
			n = Recording.UpdateVersionCompatibilityNumber(bLoading, n);
			// Loading returns here, so the feature checks below shape only the number used for
			// saving.
			if (bLoading)
				return n;

			//from now on for saving only
			if (JSONDigitalsAsFloat)
				n = VersionCompatibility.UpdateNumber(n, 7, 1, 5);
			if (SendOnlyChanged)
				n = VersionCompatibility.UpdateNumber(n, 7, 3, 0);
			// Non-compact JSON or a "," decimal point calls for 8.0.0.
			if(!WriteCompactJson || !string.Equals(DecimalPoint, "."))
				n = VersionCompatibility.UpdateNumber(n, 8, 0, 0);

			//version compat for LingerMs
			foreach (var topic in Topics)
			{
				// One topic with a positive LingerMs is enough, so the loop stops at the first
				// one.
				if (topic.LingerMs > 0)
				{
					n = VersionCompatibility.UpdateNumber(n, 8, 0, 0);
					break;
				}
			}

			return n;
		}

		/// <summary>
		/// Initialised to true in the constructor.
		/// </summary>
		public bool IsVersionCompatible { get; set; }
	}

	/// <summary>
	/// Serializable status snapshot of an MQTT archive level: connection state, recording state,
	/// write speed and an error message.
	/// </summary>
	[Serializable]
	public class MqttArchiverLevelStatus
	{
		public DataStoreType DataStoreType;
		public bool Active;
		public string Name;
		public bool UnconditionalStart;
		public string BrokerAddress;
		public ArchiverFileStatusEnum RecordingStatus;
		public TimeSpan RecordedTime;
		public bool Connected;
		public float ActWriteSpeed;
		public string ErrorMsg;
	}

	/// <summary>
	/// Serializable result of a topic check: a status, an error message and the names of the
	/// missing topics.
	/// </summary>
	[Serializable]
	public class MqttTopicsCheckResult
	{
		public MqttTopicsCheckResultStatus Status;
		public string ErrorMsg;
		public string[] MissingTopics;
	}
}
