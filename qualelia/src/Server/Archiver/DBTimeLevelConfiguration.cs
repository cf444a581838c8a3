/*
 * Holds the settings of one database recording level: database type and connection data, target
 * table, timebase, batch size, recording options and the signal list. Setting DbType creates a
 * dialect configuration object (DbExtra) that stores the address, name, user and password, so
 * DbType has to be set before those values. IsSame and AreProfilesTheSame decide whether two
 * levels match, the compress save/load pair writes and reads the profiles used by the level, and
 * UpdateProcessingStats writes the level timebase into each DB profile before it adds the signals
 * to the load statistics.
 */
using qualelia.IoConfiguration;
using qualelia.SqlDialect;
using qualelia.SqlDialect.Configuration;
using qualelia.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;


namespace qualelia.Server.Archiver
{
    public class DBTimeLevelConfiguration : DBLevelConfiguration
    {
        public ISqlDialectConfiguration DbExtra;

        /// <summary>
        /// Starts as Unknown with DbExtra still null, so the first DbType assignment always builds
        /// a dialect configuration.
        /// </summary>
        private SqlDbType dbType = SqlDbType.Unknown;
        public DBLevelRecordingConfiguration Recording;
        public List<ArchiverSignal> Signals;
        /// <summary>
        /// Only filled until ConvertTechnostrings runs; after that it stays null.
        /// </summary>
        protected List<ArchiverTextChannel> textChannels;
        public string TableName;
        public TimeSpan Timebase;
        public int BatchSize;

        public DBTimeLevelConfiguration()
        {
            TableName = "qualelia";
            Timebase = TimeSpan.FromSeconds(1);
            BatchSize = 100;
            Recording = new DBLevelRecordingConfiguration();
            Signals = new List<ArchiverSignal>();
            textChannels = null;
            // Must come before the DbAddress, DbName, DbUser and DbPassword assignments, because
            // their setters ignore values while DbExtra is null.
            DbType = SqlDbType.Hana;
            DbAddress = "hanaServer:39013";
            DbName = "";
            DbUser = "";
            DbPassword = "";
        }

        public override DataStoreType StoreType => DataStoreType.DbTime;

        public override string GetStoreAddress()
        {
            string type;
            if (DbType == SqlDbType.Hana)
                type = "SAP HANA";
            else
                type = DbType.ToString();

            // Produces e.g. "db\qualelia at hanaServer:39013 (SAP HANA)"; only Hana gets a readable
            // name, other types use the enum name.
            return DbName + "\\" + TableName + " at " + DbAddress + " (" + type + ")";
        }

        /// <summary>
        /// the database type
        /// </summary>
        public SqlDbType DbType
        {
            get => dbType;
            set
            {
                // Returns early only when the type is unchanged and a dialect configuration
                // already exists. A real type change replaces DbExtra with a new object, so
                // address, name, user and password are lost and must be set again afterwards.
                if (dbType == value && DbExtra != null) return;

                dbType = value;
                DbExtra = dbType.CreateConfiguration();
                // Each newly created dialect configuration starts with ReconnectDelay 10.
                DbExtra.ReconnectDelay = 10;
            }
        }

        /// <summary>
        /// the database address
        /// </summary>
        public override string DbAddress
        {
            // While DbExtra is null, these getters return "" and the setters do nothing.
            get => DbExtra?.DbAddress ?? "";
            set { if (DbExtra != null) DbExtra.DbAddress = value; }
        }

        /// <summary>
        /// the name of the database
        /// </summary>
        public override string DbName
        {
            get => DbExtra?.DbName ?? "";
            set { if (DbExtra != null) DbExtra.DbName = value; }
        }

        /// <summary>
        /// the password for the database
        /// </summary>
        public override string DbPassword
        {
            get => DbExtra?.DbPassword ?? "";
            set { if (DbExtra != null) DbExtra.DbPassword = value; }
        }

        /// <summary>
        /// the db user
        /// </summary>
        public override string DbUser
        {
            get => DbExtra?.DbUser ?? "";
            set { if (DbExtra != null) DbExtra.DbUser = value; }
        }

        /// <summary>
        /// The set keeps each profile only once, even if several signals or text channels use it.
        /// Text channel profiles are added only while the list has not been converted yet.
        /// </summary>
        protected override void SaveExtraInfoForCompress(XmlWriter xmlOut)
        {
            base.SaveExtraInfoForCompress(xmlOut);

            // add the profiles
            var profiles = new HashSet<Profile>();
            foreach (var signal in Signals)
                profiles.Add(signal.Profile);

            if (textChannels != null)
                foreach (var tc in textChannels)
                    profiles.Add(tc.Profile);

            ArchiverConfiguration.SaveProfiles(xmlOut, profiles.ToList());
        }

        protected override void LoadExtraInfoForCompress(ArchiverConfiguration archConfig, XmlNode rootNode, int version)
        {
            base.LoadExtraInfoForCompress(archConfig, rootNode, version);

            bool bOk;
            // Replaces archConfig.Profiles with the loaded list. A parse failure does not throw;
            // it only marks the archive configuration as version-incompatible.
            archConfig.Profiles = ArchiverConfiguration.LoadProfiles(rootNode, out bOk);
            if (!bOk) archConfig.IsVersionCompatible = false;
        }

