using System;

namespace qualelia
{
    /// <summary>
    /// Callback of a long server command to its client (device reads, analyzers).
    /// </summary>
    public interface IQualeliaCallback
    {
        void Message(string text);
    }

    /// <summary>
    /// Callback of a server command that asks the user and reports messages.
    /// </summary>
    public interface IQualeliaDialogCallback2 : IQualeliaCallback
    {
        bool Ask(string question);
    }

    /// <summary>
    /// Progress of a long server command, in percent.
    /// </summary>
    public interface IQualeliaProgressReporter
    {
        void ReportProgress(int percent, string text);
    }

    public interface IPaduSFWUpdateProgressReporter : IQualeliaProgressReporter
    {
    }

    public interface IXPactProgressReporter : IQualeliaProgressReporter
    {
    }

    /// <summary>
    /// A signal of the I/O configuration as signal lists show it.
    /// </summary>
    public interface ISignal
    {
        SignalId Id { get; }
        string Name { get; }
        string Unit { get; }
        bool Digital { get; }
        bool IsText { get; }
        int Timebase { get; }
    }

    public enum FlexMirrorMode
    {
        Disabled,
        Master,
        Slave
    }

    public enum HPCiCPUStatusEnum
    {
        Unknown,
        Ok,
        Error,
        Offline
    }

    public enum HPCiRequestStatusEnum
    {
        Idle,
        Pending,
        Done,
        Failed
    }

    public enum InspectraThreadStatus
    {
        Unknown,
        Running,
        Stopped,
        Error
    }

    public enum DiagnoseRequestType
    {
        Info,
        Data,
        Reset
    }
}
