using System;
using System.Runtime.Serialization;
using System.Xml;

namespace qualelia.HD.Common
{
    public enum BackupPeriod { Once, Hourly, Daily, Weekly, Monthly }

    /// <summary>
    /// When a backup runs: from Start on, once or every Interval periods.
    /// </summary>
    [DataContract]
    public class BackupTrigger : IEquatable<BackupTrigger>
    {
        [DataMember]
        public bool Enabled = true;
        [DataMember]
        public DateTime Start = DateTime.Today;
        [DataMember]
        public BackupPeriod Period = BackupPeriod.Daily;
        [DataMember]
        public int Interval = 1;

        public bool IsValid() => Interval > 0 && Start != DateTime.MinValue && Start != DateTime.MaxValue;

        private DateTime Step(DateTime t, int n)
        {
            switch (Period)
            {
                case BackupPeriod.Hourly: return t.AddHours(n * Interval);
                case BackupPeriod.Daily: return t.AddDays(n * Interval);
                case BackupPeriod.Weekly: return t.AddDays(7 * n * Interval);
                case BackupPeriod.Monthly: return t.AddMonths(n * Interval);
                default: return DateTime.MaxValue;
            }
        }

        /// <summary>
        /// The first run at or after from; DateTime.MaxValue when there is none.
        /// </summary>
        public DateTime Calculate(DateTime from)
        {
            if (!IsValid())
                return DateTime.MaxValue;
            if (Start >= from)
                return Start;
            if (Period == BackupPeriod.Once)
                return DateTime.MaxValue;
            // jump close to from, then step
            double span = (from - Start).TotalHours;
            double per = Period == BackupPeriod.Hourly ? 1 : Period == BackupPeriod.Daily ? 24 : Period == BackupPeriod.Weekly ? 168 : 24 * 28;
            int n = Math.Max(0, (int)(span / (per * Interval)) - 1);
            DateTime t = Step(Start, n);
            while (t < from)
                t = Step(Start, ++n);
            return t;
        }

        public bool Equals(BackupTrigger other) =>
            other != null && Enabled == other.Enabled && Start == other.Start && Period == other.Period && Interval == other.Interval;
        public override bool Equals(object obj) => Equals(obj as BackupTrigger);
        public override int GetHashCode() => Start.GetHashCode();

        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag) xmlOut.WriteStartElement("Trigger");
            XmlHelper.AddElement(xmlOut, "Enabled", Enabled);
            XmlHelper.AddElement(xmlOut, "Start", Start.Ticks);
            XmlHelper.AddElement(xmlOut, "Period", Period.ToString());
            XmlHelper.AddElement(xmlOut, "Interval", Interval);
            if (outerTag) xmlOut.WriteEndElement();
        }

        public static BackupTrigger LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            if (outerTag)
                xmlIn = xmlIn["Trigger"];
            var t = new BackupTrigger();
            t.Enabled = XmlHelper.LoadElementBool(xmlIn, "Enabled", t.Enabled);
            t.Start = new DateTime(XmlHelper.LoadElementLong(xmlIn, "Start", t.Start.Ticks));
            Enum.TryParse(XmlHelper.LoadElementString(xmlIn, "Period", t.Period.ToString()), out t.Period);
            t.Interval = XmlHelper.LoadElementInt(xmlIn, "Interval", t.Interval);
            return t;
        }
    }

    /// <summary>
    /// What a backup copies: the data of a store of the last Span (or everything since the last
    /// backup) to a target folder.
    /// </summary>
    [DataContract]
    public class BackupTask : IEquatable<BackupTask>
    {
        [DataMember]
        public string StoreName = "";
        [DataMember]
        public UncPath Target;
        [DataMember]
        public bool Incremental = true;
        [DataMember]
        public TimeSpan Span = TimeSpan.FromDays(1);

        public bool Equals(BackupTask other) =>
            other != null && StoreName == other.StoreName && Equals(Target, other.Target)
            && Incremental == other.Incremental && Span == other.Span;
        public override bool Equals(object obj) => Equals(obj as BackupTask);
        public override int GetHashCode() => (StoreName ?? "").GetHashCode();

        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag) xmlOut.WriteStartElement("Task");
            XmlHelper.AddElement(xmlOut, "Store", StoreName);
            XmlHelper.AddElement(xmlOut, "Incremental", Incremental);
            XmlHelper.AddElement(xmlOut, "Span", Span.Ticks);
            if (Target != null)
            {
                XmlHelper.AddElement(xmlOut, "TargetDir", Target.Dir);
                XmlHelper.AddElement(xmlOut, "TargetUser", Target.User);
                XmlHelper.AddElement(xmlOut, "TargetPass", qualelia.HD.Core.ObfuscateHelper.Obfuscate(Target.Pass));
            }
            if (outerTag) xmlOut.WriteEndElement();
        }

        public static BackupTask LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            if (outerTag)
                xmlIn = xmlIn["Task"];
            var t = new BackupTask();
            t.StoreName = XmlHelper.LoadElementString(xmlIn, "Store", t.StoreName);
            t.Incremental = XmlHelper.LoadElementBool(xmlIn, "Incremental", t.Incremental);
            t.Span = new TimeSpan(XmlHelper.LoadElementLong(xmlIn, "Span", t.Span.Ticks));
            if (xmlIn["TargetDir"] != null)
                t.Target = new UncPath(XmlHelper.LoadElementString(xmlIn, "TargetDir", ""), XmlHelper.LoadElementString(xmlIn, "TargetUser", ""),
                    qualelia.HD.Core.ObfuscateHelper.Deobfuscate(XmlHelper.LoadElementString(xmlIn, "TargetPass", "")));
            return t;
        }
    }

    /// <summary>
    /// A backup that runs now.
    /// </summary>
    [DataContract]
    public class BackupActive
    {
        [DataMember] public int TaskId;
        [DataMember] public string StoreName;
        [DataMember] public DateTime Started;
        [DataMember] public int Progress;
    }

    /// <summary>
    /// A finished backup: what range it copied and how it ended.
    /// </summary>
    [DataContract]
    public class BackupResult
    {
        [DataMember] public int TaskId;
        [DataMember] public string StoreName;
        [DataMember] public DateTime Started;
        [DataMember] public DateTime Finished;
        [DataMember] public TimeRangeUtc Range;
        [DataMember] public bool Success;
        [DataMember] public string Message;
    }
}
