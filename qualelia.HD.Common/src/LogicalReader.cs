/*
 * Defines the serializable payloads that carry time-based, length-based and event data to a
 * writer, plus a folder tree of event signals and time-period records with their metadata and
 * responses. Each writer payload reports a ByteSize by adding fixed byte counts to the lengths of
 * its arrays and nested items, and nulls count as zero. TimeWriterData can also dump a timestamp
 * and byte count for each blob and slice. DynEventFolder holds subfolders and signals in hash sets
 * keyed by folder name and parent id, and merges, copies and re-paths them recursively. TimePeriod
 * and TimePeriodWriterData convert into each other, dropping the ids on the way.
 */
using qualelia.HD.ProtoBuf;
using ProtoBuf;
using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text.Json.Serialization;
using System.Collections;

namespace qualelia.HD.Common
{
    [DataContract]
    [ProtoContract]
    public class TimeWriterData : HdWriterData
    {
        /// <summary>
        /// The second constructor stores the caller's lists by reference, and they may be null;
        /// ByteSize and DumpDebugInfo skip a null list.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public List<HdWriterBlob> Blobs;
        [DataMember]
        [ProtoMember(2)]
        public List<TimeWriterSlice> Slices;
        [DataMember]
        [ProtoMember(3)]
        public bool GapExpected;

        /// <summary>
        /// Starts with empty lists, so callers can add to them at once.
        /// </summary>
        public TimeWriterData()
        {
            Blobs = new List<HdWriterBlob>();
            Slices = new List<TimeWriterSlice>();
            GapExpected = false;
        }

        /// <summary>
        /// GapExpected is not set here and keeps its default of false.
        /// </summary>
        public TimeWriterData(List<TimeWriterSlice> slices, List<HdWriterBlob> blobs)
        {
            Blobs = blobs;
            Slices = slices;
        }

        public override int ByteSize
        {
            get
            {
                // Adds only the sizes of the blobs and slices, with no fixed overhead of its own,
                // and a null element counts as 0; GapExpected is not counted.
                int extraBytes = 0;
                if (Blobs != null)
                    foreach (HdWriterBlob blob in Blobs)
                        extraBytes += (blob != null) ? blob.ByteSize : 0;
                if (Slices != null)
                    foreach (TimeWriterSlice slice in Slices)
                        extraBytes += (slice != null) ? slice.ByteSize : 0;
                return extraBytes;
            }
        }

        public override string DumpDebugInfo()
        {
            StringBuilder dump = new StringBuilder();
            if ((Blobs != null) && (Blobs.Count>0))
            {
                dump.AppendFormat("Blobs: {0}\r\n", Blobs.Count);
                foreach (var Blob in Blobs)
                {
                    long stamp_utc;
                    int nb_bytes;
                    // In ProtoBuf format the first 8 bytes are skipped, so the Int64 is read from
                    // bytes 12 to 19 of DataX; otherwise it is read from bytes 4 to 11. A DataX
                    // shorter than that makes BitConverter throw.
                    int header_offset = Blob.DataFormat == HdWriterFormat.ProtoBuf ? 8 : 0;
                    // The Int64 is used as DateTime ticks and only the time of day is printed. A
                    // tick value outside the DateTime range throws.
                    stamp_utc = BitConverter.ToInt64(Blob.DataX, header_offset + 4);
                    // For blobs the byte count is an Int32 read from DataY at the header offset,
                    // not the array length.
                    nb_bytes = BitConverter.ToInt32(Blob.DataY, header_offset);
                    dump.AppendFormat("Data: {0} with {1} data bytes\r\n", new DateTime(stamp_utc).ToString("HH:mm:ss.fff"), nb_bytes);
                }
            }
            if ((Slices != null) && (Slices.Count > 0))
            {
                dump.AppendFormat("Slices: {0}\r\n", Slices.Count);
                foreach (var Slice in Slices)
                {
                    long stamp_utc;
                    int nb_bytes;
                    int header_offset = Slice.DataFormat == HdWriterFormat.ProtoBuf ? 8 : 0;
                    stamp_utc = BitConverter.ToInt64(Slice.DataX, header_offset + 4);
                    // For slices the byte count is simply the length of DataY.
                    nb_bytes = Slice.DataY.Length;
                    dump.AppendFormat("Data: {0} with {1} data bytes for signal {2}\r\n", new DateTime(stamp_utc).ToString("HH:mm:ss.fff"), nb_bytes, Slice.IndexConfig);
                }
            }
            if (GapExpected)
                dump.AppendLine("Gap expected");
            return dump.ToString();
        }
    }