        public override void ConvertTechnostrings(ConvertTechnostringFunc convert)
        {
            // convert text channel technostrings
            if (textChannels != null)
            {
                // Setting the list to null afterwards makes a second call do nothing and removes
                // text channel profiles from later compress saves.
                ArchiverLevelConfiguration.ConvertTextChannels(convert, textChannels, Signals);
                textChannels = null; // remove obsolete text channel list
            }
        }

        public override bool IsSame(DBLevelConfiguration level)
        {
            if (!base.IsSame(level)) return false;

            var dbLevel = level as DBTimeLevelConfiguration;
            if (dbLevel == null) return false;

            if (DbType != dbLevel.DbType)
                return false;
            if (TableName != dbLevel.TableName)
                return false;
            if (Timebase != dbLevel.Timebase)
                return false;
            if (BatchSize != dbLevel.BatchSize)
                return false;

            // When both levels have no DbExtra, both values are null and count as equal.
            int? i1 = DbExtra?.GetHashCodeOnConnect();
            int? i2 = dbLevel.DbExtra?.GetHashCodeOnConnect();
            if (i1 != i2) 
                return false;

            if (!Recording.IsSame(dbLevel.Recording)) return false;

            // Signals are compared by position, so the same signals in a different order make the
            // levels differ. Profiles are matched here only by name; AreProfilesTheSame does the
            // deep comparison.
            if (Signals.Count != dbLevel.Signals.Count) return false;
            for (int n = 0; n < Signals.Count; n++)
            {
                var sig1 = Signals[n];
                var sig2 = dbLevel.Signals[n];

                if (sig1.SignalId != sig2.SignalId)
                    return false;
                if (sig1.Profile.Name != sig2.Profile.Name)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Compares in depth the profiles used by the signals, ignoring order. For example, {B, A}
        /// and {A, B} are both sorted to A, B and then checked pairwise with Profile.IsSame.
        /// </summary>
        public override bool AreProfilesTheSame(DBLevelConfiguration level)
        {
            var dbLevel = level as DBTimeLevelConfiguration;
            if(dbLevel == null)
                return false;

            var thisProfiles = GetUsedProfiles();
            var otherProfiles = dbLevel.GetUsedProfiles();
            
            if (thisProfiles.Count != otherProfiles.Count)
                return false;

            thisProfiles.Sort((p1, p2) => p1.Name.CompareTo(p2.Name));
            otherProfiles.Sort((p1, p2) => p1.Name.CompareTo(p2.Name));
            for (int i = 0; i < thisProfiles.Count; i++)
            {
                if(!thisProfiles[i].IsSame(otherProfiles[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns all profiles that are used in this recorder by signals
        /// </summary>
        protected List<Profile> GetUsedProfiles()
        {
            var profiles = new HashSet<Profile>();
            ArchiverConfiguration.AddUsedProfiles(profiles, Signals);
            return profiles.ToList();
        }

        /// <summary>
        /// An inactive level adds nothing to the stats.
        /// </summary>
        public override void UpdateProcessingStats(ArchiverProcessingStats stats, CIoConfig ioconfig)
        {
            if (!Active) return;

            // before doing the actual stats calculation, we need to update for all DB profiles the timebase
            DBTimeProfile prevProfile = null;
            foreach (var signal in Signals)
            {
                // Skips work only for consecutive signals that share a profile. A profile that
                // comes back later, or one that is not a DBTimeProfile (which leaves prevProfile
                // null), is processed again.
                if (prevProfile != signal.Profile) // we don't need to do anything for signals sharing the same profile
                {
                    prevProfile = signal.Profile as DBTimeProfile;
                    if (prevProfile != null)
                        prevProfile.Timebase = (int) Math.Min(int.MaxValue, Timebase.Ticks);
                }
            }
            stats.UpdateProcessingStats(ioconfig, Signals);
        }

        internal override int GetVersionCompatibilityNumber(bool bLoading)
        {
            // When loading, Hana returns 7.0.1 and the four listed types return 7.2.0. Any other
            // type falls through to the saving path below.
            if (bLoading)
            {
                switch (DbType)
                {
                    case SqlDbType.Hana:
                        return VersionCompatibility.CreateNumber(7, 0, 1);
                    case SqlDbType.OleDb:
                    case SqlDbType.Odbc:
                    case SqlDbType.SqlClient:
                    case SqlDbType.PostgreSql:
                        return VersionCompatibility.CreateNumber(7, 2, 0);
                }
            }

            // When saving, the value starts at 7.0.1, becomes 7.2.0 for the four listed types, and
            // for every non-Hana type it is then passed through UpdateNumber with 7.2.0.
            int verComp = VersionCompatibility.CreateNumber(7, 0, 1);
            switch (DbType)
            {
                case SqlDbType.OleDb: 
                case SqlDbType.Odbc:
                case SqlDbType.SqlClient:
                case SqlDbType.PostgreSql:
                    verComp = VersionCompatibility.CreateNumber(7, 2, 0);
                    break;
            }

            if (DbType != SqlDbType.Hana)
                verComp = VersionCompatibility.UpdateNumber(verComp, 7, 2, 0);

            return verComp;
        }
    }
}
