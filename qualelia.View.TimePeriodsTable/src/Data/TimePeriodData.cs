using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using qualelia.HD.Common;
using qualelia.SqlDialect;

namespace qualelia.View.TimePeriodsTable.Data
{
    /// <summary>
    /// One row of the table: a time period of a store and configuration, with its info fields
    /// and their metadata (display names, units, comments).
    /// </summary>
    public class TimePeriodData : IComparable<TimePeriodData>
    {
        private readonly TimePeriod timePeriod;
        private List<InfoFieldMetaData> metaData = new List<InfoFieldMetaData>();

        public TimePeriodData(TimePeriod timePeriod, string storeName, string timePeriodConfigName)
        {
            this.timePeriod = timePeriod;
            StoreName = storeName;
            TimePeriodConfigName = timePeriodConfigName;
        }

        public long Id => timePeriod.Id;
        public string HDId => StoreName + @"\" + TimePeriodConfigName + @"\" + Id.ToString(CultureInfo.InvariantCulture);
        public string Name => timePeriod.Name;
        public string StoreName { get; set; }
        public string TimePeriodConfigName { get; set; }
        public DateTime StartTimeUtc => DateTime.SpecifyKind(timePeriod.StartTime, DateTimeKind.Utc);
        public DateTime? EndTimeUtc => timePeriod.EndTime.HasValue ? DateTime.SpecifyKind(timePeriod.EndTime.Value, DateTimeKind.Utc) : (DateTime?)null;
        public DateTime StartTime => StartTimeUtc.ToLocalTime();
        public DateTime? EndTime => EndTimeUtc?.ToLocalTime();
        public double StartTrigger => timePeriod.StartTrigger;
        public double StopTrigger => timePeriod.StopTrigger;
        public string Comment => timePeriod.Comment;
        public bool AutoClosed => timePeriod.AutoClosed;
        public bool DataMissing => timePeriod.DataMissing;
        public List<TimePeriodInfoField> InfoFields => timePeriod.InfoFields ?? new List<TimePeriodInfoField>();

        public void SetMetaData(List<InfoFieldMetaData> list)
        {
            metaData = list ?? new List<InfoFieldMetaData>();
        }

        private InfoFieldMetaData FindMetaData(string name)
        {
            return metaData.FirstOrDefault(m => m.ColumnName == name) ?? metaData.FirstOrDefault(m => m.DisplayName == name);
        }

        /// <summary>
        /// The db column name of an info field given by display name (or by column name).
        /// </summary>
        public string GetDbColumnName(string name)
        {
            var m = FindMetaData(name);
            return m != null ? m.ColumnName : name;
        }

