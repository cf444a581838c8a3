/*
 * Holds small data types used when editing archiver settings: signals and text channels paired
 * with a Profile, a periodic trigger schedule, and references to external triggers. ArchiverSignal
 * orders by SignalId and ArchiverTextChannel by section name, so lists of them can be sorted and
 * binary-searched. The IsSame methods give the equality each type needs, which can be stricter or
 * looser than its ordering. PeriodicTriggerConfig and ExternalTrigger write themselves to XML as
 * one element each and read it back, using defaults for anything missing.
 */
using System;
using System.Linq;
using System.Xml;
using qualelia.Utility;

namespace qualelia.Server.Archiver
{
    public class ArchiverSignal : IComparable, IComparable<ArchiverSignal>
    {
        public SignalId SignalId;
        public Profile Profile;

        public ArchiverSignal(SignalId signalId, Profile profile)
        {
            this.SignalId = signalId;
            this.Profile = profile;
        }

        //For sorting algorithm
        public int CompareTo(object obj)
        {
            // Anything that is not an ArchiverSignal, null included, throws instead of returning
            // an order, so sorting a mixed list throws.
            ArchiverSignal tmp = obj as ArchiverSignal;
            if (tmp == null)
                throw new InvalidOperationException("Can only compare to ArchiverSignal");
            return SignalId.CompareTo(tmp.SignalId);
        }

        /// <summary>
        /// Typed overload used by generic sorting; like the untyped one it orders by SignalId only,
        /// so two signals with the same id but different profiles compare as equal.
        /// </summary>
        public int CompareTo(ArchiverSignal signal)
        {
            return SignalId.CompareTo(signal.SignalId);
        }

        //For list.BinarySearch
        public int CompareTo(SignalId id)
        {
            return SignalId.CompareTo(id);
        }
    }

    public class ArchiverTextChannel: IComparable<ArchiverTextChannel>
    {
        public string SectionName;
        public Profile Profile;

        public ArchiverTextChannel(string sectionName, Profile profile)
        {
            SectionName = sectionName;
            Profile = profile;
        }

        public int CompareTo(ArchiverTextChannel signal)
        {
            // Orders by section name alone, using culture-sensitive string.CompareTo; the profile
            // plays no part.
            return SectionName.CompareTo(signal.SectionName);
        }

        public bool IsSame(ArchiverTextChannel signal)
        {
            // Stricter than CompareTo: both section name and profile name must match, so the same
            // section under two profiles gives CompareTo 0 but IsSame false.
            return SectionName == signal.SectionName && Profile.Name == signal.Profile.Name;
        }
    }

    public class PeriodicTriggerConfig
    {
        protected TimeSpan period;
        protected TimeSpan startTime;

        public PeriodicTriggerConfig()
        {
            // Defaults to an hourly period starting at midnight.
            period = TimeSpan.FromMinutes(60.0);
            startTime = new TimeSpan(0, 0, 0);
        }

        public TimeSpan Period
        {
            get { return period; }
            // The private setter bypasses the clamping in PeriodMinutes; LoadFromXml uses it, so a
            // period read from XML is kept exactly as stored.
            private set { period = value; }
        }

        public int PeriodMinutes
        {
            // Whole minutes only: a 90-second period reads as 1.
            get { return (int)(period.TotalMinutes); }
            set
            {
                // Clamped to the range one minute to one day: 0 becomes 1 and 2000 becomes 1440.
                int newValue = Math.Max(1, Math.Min(1440, value));
                period = TimeSpan.FromMinutes(newValue);
            }
        }

        public TimeSpan StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        public int StartHours
        {
            get { return startTime.Hours; }
            set
            {
                int newValue = Math.Max(0, Math.Min(23, value));
                // Keeps the current minutes and drops any seconds; e.g. 09:30:15 set to 25 hours
                // is clamped to 23:30:00.
                startTime = new TimeSpan(newValue, startTime.Minutes, 0);
            }
        }

        public int StartMinutes
        {
            get { return startTime.Minutes; }
            set
            {
                int newValue = Math.Max(0, Math.Min(59, value));
                // Keeps the current hour and drops seconds; 70 is clamped to 59.
                startTime = new TimeSpan(startTime.Hours, newValue, 0);
            }
        }

