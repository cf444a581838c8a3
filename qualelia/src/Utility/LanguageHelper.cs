/*
 * Lists the UI cultures that can be offered. It starts with English and adds the culture of each
 * subdirectory of the given path whose name is a culture name and that holds satellite
 * *.resources.dll files.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace qualelia.Utility
{
    public static class LanguageHelper
    {
        public static List<CultureInfo> GetAvailableCultures(string path)
        {
            List<CultureInfo> cultures = new List<CultureInfo>() { new CultureInfo("en") };
            // With a null path, only English is returned.
            if (path == null) return cultures;
            
            var langDir = new DirectoryInfo(path);
            foreach (var dir in langDir.GetDirectories())
            {
                try
                {
                    if (!dir.EnumerateFiles("*.resources.dll").Any())
                        continue;
                    // A directory name that is not a culture throws CultureNotFoundException,
                    // which the catch below skips.
                    CultureInfo cult = new CultureInfo(dir.Name);
                    // User-defined custom cultures are left out even if they have resource
                    // assemblies.
                    if (!cult.CultureTypes.HasFlag(CultureTypes.UserCustomCulture))
                        cultures.Add(cult);
                }
                catch (CultureNotFoundException)
                { 
                } //thrown when the name is not recognised as a culture
            }
            return cultures;
        }
    }
}
