/*
 * Serves as the entry point the DatCoordinator host uses: it publishes the single "qualeliaHD
 * import" task type, creates ImportTask instances for it and receives the host service provider.
 * The static constructor starts file logging once per process and hooks ApplicationExit to stop it
 * again. The host is kept in a static field, so Configuration can reach the encryption service
 * through Plugin.Host.
 */
using System;
using System.Windows.Forms;
using qualelia.DatCoordinator.Plugin;
using qualelia.DatCoordinator.Plugin.Models;
using qualelia.DatCoordinator.Plugin.Services;
using qualelia.Utility;
using qualelia.HD.DatCo.Properties;
using Icons = qualelia.Icons;
using System.IO;
using qualelia.Logging;
using qualelia.Logging.Loggers;


namespace qualelia.HD.DatCo
{
    class Plugin : IDatCoPlugin6
    {
        /// <summary>
        /// The logger that was installed before this plugin's own, restored by StopLogging.
        /// </summary>
        static private Logger prevLogger;
        static private Logger logger;

        static Plugin()
        {
            StartLogging();
            Application.ApplicationExit += StopLogging;
        }

        private static void StartLogging()
        {
            // When a logger is already open nothing is changed, and logger stays null, so
            // StopLogging does nothing either.
            if (garroVik.Logger != null && garroVik.Logger.IsOpen)
                return;

            string specialFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string logPath = Path.Combine(specialFolder, "qualelia\\qualeliaDatCoordinator");
            string logName = Path.Combine(logPath, "hdDatCo.txt");
            try
            {
                // Failures while backing up the previous log are ignored, so logging still starts.
                FileBackup.Backup(logName, logPath, "hdDatCo", 10, 10);
            }
            catch { }

            FileLogger fileLogger;
            try
            {
                fileLogger = Logger.CreateFileLogger(logName, "{ts} [{ln}][{ti}:{tn}] {msg}");
                fileLogger.IsBufferingEnabled = true;
                fileLogger.IsContextEnabled = true;
                fileLogger.Level = Level.All;
            }
            catch
            {
                // If the file logger cannot be created, the global logger is left as it was.
                fileLogger = null;
            }

            if (fileLogger == null)
            {
                logger = null;
                return;
            }

            prevLogger = garroVik.Logger;
            // Without a previous logger the file logger is installed directly; otherwise a
            // composite sends output to both the previous logger and the file.
            if (prevLogger == null)
                logger = fileLogger;
            else
            {
                logger = Logger.CreateCompositeLogger(prevLogger, fileLogger);
                logger.IsBufferingEnabled = true;
                logger.IsContextEnabled = true;
                logger.AutoFlushInterval = 1000;
                logger.BufferSize = 1000;
                logger.Level = Level.All;
            }

            logger.Open();
            garroVik.Logger = logger;
        }

        private static void StopLogging(object sender, EventArgs e)
        {
            if (logger != null)
            {
                // Detaches the previous logger from the composite before the composite is closed,
                // then reinstalls it as the global logger.
                if (prevLogger != null)
                    logger.RemoveChild(prevLogger);
                garroVik.Logger = prevLogger;
                logger.Close();
                logger = null;
            }
        }

        private PluginTaskInfo[] info;
        public PluginTaskInfo[] GetTasks()
        {
            // The task list is built on the first call and the same array is returned afterwards.
            if (info == null)
            {
                // The first argument is the task name that CreateTask matches.
                var t1 = new PluginTaskInfo("qualeliaHD import", Resources.PluginDisplayName, Resources.PluginDescription, Icons.Gui.All.Images.ServerHd(24), "DatCo_HDImportTaskSettings")
                {
                    DongleBitPos = ImportTask.LicenseBitPos
                };
                info = new [] { t1 };
            }
            return info;
        }

        public IDatCoServiceProvider DatCoordinatorHost
        {
            get { return host; }
            // The setter writes a static field, so the most recently assigned host is shared by
            // every instance and by Plugin.Host.
            set { host = value; }
        }

        internal static IDatCoServiceProvider Host {  get { return host; } }

        static IDatCoServiceProvider host;

        public IPluginTaskData CreateTask(string taskname, IJobData parentjob)
        {
            // Only the name published in GetTasks creates a task; any other name gives null.
            switch (taskname)
            {
                case "qualeliaHD import":
                    return new ImportTask(taskname, parentjob);
                default:
                    return null;
            }
        }
    }
}
