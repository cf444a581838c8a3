/*
 * Loads DevExpress assemblies from this assembly's folder when the runtime can't find them.
 * Initialize records that folder and subscribes the handler, so it must run before such a load;
 * calling it twice adds the handler twice.
 */
using System;
using System.IO;
using System.Reflection;

namespace qualelia.Utility
{
    /// <summary>
    /// Resolves DevExpress assemblies from the directory of this assembly
    /// </summary>
    public static class DevExpressAssemblyResolver
    {
        static string installDir;

        public static void Initialize()
        {
            installDir = Path.GetDirectoryName(typeof(DevExpressAssemblyResolver).Assembly.Location);
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // The name check is case-sensitive, and satellite resource assemblies are skipped.
            // Returning null leaves the request to other handlers.
            if (!args.Name.Contains("DevExpress") || args.Name.Contains(".resources"))
                return null;

            var asmName = new AssemblyName(args.Name);
            var dllName = asmName.Name + ".dll";

            var dllPath = Path.Combine(installDir, dllName);
            if (File.Exists(dllPath))
            {
                return Assembly.LoadFrom(dllPath);
            }
            return null;
        }
    }
}
