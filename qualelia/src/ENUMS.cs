/*
 * Declares shared event delegate signatures and enums for message severity, transfer protocols,
 * notification codes and user-diagnostic codes. It also declares bit-flag sets for OPC events,
 * server-manager events, and client and server rights. Client rights mix single bits with
 * three-bit numeric fields, which are read by masking and shifting.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace qualelia
{
    public delegate void ServerEventHandler(string src);

    public delegate void ServerInitiatedEventHandler(string src, string initiator);

    public delegate void ServerProjectNameEventHandler(string src, string projectName);

    public delegate void UserLayoutsChangedEventHandler(string src, string initiator, string[] changedUsers);

    [Obfuscation]
    [Serializable]
    public enum qualeliaMessageType
    {
        Debug,
        Info,
        Warning,
        Error,
        Unknown
    }

    [Flags]
    public enum OPCEventFlag
    {
        Shutdown     = 1 << 0,
        DataChange   = 1 << 1
    }

    public enum TransferProtocol
    {
        FileCopy,
        FTP,
        SFTP,
        DevMsg
    }

    public enum PdaNotificationType
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no named notification.
        /// </summary>
        DongleExpiring = 1,
        UserRightsChanged = 2,
        UserPasswordChanged = 3,
    }

    public delegate void ServerNotificationEventHandler(PdaNotificationType type, List<string> args);

    public enum PdaUserDiagCommandType
    {
        /// <summary>
        /// These codes are passed to IPdaUserManager.DoUserDiagCommand.
        /// </summary>
        TestADConnection = 0,
        GetADGroups = 1,
        UpdateADUserDisplayNames = 2
    }

    [Flags]
    public enum PdaClientRightsFlag
    {
        /// <summary>
        /// Admin, AllNonAdmin and AdminMinRights are all the same value: bits 0-3, 5, 6, 8, 9, 13,
        /// 20 and 21. That leaves out SaveLayoutOnServer, LoadLayoutFromServer and the three-bit
        /// fields; CombineMask 0x3023FF adds bits 4 and 7.
        /// </summary>
        Admin                       = 0x30236F,
        AllNonAdmin                 = 0x30236F,
        CombineMask                 = 0x3023FF,
        AdminMinRights              = 0x30236F,

        CloseClient                 = 1 << 0,
        SwitchBetweenLayouts        = 1 << 1,
        ChangeLayout                = 1 << 2,
        ChangeServer                = 1 << 3,
        SaveLayoutOnServer          = 1 << 4,
        ChangePassword              = 1 << 5,
        UseMenuAndToolbar           = 1 << 6,
        LoadLayoutFromServer        = 1 << 7,
        InteractWithViews           = 1 << 8,
        SendManualTriggers          = 1 << 9,
        /// <summary>
        /// This is a three-bit code field at bits 10-12, not a single flag. Read it as (value &amp;
        /// AutoCloseOnInactivity) &gt;&gt; 10, so AutoClose30Min (0xC00) gives 3. HasFlag misleads
        /// here, because AutoClose30Min also contains the AutoClose5Min bit.
        /// </summary>
        AutoCloseOnInactivity       = 0x7 << 10,

        ResizeClient                = 1 << 13,

        /// <summary>
        /// Another three-bit field, at bits 14-16.
        /// </summary>
        ForceDisplayStyle           = 0x7 << 14,

        /// <summary>
        /// Same layout as auto-close but at bits 17-19, so AutoDisconnect60Min is 4 &lt;&lt; 17 =
        /// 0x80000.
        /// </summary>
        AutoDisconnectOnInactivity  = 0x7 << 17,

        HdAnnotation                = 1 << 20,
        HdAnnotationConfig          = 1 << 21,

        // The codes of the auto-close (bits 10-12) and auto-disconnect (bits 17-19) fields.
        AutoClose5Min               = 1 << 10,
        AutoClose10Min              = 2 << 10,
        AutoClose30Min              = 3 << 10,
        AutoClose60Min              = 4 << 10,
        AutoClose240Min             = 5 << 10,
        AutoClose480Min             = 6 << 10,
        AutoClose1440Min            = 7 << 10,
        AutoDisconnect5Min          = 1 << 17,
        AutoDisconnect10Min         = 2 << 17,
        AutoDisconnect30Min         = 3 << 17,
        AutoDisconnect60Min         = 4 << 17,
        AutoDisconnect240Min        = 5 << 17,
        AutoDisconnect480Min        = 6 << 17,
        AutoDisconnect1440Min       = 7 << 17,
    }

    [Flags]
    public enum PdaServerManagerEventFlag
    {
        Start = 1,
        Stop = 2,
        Shutdown = 4,
        MessageLogged = 8,
        AutoRestart = 0x10,
        ProjectChanged = 0x20,
        UserLayoutsChanged = 0x40,
        ServerNotification = 0x80,

        /// <summary>
        /// Equals 0xFF; a new event bit is only included if it is added here.
        /// </summary>
        All = Start | Stop | Shutdown | MessageLogged | AutoRestart | ProjectChanged | UserLayoutsChanged | ServerNotification
    }

    [Flags]
    public enum UpdateActions
    {
        None = 0x0,
        FlushDns = 0x1,
        Reboot = 0x2
    }

    [Flags]
    public enum PdaServerRightsFlag
    {
        /// <summary>
        /// 0x7F sets all seven rights in bits 0-6. AllNonAdmin (0x3E) keeps bits 1-5, dropping
        /// UserAdministration and DisconnectUser.
        /// </summary>
        Admin                   = 0x7F,
        AllNonAdmin             = 0x3E,
        CombineMask             = 0x7F,
        AdminMinRights          = 0x7F,

        UserAdministration      = 1 << 0,
        StopAcquisition         = 1 << 1,
        SetNewIoConfig          = 1 << 2,
        ChangeLockedModules     = 1 << 3,
        SetNewDataStoreConfig   = 1 << 4,
        ChangeLockedDataStores  = 1 << 5,
        DisconnectUser          = 1 << 6,
    }
}
