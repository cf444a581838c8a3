using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Globalization;
using System.IO;
using qualelia.Logging;

namespace qualelia.HD.Common
{
    /// <summary>
    /// A single resolver hooked to AssemblyResolve in the current AppDomain. It looks for missing
    /// assemblies in the registered directories and for satellite resources next to their main
    /// assembly.
    /// </summary>
    public class AssemblyResolver
    {
        private readonly List<string> searchDirs;
        private readonly HashSet<string> missingResourceDlls;


        public static AssemblyResolver Instance
        {
            get
            {
                return instance;
            }
        }

        public void AddSearchDirectory(string dir)
        {
            if (string.IsNullOrEmpty(dir))
                throw new ArgumentException("dir should be an absolute directory");
            if (!searchDirs.Contains(dir))
            {
                searchDirs.Add(dir);
                // A newly added directory may hold files that were missing before, so earlier
                // misses are forgotten.
                missingResourceDlls.Clear(); // we gaan er vanuit dat deze dll op de oorspronkelijke plek nog niet geladen was maar nu wel kan geladen worden, dus daarom clearen
            }
        }


        private static readonly AssemblyResolver instance = new AssemblyResolver();


        private class LowerAssemblyVersionFound
        {
            internal LowerAssemblyVersionFound(string lookingFor, string butFound)
            {
                LookingFor = lookingFor;
                ButFound = butFound;
            }

            public string LookingFor { get; }

            public string ButFound { get; }

            public override string ToString()
            {
                return "Was looking for " + LookingFor + " but found " + ButFound;
            }
        }

        private readonly List<LowerAssemblyVersionFound> lowerAssemblyVersionsFound = new List<LowerAssemblyVersionFound>();

        private AssemblyResolver()
        {
            // Searches start with the folder of this assembly.
            searchDirs = new List<String> {Path.GetDirectoryName(GetType().Assembly.Location)};
            missingResourceDlls = new HashSet<string>();
            lowerAssemblyVersionsFound = new List<LowerAssemblyVersionFound>();
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        private Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // The key is the full requested name. It matches the FullName stored on a miss when
            // the request is in canonical form.
            if (missingResourceDlls.Contains(args.Name))
                return null;

            AssemblyName asmName = new AssemblyName(args.Name);
            string dllName = asmName.Name;
            if (dllName.EndsWith("resources"))
                return ResolveResourceDll(asmName);

            dllName += ".dll";

            foreach (string dir in searchDirs)
            {
                string fullPath = Path.Combine(dir, dllName);
                if (File.Exists(fullPath))
                {
                    var asmFound = Assembly.LoadFrom(fullPath);
                    // A lower version is still returned. It is only recorded so it can be logged
                    // later.
                    if (asmName.Version > asmFound.GetName().Version)
                    {
                        var result = new LowerAssemblyVersionFound(asmName.FullName, asmFound.GetName().FullName);
                        lowerAssemblyVersionsFound.Add(result);
                        garroVik.DebugFormat("Assembly redirected to lower version: {0}", result);
                    }
                    return asmFound;
                }
            }

            return null;
        }

        private Assembly ResolveResourceDll(AssemblyName asmName)
        {
            var cultureInfo = asmName.CultureInfo;

            if (cultureInfo == null)
                return null;

            string dllName = asmName.Name;
            string dllDir = null;

            // Removes ".resources" to find the main assembly name.
            string nameWithoutCulture = dllName.Substring(0, dllName.Length - ".resources".Length);
            foreach(var asm in AppDomain.CurrentDomain.GetAssemblies())
                if(asm.GetName().Name == nameWithoutCulture)
                {
                    // An assembly with no location, such as a dynamic or in-memory one, has no
                    // folder to search. It is treated like one that is not loaded.
                    if (string.IsNullOrEmpty(asm.Location))
                        break;
                    dllDir = Path.GetDirectoryName(asm.Location);
                    break;
                }

            // this means that the resource dll is requested by an external dll
            // in this case, the resource dll can never be located
            // so let's store this in a local list, to prevent the constant
            // logging of the warning below for each call to get a resource
            if (dllDir == null)
            {
                missingResourceDlls.Add(asmName.FullName);
                return null;
            }

            dllName += ".dll";
            
            // Satellites are looked up in a subfolder named after the culture, for example
            // "de-DE\Name.resources.dll".
            string fullPath = Path.Combine(dllDir, cultureInfo.Name + "\\" + dllName);
            if (File.Exists(fullPath))
                return Assembly.LoadFrom(fullPath);

            // try to load immediate parent culture first
            // this happens when you want to load zn-HANT-TW and there is zn-HANT resources available but zn-HANT-TW hasn't been made yet.
            // This way we respect the culture hierarchy and resource fallback to a parent culture that has resources.
            // https://msdn.microsoft.com/en-us/library/ms824432(v=vs.110).aspx
            // https://stackoverflow.com/questions/2960373/resource-files-for-chinese-language
            if (!cultureInfo.IsNeutralCulture && cultureInfo.Parent != null)
            {
                // Only one parent level is tried, and neutral cultures get no fallback.
                cultureInfo = cultureInfo.Parent;
                fullPath = Path.Combine(dllDir, cultureInfo.Name + "\\" + dllName);
                if (File.Exists(fullPath))
                    return Assembly.LoadFrom(fullPath);
            }

            // A miss is cached so repeated resource lookups return quickly until a new directory
            // is added.
            missingResourceDlls.Add(asmName.FullName);
            return null;
        }
        public static void LogRedirectsToLowerAssemblyVersion()
        {
            Instance.LogRedirectsToLowerAssemblyVersion(garroVik.Logger);
        }

        public void LogRedirectsToLowerAssemblyVersion(Logger logger)
        {
            // Logging failures are ignored so that diagnostics never break the caller.
            try
            {
                if (lowerAssemblyVersionsFound.Count != 0)
                    logger?.LogFormat(Level.Debug,  "Lower version found for the following assemblies:\r\n\t{0}", string.Join("\r\n\t", lowerAssemblyVersionsFound));
            }
            catch {}
        }
    }
}
