using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using qualelia.Client.View;

namespace qualelia.ClientHost
{
    /// <summary>
    /// The view plugins found in the assemblies of a folder through [assembly: ViewPluginClass(typeof(...))].
    /// </summary>
    public class PluginCatalog
    {
        public List<IViewPlugin> Plugins { get; } = new List<IViewPlugin>();

        public static PluginCatalog Load(string folder, string hostName = null)
        {
            var catalog = new PluginCatalog();
            foreach (string file in Directory.GetFiles(folder, "*.dll").OrderBy(f => f))
            {
                Assembly assembly;
                try { assembly = Assembly.LoadFrom(file); }
                catch (BadImageFormatException) { continue; }
                foreach (ViewPluginClassAttribute attribute in assembly.GetCustomAttributes(typeof(ViewPluginClassAttribute), false))
                    catalog.Plugins.Add(Create(attribute.PluginType, hostName));
            }
            return catalog;
        }

        /// <summary>
        /// Plugins have a constructor taking the host name ("PLR", "ANALYZER", else the normal views) and one without.
        /// </summary>
        private static IViewPlugin Create(Type type, string hostName)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            ConstructorInfo withName = type.GetConstructor(flags, null, new[] { typeof(string) }, null);
            if (withName != null)
                return (IViewPlugin)withName.Invoke(new object[] { hostName });
            return (IViewPlugin)Activator.CreateInstance(type, true);
        }

        public IEnumerable<(IViewPlugin Plugin, ViewInfo Info)> Views =>
            Plugins.SelectMany(p => p.GetViews().Select(v => (p, v)));

        public IViewPlugin FindPlugin(string viewType) =>
            Views.Where(v => v.Info.Type == viewType).Select(v => v.Plugin).FirstOrDefault();

        /// <summary>
        /// Creates a view through the host-specific overload where the plugin has it. The host
        /// answers every licence question with "not licensed".
        /// </summary>
        public static IView CreateView(IViewPlugin plugin, string viewType, IViewHost host)
        {
            IView view = plugin is IViewPlugin2 plugin2 ? plugin2.CreateView(viewType, host) : plugin.CreateView(viewType);
            // A view that needs no licence (RequiredLicense -1) is licensed; every licence a view needs is refused.
            if (view is ILicensedView licensed)
                licensed.Licensed = licensed.RequiredLicense < 0;
            if (view is ILicensedOptionsView options)
                LicensedOptionsHelper.SetOptionLicenseValues(new int[0], new int[0], new List<ILicensedOptionsView> { options });
            return view;
        }
    }
}
