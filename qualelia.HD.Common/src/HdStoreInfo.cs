/*
 * Provides serializable status records for stores. HdWriterInfo describes a connected writer with
 * its buffer and throughput. HdStoreInfo sets a store's configured size and time limits against
 * its current size and covered time span. HdSubStoreInfo and its time-period subclass describe the
 * substores listed under a store. HdStoreInfo is built either from a store configuration plus
 * measured values, or from a backup, which leaves every limit at zero so that IsBackup reports
 * true. The text and ratio getters turn stored ticks and sizes into display strings built with
 * resource unit texts, and into fill fractions clamped to 0..1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    //----------------------------------------------------------------

    [DataContract]
    public struct HdWriterInfoVar
    {
        [DataMember]
        public Bitrate ThroughputDisk;
        [DataMember]
        public Bitrate ThroughputBuffer;
        [DataMember]
        public long BufferBytes;
        [DataMember]
        public int BufferPct;
        /// <summary>
        /// Formats the byte count through Bitrate and strips any trailing '/' and 's' characters
        /// from that text. It then appends the percentage in parentheses, so BufferPct 40 adds "
        /// (40%)".
        /// </summary>
        public string BufferText { get { return new Bitrate(BufferBytes).ToString().TrimEnd('/', 's') + " (" + BufferPct.ToString() + "%)"; } }
    }

    //----------------------------------------------------------------

    [DataContract]
    public class HdWriterInfo
    {
        [DataMember]
        string storeName;
        [DataMember]
        string source;
        [DataMember]
        string version;
        [DataMember]
        int signalCount;
        [DataMember]
        DateTime stampConnect; // UTC format
        [DataMember]
        string ipAddress;
        [DataMember]
        string username;
        [DataMember]
        bool offline;
        [DataMember]
        string type;
        /// <summary>
        /// This struct field is updated in place by the setters below and is the only part of a
        /// writer record that changes after construction.
        /// </summary>
        [DataMember]
        HdWriterInfoVar var = new HdWriterInfoVar();

        /// <summary>
        /// Stores the values as given. stampConnect should be in UTC because StampConnect converts
        /// it to local time on each read.
        /// </summary>
        public HdWriterInfo(string source, string version, string ipAddress, string username, DateTime stampConnect, string storeName, int signalCount, bool offline,
                            string type)
        {
            this.source = source;
            this.version = version;
            this.offline = offline;
            this.ipAddress = ipAddress;
            this.storeName = storeName;
            this.signalCount = signalCount;
            this.stampConnect = stampConnect;
            this.username = username;
            this.type = type;
        }
        public string Source { get { return source; } }
        public string Version { get { return version; } }
        public string StoreName { get { return storeName; } }
        ///<summary> Variable stampConnect is in UTC format, returns a DateTime which is in Local time </summary> 
        public DateTime StampConnect { get { return stampConnect.ToLocalTime(); } }  
        public string IpAddress { get { return ipAddress; } }
        /// <summary>
        /// A null username or type reads as an empty string.
        /// </summary>
        public string Username { get { return username ?? ""; } }
        public bool Offline { get { return offline; } }
        public String Type { get { return type ?? ""; } } 

        public int SignalCount { get { return signalCount; } }

        public Bitrate ThroughputDisk { get { return var.ThroughputDisk; } set { var.ThroughputDisk = value; } }
        public Bitrate ThroughputBuffer { get { return var.ThroughputBuffer; } set { var.ThroughputBuffer = value; } }
        public long BufferBytes { get { return var.BufferBytes; } set { var.BufferBytes = value; } }
        public int BufferPct { get { return var.BufferPct; } set { var.BufferPct = value; } }
        public string BufferText { get { return var.BufferText; } }
    }

    //----------------------------------------------------------------

    [DataContract]
    public class HdStoreInfo
    {
        [DataMember]
        HdStoreType type;
        [DataMember]
        string name;
        [DataMember]
        UncPath uncPath;
        [DataMember]
        UncPath uncPathTemp;
        [DataMember]
        StoreEnabledState enabledState;
        /// <summary>
        /// size and sizeTemp are in gigabytes, as the sizeGb arguments show. maxSize and
        /// maxSizeTemp are whole gigabytes taken from the storage config.
        /// </summary>
        [DataMember]
        float size;
        [DataMember]
        float sizeTemp;
        [DataMember]
        int maxSize;
        [DataMember]
        int maxSizeTemp;
        /// <summary>
        /// time is a span in ticks, compared against maxTime counted in maxTimeUnit.
        /// </summary>
        [DataMember]
        long time;
        [DataMember]
        int maxTime;
        [DataMember]
        TimeSpanUnit maxTimeUnit;
        [DataMember]
        bool active;
        [DataMember]
        int signalCount;
        [DataMember]
        bool useUltraTpLicense;

        /// <summary> List of SubStores, if there are no subStores, this will be null </summary>
        [DataMember]
        List<HdSubStoreInfo> subStores;

        [DataMember]
        bool storeMigrationActive;


        /// <summary>
        /// Copies limits, units and paths from the config, and takes the measured values from the
        /// arguments. When temporary storage is disabled, its limit becomes 0 and its path an empty
        /// UncPath, so TempStorage reads false and TempSizeText is empty.
        /// </summary>
        public HdStoreInfo(HdStoreConfig cfg, float sizeGb, float sizeGbTemp, long timeSpan, bool written, int signals, List<HdSubStoreInfo> subStores, bool storeMigrationActive)
        {
            size = sizeGb;
            sizeTemp = sizeGbTemp;
            time = timeSpan;
            active = written;
            signalCount = signals;
            type = cfg.Type;
            name = cfg.Name;
            enabledState = cfg.EnabledState;
            var sc = cfg.Storage;
            maxSize = sc.SizeGB;
            maxTime = sc.TimeInUnits;
            maxTimeUnit = sc.TimeUnit;
            uncPath = new UncPath(sc.UncPath);
            var scTmp = cfg.TempStorage;
            maxSizeTemp = scTmp.Enabled ? scTmp.SizeGB : 0;
            uncPathTemp = scTmp.Enabled ? scTmp.UncPath : new UncPath("");
            this.useUltraTpLicense = cfg.UseUltraTimePeriod;
            // The list is kept by reference, not copied. A null list means there are no substores.
            this.subStores = subStores;
            this.storeMigrationActive = storeMigrationActive;
        }

        /// <summary>
        /// Builds an entry for a backup: inactive, enabled, no temp storage, and every size and
        /// time limit zero, so IsBackup is true and MaxTimeText shows 0 with the days unit.
        /// </summary>
        public HdStoreInfo(BackupInfo backup)
        {
            active = false;
            enabledState = StoreEnabledState.Enabled;
            signalCount = backup.SignalCount;
            type = backup.StoreType;
            name = backup.StoreName;
            uncPath = backup.Path;
            size = 0; maxSize = 0;
            sizeTemp = 0; maxSizeTemp = 0;
            uncPathTemp = new UncPath("");
            time = 0;
            maxTime = 0; maxTimeUnit = TimeSpanUnit.Days;
            TimePeriodConfig[] tpconfigList = backup.OriginConfig.TimePeriods;
            // Substores are created only when the origin config has time periods; otherwise
            // subStores stays null. They are created as plain HdSubStoreInfo, so
            // TimePeriodStoreCount counts none of them.
            if (tpconfigList != null && tpconfigList.Any())
            {
                subStores = new List<HdSubStoreInfo>();
                foreach (TimePeriodConfig tpconfig in tpconfigList)
                {
                    subStores.Add(new HdSubStoreInfo(HdSubStoreType.TimePeriod, tpconfig.Name, tpconfig.Comment));
                }
            }
        }

        public HdStoreType Type { get { return type; } }
        public string Name { get { return name; } }
        /// <summary>
        /// Dir and DirTemp return null instead of throwing when the path is null.
        /// </summary>
        public string Dir { get { if (uncPath != null) return uncPath.Dir; return null; } }
        public UncPath UncPath { get { return uncPath; } }
        public string DirTemp { get { if (uncPathTemp != null) return uncPathTemp.Dir; return null; } }
        public UncPath UncPathTemp { get { return uncPathTemp; } }
        public bool Enabled { get { return EnabledState == StoreEnabledState.Enabled; } }
        public StoreEnabledState EnabledState { get { return enabledState; } }
        /// <summary>
        /// Any record with zero size, zero size limit and zero time limit counts as a backup, which
        /// is how the backup constructor leaves them.
        /// </summary>
        public bool IsBackup { get { return size == 0 && maxSize == 0 && maxTime == 0; } }
        public bool Active { get { return active; } }
        public int SignalCount { get { return signalCount; } }
        public float Size { get { return size; } }
        public int MaxSize { get { return maxSize; } }
        /// <summary>
        /// Rounds the size up to one decimal: 12.34 becomes Ceiling(123.4)/10 = 12.4. The 0.#
        /// format drops a trailing zero, so 12.0 shows as 12.
        /// </summary>
        public string SizeText { get { return string.Format("{0} / {1}", (Math.Ceiling(size * 10) / 10).ToString("0.#"), MaxSizeText); } }
        public string MaxSizeText { get { return String.Format("{0} {1}", maxSize, Common.Properties.Resources.GB); } }
        /// <summary>
        /// The fill fraction is clamped to 0..1. With maxSize 0, a positive size divides to
        /// infinity and clamps to 1, while a zero size gives NaN.
        /// </summary>
        public double SizeRatio { get { return Math.Min(1.0, Math.Max(0.0, size / maxSize)); } }
        public float SizeTemp { get { return sizeTemp; } }
        public int MaxSizeTemp { get { return maxSizeTemp; } }
        public string TempSizeText 
        {
            get 
            {
                // A temp limit of 0 or below yields an empty string.
                if (maxSizeTemp <= 0)
                    return ""; 
                return string.Format("{0} / {1}", (Math.Ceiling(sizeTemp * 10) / 10).ToString("0.#"), MaxTempSizeText);
            }
        }
        public string MaxTempSizeText { get { return string.Format("{0} {1}", maxSizeTemp, Common.Properties.Resources.GB); } }
        public bool TempStorage { get { return maxSizeTemp > 0; } }
        /// <summary>
        /// This follows the same clamp as SizeRatio. With no temp storage the limit is 0, so the
        /// result is 1 or NaN; check TempStorage first.
        /// </summary>
        public double TempSizeRatio { get { return Math.Min(1.0, Math.Max(0.0, sizeTemp / maxSizeTemp)); } }
        public long Time { get { return time; } }
        public int MaxTime { get { return maxTime; } }
        public TimeSpanUnit MaxTimeUnit { get { return maxTimeUnit; } }
        public double TimeRatio 
        {
            get
            {
                // Converts the limit to ticks at 1 day per day, 7 per week, 30.5 per month and
                // 365.25 per year, and treats any other unit as days. For example, maxTime 2 in
                // Weeks is 14 days of ticks, so a time of 7 days yields 0.5.
                double t = maxTime * TimeSpan.FromDays(1).Ticks;
                if (maxTimeUnit == TimeSpanUnit.Weeks) t *= 7.0;
                else if (maxTimeUnit == TimeSpanUnit.Months) t *= 30.5;
                else if (maxTimeUnit == TimeSpanUnit.Years) t *= 365.25;
                return Math.Min(1.0, Math.Max(0.0, time / t));
            }
        }
        public string CurrentTimeText 
        { 
            get 
            {
                // Converts the covered ticks to days, then to the limit's unit. For example, 45
                // days in Months gives 45/30.5 ≈ 1.475, which rounds up to 1.5. A negative time is
                // not clamped here, unlike in TimeText.
                double n = time / (double)TimeSpan.FromDays(1).Ticks; 
                if (maxTimeUnit == TimeSpanUnit.Weeks) n /= 7.0;
                else if (maxTimeUnit == TimeSpanUnit.Months) n /= 30.5;
                else if (maxTimeUnit == TimeSpanUnit.Years) n /= 365.25;
                return string.Format("{0} / {1}", (Math.Ceiling(n * 10) / 10).ToString("0.#"), MaxTimeText); 
            } 
        }        
        public string TimeText
        {
            get
            {
                // A negative time shows as 0.
                double n = time < 0 ? 0 : time / (double)TimeSpan.FromDays(1).Ticks;
                if (maxTimeUnit == TimeSpanUnit.Weeks) n /= 7.0;
                else if (maxTimeUnit == TimeSpanUnit.Months) n /= 30.5;
                else if (maxTimeUnit == TimeSpanUnit.Years) n /= 365.25;
                return String.Format("{0} / {1}", (Math.Ceiling(n * 10) / 10).ToString("0.#"), MaxTimeText); 
            }
        }
        public string MaxTimeText 
        { 
            get 
            {
                // Any unit other than the four listed leaves the unit text empty, so only the
                // number and a trailing space are shown.
                string unitText = "";
                if (maxTimeUnit == TimeSpanUnit.Days) unitText = Common.Properties.Resources.DurationDays;
                else if (maxTimeUnit == TimeSpanUnit.Weeks) unitText = Common.Properties.Resources.DurationWeeks;
                else if (maxTimeUnit == TimeSpanUnit.Months) unitText = Common.Properties.Resources.DurationMonths;
                else if (maxTimeUnit == TimeSpanUnit.Years) unitText = Common.Properties.Resources.DurationYears;
                return string.Format("{0} {1}", maxTime, unitText);
            }
        }
        public bool UseUltraTpLicense { get { return this.useUltraTpLicense; } }

        /// <summary> List of Substores, </summary>
        public List<HdSubStoreInfo> SubStores { get { return subStores; } }
        /// <summary> Count of enabled time period substores </summary>
        public int TimePeriodStoreCount { get { return SubStores == null ? 0 : SubStores.Where(x => x is HdTimePeriodStoreInfo tpInfo && tpInfo.Enabled).Count(); } }
        public bool StoreMigrationActive { get { return storeMigrationActive; } }
    }

    /// <summary> To be able to transfer SubStores and the DataBaseStores abstractly we make some sort of "wrapper" for transfer </summary>
    [DataContract]
    [KnownType(typeof(HdTimePeriodStoreInfo))]
    public class HdSubStoreInfo
    {
        [DataMember]
        HdSubStoreType type;
        [DataMember]
        string name;
        [DataMember]
        string comment;
        /// <summary>
        /// The flag is stored inverted, so its default false means enabled for a new substore.
        /// Enabled inverts it in both directions.
        /// </summary>
        [DataMember]
        bool disabled;
        [DataMember]
        float size;
        [DataMember]
        int maxSize;
        [DataMember]
        long time;
        [DataMember]
        int maxTime;
        [DataMember]
        TimeSpanUnit maxTimeUnit;
        [DataMember]
        bool active;

        /// <summary>
        /// Only type, name and comment are set. Sizes, limits and times stay zero until the setters
        /// fill them, so IsBackup reads true until then.
        /// </summary>
        public HdSubStoreInfo(HdSubStoreType storeType, string storeName, string storeComment)
        {
            type = storeType;
            name = storeName;
            comment = storeComment;
        }
        public HdSubStoreType Type { get { return type; } }
        public string Name { get { return name; } }
        public string Comment { get { return comment; } }
        public bool Enabled { get { return !disabled; } set { disabled = !value; } }
        /// <summary>
        /// True while size, maxSize and maxTime are all zero, as they are right after construction.
        /// </summary>
        public bool IsBackup { get { return size == 0 && maxSize == 0 && maxTime == 0; } }
        public bool Active { get { return active; } set { active = value; } }

        public float Size { get { return size; } set { size = value; } }
        public int MaxSize { get { return maxSize; } set { maxSize = value; } }
        public string SizeText { get { return string.Format("{0} / {1}", (Math.Ceiling(size * 10) / 10).ToString("0.#"), MaxSizeText); } }
        public string MaxSizeText { get { return String.Format("{0} {1}", maxSize, Common.Properties.Resources.GB); } }
        /// <summary>
        /// Uses the same clamp as HdStoreInfo.SizeRatio: with maxSize 0, a positive size gives 1
        /// and a zero size gives NaN.
        /// </summary>
        public double SizeRatio { get { return Math.Min(1.0, Math.Max(0.0, size / maxSize)); } }

        public long Time { get { return time; } set { time = value; } }
        public int MaxTime { get { return maxTime; } set { maxTime = value; } }
        public TimeSpanUnit MaxTimeUnit { get { return maxTimeUnit; } set { maxTimeUnit = value; } }
        public double TimeRatio
        {
            get
            {
                // Uses the same unit factors as HdStoreInfo.TimeRatio: 7 days per week, 30.5 per
                // month, 365.25 per year, and one day per unit otherwise.
                double t = maxTime * TimeSpan.FromDays(1).Ticks;
                if (maxTimeUnit == TimeSpanUnit.Weeks) t *= 7.0;
                else if (maxTimeUnit == TimeSpanUnit.Months) t *= 30.5;
                else if (maxTimeUnit == TimeSpanUnit.Years) t *= 365.25;
                return Math.Min(1.0, Math.Max(0.0, time / t));
            }
        }
        public string CurrentTimeText
        {
            get
            {
                // A negative time is shown as is here but clamped to 0 in TimeText.
                double n = time / (double)TimeSpan.FromDays(1).Ticks;
                if (maxTimeUnit == TimeSpanUnit.Weeks) n /= 7.0;
                else if (maxTimeUnit == TimeSpanUnit.Months) n /= 30.5;
                else if (maxTimeUnit == TimeSpanUnit.Years) n /= 365.25;
                return string.Format("{0} / {1}", (Math.Ceiling(n * 10) / 10).ToString("0.#"), MaxTimeText);
            }
        }
        public string TimeText
        {
            get
            {
                double n = time < 0 ? 0 : time / (double)TimeSpan.FromDays(1).Ticks;
                if (maxTimeUnit == TimeSpanUnit.Weeks) n /= 7.0;
                else if (maxTimeUnit == TimeSpanUnit.Months) n /= 30.5;
                else if (maxTimeUnit == TimeSpanUnit.Years) n /= 365.25;
                return String.Format("{0} / {1}", (Math.Ceiling(n * 10) / 10).ToString("0.#"), MaxTimeText);
            }
        }
        public string MaxTimeText
        {
            get
            {
                // An unknown unit leaves the unit text empty.
                string unitText = "";
                if (maxTimeUnit == TimeSpanUnit.Days) unitText = Common.Properties.Resources.DurationDays;
                else if (maxTimeUnit == TimeSpanUnit.Weeks) unitText = Common.Properties.Resources.DurationWeeks;
                else if (maxTimeUnit == TimeSpanUnit.Months) unitText = Common.Properties.Resources.DurationMonths;
                else if (maxTimeUnit == TimeSpanUnit.Years) unitText = Common.Properties.Resources.DurationYears;
                return string.Format("{0} {1}", maxTime, unitText);
            }
        }
    }

    /// <summary> TimePeriodStore as part of HdSubStoreInfo wrapper </summary>
    [DataContract]
    public class HdTimePeriodStoreInfo : HdSubStoreInfo
    {
        /// <summary>
        /// Both names start as empty strings rather than null, and the setters accept any value.
        /// </summary>
        [DataMember]
        string databaseName = string.Empty;
        [DataMember]
        string databaseTableName = string.Empty;

        /// <summary>
        /// Passes type, name and comment to the base; the database names are filled in later
        /// through the setters. The KnownType on the base lets a list typed as HdSubStoreInfo carry
        /// this subclass through serialization. Only enabled instances of this subclass count
        /// toward HdStoreInfo.TimePeriodStoreCount.
        /// </summary>
        public HdTimePeriodStoreInfo(HdSubStoreType storeType, string storeName, string storeComment) : base(storeType, storeName, storeComment) { }
        public string DatabaseName { get { return databaseName; } set { databaseName = value; } }
        public string DatabaseTableName { get { return databaseTableName; } set { databaseTableName = value; } }
    }
}
