/*
 * Shared client definitions: bit-mask tests that classify channel types, process-wide buffer
 * limits, and flag and plain enums for tree filtering, context options, aggregation, naming,
 * alignment and writer state. It also holds a login settings holder and an exception for calls
 * made out of order. ToStoreTypeList is the one place where one of these types is turned into
 * another, mapping tree filter bits onto store types. Everything else is plain data with no shared
 * state, apart from the two static buffer limits, which any caller can overwrite.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using qualelia.HD.Common;

namespace qualelia.HD.Client.Interfaces
{
    #region General

    /// <summary>
    /// Each predicate casts the channel type to int and is true when it shares at least one set bit
    /// with a fixed mask, so a value of zero fails all of them. The time and length masks share no
    /// bits. Each of the analog, digital, vector and camera masks holds exactly one bit from the
    /// time mask and one from the length mask, so a single type passes a category test and either
    /// the time or the length test.
    /// </summary>
    public static class HdChannelTypeEnum
    {
        /// <summary>
        /// A combined type value passes as soon as any one of its bits falls in the mask, not all
        /// of them.
        /// </summary>
        public static bool IsTime(HdChannelType type)
        {
            return ((int)type & 3399) != 0;
        }

        public static bool IsLength(HdChannelType type)
        {
            return ((int)type & 688) != 0;
        }

        public static bool IsAnalog(HdChannelType type)
        {
            return ((int)type & 17) != 0;
        }

        public static bool IsDigital(HdChannelType type)
        {
            return ((int)type & 34) != 0;
        }

        public static bool IsVector(HdChannelType type)
        {
            return ((int)type & 192) != 0;
        }

        public static bool IsCamera(HdChannelType type)
        {
            return ((int)type & 768) != 0;
        }
    }

    /// <summary>
    /// Buffer restrictions.
    /// </summary>
    public static class HdBufferOptions
    {
        /// <summary>
        /// These are static fields, not constants or readonly, so a write anywhere in the process
        /// changes the limit for every later reader.
        /// </summary>
        public static int MaxBufferSamples = 1000000;

        public static int MaxBufferTextSamples = 1000;
    }

    /// <summary>
    /// Values are pinned explicitly, so int casts of each mode stay the same even if members are
    /// reordered.
    /// </summary>
    public enum HdNumericDataMode
    {
        Raw = 0,

        Auto = 1,

        ToSingle = 2,

        ToDouble = 3,

        ScalableIntToSingle = 4,

        ScalableIntToDouble = 5,
    }

    /// <summary>
    /// The Product Range Info struct is a convenient way to create product ranges from gaps.
    /// The product ranges will be generated into arrays when passed to the signal.
    /// </summary>
    public struct ProductRangeInfo
    {
        /// <summary>
        /// The Absolute Start of the Product Range
        /// </summary>
        public Int64 Start;
        
        /// <summary>
        /// The Relative Start of the Product Range
        /// </summary>
        public Int64 StartRel;
        
        /// <summary>
        /// The Span of the Product Range
        /// </summary>
        public Int64 Span;
        
        /// <summary>
        /// Gets the Absolute Stop of the Product Range
        /// </summary>
        public Int64 Stop => Start + Span;
        
        /// <summary>
        /// Gets the Relative Stop of the Product Range
        /// </summary>
        public Int64 StopRel => StartRel + Span;
    }

    /// <summary>
    /// Builds the store-type array in a fixed order: Time, Length, Event, DynEvent, with each entry
    /// at most once. For example, Measurement (Time | Event) gives [Time, Event], and None gives an
    /// empty array.
    /// </summary>
    public static class HdTreeTypeFilterextentions
    {
        public static HdStoreType[] ToStoreTypeList(this HdTreeTypeFilter filter)
        {
            List<HdStoreType> result = new List<HdStoreType>();
            // Diagnostic has no store type of its own and maps onto Time; if both flags are set,
            // Time is still added only once.
            if (filter.HasFlag(HdTreeTypeFilter.Time) || filter.HasFlag(HdTreeTypeFilter.Diagnostic))
            {
                result.Add(HdStoreType.Time);
            }
            if (filter.HasFlag(HdTreeTypeFilter.Length))
            {
                result.Add(HdStoreType.Length);
            }
            if (filter.HasFlag(HdTreeTypeFilter.Event))
            {
                result.Add(HdStoreType.Event);
            }
            if (filter.HasFlag(HdTreeTypeFilter.DynEvent))
            {
                result.Add(HdStoreType.DynEvent);
            }
            // Bits with no store-type counterpart, such as Sampled, PerformanceData, VisibleStores
            // or Channel, are ignored.
            return result.ToArray();
        }
    }

    [Flags]
    public enum HdTreeTypeFilter
    {
        None = 0,

        Time = 1 << 0,

        Event = 1 << 1,

        Length = 1 << 2,

        DynEvent = 1 << 3,

        Diagnostic = 1 << 4,

        /// <summary>
        /// Equals 15 and leaves out the Diagnostic bit (16), so Diagnostic must be requested
        /// separately.
        /// </summary>
        AllNonDiagnostic = Time | Length | Event | DynEvent,

        Sampled = 1 << 5,

        PerformanceData = 1 << 6,

        LogicalGroupsOnly = 1 << 7,

        /// <summary>
        /// The members from here to InputMeasurement are aliases. FilterTime, SignalStores,
        /// InputDigital and InputMeasurement equal Time, and FilterLength and ArchiveWithTime equal
        /// Length, so at runtime they can't be told apart from those flags.
        /// </summary>
        FilterTime = Time,

        FilterLength = Length,

        ArchiveWithTime = Length,

        SignalStores = Time,

        InputDigital = Time,

        Measurement = Time | Event,

        InputMeasurement = Time,

        /// <summary>
        /// New bits continue at bit 8, after LogicalGroupsOnly at bit 7.
        /// </summary>
        VisibleStores = 1 << 8,

        AllowedStores = 1 << 9,

        Single = 1 << 10,

        Channel = 1 << 11

    }

    /// <summary>
    /// This enum has no Flags attribute: the four values are exclusive choices, not combinable
    /// bits.
    /// </summary>
    public enum HdTreeWriteFilter
    {
        All = 0,

        Active = 1,

        Inactive = 2,

        LastConfigured = 3
    }

    [Flags]
    public enum HdTreeLogicalFilter
    {
        None = 0x00,

        Analog = 0x01,

        Digital = 0x02,

        Text = 0x04,

        Event = 0x08,

        Camera = 0x10,

        Vector = 0x20,

        Annotation = 0x40,

        EventNumericField = 0x80,

        EventTextField = 0x100,

        DynEvent = 0x200,

        TimePeriod = 0x400,

        /// <summary>
        /// All sets the twelve low bits, which covers Analog through TimePeriod plus 0x800, a bit
        /// that has no member of its own. Every flag from MessageLike upward lies outside All.
        /// </summary>
        All = 0xFFF,

        MessageLike = 0x1000,

        Reference = 0x2000,

        CommandStatus = 0x4000,

        Image = 0x8000,

        Video = 0x10000,

        Time = 0x20000,

        EventsGeneric = 0x40000,

        EventsEnum = 0x80000,

        Mixed = 0x100000,

        StoreId = 0x200000,

        TimePeriodsOnly = 0x400000,

        TimePeriodsInfoFieldsOnly = 0x800000,

        EventFieldSignals = 0x1000000,

        IsOnlyAggregate = 0x2000000,

        OnlyGroupHierarchy = 0x4000000,

        ReaderSigned = 0x8000000,

        DynamicSampleRateSigned = 0x10000000,

        CalculatedSignals = 0x20000000,

        EventCategorySigned = 0x40000000,

        /// <summary>
        /// User, System, External and InternalPersistent are all equal to All, so they select
        /// exactly the same bits.
        /// </summary>
        User = All,

        System = All,

        External = All,

        InternalPersistent = All,

        Dynamic = DynEvent,

        /// <summary>
        /// Combines the Event and DynEvent bits into 0x208.
        /// </summary>
        EventTable = Event | DynEvent,

        EventPropGeneric = EventFieldSignals
    }

    [Flags]
    public enum HdTreeContextOptions
    {
        /// <summary>
        /// 0x01 and 0x80 have no named member, yet Default (0xFF) includes both.
        /// </summary>
        None = 0x00,
        ItemSubsignals = 0x02,
        ItemDiagnosticSignals = 0x04,
        ItemAttachSignals = 0x08,
        ItemDisplayMode = 0x10,
        ItemSignalFilterMode = 0x20,
        ItemExpandCollapse = 0x40,
        /// <summary>
        /// Allow combines the three item-view bits into 0x70.
        /// </summary>
        Allow = ItemDisplayMode | ItemSignalFilterMode | ItemExpandCollapse,
        Default = 0xFF,
        SignalInformation = 0x100,
        AllowAdd = 0x200,
        AllowRemove = 0x400,
        AllowRemoveAll = 0x800,
        CopySignal = 0x1000,
        FilterStoreSignals = 0x2000,
        Time = 0x4000,
        Signals = 0x8000,
        ForcedSampleRate = 0x10000,
        ForcedTime = 0x20000,
        OnlyOwnContext = 0x40000,
        EventPropGeneric = 0x80000,
        EventTable = 0x100000,
        Edit = 0x200000,
        /// <summary>
        /// This mask covers bits 0 through 21, which takes in every named option up to Edit
        /// (0x200000).
        /// </summary>
        AllFlags = 0x3FFFFF
    }

    /// <summary>
    /// This is a sequential enum, not a Flags enum: All is the single value 4 and does not combine
    /// Average, Minimum and Maximum.
    /// </summary>
    public enum HdTreeAggregateOptions
    {
        Average = 0,

        Minimum = 1,

        Maximum = 2,

        Compound = 3,

        All = 4,

        Single = 5,

        Count = 6,

        EventPropGeneric = 7
    }

    public enum HdSignalNameMode
    {
        Default,

        Comment1,

        Comment2,

        NameAndComment1,

        NameAndComment2
    }

    /// <summary>
    /// Options to use in Signal Name Request 
    /// </summary>
    public enum HdSignalNameOptions
    {
        /// <summary>
        /// No server or store information should be used for the signal name.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// Server information included in signal name.
        /// </summary>
        Server = 0x1,

        /// <summary>
        /// Store information included in signal name.
        /// </summary>
        Store = 0x2
    }

    /// <summary>
    /// Permissions for including server or store information in a signal name.
    /// </summary>
    public enum HdSignalNamePermissions
    {
        /// <summary>
        /// Server or store information cannot be included in the signal name.
        /// </summary>
        Disallowed = 0,

        /// <summary>
        /// Server or store information may be optionally included in the signal name.
        /// </summary>
        Allowed = 1,

        /// <summary>
        /// Server or store information must be included in the signal name.
        /// </summary>
        Forced = 2
    }

    /// <summary>
    /// Has only three distinct values. Left and Front equal Start (0), Right and Back equal Stop
    /// (2), and Center is 1.
    /// </summary>
    public enum HdLengthAlign
    {
        Start,

        Center,

        Stop,

        Left = Start,

        Right = Stop,

        Front = Start,

        Back = Stop
    }

    public enum HdSignalTreeTab
    {
        Tree,

        Search
    }

    public enum HdWriterStatus
    {
        /// <summary>
        /// Writer is in declared state, currently configuring
        /// </summary>
        Configuring,

        /// <summary>
        /// Writer is ready and able to write data
        /// </summary>
        Open,

        /// <summary>
        /// Error when configuring or starting store
        /// </summary>
        Error,

        /// <summary>
        /// Closed store. Cannot be resumed.
        /// </summary>
        Closed,

        /// <summary>
        /// Running is an alias with the same value as Open (1), so a status read back always
        /// compares equal to both.
        /// </summary>
        Running = Open,
    }

    public enum HdUserLoginOptions
    {
        Always,

        Failure,

        Never
    }

    public class HdUserLoginInfo
    {
        #region Variables

        private bool useCurrentWindowsUser;

        private string userName;

        private string password;

        private bool savePassword;

        private object parent;

        private bool allowSavePassword;

        private bool allowCurrentWindowsUser;

        #endregion

        #region Constructor

        /// <summary>
        /// The defaults use empty strings rather than null, leave both the save-password and
        /// current-user options switched off, and allow both.
        /// </summary>
        public HdUserLoginInfo()
        {
            parent = null;
            useCurrentWindowsUser = false;
            userName = "";
            password = "";
            savePassword = false;
            allowSavePassword = true;
            allowCurrentWindowsUser = true;
        }

        /// <summary>
        /// Because this chains to the default constructor, a null argument yields an instance with
        /// those defaults instead of throwing.
        /// </summary>
        public HdUserLoginInfo(HdUserLoginInfo info) : this()
        {
            if (info == null)
            {
                return;
            }
            // The object reference is copied, not cloned, so the copy and the source share the
            // same parent object.
            parent = info.parent;
            useCurrentWindowsUser = info.useCurrentWindowsUser;
            userName = info.userName;
            password = info.password;
            savePassword = info.savePassword;
            allowSavePassword = info.allowSavePassword;
            allowCurrentWindowsUser = info.allowCurrentWindowsUser;
        }

        #endregion

        #region Properties

        public bool UseCurrentWindowsUser
        {
            get
            {
                return useCurrentWindowsUser;
            }
            set
            {
                useCurrentWindowsUser = value;
            }
        }

        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                // A null value is stored as an empty string, so UserName never returns null.
                userName = value ?? "";
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                // A null value is stored as an empty string, which matches UserName.
                password = value ?? "";
            }
        }

        public bool SavePassword
        {
            get
            {
                return savePassword;
            }
            set
            {
                savePassword = value;
            }
        }

        public object Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        public bool AllowSavePassword
        {
            get
            {
                return allowSavePassword;
            }
            set
            {
                allowSavePassword = value;
            }
        }

        public bool AllowCurrentWindowsUser
        {
            get
            {
                return allowCurrentWindowsUser;
            }
            set
            {
                allowCurrentWindowsUser = value;
            }
        }

        #endregion

    }

    public enum HdConnectResult
    {
        Connected,

        ConnectionFailure,

        AbortedByUser,

        ConnectionRefused
    }

    /// <summary>
    /// Carries the state number and the operation text that were rejected.
    /// </summary>
    [Serializable]
    public class OperationOrderException : Exception
    {
        #region Variables

        private readonly int state;

        private readonly string operation;

        #endregion

        #region Constructor, Destructor

        /// <summary>
        /// No message is passed to the base constructor; Message is built from these two fields
        /// instead.
        /// </summary>
        public OperationOrderException(int state, string operation)
        {
            this.state = state;
            this.operation = operation;
        }

        #endregion

        #region Serialisation

        /// <summary>
        /// Reads back the keys written by GetObjectData. The key names here and there must stay the
        /// same, or deserialization fails to find the values.
        /// </summary>
        public OperationOrderException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
           : base(info, context)
        {
            state = info.GetInt32("HdState");
            operation = info.GetString("HdOperation");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base data is written first, so the standard exception fields are kept alongside
            // the two custom values.
            base.GetObjectData(info, context);
            info.AddValue("HdState", state);
            info.AddValue("HdOperation", operation);
        }
        #endregion

        #region Properties

        /// <summary>
        /// This replaces the base message entirely. For example, state 2 with operation "Write"
        /// produces: Operation order is incorrect (state='2' operation='Write').
        /// </summary>
        public override string Message => string.Format("Operation order is incorrect (state='{0}' operation='{1}')", state, operation);

        #endregion

    }

    #endregion

}
