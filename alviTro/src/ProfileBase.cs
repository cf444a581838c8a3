using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using qualelia.Utility;
using qualelia.Data;

namespace cytaRio.Shared
{
	/// <summary>
	/// Abstract base class for all profiles.
	/// </summary>
	public abstract class ProfileBase : IProtectableElement
	{
		public ProfileBaseTag Tag { get; set; }

		public override string ToString()
		{
			return profileName;
		}

		public bool IsPublic
		{
			get { return isPublic; }
			set { isPublic = value; }
		}

		public bool IsReadOnly { get; set; }
		public ProfileBaseType ProfileType
		{
			get { return profileType; }
			set { profileType = value; }
		}

		public string GetHashValue()
		{
			// A fresh document is used so the hash never depends on a caller's document; bHash
			// true leaves out name, id, versions and flags, so two profiles that differ only in
			// those hash alike.
			var profile = new XmlDocument(); // do not change doc into parameter, call could fail (connection editor with table does not work then)
			// The hashed text is the XML of the type tag plus whatever derived classes add, cut to
			// a 20-character string and upper-cased so comparisons ignore case.
			return CSimpleStringHasher.HashToString(SaveToXml(profile, true, false).InnerXml, 20).ToUpper();
		}

		public bool Unlocked
		{
			get { return bUnlocked; }
			set { bUnlocked = value; }
		}
		public string Name
		{
			get { return profileName; }
			set
			{
				// Only a real change raises NameChanged, and handlers get the old name while Name
				// already returns the new one.
				if (profileName != value)
				{
					var old = profileName;
					profileName = value;
					NameChanged?.Invoke(this, old);
				}
			}
		}

		public ProtectionElementType ProtectionType => GetProtectionType(profileType);


		public event Inspectra.ProfileNameChangeHandler NameChanged;

		/// <summary>
		/// This default is the all-empty Guid, but the constructor always replaces it with a new
		/// one.
		/// </summary>
		protected Guid internalId = new Guid();
		/// <summary>
		/// Identifier and InternalId share one field; setting either calls OnInternalIdChanged so
		/// derived classes can react.
		/// </summary>
		public virtual Guid Identifier
		{
			get { return internalId; }
			set
			{
				internalId = value;
				OnInternalIdChanged();
			}
		}

		public Guid InternalId
		{
			get { return internalId; }
			set
			{
				internalId = value;
				OnInternalIdChanged();
			}
		}

		/// <summary>
		/// Must stay the inverse of GetProfileType; Maps has no protection type here and falls to
		/// _None_, so Maps profiles cannot be looked up by protection type.
		/// </summary>
		public static ProtectionElementType GetProtectionType(ProfileBaseType profileType)
		{

			switch (profileType)
			{
				case ProfileBaseType.Spectrum:
					return ProtectionElementType._InspectraSpectrumProfile_;
				case ProfileBaseType.Orbit:
					return ProtectionElementType._InspectraOrbitProfile_;
				case ProfileBaseType.SpectrumTeach:
					return ProtectionElementType._InspectraTeachProfile_;
				case ProfileBaseType.ProcessCondition:
					return ProtectionElementType._InspectraProcessCondProfile_;
				case ProfileBaseType.Cycle:
					return ProtectionElementType._InspectraCycleProfile_;
				case ProfileBaseType.CycleTeach:
					return ProtectionElementType._InspectraCycleTeachProfile_;
				case ProfileBaseType.ParameterSet:
					return ProtectionElementType._ParameterSetProfile_;
				case ProfileBaseType.LookupTable:
					return ProtectionElementType._LookupTableProfile_;
				case ProfileBaseType.Computation:
					return ProtectionElementType._ComputationProfile;
				case ProfileBaseType.CycleAI:
					return ProtectionElementType._InspectraCycleAIProfile_;
				case ProfileBaseType.Snapshot:
					return ProtectionElementType._SnapshotProfile_;
				case ProfileBaseType.SnapshotSpectrum:
					return ProtectionElementType._SnapshotSpectrumProfile_;
				case ProfileBaseType.SnapshotComputation:
					return ProtectionElementType._SnapshotComputationProfile_;
				case ProfileBaseType.MultiDecoder:
					return ProtectionElementType._MultiDecoderProfile_;
				case ProfileBaseType.SpectrumAI:
					return ProtectionElementType._InspectraAIProfile_;
				case ProfileBaseType.SignalMapper:
					return ProtectionElementType._SignalMapperProfile_;
				default:
					return ProtectionElementType._None_;

			}
		}

