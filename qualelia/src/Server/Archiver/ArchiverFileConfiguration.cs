using System.Collections;
using System.Collections.Generic;
using System.Xml;
using qualelia.IoConfiguration;
using qualelia.Logging;
using qualelia.Utility;
using System;
using System.Linq;
using System.Threading;
using System.IO;
using System.Globalization;
using Microsoft.Win32;


namespace qualelia.Server.Archiver
{
    public class ArchiverFileConfiguration
    {
        const string FileIndexKeyName = @"Software\qualelia\cytaRio\DataStorage\FileIndexes";

        public const string DefaultBaseDir = @"C:\qualelia\";

        string id;

        /// <summary>
        /// The beginning of file name. Can contain PDA technostrings. Used if AddBase bit in FileNaming is set.
        /// </summary>
        public string BaseFileName { get; set; }

        public string FileExtension { get; set; }

        /// <summary>
        /// The directory, in which the files reside, should end  with '\'
        /// </summary>
        public string BaseDirectory { get; set; }

        /// <summary>
        /// The directory, in which the files reside when the usual location is not availlable
        /// </summary>
        public string BackupDirectory { get; set; }

        /// <summary>
        /// The maximum number file index should reach. Default 100
        /// </summary>
        public int MaxFileNumber { get; set; }

        /// <summary>
        /// The maximum number files are put into one folder, Default is 31
        /// </summary>
        public int MaxSubdirs { get; set; }

        /// <summary>
        /// The configuration for the subdirectory naming and organization
        /// </summary>
        public SubdirectoryOrganization SubDirOrg { get; set; }

        /// <summary>
        /// Auto delete files if free space gets bellow a certain level
        /// </summary>
        public bool AutoCleanup { get; set; }

        /// <summary>
        /// Auto delete files if free space gets bellow a certain level or a quota is reached
        /// </summary>
        public CleanupModeEnum CleanupMode { get; set; }

        /// <summary>
        /// The minimum freespace level in mega bytes to reach for automatic background file deletion (up to version 9.1.3)
        /// </summary>
        public int MinFreespace { get; set; }

        /// <summary>
        /// The quota in megabytes; the maximum of the sum of all files in this folder
        /// </summary>
        public int Quota { get; set; }

        /// <summary>
        /// If automatic file cleanup, don't delete the newest files
        /// </summary>
        public bool KeepMinFiles { get; set; }

        /// <summary>
        /// If KeepMinFiles is selected, the minimum number of files to keep
        /// </summary>
        public int MinFiles { get; set; }

        /// <summary>
        /// If automatic file cleanup, maximum allowed number of total files or <= 0 to specify no limit
        /// </summary>
        public int MaxFiles { get; set; }

        /// <summary>
        /// The command to run when a file is closed; e.g. some conversion or copy or so. May be empty!
        /// </summary>
        public string PostProcCmd { get; set; }

        public string PostProcUser { get; set; }

        public string PostProcPass { get; set; }

        public bool TrimAll { get; set; }

        private string oldTechnoFileName = null;

        private ArrayList oldInfoFields;

        /// <summary>
        /// When the recording starts and this option and Use TechnoFileName is set, write the techno file name once at the start of the file.
        /// </summary>
        public bool TechnoFileNameAtStart { get; set; }

        /// <summary>
        /// If there is more than one techno filename for all configs, then set it only once.
        /// This config is dummy and only used in the local configuration.
        /// </summary>
        public bool ReuseTechnoFileName { get; set; }

        /// <summary>
        /// If UseTechnoFileName is set, the name of the signal providing the string
        /// - formerly a detailed conversion instructions, may be empty if not set
        /// </summary>
        public SignalId TechnoFileName { get; set; }

        /// <summary>
        /// The list of technostrings to choose from
        /// - formerly a detailed conversion instructions, may be empty if not set
        /// </summary>
        public System.Collections.Generic.List<SignalId> InfoFields { get; set; }

