using System;
using System.IO;
using System.Text;

namespace qualelia.Logging.Loggers
{
    /// <summary>
    /// Writes each event as one line to a text file (appending). The format takes {ts} time stamp,
    /// {ln} level name, {ti} thread id, {tn} thread name, {name} logger name and {msg} message.
    /// The file is opened by Open or by the first message.
    /// </summary>
    public class FileLogger : Logger
    {
        private StreamWriter writer;
        private DateTime lastFlush;

        public FileLogger(string path, string format)
        {
            Path = path;
            Format = string.IsNullOrEmpty(format) ? "{ts} [{ln}] {msg}" : format;
        }

        public string Path { get; }
        public string Format { get; }

        public override void Open()
        {
            lock (this)
            {
                if (writer != null)
                    return;
                string dir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path));
                Directory.CreateDirectory(dir);
                writer = new StreamWriter(Path, true, Encoding.UTF8);
                lastFlush = DateTime.Now;
                base.Open();
            }
        }

        public override void Close()
        {
            lock (this)
            {
                writer?.Dispose();
                writer = null;
                base.Close();
            }
        }

        protected override void Write(Event ev)
        {
            if (writer == null)
                Open();
            bool context = IsContextEnabled;
            writer.WriteLine(new StringBuilder(Format)
                .Replace("{ts}", ev.Time.ToString("yyyy-MM-dd HH:mm:ss.fff"))
                .Replace("{ln}", ev.Level.Name)
                .Replace("{ti}", context ? ev.ThreadId.ToString() : "")
                .Replace("{tn}", context ? ev.ThreadName : "")
                .Replace("{name}", ev.Name)
                .Replace("{msg}", ev.Message)
                .ToString());
            if (!IsBufferingEnabled || (DateTime.Now - lastFlush).TotalMilliseconds >= AutoFlushInterval)
            {
                writer.Flush();
                lastFlush = DateTime.Now;
            }
        }
    }
}