        public bool IsSame(PeriodicTriggerConfig config)
        {
            // Compares the backing fields directly, so seconds and sub-minute parts count even
            // though the minute-based setters never produce them.
            if (period != config.period) return false;
            if (startTime != config.startTime) return false;

            return true;
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            // Writes the PeriodicTrigger element that LoadFromXml looks up as a child of its
            // parent node.
            xmlOut.WriteStartElement("PeriodicTrigger");
            XmlHelper.AddElement(xmlOut, "StartTime", StartTime);
            XmlHelper.AddElement(xmlOut, "Period", Period);
            xmlOut.WriteEndElement();
        }

        internal void LoadFromXml(XmlNode parentNode)
        {
            XmlNode node = parentNode["PeriodicTrigger"];
            // A missing element leaves the current values, or the constructor defaults, untouched.
            if (node == null)
                return;

            // Current values act as fallbacks, so a missing StartTime or Period child keeps what
            // was already set.
            StartTime = XmlHelper.LoadElementTimeSpan(node, "StartTime", StartTime);
            Period = XmlHelper.LoadElementTimeSpan(node, "Period", Period);
        }
    }

#region "External Triggering Stuff"

    [Serializable]
    public class ExternalTrigger : IComparable<ExternalTrigger>, IEquatable<ExternalTrigger>
    {
        public string SlaveName;
        public string ModuleName;
        public int ModuleNr;
        public bool IsUnSynchronized;

        /// <summary>
        /// Leaves every field at its default; LoadFromXml fills them through an object initializer.
        /// </summary>
        public ExternalTrigger()
        { }

        public ExternalTrigger(string slave, string mod, int modNr, bool bUnSync)
        {
            SlaveName = slave;
            ModuleName = mod;
            ModuleNr = modNr;
            IsUnSynchronized = bUnSync;
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("ExternalTrigger");
            xmlOut.WriteAttributeString("Slave", SlaveName);
            xmlOut.WriteAttributeString("Module", ModuleName);
            xmlOut.WriteAttributeString("ModuleNr", ModuleNr.ToString());
            // The flag is stored as "1" or "0".
            xmlOut.WriteAttributeString("UnSync", IsUnSynchronized ? "1" : "0");
            xmlOut.WriteEndElement();
        }

        public static ExternalTrigger LoadFromXml(XmlNode parentNode)
        {
            // Reads attributes from the node it is given, which is the ExternalTrigger element
            // itself, not a parent; missing attributes become empty strings, 0 and false.
            return new ExternalTrigger
            {
                SlaveName = XmlHelper.LoadAttributeString(parentNode, "Slave", ""),
                ModuleName = XmlHelper.LoadAttributeString(parentNode, "Module", ""),
                ModuleNr = XmlHelper.LoadAttributeInt(parentNode, "ModuleNr", 0),
                IsUnSynchronized = XmlHelper.LoadAttributeBool(parentNode, "UnSync", false)
            };
        }

        public bool IsSame(ExternalTrigger trigger)
        {
            // ModuleName is not compared either, so two triggers that differ only in module name
            // are equal.
            return SlaveName == trigger.SlaveName && ModuleNr == trigger.ModuleNr;
            // IsUnSynchronized isn't part of the trigger's identity.
        }

        public int CompareTo(ExternalTrigger other)
        {
            // Unsynchronized triggers sort before synchronized ones; within each group the order
            // is by slave name, then module number, e.g. (unsync, "B", 2) comes before (sync, "A",
            // 1).
            if (IsUnSynchronized != other.IsUnSynchronized)
            {
                if (IsUnSynchronized) return -1;
                return 1;
            }
            int diff = SlaveName.CompareTo(other.SlaveName);
            if (diff == 0)
            {
                diff = ModuleNr - other.ModuleNr;
            }
            return diff;
        }

        #region IEquatable Members
        public bool Equals(ExternalTrigger trigger)
        {
            return IsSame(trigger);
        }
        #endregion

        public override bool Equals(object obj)
        {
            ExternalTrigger trigger = obj as ExternalTrigger;
            // Null or an object of another type is unequal instead of an error.
            return trigger != null && IsSame(trigger);
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields that IsSame compares, so equal triggers get equal hash
            // codes.
            return (SlaveName, ModuleNr).GetHashCode();
        }
    }
#endregion
}
