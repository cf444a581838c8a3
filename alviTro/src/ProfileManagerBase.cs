using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using qualelia.Data;
using qualelia.Utility;
using cytaRio.Shared.Inspectra;

namespace cytaRio.Shared
{
	public class ProfileManagerBase : IProfileManager, IProfileGetter
	{
		public ProfileManagerBase(IProtectionScheme protectionSchemeRetriever)
		{
			profiles = new List<ProfileBase>();
			this.protectionSchemeRetriever = protectionSchemeRetriever;
			IsVersionCompatible = true;
		}

		// IProfileManager implementation
		public virtual void AddProtectableElement(IProtectableElement protectableElement)
		{
			// Elements that are not profiles are ignored without error.
			var profile = protectableElement as ProfileBase;
			if (profile != null)
				profiles.Add(profile);
		}

		// IProfileGetter implementation
		public virtual ProfileBase GetProfile(int index)
		{
			// Throws for an index outside the list.
			return profiles[index];
		}

		public ProfileBase GetProfile(Guid id)
		{
			foreach (var profile in profiles)
			{
				if (profile.InternalId == id)
					return profile;
			}
			return null;
		}

		public virtual ProfileBase GetProfile(string profileName, ProfileBaseType profileType)
		{
			foreach (var profile in profiles)
			{
				// Name match is exact and case sensitive; the first match in list order wins.
				if (profile.ProfileType == profileType && profile.Name.Equals(profileName))
				{
					return profile;
				}
			}

			return null;
		}

		public virtual ProfileBase GetProfile(string profileName, ProfileBaseType profileType, ref int profileIndex)
		{
			for (int i = 0; i < profiles.Count; i++)
			{
				ProfileBase profile = profiles[i];
				if (profile.ProfileType == profileType && profile.Name.Equals(profileName))
				{
					profileIndex = i;
					return profile;
				}
			}

			return null;
		}

		public virtual List<ProfileBase> GetAllProfiles(string profileName)
		{
			var list = new List<ProfileBase>();
			foreach (var profile in profiles)
			{
				if (profile.Name.Equals(profileName))
				{
					list.Add(profile);
				}
			}
			return list;
		}

		public virtual CProtectionScheme GetProtectionScheme(ProfileBase profile)
		{
			return protectionSchemeRetriever.GetProtectionScheme(profile);
		}

		public virtual CProtectionScheme GetProtectionScheme(IProtectableElement protectableElement)
		{
			return GetProtectionScheme(protectableElement as ProfileBase);
		}

		public bool IsProtected(IProtectableElement protectableElement)
		{
			return GetProtectionScheme(protectableElement as ProfileBase) != null;
		}


		/// <summary>
		/// Call with care: this is not a snapshot of the profiles list. Changes done to this list will be done on the original profiles list.
		/// </summary>
		public virtual IReadOnlyList<ProfileBase> Profiles
		{
			get { return profiles; }
		}

		public virtual void AddProfile(ProfileBase b)
		{
			profiles.Add(b);
		}

		public virtual bool ContainsProfile(ProfileBase p)
		{
			return profiles.Contains(p);
		}

		public virtual void RemoveProfile(ProfileBase p)
		{
			profiles.Remove(p);
		}


		protected List<ProfileBase> profiles;
		protected IProtectionScheme protectionSchemeRetriever;

		/// <summary>
		/// A new list on every call, so indexing it in a loop rebuilds it each time.
		/// </summary>
		public List<ProfileBase> PublicProfiles
		{
			get
			{
				var pubProfiles = new List<ProfileBase>();

				foreach (ProfileBase profile in profiles)
				{
					if (profile.IsPublic)
						pubProfiles.Add(profile);
				}
				return pubProfiles;
			}
		}

		/// <summary>
		/// Numbering starts at 1 with a space, e.g. "profile 1", "profile 2"; only names of the
		/// same type count as taken.
		/// </summary>
		public string GetNextProfileName(string defaultProfileNamePrefix, ProfileBaseType profileType)
		{
			int j = 1;
			string name = defaultProfileNamePrefix + " " + j.ToString();
			while (GetProfile(name, profileType) != null)
			{
				++j;
				name = defaultProfileNamePrefix + " " + j.ToString();
			}
			return name;
		}

		public List<ProfileBase> GetInspectraProfiles(ProfileBaseType profileType, bool bPublicProfilesOnly)
		{
			var profiles = new List<ProfileBase>();
			// Starts from all profiles; bPublicProfilesOnly decides whether private
			// profiles appear.
			foreach (var p in this.profiles)
			{
				if (p.ProfileType == profileType)
				{
					if (!bPublicProfilesOnly || p.IsPublic)
					{
						profiles.Add(p);
					}
				}
			}

			return profiles;
		}

		public string GetNameOfFirstProfile()
		{
			return (profiles.Count == 0) ? "no first profile so no name" : profiles[0].Name;
		}

