/*
 * Describes one store: its identity, type, enabled state, memory profile, flags, a main and a
 * temporary StorageConfig, and optional time periods, with equality checks and both data-contract
 * and XML persistence. The main storage's size, time limit and UNC path are mirrored in flat
 * fields. LoadFromStorage copies the storage into those fields, and SaveToStorage copies them
 * back. Serialization flattens the storage before writing and rebuilds it after reading; XML
 * saving flattens first, and XML loading fills the fields and then pushes them into the storage.
 * UpdateStorages must run whenever storage or tempStorage is replaced, so that Storages points at
 * the current objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace qualelia.HD.Common
{	
	[DataContract]
	public class HdStoreConfig : IEquatable<HdStoreConfig>
	{
		[DataMember] private Guid id;
		[DataMember] private HdStoreType type;
		[DataMember] private string name;
		/// <summary>
		/// Holds the StoreEnabledState as its int value. Despite the field name, it is not a flag;
		/// read and write it through EnabledState.
		/// </summary>
		[DataMember] private int disabled; // StoreEnabledState
		/// <summary>
		/// The fields from dir to timeUnit mirror the main storage and are what the data contract
		/// and XML carry. They match storage only right after LoadFromStorage has run.
		/// </summary>
		[DataMember] private string dir;
		[DataMember(Name = "dir_user")] private string dirUser;
		[DataMember(Name = "dir_pass")] private string dirPass;
		[DataMember(Name = "size_gb")] private int sizeGb;
		[DataMember(Name = "time_days")] private int timeDays;
		[DataMember(Name = "time_unit")] private TimeSpanUnit timeUnit;
		[DataMember(Name = "mem_profile")] private HdMemoryProfile memProfile;
		[DataMember] private bool hidePreRaw;
		[DataMember] private bool useUltraTp;
		[DataMember] private int sortPos;
		[DataMember] private bool slowStorage;

		[DataMember] private StorageConfig tempStorage;

		/// <summary>
		/// Not a data member. After deserialization, OnDeserialized rebuilds it from the flat
		/// fields.
		/// </summary>
		private StorageConfig storage;
		/// <summary>
		/// A two-slot view of storage and tempStorage, maintained by UpdateStorages and not
		/// serialized.
		/// </summary>
		private StorageConfig[] storages;

		[DataMember] private TimePeriodConfig[] timePeriods;

		public HdStoreConfig(string name, HdStoreType type)
		{
			id = Guid.NewGuid();
			this.name = name;
			this.type = type;
			disabled = (int) StoreEnabledState.Enabled;
			sortPos = -1;
			hidePreRaw = true;
			useUltraTp = false;
			slowStorage = false;
			memProfile = HdMemoryProfile.Medium;
			storage = new StorageConfig(true);
			tempStorage = new StorageConfig(false, true);
			timePeriods = null;

			// UpdateStorages fills the array first. LoadFromStorage then seeds the flat fields
			// from the default main storage, so a new config starts with the StorageConfig default
			// size and time.
			UpdateStorages();
			LoadFromStorage();
        }

        /// <summary>
        /// Makes a deep copy: both storages and every time period become new objects, so edits to
        /// the copy do not reach cfg. The flat fields are not copied; the LoadFromStorage call at
        /// the end re-derives them from the copied storage.
        /// </summary>
        public HdStoreConfig(HdStoreConfig cfg)
		{
			id = cfg.id;
			name = cfg.name;
			type = cfg.type;
			disabled = cfg.disabled;
			memProfile = cfg.memProfile;
			hidePreRaw = cfg.hidePreRaw;
			useUltraTp = cfg.useUltraTp;
			slowStorage = cfg.slowStorage;
			sortPos = cfg.sortPos;
			storage = new StorageConfig(cfg.storage);
			tempStorage = new StorageConfig(cfg.tempStorage);
			if (cfg.TimePeriods != null)
			{
				timePeriods = Array.ConvertAll(cfg.timePeriods, config => new TimePeriodConfig(config));
			}

            UpdateStorages();
			LoadFromStorage();
        }

		/// <summary>
		/// Replaces a null storage or tempStorage with a default instance and re-points both slots.
		/// The array is reused once created, so a caller holding the Storages array sees later
		/// replacements.
		/// </summary>
		private void UpdateStorages()
		{
			if (storage == null)
            {
				storage = new StorageConfig(true);
			}

			if (tempStorage == null)
            {
                tempStorage = new StorageConfig(false, true);
            }

			if (storages == null)
            {
				storages = new StorageConfig[2];
			}

			storages[0] = storage;
			storages[1] = tempStorage;
		}

		private void LoadFromStorage()
		{
			// Each value falls back to the StorageConfig default, or to an empty string, when
			// storage or its UNC path is null.
			sizeGb = storage?.SizeGB ?? StorageConfig.DefaultSizeGB;
			timeDays = storage?.TimeInDays ?? StorageConfig.DefaultTimeInDays;
            timeUnit = storage?.TimeUnit ?? StorageConfig.DefaultTimeUnit;
            dir = storage?.UncPath?.Dir ?? string.Empty;
            dirUser = storage?.UncPath?.User ?? string.Empty;
            dirPass = storage?.UncPath?.Pass ?? string.Empty;
		}

		private void SaveToStorage()
		{
			UpdateStorages();

            // Marks the main storage enabled unconditionally. As a result, a main storage disabled
            // before serialization or an XML save comes back enabled.
            storage.Enabled = true;
            storage.SizeGB = sizeGb;
			storage.TimeInDays = timeDays;
			storage.TimeUnit = timeUnit ?? StorageConfig.DefaultTimeUnit;
			storage.UncPath.Dir = dir ?? string.Empty;
			storage.UncPath.User = dirUser ?? string.Empty;
			storage.UncPath.Pass = dirPass ?? string.Empty;
		}

		/// <summary>
		/// DataContractSerializer does not write storage itself, so the flat fields are refreshed
		/// from it just before writing.
		/// </summary>
		[OnSerializing]
		void OnSerializing(StreamingContext context)
		{
			LoadFromStorage();
		}

		/// <summary>
		/// Deserialization does not run constructors, so storage and storages are null at this
		/// point, and so is tempStorage if it was absent. SaveToStorage calls UpdateStorages to
		/// create them, then copies the flat fields into the new main storage.
		/// </summary>
		[OnDeserialized]
		void OnDeserialized(StreamingContext context)
		{
			SaveToStorage();
		}

		#region properties

		public Guid Id
		{
			get => id;
			set => id = value;
		}

		public HdStoreType Type => type;

		/// <summary>
		/// Sets/gets the name.
		/// </summary>
		public string Name
		{
			get => name;
			set => name = value;
		}

		/// <summary>
		/// If store enabled or disabled.
		/// </summary>
		public StoreEnabledState EnabledState
		{
			get => (StoreEnabledState) disabled;
			set => disabled = (int) value;
		}

		/// <summary>
		/// If store enabled or disabled.
		/// </summary>
		public bool Enabled => EnabledState == StoreEnabledState.Enabled;

		public HdMemoryProfile MemProfile
		{
			// A null memProfile, for example from data that lacks the member, reads as Medium.
			// Equals and SaveToXml both go through this getter.
			get => memProfile ?? HdMemoryProfile.Medium;
            set => memProfile = value;
		}

		public bool HidePreRaw
		{
			get => hidePreRaw;
            set => hidePreRaw = value;
        }

        public bool UseUltraTimePeriod
        {
	        get => useUltraTp;
	        set => useUltraTp = value;
        }

        public bool SlowStorage
        {
	        get => slowStorage;
	        set => slowStorage = value;
        }

		/// <summary>
		/// Main storage
		/// </summary>
		public StorageConfig Storage => storage;

		/// <summary>
		/// Temporary storage
		/// </summary>
		public StorageConfig TempStorage => tempStorage;

		/// <summary>
		/// Work storage - the actual storage used -
		/// If temporal storage is available Temporal storage is taken, otherwise main storage
		/// </summary>
		public StorageConfig WorkStorage => tempStorage.Enabled ? tempStorage : storage;

		/// <summary>
		/// Iterate over [0] Storage, [1] TempStorage
		/// </summary>
		public StorageConfig[] Storages => storages;

        public int SortOrder
        {
            get => sortPos;
            set => sortPos = value;
        }

        /// <summary>
        /// Returns or sets timeperiods if any.
        /// </summary>
        public TimePeriodConfig[] TimePeriods
        {
            get => timePeriods;
            set => timePeriods = value;
        }

		#endregion

		/// <summary>
		/// Hashes only the name. Equals also requires equal names, so equal configs share a hash.
		/// </summary>
		public override int GetHashCode()
		{
			return name.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as HdStoreConfig);
		}

		public bool Equals(HdStoreConfig other)
		{
			return Equals(other, false);
		}

		/// <summary>
		/// With compareEnabled false, the enabled state is ignored. Id, sortPos and the flat fields
		/// are never compared, and both storages are compared through StorageConfig.Equals. For
		/// time periods, null matches null, but null does not match an empty array, because a null
		/// length differs from 0.
		/// </summary>
		public bool Equals(HdStoreConfig other, bool compareEnabled)
		{
			if (other == null)
				return false;

			bool same = type == other.type &&
						name == other.name &&
						(!compareEnabled || disabled == other.disabled) &&
						MemProfile == other.MemProfile &&
						hidePreRaw == other.hidePreRaw &&
						storage.Equals(other.storage) &&
						tempStorage.Equals(other.tempStorage) &&
						timePeriods?.Length == other.TimePeriods?.Length &&
                        useUltraTp == other.useUltraTp &&
						slowStorage == other.slowStorage;

			// Reached only when the lengths matched, so other.timePeriods is non-null and has the
			// same length. Periods are compared pairwise by position through IsSame, so the same
			// periods in a different order make the configs unequal.
			if (same && timePeriods != null)
			{
				for (int i = 0; i < timePeriods.Length; i++)
				{
					if (!timePeriods[i].IsSame(other.timePeriods[i]))
						return false;
				}
			}

			return same;
		}

		/// <summary>
		/// Requires equal counts, and every entry of cfgs1 must have an equal entry somewhere in
		/// cfgs2. Order is ignored, and each search stops at the first match.
		/// </summary>
		public static bool IsEqual(IList<HdStoreConfig> cfgs1, IList<HdStoreConfig> cfgs2, bool compareEnabled)
		{
			if (cfgs1.Count != cfgs2.Count)
			{
				return false;
			}

			foreach (var store1 in cfgs1)
			{
				bool found = false;
				foreach (var store2 in cfgs2)
				{
					if (store1.Equals(store2, compareEnabled))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					return false;
				}
			}

			return true;
		}

		#region xml

		/// <summary>
		/// Loads this instance from xml.
		/// </summary>
		/// <param name="xmlIn">The XML in.</param>
		/// <param name="full">if set to <c>true</c> [full].</param>
		public static HdStoreConfig LoadFromXml(XmlNode xmlIn, bool full, bool outerTag)
		{
			// Starts from a freshly constructed config, so any missing element keeps its
			// constructor value, including a new Guid for Id.
			HdStoreConfig config = new HdStoreConfig(String.Empty, HdStoreType.Time);
			// With outerTag set, the StoreConfig child of xmlIn is read; otherwise xmlIn must be
			// that element itself.
			if (outerTag)
				xmlIn = xmlIn["StoreConfig"];
			config.id = new Guid(XmlHelper.LoadElementString(xmlIn, "Id", config.id.ToString()));
			config.type = (HdStoreType) XmlHelper.LoadElementInt(xmlIn, "Type", (int) config.type);
			config.disabled = XmlHelper.LoadElementInt(xmlIn, "Disabled", config.disabled);
			config.sortPos = XmlHelper.LoadElementInt(xmlIn, "Order", config.sortPos);
			config.hidePreRaw = XmlHelper.LoadElementBool(xmlIn, "HidePreRaw", config.hidePreRaw);
            config.useUltraTp = XmlHelper.LoadElementBool(xmlIn, "UltraTp", config.useUltraTp);
            config.SlowStorage = XmlHelper.LoadElementBool(xmlIn, "SlowStorage", config.SlowStorage);

			// A missing MemProfile element loads as Medium.
			config.memProfile = (HdMemoryProfile)XmlHelper.LoadElementInt(xmlIn, "MemProfile",
				(int)HdMemoryProfile.Medium);

			config.dir = XmlHelper.LoadElementString(xmlIn, "Dir", config.dir);
			// User is read with the legacy encrypted loader, while Pass is read as a plain element
			// string. SaveToXml writes both the same way.
			config.dirUser = XmlHelper.LoadElementStringCryptedLegacy(xmlIn, "User", config.dirUser);
			config.dirPass = XmlHelper.LoadElementString(xmlIn, "Pass", config.dirPass);

			// Name, size and time are read only in full mode. Otherwise the name stays empty, and
			// size and time keep the values taken from the default storage.
			if (full)
			{
				config.name = XmlHelper.LoadElementString(xmlIn, "Name", config.name);
				config.sizeGb = XmlHelper.LoadElementInt(xmlIn, "Size", config.sizeGb);
				config.timeDays = XmlHelper.LoadElementInt(xmlIn, "Time", config.timeDays);
				// A missing TimeUnit falls back to Days here, not to
				// StorageConfig.DefaultTimeUnit.
				config.timeUnit = (TimeSpanUnit)XmlHelper.LoadElementInt(xmlIn, "TimeUnit", (int)TimeSpanUnit.Days);
			}

            // Pushes the loaded flat fields into the main storage before the temp storage is
            // replaced.
            config.SaveToStorage();

            // Replaces the temp storage object, then refreshes Storages so Storages[1] points to
            // the loaded instance.
            config.tempStorage = StorageConfig.LoadFromXml(xmlIn["TempStorage"], false);
            config.UpdateStorages();

			var time_periods_node = xmlIn["TimePeriods"];

			if (time_periods_node == null)
				return config;
			
			var time_periods = time_periods_node.SelectNodes("TimePeriod");

			if (time_periods == null)
				return config;

			List<TimePeriodConfig> list = new List<TimePeriodConfig>();
			foreach (XmlNode n in time_periods)
				list.Add(TimePeriodConfig.LoadFromXml(n, false));

			// A missing TimePeriods element, or one with no TimePeriod children, leaves
			// TimePeriods null.
			if (list.Count > 0)
				config.TimePeriods = list.ToArray();

			return config;
		}

		/// <summary>
		/// Saves to XML.
		/// </summary>
		/// <param name="xmlOut">The XML out.</param>
		/// <param name="full">if set to <c>true</c> [full].</param>
		public void SaveToXml(XmlWriter xmlOut, bool full, bool outerTag)
		{
			// Refreshes the flat fields first, so changes made through the Storage property reach
			// the output.
			LoadFromStorage();

			if (outerTag)
				xmlOut.WriteStartElement("StoreConfig");
			XmlHelper.AddElement(xmlOut, "Id", id.ToString());
			XmlHelper.AddElement(xmlOut, "Type", (int) type);
			XmlHelper.AddElement(xmlOut, "Disabled", disabled);
			XmlHelper.AddElement(xmlOut, "Order", sortPos);
			// Written through the getter, so a null profile is saved as Medium.
			XmlHelper.AddElement(xmlOut, "MemProfile", (int) MemProfile);
			XmlHelper.AddElement(xmlOut, "HidePreRaw", hidePreRaw);
			XmlHelper.AddElement(xmlOut, "UltraTp", useUltraTp);
			XmlHelper.AddElement(xmlOut, "SlowStorage", slowStorage);

			XmlHelper.AddElement(xmlOut, "Dir", dir);
			XmlHelper.AddElementCryptedLegacy(xmlOut, "User", dirUser);
			// A Pass value starting with "0x" is decoded and re-encoded by the Core helper. The
			// result replaces dirPass on this instance before it is written.
			if (dirPass.StartsWith("0x"))
			{
				dirPass = qualelia.HD.Core.ObfuscateHelper.Obfuscate(qualelia.HD.Core.ObfuscateHelper.Deobfuscate(dirPass));
			}
			XmlHelper.AddElement(xmlOut, "Pass", dirPass);

			if (full)
			{
				XmlHelper.AddElement(xmlOut, "Name", name);
				XmlHelper.AddElement(xmlOut, "Size", sizeGb);
				XmlHelper.AddElement(xmlOut, "Time", timeDays);
				XmlHelper.AddElement(xmlOut, "TimeUnit", (int)(timeUnit ?? StorageConfig.DefaultTimeUnit));
			}

			// TempStorage is always written, even when disabled. TimePeriods is written only for a
			// non-null array; an empty array produces an empty element, which loads back as null.
			xmlOut.WriteStartElement("TempStorage");
            tempStorage.SaveToXml(xmlOut, false);
			xmlOut.WriteEndElement();

            if (timePeriods != null)
			{
				xmlOut.WriteStartElement("TimePeriods");
				foreach (TimePeriodConfig t in timePeriods)
				{
					xmlOut.WriteStartElement("TimePeriod");
					t.SaveToXml(xmlOut, false);
					xmlOut.WriteEndElement();
                }
				xmlOut.WriteEndElement();
            }

			if (outerTag)
				xmlOut.WriteEndElement();
		}

		/// <summary>
		/// Saves the stores to an XML file.
		/// </summary>
		/// <param name="path">The path of the XML file.</param>
		/// <param name="configs">All configs that must be saved to file.</param>
		public static void SaveToFile(string path, IEnumerable<HdStoreConfig> configs)
		{
			// FileMode.Create truncates an existing file. Each store is written in full, with its
			// own StoreConfig element, under a single Stores root that LoadFromFile expects.
			using (Stream stream = new qualelia.Utilities.SafeFileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				using (XmlTextWriter xmlOut = new XmlTextWriter(stream, System.Text.Encoding.UTF8))
				{
					xmlOut.Formatting = Formatting.Indented;
					xmlOut.WriteStartElement("Stores");
					foreach (HdStoreConfig r in configs)
						r.SaveToXml(xmlOut, true, true);
					xmlOut.WriteEndElement();
				}
			}
		}

		/// <summary>
		/// Loads "full" HdStoreConfig's from an XML file.
		/// </summary>
		/// <param name="stream"></param>
		public static List<HdStoreConfig> LoadFromFile(Stream stream)
		{
			List<HdStoreConfig> configs = new List<HdStoreConfig>();
			XmlDocument d = new XmlDocument();
			// A null XmlResolver keeps the document from resolving external DTDs or entities while
			// loading.
			d.XmlResolver = null;
			d.Load(stream);
			// Takes the first Stores element anywhere in the document. If there is none, or it has
			// no StoreConfig children, an empty list is returned.
			XmlNode sNode = d.SelectSingleNode("descendant::Stores");
			if (sNode == null)
				return configs;

			var nodes = sNode.SelectNodes("child::StoreConfig");
			if (nodes == null)
				return configs;

			// outerTag is false because each node already is a StoreConfig element.
			foreach (XmlNode n in nodes)
				configs.Add(LoadFromXml(n, true, false));

			return configs;
		}

		/// <summary>
		/// Loads "full" HdStoreConfig's from an XML file.
		/// </summary>
		/// <param name="path"></param>
		public static List<HdStoreConfig> LoadFromFile(string path)
		{
			// FileShare.None opens the file exclusively, so the open fails if another handle holds
			// it.
			using (Stream inputStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None))
			{
				return LoadFromFile(inputStream);
			}
		}

		public string SaveToString()
		{
			using (StringWriter sw = new StringWriter())
			{
				using (XmlTextWriter w = new XmlTextWriter(sw))
				{
					// Writes compact output that includes the outer StoreConfig tag, so
					// LoadFromString can treat it as the root.
					w.Formatting = Formatting.None;
					SaveToXml(w, true, true);
					return sw.ToString();
				}
			}
		}

		public static HdStoreConfig LoadFromString(string s)
		{
			using (StringReader sr = new StringReader(s))
			{
				XmlDocument d = new XmlDocument();
				d.XmlResolver = null;
				d.Load(sr);
				// FirstChild is expected to be the StoreConfig element produced by SaveToString,
				// so outerTag is false and the node is read directly.
				return LoadFromXml(d.FirstChild, true, false);
			}
		}

		#endregion
	}


}
