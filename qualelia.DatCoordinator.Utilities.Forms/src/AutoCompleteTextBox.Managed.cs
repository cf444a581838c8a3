using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace qualelia.DatCoordinator.Utilities.Forms
{
    /// <summary>
    /// Managed path completion where the shell's SHAutoComplete is missing (Mono): the files and
    /// folders in the folder of the typed text become the box's own suggestion list.
    /// </summary>
    public partial class AutoCompleteTextBox
    {
        private static bool OnWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

        private void SetManagedAutoComplete(bool on)
        {
            TextChanged -= FillPathSuggestions;
            AutoCompleteMode = on ? AutoCompleteMode.SuggestAppend : AutoCompleteMode.None;
            if (!on)
                return;
            AutoCompleteSource = AutoCompleteSource.CustomSource;
            TextChanged += FillPathSuggestions;
            FillPathSuggestions(this, EventArgs.Empty);
        }

        private void FillPathSuggestions(object sender, EventArgs e)
        {
            string dir = Text.Length == 0 ? null : Path.GetDirectoryName(Text);
            if (dir == null && Text.Length > 0 && Path.IsPathRooted(Text))
                dir = Path.GetPathRoot(Text);
            string[] paths = new string[0];
            try
            {
                if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
                    paths = SuggestDirectories ? Directory.GetDirectories(dir) : Directory.GetFileSystemEntries(dir);
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            AutoCompleteStringCollection list = new AutoCompleteStringCollection();
            list.AddRange(paths.OrderBy(p => p, StringComparer.OrdinalIgnoreCase).ToArray());
            AutoCompleteCustomSource = list;
        }
    }
}
