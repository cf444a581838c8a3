/*
 * Resolves assemblies the runtime can't find by searching a list of directories, starting with
 * this assembly's folder, and loading the first file named after the requested simple name. The
 * single instance subscribes to AssemblyResolve when it is created, so first touching Instance
 * activates it. Satellite resource assemblies are looked up in culture subfolders beside their
 * loaded main assembly, and misses are cached until a new directory is added. Loads that return a
 * lower version than requested are recorded for logging. A separate part adjusts the native DLL
 * search path through kernel32.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using qualelia.Logging;

namespace qualelia.Utility
{
    //provides an AssemblyResolver that can be used as event handler for 
    //the AssemblyResolve event of AppDomain.CurrentDomain.
    public class AssemblyResolver
    {
        public static AssemblyResolver Instance { get; } = new AssemblyResolver();

        private readonly List<string> searchDirs;
        private readonly HashSet<string> missingResourceDlls;
        private readonly List<LowerAssemblyVersionFound> lowerAssemblyVersionsFound;


        public void AddSearchDirectory(string dir)
        {
            if (string.IsNullOrEmpty(dir))
            {
                // Null or empty input is rejected. Directories are compared as exact strings, so
                // two spellings of one folder that differ only in case are both kept.
                throw new ArgumentException("dir should be an absolute directory");
            }
            if (!searchDirs.Contains(dir))
            {
                searchDirs.Add(dir);
                // Forgets cached resource misses whenever the list grows, so they are tried again
                // on the next request.
                missingResourceDlls.Clear();
            }
        }

        private class LowerAssemblyVersionFound
        {
            internal LowerAssemblyVersionFound(string lookingFor, string butFound)
            {
                LookingFor = lookingFor;
                ButFound = butFound;
            }
            public string LookingFor { get; }
            public string ButFound { get; }
            public override string ToString() => "Was looking for " + LookingFor + " but found " + ButFound;
        }

        private AssemblyResolver()
        {
            searchDirs = new List<string>();
            missingResourceDlls = new HashSet<string>();
            lowerAssemblyVersionsFound = new List<LowerAssemblyVersionFound>();

            //add the directory containing this assembly as a search directory
            searchDirs.Add(Path.GetDirectoryName(GetType().Assembly.Location));
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        private Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (missingResourceDlls.Contains(args.Name))
                return null;

            var asmName = new AssemblyName(args.Name);
            var dllName = asmName.Name;
            // Satellite assembly names end in .resources, for example Foo.resources, and are
            // handled by ResolveResourceDll instead of the directory list.
            if (dllName.EndsWith("resources"))
                return ResolveResourceDll(asmName);//resource dll for another assemlby, ask to resolve that
                                                   //first.

            dllName += ".dll";
            // Directories are tried in the order they were added. The first existing file wins,
            // even if its version differs from the one requested.
            foreach (var searchDir in searchDirs)
            {
                var dllPath = Path.Combine(searchDir, dllName);
                if (File.Exists(dllPath))
                {
                    var assembly = Assembly.LoadFrom(dllPath);
                    // A lower version is still returned and only noted; an equal or higher version
                    // passes without a note.
                    if (asmName.Version > assembly.GetName().Version)
                    {
                        var note = new LowerAssemblyVersionFound(asmName.FullName, assembly.GetName().FullName);
                        lowerAssemblyVersionsFound.Add(note);
                        garroVik.DebugFormat("Assembly redirected to lower version: {0}", note);
                    }
                    
                    return assembly;
                }
            }
            return null;
        }

        private Assembly ResolveResourceDll(AssemblyName asmName)
        {
            //our dll is loaded for sure, otherwise we had not been asked
            //about its resource dlls
            var culture = asmName.CultureInfo;
            // Without a culture there is nothing to look up, and this miss is not cached.
            if (culture == null)
                return null;

            var resDllName = asmName.Name;
            string loadedDllLocation = null;

            //a resourcedll for another assembly. We let it search in
            //the same dir as the loaded dll is in
            var rootDllName =
                resDllName.Substring(0, resDllName.Length - 10/*".resources".Length*/);
            // Takes the directory of the first loaded assembly with that simple name. An assembly
            // without a Location leaves the directory unknown.
            foreach (var loadedAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (loadedAssembly.GetName().Name == rootDllName)
                {
                    if (string.IsNullOrEmpty(loadedAssembly.Location))
                        break;

                    loadedDllLocation = Path.GetDirectoryName(loadedAssembly.Location);
                    break;
                }
            }

            if (loadedDllLocation == null)
            {
                missingResourceDlls.Add(asmName.FullName);
                return null;
            }


            resDllName += ".dll";
            // For culture de-DE this looks for de-DE\Foo.resources.dll beside the main assembly.
            var dllPath =
                Path.Combine(loadedDllLocation, culture.Name + "\\" + resDllName);
            //first we look for the right culture
            if (File.Exists(dllPath))
                return Assembly.LoadFrom(dllPath);

            //if we did not find it, we look in the same folder as the
            //dll is in, it might be a neutral or not installed culture
            if (!culture.IsNeutralCulture && culture.Parent != null)
            {
                culture = culture.Parent; //jump to the neutral culture
                dllPath =
                    Path.Combine(loadedDllLocation, culture.Name + "\\" + resDllName);
                if (File.Exists(dllPath))
                    return Assembly.LoadFrom(dllPath);
            }

            // Both kinds of miss are cached by full name until AddSearchDirectory adds a new
            // directory.
            missingResourceDlls.Add(asmName.FullName);
            return null;
        }

        /// <summary>
        /// Set when the first native directory is added, so the process search mode is switched
        /// only once.
        /// </summary>
        private bool isNativeInitialized;

        public static void LogRedirectsToLowerAssemblyVersion()
        {
            Instance.LogRedirectsToLowerAssemblyVersion(garroVik.Logger);
        }
        /// <summary>
        /// Writes one debug entry that lists each recorded redirect on its own line. Nothing is
        /// written when no redirect was recorded or the logger is null, and any exception is
        /// swallowed.
        /// </summary>
        public void LogRedirectsToLowerAssemblyVersion(Logger logger)
        {
            try
            {
                if (lowerAssemblyVersionsFound.Count == 0)
                    return;
                logger?.LogFormat(Level.Debug, "Lower version found for the following assemblies:\r\n\t{0}",
                    string.Join("\r\n\t", lowerAssemblyVersionsFound));
            }
            catch { }
        }

        #region native

        // Restrict the native DLL search order to the default directories
        // plus the directories added explicitly with AddDllDirectory.
        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool SetDefaultDllDirectories(uint directoryFlags);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern int AddDllDirectory(string /* LPCTSTR */ newDirectory);

        /// <summary>
        /// With this flag, Windows searches the application directory, System32 and any directories
        /// added through AddDllDirectory.
        /// </summary>
        private const uint LOAD_LIBRARY_SEARCH_DEFAULT_DIRS = 0x00001000;

        public void AddNativeSearchDirectory(string dir)
        {
            if (!Directory.Exists(dir))
                return;
            if (!isNativeInitialized)
            {
                isNativeInitialized = true;
                SetDefaultDllDirectories(LOAD_LIBRARY_SEARCH_DEFAULT_DIRS);
            }
            AddDllDirectory(dir);
        }

        public void AddPathToNativeSearchDirectories()
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            if (path == null) return;
            // PATH entries may contain %VAR% references, so they are expanded before splitting on
            // semicolons. Empty entries are dropped, and each remaining entry goes through
            // AddNativeSearchDirectory, which skips directories that don't exist.
            string[] dirs = Environment.ExpandEnvironmentVariables(path)
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (dirs.Length == 0)
                return;

            foreach (var dir in dirs)
                AddNativeSearchDirectory(dir);
        }
        #endregion
    }
}
