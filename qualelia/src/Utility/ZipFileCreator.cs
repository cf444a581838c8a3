/*
 * Builds a zip archive on disk from single files or directory trees. The constructor creates the
 * archive file and keeps a ZipArchive open on it. AddFile and AddDirectory write entries into it,
 * and Dispose or Close finishes it. SingleFileZip runs the whole sequence for one file.
 */
using System;
using System.IO;
using System.IO.Compression;
using qualelia.Utilities;

namespace qualelia.Utility
{
    public class ZipFileCreator : IDisposable
    {
        private ZipArchive zipFile;

        public ZipFileCreator(string fileName)
        {
            // FileMode.Create overwrites an existing archive; other processes may read the file
            // while it is open.
            SafeFileStream stream = new SafeFileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
            zipFile = new ZipArchive(stream, ZipArchiveMode.Create);
        }

        public void Close()
        {
            Dispose();
        }

        public void Dispose()
        {
            // A second Dispose returns at once because the archive reference is cleared after the
            // first.
            if (zipFile == null)
                return;
            zipFile.Dispose();
            zipFile = null;
        }

        public void AddFile(string fileName)
        {
            AddFile(fileName, Path.GetFileName(fileName));
        }

        public void AddFile(string fileName, string relName)
        {
            // A missing source file is skipped without an error.
            if (!File.Exists(fileName))
                return;

            // Entry names use forward slashes and no leading separator, e.g. "\logs\a.txt" becomes
            // "logs/a.txt".
            if (relName.StartsWith("\\"))
                relName = relName.Substring(1);
            relName = relName.Replace('\\', '/');

            // ReadWrite sharing allows reading files that another process still has open for
            // writing.
            using (Stream source = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                //already compressed files are stored as they are
                CompressionLevel level = CompressionLevel.Optimal;
                if (String.Compare(Path.GetExtension(fileName), ".zip", true) == 0 ||
                    String.Compare(Path.GetExtension(fileName), ".layouts", true) == 0)
                    level = CompressionLevel.NoCompression;

                ZipArchiveEntry entry = zipFile.CreateEntry(relName, level);

                //zip entries only support dates between 1980 and 2107
                DateTime lastWrite = File.GetLastWriteTime(fileName);
                if (lastWrite.Year < 1980 || lastWrite.Year > 2107)
                    lastWrite = new DateTime(1980, 1, 1, 0, 0, 0);
                entry.LastWriteTime = lastWrite;

                using (Stream target = entry.Open())
                {
                    source.CopyTo(target);
                }
            }
        }

        public void AddDirectory(string dir, string relName)
        {
            // Only this overload checks that the directory exists, and it always includes
            // subdirectories.
            if (!Directory.Exists(dir))
                return;
            AddDirectory(dir, relName, true);
        }

        public void AddDirectory(string dir, string relName, bool bIncludeSubdirs)
        {
            foreach (string file in Directory.GetFiles(dir))
                AddFile(file, file.Replace(dir, relName));

            if (bIncludeSubdirs)
            {
                foreach (string subDir in Directory.GetDirectories(dir))
                    AddDirectory(subDir, subDir.Replace(dir, relName), true);
            }
        }

        public static string SingleFileZip(string sourceFile, string compressedFile = "", string entryName = "")
        {
            // By default the archive is the source path plus ".zip" and the entry is the source's
            // file name; the method returns the path the archive was written to.
            if (String.IsNullOrEmpty(compressedFile))
                compressedFile = sourceFile + ".zip";
            if (String.IsNullOrEmpty(entryName))
                entryName = Path.GetFileName(sourceFile);

            // Leaving the using block disposes the creator, which completes the archive.
            using (ZipFileCreator creator = new ZipFileCreator(compressedFile))
            {
                creator.AddFile(sourceFile, entryName);
            }
            return compressedFile;
        }
    }
}