        /// <summary>
        /// When the recording starts and this option and Use InfoField(s), write the info field/fields once at the start of the file.
        /// </summary>
        public bool InfoFieldsAtStart { get; set; }

        /// <summary>
        /// If there is more than one info field and filed content for all configs, then set it only once.
        /// This config is dummy and only used in the local configuration.
        /// </summary>
        public bool ReuseInfoFields { get; set; }

        /// <summary>
        /// Replace colons with other signs, so the resulting name is usable as a file name
        /// </summary>
        public bool ReplaceColon { get; set; }

        /// <summary>
        /// The colon replacement text
        /// </summary>
        public string ReplaceTextColon { get; set; }

        /// <summary>
        /// Replace point with other signs
        /// </summary>
        public bool ReplacePoint { get; set; }

        /// <summary>
        /// The point replacement text
        /// </summary>
        public string ReplaceTextPoint { get; set; }

        public int CurrentFileIndex { get; set; }

        /// <summary>
        /// Used for accessing network path. a local path -> login name as "", network path ->login name format DOMAIN\User
        /// </summary>
        public string DriveUserName { get; set; }

        /// <summary>
        /// Used for accessing network path. a local path -> password as "", network path -> network pass
        /// </summary>
        public string DrivePassword { get; set; }

        /// <summary>
        /// The setting defining how filenames are defined
        /// </summary>
        public FileNamingEnum FileNaming { get; set; }


        /// <summary>
        /// The five Add* properties each toggle one flag of FileNaming, leaving the other flags
        /// unchanged; several can be set at once.
        /// </summary>
        public bool AddBase
        {
            get
            {
                // Tests the whole flag pattern, so this is true only if every bit of
                // FileNamingEnum.Base is set.
                return (FileNaming & FileNamingEnum.Base) == FileNamingEnum.Base;
            }
            set
            {
                if (value)
                {
                    FileNaming |= FileNamingEnum.Base;
                }
                else
                {
                    FileNaming &= ~FileNamingEnum.Base;
                }
            }
        }

        public bool AddIndex
        {
            get
            {
                return (FileNaming & FileNamingEnum.Index) == FileNamingEnum.Index;
            }
            set
            {
                if (value)
                {
                    FileNaming |= FileNamingEnum.Index;
                }
                else
                {
                    FileNaming &= ~FileNamingEnum.Index;
                }
            }
        }

        public bool AddTechno
        {
            get
            {
                return (FileNaming & FileNamingEnum.Techno) == FileNamingEnum.Techno;
            }
            set
            {
                if (value)
                {
                    FileNaming |= FileNamingEnum.Techno;
                }
                else
                {
                    FileNaming &= ~FileNamingEnum.Techno;
                }
            }
        }

        public bool AddDate
        {
            get
            {
                return (FileNaming & FileNamingEnum.Date) == FileNamingEnum.Date;
            }
            set
            {
                if (value)
                {
                    FileNaming |= FileNamingEnum.Date;
                }
                else
                {
                    FileNaming &= ~FileNamingEnum.Date;
                }
            }
        }

        public bool AddTrigger
        {
            get
            {
                return (FileNaming & FileNamingEnum.Trigger) == FileNamingEnum.Trigger;
            }
            set
            {
                if (value)
                {
                    FileNaming |= FileNamingEnum.Trigger;
                }
                else
                {
                    FileNaming &= ~FileNamingEnum.Trigger;
                }
            }
        }

        private TimeSpan startOfDay;
    
        /// <summary>
        /// Moment of day (with resolution up to minutes), when the new cycle should start. Default is 00:00
        /// </summary>
        public TimeSpan StartOfDay
        {
            get
            {
                return startOfDay;
            }
            set
            {
                startOfDay = value;
            }
        }

        /// <summary>
        /// On which day should the week start
        /// </summary>
        public DayOfWeek FirstDayOfWeek { get; set; }

        /// <summary>
        /// what rule defines which week number has the very first week-cycle
        /// </summary>
        public CalendarWeekRule WeekRule { get; set; }

