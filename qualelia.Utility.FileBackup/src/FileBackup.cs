using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace qualelia.Utility
{
    /// <summary>
    /// Keeps rotating backups of a file: each backup is a copy (or the moved file) named
    /// base_yyyyMMdd_HHmmss.ext in the backup folder; beyond maxBackups the oldest go into
    /// base_backup.zip, which keeps at most maxZipBackups entries.
    /// </summary>
    public class FileBackup
    {
        public static void Backup(string file, string backupDir, string baseName, int maxBackups, int maxZipBackups, bool bCopy = false)
        {
            if (!File.Exists(file))
                return;
            Directory.CreateDirectory(backupDir);
            string ext = Path.GetExtension(file);
            string target = Path.Combine(backupDir, baseName + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ext);
            if (bCopy)
                File.Copy(file, target, true);
            else
                File.Move(file, target);

            var backups = Directory.GetFiles(backupDir, baseName + "_*" + ext)
                .OrderByDescending(f => f, StringComparer.Ordinal).ToList();
            if (backups.Count <= maxBackups)
                return;

            string zipName = Path.Combine(backupDir, baseName + "_backup.zip");
            using (ZipArchive zip = ZipFile.Open(zipName, ZipArchiveMode.Update))
            {
                foreach (string old in backups.Skip(Math.Max(0, maxBackups)))
                {
                    if (maxZipBackups > 0)
                        zip.CreateEntryFromFile(old, Path.GetFileName(old));
                    File.Delete(old);
                }
                var entries = zip.Entries.OrderByDescending(e => e.Name, StringComparer.Ordinal).Skip(Math.Max(0, maxZipBackups)).ToList();
                foreach (ZipArchiveEntry e in entries)
                    e.Delete();
            }
        }
    }
}
