using System;
using System.Linq;
using System.Windows.Forms;

using qualelia.View.Utility;
using Xunit;

namespace qualelia.Tests.ViewUtility
{
    public class ViewPropertiesTests
    {
        private class Settings { public string Title = "old"; }

        /// <summary>A page as the views make them: loads from and saves to a settings object.</summary>
        private class TitlePage : UserControl, IViewPropertyControl2
        {
            private readonly Settings settings;
            public readonly TextBox Box = new TextBox();
            public int SelectedCount;

            public TitlePage(Settings settings)
            {
                this.settings = settings;
                Controls.Add(Box);
            }

            public void LoadProperties() { Box.Text = settings.Title; }
            public void SaveProperties() { settings.Title = Box.Text; }
            public void CancelProperties() { }
            public void CloseProperties() { }
            public void Selected() { SelectedCount++; }
            public void UnSelected() { }
        }

        [Fact]
        public void DialogShowsThePagesAndOkAppliesThem()
        {
            var settings = new Settings();
            TitlePage general = null, title = null;
            var props = new GenericViewProperties { DefaultHelpTopic = "help" };
            var root = props.AddNode("General", null, null, () => general = new TitlePage(new Settings()));
            var titleNode = props.AddNode("Title", null, root, () => title = new TitlePage(settings));
            int saved = 0;
            props.Save += (s, e) => saved++;

            using (var form = new ViewPropertiesForm(null, props, null))
            {
                form.Show();
                Application.DoEvents();
                Assert.Same(root, form.SelectedNode);
                Assert.NotNull(general);
                Assert.Null(title);

                form.SelectNode(titleNode);
                Application.DoEvents();
                Assert.Equal("old", title.Box.Text);
                Assert.Equal(1, title.SelectedCount);
                Assert.True(title.Visible);

                title.Box.Text = "new";
                ((Button)form.AcceptButton).PerformClick();
                Application.DoEvents();
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
            Assert.Equal("new", settings.Title);
            Assert.Equal(1, saved);
        }
    

        [Fact]
        public void CancelLeavesTheSettings()
        {
            var settings = new Settings();
            TitlePage page = null;
            var props = new GenericViewProperties();
            props.AddNode("Title", null, null, () => page = new TitlePage(settings));
            int saved = 0;
            props.Save += (s, e) => saved++;

            using (var form = new ViewPropertiesForm(null, props, null))
            {
                form.Show();
                Application.DoEvents();
                page.Box.Text = "new";
                ((Button)form.CancelButton).PerformClick();
                form.Close();
            }
            Assert.Equal("old", settings.Title);
            Assert.Equal(0, saved);
        }
    }
}
