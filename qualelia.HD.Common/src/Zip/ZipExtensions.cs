/*
 * Supplies two stream helpers for zip handling. WrapperStream is a write-only, forward-only stream
 * that passes each write to an inner stream and counts the bytes as its Position.
 * ZipArchiveEntryExtensions.Extract copies one archive entry's bytes into a seekable stream from
 * its start.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;

namespace qualelia.HD.Common.Zip
{
    class WrapperStream : Stream
    {
        /// <summary>
        /// Total bytes passed to Write so far. It is only ever increased.
        /// </summary>
        private long _position;
        private readonly Stream _target;

        public WrapperStream(Stream target)
        {
            _target = target;
        }

        public override bool CanRead
        {
            get { return false; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get { return _position; }
            set { throw new NotSupportedException(); }
        }

        public override void Flush()
        {
            _target.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Counts the requested byte count before forwarding, so a failing target write still
        /// advances the position.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            _position += count;
            _target.Write(buffer, offset, count);
        }

        /// <summary>
        /// Disposing the wrapper also disposes the target stream, so the wrapper owns it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _target.Dispose();
            }
        }
    }
    /// <summary>
    /// extensions methods for System.IO.Compression ZipArchiveEntry
    /// </summary>
    public static class ZipArchiveEntryExtensions
    {
       /// <summary>
       /// Copies the entry's bytes into the stream in 1 KB blocks, starting from the stream's
       /// start. The stream must be seekable. Bytes past the written length are kept, and the entry
       /// stream is disposed once copied.
       /// </summary>
       public static void Extract(this System.IO.Compression.ZipArchiveEntry entry, Stream stream)
        {
            using (Stream entryStream = entry.Open())
            {
                // A non-seekable entry stream is read from wherever Open left it.
                if (entryStream.CanSeek)
                    entryStream.Seek(0, SeekOrigin.Begin);
                int read;
                byte[] buffer = new byte[1024];
                stream.Seek(0, SeekOrigin.Begin);
                // Reading stops at the first 0-byte read, which marks the end of the entry.
                while ((read = entryStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    stream.Write(buffer, 0, read);
                }
            }
        }
    }
}