        /// <summary>
        /// Reset file index when calendar cycle restarts
        /// </summary>
        public bool ResetFileIndexOnNewDir { get; set; } 

        /// <summary>
        /// Use the actual system time, even if files are recorded in faster/slower than real time
        /// </summary>
        private bool useSystemTime;

        /// <summary>
        /// Create subdirectories if necessary
        /// </summary>
        public bool SplitSubdirs { get; set; }

        /// <summary>
        /// Use 4-digit years in filenames instead of the usual 2-digits.
        /// This setting is only dummy for technology and needed by server only.
        /// </summary>
        public bool Use4NumberYears { get; set; }

        /// <summary>
        /// Initial target path is taken from BackupDirectory if TRUE, from BaseDirectory if FALSE.
        /// CANNOT be imported/exported to users!
        /// </summary>
        public bool StartOnBackupPath { get; set; }

        /// <summary>
        /// The index argument is not used; every instance starts from the same defaults and a fresh
        /// id.
        /// </summary>
        public ArchiverFileConfiguration(int index)
        {
            InitializeId();

            FileNaming = FileNamingEnum.Default;

            BaseFileName = "pda";
            FileExtension = "dat";

            BaseDirectory = DefaultBaseDir;
            BackupDirectory = DefaultBaseDir;
            MaxFileNumber = 100;
            MaxSubdirs = 31;
            CurrentFileIndex = 0;
            resetFileIndex = false;
            DriveUserName = "";
            DrivePassword = "";

            SubDirOrg = SubdirectoryOrganization.None;

            AutoCleanup = false;
            CleanupMode = CleanupModeEnum.Quota;
            MinFreespace = 100; //MB
            Quota = 1000;// MB
            KeepMinFiles = false; 
            MinFiles = 100;
            MaxFiles = 1000;

            PostProcCmd = "";
            PostProcUser = "";
            PostProcPass = "";
            TrimAll = false;

            oldTechnoFileName = null;
            TechnoFileName = SignalId.Unassigned;
            TechnoFileNameAtStart = true;
            ReuseTechnoFileName = false;

            InfoFields = new List<SignalId>();
            InfoFieldsAtStart = true;
            ReuseInfoFields = false;

            ReplaceColon = true;
            ReplaceTextColon = "_";
            ReplacePoint = false;
            ReplaceTextPoint = "_";
            useSystemTime = false;

            ResetFileIndexOnNewDir = false;

            SplitSubdirs = false;

            Use4NumberYears = false;

            StartOnBackupPath = false;

            startOfDay = TimeSpan.FromMinutes(0);
            // The week start follows the culture of the constructing thread, so two instances
            // built on differently configured threads can default to different days.
            FirstDayOfWeek = Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            WeekRule = CalendarWeekRule.FirstFourDayWeek;
        }

       

