using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.Utility;
using qualelia.Logging;
using qualelia.SqlDialect;
using System.Xml;
using qualelia.HD.Common;
using XmlHelper = qualelia.Utility.XmlHelper;

namespace qualelia.Server.Archiver
{
    ///<summary>
    ///This class is used to configure a hd timeperiod resource data file.
    /// </summary>
    public class HDTimePeriodDataConfiguration
    {
        /// <summary>
        /// Defaults are the values a load keeps for any element missing from the XML, since each
        /// load passes the current value as its fallback.
        /// </summary>
        public HDTimePeriodDataConfiguration()
        {
            InfoFields = new List<HDTimePeriodInfoField>();
            // The id is 32 upper-case hex digits with no dashes; it is also the registry value
            // name for this resource's file index, so it must stay stable once saved.
            id = Guid.NewGuid().ToString("N").ToUpper();
            FileNaming = FileNamingEnum.Default;
            BaseFileName = "pda";
            CurrentFileIndex = 0;
            ResetFileIndex = false;
            TrimAll = false;
            technoFileName = SignalId.Unassigned;
            TechnoFileNameAtStart = true;
        }

        /// <summary>
        /// Gets or sets the base name of all time period files of this resource
        /// </summary>
        public string BaseFileName { get; set; }

        /// <summary>
        /// Hidden ID for use in resource tree
        /// </summary>
        public Guid Id => System.Guid.Parse(id);

        /// <summary>
        /// Gets or sets where to insert the techno string if used into the file name
        /// True = at beginning
        /// False = at end
        /// </summary>
        public bool TechnoFileNameAtStart { get; set; }

        #region Settings for file naming

        /// <summary>
        /// Kept as a string so that the saved and registry form stays exactly as written; Id parses
        /// it on every read and throws if a loaded value is not a valid Guid.
        /// </summary>
        private string id;

        /// <summary>
        /// Gets or sets the compact number of the signal that may be used as technological part of the filename of time period files
        /// </summary>
        public ulong CompactTechnoFileName
        {
            get => technoFileName.CompactNr;
            set => technoFileName = new SignalId(value);
        }
        /// <summary>
        /// Gets or sets the signal id that may be used as technological part of the filename of time period files
        /// </summary>
        public SignalId TechnoFileName
        {
            get => technoFileName;
            set => technoFileName = value;
        }
        private SignalId technoFileName;

        /// <summary>
        /// Gets or sets the index that was last used in filenames
        /// </summary>
        public int CurrentFileIndex { get; set; }
        /// <summary>
        /// Gets or sets whether the file index should be reset to 0 at startup
        /// </summary>
        public bool ResetFileIndex { get; set; }

        /// <summary>
        /// Gets or sets how time period files will be named
        /// </summary>
        public FileNamingEnum FileNaming { get; set; }
        /// <summary>
        /// Gets or sets whether the base name is used as part of the file name
        /// </summary>
        public bool AddBase
        {
            // FileNaming is a flag set; each Add* property reads or toggles one flag and leaves
            // the others untouched.
            get => (FileNaming & FileNamingEnum.Base) == FileNamingEnum.Base;
            set
            {
                // Setting or clearing a flag that is already in that state leaves FileNaming
                // unchanged.
                if (value)
                    FileNaming |= FileNamingEnum.Base;
                else
                    FileNaming &= ~FileNamingEnum.Base;
            }
        }
        /// <summary>
        /// Gets or sets whether the index is used as part of the file name
        /// </summary>
        public bool AddIndex
        {
            get => (FileNaming & FileNamingEnum.Index) == FileNamingEnum.Index;
            set
            {
                if (value)
                    FileNaming |= FileNamingEnum.Index;
                else
                    FileNaming &= ~FileNamingEnum.Index;
            }
        }
        /// <summary>
        /// Gets or sets whether the techno string is used as part of the file name
        /// </summary>
        public bool AddTechno
        {
            get => (FileNaming & FileNamingEnum.Techno) == FileNamingEnum.Techno;
            set
            {
                if (value)
                    FileNaming |= FileNamingEnum.Techno;
                else
                    FileNaming &= ~FileNamingEnum.Techno;
            }
        }
        /// <summary>
        /// Gets or sets whether the date is used as part of the file name
        /// </summary>
        public bool AddDate
        {
            get => (FileNaming & FileNamingEnum.Date) == FileNamingEnum.Date;
            set
            {
                if (value)
                    FileNaming |= FileNamingEnum.Date;
                else
                    FileNaming &= ~FileNamingEnum.Date;
            }
        }
        /// <summary>
        /// Gets or sets whether the trigger is used as part of the file name
        /// </summary>
        public bool AddTrigger
        {
            get => (FileNaming & FileNamingEnum.Trigger) == FileNamingEnum.Trigger;
            set
            {
                if (value)
                    FileNaming |= FileNamingEnum.Trigger;
                else
                    FileNaming &= ~FileNamingEnum.Trigger;
            }
        }

