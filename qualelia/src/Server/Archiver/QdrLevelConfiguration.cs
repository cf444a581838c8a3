using qualelia.IoConfiguration;
using qualelia.Utility;
using qualelia.Utility.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// Settings of one QDR archiving level. The MLs hold a back reference to this level, and the
    /// Locked, AsyncFileAccess and ParallelSignalProcessing setters push their value down to every
    /// ML currently in the list, so an ML added after one of these setters has run keeps its own
    /// value until the setter runs again.
    /// </summary>
    public class QdrLevelConfiguration : IArchiverLevelConfiguration
    {
        bool active;
        bool locked;
        bool tempDisabled;

        string _name;

        float minEcLength;

        /// <summary>
        /// A grouping of consecutive ML's (in production stage) cutting the same incoming product-file (EntryCoil).
        /// ML's in next stages have identical current production-file number, but do not cut the EntryCoil.
        /// For instance we can have 6 ML's in a row to form finishing passes 7-12 by assigning them the same main speed signal (6th stand),
        /// but then for instance the 8th ML is subdivided in 4 submeasuring points, nonequally spaced, 
        /// and each one with its own instance of product file, cutting the EntryCoil product file.
        /// </summary>
        protected readonly List<MLConfiguration> mls;

        //Archiving
        string ecBaseDirectory;
        int ecDaysToKeep;
        int ecQuota;
        bool cutOnlyWhenSynchronized;
        float productFileMinLength;

        TimeSpan lineStopTime;
        float maxLengthDiff;
        float jitterWarningLevel;
        float jitterErrorLevel;
        int _maxEntryCoils;
        int _maxEntryCoilsKeepOld;
        bool ignoreJitter;

        bool debugMode;
        int maxNrLogFiles;
        bool asyncFileAccess;
        bool parallelSignalProcessing;
        bool parallelMlProcessing;
        PassNumberingMode passNumberingMode;

        /// <summary>
        ///  A QDR level can be disabled
        /// </summary>
        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        /// <summary>
        ///  A QDR level can be locked
        /// </summary>
        public bool Locked
        {
            get { return locked; }
            set
            {
                locked = value;
                foreach (MLConfiguration ml in mls)
                    ml.Locked = locked;
            }
        }

        /// <summary>
        ///  The name of the level (qualeliaQDR, qualeliaQDR 2)
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// General data
        /// </summary>
        public virtual DataStoreType StoreType
        {
            get { return DataStoreType.Qdr; }
        }

        /// <summary>
        /// A QDR level consists of one or multiple MLs
        /// </summary>
        public List<MLConfiguration> MLs
        {
            get { return mls; }
        }

        /// <summary>
        /// The base directory for the entry coil data. 
        /// This data will be stored in subdirectories per level and per entry coil.
        /// </summary>
        public string ECBaseDirectory
        {
            get { return ecBaseDirectory; }
            set { ecBaseDirectory = value; }
        }

        /// <summary>
        /// The number of days to keep the entry coil data available to the user ( no removal of entry coil data when datastore too big. In that case )
        /// New entry coil data wont be stored anymore until space is available.
        /// </summary>
        public int ECDaysToKeep
        {
            get { return ecDaysToKeep; }
            set { ecDaysToKeep = value; }
        }

        /// <summary>
        /// When the data store drops below this level, entry coils in the Data directory will be removed to make space for new entry coils.
        /// </summary>
        public int ECQuota
        {
            get { return ecQuota; }
            set { ecQuota = value; }
        }

        /// <summary>
        /// Temporarily disables a level so no new coils will be processed by it, but incoming coils will be thrown away
        /// </summary>
        public bool TempDisabled
        {
            get { return tempDisabled; }
            set { tempDisabled = value; }
        }

        /// <summary>
        ///  Minimal length of product files. Files shorter than this will be removed.
        /// </summary>
        public float ProductFileMinLength
        {
            get { return productFileMinLength; }
            set { productFileMinLength = value; }
        }

        /// <summary>
        ///  Cutting of product files is only done if exit and entry end are synchronized
        /// </summary>
        public bool CutOnlyWhenSynchronized
        {
            get { return cutOnlyWhenSynchronized; }
            set { cutOnlyWhenSynchronized = value; }
        }

        /// <summary>
        /// Minimum length an entry coil must have to save an entry file for it.
        /// </summary>
        public float MinEcLength
        {
            get { return minEcLength; }
            // Clamped to at least 1, so a value of 0 or a negative value read from XML becomes 1.
            set { minEcLength = Math.Max(1.0f, value); }
        }

        /// <summary>
        ///  When two subsequent length values differ more than this amount, a new ec is created.
        /// </summary>
        public float MaxLengthDiff
        {
            get { return maxLengthDiff; }
            set { maxLengthDiff = Math.Max(1.0f, value); }
        }

        /// <summary>
        /// When the EC speed error is more than this, a warning message will be logged in the archiver logging.
        /// </summary>
        public float JitterWarningLevel
        {
            get { return jitterWarningLevel; }
            // The warning level is clamped to at least 0.1 and the error level to at least 1,
            // independently. Nothing stops the warning level from ending up above the error level.
            set { jitterWarningLevel = Math.Max(0.1f, value); }
        }

        /// <summary>
        /// When the EC speed error is more than this, the EC is cancelled and qualeliaQDR doesnt wait for new coils anymore with the same EC number...
        /// </summary>
        public float JitterErrorLevel
        {
            get { return jitterErrorLevel; }
            set { jitterErrorLevel = Math.Max(1.0f, value); }
        }

        /// <summary>
        /// Ignore jitter on current level or "inherit from global settings".
        /// </summary> 
        public bool IgnoreJitter
        {
            get { return ignoreJitter; }
            set { ignoreJitter = value; }
        }

        /// <summary>
        /// Enable detailed debugging
        /// </summary>
        public bool DebugMode
        {
            get { return debugMode; }
            set { debugMode = value; }
        }

        /// <summary>
        /// Maximum number of logfiles per level.
        /// </summary>
        public int MaxNrLogFiles
        {
            get { return maxNrLogFiles; }
            // Clamped to the range 2..1000. Example: 0 gives 2 and 5000 gives 1000.
            set { maxNrLogFiles = Math.Max(2, Math.Min(1000, value)); }
        }

        /// <summary>
        /// Enable line stop detection
        /// </summary>
        public bool IsLineStopEnabled
        {
            get { return lineStopTime.Ticks > 0; }
            set
            {
                // Enabled/disabled is stored as the sign of lineStopTime, so the wait time is kept
                // while disabled. Example: -50 min reads as disabled, and enabling flips it to +50
                // min. A zero time stays zero and can never be enabled.
                if ((value && lineStopTime.Ticks < 0) || (!value && lineStopTime.Ticks > 0))
                    lineStopTime = lineStopTime.Negate();
            }
        }

        /// <summary>
        /// The Time to wait for next coil start to detect line stop.
        /// </summary>
        public TimeSpan LineStopTime
        {
            get { return lineStopTime; }
            set { lineStopTime = value; }
        }

        /// <summary>
        /// Maximum number of entry coils that can be set pending in MaxEntryCoilsKeepOld QDR mode.
        /// </summary>
        public int MaxEntryCoils
        {
            get { return _maxEntryCoils; }
            set { _maxEntryCoils = value; }
        }

        /// <summary>
        /// Max entry coils that it can be set pending in MaxEntryCoilsKeepOld QDR mode
        /// </summary>
        public int MaxEntryCoilsKeepOld
        {
            get { return _maxEntryCoilsKeepOld; }
            set { _maxEntryCoilsKeepOld = value; }
        }

        /// <summary>
        /// Access files in mass storage asynchronously. 
        /// </summary>
        public bool AsyncFileAccess
        {
            get { return asyncFileAccess; }
            set
            {
                asyncFileAccess = value;
                foreach (var ml in mls)
                    ml.AsyncFileAccess = value;
            }
        }

        /// <summary>
        /// Process signal events parallel. Signal events of multiple MLs are being processed 
        /// in parallel.
        /// </summary>
        public bool ParallelSignalProcessing
        {
            get { return parallelSignalProcessing; }
            set
            {
                parallelSignalProcessing = value;
                foreach (var ml in mls)
                    ml.ParallelProcessing = value;
            }
        }

        /// <summary>
        /// Process different measuring stands parallel. (may cause missed coils)
        /// </summary>
        public bool ParallelMlProcessing
        {
            get { return parallelMlProcessing; }
            set { parallelMlProcessing = value; }
        }


        public PassNumberingMode PassNumberingMode
        {
            get { return passNumberingMode; }
            set { passNumberingMode = value; }
        }

        #region version compatibility
        public bool IsVersionCompatible { get; set; }
        public ArchiverStopPreventionConfig StopPrevention { get; }
        #endregion

        public QdrLevelConfiguration(int index = 0)
        {
            _name = index == 0 ? "qualeliaQDR" : String.Format("qualeliaQDR {0}", index + 1);
            active = true;
            locked = false;
            tempDisabled = false;
            // Assigned directly to the field; the MinEcLength setter would clamp any value below 1
            // up to 1.
            minEcLength = 5.0f;
            ecBaseDirectory = index == 0 ? @"C:\qualelia\QDR\EntryCoils" : String.Format(@"C:\qualelia\QDR{0}\EntryCoils", index + 1);
            ecDaysToKeep = 3;
            ecQuota = 5000;
            cutOnlyWhenSynchronized = true;
            // Assigned to the field directly, so the default of -2 is not clamped here. The
            // ProductFileMinLength setter does not clamp either.
            productFileMinLength = -2;
            // Negative on purpose: line stop detection starts disabled while keeping a 50 minute
            // wait ready for when it is enabled.
            lineStopTime = TimeSpan.FromMinutes(-50);
            mls = new List<MLConfiguration>();
            // A new level starts with two MLs, and only the last one gets a product file, added at
            // the end of its list.
            mls.Add(new MLConfiguration(0, this));
            mls.Add(new MLConfiguration(1, this));
            mls[mls.Count - 1].AddProductFile(true);
            maxLengthDiff = 10.0f;
            jitterWarningLevel = 0.5f;
            jitterErrorLevel = 10.0f;
            _maxEntryCoils = -30;
            _maxEntryCoilsKeepOld = 0;
            debugMode = false;
            maxNrLogFiles = 15;
            IsVersionCompatible = true;
            StopPrevention = new ArchiverStopPreventionConfig();
            // Assigned through the property so the value is also pushed to the MLs created above.
            // This step must stay after the MLs are added.
            ParallelSignalProcessing = true;

            //don't enable new feature by default, it's slower!
            ParallelMlProcessing = false;
        }

        /// <summary>
        /// Save this QDR level configuration to the passed XML writer
        /// </summary>
        /// <param name="xmlOut">Writer to store the configuration to</param>
        /// <param name="bFull">A full configuration is being written, otherwise only the settings are being written</param>
        /// <param name="config">Archiver configuration this level belongs to</param>
        public virtual void SaveToXml(XmlWriter xmlOut, bool bFull, ArchiverConfiguration config)
        {
            // Element order here has to agree with LoadFromXml only for MeasuringLocations,
            // because the other values are looked up by name.
            xmlOut.WriteElementString("Active", active ? "1" : "0");
            xmlOut.WriteElementString("Locked", locked ? "1" : "0");

            xmlOut.WriteStartElement("MeasuringLocations");
            xmlOut.WriteAttributeString("Count", mls.Count.ToString());

            // The bFull flag is also passed as bAddVersionCompat, so VersionCompat attributes are
            // written only in full saves. LoadFromXml reads them back when it checks
            // compatibility.
            foreach (MLConfiguration ml in mls)
                ml.SaveToXml(xmlOut, bFull, config, bFull);
            
            xmlOut.WriteEndElement();

            xmlOut.WriteElementString("ECBaseDirectory", ecBaseDirectory);
            xmlOut.WriteElementString("ECDaysToKeep", ecDaysToKeep.ToString());
            xmlOut.WriteElementString("ECQuota", ecQuota.ToString());
            xmlOut.WriteElementString("CutOnlyWhenSynchronized", cutOnlyWhenSynchronized ? "1" : "0");
            xmlOut.WriteElementString("ProductFileMinLength", productFileMinLength.ToString(XmlHelper.numberFormat));

            xmlOut.WriteElementString("MinEcLength", minEcLength.ToString(XmlHelper.numberFormat));
            xmlOut.WriteElementString("MaxLengthDiff", MaxLengthDiff.ToString(XmlHelper.numberFormat));
            xmlOut.WriteElementString("JitterWarningLevel", jitterWarningLevel.ToString(XmlHelper.numberFormat));
            xmlOut.WriteElementString("JitterErrorLevel", jitterErrorLevel.ToString(XmlHelper.numberFormat));
            xmlOut.WriteElementString("MaxEntryCoils", _maxEntryCoils.ToString());
            xmlOut.WriteElementString("MaxEntryCoilsKeepOld", _maxEntryCoilsKeepOld.ToString());
            XmlHelper.AddElement(xmlOut, "IgnoreJitter", ignoreJitter);
            xmlOut.WriteElementString("DebugMode", debugMode ? "1" : "0");
            xmlOut.WriteElementString("MaxNrLogFiles", maxNrLogFiles.ToString());
            // Written as raw ticks, so the sign that holds the line stop enable state is kept in
            // the file.
            xmlOut.WriteElementString("LineStopTime", LineStopTime.Ticks.ToString());
            // Optional elements are written only when they differ from their defaults. This keeps
            // them out of files read by loaders that do not know them.
            if (PassNumberingMode != PassNumberingMode.None)
                XmlHelper.AddElementEnum(xmlOut, "PassNumberingMode", PassNumberingMode);

            StopPrevention.SaveToXml(xmlOut);

            if (AsyncFileAccess)
                XmlHelper.AddElement(xmlOut, "AsyncFileAccess", AsyncFileAccess);

            XmlHelper.AddElement(xmlOut, "ParallelProcessing", ParallelSignalProcessing);
            if (ParallelMlProcessing)
                XmlHelper.AddElement(xmlOut, "ParallelMlProcessing", ParallelMlProcessing);
        }

        /// <summary>
        /// Loads this QDR level configuration from a configuration XML node.
        /// </summary>
        /// <param name="qdrNode">Xml node readen from the configuration file.</param>
        public virtual void LoadFromXml(ArchiverConfiguration archConfig, XmlNode qdrNode, int version = 21, bool bCheckVersionCompatibility = false)
        {
            // Any other node is ignored silently and the current values are kept.
            if (qdrNode.Name != "QdrLevelConfiguration")
                return;

            Active = XmlHelper.LoadElementBool(qdrNode, "Active", Active);
            // The MLs are rebuilt from the file. If the MeasuringLocations element is missing,
            // mlsNode is null.
            MLs.Clear();
            XmlNode mlsNode = qdrNode["MeasuringLocations"];
            for (int i = 0; i < mlsNode.ChildNodes.Count; i++)
            {
                MLConfiguration ml;
                switch (mlsNode.ChildNodes[i].Name)
                {
                    case "MLConfiguration":
                        // Index i counts every child node, unknown ones included, so the ML
                        // indices can have gaps.
                        ml = new MLConfiguration(i, this);
                        break;
                    case "MLOffsetConfiguration":
                        ml = new MLOffsetConfiguration(i, this);
                        break;
                    case "MLPreWelderConfiguration":
                        ml = new MLPreWelderConfiguration(i, this);
                        break;
                    case "MLInspectionLineConfiguration":
                        ml = new MLInspectionLineConfiguration(i, this);
                        break;
                    case "MLInspectionLineCoilerConfiguration":
                        ml = new MLInspectionLineCoilerConfiguration(i, this);
                        break;
                    case "MLReversingConfiguration":
                        ml = new MLReversingConfiguration(i, this);
                        break;
                    case "MLDividingConfiguration":
                        ml = new MLDividingConfiguration(i, this);
                        break;
                    default:
                        // An unknown ML type is skipped. When checking compatibility, the skip
                        // also marks this level and the whole archiver configuration as
                        // incompatible.
                        if (bCheckVersionCompatibility)
                        {
                            IsVersionCompatible = false;
                            archConfig.IsVersionCompatible = false;
                        }
                        ml = null;
                        break;
                }

                if (ml != null)
                {
                    XmlNode mlNode = mlsNode.ChildNodes[i];

                    ml.LoadFromXml(archConfig, mlNode, version, bCheckVersionCompatibility);

                    MLs.Add(ml);

                    if (bCheckVersionCompatibility)
                    {
                        int nCheck = XmlHelper.LoadAttributeInt(mlNode, "VersionCompat", 0);
                        // The file needs a newer feature number than this ML can load, so the ML,
                        // this level and the archiver configuration are all flagged.
                        if (nCheck > ml.GetVersionCompatibilityNumber(true))
                        {
                            ml.IsVersionCompatible = false;
                            IsVersionCompatible = false;
                            archConfig.IsVersionCompatible = false;
                        }
                    }
                }
            }

            // Locked is loaded after the MLs because its setter copies the value to every ML in
            // the list.
            Locked = XmlHelper.LoadElementBool(qdrNode, "Locked", Locked);

            ECBaseDirectory = XmlHelper.LoadElementString(qdrNode, "ECBaseDirectory", ECBaseDirectory);
            ECDaysToKeep = XmlHelper.LoadElementInt(qdrNode, "ECDaysToKeep", ECDaysToKeep);
            ECQuota = XmlHelper.LoadElementInt(qdrNode, "ECQuota", ECQuota);
            // UnitOfLength is stored per level but applies to the whole archiver configuration. If
            // several levels are loaded, the last one wins.
            archConfig.UnitOfLength = XmlHelper.LoadElementString(qdrNode, "UnitOfLength", archConfig.UnitOfLength);
            CutOnlyWhenSynchronized = XmlHelper.LoadElementBool(qdrNode, "CutOnlyWhenSynchronized", CutOnlyWhenSynchronized);

            ProductFileMinLength = (float)XmlHelper.LoadElementDouble(qdrNode, "ProductFileMinLength", ProductFileMinLength);

            MinEcLength = (float)XmlHelper.LoadElementDouble(qdrNode, "MinEcLength", MinEcLength);
            MaxLengthDiff = (float)XmlHelper.LoadElementDouble(qdrNode, "MaxLengthDiff", MaxLengthDiff);
            JitterWarningLevel = (float)XmlHelper.LoadElementDouble(qdrNode, "JitterWarningLevel", JitterWarningLevel);
            JitterErrorLevel = (float)XmlHelper.LoadElementDouble(qdrNode, "JitterErrorLevel", JitterErrorLevel);
            MaxEntryCoils = XmlHelper.LoadElementInt(qdrNode, "MaxEntryCoils", MaxEntryCoils);
            MaxEntryCoilsKeepOld = XmlHelper.LoadElementInt(qdrNode, "MaxEntryCoilsKeepOld", MaxEntryCoilsKeepOld);
            IgnoreJitter = XmlHelper.LoadElementBool(qdrNode, "IgnoreJitter", IgnoreJitter);
            DebugMode = XmlHelper.LoadElementBool(qdrNode, "DebugMode", DebugMode);
            MaxNrLogFiles = XmlHelper.LoadElementInt(qdrNode, "MaxNrLogFiles", MaxNrLogFiles);
            LineStopTime = XmlHelper.LoadElementTimeSpan(qdrNode, "LineStopTime", LineStopTime);
            PassNumberingMode = XmlHelper.LoadElementEnum(qdrNode, "PassNumberingMode", PassNumberingMode);

            // backwards compatibility for cytaRio v3.21 and earlier
            if (version < 19 && MLs.Count > 0)
            {
                MLConfiguration ml = MLs[MLs.Count - 1];
                var shears = ml.AddProductFile(true);
                shears.TriggerSignal = XmlHelper.LoadElementSignalId(qdrNode, "Shear1Signal", SignalId.Unassigned);
                shears.FileConfig.LoadFromXml(qdrNode["FileConfiguration"], version, FileConfigModeEnum.Full);
                shears.FileConfig.ReuseTechnoFileName = true;

                // The EntryProductFilesActive element is read only for versions above 12. The
                // entry file is inserted at the front of the list.
                if (version > 12 && XmlHelper.LoadElementBool(qdrNode, "EntryProductFilesActive", false))
                {
                    var entry = ml.AddProductFile(false);
                    entry.Name = "Entry product file";
                    entry.TriggerSignal = QdrProductFileConfig.TriggerOnEntryCoil;
                    entry.FileConfig.LoadFromXml(qdrNode["EntryProductFileConfiguration"], version, FileConfigModeEnum.Full);
                }
            }

            StopPrevention.LoadFromXml(qdrNode);
            AsyncFileAccess = XmlHelper.LoadElementBool(qdrNode, "AsyncFileAccess", AsyncFileAccess);
            // The default here is false, not the constructor's true, so a file without this
            // element turns parallel signal processing off.
            ParallelSignalProcessing = XmlHelper.LoadElementBool(qdrNode, "ParallelProcessing", false);
            ParallelMlProcessing = XmlHelper.LoadElementBool(qdrNode, "ParallelMlProcessing", ParallelMlProcessing);
        }

        /// <summary>
        /// Converts the generic *names to the specific legacy specific system naming.
        /// Also converts the legacy naming back to the generic names. (convert functions make that possible).
        /// </summary>
        /// <param name="convert">Conversion function</param>
        public void ConvertTechnostrings(ConvertTechnostringFunc convert)
        {
            foreach (MLConfiguration ml in MLs)
                ml.ConvertTechnostrings(convert);
        }
    

        /// <summary>
        /// Returns true when a QDR level's configuration is the same as another one
        /// 
        /// Note that enabled/disabled state and other non-configureable items are not considered here!
        /// </summary>
        /// <param name="level">QDR level to compare with</param>
        /// <returns></returns>
        public virtual bool IsSame(QdrLevelConfiguration level)
        {
            // Name, Active and Locked are compared as well, although the summary above says
            // enabled state is not. MLs are compared in order, so a reordered ML list counts as
            // different.
            if (level == null)
                return false;
            if (Name != level.Name)
                return false;
            if (Active != level.Active)
                return false;
            if (Locked != level.Locked)
                return false;
            if (MinEcLength != level.MinEcLength)
                return false;
            if (ECBaseDirectory != level.ECBaseDirectory)
                return false;
            if (ECDaysToKeep != level.ECDaysToKeep)
                return false;
            if (ECQuota != level.ECQuota)
                return false;
            if (CutOnlyWhenSynchronized != level.CutOnlyWhenSynchronized)
                return false;
            if (ProductFileMinLength != level.ProductFileMinLength)
                return false;

            if (MaxLengthDiff != level.MaxLengthDiff)
                return false;
            if (JitterWarningLevel != level.JitterWarningLevel)
                return false;
            if (JitterErrorLevel != level.JitterErrorLevel)
                return false;
            if (this.MaxEntryCoils != level.MaxEntryCoils)
                return false;
            if (this.MaxEntryCoilsKeepOld != level.MaxEntryCoilsKeepOld)
                return false;
            if (IgnoreJitter != level.IgnoreJitter)
                return false;
            if (DebugMode != level.DebugMode)
                return false;
            if (MaxNrLogFiles != level.MaxNrLogFiles)
                return false;
            if (LineStopTime != level.LineStopTime)
                return false;

            if (AsyncFileAccess != level.AsyncFileAccess)
                return false;

            if (ParallelSignalProcessing != level.ParallelSignalProcessing)
                return false;

            if (ParallelMlProcessing != level.ParallelMlProcessing)
                return false;

            if (PassNumberingMode != level.PassNumberingMode)
                return false;

            if (mls.Count != level.MLs.Count)
                return false;
            for (int i = 0; i < mls.Count; i++)
            {
                MLConfiguration ml = mls[i];
                MLConfiguration mlLevel = level.MLs[i];
                if (!ml.IsSame(mlLevel))
                    return false;
            }

            if (!StopPrevention.IsSame(level.StopPrevention))
                return false;

            return true;
        }

        /// <summary>
        /// So the name shows in the combobox
        /// </summary>
        /// <returns>Name of the level</returns>
        public override string ToString()
        {
            return _name;
        }

        /// <summary>
        /// Generate version compatibility number for the whole level configuration.
        /// </summary>
        /// <returns></returns>
        public virtual int GetVersionCompatibilityNumber(bool bLoading)
        {
            // When loading, this returns the highest feature number this code can read.
            if (bLoading)
                return VersionCompatibility.CreateNumber(8, 12, 0);

            // level specific additions to the feature number
            int nWrite = VersionCompatibility.CreateNumber(7, 0, 1);

            if (StopPrevention.Enabled)
                nWrite = VersionCompatibility.UpdateNumber(nWrite, 7, 1, 0);

            if (ParallelSignalProcessing)
                nWrite = VersionCompatibility.UpdateNumber(nWrite, 7, 3, 1);

            if (ParallelMlProcessing || AsyncFileAccess)
                nWrite = VersionCompatibility.UpdateNumber(nWrite, 8, 3, 0);

            if (PassNumberingMode == PassNumberingMode.RelativeToFirst)
                nWrite = VersionCompatibility.UpdateNumber(nWrite, 8, 12, 0);

            return nWrite;
        }
    }
}
