/*
 * Describes one time period belonging to a store: its table name, database settings, retention
 * limit and the signal IDs it covers. Retention is kept as a day count plus a display unit, and
 * TimeInUnits converts between them. IsSame compares two periods field by field, ignoring signal
 * order; HdStoreConfig's equality check relies on it. XML loading and saving use the same element
 * names and fill defaults for anything missing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Runtime.Serialization;
using System.Linq;

namespace qualelia.HD.Common
{
    [DataContract]
    public class TimePeriodConfig
    {
        [DataMember] private Guid id;
        /// <summary>
        /// Holds the StoreEnabledState as an int, read through EnabledState, Enabled and
        /// TempDisabled.
        /// </summary>
        [DataMember] private int disabledState;
        [DataMember] public string Name;
        [DataMember] public int SqlConfigurationId;
        [DataMember] public bool ExternalDB;
        [DataMember] public string DBType;
        [DataMember] public string TimePeriodTableName;
        [DataMember] public string Comment;
        [DataMember] public TimeSpanUnit TimeUnit;
        [DataMember] public bool CleanupEmpty;
        [DataMember] public int TimeInDays;
        /// <summary>
        /// These public fields also back SignalIdMode and SignalIds. IsSame keeps a null signal
        /// list distinct from an empty one.
        /// </summary>
        [DataMember] public int signalIdMode;
        [DataMember] public List<string> signalIds;
        [DataMember] public bool UseParentStoreTimeLimit;

        /// <summary>
        /// Uses the name as the table name too, so MetaDataTableName and the internal database file
        /// path derive from it.
        /// </summary>
        public TimePeriodConfig(string name) : this()
        {
            Name = name;
            TimePeriodTableName = name;
            signalIds = null;
            signalIdMode = 0;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so Comment stays null and CleanupEmpty
        /// false. sqlConfiguration must be non-null because its ConnectionConfigId is read.
        /// </summary>
        public TimePeriodConfig(Guid id,
            string name, int disabled,
            qualelia.SqlDialect.Configuration.ISqlDialectConfiguration sqlConfiguration,
            bool externalDB, string dbType,
            string timePeriodTableName, int cleanupDays, TimeSpanUnit timeUnit, bool useParentStoreTimeLimit)
        {
            this.id = id;
            Name = name;
            disabledState = disabled;
            SqlConfigurationId = sqlConfiguration.ConnectionConfigId;
            ExternalDB = externalDB;
            DBType = dbType;
            TimePeriodTableName = timePeriodTableName;
            // cleanupDays is stored as a day count whatever timeUnit is; TimeInUnits does the
            // conversion.
            TimeInDays = cleanupDays;
            TimeUnit = timeUnit;
            UseParentStoreTimeLimit = useParentStoreTimeLimit;
            signalIds = null;
            signalIdMode = 0;
        }

        public TimePeriodConfig()
        {
            id = Guid.NewGuid();
            disabledState = 0;
            Name = string.Empty;
            Comment = string.Empty;
            // LoadFromXml uses the same -1 when SqlConnId is missing.
            SqlConfigurationId = -1;
            ExternalDB = false;
            DBType = null;
            TimePeriodTableName = string.Empty;
            TimeInDays = StorageConfig.DefaultTimeInDays;
            TimeUnit = StorageConfig.DefaultTimeUnit;
            UseParentStoreTimeLimit = true;
            CleanupEmpty = false;
            signalIds = null;
            signalIdMode = 0;
        }

        /// <summary>
        /// A null copy yields a default period with a new Guid. The signal list is cloned, so
        /// changing one list does not change the other.
        /// </summary>
        public TimePeriodConfig(TimePeriodConfig copy) : this()
        {
            if (copy != null)
            {
                id = copy.id;
                disabledState = copy.disabledState;
                Name = copy.Name;
                ExternalDB = copy.ExternalDB;
                SqlConfigurationId = copy.SqlConfigurationId;
                DBType = copy.DBType;
                TimePeriodTableName = copy.TimePeriodTableName;
                UseParentStoreTimeLimit = copy.UseParentStoreTimeLimit;
                Comment = copy.Comment;
                TimeInDays = copy.TimeInDays;
                TimeUnit = copy.TimeUnit;
                CleanupEmpty = copy.CleanupEmpty;
                SignalIdMode = copy.SignalIdMode;
                signalIds = copy.SignalIds == null ? null : new List<string>(copy.SignalIds);
            }
        }

        public static string MetaDataTableSuffix => "_Meta";
        /// <summary>
        /// For example, a table named "Runs" gives "Runs_Meta".
        /// </summary>
        public string MetaDataTableName => TimePeriodTableName + MetaDataTableSuffix;

        /// <summary>
        /// The getter converts the stored day count to the current unit. Weeks truncate by integer
        /// division (10 days gives 1). Months and years divide by 30.5 and 365.25 and round with
        /// Convert.ToInt32 (45 days gives 1 month, 400 days gives 1 year). Any other unit returns
        /// the raw day count.
        /// </summary>
        public int TimeInUnits
        {
            get {
            int duration = TimeInDays;
            if (TimeUnit == TimeSpanUnit.Weeks)
            {
                duration /= 7;
            }
            else if (TimeUnit == TimeSpanUnit.Months)
            {
                duration = Convert.ToInt32(duration / 30.5);
            }
            else if (TimeUnit == TimeSpanUnit.Years)
            {
                duration = Convert.ToInt32(duration / 365.25);
            }

            return duration;}
            // The setter multiplies back into days and leaves TimeInDays unchanged for any other
            // unit. Convert.ToInt32 rounds halves to even, so 1 month stores 30 days and 2 months
            // store 61. Changing TimeUnit later changes what the getter reports but not
            // TimeInDays.
            set {
            if (TimeUnit == TimeSpanUnit.Days)
                TimeInDays = value;
            else if (TimeUnit == TimeSpanUnit.Weeks)
                TimeInDays = value * 7;
            else if (TimeUnit == TimeSpanUnit.Months)
                TimeInDays = Convert.ToInt32(value * 30.5);
            else if (TimeUnit == TimeSpanUnit.Years)
                TimeInDays = Convert.ToInt32(value * 365.25);}
        }

        /// <summary>
        /// Internal databases live in a TimePeriod folder under the store path.
        /// GetInternalDbFilePath adds the table name with a .sqlite extension.
        /// </summary>
        public static string GetInternalDbDirectoryPath(string storePath)
        {
            return Path.Combine(storePath, "TimePeriod");
        }

        public string GetInternalDbFilePath(string storePath)
        {
            return Path.Combine(GetInternalDbDirectoryPath(storePath), TimePeriodTableName + ".sqlite");
        }


        public Guid Id
        {
            get => id;
            set => id = value;
        }

        public StoreEnabledState EnabledState
        {
            get => (StoreEnabledState) disabledState;
            set => disabledState = (int) value;
        }

        public bool Enabled => EnabledState == StoreEnabledState.Enabled;
        public bool Disabled => !Enabled;


        public List<string> SignalIds
        {
            get => signalIds;
            set => signalIds = value;
        }

        public HdTreeMode SignalIdMode
        {
            get => (HdTreeMode) signalIdMode;
            set => signalIdMode = (int) value;
        }

        /// <summary>
        /// True only for TempDisabled; Enabled and Disabled both treat a temporarily disabled
        /// period as disabled.
        /// </summary>
        public bool TempDisabled => disabledState == (int) StoreEnabledState.TempDisabled;


        /// <summary>
        /// Ids are compared only when both are non-empty, so a period whose id is Guid.Empty
        /// matches on its other fields alone. String fields are compared with ==, so a null DBType
        /// and an empty one count as different.
        /// </summary>
        public bool IsSame(TimePeriodConfig other)
        {
            if (other == null)
                return false;

            // if guid's specified, then they must be the same
            if (!id.Equals(Guid.Empty) && !other.id.Equals(Guid.Empty) && !id.Equals(other.id))
                return false;

            if (other != null && disabledState == other.disabledState && Name == other.Name &&
                SqlConfigurationId == other.SqlConfigurationId && ExternalDB == other.ExternalDB &&
                DBType == other.DBType && TimePeriodTableName == other.TimePeriodTableName && Comment == other.Comment
                && TimeInDays == other.TimeInDays && TimeUnit == other.TimeUnit &&
                UseParentStoreTimeLimit == other.UseParentStoreTimeLimit && CleanupEmpty == other.CleanupEmpty &&
                signalIdMode == other.signalIdMode)
            {
                // A null list matches only a null list. Two distinct lists match when they have
                // the same count and no item of this list is missing from the other; order is
                // ignored.
                if ((SignalIds == null && other.SignalIds != null) || (SignalIds != null && other.SignalIds == null))
                {
                    return false;
                }
                else if (!ReferenceEquals(signalIds, other.SignalIds))
                {
                    if (signalIds.Count != other.SignalIds.Count || signalIds.Except(other.SignalIds).Any())
                    {
                        return false;
                    }
                }
                return true;
            }

            return false;
        }


        /// <summary>
        /// A null node, or a missing TimePeriod child when outerTag is set, yields a default period
        /// with a fresh Guid.
        /// </summary>
        public static TimePeriodConfig LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            TimePeriodConfig config = new TimePeriodConfig();
            if (xmlIn == null)
                return config;
            if (outerTag)
                xmlIn = xmlIn["TimePeriod"];
            if (xmlIn == null)
                return config;

            // A missing Id element keeps the new Guid created by the constructor.
            config.id = new Guid(XmlHelper.LoadElementString(xmlIn, "Id", config.id.ToString()));
            config.disabledState = XmlHelper.LoadElementInt(xmlIn, "Disabled", (int) config.disabledState);
            config.Name = XmlHelper.LoadElementString(xmlIn, "Name", string.Empty);
            config.Comment = XmlHelper.LoadElementString(xmlIn, "Comment", string.Empty);
            config.TimePeriodTableName = XmlHelper.LoadElementString(xmlIn, "Table", string.Empty);
            config.SqlConfigurationId = XmlHelper.LoadElementInt(xmlIn, "SqlConnId", -1);
            config.ExternalDB = XmlHelper.LoadElementBool(xmlIn, "ExternalDb", config.ExternalDB);
            // A missing DBType becomes an empty string instead of the constructor's null. A
            // missing UseParentStoreTimeLimit becomes false instead of true. Either difference
            // makes IsSame see a loaded period as unlike a freshly constructed one.
            config.DBType = XmlHelper.LoadElementString(xmlIn, "DBType", string.Empty);
            config.CleanupEmpty = XmlHelper.LoadElementBool(xmlIn, "CleanupEmpty", config.CleanupEmpty);
            config.TimeInDays = XmlHelper.LoadElementInt(xmlIn, "TimeInDays", config.TimeInDays);
            config.TimeUnit = (TimeSpanUnit) XmlHelper.LoadElementInt(xmlIn, "TimeUnit", (int) config.TimeUnit);
            config.UseParentStoreTimeLimit = XmlHelper.LoadElementBool(xmlIn, "UseParentStoreTimeLimit", false);
            config.signalIdMode = XmlHelper.LoadElementInt(xmlIn, "SigIdMode", config.signalIdMode);

            // load the signals that this timeperiod contains
            XmlNode signalNode = xmlIn["Signals"];
            // The list is created on the first Id child. With no Signals element, or one without
            // Id children, SignalIds stays null.
            var idNodes = signalNode?.SelectNodes("child::Id");
            if (idNodes != null)
            {
                foreach (XmlNode node in idNodes)
                {
                    if (config.signalIds == null)
                    {
                        config.SignalIds = new List<string>();
                    }

                    config.SignalIds.Add(node.InnerText);
                }
            }

            return config;
        }

        /// <summary>
        /// Uses the element names that LoadFromXml reads. With outerTag false, the caller supplies
        /// the enclosing TimePeriod element, as HdStoreConfig.SaveToXml does.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
                xmlOut.WriteStartElement("TimePeriod");
            XmlHelper.AddElement(xmlOut, "Id", id.ToString());
            XmlHelper.AddElement(xmlOut, "Disabled", disabledState);
            XmlHelper.AddElement(xmlOut, "Name", Name);
            XmlHelper.AddElement(xmlOut, "Comment", Comment);
            XmlHelper.AddElement(xmlOut, "Table", TimePeriodTableName);
            XmlHelper.AddElement(xmlOut, "DBType", DBType);
            XmlHelper.AddElement(xmlOut, "SqlConnId", SqlConfigurationId);
            XmlHelper.AddElement(xmlOut, "ExternalDb", ExternalDB);
            XmlHelper.AddElement(xmlOut, "TimeInDays", TimeInDays);
            XmlHelper.AddElement(xmlOut, "TimeUnit", (int) TimeUnit);
            XmlHelper.AddElement(xmlOut, "UseParentStoreTimeLimit", UseParentStoreTimeLimit);
            XmlHelper.AddElement(xmlOut, "CleanupEmpty", CleanupEmpty);
            XmlHelper.AddElement(xmlOut, "SigIdMode", signalIdMode);
            // write the signals that this timeperiod contains
            if (signalIds != null && signalIds.Count > 0)
            {
                // Signals is written only for a non-empty list, so an empty list loads back as
                // null.
                xmlOut.WriteStartElement("Signals");
                SignalIds.ForEach(
                    delegate(string s) { XmlHelper.AddElement(xmlOut, "Id", s); });
                xmlOut.WriteEndElement();
            }

            if (outerTag)
                xmlOut.WriteEndElement();
        }
    }
}