        /// <summary>
        /// Gets or sets whether older tp files should be trimmed when trigger conditions allow
        /// </summary>
        public bool TrimAll { get; set; }


        #endregion

        /// <summary>
        /// Gets the infofields that will be written to the tp file
        /// </summary>
        public List<HDTimePeriodInfoField> InfoFields { get; }

        /// <summary>
        /// Saves this hd tp data configuration into the given stream
        /// </summary>
        public virtual void SaveToXml(XmlWriter xmlOut)
        {
            // The element names written here must match the names read in LoadFromXml; renaming
            // one makes older files fall back to defaults for that field.
            xmlOut.WriteStartElement("TimePeriodDataConfiguration");
            XmlHelper.AddElement(xmlOut, "BaseFileName", BaseFileName);
            XmlHelper.AddElement(xmlOut, "CurrentFileIndex", CurrentFileIndex);
            XmlHelper.AddElement(xmlOut, "Id", id);
            XmlHelper.AddElement(xmlOut, "ResetFileIndex", ResetFileIndex);
            XmlHelper.AddElement(xmlOut, "TechnoFileNameAtStart", TechnoFileNameAtStart);
            XmlHelper.AddElement(xmlOut, "TechnoFileName", technoFileName);
            XmlHelper.AddElementEnum(xmlOut, "FileNaming", FileNaming);
            XmlHelper.AddElement(xmlOut, "TrimAll", TrimAll);

            // Each info field is wrapped in its own TpInfoField element, which LoadFromXml reads
            // back as one child node per field.
            xmlOut.WriteStartElement("InfoFields");
            foreach (HDTimePeriodInfoField infoField in InfoFields)
            {
                xmlOut.WriteStartElement("TpInfoField");
                infoField.SaveToXml(xmlOut);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Loads this hd tp data configuration from the given stream
        /// </summary>
        public virtual void LoadFromXml(ArchiverConfiguration archConfig, XmlNode levelNode, int version = 21)
        {
            // configNode is not null-checked, so a level node without this element makes the first
            // load call get a null node.
            XmlNode configNode = levelNode["TimePeriodDataConfiguration"];
            this.BaseFileName = XmlHelper.LoadElementString(configNode, "BaseFileName", this.BaseFileName);
            this.CurrentFileIndex = XmlHelper.LoadElementInt(configNode, "CurrentFileIndex", this.CurrentFileIndex);
            // Loading the id also changes which registry value LoadFileIndexFromRegistry reads, so
            // load the XML before the registry index.
            this.id = XmlHelper.LoadElementString(configNode, "Id", this.id);
            this.ResetFileIndex = XmlHelper.LoadElementBool(configNode, "ResetFileIndex", this.ResetFileIndex);
            this.TechnoFileNameAtStart = XmlHelper.LoadElementBool(configNode, "TechnoFileNameAtStart", this.TechnoFileNameAtStart);
            this.technoFileName = XmlHelper.LoadElementSignalId(configNode, "TechnoFileName", this.technoFileName);
            this.FileNaming = XmlHelper.LoadElementEnum<FileNamingEnum>(configNode, "FileNaming", this.FileNaming);
            this.TrimAll = XmlHelper.LoadElementBool(configNode, "TrimAll", this.TrimAll);

            // The list is cleared before loading, so fields are replaced, not merged; with no
            // InfoFields element the list ends up empty.
            this.InfoFields.Clear();
            XmlNode listNode = configNode["InfoFields"];
            if (null != listNode)
            {
                // Every child node is taken as an info field, whatever its element name.
                foreach (XmlNode infoNode in listNode.ChildNodes)
                {
                    HDTimePeriodInfoField F = new HDTimePeriodInfoField();
                    F.LoadFromXml(infoNode);
                    this.InfoFields.Add(F);
                }
            }
        }

        /// <summary>
        /// Stores CurrentFileIndex as a DWORD under this resource's id in the 32-bit view of the
        /// local machine hive; a failure is only logged, so the index may not persist.
        /// </summary>
        public void SaveFileIndexToRegistry()
        {
            try
            {
                using (RegistryKey baseKey = RegistryEx.LocalMachine32.CreateSubKey(FileIndexKeyName))
                {
                    baseKey?.SetValue(id, CurrentFileIndex, RegistryValueKind.DWord);
                }
            }
            catch (Exception ex)
            {
                garroVik.DebugFormat("Failed to write file index to registry: " + ex.Message);
            }
        }

        /// <summary>
        /// When ResetFileIndex is set, the flag is cleared and the in-memory index is written to
        /// the registry instead of being read, so the stored value is overwritten.
        /// </summary>
        public void LoadFileIndexFromRegistry()
        {
            if (ResetFileIndex)
            {
                ResetFileIndex = false;
                SaveFileIndexToRegistry();
                return;
            }

            try
            {
                using (RegistryKey baseKey = RegistryEx.LocalMachine32.OpenSubKey(FileIndexKeyName))
                {
                    if (baseKey == null) return;
                    // The current index is the fallback, so a missing value keeps it unchanged.
                    object o = baseKey.GetValue(id, CurrentFileIndex);
                    // Only a DWORD comes back as int; values of any other registry kind are
                    // ignored.
                    if(o is int nr)
                    {
                        // A negative stored value is clamped to 0, for example -5 becomes 0.
                        CurrentFileIndex = Math.Max(0, nr);
                    }
                }
            }
            catch (Exception) { }
        }

        private const string FileIndexKeyName = @"Software\qualelia\qualelia" + "PDA" + @"\DataStorage\TimePeriodIndexes";

        /// <summary>
        /// Compares settings for change detection. The file index only counts when either side has
        /// ResetFileIndex set, because otherwise it advances at runtime and is not a configuration
        /// change.
        /// </summary>
        public bool IsSame(HDTimePeriodDataConfiguration other)
        {
            if (BaseFileName != other.BaseFileName) return false;
            if (id != other.id) return false;
            // other is not null-checked here, unlike the info field comparison.
            if (ResetFileIndex || other.ResetFileIndex)
            {
                if (CurrentFileIndex != other.CurrentFileIndex) return false;
            }
            if (TechnoFileNameAtStart != other.TechnoFileNameAtStart) return false;
            if (TechnoFileName != other.TechnoFileName) return false;
            if (FileNaming != other.FileNaming) return false;
            if (TrimAll != other.TrimAll) return false;
            if (InfoFields.Count != other.InfoFields.Count) return false;
            // Order matters: the same fields in a different order count as different.
            for (int i = 0; i < InfoFields.Count; i++)
            {
                HDTimePeriodInfoField f1 = InfoFields[i];
                HDTimePeriodInfoField f2 = other.InfoFields[i];
                if (!f1.IsSame(f2)) return false;
            }
            return true;
        }
    }
}
