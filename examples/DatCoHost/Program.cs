// Example: the DatCoordinator host's part for the HD import plugin (qualelia.HD.DatCo). It loads the plugin from
// qualelia.HD.DatCo.dll, shows the task's ImportControl, and on "Run" imports the folder's .dat files
// and each new one that appears there into the HD server stand-in. Run under Mono:
//   mono bin/DatCoHost.exe <folder with .dat files> [HD data file, default examples/data/plant.hd.xml]
// (choose server localhost, port 9180, store Line1).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using qualelia.DatCoordinator.Plugin;
using qualelia.DatCoordinator.Plugin.Models;
using qualelia.DatCoordinator.Plugin.Services;
using qualelia.HdServer.Stub;

namespace DatCoHost
{
    public class Job : IJobData
    {
        public string FileEncryptionPassword { get; set; } = "";
    }

    /// <summary>
    /// The host services: secrets in task settings are encrypted for the current user.
    /// </summary>
    public class Services : IDatCoServiceProvider, IDatCoEncryptionService
    {
        public T GetService<T>() where T : class => this as T;

        public string Encrypt(string text) =>
            Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text ?? ""), null, DataProtectionScope.CurrentUser));

        public string Decrypt(string text) =>
            string.IsNullOrEmpty(text) ? "" : Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser));
    }

    /// <summary>
    /// One job with one task of a plugin: runs the task's worker on a folder's .dat files, oldest
    /// name first, then on each new file.
    /// </summary>
    public class Host : IDisposable
    {
        private FileSystemWatcher watcher;

        public Host(IDatCoPlugin6 plugin, string taskId, IJobData job)
        {
            Task = plugin.CreateTask(taskId, job);
        }

        public IPluginTaskData Task { get; }
        public IPluginTaskWorker Worker { get; private set; }

        /// <summary>
        /// Raised after each file with the worker's result.
        /// </summary>
        public event Action<string, bool> Executed;

        public static IDatCoPlugin6 LoadPlugin(string path, IDatCoServiceProvider services)
        {
            Type type = Assembly.LoadFrom(path).GetTypes().First(t => typeof(IDatCoPlugin6).IsAssignableFrom(t) && !t.IsAbstract);
            var plugin = (IDatCoPlugin6)Activator.CreateInstance(type, true);
            plugin.DatCoordinatorHost = services;
            return plugin;
        }

        public void Run(string folder)
        {
            Worker = Task.GetWorker();
            Worker.OnStart();
            foreach (string file in Directory.GetFiles(folder, "*.dat").OrderBy(f => f))
                Execute(file);
            watcher = new FileSystemWatcher(folder, "*.dat");
            watcher.Created += (s, e) => Execute(e.FullPath);
            watcher.Renamed += (s, e) => Execute(e.FullPath);
            watcher.EnableRaisingEvents = true;
        }

        private void Execute(string file)
        {
            bool ok = Worker.ExecuteTask(file);
            Executed?.Invoke(file, ok);
        }

        public void Dispose()
        {
            watcher?.Dispose();
            Worker?.OnStop();
        }
    }

    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string folder = args.Length > 0 ? args[0] : Environment.CurrentDirectory;
            string data = args.Length > 1 ? args[1] : Path.Combine(bin, "..", "examples", "data", "plant.hd.xml");
            var server = HdDataFile.Load(data);
            HdWriterEndpoint.Listen(server);

            var plugin = Host.LoadPlugin(Path.Combine(bin, "qualelia.HD.DatCo.dll"), new Services());
            PluginTaskInfo info = plugin.GetTasks()[0];
            using (var host = new Host(plugin, info.Id, new Job()))
            {
                var control = host.Task.GetControl();
                control.LoadData(host.Task, null);
                var form = new Form { Text = info.Name + " - " + folder, Width = 520, Height = 760 };
                var log = new ListBox { Dock = DockStyle.Bottom, Height = 100 };
                var run = new Button { Text = "Run", Dock = DockStyle.Bottom };
                run.Click += (s, e) =>
                {
                    control.SaveData();
                    run.Enabled = false;
                    host.Run(folder);
                };
                host.Executed += (file, ok) => form.BeginInvoke((Action)(() =>
                    log.Items.Add(Path.GetFileName(file) + ": " + (ok ? "imported" : host.Worker.GetLastError()))));
                var page = (Control)control;
                page.Dock = DockStyle.Fill;
                form.Controls.Add(page);
                form.Controls.Add(run);
                form.Controls.Add(log);
                Application.Run(form);
            }
        }
    }
}