    [DataContract]
    [ProtoContract]
    public class TimeWriterSlice
    {
        /// <summary>
        /// Holds the DataType in its short form so that both serializers can carry it; the Type
        /// property decodes it again.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public short IntType;
        /// <summary>
        /// Set from an int by a cast to UInt16. In an unchecked context, values wrap: 70000 becomes
        /// 4464.
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public UInt16 IndexConfig;

        [DataMember]
        [ProtoMember(3)]
        public byte[] DataX; 

        [DataMember]
        [ProtoMember(4)]
        public byte[] DataY;

        /// <summary>
        /// Has neither DataMember nor ProtoMember, so it is lost in serialization and must be set
        /// locally before DumpDebugInfo reads the slice.
        /// </summary>
        public HdWriterFormat DataFormat;

        public TimeWriterSlice() { }

        public TimeWriterSlice(DataType type, int iConfig, byte[] x_data, byte[] y_data)
        {
            IntType = type.ToShort();
            IndexConfig = (UInt16)iConfig;
            DataX = x_data;
            DataY = y_data;
        }

        public DataType Type
        {
            get { return DataType.FromShort(IntType); }
        }

        public virtual int ByteSize
        {
            get
            {
                // Fixed 4 bytes plus both array lengths. For example, DataX of 16 bytes and DataY
                // of 100 bytes give 120.
                return 4 + ((DataX == null) ? 0 : DataX.Length) + ((DataY == null) ? 0 : DataY.Length);
            }
        }
    }

    [DataContract]
    [ProtoContract(UseProtoMembersOnly = true)]
    public class LengthWriterData : HdWriterData
    {
        [DataMember]
        [ProtoMember(1)]
        public int LocationId;
        [DataMember]
        [ProtoMember(2)]
        public string Product;

        /// <summary>
        /// The enum is stored as one byte; an enum value above 255 would lose its high bits in the
        /// cast.
        /// </summary>
        [ProtoMember(3)]
        public byte IntTypeX;

        [DataMember]
        [ProtoMember(4)]
        public byte[] DataX;
        [DataMember]
        [ProtoMember(5)]
        public List<HdWriterBlob> Blobs;
        [DataMember]
        [ProtoMember(6)]
        public List<LengthWriterSlice> Slices;

        /// <summary>
        /// Has no ProtoMember, so protobuf carries this value only through IntTypeX.
        /// </summary>
        [DataMember]
        public DataTypeX TypeX
        {
            get { return (DataTypeX)IntTypeX; }
            set { IntTypeX = (byte)value; }
        }

        public LengthWriterData()
        {
            Blobs = new List<HdWriterBlob>();
            Slices = new List<LengthWriterSlice>();
        }

        /// <summary>
        /// Also creates empty blob and slice lists, so the collections match those of the
        /// parameterless constructor.
        /// </summary>
        public LengthWriterData(int locationId, string product, DataTypeX x_type, byte[] x_data)
        {
            Blobs = new List<HdWriterBlob>();
            Slices = new List<LengthWriterSlice>();
            LocationId = locationId;
            Product = product;
            TypeX = x_type;
            DataX = x_data;
        }

        public override int ByteSize
        {
            get
            {
                // Fixed 5 bytes plus DataX length plus the size ByteSizeCalulator gives for
                // Product, then each non-null blob and slice. For example, an 8-byte DataX and a
                // slice with a 40-byte DataY add 5 + 8 + 43, plus the Product size.
                int extraBytes = 5 + ((DataX != null) ? DataX.Length : 0) + ByteSizeCalulator.Calculate(Product);
                if (Blobs != null)
                    foreach (HdWriterBlob blob in Blobs)
                        extraBytes += (blob != null) ? blob.ByteSize : 0;
                if (Slices != null)
                    foreach (LengthWriterSlice slice in Slices)
                        extraBytes += (slice != null) ? slice.ByteSize : 0;
                return extraBytes;
            }
        }
    }

    [DataContract]
    [ProtoContract(UseProtoMembersOnly = true)]
    public class LengthWriterSlice
    {
        [DataMember]
        [ProtoMember(1)]
        public UInt16 IndexConfig;

