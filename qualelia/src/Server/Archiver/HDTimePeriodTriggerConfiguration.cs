/*
 * Holds the rules for when a time period file starts and stops: a start and a stop trigger, the
 * time kept before and after them, a maximum record time, a dead time before a new start, how
 * repeated start triggers and overlapping files are handled, and the list of info field links.
 * SaveToXml and LoadFromXml map all this to one TimePeriodTriggerConfiguration element with
 * StartTrigger, StopTrigger and TpIndexes children. Loading keeps current values for missing
 * elements, so the constructor's defaults matter. IsSame compares two instances, and
 * UpdateVersionCompatibilityNumber folds the settings in use into a compatibility number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using qualelia.Utility;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// This class is used to configure the trigger and file creation of a hd timeperiod resource
    /// </summary>
    public class HDTimePeriodTriggerConfiguration
    {
        /// <summary>
        /// Fields are assigned directly here, bypassing the clamping setters, so the defaults 3 and
        /// 2 must already lie inside the setters' ranges.
        /// </summary>
        public HDTimePeriodTriggerConfiguration()
        {
            //General
            tempDisabled = false;

            //time period creation from trigger
            maxRecordTime = TimeSpan.FromMinutes(10);
            preTriggerTime = TimeSpan.FromSeconds(0);
            postTriggerTime = TimeSpan.FromSeconds(0);
            startTriggerDeadTime = TimeSpan.FromSeconds(0);
            unconditionalStop = true;
            startTrigger = new TriggerConfiguration();
            stopTrigger = new TriggerConfiguration();
            // The stop trigger differs from the start trigger only in its type. Everything else
            // keeps TriggerConfiguration's defaults.
            stopTrigger.Type = TriggerType.FallingEdge;

            startTriggerHandlingMode = TriggerHandlingMode.Ignore;
            trackDoubleCloseMode = TrackDoubleCloseMode.Ignore;
            extensionLimit = 3;
            maxOverlappedFiles = 2;

            storeTextValueAtStart = false;
            triggerAtStart = false;
            writeMode = TimePeriodWriteMode.Exclusive;
            infofieldIndexes = new List<HDTimePeriodInfoFieldIndex>();
        }

        #region TimePeriodTrigger
        /// <summary>
        /// Backing fields are protected so derived classes can read them, but writes there skip the
        /// clamping done by the ExtensionLimit and MaxOverlappedFiles setters.
        /// </summary>
        protected TimeSpan maxRecordTime;
        protected TimeSpan preTriggerTime;
        protected TimeSpan postTriggerTime;
        protected TimeSpan startTriggerDeadTime;
        protected bool unconditionalStop;
        
        /// <summary>
        /// Gets or sets the maximum time that will be recorded into a file
        /// (a file may end earlier due to end of the trigger condition)
        /// </summary>
        public TimeSpan MaxRecordTime
        {
            get { return maxRecordTime; }
            set { maxRecordTime = value; }
        }

        /// <summary>
        /// Gets or sets the time prior to the start trigger condition that should be saved into the file
        /// </summary>
        public TimeSpan PreTriggerTime
        {
            get { return preTriggerTime; }
            set { preTriggerTime = value; }
        }

        /// <summary>
        /// Gets or sets the time after the stop trigger condition that should be saved into the file
        /// </summary>
        public TimeSpan PostTriggerTime
        {
            get { return postTriggerTime; }
            set { postTriggerTime = value; }
        }

        /// <summary>
        /// Gets or sets the time between when a file is closed and when a new one can start again
        /// </summary>
        public TimeSpan StartTriggerDeadTime
        {
            get { return startTriggerDeadTime; }
            set { startTriggerDeadTime = value; }
        }

        /// <summary>
        /// Gets or sets whether the stop trigger condition is allowed to stop recording the file before it has fulfilled all requirements to start the file
        /// </summary>
        public bool UnconditionalStop
        {
            get { return unconditionalStop; }
            set { unconditionalStop = value; }
        }

        /// <summary>
        /// Both flags are derived from WriteMode. When WriteMode holds a value other than Exclusive
        /// or Tracked, both return false.
        /// </summary>
        public bool UseExclusiveWriteMode
        {
            get { return writeMode == TimePeriodWriteMode.Exclusive; }
        }

        public bool UseSharedWriteMode
        {
            get { return writeMode == TimePeriodWriteMode.Tracked; }
        }

        public TimePeriodWriteMode WriteMode
        {
            get { return writeMode; }
            set { writeMode = value; }
        }

        /// <summary>
        /// LoadFromXml clears and refills whichever list is assigned here, so a list passed in is
        /// changed in place. A null list makes SaveToXml and LoadFromXml throw.
        /// </summary>
        public List<HDTimePeriodInfoFieldIndex> TpInfoFieldIndexes
        {
            get { return infofieldIndexes; }
            set { infofieldIndexes = value; }
        }

        protected TriggerConfiguration startTrigger;
        public TriggerConfiguration StartTrigger
        {
            get { return startTrigger; }
            set { startTrigger = value; }
        }
        protected TriggerConfiguration stopTrigger;
        public TriggerConfiguration StopTrigger
        {
            get { return stopTrigger; }
            set { stopTrigger = value; }
        }

        protected TriggerHandlingMode startTriggerHandlingMode;
        public TriggerHandlingMode StartTriggerHandlingMode
        {
            get { return startTriggerHandlingMode; }
            set { startTriggerHandlingMode = value; }
        }
        protected TrackDoubleCloseMode trackDoubleCloseMode;
        public TrackDoubleCloseMode TrackDoubleCloseMode
        {
            get { return trackDoubleCloseMode; }
            set { trackDoubleCloseMode = value; }
        }

        protected int extensionLimit;
        public int ExtensionLimit
        {
            get { return extensionLimit; }
            // Only an upper bound is applied: 15 becomes 10, while a negative value is kept as it
            // is.
            set { extensionLimit = Math.Min(value, 10); }
        }

        protected int maxOverlappedFiles;
        public int MaxOverlappedFiles
        {
            get { return maxOverlappedFiles; }
            set 
            {
                // Clamps into 2..500. For example, 1000 becomes 500 and 0 becomes 2. The upper
                // bound must be applied first for the lower bound to win on small values.
                maxOverlappedFiles = Math.Min(value, 500);
                maxOverlappedFiles = Math.Max(2, maxOverlappedFiles);
            }
        }
        #endregion
        #region General

        protected bool tempDisabled;
        /// <summary>
        /// Not written by SaveToXml and not compared by IsSame, so it only lives for the lifetime
        /// of this object.
        /// </summary>
        public virtual bool TempDisabled
        {
            get { return tempDisabled; }
            set { tempDisabled = value; }
        }

        protected bool storeTextValueAtStart;
        public bool StoreTextValueAtStart
        {
            get { return storeTextValueAtStart; }
            set { storeTextValueAtStart = value; }
        }

        protected bool triggerAtStart;
        public bool TriggerAtStart
        {
            get { return triggerAtStart; }
            set { triggerAtStart = value; }
        }

        protected TimePeriodWriteMode writeMode;
        protected List<HDTimePeriodInfoFieldIndex> infofieldIndexes;
        #endregion

        /// <summary>
        /// Some settings sit under a trigger element even though they belong to the whole resource.
        /// StartTrigger holds ReOccurenceHandling, ExtensionLimit, MaxOverlappedFiles and
        /// StartTriggerDeadTime; StopTrigger holds tpMode and TrackDoubleClose. LoadFromXml reads
        /// them back from the same places, so moving one means changing both methods.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("TimePeriodTriggerConfiguration");
            XmlHelper.AddElement(xmlOut, "MaximumTPTime", maxRecordTime);
            XmlHelper.AddElement(xmlOut, "StoreTextValueAtStart", storeTextValueAtStart);
            XmlHelper.AddElement(xmlOut, "TriggerAtStart", triggerAtStart);
            xmlOut.WriteStartElement("StartTrigger");
            XmlHelper.AddElement(xmlOut, "PreTriggerTime", preTriggerTime);
            XmlHelper.AddElement(xmlOut, "TriggerSignal", startTrigger.TriggerSignal);
            XmlHelper.AddElementEnum(xmlOut, "TriggerType", startTrigger.Type);
            XmlHelper.AddElement(xmlOut, "TriggerLevel", startTrigger.Level);
            XmlHelper.AddElementEnum(xmlOut, "ReOccurenceHandling", startTriggerHandlingMode);
            XmlHelper.AddElement(xmlOut, "ExtensionLimit", extensionLimit);
            XmlHelper.AddElement(xmlOut, "MaxOverlappedFiles", maxOverlappedFiles);
            XmlHelper.AddElement(xmlOut, "UsePeriodic", startTrigger.UsePeriodicTrigger);
            XmlHelper.AddElement(xmlOut, "PeriodicPeriod", startTrigger.PeriodicTrigger.PeriodMinutes);
            XmlHelper.AddElement(xmlOut, "PeriodicStartHours", startTrigger.PeriodicTrigger.StartHours);
            XmlHelper.AddElement(xmlOut, "PeriodicStartMinutes", startTrigger.PeriodicTrigger.StartMinutes);
            XmlHelper.AddElement(xmlOut, "StartTriggerDeadTime", startTriggerDeadTime);
            XmlHelper.AddElement(xmlOut, "UseTriggerPool", startTrigger.UseTriggerPool);
            // The trigger pool writes its elements into the open StartTrigger element. LoadFromXml
            // hands the same node back to TriggerPool.LoadFromXml.
            startTrigger.TriggerPool.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
            xmlOut.WriteStartElement("StopTrigger");
            XmlHelper.AddElement(xmlOut, "Unconditional", unconditionalStop);
            XmlHelper.AddElement(xmlOut, "PostTriggerTime", postTriggerTime);
            XmlHelper.AddElement(xmlOut, "TriggerSignal", stopTrigger.TriggerSignal);
            XmlHelper.AddElementEnum(xmlOut, "TriggerType", stopTrigger.Type);
            XmlHelper.AddElement(xmlOut, "TriggerLevel", stopTrigger.Level);
            XmlHelper.AddElement(xmlOut, "UseTechno", stopTrigger.UseTechno);
            XmlHelper.AddElement(xmlOut, "TechnoId", stopTrigger.TechnoId);
            XmlHelper.AddElementEnum(xmlOut, "tpMode", writeMode);
            XmlHelper.AddElementEnum(xmlOut, "TrackDoubleClose", trackDoubleCloseMode);
            XmlHelper.AddElement(xmlOut, "UseTriggerPool", stopTrigger.UseTriggerPool);
            stopTrigger.TriggerPool.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
            xmlOut.WriteStartElement("TpIndexes");
            foreach (var index in infofieldIndexes)
            {
                // Each index gets its own wrapper element because
                // HDTimePeriodInfoFieldIndex.SaveToXml writes only flat children. The loader
                // treats every child of TpIndexes as one index, whatever its name.
                xmlOut.WriteStartElement("TimePeriodInfoFieldIndex");
                index.SaveToXml(xmlOut);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// If the TimePeriodTriggerConfiguration element is missing, the method returns before
        /// changing anything, including the index list.
        /// </summary>
        public void LoadFromXml(ArchiverConfiguration archConfig, XmlNode levelNode, int version = 21)
        {
            XmlNode timePerConfigNode = levelNode["TimePeriodTriggerConfiguration"];
            if (null == timePerConfigNode) return;
            // ExtensionLimit, MaxOverlappedFiles and MaxRecordTime are loaded through their
            // properties, so the clamping setters apply to loaded values. For example,
            // MaxOverlappedFiles 800 in the file loads as 500.
            this.MaxRecordTime = XmlHelper.LoadElementTimeSpan(timePerConfigNode, "MaximumTPTime", this.MaxRecordTime);
            this.storeTextValueAtStart = XmlHelper.LoadElementBool(timePerConfigNode, "StoreTextValueAtStart", this.storeTextValueAtStart);
            this.triggerAtStart = XmlHelper.LoadElementBool(timePerConfigNode, "TriggerAtStart", this.triggerAtStart);
            XmlNode node = timePerConfigNode["StartTrigger"];
            this.PreTriggerTime = XmlHelper.LoadElementTimeSpan(node, "PreTriggerTime", this.PreTriggerTime);
            this.startTrigger.TriggerSignal = XmlHelper.LoadElementSignalId(node, "TriggerSignal", this.startTrigger.TriggerSignal);
            this.startTrigger.Type = XmlHelper.LoadElementEnum<TriggerType>(node, "TriggerType", this.startTrigger.Type);
            // Unlike the other start trigger settings, a missing TriggerLevel element gives 0
            // rather than keeping the current level.
            this.startTrigger.Level = XmlHelper.LoadElementDouble(node, "TriggerLevel", 0);
            this.startTriggerHandlingMode = XmlHelper.LoadElementEnum<TriggerHandlingMode>(node, "ReOccurenceHandling", this.startTriggerHandlingMode);
            this.ExtensionLimit = XmlHelper.LoadElementInt(node, "ExtensionLimit", this.ExtensionLimit);
            this.MaxOverlappedFiles = XmlHelper.LoadElementInt(node, "MaxOverlappedFiles", this.MaxOverlappedFiles);
            this.startTrigger.UsePeriodicTrigger = XmlHelper.LoadElementBool(node, "UsePeriodic", this.startTrigger.UsePeriodicTrigger);
            this.startTrigger.PeriodicTrigger.PeriodMinutes = XmlHelper.LoadElementInt(node, "PeriodicPeriod", this.startTrigger.PeriodicTrigger.PeriodMinutes);
            this.startTrigger.PeriodicTrigger.StartHours = XmlHelper.LoadElementInt(node, "PeriodicStartHours", this.startTrigger.PeriodicTrigger.StartHours);
            this.startTrigger.PeriodicTrigger.StartMinutes = XmlHelper.LoadElementInt(node, "PeriodicStartMinutes", this.startTrigger.PeriodicTrigger.StartMinutes);
            this.StartTriggerDeadTime = XmlHelper.LoadElementTimeSpan(node, "StartTriggerDeadTime", this.StartTriggerDeadTime);
            this.startTrigger.UseTriggerPool = XmlHelper.LoadElementBool(node, "UseTriggerPool", this.startTrigger.UseTriggerPool);
            this.startTrigger.TriggerPool.LoadFromXml(node);

            // The stop trigger section is read the same way as the start trigger section, with
            // each value defaulting to its current one.
            node = timePerConfigNode["StopTrigger"];
            this.unconditionalStop = XmlHelper.LoadElementBool(node, "Unconditional", this.unconditionalStop);
            this.PostTriggerTime = XmlHelper.LoadElementTimeSpan(node, "PostTriggerTime", this.PostTriggerTime);
            this.stopTrigger.TriggerSignal = XmlHelper.LoadElementSignalId(node, "TriggerSignal", this.stopTrigger.TriggerSignal);
            this.stopTrigger.Type = XmlHelper.LoadElementEnum<TriggerType>(node, "TriggerType", this.stopTrigger.Type);
            this.stopTrigger.Level = XmlHelper.LoadElementDouble(node, "TriggerLevel", 0);
            // A missing UseTechno element turns the technology option off, whatever the current
            // value was.
            this.stopTrigger.UseTechno = XmlHelper.LoadElementBool(node, "UseTechno", false);
            this.stopTrigger.TechnoId = XmlHelper.LoadElementSignalId(node, "TechnoId", this.stopTrigger.TechnoId);
            this.writeMode = XmlHelper.LoadElementEnum<TimePeriodWriteMode>(node, "tpMode", this.writeMode);
            this.TrackDoubleCloseMode = XmlHelper.LoadElementEnum<TrackDoubleCloseMode>(node, "TrackDoubleClose", this.TrackDoubleCloseMode);
            this.stopTrigger.UseTriggerPool = XmlHelper.LoadElementBool(node, "UseTriggerPool", this.stopTrigger.UseTriggerPool);
            this.stopTrigger.TriggerPool.LoadFromXml(node);

            // Clearing first keeps a repeated load from appending a second copy of the indexes.
            this.infofieldIndexes.Clear();
            var indexesNode = timePerConfigNode["TpIndexes"];
            if (indexesNode != null)
            {
                foreach (XmlNode child in indexesNode.ChildNodes)
                {
                    HDTimePeriodInfoFieldIndex index = new HDTimePeriodInfoFieldIndex();
                    index.LoadFromXml(archConfig, child);
                    infofieldIndexes.Add(index);
                }
            }
        }

        /// <summary>
        /// Returns false for null. The info field links are compared by position, so the same links
        /// in a different order make the configurations differ. TempDisabled is not compared.
        /// </summary>
        public bool IsSame(HDTimePeriodTriggerConfiguration level)
        {
            if (level == null) return false;
            if (this.MaxRecordTime != level.MaxRecordTime) return false;
            if (this.PreTriggerTime != level.PreTriggerTime) return false;
            if (this.PostTriggerTime != level.PostTriggerTime) return false;
            if (this.StartTriggerDeadTime != level.StartTriggerDeadTime) return false;
            if (this.UnconditionalStop != level.UnconditionalStop) return false;
            if (this.UseSharedWriteMode != level.UseSharedWriteMode) return false;
            if (this.UseExclusiveWriteMode != level.UseExclusiveWriteMode) return false;
            if (!this.StartTrigger.IsSame(level.StartTrigger)) return false;
            if (this.StartTriggerHandlingMode != level.StartTriggerHandlingMode) return false;
            if (this.TrackDoubleCloseMode != level.TrackDoubleCloseMode) return false;
            if (!StopTrigger.IsSame(level.StopTrigger)) return false;
            if (ExtensionLimit != level.ExtensionLimit) return false;
            if (MaxOverlappedFiles != level.MaxOverlappedFiles) return false;
            if (StoreTextValueAtStart != level.StoreTextValueAtStart) return false;
            if (TriggerAtStart != level.TriggerAtStart) return false;
            if (TpInfoFieldIndexes.Count != level.TpInfoFieldIndexes.Count) return false;
            for (int i = 0; i < TpInfoFieldIndexes.Count; i++)
            {
                HDTimePeriodInfoFieldIndex i1 = TpInfoFieldIndexes[i];
                HDTimePeriodInfoFieldIndex i2 = level.TpInfoFieldIndexes[i];
                if (!i1.IsSame(i2)) return false;
            }
            return true;
        }

        /// <summary>
        /// Threads the number nr through VersionCompatibility.UpdateNumber, each time with a
        /// triple, and returns the final value. When loading, the triple (8, 11, 0) is applied
        /// unconditionally. Further triples are applied only for settings actually in use, after
        /// both triggers have had their turn.
        /// </summary>
        internal int UpdateVersionCompatibilityNumber(bool bLoading, int nr)
        {
            if (bLoading)
            {
                nr = VersionCompatibility.UpdateNumber(nr, 8, 11, 0);
            }
            nr = startTrigger.UpdateVersionCompatibilityNumber(bLoading, nr);
            nr = stopTrigger.UpdateVersionCompatibilityNumber(bLoading, nr);
            // The default of 2 does not reach this branch. A value of 11 or more does.
            if (maxOverlappedFiles > 10)
            {
                nr = VersionCompatibility.UpdateNumber(nr, 8, 10, 0);
            }
            // Only a negative post trigger time counts, such as TimeSpan.FromSeconds(-5). Zero,
            // the default, does not.
            if (postTriggerTime.Ticks < 0)
            {
                nr = VersionCompatibility.UpdateNumber(nr, 8, 11, 0);
            }
            return nr;
        }
    }
}