		protected ProfileBaseType profileType;
		protected bool isPublic;
		protected bool bUnlocked;
		protected string profileName;

		/// <summary>
		/// Inverse of GetProtectionType; an unknown protection type gives ProfileBaseType.None, for
		/// which CreateProfile returns null.
		/// </summary>
		public static ProfileBaseType GetProfileType(ProtectionElementType pet)
		{
			switch (pet)
			{
				case ProtectionElementType._InspectraSpectrumProfile_:
					return ProfileBaseType.Spectrum;
				case ProtectionElementType._InspectraOrbitProfile_:
					return ProfileBaseType.Orbit;
				case ProtectionElementType._InspectraTeachProfile_:
					return ProfileBaseType.SpectrumTeach;
				case ProtectionElementType._InspectraProcessCondProfile_:
					return ProfileBaseType.ProcessCondition;
				case ProtectionElementType._InspectraCycleProfile_:
					return ProfileBaseType.Cycle;
				case ProtectionElementType._InspectraCycleTeachProfile_:
					return ProfileBaseType.CycleTeach;
				case ProtectionElementType._ParameterSetProfile_:
					return ProfileBaseType.ParameterSet;
				case ProtectionElementType._LookupTableProfile_:
					return ProfileBaseType.LookupTable;
				case ProtectionElementType._ComputationProfile:
					return ProfileBaseType.Computation;
				case ProtectionElementType._InspectraCycleAIProfile_:
					return ProfileBaseType.CycleAI;
				case ProtectionElementType._SnapshotProfile_:
					return ProfileBaseType.Snapshot;
				case ProtectionElementType._SnapshotSpectrumProfile_:
					return ProfileBaseType.SnapshotSpectrum;
				case ProtectionElementType._SnapshotComputationProfile_:
					return ProfileBaseType.SnapshotComputation;
				case ProtectionElementType._MultiDecoderProfile_:
					return ProfileBaseType.MultiDecoder;
				case ProtectionElementType._InspectraAIProfile_:
					return ProfileBaseType.SpectrumAI;
				case ProtectionElementType._SignalMapperProfile_:
					return ProfileBaseType.SignalMapper;
				default:
					return ProfileBaseType.None;

			}
		}


		/// <summary>
		/// Every new profile starts public, writable, version compatible and at the current
		/// version, with its own fresh id.
		/// </summary>
		protected ProfileBase(ProfileBaseType profileType)
		{
			this.profileType = profileType;
			profileName = "Profile name in constructor of profile";
			internalId = Guid.NewGuid();
			isPublic = true;
			IsVersionCompatible = true;
			IsReadOnly = false;
			initialVersion = CurrentVersion; // new profiles are of the current version type
		}


		public static string GetDefaultProfileName()
		{
			return EnumUtilityShared.GetStringById("Profile")?.ToLower();
		}

		/// <summary>
		/// Compares by serialized content, so two profiles are equal when their non-hash XML
		/// matches, including name and internal id.
		/// </summary>
		public bool EqualsNotOverride(ProfileBase profile)
		{
			if (profile == null) return false;

			System.Xml.XmlDocument doc = new XmlDocument();
			XmlElement node1 = SaveToXml(doc);
			XmlElement node2 = profile.SaveToXml(doc);

			return node1.OuterXml == node2.OuterXml;
		}


		// the latest version of profiles; increase this by one if you change the file format of profiles with 
		// some minor changes (1.4 -> direct XML saving instead of binary writer serialisation)
		// this property is not stored in every profile separately anymore since 1.7.5
		public const int CurrentVersion = 2;