        [ProtoMember(2)]
        public byte IntTypeY;

        [DataMember]
        [ProtoMember(3)]
        public byte[] DataY;

        /// <summary>
        /// Not serialized by either serializer; it is set only locally.
        /// </summary>
        public HdWriterFormat DataFormat;

        [DataMember]
        public DataTypeY TypeY
        {
            get { return (DataTypeY)IntTypeY; }
            set { IntTypeY = (byte)value; }
        }

        public LengthWriterSlice() { }

        public LengthWriterSlice(int iConfig, DataTypeY y_type, byte[] y_data)
        {
            IndexConfig = (UInt16)iConfig;
            TypeY = y_type;
            DataY = y_data;
        }

        public virtual int ByteSize
        {
            get
            {
                // Fixed 3 bytes plus DataY length, so a 40-byte DataY gives 43.
                return 3 + ((DataY != null) ? DataY.Length : 0);
            }
        }
    }


    [DataContract]
    [ProtoContract]
    public class EventWriterData : HdWriterData
    {
        [DataMember]
        [ProtoMember(1)]
        public List<EventWriterItem> Items;

        public EventWriterData()
        {
            Items = new List<EventWriterItem>();
        }

        /// <summary>
        /// Stores the caller's list by reference; a null list gives a ByteSize of 0.
        /// </summary>
        public EventWriterData(List<EventWriterItem> items)
        {
            Items = items;
        }

        public override int ByteSize
        {
            get
            {
                int extraBytes = 0;
                if (Items != null)
                {
                    // The items are structs and cannot be null, so no null check is needed for
                    // each one.
                    foreach (EventWriterItem item in Items)
                        extraBytes += item.ByteSize;
                }
                return extraBytes;
            }
        }
    }

    [DataContract]
    [ProtoContract]
    public struct EventWriterItem
    {
        [DataMember]
        [ProtoMember(1)]
        public UInt16 IndexConfig;
        [DataMember]
        [ProtoMember(2)]
        public long Stamp;
        /// <summary>
        /// Protobuf tag 7 sits out of declaration order; the wire format is set by the tag numbers,
        /// so existing tags must not be renumbered.
        /// </summary>
        [DataMember]
        [ProtoMember(7)]
        public long Duration;
        [DataMember]
        [ProtoMember(3)]
        public int Status;
        [DataMember]
        [ProtoMember(4)]
        public float[] Floats;
        [DataMember]
        [ProtoMember(5)]
        public string[] Texts;
        [DataMember]
        [ProtoMember(6)]
        public byte[][] Blobs;

        /// <summary>
        /// Duration starts at 0; use the other constructor to set it.
        /// </summary>
        public EventWriterItem(int iConfig, long stampUtc, bool inSlope, bool outSlope,
          float[] floats = null, string[] texts = null, byte[][] blobs = null)
        {
            Stamp = stampUtc;
            Duration = 0;
            IndexConfig = (UInt16)iConfig;
            // Packs the two slope flags into bits: inSlope alone gives 1, outSlope alone gives 2,
            // and both give 3.
            Status = ((inSlope ? 1 : 0) + (outSlope ? 2 : 0));
            Floats = floats;
            Texts = texts;
            Blobs = blobs;
        }

        /// <summary>
        /// Chains to the first constructor for every other field and then overwrites Duration.
        /// </summary>
        public EventWriterItem(int iConfig, long stampUtc, long duration, bool inSlope, bool outSlope,
            float[] floats = null, string[] texts = null, byte[][] blobs = null)
            :this(iConfig, stampUtc, inSlope, outSlope, floats, texts, blobs)
        {
            Duration = duration;
        }

        public int ByteSize
        {
            get
            {
                // Starts from a fixed 14 bytes, adds 4 per float, the ByteSizeCalulator size of
                // each text and the length of each non-null blob. For example, 3 floats and one
                // 5-byte blob give 14 + 12 + 5 = 31.
                int extraBytes = 14;
                if (Floats!=null)
                {
                    extraBytes += Floats.Length * 4;
                }
                if (Texts != null)
                    foreach (string text in Texts)
                        extraBytes += ByteSizeCalulator.Calculate(text);
                if (Blobs != null)
                    foreach (byte[] blob in Blobs)
                        extraBytes += blob != null ? blob.Length : 0;
                return extraBytes;
            }
        }
    }

