/*
 * Describes video recording triggers. VideoTriggerConfiguration is one trigger: a signal, an edge
 * type, a level and a flag to trigger on file instead of on the signal.
 * VideoTriggerChannelConfiguration pairs a start trigger and a stop trigger with an id, a name,
 * active flags and time limits, and packs a camera index into the tens of the id's signal number.
 * A channel saves to a VideoTriggerChannel element with StartTrigger and StopTrigger children and
 * loads from the same layout; channels sort by id, and TempDisabled is never saved, compared or
 * copied.
 */
using System;
using System.Xml;
using qualelia.Utility;

namespace qualelia.Server.Archiver
{
    [Serializable]
    public class VideoTriggerConfiguration
    {
        public VideoTriggerConfiguration()
        {
            // Starts with no signal assigned, rising edge, level 0, triggering on the signal.
            triggerSignal = SignalId.Unassigned;
            type = TriggerType.RisingEdge;
            level = 0;
            triggerOnFile = false;
        }
        /// <summary>
        /// Copies all four values from src, which must be non-null.
        /// </summary>
        public VideoTriggerConfiguration(VideoTriggerConfiguration src)
        {
            triggerSignal = src.TriggerSignal;
            type = src.Type;
            level = src.Level;
            triggerOnFile = src.TriggerOnFile;
        }
        protected SignalId triggerSignal;
        public SignalId TriggerSignal
        {
            get { return triggerSignal; }
            set { triggerSignal = value; }
        }
        protected TriggerType type;
        public TriggerType Type
        {
            get { return type; }
            set { type = value; }
        }
        protected double level;
        public double Level
        {
            get { return level; }
            set { level = value; }
        }
        protected bool triggerOnFile;
        public bool TriggerOnFile
        {
            get { return triggerOnFile; }
            set { triggerOnFile = value; }
        }

        #region IsSame
        /// <summary>
        /// Level is compared as an exact double; config must be non-null.
        /// </summary>
        public bool IsSame(VideoTriggerConfiguration config)
        {
            if (TriggerSignal != config.TriggerSignal) return false;
            if (Type != config.Type) return false;
            if (Level != config.Level) return false;
            if (TriggerOnFile != config.TriggerOnFile) return false;
            return true;
        }
        #endregion
    }

    [Serializable]
    public class VideoTriggerChannelConfiguration : IComparable<VideoTriggerChannelConfiguration>
    {
        public VideoTriggerChannelConfiguration()
        {
            // Start and stop triggers are separate objects, the stop one switched to falling edge;
            // recording stops unconditionally after at most 30 seconds, with no pre or post time.
            active = true;
            name = "Video trigger";
            id = new SignalId(0, 0, true);
            maxVideoTime = TimeSpan.FromSeconds(30);
            preTriggerTime = TimeSpan.FromSeconds(0);
            postTriggerTime = TimeSpan.FromSeconds(0);
            unconditionalStop = true;
            startTrigger = new VideoTriggerConfiguration();
            stopTrigger = new VideoTriggerConfiguration();
            stopTrigger.Type = TriggerType.FallingEdge;
            tempDisabled = false;
        }
        /// <summary>
        /// Copies src but builds a new id from src's module number and index as signal number,
        /// clears TempDisabled, and copies both triggers into new objects so later edits do not
        /// reach src.
        /// </summary>
        public VideoTriggerChannelConfiguration(VideoTriggerChannelConfiguration src, int index)
        {
            active = src.Active;
            name = src.Name;
            id = new SignalId((int)src.Id.ModuleNr, index, true);
            maxVideoTime = src.MaxVideoTime;
            preTriggerTime = src.PreTriggerTime;
            postTriggerTime = src.PostTriggerTime;
            unconditionalStop = src.UnconditionalStop;
            startTrigger = new VideoTriggerConfiguration(src.StartTrigger);
            stopTrigger = new VideoTriggerConfiguration(src.StopTrigger);
            tempDisabled = false;
        }
        protected SignalId id;
        public SignalId Id
        {
            get { return id; }
            set { id = value; }
        }
        public int CameraIndex
        {
            // Integer division drops the ones digit: SignalNr 37 gives camera 3.
            get { return (int)id.SignalNr/10; }
            set
            {
                // Clamped to 0..15 and the ones digit kept: with SignalNr 37, setting 5 gives 57,
                // and setting 20 gives 157.
                int index = (value < 0) ? 0 : value;
                index = (index < 16) ? index : 15;
                id.SignalNr = (uint)((id.SignalNr % 10) + (index * 10));
            }
        }
        protected bool active;
        public bool Active
        {
            get { return active; }
            set { active = value; }
        }
        /// <summary>
        /// Runtime-only: not written by SaveToXml, not read by LoadFromXml, ignored by IsSame and
        /// reset by the copy constructor.
        /// </summary>
        protected bool tempDisabled;
        public bool TempDisabled
        {
            get { return tempDisabled; }
            set { tempDisabled = value; }
        }
        protected string name;
        public string Name
        {
            get { return name; }
            // Null or empty names are ignored, so the previous name stays, also when loading an
            // empty Name element.
            set { if (!string.IsNullOrEmpty(value)) name = value; }
        }
        protected TimeSpan maxVideoTime;
        public TimeSpan MaxVideoTime
        {
            get { return maxVideoTime; }
            set { maxVideoTime = value; }
        }
        protected TimeSpan preTriggerTime;
        public TimeSpan PreTriggerTime
        {
            get { return preTriggerTime; }
            set { preTriggerTime = value; }
        }
        protected TimeSpan postTriggerTime;
        public TimeSpan PostTriggerTime
        {
            get { return postTriggerTime; }
            set { postTriggerTime = value; }
        }
        protected bool unconditionalStop;
        public bool UnconditionalStop
        {
            get { return unconditionalStop; }
            set { unconditionalStop = value; }
        }
        protected VideoTriggerConfiguration startTrigger;
        public VideoTriggerConfiguration StartTrigger
        {
            get { return startTrigger; }
            set { startTrigger = value; }
        }
        protected VideoTriggerConfiguration stopTrigger;
        public VideoTriggerConfiguration StopTrigger
        {
            get { return stopTrigger; }
            set { stopTrigger = value; }
        }

