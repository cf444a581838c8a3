using System;

namespace qualelia.Server.Archiver
{
    public enum ArchiverFileStatusEnum
    {
        Stopped,
        WaitForTrigger,
        Recording,
        PostTrigger,
        PausedWaitForTrigger,
        PausedRecording,
        PausedPostTrigger
    }

    public enum TriggerHandlingMode
    {
        Ignore,
        Overlapped,
        Extend,
        StartNew,
        DiscardTrigger
    }

    public enum TriggerType
    {
        RisingEdge,
        FallingEdge,
        AboveLevel,
        BelowLevel
    }

    public enum PassNumberingMode
    {
        RelativeToLast,
        RelativeToFirst,
        None
    }

    public enum TimingMode
    {
        Original,
        Absolute,
        Relative
    }

    public enum FilteringMode
    {
        None,
        Average,
        Min,
        Max
    }

    public enum SubdirectoryOrganization
    {
        None,
        Hour,
        Day,
        Month,
        Week
    }

    public enum FileConfigModeEnum
    {
        Full,
        Server,
        Trigger
    }

    public enum CleanupModeEnum
    {
        Quota,
        MinFreeSpace,
        MaxNrFiles,
        Freespace = MinFreeSpace
    }

    public enum AcquireValueMode
    {
        AtStartTrigger,
        AtStopTrigger
    }

    [Flags]
    public enum FileNamingEnum
    {
        Base = 1,
        Index = 2,
        Date = 4,
        Techno = 8,
        Trigger = 16,
        /// <summary>
        /// Default combines Base and Index (1 | 2 = 3).
        /// </summary>
        Default = Base | Index,
        /// <summary>
        /// None is 0, so HasFlag(None) is always true; test for zero instead.
        /// </summary>
        None = 0
    }

    public interface IArchiverFileConfig
    {
        bool Locked { get; }
        bool IsQdr { get; }
        ArchiverFileConfiguration ArchiverFileConfig { get; }
        qualelia.IoConfiguration.CIoConfig IoConfig { get; }
        bool UnconditionalStart { get; }
        TriggerConfiguration StartTrigger { get; }
        string BaseDirectory { get; }
        string BackupDirectory { get; }
    }

    [Flags]
    public enum DataStoreType
    {
        Unknown = 0x0,
        Normal = 0x1,
        Qdr = 0x2,
        /// <summary>
        /// Combines the Qdr bit (0x2) with a high marker bit, so a HasFlag(Qdr) test is also true
        /// for inspection lines.
        /// </summary>
        QdrInspectionLine = 0x10000002,
        HdTime = 0x4,
        HdEvent = 0x8,
        HdLength = 0x10,
        DbTime = 0x20,
        KafkaTime = 0x40,
        Mqtt = 0x100,
        HdDynEvent = 0x200,
        InfluxTime = 0x400,
        SparkplugB = 0x800,
        // Names the level loader compares with: the same numbers as the types the levels save.
        Ibd = Normal,
        Db = DbTime,
        Kafka = KafkaTime,
        Influx = InfluxTime,
        /// <summary>
        /// Unknown is 0 and adds nothing to the union; new store types must be appended here as
        /// well.
        /// </summary>
        All = Unknown | Normal | Qdr | QdrInspectionLine | HdTime | HdEvent | HdLength | DbTime | KafkaTime | Mqtt | HdDynEvent | InfluxTime | SparkplugB
    }

    public interface IArchiverLevelConfiguration
    {
        string Name { get; set; }
        bool Active { get; set; }
        bool Locked { get; set; }
        bool TempDisabled { get; set; }
        DataStoreType StoreType { get; }
        bool IsVersionCompatible { get; set; }
    }

    public interface IArchiverLevelBufferConfiguration
    {
        ArchiverBufferConfiguration BufferConfig { get; }
        ArchiverDiagCommandType DiagCommand { get; }
        Guid Id { get; }
        string BufferFileName { get; }
        bool Locked { get; }
    }

    public static class ArchiverLevelIndex
    {
        /// <summary>
        /// Base offsets that keep level indexes of each store kind in separate ranges of one
        /// million, e.g. the third Kafka level would be near 4000003.
        /// </summary>
        public const int Db = 3000000;
        public const int Kafka = 4000000;
        /// <summary>
        /// Kept reserved so its range is not reused by another store kind.
        /// </summary>
        public const int MindsphereObsolete = 5000000;
        public const int Mqtt = 6000000;
        public const int Influx = 7000000;
        public const int HdTime = 8000000;
        public const int HdTimePeriod = 9000000;

        /// <summary>
        /// Added on top of HdTimePeriod, e.g. 9000000 + 1000 = 9001000.
        /// </summary>
        public const int HdTimePeriodTimeOffset = 1000;
    }

    public enum MLType
    {
        Standard,
        Offset,
        PreWelder,
        Reversing,
        Dividing,
        InspectionLine,
        InspectionLineCoiler
    }

