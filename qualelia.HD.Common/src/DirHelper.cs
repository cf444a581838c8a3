/*
 * Resolves the server data directory under the machine-wide application data folder, and the
 * install directory as the folder holding this assembly.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace qualelia.HD.Common;

public static class DirHelper
{
    static DirHelper()
    {
        DataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "qualelia", "qualeliaHD-Server");
        InstallDir = Path.GetDirectoryName(typeof(DirHelper).Assembly.Location)!;
    }

    public static string DataDir { get; set; }
    /// <summary>
    /// Computed on each read, so it follows any later assignment to DataDir.
    /// </summary>
    public static string DataBackupDir => Path.Combine(DataDir, "Backup");
    public static string InstallDir { get; }
}
