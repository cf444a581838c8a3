/*
 * Holds the settings of a time-based profile that archives into a database table: which value
 * fills the ID column, and how the ID and value columns are named and sized. Profile.LoadFromXml
 * creates it through CreateProfile and then calls LoadPropertiesFromXml. ConvertTechnostrings must
 * run after loading to turn a legacy ID reference into IdColumnSignal. Neither XML hook calls the
 * base, so only the elements written here round-trip, and the other Profile fields keep their
 * constructor values.
 */
using qualelia.IoConfiguration;
using qualelia.Utility;
using System.Linq;
using System.Xml;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// Saved as its integer value through ValueColumnName, so renumbering members would change what
    /// existing profiles load as.
    /// </summary>
    public enum DBValueColumnName
    {
        NormalValue = 0,
        SignalName = 1,
        TechnoString = 2
    }

    /// <summary>
    /// Saved as an integer through IdColumnValue, so the member numbers must stay fixed.
    /// </summary>
    public enum DBIdColumnValue
    {
        None = 0,
        Time = 1,
        TimeEU = 2,
        LastScanNumber = 3,
        ScanNumber = 4,
        Timestamp = 5
    }

    public class DBTimeProfile : Profile
    {
        public DBIdColumnValue IdColumnValue;
        public string IdColumnText;
        /// <summary>
        /// Legacy ID-column reference from old profiles. It is non-null only between loading such a
        /// profile and ConvertTechnostrings, and no save writes it.
        /// </summary>
        private string oldIdColumnTechnoRef;
        public SignalId IdColumnSignal;
        public int IdColumnSize;
        public DBValueColumnName ValueColumnName;
        public string ValueColumnText;
        public int ValueColumnSize;
        public bool AddLocalTime;


        internal DBTimeProfile(string name)
            : base(name, ProfileType.DBTime)
        {
            TimeBased = true;
            // Absolute mode makes GetProcessingTimebase use Timebase directly: with the base
            // default of 100000 ticks that is 10 ms, whatever the source timebase is.
            TimeMode = TimingMode.Absolute;
            FilterMode = FilteringMode.None;
            IdColumnValue = DBIdColumnValue.None;
            IdColumnText = "ID";
            IdColumnSignal = SignalId.Unassigned;
            oldIdColumnTechnoRef = null;
            IdColumnSize = 16;
            ValueColumnName = DBValueColumnName.SignalName;
            ValueColumnText = "I_VALUE";
            ValueColumnSize = 128;
            AddLocalTime = false;
        }

        /// <summary>
        /// Writes FilterMode and the column settings only; without the base call, TimeMode,
        /// Timebase and the other Profile fields are not stored for this type.
        /// </summary>
        protected override void SavePropertiesToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "FilterMode", (int)FilterMode);
            XmlHelper.AddElement(xmlOut, "IdColumnValue", (int)IdColumnValue);
            XmlHelper.AddElement(xmlOut, "IdColumnText", IdColumnText);
            XmlHelper.AddElement(xmlOut, "IdColumnSignal", IdColumnSignal);
            XmlHelper.AddElement(xmlOut, "IdColumnSize", IdColumnSize);
            XmlHelper.AddElement(xmlOut, "ValueColumnName", (int)ValueColumnName);
            XmlHelper.AddElement(xmlOut, "ValueColumnText", ValueColumnText);
            XmlHelper.AddElement(xmlOut, "ValueColumnSize", ValueColumnSize);
            XmlHelper.AddElement(xmlOut, "AddLocalTime", AddLocalTime);
        }

        protected override void LoadPropertiesFromXml(XmlNode profileNode, int version)
        {
            FilterMode = (FilteringMode)XmlHelper.LoadElementInt(profileNode, "FilterMode", (int)FilterMode);
            IdColumnValue = (DBIdColumnValue)XmlHelper.LoadElementInt(profileNode, "IdColumnValue", (int)IdColumnValue);
            IdColumnText = XmlHelper.LoadElementString(profileNode, "IdColumnText", IdColumnText);
            // Old profiles carry IdColumnTechnoRef instead of IdColumnSignal. The string is kept
            // until ConvertTechnostrings maps it, and IdColumnSignal stays Unassigned meanwhile.
            if (profileNode["IdColumnTechnoRef"] != null)//old profile
                oldIdColumnTechnoRef = XmlHelper.LoadElementString(profileNode, "IdColumnTechnoRef", oldIdColumnTechnoRef);
            else
                IdColumnSignal = XmlHelper.LoadElementSignalId(profileNode, "IdColumnSignal", IdColumnSignal);

            IdColumnSize = XmlHelper.LoadElementInt(profileNode, "IdColumnSize", IdColumnSize);
            ValueColumnName = (DBValueColumnName)XmlHelper.LoadElementInt(profileNode, "ValueColumnName", (int)ValueColumnName);
            ValueColumnText = XmlHelper.LoadElementString(profileNode, "ValueColumnText", ValueColumnText);
            ValueColumnSize = XmlHelper.LoadElementInt(profileNode, "ValueColumnSize", ValueColumnSize);
            AddLocalTime = XmlHelper.LoadElementBool(profileNode, "AddLocalTime", AddLocalTime);
        }

        public override void ConvertTechnostrings(ConvertTechnostringFunc convert)
        {
            // Converts the single legacy reference through the supplied function and clears it, so
            // later calls leave IdColumnSignal unchanged; First() needs the function to return at
            // least one id.
            if (oldIdColumnTechnoRef != null)
            {
                IdColumnSignal = convert(new string[] { oldIdColumnTechnoRef }, false).First();
                oldIdColumnTechnoRef = null;
            }
                
        }

        /// <summary>
        /// Only FilterMode and this type's settings decide here, because the base comparison is not
        /// called; IsSame has already matched type and name.
        /// </summary>
        protected override bool ArePropertiesTheSame(Profile prof)
        {
            DBTimeProfile prof2 = prof as DBTimeProfile;
            if (prof2 == null)
                return false;
            if (FilterMode != prof2.FilterMode)
                return false;
            if (IdColumnValue != prof2.IdColumnValue)
                return false;
            if (IdColumnText != prof2.IdColumnText)
                return false;
            if (IdColumnSignal != prof2.IdColumnSignal)
                return false;
            if (IdColumnSize != prof2.IdColumnSize)
                return false;
            if (ValueColumnName != prof2.ValueColumnName)
                return false;
            if (ValueColumnText != prof2.ValueColumnText)
                return false;
            if (ValueColumnSize != prof2.ValueColumnSize)
                return false;
            if (AddLocalTime != prof2.AddLocalTime)
                return false;
            return true;
        }
    }
}