		/// <summary>
		/// These strings are file extensions already on disk, so changing one would stop older
		/// files from matching.
		/// </summary>
		public static string GetExtension(ProfileBaseType profileType)
		{
			switch (profileType)
			{
				case ProfileBaseType.Spectrum:
					return "inSpectraProfile"; // old name
				case ProfileBaseType.SpectrumTeach:
					return "inSpectraTeachProfile"; // old name
				case ProfileBaseType.Orbit:
					return "inSpectraOrbitProfile"; // old name
				case ProfileBaseType.Cycle:
					return "inCycleProfile";
				case ProfileBaseType.CycleTeach:
					return "inCycleTeachProfile";
				case ProfileBaseType.ProcessCondition:
					return "processCondProfile";
				case ProfileBaseType.ParameterSet:
					return "paramSetProfile";
				case ProfileBaseType.Maps:
					return "mapsProfile";
				case ProfileBaseType.LookupTable:
					return "lookupTableProfile";
				case ProfileBaseType.Computation:
					return "computationProfile";
				case ProfileBaseType.CycleAI:
					return "inCycleAIProfile";
				case ProfileBaseType.Snapshot:
					return "snapshotProfile";
				case ProfileBaseType.SnapshotSpectrum:
					return "snapshotInspectraProfile";
				case ProfileBaseType.SnapshotComputation:
					return "snapshotComputationProfile";
				case ProfileBaseType.MultiDecoder:
					return "multiDecoderProfile";
				case ProfileBaseType.SpectrumAI:
					return "inSpectraAIProfile";
				case ProfileBaseType.SignalMapper:
					return "signalMapperProfile";
				default:
					// never reached
					return "";
			}
		}
		/// <summary>
		/// Version the profile was first created with; loaded profiles take it from the XML, which
		/// gives 1 when it is absent.
		/// </summary>
		protected int initialVersion;

		// can not assume that the profile has at least a ProfileType tag because this is called from CreateProfile (which may return NULL!)
		public static ProfileBase LoadFromXmlStatic(XmlNode n, bool bCheckVersionCompatibility = false)
		{
			// A missing ProfileType tag is read as Spectrum, so untyped legacy nodes load as
			// spectrum profiles.
			ProfileBaseType profileType = (ProfileBaseType)XmlHelper.LoadElementInt(n, "ProfileType", (int)ProfileBaseType.Spectrum);

			ProfileBase result = ProfileBase.CreateProfile(true, profileType);
			// CreateProfile gives null for None or unknown types; the caller then gets null
			// instead of an exception.
			result?.LoadFromXml(n, false, bCheckVersionCompatibility);

			return result;
		}

		/// <summary>
		/// Maps can be created here even though it has no protection type.
		/// </summary>
		public static ProfileBase CreateProfile(bool bPublicProfile, ProfileBaseType profileType)
		{
			ProfileBase profile = null;
			switch (profileType)
			{
				case ProfileBaseType.Spectrum:
					profile = new Inspectra.InspectraSpectrumProfile();
					break;
				case ProfileBaseType.Orbit:
					profile = new Inspectra.InspectraOrbitProfile();
					break;
				case ProfileBaseType.SpectrumTeach:
					profile = new Inspectra.InspectraSpectrumTeachProfile();
					break;
				case ProfileBaseType.ProcessCondition:
					profile = new Inspectra.InspectraProcessConditionProfile();
					break;
				case ProfileBaseType.Cycle:
					profile = new Inspectra.InspectraCycleProfile();
					break;
				case ProfileBaseType.CycleTeach:
					profile = new Inspectra.InspectraCycleTeachProfile();
					break;
				case ProfileBaseType.ParameterSet:
					profile = new ParameterSetProfile();
					break;
				case ProfileBaseType.Maps:
					profile = new MapsProfile();
					break;
				case ProfileBaseType.LookupTable:
					profile = new LookupTableProfile();
					break;
				case ProfileBaseType.Computation:
					profile = new Inspectra.InspectraComputationProfile(ProfileBaseType.Computation);
					break;
				case ProfileBaseType.CycleAI:
					profile = new Inspectra.InspectraCycleAIProfile();
					break;
				case ProfileBaseType.Snapshot:
					profile = new SnapshotProfile();
					break;
				case ProfileBaseType.SnapshotSpectrum:
					profile = new Inspectra.SnapshotInspectraSpectrumProfile();
					break;
				case ProfileBaseType.SnapshotComputation:
					profile = new Inspectra.SnapshotComputationProfile();
					break;
				case ProfileBaseType.MultiDecoder:
					profile = new MultiDecoderProfile();
					break;
				case ProfileBaseType.SpectrumAI:
					profile = new Inspectra.InspectraSpectrumAIProfile();
					break;
				case ProfileBaseType.SignalMapper:
					profile = new Common.Profiles.SignalMapperProfile();
					break;
			}

			// Only the types listed in the switch yield a profile; any other value returns null.
			if (profile == null) return null;

			profile.isPublic = bPublicProfile;

			return profile;
		}

