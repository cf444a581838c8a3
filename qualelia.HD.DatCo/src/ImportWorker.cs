/*
 * Imports DAT files into an HD store one at a time through a single DatFileWriter that exists
 * between OnStart and OnStop. Every access to the writer takes lockWriter, including a thread-pool
 * job that closes the writer about five seconds after an import unless another file followed. A
 * file whose time range starts within five seconds of the previous file's stop is appended without
 * closing the writer; otherwise the writer is closed before it is initialized for the new file.
 * Settings from OnApply take effect only at the next ExecuteTask.
 */
using System;
using qualelia.DatCoordinator.Plugin;
using qualelia.Utility;
using System.Threading;
using qualelia.HD.Client.Files;
using System.IO;
using qualelia.Logging;
using qualelia.HD.Common;
using qualelia.HD.DatCo.Properties;
using qualelia.DatCoordinator.Plugin.Models;

namespace qualelia.HD.DatCo
{
    class ImportWorker : IPluginTaskWorker
    {
        /// <summary>
        /// Holds the last error text; GetLastError prefers the writer's exception message over it.
        /// </summary>
        private string error;
        private ImportTask task;
        /// <summary>
        /// Pending settings from OnApply, swapped in at the start of the next ExecuteTask.
        /// </summary>
        private ImportTask taskNew;
        private object lockWriter;
        private DatFileWriter writer;
        /// <summary>
        /// The time range of the last successful import, or Invalid when the next file must start
        /// fresh; the delayed close also uses it to see whether a newer import happened.
        /// </summary>
        private TimeRangeUtc prevRange;

        public ImportWorker(ImportTask task)
        {
            this.task = task;
            taskNew = null;
            error = "";
            writer = null;
            this.lockWriter = new object();
            prevRange = TimeRangeUtc.Invalid;
        }

        public bool OnStart()
        {
            lock (lockWriter)
            {
                // A second OnStart without OnStop fails and leaves the existing writer in place.
                if (writer != null)
                {
                    error = string.Format("task {0} already started", task.NameInfo);
                    return false;
                }

                garroVik.DebugFormat("writer create");
                // origin is static, so every worker in the process writes under the same origin
                // id.
                writer = new DatFileWriter(origin);
                prevRange = TimeRangeUtc.Invalid;
                return true;
            }
        }

        public bool OnStop()
        {
            lock (lockWriter)
            {
                if (writer != null)
                {
                    try
                    {
                        // Abort and Dispose each have their own try, so a failure in one does not
                        // skip the other, and the writer is cleared either way.
                        writer.AbortWrite();
                    }
                    catch { }
                    try
                    {
                        garroVik.DebugFormat("writer dispose");
                        writer.Dispose();
                    }
                    catch { }
                }
                prevRange = TimeRangeUtc.Invalid;
                writer = null;
            }
            return true;
        }

        public bool OnApply(IPluginTaskData newtask, IJobData newParentJob)
        {
            // A task of another type gives null, which means no pending change.
            taskNew = newtask as ImportTask;
            return true;
        }

        public PluginTaskWorkerStatus GetWorkerStatus()
        {
            return new PluginTaskWorkerStatus { started = writer != null };
        }

        public string GetLastError()
        {
            // A writer exception message overrides and replaces the stored error.
            error = writer?.Exception?.Message ?? error;
            return this.error;
        }
        
        public bool ExecuteTask(string filePath)
        {
            bool ok = true;

            garroVik.DebugFormat("HD import task '{0}' start {1}", task.NameInfo, filePath);

            lock (lockWriter)
            {
                try
                {
                    bool closeWriter = true;

                    // new config
                    if (taskNew != null)
                    {
                        // New settings reset prevRange, so the writer is always closed before the
                        // first file under them.
                        prevRange = TimeRangeUtc.Invalid;
                        task = taskNew;
                        taskNew = null;
                    }

                    string fileName = Path.GetFileName(filePath);
                    UncPath folder = new UncPath(Path.GetDirectoryName(filePath));
                    TimeRangeUtc timeRange = DatFileWriter.ReadTimeRangeFromHeader(folder, fileName);

                    // check if file to be imported immediately follows previous file
                    if (prevRange.IsValid() && timeRange.IsValid())
                    {
                        // Example: if the previous file stopped at 10:00:00, a zero-length range
                        // there widened by five seconds contains a start of 10:00:03, so the
                        // writer stays open, but not a start of 10:01:00.
                        long t = prevRange.StopTicks;
                        TimeRangeUtc nextTimeRange = new TimeRangeUtc(t, t, true);
                        nextTimeRange = TimeRangeUtc.Inflate(nextTimeRange, TimeSpan.FromSeconds(5));
                        closeWriter = !nextTimeRange.Contains(timeRange.StartTicks);
                    }

                    // if file does not immediately follow: close previous import file
                    if (closeWriter)
                    {
                        garroVik.DebugFormat("writer close task");
                        writer.Close();
                    }

                    // Init runs for every file, whether the writer was just closed or is being
                    // continued.
                    HdWriterReport report = writer.Init(folder, fileName,
                        task.FileEncryptionPassword,
                        task.Config.StoreId, task.Config.Username, task.Config.Password, task.Config.Options, 
                        true, true, false, null);
                    // A file that is not activatable fails without writing, and the invalid
                    // prevRange forces the writer to close before the next file; the error is the
                    // report's first error, or the generic resource text when there is none.
                    if (report.Activatable)
                    {
                        writer.Write();
                        prevRange = timeRange;
                    }
                    else
                    {
                        ok = false;
                        prevRange = TimeRangeUtc.Invalid;
                        error = report.Errors.Length == 0 ? Resources.Error : report.Errors[0].Text;
                    }

                    #region delayed close of import file
                    // The imported range is passed as state; after ten 500 ms sleeps the writer is
                    // closed only if prevRange still equals it, so a later successful import, new
                    // settings, OnStop or a failed import each keep this job from closing the
                    // writer.
                    ThreadPool.QueueUserWorkItem(obj =>
                    {
                        var importedRange = (TimeRangeUtc)obj;

                        // close the import file after 5 seconds if no following file was imported meanwhile
                        for (int i = 0; i < 10; ++i)
                            Thread.Sleep(500);

                        lock (lockWriter)
                        {
                            if (writer != null && prevRange.IsValid() && prevRange == importedRange)
                            {
                                garroVik.DebugFormat("writer close thread");
                                try
                                {
                                    writer.Close();
                                }
                                catch (Exception ex)
                                {
                                    garroVik.DebugFormat("writer closing error: " + ex.ToString());
                                }
                            }
                        }
                    }, timeRange);
                    #endregion
                }
                catch (Exception ex)
                {
                    // On an exception the error is logged and stored, and the writer is closed so
                    // the next file does not append to it.
                    ok = false;
                    garroVik.Log(ex);
                    error = ex.Message;

                    // close previous import file
                    garroVik.DebugFormat("writer close exception");
                    writer.Close();
                }
            }

            garroVik.DebugFormat("HD import task '{0}' stop {1}", task.NameInfo, filePath);
            return ok;
        }

        /// <summary>
        /// The Guid is created once when the type is initialized.
        /// </summary>
        private static HdWriterOrigin origin = new HdWriterOrigin(Guid.NewGuid(), "DatCo");
    }
}