        //in case the files remain at the same place and have the same name, but startTime and EndTime changes, we don't need to reallocate anything
        public bool IsSame(ArchiverFileConfiguration fileConfig)
        {
            // Every property that affects file placement or naming is compared; StartOnBackupPath
            // is left out, so toggling it alone keeps two configurations equal.
            if (BaseFileName != fileConfig.BaseFileName) return false;
            if (FileExtension != fileConfig.FileExtension) return false;
            if (BaseDirectory != fileConfig.BaseDirectory) return false;
            if (BackupDirectory != fileConfig.BackupDirectory) return false;
            if (MaxFileNumber != fileConfig.MaxFileNumber) return false;
            if (MaxSubdirs != fileConfig.MaxSubdirs) return false;
            if (SubDirOrg != fileConfig.SubDirOrg) return false;
            if (AutoCleanup != fileConfig.AutoCleanup) return false;
            if (CleanupMode != fileConfig.CleanupMode) return false;
            if (MinFreespace != fileConfig.MinFreespace) return false;
            if (MinFiles != fileConfig.MinFiles) return false;
            if (Quota != fileConfig.Quota) return false;
            if (KeepMinFiles != fileConfig.KeepMinFiles) return false;
            if (MinFiles != fileConfig.MinFiles) return false;
            if (MaxFiles != fileConfig.MaxFiles) return false;
            if (PostProcCmd != fileConfig.PostProcCmd) return false;
            if (PostProcUser != fileConfig.PostProcUser) return false;
            if (PostProcPass != fileConfig.PostProcPass) return false;
            if (TrimAll != fileConfig.TrimAll) return false;
            if (FileNaming != fileConfig.FileNaming) return false;
            if (TechnoFileName != fileConfig.TechnoFileName) return false;
            if (TechnoFileNameAtStart != fileConfig.TechnoFileNameAtStart) return false;
            if (ReuseTechnoFileName != fileConfig.ReuseTechnoFileName) return false;
            if (InfoFieldsAtStart != fileConfig.InfoFieldsAtStart) return false;
            if (ReuseInfoFields != fileConfig.ReuseInfoFields) return false;
            // Info fields are compared by count and then position by position, so the same signals
            // in a different order count as a change.
            if (InfoFields.Count != fileConfig.InfoFields.Count) return false;
            for (int i = 0; i < InfoFields.Count; i++) if (InfoFields[i] != fileConfig.InfoFields[i]) return false;
            if (ReplaceColon != fileConfig.ReplaceColon) return false;
            if (ReplaceTextColon != fileConfig.ReplaceTextColon) return false;
            if (ReplacePoint != fileConfig.ReplacePoint) return false;
            if (ReplaceTextPoint != fileConfig.ReplaceTextPoint) return false;
            // The file index takes part in the comparison only when either side has a pending
            // reset; otherwise a different running counter does not make the configurations
            // differ.
            if (resetFileIndex || fileConfig.resetFileIndex)
                if (CurrentFileIndex != fileConfig.CurrentFileIndex) return false;
            if (DriveUserName != fileConfig.DriveUserName) return false;
            if (DrivePassword != fileConfig.DrivePassword) return false;
            if (startOfDay != fileConfig.startOfDay) return false;
            if (FirstDayOfWeek != fileConfig.FirstDayOfWeek) return false;
            if (WeekRule != fileConfig.WeekRule) return false;
            if (ResetFileIndexOnNewDir != fileConfig.ResetFileIndexOnNewDir) return false;
            if (SplitSubdirs != fileConfig.SplitSubdirs) return false;
            if (Use4NumberYears != fileConfig.Use4NumberYears) return false;
            //no check for StartOnBackupPath - MISS 7617

            return true;
        }

        /// <summary>
        /// appends the path to the current base directory and sets the backup directory to the same value
        /// </summary>
        /// <param name="path"></param>
        public void AppendPathToDefaultBaseDir(string path)
        {
            // Path.Combine joins onto DefaultBaseDir; if path is rooted, the result is path itself
            // and the default directory is dropped.
            BaseDirectory = Path.Combine(DefaultBaseDir, path);
            BackupDirectory = BaseDirectory;
        }

        /// <summary>
        /// Builds the element in a temporary document and then writes it out, so the writer
        /// receives the same content as the XmlElement overload.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut, string nodeName, bool bFull, FileConfigModeEnum mode = FileConfigModeEnum.Full)
        {
            var doc = new XmlDocument();
            var node = doc.CreateElement(nodeName);
            SaveToXml(node, bFull, mode);
            node.WriteTo(xmlOut);
        }

