/*
 * Holds the start, stop and signal-change trigger settings for recording to a database level, with
 * constructor defaults, XML save and load, equality checking and a version compatibility pass.
 * SaveToXml writes three sibling elements, StartTrigger, StopTrigger and SignalChangeTrigger, and
 * LoadFromXml reads the same element names back, so a renamed or added setting has to change both
 * methods together. Loading only overwrites what it finds: a missing group element leaves that
 * group untouched, and each child read passes the current value as its fallback. IsSame and
 * UpdateVersionCompatibilityNumber hand the trigger-specific parts to TriggerConfiguration.
 */
using qualelia.Data;
using qualelia.Utility;
using System;
using System.Xml;

namespace qualelia.Server.Archiver
{
    public class DBLevelRecordingConfiguration
    {
        /// <summary>
        /// Upper bound on one recording. It defaults to ten minutes and is saved inside the
        /// StopTrigger group.
        /// </summary>
        protected TimeSpan maxRecordTime;
        /// <summary>
        /// The pre-trigger, post-trigger and dead times all start at zero in the constructor.
        /// </summary>
        protected TimeSpan preTriggerTime;
        protected TimeSpan postTriggerTime;
        protected TimeSpan startTriggerDeadTime;

        /// <summary>
        /// Together with signalChangeTriggerSignalId, this forms the SignalChangeTrigger group in
        /// the XML. It is off by default, and the signal starts unassigned.
        /// </summary>
        protected bool singleSampleOnSignalChange;
        protected SignalId signalChangeTriggerSignalId;

        /// <summary>
        /// Per the property comments, the matching trigger is used only while its flag is false.
        /// Both flags default to true.
        /// </summary>
        protected bool unconditionalStart;
        protected bool unconditionalStop;
        protected TriggerConfiguration startTrigger;
        protected TriggerConfiguration stopTrigger;
        /// <summary>
        /// Starts as Ignore and is saved under the element name ReOccurenceHandling.
        /// </summary>
        protected TriggerHandlingMode startTriggerHandlingMode;

        /// <summary>
        /// Number of allowed maximum-record-time extensions. It defaults to 3, and the property
        /// setter caps it at 10.
        /// </summary>
        protected int extensionLimit;
        /// <summary>
        /// When true, the start trigger is forced as the archiver starts. It is off by default.
        /// </summary>
        protected bool bTriggerAtStart;

        /// <summary>
        /// Only the stop trigger gets an explicit type here (FallingEdge). The start trigger keeps
        /// whatever type TriggerConfiguration sets by default.
        /// </summary>
        public DBLevelRecordingConfiguration()
        {
            unconditionalStart = true;
            preTriggerTime = TimeSpan.FromSeconds(0);
            startTriggerDeadTime = TimeSpan.FromSeconds(0);
            startTrigger = new TriggerConfiguration();
            startTriggerHandlingMode = TriggerHandlingMode.Ignore;
            bTriggerAtStart = false;

            unconditionalStop = true;
            maxRecordTime = TimeSpan.FromMinutes(10); //10 minutes
            postTriggerTime = TimeSpan.FromSeconds(0);
            extensionLimit = 3;
            stopTrigger = new TriggerConfiguration();
            stopTrigger.Type = TriggerType.FallingEdge;

            singleSampleOnSignalChange = false;
            signalChangeTriggerSignalId = SignalId.Unassigned;
        }

        /// <summary>
        /// Gets/sets the maximum record time. Should be at least (pretriggertime+posttriggertime) seconds.
        /// </summary>
        public TimeSpan MaxRecordTime
        {
            get { return maxRecordTime; }
            set { maxRecordTime = value; }
        }

        /// <summary>
        /// Gets/sets the pre trigger time in seconds.
        /// </summary>
        public TimeSpan PreTriggerTime
        {
            get { return preTriggerTime; }
            set { preTriggerTime = value; }
        }

