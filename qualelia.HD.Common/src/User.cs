/*
 * Declares shared enums and delegates for HD channel kinds, validation messages, queries, writing
 * and aggregation. HdChannelType is a bit-flag set in which each real kind owns one bit and many
 * other names reuse those same bits. As a result, kinds can be combined and tested with bitwise
 * operators whatever name a caller uses. The two validator delegates differ only in taking one
 * message or an array of them.
 */
using System;

namespace qualelia.HD.Common
{
    /// <summary>
    /// Because aliases share values, ToString may show any name for a value. For example,
    /// 0x00000001 may appear as TimeAnalog, Analog, DI or FLOAT, so compare values, not name
    /// strings.
    /// </summary>
    [Flags]
    public enum HdChannelType : int
    {
        /// <summary>
        /// Unknown is zero, so HasFlag(Unknown) is true for every value; test for it with equality
        /// instead.
        /// </summary>
        Unknown = 0x00000000,
        TimeAnalog = 0x00000001,
        TimeDigital = 0x00000002,
        TimeText = 0x00000004,
        Event = 0x00000008,
        LengthAnalog = 0x00000010,
        LengthDigital = 0x00000020,
        TimeVector = 0x00000040,
        LengthVector = 0x00000080,
        TimeCamera = 0x00000100,
        LengthCamera = 0x00000200,
        EventNumericField = 0x00000400,
        EventTextField = 0x00000800,

        /// <summary>
        /// 0x400 | 0x800 = 0xC00, so (type &amp; EventField) != 0 is true for either event field
        /// kind, while HasFlag(EventField) needs both bits set.
        /// </summary>
        EventField = EventNumericField | EventTextField,
        TimePeriodStore = 0x00001000,
        // Names the trend view uses for the kinds above: its PDA names pick the channel class of an HD id.
        Analog = TimeAnalog,
        Digital = TimeDigital,
        Text = TimeText,
        Time = TimeVector,
        Length = LengthVector,
        HdDouble = TimeAnalog,
        HdDigital = TimeDigital,
        HdText = TimeText,
        HdEvent = Event,
        HdTimedTachoChannel = LengthAnalog,
        HdTachoReference = LengthDigital,
        HdTimeCamera = TimeCamera,
        HdRefCamera = LengthCamera,
        HdTimedArray = TimeVector,
        HdArrayReference = LengthVector,
        DI = TimeAnalog,
        NDI = TimeDigital,
        EXIST = LengthAnalog,
        FB = LengthDigital,
        ARRAY = TimeCamera,
        HISTOGRAM = LengthCamera,
        SCALARARRAY = EventNumericField,
        MATRIX = Event,
        FFT = EventTextField,
        VECTORARRAY = TimeVector,
        POLARARRAY = LengthVector,
        SCALARVECTORARRAY = TimeText,
        FLOAT = TimeAnalog,
        INT = TimeDigital,
        STRING = TimeText,
        hdDIGITAL = LengthDigital,
        /// <summary>
        /// From here each new name takes a fresh power of two, from 0x00002000 up to Calc at
        /// 0x00100000, so none of them overlaps a bit used above.
        /// </summary>
        hdMATH_FTEXT = 0x00002000,
        HdStateEvent = 0x00004000,
        LoopAnalog = 0x00008000,
        LoopDigital = 0x00010000,
        LoopText = 0x00020000,
        Recorder = 0x00040000,
        Performance = 0x00080000,
        // The event table's name for the kind of the event signals it takes.
        SignalId = Event,
        Calc = 0x00100000,
    };

    /// <summary>
    /// Severities rise from Debug 0 to Error 3, so a test like type &gt;= Warning selects warnings
    /// and errors. None is 4, above every severity.
    /// </summary>
    public enum HdValidationType { Debug = 0, Info = 1, Warning = 2, Error = 3, None = 4, Information = Info };
    public delegate void HdValidatorSingle(HdValidationMessage message);
    public delegate void HdValidatorMulti(HdValidationMessage[] messages);
    /// <summary>
    /// TimePeriodsTable has TimePeriod's value 0, so the two names are one case and a switch may
    /// use only one of them as a label.
    /// </summary>
    public enum HdQueryType { TimePeriod, Event, TimePeriodsTable = TimePeriod }
    public enum HdWriterFormat { Standard, ProtoBuf }
    public enum HdWriterSchemaAction { ExistsOrAdd, AddOrUpdate, Delete }
    public enum HdWriterSolution { Append, Clear, Overwrite, AcceptSuggestion }
    public enum HdSortOrder { None, Ascending, Descending }
    public enum HdAggregationMode { Automatic, Custom, Avgerage }
    public enum HdWriteFault {
        Unknown = -100,
        NoConfig = -101,
        BufferOverflow = -102,
        IntermediateOverflow = -103,
        FutureTimeStamp = -10001,
        DataIndexMismatch = -10002,
        DataSliceTypeMismatch = -10003
    }
    public enum HdSignalAggregate : int
    {
        Average = 0,
        Minimum = 1,
        Maximum = 2,
        Compound = 3,
        EdgeCount = 4,
        /// <summary>
        /// HdAggregateRange equals Compound (3) and Interpolate follows EdgeCount as 5, so the
        /// values run 0 to 5 with no gap.
        /// </summary>
        HdAggregateRange = Compound,
        Interpolate = 5
    };

    /// <summary>
    /// Unlike HdSignalAggregate, this is a flag set: All is 1 | 2 | 4 = 7, and None (0) sets no
    /// time aggregate.
    /// </summary>
    [Flags]
    public enum HdTimeAggregate : int
    {
        None = 0,
        Min = 1,
        Max = 2,
        Edge = 4,
        All = Min | Max | Edge
    };
}
