namespace qualelia.DatCoordinator.Plugin
{
    using qualelia.DatCoordinator.Plugin.Models;
    using qualelia.DatCoordinator.Plugin.Services;

    /// <summary>
    /// A DatCoordinator plugin: the host finds its class in the plugin assembly, hands it the host
    /// services and creates the tasks it offers for its jobs.
    /// </summary>
    public interface IDatCoPlugin6
    {
        PluginTaskInfo[] GetTasks();

        IDatCoServiceProvider DatCoordinatorHost { get; set; }

        IPluginTaskData CreateTask(string taskname, IJobData parentjob);
    }

    /// <summary>
    /// A task of a job with its settings; the host keeps it with the job and asks it for its
    /// settings control and its worker.
    /// </summary>
    public interface IPluginTaskData
    {
        string NameInfo { get; set; }

        int DongleBitPos { get; }

        void Reset(IDatCoServiceProvider host);

        void SetParentJob(IJobData job);

        IPluginControl GetControl();

        IPluginTaskWorker GetWorker();

        void SetWorker(IPluginTaskWorker worker);
    }

    public interface IPluginTaskDataIsSame
    {
        bool IsSame(IPluginTaskDataIsSame data);
    }

    /// <summary>
    /// The host's settings page around a task control.
    /// </summary>
    public interface ICommonTaskControl
    {
    }

    /// <summary>
    /// The control that edits a task's settings: LoadData fills it, SaveData writes the edits back.
    /// </summary>
    public interface IPluginControl
    {
        void LeaveCleanup();

        void LoadData(object obj, ICommonTaskControl parent);

        void SaveData();
    }

    /// <summary>
    /// Runs a task while its job runs: the host calls ExecuteTask for every new file of the job.
    /// </summary>
    public interface IPluginTaskWorker
    {
        bool OnStart();

        bool OnStop();

        bool OnApply(IPluginTaskData newtask, IJobData newParentJob);

        PluginTaskWorkerStatus GetWorkerStatus();

        string GetLastError();

        bool ExecuteTask(string filePath);
    }
}

namespace qualelia.DatCoordinator.Plugin.Models
{
    using System.Drawing;

    /// <summary>
    /// A task a plugin offers: its id, the name and description the host shows, its image, help topic
    /// and licence bit (-1: none needed).
    /// </summary>
    public class PluginTaskInfo
    {
        public PluginTaskInfo(string id, string name, string description, Image image, string helpTopic)
        {
            Id = id;
            Name = name;
            Description = description;
            Image = image;
            HelpTopic = helpTopic;
        }

        public string Id { get; }
        public string Name { get; }
        public string Description { get; }
        public Image Image { get; }
        public string HelpTopic { get; }
        public int DongleBitPos { get; set; }
    }

    /// <summary>
    /// The job a task belongs to.
    /// </summary>
    public interface IJobData
    {
        string FileEncryptionPassword { get; }
    }

    public class PluginTaskWorkerStatus
    {
        public bool started;
    }
}

namespace qualelia.DatCoordinator.Plugin.Services
{
    public interface IDatCoServiceProvider
    {
        T GetService<T>() where T : class;
    }

    /// <summary>
    /// The host's encryption of the secrets plugins store in their settings.
    /// </summary>
    public interface IDatCoEncryptionService
    {
        string Encrypt(string text);

        string Decrypt(string text);
    }
}