        /// <summary>
        /// Gets/sets the post trigger time in seconds.
        /// </summary>
        public TimeSpan PostTriggerTime
        {
            get { return postTriggerTime; }
            set { postTriggerTime = value; }
        }

        /// <summary>
        /// Gets/sets the time in seconds between the end of a recording and the next time a start trigger is valid.
        /// </summary>
        public TimeSpan StartTriggerDeadTime
        {
            get { return startTriggerDeadTime; }
            set { startTriggerDeadTime = value; }
        }

        /// <summary>
        /// Gets/sets the SingleSampleOnSignalChange setting.
        /// </summary>
        public bool SingleSampleOnSignalChange
        {
            get { return singleSampleOnSignalChange; }
            set { singleSampleOnSignalChange = value; }
        }

        /// <summary>
        /// Gets/sets the SignalChangeTriggerSignalId setting.
        /// </summary>
        public SignalId SignalChangeTriggerSignalId
        {
            get { return signalChangeTriggerSignalId; }
            set { signalChangeTriggerSignalId = value; }
        }


        /// <summary>
        /// Gets/sets if the start trigger is disabled (unconditional).
        /// </summary>
        public bool UnconditionalStart
        {
            get { return unconditionalStart; }
            set { unconditionalStart = value; }
        }

        /// <summary>
        /// Gets/sets if the stop trigger is disabled (unconditional).
        /// </summary>
        public bool UnconditionalStop
        {
            get { return unconditionalStop; }
            set { unconditionalStop = value; }
        }

        /// <summary>
        /// Gets/sets the start trigger for this recording config. Start trigger is only used when UnconditionalStart is false.
        /// </summary>
        public TriggerConfiguration StartTrigger
        {
            get { return startTrigger; }
            set { startTrigger = value; }
        }

        /// <summary>
        /// Gets/sets the stop trigger for this recording config. Stop trigger is only used when UnconditionalStop is false.
        /// </summary>
        public TriggerConfiguration StopTrigger
        {
            get { return stopTrigger; }
            set { stopTrigger = value; }
        }

        /// <summary>
        /// Gets/sets the way start triggers are handled.
        /// </summary>
        public TriggerHandlingMode StartTriggerHandlingMode
        {
            get { return startTriggerHandlingMode; }
            set { startTriggerHandlingMode = value; }
        }

        /// <summary>
        /// Gets/sets the number of maximum record time extensions > 10 will be converted to 10.
        /// </summary>
        public int ExtensionLimit
        {
            get { return extensionLimit; }
            // Math.Min caps only the upper end. For example, 15 becomes 10 and 7 stays 7, while a
            // negative value passes through unchanged.
            set { extensionLimit = Math.Min(value, 10); }
        }

        /// <summary>
        /// Gets/sets the TriggerAtStart setting. When true, at the start of the archiver, the given trigger is forced.
        /// </summary>
        public bool TriggerAtStart
        {
            get { return bTriggerAtStart; }
            set { bTriggerAtStart = value; }
        }

        /// <summary>
        /// Saves the configuration to the xml writer
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            //The start trigger
            xmlOut.WriteStartElement("StartTrigger");
            // The names written here must match the ones LoadFromXml reads. The start group also
            // carries the pre-trigger, extension, periodic and dead-time settings, which the stop
            // group lacks.
            xmlOut.AddElement("Unconditional", unconditionalStart);
            xmlOut.AddElement("PreTriggerTime", preTriggerTime);
            xmlOut.AddElement("TriggerAtStart", TriggerAtStart);
            xmlOut.AddElement("TriggerSignal", startTrigger.TriggerSignal);
            xmlOut.AddElementEnum<TriggerType>("TriggerType", startTrigger.Type);
            xmlOut.AddElement("TriggerLevel", startTrigger.Level);
            // The element is named ReOccurenceHandling rather than after the property, and
            // LoadFromXml reads that same spelling.
            xmlOut.AddElementEnum<TriggerHandlingMode>("ReOccurenceHandling", startTriggerHandlingMode);
            xmlOut.AddElement("ExtensionLimit", extensionLimit);
            // This method writes periodic trigger settings only for the start trigger. The stop
            // trigger's PeriodicTrigger values are not saved here.
            xmlOut.AddElement("UsePeriodic", startTrigger.UsePeriodicTrigger);
            xmlOut.AddElement("PeriodicPeriod", startTrigger.PeriodicTrigger.PeriodMinutes);
            xmlOut.AddElement("PeriodicStartHours", startTrigger.PeriodicTrigger.StartHours);
            xmlOut.AddElement("PeriodicStartMinutes", startTrigger.PeriodicTrigger.StartMinutes);
            xmlOut.AddElement("StartTriggerDeadTime", startTriggerDeadTime);
            xmlOut.WriteEndElement();