        public void SaveToXml(XmlElement parent, bool bFull, FileConfigModeEnum mode = FileConfigModeEnum.Full)
        {
            // The id is written in every mode because it is the registry value name under which
            // the running file index is kept.
            XmlHelper.AddElement(parent, "FileConfigId", id);

            // Trigger mode writes only naming and index data, Server mode only location, calendar
            // and credentials, and Full writes both plus the cleanup, post-processing and
            // info-field settings.
            if (mode == FileConfigModeEnum.Full
                || mode == FileConfigModeEnum.Trigger)
            {
                XmlHelper.AddElement(parent, "BaseFileName", BaseFileName);

                XmlHelper.AddElement(parent, "MaxFileNumber", MaxFileNumber);

                XmlHelper.AddElement(parent, "CurrentFileIndex", CurrentFileIndex);

                // The pending-reset flag is written only in a full save, so a partial export does
                // not carry a reset request.
                if (bFull)
                    XmlHelper.AddElement(parent, "ResetFileIndex", resetFileIndex);

                XmlHelper.AddElement(parent, "FileNaming", (int)FileNaming);

                XmlHelper.AddElement(parent, "ReuseTechnoFileName", ReuseTechnoFileName);
                XmlHelper.AddElement(parent, "TechnoFileNameId", TechnoFileName);

                XmlHelper.AddElement(parent, "TrimAll", TrimAll);

                XmlHelper.AddElement(parent, "FileExtension", FileExtension);
            }

            if (mode == FileConfigModeEnum.Full
                || mode == FileConfigModeEnum.Server)
            {
                XmlHelper.AddElement(parent, "BaseDirectory", BaseDirectory);
                XmlHelper.AddElementCryptedUser(parent, "DriveUserName", DriveUserName);//comp key changed 8.1.6
                XmlHelper.AddElementCrypted(parent, "DrivePassword", DrivePassword);//comp key changed 8.1.6
                XmlHelper.AddElement(parent, "BackupDirectory", BackupDirectory);

                XmlHelper.AddElement(parent, "MaxSubDirs", MaxSubdirs);

                XmlHelper.AddElement(parent, "SubDirOrganization", (int)SubDirOrg);

                XmlHelper.AddElement(parent, "StartOfDay", startOfDay.TotalMinutes);
                XmlHelper.AddElement(parent, "FirstDayOfWeek", (int)FirstDayOfWeek);
                XmlHelper.AddElement(parent, "WeekRule", (int)WeekRule);

                XmlHelper.AddElement(parent, "SplitSubdirs", SplitSubdirs);

                XmlHelper.AddElement(parent, "ResetFileIndexOnNewDir", ResetFileIndexOnNewDir);

                XmlHelper.AddElement(parent, "Use4NumberYears", Use4NumberYears);
            }

            if (mode == FileConfigModeEnum.Full)
            {
                XmlHelper.AddElement(parent, "MinimumFreeSpace", MinFreespace);
                XmlHelper.AddElement(parent, "KeepMinimumFiles", KeepMinFiles);
                XmlHelper.AddElement(parent, "MinimumNumberOfFiles", MinFiles);

                // Post-processing credentials are written only together with a non-empty command.
                if (!string.IsNullOrEmpty(PostProcCmd))
                {
                    XmlHelper.AddElement(parent, "PostProcessingCommand", PostProcCmd);
                    XmlHelper.AddElementCryptedUser(parent, "PostProcessingUser", PostProcUser); //comp key changed 8.1.6
                    XmlHelper.AddElementCrypted(parent, "PostProcessingPass", PostProcPass);//comp key changed 8.1.6
                }

                XmlHelper.AddElement(parent, "TechnoFileNameAtStart", TechnoFileNameAtStart);

                XmlHelper.AddElement(parent, "InfoFieldsAtStart", InfoFieldsAtStart);
                XmlHelper.AddElement(parent, "ReuseInfoFields", ReuseInfoFields);
                XmlHelper.AddElement(parent, "InfoFieldIds", InfoFields);

                XmlHelper.AddElement(parent, "ReplaceColon", ReplaceColon);
                XmlHelper.AddElement(parent, "ReplaceTextColon", ReplaceTextColon);

                XmlHelper.AddElement(parent, "ReplacePoint", ReplacePoint);
                XmlHelper.AddElement(parent, "ReplaceTextPoint", ReplaceTextPoint);

                XmlHelper.AddElement(parent, "UseSystemTime", useSystemTime ? "1" : "0");

                XmlHelper.AddElement(parent, "MaxFiles", MaxFiles);
                XmlHelper.AddElement(parent, "Quota", Quota);
                XmlHelper.AddElement(parent, "AutoCleanup", AutoCleanup);
                XmlHelper.AddElement(parent, "CleanupMode", (int)CleanupMode);
            }
        }

