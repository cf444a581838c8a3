using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using qualelia.DatCoordinator.Utilities.Forms;
using Xunit;

namespace qualelia.Tests.DatCoordinatorForms
{
    public class AutoCompleteTextBoxTests
    {
        [Fact]
        public void OffersThePathsUnderWhatWasTyped()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "a.dat"), "");
            try
            {
                using (AutoCompleteTextBox box = new AutoCompleteTextBox())
                {
                    box.EnableAutoComplete();
                    box.Text = dir + Path.DirectorySeparatorChar + "a";
                    Assert.Equal(new[] { Path.Combine(dir, "a.dat"), Path.Combine(dir, "sub") },
                                 box.AutoCompleteCustomSource.Cast<string>());
                    box.SuggestDirectories = true;
                    box.EnableAutoComplete();
                    Assert.Equal(new[] { Path.Combine(dir, "sub") }, box.AutoCompleteCustomSource.Cast<string>());
                    box.DisableAutoComplete();
                    Assert.Equal(AutoCompleteMode.None, box.AutoCompleteMode);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
