using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Crownwood.DotNetMagic.Controls;
using qualelia.ClientHost;
using qualelia.HD.Client.Interfaces;
using qualelia.HdServer.Stub;
using qualelia.User.Forms;
using qualelia.User.Forms.Controls;
using Xunit;

namespace qualelia.Tests.UserForms
{
    public class UserManagementTests
    {
        private static IHdUserManager ConnectHdServer()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<HdData><User name='admin' password='pw' current='true'/><User name='bob' password='b'/></HdData>");
            var reader = new HdReader(HdDataFile.Load(doc));
            reader.Connect("", 0, null);
            return reader.UserManager;
        }

        private static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        /// <summary>Clicks a button whose click opens a modal dialog of type T, filled in and accepted by fill.</summary>
        private static void ClickThroughDialog<T>(Button button, Action<T> fill) where T : Form
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (dialog == null || !dialog.Visible)
                    return;
                timer.Stop();
                fill(dialog);
                ((Button)dialog.AcceptButton).PerformClick();
            };
            timer.Start();
            button.PerformClick();
            timer.Dispose();
        }

        [Fact]
        public void ListAddChangePasswordAndLoginThroughTheControl()
        {
            IHdUserManager manager = ConnectHdServer();
            var provider = new HdUserProvider(manager, "localhost") { AskPassword = (owner, name) => "c2" };
            using (var form = new Form { Size = new System.Drawing.Size(640, 480) })
            using (var control = new UserManagementControl { Dock = DockStyle.Fill })
            {
                control.Initialize(new IUserProvider[] { provider });
                form.Controls.Add(control);
                form.Show();
                control.StartEditing();
                TreeControl tree = control.Controls.Find("splitContainer", false).Cast<SplitContainer>().Single().Panel1.Controls.OfType<TreeControl>().Single();
                Node local = tree.Nodes[0].Nodes[0];
                Assert.Equal(new[] { "admin", "bob" }, local.Nodes.Cast<Node>().Select(n => n.Text));

                tree.SelectedNode = local;
                ClickThroughDialog<AddUserForm>(Find<Button>(control, "btAddUser"), f => { f.UserName = "carol"; f.Password = "c"; });
                Assert.Equal(new[] { "admin", "bob", "carol" }, local.Nodes.Cast<Node>().Select(n => n.Text));
                Assert.Equal("carol", control.CurrentUser.Name);
                Assert.True(manager.VerifyUser("carol", "c"));

                ClickThroughDialog<ChangePasswordForm>(Find<Button>(control, "btChangePwd"), f => f.Password = "c2");
                Assert.True(manager.VerifyUser("carol", "c2"));

                Find<Button>(control, "btLogin").PerformClick();
                Assert.Equal("carol", provider.GetLoggedInUser().Name);
                control.StopEditing();
            }
        }

        [Fact]
        public void RemoveSaveAndLoadUsers()
        {
            IHdUserManager manager = ConnectHdServer();
            var provider = new HdUserProvider(manager, "localhost");
            string file = Path.GetTempFileName();
            Assert.True(provider.StartEditing(null));
            provider.SaveUsersToFile(null, file);
            provider.RemoveUser(provider.GetUsers().Single(u => u.Name == "bob"));
            provider.AddUser("dave", "d");
            Assert.Equal(new[] { "admin", "dave" }, provider.GetUsers().Select(u => u.Name));
            provider.LoadUsersFromFile(null, file);
            Assert.Equal(new[] { "admin", "bob" }, provider.GetUsers().Select(u => u.Name));
            Assert.Throws<Exception>(() => provider.AddUser("BOB", "x"));
            provider.StopEditing();
            File.Delete(file);
        }

        [Fact]
        public void DirectoryObjectPickerCannotOpenWithoutWindows()
        {
            Type pickerType = typeof(UserManagementControl).Assembly.GetType("qualelia.User.Forms.Controls.ObjectPicker.DirectoryObjectPickerWindow");
            using (var picker = (CommonDialog)Activator.CreateInstance(pickerType))
            {
                Assert.NotEqual(DialogResult.OK, picker.ShowDialog());
                Assert.Null(pickerType.GetProperty("SelectedObjects").GetValue(picker));
            }
        }
    }
}