        /// <summary>
        /// Load a file configuration from XML data.
        /// </summary>
        /// <param name="fileNode">source XML node containing the data</param>
        public void LoadFromXml(XmlNode fileNode, int version, FileConfigModeEnum mode = FileConfigModeEnum.Full)
        {
            // A missing or empty id gets a new one, which also means a new registry value and a
            // file index that starts from the current value.
            id = XmlHelper.LoadElementString(fileNode, "FileConfigId", id);
            if (string.IsNullOrEmpty(id))
                InitializeId();

            if (mode == FileConfigModeEnum.Full
                || mode == FileConfigModeEnum.Trigger)
            {
                BaseFileName = XmlHelper.LoadElementString(fileNode, "BaseFileName", BaseFileName);

                MaxFileNumber = XmlHelper.LoadElementInt(fileNode, "MaxFileNumber", MaxFileNumber);

                // Each version check reads only elements that exist from that format version on;
                // older files keep the current value of the property.
                if (version > 1) // new in version 2
                {
                    CurrentFileIndex = XmlHelper.LoadElementInt(fileNode, "CurrentFileIndex", CurrentFileIndex);
                    resetFileIndex = XmlHelper.LoadElementBool(fileNode, "ResetFileIndex", false);
                }

                if (version > 9)
                {
                    FileNaming = (FileNamingEnum)XmlHelper.LoadElementInt(fileNode, "FileNaming", (int)FileNaming);
                }
                else
                {
                    // Before version 10 the naming came from separate booleans; they are applied
                    // in order, so UseTimeAsName replaces Techno and TimePart then adds Date to
                    // whatever remains.
                    FileNaming = FileNamingEnum.Default;

                    if (XmlHelper.LoadElementBool(fileNode, "UseTechnoFileName", AddTechno))
                        FileNaming = FileNamingEnum.Techno;
                    if (version > 8 && XmlHelper.LoadElementBool(fileNode, "UseTimeAsName", false))
                        FileNaming = FileNamingEnum.Date;
                    if (version > 4 && (XmlHelper.LoadElementBool(fileNode, "TimePart", AddDate)))
                        AddDate = true;
                }

                ReuseTechnoFileName = XmlHelper.LoadElementBool(fileNode, "ReuseTechnoFileName", ReuseTechnoFileName);
                if (version > 19)
                {
                    TechnoFileName = XmlHelper.LoadElementSignalId(fileNode, "TechnoFileNameId", TechnoFileName);
                }
                else
                {
                    //version 19 and below contained filter info as they were known then
                    oldTechnoFileName = XmlHelper.LoadElementString(fileNode, "TechnoFileName", null);
                }

                //obsolete. maybe still needed for kits that do not use Techno. ignored by archiving, evaluated by PdA.
                TrimAll = XmlHelper.LoadElementBool(fileNode, "TrimAll", TrimAll);

                FileExtension = XmlHelper.LoadElementString(fileNode, "FileExtension", FileExtension);
            }

            if (mode == FileConfigModeEnum.Full
                || mode == FileConfigModeEnum.Server)
            {
                BaseDirectory = XmlHelper.LoadElementString(fileNode, "BaseDirectory", BaseDirectory);

                if (version > 1) // new in version 2
                {
                    DriveUserName = XmlHelper.LoadElementStringCryptedUser(fileNode, "DriveUserName", DriveUserName);
                    DrivePassword = XmlHelper.LoadElementStringCrypted(fileNode, "DrivePassword", DrivePassword);
                }

                BackupDirectory = XmlHelper.LoadElementString(fileNode, "BackupDirectory", BackupDirectory);

                MaxSubdirs = XmlHelper.LoadElementInt(fileNode, "MaxSubDirs", MaxSubdirs);

                if (version < 7)//converting 
                {
                    string dummy = XmlHelper.LoadElementString(fileNode, "SubDirOrganization", SubDirOrg.ToString());
                    // Files before version 7 stored the enum by name; Enum.Parse throws if the
                    // stored name does not match a member.
                    SubDirOrg = (SubdirectoryOrganization)Enum.Parse(typeof(SubdirectoryOrganization), dummy);
                }
                else
                    SubDirOrg = (SubdirectoryOrganization)XmlHelper.LoadElementInt(fileNode, "SubDirOrganization", (int)SubDirOrg);

                if (version > 7) // new in version 8
                {
                    // Stored as total minutes; for example 390 becomes 06:30. A missing element
                    // means midnight, not the current value.
                    startOfDay = TimeSpan.FromMinutes(XmlHelper.LoadElementDouble(fileNode, "StartOfDay", 0));
                    FirstDayOfWeek = (DayOfWeek)XmlHelper.LoadElementInt(fileNode, "FirstDayOfWeek", (int)FirstDayOfWeek);
                    WeekRule = (CalendarWeekRule)XmlHelper.LoadElementInt(fileNode, "WeekRule", (int)WeekRule);
                }

                if (version > 9) // new in version 10
                {
                    SplitSubdirs = XmlHelper.LoadElementBool(fileNode, "SplitSubdirs", SplitSubdirs);

                    ResetFileIndexOnNewDir = XmlHelper.LoadElementBool(fileNode, "ResetFileIndexOnNewDir", ResetFileIndexOnNewDir);
                }

                Use4NumberYears = XmlHelper.LoadElementBool(fileNode, "Use4NumberYears", Use4NumberYears);
            }

            if (mode == FileConfigModeEnum.Full)
            {
                MinFreespace = XmlHelper.LoadElementInt(fileNode, "MinimumFreeSpace", MinFreespace);
                KeepMinFiles = XmlHelper.LoadElementBool(fileNode, "KeepMinimumFiles", KeepMinFiles);
                MinFiles = XmlHelper.LoadElementInt(fileNode, "MinimumNumberOfFiles", MinFiles);
                PostProcCmd = XmlHelper.LoadElementString(fileNode, "PostProcessingCommand", PostProcCmd);
                PostProcUser = XmlHelper.LoadElementStringCryptedUser(fileNode, "PostProcessingUser", PostProcUser); //comp key changed 8.1.6
                PostProcPass = XmlHelper.LoadElementStringCrypted(fileNode, "PostProcessingPass", PostProcPass);//comp key changed 8.1.6

                TechnoFileNameAtStart = XmlHelper.LoadElementBool(fileNode, "TechnoFileNameAtStart", TechnoFileNameAtStart);

                InfoFieldsAtStart = XmlHelper.LoadElementBool(fileNode, "InfoFieldsAtStart", InfoFieldsAtStart);
                ReuseInfoFields = XmlHelper.LoadElementBool(fileNode, "ReuseInfoFields", ReuseInfoFields);
                if (version > 19)
                {
                    // From version 20 on the list is replaced entirely by the loaded one and any
                    // pending old list is dropped.
                    InfoFields = XmlHelper.LoadElementSignalIdList(fileNode, "InfoFieldIds");
                    oldInfoFields = null;
                }
                else
                {
                    //version 19 contained filter info as they were known then
                    XmlNode overriddenNode = fileNode["InfoFields"];
                    // With no old InfoFields element, oldInfoFields keeps whatever it held before
                    // and InfoFields stays unchanged.
                    if (overriddenNode != null)
                    {
                        oldInfoFields = new ArrayList();
                        foreach (XmlNode signalNode in overriddenNode.ChildNodes)
                            oldInfoFields.Add(signalNode.InnerText);
                    }
                }

                if (version > 20) // new in version 21
                {
                    ReplaceColon = XmlHelper.LoadElementBool(fileNode, "ReplaceColon", ReplaceColon);
                    ReplaceTextColon = XmlHelper.LoadElementString(fileNode, "ReplaceTextColon", ReplaceTextColon);
                    ReplacePoint = XmlHelper.LoadElementBool(fileNode, "ReplacePoint", ReplacePoint);
                    ReplaceTextPoint = XmlHelper.LoadElementString(fileNode, "ReplaceTextPoint", ReplaceTextPoint);
                }
                else
                {
                    // Files before version 21 have no replacement settings, so the constructor
                    // defaults are restored instead of keeping the current values.
                    ReplaceColon = true;
                    ReplaceTextColon = "_";
                    ReplacePoint = false;
                    ReplaceTextPoint = "_";
                }

                if (version > 5) // new in version 6
                    useSystemTime = XmlHelper.LoadElementBool(fileNode, "UseSystemTime", useSystemTime);

                Quota = XmlHelper.LoadElementInt(fileNode, "Quota", Quota);
                AutoCleanup = XmlHelper.LoadElementBool(fileNode, "AutoCleanup", AutoCleanup);

                if (version > 9)
                {
                    CleanupMode = (CleanupModeEnum)XmlHelper.LoadElementInt(fileNode, "CleanupMode", (int)CleanupMode);
                    MaxFiles = XmlHelper.LoadElementInt(fileNode, "MaxFiles", MaxFiles);
                }
                else
                {
                    // Old files without UseDiskQuota fall back to quota mode.
                    CleanupMode = XmlHelper.LoadElementBool(fileNode, "UseDiskQuota", true) ? CleanupModeEnum.Quota : CleanupModeEnum.Freespace;
                }
            }
        }

