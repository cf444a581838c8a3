using qualelia.HD.Common;
using qualelia.IoConfiguration;
using qualelia.Utility;
using qualelia.Utility.Interfaces;
using System;
using System.Xml;
using XmlHelper = qualelia.Utility.XmlHelper;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// A placeholder for archiving, which can be selected from a drop down list.<br />
    /// Contains all the settings for a certain profile.<br />
    /// <br />
    /// Since version 1.2.1.2, the profile also saves the timebase, that is currently set in the<br />
    /// archiver. As this is a setting that is archive specific, it now works better then saving it<br />
    /// with every signal (in fact, it could not work before).
    /// </summary>
    public class Profile
    {
        /// <summary>the name of this profile</summary>
        private string _name;

        /// <summary>
        /// No timebase reduction in the profile.<br />
        /// The <paramref name="TimeMode"/> has the setting, what it means.
        /// </summary>
        public bool TimeBased;

        /// <summary>
        /// Describes the time based processing mode
        /// </summary>
        public TimingMode TimeMode;

        /// <summary>True: Absolute value from timebase will be taken</summary>
        public bool UseAbsoluteTimebase { get => TimeMode == TimingMode.Absolute; }
        /// <summary>True: Timebase is a multiple of the source timebase</summary>
        public bool UseRelativeTimebase { get => TimeMode == TimingMode.Relative; }
        /// <summary>True: Original values from signal will be taken (every point needs to be stored)</summary>
        public bool UseOriginalTimebase { get => TimeMode == TimingMode.Original; }

        /// <summary>whether the filtering mode is Average, Filtering or None</summary>
        public FilteringMode FilterMode;
        /// <summary>timebase in ms (this time will be managed in the calculation)</summary>
        public int Timebase;
        /// <summary>
        /// Factor that is used by relative time mode.
        /// </summary>
        public int RelativeTimeFactor;

        /// <summary>
        /// Whether the profile is read only, with no user changeable settings.
        /// </summary>
        public bool ReadOnly { get; }

        /// <summary>
        /// A length/space based profile.
        /// </summary>
        public bool LengthBased;

        /// <summary>
        /// length/space based profile: length/space in um, that has to pass, until new data is being taken{b}<br />
        /// <br />
        /// For time based profiles, the variable is being used internally to enshure the minimum time between to time points.
        /// </summary>
        public int Lengthbase;
        /// <summary>
        /// length/space based profile: FilterMode for considering points in one run on this profile:<br />
        /// <see cref="FilteringMode.None"/>: all the in-between points will be dropped.<br />
        /// <see cref="FilteringMode.Average"/>: averaged.<br />
        /// <see cref="FilteringMode.Filtering"/>: maximum or minimum value will be taken (depending on current signalive).
        /// </summary>
        public FilteringMode LengthFilterMode;

        /// <summary>
        /// Backwards handling strategy for length based profile of QdrInspectionLine type
        /// </summary>
        public QdrInspectionLineBackwardsHandling QdrInspectionLineBackwardsHandling;

        /// <summary>
        /// If true, the running archive data will be compressed
        /// </summary>
        public bool Compression;

        /// <summary>
        /// The precision factor in percent (0...100, 0.001 means no thinning)
        /// </summary>
        public double Precision;

        /// <summary>
        /// Whether the profile is "As Is" or "Normal" or Qdr or length based
        /// </summary>
        public ProfileType ProfileType;

        /// <summary>Returns the profile's name</summary>
        /// <returns>The profile's name</returns>
        public override string ToString()
        {
            // Name is virtual, so a subclass that overrides it controls what ToString shows.
            return Name;
        }

        /// <summary>
        /// Format version written as the "Version" attribute. LoadPropertiesFromXml branches on it
        /// (below 4, 3, 2 and 7), so raising it means adding a branch there for the old layout.
        /// </summary>
        private const int Version = 7;
        /// <summary>
        /// Only a read-only Normal profile whose name is exactly "As is" counts. A user profile
        /// with the same name does not.
        /// </summary>
        public virtual bool IsAsIs => ReadOnly && ProfileType == ProfileType.Normal && Name == "As is";

        public virtual string Name { get => _name; set => _name = value; }

        public virtual bool IsNonEquidistant => ProfileType == ProfileType.Ne;

        /// <summary>Initializes a new instance of the <see cref="Profile" /> class.</summary>
        /// <param name="name">The profiles name.</param>
        /// <param name="type">The type of profile to create (Normal, Qdr or length based).</param>
        /// <param name="bReadOnly">if set to <c>true</c> [the profile is read only, with no user changeable settings].</param>
        protected Profile(string name, ProfileType type, bool bReadOnly = false)
        {
            // Goes through the virtual Name setter. On an HDTimeProfile this runs before its own
            // constructor body, so NequiProfile is still null at this point.
            Name = name;
            ProfileType = type;
            ReadOnly = bReadOnly;

            // Defaults for every type. Subclass constructors and LoadPropertiesFromXml overwrite
            // them, and the loaders use the current values as fallbacks for missing elements.
            TimeMode = TimingMode.Original;
            // Timebase is fed to TimeSpan.FromTicks later, so this default is 100000 ticks, i.e.
            // 10 ms.
            Timebase = 100000;
            RelativeTimeFactor = 10;
            FilterMode = FilteringMode.None;
            Compression = false;
            Precision = 0.1;
            // Qdr and Length start length based. TimeBased can still be set later, and for Qdr it
            // switches UseTimeMode on.
            if (type == ProfileType.Qdr || type == ProfileType.Length)
            {
                TimeBased = false;
                LengthBased = true;
            }
            else if (type == ProfileType.QdrInspectionLine) 
            { 
                TimeBased = false;
                LengthBased = true;
                // Only this type gets a backwards handling value. For the others the field keeps
                // the enum's default.
                QdrInspectionLineBackwardsHandling = QdrInspectionLineBackwardsHandling.Last;
            }
            else
            {
                TimeBased = true;
                LengthBased = false;
            }
            // Set for every type, because time based profiles also use Lengthbase internally (see
            // its field comment).
            Lengthbase = 1000;
            LengthFilterMode = FilteringMode.None;
        }

        /// <summary>Creates new profile with the specified parameters.</summary>
        /// <param name="name">Name of the profile.</param>
        /// <param name="type">The type of profile to create (profile as is, profile normal or length based).</param>
        /// <param name="bReadOnly">if set to <c>true</c>, the returned profile is read only (<c>true</c> for profiles as is and length based).</param>
        /// <returns>The newly created profile.</returns>
        public static Profile CreateProfile(string name, ProfileType type, bool bReadOnly = false)
        {
            // Picks the concrete class from the type. Callers must handle null for unknown values,
            // which LoadFromXml does.
            Profile prof;
            switch (type)
            {
                case ProfileType.Normal:
                case ProfileType.Qdr:
                case ProfileType.Length:
                case ProfileType.QdrInspectionLine:
                    prof = new Profile(name, type, bReadOnly);
                    break;
                case ProfileType.Nc:
                    // Nc maps to a plain Normal profile, so the stored ProfileType is Normal, not
                    // Nc. Such a profile reloads as Normal and never takes the Nc branch in
                    // ArePropertiesTheSame.
                    prof = new Profile(name, ProfileType.Normal, bReadOnly);
                    break;
                case ProfileType.Ne:
                    // The subclass constructors take no read-only flag, so bReadOnly is ignored
                    // for Ne, DBTime and HDTime.
                    prof = new NEProfile(name);
                    break;
                case ProfileType.DBTime:
                    prof = new DBTimeProfile(name);
                    break;
                case ProfileType.HDTime:
                    prof = new HDTimeProfile(name);
                    break;
                default:
                    return null;
            }

            return prof;
        }


        /// <summary>save this profile to the given stream.</summary>
        /// <param name="xmlOut">The XML out.</param>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("Profile");
            xmlOut.WriteAttributeString("Name", Name);
            xmlOut.WriteAttributeString("ReadOnly", ReadOnly ? "1" : "0");
            // Always the current Version, so loaders can tell this layout from the older ones.
            xmlOut.WriteAttributeString("Version", Version.ToString());
            // Written as an element, not an attribute, because LoadFromXml reads it with
            // LoadElementInt.
            XmlHelper.AddElement(xmlOut, "ProfileType", (int)ProfileType);

            // Subclasses replace this body. NEProfile and DBTimeProfile write only their own
            // elements, HDTimeProfile extends the base set.
            SavePropertiesToXml(xmlOut);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// SAve the properties to the given stream
        /// </summary>
        /// <param name="xmlOut"></param>
        protected virtual void SavePropertiesToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElementEnum(xmlOut, "TimeMode", TimeMode);
            // The legacy flag is still written so that readers of the older, pre-7 format get the
            // absolute setting.
            xmlOut.WriteElementString("AbsoluteTimebase", UseAbsoluteTimebase ? "1" : "0");
            xmlOut.WriteElementString("Timebase", Timebase.ToString());
            XmlHelper.AddElement(xmlOut, "RelativeTimeFactor", RelativeTimeFactor);
            xmlOut.WriteElementString("FilteringMode", ((int)FilterMode).ToString());
            xmlOut.WriteElementString("Compression", Compression ? "1" : "0");
            // Written with ArchiverConfiguration.NI, so the number text does not depend on the
            // machine's culture.
            xmlOut.WriteElementString("Precision", Precision.ToString(ArchiverConfiguration.NI));
            xmlOut.WriteElementString("TimeBased", TimeBased ? "1" : "0");
            xmlOut.WriteElementString("LengthBased", LengthBased ? "1" : "0");
            xmlOut.WriteElementString("Lengthbase", Lengthbase.ToString());
            xmlOut.WriteElementString("LengthFilterMode", ((int)LengthFilterMode).ToString());
            // Only written for this type, matching the conditional read in LoadPropertiesFromXml.
            if(ProfileType == ProfileType.QdrInspectionLine)
            {
                XmlHelper.AddElementEnum(xmlOut, "QdrInspectionLineBackwardsHandling", QdrInspectionLineBackwardsHandling);
            }
        }

        /// <summary>Loads a new Profile instance and sets its properties with the XmlNode parameters.</summary>
        /// <param name="profileNode">The Xml node to read.</param>
        /// <returns>
        /// The save data as Profile if success; <c>null</c> otherwise.
        /// </returns>
        public static Profile LoadFromXml(XmlNode profileNode)
        {
            if(profileNode == null)
            {
                return null;
            }

            // The ?. only covers a node without attributes. A missing Name or ReadOnly attribute
            // makes the indexer return null, and .Value then throws.
            string name = profileNode.Attributes?["Name"].Value;
            bool bReadOnly = profileNode.Attributes?["ReadOnly"].Value == "1";
            // A missing Version attribute gives 0, which takes every legacy branch below.
            int version = XmlHelper.LoadAttributeInt(profileNode, "Version", 0);

            // Version < 7, check for Length
            bool LengthBased = XmlHelper.LoadElementBool(profileNode, "LengthBased", false);
            // Files without a ProfileType element fall back to Length or Normal, depending on the
            // old LengthBased flag.
            ProfileType profilePType = (ProfileType)XmlHelper.LoadElementInt(profileNode, "ProfileType", LengthBased ? (int)ProfileType.Length : (int)ProfileType.Normal);
            Profile prof = CreateProfile(name, profilePType, bReadOnly);
            if (prof == null)
                return null;
            // The constructor has already set the defaults. Each element missing from the XML
            // keeps its default.
            prof.LoadPropertiesFromXml(profileNode, version);
            return prof;
        }

        /// <summary>
        /// Reads the properties of the given profile node, depending on the version they were saved with.
        /// </summary>
        /// <param name="profileNode"></param>
        /// <param name="version"></param>
        protected virtual void LoadPropertiesFromXml(XmlNode profileNode, int version)
        {
            if (version >= 7)
            {
                TimeMode = XmlHelper.LoadElementEnum(profileNode, "TimeMode", TimeMode);
            }
            else
            {
                // Older files only stored an absolute flag, so Relative cannot come from them.
                // False maps to Original.
                TimeMode = XmlHelper.LoadElementBool(profileNode, "AbsoluteTimebase", UseAbsoluteTimebase) ? TimingMode.Absolute : TimingMode.Original;
            }
            Timebase = XmlHelper.LoadElementInt(profileNode, "Timebase", Timebase);
            // Clamped to at least 2, so a relative factor never leaves the source timebase
            // unchanged. For example 0 or 1 in the file becomes 2.
            RelativeTimeFactor = Math.Max(2, XmlHelper.LoadElementInt(profileNode, "RelativeTimeFactor", RelativeTimeFactor));

            // FilterMode
            // before version 4 the filtering mode is stored by name
            if (version < 4)
                FilterMode = (FilteringMode)Enum.Parse(typeof(FilteringMode), XmlHelper.LoadElementString(profileNode, "FilteringMode", FilterMode.ToString()));
            else
                FilterMode = (FilteringMode)XmlHelper.LoadElementInt(profileNode, "FilteringMode", (int)FilterMode);
            // Falls back to the current value, i.e. the constructor default, when the element is
            // absent.
            Compression = XmlHelper.LoadElementBool(profileNode, "Compression", Compression);

            // Version > 2, Precision is stored as double
            if (version > 2)
                Precision = XmlHelper.LoadElementDouble(profileNode, "Precision", Precision);
            else
            {
                // Parsed with the current culture, not NI. On failure TryParse sets Precision to 0
                // before it is reset to 0.1.
                if (!Double.TryParse(XmlHelper.LoadElementString(profileNode, "Precision"), out Precision))
                    Precision = 0.1;
            }

            // Version > 1, they don't exist in version 1
            if (version > 1)
            {
                // LengthBased is not read here, because it is handled below for every version.
                TimeBased = XmlHelper.LoadElementBool(profileNode, "TimeBased", TimeBased);
                Lengthbase = XmlHelper.LoadElementInt(profileNode, "Lengthbase", Lengthbase);

                // Old files stored a plain average flag. It only matters when LengthFilterMode
                // itself is missing.
                bool BackwardCompatibleFiltering = XmlHelper.LoadElementBool(profileNode, "LengthAverageFilter", false);
                LengthFilterMode = (FilteringMode)XmlHelper.LoadElementInt(profileNode, "LengthFilterMode", BackwardCompatibleFiltering ? (int)FilteringMode.Average : (int)FilteringMode.None);
            }
            // The default depends on TimeBased, which must therefore be loaded first. Files
            // without the element get the opposite of TimeBased.
            LengthBased = XmlHelper.LoadElementBool(profileNode, "LengthBased", !TimeBased);
            if (ProfileType == ProfileType.QdrInspectionLine)
            {
                QdrInspectionLineBackwardsHandling = XmlHelper.LoadElementEnum(profileNode, "QdrInspectionLineBackwardsHandling", QdrInspectionLineBackwardsHandling);
            }
        }

        /// <summary>
        /// Converts technostrings for profile
        /// </summary>
        public virtual void ConvertTechnostrings(ConvertTechnostringFunc convert)
        {
        }

        /// <summary>Determines whether the specified profile is same.</summary>
        /// <param name="prof">The profile to compare against.</param>
        /// <returns>
        ///   <c>true</c> if profile is same otherwise, <c>false</c>.
        /// </returns>
        public bool IsSame(Profile prof)
        {
            // prof must not be null, because it is dereferenced at once.
            if (ProfileType != prof.ProfileType)
                return false;
            if (Name != prof.Name)
                return false;
            return ArePropertiesTheSame(prof);
        }

        /// <summary>Indicates if this profile works in time mode, independent of the time based boolean.</summary>
        /// <returns></returns>
        protected virtual bool UseTimeMode => ProfileType == ProfileType.Normal || ((ProfileType == ProfileType.Qdr || ProfileType == ProfileType.QdrInspectionLine) && TimeBased);

        /// <summary>Determines whether [is same] [the specified profile].</summary>
        /// <param name="prof">The profile to compare to.</param>
        /// <returns>
        ///   <c>true</c> if [is same] [the specified profile]; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool ArePropertiesTheSame(Profile prof)
        {
            // Nc is not listed here and has its own, shorter check below. DBTime and Ne rely on
            // their overrides.
            if (ProfileType == ProfileType.Normal || ProfileType == ProfileType.Qdr || ProfileType == ProfileType.QdrInspectionLine || ProfileType == ProfileType.HDTime)
            {
                if (TimeMode != prof.TimeMode)
                    return false;
                if (Timebase != prof.Timebase)
                    return false;
                if (RelativeTimeFactor != prof.RelativeTimeFactor)
                    return false;
                if (FilterMode != prof.FilterMode)
                    return false;
                if (Compression != prof.Compression)
                    return false;
                // Exact double comparison. This works because both values come from the same save
                // and load path.
                if (Precision != prof.Precision)
                    return false;
                if (TimeBased != prof.TimeBased)
                    return false;
            }

            // Length profiles compare only length settings. Qdr types compare both groups,
            // whatever TimeBased is.
            if (ProfileType == ProfileType.Qdr || ProfileType == ProfileType.QdrInspectionLine || ProfileType == ProfileType.Length)
            {
                if (LengthBased != prof.LengthBased)
                    return false;
                if (Lengthbase != prof.Lengthbase)
                    return false;
                if (LengthFilterMode != prof.LengthFilterMode)
                    return false;

            }
            if (ProfileType == ProfileType.QdrInspectionLine)
            {
                if (QdrInspectionLineBackwardsHandling != prof.QdrInspectionLineBackwardsHandling)
                    return false;
            }
            if(ProfileType == ProfileType.Nc)
            {
                if (TimeMode != prof.TimeMode)
                    return false;
                if (Timebase != prof.Timebase)
                    return false;
                if (RelativeTimeFactor != prof.RelativeTimeFactor)
                    return false;
                if (FilterMode != prof.FilterMode)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Determines the timebase which should be used for processing this profile
        /// </summary>
        /// <param name="srcTimebase"></param>
        /// <returns></returns>
        public virtual TimeSpan GetProcessingTimebase(TimeSpan srcTimebase)
        {
            // Only the time-based types can change the timebase. All length based and Ne types
            // keep the source.
            switch (ProfileType)
            {
                case ProfileType.Normal:
                case ProfileType.Nc:
                case ProfileType.DBTime:
                case ProfileType.HDTime:
                    TimeSpan newSpan = srcTimebase;
                    // Timebase is in ticks here. For example Timebase 100000 gives 10 ms.
                    // Relative: a 1 ms source with factor 10 gives 10 ms.
                    if (UseAbsoluteTimebase)
                        newSpan = TimeSpan.FromTicks(Timebase);
                    else if (UseRelativeTimebase)
                        newSpan = TimeSpan.FromTicks(srcTimebase.Ticks * RelativeTimeFactor);
                    if (newSpan != srcTimebase)
                    {
                        //we have to avoid rounding errors!!!!!
                        if (newSpan > srcTimebase)
                        {
                            // When filtering over a coarser interval the source rate is kept.
                            // Without filtering the coarser span is used directly.
                            if (FilterMode != FilteringMode.None)
                                return srcTimebase; //we must return the original -> if not, we would have lots of rounding errors
                        }
                    }
                    return newSpan;
                case ProfileType.Qdr:
                case ProfileType.Length:
                case ProfileType.QdrInspectionLine:
                    return srcTimebase;
                case ProfileType.Ne:
                    return srcTimebase;
            }
            // Reached only for ProfileType values not listed above.
            return srcTimebase;
        }

        /// <summary>
		/// Returns the resulting timebase this profile would have, and out parameter bOverflow is true,
		/// if the resulting timebase would be bigger then maxTimebase. MaxTimebase can be 0 => no limit.	
	    /// </summary>
        /// <param name="srcTimebase"></param>
        /// <param name="maxTimebase"></param>
        /// <param name="bOverflow"></param>
        /// <returns></returns>
        public virtual TimeSpan GetResultingTimebase(TimeSpan srcTimebase, TimeSpan maxTimebase, out bool bOverflow)
        {
            // If the profile is not in time mode, or TimeMode is Original, the source timebase
            // goes through unchanged, apart from the limit below.
            TimeSpan newSpan = srcTimebase;
            if (UseTimeMode)
            {
                switch (TimeMode)
                {
                    case TimingMode.Absolute:
                        newSpan = TimeSpan.FromTicks(Timebase);
                        break;
                    case TimingMode.Relative:
                        newSpan = TimeSpan.FromTicks(srcTimebase.Ticks * RelativeTimeFactor);
                        // The cap is only rounded when it lies above the source timebase.
                        // Otherwise the division below could yield 0.
                        if (maxTimebase.Ticks > 0 && newSpan > maxTimebase && maxTimebase > srcTimebase)
                        {
                            // Rounds the cap down to a whole multiple of the source. For example
                            // cap 25 ms with a 10 ms source becomes 20 ms. The zero check above
                            // keeps srcTimebase from being a zero divisor here.
                            maxTimebase = TimeSpan.FromTicks((maxTimebase.Ticks / srcTimebase.Ticks) * srcTimebase.Ticks); //so we have an integer multiple of srcTimebase
                        }
                        break;
                }
            }

            // A maxTimebase of 0 or less means no limit. An absolute timebase is capped without
            // rounding.
            if (maxTimebase.Ticks > 0 && newSpan > maxTimebase)
            {
                bOverflow = true;
                return maxTimebase;
            }
            bOverflow = false;
            return newSpan;
        }

        /// <summary>
        /// Determines the compatibility version number to save this profile with
        /// </summary>
        /// <returns></returns>
        public virtual int GetVersionCompatibilityNumberForSave()
        {
            // Base compatibility number for this format version. Some settings raise it, so older
            // readers can refuse files they cannot handle.
            int verComp = VersionCompatibility.CreateNumber(Version, 0, 1);
            if (ProfileType == ProfileType.Normal || ProfileType == ProfileType.Qdr)
            {
                if (TimeMode == TimingMode.Relative)
                {
                    // Relative time mode only exists from version 7, so saving it needs a newer
                    // reader.
                    verComp = VersionCompatibility.UpdateNumber(verComp, Version, 1);
                }
            }
            else if(ProfileType == ProfileType.QdrInspectionLine)
            {
                // QdrInspectionLine profiles need an even newer reader than any other setting
                // raises to.
                verComp = VersionCompatibility.UpdateNumber(verComp, 8, 14);
            }
            return verComp;
        }

    }
}