        /// <summary>
        /// The value of an info field by db column name, in the active unit system for numbers.
        /// </summary>
        public bool GetInfoFieldValue(string name, out object value)
        {
            value = null;
            string column = GetDbColumnName(name);
            foreach (var field in InfoFields)
            {
                if (field.Name != column || field.Value == null)
                    continue;
                value = field.Value;
                var m = FindMetaData(column);
                if (m != null && (m.UnitFactor != 1 || m.UnitOffset != 0) && !(value is string) && !(value is bool))
                {
                    try
                    {
                        value = Convert.ToDouble(value, CultureInfo.InvariantCulture) * m.UnitFactor + m.UnitOffset;
                    }
                    catch (FormatException)
                    {
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The text of a standard field by its column name; empty for an unknown name.
        /// </summary>
        public string GetFieldValue(string columnName)
        {
            if (columnName == StandardColumns.Name) return Name;
            if (columnName == StandardColumns.StoreName) return StoreName;
            if (columnName == StandardColumns.TimePeriodConfigName) return TimePeriodConfigName;
            if (columnName == StandardColumns.StartTime) return StartTime.ToString();
            if (columnName == StandardColumns.EndTime) return EndTime?.ToString() ?? string.Empty;
            if (columnName == StandardColumns.StartTrigger) return StartTrigger.ToString();
            if (columnName == StandardColumns.StopTrigger) return StopTrigger.ToString();
            if (columnName == StandardColumns.AutoClosed) return AutoClosed.ToString();
            if (columnName == StandardColumns.DataMissing) return DataMissing.ToString();
            return string.Empty;
        }

        public string GetUnit(string name)
        {
            var m = FindMetaData(name);
            if (m == null) return string.Empty;
            return string.IsNullOrEmpty(m.ScaledUnit) ? m.Unit : m.ScaledUnit;
        }

        public string GetComment1(string name) => FindMetaData(name)?.Comment1;

        public string GetComment2(string name) => FindMetaData(name)?.Comment2;

        /// <summary>
        /// Same period (store, configuration and id) with the same content.
        /// </summary>
        public bool IsSame(TimePeriodData other)
        {
            if (other == null || !Equals(other)) return false;
            return Name == other.Name && StartTimeUtc == other.StartTimeUtc && EndTimeUtc == other.EndTimeUtc
                && StartTrigger == other.StartTrigger && StopTrigger == other.StopTrigger && Comment == other.Comment
                && AutoClosed == other.AutoClosed && DataMissing == other.DataMissing
                && InfoFields.Count == other.InfoFields.Count
                && InfoFields.Zip(other.InfoFields, (a, b) => a.Name == b.Name && Equals(a.Value?.ToString(), b.Value?.ToString())).All(x => x);
        }

        /// <summary>
        /// Orders by start time, then store, configuration and id.
        /// </summary>
        public int CompareTo(TimePeriodData other)
        {
            if (other == null) return 1;
            int c = StartTimeUtc.CompareTo(other.StartTimeUtc);
            if (c == 0) c = string.CompareOrdinal(StoreName, other.StoreName);
            if (c == 0) c = string.CompareOrdinal(TimePeriodConfigName, other.TimePeriodConfigName);
            if (c == 0) c = Id.CompareTo(other.Id);
            return c;
        }

        public override bool Equals(object obj)
        {
            return obj is TimePeriodData other && Id == other.Id && StoreName == other.StoreName && TimePeriodConfigName == other.TimePeriodConfigName;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode() ^ (StoreName ?? "").GetHashCode() ^ (TimePeriodConfigName ?? "").GetHashCode();
        }
    }

    /// <summary>
    /// Orders live rows: one entry per period (store, configuration, id), sorted by start time.
    /// </summary>
    public class LiveTimePeriodDataComparer : IComparer<TimePeriodData>
    {
        public int Compare(TimePeriodData x, TimePeriodData y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return -1;
            return x.CompareTo(y);
        }
    }

    /// <summary>
    /// The grid's list of rows; AddRange/RemoveRange change it with one reset notification.
    /// </summary>
    public class TimePeriodDataSource : System.ComponentModel.BindingList<TimePeriodData>
    {
        public TimePeriodDataSource()
        {
        }

        public TimePeriodDataSource(IEnumerable<TimePeriodData> items) : base(items.ToList())
        {
        }

        public TimePeriodDataSource Clone()
        {
            return new TimePeriodDataSource(this);
        }

        public int FindIndex(Predicate<TimePeriodData> match)
        {
            for (int i = 0; i < Count; i++)
                if (match(this[i]))
                    return i;
            return -1;
        }

        public void AddRange(IEnumerable<TimePeriodData> items)
        {
            if (items == null) return;
            Change(() => { foreach (var item in items) Add(item); });
        }

        public void RemoveRange(IEnumerable<TimePeriodData> items)
        {
            if (items == null) return;
            Change(() => { foreach (var item in items.ToList()) Remove(item); });
        }

        private void Change(Action action)
        {
            RaiseListChangedEvents = false;
            try
            {
                action();
            }
            finally
            {
                RaiseListChangedEvents = true;
                ResetBindings();
            }
        }
    }

    public enum TimePeriodColumnType
    {
        StandardColumn,
        InfoFieldColumn,
        Undefined
    }
}
