/*
 * Data-contract messages that report store migration progress. The base class carries a validation
 * type and a text. Its KnownType attributes let the two derived messages serialize wherever the
 * base type is declared. Derived constructors go through the protected parameterless constructor
 * and then set the type and message themselves. The file message builds its text from resource
 * strings according to the transfer state, and the files-to-migrate message reduces a file list to
 * paths, sizes and a summary.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using qualelia.HD.Common.Properties;
using qualelia.Logging;

namespace qualelia.HD.Common.General;

[DataContract]
[KnownType(typeof(StoreMigrationFileProgressMessage))]
[KnownType(typeof(StoreMigrationFilesToMigrateMessage))]
public class StoreMigrationProgressMessage
{
    [DataMember] protected HdValidationType type;
    [DataMember] protected string message;
    
    protected StoreMigrationProgressMessage()
    {
    }

    public StoreMigrationProgressMessage(string message)
    {
        type = HdValidationType.Info;
        this.message = message;
    }

    public HdValidationType Type => type;

    /// <summary>
    /// Maps the validation type to a logging level: Error becomes Exception, and any unlisted value
    /// falls back to Debug.
    /// </summary>
    public Level Level => type switch
        {
            HdValidationType.Info => qualelia.Logging.Level.Info,
            HdValidationType.Warning => qualelia.Logging.Level.Warning,
            HdValidationType.Error => qualelia.Logging.Level.Exception,
            _ => qualelia.Logging.Level.Debug,
        };

    public string Message => message;
}

[DataContract]
public class StoreMigrationFileProgressMessage : StoreMigrationProgressMessage
{
    public enum FileTransferState
    {
        Waiting,
        Started,
        Finished,
        Retry,
        AlreadyExists,
    }

    public StoreMigrationFileProgressMessage(string path, FileTransferState state,
        float overallProgress = float.NaN, float taskProgress = float.NaN)
    {
        this.path = path;
        // The state is stored as an int and cast back to the enum in State.
        this.state = (int)state;
        // Both progress values default to NaN when the caller leaves them out.
        this.taskProgress = taskProgress;
        this.overallProgress = overallProgress;

        // Only Retry is reported as a warning; every other state is Info.
        this.type = state == FileTransferState.Retry ? HdValidationType.Warning : HdValidationType.Info;

        switch (state)
        {
            case FileTransferState.Started:
                message = string.Format(Resources.StoreMigrationFileProgressStarted, path);
                break;

            case FileTransferState.Finished:
                message = string.Format(Resources.StoreMigrationFileProgressFinished, path);
                break;

            case FileTransferState.Retry:
                message = string.Format(Resources.StoreMigrationFileProgressRetry, path);
                break;

            case FileTransferState.AlreadyExists:
                message = string.Format(Resources.StoreMigrationFileProgressAlreadyExists, path);
                break;

            // Waiting has no case of its own and gets this fixed text.
            default:
                message = "Invalid file transfer state";
                break;
        }
    }

    public string Path => path;
    public FileTransferState State => (FileTransferState)state;
    public float OverallProgress => overallProgress;
    public float TaskProgress => taskProgress;

    [DataMember] private readonly string path;
    [DataMember] private readonly int state;
    [DataMember] private readonly float overallProgress;
    [DataMember] private readonly float taskProgress;
}

[DataContract]
public class StoreMigrationFilesToMigrateMessage : StoreMigrationProgressMessage
{
    public StoreMigrationFilesToMigrateMessage(List<(FileInfo fileInfo, long size)> filesToMigrate)
    {
        // Only the full path and size of each file are kept, and this list is what the data member
        // serializes.
        this.filesToMigrate = filesToMigrate.Select(x => (path: x.fileInfo.FullName, x.size)).ToList();
        type = HdValidationType.Info;

        // Example: files of 100 and 300 bytes give a count of 2 and an overall size of 400, which
        // FormatAsSize turns into text.
        var overallSize = filesToMigrate.Sum(x => x.size);
        message = string.Format(Resources.StoreMigrationFileNumberAndSize, filesToMigrate.Count,
            overallSize.FormatAsSize());
    }

    public List<(string path, long size)> FilesToMigrate => filesToMigrate;

    [DataMember] private readonly List<(string path, long size)> filesToMigrate;
}