            //The stop trigger
            xmlOut.WriteStartElement("StopTrigger");
            xmlOut.AddElement("Unconditional", unconditionalStop);
            // The maximum record time lives in the stop group, which is where LoadFromXml reads it
            // back from.
            xmlOut.AddElement("MaximumRecordTime", maxRecordTime);
            xmlOut.AddElement("PostTriggerTime", postTriggerTime);
            xmlOut.AddElement("TriggerSignal", stopTrigger.TriggerSignal);
            xmlOut.AddElementEnum<TriggerType>("TriggerType", stopTrigger.Type);
            xmlOut.AddElement("TriggerLevel", stopTrigger.Level);
            xmlOut.WriteEndElement();

            //SINGLE SAMPLE ON SIGNAL CHANGE
            xmlOut.WriteStartElement("SignalChangeTrigger");
            // This group stores only the flag and the signal id. The signal-change settings have
            // no trigger type or level.
            xmlOut.AddElement("SingleSample", singleSampleOnSignalChange);
            xmlOut.AddElement("TriggerSignal", signalChangeTriggerSignalId);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Loads the configuration from the xml node.
        /// </summary>
        public void LoadFromXml(XmlNode levelNode, int version)
        {
            //handle the start trigger for the storetime element
            XmlNode recordingNode = levelNode["StartTrigger"];
            // A missing StartTrigger element skips the whole group, so the constructor defaults or
            // earlier values stay in place.
            if (recordingNode != null)
            {
                unconditionalStart = recordingNode.LoadElementBool("Unconditional", unconditionalStart);
                preTriggerTime = recordingNode.LoadElementTimeSpan("PreTriggerTime", preTriggerTime);
                TriggerAtStart = recordingNode.LoadElementBool("TriggerAtStart", TriggerAtStart);
                startTrigger.TriggerSignal = recordingNode.LoadElementSignalId("TriggerSignal", startTrigger.TriggerSignal);
                startTrigger.Type = recordingNode.LoadElementEnum<TriggerType>("TriggerType", startTrigger.Type);
                startTrigger.Level = recordingNode.LoadElementDouble("TriggerLevel", startTrigger.Level);
                startTriggerHandlingMode = recordingNode.LoadElementEnum<TriggerHandlingMode>("ReOccurenceHandling", startTriggerHandlingMode);
                // This read goes through the ExtensionLimit setter rather than the field, so a
                // stored value above 10 is clamped on load. For example, 12 in the XML yields 10.
                ExtensionLimit = recordingNode.LoadElementInt("ExtensionLimit", extensionLimit);
                startTrigger.UsePeriodicTrigger = recordingNode.LoadElementBool("UsePeriodic", startTrigger.UsePeriodicTrigger);
                startTrigger.PeriodicTrigger.PeriodMinutes = recordingNode.LoadElementInt("PeriodicPeriod", startTrigger.PeriodicTrigger.PeriodMinutes);
                startTrigger.PeriodicTrigger.StartHours = recordingNode.LoadElementInt("PeriodicStartHours", startTrigger.PeriodicTrigger.StartHours);
                startTrigger.PeriodicTrigger.StartMinutes = recordingNode.LoadElementInt("PeriodicStartMinutes", startTrigger.PeriodicTrigger.StartMinutes);
                StartTriggerDeadTime = recordingNode.LoadElementTimeSpan("StartTriggerDeadTime", StartTriggerDeadTime);
            }

            //handle the stop trigger
            XmlNode stopTriggerNode = levelNode["StopTrigger"];
            // A missing StopTrigger element leaves the unconditional flag, the record time, the
            // post-trigger time and the stop trigger unchanged.
            if (stopTriggerNode != null)
            {
                unconditionalStop = stopTriggerNode.LoadElementBool("Unconditional", unconditionalStop);
                maxRecordTime = stopTriggerNode.LoadElementTimeSpan("MaximumRecordTime", maxRecordTime);
                postTriggerTime = stopTriggerNode.LoadElementTimeSpan("PostTriggerTime", postTriggerTime);
                stopTrigger.TriggerSignal = stopTriggerNode.LoadElementSignalId("TriggerSignal", stopTrigger.TriggerSignal);
                stopTrigger.Type = stopTriggerNode.LoadElementEnum<TriggerType>("TriggerType", stopTrigger.Type);
                stopTrigger.Level = stopTriggerNode.LoadElementDouble("TriggerLevel", stopTrigger.Level);
            }

            //SINGLE SAMPLE ON SIGNAL CHANGE
            XmlNode signalChangeNode = levelNode["SignalChangeTrigger"];
            // Files without a SignalChangeTrigger element keep the current signal-change settings.
            if (signalChangeNode != null)
            {
                singleSampleOnSignalChange = signalChangeNode.LoadElementBool("SingleSample", singleSampleOnSignalChange);
                signalChangeTriggerSignalId = signalChangeNode.LoadElementSignalId("TriggerSignal", signalChangeTriggerSignalId);
            }
        }