    // DBIdColumnValue and DBValueColumnName are declared with their stored numbers in DBTimeProfile.cs.
#if DUPLICATE_DB_ENUMS
    public enum DBIdColumnValue
    {
        None,
        Fixed,
        Technostring,
        SignalId,
        SignalName,
        SignalComment1,
        SignalComment2
    }
    public enum DBValueColumnName
    {
        Fixed,
        SignalId,
        SignalName,
        SignalComment1,
        SignalComment2
    }
#endif
    public enum DBType
    {
        /// <summary>
        /// SAPHana gets 0 implicitly and value 1 is unused; Postgres follows Oracle as 4 and MySql
        /// as 5.
        /// </summary>
        Unassigned = -1,
        SAPHana,
        MsSqlServer = 2,
        Oracle = 3,
        Postgres,
        MySql,
    }

    [Flags]
    public enum MetaDataOptions
    {
        None = 0,
        Unit = 1 << 0,
        Comment1 = 1 << 1,
        Comment2 = 1 << 2,
        Timestamp = 1 << 3,
        SignalName = 1 << 4,
        SignalID = 1 << 5,
        Identifier = 1 << 6,
        DataType = 1 << 7,
        SampleRate = 1 << 8,
        ModuleNum = 1 << 9,
        SignalNum = 1 << 10,
        /// <summary>
        /// 0xFFFF covers the eleven defined bits and leaves room for new options up to bit 15.
        /// </summary>
        All = 0xFFFF
    }
    public enum PreWelderMode
    {
        SpeedAndLength,
        TwoSpeeds,
        TwoSpeedsAndLength
    }

    public enum TimePeriodWriteMode
    {
        Exclusive,
        Tracked
    }

    public enum HDArchiverLevelStatusEnum
    {
        Stopped,
        WaitingForTrigger,
        Recording,
        PostTriggerRecording
    }
    public enum HDTimePeriodStatusEnum
    {
        Stopped,
        WaitingForTrigger,
        Recording
    }
    public enum HdTimeMode
    {
        AsIs,
        Equidistant,
        NonEquidistant
    }

    public enum TrackDoubleCloseMode
    {
        Ignore,
        Overwrite
    }

    public enum KafkaSecurityType
    {
        Invalid,
        Plaintext,
        SSL,
        SASL_Plaintext,
        SASL_SSL
    }

    public enum KafkaSaslType
    {
        Invalid,
        Plain,
        ScramSha256,
        ScramSha512,
        GssAPI,
        OAuthBearer
    }

    public enum KafkaClusterType
    {
        Invalid,
        Kafka,
        EventHub
    }

    public enum KafkaEncodingType
    {
        Invalid,
        JSON_Grouped,
        JSON_PerSignal,
        AVRO_Grouped,
        AVRO_PerSignal
    }

    public enum KafkaTopicsCheckResultStatus
    {
        Invalid = 0,
        OK = 1,
        /// <summary>
        /// Failures are negative and success is 1, so a value above 0 means the check passed; 0
        /// means no result.
        /// </summary>
        NoMetaData = -1,
        MissingTopics = -2,
        SchemaRegistryError = -3
    }

    public enum IDValueType
    {
        Invalid = 0,
        SignalName = 1,
        SignalId = 2,
        Comment1 = 3,
        Comment2 = 4,
    }

    public interface IHDConflictCallback
    {
        /// <summary>
        /// conflictList and the return value are untyped; secTimeout is in seconds, unlike the
        /// millisecond timeouts elsewhere.
        /// </summary>
        object ResolveHDConflicts(object conflictList, int secTimeout);
    }

    public enum ProfileType
    {
        Normal,
        Ne,
        Qdr,
        Length,
        Nc,
        DBTime,
        HDTime,
        QdrInspectionLine
    }

    public enum QdrInspectionLineBackwardsHandling
    {
        First,
        Last,
        Sum,
        Min,
        Max
    }

    [Serializable]
    public enum MqttEncodingType
    { 
        /// <summary>
        /// Values are set explicitly because this type is serializable; keep them stable.
        /// </summary>
        Invalid = 0,
        ValueText = 1,
        ValueBinary = 2,
        JSON_Grouped = 3,
        JSON_PerSignal = 4,
        ProtoBuf = 5,
        CSV_Grouped = 6,
        CSV_Grouped_Semi = 7
    };

    public enum MqttQos
    {
        /// <summary>
        /// Values match the MQTT QoS levels 0 to 2.
        /// </summary>
        AtMostOnce0 = 0,// 0
        AtLeastOnce1 = 1, // 1
        ExactlyOnce2 = 2, // 2
    };

    public enum MqttSendMode 
    {
        Cyclic = 0,
        OnChange = 1,
        OnTriggerRising = 2,
        OnTriggerFalling = 3,
        OnConnect = 4,
        OnDisconnect = 5
    };

    public enum MqttTopicsCheckResultStatus
    {
        Invalid = 0,
        OK = 1,
        NoMetaData = -1,
        MissingTopics = -2
    }

    public enum InfluxSecurityType
    {
        Authenticate,
        Token
    }

    public enum RequiredAcks
    {
        /// <summary>
        /// Zero is reserved as Invalid, so None is 1 rather than 0.
        /// </summary>
        Invalid = 0,
        None = 1,
        Leader = 2,
        All = 3
    }
}