        /// <summary>
        /// conversion for technostrings
        /// conversion function needs to preserve order and return the same number of strings
        /// </summary>
        /// <param name="convert">conversion function</param>
        public void ConvertTechnostrings(IoConfiguration.ConvertTechnostringFunc convert)
        {
            if (oldInfoFields != null && oldInfoFields.Count > 0)
            {
                InfoFields = convert(oldInfoFields.Cast<string>(), true);
                oldInfoFields = null;
            }
            if (!string.IsNullOrEmpty(oldTechnoFileName))
            {
                // A single string is converted, so only the first result is used.
                TechnoFileName = convert(oldTechnoFileName.ToEnumerable(), false)[0];
                oldTechnoFileName = null;
            }
        }

        public void InitializeId()
        {
            // Thirty-two uppercase hex digits without dashes, used as the registry value name.
            id = Guid.NewGuid().ToString("N").ToUpper();
        }

        /// <summary>
        /// A pending request to discard the stored index; LoadFileIndexFromRegistry consumes it
        /// once.
        /// </summary>
        public bool resetFileIndex;
        /// <summary>
        /// Save current index to registry
        /// </summary>
        public void SaveFileIndexToRegistry()
        {
            try
            {
                using (RegistryKey key = RegistryEx.LocalMachine32.CreateSubKey(FileIndexKeyName))
                {
                    if (key != null)
                    {
                        // Stored as a DWORD under the 32-bit view of HKLM; write failures are only
                        // logged, so the index may silently not persist.
                        key.SetValue(id, CurrentFileIndex, RegistryValueKind.DWord);
                    }
                }
            }
            catch (Exception ex)
            {
                garroVik.DebugFormat("Failed to write file index to registry: " + ex.Message);
            }
        }

        public void LoadFileIndexFromRegistry()
        {
            // On a pending reset the in-memory index overwrites the registry instead of being read
            // from it, and the flag is cleared so the next load reads normally.
            if (resetFileIndex)
            {
                resetFileIndex = false;
                SaveFileIndexToRegistry();
                return;
            }

            try
            {
                using (RegistryKey key = RegistryEx.LocalMachine32.OpenSubKey(FileIndexKeyName))
                {
                    if (key == null)
                        return;

                    // A missing value returns the current index; a value that is not a DWORD is
                    // ignored, and negative values are clamped to 0.
                    Object o = key.GetValue(id, CurrentFileIndex);
                    if (o is int value)
                    {
                        CurrentFileIndex = Math.Max(0, value);
                    }
                }
            }
            catch (Exception)
            {
                //ignore
            }
        }
    }
}