        /// <summary>
        /// Compares every setting, including trigger settings that go unused while the matching
        /// Unconditional flag is true. Two configs that differ only in an unused trigger are
        /// therefore reported as different. The other argument is dereferenced without a null
        /// check.
        /// </summary>
        public bool IsSame(DBLevelRecordingConfiguration other)
        {
            if (MaxRecordTime != other.MaxRecordTime)
                return false;
            if (PreTriggerTime != other.PreTriggerTime)
                return false;
            if (PostTriggerTime != other.PostTriggerTime)
                return false;
            if (StartTriggerDeadTime != other.StartTriggerDeadTime)
                return false;
            if (UnconditionalStart != other.UnconditionalStart)
                return false;
            if (UnconditionalStop != other.UnconditionalStop)
                return false;
            // What counts as an equal trigger is decided by TriggerConfiguration.IsSame.
            if (!StartTrigger.IsSame(other.StartTrigger))
                return false;
            if (StartTriggerHandlingMode != other.StartTriggerHandlingMode)
                return false;
            if (!StopTrigger.IsSame(other.StopTrigger))
                return false;
            // This compares the already-clamped values, so two configs that were given 12 and 10
            // compare as equal.
            if (ExtensionLimit != other.ExtensionLimit)
                return false;
            if (TriggerAtStart != other.TriggerAtStart)
                return false;
            if (SingleSampleOnSignalChange != other.SingleSampleOnSignalChange)
                return false;
            if (SignalChangeTriggerSignalId != other.SignalChangeTriggerSignalId)
                return false;
            return true;
        }

        /// <summary>
        /// Passes the running number through the start trigger and then the stop trigger, and each
        /// returns the updated value. The signal-change settings and the time values take no part
        /// in it.
        /// </summary>
        internal int UpdateVersionCompatibilityNumber(bool bLoading, int nr)
        {
            nr = startTrigger.UpdateVersionCompatibilityNumber(bLoading, nr);
            nr = stopTrigger.UpdateVersionCompatibilityNumber(bLoading, nr);
            return nr;
        }
    }
}
