using System;
using System.Windows.Forms;

namespace qualelia.ClientHost
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var form = new MainForm(PluginCatalog.Load(AppDomain.CurrentDomain.BaseDirectory));
            if (args.Length > 0)
                form.Shown += (s, e) => form.OpenLayout(args[0]);
            Application.Run(form);
        }
    }
}
