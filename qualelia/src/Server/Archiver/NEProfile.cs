using System.Xml;
using qualelia.Utility;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// Class containing the settings for a NE profile
    /// This class has to also provide a method to update the length profile from the Profile class
    /// when a file is read in. At that time all necessary settings are known (old length profiles)
    /// NEProfile will be derived from Profile which could be very useful for the storage layer
    /// which will basically make time based decisions and not be a time in case of a long profile where
    /// timebase would not exist.
    /// </summary>
    public class NEProfile : Profile
    {
        /// <summary>
        /// Unassigned until configured. It is saved as text and parsed back with SignalId.Parse.
        /// </summary>
        public SignalId NETriggerSignalId;
        public long NEDeadTime;
        public bool NEUseTriggerTimestamps;

        /// <summary>
        /// Internal, so outside code goes through CreateProfile. HDTimeProfile also builds one
        /// directly for its NequiProfile.
        /// </summary>
        internal NEProfile(string name)
            : base(name, ProfileType.Ne)
        {
            // Ne profiles are time based, unlike the length based types.
            TimeBased = true;
            NETriggerSignalId = SignalId.Unassigned;
            NEDeadTime = 10000;
            NEUseTriggerTimestamps = false;
        }

        /// <summary>
        /// Replaces the base writer, so the Profile time and length settings are not saved for Ne
        /// profiles.
        /// </summary>
        protected override void SavePropertiesToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "NETriggerSignal", NETriggerSignalId.ToString());
            XmlHelper.AddElement(xmlOut, "NEDeadTime", NEDeadTime);
            XmlHelper.AddElement(xmlOut, "NEUseTriggerTimestamps", NEUseTriggerTimestamps);
            // Precision is saved but not read back in LoadPropertiesFromXml, so after loading it
            // stays at the constructor default.
            XmlHelper.AddElement(xmlOut, "Precision", Precision);

        }

        protected override void LoadPropertiesFromXml(XmlNode profileNode, int version)
        {
            NETriggerSignalId = SignalId.Parse(XmlHelper.LoadElementString(profileNode, "NETriggerSignal", NETriggerSignalId.ToString()));
            NEDeadTime = XmlHelper.LoadElementInt64(profileNode, "NEDeadTime", NEDeadTime);
            NEUseTriggerTimestamps = XmlHelper.LoadElementBool(profileNode, "NEUseTriggerTimestamps", NEUseTriggerTimestamps);
        }

        /// <summary>
        /// Replaces the base comparison completely. Only the three NE fields decide the result, not
        /// Precision.
        /// </summary>
        protected override bool ArePropertiesTheSame(Profile prof)
        {
            NEProfile prof2 = prof as NEProfile;
            if (prof2 == null)
                return false;
            if (NETriggerSignalId != prof2.NETriggerSignalId)
                return false;
            if (NEDeadTime != prof2.NEDeadTime)
                return false;
            if (NEUseTriggerTimestamps != prof2.NEUseTriggerTimestamps)
                return false;
            return true;
        }

    }
}
