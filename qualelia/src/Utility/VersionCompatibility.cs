/*
 * Packs major.minor.revision into one int as major*1000000 + minor*1000 + revision, so 8.1.0
 * becomes 8001000 and versions can be compared as plain integers.
 */
using System;

namespace qualelia.Utility
{
    public static class VersionCompatibility
    {
        public static int CreateNumber(int major, int minor, int revision)
        {
            return major * 1000000 + minor * 1000 + revision;
        }

        public static int UpdateNumber(int verNr, int major, int minor, int revision = 0)
        {
            return Math.Max(verNr, major * 1000000 + minor * 1000 + revision);
        }

        public static string ConvertToString(int ver)
        {
            int major = ver / 1000000;
            // E.g. 7003000 splits into 7, 3 and 0 and gives "7.3.0".
            int minor = (ver % 1000000) / 1000;
            int revision = ver % 1000;
            return string.Format("{0}.{1}.{2}", major, minor, revision);
        }

        public static int ConvertFromString(string verStr)
        {
            // Each dot-separated part shifts the result by 1000, so "7.3.0" gives 7003000; strings
            // with three parts match the scale CreateNumber uses.
            string[] parts = verStr.Split('.');
            int result = 0;
            for (int i = 0; i < parts.Length; ++i)
            {
                result *= 1000;
                result += int.Parse(parts[i]);
            }
            return result;
        }
    }
}
