/*
 * Gives names to the integer codes and callbacks used across the program: value type codes with
 * reserved ranges, access bit flags, archiver diagnostic and event codes, reset and continue
 * modes, certificate usages, a long list of diagnostic command codes, and three delegate
 * signatures for diagnostic results and auto-restart status. Most enums give every member an
 * explicit number, so a member keeps its value wherever it sits in the list. The archiver request
 * type, reset mode, continue mode and certificate usage instead number their members from zero in
 * declaration order. None of these types holds state or runs any logic.
 */
using System;


namespace qualelia
{
    /// <summary>
    /// Each member has an explicit code. The codes 0 through 37 form an unbroken run, and four
    /// blocks below reserve much larger ranges. Because the numbers are written out, reordering
    /// members keeps their values, but changing a number changes the integer that any cast to or
    /// from DataType produces.
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// dtBool is 0, so default(DataType) and an uninitialised field of this type read as
        /// dtBool.
        /// </summary>
        dtBool = 0,
        dtInt16 = 1,
        dtFloat = 2,
        dtUInt32 = 3,
        dtByte = 4,
        dtUInt16 = 5,
        dtInt32 = 6,
        dtMeasurex = 7,
        dtInt16Big = 8,
        dtUInt16Big = 9,
        dtInt32Big = 10,
        dtUInt32Big = 11,
        dtFloatBig = 12,
        dtCount4 = 13,
        dtCount8 = 14,
        dtDouble = 15,
        dtInt16Dual = 16,
        dtSSI4 = 17, /* SSI mode: extract 4 lower bits from int32*/
        dtSSI8 = 18, /* SSI mode: extract 8 lower bits from int32*/
        dtCamera = 19, /* 3D camera, data is a count of data present on camera*/
        dtFpReal = 20,   /* Floating point signed 16:5 real */
        dtInt24 = 21,   /* Signed int24 */
        dtS5Real = 22,   /* S5 format real signed 16:5 bits*/
        dtSCount4 = 23,   /* Signed 4 byte counter */
        dtSCount8 = 24,  /* Signed 8 byte counter */
        dtString = 25,   // Zero terminated ANSI string. If the signal is used as array, characters following the first zero are not searched in all channels.
        dtRawS5Real = 26,   /* raw uncompressd S5 format real signed 16:5 bits*/
        dtSInt8 = 27,  /* Signed byte */
        dtUInt20 = 28, /*Uint20 for spektroskopie */
        dtRawS5RealBig = 29,   /* raw uncompressed S5 format real, big endian signed 16:5 bits*/
        dtWString = 30,		// Zero terminated UNICODE string. If the signal is used as array, characters following the first zero are not searched in all channels.
        dtWGS84 = 31,
        dtInt64 = 32,  /* 64-bit signed integer */
        dtDoubleBig = 33, /* 64-bit floating point real, big endian */
        dtInt64Big = 34, /* 64-bit signed integer, big endian */
        dtInt64Double = 35, // use as parity for dtDouble enum
        dtUInt64Double = 36, // use as parity for dtDouble enum
        dtUInt64DoubleBig = 37, // use as parity for dtDouble enum

        /// <summary>
        /// Each string block spans 64 * 1024 = 65536 codes. Here the block runs from 1048576
        /// through 1088 * 1024 - 1 = 1114111, both inclusive. A code between the bounds has no
        /// member name of its own, so casting such an int to DataType gives an unnamed value whose
        /// ToString is just the number.
        /// </summary>
        dtStringMin = 1024 * 1024, //reserved for dtStrings
        dtStringMax = 1088 * 1024 - 1,

        /// <summary>
        /// Same width as the ANSI block, from 2097152 through 2162687.
        /// </summary>
        dtWStringMin = 2 * 1024 * 1024, //reserved for dtWStrings
        dtWStringMax = 2112 * 1024 - 1,

        /// <summary>
        /// From 4194304 through 4259839, again 65536 codes. Each block starts at a power of two
        /// times 1024 * 1024, so the blocks overlap neither each other nor the codes 0 to 37.
        /// </summary>
        dtCharArrayMin = 4 * 1024 * 1024, //reserved for dtCharArrays
        dtCharArrayMax = 4160 * 1024 - 1,

