using System;
using System.IO;
using System.Text;

namespace qualelia.Utilities
{
    /// <summary>
    /// A file stream that, when it creates or overwrites a file, writes into a temporary file
    /// beside it and replaces the target only when closed, so a program that stops while writing
    /// leaves the old file intact. Other modes open the file directly.
    /// </summary>
    public class SafeFileStream : Stream
    {
        private readonly FileStream stream;
        private readonly string path;
        private readonly string tempPath;

        public SafeFileStream(string path, FileMode mode, FileAccess access, FileShare share)
        {
            this.path = Path.GetFullPath(path);
            bool replace = (access & FileAccess.Write) != 0 && (mode == FileMode.Create || mode == FileMode.CreateNew || mode == FileMode.Truncate);
            if (mode == FileMode.CreateNew && File.Exists(this.path))
                throw new IOException("The file '" + path + "' already exists.");
            if (mode == FileMode.Truncate && !File.Exists(this.path))
                throw new FileNotFoundException("Could not find file '" + path + "'.", path);
            if (replace)
            {
                tempPath = this.path + "." + Guid.NewGuid().ToString("N") + ".tmp";
                stream = new FileStream(tempPath, FileMode.CreateNew, access, FileShare.None);
            }
            else
                stream = new FileStream(this.path, mode, access, share);
        }

        public static StreamWriter CreateWriter(string path, Encoding encoding)
        {
            return new StreamWriter(new SafeFileStream(path, FileMode.Create, FileAccess.Write, FileShare.None), encoding);
        }

        public override bool CanRead => stream.CanRead;
        public override bool CanSeek => stream.CanSeek;
        public override bool CanWrite => stream.CanWrite;
        public override long Length => stream.Length;
        public override long Position { get => stream.Position; set => stream.Position = value; }
        public override void Flush() { stream.Flush(); }
        public override int Read(byte[] buffer, int offset, int count) { return stream.Read(buffer, offset, count); }
        public override long Seek(long offset, SeekOrigin origin) { return stream.Seek(offset, origin); }
        public override void SetLength(long value) { stream.SetLength(value); }
        public override void Write(byte[] buffer, int offset, int count) { stream.Write(buffer, offset, count); }

        private bool closed;

        protected override void Dispose(bool disposing)
        {
            if (disposing && !closed)
            {
                closed = true;
                try
                {
                    stream.Flush(true);
                }
                finally
                {
                    stream.Dispose();
                }
                if (tempPath != null)
                {
                    if (File.Exists(path))
                        File.Delete(path);
                    File.Move(tempPath, path);
                }
            }
            base.Dispose(disposing);
        }
    }
}