        public bool IsStartTriggerSignalEnabled
        {
            // The start signal is used unless the start trigger fires on file.
            get { return !StartTrigger.TriggerOnFile; }
        }
        public bool IsStopTriggerSignalEnabled
        {
            // The stop signal counts only when stopping is not unconditional and the stop trigger
            // does not fire on file.
            get { return (!UnconditionalStop) && (!StopTrigger.TriggerOnFile); }
        }

        #region save to xml
        /// <summary>
        /// Ids are written as strings and TriggerType as an int; PreTriggerTime is stored under
        /// StartTrigger and PostTriggerTime under StopTrigger, though both belong to the channel,
        /// and LoadFromXml reads them back from there.
        /// </summary>
        public virtual void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("VideoTriggerChannel");
            XmlHelper.AddElement(xmlOut, "Id", Id.ToString());
            XmlHelper.AddElement(xmlOut, "Name", Name);
            XmlHelper.AddElement(xmlOut, "Active", Active);
            XmlHelper.AddElement(xmlOut, "MaxVideoTime", MaxVideoTime);
            xmlOut.WriteStartElement("StartTrigger");
            XmlHelper.AddElement(xmlOut, "PreTriggerTime", PreTriggerTime);
            XmlHelper.AddElement(xmlOut, "TriggerSignal", startTrigger.TriggerSignal.ToString());
            XmlHelper.AddElement(xmlOut, "TriggerType", (int)startTrigger.Type);
            XmlHelper.AddElement(xmlOut, "TriggerLevel", startTrigger.Level);
            XmlHelper.AddElement(xmlOut, "TriggerOnFile", startTrigger.TriggerOnFile);
            xmlOut.WriteEndElement();
            xmlOut.WriteStartElement("StopTrigger");
            XmlHelper.AddElement(xmlOut, "Unconditional", UnconditionalStop);
            XmlHelper.AddElement(xmlOut, "PostTriggerTime", PostTriggerTime);
            XmlHelper.AddElement(xmlOut, "TriggerSignal", stopTrigger.TriggerSignal.ToString());
            XmlHelper.AddElement(xmlOut, "TriggerType", (int)stopTrigger.Type);
            XmlHelper.AddElement(xmlOut, "TriggerLevel", stopTrigger.Level);
            XmlHelper.AddElement(xmlOut, "TriggerOnFile", stopTrigger.TriggerOnFile);
            xmlOut.WriteEndElement();
            xmlOut.WriteEndElement();
        }