        /// <summary>
        /// Unlike the three blocks above, this one covers only 32 codes, 8388608 through 8388639.
        /// </summary>
        dtUIntXMin = 8 * 1024 * 1024,
        dtUIntXMax = 8 * 1024 * 1024 + 31
        
    }
 
    /// <summary>
    /// Under [Flags], R and W are separate bits, so access is tested with a bitwise AND or HasFlag.
    /// HasFlag(Unknown) is true for every value because Unknown is 0, so use equality to test for
    /// Unknown.
    /// </summary>
    [Flags]
    public enum AccessFlags
    {
        Unknown = 0,
        R = 1,
        W = 2,
        /// <summary>
        /// RW equals R | W = 3, so value == RW holds only when both bits are set.
        /// </summary>
        RW = 1 | 2
    }

    #region Archiver status

    /// <summary>
    /// This delegate and ArchiverDiagnoseInfoEventHandler share one signature but are distinct
    /// delegate types. A method fits either, yet an instance of one cannot be assigned to a
    /// variable of the other without wrapping it.
    /// </summary>
    public delegate void DiagnoseInfoEventHandler(string servername, int requestId, object[] info);
    public delegate void ArchiverDiagnoseInfoEventHandler(string servername, int requestId, object[] info);

    /// <summary>
    /// serverStatus is a plain int, and no enum here names its values.
    /// </summary>
    public delegate void AutoRestartStatusChangedHandler(string src, int serverStatus);

    /// <summary>
    /// The diagnostics command object fired by the client
    /// </summary>
    public enum ArchiverDiagnoseRequestType
    {
        /// <summary>
        /// The values are implicit, DataStoresPerformance 0 and FileBufferStatus 1, so inserting a
        /// member above either shifts the codes that follow it.
        /// </summary>
        DataStoresPerformance,           // Diagnoseanforderung: Performance der Abspeicherung
        FileBufferStatus,                // Diagnoseanforderung: Statuswerte der Dateipufferung
    }

    /// <summary>
    /// All is 0x07, the OR of the three flags. A new flag bit is not part of All unless All is
    /// widened to include it. No member is 0, so an empty combination prints as the number 0.
    /// </summary>
    [Flags]
    public enum ArchiverEventFlag
    {
        ArchiverStarted = 0x01,
        ArchiverStopped = 0x02,
        ConfigChanged   = 0x04,
        All             = 0x07,
    }

    /// <summary>
    /// Explicit codes with gaps: 12, 13 and 19 are unused. Several names also appear in
    /// DiagCommandType with other numbers. DiscoverSqlServerDataSources is 20 here and 199 there,
    /// and CheckConfigurationForActiveBuffers is 28 here and 384 there. Converting between the two
    /// enums through their integer values therefore yields a different command.
    /// </summary>
    public enum ArchiverDiagCommandType
    {
        /// <summary>
        /// HasNonAutoUpdateDataStores is 0, the value an uninitialised field of this type holds.
        /// </summary>
        HasNonAutoUpdateDataStores = 0,
        ManualTriggerList = 1,
        ResetPerformanceStats = 2,
        UnSyncedTriggerList = 3,
        GetDBTables = 4,
        CheckDBTable = 5,
        AlterDBTable = 6,
        GetDBBufferSize = 7,
        GetHanaClientVersion = 8,
        TestKafkaConnection = 9,
        GetKafkaTopics = 10,
        GetSignalValue = 11,
        GetKafkaLibraryVersion = 14,
        CheckForDAQDevice = 15,
        TestMqttConnection = 16,
        GetMqttBufferSize = 17,
        GetOracleClientVersion = 18,
        DiscoverSqlServerDataSources = 20,
        DiscoverSqlDatabases = 21,
        GetKafkaBufferSize = 22,
        GetHdBufferSize = 23,
        GetInfluxBufferSize = 24,
        TestInfluxConnection = 25,
        CheckInfluxBucketConfig = 26,
        GetHdTpBufferSize = 27,
        CheckConfigurationForActiveBuffers = 28,
    }
    #endregion


    #region ResetDAQService
    /// <summary>
    /// The implicit codes 0, 1 and 2 follow declaration order, so inserting a member shifts the
    /// codes of every member after it.
    /// </summary>
    public enum DAQSResetMode
    {
        RestartDAQSService,
        RebootDAQS,
        ShutdownDAQS
    }

    #endregion

    /// <summary>
    /// Numbered by position: Continue 0, DisableInvalidAndContinue 1, Abort 2.
    /// default(ContinueModeEnum) is therefore Continue.
    /// </summary>
    public enum ContinueModeEnum
    {
        Continue,
        DisableInvalidAndContinue,
        Abort
    }

    #region Certificates

    /// <summary>
    /// IoConfig is 0 and Archiver 1, so an uninitialised field of this type reads as IoConfig.
    /// </summary>
    public enum CertificateUsageType
    {
        IoConfig,
        Archiver
    }

    #endregion

    #region Diagnosecommands
    /// <summary>
    /// Every member carries an explicit code, but the run has holes: 24, 47, 48, 50, 152 and 164
    /// are skipped, and after 229 the numbering jumps to 330, leaving 230 to 329 unused.
    /// Enum.IsDefined returns false for these gaps, while a plain cast of such a number still
    /// succeeds.
    /// </summary>
    public enum DiagCommandType
    {
        /// <summary>
        /// SetFobLinkMode is 0, so default(DiagCommandType) reads as this command.
        /// </summary>
        SetFobLinkMode = 0,
        ResetIntCounters = 1,
        ResetFobLinkCounters = 2,
        SetRMSwapModeAndOffset = 3,
        RestartHPCiRequest = 4,
        DoDiagnoseRequest = 5,
        SetScramnetSwapMode = 6,
        AutodetectSDChannels = 7,
        ResetSDDiag = 8,
        GetSDReqChannelInfo = 9,
        IssueCentralReport = 10,
        GetSDDiagChannelList = 11,
        CreateCFCAddressbook = 12,
        ReloadAddressbooks = 13,
        DeleteAddressbooks = 14,
        ResetAsyncModeDiag = 15,
        GetPluginFunctions = 16,
        LoadPcLinkFirmware = 17,
        IdentifyBoard = 18,
        S7AnaTestConnection = 19,
        S7AnaScanBus = 20,
        S7AnaListPCCPItfs = 21,
        S7AnaResetCounters = 22,
        GetNdisAdapters = 23,
        XPactLoadProject = 25,
        XPactReadConfig = 26,
        XPactWriteConfig = 27,
        CP1616ResetDiag = 28,
        CP1616TraceDump = 29,
        CaptureSearchServers = 30,
        CaptureConnectServer = 31,
        CaptureIsConnected = 32,
        WriteGinaConfiguration = 33,
        ReadGinaConfiguration = 34,
        CreateModbusSerial = 35,
        RestartXPAdvRequest = 36,
        FM458TestConnection = 37,
        FM458ScanBus = 38,
        FM458CreateAdb = 39,
        ResetFobMLinkCounters = 40,
        ResetRMDiagCounters = 41,
        ResetDmaModeDiag = 42,
        CaptureCamSearchServers = 43, 
        CaptureCamGetCameras = 44,
        DpmsS7TestConnection = 45,
        DpmsS7ScanBus = 46,
        ZipSupportFiles = 49,
        GetDetailedPciInfo = 51,
        CreateDpmsUpnpConn = 52,
        ForceDpmsUpnpConnect = 53,
        GetOpenPcsSessions = 54,
        CreateOpenPcsAdb = 55,
        SetDpmsUpnpConfig = 56,
        IsDpmsUpnpSupported = 57,
        WriteAnxConfig = 58,
        AbEthResetCounters = 59,
        ResetFobDLinkCounters = 60,
        FobDReadFlashInfo = 61,
        BoardUpdateFirmware = 62,
        LoadEthercatAddressbook = 63,
        SetPaduSitConfig = 64,
        CreateCanTcpConn = 65,
        SetCanTcpConfig = 66,
        ReadPaduSitConfig = 67,
        SendXmlFile = 68,
        UpdatePaduSFirmware = 69,
        ModbusMasterResetCounters = 70,
        BoardReadFirmwareInfo = 71,
        ExportFobDConfig = 72,
        DoFobDMemoryTest = 73,
        InspectraRunningConfiguration = 74,
        M1TestConnection = 75,
        M1GetAddressBook = 76,
        /// <summary>
        /// These two members still occupy codes 77 and 78. Removing them frees those numbers for a
        /// later member.
        /// </summary>
        NotUsedAnymore1 = 77,
        NotUsedAnymore2 = 78,
        OPCDiagCommands = 79,
        InspectraThreadDiagnosticsReset = 80,
        GetMultiStationConfig = 81,
        GetSTeSystemInfo = 82,
        ResetFobSTeLinkCounters = 83,
        SendTestEmail = 84,
        InspectraShadowCalculations = 85,
        CodesysScanNetwork = 86,
        CodesysTestConnection = 87,
        CodesysCreateAddressbook = 88,
        CodesysResetCounters = 89,
        MVSearch = 90,
        MVGetServerInfo = 91,
        MVGetProgramInfo = 92,
        AddFirewallPortException = 93,
        ObsoleteSigmatekTestConnection = 94,
        ObsoleteSigmatekResetCounters = 95,
        Iec61850TestConnection = 96,
        Iec61850ResetCounters = 97,
        SetQualeliaClockTime = 98,
        Iec61850Connect = 99,
        LogixCreateAddressbook = 100,
        S7UdpReqGetSystemDiag = 101,
        CreatePNDiagConn = 102,
        ResetFobPlusControlLinkCounters = 103,
        PlusControlTestConnection = 104,
        PlusControlCreateAddressbook = 105,
        GetPhysicalLocations = 106,
        LandScanResetCounters = 107,
        DoPNDiagCommand = 108,
        TwinCATTestConnection = 109,
        TwinCATCreateAddressbook = 110,
        TwinCATResetCounters = 111,
        TwinCATGetRoutes = 112,
        PVITestConnection = 113,
        PVICreateAddressbook = 114,
        PVIResetCounters = 115,

        DAQSApplySettings = 116,
        DAQSGetSettings = 117,
        DAQSReset = 118,

        GetLocalIpAddresses = 119,

        TCNetResetAcqDiag = 120,
        TCNetCreateAddressbook = 121,

        LogixTestConnection = 122,
        LogixDiagReset = 123,

        ResetSnmpServerDiag = 124,
        GetEventBookEntries = 125,

        OPCUAClientCreateAddressbook = 126,
        OPCUAClientTestConnection = 127,
        OPCUAClientDiagReset = 128,
        OPCUAGetEndpoints = 129,

        DPResetBusCounters = 130,

        SNMPGenerateMibFiles = 131,

        GetCertificates = 132,
        AddCertificate = 133,
        RemoveCertificate = 134,
        SNMPGetCurrentConfig = 135,
        GenerateCertificate = 136,
        EditCertificate = 137,
        ExportCertificate = 138,

        GetMotherboardInfo = 139,

        S7XplorerCreateAdb = 140,

        GocatorTestConnection = 141,
        GocatorGetProfile = 142,
        GocatorDiscovery = 143,
        GocatorResetCounters = 144,
        SinamicsResetCounters = 145,
        SinamicsTestConnection = 146,
        SimotionResetCounters = 147,
        SimotionTestConnection = 148,
        SimotionCreateAddressBook = 149,
        RaytekMPxTestConnection = 150,
        RaytekResetCounters = 151,
        GetNetworkConfiguration = 153,
        CreateECATDiagConn = 154,
        DoECATCommand = 155,
        MelsecResetCounters = 156,
        MelsecTestConnection = 157,
        FobDNdisGetIpAddress = 158,
        FobDNdisSetIpAddress = 159,
        DAQCUpdateFirmware = 160,
        GetAcqThreadCycleTime = 161,
        ApplyNetworkConfiguration = 162,
        TwinCATRequestTestConnection = 163,
        GetPciInfo = 165,
        ActivateEupTrialPeriod = 166,

        GetMqttConnectorDiag = 167,
        MqttTestConnection = 168,

        qualeliaLANDDiscovery = 169,
        qualeliaLANDApplyNetworkSettings = 170,
        qualeliaLANDBlinkLED = 171,

        DTBoxCreateAddressBook = 172,
        DTBoxResetCounters = 173,
        ScanControlSearchDevices = 174,
        ScanControlTargetInformation = 175,
        ResetInterfaceCounters = 176,

        CreateENIPDiagConn = 177,

        SinumerikTestConnection = 178,
        SinumerikResetCounters = 179,
        M1XplorerResetCounters = 180,
        SinumerikScanBus = 181,

        QualeliaNetEGetDebugBuffer = 182,
        OverruleStopPrevention = 183,

        Iec61850SVResetCounters = 184,

        qualeliaLANDGetOwnerStamp = 185,
        qualeliaNetEGetOwnerStamp = 186,
        qualeliaNetEResetDevice = 187,
        MicroSigmaCreateAddressBook = 188,
        MicroSigmaResetCounters = 189,
        MicroSigmaTestConnection = 190,

        AudioConnReset = 191,
        AudioGetDevices = 192,

        SqlTestConnection = 193,
        SqlGetHanaClientVersion = 194,
        SqlGetOracleClientVersion = 195,
        SqlTestStatement = 196,

        GetHDStores = 197,
        SqlDiagResetCounters = 198,

        DiscoverSqlServerDataSources = 199,
        DiscoverSqlDatabases = 200,

        MicroSigmaChangeTargetIPs = 201,

        MmsTestConnection = 202,
        MmsCreateAddressBook = 203,
        MmsResetCounters = 204,

        ExportCertificate2 = 205,
        ExportCertificateWithPrivateKey = 206,

        PMMTerminalInfo = 207,

        GetCertificateUsage = 208,

        qualeliaNetEUpdateFlexRoutingEntry = 209,
        RestartDevice = 210,

        qualeliaMComGetAllDiag = 211,
        CMCGetConfig = 212,
        qualeliaMComCheckUpdate = 213,
        DevMsgGetUpdatePrefix = 214,

        qualeliaMaqsGetMsgDesc = 215,

        EvaTestPLCConnection = 216,
        EvaResetCounters = 217,

        MmsCreateAddressBookManual = 218,

        CertificatesGetLastChangeTime = 219,
        OmronTestConnection = 220,
        OmronSearchDevices = 221,
        OmronResetCounters = 222,

        SqlGetOracleTnsFolder = 223,
        SqlSetOracleTnsFolder = 224,
        SqlGetOracleTnsNames = 225,

        DeleteEventBook = 226,

        qualeliaMComResetConfiguration = 227,

        Iec61850BrowseFiles = 228,
        Iec61850ReprocessFiles = 229,

        /// <summary>
        /// The jump from 229 to 330 happens here. The members after it continue one by one up to
        /// 384.
        /// </summary>
        LogEventBook = 330,

        qualeliaMaqsGetConfigDiag = 331,
        EthernetLinkInfo = 332,
        qualeliaNetEIsUdpOpen = 333,
        qualeliaNetEEnableUdp = 334,
        qualeliaMComGetSignalDefinitions = 335,
        qualeliaMComGetDiagnosticSignalDefinitions = 336,
        qualeliaMDaqTriggerWindowsWatchdog = 337,
        FobHCreateAddressbook = 338,
        CheckIpAddrInUse = 339,
        IsFobDNetworkInstalled = 340,

        /// <summary>
        /// FREE_ENTRY is an ordinary member holding 341. A new command given 341 would share that
        /// value with it.
        /// </summary>
        FREE_ENTRY = 341,

        UpdateQualeliaNetEFirmware = 342,

        ReadMCOMConfig = 343,
        HttpResetCounters = 344,
        HttpTestRequest = 345,
        GH180TestConnection = 346,
        GH180ResetCounters = 347,
        GH180CreateDiagConnection = 348,
        GH180CloseDiagConnection = 349,
        LandPyrometerResetCounters = 350,
        LandPyrometerTestConnection = 351,
        qualeliaNetERebootDevice = 352,
        CMCLoadXmlFiles = 353,
        CMCTestConnection = 354,
        qualeliaMComSetAutoUpdate = 355,
        qualeliaMComReadTeds = 356,
        qualeliaN2EWriteDebugSettings = 357,
        qualeliaN2EGetMACAddress = 358,
        GetBestIpInterface = 359,
        MqttStartBrowser = 360,
        MqttStopBrowser = 361,
        MqttUpdateBrowserData = 362,
        AmepaTestConnection = 363,
        qualeliaN2EGetNetworkInfo = 364,
        qualeliaMaqsGetImage = 365,
        qualeliaNetEGetNbdInfo = 366,
        FBGSTestConnection = 367,
        FBGSGetConfiguration = 368,
        FBGSGetSpectrum = 369,
        FBGSOptimizeChannel = 370,
        FBGSEditCalibrationFile = 371,
        FBGSCalibrate = 372,
        SinumerikCreateAddressBook = 373,
        ForceOutputs = 374,
        EmailTestSmtpCredentials = 375,
        EmailCancelTestSmtpCredentials = 376,
        CountActiveSignals = 377,
        ResetibaNetENetworkDiag = 378,
        CanXplorerResetCounters = 379,
        CanXplorerTestConnection = 380,
        qualeliaMDaqIsMgtCompatible = 381,
        qualeliaN2ESetNetworkInfo = 382,
        qualeliaMDaqSupportX8X9 = 383,
        /// <summary>
        /// 384 is the highest code. C# accepts duplicate values in an enum without a warning, and
        /// after a cast two names with one value cannot be told apart, so a new member needs a
        /// number not yet taken.
        /// </summary>
        CheckConfigurationForActiveBuffers = 384,
    }
    #endregion
}
