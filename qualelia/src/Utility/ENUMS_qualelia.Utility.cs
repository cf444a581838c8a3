/*
 * Constants for support-file requests through the registry, plus enums and a struct for crash
 * dumps, registry change notification, shares and timers.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace qualelia.Utility
{
    public static class CommandLineSupportFile
    {
        public const string CmdLineSupportFileRegistryKey = "SOFTWARE\\qualelia\\cytaRio\\CmdLineSupportFile";
        public const string CmdLineSupportFilePathKey = "FilePath";
        public const string CmdLineSupportProgressKey = "Progress";

        public const string CmdLineSupportFileErrorValue = "~error~";

        public const int ScmCommandCreateSupportFile = 201;
    }

    [Obfuscation]
    public enum CrashDumpMode
    {
        None = 0x0,
        Complete = 0x1,
        Kernel = 0x2,
        Minidump = 0x3,
        Autodump = 0x7,
    }

    public delegate void FtpProgressHandler(double percentage);

    [Flags]
    public enum RegChangeNotifyFilter
    {
        Key = 0x1,
        Attribute = 0x2,
        Value = 0x4,
        Security = 0x8,
    }

    [Flags]
    public enum ShareType
    {
        Disk = 0x0,
        Printer = 0x1,
        Device = 0x2,
        IPC = 0x3,
        /// <summary>
        /// int.MinValue sets only the top bit. The low values 0-3 form a type code rather than
        /// separate bits, and Disk is 0, so mask off Special and compare the rest instead of using
        /// HasFlag.
        /// </summary>
        Special = int.MinValue,
    }

    public struct TimerCaps
    {
        public uint periodMin;
        public uint periodMax;
    }

    public enum TimerMode { OneShot, Periodic };
}
