/*
 * Holds the data for backup and restore jobs. BackupInfo describes one backup: its store,
 * location, time ranges and origin store configuration. BackupRestoreTask pairs backups with
 * destination store configurations by index, BackupRestoreOptions carries the job switches, and
 * BackupAttachment ties one backup to a destination name. All four are data-contract types, and
 * BackupInfo and BackupAttachment also round-trip through XML with matching LoadFromXml and
 * SaveToXml pairs, where outerTag decides whether a wrapping element is written or expected.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;

namespace qualelia.HD.Common
{
    [DataContract]
    public class BackupInfo
    {
        [DataMember]
        public UncPath Path;
        [DataMember]
        public string StoreName;
        [DataMember]
        public HdStoreType StoreType;
        [DataMember]
        public TimeRangeUtc Range;
        /// <summary>
        /// RangeRaw is kept apart from Range and travels in XML under RawStart and RawStop.
        /// </summary>
        [DataMember]
        public TimeRangeUtc RangeRaw;
        [DataMember]
        public HdStoreConfig OriginConfig;
        /// <summary>
        /// Size and SignalCount travel only through the data contract; the XML methods neither
        /// write nor read them, so they stay 0 after LoadFromXml.
        /// </summary>
        [DataMember]
        public long Size;
        [DataMember]
        public int SignalCount;

        /// <summary>
        /// The defaults are an empty name and path, a Time store, invalid ranges and an empty Time
        /// origin config, so a loaded object has every field set even when XML elements are
        /// missing.
        /// </summary>
        public BackupInfo()
        {
            StoreName = "";
            Path = new UncPath("");
            StoreType = HdStoreType.Time;
            Range = TimeRangeUtc.Invalid;
            RangeRaw = TimeRangeUtc.Invalid;
            OriginConfig = new HdStoreConfig("", HdStoreType.Time);
            Size = 0;
            SignalCount = 0;
        }

        /// <summary>
        /// Assigns each of the eight fields from this instance, so a field added to the class must
        /// also be added here or Clone drops it.
        /// </summary>
        public BackupInfo Clone()
        {
            var bi = new BackupInfo();
            bi.Path = Path;
            bi.Range = Range;
            bi.RangeRaw = RangeRaw;
            bi.StoreName = StoreName;
            bi.StoreType = StoreType;
            bi.OriginConfig = OriginConfig;
            bi.Size = Size;
            bi.SignalCount = SignalCount;
            return bi;
        }

        //xml funcs

        public static BackupInfo LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            var res = new BackupInfo();
            // With outerTag the method first steps into the child BackupInfo element; without it,
            // xmlIn must already be that element, which is how BackupAttachment calls it.
            if (outerTag) 
                xmlIn = xmlIn["BackupInfo"];
            res.StoreName = XmlHelper.LoadElementString(xmlIn, "Store", "");
            // Type is stored as the enum's integer value, and a missing element gives 0.
            res.StoreType = (HdStoreType)XmlHelper.LoadElementInt(xmlIn, "Type", 0);
            res.Path.Dir = XmlHelper.LoadElementString(xmlIn, "Dir", "");
            // User is read with the legacy crypted helper and written with its counterpart in
            // SaveToXml, so the two calls must change together.
            res.Path.User = XmlHelper.LoadElementStringCryptedLegacy(xmlIn, "User", "");
            res.Path.Pass = XmlHelper.LoadElementString(xmlIn, "Pass", "");
            // Missing Start or Stop elements fall back to the ticks of TimeRangeUtc.Invalid, so an
            // absent range loads back as the invalid range.
            long begin = XmlHelper.LoadElementLong(xmlIn, "Start", TimeRangeUtc.Invalid.StartTicks);
            long end = XmlHelper.LoadElementLong(xmlIn, "Stop", TimeRangeUtc.Invalid.StopTicks);
            res.Range = new TimeRangeUtc(begin, end, true);
            begin = XmlHelper.LoadElementLong(xmlIn, "RawStart", TimeRangeUtc.Invalid.StartTicks);
            end = XmlHelper.LoadElementLong(xmlIn, "RawStop", TimeRangeUtc.Invalid.StopTicks);
            res.RangeRaw = new TimeRangeUtc(begin, end, true);
            // Origin is optional here even though SaveToXml always writes it; when it is absent,
            // the constructor's empty Time config stays.
            XmlElement N = xmlIn["Origin"];
            if (N != null)
                res.OriginConfig = HdStoreConfig.LoadFromXml(N, true, false);
            return res;
        }

        /// <summary>
        /// Writes the same element names that LoadFromXml reads; when outerTag is false, the caller
        /// must already have an element open.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag) 
                xmlOut.WriteStartElement("BackupInfo");
            XmlHelper.AddElement(xmlOut, "Store", StoreName);
            XmlHelper.AddElement(xmlOut, "Type", (int)StoreType);
            XmlHelper.AddElement(xmlOut, "Dir", Path.Dir);
            XmlHelper.AddElementCryptedLegacy(xmlOut, "User", Path.User);
            XmlHelper.AddElement(xmlOut, "Pass", Path.Pass);
            XmlHelper.AddElement(xmlOut, "Start", Range.StartTicks);
            XmlHelper.AddElement(xmlOut, "Stop", Range.StopTicks);
            XmlHelper.AddElement(xmlOut, "RawStart", RangeRaw.StartTicks);
            XmlHelper.AddElement(xmlOut, "RawStop", RangeRaw.StopTicks);
            // The Origin wrapper is opened here, and OriginConfig is saved with the same flags
            // that LoadFromXml passes when it reads the Origin element back.
            xmlOut.WriteStartElement("Origin");
            OriginConfig.SaveToXml(xmlOut, true, false);
            xmlOut.WriteEndElement();
            if (outerTag) xmlOut.WriteEndElement();
        }
    }

    [DataContract]
    public class BackupRestoreTask
    {
        [DataMember]
        public int ActiveIndex;
        [DataMember]
        public List<BackupInfo> Backups;
        [DataMember]
        public List<HdStoreConfig> Destinations;
        [DataMember]
        public BackupRestoreOptions Options;

        public BackupRestoreTask()
        {
            // -1 means no backup is active yet.
            ActiveIndex = -1;
            Backups = new List<BackupInfo>();
            Options = new BackupRestoreOptions();
            Destinations = new List<HdStoreConfig>();
        }

        /// <summary>
        /// Backups and Destinations pair by index, so only the shorter list's length is usable; for
        /// example, 3 backups and 2 destinations give 2.
        /// </summary>
        public int Count => Math.Min(Backups.Count, Destinations.Count);
    }

    [DataContract]
    public class BackupRestoreOptions
    {
        [DataMember]
        public bool CreateDestinations;
        [DataMember]
        public bool VerifyInput;
        [DataMember]
        public bool SkipErrors;
        [DataMember]
        public bool WorkingCopy;
        [DataMember]
        public UncPath WorkingCopyPath;
        [DataMember]
        public bool UseWorkingCopyPath;

        public BackupRestoreOptions()
        {
            CreateDestinations = false;
            VerifyInput = false;
            SkipErrors = false;
            // WorkingCopy is the only switch that is on by default.
            WorkingCopy = true;
            UseWorkingCopyPath = false;
            WorkingCopyPath = new UncPath(""); //empty, ie. not used when WorkingCopy or UseWorkingCopyPath is false
        }
    }

    [DataContract]
    public class BackupAttachment
    {
        [DataMember]
        public BackupInfo Backup;
        [DataMember]
        public string Destination;
        [DataMember]
        public bool DestinationEnabled;

        /// <summary>
        /// Used by LoadFromXml, which fills the fields afterwards.
        /// </summary>
        private BackupAttachment()
        {
            Destination = "";
            Backup = new BackupInfo();
            DestinationEnabled = false;
        }

        /// <summary>
        /// Keeps only the destination's name and enabled flag, not the config object itself.
        /// </summary>
        public BackupAttachment(BackupInfo backup, HdStoreConfig cfgDest)
        {
            Backup = backup;
            Destination = cfgDest.Name;
            DestinationEnabled = cfgDest.Enabled;
        }

        //xml funcs

        public static BackupAttachment LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            var res = new BackupAttachment();
            if (outerTag) 
                xmlIn = xmlIn["Attachment"]; 
            // The backup's elements sit directly inside the Attachment element next to
            // Destination, so BackupInfo is loaded without its own wrapper; DestinationEnabled is
            // not read and stays false.
            res.Backup = BackupInfo.LoadFromXml(xmlIn, false);
            res.Destination = XmlHelper.LoadElementString(xmlIn, "Destination", "");
            return res;
        }

        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag) 
                xmlOut.WriteStartElement("Attachment");
            // Written without a BackupInfo wrapper to match LoadFromXml; DestinationEnabled is not
            // written.
            Backup.SaveToXml(xmlOut, false);
            XmlHelper.AddElement(xmlOut, "Destination", Destination);
            if (outerTag) 
                xmlOut.WriteEndElement();
        }
    }
}