    [DataContract]
    public class DynEventFolder : HdReaderSignal
    {
        [DataMember]
        private HashSet<DynEventFolder> subFolders;
        [DataMember]
        private HashSet<DynEventReaderSignal> signals;
        [DataMember]
        private string folderName;
        [DataMember]
        private string parentId;
        [DataMember]
        private string path;
        /// <summary>
        /// A new folder starts with empty subfolder and signal sets.
        /// </summary>
        public DynEventFolder(string Id, string folderName, string parentId, string path) : base(Id, false, false, false)
        {        
            this.folderName = folderName;
            this.parentId = parentId;
            this.path = path;
            subFolders = new HashSet<DynEventFolder>();
            signals = new HashSet<DynEventReaderSignal>();
        }
        /// <summary>
        /// Makes a deep copy of the subfolder tree by recursion. The signal set is new, but it
        /// holds the same signal objects. The info dictionary is new, but its List values are
        /// shared with the source.
        /// </summary>
        public DynEventFolder(DynEventFolder other)
            : this(other.Id, other.FolderName, other.parentId, other.path)
        {
            signals = new HashSet<DynEventReaderSignal>(other.signals);
            subFolders = new HashSet<DynEventFolder>(other.SubFolders.Count);
            foreach (var folder in other.subFolders)
            {
                subFolders.Add(new DynEventFolder(folder));
            }
            infoFields = new Dictionary<string, List<string>>(other.InfoFields);
        }
        public override LogicalType Type
        {
            get
            {
                return LogicalType.DynEvent;
            }
        }
        public override HdSegmentText Text
        {
            get
            {
                // Only the folder name fills the text; the other three parts are empty.
                return new HdSegmentText(folderName, "", "", "");
            }
        }
        
        /// <summary>
        /// Walks the tree depth first and lazily: the signals of all subfolders come out before
        /// this folder's own signals. Folders themselves are never yielded.
        /// </summary>
        public IEnumerable<HdReaderSignal> GetChildSignals()
        {
            foreach (var f in SubFolders)
            {
                var temp = f.GetChildSignals();
                foreach (var k in temp)
                    yield return k;
            }
            foreach (var sig in signals)
            {
                yield return sig;
            }
        }
        /// <summary>
        /// Subfolders live in a hash set keyed by Equals and GetHashCode, which use FolderName and
        /// ParentId, so a folder must not have either changed while it is in a set, or lookups such
        /// as TryGetValue in UpdateFolder will miss it.
        /// </summary>
        [JsonIgnore]
        public HashSet<DynEventFolder> SubFolders
        {
            get { return subFolders; }
            set { subFolders = value; }
        }
        [JsonIgnore]
        public HashSet<DynEventReaderSignal> Signals
        {
            get { return signals; }
            set { signals = value; }
        }
        [JsonIgnore]
        public string FolderName
        {
            get { return folderName; }
            set { folderName = value; }
        }
        /// <summary>
        /// Full foldername of folder e.g.Alarms/Temperature/GVP*
        /// </summary>
        public string Path
        {
            get { return path; }
            set { path = value; }
        }
        [JsonIgnore]
        public string ParentId
        {
            get { return parentId; }
            set { parentId = value; }
        }
        /// <summary>
        /// Rewrites the path of every descendant from this folder's Path. For example, Path
        /// "Alarms" with child "Temperature" and grandchild "GVP" gives "Alarms/Temperature" and
        /// "Alarms/Temperature/GVP".
        /// </summary>
        public void UpdateSubPaths()
        {
            foreach (var f in SubFolders)
            {
                f.Path = Path + "/" + f.FolderName;
                f.UpdateSubPaths();
            }
        }
        /// <summary>
        /// Signals with a matching Id are replaced, never duplicated. Subfolders are merged by
        /// folder equality, so an existing equal folder is updated with the new one's content.
        /// </summary>
        public void UpdateFolder(DynEventFolder newFolder)
        {
            //first update all signals so they get the correct new parentfolder
            foreach (var sig in newFolder.Signals)
            {
                // Re-parents each incoming signal to this folder before it replaces any signal
                // with the same Id.
                sig.ParentFolder = this;
                signals.RemoveWhere(signal => signal.Id == sig.Id);
                signals.Add(sig);
            }
            //then update existing and add new sub folders
            foreach (var folder in newFolder.SubFolders)
            {
                // A new folder that has no equal here is adopted as the same object, not copied,
                // so it now belongs to both trees. An equal folder instead receives the new
                // content recursively.
                if (subFolders.TryGetValue(folder, out var existing))
                    existing.UpdateFolder(folder);
                else
                    subFolders.Add(folder);
            }
            // Takes over the other folder's info dictionary by reference rather than merging it.
            infoFields = newFolder.infoFields;
        }
        public DynEventFolder ConvertToDumyFolder()
        {
            // The copy keeps this folder's signals and info fields, but each direct subfolder is
            // then replaced by an empty shell with the same id, name, parent and path. Deeper
            // levels are dropped.
            var dummyFolder = new DynEventFolder(this);
            var subs = new HashSet<DynEventFolder>();
            foreach (var folder in dummyFolder.SubFolders)
            {
                subs.Add(new DynEventFolder(folder.Id, folder.FolderName, folder.ParentId, folder.Path));
            }
            dummyFolder.SubFolders = subs;
            return dummyFolder;
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as DynEventFolder);
        }
        public bool Equals(DynEventFolder other)
        {
            // Two folders are equal only when name, parent id and the base equality all match.
            if (other == null || !this.folderName.Equals(other.folderName))
                return false;
            if (parentId != other.parentId)
                return false;
            return base.Equals(other);
        }
        public override int GetHashCode()
        {
            const int p = 16777619;
            int hash = base.GetHashCode();
            // The multiply-and-xor steps run unchecked, so overflow wraps instead of throwing. A
            // null folder name adds 0.
            unchecked
            {
                hash = (hash * p) ^ (folderName?.GetHashCode() ?? 0);
                hash = (hash * p) ^ parentId.GetHashCode();
            }
            return hash;
        }

