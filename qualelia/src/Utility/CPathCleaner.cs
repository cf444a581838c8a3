using System;
using System.IO;
using System.Linq;

namespace qualelia.Utility
{
    /// <summary>
    /// Makes a directory name usable: characters not allowed in paths are dropped.
    /// </summary>
    public static class CPathCleaner
    {
        private static readonly char[] invalid = Path.GetInvalidPathChars().Concat(new[] { '*', '?', '"', '<', '>', '|' }).Distinct().ToArray();

        public static string CleanDirectory(string directory)
        {
            if (string.IsNullOrEmpty(directory))
                return directory ?? "";
            return new string(directory.Where(c => Array.IndexOf(invalid, c) < 0).ToArray()).Trim();
        }
    }

    /// <summary>
    /// Network names of local paths.
    /// </summary>
    public static class Shares
    {
        /// <summary>
        /// A local drive path as the UNC path of this machine's administrative share of the
        /// drive (\\MACHINE\C$\dir) when useAdminShare is set; UNC paths and other paths stay
        /// as they are.
        /// </summary>
        public static string PathToUnc(string path, bool useAdminShare)
        {
            if (string.IsNullOrEmpty(path) || path.StartsWith(@"\\"))
                return path;
            if (useAdminShare && path.Length >= 2 && path[1] == ':' && char.IsLetter(path[0]))
                return @"\\" + Environment.MachineName + @"\" + char.ToUpperInvariant(path[0]) + "$" + path.Substring(2);
            return path;
        }
    }
}