		public virtual int GetProfileIndex(ProfileBase profile)
		{
			for (int i = 0; i < profiles.Count; ++i)
			{
				if (profiles[i] == profile)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Only used in ComputationProfile (with GetProfile(xmlInt)) - try to remove it asap
		/// </summary>
		/// <param name="profile"></param>
		/// <returns></returns>
		public int GetPublicProfileIndex(ProfileBase profile)
		{
			// PublicProfiles is rebuilt on each loop step and each comparison.
			for (int i = 0; i < PublicProfiles.Count; ++i)
			{
				if (PublicProfiles[i] == profile)
					return i;
			}
			return -1;
		}

		public ProfileBase GetInspectraProfileDeprecated(int xmlProfileIndex)
		{
			for (int i = 0; i < profiles.Count; i++)
			{
				// Legacy ids store the old index in the first four Guid bytes, as
				// AssignInternalIdDeprecated does with new Guid(profileNumber, 0, 0, ...).
				var guid = profiles[i].InternalId;

				// see AssignInternalIdDeprecated
				var bytes = guid.ToByteArray(); // should now return 16 bytes entry in the correct order (if we did not messed around inside the guid, this seems to work!!!)
				int index = xmlProfileIndex; // we saved it to the first four entries of the array initially
				if (BitConverter.ToInt32(bytes, 0) == index)
				{
					// we could compare other stuff in addition (two zero shorts + four random bytes), but that should not be necessary...
					int zero = 0;
					int random = 0;
					var s1 = BitConverter.ToInt16(bytes, 4);
					var s2 = BitConverter.ToInt16(bytes, 6);
					// The next two 16-bit fields must both be zero, which the legacy Guid
					// constructor ensures.
					if (s1 == zero && s2 == random)
						return profiles[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Non-hash stuff is saved here, then the IaPProfile parts are saved in the derived classes (full and protected files)
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="bFull">If file is protected, the file content must not changed and profiles have to be saved with maximum charactersitics, otherwise applying the
		///      stored protection scheme will fail.</param>
		/// <returns></returns>
		public XmlElement SaveToXml(XmlDocument doc, bool bFull = false)
		{
			XmlElement profileManager = doc.CreateElement("InspectraProfiles");
			for (int ip = 0; ip < profiles.Count; ++ip)
			{
				// Profiles are written in list order, which keeps legacy index lookups stable.
				XmlElement profile = profiles[ip].SaveToXml(doc, false, bFull);
				if (profile != null)
					profileManager.AppendChild(profile);
			}
			return profileManager;
		}

		/// <summary>
		/// This function is used for the DetectorView, it stores every protected profile as a separate protection scheme, relevant information
		/// (internals and identifier) could not be changed, modified profiles would fail to load. Differences between inline profiels and profiles within the
		/// config container item are not relevant here - because the template itself is protected (something had to be protected to forbid modifications of
		/// the container item).
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="profileType"></param>
		/// <param name="bPublicOnly"></param>
		/// <returns></returns>
		public XmlElement SaveForRestore(XmlDocument doc, ProfileBaseType profileType, bool bPublicOnly)
		{
			XmlElement profileManager = doc.CreateElement("Profiles");
			for (int ip = 0; ip < profiles.Count; ++ip)
			{
				ProfileBase profile = profiles[ip];
				if (profile.ProfileType == profileType)
				{
					if (!bPublicOnly || profile.IsPublic)
					{
						// The protection scheme id is added only to the saved copy so
						// RestoreFromSave can rebind the scheme.
						var ib = profile.SaveToXml(doc);
						var scheme = protectionSchemeRetriever.GetProtectionScheme(profile);
						if (scheme != null)
						{
							XmlHelper.AddElement(ib, "ProtectionSchemeIdentifier", scheme.Identifier.FullId.ToString());
						}

						if (ib != null)
							profileManager.AppendChild(ib);
					}
				}
			}
			return profileManager;
		}

		public void RestoreFromSave(XmlElement e, ProfileBaseType t, bool bPublicOnly)
		{
			// The copy keeps the removed objects so existing instances can be matched by
			// Identifier and reused.
			List<ProfileBase> copy = new List<ProfileBase>(profiles);

			// With bPublicOnly, private profiles of this type stay in the list and are not
			// replaced.
			profiles.RemoveAll(x => x.ProfileType == t && (x.IsPublic || !bPublicOnly));

			foreach (XmlNode n in e.ChildNodes)
			{
				ProfileBase p = ProfileBase.LoadFromXmlStatic(n);
				if (p != null)
				{
					ProfileBase oldProfile = copy.Find(x => x.Identifier == p.Identifier);

					//we need to reuse the same object because analysis may have connections to it
					if (oldProfile != null)
					{
						// The reused object is loaded again from the same node so it takes the
						// saved state in place.
						p = oldProfile;
						p.LoadFromXml(n);
					}

					if (!bPublicOnly || p.IsPublic)
					{
						profiles.Add(p);

						Guid schemeGuid;
						// A missing or unparsable scheme id, or an unknown scheme, leaves the
						// profile unprotected.
						if (Guid.TryParse(XmlHelper.LoadElementString(n, "ProtectionSchemeIdentifier", ""), out schemeGuid))
						{
							var scheme = protectionSchemeRetriever.GetProtectionScheme(schemeGuid);
							if (scheme != null)
							{
								protectionSchemeRetriever.AddProtectedElement(p, scheme);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Loads configuration items. This does not reflect the version concept of profiles, so no initial version is processed here. It may be stored in 
		/// profiles of this configuration.
		/// </summary>
		/// <param name="node"></param>
		public void LoadFromXml(XmlNode node, bool bCheckVersionCompatibility = false)
		{
			// clear profiles before load
			profiles.Clear();

			LoadOldParameterTables(node);

			var subNode = node["InspectraProfiles"];
			if (subNode == null)
				return;
			foreach (XmlNode profileNode in subNode)
			{
				// Any child other than Profile2 or Profile aborts the whole load, leaving the list
				// partly filled.
				if (! profileNode.Name.Equals("Profile2") && !profileNode.Name.Equals("Profile"))
				{
					// Theory. There may be some "exceptional" profile without ProfileType tag. There are no other checks for the header.
					// This will be the case if a) faulty configuration file or b) future PDA uses some new profiles with a different persist
					// implementation following the new v8 "different profiles" concept. So it is better to throw an exception here.
					throw new AlviTroException("InvalidIoConfigFile");
				}
				ProfileBase profile = ProfileBase.LoadFromXmlStatic(profileNode, bCheckVersionCompatibility); // implementation in derived class (and preprocessing of version compatibility requirements!)
				if (bCheckVersionCompatibility)
				{
					// A null profile also counts as incompatible when checking is on.
					if (profile?.IsVersionCompatible != true)
						IsVersionCompatible = false;
				}
				if (profile != null)
				{
					// Old files without InternalId get an id rebuilt from ProfileIndex so legacy
					// index lookups still resolve.
					if (profileNode["InternalId"] == null) // deprecated
					{
						AssignInternalIdDeprecated(profileNode, profile);
					}
					profiles.Add(profile);
				}
			}
			return;
		}

		
		private void LoadOldParameterTables(XmlNode parent)
		{
			var subNode = parent["ParameterTables"];
			if (subNode == null)
				return;

			foreach (XmlNode profileNode in subNode.ChildNodes)
			{
				// The first child that is not a Table stops reading the rest of the tables.
				if (profileNode.Name != "Table")
					return;
				var profile = new ParameterSetProfile();
				// Old tables have no stored id, so each gets a fresh one.
				profile.LoadFromXml(profileNode, true, false);
				profiles.Add(profile);
			}
		}


		public void Compile(IConfig config)
		{
			if (config == null)
				return;
			var compiler = config.CreateCompiler(true);
			for (int i = 0; i < profiles.Count; i++)
			{
				InspectraSpectrumProfile profile = profiles[i] as InspectraSpectrumProfile;
				if (profile != null)
					profile.Compile(compiler);
			}
		}

		public bool IsVersionCompatible { get; set; }

		// This version is used if loading configurations prior to v3.37 (or so), after this version the profile ID was saved,
		// so here we have to set this value. Up to that version we used only spectrum profiles (no snapshot or computation).
		//
		// There may be valid hash values of the stored profiles, but we either can not trust them (does MD5 really return the 
		// same value on all systems?), or we miss the thing which is responsible for the changed hash. In the old saving method
		// there only was a byte16 and a hash value string, the latter being stored as hex in addition to the byte array.
		//
		// I fear that the hash in the compiled config may be another one as the one expected from the hash value string, because 
		// unpleasant things happen if you load and save a config again. If you change another a parameter or load an analogous 
		// configuration, the old setting of the profile is overwritten with the profile settings from the last loaded configuration.
		//
		// So the type of the profile could be different between our stored settings and the other configuration which is loaded
		// afterwards.
		//
		// Only for spectrum profiles we should assume to receive a hash value. We also can check the profile type in the node.
		// So if something goes wrong or we detect such a situation manually, we can check if profileNode["ProfileType"] == InspectraProfile
		// .... then assign the deprecated profile id which can be computed from ProfileIndex. If the found profile is a snapshot profile we have
		// to generate a new id (repeat the internal generation process).
		private static void AssignInternalIdDeprecated(XmlNode profileNode, ProfileBase profile)
		{
			// A missing ProfileIndex gives -1, which becomes the first four bytes of the id.
			int profileNumber = XmlHelper.LoadElementInt(profileNode, "ProfileIndex", -1);

			// just a random id or better all zeros?
			var random = Guid.NewGuid().ToByteArray();
			var ar = new byte[8];
			// Eight random bytes fill the Guid tail so ids with the same index stay distinct.
			Array.Copy(random, ar, 8);

			// "convert" byte's which are used as savest type info here...
			profile.InternalId = new Guid(profileNumber, 0, 0, ar);
		}
	}


}