        /// <summary>
        /// Removes a "[" followed by one digit and ":", or else any single bracket, and parses what
        /// is left. For example, "[1:42]" gives 42, but "[12:5]" leaves "12:5" and gives -1, as
        /// does an empty string. A null string makes Regex.Replace throw.
        /// </summary>
        public static int ConvertIdStringToNumber(string idStr)
        {
            const string pattern = @"\[[0-9]:|[\[\]]";
            if (int.TryParse(Regex.Replace(idStr, pattern, string.Empty), out int idInt))
                return idInt;
            else return -1;
        }

        /// <summary>
        /// Builds the form that ConvertIdStringToNumber reads back: 42 becomes "[1:42]".
        /// </summary>
        public static string ConvertIdNumberToString(int id)
        {
            return "[1:" + id.ToString() + "]";
        }
    }
    [DataContract]
    public class TimePeriodMetaData
    {
        [DataMember]
        public int Id;
        [DataMember]
        public string InfoColumnName;
        [DataMember]
        public string DisplayName;
        [DataMember]
        public string Comment1;
        [DataMember]
        public string Comment2;
        [DataMember]
        public string Unit;
        [DataMember]
        public string UnitId;
        /// <summary>
        /// Holds the DbDataType as an int for serialization; the DbDataType property casts it back.
        /// </summary>
        [DataMember]
        public int Type;
        /// <summary>
        /// Private but marked DataMember, so it is still serialized.
        /// </summary>
        [DataMember]
        bool notNull;

        [DataMember]
        object defaultValue;
        
        /// <summary>
        /// Only this internal constructor sets a real Id; the public constructors pass or set -1.
        /// </summary>
        internal TimePeriodMetaData(int id, string infoColName, string displayName, string comment1, string comment2, string unit, string unitId, qualelia.SqlDialect.DbDataType type, bool notNull, object defaultVal)
        {
            Id = id;
            InfoColumnName = infoColName;
            DisplayName = displayName;
            Comment1 = comment1;
            Comment2 = comment2;
            Unit = unit;
            UnitId = unitId;
            Type = (int)type;
            NotNull = notNull;
            defaultValue = defaultVal;
        }

        public TimePeriodMetaData(string infoColName, string displayName, string comment1, string comment2, string unit, string unitId, qualelia.SqlDialect.DbDataType type, bool notNull, object defaultVal)
            :this(-1, infoColName, displayName, comment1, comment2, unit, unitId, type, notNull, defaultVal)
        { }

        public TimePeriodMetaData()
        {
            Id = -1;
            notNull = false;
            defaultValue = null;
        }

        /// <summary>
        /// Copies all fields, and DefaultValue is copied by reference.
        /// </summary>
        public TimePeriodMetaData(TimePeriodMetaData other)
            :this(other.Id, other.InfoColumnName, other.DisplayName, other.Comment1, other.Comment2, other.Unit, other.UnitId, other.DbDataType, other.NotNull, other.DefaultValue)
        { }

        public qualelia.SqlDialect.DbDataType DbDataType
        {
            get { return (qualelia.SqlDialect.DbDataType)Type; }
        }

        public bool NotNull
        {
            get { return notNull; }
            set { notNull = value; }
        }

        public object DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        public bool IsSame(TimePeriodMetaData other, bool ignoreMetaId = false, bool ignoreColumnName = false)
        {
            if (other == null)
                return false;
            if (!ignoreMetaId && this.Id != other.Id)
                return false;
            // A null default on exactly one side makes the two differ.
            if ((DefaultValue == null && other.DefaultValue != null) || (DefaultValue != null && other.DefaultValue == null))
                return false;
            // Uses the boxed value's Equals, which is type-sensitive: a default of int 0 against
            // long 0 is not the same.
            if (DefaultValue != null && !DefaultValue.Equals(other.DefaultValue))
                return false;
            // Compares the rest by value; with ignoreColumnName set, two entries that differ only
            // in column name still match.
            if (other != null &&
                (ignoreColumnName || InfoColumnName == other.InfoColumnName) &&
                DisplayName == other.DisplayName &&
                Comment1 == other.Comment1 &&
                Comment2 == other.Comment2 &&
                Unit == other.Unit &&
                UnitId == other.UnitId &&
                Type == other.Type &&
                NotNull == other.NotNull)
                return true;
            else
                return false;
        }

    }

    [Serializable]
    [DataContract]
    public struct TimePeriodInfoField
    {
        [DataMember]
        public string Name;
        [DataMember]
        public object Value;

        /// <summary>
        /// With a string argument, C# picks the string overload; both overloads store the value the
        /// same way.
        /// </summary>
        public TimePeriodInfoField(string name, object value) 
        { 
            Name = name;
            Value = value;
        }

        public TimePeriodInfoField(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
    

    [Serializable]
    [DataContract]
    public class TimePeriod
    {
        [DataMember]
        public long Id;
        [DataMember]
        public string Name;
        [DataMember]
        public DateTime StartTime;
        [DataMember]
        public DateTime? EndTime;
        [DataMember]
        public double StartTrigger;
        [DataMember]
        public double StopTrigger;
        [DataMember]
        public string Comment;
        [DataMember]
        public int MetaDataId;
        [DataMember]
        public bool AutoClosed;
        [DataMember]
        public bool DataMissing;
        [DataMember]
        public List<TimePeriodInfoField> InfoFields;

        /// <summary>
        /// This internal constructor is the only one that sets a caller-given Id.
        /// </summary>
        internal TimePeriod(int id, string name, DateTime startTime, DateTime? endTime, double startTrigger, double stopTrigger, string comment, int metaDataId, bool autoClosed, bool dataMissing, List<TimePeriodInfoField> infoFields)
        {
            Id = id;
            Name = name;
            StartTime = startTime;
            EndTime = endTime;
            StartTrigger = startTrigger;
            StopTrigger = stopTrigger;
            Comment = comment;
            MetaDataId = metaDataId;
            AutoClosed = autoClosed;
            DataMissing = dataMissing;
            InfoFields = infoFields;
        }

        /// <summary>
        /// The parameter order differs from the internal constructor: autoClosed and dataMissing
        /// come before metaDataId, so mind the order when switching between the two.
        /// </summary>
        public TimePeriod(string name, DateTime startTime, DateTime? endTime, double startTrigger, double stopTrigger, string comment,  bool autoClosed, bool dataMissing, int metaDataId, List<TimePeriodInfoField> infoFields)
            :this(-1, name, startTime, endTime, startTrigger, stopTrigger, comment, metaDataId, autoClosed, dataMissing, infoFields)
        { }

        /// <summary>
        /// The writer data has no Id or MetaDataId, so both become -1. InfoFields is shared by
        /// reference.
        /// </summary>
        public TimePeriod(TimePeriodWriterData writeData)
            : this(-1, writeData.Name, writeData.StartTime, writeData.EndTime, writeData.StartTrigger, writeData.StopTrigger, writeData.Comment,-1, writeData.AutoClosed, writeData.DataMissing,
            writeData.InfoFields)
        { }

        /// <summary>
        /// Both Id and MetaDataId start at -1, and the info list starts empty.
        /// </summary>
        public TimePeriod()
        {
            Id = -1;
            MetaDataId = -1;
            InfoFields = new List<TimePeriodInfoField>();
        }

        /// <summary>
        /// Copies every field into this instance; InfoFields is shared with the other object, not
        /// copied.
        /// </summary>
        public void Clone(TimePeriod other)
        {
            Id = other.Id;
            Name = other.Name;
            StartTime = other.StartTime;
            EndTime = other.EndTime;
            StartTrigger = other.StartTrigger;
            StopTrigger = other.StopTrigger;
            Comment = other.Comment;
            MetaDataId = other.MetaDataId;
            AutoClosed = other.AutoClosed;
            DataMissing = other.DataMissing;
            InfoFields = other.InfoFields;
        }

        public override string ToString()
        {
            // Prints "NULL" for a missing name or an open end time; the start time always uses the
            // same full format.
            return string.Format("{0} ({1:yyyy-MM-dd HH:mm:ss.fff} -> {2})", Name ?? "NULL", StartTime, EndTime?.ToString("yyyy-MM-dd HH:mm:ss.fff") ?? "NULL");
        }
    }

    /// <summary>
    /// Holds the fields of TimePeriod except Id and MetaDataId, so a round trip through this type
    /// resets both to -1.
    /// </summary>
    [DataContract]
    public class TimePeriodWriterData
    {
        [DataMember]
        public string Name;
        [DataMember]
        public DateTime StartTime;
        [DataMember]
        public DateTime? EndTime;
        [DataMember]
        public double StartTrigger;
        [DataMember]
        public double StopTrigger;
        [DataMember]
        public string Comment;
        [DataMember]
        public bool AutoClosed;
        [DataMember]
        public bool DataMissing;
        [DataMember]
        public List<TimePeriodInfoField> InfoFields;

        /// <summary>
        /// Shares the time period's InfoFields list rather than copying it.
        /// </summary>
        public TimePeriodWriterData(TimePeriod tp)
            :this(tp.Name, tp.StartTime, tp.EndTime, tp.StartTrigger, tp.StopTrigger, tp.Comment, tp.AutoClosed, tp.DataMissing, tp.InfoFields)
        { }

        public TimePeriodWriterData(string name, DateTime startTime, DateTime? endTime, double startTrigger, double stopTrigger, string comment, bool autoClosed, bool dataMissing, List<TimePeriodInfoField> infoFields)
        {
            Name = name;
            StartTime = startTime;
            EndTime = endTime;
            StartTrigger = startTrigger;
            StopTrigger = stopTrigger;
            Comment = comment;
            InfoFields = infoFields;
            AutoClosed = autoClosed;
            DataMissing = dataMissing;
        }

        public TimePeriodWriterData()
        {
            InfoFields = new List<TimePeriodInfoField>();
        }
    }

    [DataContract]
    public class TimePeriodResponse
    {
        [DataMember]
        public bool Success;
        [DataMember]
        public bool IsRecoverable;
        [DataMember]
        public TimePeriod TimePeriod;
        [DataMember]
        public List<TimePeriod> TimePeriods;
        [DataMember]
        public string Error;

        /// <summary>
        /// Only TimePeriod is filled here and TimePeriods stays null. The error text defaults to
        /// empty, not null, and isRecoverable defaults to true.
        /// </summary>
        public TimePeriodResponse(TimePeriod result, bool success, bool isRecoverable = true, string error = "")
        {
            TimePeriod = result;
            Success = success;
            IsRecoverable = isRecoverable;
            Error = error;
        }

        /// <summary>
        /// Only TimePeriods is filled here, and TimePeriod stays null.
        /// </summary>
        public TimePeriodResponse(List<TimePeriod> results, bool success, bool isRecoverable = true, string error = "")
        {
            TimePeriods = results;
            Success = success;
            IsRecoverable = isRecoverable;
            Error = error;
        }

        /// <summary>
        /// Neither result field is set, so both stay null.
        /// </summary>
        public TimePeriodResponse(bool success, bool isRecoverable = true, string error="")
        {
            Success = success;
            IsRecoverable = isRecoverable;
            Error = error;
        }
    }
}