		// handles different types inside one list (used for zip file import)
		public static void ApplyDifferentNamesPerProtectionType(IReadOnlyList<IProtectableElement> elements)
		{
			var dictionary = new Dictionary<ProtectionElementType, List<IProtectableElement>>();
			foreach (var element in elements)
			{
				if (!dictionary.TryGetValue(element.ProtectionType, out var typedList))
				{
					typedList = new List<IProtectableElement>();
					dictionary[element.ProtectionType] = typedList;
				}

				typedList.Add(element);
			}

			foreach (var list in dictionary)
			{
				ApplyDifferentNames(list.Value);
			}

		}

		/// <summary>
		/// Earlier elements keep their names; a later duplicate becomes name+affix+count, e.g.
		/// three "A" with affix "_" give "A", "A_1", "A_2". Comparison is case sensitive.
		/// </summary>
		public static void ApplyDifferentNames(IReadOnlyList<IProtectableElement> elements, string affixIfExistsAlready = "")
		{
			List<string> newNames = new List<string>();
			foreach (var element in elements)
			{
				string name = element.Name;
				string newName = name;
				int count = 1;
				// A generated name can itself collide with a later original name, e.g.
				// "A","A","A1" with empty affix yields "A","A1","A11".
				while (newNames.Contains(newName))
				{
					newName = $"{name}{affixIfExistsAlready}{count}";
					++count;
				}

				newNames.Add(newName);

				if (name != newName)
					element.Name = newName;
			}
		}

		/// <summary>
		/// Returns the proposal unchanged if free, otherwise the first free name+affix+count,
		/// counting from 1.
		/// </summary>
		public static string GetUniqueName(IReadOnlyList<IProtectableElement> existingElements, string nameProposal, string affixIfExistsAlready = "")
		{
			bool isNewName = true;
			string originalProfileName = nameProposal;
			foreach (var profile in existingElements)
			{
				if (profile.Name == nameProposal)
				{
					isNewName = false;
					break;
				}
			}
			if (isNewName)
				return nameProposal; // no name change needed

			var count = 1;
			// Each attempt rescans the whole list, so cost grows with the number of taken
			// suffixes.
			while (!isNewName)
			{
				nameProposal = $"{originalProfileName}{affixIfExistsAlready}{count}";
				isNewName = true;
				foreach (var profile in existingElements)
				{
					if (profile.Name == nameProposal)
					{
						++count;
						isNewName = false;
						break;
					}
				}
			}
			return nameProposal;
		}


		public XmlElement SaveToXml(XmlDocument doc)
		{
			return SaveToXml(doc, false, false);
		}

		/// <param name="bFull">this is used to also store isPublic, name and associated protection scheme (if any)</param>
		internal virtual XmlElement SaveToXml(XmlDocument doc, bool bHash, bool bFull)
		{

			// "Profile2" is the element name; the loader also accepts the older "Profile" name.
			var profile = doc.CreateElement("Profile2");
			XmlHelper.AddElement(profile, "ProfileType", (int)profileType);

			// bFull is true if a protected profile needs to be saved (*.iapfz). Writing these is only used for full and protected profiles.
			// So we know that PDA was used to write this file, therefore we know it's version number.
			// I think this does not disturb when reading the file with a newer PDA version. Then we read old and new versions of the file.
			// And then this is stored with the new PDA version (contains everything the loading version knows).
			if (bFull)
			{
				// Written only for full saves, so only those files can mark the newer version they
				// need.
				XmlHelper.WriteAttribute(profile, "PdaVersionCompat", GetPDAVersionCompatibilityNumber(false));
			}

			// Identity, name and version fields are left out of the hash so renaming or
			// re-identifying a profile keeps its hash.
			if (bHash == false)
			{
				XmlHelper.AddElement(profile, "InitialVersion", initialVersion); // all profiles have an initial version
				XmlHelper.AddElement(profile, "CurrentVersion", CurrentVersion); // new profiles in specific tab should all have the CURRENT profile version
				XmlHelper.AddElement(profile, "IsPublic", isPublic);
				XmlHelper.AddElement(profile, "Name", Name);
				XmlHelper.AddElement(profile, "InternalId", internalId.ToString());
				XmlHelper.AddElement(profile, "IsReadOnly", IsReadOnly);
			}

			return profile;
		}