        public virtual void LoadFromXml(XmlNode videoNode, int version)
        {
            // An element with another name is ignored and nothing changes.
            if (videoNode.Name != "VideoTriggerChannel")
                return;
            // The current id's string is the default, so a missing Id element parses back to the
            // current id.
            Id = SignalId.Parse(XmlHelper.LoadElementString(videoNode, "Id", Id.ToString()));
            Name = XmlHelper.LoadElementString(videoNode, "Name", Name);
            Active = XmlHelper.LoadElementBool(videoNode, "Active", Active);
            MaxVideoTime = XmlHelper.LoadElementTimeSpan(videoNode, "MaxVideoTime", MaxVideoTime);
            // Without a StartTrigger node the start settings and PreTriggerTime keep their values;
            // with one, values load into the existing startTrigger object.
            XmlNode startNode = videoNode["StartTrigger"];
            if (startNode != null)
            {
                PreTriggerTime = XmlHelper.LoadElementTimeSpan(startNode, "PreTriggerTime", PreTriggerTime);
                startTrigger.TriggerSignal = SignalId.Parse(XmlHelper.LoadElementString(startNode, "TriggerSignal", startTrigger.TriggerSignal.ToString()));
                startTrigger.Type = (TriggerType)XmlHelper.LoadElementInt(startNode, "TriggerType", (int)startTrigger.Type);
                startTrigger.Level = XmlHelper.LoadElementDouble(startNode, "TriggerLevel", startTrigger.Level);
                startTrigger.TriggerOnFile = XmlHelper.LoadElementBool(startNode, "TriggerOnFile", startTrigger.TriggerOnFile);
            }
            XmlNode stopNode = videoNode["StopTrigger"];
            // The stop node is handled like the start node, adding the Unconditional flag and
            // PostTriggerTime.
            if (stopNode != null)
            {
                UnconditionalStop = XmlHelper.LoadElementBool(stopNode, "Unconditional", UnconditionalStop);
                PostTriggerTime = XmlHelper.LoadElementTimeSpan(stopNode, "PostTriggerTime", PostTriggerTime);
                stopTrigger.TriggerSignal = SignalId.Parse(XmlHelper.LoadElementString(stopNode, "TriggerSignal", stopTrigger.TriggerSignal.ToString()));
                stopTrigger.Type = (TriggerType)XmlHelper.LoadElementInt(stopNode, "TriggerType", (int)stopTrigger.Type);
                stopTrigger.Level = XmlHelper.LoadElementDouble(stopNode, "TriggerLevel", stopTrigger.Level);
                stopTrigger.TriggerOnFile = XmlHelper.LoadElementBool(stopNode, "TriggerOnFile", stopTrigger.TriggerOnFile);
            }
        }
        #endregion
        #region IsSame
        public virtual bool IsSame(VideoTriggerChannelConfiguration channel)
        {
            // Id also holds the camera index, so channels on different cameras never match;
            // TempDisabled is not compared.
            if (channel == null)
                return false;
            if (Id != channel.Id)
                return false;
            if (Name != channel.Name)
                return false;
            if (Active != channel.Active)
                return false;
            if (MaxVideoTime != channel.MaxVideoTime)
                return false;
            if (PreTriggerTime != channel.PreTriggerTime)
                return false;
            if (!StartTrigger.IsSame(channel.StartTrigger))
                return false;
            if (UnconditionalStop != channel.UnconditionalStop)
                return false;
            if (PostTriggerTime != channel.PostTriggerTime)
                return false;
            if (!StopTrigger.IsSame(channel.StopTrigger))
                return false;
            return true;
        }
        #endregion

        public int CompareTo(VideoTriggerChannelConfiguration other)
        {
            // Ordering is delegated to SignalId.CompareTo on the two ids.
            return id.CompareTo(other.id);
        }

        internal int UpdateVersionCompatibilityNumber(int nr)
        {
            // The number is raised with (7, 3) only when either trigger fires on file; otherwise
            // it is returned unchanged.
            if (startTrigger.TriggerOnFile || stopTrigger.TriggerOnFile)
                return VersionCompatibility.UpdateNumber(nr, 7, 3);

            return nr;
        }
    }
}
