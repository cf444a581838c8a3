/*
 * Holds the settings of one archiver level and moves them to and from XML: its signals with their
 * profiles, start and stop triggers, timing limits, file settings, and video and image triggers. A
 * level is built with defaults and seeded with every valid I/O signal when it is the first level.
 * LoadFromXml then overwrites it, reading each element with the current field value or a fixed
 * fallback as default, and branching on the file's version number for older encodings. Names read
 * from older files are kept aside until ConvertTechnostrings turns them into signal ids, so that
 * call has to follow such a load. SaveToXml writes the current encoding, IsSame compares two
 * levels field by field, and GetVersionCompatibilityNumber works out the number tagged onto a
 * save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using qualelia.IoConfiguration;
using qualelia.Utility;

namespace qualelia.Server.Archiver
{
	/// <summary>
	/// Configuration of one archiver level. Fields are protected and the main members virtual, so
	/// derived levels can extend saving, loading, comparison and the compatibility number; most
	/// properties pass straight through to their fields.
	/// </summary>
	public class ArchiverLevelConfiguration : IArchiverLevelConfiguration
	{
		/// <summary>
		/// Sets defaults for a level with no stored data. The name comes from the zero-based index,
		/// so index 0 gives " 1" and index 4 gives " 5". Fields are assigned directly, bypassing
		/// the clamping setters of ExtensionLimit and MaxOverlappedFiles; the defaults 3 and 2
		/// already lie inside their ranges.
		/// </summary>
		public ArchiverLevelConfiguration(int index)
		{
			name = " " + (index + 1);
			active = true;
			locked = false;
			tempDisabled = false;
			signals = new List<ArchiverSignal>(64);
			maxRecordTime = TimeSpan.FromMinutes(10.0);
			preTriggerTime = TimeSpan.FromSeconds(0.0);
			postTriggerTime = TimeSpan.FromSeconds(0.0);
			startTriggerDeadTime = TimeSpan.FromSeconds(0.0);
			unconditionalStart = true;
			unconditionalStop = true;
			startTrigger = new TriggerConfiguration();
			// Of the two triggers, only the stop trigger's type is changed from the
			// TriggerConfiguration default, here to falling edge.
			stopTrigger = new TriggerConfiguration
			{
				Type = TriggerType.FallingEdge
			};
			startTriggerHandlingMode = TriggerHandlingMode.Ignore;
			extensionLimit = 3;
			maxOverlappedFiles = 2;
			fileConfig = new ArchiverFileConfiguration(index);
			defaultProfile = null;
			flushInterval = -120;
			preTriggerInMemory = false;
			// Stays null unless an older file supplies text channels; ConvertTechnostrings tests
			// for null to decide whether there is anything to convert.
			textChannels = null;
			videoChannels = new List<VideoTriggerChannelConfiguration>(4);
			imageTriggerConf = new GlobalImageTriggerConfig();
			pauseSignal = SignalId.Unassigned;
			storeTextValueAtStart = false;
			triggerAtStart = false;
			bAsyncFileAccess = true;
			password = "";
			bIsVersionCompatible = true;
			StopPrevention = new ArchiverStopPreventionConfig();
			// Because this starts true, a freshly created level gets the 7.3.0 update in
			// GetVersionCompatibilityNumber when saved.
			ParallelProcessing = true;
		}

		/// <summary>
		/// Builds the default level and, for the first level only, fills it with every valid analog
		/// and digital signal of every module, each using the profile named "As is". With a null
		/// ioConfig the plain defaults remain. Levels other than index 0 keep an empty signal list.
		/// </summary>
		public ArchiverLevelConfiguration(int index, CIoConfig ioConfig, ArchiverConfiguration config) : this(index)
		{
			if (ioConfig == null)
				return;
			if (index == 0)
			{
				defaultProfile = config.GetProfile("As is");

				// create "all assigned" archiver config
				signals.Clear();
				// Modules are walked in ioConfig order, with a module's analog signals before its
				// digital ones. The list is not sorted here. The same profile object serves as the
				// level default and as every seeded signal's profile.
				foreach (CModule module in ioConfig.Modules)
				{
					foreach (CSignal s in module.Analog)
						if (s.Valid)
							signals.Add(new ArchiverSignal(s.Id, defaultProfile));
					foreach (CSignal s in module.Digital)
						if (s.Valid)
							signals.Add(new ArchiverSignal(s.Id, defaultProfile));
				}
			}
		}

		#region public members

		/// <summary>
		/// Writes the level as one ArchiverLevelConfiguration element. Booleans go out as "1" or
		/// "0", TimeSpans as tick counts and enums as integers, which is what LoadFromXml expects
		/// for versions above 3 and from 7 on. bFull is only passed on to the file and image
		/// trigger sections; config is used only to find the default profile's index.
		/// </summary>
		public virtual void SaveToXml(XmlWriter xmlOut, bool bFull, ArchiverConfiguration config, bool bAddVersionCompat)
		{
			xmlOut.WriteStartElement("ArchiverLevelConfiguration");
			xmlOut.WriteAttributeString("Name", name);
			// The attribute has to be written before any child element, since XmlWriter accepts
			// attributes only while the start tag is still open.
			if (bAddVersionCompat)
				AddVersionCompatibility(xmlOut);

			xmlOut.WriteElementString("Active", active ? "1" : "0");
			xmlOut.WriteElementString("Locked", locked ? "1" : "0");
			xmlOut.WriteElementString("MaximumFileTime", maxRecordTime.Ticks.ToString());
			xmlOut.WriteElementString("FlushInterval", flushInterval.ToString());
			xmlOut.WriteElementString("PauseSignal", pauseSignal.ToString());
			xmlOut.WriteElementString("StoreTextValueAtStart", storeTextValueAtStart ? "1" : "0");
			xmlOut.WriteElementString("TriggerAtStart", triggerAtStart ? "1" : "0");
			xmlOut.WriteElementString("AsyncFileAccess", bAsyncFileAccess ? "1" : "0");
			// Written through XmlHelper's crypted variant and read back with
			// LoadElementStringCrypted, so the two calls must stay paired.
			XmlHelper.AddElementCrypted(xmlOut, "Password", password);
			XmlHelper.AddElement(xmlOut, "ParallelProcessing", ParallelProcessing);

			xmlOut.WriteStartElement("StartTrigger");
			xmlOut.WriteElementString("Unconditional", unconditionalStart ? "1" : "0");
			xmlOut.WriteElementString("PreTriggerTime", preTriggerTime.Ticks.ToString());
			xmlOut.WriteElementString("TriggerSignal", startTrigger.TriggerSignal.ToString());
			xmlOut.WriteElementString("TriggerType", ((int)startTrigger.Type).ToString());
			// Trigger levels are formatted with ArchiverConfiguration.NI instead of the current
			// culture's default format.
			xmlOut.WriteElementString("TriggerLevel", startTrigger.Level.ToString(ArchiverConfiguration.NI));
			// ReOccurenceHandling, ExtensionLimit and MaxOverlappedFiles are level settings, but
			// they are written inside StartTrigger, and LoadFromXml reads them from there.
			xmlOut.WriteElementString("ReOccurenceHandling", ((int)startTriggerHandlingMode).ToString());
			xmlOut.WriteElementString("ExtensionLimit", extensionLimit.ToString());
			xmlOut.WriteElementString("MaxOverlappedFiles", maxOverlappedFiles.ToString());
			// Periodic settings are read back only for versions above 8. No PeriodicTriggerAtStart
			// element is written here; the level's TriggerAtStart element carries that flag
			// instead.
			xmlOut.WriteElementString("UsePeriodic", startTrigger.UsePeriodicTrigger ? "1" : "0");
			xmlOut.WriteElementString("PeriodicPeriod", startTrigger.PeriodicTrigger.PeriodMinutes.ToString());
			xmlOut.WriteElementString("PeriodicStartHours", startTrigger.PeriodicTrigger.StartHours.ToString());
			xmlOut.WriteElementString("PeriodicStartMinutes", startTrigger.PeriodicTrigger.StartMinutes.ToString());
			xmlOut.WriteElementString("PreTriggerInMemory", preTriggerInMemory ? "1" : "0");
			xmlOut.WriteElementString("StartTriggerDeadTime", startTriggerDeadTime.Ticks.ToString());
			XmlHelper.AddElement(xmlOut, "UseTriggerPool", startTrigger.UseTriggerPool);
			// The trigger pool writes its own children into the StartTrigger element, which is
			// still open at this point.
			startTrigger.TriggerPool.SaveToXml(xmlOut);
			xmlOut.WriteEndElement();
			xmlOut.WriteStartElement("StopTrigger");
			xmlOut.WriteElementString("Unconditional", unconditionalStop ? "1" : "0");
			xmlOut.WriteElementString("PostTriggerTime", postTriggerTime.Ticks.ToString());
			xmlOut.WriteElementString("TriggerSignal", stopTrigger.TriggerSignal.ToString());
			xmlOut.WriteElementString("TriggerType", ((int)stopTrigger.Type).ToString());
			xmlOut.WriteElementString("TriggerLevel", stopTrigger.Level.ToString(ArchiverConfiguration.NI));
			// The stop trigger has techno settings in place of periodic ones. The id is written as
			// TechnoId, while files below version 20 are read from a Technostring text instead.
			xmlOut.WriteElementString("UseTechno", stopTrigger.UseTechno ? "1" : "0");

			XmlHelper.AddElement(xmlOut, "TechnoId", stopTrigger.TechnoId);
			XmlHelper.AddElement(xmlOut, "UseTriggerPool", stopTrigger.UseTriggerPool);

			stopTrigger.TriggerPool.SaveToXml(xmlOut);

			xmlOut.WriteEndElement();

			// Stop prevention, the file configuration and the signals sit directly under the level
			// element, which is where LoadFromXml looks for them.
			StopPrevention.SaveToXml(xmlOut);

			fileConfig.SaveToXml(xmlOut, "FileConfiguration", bFull, FileConfigModeEnum.Full);

			SaveSignalsToXml(xmlOut, signals);
			// Both the name and the index are written. Loading prefers the name and uses the index
			// only when the name is empty. IndexOf yields -1 for a profile missing from
			// config.Profiles, and loading treats that as no profile.
			if (defaultProfile != null)
			{
				xmlOut.WriteElementString("DefaultProfile", defaultProfile.Name);
				xmlOut.WriteElementString("DefaultProfileIndex", config.Profiles.IndexOf(defaultProfile).ToString());
			}
			else
			{
				defaultProfile = null;
				xmlOut.WriteElementString("DefaultProfile", "");
				xmlOut.WriteElementString("DefaultProfileIndex", "-1");
			}

			// Video channels are written in list order; loading sorts them again, so this order
			// does not have to be kept.
			xmlOut.WriteStartElement("VideoChannels");
			foreach (var i in videoChannels)
				i.SaveToXml(xmlOut);
			xmlOut.WriteEndElement();
			imageTriggerConf.SaveToXml(xmlOut, bFull);

			xmlOut.WriteEndElement();
		}


		/// <summary>
		/// Writes the compatibility number computed for saving (bLoading false) as the
		/// VersionCompat attribute of the element that is still open.
		/// </summary>
		protected void AddVersionCompatibility(XmlWriter xmlOut)
		{
			xmlOut.WriteAttributeString("VersionCompat", GetVersionCompatibilityNumber(false).ToString());
		}

		/// <summary>
		/// Overwrites this level from a level element. version selects the encoding used by older
		/// files; its default of 21 takes every current branch. Missing elements mostly keep the
		/// value already in the field, so a freshly constructed level keeps its constructor
		/// defaults. Active, Locked, AsyncFileAccess, PreTriggerInMemory, Unconditional and
		/// UseTechno fall back to fixed values instead. Signals and video channels are appended to
		/// the existing lists, not replaced.
		/// </summary>
		public virtual void LoadFromXml(ArchiverConfiguration archConfig, XmlNode levelNode, int version = 21, bool bCheckVersionCompatibility = false)
		{
			// A level element without a Name attribute gets an empty name rather than the
			// constructor's numbered one.
			var nameAttr = levelNode.Attributes?["Name"];
			if (nameAttr != null)
				Name = nameAttr.Value;
			else Name = "";
			Active = XmlHelper.LoadElementBool(levelNode, "Active", true);
			Locked = XmlHelper.LoadElementBool(levelNode, "Locked", false);

			// Up to version 3, times were stored as TimeSpan text; later versions store ticks, as
			// SaveToXml does. Ten minutes, for example, is written as 6000000000 ticks.
			string s = XmlHelper.LoadElementString(levelNode, "MaximumFileTime", "");
			if (s.Length > 0)
			{
				if (version > 3)
					MaxRecordTime = TimeSpan.FromTicks(long.Parse(s));
				else
					MaxRecordTime = TimeSpan.Parse(s);
			}
			flushInterval = XmlHelper.LoadElementInt(levelNode, "FlushInterval", flushInterval);
			pauseSignal = SignalId.Parse(XmlHelper.LoadElementString(levelNode, "PauseSignal", pauseSignal.ToString()));
			storeTextValueAtStart = XmlHelper.LoadElementBool(levelNode, "StoreTextValueAtStart", storeTextValueAtStart);
			bAsyncFileAccess = XmlHelper.LoadElementBool(levelNode, "AsyncFileAccess", false);
			password = XmlHelper.LoadElementStringCrypted(levelNode, "Password", password);
			// When bCheckVersionCompatibility is set, a missing ParallelProcessing element means
			// false; otherwise the current value stays. Loading under compatibility checking a
			// file that lacks the element therefore turns parallel processing off.
			ParallelProcessing = XmlHelper.LoadElementBool(levelNode, "ParallelProcessing", 
				!bCheckVersionCompatibility && ParallelProcessing);

			// The local startTrigger node shadows the field, hence this.startTrigger for the
			// trigger object in the lines that follow.
			XmlNode startTrigger = levelNode["StartTrigger"];
			unconditionalStart = XmlHelper.LoadElementBool(startTrigger, "Unconditional", true);
			s = XmlHelper.LoadElementString(startTrigger, "PreTriggerTime", "");
			if (s.Length > 0)
			{
				if (version > 3)
					PreTriggerTime = TimeSpan.FromTicks(long.Parse(s));
				else
					PreTriggerTime = TimeSpan.Parse(s);
			}
			// Signal and type are overwritten only when the element has text, so an empty element
			// keeps the default.
			s = XmlHelper.LoadElementString(startTrigger, "TriggerSignal");
			if (s.Length > 0)
				this.startTrigger.TriggerSignal = SignalId.Parse(s);
			s = XmlHelper.LoadElementString(startTrigger, "TriggerType");
			if (s.Length > 0)
			{
				// Before version 7 the type was stored by enum name, from 7 on by integer value.
				// Enum.Parse also accepts a numeric string, but int.Parse does not accept a name.
				if (version < 7)
					this.startTrigger.Type = (TriggerType)Enum.Parse(typeof(TriggerType), s);
				else
					this.startTrigger.Type = (TriggerType)int.Parse(s);
			}
			// For version 3 and below the level is parsed directly, so an empty or missing value
			// makes double.Parse throw instead of defaulting to 0.
			if (version <= 3)
			{
				s = XmlHelper.LoadElementString(startTrigger, "TriggerLevel");
				this.startTrigger.Level = double.Parse(s);
			}
			else
				this.startTrigger.Level = XmlHelper.LoadElementDouble(startTrigger, "TriggerLevel", 0.0);
			s = XmlHelper.LoadElementString(startTrigger, "ReOccurenceHandling");
			if (s.Length > 0)
			{
				if (version < 7)
					startTriggerHandlingMode = (TriggerHandlingMode)Enum.Parse(typeof(TriggerHandlingMode), s);
				else
					startTriggerHandlingMode = (TriggerHandlingMode)int.Parse(s);
			}
			// These assignments go through the property setters, so ExtensionLimit is capped at 10
			// and MaxOverlappedFiles is clamped to 2..10 on load.
			ExtensionLimit = XmlHelper.LoadElementInt(startTrigger, "ExtensionLimit", ExtensionLimit);
			MaxOverlappedFiles = XmlHelper.LoadElementInt(startTrigger, "MaxOverlappedFiles", MaxOverlappedFiles);
			// Periodic settings exist only above version 8. At version 8 and below they keep their
			// defaults and the periodic start flag stays false.
			bool bPeriodicTrigAtStart = false;
			if (version > 8)
			{
				this.startTrigger.UsePeriodicTrigger = XmlHelper.LoadElementBool(startTrigger, "UsePeriodic", this.startTrigger.UsePeriodicTrigger);
				this.startTrigger.PeriodicTrigger.PeriodMinutes = XmlHelper.LoadElementInt(startTrigger, "PeriodicPeriod", this.startTrigger.PeriodicTrigger.PeriodMinutes);
				this.startTrigger.PeriodicTrigger.StartHours = XmlHelper.LoadElementInt(startTrigger, "PeriodicStartHours", this.startTrigger.PeriodicTrigger.StartHours);
				this.startTrigger.PeriodicTrigger.StartMinutes = XmlHelper.LoadElementInt(startTrigger, "PeriodicStartMinutes", this.startTrigger.PeriodicTrigger.StartMinutes);
				bPeriodicTrigAtStart = XmlHelper.LoadElementBool(startTrigger, "PeriodicTriggerAtStart", false);
			}
			PreTriggerInMemory = XmlHelper.LoadElementBool(startTrigger, "PreTriggerInMemory", false);
			StartTriggerDeadTime = XmlHelper.LoadElementTimeSpan(startTrigger, "StartTriggerDeadTime", StartTriggerDeadTime);
			this.startTrigger.UseTriggerPool = XmlHelper.LoadElementBool(startTrigger, "UseTriggerPool", this.startTrigger.UseTriggerPool);
			this.startTrigger.TriggerPool.LoadFromXml(startTrigger);
			// TriggerAtStart is first derived from the older flag: it is true only when periodic
			// triggering is used and PeriodicTriggerAtStart was set. It is then replaced by the
			// level's own TriggerAtStart element if that is present. For example, UsePeriodic 1
			// and PeriodicTriggerAtStart 1 with no TriggerAtStart give true; an explicit
			// TriggerAtStart 0 gives false.
			triggerAtStart = this.startTrigger.UsePeriodicTrigger && bPeriodicTrigAtStart;
			triggerAtStart = XmlHelper.LoadElementBool(levelNode, "TriggerAtStart", triggerAtStart);

			// The stop trigger is read like the start trigger, without periodic settings but with
			// techno settings.
			XmlNode stopTrigger = levelNode["StopTrigger"];
			unconditionalStop = XmlHelper.LoadElementBool(stopTrigger, "Unconditional", true);
			s = XmlHelper.LoadElementString(stopTrigger, "PostTriggerTime");
			if (s.Length > 0)
			{
				if (version > 3)
					PostTriggerTime = TimeSpan.FromTicks(long.Parse(s));
				else
					PostTriggerTime = TimeSpan.Parse(s);
			}
			s = XmlHelper.LoadElementString(stopTrigger, "TriggerSignal");
			if (s.Length > 0)
				this.stopTrigger.TriggerSignal = SignalId.Parse(s);
			s = XmlHelper.LoadElementString(stopTrigger, "TriggerType");
			if (s.Length > 0)
			{
				if (version < 7)
					this.stopTrigger.Type = (TriggerType)Enum.Parse(typeof(TriggerType), s);
				else
					this.stopTrigger.Type = (TriggerType)Int32.Parse(s);
			}
			if (version <= 3)
			{
				s = XmlHelper.LoadElementString(stopTrigger, "TriggerLevel");
				this.stopTrigger.Level = Double.Parse(s);
			}
			else
				this.stopTrigger.Level = XmlHelper.LoadElementDouble(stopTrigger, "TriggerLevel", 0.0);
			this.stopTrigger.UseTechno = XmlHelper.LoadElementBool(stopTrigger, "UseTechno", false);
			// Files below version 20 hold a text Technostring. It is parked in OldTechnostring
			// until ConvertTechnostrings maps it to a TechnoId.
			if (version < 20)
				this.stopTrigger.OldTechnostring = XmlHelper.LoadElementString(stopTrigger, "Technostring", null);
			else
				this.stopTrigger.TechnoId = XmlHelper.LoadElementSignalId(stopTrigger, "TechnoId", this.stopTrigger.TechnoId);
			this.stopTrigger.UseTriggerPool = XmlHelper.LoadElementBool(stopTrigger, "UseTriggerPool", this.stopTrigger.UseTriggerPool);
			this.stopTrigger.TriggerPool.LoadFromXml(stopTrigger);

			StopPrevention.LoadFromXml(levelNode);

			FileConfig.LoadFromXml(levelNode["FileConfiguration"], version, FileConfigModeEnum.Full);

			// Loaded signals are added to whatever the list already holds, and the whole list is
			// then sorted.
			LoadSignalsFromXml(levelNode, signals, archConfig);
			
			// The default profile is looked up by name first. The index is a fallback for an empty
			// name and is ignored outside 0..Profiles.Count-1: with three profiles, index 2 picks
			// the third and index 3 leaves the default profile null.
			if (version > 2)
			{
				DefaultProfile = null;
				string profName = XmlHelper.LoadElementString(levelNode, "DefaultProfile", "");
				if (!string.IsNullOrEmpty(profName))
					DefaultProfile = archConfig.GetProfile(profName);
				else
				{
					int index = XmlHelper.LoadElementInt(levelNode, "DefaultProfileIndex", -1);
					if (index >= 0 && index < archConfig.Profiles.Count)
						DefaultProfile = archConfig.Profiles[index];
				}
			}
			if (version > 10)
			{
				var xmlNode = levelNode["VideoChannels"];
				if (xmlNode != null)
				{
					// Each channel reads itself using the file version; sorting afterwards makes
					// the order in the file irrelevant.
					foreach (var chanNode in xmlNode.ChildNodes)
					{
						var curChan = new VideoTriggerChannelConfiguration();
						curChan.LoadFromXml((XmlNode)chanNode, version);
						videoChannels.Add(curChan);
					}
					videoChannels.Sort();
				}
			}
			// Image triggers are read from the ImageTriggersServers child only above version 17.
			if (version > 17)
				imageTriggerConf.LoadFromXml(levelNode["ImageTriggersServers"], version);
			// Text channels are read only for versions 12 to 19. They stay in textChannels until
			// ConvertTechnostrings turns them into signals.
			if (version > 11 && version < 20)
				LoadTextSignalsFromXml(levelNode, ref textChannels, archConfig);
		}

		/// <summary>
		/// Writes a Count attribute and one Signal element per entry, holding the id text and the
		/// profile's name. Every signal needs a profile, since its Name is read unconditionally.
		/// </summary>
		internal static void SaveSignalsToXml(XmlWriter xmlOut, List<ArchiverSignal> signals)
		{
			xmlOut.WriteStartElement("Signals");
			xmlOut.WriteAttributeString("Count", signals.Count.ToString());
			foreach (ArchiverSignal signal in signals)
			{
				xmlOut.WriteStartElement("Signal");
				xmlOut.WriteElementString("Id", signal.SignalId.ToString());
				xmlOut.WriteElementString("Profile", signal.Profile.Name);
				xmlOut.WriteEndElement();
			}
			xmlOut.WriteEndElement();
		}

		/// <summary>
		/// Appends one ArchiverSignal per distinct id whose profile name resolves in archConfig.
		/// Entries with an empty or unknown profile name are skipped. A missing Signals node
		/// returns early, leaving the list untouched and unsorted.
		/// </summary>
		internal static void LoadSignalsFromXml(XmlNode parentNode, List<ArchiverSignal> signals,
			ArchiverConfiguration archConfig)
		{
			// Keys are the ids' string form. Duplicates are checked only among entries read in
			// this call, not against signals already in the list.
			Dictionary<string, ArchiverSignal> dict = new Dictionary<string, ArchiverSignal>();
			XmlNode sigsNode = parentNode["Signals"];
			if (sigsNode == null)
				return;

			// Consecutive signals often share a profile, so the last resolved profile is reused
			// when the name matches and GetProfile is skipped.
			Profile prevProf = null;
			foreach (XmlNode sigNode in sigsNode.ChildNodes)
			{
				SignalId sigId = SignalId.Parse(XmlHelper.LoadElementString(sigNode, "Id"));
				string prof = XmlHelper.LoadElementString(sigNode, "Profile", null);
				if (!string.IsNullOrEmpty(prof))
				{
					Profile p = prof == prevProf?.Name
					? prevProf
					: archConfig.GetProfile(prof);
					if (p != null)
					{
						prevProf = p;
						string idStr = sigId.ToString();
						// The first occurrence of an id wins. For example, entries A/P1, B/P1,
						// A/P2 yield two signals, A with P1 and B with P1; the later A is dropped.
						if (!dict.ContainsKey(idStr))
						{
							ArchiverSignal newSignal = new ArchiverSignal(sigId, p);
							signals.Add(newSignal);
							dict.Add(idStr, newSignal);
						}
					}
				}
			}
			
			// Sorting uses ArchiverSignal's default ordering, which IsSame relies on when it
			// compares signal lists position by position.
			signals.Sort();
		}

		/// <summary>
		/// Writes text channels in the same shape as signals, with the section name in place of the
		/// id; LoadTextSignalsFromXml reads this layout.
		/// </summary>
		internal static void SaveTextSignalsToXml(XmlWriter xmlOut, List<ArchiverTextChannel> signals)
		{
			xmlOut.WriteStartElement("TextChannels");
			xmlOut.WriteAttributeString("Count", signals.Count.ToString());
			foreach (var signal in signals)
			{
				xmlOut.WriteStartElement("TextChannel");
				xmlOut.WriteElementString("Name", signal.SectionName);
				xmlOut.WriteElementString("Profile", signal.Profile.Name);
				xmlOut.WriteEndElement();
			}
			xmlOut.WriteEndElement();
		}

		/// <summary>
		/// Reads TextChannel entries that have a non-empty Name. A missing profile name falls back
		/// to "As is", and entries whose profile cannot be resolved are skipped. The list is
		/// created only when the first entry is accepted, which is why it is passed by ref; if
		/// nothing is accepted it stays as given, possibly null. Names are not de-duplicated.
		/// </summary>
		internal static void LoadTextSignalsFromXml(XmlNode parentNode, ref List<ArchiverTextChannel> signals,
			ArchiverConfiguration archConfig)
		{
			XmlNode sigsNode = parentNode["TextChannels"];
			if (sigsNode == null)
				return;

			Profile prevProf = null;
			foreach (XmlNode sigNode in sigsNode.ChildNodes)
			{
				string techno = XmlHelper.LoadElementString(sigNode, "Name", null);
				if (!string.IsNullOrEmpty(techno))
				{
					string prof = XmlHelper.LoadElementString(sigNode, "Profile", null);
					if(string.IsNullOrEmpty(prof))
						prof = "As is";
					Profile p = prof == prevProf?.Name
						? prevProf
						: archConfig.GetProfile(prof);
					if (p != null)
					{
						prevProf = p;
						if(signals == null)
							signals = new List<ArchiverTextChannel>();
						signals.Add(new ArchiverTextChannel(techno, p));
					}
				}
			}
			signals?.Sort();
		}

		/// <summary>
		/// Turns text channels into signals. convert receives the section names in list order, and
		/// its result is read by the same index, so it must return one id per name in that order.
		/// Names that convert to SignalId.Unassigned are dropped; the rest are added with their
		/// channel's profile, and the signal list is resorted. For example, names X, Y, Z
		/// converting to a, Unassigned, b add two signals.
		/// </summary>
		internal static void ConvertTextChannels(ConvertTechnostringFunc convert, List<ArchiverTextChannel> textChannels, List<ArchiverSignal> signals)
		{
			// An empty list returns before convert is called, so the signal list is not resorted
			// either.
			if(textChannels.Count == 0)
				return;
			var convertedSigs = convert(textChannels.Select(t => t.SectionName), false);
			for (int i = 0; i < convertedSigs.Count; ++i)
			{
				if(convertedSigs[i] == SignalId.Unassigned)
					continue;
				signals.Add(new ArchiverSignal(convertedSigs[i], textChannels[i].Profile));
			}
			signals.Sort();
		}

		/// <summary>
		/// Replaces names left from older files with signal ids in the file configuration, the stop
		/// trigger, the text channels and the image triggers. The stop trigger's name and the text
		/// channels are cleared after conversion, so a second call finds nothing left to convert in
		/// them. SaveToXml writes neither of the two, so this has to run after loading such a file
		/// and before saving.
		/// </summary>
		public virtual void ConvertTechnostrings(ConvertTechnostringFunc convert)
		{
			fileConfig.ConvertTechnostrings(convert);

			if (stopTrigger.OldTechnostring != null)
			{
				// The single name is wrapped in a one-element sequence and the first result
				// becomes TechnoId, so convert must return at least one entry.
				stopTrigger.TechnoId = convert(stopTrigger.OldTechnostring.ToEnumerable(), false)[0];
				stopTrigger.OldTechnostring = null;
			}
			if (textChannels != null)
			{
				ConvertTextChannels(convert, textChannels, signals);
				textChannels = null;
			}
			imageTriggerConf.ConvertTechnostrings(convert);
		}

		/// <summary>
		/// Compares two levels setting by setting and returns false at the first difference.
		/// Signals are compared position by position by id and profile name, so the same signals in
		/// another order count as different. Profiles are compared by name only. TempDisabled,
		/// IsVersionCompatible and pending text channels are not compared.
		/// </summary>
		public virtual bool IsSame(ArchiverLevelConfiguration level)
		{
			if (level == null)
				return false;
			if (Signals.Count != level.Signals.Count)
				return false;

			for (int counter = 0; counter < Signals.Count; ++counter)
			{
				var sigThis = this.Signals[counter];
				var sigLevel = level.Signals[counter];
				if (sigThis.SignalId != sigLevel.SignalId)
					return false;
				if (sigThis.Profile.Name != sigLevel.Profile.Name)
					return false;
			}

			if (Name != level.Name)
				return false;
			if (Active != level.Active)
				return false;
			if (Locked != level.Locked)
				return false;
			if (FlushInterval != level.FlushInterval)
				return false;
			if (MaxRecordTime != level.MaxRecordTime)
				return false;
			if (PreTriggerTime != level.PreTriggerTime)
				return false;
			if (PostTriggerTime != level.PostTriggerTime)
				return false;
			if (StartTriggerDeadTime != level.StartTriggerDeadTime)
				return false;
			if (UnconditionalStart != level.UnconditionalStart)
				return false;
			if (UnconditionalStop != level.UnconditionalStop)
				return false;
			if (!StartTrigger.IsSame(level.StartTrigger))
				return false;
			if (StartTriggerHandlingMode != level.StartTriggerHandlingMode)
				return false;
			if (!StopTrigger.IsSame(level.StopTrigger))
				return false;
			if (ExtensionLimit != level.ExtensionLimit)
				return false;
			if (MaxOverlappedFiles != level.MaxOverlappedFiles)
				return false;
			if (!FileConfig.IsSame(level.FileConfig))
				return false;
			// Null-conditional access makes two levels without a default profile equal, and a
			// level with one and a level without one unequal.
			if (DefaultProfile?.Name != level.DefaultProfile?.Name)
				return false;
			if (PreTriggerInMemory != level.PreTriggerInMemory)
				return false;
			if (PauseSignal != level.PauseSignal)
				return false;
			if (StoreTextValueAtStart != level.StoreTextValueAtStart)
				return false;
			if (TriggerAtStart != level.TriggerAtStart)
				return false;
			if (AsyncFileAccess != level.AsyncFileAccess)
				return false;
			if (PDA3Format != level.PDA3Format)
				return false;
			if (Password != level.Password)
				return false;
			if (!StopPrevention.IsSame(level.StopPrevention))
				return false;
			if (ParallelProcessing != level.ParallelProcessing)
				return false;
			// Video channel lists are compared pairwise in order, which holds after loading
			// because LoadFromXml sorts them.
			if (VideoChannels.Count != level.VideoChannels.Count)
				return false;
			for (int counter = 0; counter < VideoChannels.Count; ++counter)
			{
				if (!VideoChannels[counter].IsSame(level.VideoChannels[counter]))
					return false;
			}
			if (!ImageTriggerConfiguration.IsSame(level.ImageTriggerConfiguration))
				return false;

			return true;
		}

		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// Returns the number of signals in this config
		/// </summary>
		public int SignalCount => signals.Count;

		#endregion

		#region IArchiverLevelConfiguration

		/// <summary>
		/// Pdv3Level is Active
		/// </summary>
		public bool Active
		{
			get { return active; }
			set { active = value; }
		}

		public bool Locked
		{
			get { return locked; }
			set { locked = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public qualelia.Server.Archiver.DataStoreType StoreType => DataStoreType.Normal;

		/// <summary>
		/// Signals in the Pdv3Level
		/// </summary>
		public List<ArchiverSignal> Signals
		{
			get { return signals; }
			set { signals = value; }
		}

		/// <summary>
		/// Pdv3Level MaxRecordTime
		/// </summary>
		public TimeSpan MaxRecordTime
		{
			get { return maxRecordTime; }
			set { maxRecordTime = value; }
		}

		/// <summary>
		/// Pdv3Level PreTriggerTime
		/// </summary>
		public TimeSpan PreTriggerTime
		{
			get { return preTriggerTime; }
			set { preTriggerTime = value; }
		}

		/// <summary>
		/// Pdv3Level PostTriggerTime
		/// </summary>
		public TimeSpan PostTriggerTime
		{
			get { return postTriggerTime; }
			set { postTriggerTime = value; }
		}

		/// <summary>
		/// Pdv3Level StarttriggerDeadTime
		/// </summary>
		public TimeSpan StartTriggerDeadTime
		{
			get { return startTriggerDeadTime; }
			set { startTriggerDeadTime = value; }
		}

		/// <summary>
		/// Start unconditional
		/// </summary>
		public bool UnconditionalStart
		{
			get { return unconditionalStart; }
			set { unconditionalStart = value; }
		}

		/// <summary>
		/// Stop unconditional
		/// </summary>
		public bool UnconditionalStop
		{
			get { return unconditionalStop; }
			set { unconditionalStop = value; }
		}

		/// <summary>
		/// Configuration of the start trigger
		/// </summary>
		public TriggerConfiguration StartTrigger
		{
			get { return startTrigger; }
			set { startTrigger = value; }
		}

		/// <summary>
		/// Configuration of the stop trigger
		/// </summary>
		public TriggerConfiguration StopTrigger
		{
			get { return stopTrigger; }
			set { stopTrigger = value; }
		}

		/// <summary>
		/// StartTrigger re-occurence handling
		/// </summary>
		public TriggerHandlingMode StartTriggerHandlingMode
		{
			get { return startTriggerHandlingMode; }
			set { startTriggerHandlingMode = value; }
		}

		/// <summary>
		/// StartTrigger extension limit
		/// </summary>
		public int ExtensionLimit
		{
			get { return extensionLimit; }
			// Only an upper bound of 10 is applied; smaller values, including negative ones, are
			// stored unchanged.
			set { extensionLimit = Math.Min(value, 10); }
		}

		/// <summary>
		/// Maximum number of overlapped files
		/// </summary>
		public int MaxOverlappedFiles
		{
			get { return maxOverlappedFiles; }
			set {
				// Clamps into 2..10, applying the upper cap first and then the lower bound: 1
				// becomes 2, 15 becomes 10 and 5 stays 5.
				maxOverlappedFiles = Math.Min(value, 10);
				maxOverlappedFiles = Math.Max(2, maxOverlappedFiles);
			}
		}

		/// <summary>
		/// Contains information about the disk access
		/// </summary>
		public ArchiverFileConfiguration FileConfig
		{
			get { return fileConfig; }
			set { fileConfig = value; }
		}

		public Profile DefaultProfile
		{
			get { return defaultProfile; }
			set { defaultProfile = value; }
		}

		public virtual bool TempDisabled
		{
			get { return tempDisabled; }
			set { tempDisabled = value; }
		}

		public int FlushInterval
		{
			get { return flushInterval; }
			set { flushInterval = value; }
		}
		
		public bool PreTriggerInMemory
		{
			get { return preTriggerInMemory; }
			set { preTriggerInMemory = value; }
		}
		
		public List<VideoTriggerChannelConfiguration> VideoChannels => videoChannels;
		public GlobalImageTriggerConfig ImageTriggerConfiguration => imageTriggerConf;

		public SignalId PauseSignal
		{
			get { return pauseSignal; }
			set { pauseSignal = value; }
		}

		public bool StoreTextValueAtStart
		{
			get { return storeTextValueAtStart; }
			set { storeTextValueAtStart = value; }
		}
		
		/// <summary>
		/// Start triggering periodically at the start
		/// </summary>
		public bool TriggerAtStart
		{
			get { return triggerAtStart; }
			set { triggerAtStart = value; }
		}

		/// <summary>
		/// Write File Asyncronously
		/// </summary>
		public bool AsyncFileAccess
		{
			get { return bAsyncFileAccess; }
			set { bAsyncFileAccess = value; }
		}

		/// <summary>
		/// Always true for this class
		/// </summary>
		public bool PDA3Format => true;

		/// <summary>
		/// PDA3Format is always true here, so this reduces to whether a non-empty password is set.
		/// </summary>
		public bool UsePassword => PDA3Format && !string.IsNullOrEmpty(password);

		public string Password
		{
			get { return password; }
			// Null is stored as an empty string, so the setter never leaves the field null.
			set { password = value ?? ""; }
		}

		public bool IsVersionCompatible
		{
			get => bIsVersionCompatible;
			set => bIsVersionCompatible = value;
		}

		/// <summary>
		/// Get-only: the instance created in the constructor stays for the level's lifetime, and
		/// LoadFromXml fills it in place.
		/// </summary>
		public ArchiverStopPreventionConfig StopPrevention { get; }
		
		public bool ParallelProcessing { get; set; }

		#endregion


		/// <summary>
		/// The Name of the Pdv3Level
		/// </summary>
		protected string name;


		/// <summary>
		/// Whether the Pdv3Level is active
		/// </summary>
		protected bool active;

		protected bool locked;

		/// <summary>
		/// A list of Signals the Pdv3Level archives
		/// </summary>
		protected List<ArchiverSignal> signals;

		protected TimeSpan maxRecordTime;
		protected TimeSpan preTriggerTime;
		protected TimeSpan postTriggerTime;
		protected TimeSpan startTriggerDeadTime;
		protected bool unconditionalStart;
		protected bool unconditionalStop;
		/// <summary>
		/// Both trigger objects are created in the constructor, and LoadFromXml and
		/// ConvertTechnostrings update them in place.
		/// </summary>
		protected TriggerConfiguration startTrigger;
		protected TriggerConfiguration stopTrigger;
		protected TriggerHandlingMode startTriggerHandlingMode;
		protected int extensionLimit;
		protected int maxOverlappedFiles;
		protected ArchiverFileConfiguration fileConfig;
		protected Profile defaultProfile;
		/// <summary>
		/// Not saved, loaded or compared; it exists only in memory.
		/// </summary>
		protected bool tempDisabled;
		protected int flushInterval;

		protected bool preTriggerInMemory;
		
		protected List<VideoTriggerChannelConfiguration> videoChannels;
		protected GlobalImageTriggerConfig imageTriggerConf;
		
		protected List<ArchiverTextChannel> textChannels;	// obsolete after version 20

		protected SignalId pauseSignal;
		protected bool storeTextValueAtStart;
		protected bool triggerAtStart;
		protected bool bAsyncFileAccess;
		protected string password;
		/// <summary>
		/// Set true by the constructor and changed only through IsVersionCompatible; it is neither
		/// written to XML nor compared by IsSame.
		/// </summary>
		protected bool bIsVersionCompatible;

		#region Helper
		/// <summary>
		/// Only active levels add their signals to the processing statistics; inactive levels leave
		/// stats unchanged.
		/// </summary>
		public virtual void UpdateProcessingStats(ArchiverProcessingStats stats, CIoConfig ioconfig)
		{
			if (Active)
				stats.UpdateProcessingStats(ioconfig, Signals);
		}
		#endregion /Helper

		#region Version Compatibility

		/// <summary>
		/// For loading, the number starts at 7.3.0 and only the two triggers may change it. For
		/// saving, it starts at 7.0.1 and passes through UpdateNumber for each newer feature the
		/// level uses, then through every video channel. For example, a newly constructed level has
		/// ParallelProcessing true, so its saved number receives the 7.3.0 update.
		/// </summary>
		internal virtual int GetVersionCompatibilityNumber(bool bLoading)
		{
			int v = bLoading ? VersionCompatibility.CreateNumber(7, 3, 0) : VersionCompatibility.CreateNumber(7, 0, 1);
			v = this.startTrigger.UpdateVersionCompatibilityNumber(bLoading, v);
			v = this.stopTrigger.UpdateVersionCompatibilityNumber(bLoading, v);
			if (bLoading)
			{
				return v;
			}

			// The file configuration counts as default when colons are replaced by "_" and points
			// are not replaced; any other combination brings the 7.1.0 update.
			bool bDefaultFileConfig = (fileConfig.ReplaceColon && fileConfig.ReplaceTextColon == "_") && (!fileConfig.ReplacePoint);
			if (!bDefaultFileConfig)
				v = VersionCompatibility.UpdateNumber(v, 7, 1, 0);
			if (StopPrevention.Enabled)
				v = VersionCompatibility.UpdateNumber(v, 7, 1, 0);
			if (ParallelProcessing)
				v = VersionCompatibility.UpdateNumber(v, 7, 3, 0);
			if (!string.IsNullOrEmpty(fileConfig.PostProcUser))
				v = VersionCompatibility.UpdateNumber(v, 7, 3, 0);

			foreach(var videoChan in videoChannels)
				v = videoChan.UpdateVersionCompatibilityNumber(v);

			return v;
		}
		#endregion
	}
}