		public void LoadFromXml(XmlNode profileNode)
		{
			LoadFromXml(profileNode, false, false);
		}

		public void LoadFromXml(XmlNode profileNode, bool bCreateNewInternalId = false)
		{
			LoadFromXml(profileNode, bCreateNewInternalId, false);
		}

		protected virtual void OnInternalIdChanged()
		{
		}

		/// <summary>
		/// Loads the profile.
		/// This does not consider the Initial version for any profile; it is restored from the given configuration node.
		/// </summary>
		internal virtual void LoadFromXml(XmlNode profileNode, bool bCreateNewInternalId, bool bCheckVersionCompatibility)
		{
			// Without a tag, the profile keeps its own type instead of falling back to Spectrum.
			profileType = (ProfileBaseType)XmlHelper.LoadElementInt(profileNode, "ProfileType", (int)profileType/* default is the current type!*/);

			if (bCheckVersionCompatibility)
			{
				var iVersionCompat = XmlHelper.LoadAttributeInt(profileNode, "PdaVersionCompat", 0);
				// A file that needs a newer compatibility number than this loader supports marks
				// the profile incompatible, but loading still goes on.
				if (iVersionCompat > GetPDAVersionCompatibilityNumber(true))
					IsVersionCompatible = false;
			}
			isPublic = XmlHelper.LoadElementBool(profileNode, "IsPublic", true);
			// Assigning Name goes through the setter, so loading raises NameChanged when the name
			// differs.
			Name = XmlHelper.LoadElementString(profileNode, "Name");
			IsReadOnly = XmlHelper.LoadElementBool(profileNode, "IsReadOnly", IsReadOnly);
			string profileInternalId = XmlHelper.LoadElementString(profileNode, "InternalId", string.Empty);
			// A missing, unparsable or deliberately replaced id gives a fresh Guid; the direct
			// field write skips OnInternalIdChanged.
			if (bCreateNewInternalId || !Guid.TryParse(profileInternalId, out internalId))
			{
				internalId = Guid.NewGuid();
			}

			// Files without InitialVersion are treated as version 1.
			initialVersion = XmlHelper.LoadElementInt(profileNode, "InitialVersion", 1); // when profiles were introduced everywhere (2.0), this was not saved before, so return 1 for old files!
		}

		public virtual void LoadFromXmlWithReuse(XmlNode profileNode)
		{
			this.LoadFromXml(profileNode, false, false);
		}


		public ProfileBase Clone()
		{
			return Clone(false, false);
		}

		public ProfileBase CloneWithTag()
		{
			return Clone(false, true);
		}

		/// <summary>
		/// Deep copy through a full XML round trip, so everything the derived SaveToXml writes is
		/// copied; with bCreateNewId false the clone shares the source's internal id.
		/// </summary>
		public ProfileBase Clone(bool bCreateNewId, bool bCloneTag)
		{
			// this requires that... CreateNewProfile returns a derived instance (else cloned tag or internals are missing)
			var cloneProfile = CreateNewProfile();

			// return deep copy
			var doc = new XmlDocument();
			var node = SaveToXml(doc);
			cloneProfile.LoadFromXml(node, bCreateNewId);

			if (bCloneTag)
			{
				// Tags that are not ICloneable, or whose clone is not a ProfileBaseTag, leave the
				// clone without a tag.
				var clonableTag = Tag as ICloneable;
				if (clonableTag != null)
					cloneProfile.Tag = clonableTag.Clone() as ProfileBaseTag;
			}
			return cloneProfile;
		}

		protected abstract ProfileBase CreateNewProfile();

		public bool IsVersionCompatible { get; set; }

		/// <summary>
		/// When loading, this returns the highest number the loader accepts; when saving, read-only
		/// profiles carry the 8.7 marker, so older loaders flag them as incompatible.
		/// </summary>
		internal virtual int GetPDAVersionCompatibilityNumber(bool bLoading)
		{
			// initial value is based on the latest version but with patch number 1; because the markers for older versions have patch number 0
			// for a version earlier than x, the marker must have the patch number of the earlier version
			int iResult = VersionCompatibility.CreateNumber(8, 0, 1);
			if (bLoading)
			{
				return VersionCompatibility.UpdateNumber(iResult, 8, 7, 0);
			}

			if (IsReadOnly) iResult = VersionCompatibility.UpdateNumber(iResult, 8, 7, 0);
			return iResult;
		}
	}

}
