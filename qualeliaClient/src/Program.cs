using System;
using System.IO;
using qualelia.Logging;
using System.Windows.Forms;

namespace qualelia.ClientHost
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // The parts log through garroVik: into the client's log file, warnings and worse.
            string logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "qualelia");
            Directory.CreateDirectory(logFolder);
            garroVik.Logger = Logger.CreateFileLogger(Path.Combine(logFolder, "client.log"), "{ts} [{ln}] {msg}");
            garroVik.Logger.Level = Level.Warning;
            // Expression-function plugins (IPlugin) from the assemblies of the client's folder.
            var expressionPlugins = new qualelia.Expressions.Plugin.FolderPluginManager();
            qualelia.Expressions.Functions.FunctionTable.UpdatePluginFunctions(expressionPlugins.Load(AppDomain.CurrentDomain.BaseDirectory));
            qualelia.Expressions.Functions.FunctionTable.PluginManager = expressionPlugins;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var form = new MainForm(PluginCatalog.Load(AppDomain.CurrentDomain.BaseDirectory));
            if (args.Length > 0)
                form.Shown += (s, e) => form.OpenLayout(args[0]);
            Application.Run(form);
        }
    }
}
